/*
 * Builds the system information menu. Start creates one prefab button for each feature whose
 * SelfData flag does not switch it off, and every created button shares the single click handler
 * OnBtnClicked, which matches the clicked object against the button fields and runs that feature.
 * Features push another page through manager and then tear down this page's contents through
 * FakeHiding, open an external URL or mail client, show a message box on PagePanel, or request a
 * promo reward whose reply arrives through a listener set just before the request. Logout clears
 * several login services and, after a short delay, resets app data and loads the UpdatePage scene.
 */
using UnityEngine;
using System;
using Game;
using System.Collections.Generic;

public class InformationPageContents : MonoBehaviour
{
	public GameObject announcementBtn;
	public GameObject officialWebBtn;

	public GameObject contactUsBtn;
	public GameObject fanPageBtn;
	public GameObject appraisalBtn;
	public GameObject BindUserBtn;
	public GameObject GetBackAccountBtn;
	public GameObject LogOutBtn;
	public GameObject PersonalBtn;
	public GameObject PromoCodeBtn;
	public GameObject ActivityBtn;
	public GameObject FreeGameBtn;
	public GameObject RenameBtn;
	public GameObject UnityAdsBtn;
    public ScrollPanel scrollPanel;

    private SystemPageNew systemPageNew;
	public UIPanel PagePanel;

	public UIPageManager manager;
	public WebViewObject webView;
	public GameObject contents;
	public UIGrid Grid;

	/// <summary>
	/// Page name that OnLeaveCompleted pushes; ExchangePromoCode sets it before starting the
	/// delayed leave.
	/// </summary>
	private string nextPage = string.Empty;

    List<GameObject> infoBtn = new List<GameObject>();


	void Start()
	{
        // The official-site button appears only when a non-empty website address is set, and every
        // other button appears unless its "...Off" flag is in SelfData.Flags. Buttons are added to
        // the scroll view in the order of these calls.
        if (Game.GameApp.Instance.SelfData.OfficialWebsite != null && Game.GameApp.Instance.SelfData.OfficialWebsite != string.Empty)
            SetupBtn(ref officialWebBtn, 5001237, "officialWebBtn", "officialWebBtn", "kf_n1_p047");
		if (!Game.GameApp.Instance.SelfData.Flags.Contains("FanPageOff"))
			SetupBtn(ref fanPageBtn, 5001208, "fanPageBtn", "fanPageBtn", "kf_n1_p049");
		if (!Game.GameApp.Instance.SelfData.Flags.Contains("AppraisalOff"))
			SetupBtn(ref appraisalBtn, 5001215, "appraisalBtn", "appraisalBtn", "kf_n1_p050");
		if (!Game.GameApp.Instance.SelfData.Flags.Contains("PromoCodeOff"))
			SetupBtn(ref PromoCodeBtn, 5001206, "PromoCodeBtn", "PromoCodeBtn", "kf_k08_p49");
		if (!Game.GameApp.Instance.SelfData.Flags.Contains("BindAccountOff"))
			SetupBtn(ref BindUserBtn, 5001503, "BindUserBtn", "BindUserBtn", "kf_k06_p07");
		if (!Game.GameApp.Instance.SelfData.Flags.Contains("ActivityOff"))
			SetupBtn(ref ActivityBtn, 5001235, "ActivityBtn", "ActivityBtn", "kf_k08_p33_1");
        if (!Game.GameApp.Instance.SelfData.Flags.Contains("FreeGameOff"))
            SetupBtn(ref FreeGameBtn, 5001238, "appraisalBtn", "appraisalBtn", "kf_n1_p050");
		if (!Game.GameApp.Instance.SelfData.Flags.Contains("RenameOff"))
			SetupBtn(ref RenameBtn, 5131001, "renameBtn", "renameBtn", "kf_k02_p15_2");
		if (!Game.GameApp.Instance.SelfData.Flags.Contains("UnityAdsOff"))
			SetupBtn(ref UnityAdsBtn, 5131102, "UnityAdsBtn", "UnityAdstn", "kf_n1_p048");


        if (!Game.GameApp.Instance.SelfData.Flags.Contains("ContactUsOff"))
            SetupBtn(ref contactUsBtn, 5001204, "contactUsBtn", "contactUsBtn", "kf_n1_p048");

		if (!Game.GameApp.Instance.SelfData.Flags.Contains("LogOutOff"))
            SetupBtn(ref LogOutBtn, 5001508, "LogOutBtn", "LogOutBtn", "kf_n1_p028");
	}

