/*
 * Builds and runs a system menu page with four tabs (settings, help, information and language),
 * each loading its own prefab under a shared content area. Show creates the panel and contents
 * root. SetupAniTop then builds the tab bar, and SetupMain loads the tab recorded in LastClick, or
 * the information tab when the static toInfoPage flag is set. The tab handlers swap the child page
 * and record LastClick. Leaving tweens the header away, shrinks the child page and, after a delay,
 * pops back to the main page. Hide destroys the panel so the next Show rebuilds it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SystemPageNew : UIPageManager.UIPage {
		
	/// <summary>
	/// The tab content now on screen; each tab handler destroys it before loading the next one, and
	/// the leave handlers tween its scale to zero.
	/// </summary>
	private GameObject childPage;
    public GameObject aniTop;
    /// <summary>
    /// Tab index: 0 settings, 1 help, 2 information, 3 language. It outlives Hide, so the next Show
    /// reopens the last tab; a value outside 0 to 3 opens no tab at all.
    /// </summary>
    public int LastClick;
	
	


	
	GameObject topframe;
	GameObject panel		= null;
	GameObject contents		= null;
	UIPageManager manager	= null;
	WebViewObject webView	= null;
	string title			= null;
	string announcements	= null;
	
	/// <summary>
	/// Alignment for the text prepared by FAQ, Strategy or About: TopLeft for the first two, Top
	/// for About.
	/// </summary>
	UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	
	WidgetsCollector widgetCollector = null;
	public string Title {
		get { return title; }
	}
	public string Contents {
		get { return announcements; }
	}

	public UIWidget.Pivot Pivot {
		get { return pivot; }
	}
	/// <summary>
	/// True only when the app has the PelvoNoSDKLogin flag and the player's flags also contain
	/// PelvoNoSDK.
	/// </summary>
	public static bool PelvoNoSDK {
		get {
			return Game.GameApp.Instance.CheckFlag ("PelvoNoSDKLogin") &&
					Game.PlayerData.Instance.Flags.Contains ("PelvoNoSDK");
		}
	}
	
	void FAQ()
	{
		title = "kf_title_p47";
		// TryGetValue leaves announcements null when the FAQ key is absent, and Replace below
		// needs a non-null string, so the key must be present.
		CommonData.Instance.OptionInfoTable.Data.TryGetValue ("FAQ", out announcements);
		// Turns HTML line breaks into newlines for the label, so a<br>b becomes two lines.
		announcements = announcements.Replace ("<br>", "\n");
		pivot = UIWidget.Pivot.TopLeft;
	}
	void Strategy()
	{
		title = CommonData.Instance.TranslatedString (5001216);
		CommonData.Instance.OptionInfoTable.Data.TryGetValue ("GuideBook", out announcements);
		announcements = announcements.Replace ("<br>", "\n");
		pivot = UIWidget.Pivot.TopLeft;
	}
	void About()
	{
		title = "kf_title_p48";
		CommonData.Instance.OptionInfoTable.Data.TryGetValue ("About", out announcements);
		// Unlike FAQ and Strategy, a missing About entry becomes an empty string, which
		// string.Format then returns unchanged.
		announcements = string.IsNullOrEmpty (announcements) ? string.Empty : MainUIGeneral.FormatString(announcements);
		// Placeholder {0} receives the platform followed by Ver. and the server version; {1}
		// receives the language.
		announcements = string.Format (announcements,
		                               Game.GameApp.Instance.Platform + " Ver. " + ServerInterface.Version (),
		                               ServerInterface.GetLanguage ());
		pivot = UIWidget.Pivot.Top;
	}

	// Use this for initialization
	void Start () {
		
	}

	// Update is called once per frame
	void Update () {
		
	}

	public override string Name {
		get { return "SystemPageNew"; }
	}
	public override void Show (UIPageManager.UIPage p) {
        // Calls PushTopObj on the shared top frame, whose topObj and topBack the leave handlers
        // later tween, and then builds widgets under the given page's panel.
        Main.Instance.topFrame.PushTopObj();
        SetupUIWidgets(p.PagePanel.gameObject);
	}

	public override void Hide () {
		if (webView != null)
		{
			GameObject.Destroy (webView);
		}
		// DestroyImmediate removes the panel and every child at once, including contents and the
		// loaded tab, so nothing from this page lingers into a following Show.
		GameObject.DestroyImmediate (panel);
		CleanPart ();
	}
	/// <summary>
	/// Needs panel to exist; after Hide clears it, this getter throws until Show builds the panel
	/// again.
	/// </summary>
	public override UIPanel PagePanel {
		get{ return panel.GetComponent<UIPanel> ();}
	}

	public override void Initialize (UIPageManager manager) {
		this.manager = manager;
	}
    public static bool toInfoPage = false;
	void SetupUIWidgets(GameObject parent) {

		// Unity treats a destroyed object as null, so once Hide has destroyed the panel and its
		// contents child, this check lets Show build again. While the page is showing, the check
		// stops repeated calls from adding duplicates.
		if ( contents != null ) { return; }
		
		/*
		 *  panel
		 */
		if ( panel == null ) {

			panel       = NGUITools.AddChild (parent);
			panel.name  = "SystemPagePanel";
			panel.AddComponent<UIPanel> ();
			// Depth 2 orders this panel above NGUI panels of lower depth.
			panel.GetComponent<UIPanel> ().depth = 2;
		}
		
		
		
		/*
		 * Contents area, local pos is (0, 0, 0).
		 */
		contents = NGUITools.AddChild (panel);
		contents.name = "SystemPagePanelContents";
		contents.transform.localPosition = Vector3.zero;		
		//-----------

        
		SetupAniTop();
        SetupMain();

    }

    void SetupMain()
    {
        // The prefab's WidgetsCollector holds the references that the indexed accessors below
        // read; the prefab is shifted 110 units right of contents.
        widgetCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/SystemPagePanelv3") as GameObject).GetComponent<WidgetsCollector>();
        widgetCollector.transform.localPosition = new Vector3(110, 0, 0);
        // toInfoPage is a one-shot request: it is cleared before use and opens the information tab
        // regardless of LastClick.
        if (toInfoPage)
        {
            toInfoPage = false;
            OnBtnClicked_info();
        }
        else
        {
            if (LastClick == 0)
            {
                // Every branch disables SetBtn. Branches 0, 1 and 3 repeat the matching click
                // handler's load and tween without recording the click or calling OnTopBtnClick;
                // branch 2 calls OnBtnClicked_info outright.
                SetBtn.GetComponent<UIButton>().isEnabled = false;
                childPage = NGUITools.AddChild(systemContents, Resources.Load("UILocal/Prefabs/SystemSetPageContents") as GameObject);
                childPage.transform.localPosition = new Vector3(-60, -60, 0);
                // Starting at scale 0.01 and tweening to 1 over 0.2 seconds makes the page grow in
                // at its position.
                childPage.transform.localScale = Vector3.one * 0.01f;
                TweenScale.Begin(childPage, 0.2f, Vector3.one);
            }
            else if (LastClick == 1)
            {
                SetBtn.GetComponent<UIButton>().isEnabled = false;
                childPage = NGUITools.AddChild(systemContents, Resources.Load("UILocal/Prefabs/HelpPageContents") as GameObject);
                childPage.transform.localPosition = new Vector3(-100, 0, 0);
                childPage.transform.localScale = Vector3.one * 0.01f;
                TweenScale.Begin(childPage, 0.2f, Vector3.one);
            }
            else if (LastClick == 2)
            {
                SetBtn.GetComponent<UIButton>().isEnabled = false;
                OnBtnClicked_info();
            }
            else if (LastClick == 3)
            {
                SetBtn.GetComponent<UIButton>().isEnabled = false;
                childPage = NGUITools.AddChild(systemContents, Resources.Load("UILocal/Prefabs/LanguagesPageContents") as GameObject);
                childPage.transform.localPosition = new Vector3(-100, 0, 0);
                childPage.transform.localScale = Vector3.one * 0.01f;
                TweenScale.Begin(childPage, 0.2f, Vector3.one);
            }

        }
    }

    void SetupAniTop()
    {

        // TITLE, btnName and CallBack are parallel arrays: entry i of each describes tab i, whose
        // index matches the LastClick value that tab's handler sets, and 4 is their length.
        string[] TITLE = new string[4] { CommonData.Instance.TranslatedString(5001201), CommonData.Instance.TranslatedString(5001216), CommonData.Instance.TranslatedString(5001218), CommonData.Instance.TranslatedString(5001205) };
        string[] btnName = new string[4] { "SetBtn", "HelpBtn", "InfoBtn", "LanguageBtn" };
        List<EventDelegate.Callback> CallBack = new List<EventDelegate.Callback>() { OnBtnClicked_set, OnBtnClicked_help, OnBtnClicked_info, OnBtnClicked_language };
        UIGeneralTopTitle temp = UIGeneralTopTitle.ShowTop(contents, CommonData.Instance.TranslatedString(5001201),
            LeavePage,
            GotoMainPage, TITLE, btnName, CallBack, 4, LastClick, false);
        // Kept so the click and leave handlers can reach the UIGeneralTopTitle component.
        aniTop = temp.gameObject;
    }

    /// <summary>
    /// Plays the same exit animation as LeavePage, but also calls
    /// CourseManager.NextStepForSendMessage here, before LeaveThisPage calls it again after the
    /// delay.
    /// </summary>
    void GotoMainPage()
    {
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024f, 0f, 0f));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
        // For a 1136 by 640 screen, x is 568 - 888 - 17 = -337 and y is 320 + 115 = 435, keeping
        // the object's current z.
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + (Main.Instance.GetGameeScreenSize().x / 2 - 888) - 17, Main.Instance.GetGameeScreenSize().y / 2 + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0f, Main.Instance.GetGameeScreenSize().y / 2 + 120, 0f));
        CourseManager.Instance.NextStepForSendMessage();
        TweenScale.Begin(childPage, 0.2f, Vector3.zero);
        // Invoke finds LeaveThisPage by its name, so renaming that method stops it from running.
        // The 0.3 second delay lets the 0.2 second tweens finish first.
        base.Invoke("LeaveThisPage", 0.3f);
    }

    /// <summary>
    /// Slot 0 of collects is the parent for tab content and slots 1 to 5 are the named button
    /// objects. Before SetupMain creates widgetCollector, Unity's object-to-bool test makes these
    /// accessors return null.
    /// </summary>
    GameObject systemContents { get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null; } }
    GameObject SetBtn { get { return widgetCollector ? widgetCollector.collects[1] as GameObject : null; } }
    GameObject HelpBtn { get { return widgetCollector ? widgetCollector.collects[2] as GameObject : null; } }
    GameObject InfoBtn { get { return widgetCollector ? widgetCollector.collects[3] as GameObject : null; } }
    GameObject LanguageBtn { get { return widgetCollector ? widgetCollector.collects[4] as GameObject : null; } }
    GameObject EscBtn { get { return widgetCollector ? widgetCollector.collects[5] as GameObject : null; } }

    /// <summary>
    /// The label accessors read slots 6 to 9 without that null test, so they need SetupMain to have
    /// run.
    /// </summary>
    UILabel Label_Set { get { return (widgetCollector.collects[6] as GameObject).GetComponent<UILabel>(); } }
    UILabel Label_Help { get { return (widgetCollector.collects[7] as GameObject).GetComponent<UILabel>(); } }
    UILabel Label_Info { get { return (widgetCollector.collects[8] as GameObject).GetComponent<UILabel>(); } }
    UILabel Label_Language { get { return (widgetCollector.collects[9] as GameObject).GetComponent<UILabel>(); } }
    
    /***********************************/

		
		
		
	
	
	void SetupBtn (GameObject button, string courseNumber) {
		
		// Registers the button as a course button under this page's name and adds the agree sound.
		// It then replaces any earlier onClick handlers with onBtnClicked, so calling this again
		// never stacks handlers.
		MainUIGeneral.AddCourseButton (button, "SystemPageNew", courseNumber);

		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree );
		UIButton _button = button.GetComponent<UIButton>();
		_button.onClick.Clear();
		EventDelegate.Add(_button.onClick, onBtnClicked);
	}
	
	void SetupBtn (GameObject button, string text, string courseNumber) {

        // Expects a direct child named Label carrying a UILabel; FindChild returns null otherwise,
        // and this line then throws.
        button.transform.FindChild("Label").GetComponent<UILabel>().text = text;
		
		MainUIGeneral.AddCourseButton (button, "SystemPageNew", courseNumber);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree );
		UIButton _button = button.GetComponent<UIButton>();
		_button.onClick.Clear();
		EventDelegate.Add(_button.onClick, onBtnClicked);
	}
	
	void SetupBtn (GameObject button, int textID, string courseNumber) {
		// Translates the text ID and passes the result to the string overload.
		SetupBtn (button, CommonData.Instance.TranslatedString(textID), courseNumber);
	}
	
	/*
	 *  ------------------------------------ event function area.
	 */
	void ResizeSprite (GameObject button) {			
	}
	
	void TakeColor (GameObject button) {
	}
	
	public void onBtnClicked () {
	}
    				
    public void OnBtnClicked_set()
    {
        // Each tab handler runs in the same order: record the click, set LastClick, select the tab
        // in the bar, destroy the old page, then load and scale in the new one.
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.SystemPage, UIButtonRecordTable.buttonName.enterSystemSetPage, false);
        LastClick = 0;
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(0);
        destoryOtherPage(this.childPage);
        // Object.Destroy takes effect at the end of the frame, so the old page briefly coexists
        // with the new one under systemContents.
        childPage = NGUITools.AddChild(systemContents, Resources.Load("UILocal/Prefabs/SystemSetPageContents") as GameObject);
        childPage.transform.localPosition = new Vector3(-60, -60, 0);
        childPage.transform.localScale = Vector3.one * 0.01f;
        TweenScale.Begin(childPage, 0.2f, Vector3.one);

    }
	public void OnBtnClicked_help()
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.SystemPage, UIButtonRecordTable.buttonName.enterHelpPage, false);
        LastClick = 1;
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(1);
        destoryOtherPage(this.childPage);
        childPage = NGUITools.AddChild(systemContents, Resources.Load("UILocal/Prefabs/HelpPageContents") as GameObject);
        childPage.transform.localPosition = new Vector3(-100, 0, 0);
        childPage.transform.localScale = Vector3.one * 0.01f;
        TweenScale.Begin(childPage, 0.2f, Vector3.one);
	}
	public void OnBtnClicked_info()
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.SystemPage, UIButtonRecordTable.buttonName.enterInformationPage, false);
        LastClick = 2;
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(2);
        // When SetupMain opens this tab first, no childPage exists yet; destoryOtherPage also
        // skips a null page on its own.
        if (this.childPage != null)
        destoryOtherPage(this.childPage);
        childPage = NGUITools.AddChild(systemContents, Resources.Load("UILocal/Prefabs/InformationPageContents") as GameObject);
        childPage.transform.localPosition = new Vector3(-100, 80, 0);
        // The information page gets this page's panel, manager, contents root and webView
        // reference; reading PagePanel needs panel to be built.
        childPage.GetComponent<InformationPageContents>().PagePanel = PagePanel;
        childPage.GetComponent<InformationPageContents>().manager = manager;

        childPage.GetComponent<InformationPageContents>().contents = contents; 
        childPage.GetComponent<InformationPageContents>().webView = webView;

        childPage.transform.localScale = Vector3.one * 0.01f;
        TweenScale.Begin(childPage, 0.2f, Vector3.one);
	}
	public void OnBtnClicked_language()
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.SystemPage, UIButtonRecordTable.buttonName.enterLanguagePage, false);
        LastClick = 3;
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(3);
        destoryOtherPage(this.childPage);
        childPage = NGUITools.AddChild(systemContents, Resources.Load("UILocal/Prefabs/LanguagesPageContents") as GameObject);
        childPage.transform.localPosition = new Vector3(-100, 0, 0);
        childPage.transform.localScale = Vector3.one * 0.01f;
        TweenScale.Begin(childPage, 0.2f, Vector3.one);
	}
			
	/// <summary>
	/// Marks one tab as selected by disabling its button and enabling the other three; all four
	/// objects must carry a UIButton.
	/// </summary>
	void changeBtnState (GameObject source,
	                     GameObject otherBtn01,
	                     GameObject otherBtn02,
	                     GameObject otherBtn03 ) {

		source.GetComponent<UIButton>().isEnabled = false;
		otherBtn01.GetComponent<UIButton>().isEnabled = true;
		otherBtn02.GetComponent<UIButton>().isEnabled = true;
		otherBtn03.GetComponent<UIButton>().isEnabled = true;
	}
	
	/// <summary>
	/// Acts on the childPage field, which each caller replaces with a new page right after.
	/// </summary>
	public void destoryOtherPage (GameObject lastPage) {
		if (this.childPage != null) { Object.Destroy(this.childPage); }//delete old

	}

    void LeavePage()
    {
        // Over 0.2 seconds, slides the tab strip 1024 units left and moves the side buttons to the
        // screen edges at height 120, the same as in GotoMainPage.
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024f, 0f, 0f));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + (Main.Instance.GetGameeScreenSize().x / 2 - 888) - 17, Main.Instance.GetGameeScreenSize().y / 2 + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0f, Main.Instance.GetGameeScreenSize().y / 2 + 120, 0f));
        TweenScale.Begin(childPage, 0.2f, Vector3.zero);
        base.Invoke("LeaveThisPage", 0.3f);
    }

    void LeaveThisPage()
    {
        CourseManager.Instance.NextStepForSendMessage();
        // Pops the manager's pages down to index 0, then pushes MainPage.
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");		
    }

	void FakeHiding () {
		// Hides the content without destroying it, so SetupUIWidgets still sees contents as built
		// and will not rebuild.
		contents.SetActive (false);	
	}
	
	void CleanPart () {
		// Clears references only; Hide has already destroyed the objects themselves.
		panel = null;
		webView = null;
	}
	
	void CleanUp () {
		CleanPart ();
		panel = null;
	}
	/*
	 *  ------------------------------------ event function area end.
	 */
	
	
	void RefreshBtnState() {

	}


    void OnDestroy()
    {
        // Drops references when the component is destroyed; no objects are destroyed here.
        this.announcements = null;
        this.title = null;
        this.manager = null;
        this.panel = null;
        this.contents = null;
        this.webView = null;
    }
}
