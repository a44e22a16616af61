using System;
using System.Collections;
using System.Collections.Generic;
using Game;
using UnityEngine;


public class OnlineAnnouncement : UIPageManager.UIPage
{
	public AnimationClip[] contentsAni;
	private UIPageManager.UIPage topPage;

	private string nextPage;
	private bool IsShow = false;
    public bool IsShowBtn = false;

	/// <summary>
	/// Per-account flag for the hide-pop-ups toggle, stored in PlayerPrefs under the account ID
	/// followed by "_ToDayShow"; it reads 0 when never set. The setter writes only when
	/// LoginPage.portalAccountId is non-zero, so otherwise a toggle stores nothing.
	/// </summary>
	public static int ToDayShow {
		get {
			return PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "_ToDayShow", 0);
		}
		set { 
			if (LoginPage.portalAccountId != 0) {
				PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "_ToDayShow", value);	
			}
		}
	}

	/// <summary>
	/// Upper-case name of the platform kind, or "ALL" when the kind is None.
	/// </summary>
	public static string Platform {
		get {
			PlatformKind platform = Game.GameApp.Instance.Platform;
			switch (platform) {
			case PlatformKind.None:
				return "ALL";
			default:
				return platform.ToString().ToUpper();
			}
		}
	}

	public static String Language {
		get { return Game.GameApp.Instance.Language; }
	}

	public override string Name {
		get { return "OnlineAnnouncement"; }
	}
	
	private GameObject panel;
	private GameObject contents;
	private WidgetsCollector widgetCollector;
	private GameObject linkButton;

	private UIPageManager manager;
	List<Bulletin> bulletin;
	List<Bulletin> popbulletin;
	List<GameObject> postTexture = new List<GameObject>();
	List<GameObject> contentList = new List<GameObject>();
	/// <summary>
	/// Pop only when pop bulletins are wanted and the full board is not; every other combination,
	/// including both flags on, gives Common. It is evaluated on each read, so flipping the GameApp
	/// flags changes the mode.
	/// </summary>
	private Bulletin.Kind shopType { get { return (needToShowPopBulletin && !needToShowBulletin) ? Bulletin.Kind.Pop : Bulletin.Kind.Common;}}
	private bool needToShowPopBulletin { get { return GameApp.Instance.ShowPopBulletin; }}
	private bool needToShowBulletin { get { return GameApp.Instance.ShowBulletin; }}

	public override void Show (UIPageManager.UIPage p)
	{
		// The calling page decides where leaving goes: ServerEnterPage and SystemPageNew return to
		// themselves, any other page leads to MainPage.
		if (p is ServerEnterPage) {
			nextPage = "ServerEnterPage";
		} else if (p is SystemPageNew) {
            nextPage = "SystemPageNew";
        }
        else {
			nextPage = "MainPage";
		}
		
		if (Main.Instance != null) {
            // The top frame is pushed and slid only when the page will not return to
            // SystemPageNew. Its x is half the screen width minus 905 and its y half the screen
            // height plus 115; on a 1920x1080 screen topObj goes to (55, 655) and topBack to (0,
            // 660).
            if("SystemPageNew" != nextPage)
            {
                Main.Instance.topFrame.PushTopObj();
                TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0f + (Main.Instance.GetGameeScreenSize().x / 2f - 888f) - 17f, Main.Instance.GetGameeScreenSize().y / 2f + 115f, Main.Instance.topFrame.topObj.transform.localPosition.z));
                TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0f, Main.Instance.GetGameeScreenSize().y / 2f + 120f, 0f));
            }
		}
		
		// Contents already exist, so the board is on screen and is not rebuilt; the panel itself
		// is reused across calls until Hide destroys it.
		if (contents != null) {
			return;
		}
		
		if (panel == null) {
			panel = NGUITools.AddChild(p.PagePanel.gameObject);
			panel.name = "OnlineAnnouncementPanel";
			panel.AddComponent<UIPanel>();
		}

		// When the player has chosen to hide pop-ups, the flags are switched so shopType turns to
		// Common and the full board is shown.
		if (OnlineAnnouncement.ToDayShow == 1) {
			GameApp.Instance.ShowPopBulletin = false;
			GameApp.Instance.ShowBulletin = true;
		}

		topPage = p;
        // Game bulletins come first, then the others of the same kind, so the last entry of the
        // combined list is the one whose link is used when leaving.
        bulletin = GameApp.Instance.ActivityData.GetKindOfGameBulletins(this.shopType);
		List<Bulletin> tempBulletin = GameApp.Instance.ActivityData.GetKindOfBulletins(this.shopType);
		bulletin.AddRange (tempBulletin);

		if (this.shopType == Bulletin.Kind.Pop) {
			this.IsShowBtn = true;
		} else
			this.IsShowBtn = false;

		// With nothing to show, or when StartLesson() returns true, the page leaves at once;
		// contents are still null here, so LeaveCall only schedules its callback.
		if( bulletin.Count <= 0 || (CommonData.Instance.LessonTable != null && CommonData.Instance.LessonTable.StartLesson()))
		{
			LeaveCall();
		}
		else
		{
			if(null != Main.Instance)
				Main.Instance.DisabelBottomButton(true);
			for(int i = 0; i < bulletin.Count; i++)
			{
                if (bulletin[i].m_HyperLink != null && bulletin[i].m_HyperLink.Contains("page://") == true && i < bulletin.Count - 1)
				{
					bulletin[i].m_HyperLink = string.Empty;
				}
			}

			lastBull = bulletin[bulletin.Count - 1];
			LoadBulletinPic(topPage.PagePanel.gameObject);
		}
	}
	
	/// <summary>
	/// Destroys the whole panel at once, drops references and textures through CleanUp, and
	/// re-enables the bottom buttons.
	/// </summary>
	public override void Hide ()
	{
        IsShowBtn = false;
		GameObject.DestroyImmediate(panel);
		CleanUp();
		
		if (null != Main.Instance)
			Main.Instance.DisabelBottomButton(false);
	}

    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
	
	/// <summary>
	/// Serves both the Back button (Common mode) and the OK button (Pop mode), since SetupBtn wires
	/// both here; UIButton.current tells them apart.
	/// </summary>
	public void OnBtnClicked()
	{
		GameObject button = UIButton.current.gameObject;
		if (button == this.BackBtn)
		{
			// When the full board is closed while pop bulletins are still wanted, turning
			// ShowBulletin off makes shopType read Pop on the next build.
			if (shopType == Bulletin.Kind.Common && this.needToShowPopBulletin)
			{
				GameApp.Instance.ShowBulletin = false;
				// 把下一頁改回OnlineAnnouncement，才可以看到另一個排程
				this.nextPage = "OnlineAnnouncement";
				TweenScale.Begin(widgetCollector.gameObject, 0.2f, Vector3.zero);
			}
			else
			{
				UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl,UIButtonRecordTable.buttonName.enterNewbieStep_02,true);
				TweenScale.Begin(widgetCollector.gameObject, 0.2f, Vector3.zero);
			}
			// The 0.3 s delay lets the 0.2 s shrink tween finish before the page is swapped.
			Invoke("OnLeaveCompleted", 0.3f);
		}
		else
		{
			// In Pop mode each OK press shows the next bulletin, since PlayContents removes the
			// one it shows. With three bulletins: setup shows the first (2 left), OK shows the
			// second (1 left), OK shows the third (0 left), and the next OK closes.
			if (bulletin.Count > 0 && shopType == Bulletin.Kind.Pop)
			{
				PlayContents();
			}
			else
			{
				TweenScale.Begin(widgetCollector.gameObject, 0.2f, Vector3.zero);
				Invoke("OnLeaveCompleted", 0.3f);
				// After the pop sequence ends, the flags are set so the next build is the full
				// board.
				GameApp.Instance.ShowPopBulletin = false;
				GameApp.Instance.ShowBulletin = true;

				// The link is the last bulletin's, so it opens with the OK of the last pop-up only.
				if(lastBull != null && string.IsNullOrEmpty(lastBull.m_HyperLink) == false && lastBull.m_HyperLink.Contains("http://"))
				{
					Application.OpenURL(lastBull.m_HyperLink);
				}
			}
		}
	}

	private void GotoURL() // 重新連接到公告
	{
		Application.OpenURL(this.lastBull.m_HyperLink);
	}

    private Bulletin lastBull;
	private void LeaveCall()
	{
        if(IsLastBullEnterPage())
		{
			PlayAnimation("leave", "OnLeaveCompleted3");
		}
		else
		{
			PlayAnimation("leave", "OnLeaveCompleted");
		}
	}

	/// <summary>
	/// Shows a message box whose single OK button pops pages back to SystemPageNew through
	/// OnLeaveCompleted2.
	/// </summary>
	private void ShowEmptyProductListMessage()
	{
		UIMessageBoxInfo info = new UIMessageBoxInfo();
		info.title = CommonData.Instance.TranslatedString(5000031);
		info.infomation = CommonData.Instance.TranslatedString(5000391);
		info.okString = CommonData.Instance.TranslatedString(5000014);
		System.Action OkCallback = new System.Action(this.OnLeaveCompleted2);
		System.Action[] callbacks = new System.Action[]
		{
			OkCallback
		};
		UIMessageBox box = UIMessageBox.Show(info, this.panel, callbacks);
	}

    private bool IsLastBullEnterPage()
    {
        return lastBull != null && string.IsNullOrEmpty(lastBull.m_HyperLink) == false && lastBull.m_HyperLink.Contains("page://");
    }

    /// <summary>
    /// When going to MainPage with RecommendModel at 0, only the first Recommend-type activity
    /// counts. If it is available and not yet shown today, a Recommend panel opens with its
    /// parameters and RecommendModel becomes 1 so it is not offered again. Otherwise, or when no
    /// such activity exists, the contents are hidden without touching the page stack and the main
    /// page refreshes. This branch returns in every case, so the PelvoNoSDK log is reached only
    /// after the pop-and-push.
    /// </summary>
    public void OnLeaveCompleted()
    {
		Debug.Log("pageName: " + nextPage, null);

		if(nextPage == "MainPage" && ServerEnterPage.RecommendModel == 0)
		{
			bool isShow = false;
			foreach(KeyValuePair<int, Activity> item in GameApp.Instance.ActivityData.Activities)
			{
				if(item.Value.Type == ActivityType.Recommend)
				{
					if(item.Value.IsAvailable && Recommend.DailyShowRecommend == 0)
					{
						isShow = true;
						ServerEnterPage.RecommendModel = 1;
						GameObject RecommendPanel = NGUITools.AddChild(Main.Instance.topFrame.PagePanel.gameObject, Resources.Load("UILocal/Prefabs/Recommend") as GameObject);
						Recommend RecommendComponent = RecommendPanel.GetComponent<Recommend>();
						RecommendComponent.cardsID = item.Value.Info.m_Parameters;
					}
					else
					{
						FakeHiding();
						Main.Instance.SetEventGiftList();
						Main.Instance.CheckPage();
					}
					return;
				}
			}
			if(!isShow)
			{
				FakeHiding();
				Main.Instance.SetEventGiftList();
				Main.Instance.CheckPage();
				return;
			}
		}
		else
		{
			// Every other case replaces this page with nextPage, which can be this page again when
			// Back asked for the pop sequence.
			manager.PopPage();
			manager.PushPage(nextPage);
		}

		if(SystemPageNew.PelvoNoSDK)
		{
			Debug.Log("PelvoNoSDK should be called from iOS/Android device!", null);
		}
	}
	
	public void OnLeaveCompleted2()
	{
		Debug.Log("pageName: " + nextPage, null);
        
        manager.PopPagesTo("SystemPageNew");
	}

    public void OnLeaveCompleted3()
    {
        manager.PopPagesTo(0);

        string backText = lastBull.m_HyperLink;
        backText = backText.Replace("page://", string.Empty);
        Debug.Log("pageName: " + backText, null);
        manager.PushPage(backText);

    }
	
	void Start ()
	{
	}
	
	/// <summary>
	/// Indices 0 to 9 of the AnnouncementPageContents prefab's WidgetsCollector; the prefab's order
	/// must match these accessors, with Announcements at index 2 and Title at index 3.
	/// </summary>
	private GameObject OKBtn { get { return widgetCollector.collects[0] as GameObject; } }
	private GameObject BackBtn { get { return widgetCollector.collects[1] as GameObject; } }
	
	private UILabel Title { get { return (widgetCollector.collects[3] as GameObject).GetComponent<UILabel>(); } }
	private UILabel Announcements { get { return (widgetCollector.collects[2] as GameObject).GetComponent<UILabel>(); } }
	
	private UIScrollBar ScrollBar { get { return (widgetCollector.collects[4] as GameObject).GetComponent<UIScrollBar>(); } }
	private UIScrollView ScrollView { get { return (widgetCollector.collects[5] as GameObject).GetComponent<UIScrollView>(); } }
	
	private GameObject BulletinBoard { get { return widgetCollector.collects[6] as GameObject; } }
	private GameObject PopBoard { get { return widgetCollector.collects[7] as GameObject; } }
	
	private GameObject ToDayBtn { get { return widgetCollector.collects[8] as GameObject; } }
	private UISprite OkorNo { get { return (widgetCollector.collects[9] as GameObject).GetComponent<UISprite>(); } }
	
	private void LoadBulletinPic(GameObject topPage)
	{
		// Skips the board entirely when the toggle button would be shown and ToDayShow is already
		// 1.
		if( this.IsShowBtn && OnlineAnnouncement.ToDayShow == 1 )
		{
			LeaveCall();
		}
		else
		{
			// Every non-empty picture URL is downloaded in its own coroutine; the UI is built only
			// after all report back, or right away when there are none.
			List<string> fileURL = new List<string>();
			foreach (Bulletin cell in this.bulletin)
			{
				if (string.IsNullOrEmpty(cell.m_PictureURL) == false)
				{
					fileURL.Add(cell.m_PictureURL);
				}
			}

			if (fileURL.Count <= 0)
			{
				SetupUIWidgets(topPage);
			}
			else
			{
				if(null != Main.Instance)
					Main.Instance.ShowUILoadingBox("loadBulletinPic");
                else if (UpdatePage.Instance != null)
                {
                    UpdatePage.Instance.ShowLoadingBox("loadBulletinPic");
                }

				// waitLoading is the same list object as fileURL, and each finished download
				// removes one entry from it.
				this.topPageRec = topPage;
				this.waitLoading = fileURL;
				picMap = new Dictionary<string, Texture>();
			
				foreach (string url in fileURL)
				{
					StartCoroutine(LoadWWWPic(url));
				}
			}
		}
	}

	/// <summary>
	/// Stores the texture under its URL, or null on error, so a failed picture still counts as
	/// finished and AddTexture later leaves it empty.
	/// </summary>
	private IEnumerator LoadWWWPic(string fileURL)
	{
		using (WWW www = new WWW(fileURL))
		{
			yield return www;

			if (string.IsNullOrEmpty(www.error))
			{
				picMap[fileURL] = www.texture;
			}
			else
			{
				picMap[fileURL] = null;
			}

			this.CheckAllPicDone(fileURL);
		}
	}

	/// <summary>
	/// Runs once per download. The loading-box removal is requested on every call, but the widgets
	/// are built only when waitLoading is empty. A URL listed twice starts two downloads and each
	/// removes one entry, so the count still reaches zero.
	/// </summary>
	private void CheckAllPicDone(string url)
	{
		if(null != Main.Instance)
			Main.Instance.RemoveUILoadingBox("loadBulletinPic");
        if (UpdatePage.Instance != null)
        {
            UpdatePage.Instance.RemoveLoadingBox("loadBulletinPic");
        }

		waitLoading.Remove(url);
		if (waitLoading.Count <= 0)
		{
			SetupUIWidgets(this.topPageRec);
		}
	}
	
	/// <summary>
	/// Builds a fresh contents object under the panel, fills it, and scales it from zero to full
	/// size over 0.4 s.
	/// </summary>
	private void SetupUIWidgets(GameObject parent)
	{
		contents = NGUITools.AddChild(this.panel);
		contents.name = "OnlineAnnouncementContents";
		contents.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		SetupMain();
		SetupAnimations();
		
		SetupContents();
		
		PlayAnimation("enter", null);
		contents.transform.localScale = Vector3.zero;
		TweenScale.Begin(this.contents, 0.4f, Vector3.one);
	}
	
	/// <summary>
	/// The callback fires after 0.25 s whether or not a clip could play, so leaving also works
	/// while contents is null.
	/// </summary>
	private void PlayAnimation(string clipName, string callback)
	{
		if (contents != null && contents.animation != null)
		{
			contents.animation.Play(clipName);
		}
		
		if (!string.IsNullOrEmpty(callback))
		{
			Invoke(callback, 0.25f);
		}
	}
	
	/// <summary>
	/// Replaces any earlier collector with a new instance of the prefab at z -750 and sets up the
	/// buttons; OK and Back both get text 5000014 and both call OnBtnClicked.
	/// </summary>
	private void SetupMain()
	{
		if (widgetCollector != null)
		{
			UnityEngine.Object.Destroy(widgetCollector);
			widgetCollector = null;
		}
		
		widgetCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/AnnouncementPageContents") as GameObject).GetComponent<WidgetsCollector>();
        Title.text = CommonData.Instance.TranslatedLocalString(310);//添加公告文字在表內
		widgetCollector.gameObject.transform.localPosition = new Vector3(0, 0, -750);
		
		SetupBtn(OKBtn, 5000014, "ok");
		SetupBtn(BackBtn, 5000014, "back");

        if (this.IsShowBtn) {
            ToDayBtn.SetActive(true);
            SetupBtn_ToDayBtn(this.ToDayBtn, CommonData.Instance.TranslatedString(5064106), "OkorNo");
        } else
            ToDayBtn.SetActive(false);

		// Pop mode shows only OK and the pop board, with no title; Common mode shows Back and the
		// scrolling board.
		if (shopType == Bulletin.Kind.Pop)
		{
			Title.text = string.Empty;
			BackBtn.SetActive(false);
			BulletinBoard.SetActive(false);
			OKBtn.SetActive(true);
			PopBoard.SetActive(true);
		}
		else
		{
			BackBtn.SetActive(true);
			BulletinBoard.SetActive(true);
			OKBtn.SetActive(false);
			PopBoard.SetActive(false);
		}
	}
	
	/// <summary>
	/// Running position of the next container in the scroll view: x stays at annShiftX while y
	/// drops by each container's height.
	/// </summary>
	private float annShiftY;
	private float annShiftX;
	private Vector3 annTopPos = new Vector3(-10, 117, -1);
	private float bulltionOffset = 50f;

	private void SetupAnimations()
	{
	}
	
	private void SetupContents()
	{
		this.annShiftY = 0f;
		this.annShiftX = -365f;
		PlayContents();
	}

	private void clearTexture()
	{
		if (this.postTexture != null && 0 < this.postTexture.Count)
		{
			foreach (GameObject obj in this.postTexture)
			{
				GameObject.Destroy(obj);
			}
			this.postTexture.Clear();
		}
	}

	private void clearContentObject()
	{
		if (this.contentList != null)
		{
			foreach (GameObject obj in this.contentList)
			{
				GameObject.Destroy(obj);
			}
			this.contentList.Clear();
		}
	}
	
	/// <summary>
	/// Common mode stacks every bulletin, with a divider before all but the first. Pop mode clears
	/// the earlier containers, shows only the first remaining bulletin at the top, then removes it
	/// from the list; this is how OnBtnClicked counts what is left.
	/// </summary>
	private void PlayContents()
	{
		if (this.shopType == Bulletin.Kind.Common)
		{
			clearTexture ();

			int newsCount = 0;
			foreach (Bulletin cell in this.bulletin)
			{
				setUpBulletin(cell, newsCount != 0);

				newsCount++;
			}

			this.ScrollView.ResetPosition();
		}
		else
		{
			clearTexture ();
			clearContentObject();
			Bulletin temp = this.bulletin[0];
			setUpBulletin(temp, false, true);
			this.ScrollView.ResetPosition();
			this.bulletin.Remove (temp);
		}
	}

	/// <summary>
	/// Wraps one bulletin in a draggable container and adds divider, picture and text downward from
	/// the container's lastY. It then sizes a BoxCollider to the measured content, so the whole
	/// block can drag the scroll view.
	/// </summary>
	private void setUpBulletin(Bulletin info, bool befaultDividingline = false, bool top = false)
	{	
		GameObject container = NGUITools.AddChild(this.ScrollView.gameObject);
		container.AddComponent<UIDragScrollView>();
		BulletinContainer bulletin = container.AddComponent<BulletinContainer>();

		// 分隔線、公告圖片、公告文字
		if(befaultDividingline)
			AddDividingline(bulletin);

		if (string.IsNullOrEmpty(info.m_PictureURL) == false)
		{
			AddTexture(bulletin, 0, info.m_PictureURL);
		}

		if (string.IsNullOrEmpty(info.m_Content) == false)
		{
			AddText(bulletin, 0, info.m_Content);
		}
		
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(container.transform);
		BoxCollider collider = container.AddComponent<BoxCollider>();
		collider.size = bounds.size;
		// Content hangs down and right from the container origin, so the collider centre sits half
		// the width right and half the height down; a 700x300 block gets centre (350, -150).
		Vector2 center = new Vector2(collider.size.x / 2, -(collider.size.y / 2));
		collider.center = center;

		// In Pop mode each bulletin sits at y 0 because earlier ones are gone. Otherwise it goes
		// below the previous ones; after blocks of 300 and 200, the third starts at y -500.
		if (top == true)
		{
			container.transform.localPosition = new Vector3(this.annShiftX, 0f, -1f);
		}
		else
		{
			container.transform.localPosition = new Vector3(this.annShiftX, this.annShiftY, -1f);
		}
		
		this.annShiftY -= collider.size.y;
		CheckContentList(container);
	}
	
	private void AddDividingline(BulletinContainer bulletin)
	{
		if (!bulletin)
			return;
		
		GameObject texture = NGUITools.AddChild(bulletin.gameObject, Resources.Load("UILocal/Prefabs/BulletinDividingline") as GameObject);
		if(null != texture)
		{
			texture.transform.localPosition = new Vector3(0.0f, bulletin.lastY, -1);
			CheckPostTexture (texture);
			
			UISprite sprite = texture.GetComponent<UISprite>();
			
			texture.transform.localPosition = new Vector3(0.0f, bulletin.lastY, -1);
			// Each piece moves lastY down by its own height plus the container's offsetY.
			bulletin.lastY -= (sprite.height + bulletin.offsetY);
		}
	}
	
	private void AddTexture(BulletinContainer bulletin, int newsCount, string url)
	{
		if (!bulletin)
			return;
		
		GameObject texture = NGUITools.AddChild(bulletin.gameObject, Resources.Load("UILocal/Prefabs/SimpleTexture") as GameObject);
		if(null != texture)
		{
			texture.transform.localPosition = new Vector3(0.0f, bulletin.lastY, -1);
			CheckPostTexture (texture);
			// The placeholder stays even when the download failed; it is filled, and lastY moved,
			// only when a texture exists for this URL.
			if (this.picMap.ContainsKey(url) && null != this.picMap[url])
			{
				UITexture ut = texture.GetComponent<UITexture>();
				ut.mainTexture = this.picMap[url];
				ut.pivot = UIWidget.Pivot.TopLeft;
				ut.MakePixelPerfect();
				
				texture.transform.localPosition = new Vector3(0.0f, bulletin.lastY, -1);
				bulletin.lastY -= (ut.height + bulletin.offsetY);
			}
		}
	}

	private void AddText(BulletinContainer bulletin, int newsCount, string content)
	{
		if (!bulletin)
			return;
		
		GameObject text = NGUITools.AddChild(bulletin.gameObject, Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject);
		if(null != text)
		{
			CheckPostTexture (text);
			UILabel label = text.GetComponent<UILabel>();
			if (null != label)
			{
				// Width is fixed at 730 and the height grows with the text, so the bounds measured
				// after setting the text give the real height for stepping lastY down.
				label.overflowMethod = UILabel.Overflow.ResizeHeight;
				label.pivot = UIWidget.Pivot.TopLeft;
				label.width = 730;
				label.effectStyle = UILabel.Effect.Shadow;
				text.transform.localPosition = new Vector3(0.0f, bulletin.lastY, -1);
                label.text = MainUIGeneral.FormatString(content);
				Bounds boundss = NGUIMath.CalculateRelativeWidgetBounds(text.transform);
				bulletin.lastY -= (boundss.size.y + bulletin.offsetY);
			}
		}
	}

	/// <summary>
	/// Records each created piece so clearTexture can destroy it later; the list is made on demand.
	/// </summary>
	private void CheckPostTexture(GameObject obj)
	{
		if (this.postTexture == null)
		{
			this.postTexture = new List<GameObject>();
		}
		this.postTexture.Add(obj);
	} 

	/// <summary>
	/// Records each bulletin container so clearContentObject can destroy it between pop-ups and on
	/// cleanup.
	/// </summary>
	private void CheckContentList(GameObject obj)
	{
		if (this.contentList == null)
		{
			this.contentList = new List<GameObject>();
		}
		this.contentList.Add(obj);
	} 

	/// <summary>
	/// Wires the toggle to CheckOkorNo instead of OnBtnClicked, clearing any earlier click handlers
	/// first.
	/// </summary>
	private void SetupBtn_ToDayBtn(GameObject button, string text, string courseNumber)
	{
		UILabel labelSub = button.transform.FindChild("Label").GetComponent<UILabel>();
		labelSub.text = text;
		MainUIGeneral.AddCourseButton(button, "systempage", courseNumber);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		UIButton btn = button.GetComponent<UIButton>();
		btn.onClick.Clear();
		EventDelegate.Add(btn.onClick, new EventDelegate.Callback(this.CheckOkorNo));
	}

	/// <summary>
	/// Flips the check sprite and the stored ToDayShow between 1 and 0. IsShow starts false for
	/// each page instance, so the first press always stores 1, whatever was stored before.
	/// </summary>
	private void CheckOkorNo()
	{
		if (this.IsShow == false) {
			OkorNo.enabled = true;
			this.IsShow = true;
			OnlineAnnouncement.ToDayShow = 1;
		} else
		{
			OkorNo.enabled = false;
			this.IsShow = false;
			OnlineAnnouncement.ToDayShow = 0;
		}
	}

	private void SetupBtn(GameObject button, string text, string courseNumber)
	{
		button.GetComponentInChildren<UILabel>().text = text;
		MainUIGeneral.AddCourseButton(button, "onlineAnnouncement", courseNumber);
		UIButton btn = button.GetComponent<UIButton>();
		btn.onClick.Clear();
		EventDelegate.Add(btn.onClick, new EventDelegate.Callback(this.OnBtnClicked));
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
	}
	
	private void SetupBtn(GameObject button, int textID, string courseNumber)
	{
		this.SetupBtn(button, CommonData.Instance.TranslatedString(textID), courseNumber);
	}
	
	/// <summary>
	/// Removes only the shown contents and drops references, keeping the panel, so the next Show
	/// builds the board again while the page stays in the stack.
	/// </summary>
	private void FakeHiding()
	{
		UnityEngine.Object.Destroy(this.contents);
		this.CleanPart();
		
		if (null != Main.Instance)
			Main.Instance.DisabelBottomButton(false);
	}
	
	private void CleanPart()
	{
		topPage = null;
		contents = null;
		widgetCollector = null;
	}

	/// <summary>
	/// Besides dropping references, destroys every downloaded texture and the created pieces and
	/// containers.
	/// </summary>
	private void CleanUp()
	{
		CleanPart();
		panel = null;
		if (picMap != null)
		{
			foreach(KeyValuePair<string, Texture> item in picMap)
			{
				Texture temp = item.Value;
				Destroy(temp);
				temp = null;
			}
			picMap.Clear();
		}
		this.clearTexture ();
		this.clearContentObject ();
	}

	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

    List<string> waitLoading;
    Dictionary<string, Texture> picMap;
    GameObject topPageRec;
}
