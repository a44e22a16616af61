/*
 * Drives the guild screen, choosing between the guild main page and the join-or-found flow based
 * on a server reply. Show builds a panel and a contents root. SetContents then registers
 * selectGotoGuildTypePage and asks the server whether the player has a guild. Without a guild, a
 * tab bar (anitop) switches between the recommended-guild list and the founding flow. Each step
 * swaps its prefab into the single BuildObj slot under contents, destroying the previous one. Each
 * step registers its server-reply listener before sending its request, and GuildName carries the
 * typed name into the create and search requests.
 */
using System.Collections.Generic;
using System;
using Game;
using UnityEngine;

public class GuildPage : UIPageManager.UIPage {

	public GameObject	panel;

	GameObject contents;
	
	GameObject anitop;

    private UIPageManager manager;

    private WidgetsCollector widgetCollector;

    /// <summary>
    /// Filled by GuildNameInputContent on a validated OK, then sent by CheckBuildGuildName and
    /// OnSearchClick.
    /// </summary>
    public string GuildName = string.Empty;

    /// <summary>
    /// The one content prefab currently shown under contents; every step destroys it before loading
    /// the next.
    /// </summary>
    private GameObject BuildObj;

    public int[] flagIdx = new int[3];

    /// <summary>
    /// Holds the items created by GetGuild and ShowSearchResult, which are destroyed back to front
    /// before each new result set.
    /// </summary>
    private List<GameObject> GuildItemList;

    /// <summary>
    /// flagString, BgString and FrameString are rebuilt by SetFlagStr each time SetContents runs.
    /// </summary>
    public string[] flagString;

    public string[] BgString;

    public string[] FrameString;

    private bool IsNoGuild = true;

    public bool IsHaveGuild;

    public override string Name
	{
		get {
			return "GuildPage";	
		}
	}

	/// <summary>
	/// The top frame is pushed on every call, but the page is built only once: while contents still
	/// exists, the method returns early. Hide destroys contents, so the next Show rebuilds it. The
	/// panel is created under the previous page's panel only the first time and is reused
	/// afterwards.
	/// </summary>
	public  override void	Show(UIPageManager.UIPage previousPage)
	{
        Main.Instance.topFrame.PushTopObj();
        if (contents != null)
		{
            return;
		}

        if(panel == null)
		{
		    panel = NGUITools.AddChild(previousPage.PagePanel.gameObject);
		    panel.name = Name + "Panel";
			panel.AddComponent<UIPanel>();
		}
		contents = NGUITools.AddChild(panel);
		contents.name = Name + "Contents";
        contents.transform.localPosition = new Vector3();
		SetContents();
    }

    public override void Hide()
	{
		FakeHiding();
	}

	public override UIPanel PagePanel
	{
		get {
			return panel.GetComponent<UIPanel>();	
		}
	}

	public override void		Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
        
