/*
 * Builds the guild officer management page: a panel, a top tab bar whose tabs depend on the
 * viewer's guild job, and one content prefab at a time under a shared contents object. Show
 * creates the panel once and a fresh contents child, then builds the tab bar and opens the
 * application tab. Each tab handler destroys the current contentObj before loading its own prefab,
 * so only one content view is alive at a time. Server calls follow one pattern: assign a callback
 * on the shared message listener, then send; the reply refreshes content or moves pages through
 * the manager stored by Initialize. Hide destroys contents and tab bar so the next Show rebuilds
 * them.
 */
using System.Collections.Generic;

using UnityEngine;
using Game;


public class GuildManagerPage : UIPageManager.UIPage
{
    /// <summary>
    /// Handed to the flag setting box when the flag tab opens.
    /// </summary>
    public GuildPage guildPage;
    public GameObject panel;
    private GameObject contents;
    private GameObject anitop;
    /// <summary>
    /// Set only by Initialize; every navigation callback (back, main page, submit, close) uses it.
    /// </summary>
    private UIPageManager manager;
    /// <summary>
    /// The single content view under contents, replaced by each tab handler.
    /// </summary>
    private GameObject contentObj;
	public UIBottomStater UIBStater;
	/// <summary>
	/// Number of pending applications, written only when the reply lists at least one applicant.
	/// </summary>
	public int ApplicationMemberCount = 0;
	private UILabel GuildAnnounceInfo;
    private UIMessageBox AnnouncementMsgBox;

	/// <summary>
	/// Saved announcement text shown in the announcement box when there is no unsaved draft.
	/// </summary>
	public string AnnouncementStr = string.Empty;
    /// <summary>
    /// Unsaved draft kept when the user closes the announcement box; it is cleared only once the
    /// user confirms leaving.
    /// </summary>
    private string TempAnnouncementStr = string.Empty;

    public override string Name
    {
        get { return "GuildManagerPage"; }
    }

    public override void Show(UIPageManager.UIPage p)
    {
        // Show does nothing while contents exists, so calling it twice without Hide cannot
        // duplicate the content.
        if (contents!= null)
            return;

        // The panel is created once and outlives Hide, which destroys only contents and the tab
        // bar.
        if (panel == null)
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = Name + "Panel";
            panel.AddComponent<UIPanel>();
        }
        contents = NGUITools.AddChild(panel); 
        contents.name = Name + "Contents";
        contents.transform.localPosition = new Vector3(0,0);