	void Update()
	{
	}

    /// <summary>
    /// Instantiates the SystemInfoBtn prefab as a child of the scroll view and writes the new
    /// object back through ref, so the field that OnBtnClicked compares against holds this
    /// instance. The label gets the translated text for textID and the icon gets the given sprite
    /// name. onClick is cleared before OnBtnClicked is added, so that handler is the button's only
    /// click delegate.
    /// </summary>
    void SetupBtn(ref GameObject Btn, int textID, string courseNumber, string btnName, string iconName)
    {
        Btn = NGUITools.AddChild(scrollPanel.ScrollView.gameObject, Resources.Load("UILocal/Prefabs/SystemInfoBtn") as GameObject);
		Btn.name = btnName;
        string showingString = CommonData.Instance.TranslatedString(textID);
        Btn.GetComponent<SystemInfoBtn>().label.text = showingString;

		Btn.GetComponent<SystemInfoBtn>().icon.spriteName = iconName;
        MainUIGeneral.AddCourseButton(Btn, "systempage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(Btn, MainUIGeneral.SoundAgree);
        var uibtn = Btn.GetComponent<UIButton>();
        uibtn.onClick.Clear();

        EventDelegate.Add(uibtn.onClick, OnBtnClicked);

    }


    /// <summary>
    /// Clicks are ignored while SelfData.IsClickBtn is set; the first click raises it and calls
    /// Main.Instance.BtnClickCD. The clicked object comes from UIButton.current and is compared by
    /// reference with each field in turn, so announcementBtn, GetBackAccountBtn and PersonalBtn,
    /// which Start never creates, match only when assigned elsewhere.
    /// </summary>
    public void OnBtnClicked()
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
        GameObject ClickedButton = UIButton.current.gameObject;

		if (announcementBtn == ClickedButton)
		{
			OnlineAnnouncement();
		}else if (officialWebBtn == ClickedButton)
		{
			OpenOfficialWeb();
		}else if (contactUsBtn == ClickedButton)
		{
			ReportIssues();
		}else if (fanPageBtn == ClickedButton)
		{
			FanPage();
		}else if (appraisalBtn == ClickedButton)
		{
			AppraiseScore();
		}else if (BindUserBtn == ClickedButton)
		{
            BindUser();
		}else if (GetBackAccountBtn == ClickedButton)
		{
			GetBackAccount();
		}else if (LogOutBtn == ClickedButton)
		{
			Logout();
		}else if (PersonalBtn == ClickedButton)
		{
			PersonalCenter();
		}else if (PromoCodeBtn == ClickedButton)
		{
			ExchangePromoCode();
		}else if (ActivityBtn == ClickedButton)
		{
			ShowActivity();
		}else if (FreeGameBtn == ClickedButton)
		{
			Debug.Log("FreeGameBtn");
			ShowFreeGame();
		}else if (RenameBtn == ClickedButton){
			Debug.Log("RenameBtn");
			DoRename();	
		}else if (UnityAdsBtn == ClickedButton){
			Debug.Log("RenameBtn");
			ShowUnityAds();	
		}
	}
	}
	
	void ShowFreeGame()
	{
		// The static flag is raised before the page is pushed, and this page's contents are torn
		// down afterwards.
		SystemPageNew.toInfoPage = true;
		manager.PushPage("FreeGameAnnouncement");
		FakeHiding();
	}
	/// <summary>
	/// Asks for confirmation of a rename. The first rename (RenameTimes 0) is free, and later ones
	/// cost the entry of MoreNumTable row 200201 at the next rename count. For example, RenameTimes
	/// 2 gives realTime 3 and price = row[3], and the message shows the name, 3 and that price.
	/// </summary>
	void DoRename()
	{
		UIMessageBoxInfo info = new UIMessageBoxInfo();
		info.title = CommonData.Instance.TranslatedString(5131001);
		
		int renameTimes = PlayerData.Instance.RenameTimes;
		int price = 0;
		if(renameTimes >0 ){
			int realTime = renameTimes+1;
			var moreNumStyle = CommonData.Instance.MoreNumTable.Data[200201];
			price = moreNumStyle[realTime];
			info.infomation = string.Format(MainUIGeneral.FormatString(5131003),PlayerData.Instance.Name,realTime,price);
		}else{
			info.infomation = string.Format(MainUIGeneral.FormatString(5131002),PlayerData.Instance.Name);
		}
		info.okString = CommonData.Instance.TranslatedString(5000014);
		info.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);
		
		
		UIMessageBox.Show(info, PagePanel, () =>
		{	
			// Runs on confirmation. With too few gold coins, a second box offers the coin store;
			// otherwise the name input page opens in rename mode. Because price stays 0 on the
			// free path, that path always reaches the name input.
			if(PlayerData.Instance.GoldCoin < price){
				// to Buy gold coin
				Action Buygoldcoin = delegate()
				{
					// Records the click, returns the page stack to its first page, then opens the
					// coin selection store page.
					UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterStoreCoinSelectPage);
					manager.PopPagesTo(0);
					manager.PushPage("StoreCoinSelectPage");
		
				};			
				UIMessageBox.Show(PagePanel, 
				                  CommonData.Instance.TranslatedString(5000031),
				                  CommonData.Instance.TranslatedString(5001111),CommonData.Instance.TranslatedString(8000001),Buygoldcoin,
				                  CommonData.Instance.TranslatedString(5000661),null);
				                
			}else{
				
				string newName = string.Empty;
				// The static showType is set before PushPage so the input page can read it when it
				// opens.
				UIPlayerNameInput.nowType = UIPlayerNameInput.showType.rename;
				var page = manager.PushPage("UIPlayerNameInput") as UIPlayerNameInput; 
				page.OnConfirm = () =>
				{
					newName = page.selectedName;
					if(newName != string.Empty){
						
					}
				};	
			}
			
		},
		
		null);
	}
	void ShowUnityAds()
	{
		UnityAdsManager.Show(2);
	}

	void OnBtnInfo()
	{
		Debug.Log("Info");
		UIMessageBoxInfo info = new UIMessageBoxInfo();
		info.title = CommonData.Instance.TranslatedString(5000031);
		info.infomation = MainUIGeneral.FormatString(5000391);
		info.okString = CommonData.Instance.TranslatedString(5000014);
		UIMessageBox.Show(info, PagePanel, null);
	}

	/// <summary>
	/// Tries the Facebook app profile link first and opens strURL only when that call returned
	/// within one second of real time. A longer gap, such as when switching apps suspends the game,
	/// skips the browser fallback.
	/// </summary>
	static public void OpenFacebookURL(string id, string strURL)
	{
		var lastTime = Time.realtimeSinceStartup;
		Application.OpenURL("fb://profile/" + id);
		if (Time.realtimeSinceStartup - lastTime <= 1.0f)
			Application.OpenURL(strURL);
	}

	void FanPage()
	{
		OpenFacebookURL(Game.GameApp.Instance.FanPageID, Game.GameApp.Instance.FanPageURL);

		// The single OnGetPromoReward listener is replaced before the request is sent, so the
		// reply to "facebooklike" is handled here. On Succeed, the mail fetch time is reset, the
		// mail and main page markers are set and the inbox is fetched; any other result shows the
		// other message.
		Game.GameApp.Instance.MsgHandler.Listener.OnGetPromoReward = (webMsg)=>{
			Game.GetPromoReward getPromoReward = webMsg as Game.GetPromoReward;
			if(getPromoReward.eResult == Game.GetPromoReward.eActivityReward.Succeed){

				Game.GameApp.Instance.SelfData.ResetMailGotTime();

				UIMessageBox.Show(PagePanel, 5000031, 5001209, 5000014);
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail_Friend);
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.MainPage);
				Game.GameApp.Instance.MsgHandler.GetPersonalInbox(OnGetMailInbox);

			}else{
				UIMessageBox.Show(PagePanel, 5000031, 5001210, 5000014);
			}
		};
		Game.GameApp.Instance.MsgHandler.GetPromoReward("facebooklike");
	}

	void AppraiseScore()
	{
		// Follows the same reply flow as FanPage, but only Succeed and Already show a message, and
		// any other result is ignored. The listener is set before ShowAppPage and the
		// "appraiseScore" request.
		Game.GameApp.Instance.MsgHandler.Listener.OnGetPromoReward = (webMsg)=>{
			Game.GetPromoReward getPromoReward = webMsg as Game.GetPromoReward;
			if(getPromoReward.eResult == Game.GetPromoReward.eActivityReward.Succeed){
				
				Game.GameApp.Instance.SelfData.ResetMailGotTime();
				
				UIMessageBox.Show(PagePanel, 5000031, 5001209, 5000014);
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.MainPage);
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail_Friend);
                Game.GameApp.Instance.MsgHandler.GetPersonalInbox(OnGetMailInbox);
				
			}else if( getPromoReward.eResult == Game.GetPromoReward.eActivityReward.Already)
			{
				UIMessageBox.Show(PagePanel, 5000031, 5001210, 5000014);
			}
		};
		Game.GameApp.Instance.ShowAppPage();
		Game.GameApp.Instance.MsgHandler.GetPromoReward("appraiseScore");
	}

	/// <summary>
	/// Called when the inbox request returns; it only sets the Mail marker, whatever the message
	/// holds.
	/// </summary>
	void OnGetMailInbox(WebMsg msg)
	{
		StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Mail);
	}

	public void OnlineAnnouncement()
	{
		SystemPageNew.toInfoPage = true;
		manager.PushPage("OnlineAnnouncement");
		FakeHiding();
	}

	public void OpenOfficialWeb()
	{
		Application.OpenURL(Game.GameApp.Instance.SelfData.OfficialWebsite);
	}

	/// <summary>
	/// Picks one reporting route in this order: e-mail when ReportIssueByEMail is set, a log line
	/// under PelvoNoSDKLogin, the service report for Google Play Games or Game Center logins, the
	/// report URL on the UC platform, and otherwise a signed request to the server.
	/// </summary>
	void ReportIssues()
	{
		//temporary use this to differentiate whether to use mail
		if (Game.GameApp.Instance.CheckFlag("ReportIssueByEMail")) 
		{
			// The mail is composed only after the player closes the message box. The subject
			// carries the player name, and the body carries the account ID, device model and OS.
			UIMessageBox.Show(PagePanel, 5000031, 5001227, 5000014, () =>
			{
				var subject = string.Format(MainUIGeneral.FormatString(5001228),Game.GameApp.Instance.SelfData.Name);
				var body = string.Format(
					MainUIGeneral.FormatString(5001224),
					Game.GameApp.Instance.SelfData.AccountID, SystemInfo.deviceModel, SystemInfo.operatingSystem);
				
				SendEmail(Game.GameApp.Instance.ReportIssueURL, subject, body);
			});
		}
		else if (Game.GameApp.Instance.CheckFlag("PelvoNoSDKLogin")) 
		{
			Debug.Log("PelvoNoSDK should be called from iOS/Android device!");
		}
		else if (Game.GameApp.Instance.Flags.Contains("GooglePlayGamesLogin"))
		{
			CDaemon<PelvoNoLiteMediator>.Instance.ShowServiceReport();
		}
		else if (Game.GameApp.Instance.Flags.Contains("GameCenterLogin"))
		{
			CDaemon<PelvoNoLiteMediator>.Instance.ShowServiceReport();
		}
        else if (Game.GameApp.Instance.Platform == Game.PlatformKind.UC)
        {
            Application.OpenURL(Game.GameApp.Instance.ReportIssueURL);
        }
        else
        {
            Main.Instance.ShowUILoadingBox("login/reportIssue");
            // Sends device, account, character, guild, currency, language, version and build data.
            // Guild fields use ?., so a player without a guild sends nulls for them. A loading box
            // keyed by the request path stays up until the callback removes it.
            WebService.CWebService.Request("login/reportIssue", string.Empty, new
            {
                deviceName = SystemInfo.deviceName,
                deviceModel = SystemInfo.deviceModel,
                deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier,
                operatingSystem = SystemInfo.operatingSystem,
                userWebID = Game.GameApp.Instance.SelfData.AccountID,
                userID  = Game.PlayerData.Instance.CharacterID,
                userName = Game.GameApp.Instance.SelfData.Name,
                userPartyName = Game.PlayerData.Instance.GuildData?.GetGuildName,
                userLoginType = Game.PlayerData.LoginType,
                userAccountType = Game.GameApp.Instance.Operator.ToString(),
                userName96 = Game.GameApp.Instance.SelfData.Name,
                userPartyName96 = Game.PlayerData.Instance.GuildData?.GetGuildName,
                userUUID = Game.PlayerData.Instance.Account.ToString(),
                userLevel = Game.PlayerData.Instance.Level.ToString(),
                teamUUID = Game.PlayerData.Instance.GuildData?.GetID,
                teamName96 = Game.PlayerData.Instance.GuildData?.GetGuildName,
                teamLevel = Game.PlayerData.Instance.GuildData?.GetLevel.ToString(),
                gold = Game.PlayerData.Instance.GoldCoin.ToString(),
                totalPaid = Game.PlayerData.Instance.accumulatedGold.ToString(),
                UICulture = Game.GameApp.Instance.Language,
                versionString = ConstData.bundleVersion,
                platform = Game.GameApp.Instance.Platform.ToString(),
                isDebug = Debug.isDebugBuild ? 1 : 0,
                serverID = Game.GameApp.Instance.SelfData.ServerID
            },
            result =>
            {
                Main.Instance.RemoveUILoadingBox("login/reportIssue");
                // On a reply with no error whose "result" is true, "data" is appended to "url" as
                // the query string; for example, url "u" and data "s" open "u?s". An error or a
                // false result falls back to ReportIssueURL.
                if (!result.IsError && result.jsonValue.Get<bool>("result", false))
                {
                    var signature = result.jsonValue.Get<string>("data", string.Empty);
                    var issueURL = result.jsonValue.Get<string>("url", string.Empty);
                    issueURL = issueURL + "?" + signature;
                    Application.OpenURL(issueURL);
                }
                else
                {
                    Application.OpenURL(Game.GameApp.Instance.ReportIssueURL);
                }
            });
        }
	}
	
	
	/// <summary>
	/// Opens the device mail client through a mailto link, with the address, subject and body as
	/// query parameters; the subject and body are escaped first.
	/// </summary>
	void SendEmail(string email, string _subject, string _body) 
	{
        string subject = EscapeURL(_subject);
        string body = EscapeURL(_body);
		Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }
	
    string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

	void PlayAnimation(string clipName, string callback)
	{
		if(contents.animation != null)
		{
		}

		// When callback is non-null, the method of that name on this component is called 0.25
		// seconds later by Invoke.
		if (callback != null)
			Invoke(callback, 0.25f);
	}

	public void BindUser()
	{
		// The first two branches and the Game Center check are separate statements, so the
		// qualezaer case runs BindiSGameUser and then also one of the later two bindings.
		if (Game.GameApp.Instance.CheckFlag("PelvoNoSDKLogin")) 
		{
			Debug.Log("PelvoNoSDK should be called from iOS/Android device!");
		}
		else if (Game.GameApp.Instance.IsQualeZa)
		{
			BindiSGameUser();
		}
		if (Game.GameApp.Instance.CheckFlag("GameCenterLogin"))
		{
			BindGameCenterUser();
		}
		else
		{
			BindFbUser();
		}
	}

	/// <summary>
	/// Adds a BindPelvoNoScreen component to this object and removes it again once its Bind
	/// callback fires.
	/// </summary>
	void BindiSGameUser()
	{
		var screen = gameObject.AddComponent<BindPelvoNoScreen>();
		screen.Bind(() => {
			var component = screen;
			Destroy(component);
		});
	}

	void BindGameCenterUser()
	{
	}

	void BindFbUser()
	{
		
	}

	void _BindFbUser(string userId, string access_token)
	{

	}

	void GetBackAccount()
	{

	}

	/// <summary>
	/// Shows a confirmation box. Only the confirm choice runs pelvoNoLogout; cancel closes the box
	/// with no other effect.
	/// </summary>
	void Logout()
	{
		int contentKey = 5001510;
		UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5001508), CommonData.Instance.TranslatedString(contentKey),
		                  CommonData.Instance.TranslatedString(5000014),
		                  ()=>{
			pelvoNoLogout();
		}
		,
		                  CommonData.Instance.TranslatedString(5000023),()=>{
			return;
		}
		);
	}
	
	void pelvoNoLogout()
	{
		// Weibo logins leave through WeiboLogout and return early, skipping every step below.
		if (GameSettings.WeiboLogin)
		{
			WeiboLogout();
			return;
		}

		if(Game.PlayerData.LoginType == "Auth")
		{
			Main.Instance.topFrame.UpdateInviteCodeHasInputCode(0);
		}

		// Local pelvoNo data and the Play Games and PelvoNoLite sessions are cleared at once. The
		// server logout, data reset and scene change wait 0.5 seconds in the delayed call.
		pelvoNo.DeleteAll();
		CDaemon<PlayGamesMediator>.Instance.SignOut();
		CDaemon<PelvoNoLiteMediator>.Instance.Logout();
		CDaemon.DelayCall(0.5f, () =>
		               {
			if (Game.GameApp.Instance.Initialized)
			{
				Game.GameApp.Instance.MsgHandler.Logout();
			}
			Game.GameApp.Instance.ResetData();
			Debug.Log("Current LoadLevelName = " + Application.loadedLevelName);
			// The scene loads only when the game is not already on LOGOScene or UpdatePage, so
			// logging out from those scenes does not reload them.
			if(Application.loadedLevelName != "LOGOScene" && Application.loadedLevelName != "UpdatePage"){
				Debug.Log("Not in logo scene or UpdatePage, try redirect to UpdatePage");
				Application.LoadLevel("UpdatePage");
			}

		}
		               );
	}
	
	void WeiboLogout()
	{
		// Both stored Weibo keys are removed if present, and PlayerPrefs is saved before returning
		// to login so the removal persists.
		if (PlayerPrefs.HasKey("Weibo_UID"))
			PlayerPrefs.DeleteKey("Weibo_UID");
		if (PlayerPrefs.HasKey("Weibo_Token"))
			PlayerPrefs.DeleteKey("Weibo_Token");
		PlayerPrefs.Save();
		Game.GameApp.Instance.BackToLogin();
	}

	void PersonalCenter()
	{
		if (Debug.isDebugBuild)
			Debug.Log("EnterPlatformMenu");
	}

	void ExchangeCoupon()
	{
		
		// Opens a full-screen web view for coupon redemption. Its query carries a redirect address
		// built on GameURL and the player's account ID.
		var args = new Dictionary<string, object>();
		//先跳转到ISGame验证查询服再转回到本游戏。
		args.Add("redirect_uri", Game.GameApp.Instance.GameURL + "promo/redeemReward_DorreNix");
		args.Add("uid", Game.GameApp.Instance.SelfData.AccountID);
		var url = "http://www.publisher.example/k3/coupon?" + CWebCommon.BuildQueryString(args);
		
		Rect rect = new Rect(0,0,Screen.width, Screen.height);
		webView = WebViewObject.OpenWebView(rect, url, 
		                                    (msg)=>{
			// Every message destroys the web view object and clears the field. "OK" also resets
			// the mail fetch time and shows the success text, and any message other than "close"
			// or "OK" shows the failure text.
			if(msg == "close")
			{
				Destroy(webView.gameObject);
			}
			else if(msg == "OK")
			{
				Destroy(webView.gameObject);
				Game.GameApp.Instance.SelfData.ResetMailGotTime();
				UIMessageBox.Show(PagePanel, 5000031, 5005004, 5000014);
			}
			else
			{
				Destroy(webView.gameObject);
				UIMessageBox.Show(PagePanel, 5000031, 5005005, 5000014);
			}
			webView = null;
		}
		);
		webView.EnableCloseButton(true);
		// The CLOSE event removes the WebViewObject component and clears the field, apart from the
		// message callback above.
		webView.eventHandler += (ev, msg)=>{
			if(ev == WebViewObject.webEvent.CLOSE)
			{
				Destroy(webView);
				webView = null;
			}
		};
		
		KeyBindEmpty empty = webView.gameObject.AddComponent<KeyBindEmpty>();
		empty.Initialize(webView.gameObject, KeyCode.None);
	}

	void ExchangePromoCode()
	{
		// nextPage is set before the delayed leave because OnLeaveCompleted reads it about 0.25
		// seconds later.
		nextPage = "PromoCodeRedeemedPage";
		PlayAnimation("leave", "OnLeaveCompleted");
	}

	/// <summary>
	/// Tears down this page's visible part: any web view component is destroyed, contents is
	/// destroyed at once rather than at frame end, and CleanPart drops both references.
	/// </summary>
	void FakeHiding()
	{
		if(webView != null)
			Destroy(webView);
		DestroyImmediate(contents);
		CleanPart();
	}

	void CleanPart()
	{
		contents = null;
		webView = null;
	}

	/// <summary>
	/// Called by name through PlayAnimation's Invoke. It pushes the stored page and then hides this
	/// page's contents.
	/// </summary>
	public void OnLeaveCompleted()
	{
		manager.PushPage(nextPage);
		FakeHiding();
	}

	private void ShowActivity()
	{
	}
}
