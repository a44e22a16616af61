/*
 * Runs a page of activity level groups inside a UIPageManager stack. Show builds a UIPanel once,
 * instantiates the content prefab with its top title, then asks the server for available
 * activities. The reply builds items a frame later; when the card album is full, the content is
 * removed and a box offers the main page. Items come from a UIDataProvider, are pooled by
 * ScrollPanel and filled by MakeItem; a click checks entry rules and either explains the lock,
 * pushes nextPage, or opens LevelInfoPage, whose level buttons lead to RaidsPage. FakeHiding
 * removes only the content so Show can rebuild it; Hide removes the whole panel.
 */
using System;
using System.Collections.Generic;
using Game;
using UnityEngine;

public class ActivityPage : UIPageManager.UIPage
{
    /// <summary>
    /// Read only by OnLeave: with the flag set and more than 3 entries on manager.spritePage, back
    /// pops a single page and clears the flag; otherwise back clears the stack down to MainPage.
    /// </summary>
    public bool IsPopPage = true;
    /// <summary>
    /// Passed as the third value of the request sent to the UIDataProvider in SetupItems.
    /// </summary>
    public bool openLevelGroup = false;
    public int titleStringID;
    /// <summary>
    /// Page pushed by OnLeaveCompleted when the chosen level group has OpenActivityID 0.
    /// </summary>
    public string nextPage;
    public string pageName;
    public delegate void EventUIInitEnd();
    /// <summary>
    /// Called once after the first item build in SetupMain and then set to null.
    /// </summary>
    public EventUIInitEnd m_EventUIInitEnd;
    /// <summary>
    /// Pooled item objects returned by ScrollPanel.init; MakeItem fills them from BattleData by
    /// index.
    /// </summary>
    private List<GameObject> BattleItemPrefab = new List<GameObject>();
    private GameObject[] Btn;
    private GameObject itemPrefab;

    private int[] difficultyBtnText = new int[]
    {
        5000302,
        5000303,
    };

    /// <summary>
    /// Holds the page's UIPanel; it outlives contents, which FakeHiding destroys and Show rebuilds,
    /// and is only destroyed by Hide.
    /// </summary>
    private GameObject panel;
    private GameObject contents;
    private UIPageManager manager;
    /// <summary>
    /// The page passed to Show; reset to null in the server callback unless the card-capacity box
    /// is shown.
    /// </summary>
    private UIPageManager.UIPage tmp;

    /// <summary>
    /// Result of the last data-provider request, reused by Show when contents already exist.
    /// </summary>
    private object[] BattleData = null;

    private WidgetsCollector widgetCollector;

    private Vector2 itemUnit = new Vector2(210f, 105f);
    private float itemYShift = -15f;

    private GameObject leftArrow;
    private GameObject rightArrow;
    private GameObject difficultyBtn;
    private TouchScrollPanel battleItemPanel;

    //friend  --------------------
    private List<ContactInfo> contactInfoList;
    private int friendCount = 0;
    private float helperGotTime = -1800f;

    private TopFrame topframe;

    private GameObject aniTop;

    /// <summary>
    /// Kept so ShowRaidsPageForActivity can disable the LevelInfoPage it opened.
    /// </summary>
    private LevelInfoPage m_LastLevelInfoPage = null;

    /// <summary>
    /// Updated by OnPageChanged and EnterPage.
    /// </summary>
    int page = 0;

    public override string Name
    {
        get { return "ActivityPage"; }
    }

    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.topFrame.PushTopObj();
        Pvp.active = false;
        topframe = Main.Instance.topFrame;

        List<Card> GeneralCard = new List<Card>();

        foreach (var data in GameApp.Instance.SelfData.CardAlbum.Values)
            if (data.Info.Type == CardType.General)
                GeneralCard.Add(data);

        // On re-entry with contents still alive, the top title is rebuilt if ShowLevelInfoPage
        // destroyed it, and the items are refilled from the earlier BattleData with no new server
        // request.
        if (contents != null)
        {
            if (aniTop == null)
                SetupAniTop();
            MakeItem(BattleData);
            return;
        }

        // Show creates the panel at depth 5 before calling SetupUIWidgets, so SetupUIWidgets' own
        // depth-2 branch only applies when it is reached without a panel.
        if (panel == null)
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "BattlePagePanel";
            panel.transform.localPosition = new Vector3(0f, 0f, -0.1f);
            panel.AddComponent<UIPanel>();
            panel.GetComponent<UIPanel>().depth = 5;

