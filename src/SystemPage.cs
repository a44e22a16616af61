/*
 * Builds a settings-style menu page whose entries are shown as buttons in a paged scroll panel,
 * six per page, with arrows and a title bar. Awake fixes the entry table once. Show and ConfigBack
 * build the widgets through SetupUIWidgets, which filters entries with GetAvaliableItems and
 * creates the scroll panel. A click runs an entry's callback, and most callbacks call
 * PlayAnimation with a handler name that Invoke runs 0.25 s later. That handler calls FakeHiding
 * to drop the contents, then either pushes another page or opens a dialog whose back callback,
 * ConfigBack, rebuilds the contents under the retained _panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Game;

/// <summary>
/// Implements AnnouncementPage.Caller. The Title, Contents and Pivot properties return the values
/// that About, FAQ, Strategy and ExchangePromoCode store just before scheduling the next page.
/// </summary>
public class SystemPage : UIPageManager.UIPage, AnnouncementPage.Caller
{	
	/// <summary>
	/// SetupAnimations maps index 0 to "enter" and index 1 to "leave", so a non-empty array needs
	/// at least two clips.
	/// </summary>
	public AnimationClip[] contentsAni;
	/// <summary>
	/// Created lazily by OnLeaveCompleted2 under _panel and named "Config". FakeHiding does not
	/// clear it, so later visits reuse the same object.
	/// </summary>
	GameObject Allpanel;

	TopFrame topframe;
	/// <summary>
	/// LayoutItems reads only the y component, which it uses as the row height.
	/// </summary>
	[SerializeField] Vector2 itemUnit = Vector2.zero;
	private SystemPage.ItemData[] itemDataList;
	private string _Title;
	private string _content;
	private string nextPage;
	/// <summary>
	/// Returned through Pivot. About sets it to Top, and FAQ and Strategy set it to TopLeft.
	/// </summary>
	private UIWidget.Pivot approvalStatus;
	/// <summary>
	/// Root object carrying the UIPanel. It survives FakeHiding and is destroyed only by Hide, so
	/// dialogs can be parented to it while contents is gone.
	/// </summary>
	private GameObject _panel;
	/// <summary>
	/// Child of _panel holding the title bar, item panel and arrows. A non-null value makes
	/// SetupUIWidgets return early, and null means the next build recreates everything.
	/// </summary>
	private GameObject contents;
	/// <summary>
	/// Index of the scroll page currently shown. OnPageChanged keeps it in sync, and ConfigBack
	/// uses it to return to the same page after a dialog.
	/// </summary>
	private int page;
	private UIPageManager _manager;
	private GameObject leftArrow;
	private GameObject rightArrow;
	private WebViewObject webView;

	/// <summary>
	/// Assigned by LayoutItems to the laid-out item array. DelayTweenPos indexes it 0 to 5 for the
	/// slide-out.
	/// </summary>
	private GameObject[] Btn;

	private TouchScrollPanel itemPanel;
	/// <summary>
	/// Vertical offset added to every item's y position in LayoutItems.
	/// </summary>
	[SerializeField] private float itemYShift;
	/// <summary>
	/// Session toggles that start true in Awake and are flipped together by SkipTip. The *Action
	/// methods copy them into the persisted per-account properties.
	/// </summary>
	private bool IsSkipITapjoyAD;
	private bool IsSkipADColonyMediator;
	private bool InputIsSuccess;
	/// <summary>
	/// When it has a value, it overrides the "PortalLogin" flag in portalLogin, in either
	/// direction.
	/// </summary>
	public static bool? forcePortalLogin;
	/// <summary>
	/// Set on every accepted click to the button's fourth ancestor. The invite-code message boxes
	/// use its UIPanel as parent, so those flows assume a click has already happened.
	/// </summary>
	private GameObject clickTargetPanel;
    UIGeneralTopTitle topTitle;
    GameObject aniTop;

	public string Title
	{
		get
		{
			return this._Title;
		}
	}

	public string Contents
	{
		get
		{
			return this._content;
		}
	}

	public UIWidget.Pivot Pivot
	{
		get
		{
			return this.approvalStatus;
		}
	}

	/// <summary>
	/// True only when both the game flag "PelvoNoSDKLogin" and the player flag "PelvoNoSDK" are
	/// present. It selects which of the two Announcement entries and whether the ActionNews entry
	/// appear.
	/// </summary>
	public static bool PelvoNoSDK
	{
		get
		{
			return (GameApp.Instance.CheckFlag("PelvoNoSDKLogin") && PlayerData.Instance.Flags.Contains("PelvoNoSDK"));
		}
	}

	private bool IsAdColonyVideo
	{
		get
		{
			return false;
		}
	}

	private bool IsTapjoy
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Persisted per account in PlayerPrefs under a key made of AccountID plus a suffix. It is
	/// stored as 1 or 0 and read as true for any value above 0.
	/// </summary>
	private bool SkipITapjoyAD
	{
		get
		{
			return (PlayerPrefs.GetInt(string.Format("{0}_SkipITapjoyAD", PlayerData.Instance.AccountID), 0) > 0);
		}
		set
		{
			PlayerPrefs.SetInt(string.Format("{0}_SkipITapjoyAD", PlayerData.Instance.AccountID), value ? 1 : 0);
		}
	}

	/// <summary>
	/// Same per-account PlayerPrefs pattern as SkipITapjoyAD, under its own key suffix.
	/// </summary>
	private bool SkipADColonyMediator
	{
		get
		{
			return (PlayerPrefs.GetInt(string.Format("{0}_SkipADColonyMediator", PlayerData.Instance.AccountID), 0) > 0);
		}
		set
		{
			PlayerPrefs.SetInt(string.Format("{0}_SkipADColonyMediator", PlayerData.Instance.AccountID), value ? 1 : 0);
		}
	}

	/// <summary>
	/// Builds the entry table once per component, and array order is display order. With
	/// InviteCodeSwitch equal to 1, the table adds InviteReward and InviteCode entries between
	/// pelvoNoLogout and Languages; any other value gives the same table without them. The coupon
	/// and promo entries share label and texture but differ in predicate, so both appear when
	/// IsOnNet and IsUnityGame are both true.
	/// </summary>
	private void Awake()
	{
		// Both skip toggles reset to true whenever the component awakes, so a skip preference
		// chosen through SkipTip lasts only for this instance.
		this.IsSkipITapjoyAD = true;
		this.IsSkipADColonyMediator = true;

        Debug.Log("CommonData.Instance.GameSettings.InviteCodeSwitch:" + CommonData.Instance.GameSettings.InviteCodeSwitch);
        if (CommonData.Instance.GameSettings.InviteCodeSwitch == 1)
        {
            // A null predicate means the entry is always listed. Non-null predicates are not run
            // here but in GetAvaliableItems, each time the widgets are built.
            itemDataList = new SystemPage.ItemData[] { 
                new SystemPage.ItemData(5001202, new System.Action(Announcement), new SystemPage.ItemData.ValidateFN(() => {
                    return !SystemPage.PelvoNoSDK;
                    }), "kf_k06_p01"), new SystemPage.ItemData(5001234, new System.Action(Announcement), new SystemPage.ItemData.ValidateFN(() => {
                    return SystemPage.PelvoNoSDK;
                    }), "kf_k06_p01"), new SystemPage.ItemData(5001235, new System.Action(ActionNews), new SystemPage.ItemData.ValidateFN(() => {
                    return SystemPage.PelvoNoSDK;
                    }), "kf_k06_p04"), new SystemPage.ItemData(5001208, new System.Action(FanPage), null, "kf_k06_p06"), new SystemPage.ItemData(5001215, new System.Action(AppraiseScore), null, "kf_k06_p06_star"), new SystemPage.ItemData(5001204, new System.Action(ReportIssues), null, "kf_k06_p03"), new SystemPage.ItemData(5001501, new System.Action(BindUserBtn), new SystemPage.ItemData.ValidateFN(() => {
                    return (GameApp.Instance.CheckFlag("PelvoNoSDKLogin") || GameSettings.WeiboLogin);
                    }), "kf_k06_p07"), new SystemPage.ItemData(5005001, new System.Action(ExchangeCoupon), new SystemPage.ItemData.ValidateFN(() => {
                    return GameApp.Instance.IsOnNet;
                    }), "kf_k06_p05"), new SystemPage.ItemData(5005001, new System.Action(ExchangePromoCode), new SystemPage.ItemData.ValidateFN(() => {
                    return GameApp.Instance.IsUnityGame;
                    }), "kf_k06_p05"), new SystemPage.ItemData(5001240, new System.Action(pelvoNoLogout), new SystemPage.ItemData.ValidateFN(() => {
                    return GameApp.Instance.CheckFlag("pelvoNoLogout");
                    }), "kf_k06_p05"), new SystemPage.ItemData(506013, new System.Action(InviteReward), null, "kf_k08_p49"), new SystemPage.ItemData(506001, new System.Action(InviteCode), null, "kf_k08_p48"), new SystemPage.ItemData(5001205, new System.Action(Languages), null, "kf_k06_p10"), new SystemPage.ItemData(5001201, new System.Action(Config), null, "kf_k06_p08"), 

                new SystemPage.ItemData(5001216, new System.Action(Strategy), null, "kf_k06_p02") };
            // Returning here keeps the shorter table below from overwriting the invite-enabled
            // one.
            return;
        }
		this.itemDataList = new SystemPage.ItemData[] { 
            new SystemPage.ItemData(5001202, new System.Action(Announcement), new SystemPage.ItemData.ValidateFN(() => {
                return !SystemPage.PelvoNoSDK;
                }), "kf_k06_p01"), new SystemPage.ItemData(5001234, new System.Action(Announcement), new SystemPage.ItemData.ValidateFN(() => {
                return SystemPage.PelvoNoSDK;
                }), "kf_k06_p01"), new SystemPage.ItemData(5001235, new System.Action(ActionNews), new SystemPage.ItemData.ValidateFN(() => {
                return SystemPage.PelvoNoSDK;
                }), "kf_k06_p04"), new SystemPage.ItemData(5001208, new System.Action(FanPage), null, "kf_k06_p06"), new SystemPage.ItemData(5001215, new System.Action(AppraiseScore), null, "kf_k06_p06_star"), new SystemPage.ItemData(5001204, new System.Action(ReportIssues), null, "kf_k06_p03"), new SystemPage.ItemData(5001501, new System.Action(BindUserBtn), new SystemPage.ItemData.ValidateFN(() => {
                return (GameApp.Instance.CheckFlag("PelvoNoSDKLogin") || GameSettings.WeiboLogin);
                }), "kf_k06_p07"), new SystemPage.ItemData(5005001, new System.Action(ExchangeCoupon), new SystemPage.ItemData.ValidateFN(() => {
                return GameApp.Instance.IsOnNet;
                }), "kf_k06_p05"), new SystemPage.ItemData(5005001, new System.Action(ExchangePromoCode), new SystemPage.ItemData.ValidateFN(() => {
                return GameApp.Instance.IsUnityGame;
                }), "kf_k06_p05"), new SystemPage.ItemData(5001240, new System.Action(pelvoNoLogout), new SystemPage.ItemData.ValidateFN(() => {
                return GameApp.Instance.CheckFlag("pelvoNoLogout");
                }), "kf_k06_p05"), new SystemPage.ItemData(5001205, new System.Action(Languages), null, "kf_k06_p10"), new SystemPage.ItemData(5001201, new System.Action(Config), null, "kf_k06_p08"), 

            new SystemPage.ItemData(5001216, new System.Action(Strategy), null, "kf_k06_p02") };
	}

    /// <summary>
    /// Starts TopFrame.RunGetInviteCode with a 0.25 s argument and RunInviteReward as continuation.
    /// RunInviteReward then waits another 0.25 s before OnLeaveDaily_Quest switches pages.
    /// </summary>
    void InviteReward()
    {
        Debug.Log("InviteReward");
        StartCoroutine(Main.Instance.topFrame.RunGetInviteCode(0.25f, RunInviteReward));
    }

    void RunInviteReward()
    {
        Debug.Log("RunInviteReward");

        // Invoke resolves the method by name, so renaming OnLeaveDaily_Quest breaks this without a
        // compile error.
        Invoke("OnLeaveDaily_Quest", 0.25f);
    }

    /// <summary>
    /// Drops the contents, pops this page off the manager and pushes InviteRewardPage in its place.
    /// </summary>
    public void OnLeaveDaily_Quest()
    {
        this.FakeHiding();
        Main.Instance.PageManager.PopPage();
        Main.Instance.PageManager.PushPage("InviteRewardPage");
    }

    /// <summary>
    /// Fetches invite-code data the same way as InviteReward, but continues with ResInviteCode,
    /// which branches on whether a code was already entered.
    /// </summary>
    void InviteCode()
    {
        StartCoroutine(Main.Instance.topFrame.RunGetInviteCode(0.25f, ResInviteCode));
    }

    /// <summary>
    /// Only HasInputCode equal to 1 counts as already entered. It shows the player's own code
    /// wrapped in NGUI color tags, with InformationOK as the OK action. Any other value opens the
    /// code input box.
    /// </summary>
    private void ResInviteCode()
    {
        if (GameApp.Instance.SelfData.HasInputCode == 1)
        {
            UIMessageBox.Show(clickTargetPanel.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(506001), CommonData.Instance.TranslatedString(506012) + "\n[0C0CFF]" + GameApp.Instance.SelfData.MyInviteCode + "[-]", "[666666]" + CommonData.Instance.TranslatedString(506018) + "[-]", CommonData.Instance.TranslatedString(5001259), new System.Action(InformationOK));
        }
        else
        {
            ShowInputMessageBox();
        }
    }

    /// <summary>
    /// Passes InputOK and InformationCancel, in that order, as the box's actions. InputOK reads the
    /// typed text from the static UIMessageBox.InputValue.
    /// </summary>
    private void ShowInputMessageBox()
    {
        UIMessageBox.ShowInputMessageBox(clickTargetPanel.GetComponent<UIPanel>(), true, new Action[] { new System.Action(InputOK), new System.Action(InformationCancel) });
    }

    /// <summary>
    /// Offers ShowInputMessageBox as the retry action, so the player can loop through input and
    /// error boxes until cancelling.
    /// </summary>
    private void ShowInputErrorMessagBox()
    {
        this.InputIsSuccess = true;
        UIMessageBox.ShowInputErrorMessagBox(clickTargetPanel.GetComponent<UIPanel>(), new Action[] { new System.Action(ShowInputMessageBox), new System.Action(InformationCancel) });
    }

    public static bool portalLogin
    {
        get
        {
            return (!forcePortalLogin.HasValue ? GameApp.Instance.Flags.Contains("PortalLogin") : forcePortalLogin.Value);
        }
    }

    /// <summary>
    /// Chooses PortalOnly when portalLogin is true and None otherwise. CheckInviteCode passes it as
    /// the request option.
    /// </summary>
    public static WebService.CWebService.Option webServiceOption
    {
        get
        {
            return portalLogin ? WebService.CWebService.Option.PortalOnly : WebService.CWebService.Option.None;
        }
    }

    /// <summary>
    /// Sends the entered code, the player's own code and the portal account to
    /// login/checkInviteCode. The loading box is added and removed under the same key, so the two
    /// strings must match. A transport error and a false "result" both lead to the error box. Only
    /// a true "result" shows the success box, whose OK action sends the invite mail.
    /// </summary>
    private void CheckInviteCode(string code)
    {
        Main.Instance.ShowUILoadingBox("login/checkInviteCode");
        var data = new { invite_code = code, target_code = GameApp.Instance.SelfData.MyInviteCode, sid = GameApp.Instance.SelfData.PortalAccount };
        WebService.CWebService.Request("login/checkInviteCode", string.Empty, data, delegate (WebService.CWebServiceResult result) {
            Main.Instance.RemoveUILoadingBox("login/checkInviteCode");
            if (result.IsError)
            {
                Debug.Log("show CheckInviteCode.IsError");
                ShowInputErrorMessagBox();
            }
            else if (result.jsonValue.Get<bool>("result"))
            {
                Debug.Log("check invite code ok");
                UIMessageBox.Show(clickTargetPanel.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(506001), CommonData.Instance.TranslatedString(506007), CommonData.Instance.TranslatedString(5001259), new System.Action(InformationOK));
            }
            else
            {
                ShowInputErrorMessagBox();
            }
        }, webServiceOption);
    }

    /// <summary>
    /// Validates the static UIMessageBox.InputValue before any request. Null and empty input both
    /// show the "null input" box on PagePanel with a retry action. Input equal to the player's own
    /// code shows a refusal box and sends nothing. For example, with own code "AB12", typing "AB12"
    /// is refused locally and "CD34" goes to CheckInviteCode.
    /// </summary>
    private void InputOK()
    {
        if (UIMessageBox.InputValue != null)
        {
            if (UIMessageBox.InputValue.Length > 0)
            {
                if (UIMessageBox.InputValue != GameApp.Instance.SelfData.MyInviteCode)
                {
                    CheckInviteCode(UIMessageBox.InputValue);
                    return;
                }
                Debug.Log("input my invite code");
                UIMessageBox.Show(clickTargetPanel.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5001509), CommonData.Instance.TranslatedString(506006), CommonData.Instance.TranslatedString(5001259), new System.Action(InformationOK));
                return;
            }
            Debug.Log("input length 0");
            UIMessageBox.ShowInputNullMessagBox(PagePanel, new Action[] { new System.Action(ShowInputMessageBox), new System.Action(InformationCancel) });
        }
        else
        {
            Debug.Log("input is null");
            UIMessageBox.ShowInputNullMessagBox(PagePanel, new Action[] { new System.Action(ShowInputMessageBox), new System.Action(InformationCancel) });
        }
    }

    private void InputCancel()
    {
        UIMessageBox.Show(clickTargetPanel.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(506001), CommonData.Instance.TranslatedString(506008), CommonData.Instance.TranslatedString(5001259), new System.Action(InformationCancel));
    }

    /// <summary>
    /// OK action for the already-entered, self-code and success boxes. Each of these ends by asking
    /// TopFrame to send the invite mail.
    /// </summary>
    private void InformationOK()
    {
        Main.Instance.topFrame.SendInviteMail();
    }

    private void _GetOnlineGiftRecive(WebMsg msg)
    {
    }

    private void InformationCancel()
    {
    }

	public override string Name
	{
		get
		{
			return "SystemPage";
		}
	}

	/// <summary>
	/// Looks up TopFrame by its clone name on every show, so a missing TopFrame makes GetComponent
	/// on null throw here. It builds widgets under the caller page's panel, resets the page index
	/// to 0, and then swaps which TopFrame camera is enabled.
	/// </summary>
	public override void Show(UIPageManager.UIPage p)
	{
		this.topframe = GameObject.Find("TopFrame(Clone)").GetComponent<TopFrame>();
		this.SetupUIWidgets(p.PagePanel.gameObject);
		this.page = 0;
		this.EnterPage(this.page);

		this.topframe.infomodelcamera.enabled = true;
		this.topframe.modelCamera.enabled = false;
	}

	/// <summary>
	/// Destroys the web view component and the whole _panel immediately, which takes contents with
	/// it as a child, then clears all references through CleanUp.
	/// </summary>
	public override void Hide()
	{
		if (this.webView != null)
		{
			UnityEngine.Object.Destroy(this.webView);
		}
		UnityEngine.Object.DestroyImmediate(this._panel);
		this.CleanUp();
	}

	/// <summary>
	/// Valid only while _panel exists, that is from Show until Hide, because CleanUp sets _panel to
	/// null.
	/// </summary>
	public override UIPanel PagePanel
	{
		get
		{
			return this._panel.GetComponent<UIPanel>();
		}
	}

	public override void Initialize(UIPageManager manager)
	{
		this._manager = manager;
	}

	/// <summary>
	/// IsSystemPageClickBtn is shared click debounce state: while it is true, clicks are ignored.
	/// This method only sets it and calls Main.SystemPageBtnClickCD. The entry comes from the
	/// SystemPageItem on the button's parent, and clickTargetPanel is four levels up, so both
	/// depend on the item prefab's hierarchy.
	/// </summary>
	public void OnBtnClicked(GameObject src)
	{
        Debug.Log("OnBtnClicked");
        if (!GameApp.Instance.SelfData.IsSystemPageClickBtn)
        {
            GameApp.Instance.SelfData.IsSystemPageClickBtn = true;
            Main.Instance.SystemPageBtnClickCD();

            SystemPage.ItemData data = src.transform.parent.GetComponent<SystemPageItem>().Data;
            clickTargetPanel = src.transform.parent.parent.parent.parent.gameObject;
            Debug.Log("clickTargetPanel name:" + clickTargetPanel.name);
            if (data.callback != null)
            {
                data.callback();
            }
        }
	}

	/// <summary>
	/// Keeps table order and runs each predicate once per call. For example, with PelvoNoSDK false,
	/// entry 5001202 is kept while 5001234 and 5001235 are dropped; entries with a null predicate
	/// are always kept.
	/// </summary>
	private List<SystemPage.ItemData> GetAvaliableItems()
	{
		List<SystemPage.ItemData> list = new List<SystemPage.ItemData>();
		foreach (SystemPage.ItemData data in this.itemDataList)
		{
			if (data.validate == null)
			{
				list.Add(data);
				continue;
			}
			if (data.validate())
			{
				list.Add(data);
			}
		}
		return list;
	}

	/// <summary>
	/// Does not call BindUser directly; it schedules OnLeaveBindUser, which opens the AccountNumber
	/// dialog.
	/// </summary>
	private void BindUserBtn()
	{
		this.PlayAnimation("leave", "OnLeaveBindUser");
	}

	/// <summary>
	/// The checks run in a fixed order: the PelvoNoSDKLogin flag only logs, IsQualeZa binds through
	/// BindPelvoNoScreen, and anything else goes to BindFbUser.
	/// </summary>
	public void BindUser()
	{
		if (GameApp.Instance.CheckFlag("PelvoNoSDKLogin"))
		{
			Debug.Log("PelvoNoSDK should be called from iOS/Android device!");
		}
		else if (GameApp.Instance.IsQualeZa)
		{
			this.BindiSGameUser();
		}
		else
		{
			this.BindFbUser();
		}
	}

	/// <summary>
	/// The added component lives on this page's GameObject only until its Bind completion callback
	/// destroys it.
	/// </summary>
	private void BindiSGameUser()
	{
		BindPelvoNoScreen screen = base.gameObject.AddComponent<BindPelvoNoScreen>();
		screen.Bind(delegate {
			UnityEngine.Object.Destroy(screen);
		});
	}

	private void BindFbUser()
	{
	}

	private void _BindFbUser(string userId, string access_token)
	{
	}

	/// <summary>
	/// Opens a full-screen web view for the coupon page, with redirect_uri and uid encoded by
	/// BuildQueryString. The message callback handles three cases: "close" only closes, "OK" resets
	/// the mail timestamp and shows the success box, and any other message shows the failure box.
	/// Every branch destroys the view's GameObject and clears the field.
	/// </summary>
	private void ExchangeCoupon()
	{
		Dictionary<string, object> p = new Dictionary<string, object>();
		p.Add("redirect_uri", GameApp.Instance.GameURL + "promo/redeemReward_DorreNix");
		p.Add("uid", GameApp.Instance.SelfData.AccountID);
		string url = "http://coupon.example/k3/coupon?" + CWebCommon.BuildQueryString(p);
		// Screen.width and Screen.height give a rectangle covering the whole screen in pixels.
		Rect screenRect = new Rect(0f, 0f, Screen.width, Screen.height);
		this.webView = WebViewObject.OpenWebView(screenRect, url, delegate (string msg) {
			if (msg == "close")
			{
				UnityEngine.Object.Destroy(this.webView.gameObject);
			}
			else if (msg == "OK")
			{
				UnityEngine.Object.Destroy(this.webView.gameObject);
				GameApp.Instance.SelfData.ResetMailGotTime();
				UIMessageBox.Show(this.PagePanel, 5000031, 5005004, 5000014, null);
			}
			else
			{
				UnityEngine.Object.Destroy(this.webView.gameObject);
				UIMessageBox.Show(this.PagePanel, 5000031, 5005005, 5000014, null);
			}
			this.webView = null;
		});
		this.webView.EnableCloseButton(true);
		// The back-button path destroys only the WebViewObject component, not its GameObject as
		// the message callback does.
		this.webView.eventHandler += delegate (WebViewObject.webEvent e, string msg) {
			if (e == WebViewObject.webEvent.EVENT_PRESS_BACK_BUTTON)
			{
				UnityEngine.Object.Destroy(this.webView);
				this.webView = null;
			}
		};
		// Adds a KeyBindEmpty bound to KeyCode.None onto the web view's GameObject.
		KeyBindEmpty empty = this.webView.gameObject.AddComponent<KeyBindEmpty>();
		empty.Initialize(this.webView.gameObject, KeyCode.None);
	}

	/// <summary>
	/// Only logs when the PelvoNoSDKLogin flag is set. In every other case it does nothing.
	/// </summary>
	private void ActionNews()
	{
		if (GameApp.Instance.CheckFlag("PelvoNoSDKLogin"))
		{
			Debug.Log("PelvoNoSDK should be called from iOS/Android device!");
		}
	}

	/// <summary>
	/// The branches are checked in priority order: e-mail report, PelvoNoSDK log, UC platform
	/// opening ReportIssueURL, then a server request. On the server path, a successful response
	/// with "result" true opens url + "?" + data, so url "u" and data "a=1" give "u?a=1". An error
	/// or a false result falls back to ReportIssueURL.
	/// </summary>
	private void ReportIssues()
	{
		if (GameApp.Instance.CheckFlag("ReportIssueByEMail"))
		{
			UIMessageBox.Show(this.PagePanel, 5000031, 5001227, 5000014, delegate {
				// The subject and body come from translated format strings filled with the player
				// name, account ID, device model and OS.
				string message = string.Format(MainUIGeneral.FormatString(5001228), GameApp.Instance.SelfData.Name);
				string body = string.Format(MainUIGeneral.FormatString(5001224), GameApp.Instance.SelfData.AccountID, SystemInfo.deviceModel, SystemInfo.operatingSystem);
				this.SendEmail(GameApp.Instance.ReportIssueURL, message, body);
			});
		}
		else if (GameApp.Instance.CheckFlag("PelvoNoSDKLogin"))
		{
			Debug.Log("PelvoNoSDK should be called from iOS/Android device!");
		}
		else if (GameApp.Instance.Platform == PlatformKind.UC)
		{
			Application.OpenURL(GameApp.Instance.ReportIssueURL);
		}
		else
		{
            // The key passed here must equal the one removed in the callback, or the loading box
            // stays on screen.
            Main.Instance.ShowUILoadingBox("login/reportIssue", 0f);
			WebService.CWebService.Request("login/reportIssue", string.Empty, new { }, delegate (WebService.CWebServiceResult result) {
                Main.Instance.RemoveUILoadingBox("login/reportIssue");
				if (!result.IsError && result.jsonValue.Get<bool>("result", false))
				{
					string metaData = result.jsonValue.Get<string>("data", string.Empty);
					string url = result.jsonValue.Get<string>("url", string.Empty);
					url = url + "?" + metaData;
					Application.OpenURL(url);
				}
				else
				{
					Application.OpenURL(GameApp.Instance.ReportIssueURL);
				}
			}, new object[0]);
		}
	}

	/// <summary>
	/// Builds a mailto: link with a percent-escaped subject and body, and hands it to the OS
	/// through Application.OpenURL.
	/// </summary>
	private void SendEmail(string email, string _subject, string _body)
	{
		string subject = this.EscapeURL(_subject);
		string body = this.EscapeURL(_body);
		Application.OpenURL(("mailto:" + email) + "?subject=" + subject + "&body=" + body);
	}

	private string EscapeURL(string url)
	{
		return WWW.EscapeURL(url).Replace("+", "%20");
	}

	/// <summary>
	/// A missing or empty "About" entry becomes an empty string. Otherwise it is formatted with {0}
	/// as platform plus version and {1} as the language. The result is shown through
	/// AnnouncementPage via OnLeaveCompleted.
	/// </summary>
	private void About()
	{
		this._Title = "kf_title_p48";
		CommonData.Instance.OptionInfoTable.Data.TryGetValue("About", out this._content);
		this._content = string.IsNullOrEmpty(this._content) ? string.Empty : MainUIGeneral.FormatString(this._content);
		this._content = string.Format(this._content, new object[] { GameApp.Instance.Platform + " Ver. " + ServerInterface.Version(), ServerInterface.GetLanguage() });
		this.approvalStatus = UIWidget.Pivot.Top;
		this.PlayAnimation("leave", "OnLeaveCompleted");
	}

	/// <summary>
	/// When the PromoCodeCB PlayerPrefs key exists, it opens SurveyURL externally. Otherwise it
	/// pushes SystemSurveyPage through nextPage and OnLeaveCompleted3.
	/// </summary>
	private void Survey()
	{
		if (PlayerPrefs.HasKey("PromoCodeCB"))
		{
			Application.OpenURL(GameApp.Instance.SurveyURL);
		}
		else
		{
			this.nextPage = "SystemSurveyPage";
			this.PlayAnimation("leave", "OnLeaveCompleted3");
		}
	}

	/// <summary>
	/// Turns "&lt;br&gt;" markers in the FAQ text into newlines and aligns the text top-left before
	/// switching to AnnouncementPage.
	/// </summary>
	private void FAQ()
	{
		this._Title = "kf_title_p47";
		CommonData.Instance.OptionInfoTable.Data.TryGetValue("FAQ", out this._content);
		this._content = this._content.Replace("<br>", "\n");
		this.approvalStatus = UIWidget.Pivot.TopLeft;
		this.PlayAnimation("leave", "OnLeaveCompleted");
	}

	/// <summary>
	/// Same flow as FAQ, but with the translated title and the "GuideBook" entry.
	/// </summary>
	private void Strategy()
	{
		this._Title = CommonData.Instance.TranslatedString(5001216);
		CommonData.Instance.OptionInfoTable.Data.TryGetValue("GuideBook", out this._content);
		this._content = this._content.Replace("<br>", "\n");
		this.approvalStatus = UIWidget.Pivot.TopLeft;
		this.PlayAnimation("leave", "OnLeaveCompleted");
	}

	/// <summary>
	/// Under PelvoNoSDK it only logs and stays on this page. Otherwise it pushes OnlineAnnouncement
	/// through OnLeaveCompleted4.
	/// </summary>
	private void Announcement()
	{
		if (PelvoNoSDK)
		{
			Debug.Log("PelvoNoSDK should be called from iOS/Android device!");
            return;
        }
		this.PlayAnimation("leave", "OnLeaveCompleted4");
	}

	private void Config()
	{
		this.PlayAnimation("leave", "OnLeaveCompleted2");
	}

	/// <summary>
	/// Like Config and Languages, it only schedules its handler by name through PlayAnimation. The
	/// handler name must match a method on this class exactly.
	/// </summary>
	private void NotifyConfig()
	{
		this.PlayAnimation("leave", "OnLeaveCompleted_Notify");
	}

	private void Languages()
	{
		this.PlayAnimation("leave", "OnLeaveLanguages");
	}

	private void IDBoardSetting()
	{
		this.PlayAnimation("leave", "OnLeaveCompleted_FriendPCUIName");
	}

	private void GoToITapjoyAD()
	{
		this.PlayAnimation("leave", "iTapjoyAD");
	}

	private void GoToAdColonyMediator()
	{
		this.PlayAnimation("leave", "ADColonyMediator");
	}

	public void iTapjoyAD()
	{
	}

	public void ADColonyMediator()
	{
	}

	/// <summary>
	/// Flips both skip toggles together, so they always keep equal values.
	/// </summary>
	private void SkipTip()
	{
		this.IsSkipITapjoyAD = !this.IsSkipITapjoyAD;
		this.IsSkipADColonyMediator = !this.IsSkipADColonyMediator;
	}

	/// <summary>
	/// Only ever writes true to the persisted flag, so once set it stays set for that account.
	/// </summary>
	private void iTapjoyADAction()
	{
		if (this.IsSkipITapjoyAD)
		{
			SkipITapjoyAD = true;
		}
	}

	/// <summary>
	/// Same one-way persistence as iTapjoyADAction, for the ADColony flag.
	/// </summary>
	private void AdColonyMediatorAction()
	{
		if (this.IsSkipADColonyMediator)
		{
			SkipADColonyMediator = true;
		}
	}

	/// <summary>
	/// Tries the native Facebook app first. The browser URL opens only when less than a second of
	/// real time passes during the first OpenURL call. The idea is that when the app takes over,
	/// the game is suspended and the gap is longer.
	/// </summary>
	public static void OpenFacebookURL(string id, string strURL)
	{
		// Time.realtimeSinceStartup is sampled before and after, so the comparison measures time
		// spent inside the first OpenURL.
		float lastTime = Time.realtimeSinceStartup;
		Application.OpenURL("fb://profile/" + id);
		if ((Time.realtimeSinceStartup - lastTime) <= 1f)
		{
			Application.OpenURL(strURL);
		}
	}

	/// <summary>
	/// Opens the fan page first, then installs the reward listener before sending the
	/// "facebooklike" request, so the response cannot arrive with no handler. Any result other than
	/// Succeed shows the 5001210 box.
	/// </summary>
	private void FanPage()
	{
		OpenFacebookURL(GameApp.Instance.FanPageID, GameApp.Instance.FanPageURL);
		// Plain assignment replaces whatever OnGetPromoReward handler was installed before, so
		// only this page reacts to the reply.
		GameApp.Instance.MsgHandler.Listener.OnGetPromoReward = delegate (WebMsg webMsg) {
			GetPromoReward msg = webMsg as GetPromoReward;
			if (msg.eResult == GetPromoReward.eActivityReward.Succeed)
			{
				GameApp.Instance.SelfData.ResetMailGotTime();
				UIMessageBox.Show(this.PagePanel, 5000031, 5001209, 5000014, null);
				StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.Mail_Friend });
				StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.MainPage });
				StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.Mail });
			}
			else
			{
				UIMessageBox.Show(this.PagePanel, 5000031, 5001210, 5000014, null);
			}
		};
		GameApp.Instance.MsgHandler.GetPromoReward("facebooklike");
	}

	/// <summary>
	/// Sets the title and nextPage, then reaches PromoCodeRedeemedPage through OnLeaveCompleted3.
	/// </summary>
	private void ExchangePromoCode()
	{
		this._Title = CommonData.Instance.TranslatedString(5001205);
		this.nextPage = "PromoCodeRedeemedPage";
		this.PlayAnimation("leave", "OnLeaveCompleted3");
	}

	/// <summary>
	/// Weibo logout clears only the stored Weibo credentials. Otherwise, for Auth logins the
	/// invite-code state is reset to 0 before all pelvoNo data is deleted and the game returns to
	/// login.
	/// </summary>
	private void pelvoNoLogout()
	{
		if (GameSettings.WeiboLogin)
		{
			this.WeiboLogout();
		}
		else
		{
            if (PlayerData.LoginType == "Auth")
            {
                Main.Instance.topFrame.UpdateInviteCodeHasInputCode(0);
            }

			pelvoNo.DeleteAll();
			GameApp.Instance.BackToLogin();
		}
	}

	/// <summary>
	/// Deletes both Weibo keys when present, and Save flushes PlayerPrefs before the game returns
	/// to login.
	/// </summary>
	private void WeiboLogout()
	{
		if (PlayerPrefs.HasKey("Weibo_UID"))
		{
			PlayerPrefs.DeleteKey("Weibo_UID");
		}
		if (PlayerPrefs.HasKey("Weibo_Token"))
		{
			PlayerPrefs.DeleteKey("Weibo_Token");
		}
		PlayerPrefs.Save();
		GameApp.Instance.BackToLogin();
	}

	/// <summary>
	/// Installs the listener before opening the app page and sending "appraiseScore". Unlike
	/// FanPage, only Succeed and Already get a message box; any other result shows nothing.
	/// </summary>
	private void AppraiseScore()
	{
		GameApp.Instance.MsgHandler.Listener.OnGetPromoReward = delegate (WebMsg webMsg) {
			GetPromoReward d = webMsg as GetPromoReward;
			if (d.eResult == GetPromoReward.eActivityReward.Succeed)
			{
				GameApp.Instance.SelfData.ResetMailGotTime();
				UIMessageBox.Show(this.PagePanel, 5000031, 5001209, 5000014, null);
				StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.MainPage });
				StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.Mail_Friend });
				StaterManager.Instance.SetTypeStaterValue(new StaterManager.Type[] { StaterManager.Type.Mail });
			}
			else if (d.eResult == GetPromoReward.eActivityReward.Already)
			{
				UIMessageBox.Show(this.PagePanel, 5000031, 5001210, 5000014, null);
			}
		};
		GameApp.Instance.ShowAppPage();
		GameApp.Instance.MsgHandler.GetPromoReward("appraiseScore");
	}

	/// <summary>
	/// Tears down the contents, then pushes AnnouncementPage. The Title, Contents and Pivot values
	/// were set just before this was scheduled.
	/// </summary>
	public void OnLeaveCompleted()
	{
		this.FakeHiding();
		this._manager.PushPage("AnnouncementPage");
	}

	/// <summary>
	/// Allpanel is created once and reused. The configuration, notification and friend-name dialogs
	/// are all opened into it, and each one's back action is ConfigBack. The friend-name config is
	/// placed at z = -25 under Allpanel.
	/// </summary>
	public void OnLeaveCompleted2()
	{
		this.FakeHiding();
		if (Allpanel == null)
		{
			Allpanel = NGUITools.AddChild(_panel);
			Allpanel.name = "Config";
		}

		ConfigurationDialog.ShowV2(Allpanel, new ConfigurationDialog.Callback(this.ConfigBack));
		NotificationConfig.Show(Allpanel, new NotificationConfig.Callback(this.ConfigBack));

		GameObject pcuiPrefab = Resources.Load("UILocal/Prefabs/FriendPCUINameConfig") as GameObject;
		FriendPCUINameConfig pcuiConfig = NGUITools.AddChild(Allpanel, pcuiPrefab).GetComponent<FriendPCUINameConfig>();
		pcuiConfig.transform.localPosition = new Vector3(0f, 0f, -25f);
		pcuiConfig.OnBack = new System.Action(this.ConfigBack);
	}

	/// <summary>
	/// The AccountNumber dialog goes directly under _panel, and its back action rebuilds the page
	/// through ConfigBack.
	/// </summary>
	public void OnLeaveBindUser()
	{
		this.FakeHiding();
		AccountNumber.Show(_panel, new AccountNumber.Callback(this.ConfigBack));
	}

	public void OnLeaveLanguages()
	{
		this.FakeHiding();
		MultinationalLanguages.Show(_panel, new MultinationalLanguages.Callback(this.ConfigBack));
	}

	/// <summary>
	/// Pushes whatever nextPage holds. Survey and ExchangePromoCode set it just before scheduling
	/// this, and nothing else does.
	/// </summary>
	public void OnLeaveCompleted3()
	{
		this.FakeHiding();
		this._manager.PushPage(this.nextPage);
	}

	public void OnLeaveCompleted4()
	{
		this.FakeHiding();
		this._manager.PushPage("OnlineAnnouncement");
	}

	public void OnLeaveCompleted_Notify()
	{
		this.FakeHiding();
		NotificationConfig.Show(_panel, new NotificationConfig.Callback(this.ConfigBack));
	}

	public void OnLeaveCompleted_FriendPCUIName()
	{
		this.FakeHiding();
		GameObject pcuiPrefab = Resources.Load("UILocal/Prefabs/FriendPCUINameConfig") as GameObject;
		FriendPCUINameConfig pcuiConfig = NGUITools.AddChild(_panel, pcuiPrefab).GetComponent<FriendPCUINameConfig>();
		pcuiConfig.transform.localPosition = new Vector3(0f, 0f, -25f);
		pcuiConfig.OnBack = new System.Action(this.ConfigBack);
	}

	/// <summary>
	/// Passing null as parent works because _panel still exists, so only contents is rebuilt.
	/// FakeHiding has already nulled contents, so the early-return guard does not trigger. The
	/// saved page index is then restored.
	/// </summary>
	private void ConfigBack()
	{
		this.SetupUIWidgets(null);
		this.EnterPage(this.page);
	}

	/// <summary>
	/// Builds in a fixed order: top title, item scroll panel, then arrows. A page left with
	/// FakeHiding rebuilds here, and each build also runs the DayPassPage check.
	/// </summary>
	private void SetupUIWidgets(GameObject parent)
	{
		if (this.contents != null)
		{
			return;
		}
		if (this._panel == null)
		{
			this._panel = NGUITools.AddChild(parent);
			this._panel.name = "SystemPagePanel";
			this._panel.AddComponent<UIPanel>();
		}
		// 天数已過才顯示
		if (DayPassPage.DayPast && !CourseManager.IsTraining)
		{
			_manager.PushPage("DayPassPage");
		}
		this.contents = NGUITools.AddChild(this._panel);
		this.contents.name = "SystemPageContents";
		this.contents.transform.localPosition = new Vector3();
        SetupAniTop();
		this.SetupItems();
		this.SetupArrow();
		this.PlayAnimation("enter", null);
	}

	/// <summary>
	/// Item data is a snapshot of the filtered table taken at build time, so predicate changes
	/// appear only after the next rebuild.
	/// </summary>
	private void SetupItems()
	{
		TouchScrollPanel.Properties pro = new TouchScrollPanel.Properties();
		pro.itemPrefab = Resources.Load("UILocal/Prefabs/SystemPageItem") as GameObject;
		pro.pageDistance = 1024f;
		pro.Data = GetAvaliableItems().ToArray();
		pro.layoutCallback = new TouchScrollPanel.LayoutPage(this.LayoutItems);
		pro.makeItemCallback = new TouchScrollPanel.MakeItem(this.MakeItem);
		// Six per page matches the fixed six-iteration loops in LayoutItems and OnBtnBackPage, and
		// the page arithmetic in UpdateArrows.
		pro.itemsPerPage = 6;
		pro.btnClickedCallback = new TouchScrollPanel.BtnClicked(this.OnBtnClicked);
		pro.scrollPageChanged = new TouchScrollPanel.PageChanged(this.OnPageChanged);
		this.itemPanel = TouchScrollPanel.CreatePanel(contents, Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, pro);
	}

	/// <summary>
	/// Places the prepaid-gift button at a fixed position and wires the click to
	/// OnPrepaidGiftClick. It also adds a course step, a sound and a double-click guard.
	/// </summary>
	private void SetupPrepaidGiftButton(GameObject parent)
	{
		PrepaidGiftButton button = PrepaidGiftButton.Show(parent, new Vector3(-431f, 155f, 0f), string.Empty);
		MainUIGeneral.AddUIButtonMessage(button.gameObject, base.gameObject, "OnPrepaidGiftClick", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(button.gameObject, "systemPage", "prePaidGiftBtn");
		MainUIGeneral.AddUIButtonSoundPlayer(button.gameObject, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button.gameObject);
	}

	/// <summary>
	/// Advances the course using the clicked button's CourseButton, then schedules the switch to
	/// StoreGiftPage.
	/// </summary>
	private void OnPrepaidGiftClick(GameObject src)
	{
		CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
		this.PlayAnimation("leave", "OnLeaveCompleted_PrepaidGift");
	}

    public void OnLeaveCompleted_PrepaidGift()
	{
		this.FakeHiding();
		this._manager.PushPage("StoreGiftPage");
	}

	/// <summary>
	/// Called by the scroll panel for each item object. The same ItemData is assigned to both Data
	/// and Sprite. Handlers are added only when the button has no UIButtonMessage yet, so a reused
	/// item is not wired twice. callbackAdapter is the method name invoked on itemPanel.
	/// </summary>
	private void MakeItem(GameObject aniItem, object data, string callbackAdapter)
	{
		SystemPageItem lii = aniItem.GetComponent<SystemPageItem>();
		lii.Data = data as SystemPage.ItemData;
		lii.Sprite = data as SystemPage.ItemData;
		if (lii.Button.GetComponent<UIButtonMessage>() == null)
		{
			MainUIGeneral.AddUIButtonMessage(lii.Button.gameObject, itemPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
			MainUIGeneral.AddUIButtonSoundPlayer(lii.Button.gameObject, MainUIGeneral.SoundAgree);
			MainUIGeneral.AddDoubleClickPreventer(lii.Button.gameObject);
		}
	}

	/// <summary>
	/// Expects exactly six items: i / 3 picks the column (0 to 2 left, 3 to 5 right) and i % 3
	/// picks the row. Items under "FirstPage" start off-screen at ±680 and tween to ±205.25,
	/// staggered 0.1 s per row. Items under "NextPage" are placed directly near ±210. Any other
	/// parent leaves the position at the origin.
	/// </summary>
	private void LayoutItems(GameObject[] aniItems)
	{
		for (int i = 0; i < 6; i++)
		{
			Vector3 position = new Vector3();
			if (aniItems[i].transform.parent.name == "FirstPage")
			{
				position.x = i / 3 == 0 ? -680f : 680f;
				// y = unit/2 − unit·row + shift. With itemUnit.y = 100 and itemYShift = 0, rows 0,
				// 1 and 2 land at 50, −50 and −150.
				position.y = this.itemUnit.y - this.itemUnit.y / 2 - this.itemUnit.y * (i % 3) + itemYShift;
			}
			else if (aniItems[i].transform.parent.name == "NextPage")
			{
				position.x = i / 3 == 0 ? -209.9972f : 209.9975f;
				position.y = this.itemUnit.y - this.itemUnit.y / 2 - this.itemUnit.y * (i % 3) + itemYShift;
			}
			
			aniItems[i].transform.localPosition = position;
			if (aniItems[i].transform.parent.name == "FirstPage")
			{
				TweenPosition tp = aniItems[i].AddComponent<TweenPosition>();

				if (i / 3 == 0)
				{
					tp.duration = 0.2f;
					tp.delay = 0.1f * i;
					tp.animationCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0f, 0f, -1f, 1f), new Keyframe(0.8f, 1f), new Keyframe(1f, 0.99f, -1f, 1f) });
					tp.from = new Vector3(-680f, aniItems[i].transform.localPosition.y, 0f);
					tp.to = new Vector3(-205.25f, aniItems[i].transform.localPosition.y, 0f);
				}
				else
				{
					tp.duration = 0.2f;
					tp.delay = 0.1f * (i % 3);
					tp.animationCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0f, 0f, -1f, 1f), new Keyframe(0.8f, 1f), new Keyframe(1f, 0.99f, -1f, 1f) });
					tp.from = new Vector3(680f, aniItems[i].transform.localPosition.y, 0f);
					tp.to = new Vector3(205.25f, aniItems[i].transform.localPosition.y, 0f);
				}

				// Btn is assigned only when at least one item sits under "FirstPage".
				Btn = aniItems;
			}
		}
	}

	/// <summary>
	/// Slides item i off-screen to x = ±1136 over 0.2 s. The wait comes after the tween starts, so
	/// the six coroutines started together all begin moving in the same frame.
	/// </summary>
	private IEnumerator DelayTweenPos(int i)
	{
		if (i / 3 == 0)
		{
			TweenPosition.Begin(Btn[i], 0.2f, new Vector3(-1136f, Btn[i].transform.localPosition.y, 0f));
		}
		else
		{
			TweenPosition.Begin(Btn[i], 0.2f, new Vector3(1136f, Btn[i].transform.localPosition.y, 0f));
		}
		yield return new WaitForSeconds(0.1f);
	}

	/// <summary>
	/// The arrow buttons send EnterPreviousPage and EnterNextPage by name to this page's
	/// GameObject. Each also gets a course step, a sound and a double-click guard.
	/// </summary>
	private void SetupArrow()
	{
		GameObject go = NGUITools.AddChild(this.contents, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
		go.name = "Ani_Arrow";
		this.leftArrow = go.transform.FindChild("LButton").gameObject;
		MainUIGeneral.AddCourseButton(this.leftArrow, "systempageswitch", "prev");
		MainUIGeneral.AddUIButtonMessage(this.leftArrow, base.gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(this.leftArrow, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(this.leftArrow);
		this.rightArrow = go.transform.FindChild("RButton").gameObject;
		MainUIGeneral.AddCourseButton(this.rightArrow, "systempageswitch", "next");
		MainUIGeneral.AddUIButtonMessage(this.rightArrow, base.gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(this.rightArrow, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(this.rightArrow);
		go.transform.localPosition = new Vector3(0f, -50f, -1f);
	}

	/// <summary>
	/// clipName is not used by this method. A non-null callback is run by name via Invoke after
	/// 0.25 s, which is the delay every navigation in this class relies on. contents must be
	/// non-null when this is called.
	/// </summary>
	private void PlayAnimation(string clipName, string callback)
	{
		if (this.contents.animation != null)
		{
		}
		if (callback != null)
		{
			Invoke(callback, 0.25f);
		}
	}

    /// <summary>
    /// Creates the title bar inside contents with OnBtnBackPage as its button callback. aniTop is
    /// kept so the back action can slide it.
    /// </summary>
    void SetupAniTop()
    {
        topTitle = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(5000009), null, null, CommonData.Instance.TranslatedString(5000011), OnBtnBackPage, "kf_title_p45", true);
        topTitle.gameObject.name = "Ani_Top";
        aniTop = topTitle.gameObject;
    }

    /// <summary>
    /// Uses the same debounce flag as OnBtnClicked, and only the left button acts. The title moves
    /// up 70 units, all six items slide out, and LeavePage runs after 0.4 s so the 0.2 s tweens
    /// finish first. This relies on Btn having been set by LayoutItems.
    /// </summary>
    void OnBtnBackPage(bool isLeft)
    {
        if (!GameApp.Instance.SelfData.IsSystemPageClickBtn)
        {
            GameApp.Instance.SelfData.IsSystemPageClickBtn = true;
            Main.Instance.SystemPageBtnClickCD();

            if (isLeft)
            {
                TweenPosition.Begin(aniTop, 0.2f, new Vector3(aniTop.transform.localPosition.x, aniTop.transform.localPosition.y + 70, aniTop.transform.localPosition.z));

                for (int i = 0; i < 6; i++)
                {
                    StartCoroutine(DelayTweenPos(i));
                }
                Invoke("LeavePage", 0.4f);
            }
        }
    }

    /// <summary>
    /// Pops every page down to index 0, then pushes MainPage, so the back action always lands on
    /// the main page.
    /// </summary>
    void LeavePage()
    {
        this.FakeHiding();
        this._manager.PopPagesTo(0);
        this._manager.PushPage("MainPage");
    }

	/// <summary>
	/// Adds the Animation component only once per contents object, registering clip 0 as "enter"
	/// and clip 1 as "leave".
	/// </summary>
	private void SetupAnimations()
	{
		if (contentsAni != null && contentsAni.Length > 0)
		{
			if (this.contents.animation == null)
			{
				this.contents.AddComponent<Animation>();
				this.contents.animation.AddClip(contentsAni[0], "enter");
				this.contents.animation.AddClip(contentsAni[1], "leave");
			}
		}
	}

	/// <summary>
	/// lastPage is ceil(n / perPage) − 1. With 13 items and 6 per page, 13 / 6 = 2 with remainder
	/// 1, giving 2; with 12 items it is 2 − 1 = 1. With 0 items it is −1, so the right arrow is
	/// hidden.
	/// </summary>
	private void UpdateArrows()
	{
		int lastPage = this.itemPanel.Data.Length / this.itemPanel.ItemsPerPage + ((this.itemPanel.Data.Length % this.itemPanel.ItemsPerPage == 0) ? -1 : 0);
		if (this.page == 0)
		{
			this.leftArrow.SetActive(false);
		}
		else
		{
			this.leftArrow.SetActive(true);
		}
		if (this.page >= lastPage)
		{
			this.rightArrow.SetActive(false);
		}
		else
		{
			this.rightArrow.SetActive(true);
		}
	}

	/// <summary>
	/// Moves the scroll panel first, then refreshes arrow visibility from the stored page index.
	/// </summary>
	public void EnterPreviousPage()
	{
		this.itemPanel.PrevPage();
		this.UpdateArrows();
	}

	public void EnterNextPage()
	{
		this.itemPanel.NextPage();
		this.UpdateArrows();
	}

	/// <summary>
	/// The stored index changes only when it is below the panel's current page; the panel itself is
	/// always set to the target page. Show and ConfigBack both pass this.page, so the target
	/// normally equals the stored value.
	/// </summary>
	private void EnterPage(int to)
	{
		if (this.page < this.itemPanel.Page)
		{
			this.page = to;
		}
		this.itemPanel.Page = to;
	}

	/// <summary>
	/// Registered as the scroll panel's scrollPageChanged callback, so swipes also update the
	/// stored page and the arrows.
	/// </summary>
	private void OnPageChanged(TouchScrollPanel src)
	{
		this.page = this.itemPanel.Page;
		this.UpdateArrows();
	}

	/// <summary>
	/// Removes the web view component and contents immediately but keeps _panel and Allpanel.
	/// Dialogs can then be parented to _panel, and ConfigBack can rebuild the contents.
	/// </summary>
	private void FakeHiding()
	{
		if (this.webView != null)
		{
			UnityEngine.Object.Destroy(this.webView);
		}
		UnityEngine.Object.DestroyImmediate(this.contents);
		this.CleanPart();
	}

	/// <summary>
	/// Nulling contents is what lets the next SetupUIWidgets call rebuild instead of returning
	/// early.
	/// </summary>
	private void CleanPart()
	{
		this.contents = null;
		this.webView = null;
	}

	/// <summary>
	/// Used by Hide after _panel is destroyed. It also drops the panel, arrow and scroll-panel
	/// references so nothing points at destroyed objects.
	/// </summary>
	private void CleanUp()
	{
		this.CleanPart();
		this._panel = null;
		this.leftArrow = null;
		this.rightArrow = null;
		this.itemPanel = null;
	}

	private void Start()
	{
	}

	private void OnDestroy()
	{
		this.contentsAni = null;
		this._content = null;
		this._Title = null;
		this._manager = null;
		this._panel = null;
		this.contents = null;
		this.leftArrow = null;
		this.rightArrow = null;
		this.itemPanel = null;
		this.itemDataList = null;
		this.webView = null;
	}

	private bool NotifyConfigEnabled()
	{
		return true;
	}

	/// <summary>
	/// One menu entry: the label ID and texture name for its button, the action run on click, and
	/// an optional visibility predicate.
	/// </summary>
	public class ItemData
	{
		/// <summary>
		/// A predicate returning false hides the entry at build time, and a null predicate means
		/// always shown.
		/// </summary>
		public delegate bool ValidateFN();

		public int labelID;
		public System.Action callback;
		public SystemPage.ItemData.ValidateFN validate;
		public string textureName;

		public ItemData(int id, System.Action fn1, SystemPage.ItemData.ValidateFN fn2, string Name)
		{
			this.labelID = id;
			this.callback = fn1;
			this.validate = fn2;
			this.textureName = Name;

		}
	}
}
