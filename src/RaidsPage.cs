/*
 * Runs the detail popup for one level: it builds the popup's widgets from a prefab and shows the
 * chosen team's three cards, helper cards, drop rewards, stamina cost and remaining pass counts,
 * then turns button presses into battle entry, sweeps, buying extra tries or moving to the next or
 * previous level. Show wires the top frame's refresh to Refresh, picks a data-provider component
 * by level-group type, and calls SetupUIWidgets, which must run SetupContent, SetupAniTop,
 * SetupMain and Refresh in that order. About 0.6 s later the side windows slide in and the helper
 * list is fetched or reused. Nearly every widget is read through a fixed slot of
 * widgetCollector.collects, so that collector must exist while any of those properties is read.
 * FakeHiding and Hide destroy what was built and clear the shared references.
 */
using Game;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// UI page shown by UIPageManager under the name RaidsPage. It also serves as a FriendSelectPage
/// caller through PageToShow. It uses MonoBehaviour members such as Invoke, StartCoroutine and
/// gameObject, so a page instance sits on a scene object whose lifetime is separate from the panel
/// it builds.
/// </summary>
public class RaidsPage : UIPageManager.UIPage, FriendSelectPage.FriendSelectPageCaller
{
    /// <summary>
    /// Read by Leave_PopPage: true pops this page off the stack; false pops to the root, pushes
    /// BattleRoundPage with its own IsPopPage cleared, and puts this flag back to true.
    /// </summary>
    public bool IsPopPage = true;
    public GameObject roundPageContent;
    public GameObject roundPageTop;
    public GameObject CardButtonPref;
    public GameObject BattleRound_Arrow;
    public GameObject BattleRound_Top;
    public List<GameObject> GroupBntsObj;
    /// <summary>
    /// Show clears these two fields, and both sweep paths pass them unchanged to
    /// Main.Instance.WipeOut, so any value set by other code only lasts until the next Show.
    /// </summary>
    public Card DropCardData = null;
    public int DropNeedAmount = 0;
    private GameObject[] BattleRound_Btn;
    private GameObject BattleRound_SimpleLabel;
    private GameObject panel;
    private GameObject contents;
    /// <summary>
    /// Set by LeavePage. On the next SetupMain it replays BattleRoundEnter, but only when the round
    /// objects exist, and is then cleared.
    /// </summary>
    public bool GoBackPage = false;
    public UIPageManager manager;
    private WidgetsCollector widgetCollector;
    public TopFrame topframe;
    private List<int> CardInforID = new List<int>();
    /// <summary>
    /// Sweep count that Refresh works out just for the Button_10 label; the counts actually used
    /// for a sweep come from Main.Instance.RaidsTimes and WipeOutTimes.
    /// </summary>
    private int RaidsTimes = 0;
    /// <summary>
    /// Number of runs passed to Main.Instance.WipeOut. Check_Button sets it just before GoToWipeOut
    /// or GoldWipeOut runs.
    /// </summary>
    private int WipeOutTimes = 0;
    /// <summary>
    /// Cursor into the four attribute widgets. SetupMain resets it to 0 and moves it forward once
    /// per element check, so it ends at 4.
    /// </summary>
    private int attributeID = 0;
    /// <summary>
    /// Sprite names in the same order as the fire, water, wind and lighting checks in SetupMain:
    /// index 0 goes with attribute1, index 3 with attribute4.
    /// </summary>
    private string[] attributeSprite = { "k02_p20_1", "k02_p19_1", "k02_p18_1", "k02_p21_1" };
    private GameObject CourseBtnNext;
    private List<GameObject> CardDatas = new List<GameObject>();
    /// <summary>
    /// Helper list in display order after SortFriendsData. Entry i belongs to FriendDatas[i] for
    /// the first four, and FriendNumber indexes into it.
    /// </summary>
    private List<ContactInfo> contactInfoList;
    private List<GameObject> FriendDatas = new List<GameObject>();
    private int friendCount;
    private GameObject anitop;
    int GroupID;
    /// <summary>
    /// Highlight effect created under the first helper button. OnFriendBtnClick moves it under
    /// whichever helper was pressed.
    /// </summary>
    private GameObject Friend_SFX;
    private ContactInfo UseingFriend;
    /// <summary>
    /// Time.time at which the helper list was last received. Starting at -1800 makes the first
    /// ShowFriends check, Time.time + 1800 &gt; 1800, true as soon as any time has passed, so the
    /// list is requested at once.
    /// </summary>
    private float helperGotTime = -1800.0f;
    /// <summary>
    /// Index of the current level inside levellist, found by CheckLevel and used by Btn_Prev and
    /// Btn_Next to pick the neighbouring level.
    /// </summary>
    int checkLevel = 0;
    /// <summary>
    /// Index into contactInfoList of the helper last pressed. The Button_Fetters branch of
    /// OnBtnClicked reads its card; it starts at 0, the helper chosen by default.
    /// </summary>
    int FriendNumber = 0;
    /// <summary>
    /// Card button objects built by ShowPlayerGroupCards, kept so the next rebuild can destroy them
    /// first.
    /// </summary>
    List<GameObject> CardsList = new List<GameObject>();
    /// <summary>
    /// Sweep kind passed to Main.Instance.WipeOut: OnBtnClicked sets 0 for Button_1 and 1 for
    /// Button_10.
    /// </summary>
    int wipeType = 0;
    bool isOpenGroup_2 = false;
    bool isOpenGroup_3 = false;
    bool isOpenGroup_4 = false;
    bool isOpenGroup_5 = false;
    /// <summary>
    /// Count of team cards whose power is below the level's m_Difficulty. It is rebuilt by
    /// ShowPlayerGroupCards and, when above 0, makes Button_Image ask for confirmation.
    /// </summary>
    int isCombatUp = 0;
    List<Level> levellist = new List<Level>();
    GameObject Tip;
    /// <summary>
    /// StarList holds Star_1 to Star_3 and PlayersCombat holds the three power labels. SetupMain
    /// fills both before Refresh and ShowPlayerGroupCards index them by slot.
    /// </summary>
    List<GameObject> StarList;
    List<UILabel> PlayersCombat;
    /// <summary>
    /// Team cards kept for the parameterless ShowPlayerGroupCards, which SetupMain hands to
    /// LegendPVEManager for type 7 levels.
    /// </summary>
    List<Card> _playerCards;
    /// <summary>
    /// Set whenever the helper scroll bar moves and cleared after each card press, so a drag that
    /// ends on a card does not open its details.
    /// </summary>
    bool isScrolling = false;
    int scrollBarValue = 0;
    UIScrollBar friendScrollBar;
    /// <summary>
    /// Number of non-null cards among the first three team slots. Below 3, Button_Image asks for
    /// confirmation before entering battle.
    /// </summary>
    private int GoBattleTotle = 0;

    /// <summary>
    /// CheckLevelSetOk stays true only if every shown team card meets all of the level's
    /// LevelSetTable requirements. CheckLevelSetNumber counts one card's matches while it is
    /// checked.
    /// </summary>
    private bool CheckLevelSetOk = true;
    int CheckLevelSetNumber;

    /// <summary>
    /// Show resets this to false and OnBackClicked sets it to true.
    /// </summary>
    public bool _IsFromematerialGuide = false;

    private long _accountID;

    public override string Name
    {
        get
        {
            return "RaidsPage";
        }
    }

    public long AccountID
    {
        get
        {
            return _accountID;
        }

        set
        {
            _accountID = value;
        }
    }

    /// <summary>
    /// Every widget property reads a fixed slot of widgetCollector.collects, so the slot numbers
    /// must match the order in the RaidsPagePanelCounte prefab. The UILabel getters dereference the
    /// collector without a null check and may only be read while the page is built.
    /// </summary>
    private UILabel Title
    {
        get
        {
            return (widgetCollector.collects[0] as GameObject).GetComponent<UILabel>();
        }
    }

    public UILabel Totle
    {
        get
        {
            return (widgetCollector.collects[1] as GameObject).GetComponent<UILabel>();
        }
    }

    private UILabel DropCard
    {
        get
        {
            return (widgetCollector.collects[2] as GameObject).GetComponent<UILabel>();
        }
    }

    private UILabel Information
    {
        get
        {
            return (widgetCollector.collects[3] as GameObject).GetComponent<UILabel>();
        }
    }