            topframe.infomodelcamera.enabled = true;
            topframe.modelCamera.enabled = false;
        }

        tmp = p;
        SetupUIWidgets(tmp.PagePanel.gameObject);

        // DayPassPage is pushed over this page when DayPassPage.DayPast is set and
        // CourseManager.IsTraining is false.
        if (DayPassPage.DayPast && CourseManager.IsTraining == false)
        {
            manager.PushPage("DayPassPage");
        }

        GameApp.Instance.MsgHandler.GetAvaliableActivities(msg =>
        {
            SetupMain();
            // Cards of type General do not count against capacity. For example, 60 cards of which
            // 10 are General, with capacity 50, give 50 >= 50, so with no course step active the
            // content is hidden and the box's only action goes to MainPage.
            if (CourseManager.Step == string.Empty &&
                GameApp.Instance.SelfData.CardAlbum.Count - GeneralCard.Count >=
                GameApp.Instance.SelfData.CardCapacity)
            {
                FakeHiding();
                var info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = MainUIGeneral.FormatString(5000032);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, PagePanel, new System.Action[] { GotoMainPage });
            }
            else
                tmp = null;
        });
    }

    public override void Hide()
    {
       
         // DestroyImmediate removes contents and the top title below panel at once; CleanUp then
         // drops the references.
         UnityEngine.Object.DestroyImmediate(panel);
         CleanUp();
         
    }

    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    public void ShowLevelInfoPage(int activityID, int levelGroupID)
    {
        // The top title is destroyed before LevelInfoPage is pushed; Show then sees aniTop as null
        // on return and builds a new one.
        UnityEngine.Object.DestroyObject(aniTop);
        UIPageManager.UIPage page = manager.PushPage("LevelInfoPage");
        LevelInfoPage info = page as LevelInfoPage;
        // The handler is attached before SetUp so level clicks on the new page reach
        // ShowRaidsPageForActivity.
        info.m_EventPanelLevelButtonClick = OnLevelInfoPageButtonClick;
        info.SetUp(activityID, levelGroupID);

        m_LastLevelInfoPage = info;
    }

    public void ShowRaidsPageForActivity(int level)
    {
        if (m_LastLevelInfoPage != null)
            m_LastLevelInfoPage.DisablePanel();
        // Level ids are the group id times 100 plus the 1-based level: group 12 with level 0 gives
        // 1201.
        int levelID = levelGroupSelected.Info.m_ID*100 + level+1;
        GameApp.Instance.SelfData.LevelCamp = levelGroupSelected.Info.m_Camp;
        Main.Instance.CurrentLevel = new Level {Info = CommonData.Instance.LevelTable.FindLevelInfo(levelID), Status = LevelStatus.Enabled};
        // Contents are removed before RaidsPage is pushed, leaving panel for a later Show.
        FakeHiding();
        RaidsPage page = manager.PushPage("RaidsPage") as RaidsPage;
    }

    public void OnBtnClicked()
    {
        // UIButton.current is the button whose onClick is running; its parent carries the
        // BattlePageItem with the level group.
        GameObject obj = UIButton.current.gameObject;
        CourseManager.Instance.NextStepForSendMessage();

        // IsClickBtn on the shared player data acts as a click lock across pages: it is set before
        // any work, and further clicks are ignored while it stays set; Main.BtnClickCD is called
        // right after.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            Game.GameApp.Instance.SelfData.LevelType = obj.transform.parent.GetComponent<BattlePageItem>().LevelGroup.Info.Type;

            LevelGroupInfo tmpInfo = (obj.transform.parent.GetComponent<BattlePageItem>().LevelGroup.Info);

            EnterLevelResult result;
            PlayerData.Instance.EnterLevelGroupCheck(tmpInfo, out result);

            if (result != EnterLevelResult.OK)
            {
                GameAudioManager.PlaySound("Sound/UI/UI_lock");
                var info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = CommonData.Instance.TranslatedString(5020102);

                // With GroupOpenID 0 only a floating tip is shown, its format string taken from
                // GuildIcon and filled with the group's ConditionValue; otherwise only the message
                // box appears, with the GroupOpenID string as its text.
                LevelGroupInfo t_info = CommonData.Instance.LevelGroupTable.GetInfo(tmpInfo.m_ID);
                if (t_info.m_GroupOpenID == 0)
                {
                    if (t_info != null)
                    {
                        GameObject tipPrefab = Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject;
                        AllTip tip = (GameObject.Instantiate(tipPrefab) as GameObject).GetComponent<AllTip>();
                        if (tipPrefab != null)
                        {
                            tip.ShowTip(
                                string.Format(MainUIGeneral.FormatString(t_info.GuildIcon),
                                tmpInfo.m_ConditionValue));
                            // The tip is parented under the content's widget collector with a
                            // reset local transform, so it sits at the collector's origin.
                            tip.gameObject.transform.parent = widgetCollector.gameObject.transform;
                            tip.gameObject.transform.localPosition = Vector3.zero;
                            tip.gameObject.transform.localRotation = new Quaternion(0, 0, 0, 1);
                            tip.gameObject.transform.localScale = Vector3.one;
                        }
                    }
                }
                else
                    info.infomation = CommonData.Instance.TranslatedString(t_info.m_GroupOpenID);

                info.okString = CommonData.Instance.TranslatedString(5000014);
                if (t_info.m_GroupOpenID != 0)
                    UIMessageBox.Show(info, panel.gameObject.GetComponent<UIPanel>(), new System.Action[] { null });
            }
            else
            {
                GameAudioManager.PlaySound("Sound/UI/UI_agree");
                // The selection is stored in Main.Instance.CurrentLevelGroup, where the next page
                // can read it.
                levelGroupSelected = obj.transform.parent.GetComponent<BattlePageItem>().LevelGroup;
                if (levelGroupSelected.OpenActivityID == 0)
                {
                    // Groups with no OpenActivityID go to nextPage after 5 frames; the others open
                    // LevelInfoPage for their activity.
                    CDaemon.CallAfterFrames(5, ()=>{OnLeaveCompleted();});
                }
                else
                {
                    ShowLevelInfoPage(levelGroupSelected.OpenActivityID, levelGroupSelected.Info.m_ID);
                }    
            }
        }
    }

    void OnLevelInfoPageButtonClick(int level)
    {
        ShowRaidsPageForActivity(level);
    }

    public void OnLeaveCompleted()
    {
        FakeHiding();
        manager.PushPage(nextPage);
    }

    public LevelGroup LevelGroupSelected
    {
        get { return levelGroupSelected; }
    }

    private PlayerData playerData
    {
        get { return GameApp.Instance.SelfData; }
    }

    /// <summary>
    /// Backed by Main.Instance.CurrentLevelGroup, so the selection is shared with any code reading
    /// that field and outlives this page.
    /// </summary>
    private LevelGroup levelGroupSelected
    {
        get { return Main.Instance.CurrentLevelGroup; }
        set { Main.Instance.CurrentLevelGroup = value; }
    }

    //flexible widgets according to different content
    private GameObject BattleDraggblePanel
    {
        // The collector's slots are read by position: 0 the draggable panel, 1 the grid, 2 the
        // scroll bar, 3 the scroll bar holder, 4 the tip label. Each getter except GuildTipLabel
        // returns null when no collector is set.
        get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null; }
    }

    private GameObject BattleGrid
    {
        get { return widgetCollector ? widgetCollector.collects[1] as GameObject : null; }
    }

    private GameObject BattleScrollBar
    {
        get { return widgetCollector ? widgetCollector.collects[2] as GameObject : null; }
    }

    private GameObject BattleScrollBarObj
    {
        get { return widgetCollector ? widgetCollector.collects[3] as GameObject : null; }
    }

    private UILabel GuildTipLabel
    {
        get { return (widgetCollector.collects[4] as GameObject).GetComponent<UILabel>(); }
    }

    private void SetupUIWidgets(GameObject parent)
    {
        // Returns early while contents exist, so a second call does not add a second copy of the
        // content prefab.
        if (contents != null)
            return;
        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "BattlePagePanel";
            panel.transform.localPosition = new Vector3(0f, 0f, -0.1f);
            panel.AddComponent<UIPanel>();
            panel.GetComponent<UIPanel>().depth = 2;
        }

        contents = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/BattlePageContent") as GameObject);
        contents.transform.localPosition = Vector3.zero;
        widgetCollector = contents.GetComponent<WidgetsCollector>();
        // The scroll bar holder starts at x 1200; SetupMain tweens it to 0 and OnBackPage to
        // -1200.
        BattleScrollBarObj.transform.localPosition = new Vector3(1200f, -35f);

        SetupAniTop();
    }

    private void SetupMain()
    {
            // Items are built one frame later, after the content prefab has been set up;
            // m_EventUIInitEnd then fires and is cleared, so it runs once per subscription.
            CDaemon.CallAfterOneFrame(() =>
            {
                SetupItems();
                if(m_EventUIInitEnd != null)
                {
                    m_EventUIInitEnd();
                    m_EventUIInitEnd = null;
                }
            });
            GuildTipLabel.gameObject.SetActive(false);
            TweenPosition.Begin(BattleScrollBarObj, .2f, new Vector3(0f, -35f));
    }

    void OnGetHelperList(WebMsg msg)
    {
        // Copies the helpers list, stores its size, and records the fetch time in helperGotTime.
        contactInfoList = new List<ContactInfo>(GameApp.Instance.SelfData.Helpers);
        friendCount = contactInfoList.Count;
        for (int i = 0; i < contactInfoList.Count; i++)
        {
            Debug.Log("HelpersName : " + contactInfoList[i].Name);
        }

        helperGotTime = Time.time;
    }
    public Vector2 GetGameeScreenSize()
    {
        //arbitrary resolution
        UIRoot uiRoots = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
        // Converts pixels to UI Root units by scaling both sides by activeHeight / Screen.height
        // and rounding up. For example, activeHeight 640 on a 2048 x 1280 screen gives a ratio of
        // 0.5 and a size of 1024 x 640.
        float screenRatio = (float)uiRoots.activeHeight / Screen.height;
        Vector2 res;
        res.x = Mathf.Ceil(Screen.width * screenRatio);
        res.y = Mathf.Ceil(Screen.height * screenRatio);
        return res;
    }
    private void PlayAnimation(string clipName)
    {
        battleItemPanel.ExtractItems();
    }

    private void SetupAniTop()
    {
        UIGeneralTopTitle topTitle = null;
        // The top title is parented under contents, so FakeHiding removes it too; it is given
        // OnBackPage and GotoMainPage as its callbacks.
        topTitle = UIGeneralTopTitle.ShowTop(contents, CommonData.Instance.TranslatedString(5000501), OnBackPage, GotoMainPage, null, null, null, 0, 0);
        topTitle.gameObject.name = "Ani_Top";

        difficultyBtn = null;
        aniTop = topTitle.gameObject;
        Game.EnterLevelResult result;
        LevelGroup levelGroup =new Game.LevelGroup
            {
                Info = CommonData.Instance.LevelGroupTable.GetInfo(CommonData.Instance.GameSettings.LegendOpenStage),
                Status = Game.LevelStatus.Enabled
            };
        Game.PlayerData.Instance.EnterLevelGroupCheck(levelGroup.Info,out result);
    }

    private void GotoMainPage()
    {
        CourseManager.Instance.NextStepForSendMessage();
        // The page stack is popped to its first entry before MainPage is pushed.
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    private void OnBackPage()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            // The top-title and frame pieces slide off over 0.2 seconds, and OnLeave runs 0.3
            // seconds later, after the tweens finish.
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f,
                new Vector3(-1024, 0, 0));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f,
                new Vector3(-Main.Instance.GetGameeScreenSize().x/2, 120, -5));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f,
                new Vector3(Main.Instance.GetGameeScreenSize().x/2, 120, -5));
            // The top frame's target x is half the screen width minus 905, so a 1138-wide screen
            // puts it at -336; its y is half the screen height plus 115.
            TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f,
                new Vector3((float) ((0.0f + (Main.Instance.GetGameeScreenSize().x/2 - 888) - 17)),
                    (float) (+Main.Instance.GetGameeScreenSize().y/2 + 115),
                    Main.Instance.topFrame.topObj.transform.localPosition.z));
            TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f,
                new Vector3(0, (float) (+Main.Instance.GetGameeScreenSize().y/2 + 120), 0));

            TweenPosition.Begin(BattleScrollBarObj, 0.2f, new Vector3(-1200, -35));
            Invoke("OnLeave", 0.3f);
        }
    }

    private void OnQAInfoBtn()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            // The QA panel is added under contents at z -600 and shown with entry 507011.
            GameObject infoObj = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            PageQAInfo info = infoObj.GetComponent<PageQAInfo>();
            info.ShowInfo(507011, false);
            infoObj.transform.localPosition = Vector3.back * 600f;
        }
    }

    private void OnLeave()
    {
        CourseManager.Instance.NextStepForSendMessage();
        // Both paths call FakeHiding before changing the stack, so contents are gone while panel
        // remains.
        if (IsPopPage && manager.spritePage.Count > 3)
        {
            IsPopPage = false;
            FakeHiding();
            manager.PopPage();
        }
        else
        {
            FakeHiding();
            manager.PopPagesTo(0);
            manager.PushPage("MainPage");
        }
    }

    private void SetupItems()
    {
        BattleItemPrefab.Clear();
        BattleData = null;
        itemPrefab = (Resources.Load("UILocal/Prefabs/BattlePageItemLong_Activity") as GameObject);

        // Items are laid out 260 units apart horizontally.
        if (BattleGrid != null)
            BattleGrid.GetComponent<UIGrid>().cellWidth = 260f;

        BattleData = ((IDataProvider)GetComponent<UIDataProvider>()).getData(new object[] { 2, 0, openLevelGroup });

        if(BattleScrollBarObj != null)
        {
            // ScrollPanel.init returns the pooled item objects for BattleData.Length entries, laid
            // out horizontally; MakeItem then assigns one LevelGroup to each.
            BattleItemPrefab = BattleScrollBarObj.GetComponent<ScrollPanel>().init(BattleData.Length, itemPrefab, UIScrollView.Movement.Horizontal, true);
            MakeItem(BattleData);
            // With 3 or fewer groups, dragging is turned off. The panel moves 200 units left while
            // its clip offset moves 200 right, so the clip window stays in place and only the
            // items shift.
            if (BattleData.Length <= 3)
            {
                BattleDraggblePanel.GetComponent<UIScrollView>().enabled = false;
                BattleDraggblePanel.GetComponent<UIPanel>().clipOffset = new Vector2(200f, 0f);
                BattleDraggblePanel.transform.localPosition = new Vector3(-200f, BattleDraggblePanel.transform.localPosition.y, BattleDraggblePanel.transform.localPosition.z);
            }
        }
    }

    /// <summary>
    /// data must hold at least as many entries as the pooled items. A click handler is added only
    /// once per item, so calling again for the same items does not add it a second time.
    /// </summary>
    private void MakeItem(object[] data)
    {
        for (int i = 0; i < BattleItemPrefab.Count; ++i)
        {
            BattleItemPrefab[i].transform.localPosition = new Vector3(BattleItemPrefab[i].transform.localPosition.x,
                BattleItemPrefab[i].transform.localPosition.y, -10f);
            BattlePageItem item = BattleItemPrefab[i].GetComponent<BattlePageItem>();
            // OnBtnClicked reads this LevelGroup back from the clicked item's parent.
            item.LevelGroup = data[i] as LevelGroup;

            // Course ids follow the item index, such as prePaidGiftBtn_0 for the first item.
            MainUIGeneral.AddCourseButton(item.button.gameObject, "battlepage",
                    string.Format("prePaidGiftBtn_{0}", i)
                    );

            EventDelegate.Add(item.GetComponentInChildren<UIButton>().onClick,
                new EventDelegate.Callback(OnBtnClicked)
                );
            MainUIGeneral.AddUIButtonSoundPlayer(item.button.gameObject, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(item.button.gameObject);

            // While a course step is active, dragging on the item is disabled and the scroll bar
            // is hidden.
            if (CourseManager.Step != string.Empty)
            {
                item.button.gameObject.GetComponent<UIDragScrollView>().enabled = false;
                BattleScrollBarObj.GetComponent<ScrollPanel>().ScrollBar.SetActive(false);
            }
        }
    }

    public void EnterPreviousPage()
    {
        battleItemPanel.PrevPage();
    }

    public void EnterNextPage()
    {
        battleItemPanel.NextPage();
    }

    private void EnterPage(int to)
    {
        // page follows to only while it is below the panel's current page; the panel itself always
        // moves to to.
        if (page < battleItemPanel.Page)
            page = to;
        battleItemPanel.Page = to;
    }

    private void OnPageChanged(TouchScrollPanel src)
    {
        page = battleItemPanel.Page;
    }

    private void FakeHiding()
    {
        // Contents are destroyed at once rather than at frame end, so the page's widgets are gone
        // before the next page is pushed; panel stays for a later Show.
        UnityEngine.Object.DestroyImmediate(contents);
        CleanPart();
    }

    void CleanPart()
    {
        contents = null;
        leftArrow = null;
        rightArrow = null;
        difficultyBtn = null;
        battleItemPanel = null;
    }

    /// <summary>
    /// Unlike CleanPart, this also drops panel, for when the panel itself is being removed.
    /// </summary>
    private void CleanUp()
    {
        CleanPart();
        panel = null;
    }

    void Start()
    {
    }

    void OnDestroy()
    {
        CleanUp();

        MRelease.ClearAllObjectPoint(this);
    }
}
