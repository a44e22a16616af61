/*
 * Drives the stage-selection screen for five layouts (main battle, elite, activity, guild and
 * legend PvE), switching between a scrollable map of level icons and a horizontal list of level
 * groups. Show restores the last tab from PlayerPrefs and attaches the matching UIDataProvider
 * component. It then builds the widget tree once. Most camp-specific setup waits one frame, so the
 * provider just added is the one GetComponent finds. SetupUI picks the current LevelGroup from a
 * per-account stored index, and SetupMap, ShowTexture and SetupItems then lay out arrows, star
 * rewards and icons in that order. Tab buttons, arrows and level icons share one IsClickBtn gate.
 * Leaving runs a 0.2 s slide-out before FakeHiding destroys the content and saves tab, page and
 * mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;
using System;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// Implements FriendSelectPage.FriendSelectPageCaller only through PageToShow; everything else is
/// the page's own UI flow driven by UIPageManager.
/// </summary>
public class BattleRoundPage : UIPageManager.UIPage, FriendSelectPage.FriendSelectPageCaller
{
    /// <summary>
    /// Legacy animation clips; SetupAnimations registers index 0 as "enter" and index 1 as "leave"
    /// on the content object, so the array needs at least two entries when that method runs.
    /// </summary>
    public AnimationClip[] battlePageContentsAni;

    /// <summary>
    /// Resources path of the prefab that SetupItems instantiates once per level; the prefab must
    /// carry a BattlePageItem whose button field is set.
    /// </summary>
    public string itemPrefabLabel;
    public GameObject[] Btn;
    /// <summary>
    /// Passed as the third argument of every getData call; the tab handlers set it true for battle,
    /// elite and activity and false for guild and legend.
    /// </summary>
    public bool openLevelGroup;
    /// <summary>
    /// Mode values, one per entry; modeIndex selects the active entry and Mode writes into it. A
    /// single entry makes SingleMode true, which gives the tabbed header instead of the difficulty
    /// toggle.
    /// </summary>
    public int[] battleMode;

    /// <summary>
    /// Translation ID of the title shown only by the non-single header that SetupAniTop builds.
    /// </summary>
    public int titleStringID;

    #region PAGE TO SHOW OTHERS
    /// <summary>
    /// Always reports BattleSelect to the friend-selection code, whatever tab is showing.
    /// </summary>
    public FriendSelectPage.Type PageToShow
    {
        get
        {
            return FriendSelectPage.Type.BattleSelect;
        }
    }
    #endregion
    /// <summary>
    /// Starts true, so the first back press with more than three pages stacked pops only this page;
    /// OnLeaveCompleted2 clears it, and later back presses unwind to MainPage instead.
    /// </summary>
    public bool IsPopPage = true;
    /// <summary>
    /// Items created by ScrollPanel.init for the list layout; tab handlers destroy each entry, and
    /// SetupItems_1 clears the list before refilling it.
    /// </summary>
    private List<GameObject> BattleItemPrefab = new List<GameObject>();

    /// <summary>
    /// Folder prefix for map textures; SetupMap appends the selected group's m_MapName.
    /// </summary>
    private string MapRoot = "Texture/UI/";

    /// <summary>
    /// Star-reward IDs grouped by level group ID, filled at the end of Show from StarsRewadrTable.
    /// Treasure display, ShowTexture and CheckRewardType read indices 0 to 2 of the current group's
    /// list, so each such group needs at least three rewards. Those reads happen a frame or more
    /// after Show, by which time this table has been filled.
    /// </summary>
    public Dictionary<int, List<int>> StarsGiftID = new Dictionary<int, List<int>>();

    /// <summary>
    /// Holds the widgets of the MapContents prefab; every widget property below is a fixed index
    /// into its collects list, so the prefab's order and these indices must change together.
    /// </summary>
    WidgetsCollector widgetCollector;
    WidgetsCollector widgetCollector_act;
    /// <summary>
    /// Icon positions used only to draw connecting lines; each is shifted by a full UI width rather
    /// than half, a uniform shift that leaves angles and distances between icons unchanged.
    /// </summary>
    List<Vector2> IconPos;
    /// <summary>
    /// Legend reward boxes built by SetupRewardBox; SetupUI destroys them and drops the list before
    /// the next layout, and OnBuyLegendReward searches it by RewardID.
    /// </summary>
    List<GameObject> RewardIcon;
    /// <summary>
    /// Level icons of the current map in levelData order, so SetupItems can attach arrows and lines
    /// by the same index.
    /// </summary>
    List<GameObject> MapIcon;
    List<GameObject> CloudList;
    /// <summary>
    /// Index into battleMode; loaded from and saved to PlayerPrefs and advanced with wrap-around by
    /// OnModeClicked.
    /// </summary>
    int modeIndex;
    /// <summary>
    /// Prefab handed to ScrollPanel.init; SetupItems_1 assigns it only on the activity page.
    /// </summary>
    GameObject itemPrefab;
    /// <summary>
    /// Level groups returned by the current data provider, boxed as objects and cast to LevelGroup
    /// on use. SetupUI and the tab handlers refetch it; on the legend page it is narrowed to the
    /// one selected group.
    /// </summary>
    object[] BattleData;
    /// <summary>
    /// Handed to RaidsPage by OnLeaveCompleted; RoundPageContent is the MapContents object created
    /// in SetupUIWidgets.
    /// </summary>
    public GameObject RoundPageContent;
    public GameObject RoundPageTop;
    public bool QuestChange;
    /// <summary>
    /// Callback fired once after the activity list is built in SetupUIWidgets, then cleared so it
    /// never runs twice.
    /// </summary>
    public EventUIInitEnd m_EventUIInitEnd;

    /// <summary>
    /// Box sprite names indexed by reward position 0 to 2: closed before the star threshold, open
    /// while the reward is claimable, taken once it is rewarded.
    /// </summary>
    string[] NoReward = { "box1_close", "box2_close", "box3_close" };
    string[] OpenReward = { "box1_open", "box2_open", "box3_open" };
    string[] TakeReward = { "box1_take", "box2_take", "box3_take" };
    /// <summary>
    /// Quest IDs parsed by CheckQuestID and consumed one per call by BeginFinish.
    /// </summary>
    HashSet<int> QuestID = new HashSet<int>();
    private Vector2 itemUnit = new Vector2(210, 105);
    private float itemYShift = -15;
    /// <summary>
    /// Seconds until stamina is full as computed by SetupTimer; -1 until that method runs.
    /// </summary>
    private int goodsTimeRemain = -1;
    /// <summary>
    /// Sum of stars over cleared levels of the current group, recomputed by ShowTexture and
    /// compared against each reward's StarNumber.
    /// </summary>
    private int LevelStar = 0;
    /// <summary>
    /// Selected tab: 0 battle, 1 elite, 2 activity, 4 guild, 5 legend, the same values as the
    /// pageTypes array in SetupAniTop. Persisted by SavePrefs and mirrored to SelfData.LevelCamp
    /// whenever it changes.
    /// </summary>
    int m_iCamp;

    /// <summary>
    /// The three treasure widgets and their effect objects in reward order; built by ShowTexture
    /// and read by CheckRewardType, so that method needs ShowTexture to have run first.
    /// </summary>
    List<GameObject> TreasureObj;
    List<GameObject> TreasureSfx;
    /// <summary>
    /// Which layout is showing; it decides which stored index SetupUI reads and which controls
    /// SetupMap reveals.
    /// </summary>
    Type pageType;
    GameObject QAInfoPage;

    /// <summary>
    /// Most recently pushed LevelInfoPage, disabled before RaidsPage opens from it.
    /// </summary>
    LevelInfoPage m_LastLevelInfoPage = null;

    /// <summary>
    /// Legend group chooser, created lazily by LegendPVEPage and destroyed by PageChange for every
    /// other page type.
    /// </summary>
    LegendGroupInfoPanel legendGroupInfoPanel;
    /// <summary>
    /// Root panel under the page; it survives FakeHiding and is released only by Hide.
    /// </summary>
    GameObject panel;
    /// <summary>
    /// MapContents instance; non-null means SetupUIWidgets has already built the page, and
    /// FakeHiding destroys it so the next Show rebuilds.
    /// </summary>
    GameObject contents;
    GameObject contents_act;
    UIPageManager manager;
    GameObject leftArrow;
    GameObject rightArrow;
    /// <summary>
    /// Paged panel used by the page-arrow handlers, Update, StaminaPurchased and PlayAnimation; tab
    /// handlers destroy it when present.
    /// </summary>
    TouchScrollPanel battleItemPanel;
    /// <summary>
    /// Countdown created by SetupTimer; Update re-enters the page and restarts the timer when it
    /// elapses.
    /// </summary>
    GameTimer gameTimer;
    /// <summary>
    /// Count of levels in the current group the player may enter, accumulated during widget setup.
    /// </summary>
    int levelOkCount;
    /// <summary>
    /// Right button of the non-single header; null in single mode, where the header has no
    /// difficulty label.
    /// </summary>
    GameObject difficultyBtn;
    /// <summary>
    /// Header object built by SetupAniTop; destroyed when leaving for RaidsPage or LevelInfoPage
    /// and rebuilt by Show whenever it is null.
    /// </summary>
    GameObject aniTop;
    /// <summary>
    /// Index of the last enterable, uncleared level found by SetupItems.
    /// </summary>
    int bestPos;
    /// <summary>
    /// Count of levels reached in the current map; ShowTexture compares it with half the level
    /// count to decide whether to auto-scroll.
    /// </summary>
    int PushPos;
    /// <summary>
    /// Quest ID shown by the most recent BeginFinish call.
    /// </summary>
    int QusetValue;
    /// <summary>
    /// Gold cost of the pending guild retry purchase.
    /// </summary>
    int needMoney;
    /// <summary>
    /// Current page of the paged panel; persisted by SavePrefs and re-entered after a stamina
    /// purchase.
    /// </summary>
    int page;

    /// <summary>
    /// Header difficulty text indexed by Mode, so Mode must be 0 or 1 wherever the header label is
    /// updated.
    /// </summary>
    int[] difficultyBtnText = new int[2]{
		5000302, // Normal
		5000303, //  Hard
	};
    #region PROPERTIES
    public static bool ShowUI = true;
    /// <summary>
    /// True when battleMode has exactly one entry; SetupAniTop then builds the tabbed header.
    /// </summary>
    private bool SingleMode
    {
        get
        {
            return battleMode.Length == 1;
        }
    }
    /// <summary>
    /// Reads or overwrites the battleMode entry at modeIndex; tab handlers assign it, so the
    /// serialized array changes at run time.
    /// </summary>
    private int Mode
    {
        get
        {
            return battleMode[modeIndex];
        }
        set
        {
            battleMode[modeIndex] = value;
        }
    }
    /// <summary>
    /// Index 0 of the collector. The GameObject getters return null before widgetCollector exists,
    /// through Unity's object-to-bool test.
    /// </summary>
    private GameObject DraggablePanel
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[0] as GameObject : null;
        }
    }
    private GameObject MapTexture
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[1] as GameObject : null;
        }
    }
    private GameObject ObjPos
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[2] as GameObject : null;
        }
    }
    /// <summary>
    /// Like the label and sprite getters, this dereferences collects without that test, so it may
    /// be read only after SetupUIWidgets has created widgetCollector.
    /// </summary>
    private UIScrollBar ScrollBar
    {
        get
        {
            return (widgetCollector.collects[3] as GameObject).GetComponent<UIScrollBar>();
        }
    }
    private GameObject DraggableContent
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[4] as GameObject : null;
        }
    }
    private GameObject Treasure_1
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[5] as GameObject : null;
        }
    }
    private GameObject Treasure_2
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[6] as GameObject : null;
        }
    }
    private GameObject Treasure_3
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[7] as GameObject : null;
        }
    }
    private GameObject Slider
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[8] as GameObject : null;
        }
    }
    private UILabel StarNumber
    {
        get
        {
            return (widgetCollector.collects[9] as GameObject).GetComponent<UILabel>();
        }
    }
    private UILabel Number_1
    {
        get
        {
            return (widgetCollector.collects[10] as GameObject).GetComponent<UILabel>();
        }
    }
    private UILabel Number_2
    {
        get
        {
            return (widgetCollector.collects[11] as GameObject).GetComponent<UILabel>();
        }
    }
    private UILabel Number_3
    {
        get
        {
            return (widgetCollector.collects[12] as GameObject).GetComponent<UILabel>();
        }
    }
    private GameObject StarBarShowHide
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[13] as GameObject : null;
        }
    }
    private GameObject StarNumberShowHide
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[14] as GameObject : null;
        }
    }
    private GameObject GuildPageShowHide
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[15] as GameObject : null;
        }
    }
    private GameObject GuildRewardButton
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[16] as GameObject : null;
        }
    }
    private GameObject DamageChartButton
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[17] as GameObject : null;
        }
    }
    private UILabel GuildRetryLabel
    {
        get
        {
            return (widgetCollector.collects[18] as GameObject).GetComponent<UILabel>();
        }
    }
   
    private GameObject BattleDraggble
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[20] as GameObject : null;
        }
    }
    private GameObject BattleDraggblePanel
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[21] as GameObject : null;
        }
    }
    private GameObject BattleGrid
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[22] as GameObject : null;
        }
    }
    private GameObject BattleScrollBar
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[23] as GameObject : null;
        }
    }
    private GameObject BattleScrollBarObj
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[24] as GameObject : null;
        }
    }
    private GameObject NextBtn
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[25] as GameObject : null;
        }
    }
    private GameObject PreviousBtn
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[26] as GameObject : null;
        }
    }
    private UILabel LevelTitleName
    {
        get
        {
            return (widgetCollector.collects[27] as GameObject).GetComponent<UILabel>();
        }
    }
    private GameObject TopObj
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[28] as GameObject : null;
        }
    }
    private GameObject ChangeLevelBtn
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[29] as GameObject : null;
        }
    }
    private GameObject InfoBtn
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[30] as GameObject : null;
        }
    }
    private GameObject Treasure_1Sfx
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[31] as GameObject : null;
        }
    }
    private GameObject Treasure_2Sfx
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[32] as GameObject : null;
        }
    }
    private GameObject Treasure_3Sfx
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[33] as GameObject : null;
        }
    }
    private GameObject WindowObj
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[34] as GameObject : null;
        }
    }
    private GameObject TopContent
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[35] as GameObject : null;
        }
    }
    private UILabel TipLabel
    {
        get
        {
            return (widgetCollector.collects[36] as GameObject).GetComponent<UILabel>();
        }
    }
    private UISprite TipBackground
    {
        get
        {
            return (widgetCollector.collects[37] as GameObject).GetComponent<UISprite>();
        }
    }
    private GameObject AllTreasure
    {
        get
        {
            return widgetCollector ? widgetCollector.collects[38] as GameObject : null;
        }
    }
    private UILabel GuildRetryTipLabel
    {
        get
        {
            return (widgetCollector.collects[39] as GameObject).GetComponent<UILabel>();
        }
    }
    private UILabel GuildBuyRetryTipLabel
    {
        get
        {
            return (widgetCollector.collects[40] as GameObject).GetComponent<UILabel>();
        }
    }
    private UILabel GuildRewardButtonLabel
    {
        get
        {
            return (widgetCollector.collects[41] as GameObject).GetComponent<UILabel>();
        }
    }
    private UILabel GuildDamageChartButtonLabel
    {
        get
        {
            return (widgetCollector.collects[42] as GameObject).GetComponent<UILabel>();
        }
    }
    /// <summary>
    /// Index of the selected main-battle group, kept per account in PlayerPrefs and defaulting to
    /// 0. Writes are dropped while LoginPage.portalAccountId is 0, so the getter keeps returning
    /// the earlier stored value.
    /// </summary>
    public static int BattleLevelID
    {
        get
        {
            return PlayerPrefs.GetInt(string.Format("{0}_BattleLevel", GameApp.Instance.SelfData.AccountID), 0);
        }

        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                PlayerPrefs.SetInt(string.Format("{0}_BattleLevel", GameApp.Instance.SelfData.AccountID), value);

            }
        }
    }

    /// <summary>
    /// Index of the selected elite group, stored per account with the same write rule as
    /// BattleLevelID.
    /// </summary>
    public static int EliteLevelID
    {
        get
        {
            return PlayerPrefs.GetInt(string.Format("{0}_ EliteLevel", GameApp.Instance.SelfData.AccountID), 0);
        }

        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                PlayerPrefs.SetInt(string.Format("{0}_ EliteLevel", GameApp.Instance.SelfData.AccountID), value);

            }
        }
    }

    /// <summary>
    /// Index of the selected guild group; SetupUI and the guild handlers clamp it to the loaded
    /// data length before indexing.
    /// </summary>
    public static int GuildLevelID
    {
        get
        {
            return PlayerPrefs.GetInt(string.Format("{0}_GuildLevel", GameApp.Instance.SelfData.AccountID), 0);
        }

        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                PlayerPrefs.SetInt(string.Format("{0}_GuildLevel", GameApp.Instance.SelfData.AccountID), value);

            }
        }
    }

    /// <summary>
    /// Per-account activity group index with the same PlayerPrefs write rule.
    /// </summary>
    public static int ActivityLevelID
    {
        get
        {
            return PlayerPrefs.GetInt(string.Format("{0}_ActivityLevel", GameApp.Instance.SelfData.AccountID), 0);
        }

        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                PlayerPrefs.SetInt(string.Format("{0}_ActivityLevel", GameApp.Instance.SelfData.AccountID), value);

            }
        }
    }

    /// <summary>
    /// Level count of the group last entered from a map icon; written by OnBtnClicked and compared
    /// by SetUpChangePage with the current count.
    /// </summary>
    public static int AFBattleList
    {
        get
        {
            return PlayerPrefs.GetInt(string.Format("{0}_AFBattleList", GameApp.Instance.SelfData.AccountID), 0);
        }

        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                PlayerPrefs.SetInt(string.Format("{0}_AFBattleList", GameApp.Instance.SelfData.AccountID), value);

            }
        }
    }

    /// <summary>
    /// Saved page of the paged panel, restored by SetUpChangePage when the same group returns with
    /// the same level count.
    /// </summary>
    public static int AFBattlePage
    {
        get
        {
            return PlayerPrefs.GetInt(string.Format("{0}_AFBattlePage", GameApp.Instance.SelfData.AccountID), 0);
        }

        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                PlayerPrefs.SetInt(string.Format("{0}_AFBattlePage", GameApp.Instance.SelfData.AccountID), value);

            }
        }
    }

    /// <summary>
    /// ID of the group last entered from a map icon, written by OnBtnClicked.
    /// </summary>
    public static int AFBattleGroupID
    {
        get
        {
            return PlayerPrefs.GetInt(string.Format("{0}_AFBattleGroupID", GameApp.Instance.SelfData.AccountID), 0);
        }

        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                PlayerPrefs.SetInt(string.Format("{0}_AFBattleGroupID", GameApp.Instance.SelfData.AccountID), value);

            }
        }
    }

    /// <summary>
    /// Index of the level last marked with an arrow in a main-type group, written by SetupItems.
    /// </summary>
    public static int AFBattleCount
    {
        get
        {
            return PlayerPrefs.GetInt(string.Format("{0}_AFBattleCount", GameApp.Instance.SelfData.AccountID), 0);
        }

        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                PlayerPrefs.SetInt(string.Format("{0}_AFBattleCount", GameApp.Instance.SelfData.AccountID), value);

            }
        }
    }

    /// <summary>
    /// Written by SetupItems for groups of type Spirit when their arrowed level is found.
    /// </summary>
    public static int AFEliteCount
    {
        get
        {
            return PlayerPrefs.GetInt(string.Format("{0}_AFBattleCount", GameApp.Instance.SelfData.AccountID), 0);
        }

        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                PlayerPrefs.SetInt(string.Format("{0}_AFBattleCount", GameApp.Instance.SelfData.AccountID), value);

            }
        }
    }

    /// <summary>
    /// Page key used by UIPageManager and embedded in the PlayerPrefs keys of SavePrefs and
    /// LoadPrefs.
    /// </summary>
    public override string Name
    {
        get
        {
            return "BattleRoundPage";
        }
    }
    #endregion

    #region implemented interface functions
    /// <summary>
    /// Restores camp, page and mode first, so the right data provider is attached before
    /// SetupUIWidgets queues its one-frame-delayed setup that reads from that provider.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        // Records the newbie-step entry only while CourseManager.Step holds a non-empty step name.
        if (string.Empty != CourseManager.Step)
        {
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_28, true);
        }
        Main.Instance.topFrame.PushTopObj();
        LoadPrefs();

        // Camps 0 to 5 map one to one onto SetPageDataProvider's argument; any other stored camp
        // leaves the providers untouched.
        if (m_iCamp == 0)
        {
            SetPageDataProvider(0);
        }
        else if (m_iCamp == 1)
        {
            SetPageDataProvider(1);
        }
        else if (m_iCamp == 2)
        {
            SetPageDataProvider(2);
        }
        else if (m_iCamp == 3)
        {
            SetPageDataProvider(3);
        }
        else if (m_iCamp == 4)
        {
            SetPageDataProvider(4);

        }
        else if (m_iCamp == 5)
        {
            SetPageDataProvider(5);
        }

        // Builds widgets only on the first Show after construction or after FakeHiding; later
        // calls return early inside.
        SetupUIWidgets(p.PagePanel.gameObject);
        // aniTop is destroyed when leaving for RaidsPage or LevelInfoPage, so the header is
        // rebuilt on return.
        if (aniTop == null)
        { SetupAniTop(); }

        if (DayPassPage.DayPast && !CourseManager.IsTraining)
        {
            manager.PushPage("DayPassPage");
        }

        // Groups every star reward by its GroupID. IDs are appended to existing lists, and the
        // consumers read the first three IDs of the current group.
        foreach (StarsReward data in CommonData.Instance.StarsRewadrTable.Data.Values)
        {
            if (!StarsGiftID.ContainsKey(data.GroupID))
            {
                StarsGiftID[data.GroupID] = new List<int>();
            }
            StarsGiftID[data.GroupID].Add(data.ID);
        }
    }

    /// <summary>
    /// Releases the treasure lists, destroys the root panel at once and runs CleanUp, which saves
    /// prefs and resets page to 0; the next Show rebuilds everything.
    /// </summary>
    public override void Hide()
    {
        if (TreasureObj != null)
        {
            TreasureObj.Clear();
            TreasureObj = null;
            TreasureSfx.Clear();
            TreasureSfx = null;
        }

        DestroyImmediate(panel);
        CleanUp();
    }

    /// <summary>
    /// Reads the UIPanel of the root panel, so it requires panel to exist.
    /// </summary>
    public override UIPanel PagePanel
    {
        get
        {
            return panel.GetComponent<UIPanel>();
        }
    }
    /// <summary>
    /// Stores the manager used for every push and pop on this page.
    /// </summary>
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }
    #endregion
   
    

    /// <summary>
    /// Map-icon click handler, reached by UIButtonMessage from icons built in SetupItems. It raises
    /// IsClickBtn and calls BtnClickCD; while the flag stays set, further clicks through this gate
    /// do nothing.
    /// </summary>
    public void OnBtnClicked(GameObject src)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());

            // Remembers how many levels and which group were showing, so SetUpChangePage can
            // restore the saved page when the player returns to the same group.
            AFBattleList = levelData.Length;
            AFBattleGroupID = Main.Instance.CurrentLevelGroup.Info.m_ID;
			// The icon's button is a child of the BattlePageItem, so the level is read from the
			// parent transform.
			Main.Instance.CurrentLevel = new Level { Info = src.transform.parent.GetComponent<BattlePageItem>().Level, Status = LevelStatus.Enabled };
			// For this tutorial step the header slides out first and the page leaves after 0.55 s,
			// longer than the 0.2 s tween; otherwise it leaves at once without the slide.
			if (CourseManager.Instance.StepRecord == "EnterLevel_4") {
				StartCoroutine (DelayTweenPos ());
				Invoke ("OnLeaveCompleted", 0.55f);
			} else {
				OnLeaveCompleted ();
			}
		}
    }
	

	/// <summary>
	/// Spends gold on a full stamina refill when any gold is held, with StaminaPurchased handling
	/// the reply; with no gold a box offers BuyGoldCoin.
	/// </summary>
	public void UseGold(){
        if (GameApp.Instance.SelfData.GoldCoin > 0){
			GameApp.Instance.MsgHandler.Listener.OnPurchaseProduct = StaminaPurchased;
            GameApp.Instance.MsgHandler.PurchaseProduct(ProductType.RecoverAllStamina, 0);
		}
		else{
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000038), CommonData.Instance.TranslatedString(5000624)
                              , CommonData.Instance.TranslatedString(5001112), BuyGoldCoin, CommonData.Instance.TranslatedString(5000023), null);
		}
	}

	/// <summary>
	/// Slides the header out and opens the VIP page after 0.55 s, once the 0.2 s tweens have
	/// finished.
	/// </summary>
	public void BuyGoldCoin(){
		StartCoroutine(DelayTweenPos());
		Invoke("OnLeaveCompleted3", 0.55f);	
	}

	/// <summary>
	/// Purchase reply handler: schedules the local notification, shows a confirmation, refreshes
	/// user info and re-enters the current page of the paged panel.
	/// </summary>
	public void StaminaPurchased(WebMsg msg){
		
		PurchaseProductMsg purchaseData = msg as PurchaseProductMsg;
	
		Main.Instance.SendLocalPushNotification();
        UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000038), CommonData.Instance.TranslatedString(5000622)
                          , CommonData.Instance.TranslatedString(5000014), null);
        Main.Instance.RefreshUserInfo();
        EnterPage(page);
    }
   

    /// <summary>
    /// Leaves for RaidsPage. Content is destroyed and prefs saved first, and the header is
    /// destroyed so Show rebuilds it on return.
    /// </summary>
    public void OnLeaveCompleted()
    {
        FakeHiding();

        if (aniTop != null)
        {
            Destroy(aniTop);
        }
        // Away from the course start step, RaidsPage also receives the content and top objects of
        // this page.
        if (CourseManager.BackStep == CourseManager.StartStep)
        {
            manager.PushPage("RaidsPage"); 
        }
        else
        {
            UIPageManager.UIPage uiPage = manager.PushPage("RaidsPage");
            uiPage.GetComponent<RaidsPage>().roundPageContent = RoundPageContent;
            uiPage.GetComponent<RaidsPage>().roundPageTop = RoundPageTop;

        }
    }
    /// <summary>
    /// Plays the cancel sound, slides the controls out and finishes in OnLeaveCompleted2 after 0.3
    /// s, after the 0.2 s tweens end.
    /// </summary>
    public void OnBackClicked()
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
        StartCoroutine(DelayTweenPos());
        Invoke("OnLeaveCompleted2", 0.3f);
    }

    /// <summary>
    /// Back button of the legend page; finishes in OnLeaveCompleted4 after 0.3 s, which always pops
    /// exactly one page.
    /// </summary>
    public void OnLegendBattlePVEPageBackClicked()
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
        StartCoroutine(DelayTweenPos());
        Invoke("OnLeaveCompleted4", 0.3f);
    }

    //提示資訊
    void OnQAInfoBtn()
    {
        // Opens the help popup under contents, scaling it from 1% to full size over 0.2 s.
        GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
        QAInfoPage = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
        QAInfoPage.transform.localScale = Vector3.one * 0.01f;
        TweenScale.Begin(QAInfoPage, 0.2f, Vector3.one);
        // Help text is chosen by the group's type first and by page type after, so an activity
        // group wins over any page type.
        if (levelGroupSelected.Info.Type == LevelGroupType.Activity)
        { QAInfoPage.GetComponent<PageQAInfo>().ShowInfo(507015, false); }
        else if (pageType == Type.GuildPage)
        { QAInfoPage.GetComponent<PageQAInfo>().ShowInfo(5061135, false); }
        else if (pageType == Type.LegendBattlePVEPage)
        { QAInfoPage.GetComponent<PageQAInfo>().ShowInfo(5066503, false); }
        else
        { QAInfoPage.GetComponent<PageQAInfo>().ShowInfo(507012, false); }

        // Sets z to -615; the map content sits at z 50 from SetupUIWidgets.
        QAInfoPage.transform.localPosition = Vector3.back * 615;
    }

    /// <summary>
    /// Slide-out used before leaving: each tween takes 0.2 s and moves header buttons, level
    /// controls, window and top frame off screen. After 0.1 s the icon lists are dropped; their
    /// GameObjects are not destroyed here.
    /// </summary>
    IEnumerator DelayTweenPos()
    {
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024.00f, 0, 0));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120f, -5));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120f, -5));
        TweenPosition.Begin(ChangeLevelBtn, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, -Main.Instance.GetGameeScreenSize().y / 2 - 120, 0));
        TweenPosition.Begin(WindowObj, 0.2f, new Vector3(0f, -120, 0f));
        TweenPosition.Begin(TopContent, 0.2f, new Vector3(-1024.00f, Main.Instance.GetGameeScreenSize().y / 2, 0));
        // The top frame's x is half the UI width minus 888 minus 17; with a width of 1136 that is
        // 568 - 888 - 17 = -337, and y is half the height plus 115.
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + (GetGameeScreenSize().x / 2 - 888) - 17, GetGameeScreenSize().y / 2 + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2 + 120, 0));
        TweenPosition.Begin(InfoBtn, 0.2f, new Vector3(InfoBtn.transform.localPosition.x + 120, InfoBtn.transform.localPosition.y, InfoBtn.transform.localPosition.z));

        yield return new WaitForSeconds(0.1f);

        MapIcon = null;
        RewardIcon = null;
        IconPos = null;
    }

    /// <summary>
    /// Finishes a back press: with IsPopPage still set and more than three pages stacked it pops
    /// only this page, once; otherwise it unwinds to the root and pushes MainPage.
    /// </summary>
    public void OnLeaveCompleted2()
    {   
        CourseManager.Instance.NextStepForSendMessage();
        LegendPVEManager.Instance.isLegendPVE = false;
        if (IsPopPage && manager.spritePage.Count > 3)
        {
            IsPopPage = false;
            FakeHiding();
            manager.PopPage();
        }
        else
        {
            manager.PopPagesTo(0);
            manager.PushPage("MainPage");
        }
    }

    /// <summary>
    /// Hides content and saves prefs before opening the VIP page.
    /// </summary>
    public void OnLeaveCompleted3()
    {
        FakeHiding();
        manager.PushPage("VIPPage");
    }

    /// <summary>
    /// Legend back: advances the course, clears the legend flag, hides content and pops one page.
    /// </summary>
    public void OnLeaveCompleted4()
    {
        CourseManager.Instance.NextStepForSendMessage();
        LegendPVEManager.Instance.isLegendPVE = false;
        FakeHiding();
        manager.PopPage();
    }

    #region assessor
    /// <summary>
    /// Shortcut to the signed-in player's data.
    /// </summary>
    PlayerData playerData
    {
        get
        {
            return GameApp.Instance.SelfData;
        }
    }

    /// <summary>
    /// The selected group lives on Main, so setting it here also changes what OnBtnClicked,
    /// ShowTexture, OnBtnNotOpen and the guild retry label read.
    /// </summary>
    LevelGroup levelGroupSelected
    {
        get
        {
            return Main.Instance.CurrentLevelGroup;
        }
        set
        {
            Main.Instance.CurrentLevelGroup = value;
        }
    }

    /// <summary>
    /// Copies the group's level list into a fresh array on every read, so loops that read it per
    /// iteration rebuild the array each time.
    /// </summary>
    LevelInfo[] levelData
    {
        get
        {
            List<LevelInfo> res = new List<LevelInfo>();
            res.AddRange(levelGroupSelected.Info.m_Levels);
            return res.ToArray();
        }
    }
    /// <summary>
    /// Seconds per stamina recovery tick for the player's current level.
    /// </summary>
    int goodsRecoverTime
    {
        get
        {
            return (int)CommonData.Instance.PlayerLevelDataTable.Get(GameApp.Instance.SelfData.Level).m_StaminaRecoveryTime;
        }
    }
    /// <summary>
    /// Stamina restored per tick at the player's level; SetupTimer divides by it and takes the
    /// remainder by it.
    /// </summary>
    int goodsRecoverAmount
    {
        get
        {
            return CommonData.Instance.PlayerLevelDataTable.Get(GameApp.Instance.SelfData.Level).m_StaminaRecovery;
        }
    }
    #endregion

    /// <summary>
    /// Converts the screen size from pixels to NGUI units using the root's activeHeight. With
    /// activeHeight 640 and a 2272x1280 screen the factor is 0.5 and the result is 1136x640; both
    /// values are rounded up.
    /// </summary>
    public Vector2 GetGameeScreenSize()
    {   
        UIRoot uiRoot = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
        float pixelSizeAdjustment = (float)uiRoot.activeHeight / Screen.height;
        Vector2 tSize;
        tSize.x = Mathf.Ceil(Screen.width * pixelSizeAdjustment);
        tSize.y = Mathf.Ceil(Screen.height * pixelSizeAdjustment);

        return tSize;
    }

    /// <summary>
    /// Each time the stamina timer elapses while content exists, re-enters the paged panel's
    /// current page and starts a new timer.
    /// </summary>
    void Update()
    {
        if (gameTimer != null && gameTimer.Elapsed)
        {
            if (contents != null)
            {
                EnterPage(battleItemPanel.Page);
                SetupTimer();
            }
        }
    }
    #region UI setup
    /// <summary>
    /// Builds the MapContents widgets once and defers the camp-specific setup by one frame. Unity
    /// defers Destroy to the end of the frame, so the delay lets the providers removed by
    /// SetPageDataProvider disappear and GetComponent&lt;UIDataProvider&gt; return the one just
    /// added.
    /// </summary>
    void SetupUIWidgets(GameObject parent)
    {
        #region only once
        // Already built: a second Show without FakeHiding in between keeps the existing widgets.
        if (contents != null)
        {
            return;
        }

        // The root panel survives FakeHiding, so only the first build creates it, at depth 3 and z
        // -0.1.
        if (panel == null)
        {

            panel = NGUITools.AddChild(parent);
            panel.name = "BattleRoundPagePanel";
            panel.transform.localPosition = new Vector3(0, 0, -0.1f);
            panel.AddComponent<UIPanel>();
            panel.GetComponent<UIPanel>().depth = 3;
        }

        // The prefab needs a WidgetsCollector on its root, since all widget properties index into
        // it.
        widgetCollector = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/MapContents") as GameObject).GetComponent<WidgetsCollector>();
        contents = widgetCollector.gameObject;
        RoundPageContent = contents;
        contents.name = "MapContents";
        contents.transform.localPosition = new Vector3(0f, 0f, 50);
        // The guild part's buy-retries button (collects 19) sends its message to this page.
        (widgetCollector.collects[19] as GameObject).GetComponent<UIButtonMessage>().target = gameObject;

        CDaemon.CallAfterOneFrame(() =>
        {
            // Main battle: Mode 0 and the group at the stored BattleLevelID, which must lie within
            // the returned data since it indexes it directly.
            if (m_iCamp == 0)
            {
                Mode = 0;
                BattleData = null;
                BattleData = GetComponent<UIDataProvider>().getData(Mode, 0, openLevelGroup);

                levelGroupSelected = BattleData[BattleLevelID] as LevelGroup;

                pageType = Type.BattlePage;

                // The tip and its background show only when at least one activity reports a bonus
                // for main-type groups.
                IEnumerable<Activity> res = GameApp.Instance.ActivityData.Activities.Values.Where(x => x.IsBonusLevelType(LevelGroupType.Main));
                var result = from Activity a in res
                             where res != null
                             select a;


                TipBackground.enabled = result.FirstOrDefault() != null;
                TipLabel.text = MainUIGeneral.FormatString(5066051);//原生的字。
                TipLabel.enabled = result.FirstOrDefault() != null;
            }
            else if (m_iCamp == 1)
            {
                // Elite uses Mode 3 through the same BattlePageDataProvider as main battle, with
                // the group at EliteLevelID.
                Mode = 3;
                BattleData = null;
                BattleData = GetComponent<UIDataProvider>().getData(Mode, 0, openLevelGroup);
                levelGroupSelected = BattleData[EliteLevelID] as LevelGroup;
                pageType = Type.ElitePage;
                IEnumerable<Activity> res = GameApp.Instance.ActivityData.Activities.Values.Where(x => x.IsBonusLevelType(LevelGroupType.Spirit));
                var result = from Activity a in res
                             where res != null
                             select a;


                TipBackground.enabled = result.FirstOrDefault() != null;
                TipLabel.text = MainUIGeneral.FormatString(5066051);//原生的字。
                TipLabel.enabled = result.FirstOrDefault() != null;
            }
            else if (m_iCamp == 2)
            {
                // Activity selects no group here; its groups are shown as a list by SetupItems_1.
                Mode = 2;
                BattleData = null;
                BattleData = GetComponent<UIDataProvider>().getData(Mode, 0, openLevelGroup);
                pageType = Type.ActivityPage;

                IEnumerable<Activity> res = GameApp.Instance.ActivityData.Activities.Values.Where(x => x.IsBonusLevelType(LevelGroupType.Activity));
                var result = from Activity a in res
                             where res != null
                             select a;


                TipBackground.enabled = result.FirstOrDefault() != null;
                TipLabel.text = MainUIGeneral.FormatString(5066051);//原生的字。
                TipLabel.enabled = result.FirstOrDefault() != null;
            }
            else if (m_iCamp == 4)
            {
                // Guild: a stored index past the end is clamped to the last group, or to 0 when
                // there are none; 3 groups and GuildLevelID 5 give 2. Otherwise, when a group is
                // already selected, its position in the new data becomes the stored index and its
                // ID the current group ID.
                Mode = 4;
                BattleData = null;
                BattleData = GetComponent<UIDataProvider>().getData(Mode, 0, openLevelGroup);

                if (GuildLevelID >= BattleData.Length)
                {
                    if (BattleData.Length == 0)
                    {
                        GuildLevelID = 0;
                    }
                    else
                    {
                        GuildLevelID = BattleData.Length - 1;
                    }
                }
                else if (levelGroupSelected != null)
                {
                    for (int i = 0; i < BattleData.Length; i++)
                    {
                        LevelGroup levelGroup = BattleData[i] as LevelGroup;
                        if (levelGroup.Info != null)
                        {
                            if (levelGroupSelected.Info.m_ID == levelGroup.Info.m_ID)
                            {
                                Main.Instance.CurrentGroupID = levelGroupSelected.Info.m_ID;
                                GuildLevelID = i;
                                break;
                            }
                        }
                    }
                }

                pageType = Type.GuildPage;

                IEnumerable<Activity> res = GameApp.Instance.ActivityData.Activities.Values.Where(x => x.IsBonusLevelType(LevelGroupType.Guild));
                var result = from Activity a in res
                             where res != null
                             select a;


                TipBackground.enabled = result.FirstOrDefault() != null;
                TipLabel.text = MainUIGeneral.FormatString(5066051);//原生的字。
                TipLabel.enabled = result.FirstOrDefault() != null;
            }
            else if (m_iCamp == 5)
            {
                // Legend: SelectLegendPVELevel is one-based, so a stored 2 picks BattleData[1].
                // BattleData is then cut down to that one group, which makes SetupMap hide the
                // next button.
                Mode = 5;
                BattleData = GetComponent<UIDataProvider>().getData(Mode, 0, openLevelGroup);
                levelGroupSelected = BattleData[SelectLegendPVELevel - 1] as LevelGroup;
                BattleData = new object[1] { levelGroupSelected };
                pageType = Type.LegendBattlePVEPage;

                IEnumerable<Activity> res = GameApp.Instance.ActivityData.Activities.Values.Where(x => x.IsBonusLevelType(LevelGroupType.Main));
                var result = from Activity a in res
                             where res != null
                             select a;


                TipBackground.enabled = result.FirstOrDefault() != null;
                TipLabel.text = MainUIGeneral.FormatString(5066051);//原生的字。
                TipLabel.enabled = result.FirstOrDefault() != null;
            }

           
            // Sets the legend flag and removes the legend chooser to match pageType before the
            // buttons are wired.
            PageChange();

			//傳送箱
			SetupBtn(AllTreasure, "Treasure_1");
			// Treasure and change-level buttons all route to OnBtnNotOpen, which tells them apart
			// by the clicked object; next and previous route to OnBtnChangeLevel.
			SetupBtn(Treasure_2, "Treasure_2");
			SetupBtn(Treasure_3, "Treasure_3");
            SetupChangeBtn(NextBtn, "NextBtn");
            SetupChangeBtn(PreviousBtn, "PreviousBtn");
            SetupBtn(ChangeLevelBtn, "ChangeLevelBtn");
            // Starts 120 units below the bottom-left corner and slides up onto it over 0.2 s, the
            // reverse of the DelayTweenPos move.
            ChangeLevelBtn.transform.localPosition = new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, -Main.Instance.GetGameeScreenSize().y / 2 - 120, 0);
            TweenPosition.Begin(ChangeLevelBtn, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, -Main.Instance.GetGameeScreenSize().y / 2, 0));


            SetupBtn(InfoBtn, "InfoBtn");
            // The info button slides in from 80 units past the right edge to 40 units inside it.
            InfoBtn.transform.localPosition = new Vector3(Main.Instance.GetGameeScreenSize().x / 2 + 80, Main.Instance.GetGameeScreenSize().y / 2 - 90, 0);
            TweenPosition.Begin(InfoBtn, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2 - 40, Main.Instance.GetGameeScreenSize().y / 2 - 90, 0));

            // The window rises from y -120, and the top content slides in from x 1024, both over
            // 0.2 s.
            WindowObj.transform.localPosition = new Vector3(0f, -120, 0f);
            TweenPosition.Begin(WindowObj, 0.2f, new Vector3(0, 1.7f, 0));

            TopContent.transform.localPosition = new Vector3(1024.00f, Main.Instance.GetGameeScreenSize().y / 2, 0);
            TweenPosition.Begin(TopContent, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2, 0));

            // Places the icon container half the UI width to the left.
            DraggableContent.transform.localPosition = new Vector3(-GetGameeScreenSize().x / 2, 0);

            // Counts enterable levels of the selected group; the activity page has no selected
            // group at this point.
            if (pageType != Type.ActivityPage && levelData != null)
            {
                for (int i = 0; i < levelData.Length; i++)
                {
                    EnterLevelResult res;
                    PlayerData.Instance.EnterLevelCheck(levelData[i], out res);

                    if (res == EnterLevelResult.OK)
                    {
                        levelOkCount++;
                    }
                }
            }

            // The map texture stays hidden until ShowTexture enables it, 0.4 s after SetupMap
            // runs.
            MapTexture.GetComponent<UITexture>().enabled = false;
            // Activity hides map navigation, builds its list one more frame later and then fires
            // m_EventUIInitEnd once.
            if (pageType == Type.ActivityPage)
            {
                NextBtn.SetActive(false);
                PreviousBtn.SetActive(false);
                BattleDraggble.SetActive(false);
                CDaemon.CallAfterOneFrame(() =>
                {
                    SetupItems_1();
                    if (m_EventUIInitEnd != null)
                    {
                        m_EventUIInitEnd();
                        m_EventUIInitEnd = null;
                    }
                });

            }
            else if (pageType == Type.LegendBattlePVEPage)
            {
                ChangeLevelBtn.SetActive(false);
                SetupMap();
            }
            else
            {
                SetupMap();
            }

            // Guild groups with IDs from 7000 to 7999 swap the star bar for the retry counter and
            // the reward and damage-chart buttons; the tip and change-level button are hidden.
            if (pageType == Type.GuildPage && levelGroupSelected.Info.m_ID >= 7000 && levelGroupSelected.Info.m_ID < 8000)
            {
                MainUIGeneral.AddUIButtonMessage(GuildRewardButton, gameObject, "ShowGuildReward", UIButtonMessage.Trigger.OnClick);
                MainUIGeneral.AddUIButtonMessage(DamageChartButton, gameObject, "ShowDamageChart", UIButtonMessage.Trigger.OnClick);
                StarBarShowHide.SetActive(false);
                StarNumberShowHide.SetActive(false);
                GuildPageShowHide.SetActive(true);
                GuildRetryTipLabel.text = CommonData.Instance.TranslatedString(5061118);
                GuildBuyRetryTipLabel.text = CommonData.Instance.TranslatedString(5061119);
                GuildRewardButtonLabel.text = CommonData.Instance.TranslatedString(5061120);
                GuildDamageChartButtonLabel.text = CommonData.Instance.TranslatedString(5061121);
                ShowGuildRetryLabel();

                TipBackground.enabled = false;
                TipLabel.enabled = false;
                ChangeLevelBtn.SetActive(false);
            }
        }
        );
        #endregion

    }
    /// <summary>
    /// Shows remaining guild attempts for the current group. Used counts come from
    /// challengeTimeDic: below Guild.ChallengeMaxCount the rest of the free attempts show,
    /// otherwise purchased attempts extend the limit. With max 3 and 2 bought, 1 used shows 2 and 4
    /// used shows 5 - 4 = 1. A group without an entry shows the full maximum.
    /// </summary>
    public void ShowGuildRetryLabel()
    {
        if (GameApp.Instance.MsgHandler.challengeTimeDic.ContainsKey(Main.Instance.CurrentLevelGroup.Info.m_ID))
        {
            int retryCount = GameApp.Instance.MsgHandler.challengeTimeDic[Main.Instance.CurrentLevelGroup.Info.m_ID];
            // Purchased attempts are read under key 40000, the same key GuildAddRetryButtonClick
            // reads and OnGuildLevelTimeCharged increments.
            int buyCount = GameApp.Instance.SelfData.buyPvpchallenge[40000] + Guild.ChallengeMaxCount;
            if (GameApp.Instance.MsgHandler.challengeTimeDic.ContainsKey(levelGroupSelected.Info.m_ID))
            {
                if (Guild.ChallengeMaxCount > retryCount)
                {
                    GuildRetryLabel.text = (Guild.ChallengeMaxCount - retryCount).ToString();
                }
                else
                {
                    GuildRetryLabel.text = (buyCount - retryCount).ToString();
                }
            }
            else
            {
                GuildRetryLabel.text = Guild.ChallengeMaxCount.ToString();
            }
        }
        else
        {
            GuildRetryLabel.text = Guild.ChallengeMaxCount.ToString();
        }

    }

    #region Level info
    /// <summary>
    /// Opens LevelInfoPage for an activity group and routes its level button back to
    /// ShowRaidsPageForActivity; the header is destroyed first so Show rebuilds it on return.
    /// </summary>
    public void ShowLevelInfoPage(int activityID, int levelGroupID)
    {
        //進入levelinfo頁面把顯示歸零 open
        DestroyObject(aniTop);
        LevelInfoPage levelInfoPage = manager.PushPage("LevelInfoPage") as LevelInfoPage;
        levelInfoPage.m_EventPanelLevelButtonClick = new LevelInfoPage.EventPanelLevelButtonClick(OnLevelInfoPageButtonClick);
        levelInfoPage.SetUp(activityID, levelGroupID);
        m_LastLevelInfoPage = levelInfoPage;
    }

    void OnLevelInfoPageButtonClick(int level)
    {
        ShowRaidsPageForActivity(level);
    }

    /// <summary>
    /// Level IDs are the group ID times 100 plus the one-based level: group 3002 and zero-based
    /// level 4 give 300205. Content is hidden before RaidsPage is pushed.
    /// </summary>
    public void ShowRaidsPageForActivity(int level)
    {
        if (m_LastLevelInfoPage != null)
        {
            m_LastLevelInfoPage.DisablePanel();
        }
        int levelid = levelGroupSelected.Info.m_ID * 100 + level + 1; //level顯示從0開始
        Main.Instance.CurrentLevel = new Level { Info = CommonData.Instance.LevelTable.FindLevelInfo(levelid), Status = LevelStatus.Enabled };
        FakeHiding();

        RaidsPage raidsPage = manager.PushPage("RaidsPage") as RaidsPage;
    }
    #endregion

    /// <summary>
    /// Rebuilds the map for the current pageType. It reloads BattleData, picks the group by the
    /// stored index, destroys old icons and reward boxes and runs SetupMap; any other type opens
    /// LevelInfoPage and returns. The battle and elite indices must already lie within BattleData,
    /// since they index it directly.
    /// </summary>
    void SetupUI()
    {
        PageChange();

        // Resets the map scroll before the new group's icons arrive.
        DraggablePanel.GetComponent<UIScrollView>().ResetPosition();

        BattleData = null;

        BattleData = GetComponent<UIDataProvider>().getData(Mode, 0, openLevelGroup);

        if (pageType == Type.BattlePage)
        {
            levelGroupSelected = BattleData[BattleLevelID] as LevelGroup;
        }
        else if (pageType == Type.ElitePage)
        {
            levelGroupSelected = BattleData[EliteLevelID] as LevelGroup;
        }
        else if (pageType == Type.GuildPage)
        {
            // The guild index is clamped to the last group, or to 0 when the list is empty.
            if (GuildLevelID >= BattleData.Length)
            {
                if (BattleData.Length == 0)
                {
                    GuildLevelID = 0;
                }
                else
                {
                    GuildLevelID = BattleData.Length - 1;
                }
            }

            levelGroupSelected = BattleData[GuildLevelID] as LevelGroup;
            Main.Instance.CurrentGroupID = levelGroupSelected.Info.m_ID;
        }
        else if (pageType == Type.LegendBattlePVEPage)
        {
            // Legend: re-enables the list area and selects the one-based SelectLegendPVELevel
            // entry.
            BattleDraggble.SetActive(true);
            levelGroupSelected = BattleData[SelectLegendPVELevel - 1] as LevelGroup;
            Main.Instance.CurrentGroupID = levelGroupSelected.Info.m_ID;
        }
        else
        {
            ShowLevelInfoPage(levelGroupSelected.OpenActivityID, levelGroupSelected.Info.m_ID);
            return;
        }

        //kill icon and start reset.warn!!
        if (MapIcon != null)
        {
            // Destroys the previous map's icons so SetupItems can rebuild MapIcon from scratch;
            // reward boxes get the same treatment below, skipping entries already destroyed.
            for (int i = 0; i < MapIcon.Count; i++)
            {
                Destroy(MapIcon[i]);
            }
            MapIcon.Clear();
            MapIcon = null;
        }

        if (RewardIcon != null)
        {
            for (int i = 0; i < RewardIcon.Count; i++)
            {
                if (RewardIcon[i] != null)
                {
                    Destroy(RewardIcon[i]);
                }
            }
            RewardIcon.Clear();
            RewardIcon = null;
        }
        SetupMap();

        // Same guild widget switch as SetupUIWidgets, applied after each map change; for other
        // groups the change-level button shows except on the legend page.
        if (levelGroupSelected.Info.m_ID >= 7000 && levelGroupSelected.Info.m_ID < 8000)
        {
            MainUIGeneral.AddUIButtonMessage(GuildRewardButton, gameObject, "ShowGuildReward", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonMessage(DamageChartButton, gameObject, "ShowDamageChart", UIButtonMessage.Trigger.OnClick);
            StarBarShowHide.SetActive(false);
            StarNumberShowHide.SetActive(false);
            GuildPageShowHide.SetActive(true);
            GuildRetryTipLabel.text = CommonData.Instance.TranslatedString(5061118);
            GuildBuyRetryTipLabel.text = CommonData.Instance.TranslatedString(5061119);
            GuildRewardButtonLabel.text = CommonData.Instance.TranslatedString(5061120);
            GuildDamageChartButtonLabel.text = CommonData.Instance.TranslatedString(5061121);
            ShowGuildRetryLabel();

            ChangeLevelBtn.SetActive(false);
        }
        else if (pageType == Type.LegendBattlePVEPage)
        {
            ChangeLevelBtn.SetActive(false);
        }
        else
        {
            ChangeLevelBtn.SetActive(true);
        }
    }



    /// <summary>
    /// Builds the horizontal list of level groups used by the activity tab. ScrollPanel.init
    /// creates one item per group, and the item builders then bind data by the same index.
    /// </summary>
    void SetupItems_1()
    {
        BattleScrollBarObj.SetActive(true);
        TopObj.SetActive(false);

        BattleItemPrefab.Clear();
        BattleData = null;

        if (pageType == Type.ActivityPage)
        {
            // Activity items use the long activity prefab with 260-unit cells.
            itemPrefab = Resources.Load("UILocal/Prefabs/BattlePageItemLong_Activity") as GameObject;
            if (BattleGrid != null)
            {
                BattleGrid.GetComponent<UIGrid>().cellWidth = 260f;
            }
        }

        BattleData = GetComponent<UIDataProvider>().getData(Mode, 0, openLevelGroup);

        if (BattleScrollBarObj != null)
        {
            // The list length equals BattleData.Length, which the item builders rely on when
            // indexing data by item position.
            BattleItemPrefab = BattleScrollBarObj.GetComponent<ScrollPanel>().init(BattleData.Length, itemPrefab, UIScrollView.Movement.Horizontal, false, false);

            if (pageType == Type.GuildPage)
            {
                MakeItemForGuildPage(BattleData);
            }
            else
            {
                MakeItem_1(BattleData);
            }
            //Panel過大設定
            if (BattleData.Length <= 3)
            {
                // With three groups or fewer the list fits, so dragging is switched off; moving
                // the panel 300 left while offsetting its clip by 300 keeps the clip window in
                // place and shifts the items 300 units left inside it.
                BattleDraggblePanel.GetComponent<UIScrollView>().enabled = false;
                BattleDraggblePanel.GetComponent<UIPanel>().clipOffset = new Vector2(300f, 0f);
                BattleDraggblePanel.transform.localPosition = new Vector3(-300f, BattleDraggblePanel.transform.localPosition.y, BattleDraggblePanel.transform.localPosition.z);
            }
        }

    }

    /// <summary>
    /// Click handler for list items. The course step advances before the click gate, so it advances
    /// even when the click is otherwise ignored. A group failing EnterLevelGroupCheck plays the
    /// lock sound and explains why; an enterable one is selected and leads to RaidsPage after five
    /// frames, or to LevelInfoPage when it has an open activity.
    /// </summary>
    public void OnBtnClicked_1()
    {
        GameObject src = UIButton.current.gameObject;
        CourseManager.Instance.NextStepForSendMessage();
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;

            Main.Instance.BtnClickCD();
            GameApp.Instance.SelfData.LevelType = src.transform.parent.GetComponent<BattlePageItem>().LevelGroup.Info.Type;
            LevelGroupInfo levelGroupInfo = src.transform.parent.GetComponent<BattlePageItem>().LevelGroup.Info;
            EnterLevelResult res;
            PlayerData.Instance.EnterLevelGroupCheck(levelGroupInfo, out res);

            if (res != EnterLevelResult.OK)
            {
                GameAudioManager.PlaySound("Sound/UI/UI_lock");
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = CommonData.Instance.TranslatedString(5020102);
                // Looks up the group's own table entry; with no m_GroupOpenID a floating tip built
                // from the entry's GuildIcon string and the group's condition value appears
                // instead of a box.
                LevelGroupInfo condition = CommonData.Instance.LevelGroupTable.GetInfo(levelGroupInfo.m_ID);
                if (condition.m_GroupOpenID == 0)
                {
                    if (condition != null)
                    {
                        GameObject label = Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject;
                        AllTip allTip = (Instantiate(label) as GameObject).GetComponent<AllTip>();
                        if (label != null)
                        {
                            allTip.ShowTip(string.Format(MainUIGeneral.FormatString(condition.GuildIcon), levelGroupInfo.m_ConditionValue));
                            allTip.gameObject.transform.parent = widgetCollector.gameObject.transform;
                            allTip.gameObject.transform.localPosition = Vector3.zero;
                            allTip.gameObject.transform.localRotation = new Quaternion(0, 0f, 0, 1);
                            allTip.gameObject.transform.localScale = Vector3.one;
                        }
                    }
                }
                else
                {
                    info.infomation = CommonData.Instance.TranslatedString(condition.m_GroupOpenID);
                }
                info.okString = CommonData.Instance.TranslatedString(5000014);
                // The box is shown only when the entry names an open-condition text.
                if (condition.m_GroupOpenID != 0)
                {
                    UIMessageBox.Show(info, panel.gameObject.GetComponent<UIPanel>(), (System.Action)null);
                }
            }
            else
            {
                GameAudioManager.PlaySound("Sound/UI/UI_agree");
                levelGroupSelected = src.transform.parent.GetComponent<BattlePageItem>().LevelGroup;

                // OpenActivityID 0 means the group goes straight to RaidsPage; any other ID opens
                // LevelInfoPage for that activity.
                if (levelGroupSelected.OpenActivityID == 0)
                {
                    CDaemon.CallAfterFrames(5, () => { OnLeaveCompleted(); });
                }
                else
                {
                    ShowLevelInfoPage(levelGroupSelected.OpenActivityID, levelGroupSelected.Info.m_ID);
                }

            }

        }
    }

    /// <summary>
    /// Binds each list item to the group at the same index, lifts it to z -10 and wires the click,
    /// sound and double-click guard. During a tutorial step dragging and the scroll bar are
    /// disabled so the list stays put.
    /// </summary>
    void MakeItem_1(object[] data)
    {
        for (int i = 0; i < BattleItemPrefab.Count; i++)
        {
            //往後拉變低 0000
            BattleItemPrefab[i].transform.localPosition = new Vector3(BattleItemPrefab[i].transform.localPosition.x, BattleItemPrefab[i].transform.localPosition.y, -10);
            BattlePageItem battlePageItem = BattleItemPrefab[i].GetComponent<BattlePageItem>();
            battlePageItem.LevelGroup = data[i] as LevelGroup;
            MainUIGeneral.AddCourseButton(battlePageItem.button.gameObject, "battlepage", "prePaidGiftBtn_" + i);
			battlePageItem.GetComponentInChildren<UIButton>().onClick.Add(new EventDelegate(OnBtnClicked_1));

            MainUIGeneral.AddUIButtonSoundPlayer(battlePageItem.button.gameObject, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(battlePageItem.button.gameObject);

            if (CourseManager.Step != string.Empty)
            {
                battlePageItem.button.gameObject.GetComponent<UIDragScrollView>().enabled = false;
                BattleScrollBarObj.GetComponent<ScrollPanel>().ScrollBar.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Guild version of MakeItem_1; SetUp receives the one-based position of each group.
    /// </summary>
    void MakeItemForGuildPage(object[] data)
    {
        for (int i = 0; i < BattleItemPrefab.Count; i++)
        {
            //往後拉變低 0000
            BattleItemPrefab[i].transform.localPosition = new Vector3(BattleItemPrefab[i].transform.localPosition.x, BattleItemPrefab[i].transform.localPosition.y, -10);
            var battlePageItemGuild = BattleItemPrefab[i].GetComponent<BattlePageItemGuild>();
            var levelgroup = data[i] as LevelGroup;
            battlePageItemGuild.SetUp(levelgroup, i + 1);
            MainUIGeneral.AddCourseButton(battlePageItemGuild.button.gameObject, "battlepage", "prePaidGiftBtn_" + i);
            battlePageItemGuild.GetComponentInChildren<UIButton>().onClick.Add(new EventDelegate(OnBtnClickedForGuild));
            MainUIGeneral.AddUIButtonSoundPlayer(battlePageItemGuild.button.gameObject, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(battlePageItemGuild.button.gameObject);

            if (CourseManager.Step != string.Empty)
            {
                battlePageItemGuild.button.gameObject.GetComponent<UIDragScrollView>().enabled = false;
                BattleScrollBarObj.GetComponent<ScrollPanel>().ScrollBar.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Guild list click: like OnBtnClicked_1, but a locked group's message names the prerequisite
    /// group found through m_ConditionValue, and an enterable group always goes to RaidsPage after
    /// five frames.
    /// </summary>
    public void OnBtnClickedForGuild()
    {
        GameObject src = UIButton.current.gameObject;
        CourseManager.Instance.NextStepForSendMessage();
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;

            Main.Instance.BtnClickCD();
            GameApp.Instance.SelfData.LevelType = src.transform.parent.GetComponent<BattlePageItemGuild>().LevelGroup.Info.Type;
            LevelGroupInfo levelGroupInfo = src.transform.parent.GetComponent<BattlePageItemGuild>().LevelGroup.Info;
            EnterLevelResult res;
            PlayerData.Instance.EnterLevelGroupCheck(levelGroupInfo, out res);

            if (res != EnterLevelResult.OK)
            {
                GameAudioManager.PlaySound("Sound/UI/UI_lock");
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = CommonData.Instance.TranslatedString(5020102);
                LevelGroupInfo condition = CommonData.Instance.LevelGroupTable.GetInfo(levelGroupInfo.m_ConditionValue);
                if (condition.m_GroupOpenID == 0)
                {
					if ( condition != null )
					{
                        // Fills the template with the prerequisite's type name, a camp text offset
                        // from 5000302 by m_Camp, its name and its last level's name.
                        info.infomation = string.Format(MainUIGeneral.FormatString(5000383), new object[4]{
                            condition.TypeName, 
							CommonData.Text(5000302+condition.m_Camp),
							condition.Name,
                            condition.m_Levels.Last().Name});
					}
                }
                else
                {
                    info.infomation = CommonData.Instance.TranslatedString(condition.m_GroupOpenID);
                }
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, panel.gameObject.GetComponent<UIPanel>(), (System.Action)null);
            }
            else
            {
                GameAudioManager.PlaySound("Sound/UI/UI_agree");
                levelGroupSelected = src.transform.parent.GetComponent<BattlePageItemGuild>().LevelGroup;
                CDaemon.CallAfterFrames(5,()=>{OnLeaveCompleted();});
            }
        }
    }


    /// <summary>
    /// Clears earlier handlers so repeated setup leaves OnBtnNotOpen as the only click callback,
    /// then tags the button for the course and the click sound.
    /// </summary>
    void SetupBtn(GameObject button, string courseNumber)
    {
        if (button == ChangeLevelBtn)
        {
            button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(6000000);
        }
        var _uibutton = button.GetComponent<UIButton>();
        _uibutton.onClick.Clear();
        EventDelegate.Add(_uibutton.onClick, OnBtnNotOpen);
        MainUIGeneral.AddCourseButton(button, "BattleRoundPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }


    /// <summary>
    /// As SetupBtn, but clicks go to OnBtnChangeLevel.
    /// </summary>
    void SetupChangeBtn(GameObject button, string courseNumber)
    {
        if (button == ChangeLevelBtn)
        {
            button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(6000000);
        }

        var _uibutton = button.GetComponent<UIButton>();
        _uibutton.onClick.Clear();
        EventDelegate.Add(_uibutton.onClick, OnBtnChangeLevel);
        MainUIGeneral.AddCourseButton(button, "BattleRoundPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }

    /// <summary>
    /// Steps to the next or previous group. Next checks the following group's open level and
    /// prerequisite group first and shows a box instead of moving when either fails; guild only
    /// moves while an index remains. Previous decrements directly; SetupMap hides that button at
    /// index 0 and hides next at the last group.
    /// </summary>
    void OnBtnChangeLevel()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;

            // Uses the change-level cool-down variant of the click gate.
            Main.Instance.BtnClickCDByChangeLevel();
            var src = UIButton.current.gameObject;
            if (src == NextBtn)
            {
                CourseManager.Instance.NextStepForSendMessage();
                if (pageType == Type.BattlePage)
                {
                    if ((BattleData[BattleLevelID + 1] as LevelGroup).Info.m_GroupOpenLevel > GameApp.Instance.SelfData.Level)
                    {

                        UIMessageBoxInfo info = new UIMessageBoxInfo();
                        info.title = CommonData.Instance.TranslatedString(5000031);
                        info.infomation = string.Format(MainUIGeneral.FormatString(5000380), (BattleData[BattleLevelID + 1] as LevelGroup).Info.m_GroupOpenLevel);
                        info.okString = CommonData.Instance.TranslatedString(5000014);
                        UIMessageBox.Show(info, panel.GetComponent<UIPanel>(), (System.Action)null);
                        return;
                    }
                    if ((BattleData[BattleLevelID + 1] as LevelGroup).Info.m_GroupOpenTypeID != 0 && (!GameApp.Instance.SelfData.IsLevelGroupClear((BattleData[BattleLevelID + 1] as LevelGroup).Info.m_GroupOpenTypeID)))
                    {

                        UIMessageBoxInfo info = new UIMessageBoxInfo();
                        info.title = CommonData.Instance.TranslatedString(5000031);
                        info.infomation = string.Format(MainUIGeneral.FormatString(5000399), (BattleData[BattleLevelID + 1] as LevelGroup).Info.Name);
                        info.okString = CommonData.Instance.TranslatedString(5000014);
                        UIMessageBox.Show(info, panel.GetComponent<UIPanel>(), (System.Action)null);
                        return;
                    }
                    BattleLevelID++;
                    SetupUI();
                }
                else if (pageType == Type.ElitePage)
                {
                    if ((BattleData[EliteLevelID + 1] as LevelGroup).Info.m_GroupOpenLevel > GameApp.Instance.SelfData.Level)
                    {

                        UIMessageBoxInfo info = new UIMessageBoxInfo();
                        info.title = CommonData.Instance.TranslatedString(5000031);
                        info.infomation = string.Format(MainUIGeneral.FormatString(5000380), (BattleData[EliteLevelID + 1] as LevelGroup).Info.m_GroupOpenLevel);
                        info.okString = CommonData.Instance.TranslatedString(5000014);
                        UIMessageBox.Show(info, panel.GetComponent<UIPanel>(), (System.Action)null);
                        return;
                    }
                    if ((BattleData[EliteLevelID + 1] as LevelGroup).Info.m_GroupOpenTypeID != 0 && (!GameApp.Instance.SelfData.IsLevelGroupClear((BattleData[EliteLevelID + 1] as LevelGroup).Info.m_GroupOpenTypeID)))
                    {
                        UIMessageBoxInfo info = new UIMessageBoxInfo();
                        info.title = CommonData.Instance.TranslatedString(5000031);
                        info.infomation = string.Format(MainUIGeneral.FormatString(5000399), (BattleData[EliteLevelID + 1] as LevelGroup).Info.Name);
                        info.okString = CommonData.Instance.TranslatedString(5000014);
                        UIMessageBox.Show(info, panel.GetComponent<UIPanel>(), (System.Action)null);
                        return;
                    }
                    EliteLevelID++;
                    SetupUI();
                }
                else if (pageType == Type.GuildPage)
                {
                    int index = GuildLevelID + 1;
                    if (index < BattleData.Length)
                    {
                        GuildLevelID++;
                        SetupUI();
                    }
                }
            }
            else if (src == PreviousBtn)
            {
                CourseManager.Instance.NextStepForSendMessage();
                if (pageType == Type.BattlePage)
                {
                    BattleLevelID--;
                    SetupUI();
                }
                else if (pageType == Type.ElitePage)
                {
                    EliteLevelID--;
                    SetupUI();
                }
                else if (pageType == Type.GuildPage)
                {
                    GuildLevelID--;
                    SetupUI();
                }
            }
        }
    }

    /// <summary>
    /// Shared handler for the treasure, info and change-level buttons, told apart through
    /// UIButton.current.
    /// </summary>
    void OnBtnNotOpen()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;

            Main.Instance.BtnClickCD();
            var src = UIButton.current.gameObject;
            if (src == AllTreasure || src == Treasure_2 || src == Treasure_3)
            {
                CourseManager.Instance.NextStepForSendMessage();
                // Shows the three star rewards of the current group, each with the current star
                // count and its position 0 to 2.
                var TreasureContent = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/TreasureContents") as GameObject);
                TreasureContent.transform.localPosition = new Vector3(0f, -30f, 0f);
                for (int i = 0; i < 3; i++)
                {
                    ShowTreasure(StarsGiftID[Main.Instance.CurrentLevelGroup.Info.m_ID][i], LevelStar, i, TreasureContent);
                }
            }
            else if (pageType == Type.GuildPage)
            {
                if (src == InfoBtn)
                {
                    OnQAInfoBtn();
                }
                else
                {
                    GuildLevelID++;
                }
            }
            else if (src == ChangeLevelBtn)
            {
                CourseManager.Instance.NextStepForSendMessage();
                // Opens the group picker at the bottom-left at z -650, scaled in from 1% over 0.3
                // s; ChangeLevelCallBack receives the choice.
                var changeLevel = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/LevelSelect") as GameObject);
                LevelSelect LevelSelectPage = changeLevel.GetComponent<LevelSelect>();
                LevelSelectPage.OnChangeLevel = ChangeLevelCallBack;
                changeLevel.transform.localPosition = new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, -Main.Instance.GetGameeScreenSize().y / 2, -650f);
                changeLevel.transform.localScale = Vector3.one * 0.01f;
                LevelSelectPage.content.transform.localPosition = new Vector3(Main.Instance.GetGameeScreenSize().x / 2, Main.Instance.GetGameeScreenSize().y / 2 - 20, -650f);
                LevelSelectPage.ShowChangeLevelGroup(BattleData);
                TweenScale.Begin(changeLevel, 0.3f, Vector3.one);
            }
            else if (src == InfoBtn)
            {
                OnQAInfoBtn();
            }
        }
    }

    /// <summary>
    /// Maps the chosen group to its index in freshly fetched data and stores it for the current
    /// page type before rebuilding. A group not in the data, or a page type other than battle,
    /// elite or guild, changes nothing.
    /// </summary>
    void ChangeLevelCallBack(LevelGroup data)
    {
        object[] battleData = GetComponent<UIDataProvider>().getData(Mode, 0, openLevelGroup);

        for (int i = 0; i < battleData.Length; i++)
        {
            if (data.Info.m_ID == (battleData[i] as LevelGroup).Info.m_ID)
            {
                DraggablePanel.GetComponent<UIScrollView>().ResetPosition();
                if (pageType == Type.BattlePage)
                {
                    BattleLevelID = i;
                    SetupUI();
                    return;
                }
                else if (pageType == Type.ElitePage)
                {
                    EliteLevelID = i;
                    SetupUI();
                    return;
                }
                else if (pageType == Type.GuildPage)
                {
                    GuildLevelID = i;
                    SetupUI();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Adds one reward item under the treasure popup; claiming it calls GetStarReward with the same
    /// arguments plus the item itself.
    /// </summary>
    void ShowTreasure(int ID, int Number, int pos, GameObject parent)
    {
        GameObject TreasureTag = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/TreasureItem") as GameObject);
        TreasureMessage treasure = TreasureTag.GetComponent<TreasureMessage>();
        treasure.ShowTreasure(ID, Number, pos);
        treasure.OnTreasureMessage = GetStarReward;
        treasure.BattleRoundObject = gameObject;
    }

    /// <summary>
    /// Claims a reward only when the star count reaches its threshold and its status is Progress;
    /// otherwise nothing happens. On success the boxes are repainted and the item is replaced by a
    /// fresh one showing the new status; on failure a box reports it.
    /// </summary>
    void GetStarReward(int ID, int Number, int pos, GameObject parent, GameObject thisgameobj)
    {
        if (LevelStar >= CommonData.Instance.StarsRewadrTable.Data[ID].StarNumber && CommonData.Instance.StarsRewadrTable.Data[ID].status == StarsReward.Status.Progress)
        {
            MessageHandler.GetStarReward(ID, (bool ok, string msg) =>
            {

                if (ok == true)
                {

                    CourseManager.Instance.NextStepForSendMessage();
                    QuestMessageBox.ShowQuestMessage(panel.GetComponent<UIPanel>(), ID, contents);

                    GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");

                    Main.Instance.topFrame.Refresh();
                    CheckRewardType(LevelStar);

                    Destroy(thisgameobj);
                    ShowTreasure(ID, Number, pos, parent);
                }
                else
                {
                    UIMessageBoxInfo info = new UIMessageBoxInfo();
                    info.title = CommonData.Instance.TranslatedString(5000031);
                    info.infomation = CommonData.Instance.TranslatedString(5040126);
                    info.okString = CommonData.Instance.TranslatedString(5000014);
                    UIMessageBox.Show(info, panel.GetComponent<UIPanel>(), (System.Action)null);
                }
            }
            );

        }
    }

    /// <summary>
    /// Flattens the paged items before playing a named clip on the content's legacy Animation.
    /// </summary>
    void PlayAnimation(string clipName)
    {
        battleItemPanel.ExtractItems();
        contents.animation.Play(clipName);

    }

    /// <summary>
    /// Builds the header. Single mode gets the tabbed header; otherwise a title with a difficulty
    /// toggle wired to OnModeClicked. Lock overlays are then added for tabs the player cannot open
    /// yet.
    /// </summary>
    void SetupAniTop()
    {
        UIGeneralTopTitle aniTop = null;
        if (SingleMode)
        {
            string[] buttonText = new string[5]{
                CommonData.Instance.TranslatedString(5000326) // Battle
                , CommonData.Instance.TranslatedString(5000328) // Elite
                , CommonData.Instance.TranslatedString(5000329) // Activity
				, CommonData.Instance.TranslatedString(5066500) //Lengendpage   
				, CommonData.Instance.TranslatedString(5060001) //Guild
			};

            string[] courceCollect = new string[5]{
					"battlepage",
					"elitepage",
					"activitypage",
					"Lengedpage",
					"guildpage" };

            List<EventDelegate.Callback> listenMothod = new List<EventDelegate.Callback>
            {
                OnBtnBattle,
                OnBtnElite,
                OnBtnActivity,
                OnBtnLegendPVE,
                OnBtnGuild,

            };

            // One value per tab in buttonText order, giving the camp that tab opens: battle 0,
            // elite 1, activity 2, legend 5, guild 4.
            int[] pageTypes = new int[5] { 0, 1, 2, 5, 4 };

            // Five tabs are passed when the player has guild data and four otherwise; guild is the
            // fifth entry.
            aniTop = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5000001)
                                                       , OnBackClicked
                                                       , GotoMainPage
                                                       , buttonText
                                                       , courceCollect
                                                       , listenMothod
                                                       , GameApp.Instance.SelfData.GuildData != null ? 5 : 4
                                                       , m_iCamp
                                                       , pageTypes
                                                       , false);
            aniTop.name = "Ani_Top";
            difficultyBtn = null;
        }
        else
        {
            aniTop = UIGeneralTopTitle.ShowTopTitle(panel, CommonData.Instance.TranslatedString(titleStringID)
                                                        , CommonData.Instance.TranslatedString(difficultyBtnText[Mode])
                                                        , OnModeClicked
                                                        , null, null
                                                        , "kf_title_p19" // Title Style
                                                        , false);
            aniTop.name = "Ani_Top";
            difficultyBtn = aniTop.rightButton.gameObject;
        }
        // The local header shadows the field; the field is set only here.
        this.aniTop = aniTop.gameObject;

        EnterLevelResult res;
        LevelGroup levelGroup = new LevelGroup { Info = CommonData.Instance.LevelGroupTable.GetInfo(CommonData.Instance.GameSettings.LegendOpenStage), Status = LevelStatus.Enabled };

        PlayerData.Instance.EnterLevelGroupCheck(levelGroup.Info, out res);
        // Tab 1 gets the same lock condition that elitePage enforces: the stage named by
        // LegendOpenStage must be enterable and the level at least LegendOpenLevel.
        if (res != EnterLevelResult.OK || GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.LegendOpenLevel)
        {
            GameObject LockBtn = NGUITools.AddChild(aniTop.GetComponent<UIGeneralTopTitle>().BtnObj[1], Resources.Load("UILocal/Prefabs/Lock_MainPage") as GameObject);
            LockBtn.transform.localPosition = new Vector3(0f, -22f, 0f);
        }
        // Tabs 2 and 3 lock below ActivityOpenLevel and LegendLevel, matching the checks in
        // activityPage and LegendPVEPage.
        if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.ActivityOpenLevel)
        {
            GameObject LockBtn = NGUITools.AddChild(aniTop.GetComponent<UIGeneralTopTitle>().BtnObj[2], Resources.Load("UILocal/Prefabs/Lock_MainPage") as GameObject);
            LockBtn.transform.localPosition = new Vector3(0f, -22f, 0f);
        }
        if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.LegendLevel)
        {
            GameObject LockBtn = NGUITools.AddChild(aniTop.GetComponent<UIGeneralTopTitle>().BtnObj[3], Resources.Load("UILocal/Prefabs/Lock_MainPage") as GameObject);
            LockBtn.transform.localPosition = new Vector3(0f, -22f, 0f);
        }
        UIBottomStater.Show(aniTop.GetComponent<UIGeneralTopTitle>().BtnObj[0], new Vector3(60f, 0, 0), new StaterManager.Type[] { StaterManager.Type.Battle });//foot bar
        UIBottomStater.Show(aniTop.GetComponent<UIGeneralTopTitle>().BtnObj[1], new Vector3(60f, 0, 0), new StaterManager.Type[] { StaterManager.Type.Elite });
        // A player flag hides the legend tab entirely.
        if (GameApp.Instance.SelfData.Flags.Contains("OnLegendPageOff"))
        {
            aniTop.GetComponent<UIGeneralTopTitle>().BtnObj[3].SetActive(false);
        }
    }

    void GotoMainPage()
    {
        CourseManager.Instance.NextStepForSendMessage();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }
    /// <summary>
    /// Cycles modeIndex with wrap-around, so two modes go 0, 1, 0, and reloads the paged panel for
    /// the new mode. Needs battleItemPanel and the non-single difficulty button.
    /// </summary>
    public void OnModeClicked(bool left)
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
        modeIndex++;
        if (modeIndex == battleMode.Length)
        {
            modeIndex = 0;
        }
        battleItemPanel.Data = GetComponent<UIDataProvider>().getData(Mode);
        difficultyBtn.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(difficultyBtnText[Mode]);

    }



    /// <summary>
    /// Lays out the map view of the selected group: places arrows at the screen edges, decides
    /// which ones show, loads the map texture and queues ShowTexture for 0.4 s later.
    /// </summary>
    void SetupMap()
    {
        NextBtn.transform.localPosition = new Vector3(Main.Instance.GetGameeScreenSize().x / 2 - 30, 0f, 0f);
        PreviousBtn.transform.localPosition = new Vector3(-Main.Instance.GetGameeScreenSize().x / 2 + 30, 0f, 0f);

        TopObj.SetActive(true);
        StarBarShowHide.SetActive(true);
        StarNumberShowHide.SetActive(true);
        GuildPageShowHide.SetActive(false);
        BattleScrollBarObj.SetActive(false);

        if (pageType == Type.GuildPage)
        {
            LevelTitleName.text = levelGroupSelected.Info.Title;
        }
        else
        {
            LevelTitleName.text = levelGroupSelected.Info.Title;
        }


        // Index of the current group for the arrow checks; stays 0 on the activity and legend
        // pages.
        int battleLevelID = 0;
        if (pageType == Type.BattlePage)
        {
            battleLevelID = BattleLevelID;
            if (BattleLevelID == 0)
            {
                PreviousBtn.SetActive(false);
            }
            else
            {
                PreviousBtn.SetActive(true);
            }
        }
        else if (pageType == Type.ElitePage)
        {
            battleLevelID = EliteLevelID;
            if (EliteLevelID == 0)
            {
                PreviousBtn.SetActive(false);
            }
            else
            {
                PreviousBtn.SetActive(true);
            }
        }
        else if (pageType == Type.GuildPage)
        {
            battleLevelID = GuildLevelID;
            if (GuildLevelID == 0)
            {
                PreviousBtn.SetActive(false);
            }
            else
            {
                // Guild previous shows only if some group ID below the current one, within the
                // configured guild range, is open in challengeOpenDic. With range 7001 to 7005,
                // current 7003 and open {7001, 7002, 7004}, the downward scan skips 7005 to 7003
                // and finds 7002.
                bool isShow = false;
                for (int i = CommonData.Instance.GameSettings.GuildLevelEndID; i >= CommonData.Instance.GameSettings.GuildLevelStartID; i--)
                {
                    if (i >= levelGroupSelected.Info.m_ID)
                        continue;

                    if (!GameApp.Instance.MsgHandler.challengeOpenDic.ContainsKey(i))
                        continue;

                    isShow = true;
                    break;
                }
                PreviousBtn.SetActive(isShow);
            }
        }
        else if (pageType == Type.LegendBattlePVEPage)
        {
            PreviousBtn.SetActive(false);
        }


        // Next hides on the last group or when the following group cannot be entered.
        if (battleLevelID == BattleData.Length - 1)
        {
            NextBtn.SetActive(false);
        }
        else
        {
            EnterLevelResult res;
            PlayerData.Instance.EnterLevelGroupCheck((BattleData[battleLevelID + 1] as LevelGroup).Info, out res);

            if (res != EnterLevelResult.OK)
            {
                NextBtn.SetActive(false);
            }
            else
            {
                if (pageType == Type.GuildPage)
                {
                    // Guild next shows only for an open ID above the current one, scanning from
                    // the start ID up to but not including the end ID; the example above finds
                    // 7004. With an empty dictionary the button keeps its earlier state.
                    if (GameApp.Instance.MsgHandler.challengeOpenDic.Count != 0)
                    {
                        bool isShow = false;
                        for (int i = CommonData.Instance.GameSettings.GuildLevelStartID; i < CommonData.Instance.GameSettings.GuildLevelEndID; i++)
                        {
                            if (i <= levelGroupSelected.Info.m_ID)
                                continue;

                            if (!GameApp.Instance.MsgHandler.challengeOpenDic.ContainsKey(i))
                                continue;

                            isShow = true;
                            break;
                        }
                        NextBtn.SetActive(isShow);
                    }
                }
                else if (pageType == Type.LegendBattlePVEPage)
                {
                    NextBtn.SetActive(false);
                }
                else
                {
                    NextBtn.SetActive(true);
                }
            }

        }

        MapTexture.GetComponent<UITexture>().mainTexture = Resources.Load(MapRoot + levelGroupSelected.Info.m_MapName) as Texture;
        // One frame later the map panel is anchored to the top frame, clipped to the full UI size,
        // and its texture moved half a width left.
        CDaemon.CallAfterFrames(1, () =>
        {
            DraggablePanel.GetComponent<UIPanel>().leftAnchor.Set(Main.Instance.topFrame.topframepanel.transform, 0f, 0f);
            DraggablePanel.GetComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, GetGameeScreenSize().x, GetGameeScreenSize().y);
            MapTexture.transform.localPosition = new Vector3(-GetGameeScreenSize().x / 2, MapTexture.transform.localPosition.y, MapTexture.transform.localPosition.z);
        });
        Invoke("ShowTexture", 0.4f);
    }

    /// <summary>
    /// Second half of the map setup, run by Invoke from SetupMap. It collects the treasure widgets,
    /// totals stars, fills the reward bar, decides on auto-scroll, then builds icons and, on the
    /// legend page, reward boxes.
    /// </summary>
    void ShowTexture()
    {
        TreasureObj = new List<GameObject>();
        TreasureSfx = new List<GameObject>();

        TreasureObj.Add(Treasure_1);
        TreasureObj.Add(Treasure_2);
        TreasureObj.Add(Treasure_3);

        TreasureSfx.Add(Treasure_1Sfx);
        TreasureSfx.Add(Treasure_2Sfx);
        TreasureSfx.Add(Treasure_3Sfx);

        // LevelStar restarts at 0 on every call, so repeated layouts do not double count.
        LevelStar = 0;
        for (int i = 0; i < levelData.Length; i++)
        {
            EnterLevelResult res;
            if (levelGroupSelected.Info.m_Mark == 0)
            {
                if (levelData[i].m_ID >= 700000 && levelData[i].m_ID < 800000)//工會週間
                {
                    // Ranking lists are keyed by level ID / 100, which is the group ID: level
                    // 700105 reads key 7001. Each matching entry with StartCount 1 counts toward
                    // PushPos.
                    if (GameApp.Instance.MsgHandler.levelDataDic.ContainsKey(levelData[i].m_ID / 100))
                    {
                        List<LevelData> RankData = GameApp.Instance.MsgHandler.levelDataDic[levelData[i].m_ID / 100];
                        for (int j = 0; j < RankData.Count; j++)
                        {
                            if (levelData[i].m_ID == RankData[j].LevelID)
                            {
                                if (RankData[j].StartCount == 1)
                                {
                                    PushPos++;
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                }
                else
                {
                    // Other levels count toward PushPos when EnterLevelCheck allows entry.
                    PlayerData.Instance.EnterLevelCheck(levelData[i], out res);
                    if (res == EnterLevelResult.OK)
                    {
                        PushPos++;
                    }

                }
            }
            // Stars are summed only over cleared levels, whatever the group's mark.
            if (GameApp.Instance.SelfData.IsLevelClear(levelData[i].m_ID))
            {
                LevelStar = LevelStar + GameApp.Instance.SelfData.GetLevelStar(levelData[i].m_ID);
            }
        }

        // Guild-type groups and the activity page skip the star bar and the reward boxes.
        if (Main.Instance.CurrentLevelGroup.Info.Type != LevelGroupType.Guild && pageType != Type.ActivityPage)
        {
            Number_1.text = CommonData.Instance.StarsRewadrTable.Data[StarsGiftID[Main.Instance.CurrentLevelGroup.Info.m_ID][0]].StarNumber.ToString();
            Number_2.text = CommonData.Instance.StarsRewadrTable.Data[StarsGiftID[Main.Instance.CurrentLevelGroup.Info.m_ID][1]].StarNumber.ToString();
            Number_3.text = CommonData.Instance.StarsRewadrTable.Data[StarsGiftID[Main.Instance.CurrentLevelGroup.Info.m_ID][2]].StarNumber.ToString();
            StarNumber.text = LevelStar.ToString();
            // Fill is stars over three per level: 10 levels and 18 stars give 0.6.
            Slider.GetComponent<UISlider>().value = LevelStar / (float)(levelGroupSelected.Info.m_Levels.Count * 3);
            CheckRewardType(LevelStar);
        }
        MapTexture.GetComponent<UITexture>().enabled = true;

        // Auto-scrolls when more than half the levels are reached, using integer half, so 10
        // levels need 6. Only maps whose m_IsDrag is 0 scroll, ten frames later; otherwise the
        // scroll is reset.
        if (PushPos > levelData.Length / 2)
        {
            if(levelGroupSelected.Info.m_IsDrag == 0)
            {
                CDaemon.CallAfterFrames(10, () =>
                {
                    StartCoroutine("PushScrollValue"); //工會地圖不要拉
                });
            }
            PushPos = 0;
        }
        else
        {
            DraggablePanel.GetComponent<UIScrollView>().ResetPosition();
        }

        // The cloud effect is created once and kept across map changes.
        if (CloudNot == null)
        {
            CloudNot = NGUITools.AddChild(DraggableContent, Resources.Load("UILocal/SFX/map_cloud") as GameObject);
            CloudNot.transform.localPosition = new Vector3(0, -70, -30);
            CloudNot.transform.localScale = new Vector3(100f, 100f, 100f);
        }

        SetupItems();
        if(pageType == Type.LegendBattlePVEPage)
        {
            SetupRewardBox();
        }
    }

    /// <summary>
    /// Repaints the three boxes for a star count. Each box first returns to closed, with animation
    /// and effect off and rotation zero, so leftover animation state does not linger. Reaching a
    /// threshold shows the open, animated box while claimable, or the taken box once rewarded.
    /// Thresholds 5, 10, 15 with 12 stars update the first two boxes.
    /// </summary>
    void CheckRewardType(int Number)
    {
        for (int i = 0; i < 3; i++)
        {
            TreasureObj[i].GetComponent<UITexture>().mainTexture = Resources.Load("Texture/UI/" + NoReward[i]) as Texture;
            TreasureObj[i].GetComponent<Animation>().enabled = false;
            TreasureObj[i].transform.localEulerAngles = Vector3.zero;
            TreasureSfx[i].SetActive(false);
            if (Number >= CommonData.Instance.StarsRewadrTable.Data[StarsGiftID[Main.Instance.CurrentLevelGroup.Info.m_ID][i]].StarNumber)
            {
                if (CommonData.Instance.StarsRewadrTable.Data[StarsGiftID[Main.Instance.CurrentLevelGroup.Info.m_ID][i]].status == StarsReward.Status.Progress)
                {
                    TreasureObj[i].GetComponent<UITexture>().mainTexture = Resources.Load("Texture/UI/" + OpenReward[i]) as Texture;
                    TreasureObj[i].GetComponent<Animation>().enabled = true;
                    TreasureSfx[i].SetActive(true);
                }
                else if (CommonData.Instance.StarsRewadrTable.Data[StarsGiftID[Main.Instance.CurrentLevelGroup.Info.m_ID][i]].status == StarsReward.Status.Rewarded)
                {
                    TreasureObj[i].GetComponent<UITexture>().mainTexture = Resources.Load("Texture/UI/" + TakeReward[i]) as Texture;

                }
            }
        }
    }

    /// <summary>
    /// Creates one icon per level at its MapInfoTable position, marks the levels to play next with
    /// an arrow and joins consecutive icons with lines when the group's m_Line is 0.
    /// </summary>
    void SetupItems()
    {
        PushPos = 0;
        MapIcon = new List<GameObject>();
        IconPos = new List<Vector2>();

        MapTexture.GetComponent<UITexture>().enabled = true;

        for (int i = 0; i < levelData.Length; i++)
        {

            BattlePageItem battlePageItem = NGUITools.AddChild(DraggableContent, Resources.Load(itemPrefabLabel) as GameObject).GetComponent<BattlePageItem>();
            MapIcon.Add(battlePageItem.gameObject);
            battlePageItem.Level = levelData[i];
            // Icons sit at z -5; x is AxisX minus half the UI width.
            battlePageItem.gameObject.transform.localPosition = new Vector3(CommonData.Instance.MapInfoTable.Data[levelData[i].m_ID].AxisX - GetGameeScreenSize().x / 2, CommonData.Instance.MapInfoTable.Data[levelData[i].m_ID].AxisY, -5);
            IconPos.Add(new Vector2(CommonData.Instance.MapInfoTable.Data[levelData[i].m_ID].AxisX - GetGameeScreenSize().x, CommonData.Instance.MapInfoTable.Data[levelData[i].m_ID].AxisY));

            // A fresh instance has no UIButtonMessage, so wiring happens once per icon; the course
            // tag goes only on enterable levels.
            if (battlePageItem.button.GetComponent<UIButtonMessage>() == null)
            {
                MainUIGeneral.AddUIButtonSoundPlayer(battlePageItem.button.gameObject, MainUIGeneral.SoundAgree);
                MainUIGeneral.AddUIButtonMessage(battlePageItem.button.gameObject, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
                EnterLevelResult res;
                PlayerData.Instance.EnterLevelCheck(battlePageItem.Level, out res);//當關卡可以入場就可以修改課程

                if (res == EnterLevelResult.OK)
                {
                    MainUIGeneral.AddCourseButton(battlePageItem.button.gameObject, "TouchScrollPanel", "Button_" + i);
                }
                MainUIGeneral.AddDoubleClickPreventer(battlePageItem.button.gameObject);
            }


            if (levelGroupSelected.Info.m_Mark == 0)
            {
                // Ranked levels: each matching entry with StartCount 0 adds an arrow, and the
                // first matching entry with another count ends the scan for that level.
                if (levelData[i].m_ID >= 700000 && levelData[i].m_ID < 800000)
                {
                    if (GameApp.Instance.MsgHandler.levelDataDic.ContainsKey(levelData[i].m_ID / 100))
                    {
                        List<LevelData> RankData = GameApp.Instance.MsgHandler.levelDataDic[levelData[i].m_ID / 100];
                        for (int j = 0; j < RankData.Count; j++)
                        {
                            if (levelData[i].m_ID == RankData[j].LevelID)
                            {
                                if (RankData[j].StartCount == 0)
                                {
                                    if (levelGroupSelected.Info.Type == LevelGroupType.Main)
                                    {
                                        // The arrowed level's index is remembered under the key
                                        // for the group's type.
                                        AFBattleCount = i;
                                    }
                                    if (levelGroupSelected.Info.Type == LevelGroupType.Spirit)
                                    {
                                        AFEliteCount = i;
                                    }
                                    GameObject UpdateObj = NGUITools.AddChild(MapIcon[i], Resources.Load("UILocal/Prefabs/Arrow") as GameObject);
                                    UpdateObj.transform.localPosition = new Vector3(0f, 50, 0f);
                                }
                                else
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    // Other levels get an arrow when enterable but not yet cleared; bestPos ends
                    // at the last such index.
                    EnterLevelResult res;
                    PlayerData.Instance.EnterLevelCheck(levelData[i], out res);//當關卡可以入場就可以修改課程
                    if (res == EnterLevelResult.OK)
                    {
                        if (GameApp.Instance.SelfData.IsLevelClear(levelData[i].m_ID) == false)
                        {
                            bestPos = i;
                            if (levelGroupSelected.Info.Type == LevelGroupType.Main)
                            {
                                AFBattleCount = i;
                            }
                            if (levelGroupSelected.Info.Type == LevelGroupType.Spirit)
                            {
                                AFEliteCount = i;
                            }
                            GameObject UpdateObj = NGUITools.AddChild(MapIcon[i], Resources.Load("UILocal/Prefabs/Arrow") as GameObject);
                            UpdateObj.transform.localPosition = new Vector3(0f, 50, 0f);
                        }
                    }
                }
            }

        }

        // Each line is a child of the earlier icon, rotated by the atan2 angle in degrees and
        // stretched to the distance, both truncated to int: an icon 30 right and 40 up gives 53
        // degrees and length 50.
        if (levelGroupSelected.Info.m_Line == 0)
        {
            for (int i = 0; i < levelData.Length - 1; i++)
            {
                GameObject Line = NGUITools.AddChild(MapIcon[i], Resources.Load("UILocal/Prefabs/Map_Line") as GameObject);
                double rotation = (Mathf.Atan2(IconPos[i + 1].y - IconPos[i].y, IconPos[i + 1].x - IconPos[i].x) * 180 / Mathf.PI);
                Vector2 a = new Vector2(IconPos[i].x, IconPos[i].y);
                Vector2 b = new Vector2(IconPos[i + 1].x, IconPos[i + 1].y);
                Line.transform.localEulerAngles = new Vector3(0f, 0f, (int)rotation);
                Line.transform.localScale = new Vector3((int)(GetDistance(a, b)), 20, 0);

            }
        }
    }

    /// <summary>
    /// Legend only: one reward box per level at its MapBoxInfoTable position, tagged with the level
    /// ID and routing purchases to BuyLegendReward.
    /// </summary>
    void SetupRewardBox()
    {
        RewardIcon = new List<GameObject>();
        List<Vector2> RewardIconPos = new List<Vector2>();
        for (int i = 0; i < levelData.Length; i++)
        {
            GameObject Mapbox = NGUITools.AddChild(DraggableContent, Resources.Load("UILocal/Prefabs/LegendMapBox") as GameObject);
            Mapbox.transform.localPosition = new Vector3(CommonData.Instance.MapBoxInfoTable.Data[levelData[i].m_ID].AxisX - GetGameeScreenSize().x / 2, CommonData.Instance.MapBoxInfoTable.Data[levelData[i].m_ID].AxisY, -5);
            LegendMapBox battlePageItem = Mapbox.GetComponent<LegendMapBox>();

            RewardIcon.Add(Mapbox);
            battlePageItem.RewardID = levelData[i].m_ID;
            battlePageItem.Buy_Reward = BuyLegendReward;
            battlePageItem.Set_Icon(levelData[i].m_ID);
        }
    }

    /// <summary>
    /// A box is buyable while the daily counter for that level ID is 0. Buying opens a popup whose
    /// button asks LegendPVEManager to buy and refreshes icons through OnBuyLegendReward; otherwise
    /// a tip is shown on the Default layer.
    /// </summary>
    public void BuyLegendReward(int levelid)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            bool canBuy = GameApp.Instance.SelfData.dailyMiscCount[levelid] == 0;
            if (canBuy)
            {
                LegendRewardBox legendCeremonyBox = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/LegendRewardBox") as GameObject).GetComponent<LegendRewardBox>();
                legendCeremonyBox.OnClickBuyButton = (int LeveluID) =>
                {
                    LegendPVEManager.Instance.BuyReward(panel, LeveluID, OnBuyLegendReward);
                };
                legendCeremonyBox.Show(CommonData.Instance.LegendDropTable.getLevelReward(levelid), levelid);
            }
            else
            {
                GameObject Tip = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
                Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5066529));

                Tip.layer = LayerMask.NameToLayer("Default");
            }
        }
    }
    /// <summary>
    /// Refreshes the icon of each box whose RewardID matches the bought level.
    /// </summary>
    public void OnBuyLegendReward(WebMsg msg)
    {
        buy_LegendReward buy = msg as buy_LegendReward;
        for (int i = 0; i < RewardIcon.Count; i++)
        {
            LegendMapBox battlePageItem = RewardIcon[i].GetComponent<LegendMapBox>();
            if (battlePageItem.RewardID == buy._levelid)
            {
                battlePageItem.Set_Icon(battlePageItem.RewardID);
            }
        }
    }

    /// <summary>
    /// Splits Main.QuestChangeID on commas and adds every element after the first to QuestID; text
    /// that fails to parse adds 0. "a,101,202" adds 101 and 202.
    /// </summary>
    void CheckQuestID()
    {
        char[] delimiters = new char[] { ',' };
        System.Console.WriteLine("Original text: '{0}'", Main.QuestChangeID);

        string[] ids = Main.QuestChangeID.Split(delimiters);

        for (int j = 1; j < ids.Length; j++)
        {
            int value = 0;
            int.TryParse(ids[j], out value);
            QuestID.Add(value);
        }
    }

    /// <summary>
    /// Plays the localized quest-complete effect for one quest per call and reschedules itself
    /// every 2 s until QuestID is empty. The effect's layer is forced to Default on every child,
    /// and its label is hidden for one frame after it appears.
    /// </summary>
    void BeginFinish()
    {
        string QuestPath = "ui_sfx_deeds";
        if (CommonData.lang == CommonData.Lang.CN)
        {
            QuestPath = QuestPath + "_cn";
        }
        else if (CommonData.lang == CommonData.Lang.EN)
        {
            QuestPath = QuestPath + "_en";
        }
        if (Main.isQuestChange == 1)
        {
            GameObject QuestChange = NGUITools.AddChild(widgetCollector.gameObject, Resources.Load("UILocal/SFX/" + QuestPath) as GameObject);
            QuestChange.layer = LayerMask.NameToLayer("Default");
            foreach (Transform child in QuestChange.GetComponentsInChildren<Transform>(true))
            {
                child.gameObject.layer = QuestChange.layer;
            }
            GameAudioManager.PlaySound("Sound/UI/UI_questclear");
            QuestChange.transform.localPosition = new Vector3(0f, 0f, -750);
            QuestChange.transform.localScale = Vector3.one * 1.2f;
            QuestChange.transform.GetComponentInChildren<UILabel>().enabled = false;
            CDaemon.CallAfterOneFrame(() =>
            {
                QuestChange.transform.GetComponentInChildren<UILabel>().enabled = true;
            });
            // HashSet order is unspecified, so quests appear in no guaranteed order.
            QusetValue = QuestID.FirstOrDefault();
            QuestID.Remove(QusetValue);
            QuestChange.transform.GetComponentInChildren<UILabel>().text = CommonData.Instance.QuestTable[QusetValue].name;

            if (QuestID.Count == 0)
            {
                QuestID.Clear();
            }
            else
            {
                Invoke("BeginFinish", 2f);
            }
        }
    }

    /// <summary>
    /// Advances the scroll bar by three units per second each frame until it reaches 0.9, then sets
    /// 0.95; from 0 this takes about 0.3 s.
    /// </summary>
    IEnumerator PushScrollValue()
    {
        float Value = ScrollBar.scrollValue;
        do
        {
            Value = Value + (Time.deltaTime * 3);
            ScrollBar.scrollValue = Value;
            yield return null;
        } while (ScrollBar.scrollValue < 0.9f);

        if (ScrollBar.scrollValue >= 0.9f)
        {
            ScrollBar.scrollValue = 0.95f;
        }
    }

    /// <summary>
    /// Truncates both values and subtracts: (3.7, 10.2) gives 10 - 3 = 7.
    /// </summary>
    private int BestAxisX(float x, float y)
    {
        return (int)y - (int)x;
    }

    /// <summary>
    /// Straight-line distance; taking absolute values does not change the squares.
    /// </summary>
    private double GetDistance(Vector2 a, Vector2 b)
    {
        float x_ = Mathf.Abs(b.x - a.x);

        float y_ = Mathf.Abs(b.y - a.y);

        return Mathf.Sqrt((x_ * x_) + (y_ * y_));
    }


    /// <summary>
    /// Binds a LevelInfo to a paged item and, once per item, routes its clicks to the named method
    /// on battleItemPanel.
    /// </summary>
    void MakeItem(GameObject aniItem, object data, string callbackAdapter)
    {
        BattlePageItem battlePageItem = aniItem.GetComponent<BattlePageItem>();
        battlePageItem.Level = data as LevelInfo;
        if (battlePageItem.button.GetComponent<UIButtonMessage>() == null)
        {
            MainUIGeneral.AddUIButtonSoundPlayer(battlePageItem.button.gameObject, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddUIButtonMessage(battlePageItem.button.gameObject, battleItemPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddDoubleClickPreventer(battlePageItem.button.gameObject);
        }
    }

    /// <summary>
    /// Cloud effect under the icon container, created by ShowTexture.
    /// </summary>
    GameObject CloudNot;
    /// <summary>
    /// Adds the page arrows below contents and routes them to EnterPreviousPage and EnterNextPage;
    /// the prefab's children must be named LButton and RButton.
    /// </summary>
    void SetupArrow()
    {
        var AniArrow = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);
        AniArrow.name = "Ani_Arrow";

        leftArrow = AniArrow.transform.FindChild("LButton").gameObject;
        MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(leftArrow, "battleroundpageswitch", "prev");
        MainUIGeneral.AddUIButtonMessage(leftArrow, gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(leftArrow);

        rightArrow = AniArrow.transform.FindChild("RButton").gameObject;
        MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddCourseButton(rightArrow, "battleroundpageswitch", "next");
        MainUIGeneral.AddUIButtonMessage(rightArrow, gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(rightArrow);

        AniArrow.transform.localPosition = new Vector3(0f, -50f, -1f);
    }
    /// <summary>
    /// Adds the enter and leave clips only when contents has no Animation yet.
    /// </summary>
    void SetupAnimations()
    {
        if (contents.animation == null)
        {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(battlePageContentsAni[0], "enter");
            contents.animation.AddClip(battlePageContentsAni[1], "leave");
        }
    }
    #endregion



    #region evnts

    /// <summary>
    /// Picks the page to open. The last page index is ceil(levels / 8) - 1, at least 0, so 17
    /// levels give 2 and 16 give 1. The saved AFBattlePage wins when the same group returns with
    /// the same level count; more levels jump to the last page, and fewer change nothing.
    /// </summary>
    void SetUpChangePage()
    {
        int page = 0;
        page = levelData.Length / 8;
        page--;

        if ((levelData.Length % 8) > 0)
        {
            page++;
        }

        if (page < 0)
        {
            page = 0;
        }

        if (AFBattleGroupID == Main.Instance.CurrentLevelGroup.Info.m_ID)
        {
            if (levelData.Length == AFBattleList)
            {
                EnterPage(AFBattlePage);
            }
            else if (levelData.Length > AFBattleList)
            {
                EnterPage(page);
            }
        }
        else
        {
            EnterPage(page);
        }

    }
    /// <summary>
    /// Time to full stamina is the number of recovery ticks, rounded up, times the tick length,
    /// minus time since the last update, floored at 0. The timer covers the rest of one tick plus a
    /// second: 6 missing, 5 per tick, 300 s ticks and 130 s elapsed give 600 - 130 = 470, 470 mod
    /// 300 = 170, timer 171 s. A zero remainder sets no timer.
    /// </summary>
    void SetupTimer()
    {
        goodsTimeRemain = (GameApp.Instance.SelfData.MaxStamina - GameApp.Instance.SelfData.RawStamina)
            / goodsRecoverAmount + ((GameApp.Instance.SelfData.MaxStamina - GameApp.Instance.SelfData.RawStamina) % goodsRecoverAmount == 0 ? 0 : 1);
        goodsTimeRemain *= goodsRecoverTime;
        goodsTimeRemain -= (int)(ServerTime.TimeStamp - GameApp.Instance.SelfData.StaminaUpdateTime);
        goodsTimeRemain = Mathf.Max(0, goodsTimeRemain);
        int CorreSecond = goodsTimeRemain % goodsRecoverTime;
        if (CorreSecond > 0)
        {
            CorreSecond = CorreSecond + 1;
            gameTimer = new GameTimer(CorreSecond);
        }
    }

    /// <summary>
    /// Moves the paged panel back one page and refreshes arrow visibility.
    /// </summary>
    public void EnterPreviousPage()
    {
        battleItemPanel.PrevPage();
        UpdateArrows();
    }

    /// <summary>
    /// Moves the paged panel forward one page and refreshes arrow visibility.
    /// </summary>
    public void EnterNextPage()
    {
        battleItemPanel.NextPage();
        UpdateArrows();
    }
    #endregion

    /// <summary>
    /// Opens the guild reward page on top of this one.
    /// </summary>
    public void ShowGuildReward()
    {
        manager.PushPage("GuildRewardPage");
    }

    /// <summary>
    /// Opens the damage chart for the selected group.
    /// </summary>
    public void ShowDamageChart()
    {
        DamageChartPage damageChartPage = manager.PushPage("DamageChartPage") as DamageChartPage;
        damageChartPage.SetUp(levelGroupSelected.Info.m_ID);
    }

    /// <summary>
    /// Buy-retry flow for the selected guild group, which must have an entry in challengeTimeDic.
    /// At the VIP tier's purchase limit the player is told no more can be bought, or offered the
    /// VIP page when the top tier allows any; otherwise the next price is confirmed and BuyCounts
    /// runs.
    /// </summary>
    public void GuildAddRetryButtonClick()
    {
        if (GameApp.Instance.MsgHandler.challengeTimeDic.ContainsKey(levelGroupSelected.Info.m_ID))
        {
            int count = GameApp.Instance.MsgHandler.challengeTimeDic[levelGroupSelected.Info.m_ID];
            int buyCount = GameApp.Instance.SelfData.buyPvpchallenge[40000];
            int maxCount = CommonData.Instance.GameSettings.GuildStagePlayturns;
            Debug.Log("vip guildTimes:" + CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].GuildTimes);
            if (buyCount >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].GuildTimes)
            {
                int vipMaxLevel = CommonData.Instance.VipTable.data.Count - 1;
                if (GameApp.Instance.SelfData.vipLevel >= vipMaxLevel)
                {
                    UIMessageBoxInfo info = new UIMessageBoxInfo();
                    info.title = CommonData.Instance.TranslatedString(5000031);
                    info.infomation = CommonData.Instance.TranslatedString(5061087);
                    info.okString = CommonData.Instance.TranslatedString(5000014);
                    UIMessageBox.Show(info, panel.GetComponent<UIPanel>(), (System.Action)null);
                }
                else
                {
                    if (CommonData.Instance.VipTable[vipMaxLevel].GuildTimes != 0)
                    {
                        UIMessageBox.Show(PagePanel
                        , CommonData.Instance.TranslatedString(5000031)
                        , MainUIGeneral.FormatString(5000361)
                        , CommonData.Instance.TranslatedString(8000023), () =>
                        {
                            GoToVIPPage();
                        }
                        , CommonData.Instance.TranslatedString(5000661), delegate ()
                        {
                        }
                        );
                    }
                    else
                    {
                        UIMessageBoxInfo info = new UIMessageBoxInfo();
                        info.title = CommonData.Instance.TranslatedString(5000031);
                        info.infomation = CommonData.Instance.TranslatedString(5061087);
                        info.okString = CommonData.Instance.TranslatedString(5000014);
                        UIMessageBox.Show(info, panel.GetComponent<UIPanel>(), (System.Action)null);
                    }

                }
                return;
            }

            // Price for purchase buyCount + 1, capped at the table's last entry: with five
            // entries, buyCount 1 reads index 2 and buyCount 4 reads index 4.
            MoreNum goldMoreNum = CommonData.Instance.MoreNumTable.Data[100014];
            int costGold = 0;
            if ((buyCount + 1) >= goldMoreNum.m_data.Count)
            {
                costGold = goldMoreNum.m_data[goldMoreNum.m_data.Count - 1];
            }
            else
            {
                costGold = goldMoreNum.m_data[buyCount + 1];
            }

            // Shows purchased over allowed, for example "2/5".
            string rest = buyCount + "/" + CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].GuildTimes;
            UIMessageBox.Show(panel.GetComponent<UIPanel>()
               , CommonData.Instance.TranslatedString(5000031)
               , string.Format(MainUIGeneral.FormatString(5000278), goldMoreNum[buyCount + 1], rest)
               , CommonData.Instance.TranslatedString(5000660), () =>
               {
                   BuyCounts(costGold);
               }
               , CommonData.Instance.TranslatedString(5000661)
               , delegate ()
               {
               }
            );
        }
    }

    /// <summary>
    /// Sends the charge request when gold suffices, keeping the amount in needMoney; otherwise
    /// offers a gold purchase that leads to the coin store.
    /// </summary>
    private void BuyCounts(int needGold)
    {
        Debug.Log("BuyCounts needGold:" + needGold);
        if (GameApp.Instance.SelfData.GoldCoin >= needGold)
        {
            needMoney = needGold;
            GameApp.Instance.MsgHandler.Listener.OnGuildLevelTimeCharged = OnGuildLevelTimeCharged;
            GameApp.Instance.MsgHandler.GuildLevelTimeCharged(needMoney);
        }
        else
        {
            Window.Vip.ShowBuyGold(panel.GetComponent<UIPanel>(), GoToVIPPage);
        }
    }

    /// <summary>
    /// Hides content, flags the top frame and opens the coin store page.
    /// </summary>
    private void GoToVIPPage()
    {
        FakeHiding();
        Main.Instance.topFrame.VIPCheck = true;
        manager.PushPage("StoreCoinSelectPage");
    }

    /// <summary>
    /// On success bumps the local purchase counter so the retry label updates without a new fetch;
    /// failure shows a box.
    /// </summary>
    void OnGuildLevelTimeCharged(WebMsg msg)
    {
        GuildLevelTimeCharged data = msg as GuildLevelTimeCharged;
        if (!data._result)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = CommonData.Instance.TranslatedString(5061110);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(info, panel.GetComponent<UIPanel>(), (System.Action)null);
            return;
        }

        GameApp.Instance.SelfData.buyPvpchallenge[40000]++;
        ShowGuildRetryLabel();
        Main.Instance.topFrame.Refresh();
    }


    /// <summary>
    /// Tab handlers share the click gate and call the page method by name after 0.3 s, so these
    /// strings must match the method names.
    /// </summary>
    void OnBtnBattle()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            Invoke("battlePage", 0.3f);
        }
    }

    void OnBtnActivity()
    {
        
            if (!GameApp.Instance.SelfData.IsClickBtn)
            {
                GameApp.Instance.SelfData.IsClickBtn = true;
                Main.Instance.BtnClickCD();
                Invoke("activityPage", 0.3f);
            }
    }

    void OnBtnGuild()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            Invoke("guildPage", 0.3f);
        }
    }

    void OnBtnElite()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            Invoke("elitePage", 0.3f);
        }
    }
    void OnBtnLegendPVE()
    {

        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            Invoke("LegendPVEPage", 0.3f);
        }
    }

    /// <summary>
    /// Switches to main battle. Old list items and panels are destroyed and the provider swapped
    /// now; the state change and SetupUI wait one frame, so the removed provider is gone when
    /// SetupUI fetches data.
    /// </summary>
    void battlePage()
    {
        NextBtn.SetActive(true);
        PreviousBtn.SetActive(true);
        BattleDraggble.SetActive(true);

        SetLegendPVEPanel(false);

        CourseManager.Instance.NextStepForSendMessage();
        widgetCollector.gameObject.SetActive(true);
        if (contents_act != null)
        {
            Destroy(contents_act);
        }
        if (battleItemPanel != null)
        {
            Destroy(battleItemPanel.gameObject);
        }

        SetPageDataProvider(0);

        for (int i = 0; i < BattleItemPrefab.Count; i++)
        {
            Destroy(BattleItemPrefab[i]);
        }
        CDaemon.CallAfterOneFrame(() =>
        {
            aniTop.GetComponent<UIGeneralTopTitle>().TopBtnClick(0);
            m_iCamp = 0;
            Mode = 0;
            pageType = Type.BattlePage;
            openLevelGroup = true;
            SetupUI();
            GameApp.Instance.SelfData.LevelCamp = m_iCamp;
        });

        IEnumerable<Activity> res = GameApp.Instance.ActivityData.Activities.Values.Where(x => x.IsBonusLevelType(LevelGroupType.Main));
        var result = from Activity a in res
                     where res != null
                     select a;


        TipBackground.enabled = result.FirstOrDefault() != null;
        TipLabel.text = MainUIGeneral.FormatString(5066051);//原生的字。
        TipLabel.enabled = result.FirstOrDefault() != null;
    }

    /// <summary>
    /// Switches to the activity list after the level check; state is set one frame later, before
    /// PageChange and SetupItems_1.
    /// </summary>
    void activityPage()
    {
        if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.ActivityOpenLevel)
        {
            GameAudioManager.PlaySound("Sound/UI/UI_lock");
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = string.Format(MainUIGeneral.FormatString(5000396), CommonData.Instance.GameSettings.ActivityOpenLevel);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(info, widgetCollector.gameObject.GetComponent<UIPanel>(), (System.Action)null);
            return;
        }

        NextBtn.SetActive(false);
        PreviousBtn.SetActive(false);
        BattleDraggble.SetActive(false);
        ChangeLevelBtn.SetActive(false);
        CourseManager.Instance.NextStepForSendMessage();

        SetPageDataProvider(2);
        for (int i = 0; i < BattleItemPrefab.Count; i++)
        {
            Destroy(BattleItemPrefab[i]);
        }
        aniTop.GetComponent<UIGeneralTopTitle>().TopBtnClick(2);
        IEnumerable<Activity> res = GameApp.Instance.ActivityData.Activities.Values.Where(x => x.IsBonusLevelType(LevelGroupType.Activity));
        var result = from Activity a in res
                     where res != null
                     select a;

        CDaemon.CallAfterOneFrame(() =>
        {
            m_iCamp = 2;
            Mode = 2;
            pageType = Type.ActivityPage;
            openLevelGroup = true;
            GameApp.Instance.SelfData.LevelCamp = m_iCamp;
            PageChange();
            SetupItems_1();
        });
    }

    /// <summary>
    /// Switches to elite, gated like header tab 1; uses BattlePageDataProvider with Mode 3.
    /// </summary>
    void elitePage()
    {
        EnterLevelResult res;
        LevelGroup levelGroup = new LevelGroup { Info = CommonData.Instance.LevelGroupTable.GetInfo(CommonData.Instance.GameSettings.LegendOpenStage), Status = LevelStatus.Enabled };
        PlayerData.Instance.EnterLevelGroupCheck(levelGroup.Info, out res);

        if (res != EnterLevelResult.OK || GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.LegendOpenLevel)
        {
            GameAudioManager.PlaySound("Sound/UI/UI_lock");
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = string.Format(MainUIGeneral.FormatString(5000381), CommonData.Instance.GameSettings.LegendOpenLevel);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(info, widgetCollector.gameObject.GetComponent<UIPanel>(), (System.Action)null);
            return;
        }

        NextBtn.SetActive(true);
        PreviousBtn.SetActive(true);
        BattleDraggble.SetActive(true);

        SetLegendPVEPanel(false);

        CourseManager.Instance.NextStepForSendMessage();

        widgetCollector.gameObject.SetActive(true);
        if (contents_act != null)
        {
            Destroy(contents_act);
        }
        if (battleItemPanel != null)
        {
            Destroy(battleItemPanel.gameObject);
        }
        SetPageDataProvider(0);
        for (int i = 0; i < BattleItemPrefab.Count; i++)
        {
            Destroy(BattleItemPrefab[i]);
        }
        CDaemon.CallAfterOneFrame(() =>
        {
            aniTop.GetComponent<UIGeneralTopTitle>().TopBtnClick(1);
            m_iCamp = 1;
            Mode = 3;
            pageType = Type.ElitePage;
            openLevelGroup = true;
            SetupUI();
            GameApp.Instance.SelfData.LevelCamp = m_iCamp;
        });

        IEnumerable<Activity> res1 = GameApp.Instance.ActivityData.Activities.Values.Where(x => x.IsBonusLevelType(LevelGroupType.Spirit));
        var result = from Activity a in res1
                     where res1 != null
                     select a;


        TipBackground.enabled = result.FirstOrDefault() != null;
        TipLabel.text = MainUIGeneral.FormatString(5066051);//原生的字。
        TipLabel.enabled = result.FirstOrDefault() != null;
    }

    /// <summary>
    /// Asks the server for guild group data; OnMsgGetLevelGroupData does the switch when it
    /// replies.
    /// </summary>
    void guildPage()
    {
        GameApp.Instance.MsgHandler.Listener.OnGetLevelGroupData = OnMsgGetLevelGroupData;
        GameApp.Instance.MsgHandler.GetLevelGroupData();
        IEnumerable<Activity> res = GameApp.Instance.ActivityData.Activities.Values.Where(x => x.IsBonusLevelType(LevelGroupType.Guild));
        var result = from Activity a in res
                     where res != null
                     select a;

        TipBackground.enabled = false;
        TipLabel.text = MainUIGeneral.FormatString(5066051);//原生的字。
        TipLabel.enabled = false;
    }

    /// <summary>
    /// Switches to legend PvE after the level check. Once the available activities arrive, and one
    /// frame later, a stored group selection goes straight to SetupUI; without one the chooser
    /// panel opens with the first group's activity.
    /// </summary>
    void LegendPVEPage()
    {
        if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.LegendLevel)
        {
            GameAudioManager.PlaySound("Sound/UI/UI_lock");
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = string.Format(MainUIGeneral.FormatString(5066540), CommonData.Instance.GameSettings.LegendLevel);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(info, widgetCollector.gameObject.GetComponent<UIPanel>(), (System.Action)null);
            return;
        }

        m_iCamp = 5;
        Mode = 5;
        LegendPVEManager.Instance.isLegendPVE = true;
        GameApp.Instance.SelfData.LevelCamp = m_iCamp;

        CourseManager.Instance.NextStepForSendMessage();
        widgetCollector.gameObject.SetActive(true);
        if (contents_act != null)
        {
            Destroy(contents_act);
        }

        SetPageDataProvider(5);
        aniTop.GetComponent<UIGeneralTopTitle>().TopBtnClick(5);
        NextBtn.SetActive(false);
        PreviousBtn.SetActive(false);
        BattleDraggble.SetActive(false);
        ChangeLevelBtn.SetActive(false);
        BattleScrollBarObj.SetActive(false);

        GameApp.Instance.MsgHandler.GetAvaliableActivities((WebMsg msg) =>
        {
            CDaemon.CallAfterOneFrame(() =>
            {
                object[] battleData = GetComponent<UIDataProvider>().getData();
                pageType = Type.LegendBattlePVEPage;
                openLevelGroup = false;
                // A non-zero stored selection reuses the chosen group directly.
                if (SelectLegendPVELevel != 0)
                    SetupUI();
                else
                {
                    LevelTitleName.text = string.Empty;
                    BattleDraggble.SetActive(false);
                    if (legendGroupInfoPanel == null)
                    {
                        legendGroupInfoPanel = LegendGroupInfoPanel.Creted(PagePanel.gameObject);
                    }
                    legendGroupInfoPanel.init();
                    legendGroupInfoPanel.SetUp((battleData[0] as LevelGroup).OpenActivity);
                    legendGroupInfoPanel._EventLevelButtonClick = OnLegendPVELevelGroupClick;
                    SetLegendPVEPanel(true);
                }
            });
        });
    }

    /// <summary>
    /// Shows or hides the chooser when it exists; Unity's null check also treats a destroyed panel
    /// as absent.
    /// </summary>
    void SetLegendPVEPanel(bool Activity)
    {
        if (legendGroupInfoPanel == null)
            return;

        legendGroupInfoPanel.gameObject.SetActive(Activity);
    }

    /// <summary>
    /// One-based index of the chosen legend group, kept in SelfData.dailyMiscCount under key 0; 0,
    /// or a missing key, means none chosen.
    /// </summary>
    public int SelectLegendPVELevel
    {
        get
        {
            return GameApp.Instance.SelfData.dailyMiscCount.ContainsKey(0) ?
                GameApp.Instance.SelfData.dailyMiscCount[0] : 0;
        }
        set
        {
            GameApp.Instance.SelfData.dailyMiscCount[0] = value;
        }

    }



    /// <summary>
    /// Sends the chooser index to the server; OnSelectGroup handles the reply.
    /// </summary>
    void OnLegendPVELevelGroupClick(int index)
    {
        GameApp.Instance.MsgHandler.Listener.Onset_legendpve_select_group_index = OnSelectGroup;
        GameApp.Instance.MsgHandler.set_legendpve_select_group_index(index);
    }

    /// <summary>
    /// The reply index is stored before the result is checked; only a successful reply rebuilds the
    /// map.
    /// </summary>
    void OnSelectGroup(WebMsg msg)
    {
        set_legendpve_select_group_index data = msg as set_legendpve_select_group_index;
        SelectLegendPVELevel = data._selectindex;

        if (data._result)
        {
            CourseManager.Instance.NextStepForSendMessage();
            SetupUI();
        }
        else
        {
            Debug.LogError("BattleRoundPage OnSelectGroup Error! input value:" + data._selectindex);
        }
    }

    /// <summary>
    /// Message-box callback that returns to main battle.
    /// </summary>
    void BackToBattlePage()
    {
        battlePage();
    }

    /// <summary>
    /// Pops this page and opens the guild page on camp 3.
    /// </summary>
    void GotoGuildPage()
    {
        manager.PopPage();
        GuildMainPage.m_iCamp = 3;
        manager.PushPage("GuildPage");
    }

    /// <summary>
    /// Server reply for guild data. With no open challenges a box sends the player back to main
    /// battle. Otherwise the guild provider is attached and, one frame later, the stored index is
    /// clamped to the data, its group selected when the data is non-empty, and SetupUI runs.
    /// </summary>
    void OnMsgGetLevelGroupData(WebMsg msg)
    {
        if (GameApp.Instance.MsgHandler.challengeOpenDic.Count == 0)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5061072);
            info.infomation = MainUIGeneral.FormatString(5000299);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(info, PagePanel, new System.Action[1]
                {
                    BackToBattlePage
                });
            return;
        }
        NextBtn.SetActive(true);
        PreviousBtn.SetActive(true);
        BattleDraggble.SetActive(true);

        CourseManager.Instance.NextStepForSendMessage();

        widgetCollector.gameObject.SetActive(true);
        if (contents_act != null)
        {
            Destroy(contents_act);
        }
        if (battleItemPanel != null)
        {
            Destroy(battleItemPanel.gameObject);
        }

        SetPageDataProvider(4);
        for (int i = 0; i < BattleItemPrefab.Count; i++)
        {
            Destroy(BattleItemPrefab[i]);
        }
        CDaemon.CallAfterOneFrame(() =>
        {
            aniTop.GetComponent<UIGeneralTopTitle>().TopBtnClick(4);
            m_iCamp = 4;
            Mode = 4;
            pageType = Type.GuildPage;
            openLevelGroup = false;
            BattleData = GetComponent<UIDataProvider>().getData(Mode, 0, openLevelGroup);

            if (BattleData.Length == 0)
            {
                GuildLevelID = 0;
            }
            else if (GuildLevelID >= BattleData.Length)
            {
                GuildLevelID = BattleData.Length - 1;
            }

            if(GuildLevelID < BattleData.Length)
            {
                levelGroupSelected = BattleData[GuildLevelID] as LevelGroup;
            }
            
            SetupUI();
            GameApp.Instance.SelfData.LevelCamp = m_iCamp;
        });
    }

    #region
    /// <summary>
    /// Removes every provider component and adds the one for the given type: 0, 1 and 3 use
    /// BattlePageDataProvider, 2 activity, 4 guild, 5 legend; other values leave none. Destroy is
    /// deferred to the end of the frame, which is why callers wait a frame before fetching data.
    /// </summary>
    void SetPageDataProvider(int PageType)
    {
        if (gameObject.GetComponent<ActivityPageDataProvider>() != null)
        {
            Destroy(gameObject.GetComponent<ActivityPageDataProvider>());
        }
        if (gameObject.GetComponent<BattlePageDataProvider>() != null)
        {
            Destroy(gameObject.GetComponent<BattlePageDataProvider>());
        }
        if (gameObject.GetComponent<GuildPageDataProvider>() != null)
        {
            Destroy(gameObject.GetComponent<GuildPageDataProvider>());
        }
    
        if (gameObject.GetComponent<LegendPageDataProvider>() != null)
        {
            Destroy(gameObject.GetComponent<LegendPageDataProvider>());
        }
        if (PageType == 0)
        {
            gameObject.AddComponent<BattlePageDataProvider>();
        }
        else if (PageType == 1)
        {
            gameObject.AddComponent<BattlePageDataProvider>();
        }
        else if (PageType == 2)
        {
            gameObject.AddComponent<ActivityPageDataProvider>();
        }
        else if (PageType == 3)
        {
            gameObject.AddComponent<BattlePageDataProvider>();
        }
        else if (PageType == 4)
        {
            gameObject.AddComponent<GuildPageDataProvider>();
        }
        else if (PageType == 5)
        {
            gameObject.AddComponent<LegendPageDataProvider>();
        }
    }
    #endregion

    #region PageHandler

    /// <summary>
    /// Stores the page and moves the paged panel to it; battleItemPanel must exist.
    /// </summary>
    void EnterPage(int to)
    {
        page = to;
        battleItemPanel.Page = to;
    }

    /// <summary>
    /// Page-change callback from the paged panel: syncs page and arrows.
    /// </summary>
    void OnPageChanged(TouchScrollPanel src)
    {
        page = battleItemPanel.Page;
        UpdateArrows();
    }

    /// <summary>
    /// The last page index is levels / 8, minus one for an exact multiple: 16 levels give 1, 17
    /// give 2. Left hides on page 0, right from the last page on.
    /// </summary>
    void UpdateArrows()
    {
        List<Level> levels = levelGroupSelected.LevelList;
        int pages = levels.Count / 8 + (levels.Count % 8 == 0 ? -1 : 0);

        if (page == 0)
        {
            leftArrow.SetActive(false);
        }
        else
        {
            leftArrow.SetActive(true);
        }

        if (page >= pages)
        {
            rightArrow.SetActive(false);
        }
        else
        {
            rightArrow.SetActive(true);
        }
    }
    #endregion

    #region etc
    /// <summary>
    /// Account ID and underscore, prefixed to this page's PlayerPrefs keys.
    /// </summary>
    private string prefix
    {
        get
        {
            return string.Format("{0}_", Game.PlayerData.Instance.AccountID);
        }
    }

    /// <summary>
    /// Keys are prefix, page name and suffix, such as the account ID followed by
    /// "_BattleRoundPage_Camp".
    /// </summary>
    private void SavePrefs()
    {
        PlayerPrefs.SetInt(prefix + this.Name + "_page", page);
        PlayerPrefs.SetInt(prefix + this.Name + "_modeIndex", modeIndex);
        PlayerPrefs.SetInt(prefix + this.Name + "_Camp", m_iCamp);
    }

    /// <summary>
    /// Restores page, mode index and camp, each defaulting to 0, and mirrors the camp to
    /// SelfData.LevelCamp.
    /// </summary>
    void LoadPrefs()
    {
        page = PlayerPrefs.GetInt(prefix + this.Name + "_page", 0);
        modeIndex = PlayerPrefs.GetInt(prefix + this.Name + "_modeIndex", 0);
        m_iCamp = PlayerPrefs.GetInt(prefix + this.Name + "_Camp", 0);
        GameApp.Instance.SelfData.LevelCamp = m_iCamp;
    }

    /// <summary>
    /// Tears the content down immediately rather than at frame end, so the next page never sees it,
    /// while keeping the root panel; prefs are saved so the tab returns next time.
    /// </summary>
    void FakeHiding()
    {
        DestroyImmediate(contents);

        CleanPart();

        SavePrefs();
    }

    /// <summary>
    /// Drops references to objects that went with contents.
    /// </summary>
    void CleanPart()
    {
        contents = null;
        leftArrow = null;
        rightArrow = null;
        battleItemPanel = null;
    }

    /// <summary>
    /// Saves before page is reset to 0, so the stored page is the one in use.
    /// </summary>
    private void CleanUp()
    {
        CleanPart();

        SavePrefs();

        panel = null;
        page = 0;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    #endregion

    /// <summary>
    /// Signature of m_EventUIInitEnd.
    /// </summary>
    public delegate void EventUIInitEnd();
    #region ACTIVITY STATEMENTS
    /// <summary>
    /// Layout kinds; SetupUIWidgets and the tab handlers pair them with camps 0, 1, 2, 4 and 5.
    /// </summary>
    private enum Type
    {
        BattlePage
        , ElitePage
        , ActivityPage
        , GuildPage
        , LegendBattlePVEPage
    }

    /// <summary>
    /// Sets LegendPVEManager's flag to match pageType and, for every non-legend type, destroys the
    /// legend chooser. The field keeps the destroyed object, which Unity's null check then reports
    /// as null, so LegendPVEPage creates a new one.
    /// </summary>
    private void PageChange()
    {
        if (pageType == Type.BattlePage)
        {
            LegendPVEManager.Instance.isLegendPVE = false;
            if (legendGroupInfoPanel != null)
            {
                Destroy(legendGroupInfoPanel.gameObject);
            }

        }
        else if (pageType == Type.ElitePage)
        {
            LegendPVEManager.Instance.isLegendPVE = false;
            if (legendGroupInfoPanel != null)
            {
                Destroy(legendGroupInfoPanel.gameObject);
            }

        }
        else if (pageType == Type.ActivityPage)
        {
            LegendPVEManager.Instance.isLegendPVE = false;
            if (legendGroupInfoPanel != null)
            {
                Destroy(legendGroupInfoPanel.gameObject);
            }

        }
        else if (pageType == Type.GuildPage)
        {
            LegendPVEManager.Instance.isLegendPVE = false;
            if (legendGroupInfoPanel != null)
            {
                Destroy(legendGroupInfoPanel.gameObject);
            }
            
        }
        else if (pageType == Type.LegendBattlePVEPage)
        {
            LegendPVEManager.Instance.isLegendPVE = true;
        }


    }
    #endregion
}