	/// <summary>
	/// Replaces any earlier tab bar and selects tab 0. It must run before ShowRecommendPage and
	/// OnBuildBtnClick, because both of them read anitop.
	/// </summary>
	void SetupAniTop()
	{
		if (anitop != null) 
		{
			UnityEngine.Object.DestroyImmediate(anitop);
		}
        string[] tabNames = new string[]{CommonData.Instance.TranslatedString(5060007), CommonData.Instance.TranslatedString(5060004)};
        string[] page = new string[]{"SearchGuild","CreateNewGuild"};
        List<EventDelegate.Callback> list = new List<EventDelegate.Callback>() { ShowRecommendPage, OnBuildBtnClick };
        // Tab 0 opens the recommend list and tab 1 the found-guild flow, matching the order of
        // tabNames, page and list.
        UIGeneralTopTitle title = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5060001), OnBackClicked, GotoMainPage, tabNames, page, list, 2, 0, false);
		anitop = title.gameObject;
		(anitop.GetComponent( typeof(UIGeneralTopTitle)) as UIGeneralTopTitle).OnTopBtnClick(0);
		
	}

    /// <summary>
    /// Also advances CourseManager before returning to the main page; it is used as the message box
    /// callback when the player is still locked out.
    /// </summary>
    void GotoMainPage()
    {
        CourseManager.Instance.NextStepForSendMessage();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }
    GameObject Tip { get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null;}}
    GameObject BuildBtn { get { return widgetCollector ? widgetCollector.collects[1] as GameObject : null;}}
    GameObject BuildLabel { get { return widgetCollector ? widgetCollector.collects[2] as GameObject : null;}}
    GameObject RrecommendBtn { get { return widgetCollector ? widgetCollector.collects[3] as GameObject : null;}}
    GameObject RrecommendLabel { get { return widgetCollector ? widgetCollector.collects[4] as GameObject : null;}}
    GameObject SearchBtn { get { return widgetCollector ? widgetCollector.collects[5] as GameObject : null;}}
    GameObject SearchLabel { get { return widgetCollector ? widgetCollector.collects[6] as GameObject : null;}}

	void SetContents()
    {
        SetFlagStr();
        // The listener is set first so that the reply to IsHaveGuild finds its handler.
        GameApp.Instance.MsgHandler.Listener.OnIsHaveGuild = selectGotoGuildTypePage;
        GameApp.Instance.MsgHandler.IsHaveGuild();
    }

    /// <summary>
    /// With a guild, the page stack is cut back to the root and GuildMainPage receives this page.
    /// Without one, the tabs open only once server time reaches LockerGuildActivityTime. Before
    /// that, a message box offers a return to the main page instead.
    /// </summary>
    void selectGotoGuildTypePage(WebMsg msg)
    {
        IsHaveGuild = (msg as IsHaveGuild)._ishaveguild;
        if (!(msg as IsHaveGuild)._ishaveguild)
        {
            GameApp.Instance.SelfData.GuildData = null;
            if (ServerTime.Now.DateTime >= GameApp.Instance.SelfData.SelfGuildMember.LockerGuildActivityTime)
            {
                SetupAniTop();
                ShowRecommendPage();
            }
            else
            {
                TimeSpan span = GameApp.Instance.SelfData.SelfGuildMember.LockerGuildActivityTime - ServerTime.Now.DateTime;
                string restTime = string.Empty;
                if (span.Hours > 0)
                {
                    restTime = restTime + span.Hours + ":";
                }
                else
                {
                    restTime = restTime + "00:";
                }
                if (span.Minutes > 0)
                {
                    restTime = restTime + span.Minutes;
                }
                else
                {
                    restTime = restTime + "00";
                }
                UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111), CommonData.Instance.TranslatedString(5061130), MainUIGeneral.FormatString(5000014), GotoMainPage);
            }
            
        }
        else
        {
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.MainPage, UIButtonRecordTable.buttonName.enterGuildMainPage, false);
            Main.Instance.PageManager.PopPagesTo(0);
            GuildMainPage gpage = Main.Instance.PageManager.PushPage("GuildMainPage").GetComponent<GuildMainPage>();
            gpage.guildPage = GetComponent<GuildPage>();
        }
    }

    /// <summary>
    /// Sorts banner textures by the hundreds digit of m_ID: 1 goes to flags, 2 to backgrounds and 3
    /// to frames, so ID 205 lands in BgString. Entries with any other hundreds value are dropped.
    /// Order follows the table's enumeration.
    /// </summary>
    void SetFlagStr()
    {
        List<string> frameNames = new List<string>();
        List<string> flagNames = new List<string>();
        List<string> bgNames = new List<string>();
        foreach (KeyValuePair<int, GuildBannerEntry> iter in CommonData.Instance.GuildBannerTable.Data)
        {
            if (iter.Value.m_ID / 100 == 1) flagNames.Add(iter.Value.m_TextureName);
            else if (iter.Value.m_ID / 100 == 2) bgNames.Add(iter.Value.m_TextureName);
            else if (iter.Value.m_ID / 100 == 3) frameNames.Add(iter.Value.m_TextureName);
        }
        flagString = new string[flagNames.Count];
        BgString = new string[bgNames.Count];
        FrameString = new string[frameNames.Count];
        for (int i = 0; i < frameNames.Count; i++)
        {
            FrameString[i] = frameNames[i];
        }
        for (int i = 0; i < flagNames.Count; i++)
        {
            flagString[i] = flagNames[i];
        }
        for (int i = 0; i < bgNames.Count; i++)
        {
            BgString[i] = bgNames[i];
        }
    }

    /// <summary>
    /// Swaps in the name popup with CheckBuildGuildName as its OK callback and BackToGuildPage as
    /// its cancel. It also registers ShowFlagSettingBox for the server's reply and selects tab 1.
    /// </summary>
    public void OnBuildBtnClick()
    {
        CourseManager.Instance.NextStepForSendMessage();
        UnityEngine.Object.DestroyImmediate(BuildObj);
        BuildObj = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/GuildNameInputContent") as GameObject);
        (BuildObj.GetComponent(typeof(GuildNameInputContent)) as GuildNameInputContent).gPage = GetComponent<GuildPage>();
	    EventDelegate.Callback ok = CheckBuildGuildName;
		EventDelegate.Callback back = BackToGuildPage;
        (BuildObj.GetComponent(typeof(GuildNameInputContent)) as GuildNameInputContent).Init(ok, back, CommonData.Instance.TranslatedString(5060008));
        GameApp.Instance.MsgHandler.Listener.OnContentGuildName = ShowFlagSettingBox;
        (anitop.GetComponent(typeof(UIGeneralTopTitle)) as UIGeneralTopTitle).OnTopBtnClick(1);
    }

    /// <summary>
    /// Compares gold against the founding cost before asking the server about the name. When coins
    /// are short, the message box's button leads to ShowNoMoney.
    /// </summary>
    public void CheckBuildGuildName()
    {
        if (GameApp.Instance.SelfData.GoldCoin < GameSettings.Instance.GenerateGuild)
        {
            UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111), CommonData.Instance.TranslatedString(5000624), MainUIGeneral.FormatString(5000014), ShowNoMoney);
        }
        else
        {
            GameApp.Instance.MsgHandler.ContentGuildName(GuildName);
        }        
    }
    //钻石不足弹出框按钮回调
    public void ShowNoMoney()
    {
        
        // Index 13 of the top frame's page names decides the route. If it is GachaPage, only an
        // info box with a do-nothing callback is shown; otherwise the stack drops to the root and
        // the store page opens.
        if (Main.Instance.topFrame.underlinePageNames[13] == "GachaPage")
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo() { title = CommonData.Instance.TranslatedString(5000031),
                infomation = CommonData.Instance.TranslatedString(5000382), okString = CommonData.Instance.TranslatedString(5000014)
            };
            Action[] callbacks = new Action[1];
            callbacks[0] = delegate
            {
                return;
            };
            UIMessageBox.Show(info, PagePanel, callbacks);
        }
        else
        {
            manager.PopPagesTo(0);
            manager.PushPage("StoreCoinSelectPage");
        }
    }

    /// <summary>
    /// Handles the reply to the name request. When _isContent is false, the flag setting box
    /// replaces the popup; when it is true, a message box is shown and the popup stays.
    /// </summary>
    public void ShowFlagSettingBox(WebMsg msg)
    { 
        if (!(msg as ContentGuildName)._isContent)
        {
            UnityEngine.Object.DestroyImmediate(BuildObj);
            BuildObj = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/GuildFlagSettingBox") as GameObject);
            (BuildObj.GetComponent(typeof(GuildFlagSettingBox)) as GuildFlagSettingBox).gPage = GetComponent<GuildPage>();
            (BuildObj.GetComponent(typeof(GuildFlagSettingBox)) as GuildFlagSettingBox).Init();
        }
        else
        {
            UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5001011), CommonData.Instance.TranslatedString(5061059), MainUIGeneral.FormatString(5000014), null);
        }
    }

    /// <summary>
    /// Uses the same destroy-then-load swap, loading the building check box.
    /// </summary>
    public void ShowCheckBuild()
    { 
            UnityEngine.Object.DestroyImmediate(BuildObj);
            BuildObj = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/GuildBuildingCheckBox") as GameObject);
            (BuildObj.GetComponent(typeof(GuildBuildingCheckBox)) as GuildBuildingCheckBox).gPage = GetComponent<GuildPage>();
            (BuildObj.GetComponent(typeof(GuildBuildingCheckBox)) as GuildBuildingCheckBox).Init();

    }

	/// <summary>
	/// Clears the popup and tab bar, then reruns SetContents, which asks the server again and
	/// rebuilds the tabs from its reply.
	/// </summary>
	public void BackToGuildPage()
    {
        UnityEngine.Object.DestroyImmediate(BuildObj);
        UnityEngine.Object.DestroyImmediate(anitop);
        SetContents();
    }

	public void BackToGuildMainPage()
    {
        UnityEngine.Object.DestroyImmediate(BuildObj);
        UnityEngine.Object.DestroyImmediate(anitop);
        Main.Instance.PageManager.PopPage();
    }

    /// <summary>
    /// Reuses GuildItemList across calls and loads the list content with dragging enabled. The
    /// list's buttons map to OnSearchClick and ReSearchGuild. Both result listeners are set before
    /// the recommend request goes out.
    /// </summary>
    void ShowRecommendPage()
    {
        CourseManager.Instance.NextStepForSendMessage();
        if (GuildItemList == null)
        {
            GuildItemList = new List<GameObject>();
        }
        UnityEngine.Object.DestroyImmediate(BuildObj);
        BuildObj = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/GuildListContent") as GameObject);
        BuildObj.GetComponent<GuildListContent>().ScrollPanel.GetComponent<UIScrollView>().disableDragIfFits = false;
        anitop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(0);
        
        BuildObj.GetComponent<GuildListContent>().Init(OnSearchClick, ReSearchGuild);
        BuildObj.GetComponent<GuildListContent>().gPage = GetComponent<GuildPage>();
        GameApp.Instance.MsgHandler.Listener.OnSearchGuild = ShowSearchResult;
        GameApp.Instance.MsgHandler.Listener.OnGetProposeGuilds = GetGuild;
        GameApp.Instance.MsgHandler.GetProposeGuilds();

    }

    /// <summary>
    /// Clears the old items, then adds one GuildItem per entry in the reply's list. Fewer than 4
    /// entries turns on disableDragIfFits. The view is pinned to the top and reset so that the new
    /// items start in view.
    /// </summary>
    void GetGuild(WebMsg msg)
    {
        GetProposeGuilds guild = msg as GetProposeGuilds;
        for (int i = GuildItemList.Count - 1; i >= 0; i--)
        {
            UnityEngine.Object.DestroyImmediate(GuildItemList[i]);
        }
        if (guild._result)
        {
            JSONObject jsTemp = new JSONObject(guild._jsString);
            foreach (JSONObject guildJson in guild._jsString.list)
            {
                GuildItem item = NGUITools.AddChild(BuildObj.GetComponent<GuildListContent>().ScrollPanel, Resources.Load("UILocal/Prefabs/GuildItem") as GameObject).GetComponent<GuildItem>();
                item.SetItem(guildJson, PagePanel);
                GuildItemList.Add(item.gameObject);
            }
            (BuildObj.GetComponent<GuildListContent>().ScrollPanel.GetComponent<UIGrid>()).enabled = true;
            if (guild._jsString.list.Count < 4)
            {
                BuildObj.GetComponent<GuildListContent>().ScrollPanel.GetComponent<UIScrollView>().disableDragIfFits = true;
            }
            BuildObj.GetComponent<GuildListContent>().ScrollPanel.GetComponent<UIScrollView>().contentPivot = UIWidget.Pivot.Top;
            BuildObj.GetComponent<GuildListContent>().ScrollPanel.GetComponent<UIScrollView>().ResetPosition();
        }
        else
        {
            UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5001011), CommonData.Instance.TranslatedString(5061059), MainUIGeneral.FormatString(5000014), null);

        }
    }

    /// <summary>
    /// Clears the current items and searches by whatever name GuildName holds; ShowSearchResult
    /// handles the reply.
    /// </summary>
    void OnSearchClick()
    {
        for (int i = GuildItemList.Count - 1; i >= 0 ; i--)
        {
            UnityEngine.Object.DestroyImmediate(GuildItemList[i]);
        }
        GameApp.Instance.MsgHandler.SearchGuild(GuildName);
    }

    /// <summary>
    /// A hit yields a single item read from the "guild" field of resultJson, with dragging disabled
    /// if it fits.
    /// </summary>
    void ShowSearchResult(WebMsg msg)
    {
        SearchGuild sres = msg as SearchGuild;
        if (sres._result)
        {

 
            GuildItem item = NGUITools.AddChild(BuildObj.GetComponent<GuildListContent>().ScrollPanel, Resources.Load("UILocal/Prefabs/GuildItem") as GameObject).GetComponent<GuildItem>();
            JSONObject jsTemp = new JSONObject(sres.resultJson, true);
            JSONObject jsResults = jsTemp.GetField("guild");
            item.SetItem(jsResults, PagePanel);
            GuildItemList.Add(item.gameObject);
            BuildObj.GetComponent<GuildListContent>().ScrollPanel.GetComponent<UIScrollView>().contentPivot = UIWidget.Pivot.Top;
            BuildObj.GetComponent<GuildListContent>().ScrollPanel.GetComponent<UIScrollView>().disableDragIfFits = true;
            BuildObj.GetComponent<GuildListContent>().ScrollPanel.GetComponent<UIScrollView>().ResetPosition();
        }
        else
        {
            UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5060022), CommonData.Instance.TranslatedString(5061061), MainUIGeneral.FormatString(5000014), null);
        }
    }

    /// <summary>
    /// Requests the recommend list again; GetGuild is still registered and replaces the items.
    /// </summary>
    void ReSearchGuild()
    {
        GameApp.Instance.MsgHandler.GetProposeGuilds();
    }

	/// <summary>
	/// Destroys the tab bar, then returns to the main page by way of the root of the stack.
	/// </summary>
	void OnBackClicked()
    {
        UnityEngine.Object.DestroyImmediate(anitop);
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
        

	}

    void OnQAInfoBtn()
    {
        var dis = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject).GetComponent<PageQAInfo>();
        (dis.GetComponent<PageQAInfo>()).ShowInfo(507017, false);
        // Vector3.back * 600 places the info panel at z = -600 relative to contents.
        dis.transform.localPosition = Vector3.back * 600;
    }

	/// <summary>
	/// Uses deferred Destroy, so Show sees contents as null only once Unity has finished destroying
	/// it. The panel itself is left in place for reuse.
	/// </summary>
	public void FakeHiding() 
	{
        UnityEngine.Object.Destroy(contents);
        UnityEngine.Object.Destroy(anitop);
    }

}