        SetContents();
    }

    public override void Hide()
    {
        FakeHiding();
    }

    public override UIPanel PagePanel
    {
        get
        {
            return panel.GetComponent<UIPanel>();
        }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }


    void SetContents()
    {
        SetupAniTop();
		OnApplicationManagerBtnClick();
    }

    /// <summary>
    /// DestroyImmediate removes any old tab bar in the same frame before a new one is added. Master
    /// gets four tabs, VicePresident two, and any other job gets no tab bar.
    /// </summary>
    void SetupAniTop()
    {
		if (anitop != null)
		{
			GameObject.DestroyImmediate(anitop);
		}

        if (GuildMainPage.CheckJob == GuildJob.Master)
        {
            #region Master
            // Titles, icons and callbacks are parallel arrays: entry i of each makes tab i, and
            // these indices are the ones the handlers pass to OnTopBtnClick.
            string[] topTitleString = 
			{
				CommonData.Instance.TranslatedString(5061013), 
				CommonData.Instance.TranslatedString(5061014),
				CommonData.Instance.TranslatedString(5061015),
				CommonData.Instance.TranslatedString(5061016)
			};

			string[] topIconString = 
			{
				"ApplicationManager",
				"ResetFlag",
				"AddLimit",			
				"Announcement"
			};

			List<EventDelegate.Callback> topCallbackList = new List<EventDelegate.Callback>()
			{
				OnApplicationManagerBtnClick,
				OnResetFlagBtnClick,
				OnAddLimitBtnClick,
				OnAnnouncementBtnClick,
			};

			// The tab count passed here matches the length of the three arrays.
			UIGeneralTopTitle generalTopTitle = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5061012), BackClicked, GotoMainPage,
			                                                              topTitleString, topIconString, topCallbackList, 4, 0, false);
			anitop = generalTopTitle.gameObject;
			anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(0);
            #endregion
        }
        else if (GuildMainPage.CheckJob == GuildJob.VicePresident)
        {
            #region VicePresident
            // VicePresident has only the application and announcement tabs, so the announcement
            // tab sits at index 1 here instead of 3.
            string[] topTitleString =
			{
				CommonData.Instance.TranslatedString(5061013), 
                CommonData.Instance.TranslatedString(5061016)
			};

			string[] topIconString =
			{
				"ApplicationManager",
                "Announcement"
			};

			List<EventDelegate.Callback> topCallbackList = new List<EventDelegate.Callback>()
			{
				OnApplicationManagerBtnClick,
                OnAnnouncementBtnClick
			};

			UIGeneralTopTitle generalTopTitle = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5061012), BackClicked, GotoMainPage,
			                                                              topTitleString, topIconString, topCallbackList, 2, 0, false);
			anitop = generalTopTitle.gameObject;
			anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(0);
            #endregion
        }
    }

    /// <summary>
    /// Sends the guild's current level and new-member restrictions to the server before leaving;
    /// navigation happens only in the reply handler.
    /// </summary>
    void GotoMainPage()
    {
        GameApp.Instance.MsgHandler.Listener.OnSetNewAddRestriction = new MsgListener.Callback(OnGotoMainPage);
        GameApp.Instance.MsgHandler.SetNewAddRestriction(GameApp.Instance.SelfData.GuildData.LvRestriction, (GuildNewAddType)GameApp.Instance.SelfData.GuildData.NewAddRestriction);
    }

    void OnGotoMainPage(WebMsg msg)
    {
        CourseManager.Instance.NextStepForSendMessage();
        // Clears the stack down to the first page, then opens the main page on top.
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    /// <summary>
    /// Highlights tab 0, swaps in the application list prefab, gives it this page, then requests
    /// the pending applications; the reply is handled in OnGetApplicationMemberInfo.
    /// </summary>
    void OnApplicationManagerBtnClick()
	{
		anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(0);
		if (contentObj != null) GameObject.Destroy(contentObj);

		contentObj = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/GuildApplicationPage") as GameObject);
		contentObj.GetComponent<GuildApplicationPage>().gPage = GetComponent<GuildManagerPage>();

		GameApp.Instance.MsgHandler.Listener.OnGetApplicationMember = new MsgListener.Callback(OnGetApplicationMemberInfo);
		GameApp.Instance.MsgHandler.GetApplicationMember();
    }

    /// <summary>
    /// Gives the parsed reply to the application list, then rebuilds the tab badge. The old badge
    /// is always removed, and a new one is added on tab button 0 only if "applicationmemberlist" is
    /// present and non-empty. For example, 3 applicants set ApplicationMemberCount to 3 and place
    /// the badge at x = 60 with its label hidden.
    /// </summary>
    void OnGetApplicationMemberInfo(WebMsg msg)
    {
        GetApplicationMember gam = msg as GetApplicationMember;
        JSONObject jobj = new JSONObject(gam.resultJson, true);

		contentObj.GetComponent<GuildApplicationPage>().SetApplicationMemberItem(jobj, this.gameObject);

		if (UIBStater != null)
			GameObject.Destroy(UIBStater.gameObject);

		if (jobj.GetField("applicationmemberlist") != null)
		{
			JSONObject job = jobj.GetField("applicationmemberlist");
			if (job.list.Count > 0)
			{				
				ApplicationMemberCount = job.list.Count;
				UIBStater = NGUITools.AddChild(anitop.GetComponent<UIGeneralTopTitle>().BtnObj[0], Resources.Load("UILocal/Prefabs/BottomStater") as GameObject).GetComponent<UIBottomStater>();
				UIBStater.transform.localPosition = new Vector3(60, 0, 0);
				UIBStater.label.enabled = false;
			}
		}
    }

    /// <summary>
    /// Flag tab, index 1; only the Master tab bar wires this handler.
    /// </summary>
    void OnResetFlagBtnClick()
    {
		anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(1);
		if(contentObj != null) GameObject.Destroy(contentObj);
		
		contentObj = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/GuildFlagSettingBox") as GameObject);
		GuildFlagSettingBox holder = contentObj.GetComponent<GuildFlagSettingBox>();
		holder.gPage = guildPage;
		holder.Init();
    }

    void OnAddLimitBtnClick()
    {
        // The highlight call is limited to Master because only the Master bar has an index 2.
        if (GuildMainPage.CheckJob == GuildJob.Master)
        {
			anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(2);
        }

        if (contentObj != null) GameObject.Destroy(contentObj);

		contentObj = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/GuildApplicationLimitBox") as GameObject);
        GuildApplicationLimitBox ApplicationLimit = contentObj.GetComponent<GuildApplicationLimitBox>();
        ApplicationLimit.init();
    }

    /// <summary>
    /// Opens the announcement editor. A non-empty draft wins over the saved text, and the tab index
    /// is chosen to match each job's bar layout. The first box action submits. The second saves the
    /// typed text as a draft and asks whether to close.
    /// </summary>
    void OnAnnouncementBtnClick()
    {       
        // The label only carries the starting text into the box and is destroyed once the box has
        // been built.
        GuildAnnounceInfo = new UILabel();
        if (TempAnnouncementStr == string.Empty)
        {
            GuildAnnounceInfo.text = AnnouncementStr;
        }
        else
        {
            GuildAnnounceInfo.text = TempAnnouncementStr;
        }

		if (GuildMainPage.CheckJob == GuildJob.Master)
        {
			anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(3);
        }
		else if(GuildMainPage.CheckJob == GuildJob.VicePresident)
		{
			anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(1);
		}

        
		UIMessageBoxInfo AnnouncementInfo = new UIMessageBoxInfo();
		AnnouncementInfo.title = CommonData.Instance.TranslatedString(5061016);
        AnnouncementInfo.infomation = string.Empty;
		AnnouncementInfo.okString = CommonData.Instance.TranslatedString(5061011);  
		AnnouncementMsgBox =  UIMessageBox.ShowGuildAnnouncement(AnnouncementInfo, PagePanel, GuildAnnounceInfo, 
		                                          new System.Action[] { 
			                                      delegate
			                                      {
				                                     SubmitText();
                                              	 },
			                                      delegate
			                                      {
                                                    TempAnnouncementStr = PagePanel.GetComponentInChildren<UIInput>().value;
			                                        CheckCloseAnnounce();      
			                                      }
		                                          });
        GameObject.Destroy(GuildAnnounceInfo);
    }
    /// <summary>
    /// Close confirmation: the first action discards the draft and pops the page; the second
    /// reopens the editor after 0.5 s, refilled with the saved draft.
    /// </summary>
    void CheckCloseAnnounce()
    {
        UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111),
                                     MainUIGeneral.FormatString(5061107),
                                     MainUIGeneral.FormatString(5061075),
                                     new System.Action(OnCheckCloseAnnounce),
                                     MainUIGeneral.FormatString(5061076),
                                     delegate
                                     {
                                         CDaemon.DelayCall(0.5f, delegate
                                             {
                                                OnAnnouncementBtnClick();
                                         });
                                     });
    }

    void OnCheckCloseAnnounce()
    {
        TempAnnouncementStr = string.Empty;
        manager.PopPage();
    }


    /// <summary>
    /// Reads the box's input, escapes its line breaks and sends it; the page is popped when the
    /// server replies.
    /// </summary>
    public void SubmitText()
    {
        string textStr = AnnouncementMsgBox.GetComponentInChildren<UIInput>().value;
       
        textStr = ParseChangeLine_ForJson(textStr);
        GameApp.Instance.MsgHandler.Listener.OnSetPublicMessage = new MsgListener.Callback(OnSetPublicMessage);
        GameApp.Instance.MsgHandler.SetPublicMessage(textStr);
    }

    /// <summary>
    /// Joins the lines with a two-character backslash-n sequence so line breaks survive inside
    /// JSON. For example "a\nb" splits into ["a","b"] and returns a, backslash, n, b. Text without
    /// '\n' comes back unchanged, empty input returns empty, and '\r' is left in place.
    /// </summary>
    string ParseChangeLine_ForJson(string text)
    {
        string[] Lines = text.Split('\n');
        text = string.Empty;
        for (int i = 0; i < Lines.Length; i++)
        {
            if (i < Lines.Length - 1)
            {
                text += Lines[i] + @"\" + @"n";
            }
            else
            {
                text += Lines[i];
            }
        }
       
        return text;
    }


    /// <summary>
    /// Pops the page on any reply; the result is not checked.
    /// </summary>
    public void OnSetPublicMessage(WebMsg msg)
    {
        manager.PopPage();
    }

    /// <summary>
    /// Saves the same restrictions as GotoMainPage, but the reply pops just one page.
    /// </summary>
    void BackClicked()
    {
        GameApp.Instance.MsgHandler.Listener.OnSetNewAddRestriction = new MsgListener.Callback(OnBackClick);
        GameApp.Instance.MsgHandler.SetNewAddRestriction(GameApp.Instance.SelfData.GuildData.LvRestriction, (GuildNewAddType)GameApp.Instance.SelfData.GuildData.NewAddRestriction);
    }

    void OnBackClick(WebMsg msg)
    {
        manager.PopPage();
    }

    void OnQAInfoBtn()
    {
    }

    /// <summary>
    /// Unity destroys these at the end of the frame; after that contents compares equal to null,
    /// which lets Show rebuild.
    /// </summary>
    void FakeHiding()
    {
        GameObject.Destroy(contents);
        GameObject.Destroy(anitop);
    }
}