    /// <summary>
    /// The GameObject getters return null instead of failing when widgetCollector has been cleared
    /// by CleanPart.
    /// </summary>
    private GameObject Button_1
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[4] as GameObject) : null;
        }
    }

    private GameObject Button_10
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[5] as GameObject) : null;
        }
    }

    private GameObject Button_Image
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[6] as GameObject) : null;
        }
    }

    private GameObject AllObj
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[7] as GameObject) : null;
        }
    }


    private GameObject Button_BuyTime
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[8] as GameObject) : null;
        }
    }

    private GameObject Frequency
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[9] as GameObject) : null;
        }
    }

    private UILabel enduranceValue
    {
        get
        {
            return (widgetCollector.collects[10] as GameObject).GetComponent<UILabel>();
        }
    }

    private UILabel frequencyLabel
    {
        get
        {
            return (widgetCollector.collects[11] as GameObject).GetComponent<UILabel>();
        }
    }

    private UILabel frequencyValue
    {
        get
        {
            return (widgetCollector.collects[12] as GameObject).GetComponent<UILabel>();
        }
    }

    private GameObject Raids
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[13] as GameObject) : null;
        }
    }

    private GameObject attribute
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[14] as GameObject) : null;
        }
    }

    private GameObject attribute1
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[15] as GameObject) : null;
        }
    }

    private GameObject attribute2
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[16] as GameObject) : null;
        }
    }

    private GameObject attribute3
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[17] as GameObject) : null;
        }
    }

    private GameObject attribute4
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[18] as GameObject) : null;
        }
    }

    private UILabel Difficulty
    {
        get
        {
            return (widgetCollector.collects[19] as GameObject).GetComponent<UILabel>();
        }
    }

    private UILabel Comrade
    {
        get
        {
            return (widgetCollector.collects[20] as GameObject).GetComponent<UILabel>();
        }
    }

    private GameObject FriendDraggablePanel
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[21] as GameObject) : null;
        }
    }

    private GameObject DrapCardDraggablePanel
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[22] as GameObject) : null;
        }
    }

    private UILabel BattleInfoLabel
    {
        get
        {
            return (widgetCollector.collects[23] as GameObject).GetComponent<UILabel>();
        }
    }

    private UILabel ComradeName
    {
        get
        {
            return (widgetCollector.collects[24] as GameObject).GetComponent<UILabel>();
        }
    }

    private GameObject PlayerGroupCards
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[25] as GameObject) : null;
        }
    }

    private UILabel BattleGroup
    {
        get
        {
            return (widgetCollector.collects[26] as GameObject).GetComponent<UILabel>();
        }
    }

    private UILabel FightingForce
    {
        get
        {
            return (widgetCollector.collects[27] as GameObject).GetComponent<UILabel>();
        }
    }

    private GameObject GroupBtns
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[28] as GameObject) : null;
        }
    }

    private GameObject Button_Fetters
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[29] as GameObject) : null;
        }
    }

    private GameObject Btn_Prev
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[30] as GameObject) : null;
        }
    }

    private GameObject Btn_Next
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[31] as GameObject) : null;
        }
    }

    private GameObject Team_1
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[32] as GameObject) : null;
        }
    }

    private GameObject Team_2
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[33] as GameObject) : null;
        }
    }

    private GameObject Team_3
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[34] as GameObject) : null;
        }
    }

    private GameObject Team_4
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[35] as GameObject) : null;
        }
    }

    private GameObject Team_5
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[36] as GameObject) : null;
        }
    }

    private GameObject CardGroup
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[37] as GameObject) : null;
        }
    }

    private GameObject ComradeBackground
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[38] as GameObject) : null;
        }
    }

    private GameObject GuildPageUI
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[39] as GameObject) : null;
        }
    }

    private UILabel FriendSkillTipLabel
    {
        get
        {
            return (widgetCollector.collects[40] as GameObject).GetComponent<UILabel>();
        }
    }

    private UILabel GuildRewardAmountLabel
    {
        get
        {
            return (widgetCollector.collects[41] as GameObject).GetComponent<UILabel>();
        }
    }

    private GameObject LeftWindow
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[42] as GameObject) : null;
        }
    }

    private GameObject RightWindow
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[43] as GameObject) : null;
        }
    }

    private GameObject DownWindow
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[44] as GameObject) : null;
        }
    }

    private GameObject TopWindow
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[45] as GameObject) : null;
        }
    }

    private GameObject Star_1
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[46] as GameObject) : null;
        }
    }

    private GameObject Star_2
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[47] as GameObject) : null;
        }
    }

    private GameObject Star_3
    {
        get
        {
            return widgetCollector != null ? (widgetCollector.collects[48] as GameObject) : null;
        }
    }

    private UILabel AttributeLabel
    {
        get
        {
            return (widgetCollector.collects[49] as GameObject).GetComponent<UILabel>();
        }
    }

    private UILabel PlayerCombat_1
    {
        get
        {
            return (widgetCollector.collects[50] as GameObject).GetComponent<UILabel>();
        }
    }

    private UILabel PlayerCombat_2
    {
        get
        {
            return (widgetCollector.collects[51] as GameObject).GetComponent<UILabel>();
        }
    }

    private UILabel PlayerCombat_3
    {
        get
        {
            return (widgetCollector.collects[52] as GameObject).GetComponent<UILabel>();
        }
    }

    private UILabel GuildInfo
    {
        get
        {
            return (widgetCollector.collects[53] as GameObject).GetComponent<UILabel>();
        }
    }

    private UILabel ActWipeOpen
    {
        get
        {
            return (widgetCollector.collects[54] as GameObject).GetComponent<UILabel>();
        }
    }

    /// <summary>
    /// Type 7 levels read the team index from LegendPVEManager, while the setter writes
    /// SelfData.CurrentGroupID for every type, so reading straight after a write can give a
    /// different value on type 7 levels.
    /// </summary>
    public int CurrentGroup
    {
        get
        {
            if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 7)
            {
                return LegendPVEManager.Instance.LEGEND_GROUP_INDEX;
            }
            return GameApp.Instance.SelfData.CurrentGroupID;
        }

        set
        {
            GameApp.Instance.SelfData.CurrentGroupID = value;
        }
    }

    /// <summary>
    /// Prepares the page each time it is shown. Shared state is reset first, then the top frame's
    /// refresh hook is pointed at Refresh, and the widgets are built under the given page's panel.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        DropCardData = null;
        DropNeedAmount = 0;
        _IsFromematerialGuide = false;
        Main.Instance.isLongPress = true;
        CommonData.Instance.LessonTable.StartLesson();
        topframe = Main.Instance.topFrame;
        topframe.PushTopObj();
        topframe.OnRefresh = OnRefresh;
        // Must come before SetupUIWidgets: SetupMain reads BattlePageDataProvider from this object
        // for types 0 and 3.
        SetPageDataProvider(Main.Instance.CurrentLevel.LevelGroupInfo.Type);
        // With no parent page given, the top frame's panel is used as the parent.
        if (p == null)
        {
            p = Main.Instance.topFrame;
        }
        SetupUIWidgets(p.PagePanel.gameObject);

        // Level groups with m_ID from 7000 to 7999 swap the helper widgets for GuildPageUI and
        // show the finish reward from GuildInstanceRewardDataTable, keyed by the current level id,
        // which must have an entry.
        if (levelGroup.Info.m_ID >= 7000 && levelGroup.Info.m_ID < 8000)
        {
            Button_Fetters.gameObject.SetActive(false);
            FriendDraggablePanel.gameObject.SetActive(false);
            Comrade.gameObject.SetActive(false);
            ComradeName.gameObject.SetActive(false);
            ComradeBackground.SetActive(false);
            GuildPageUI.SetActive(true);

            GuildRewardAmountLabel.text = CommonData.Instance.GuildInstanceRewardDataTable.Data[level.Info.m_ID].FinishReward.ToString();
            GuildInfo.text = CommonData.Instance.TranslatedString(5090103);
        }
        // Outside training, when DayPassPage.DayPast is set, DayPassPage is pushed on top of this
        // page.
        if (DayPassPage.DayPast && !CourseManager.IsTraining)
        {
            manager.PushPage("DayPassPage");
        }
        // SetupUIWidgets returns early while contents still exists, so on a repeat Show these
        // lines bring back the top title and contents that the Fetters button had deactivated.
        if (anitop != null)
        {
            anitop.SetActive (true);
        }
        if (contents)
        {
            contents.SetActive (true);
        }
        if (enduranceValue != null)
        {
            // 執行健康度的 function 去看健康值
            StaminaCheck();
        }
    }

    /// <summary>
    /// Clears long-press mode, destroys the title and contents through FakeHiding, and then
    /// destroys the panel after 0.01 s. CleanUp clears the references straight away, so later
    /// getters see null.
    /// </summary>
    public override void Hide()
    {
        Main.Instance.isLongPress = false;
        FakeHiding();
        Object.Destroy(panel, 0.01f);
        CleanUp();
    }

    /// <summary>
    /// Null once CleanUp has cleared panel; message boxes passed this value get no parent panel.
    /// </summary>
    public override UIPanel PagePanel
    {
        get
        {
            return panel != null ? panel.GetComponent<UIPanel>() : null;
        }
    }

    /// <summary>
    /// Stores the page manager that every PushPage and PopPagesTo call in this class goes through.
    /// </summary>
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    private PlayerData playerData
    {
        get
        {
            return GameApp.Instance.SelfData;
        }
    }

    /// <summary>
    /// Both wrappers read and write Main.Instance directly, so a write here changes the current
    /// level group or level for every other page too.
    /// </summary>
    private LevelGroup levelGroup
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

    private Level level
    {
        get
        {
            return Main.Instance.CurrentLevel;
        }

        set
        {
            Main.Instance.CurrentLevel = value;
        }
    }

    /// <summary>
    /// Always asks FriendSelectPage for its BattleSelect mode.
    /// </summary>
    public FriendSelectPage.Type PageToShow
    {
        get
        {
            return FriendSelectPage.Type.BattleSelect;
        }
    }

    /// <summary>
    /// Builds the page once. While contents exists the call does nothing, so it is safe to call
    /// again; it rebuilds only after FakeHiding or CleanPart has cleared contents.
    /// </summary>
    public void SetupUIWidgets(GameObject parent)
    {
        if(contents!=null)
        {
            return;
        }

        // Clearing the reference makes the check below always true, so a new child panel is
        // created under parent at z -50, on the GUI layer, with depth 4.
        if (panel != null)
        {
            panel = null;
        }

        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "RaidsPagePanel";
            panel.transform.localPosition = new Vector3(0, 0, -50);
            panel.layer = LayerMask.NameToLayer("GUI");
            panel.AddComponent<UIPanel>();
            panel.GetComponent<UIPanel>().depth = 4;
        }
        // The order matters: SetupMain needs contents from SetupContent to attach the widget
        // prefab, and Refresh needs the widgets and StarList that SetupMain creates.
        SetupContent();
        SetupAniTop();
        SetupMain();
        Refresh();
    }

    /// <summary>
    /// Creates the contents object under panel that holds the page's widgets, and turns the
    /// round-page objects back on when both are assigned.
    /// </summary>
    private void SetupContent()
    {
        if (contents == null)
        {
            List<Card> cardAlbum = new List<Card>();
            foreach (var item in GameApp.Instance.SelfData.CardAlbum.Values)
            {
                if (item.Info.Type == CardType.General)
                {
                    cardAlbum.Add(item);
                }
            }
            if (roundPageContent != null && roundPageTop != null)
            {
                roundPageContent.SetActive(true);
                roundPageTop.SetActive(true);
            }
            // Turns off the collider of any CourseScrollPanel under the same parent so it no
            // longer takes input behind the popup. Leave_PopPage turns it back on.
            if (panel.transform.parent.GetComponentInChildren<CourseScrollPanel>() != null)
            {
                panel.transform.parent.GetComponentInChildren<CourseScrollPanel>().gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            contents = NGUITools.AddChild(panel);
            contents.name = "RaidsPageContents";
            contents.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Slides the four side windows to their resting positions over 0.2 s. RightWindow's tween ends
    /// by calling ShowFriends, so the helpers appear only after the windows arrive. Nothing happens
    /// if any window is missing.
    /// </summary>
    private void EnterWindowPos()
    {
        if (LeftWindow != null && RightWindow != null && DownWindow != null && TopWindow != null)
        {
            TweenPosition.Begin(LeftWindow, 0.2f, Vector3.zero);
            TweenPosition.Begin(RightWindow, 0.2f, Vector3.zero);
            TweenPosition tp = RightWindow.GetComponent<TweenPosition>();
            // Clearing first leaves exactly one ShowFriends handler, even when the same tween
            // component is reused on a second entry.
            tp.onFinished.Clear();
            EventDelegate.Add(tp.onFinished, ShowFriends);
            TweenPosition.Begin(DownWindow, 0.2f, Vector3.zero);
            TweenPosition.Begin(TopWindow, 0.2f, Vector3.zero);
        }
    }
    /// <summary>
    /// Fills the helper area, except for group type 4. The cached SelfData.Helpers list is used
    /// when it is not empty and was received within the last 1800 s; otherwise a new list is
    /// requested and OnGetHelperList finishes the work.
    /// </summary>
    void ShowFriends()
    {
        if (levelGroup.Info.Type != 4)//公會關卡不顯示隊友
        {
            List<ContactInfo> tempList = GameApp.Instance.SelfData.Helpers;
            // Example: the list arrived at Time.time 100, so at 1500 the gap is 1400 and the cache
            // is reused, while at 2000 the gap is 1900 and a new list is requested. An empty cache
            // always triggers a request.
            if (tempList.Count == 0 || Time.time - helperGotTime > 1800f)
            {
                // The listener is set before the request is sent, so the reply is routed to this
                // page.
                GameApp.Instance.MsgHandler.Listener.OnGetHelperList = OnGetHelperList;
                GameApp.Instance.MsgHandler.GetHelperList();
                return;
            }
            contactInfoList = new List<ContactInfo>(GameApp.Instance.SelfData.Helpers);
            SortFriendsData();
            ShowFriendData();
        }
    }
    /// <summary>
    /// Reorders contactInfoList so that the strongest helper comes first, then friends whose
    /// IsValueGotToday is false, then everyone else from weakest to strongest.
    /// </summary>
    void SortFriendsData()
    {
        List<ContactInfo> sortDataList = new List<ContactInfo>();
        List<ContactInfo> selectDataList = new List<ContactInfo>();
        // ForceGeneralSort orders from weakest to strongest, so the strongest helper ends up last.
        contactInfoList.Sort((x, y) => ForceGeneralSort(x, y));
        // With no helper offered there is nothing to sort (ShowFriendData then shows none).
        if (contactInfoList.Count == 0)
            return;
        // The strongest helper takes the first slot whether or not it is a friend.
        selectDataList.Add(contactInfoList[contactInfoList.Count - 1]);
        contactInfoList.Remove(contactInfoList[contactInfoList.Count - 1]);
        // The loop runs backwards so that removing index i does not shift entries it has yet to
        // visit. It stops adding at three, so at most two friends join the strongest helper.
        // Example: sorted A(10), B(20), C(30, friend, not yet used today), D(40) gives D, then C.
        for (int i = contactInfoList.Count - 1; i >= 0; i--)
        {
            if (contactInfoList[i].IsFriend && !contactInfoList[i].IsValueGotToday && selectDataList.Count < 3)
            {
                selectDataList.Add(contactInfoList[i]);
                contactInfoList.Remove(contactInfoList[i]);
            }
        }
        int friendCount = selectDataList.Count;
        // The rest keep their ascending order. Continuing the example, A and B are appended to
        // give D, C, A, B.
        for (int i = 0; i < contactInfoList.Count; i++)
        {
            selectDataList.Add(contactInfoList[i]);
        }
        contactInfoList.Clear();
        contactInfoList = selectDataList;
    }

    /// <summary>
    /// Builds the page content: it records the camp and level position for BattleRoundPage,
    /// attaches the widget prefab, sets visibility from level type, clear state and player level or
    /// VIP, shows the team and drops, labels the buttons and queues the window slide-in. Run again
    /// by ChangeLevel after switching levels.
    /// </summary>
    private void SetupMain()
    {
        StarList = new List<GameObject>();
        PlayersCombat = new List<UILabel>();
        // Key prefix for this account. Example: account 12345 gives the key
        // "12345_BattleRoundPage_Camp".
        string id = string.Format("{0}_", Game.PlayerData.Instance.AccountID);
        int BattleLevelID = 0;
        // Stores camp value 0, 1, 4 or 5 for group types 0, 3, 4 and 7. For types 0 and 3 it also
        // records where the current group sits in the provider's list.
        if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 0)
        {
            PlayerPrefs.SetInt(id + "BattleRoundPage_Camp", 0);
            object[] listBattleCollect = Main.Instance.gameObject.GetComponent<BattlePageDataProvider>().getData(new object[] { 0, 0, false });
            // BattleLevelID counts the groups that do not match, so at the match it equals the
            // match's index. Example: groups A, B, C with B current: A raises it to 1, then B
            // stores 1.
            foreach (var item in listBattleCollect)
            {
                if ((item as LevelGroup).Info.m_ID == Main.Instance.CurrentLevel.LevelGroupInfo.m_ID)
                {
                    BattleRoundPage.BattleLevelID = BattleLevelID;
                }
                else
                {
                    BattleLevelID++;
                }
            }
        }
        else if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 3)
        {
            PlayerPrefs.SetInt(id + "BattleRoundPage_Camp", 1);
            object[] listBattleCollect = Main.Instance.gameObject.GetComponent<BattlePageDataProvider>().getData(new object[] { 3, 0, false });
            foreach (var item in listBattleCollect)
            {
                if ((item as LevelGroup).Info.m_ID == Main.Instance.CurrentLevel.LevelGroupInfo.m_ID)
                {
                    BattleRoundPage.BattleLevelID = BattleLevelID;
                }
                else
                {
                    BattleLevelID++;
                }
            }
        }
        else if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 4)
        {
            PlayerPrefs.SetInt(id + "BattleRoundPage_Camp", 4);
        }
        else if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 7)
        {
            PlayerPrefs.SetInt(id + "BattleRoundPage_Camp", 5);
            object[] listBattleCollect = gameObject.GetComponent<LegendPageDataProvider>().getData();
        }
        GroupBntsObj = new List<GameObject>();
        attributeID = 0;
        // The widget prefab is attached under contents at y -60. None of the widget properties can
        // be used before this line.
        widgetCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/RaidsPagePanelCounte") as GameObject).GetComponent<WidgetsCollector>();
        widgetCollector.gameObject.transform.localPosition = new Vector3(0, -60, 0);
        // The array is captured here, after widgetCollector exists, so it holds the real widgets
        // rather than nulls.
        GameObject[] attributes = { attribute1, attribute2, attribute3, attribute4 };

        // For type 2 the sweep area needs player level at least ActQuickFightRK or VIP at least
        // ActQuickFightVIP, and the level must already be cleared. When it stays hidden,
        // ActWipeOpen shows both thresholds.
        bool isOpenActivitysQuick = false;
        if (GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.ActQuickFightRK || GameApp.Instance.SelfData.vipLevel >= CommonData.Instance.GameSettings.ActQuickFightVIP)
        {
            if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 2)
            {
                isOpenActivitysQuick = true;
            }
        }
        // Other types hide the sweep area when the level has not been cleared, and type 7 levels
        // hide it in every case.
        if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 2)
        {
            if (!isOpenActivitysQuick || PlayerData.Instance.IsLevelClear(Main.Instance.CurrentLevel.Info.m_ID) == false)
            {
                Raids.SetActive(false);
                ActWipeOpen.text = string.Format(MainUIGeneral.FormatString(5000370), CommonData.Instance.GameSettings.ActQuickFightRK, CommonData.Instance.GameSettings.ActQuickFightVIP);
            }
        }
        else if (PlayerData.Instance.IsLevelClear(Main.Instance.CurrentLevel.Info.m_ID) == false)
        {
            Raids.SetActive(false);
        }
        else if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 7)
        {
            Raids.SetActive(false);
        }
        // Indexes the team list with CurrentGroup, so type 7 levels use LegendPVEManager's team
        // index here.
        List<Card> PlayerCards = PlayerData.Instance.CardGroupDataList[CurrentGroup];
        // Type 7 keeps the cards and hands the parameterless ShowPlayerGroupCards to
        // LegendPVEManager.GetUsedCard. Other types wire the CardGroup button to ContingentPage.
        if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 7)
        {
            _playerCards = PlayerCards;
            LegendPVEManager.Instance.GetUsedCard(ShowPlayerGroupCards);
        }
        else
        {
            SetuGroupBtn(CardGroup, "CardGroup");
        }

        // The windows slide in after 0.6 s, and the helper list follows when RightWindow's tween
        // ends.
        CDaemon.DelayCall(0.6f, EnterWindowPos);

        // StarList and PlayersCombat must be filled before Refresh and ShowPlayerGroupCards index
        // them by slot 0 to 2.
        StarList.Add(Star_1);
        StarList.Add(Star_2);
        StarList.Add(Star_3);
        PlayersCombat.Add(PlayerCombat_1);
        PlayersCombat.Add(PlayerCombat_2);
        PlayersCombat.Add(PlayerCombat_3);
        ShowRewardCard(true);

        // Type 7 levels only get their CardGroup handler here, pointing it at
        // LegendContingentPage; other types draw the team cards straight away.
        if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 7)
        {
            SetuLegendGroupBtn(CardGroup, "CardGroup");
        }
        else
        {
            ShowPlayerGroupCards(PlayerCards);
        }
       
        AttributeLabel.text = CommonData.Instance.TranslatedString(5110017);
        if (GameApp.Instance.SelfData.Level >= 30 || GameApp.Instance.SelfData.vipLevel >= 2)//開啟第兩隻隊伍
        {
            isOpenGroup_2 = true;
            Team_2.transform.FindChild("Lock").GetComponent<UISprite>().enabled = false;
        }
        if (GameApp.Instance.SelfData.Level >= 50 || GameApp.Instance.SelfData.vipLevel >= 4)//開啟第三隻隊伍
        {
            isOpenGroup_3 = true;
            Team_3.transform.FindChild("Lock").GetComponent<UISprite>().enabled = false;
        }
        if (GameApp.Instance.SelfData.vipLevel >= 6)//開啟第四隻隊伍
        {
            isOpenGroup_4 = true;
            Team_4.transform.FindChild("Lock").GetComponent<UISprite>().enabled = false;
        }
        if (GameApp.Instance.SelfData.vipLevel >= 8)//開啟第五隻隊伍
        {
            isOpenGroup_5 = true;
            Team_5.transform.FindChild("Lock").GetComponent<UISprite>().enabled = false;
        }

        Title.text = Main.Instance.CurrentLevel.Info.Name;
        Comrade.text = CommonData.Instance.TranslatedString(5000321);
        BattleGroup.text = CommonData.Instance.TranslatedString(5110005);
        Difficulty.text = CommonData.Instance.TranslatedString(5130013) + level.Info.m_Difficulty.ToString();
        DropCard.text = CommonData.Instance.TranslatedString(5000345);
        BattleInfoLabel.text = MainUIGeneral.FormatString(Main.Instance.CurrentLevel.Info.m_DescriptionID);
        frequencyLabel.text = CommonData.Instance.TranslatedString(5110004);
        // Places the value just right of the label using the label's measured width. Example:
        // label at x 10 and 80 wide puts the value at x 90, y 0.
        Vector3 valuePos = frequencyLabel.transform.localPosition;
        valuePos.x += NGUIMath.CalculateRelativeWidgetBounds(frequencyLabel.transform.parent, frequencyLabel.transform).size.x;
        valuePos.y = 0.0f;
        frequencyValue.transform.localPosition = valuePos;
        // The final count comes from the if/else below: stamina divided by the cost (at least 1)
        // when that is under 10, otherwise the ticket count. Example: stamina 30 at cost 6 gives
        // 5; stamina 100 at cost 6 gives 16, so the tickets are used.
        int RaidsTimeCount;
        if (GameApp.Instance.SelfData.ticket >= 10)
        {
            RaidsTimeCount = 10;
        }
        if ((GameApp.Instance.SelfData.Stamina) / (level.StaminaCost > 0 ? level.StaminaCost : 1) < 10)
        {
            RaidsTimeCount = GameApp.Instance.SelfData.Stamina / (level.StaminaCost > 0 ? level.StaminaCost : 1);
        }
        else
        {
            RaidsTimeCount = GameApp.Instance.SelfData.ticket;
        }
        // With a count above zero Button_10 shows the count in its formatted text; otherwise it
        // gets Button_1's text and course name.
        SetupBtn(Button_1, 5000343, "button_1");
        if (RaidsTimeCount > 0)
        {
            SetupBtn(Button_10, 5000344, "button_10", RaidsTimeCount);
        }
        else
        {
            SetupBtn(Button_10, 5000343, "button_1");
        }
        SetupBtn(Button_BuyTime, 8000005, "button_buytime");
        // Each element check moves attributeID forward whether or not it is set, so each slot
        // always matches one element: fire is attribute1, water attribute2, wind attribute3 and
        // lighting attribute4. Slots for elements the level lacks keep their prefab state.
        if (Main.Instance.CurrentLevel.Info.m_Fire == 1)
        {
            attributes[attributeID].GetComponent<UISprite>().enabled = true;
            attributes[attributeID].GetComponent<UISprite>().spriteName = attributeSprite[0];
            attributeID += 1;
        }
        else
        {
            attributeID += 1;
        }
        if (Main.Instance.CurrentLevel.Info.m_Water == 1)
        {
            attributes[attributeID].GetComponent<UISprite>().enabled = true;
            attributes[attributeID].GetComponent<UISprite>().spriteName = attributeSprite[1];
            attributeID += 1;
        }
        else
        {
            attributeID += 1;
        }
        if (Main.Instance.CurrentLevel.Info.m_Wind == 1)
        {
            attributes[attributeID].GetComponent<UISprite>().enabled = true;
            attributes[attributeID].GetComponent<UISprite>().spriteName = attributeSprite[2];
            attributeID += 1;
        }
        else
        {
            attributeID += 1;
        }
        if (Main.Instance.CurrentLevel.Info.m_Lighting == 1)
        {
            attributes[attributeID].GetComponent<UISprite>().enabled = true;
            attributes[attributeID].GetComponent<UISprite>().spriteName = attributeSprite[3];
            attributeID += 1;
        }
        else
        {
            attributeID += 1;
        }
        Information.text = CommonData.Instance.TranslatedString(5001602);
        // Button_Image plays its own start sound, while Button_Fetters reuses the "button_image"
        // course name with the default sound. All four buttons send clicks to OnBtnClicked.
        SetupBtn(Button_Image, 5110012, "button_image", "Sound/UI/UI_start");
        SetupBtn(Button_Fetters, 5110009, "button_image");
        SetupBtn(Btn_Prev, "Btn_Prev");
        SetupBtn(Btn_Next, "Btn_Next");
        // Replays the round-page entry animation when LeavePage marked a return; the flag is
        // cleared either way.
        if (GoBackPage)
        {
            if (BattleRound_Top != null && BattleRound_Arrow != null && BattleRound_SimpleLabel != null)
            {
                BattleRoundEnter();
            }
            GoBackPage = false;
        }
        // Comes last because it hides Btn_Prev or Btn_Next, which were only just set up, based on
        // the level's position in its group.
        CheckLevel();
    }

    /// <summary>
    /// Marks one team button as current by turning it off after turning every other button on.
    /// number must be a valid index into GroupBntsObj.
    /// </summary>
    private void StartTeamSprite(int number)
    {
        for (int i = 0; i < GroupBntsObj.Count; i++)
        {
            GroupBntsObj[i].GetComponent<UIButton>().isEnabled = true;
        }
        GroupBntsObj[number].GetComponent<UIButton>().isEnabled = false;
    }

    /// <summary>
    /// Creates the shared top title once; its back and home buttons call OnBackClicked and
    /// GotoMainPage. A title destroyed by FakeHiding compares equal to null under Unity's ==
    /// operator, so it is rebuilt.
    /// </summary>
    private void SetupAniTop()
    {
        if (anitop == null)
        {
            UIGeneralTopTitle titleTop = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(4000000), OnBackClicked, GotoMainPage, null, null, null);
            anitop = titleTop.gameObject;
        }
    }

    /// <summary>
    /// SetuChangeBtn, SetuGroupBtn and SetuLegendGroupBtn wire a button the same way and differ
    /// only in the click handler. Clearing onClick first keeps the button at a single handler when
    /// setup runs again.
    /// </summary>
    private void SetuChangeBtn(GameObject button, string name)
    {
        MainUIGeneral.AddCourseButton(button, "RaidsPage", name);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        UIButton btn = button.GetComponent<UIButton>();
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, OnBtnChangeTeam);
    }

    private void SetuGroupBtn(GameObject button, string name)
    {
        MainUIGeneral.AddCourseButton(button, "RaidsPage", name);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
        UIButton btn = button.GetComponent<UIButton>();
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, OnBtnCardGroup);
    }

    private void SetuLegendGroupBtn(GameObject button, string name)
    {
        MainUIGeneral.AddCourseButton(button, "RaidsPage", name);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
        UIButton btn = button.GetComponent<UIButton>();
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, OnBtnLegendCardGroup);
    }

    /// <summary>
    /// Wires every UIButton under GroupBtns: all but the last switch team, with course names
    /// groupbtn1 upward, and the last opens the team editor under the name "group". Example: six
    /// buttons give groupbtn1 to groupbtn5 plus group.
    /// </summary>
    private void SetupGroupBtns()
    {
        int NameLink = 1;
        GroupBntsObj = new List<GameObject>();
        foreach (UIButton item in GroupBtns.GetComponentsInChildren<UIButton>())
        {
            GroupBntsObj.Add(item.gameObject);
        }
        for (int i = 0; i < GroupBntsObj.Count; i++)
        {
            if (i < GroupBntsObj.Count - 1)
            {
                MainUIGeneral.AddCourseButton(GroupBntsObj[i], "RaidsPage", "groupbtn" + NameLink);
                MainUIGeneral.AddUIButtonSoundPlayer(GroupBntsObj[i], "button_1");
                MainUIGeneral.AddDoubleClickPreventer(GroupBntsObj[i]); 
                UIButton btn = GroupBntsObj[i].GetComponent<UIButton>();
                btn.onClick.Clear();
                EventDelegate.Add(btn.onClick, OnBtnChangeTeam);
                ++NameLink;
            }
            else
            {
                MainUIGeneral.AddCourseButton(GroupBntsObj[i], "RaidsPage", "group");
                MainUIGeneral.AddUIButtonSoundPlayer(GroupBntsObj[i], "button_1");
                MainUIGeneral.AddDoubleClickPreventer(GroupBntsObj[i]);
                UIButton btn = GroupBntsObj[i].GetComponent<UIButton>();
                btn.onClick.Clear();
                EventDelegate.Add(btn.onClick, OnBtnCardGroup);
            }
        }
    }

    /// <summary>
    /// Shows a floating tip built from the AllTipLabel prefab under the widget root; the tip object
    /// is stored in Tip.
    /// </summary>
    private void SetupTeamGroupTip(string info)
    {
        Tip = NGUITools.AddChild(widgetCollector.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
        Tip.GetComponent<AllTip>().ShowTip(info);
    }

    private void DestoryTipImmediately()
    {
        if (Tip != null)
        {
            DestroyObject(Tip);
        }
    }

    private void OnBtnChangeTeam()
    {
        GameObject src = UIButton.current.gameObject;
    }

    /// <summary>
    /// Tears the page down with FakeHiding before pushing ContingentPage, so returning needs a new
    /// Show to rebuild. Also used as the OK action of the invalid-team message in OnBtnClicked.
    /// </summary>
    private void OnBtnCardGroup()
    {
        FakeHiding();
        var contingent = manager.PushPage("ContingentPage").GetComponent<ContingentPage>();
        contingent.isPopPage = true;
    }

    /// <summary>
    /// Legend-level version that pushes LegendContingentPage after the same teardown.
    /// </summary>
    private void OnBtnLegendCardGroup()
    {
        FakeHiding();
        var contingent = manager.PushPage("LegendContingentPage").GetComponent<LegendContingentPage>();
    }

    /// <summary>
    /// Back button. The IsClickBtn flag and BtnClickCD block repeated presses; the title, top frame
    /// and four windows tween off screen over 0.2 s, and Leave_PopPage runs after 0.3 s, once the
    /// tweens have ended.
    /// </summary>
    public void OnBackClicked()
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
            TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024, 0, 0));
            TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120, -5f));
            TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120, -5f));
            // The top frame's target x is half the screen width minus 905. Example: a width of
            // 1136 gives 568 - 905 = -337.
            TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3((Main.Instance.GetGameeScreenSize().x / 2 - 888 + 19 - 36), Main.Instance.GetGameeScreenSize().y / 2 + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));
            TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2 + 120, 0));
            TweenPosition.Begin(LeftWindow, 0.2f, new Vector3(-600, 0, 0));
            TweenPosition.Begin(RightWindow, 0.2f, new Vector3(600, 0, 0));
            TweenPosition.Begin(DownWindow, 0.2f, new Vector3(0, -200, 0));
            TweenPosition.Begin(TopWindow, 0.2f, new Vector3(0, 300, 0));
            if (_IsFromematerialGuide == false)
            {
                _IsFromematerialGuide = true;
            }
            Invoke("Leave_PopPage", 0.3f);
        }
    }

    /// <summary>
    /// Hook the top frame calls while it is assigned; FakeHiding and OnDestroy clear it so
    /// destroyed widgets are not refreshed.
    /// </summary>
    public void OnRefresh(TopFrame page)
    {
        Refresh();
    }

    /// <summary>
    /// Recomputes stars, the sweep-count label, stamina colours, remaining passes and the buy-tries
    /// button from current player data. Called after setup, after stamina or try purchases, and
    /// from the top frame's refresh.
    /// </summary>
    private void Refresh()
    {
        int starage = 0;
        if (Main.Instance.CurrentLevel != null)
        {
            starage = GameApp.Instance.SelfData.GetLevelStar(Main.Instance.CurrentLevel.Info.m_ID);
        }
        // Switches the first starage star widgets to the filled sprite. Stars are never reset
        // here, so the count must not exceed the three entries in StarList.
        for (int i = 0; i < starage; ++i)
        {
            StarList[i].GetComponent<UISprite>().spriteName = "kf_k01_p15a";
        }
        // The local named StaminaCount holds the player's ticket count, not stamina.
        int StaminaCount = GameApp.Instance.SelfData.ticket;
        int LevelPassCount = 0;
        // Remaining passes for today are the maximum minus today's count. Type 2 counts per level
        // group, others per level. Example: maximum 3 with 1 used leaves 2.
        if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 2)
        {
            LevelPassCount = PlayerData.Instance.GetLevelMaxPassCount(Main.Instance.CurrentLevel.Info.m_ID) - PlayerData.Instance.dailyActivityPassCount[Main.Instance.CurrentLevel.Info.LevelGroupID];
        }
        else
        {
            LevelPassCount = PlayerData.Instance.GetLevelMaxPassCount(Main.Instance.CurrentLevel.Info.m_ID) - PlayerData.Instance.dailyLevelPassCount[Main.Instance.CurrentLevel.Info.m_ID];
        }
        // Type 0 camp 0 levels: the smaller of tickets (capped at 10) and the runs stamina allows.
        // Example: 7 tickets, stamina 30 at cost 6 gives 7, then 5 < 7 gives 5.
        if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 0 && Main.Instance.CurrentLevel.LevelGroupInfo.m_Camp == 0)
        {
            if (StaminaCount >= 10)
            {
                RaidsTimes = 10;
            }
            else
            {
                RaidsTimes = StaminaCount;
            }
            if ((GameApp.Instance.SelfData.Stamina) / (level.StaminaCost > 0 ? level.StaminaCost : 1) < StaminaCount)
            {
                RaidsTimes = GameApp.Instance.SelfData.Stamina / (level.StaminaCost > 0 ? level.StaminaCost : 1);
            }
        }
        else
        {
            // Other levels take the smaller of tickets and remaining passes, then lower it to what
            // stamina allows. Example: 5 tickets, 2 passes and stamina 10 at cost 6 gives 2, then
            // 1. If stamina allows 0, type 3 or camp 1 shows the remaining passes and others show
            // 10.
            RaidsTimes = LevelPassCount > StaminaCount ? StaminaCount : LevelPassCount;
            if ((GameApp.Instance.SelfData.Stamina) / (level.StaminaCost > 0 ? level.StaminaCost : 1) < RaidsTimes)
            {
                RaidsTimes = GameApp.Instance.SelfData.Stamina / (level.StaminaCost > 0 ? level.StaminaCost : 1);
                if (RaidsTimes == 0)
                {
                    if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 3 || Main.Instance.CurrentLevel.LevelGroupInfo.m_Camp == 1)
                    {
                        RaidsTimes = LevelPassCount;
                    }
                    else
                    {
                        RaidsTimes = 10;
                    }
                }
            }
            // Every non-camp-0 path shows 0 when no tickets are left.
            if (StaminaCount == 0) { RaidsTimes = 0; }
        }
        if (RaidsTimes >= 10) { RaidsTimes = 10; }
        // The defaults above can be replaced when tickets are 0: below VIP GoldenSoaden a fixed
        // message is shown; otherwise type 0 camp 0 shows 10 and type 3 or camp 1 shows the
        // remaining passes, clamped to at least 0.
        if (Button_10.GetComponentInChildren<UILabel>() != null)
        {
            Button_10.GetComponentInChildren<UILabel>().text = string.Format(MainUIGeneral.FormatString(5000344), RaidsTimes);
            if (LevelPassCount < 0)
            {
                LevelPassCount = 0;
            }
            if (StaminaCount == 0 && GameApp.Instance.SelfData.vipLevel < CommonData.Instance.GameSettings.GoldenSoaden)
            {
                Button_10.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000363);
            }
            else if (StaminaCount == 0)
            {
                if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 0 && Main.Instance.CurrentLevel.LevelGroupInfo.m_Camp == 0)
                {
                    Button_10.GetComponentInChildren<UILabel>().text = string.Format(MainUIGeneral.FormatString(5000344), 10);
                }
                else if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 3 || Main.Instance.CurrentLevel.LevelGroupInfo.m_Camp == 1)
                {
                    Button_10.GetComponentInChildren<UILabel>().text = string.Format(MainUIGeneral.FormatString(5000344), LevelPassCount);
                }
            }
            else if (StaminaCount < 10 && Main.Instance.CurrentLevel.LevelGroupInfo.Type == 0)
            {
                Button_10.GetComponentInChildren<UILabel>().text = string.Format(MainUIGeneral.FormatString(5000344), RaidsTimes);
            }
            else if (StaminaCount < LevelPassCount)
            {
                Button_10.GetComponentInChildren<UILabel>().text = string.Format(MainUIGeneral.FormatString(5000344), RaidsTimes);
            }
        }
        // Cost and pass texts turn white when stamina covers one run and red otherwise.
        enduranceValue.color = GameApp.Instance.SelfData.Stamina >= level.StaminaCost ? new Color(1f, 1f, 1f, 1f) : new Color(220f / 255f, 0f, 0f, 1f);
        frequencyValue.color = GameApp.Instance.SelfData.Stamina >= level.StaminaCost ? new Color(1f, 1f, 1f, 1f) : new Color(220f / 255f, 0f, 0f, 1f);
        enduranceValue.text = level.StaminaCost.ToString();
        // With passes left the count is shown plainly and the buy button hidden; at zero or below
        // the text is wrapped in an NGUI colour tag and the buy button appears.
        if (LevelPassCount > 0)
        {
            frequencyValue.text = LevelPassCount + "/" + PlayerData.Instance.GetLevelMaxPassCount(Main.Instance.CurrentLevel.Info.m_ID);
            Button_BuyTime.SetActive(false);
        }
        else
        {
            frequencyValue.text = "[AE0000]" + LevelPassCount + "/" + PlayerData.Instance.GetLevelMaxPassCount(Main.Instance.CurrentLevel.Info.m_ID) + "[-]";
            Button_BuyTime.SetActive(true);
        }
        // A level whose maximum pass count is 0 has no daily limit shown, so both the counter and
        // the buy button are hidden.
        if (PlayerData.Instance.GetLevelMaxPassCount(Main.Instance.CurrentLevel.Info.m_ID) == 0)
        {
            Button_BuyTime.SetActive(false);
            Frequency.SetActive(false);
        }
        // Type 2 replaces the counter with VIP maxActivityRound minus today's activity passes and
        // shows the buy button at exactly zero. Type 7 always hides it.
        if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 2)
        {
            int baseTime = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxActivityRound;
            int roundsLeft = baseTime - GameApp.Instance.SelfData.dailyActivityPassCount[Main.Instance.CurrentLevel.Info.LevelGroupID];
            frequencyValue.text = roundsLeft + "/" + baseTime;

            if (roundsLeft == 0)
            {
                Button_BuyTime.SetActive(true);
            }
        }
        else if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 7)
        {
            Button_BuyTime.SetActive(false);
        }
    }

    /// <summary>
    /// Scales AllObj up from zero over 0.3 s by adding a new TweenScale component.
    /// </summary>
    private void EnterPage()
    {
        TweenScale ts = AllObj.AddComponent<TweenScale>();
        ts.from = Vector3.zero;
        ts.to = Vector3.one;
        ts.duration = 0.3f;
    }

    /// <summary>
    /// Slides BattleRound_Btn entries 0 to 7 into two columns: 0 to 3 at x -205.25 and 4 to 7 at x
    /// 205.25, with y = 90 - 105 × row, where row is i mod 4, and a 0.1 s delay per row. Example: i
    /// = 5 goes right, row 1, y -15, delay 0.1 s.
    /// </summary>
    private void BattleRoundEnter()
    {
        TweenPosition.Begin(BattleRound_Top, 0.2f, new Vector3(0, 0, 0));
        BattleRound_Arrow.SetActive(true);
        BattleRound_SimpleLabel.SetActive(true);
        for (int i = 0; i < 8; i++)
        {
            TweenPosition tp = BattleRound_Btn[i].GetComponent<TweenPosition>();
            if (i / 4 == 0)
            {
                TweenPosition.Begin(BattleRound_Btn[i], 0.2f, new Vector3(-205.25f, (90f + -105f * i), 0));
                tp.delay = 0.1f * i;
                tp.animationCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0, 0, -1, 1), new Keyframe(0.8f, 1), new Keyframe(1, 0.99f, -1, 1) });
            }
            else
            {
                TweenPosition.Begin(BattleRound_Btn[i], 0.2f, new Vector3(205.25f, (90f + -105f * (i % 4)), 0));
                tp.delay = 0.1f * (i % 4);
                tp.animationCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0, 0, -1, 1), new Keyframe(0.8f, 1), new Keyframe(1, 0.99f, -1, 1) });
            }
        }
    }

    /// <summary>
    /// Marks a return for SetupMain, shrinks AllObj and sends the round buttons off screen to x
    /// ±680 using the same rows as BattleRoundEnter.
    /// </summary>
    private void LeavePage()
    {
        GoBackPage = true;
        TweenScale.Begin(AllObj, 0.3f, Vector3.zero);
        if (BattleRound_Top != null)
        {
            TweenPosition.Begin(BattleRound_Top, 0.2f, new Vector3(0, 70, 0));
        }
        if (BattleRound_Arrow != null && BattleRound_SimpleLabel != null)
        {
            BattleRound_Arrow.SetActive(false);
            BattleRound_SimpleLabel.SetActive(false);
            for (int i = 0; i < 8; i++)
            {
                StartCoroutine(DelayTweenPos(i));
            }
        }
    }

    /// <summary>
    /// The tween starts as soon as the coroutine begins; the wait comes after it.
    /// </summary>
    private IEnumerator DelayTweenPos(int i)
    {
        if (i / 4 == 0)
        {
            TweenPosition.Begin(BattleRound_Btn[i], 0.15f, new Vector3(-680f, (90f + -105f * i), 0));
        }
        else
        {
            TweenPosition.Begin(BattleRound_Btn[i], 0.15f, new Vector3(680f, (90f + -105f * (i % 4)), 0));
        }
        yield return new WaitForSeconds(0.1f);
    }

    private void BackPage()
    {
        TweenScale.Begin(AllObj, 0.3f, Vector3.zero);
    }

    /// <summary>
    /// Runs 0.3 s after OnBackClicked. It turns the CourseScrollPanel collider back on, then leaves
    /// by one of three paths: levels with m_ID from 600000 to 700000 pop straight away, and others
    /// either pop after FakeHiding or rebuild the stack down to BattleRoundPage, as IsPopPage
    /// decides.
    /// </summary>
    private void Leave_PopPage()
    {
        // CourseManager is stepped before any page change.
        CourseManager.Instance.NextStepForSendMessage();
        if (panel.transform.parent.GetComponentInChildren<CourseScrollPanel>() != null)
        {
            panel.transform.parent.GetComponentInChildren<CourseScrollPanel>().gameObject.GetComponent<BoxCollider>().enabled = true;
        }
        if (Main.Instance.CurrentLevel.Info.m_ID >= 600000 && Main.Instance.CurrentLevel.Info.m_ID <= 700000)
        {
            Main.Instance.PageManager.PopPage();
        }
        else
        {
            if (IsPopPage)
            {
                FakeHiding();
                Main.Instance.PageManager.PopPage();
            }
            else
            {
                IsPopPage = true;
                Main.Instance.PageManager.PopPagesTo(0);
                BattleRoundPage brp = Main.Instance.PageManager.PushPage("BattleRoundPage") as BattleRoundPage;
                brp.IsPopPage = false;// 不退回選隊伍的那層了
            }
        }
    }

    /// <summary>
    /// Hides the round-page objects, sets the top frame's VIPCheck and starts the ticket sweep.
    /// StaminaCheck is passed as the callback so the page updates afterwards.
    /// </summary>
    private void GoToWipeOut()
    {
        if (BattleRound_Arrow != null && BattleRound_SimpleLabel != null)
        {
            BattleRound_Arrow.SetActive(false);
            BattleRound_SimpleLabel.SetActive(false);
        }
        if (roundPageContent != null && roundPageTop != null)
        {
            roundPageContent.SetActive(false);
            roundPageTop.SetActive(false);
        }
        topframe.VIPCheck = true;
        Main.Instance.WipeOut(Main.Instance.CurrentLevel.Info.m_ID, WipeOutTimes, wipeType, GameApp.Instance.SelfData.Level, panel, DropCardData, DropNeedAmount, StaminaCheck);
    }

    /// <summary>
    /// Home button. Same guard and exit tweens as OnBackClicked, then LeaveToMainPage after 0.22 s.
    /// </summary>
    private void GotoMainPage()
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStepForSendMessage();
            TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024, 0, 0));
            TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120, -5f));
            TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120, -5f));
            TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3((Main.Instance.GetGameeScreenSize().x / 2 - 888 + 19 - 36), Main.Instance.GetGameeScreenSize().y / 2 + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));
            TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2 + 120, 0));
            TweenPosition.Begin(LeftWindow, 0.2f, new Vector3(-600, 0, 0));
            TweenPosition.Begin(RightWindow, 0.2f, new Vector3(600, 0, 0));
            TweenPosition.Begin(DownWindow, 0.2f, new Vector3(0, -200, 0));
            TweenPosition.Begin(TopWindow, 0.2f, new Vector3(0, 300, 0));
            Invoke("LeaveToMainPage", 0.22f);
        }
    }

    /// <summary>
    /// Clears legend mode, pops to the root and pushes MainPage. Also the close action of the
    /// full-inventory message.
    /// </summary>
    void LeaveToMainPage()
    {         
        LegendPVEManager.Instance.isLegendPVE = false;
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    /// <summary>
    /// Recolours and refills the cost labels and then runs Refresh. Show calls it, and it is the
    /// completion callback given to Main.Instance.WipeOut.
    /// </summary>
    public void StaminaCheck()
    {
        Debug.Log("StaminaCheck");
        enduranceValue.color = GameApp.Instance.SelfData.Stamina >= level.StaminaCost ? new Color(1f, 1f, 1f, 1f) : new Color(220f / 255f, 0f, 0f, 1f);
        frequencyValue.color = GameApp.Instance.SelfData.Stamina >= level.StaminaCost ? new Color(1f, 1f, 1f, 1f) : new Color(220f / 255f, 0f, 0f, 1f);
        enduranceValue.text = level.StaminaCost.ToString();
        Refresh();
    }

    /// <summary>
    /// Gold-paid sweep reached from GoldWipeOut. Outside a course step it first refuses when the
    /// bag is full, then calls WipeOut with the extra true argument.
    /// </summary>
    private void GoldGoToWipeOut()
    {
        if (BattleRound_Arrow != null && BattleRound_SimpleLabel != null)
        {
            BattleRound_Arrow.SetActive(false);
            BattleRound_SimpleLabel.SetActive(false);
        }
        if (roundPageContent != null && roundPageTop != null)
        {
            roundPageContent.SetActive(false);
            roundPageTop.SetActive(false);
        }
        List<Card> cardAlbum = new List<Card>();
        foreach (var item in GameApp.Instance.SelfData.CardAlbum.Values)
        {
            if (item.Info.Type == CardType.General)
            {
                cardAlbum.Add(item);
            }
        }
        // Non-general cards are the album size minus generals. Example: 120 cards with 80 generals
        // gives 40, so a capacity of 40 blocks the sweep and the message returns to the main page.
        if (CourseManager.Step == string.Empty)
        {
            if (GameApp.Instance.SelfData.CardAlbum.Count - cardAlbum.Count >= GameApp.Instance.SelfData.CardCapacity)
            {
                FakeHiding();
                UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo();
                messageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
                messageBoxInfo.infomation = MainUIGeneral.FormatString(5000032);
                messageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(messageBoxInfo, PagePanel, LeaveToMainPage);
                return;
            }
        }
        topframe.VIPCheck = true;
        Main.Instance.WipeOut(Main.Instance.CurrentLevel.Info.m_ID, WipeOutTimes, wipeType, GameApp.Instance.SelfData.Level, panel, DropCardData, DropNeedAmount, StaminaCheck, true);
    }

    /// <summary>
    /// GoToBuyCoin and GoToVIP both tear down and push StoreCoinSelectPage; they are invoked 0.1 s
    /// after LeavePage by CoinBuy and GoToVIPPage.
    /// </summary>
    private void GoToBuyCoin()
    {
        if (roundPageContent != null && roundPageTop != null)
        {
            roundPageContent.SetActive(false);
            roundPageTop.SetActive(false);
        }
        FakeHiding();
        topframe.VIPCheck = true;
        manager.PushPage("StoreCoinSelectPage");
    }

    private void GoToVIP()
    {
        if (roundPageContent != null && roundPageTop != null)
        {
            roundPageContent.SetActive(false);
            roundPageTop.SetActive(false);
        }
        FakeHiding();
        topframe.VIPCheck = true;
        manager.PushPage("StoreCoinSelectPage");
    }

    /// <summary>
    /// Advances the course using CourseBtnNext's CourseButton, so CourseBtnNext must be assigned,
    /// and then pushes FriendSelectPage.
    /// </summary>
    private void Leave_Battle()
    {
        CourseManager.Instance.NextStep(CourseBtnNext.GetComponent<CourseButton>());
        if (roundPageContent != null && roundPageTop != null)
        {
            roundPageContent.SetActive(false);
            roundPageTop.SetActive(false);
        }
        FakeHiding();
        manager.PushPage("FriendSelectPage");
    }

    /// <summary>
    /// Redraws the first three team slots and recomputes GoBattleTotle, isCombatUp and
    /// CheckLevelSetOk, which OnBtnClicked reads before entering battle. PlayerCards must hold at
    /// least three entries; null slots are skipped.
    /// </summary>
    private void ShowPlayerGroupCards(List<Card> PlayerCards)
    {
        Main.Instance.isLongPress = false;
        CheckLevelSetOk = true;
        isCombatUp = 0;
        GoBattleTotle = 0;
        // Old buttons are destroyed before new ones are made, so a redraw after a team change
        // never leaves stale cards.
        for (int i = 0; i < CardsList.Count; ++i)
        {
            if (CardsList[i] != null)
            {
                DestroyObject(CardsList[i]);
            }
        }
        CardsList.Clear();
        for (int i = 0; i < 3; i++)
        {
            CheckLevelSetNumber = 0;
            if (PlayerCards[i] != null)
            {
                GoBattleTotle++;
                GameObject cardBtn = NGUITools.AddChild(PlayerGroupCards, CardButtonPref);
                CardButton cptClearLevelCardButton = cardBtn.GetComponent<CardButton>();
                // Slot i sits at x = 70 + 127 × i, so at 70, 197 and 324, scaled by 1.1.
                cptClearLevelCardButton.gameObject.transform.localPosition = new Vector3(70 + 127 * i, 80, 0);
                cptClearLevelCardButton.gameObject.transform.localScale = Vector3.one * 1.1f;
                CardsList.Add(cptClearLevelCardButton.gameObject);
                CardButton.Property property = new CardButton.Property();
                property.card = PlayerCards[i];
                property.enableState = CardEnable.Normal;
                property.isUsing = false;
                property.sortType = SortType.Rank;
                property.isLockShow = false;
                AccountID = property.accountID;

                cptClearLevelCardButton.ShowCardButton(property, false);
                cptClearLevelCardButton.EnableSurpassPoint(false);
                // A long press with zero duration sends the card to OnCardButtonLongPress, which
                // opens its details unless the helper list was just scrolled.
                UIButtonMessageEx uiBtnMsg = cardBtn.AddComponent<UIButtonMessageEx>();
                MainUIGeneral.AddDoubleClickPreventer(cardBtn);
                uiBtnMsg.trigger = UIButtonMessageEx.Trigger.OnLongPress;
                uiBtnMsg.cancelPressWhenDragging = true;
                uiBtnMsg.target = gameObject;
                uiBtnMsg.longPressDuration = 0.0f;
                uiBtnMsg.functionName = "OnCardButtonLongPress";

                PlayersCombat[i].text = (FightingFormula.CardPower(PlayerCards[i], GameApp.Instance.SelfData.MilitarySaintLevel).ToString());
                // For each requirement j, the card's CharacterType at that requirement's column is
                // compared with every allowed LevelType, and each match counts once. Example: two
                // requirements where the card matches only the first gives 1 < 2, which fails
                // below.
                if (CommonData.Instance.LevelSetTable.Data.ContainsKey(Main.Instance.CurrentLevel.Info.m_ID))
                {
                    for (int j = 0; j < CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID].Count; j++)
                    {
                        for (int k = 0; k < CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID][j].LevelType.Count; k++)
                        {
                            if (CommonData.Instance.CharacterSetTable.Data[cptClearLevelCardButton.ButtonCard.InfoID / 100].CharacterType[CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID][j].m_ColumnNumber] == CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID][j].LevelType[k])
                            {
                                CheckLevelSetNumber++;
                            }
                        }
                    }
                }
                // Type 7 leaves the marking to LegendPVEManager. Other types mark a card red when
                // its power is below m_Difficulty and count it in isCombatUp.
                if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 7)
                {
                    LegendPVEManager.Instance.CheckLegendUsedCard(cptClearLevelCardButton);                    
                }
                else if (level.Info.m_Difficulty > FightingFormula.CardPower(PlayerCards[i], GameApp.Instance.SelfData.MilitarySaintLevel))
                {
                    PlayersCombat[i].color = Color.red;
                    cptClearLevelCardButton.centerInfo.transform.localPosition = Vector3.zero;
                    UILabel Information = cptClearLevelCardButton.centerInfo.GetComponent<UILabel>();
                    Information.text = CommonData.Instance.TranslatedString(5110019);
                    Information.color = Color.white;
                    Information.effectColor = Color.red;
                    isCombatUp++;
                }
                else
                {
                    PlayersCombat[i].color = new Color(0 / 255f, 170 / 255f, 1, 1);
                    PlayersCombat[i].effectColor = Color.black;
                }
                // A requirement failure overrides the power colouring: the label turns red, the
                // card's centre text changes, its mask is shown and CheckLevelSetOk becomes false,
                // which blocks Button_Image.
                if (CommonData.Instance.LevelSetTable.Data.ContainsKey(Main.Instance.CurrentLevel.Info.m_ID)
                    && CheckLevelSetNumber < CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID].Count)
                {
                    CheckLevelSetOk = false;
                    PlayersCombat[i].color = Color.red;
                    cptClearLevelCardButton.centerInfo.transform.localPosition = Vector3.zero;
                    UILabel Information = cptClearLevelCardButton.centerInfo.GetComponent<UILabel>();
                    Information.text = CommonData.Instance.TranslatedString(5030100);
                    Information.color = Color.white;
                    Information.effectColor = Color.red;
                    if (cptClearLevelCardButton.MaskObject)
                    {
                        cptClearLevelCardButton.MaskObject.SetActive(true);
                    }
                }
            }
        }
        // Long-press mode is off while the buttons are rebuilt and back on afterwards.
        Main.Instance.isLongPress = true;
    }

    /// <summary>
    /// Same redraw as the overload above, reading _playerCards, which SetupMain stores for type 7
    /// levels before passing this method to LegendPVEManager.GetUsedCard.
    /// </summary>
    private void ShowPlayerGroupCards()
    {
        Main.Instance.isLongPress = false;
        CheckLevelSetOk = true;
        isCombatUp = 0;
        GoBattleTotle = 0;
        for (int i = 0; i < CardsList.Count; ++i)
        {
            if (CardsList[i] != null)
            {
                DestroyObject(CardsList[i]);
            }
        }
        CardsList.Clear();
        for (int i = 0; i < 3; i++)
        {
            CheckLevelSetNumber = 0;
            if (_playerCards[i] != null)
            {
                GoBattleTotle++;
                GameObject cardBtn = NGUITools.AddChild(PlayerGroupCards, CardButtonPref);
                CardButton cptClearLevelCardButton = cardBtn.GetComponent<CardButton>();
                cptClearLevelCardButton.gameObject.transform.localPosition = new Vector3(70 + 127 * i, 80, 0);
                cptClearLevelCardButton.gameObject.transform.localScale = Vector3.one * 1.1f;
                CardsList.Add(cptClearLevelCardButton.gameObject);
                CardButton.Property property = new CardButton.Property();
                property.card = _playerCards[i];
                property.enableState = CardEnable.Normal;
                property.isUsing = false;
                property.sortType = SortType.Rank;
                property.isLockShow = false;
                AccountID = property.accountID;

                cptClearLevelCardButton.ShowCardButton(property, false);
                cptClearLevelCardButton.EnableSurpassPoint(false);
                UIButtonMessageEx uiBtnMsg = cardBtn.AddComponent<UIButtonMessageEx>();
                MainUIGeneral.AddDoubleClickPreventer(cardBtn);
                uiBtnMsg.trigger = UIButtonMessageEx.Trigger.OnLongPress;
                uiBtnMsg.cancelPressWhenDragging = true;
                uiBtnMsg.target = gameObject;
                uiBtnMsg.longPressDuration = 0.0f;
                uiBtnMsg.functionName = "OnCardButtonLongPress";

                PlayersCombat[i].text = (FightingFormula.CardPower(_playerCards[i], GameApp.Instance.SelfData.MilitarySaintLevel).ToString());
                if (CommonData.Instance.LevelSetTable.Data.ContainsKey(Main.Instance.CurrentLevel.Info.m_ID))
                {
                    for (int j = 0; j < CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID].Count; j++)
                    {
                        for (int k = 0; k < CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID][j].LevelType.Count; k++)
                        {
                            if (CommonData.Instance.CharacterSetTable.Data[cptClearLevelCardButton.ButtonCard.InfoID / 100].CharacterType[CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID][j].m_ColumnNumber] == CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID][j].LevelType[k])
                            {
                                CheckLevelSetNumber++;
                            }
                        }
                    }
                }
                if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 7)
                {
                    LegendPVEManager.Instance.CheckLegendUsedCard(cptClearLevelCardButton);
                }
                else if (level.Info.m_Difficulty > FightingFormula.CardPower(_playerCards[i], GameApp.Instance.SelfData.MilitarySaintLevel))
                {
                    PlayersCombat[i].color = Color.red;
                    cptClearLevelCardButton.centerInfo.transform.localPosition = Vector3.zero;
                    UILabel Information = cptClearLevelCardButton.centerInfo.GetComponent<UILabel>();
                    Information.text = CommonData.Instance.TranslatedString(5110019);
                    Information.color = Color.white;
                    Information.effectColor = Color.red;
                    isCombatUp++;
                }
                else
                {
                    PlayersCombat[i].color = new Color(0 / 255f, 170 / 255f, 1, 1);
                    PlayersCombat[i].effectColor = Color.black;
                }
                if (CommonData.Instance.LevelSetTable.Data.ContainsKey(Main.Instance.CurrentLevel.Info.m_ID)
                    && CheckLevelSetNumber < CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID].Count)
                {
                    CheckLevelSetOk = false;
                    PlayersCombat[i].color = Color.red;
                    cptClearLevelCardButton.centerInfo.transform.localPosition = Vector3.zero;
                    UILabel Information = cptClearLevelCardButton.centerInfo.GetComponent<UILabel>();
                    Information.text = CommonData.Instance.TranslatedString(5030100);
                    Information.color = Color.white;
                    Information.effectColor = Color.red;
                    if (cptClearLevelCardButton.MaskObject)
                    {
                        cptClearLevelCardButton.MaskObject.SetActive(true);
                    }

                }
            }
        }
        Main.Instance.isLongPress = true;
    }

    /// <summary>
    /// Comparer for List.Sort that orders helpers from weakest to strongest by a power value: each
    /// stat is divided by its GameSettings.BattlePoint weight, summed and cast to int. Ties fall
    /// back to quality, then star, then player level. Example: powers 50 and 80 give -30, so x
    /// sorts first.
    /// </summary>
    private int ForceGeneralSort(ContactInfo x, ContactInfo y)
    {
        int xFroce = (int)(x.CardInfo.HealthPoint / CommonData.Instance.GameSettings.BattlePoint(0) + x.CardInfo.SKillPoint / CommonData.Instance.GameSettings.BattlePoint(1) + x.CardInfo.AttackValue / CommonData.Instance.GameSettings.BattlePoint(2) + x.CardInfo.IntPoint / CommonData.Instance.GameSettings.BattlePoint(3));
        int yFroce = (int)(y.CardInfo.HealthPoint / CommonData.Instance.GameSettings.BattlePoint(0) + y.CardInfo.SKillPoint / CommonData.Instance.GameSettings.BattlePoint(1) + y.CardInfo.AttackValue / CommonData.Instance.GameSettings.BattlePoint(2) + y.CardInfo.IntPoint / CommonData.Instance.GameSettings.BattlePoint(3));
        if (xFroce == yFroce)
        {
            if (x.CardInfo.Info.QualityValue == y.CardInfo.Info.QualityValue)
            {
                if (x.CardInfo.Star == y.CardInfo.Star)
                {
                    if (x.Level == y.Level)
                    {
                        return 0;
                    }
                    return x.Level - y.Level;
                }
                return x.CardInfo.Star - y.CardInfo.Star;
            }
            return x.CardInfo.Info.QualityValue - y.CardInfo.Info.QualityValue;
        }
        return xFroce - yFroce;
    }

    /// <summary>
    /// Fills the helper scroll list with up to four cards from contactInfoList, badges each one by
    /// friendship, and makes entry 0 the default helper by storing it in Main.Instance.HelperInfo
    /// and putting the effect on it.
    /// </summary>
    private void ShowFriendData()
    {
        if (contactInfoList.Count > 0)
        {
            int friendCount = 0;
            if (contactInfoList.Count >= 4)
            {
                friendCount = 4;
            }
            else
            {
                friendCount = contactInfoList.Count;
            }
            // ScrollPanel.init returns the created buttons, so FriendDatas[i] matches
            // contactInfoList[i] for i below friendCount.
            FriendDatas = FriendDraggablePanel.GetComponent<ScrollPanel>().init(friendCount, CardButtonPref, UIScrollView.Movement.Horizontal, true);
            List<Card> PlayerCards = PlayerData.Instance.CardGroupDataList[PlayerData.Instance.CurrentGroupID];
            List<int> PlayerCardInfoIDs = new List<int>();
            friendScrollBar = FriendDraggablePanel.GetComponent<ScrollPanel>().ScrollBar.GetComponent<UIScrollBar>();
            // Any scroll-bar movement sets isScrolling, which makes OnCardButtonLongPress ignore
            // the press that ends the drag.
            EventDelegate.Add(friendScrollBar.onChange, scrollBarOnValueChange);
            for (int i = 0; i < friendCount; i++)
            {
                FriendDatas[i].transform.localScale = Vector3.one * 0.8f;
                FriendDatas[i].AddComponent<UIDragScrollView>();
                GameObject g = FriendDatas[i];
                CardButton cptGiftItemButton = g.GetComponent<CardButton>();
                if (null != cptGiftItemButton)
                {
                    CardButton.Property property = new CardButton.Property();
                    property.card = contactInfoList[i].CardInfo;
                    property.enableState = CardEnable.Normal;
                    property.isUsing = false;
                    property.sortType = SortType.Rank;
                    property.isLockShow = false;
                    cptGiftItemButton.ShowCardButton(property, false);
                    cptGiftItemButton.EnableSurpassPoint(false);
                    MainUIGeneral.AddCourseButton(FriendDatas[i], "RaidsPage", "FriendData");
                    MainUIGeneral.AddUIButtonMessage(FriendDatas[i], gameObject, "OnFriendBtnClick", UIButtonMessage.Trigger.OnClick);
                    MainUIGeneral.AddUIButtonSoundPlayer(FriendDatas[i], MainUIGeneral.SoundAgree);
                    MainUIGeneral.AddDoubleClickPreventer(FriendDatas[i]);
                    // Friends not used today get the IsFriends badge, friends already used today
                    // get IsValueFriends, and non-friends get IsNotFriends, each placed 80 units
                    // below the card.
                    if (contactInfoList[i].IsFriend)
                    {
                        if (contactInfoList[i].IsValueGotToday == false)
                        {
                            GameObject hasFriend = NGUITools.AddChild(FriendDatas[i], Resources.Load("UILocal/Prefabs/IsFriends") as GameObject);
                            hasFriend.transform.localPosition = new Vector3(0, -80, 0);
                        }
                        else
                        {
                            GameObject LegendReward = NGUITools.AddChild(FriendDatas[i], Resources.Load("UILocal/Prefabs/IsValueFriends") as GameObject);
                            LegendReward.transform.localPosition = new Vector3(0, -80, 0);
                        }                      
                    }
                    else
                    {
                        GameObject hasFriend = NGUITools.AddChild(FriendDatas[i], Resources.Load("UILocal/Prefabs/IsNotFriends") as GameObject);
                        hasFriend.transform.localPosition = new Vector3(0, -80, 0);
                    }
                    // Stops CardButton from adding its own click event, so only OnFriendBtnClick
                    // reacts.
                    cptGiftItemButton.dontAddCardButtonEvent = true;
                }
            }
        }
        if (contactInfoList.Count != 0)
        {
            // Quality 1 to 4 wraps the card name in an NGUI colour tag; quality 0 and any other
            // value leave it plain.
            string QualitysColor = contactInfoList[0].CardInfo.Info.Name;
            if (contactInfoList[0].CardInfo.Info.Quality == 0)//白
            {
                QualitysColor = QualitysColor;
            }
            else if (contactInfoList[0].CardInfo.Info.Quality == 1)//綠
            {
                QualitysColor = "[00FF00]" + QualitysColor + "[-]";
            }
            else if (contactInfoList[0].CardInfo.Info.Quality == 2)//藍
            {
                QualitysColor = "[00C3F5]" + QualitysColor + "[-]";
            }
            else if (contactInfoList[0].CardInfo.Info.Quality == 3)//紫
            {
                QualitysColor = "[E600F5]" + QualitysColor + "[-]";
            }
            else if (contactInfoList[0].CardInfo.Info.Quality == 4)//橙
            {
                QualitysColor = "[FFCF00]" + QualitysColor + "[-]";
            }
            ComradeName.text = string.Format(MainUIGeneral.FormatString(5110008), "[00DFEF]" + contactInfoList[0].Name + "[-]", QualitysColor);

            // The highlight goes on the first button, which exists here because a non-empty list
            // created at least one button above.
            Friend_SFX = NGUITools.AddChild(FriendDatas[0], Resources.Load("UILocal/SFX/ui_team_side_sfx") as GameObject);
            Friend_SFX.transform.localPosition = Vector3.zero;
            Friend_SFX.transform.localScale = Vector3.one * 1.1f;
            int force = contactInfoList[0].CardInfo.HealthPoint / 2 + contactInfoList[0].CardInfo.SKillPoint / 3 + (contactInfoList[0].CardInfo.AttackValue + contactInfoList[0].CardInfo.IntPoint) / 2;
            Main.Instance.HelperInfo = contactInfoList[0];
        }
    }

    /// <summary>
    /// Builds a tip that first lists skills in the old list with no entry of the same
    /// m_FriendSkillID in the new one, then every skill in the new list, each as two translated
    /// lines. Example: old {1, 2} and new {2, 3} give skill 1 as lost, then skills 2 and 3 as
    /// gained.
    /// </summary>
    private string GetFriendSkillTipString(List<FriendSkillTableEntry> oldFriendSkillList, List<FriendSkillTableEntry> newFriendSkillList)
    {
        List<FriendSkillTableEntry> deleteList = new List<FriendSkillTableEntry>();
        for (int i = 0; i < oldFriendSkillList.Count; i++)
        {
            bool isFind = false;
            for (int j = 0; j < newFriendSkillList.Count; j++)
            {
                if (oldFriendSkillList[i].m_FriendSkillID == newFriendSkillList[j].m_FriendSkillID)
                {
                    isFind = true;
                    break;
                }
            }
            if (isFind == false)
            {
                deleteList.Add(oldFriendSkillList[i]);
            }
        }

        string tipString = string.Empty;
        for (int i = 0; i < deleteList.Count; i++)
        {
            tipString += CommonData.Instance.TranslatedString(5000444).Replace("<t$>", CommonData.Instance.FriendSkillTipTable.Data[deleteList[i].m_Tip].m_Tip) + "\n";
            tipString += CommonData.Instance.TranslatedString(5000446).Replace("<t$>", CommonData.Instance.FriendSkillTable.GetGainTypeStringForSub(deleteList[i]));
            // Entries are separated by newlines with none after the last, and a single newline
            // joins the two sections only when both have text.
            if (i != deleteList.Count - 1)
            { tipString += "\n"; }
        }
        if (newFriendSkillList.Count != 0)
        {
            if (tipString.Length != 0)
            { tipString += "\n"; }
            for (int i = 0; i < newFriendSkillList.Count; i++)
            {
                tipString += CommonData.Instance.TranslatedString(5000445).Replace("<t$>", CommonData.Instance.FriendSkillTipTable.Data[newFriendSkillList[i].m_Tip].m_Tip) + "\n";
                tipString += CommonData.Instance.TranslatedString(5000447).Replace("<t$>", CommonData.Instance.FriendSkillTable.GetGainTypeString(newFriendSkillList[i]));
                if (i != newFriendSkillList.Count - 1)
                { tipString += "\n"; }
            }
        }
        return tipString;
    }

    /// <summary>
    /// Runs when a helper button is pressed. It finds the button's index, makes that helper the
    /// current one, updates the name text, stores FriendNumber for the Fetters button and moves the
    /// highlight under the pressed button.
    /// </summary>
    private void OnFriendBtnClick(GameObject src)
    {
        for (int i = 0; i < FriendDatas.Count; i++)
        {
            if (src == FriendDatas[i])
            {
                List<Card> PlayerCards = PlayerData.Instance.CardGroupDataList[PlayerData.Instance.CurrentGroupID];
                List<int> PlayerCardInfoIDs = new List<int>();
                for (int j = 0; j < PlayerCards.Count; j++)
                {
                    if (PlayerCards[j] == null)
                    {
                        continue;
                    }
                    if (PlayerCards[j].Info.Type != CardType.General)
                    {
                        continue;
                    }
                    // Rounds each general's InfoID down to a multiple of 100. Example: 12345 gives
                    // 12300.
                    PlayerCardInfoIDs.Add(PlayerCards[j].InfoID / 100 * 100);
                }

                Main.Instance.HelperInfo = contactInfoList[i];

                string QualitysColor = contactInfoList[i].CardInfo.Info.Name;

                if (contactInfoList[i].CardInfo.Info.Quality == 0)
                {
                }
                else if (contactInfoList[i].CardInfo.Info.Quality == 1)
                {
                    QualitysColor = "[00FF00]" + QualitysColor + "[-]";
                }
                else if (contactInfoList[i].CardInfo.Info.Quality == 2)
                {
                    QualitysColor = "[00C3F5]" + QualitysColor + "[-]";
                }
                else if (contactInfoList[i].CardInfo.Info.Quality == 3)
                {
                    QualitysColor = "[E600F5]" + QualitysColor + "[-]";
                }
                else if (contactInfoList[i].CardInfo.Info.Quality == 4)
                {
                    QualitysColor = "[FFCF00]" + QualitysColor + "[-]";
                }
                ComradeName.text = string.Format(MainUIGeneral.FormatString(5110008), "[00DFEF]" + contactInfoList[i].Name + "[-]", QualitysColor);
                FriendNumber = i;

                int force = contactInfoList[i].CardInfo.HealthPoint / 2 + contactInfoList[i].CardInfo.SKillPoint / 3 + (contactInfoList[i].CardInfo.AttackValue + contactInfoList[i].CardInfo.IntPoint) / 2;
                Main.Instance.HelperInfo = contactInfoList[i];
            }
        }
        // src is reparented to even when it is not in FriendDatas, so callers must pass a real
        // button.
        if (Friend_SFX != null)
        {
            Friend_SFX.transform.parent = src.transform;
            Friend_SFX.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Reply handler for the helper request made in ShowFriends. It copies the list, sorts and
    /// shows it, then records the time that starts the 1800 s reuse window.
    /// </summary>
    private void OnGetHelperList(WebMsg msg)
    {
        contactInfoList = new List<ContactInfo>(GameApp.Instance.SelfData.Helpers);
        friendCount = contactInfoList.Count;
        SortFriendsData();
        ShowFriendData();
        helperGotTime = Time.time;
    }

    /// <summary>
    /// Fills the drop list with one card button per entry of the level's DropInformation. Zero
    /// entries are hidden, and when an activity gives a bonus for this group type, drops with a
    /// matching usage get a tip.
    /// </summary>
    private void ShowRewardCard(bool ClearPerfectly)
    {
        Main.Instance.isLongPress = true;
        if (CardButtonPref != null)
        {
            string itemName = string.Empty;
            // The first activity that reports a bonus for this level group type is used. itemName
            // stays empty, so no tip is added, when none does.
            Activity item = GameApp.Instance.ActivityData.Activities.Values.FirstOrDefault(x => { return x.IsBonusLevelType(levelGroup.Info.Type); });
            if (item != null)
            {
                itemName = CommonData.Instance.TranslatedString(5066050);
            }
            CardDatas = DrapCardDraggablePanel.GetComponent<ScrollPanel>().init(CommonData.Instance.LevelTable.FindLevelInfo(level.Info.m_ID).DropInformation.Count, CardButtonPref, UIScrollView.Movement.Horizontal, true);
            for (int i = 0; i < CommonData.Instance.LevelTable.FindLevelInfo(level.Info.m_ID).DropInformation.Count; i++)
            {
                CardDatas[i].transform.localScale = Vector3.one * 0.8f;
                CardDatas[i].AddComponent<UIDragScrollView>();
                GameObject g = CardDatas[i];
                CardButton cptGiftItemButton = g.GetComponent<CardButton>();

                if (null != cptGiftItemButton)
                {
                    // A drop id of 0 marks an unused slot; its button is deactivated.
                    if (CommonData.Instance.LevelTable.FindLevelInfo(level.Info.m_ID).DropInformation[i] != 0)
                    {
                        CardButton.Property property = new CardButton.Property();
                        property.card = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.LevelTable.FindLevelInfo(level.Info.m_ID).DropInformation[i]);
                        property.enableState = CardEnable.Normal;
                        property.isUsing = false;
                        property.sortType = SortType.Rank;
                        property.isLockShow = false;
                        cptGiftItemButton.ShowCardButton(property, false);
                        MainUIGeneral.AddCourseButton(CardDatas[i], "RaidsPage", "RewardCard");
                        MainUIGeneral.AddUIButtonSoundPlayer(CardDatas[i], MainUIGeneral.SoundAgree);
                        MainUIGeneral.AddDoubleClickPreventer(CardDatas[i]);
                        UIButtonMessageEx uiBtnMsg = g.AddComponent<UIButtonMessageEx>();
                        MainUIGeneral.AddDoubleClickPreventer(g);
                        // Drops react on release after a 0.3 s hold, unlike team cards, which use
                        // a zero-length long press.
                        uiBtnMsg.trigger = UIButtonMessageEx.Trigger.OnRelease;
                        uiBtnMsg.cancelPressWhenDragging = true;
                        uiBtnMsg.target = gameObject;
                        uiBtnMsg.longPressDuration = 0.3f;
                        uiBtnMsg.functionName = "OnCardButtonLongPress";
                        if (string.Empty != itemName)
                        {
                            if (item.IsBonusItemUsage(cptGiftItemButton.ButtonCard.Info.Usage))
                            {
                                cptGiftItemButton.AddTip(itemName);
                            }
                        }
                    }
                    else
                    {
                        cptGiftItemButton.gameObject.SetActive(false);
                    }
                    cptGiftItemButton.EnableSurpassPoint(false);
                }
            }
        }
    }
    /// <summary>
    /// Card waiting to be shown by pushUICardInfoPage; it is cleared after every attempt.
    /// </summary>
    private Card tmpCard = null;
    /// <summary>
    /// Opens details for tmpCard. Generals tear the page down and push UICardInfoPage; fragments,
    /// items and equipment show a detail box over this page; other types do nothing. Requires a
    /// CardAppearanceTable entry for the card's InfoID.
    /// </summary>
    private void pushUICardInfoPage()
    {
        if (tmpCard == null)
        {
            return;
        }
        if (tmpCard.Info.Type == CardType.General)
        {

            FakeHiding();
            UICardInfoPage cptUICardInfoPage = manager.PushPage("UICardInfoPage") as UICardInfoPage;
            cptUICardInfoPage.DisplayCardInfo(tmpCard, true, true);
        }
        else if (tmpCard.Info.Type == CardType.Fragment ||
          tmpCard.Info.Type == CardType.Item ||
          tmpCard.Info.Type == CardType.Equipment)
        {
            UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo();
            messageBoxInfo.title = CommonData.Instance.TranslatedString(5110022);
            messageBoxInfo.infomation = tmpCard.Info.Name;
            string description = null;
            description = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[tmpCard.InfoID].Introduction);

            // The second callback reactivates contents and the top title through backToGiftPage.
            UIMessageBox.ShowCardDetail(messageBoxInfo, PagePanel, description, tmpCard.InfoID, () => { }, () => { backToGiftPage(); });
           
        }
        tmpCard = null;
    }



    private void backToGiftPage()
    {
        contents.SetActive(true);
        anitop.SetActive(true);
    }

    /// <summary>
    /// Shared handler for team, helper-list and drop buttons. A press right after scrolling only
    /// clears isScrolling, so a scroll must be followed by one more press before a card opens.
    /// </summary>
    private void OnCardButtonLongPress(GameObject go)
    {
        CardButton cptCardButton = go.GetComponent<CardButton>();
        if (null != cptCardButton.ButtonCard && !isScrolling)
        {
            tmpCard = cptCardButton.ButtonCard;
            pushUICardInfoPage();
        }
        isScrolling = false;
    }

    private void scrollBarOnValueChange()
    {
        isScrolling = true;
    }

    /// <summary>
    /// Sets the Label child's translated text when one exists and routes clicks to OnBtnClicked. An
    /// empty sound falls back to MainUIGeneral.SoundAgree.
    /// </summary>
    private void SetupBtn(GameObject button, int textID, string courseNumber, string sound = "")
    {
        if (string.IsNullOrEmpty(sound))
        {
            sound = MainUIGeneral.SoundAgree;
        }
        if (button.transform.FindChild("Label") != null)
        {
            button.transform.FindChild("Label").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(textID);
        }
        MainUIGeneral.AddCourseButton(button, "RaidsPage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, sound);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Same as above, but the text is a format string filled with a. Example: a count of 5 is
    /// placed into the text with id 5000344.
    /// </summary>
    private void SetupBtn(GameObject button, int textID, string courseNumber, int a)
    {
        if (button.transform.FindChild("Label") != null)
        {
            button.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(textID), a);
        }
        MainUIGeneral.AddCourseButton(button, "RaidsPage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Variant for buttons without a text label, such as Btn_Prev and Btn_Next.
    /// </summary>
    private void SetupBtn(GameObject button, string courseNumber)
    {
        MainUIGeneral.AddCourseButton(button, "RaidsPage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    private void ShowReport()
    {
        BattleReportDialog.Show(contents, MainUIGeneral.FormatString(Main.Instance.CurrentLevel.Info.m_DescriptionID));
    }

    /// <summary>
    /// Finds the current level's index in its group and hides the arrows that would step past
    /// either end. Type 2 groups never show them. If the level is not found, checkLevel keeps its
    /// earlier value.
    /// </summary>
    private void CheckLevel()
    {
        levellist = levelGroup.LevelList;
        for (int i = 0; i < levellist.Count; i++)
        {
            if (levellist[i].Info.m_ID == Main.Instance.CurrentLevel.Info.m_ID)
            {
                checkLevel = i;
            }
        }
        if (Main.Instance.CurrentLevelGroup.Info.Type == 2)
        {
            Btn_Prev.SetActive(false);
            Btn_Next.SetActive(false);
        }
        else
        {
            if (checkLevel - 1 < 0)
            {
                Btn_Prev.SetActive(false);
            }
            if (levellist.Count <= checkLevel + 1)
            {
                Btn_Next.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Redraws the team from SelfData's CurrentGroupID when the friend-skill page changes the team.
    /// </summary>
    private void OnFriendSkillPageChangeGroup(FriendSkillViewerSlot slot)
    {
        ShowPlayerGroupCards(PlayerData.Instance.CardGroupDataList[PlayerData.Instance.CurrentGroupID]);
    }

    /// <summary>
    /// Rebuild used by Btn_Prev and Btn_Next. It repeats SetupUIWidgets' steps but keeps the
    /// existing panel.
    /// </summary>
    private void ChangeLevel()
    {
        SetupContent();
        SetupAniTop();
        SetupMain();
        Refresh();
    }

    /// <summary>
    /// Central click handler for every button set up through SetupBtn. After the IsClickBtn guard
    /// it computes today's remaining passes, checks bag space and guild challenge limits, and then
    /// branches on the pressed button.
    /// </summary>
    private void OnBtnClicked(GameObject src)
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCDByChangeLevel();
            int LevelPassCount = 0;

            if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 2)
            {
                LevelPassCount = PlayerData.Instance.GetLevelMaxPassCount(Main.Instance.CurrentLevel.Info.m_ID) - PlayerData.Instance.dailyActivityPassCount[Main.Instance.CurrentLevel.Info.LevelGroupID];
            }
            else
            {
                LevelPassCount = PlayerData.Instance.GetLevelMaxPassCount(Main.Instance.CurrentLevel.Info.m_ID) - PlayerData.Instance.dailyLevelPassCount[Main.Instance.CurrentLevel.Info.m_ID];
            }
            NormalShop normalShop = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyStamina);
            int quantity = PlayerData.Instance.dailyPurchaseCount[normalShop.ID];
            int MaxCount = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxStaminaPurchase;
            int BuyAmount = normalShop.Amount;
            int ConsumeCoin = 0;

            // Defaults the sweep count to 1; the Button_10 branch may raise it.
            Main.Instance.RaidsTimes = 1;

            // The price table is indexed by today's purchase count + 1. Example: 2 purchases reads
            // entry 3.
            if (CommonData.Instance.MoreNumTable.GetMoreNumData(normalShop.Price) != null)
            {
                ConsumeCoin = CommonData.Instance.MoreNumTable.GetMoreNumData(normalShop.Price)[quantity + 1];
            }

            // Outside a course step, a full bag of non-general cards stops every button here and
            // offers a return to the main page.
            if (CourseManager.Step == string.Empty)
            {
                List<Card> cardAlbum = new List<Card>();
                foreach (var item in GameApp.Instance.SelfData.CardAlbum.Values)
                {
                    if (item.Info.Type == CardType.General)
                    {
                        cardAlbum.Add(item);
                    }
                }
                if (GameApp.Instance.SelfData.CardAlbum.Count - cardAlbum.Count >= GameApp.Instance.SelfData.CardCapacity)
                {
                    FakeHiding();
                    if (roundPageContent != null && roundPageTop != null)
                    {
                        roundPageContent.SetActive(false);
                        roundPageTop.SetActive(false);
                    }
                    UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo();
                    messageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
                    messageBoxInfo.infomation = MainUIGeneral.FormatString(5000032);
                    messageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
                    UIMessageBox.Show(messageBoxInfo, PagePanel, LeaveToMainPage);
                    return;
                }
            }
            // Levels with m_ID from 700000 to 799999 look up the local challenge count under m_ID
            // / 100. Example: 712345 uses key 7123.
            if (Main.Instance.CurrentLevel.Info.m_ID >= 700000 && Main.Instance.CurrentLevel.Info.m_ID < 800000)
            {
                int challengeTimeLocal = 0; //本地為0
                if (GameApp.Instance.MsgHandler.challengeTimeDic.Count != 0 && GameApp.Instance.MsgHandler.challengeTimeDic.ContainsKey(Main.Instance.CurrentLevel.Info.m_ID / 100))
                {
                    challengeTimeLocal = GameApp.Instance.MsgHandler.challengeTimeDic[Main.Instance.CurrentLevel.Info.m_ID / 100];
                }
                int buypvpchallenge = GameApp.Instance.SelfData.buyPvpchallenge[40000];
                int maxbuypvpchallenge = CommonData.Instance.GameSettings.GuildStagePlayturns;
                // Once the local challenge count reaches GuildStagePlayturns and the tries bought,
                // every button on the page stops here with a tip, including the prev/next buttons.
                if (challengeTimeLocal >= maxbuypvpchallenge + buypvpchallenge)
                {
                    Tip = NGUITools.AddChild(widgetCollector.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
                    Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5061087));
                    return;
                }
            }
            if (src == Button_Fetters)
            {
                Debug.Log("Fetters");
                // Hides the page without destroying it, so Show's reactivation brings it back.
                // FriendNumber must index an existing helper in contactInfoList.
                contents.SetActive(false);
                anitop.SetActive(false);
                FriendSkillPage pageInstance = manager.PushPage("FriendskillPage") as FriendSkillPage;
                pageInstance.SetUp(GameApp.Instance.SelfData.CurrentGroupID, contactInfoList[FriendNumber].CardInfo.InfoID, false);
                pageInstance.ChangeToLevelInfoPageMode();
            }
            else if (src == Btn_Prev)
            {
                // Destroy only takes effect at the end of the frame, so the rebuild waits one
                // frame to keep the old contents from overlapping the new ones.
                Main.Instance.CurrentLevel = levellist[checkLevel - 1];
                DestroyObject(contents);
                CleanPart();
                CDaemon.CallAfterOneFrame(ChangeLevel);
            }
            else if (src == Btn_Next)
            {
                Main.Instance.CurrentLevel = levellist[checkLevel + 1];
                DestroyObject(contents);
                CleanPart();
                CDaemon.CallAfterOneFrame(ChangeLevel);
            }
            else if (src == Button_1)
            {
                // Single sweep. In order: no leader in the first team slot, too little stamina
                // (offers to buy), then the type 0 camp 0, no-stamina-purchase VIP or
                // remaining-passes or type 1 cases go on to Check_Button, and anything else shows
                // the no-passes tip.
                wipeType = 0;
                if (GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][0] == string.Empty)
                {
                    ShowNoMainGereralChoose();
                }
                else if (GameApp.Instance.SelfData.Stamina < Main.Instance.CurrentLevel.StaminaCost)
                {
                    BuyStamina();
                }
                else if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 0 && Main.Instance.CurrentLevel.LevelGroupInfo.m_Camp == 0)
                {
                    Check_Button(src);
                }
                else if (CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxStaminaPurchase == 0)
                {
                    Check_Button(src);
                }
                else if (LevelPassCount > 0 || Main.Instance.CurrentLevel.LevelGroupInfo.Type == 1)
                {
                    Check_Button(src);
                }
                else
                {
                    Tip = NGUITools.AddChild(widgetCollector.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
                    Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000359));
                }
            }
            else if (src == Button_10)
            {
                // Multi sweep. It first sets Main.Instance.RaidsTimes and then applies the same
                // gates as the single sweep.
                wipeType = 1;
                if (GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][0] == string.Empty)
                {
                    ShowNoMainGereralChoose();
                }
                else
                {
                    // Levels other than type 3, type 2 and camp 1 use the smaller of tickets
                    // (capped at 10) and the runs stamina allows. Example: 12 tickets, stamina 40
                    // at cost 6 gives 10, then 6 < 10 and 6 < 12, so 6.
                    if (Main.Instance.CurrentLevel.LevelGroupInfo.Type != 3 && Main.Instance.CurrentLevel.LevelGroupInfo.m_Camp != 1 && Main.Instance.CurrentLevel.LevelGroupInfo.Type != 2)
                    {
                        if (GameApp.Instance.SelfData.ticket >= 10)
                        {
                            Main.Instance.RaidsTimes = 10;
                        }
                        else
                        {
                            Main.Instance.RaidsTimes = GameApp.Instance.SelfData.ticket;
                        }
                        if ((GameApp.Instance.SelfData.Stamina) / (Main.Instance.CurrentLevel.StaminaCost > 0 ? Main.Instance.CurrentLevel.StaminaCost : 1) < 10)
                        {
                            if ((GameApp.Instance.SelfData.Stamina) / (Main.Instance.CurrentLevel.StaminaCost > 0 ? Main.Instance.CurrentLevel.StaminaCost : 1) >= GameApp.Instance.SelfData.ticket)
                            {
                                Main.Instance.RaidsTimes = GameApp.Instance.SelfData.ticket;
                            }
                            else
                            {
                                Main.Instance.RaidsTimes = (GameApp.Instance.SelfData.Stamina) / (Main.Instance.CurrentLevel.StaminaCost > 0 ? Main.Instance.CurrentLevel.StaminaCost : 1);
                            }
                        }
                    }
                    else
                    {
                        // Limited levels take the smaller of tickets and remaining passes, then
                        // lower it to what stamina allows. Example: 5 tickets, 3 passes, stamina
                        // 12 at cost 6 gives 3, then 2.
                        int LevelPassCountAct = 0;
                        if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 2)
                        {
                            LevelPassCountAct = PlayerData.Instance.GetLevelMaxPassCount(Main.Instance.CurrentLevel.Info.m_ID) - PlayerData.Instance.dailyActivityPassCount[Main.Instance.CurrentLevel.Info.LevelGroupID];
                        }
                        else
                        {
                            LevelPassCountAct = PlayerData.Instance.GetLevelMaxPassCount(Main.Instance.CurrentLevel.Info.m_ID) - PlayerData.Instance.dailyLevelPassCount[Main.Instance.CurrentLevel.Info.m_ID];
                        }
                        if (GameApp.Instance.SelfData.ticket > LevelPassCountAct)
                        {
                            Main.Instance.RaidsTimes = LevelPassCountAct;
                        }
                        else
                        {
                            Main.Instance.RaidsTimes = GameApp.Instance.SelfData.ticket;
                        }
                        if ((GameApp.Instance.SelfData.Stamina) / (Main.Instance.CurrentLevel.StaminaCost > 0 ? Main.Instance.CurrentLevel.StaminaCost : 1) < Main.Instance.RaidsTimes)
                        {
                            Main.Instance.RaidsTimes = GameApp.Instance.SelfData.Stamina / (Main.Instance.CurrentLevel.StaminaCost > 0 ? Main.Instance.CurrentLevel.StaminaCost : 1);
                        }
                    }
                    if (GameApp.Instance.SelfData.Stamina < Main.Instance.CurrentLevel.StaminaCost)
                    {
                        BuyStamina();
                    }
                    else if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 0 && Main.Instance.CurrentLevel.LevelGroupInfo.m_Camp == 0)
                    {
                        Check_Button(src);
                    }
                    else if (CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxStaminaPurchase == 0)
                    {
                        Check_Button(src);
                    }
                    else if (LevelPassCount > 0 || Main.Instance.CurrentLevel.LevelGroupInfo.Type == 1)
                    {
                        Check_Button(src);
                    }
                    else
                    {
                        Tip = NGUITools.AddChild(widgetCollector.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
                        Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000359));
                    }
                }
            }
            else if (src == Button_Image)
            {
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_29, true);
                if (GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][0] == string.Empty)
                {
                    ShowNoMainGereralChoose();
                }
                else
                {
                    int selectGroupIndex = GameApp.Instance.SelfData.CurrentGroupID;
                    // Battle entry checks run in this order: no passes on types other than 0, 1
                    // and 4; no activity rounds on type 2; an invalid team layout; too little
                    // stamina; unmet level requirements; legend card reuse; then a confirmation
                    // for fewer than three cards or underpowered cards.
                    if (LevelPassCount < 1 && Main.Instance.CurrentLevel.LevelGroupInfo.Type != 0 && Main.Instance.CurrentLevel.LevelGroupInfo.Type != 1 && Main.Instance.CurrentLevel.LevelGroupInfo.Type != 4)
                    {
                        Tip = NGUITools.AddChild(widgetCollector.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
                        Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000359));
                    }
                    else if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 2 &&
                        (CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxActivityRound - GameApp.Instance.SelfData.dailyActivityPassCount[Main.Instance.CurrentLevel.Info.LevelGroupID]) <= 0)
                    {
                        Tip = NGUITools.AddChild(widgetCollector.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
                        Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000359));
                    }
                    else if (CheckBattleGroupMember() == false)
                    {
                        // The confirm button of this message opens the team editor through
                        // OnBtnCardGroup.
                        UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5000335), CommonData.Instance.TranslatedString(5000334), OnBtnCardGroup, CommonData.Instance.TranslatedString(5000023), null);
                    }
                    else if ((GameApp.Instance.SelfData.Stamina) < Main.Instance.CurrentLevel.StaminaCost)
                    {
                        BuyStamina();
                    }
                    else if (CommonData.Instance.LevelSetTable.Data.ContainsKey(Main.Instance.CurrentLevel.Info.m_ID) && !CheckLevelSetOk)
                    {
                        Tip = NGUITools.AddChild(widgetCollector.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
                        Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5030101));
                    }
                    else if (LegendPVEManager.Instance.isLegendPVE)
                    {
                        // In legend mode a team holding a card already used gets a notice instead
                        // of entering battle.
                        if (LegendPVEManager.Instance.isUsedCardInGroup)
                        {
                            UIMessageBox.Show(PagePanel,
                                CommonData.Instance.TranslatedString(5000031),
                                CommonData.Instance.TranslatedString(5066531), 
                                CommonData.Instance.TranslatedString(5000660),
                                () => { });
                        }
                        else
                        {
                            enterBattle();
                        }
                    }
                    else
                    {
                        // A team with fewer than three cards, or with any card below the level's
                        // difficulty, must confirm first; the confirm action calls enterBattle.
                        if (GoBattleTotle < 3)
                        {
                            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5030102), CommonData.Instance.TranslatedString(5000660), () =>
                            {
                                enterBattle();
                            }, CommonData.Instance.TranslatedString(5000661), () => { });
                        }
                        else if (isCombatUp > 0)
                        {
                            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5110018), CommonData.Instance.TranslatedString(5000660), () =>
                            {
                                enterBattle();
                            }, CommonData.Instance.TranslatedString(5000661), () => { });
                        }
                        else
                        {
                            enterBattle();
                        }
                    }
                }
            }
            else if (src == Button_BuyTime)
            {
                Check_BuyTime();
            }          
        }
    }

    /// <summary>
    /// Copies the chosen team into Main.Instance, shows the loading box and starts the battle 0.25
    /// s later through EnterBattleEvent.
    /// </summary>
    void enterBattle()
    {
        CourseManager.Instance.NextStepForSendMessage();
        Main.Instance.CurrentGroupID = GameApp.Instance.SelfData.CurrentGroupID;
        Main.Instance.CurrentGroup = GameApp.Instance.SelfData.CardGroupDataList[GameApp.Instance.SelfData.CurrentGroupID];

        Main.Instance.ShowUILoadingBox("enterBattle");
        Invoke("EnterBattleEvent", 0.25f);
    }

    /// <summary>
    /// Reply to a guild try purchase. On failure a message is shown; on success the local count
    /// under key 40000 goes up by one, which is the same key the guild challenge check in
    /// OnBtnClicked adds to the allowed tries.
    /// </summary>
    private void OnGuildLevelTimeCharged(WebMsg msg)
    {
        GuildLevelTimeCharged guildLevelTimeCharged = msg as GuildLevelTimeCharged;
        if (guildLevelTimeCharged._result == false)
        {
            UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo();
            messageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
            messageBoxInfo.infomation = CommonData.Instance.TranslatedString(5061110);
            messageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(messageBoxInfo, panel.GetComponent<UIPanel>(), new System.Action[] { null });
        }
        else
        {
            int buypvpchallenge = GameApp.Instance.SelfData.buyPvpchallenge[40000];
            int buyChallengeTimes = ++buypvpchallenge;
            GameApp.Instance.SelfData.buyPvpchallenge[40000] = buyChallengeTimes;
            Main.Instance.topFrame.Refresh();
        }
    }

    /// <summary>
    /// Message shown when the current team has an empty first slot.
    /// </summary>
    private void ShowNoMainGereralChoose()
    {
        UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo();
        messageBoxInfo.title = string.Empty;
        messageBoxInfo.infomation = CommonData.Instance.TranslatedString(5000163);
        messageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
        messageBoxInfo.infoPivot = UIWidget.Pivot.Center;
        UIMessageBox.Show(messageBoxInfo, panel.GetComponent<UIPanel>(), new System.Action[] { null });
    }

    private void EnterBattleEvent()
    {
        Main.Instance.EnterBattle();
    }

    /// <summary>
    /// A valid team has no equipment in slots 0 to 2 and no general in slots 3 and above; empty
    /// slots are skipped. Example: equipment in slot 1 returns false.
    /// </summary>
    private bool CheckBattleGroupMember()
    {
        List<Card> PlayerCards = GameApp.Instance.SelfData.CardGroupDataList[GameApp.Instance.SelfData.CurrentGroupID];
        for (int i = 0; i < PlayerCards.Count; ++i)
        {
            if (PlayerCards[i] == null) { continue; }
            if ((i < 3 && PlayerCards[i].Info.Type == CardType.Equipment) || (i >= 3 && PlayerCards[i].Info.Type == CardType.General))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Asks the top frame to offer a stamina purchase, passing Refresh as the callback for after
    /// it.
    /// </summary>
    void BuyStamina()
    {
        Main.Instance.topFrame.BuyStaminaMessage(Refresh);
    }

    /// <summary>
    /// Final gate before a ticket or gold sweep: the level must be cleared with three stars,
    /// Button_10 needs VIP of at least ContinueSoaden, and having no tickets either blocks the
    /// sweep or offers to pay gold, depending on VIP and button.
    /// </summary>
    private void Check_Button(GameObject src)
    {
        if (GameApp.Instance.SelfData.IsLevelClear(Main.Instance.CurrentLevel.Info.m_ID) == false)
        {
            UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo();
            messageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
            messageBoxInfo.infomation = CommonData.Instance.TranslatedString(5000354);
            messageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(messageBoxInfo, panel.GetComponent<UIPanel>(), new System.Action[] { null });
        }
        else if (PlayerData.Instance.GetLevelStar(Main.Instance.CurrentLevel.Info.m_ID) < 3)
        {
            UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo();
            messageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
            messageBoxInfo.infomation = MainUIGeneral.FormatString(5000353);
            messageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(messageBoxInfo, panel.GetComponent<UIPanel>(), new System.Action[] { null });
        }
        else if (GameApp.Instance.SelfData.vipLevel < CommonData.Instance.GameSettings.ContinueSoaden && src == Button_10)
        {
            // The multi sweep is refused below VIP ContinueSoaden.
            Tip = NGUITools.AddChild(widgetCollector.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
            Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000351));
        }
        else if (src == Button_1 && GameApp.Instance.SelfData.ticket <= 0 && GameApp.Instance.SelfData.vipLevel < CommonData.Instance.GameSettings.GoldenSoaden)
        {
            // With no tickets and VIP below GoldenSoaden the single sweep is refused; at or above
            // it, the branch below offers to pay gold.
            Tip = NGUITools.AddChild(widgetCollector.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
            Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000352));
        }
        else if (src == Button_1 && GameApp.Instance.SelfData.ticket == 0)
        {
            // Gold offer for one run, priced at WipeoutCost × 1; confirming sets WipeOutTimes and
            // calls GoldWipeOut.
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), string.Format(MainUIGeneral.FormatString(5000365), CommonData.Instance.GameSettings.WipeoutCost * 1, 1),
            CommonData.Instance.TranslatedString(5000660), () => { WipeOutTimes = 1; GoldWipeOut(); }, CommonData.Instance.TranslatedString(5000661), () => {  });
        }
        else if (src == Button_10 && GameApp.Instance.SelfData.ticket == 0)
        {
            // Gold offer for several runs: 10 on type 0 camp 0, otherwise the level maximum
            // lowered to the remaining passes. Example: maximum 3 with 1 used gives 2 runs at 2 ×
            // WipeoutCost.
            if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 0 && Main.Instance.CurrentLevel.LevelGroupInfo.m_Camp == 0)
            {
                WipeOutTimes = 10;
            }
            else
            {
                int LevelPassCount = 0;
                if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 2)
                {
                    LevelPassCount = PlayerData.Instance.GetLevelMaxPassCount(Main.Instance.CurrentLevel.Info.m_ID) - PlayerData.Instance.dailyActivityPassCount[Main.Instance.CurrentLevel.Info.LevelGroupID];
                }
                else
                {
                    LevelPassCount = PlayerData.Instance.GetLevelMaxPassCount(Main.Instance.CurrentLevel.Info.m_ID) - PlayerData.Instance.dailyLevelPassCount[Main.Instance.CurrentLevel.Info.m_ID];
                }
                WipeOutTimes = PlayerData.Instance.GetLevelMaxPassCount(Main.Instance.CurrentLevel.Info.m_ID);
                if (WipeOutTimes > LevelPassCount)
                {
                    WipeOutTimes = LevelPassCount;
                }
            }
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), string.Format(MainUIGeneral.FormatString(5000365), CommonData.Instance.GameSettings.WipeoutCost * WipeOutTimes, WipeOutTimes),
            CommonData.Instance.TranslatedString(5000660), () => { GoldWipeOut(); }, CommonData.Instance.TranslatedString(5000661), () => {  });
        }
        else if (src == Button_10 && GameApp.Instance.SelfData.ticket < Main.Instance.RaidsTimes || (GameApp.Instance.SelfData.ticket == 0))
        {
            // && binds tighter than ||, so this branch is taken when Button_10 has fewer tickets
            // than Main.Instance.RaidsTimes, or when tickets are 0 for either button.
            Tip = NGUITools.AddChild(widgetCollector.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
            Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000352));
        }
        else
        {
            // The ticket sweep runs 1 time for Button_1 or Main.Instance.RaidsTimes times for
            // Button_10, starting 0.1 s later through WipeOut.
            if (src == Button_1)
            {
                WipeOutTimes = 1;
            }
            else if (src == Button_10)
            {
                WipeOutTimes = Main.Instance.RaidsTimes;
            }
            WipeOut();
        }
    }

    /// <summary>
    /// Offers to buy more tries for the level. Type 2 counts purchases per group against VIP
    /// ActPlaymore; type 3 and camp 1 count today's resets against maxLevelReset or
    /// maxHardLevelReset. Example: 1 bought of 3 gives "1/3" with 2 left.
    /// </summary>
    private void Check_BuyTime()
    {
        string wipeoutText = string.Empty;
        int wipeouts = 0;
        if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 2)
        {
            int buypvpPlayturns = PlayerData.Instance.buyPvpchallenge[Main.Instance.CurrentLevel.Info.LevelGroupID];
            int maxbuypvpPlayturns = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].ActPlaymore;
            wipeoutText = buypvpPlayturns + "/" + maxbuypvpPlayturns;
            wipeouts = maxbuypvpPlayturns - buypvpPlayturns;
        }
        else if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 3)
        {
            wipeoutText = PlayerData.Instance.dailyLevelResetCount[Main.Instance.CurrentLevel.Info.m_ID].ToString() + "/" + CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxLevelReset.ToString();
            wipeouts = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxLevelReset - PlayerData.Instance.dailyLevelResetCount[Main.Instance.CurrentLevel.Info.m_ID];
        }
        else if (Main.Instance.CurrentLevel.LevelGroupInfo.m_Camp == 1)
        {
            wipeoutText = PlayerData.Instance.dailyLevelResetCount[Main.Instance.CurrentLevel.Info.m_ID].ToString() + "/" + CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxHardLevelReset.ToString();
            wipeouts = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxHardLevelReset - PlayerData.Instance.dailyLevelResetCount[Main.Instance.CurrentLevel.Info.m_ID];
        }
        // Next VIP tier; a null entry means there is no higher tier to suggest.
        VipEntry vip = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];
        if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 2)
        {
            // Type 2 at its limit shows a tip when there is no higher tier and otherwise offers
            // gold purchase; below the limit it shows a price from the 100013 table, indexed by
            // purchases made + 1.
            if (PlayerData.Instance.buyPvpchallenge[Main.Instance.CurrentLevel.Info.LevelGroupID] >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].ActPlaymore)
            {
                if (CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1] == null)
                {
                    Tip = NGUITools.AddChild(base.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
                    Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000368));
                }
                else
                {
                    UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(5000361), CommonData.Instance.TranslatedString(5000660), () => { Main.Instance.topFrame.BuyGoldMessage(); }, CommonData.Instance.TranslatedString(5000661), () => {  });
                }
            }
            else
            {
                UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),
               string.Format(MainUIGeneral.FormatString(5000360), CommonData.Instance.MoreNumTable.GetMoreNumData(100013)[Game.PlayerData.Instance.buyPvpchallenge[Main.Instance.CurrentLevel.Info.LevelGroupID] + 1], wipeoutText),
               CommonData.Instance.TranslatedString(5000660), () => { BuyTime(); }, CommonData.Instance.TranslatedString(5000661), () => {  });
            }
        }
        else if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 3 && wipeouts > 0)
        {
            // Type 3 or camp 1 with resets left shows a price from the 100012 table, indexed by
            // today's resets + 1; with none left it offers the VIP page, or a tip when there is no
            // higher tier.
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031),
                string.Format(MainUIGeneral.FormatString(5000360), CommonData.Instance.MoreNumTable.GetMoreNumData(100012)[PlayerData.Instance.dailyLevelResetCount[Main.Instance.CurrentLevel.Info.m_ID] + 1], wipeoutText),
                CommonData.Instance.TranslatedString(5000660), () => { BuyTime(); }, CommonData.Instance.TranslatedString(5000661), () => {  });
        }
        else if (Main.Instance.CurrentLevel.LevelGroupInfo.m_Camp == 1 && wipeouts > 0)
        {
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), 
                string.Format(MainUIGeneral.FormatString(5000360), CommonData.Instance.MoreNumTable.GetMoreNumData(100012)[Game.PlayerData.Instance.dailyLevelResetCount[Main.Instance.CurrentLevel.Info.m_ID] + 1], wipeoutText),
                CommonData.Instance.TranslatedString(5000660), () => { BuyTime(); }, CommonData.Instance.TranslatedString(5000661), () => {  });
        }
        else if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 2 && wipeouts == 0)
        {
            if (vip == null)
            {
                Tip = NGUITools.AddChild(widgetCollector.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
                Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000368));
            }
            else
            {
                UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(5000361), CommonData.Instance.TranslatedString(8000023), () => { GoToVIPPage(); }, CommonData.Instance.TranslatedString(5000661), () => { });
            }
        }
        else if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 3 && wipeouts == 0)
        {
            if (vip == null)
            {
                Tip = NGUITools.AddChild(widgetCollector.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
                Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000368));
            }
            else
            {
                UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(5000361), CommonData.Instance.TranslatedString(8000023), () => { GoToVIPPage(); }, CommonData.Instance.TranslatedString(5000661), () => {  });
            }
        }
        else if (Main.Instance.CurrentLevel.LevelGroupInfo.m_Camp == 1 && wipeouts == 0)
        {
            if (vip == null)
            {
                Tip = NGUITools.AddChild(widgetCollector.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
                Tip.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000368));
            }
            else
            {
                UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(5000361), CommonData.Instance.TranslatedString(8000023), () => { GoToVIPPage(); }, CommonData.Instance.TranslatedString(5000661), () => {  });
            }
        }
    }

    /// <summary>
    /// Buys one more try after checking gold. Type 2 asks the server for an extra activity round,
    /// and other types buy a ResetLevel product for the current level; both refresh the page on
    /// success.
    /// </summary>
    private void BuyTime()
    {
        MessageHandler msgHandle = GameApp.Instance.MsgHandler;

        if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 2 && GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(100013)[Game.PlayerData.Instance.buyPvpchallenge[Main.Instance.CurrentLevel.Info.LevelGroupID] + 1])
        {
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), () => { CoinBuy(); }, CommonData.Instance.TranslatedString(5000661), () => {  });
        }
        else if (GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(100012)[PlayerData.Instance.dailyLevelResetCount[Main.Instance.CurrentLevel.Info.m_ID] + 1])
        {
            // This gold check runs for every level that gets past the first one, type 2 included,
            // and uses the 100012 price at today's reset count + 1.
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), () => { CoinBuy(); }, CommonData.Instance.TranslatedString(5000661), () => {  });
        }
        else
        {
            if (Main.Instance.CurrentLevel.LevelGroupInfo.Type == 2)
            {

                // The server's reply arrives in this callback; ErrorCode 0 refreshes the top frame
                // and this page, and anything else shows a failure box.
                GameApp.Instance.MsgHandler.GetActPlaymore(Main.Instance.CurrentLevel.Info.LevelGroupID, (WebMsg msg) =>
                {
                    GetActPlaymoreMsg m = msg as GetActPlaymoreMsg;
                    if (m.ErrorCode == 0)
                    {
                        Main.Instance.topFrame.Refresh();
                        int maxactivityround = 0;
                        maxactivityround = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxActivityRound;
                        int roundsLeft = maxactivityround - GameApp.Instance.SelfData.dailyActivityPassCount[Main.Instance.CurrentLevel.Info.LevelGroupID];
                        Refresh();
                    }
                    else
                    {
                        UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo();
                        messageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
                        messageBoxInfo.infomation = MainUIGeneral.FormatString(5001121);
                        messageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
                        UIMessageBox.Show(messageBoxInfo, PagePanel, new System.Action[] { null });
                    }
                });
            }
            else
            {
                // The purchase listener is assigned before the request is sent. NotEnoughtCoin
                // with ErrorCode 0 shows nothing here; other failures show a message box.
                msgHandle.Listener.OnPurchaseProduct = (WebMsg webMsg) =>
                    {
                        PurchaseProductMsg msg = (PurchaseProductMsg)webMsg;
                        if (msg.ErrorCode == 0)
                        {
                            if (msg.m_Result == PurchaseProductResult.OK)
                            {
                                MessageHandler msgHandler = GameApp.Instance.MsgHandler;
                                msgHandler.sendResponse(true);
                                topframe.Refresh();
                                Refresh();
                            }
                            else if (msg.m_Result != PurchaseProductResult.NotEnoughtCoin)
                            {
                                UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo();
                                messageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
                                messageBoxInfo.infomation = MainUIGeneral.FormatString(5001121);
                                messageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
                                UIMessageBox.Show(messageBoxInfo, PagePanel, new System.Action[] { null });
                            }
                        }
                        else
                        {
                            UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo();
                            messageBoxInfo.title = CommonData.Instance.TranslatedString(5000031);
                            messageBoxInfo.infomation = MainUIGeneral.FormatString(5001121);
                            messageBoxInfo.okString = CommonData.Instance.TranslatedString(5000014);
                            UIMessageBox.Show(messageBoxInfo, PagePanel, new System.Action[] { null });
                        }
                    };
                msgHandle.PurchaseProduct(ProductType.ResetLevel, Main.Instance.CurrentLevel.Info.m_ID);
            }
        }
    }

    /// <summary>
    /// GoToVIPPage and CoinBuy run the exit animation and open the store 0.1 s later.
    /// </summary>
    private void GoToVIPPage()
    {
        LeavePage();
        Invoke("GoToVIP", 0.1f);
    }

    private void CoinBuy()
    {
        LeavePage();
        Invoke("GoToBuyCoin", 0.1f);
    }

    private void WipeOut()
    {
        Invoke("GoToWipeOut", 0.1f);
    }

    /// <summary>
    /// Gold sweep check: stamina must cover StaminaCost × WipeOutTimes and gold must cover
    /// WipeOutTimes × WipeoutCost. Example: 2 runs at cost 6 need 12 stamina.
    /// </summary>
    private void GoldWipeOut()
    {
        NormalShop normalShop = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyStamina);
        int quantity = Game.PlayerData.Instance.dailyPurchaseCount[normalShop.ID];
        int MaxCount = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxStaminaPurchase;
        int BuyAmount = normalShop.Amount;
        int ConsumeCoin = 0;
        if (CommonData.Instance.MoreNumTable.GetMoreNumData(normalShop.Price) != null)
        {
            ConsumeCoin = CommonData.Instance.MoreNumTable.GetMoreNumData(normalShop.Price)[quantity + 1];
        }
        if (GameApp.Instance.SelfData.Stamina < Main.Instance.CurrentLevel.StaminaCost * WipeOutTimes)
        {
            BuyStamina();
        }
        else if (GameApp.Instance.SelfData.GoldCoin < WipeOutTimes * CommonData.Instance.GameSettings.WipeoutCost)
        {
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), () => { CoinBuy(); }, CommonData.Instance.TranslatedString(5000661), () => {  });
        }
        else
        {
            Invoke("GoldGoToWipeOut", 0.1f);
        }
    }

    private void Start()
    {

    }

    /// <summary>
    /// Shows the ticket count each frame while contents exists, capped at 999 for display.
    /// </summary>
    private void Update()
    {
        if (contents != null)
        {
            int shownTickets = 0;

            if (GameApp.Instance.SelfData.ticket >= 999)
                shownTickets = 999;
            else
                shownTickets = GameApp.Instance.SelfData.ticket;

            Totle.text = shownTickets.ToString();
        }
    }

    /// <summary>
    /// Tears down the built content while keeping panel, so a later Show can rebuild inside it. The
    /// refresh hook is cleared first so the top frame stops calling into destroyed widgets.
    /// </summary>
    private void FakeHiding()
    {
        topframe.OnRefresh = null;
        if (GroupBntsObj != null)
        {
            GroupBntsObj.Clear();
            GroupBntsObj = null;
        }
        if (anitop != null)
        {
            // anitop keeps its reference; Unity's overloaded == makes the destroyed object compare
            // equal to null, which is how SetupAniTop and Show detect it.
            DestroyObject(anitop);
        }
        if (contents != null)
        {
            DestroyObject(contents);
        }
        CleanPart();
    }

    /// <summary>
    /// Clearing contents lets SetupUIWidgets build again; clearing widgetCollector makes the
    /// GameObject widget getters return null.
    /// </summary>
    private void CleanPart()
    {
        contents = null;
        widgetCollector = null;
    }

    /// <summary>
    /// Full reset used by Hide and OnDestroy; panel is also cleared so the next SetupUIWidgets
    /// creates a new one.
    /// </summary>
    private void CleanUp()
    {
        CleanPart();
        panel = null;
    }

    /// <summary>
    /// Removes all four data-provider components and adds the one for the group type: Battle for 0,
    /// 1 and 3, Activity for 2, Guild for 4, Legend for 7. Any other type gets none.
    /// </summary>
    void SetPageDataProvider(int LevelGroupType)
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
        if (LevelGroupType == 0)
        {
            gameObject.AddComponent<BattlePageDataProvider>();
        }
        else if (LevelGroupType == 1)
        {
            gameObject.AddComponent<BattlePageDataProvider>();
        }
        else if (LevelGroupType == 2)
        {
            gameObject.AddComponent<ActivityPageDataProvider>();
        }
        else if (LevelGroupType == 3)
        {
            gameObject.AddComponent<BattlePageDataProvider>();
        }
        else if (LevelGroupType == 4)
        {
            gameObject.AddComponent<GuildPageDataProvider>();
        }
        else if (LevelGroupType == 7)
        {
            gameObject.AddComponent<LegendPageDataProvider>();
        }
    }

    /// <summary>
    /// Clears the top frame's hook and the references, then passes this object to
    /// MRelease.ClearAllObjectPoint.
    /// </summary>
    private void OnDestroy()
    {
        topframe.OnRefresh = null;
        CleanUp();

        MRelease.ClearAllObjectPoint(this);
    }
}
