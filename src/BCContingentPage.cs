/*
 * Builds and drives the team-formation page. It takes the active group from Pvp.MoneyGroupId,
 * fills up to three card slots (TeamCards plus the ID strings in SelfData.CardGroupList) and hands
 * them to a BCModelLoad that shows the models. The layout comes from a prefab whose
 * WidgetsCollector entries are read by fixed index. ShowMartial then builds a horizontal list of
 * selectable cards from GetSurpassSelectorList, ordered by the mode in SortType. Every button goes
 * to OnBtnClicked, which switches groups, opens stat panels, re-sorts the list or runs AutoFormat
 * to pick the strongest generals. FakeHiding destroys the built content, so the next Show or
 * BackShow rebuilds it; when the page below this one on manager.spritePage is the PVP rank battle
 * page, group buttons are hidden and models load in PVP mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Game;

/// <summary>
/// Derives from UIPageManager.UIPage, so the page manager drives it through Initialize, Show,
/// BackShow and Hide. It is also used as a component: SetupMain points StartBtn at this.gameObject,
/// and ShowMartial hands each scroll button the BCContingentPage found on that object.
/// </summary>
public class BCContingentPage : UIPageManager.UIPage
{
    #region window param
    #region windows
    #region common
    private UIButton groupUIBtn_1, groupUIBtn_2, groupUIBtn_3, groupUIBtn_4, groupUIBtn_5;
    /// <summary>
    /// Labels for the sort button, indexed by SortType 0 to 4 in this order. They are translated
    /// once, when the instance is created, because they are set in a field initializer.
    /// </summary>
    private string[] sortLabelID = new string[] {
        CommonData.Instance.TranslatedString(5000178), 		//等级排序
        CommonData.Instance.TranslatedString(5000961), 		//星级排序
        CommonData.Instance.TranslatedString(5000960), 		//品质排序
        CommonData.Instance.TranslatedString(5000958), 		//战力排序
        CommonData.Instance.TranslatedString(5000962) 		//类型排序
    };
    /// <summary>
    /// Gates for group buttons 2 to 5. While a flag is false, pressing that button shows a
    /// TeamGroupTip with a translated message instead of switching to the group. Group button 1 has
    /// no such gate and always switches.
    /// </summary>
    private bool isOpenGroup_2 = false;
    private bool isOpenGroup_3 = false;
    private bool isOpenGroup_4 = false;
    private bool isOpenGroup_5 = false;
    #endregion
    //左
    #region left
    //信息屏
    public bool isInfoOpen = false;
    private bool isDestory = false;
    #endregion
    //右
    #region right
    private bool isExpansion = false;
    /// <summary>
    /// When true, an auto-format button also slides AutoContent back down to local y -300 after
    /// formatting; it starts false.
    /// </summary>
    private bool isAuto = false;
    /// <summary>
    /// Label under AutoBtn. SetInfo replaces whatever was assigned here with the label found among
    /// AutoBtn's children, and the one-argument AutoFormat rewrites its text with TypeID[type].
    /// </summary>
    public UILabel AutoGroupLabel;
    #endregion
    //中
    #region center

    #endregion
    // 下部tip
    #endregion
    #endregion

    #region 资源 
    public GameObject CardButton;
    public Card UseCard;
    public GameObject FetterItem;
    /// <summary>
    /// Root of this page under the manager's panel. SetupUIWidgets creates it once with a UIPanel
    /// at depth 5, and PagePanel reads it. FakeHiding keeps it, so a rebuild reuses it; CleanUp on
    /// Hide drops the reference.
    /// </summary>
    private GameObject panel;
    /// <summary>
    /// Child of panel that holds the widget prefab and the BCModelLoad component. A non-null value
    /// is how SetupUIWidgets knows the page is already built. FakeHiding destroys it and CleanPart
    /// nulls it.
    /// </summary>
    private GameObject contents;
    //top
    private GameObject anitop;
    #endregion
    /// <summary>
    /// The most recent TeamGroupTip instance. DestoryTipImmediately removes it before group buttons
    /// 2 to 5 act, so at most one tip from this page is alive at a time.
    /// </summary>
    private GameObject Tip;
    /// <summary>
    /// Set in Initialize. Used for navigation, and for spritePage, whose entry just below the top
    /// decides whether the page runs in rank-battle mode.
    /// </summary>
    private UIPageManager manager;
    //Widget collector
    private WidgetsCollector widgetCollector;
    #region 战斗界面
    /// <summary>
    /// Generals that can rank up now, found by ChooseRankUpCard during a course step and sorted by
    /// rank-up charge. Only the first entry is used, to pin it near the front of CallList.
    /// </summary>
    private List<Card> CanRankUpCards;
    /// <summary>
    /// Generals whose fragments already cover the next star, found by ChooseSurpassCard during a
    /// course step and sorted by star. Only the first entry is pinned near the front of CallList.
    /// </summary>
    private List<Card> CanSurpassCards;
    /// <summary>
    /// Owned non-fragment cards from the selector list, rebuilt and sorted by SortType in both
    /// ShowMartial and GetGeneralList.
    /// </summary>
    private List<Card> GeneralList;
    /// <summary>
    /// Final scroll order built by ShowMartial: fragments that already have enough pieces to
    /// summon, then GeneralList, then the remaining fragments. CallList[i] is displayed on
    /// martialList[i].
    /// </summary>
    private List<Card> CallList;
    /// <summary>
    /// Fragments short of their summon requirement, ordered by Fragmant so the ones closest to
    /// completion come first.
    /// </summary>
    private List<Card> FragmentList;
    #endregion
    private List<GameObject> FetterList;
    /// <summary>
    /// The five group buttons in order. StartTeamSprite and CheckTeamSprite walk it to reset their
    /// enabled state.
    /// </summary>
    private List<GameObject> UIButtonList;
    /// <summary>
    /// Scroll buttons created by ScrollPanel.init, one per selector-list card. They are reused
    /// while LoadCardObj is true, read by the index AutoFormat overload, and nulled by FakeHiding.
    /// </summary>
    private List<GameObject> martialList;
    /// <summary>
    /// The three stat panels, one per team slot, in slot order. LabelObj holds their labels at the
    /// same indices, so index i in both refers to slot i of modelload.
    /// </summary>
    private List<GameObject> InfoObj;
    private List<UILabel> LabelObj;
    /// <summary>
    /// Guards the one-time creation of martialList and of the CardSortFragment and MartialOverview
    /// entries in ShowMartial. FakeHiding resets it so the next build creates the buttons again.
    /// </summary>
    private bool LoadCardObj = false;
    /// <summary>
    /// Scratch reference to the BCDragRoleBtn being configured in ShowMartial's binding loop; only
    /// the last one configured remains.
    /// </summary>
    private BCDragRoleBtn roleBtn;
    //Param
    public BCModelLoad modelload;
    /// <summary>
    /// Also the index into sortLabelID, so it must stay within 0 to 4. Any other value leaves
    /// GeneralList in selector order and makes the label lookup throw.
    /// </summary>
    int SortType;//0. 等级 1. 星级 2. 品质 3. 战力 4. 类型
    /// <summary>
    /// Cards grouped by the MaxTimes value in the SurpassData of their general; fragments are filed
    /// under the general they convert to. Filled only when the scroll buttons are first created,
    /// and not cleared by FakeHiding.
    /// </summary>
    public Dictionary<int, List<Card>> MartialOverview = new Dictionary<int, List<Card>>();
    /// <summary>
    /// Materials the current card's first rank-up recipe needs, rebuilt per card by
    /// ChooseRankUpCard. The three lists hold plain card IDs, IDs expanded from extra materials
    /// (tear list) and IDs expanded from extra materials whose m_Dismantle is 0.
    /// </summary>
    private List<int> CourseNeedCardList;
    private List<int> CourseNeedCardTearList;
    private List<int> CourseNeedDismantleList;
    /// <summary>
    /// Pools that ChooseRankUpCard copies and consumes while matching those needs. A null field
    /// counts as an empty pool, and FakeHiding sets all three to null.
    /// </summary>
    private List<int> leastRankUpCard;
    private List<int> leastRankUpTearCard;
    private List<int> leastDismantleCard;
    /// <summary>
    /// Maps a card InfoID to its first position in GetSurpassSelectorList, recorded during the
    /// first ShowMartial. HaveGeneralSort, TypeGeneralSort and Fragmant use it as the final
    /// tie-break and throw KeyNotFoundException for an InfoID that was never recorded.
    /// </summary>
    public Dictionary<int, int> CardSortFragment = new Dictionary<int, int>();
    /// <summary>
    /// The three cards placed in the group, kept in step with the ID strings of
    /// SelfData.CardGroupList[TargetGroupID] by Show, BackShow and AutoFormat. ExpeditionStart
    /// writes them back through ChangeGroupMember.
    /// </summary>
    public Card[] TeamCards = new Card[3];
    public bool isPopPage = false;
    /// <summary>
    /// Page key; SetupBtn and SetupBtnTeam also pass it to MainUIGeneral.AddCourseButton as the
    /// page name.
    /// </summary>
    public override string Name
    {
        get
        {
            return "BCContingentPage";
        }
    }

    /// <summary>
    /// Static, so it is shared by every instance and survives between visits. Show overwrites it
    /// with Pvp.MoneyGroupId, and most reads and writes of group data on this page index by it.
    /// </summary>
    public static int TargetGroupID = 0;

    /// <summary>
    /// For each group, a list of card ID strings. Slots 0 to 2 hold generals and 3 to 6 equipment,
    /// as ChangeGroupMember lays them out; an empty string marks a free slot.
    /// </summary>
    public List<List<string>> CardGroupsID
    {
        get
        {
            return GameApp.Instance.SelfData.CardGroupList;
        }
    }

    /// <summary>
    /// Number of general slots; ChangeGroupMember puts generals at indices 0 to MaxGeneral - 1.
    /// </summary>
    public int MaxGeneral
    {
        get
        {
            return 3;
        }
    }

    public int MaxEquipment
    {
        get
        {
            return 4;
        }
    }

    /// <summary>
    /// 3 + 4 = 7, the number of ID slots ChangeGroupMember expects in each group's list.
    /// </summary>
    public int MaxSelect
    {
        get
        {
            return MaxGeneral + MaxEquipment;
        }
    }

   

    /// <summary>
    /// Source of candidates for both AutoFormat overloads; it calls MainUIGeneral.GetCardAlbumList
    /// on every access.
    /// </summary>
    private List<Card> AllCardList
    {
        get
        {
            return MainUIGeneral.GetCardAlbumList();
        }
    }

    /// <summary>
    /// Alias of the static TargetGroupID. The one-argument AutoFormat writes through it, and both
    /// overloads use it to place their type in GroupTeamID.
    /// </summary>
    public int CurrentGroup
    {
        get
        {
            return TargetGroupID;
        }
    }

    #region Method
    /// <summary>
    /// Six characters stored in PlayerPrefs per account, one per group index 0 to 5, each holding
    /// the last auto-format type chosen for that group. The default is six zeros. AutoFormat reads
    /// GroupTeamID[i] for i below 6, so a stored value shorter than six characters would throw
    /// IndexOutOfRangeException.
    /// </summary>
    public static string GroupTeamID
    {
        get
        {
            return PlayerPrefs.GetString(string.Format("{0}_GroupTeamID", GameApp.Instance.SelfData.AccountID), "000000");
        }

        set
        {
            // Writes only when LoginPage.portalAccountId is non-zero. Otherwise the assignment is
            // dropped, and the getter keeps returning the old or default value.
            if(LoginPage.portalAccountId !=0)
            PlayerPrefs.SetString(string.Format("{0}_GroupTeamID", GameApp.Instance.SelfData.AccountID), value);
        }
    }
    #endregion

    #region UIPage Interface

    /// <summary>
    /// Entry point when the page is pushed. It prepares the shared top frame and cameras, takes the
    /// group from Pvp.MoneyGroupId, removes members whose rank-battle state is 1, fills the group
    /// if it ended up empty, and then builds or refreshes the widgets.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.topFrame.PushTopObj();
        Main.Instance.isLongPress = true;
        Main.Instance.topFrame.modelCamera.enabled = true;
        Main.Instance.topFrame.infomodelcamera.enabled = false;

        TargetGroupID = Pvp.MoneyGroupId;
        // Frees a slot whose card has PvpRankBattle.DicMemberState state 1 by blanking both its ID
        // string and its TeamCards entry. Null slots and cards absent from the dictionary are left
        // in place.
        for (int i = 0; i < 3; i++)
        {
            if (GameApp.Instance.SelfData.CardGroupDataList[BCContingentPage.TargetGroupID][i] != null)
            {
                if (PvpRankBattle.DicMemberState.ContainsKey(GameApp.Instance.SelfData.CardGroupDataList[BCContingentPage.TargetGroupID][i].ID))
                {
                    if (PvpRankBattle.DicMemberState[GameApp.Instance.SelfData.CardGroupDataList[BCContingentPage.TargetGroupID][i].ID].State == 1)
                    {
                        GameApp.Instance.SelfData.CardGroupList[BCContingentPage.TargetGroupID][i] = string.Empty;
                        TeamCards[i] = null;
                    }
                }
            }
        }

        // Only the three ID strings are checked. When all are empty the group is filled below;
        // otherwise TeamCards mirrors the Card objects in CardGroupDataList.
        bool FakeCards = false;
        if (GameApp.Instance.SelfData.CardGroupList[BCContingentPage.TargetGroupID][0] == string.Empty &&
            GameApp.Instance.SelfData.CardGroupList[BCContingentPage.TargetGroupID][1] == string.Empty &&
            GameApp.Instance.SelfData.CardGroupList[BCContingentPage.TargetGroupID][2] == string.Empty)
        {
            FakeCards = true;
        }
        else
        {
            TeamCards[0] = GameApp.Instance.SelfData.CardGroupDataList[BCContingentPage.TargetGroupID][0];
            TeamCards[1] = GameApp.Instance.SelfData.CardGroupDataList[BCContingentPage.TargetGroupID][1];
            TeamCards[2] = GameApp.Instance.SelfData.CardGroupDataList[BCContingentPage.TargetGroupID][2];
        }
        if (FakeCards == true)
        {
            TeamCards[0] = null;
            TeamCards[1] = null;
            TeamCards[2] = null;
            // Walks the selector list ordered by LevelGeneralSort (state-1 cards sink to the end,
            // then higher level, quality and star first) and takes the first three cards whose
            // state is not 1. Example: in sorted order B (no entry), C (state 0), D (no entry)
            // fill slots 0, 1 and 2. With fewer than three usable cards, the remaining slots stay
            // empty.
            int i = 0;
            List<Card> CardList = this.GetSurpassSelectorList();
            CardList.Sort((Card x, Card y) =>
            {
                return this.LevelGeneralSort(x, y);
            });
            foreach (Card AlbumCard in CardList)
            {

                if (PvpRankBattle.DicMemberState.ContainsKey(AlbumCard.ID))
                {
                    if (PvpRankBattle.DicMemberState[AlbumCard.ID].State != 1)
                    {
                        GameApp.Instance.SelfData.CardGroupList[BCContingentPage.TargetGroupID][i] = AlbumCard.ID;
                        TeamCards[i] = AlbumCard;
                        i++;
                    }
                }
                else
                {
                    GameApp.Instance.SelfData.CardGroupList[BCContingentPage.TargetGroupID][i] = AlbumCard.ID;
                    TeamCards[i] = AlbumCard;
                    i++;
                }

                // Stops at three, so i never indexes past TeamCards or the first three ID slots of
                // the group.
                if (i >= 3)
                    break;
            }
        }
        // Builds the page on the first visit or after FakeHiding. If contents survived, only the
        // power text is refreshed.
        SetupUIWidgets(p.PagePanel.gameObject);
    }

    /// <summary>
    /// Entry point when a page pushed on top is popped. Unlike Show, it keeps TargetGroupID and
    /// skips the member-state filter: it copies the group's three Card objects into TeamCards and
    /// rebuilds.
    /// </summary>
    public override void BackShow(UIPageManager.UIPage p)
    {
        Main.Instance.topFrame.PushTopObj();
        Main.Instance.isLongPress = true;
        Main.Instance.topFrame.modelCamera.enabled = true;
        Main.Instance.topFrame.infomodelcamera.enabled = false;
        // CardGroupDataList must hold at least three entries for the group; a null entry becomes
        // an empty TeamCards slot.
        List<Card> cardList = GameApp.Instance.SelfData.CardGroupDataList[BCContingentPage.TargetGroupID];
        for (int i = 0; i < 3; i++)
        {
            TeamCards[i] = cardList[i];
        }
       SetupUIWidgets(p.PagePanel.gameObject);
    }
    /// <summary>
    /// Attaches BCModelLoad to contents, lets it build the group models in PVP or normal mode, and
    /// wires its three callbacks back into this page. Does nothing while contents is null.
    /// </summary>
    void AddModelLoad()
    {
        if (contents != null)
        {
            if (modelload == null)
			    modelload = contents.AddComponent<BCModelLoad>();
            // manager.spritePage needs at least two entries here. Only an exact text match of the
            // entry just below the top selects PVP mode; every other predecessor loads the models
            // in normal mode.
            if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
            {
                Debug.Log("add pvp GroupCards");
                modelload.GroupCards(true);
            }
            else
            {
                modelload.GroupCards(false);
            }
            // BCModelLoad invokes these: one routes to the card info page, one to the fetter
            // refresh and one to the power label.
            modelload.OnContingentInfo = GoToInfoPage;
            modelload.OnContingentFetter = SetupFettersScrollPanel;
            modelload.OnContingentChangeCombat = ChangeCombat;
        }
    }

    /// <summary>
    /// Recomputes the group's power through FightingFormula.CardGroupPower(TargetGroupID) and
    /// writes it into Combat, with the same translated prefix and format used everywhere else on
    /// the page.
    /// </summary>
    void ChangeCombat()
    {
        Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
            FightingFormula.CardGroupPower(TargetGroupID));
    }

    /// <summary>
    /// Switches to the info camera and pushes UICardInfoPage with the sorted general list for
    /// browsing. It then tears this page's content down with FakeHiding; BackShow rebuilds it when
    /// the info page is popped.
    /// </summary>
    void GoToInfoPage(Card card)
    {
        Main.Instance.topFrame.modelCamera.enabled = false;
        Main.Instance.topFrame.infomodelcamera.enabled = true;

        UICardInfoPage page = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;

        page.SetCardList(GetGeneralList());
        // For a fragment, the info page shows the default card that
        // SurpassDataTable.FragmentToCard maps it to.
        if (card.Info.Type == CardType.Fragment)
        {
            card = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.Info.ID), false);
        }
        page.DisplayCardInfo(card, true, true, null);
        FakeHiding();
    }

    /// <summary>
    /// Leaving the page: clears the flags, destroys the built content and drops the panel
    /// reference, so the next Show goes through the creation branch of SetupUIWidgets.
    /// </summary>
    public override void Hide()
    {
        Main.Instance.isLongPress = false;
        isInfoOpen = false;
        isPopPage = false;
        FakeHiding();
        CleanUp();
    }

    /// <summary>
    /// Reads the UIPanel from panel on every call. panel must exist: after CleanUp sets it to null,
    /// this getter throws.
    /// </summary>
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

    /// <summary>
    /// Converts the screen size into NGUI virtual units using the root's active height. Example:
    /// activeHeight 540 on a 1920 by 1080 screen gives ratio 0.5, so the result is (960, 540). The
    /// object named "UI Root (2D)" must exist in the scene.
    /// </summary>
    public Vector2 GetGameeScreenSize()
    {
        UIRoot root = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();

        float screenRatio = (float)root.activeHeight / Screen.height;
        Vector2 size = new Vector2(Mathf.Ceil(Screen.width * screenRatio), Mathf.Ceil(Screen.height * screenRatio));

        return size;
    }
    #endregion

    #region widgets
    #region 窗口
    #region 上
    /// <summary>
    /// Widget accessors read WidgetsCollector.collects by fixed index, so indices 0 to 40 must
    /// match the element order of the BCContingentPageContent prefab. The GameObject accessors
    /// return null while widgetCollector is missing, through Unity's Object truth test.
    /// </summary>
    private GameObject Window_Top { get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null; } }
    #endregion
    #region 下
    private GameObject Window_Down { get { return widgetCollector ? widgetCollector.collects[1] as GameObject : null; } }
    #endregion
    #region 左
    private GameObject Window_Left { get { return widgetCollector ? widgetCollector.collects[2] as GameObject : null; } }
    #endregion
    #region 右
    private GameObject Window_Right { get { return widgetCollector ? widgetCollector.collects[3] as GameObject : null; } }
    #endregion
    #endregion
    #region 上
    #region 战斗力文本
    /// <summary>
    /// Unlike the GameObject accessors there is no collector guard, so reading it before SetupMain
    /// has loaded the prefab throws. The same holds for every UILabel and UIButtonMessage accessor
    /// below.
    /// </summary>
    public UILabel Combat { get { return (widgetCollector.collects[4] as GameObject).GetComponent<UILabel>(); } }
    #endregion
    #region 编队信息按钮
    private GameObject GroupInfoBtn { get { return widgetCollector ? widgetCollector.collects[5] as GameObject : null; } }
    #endregion
    #region 图鉴按钮
    private GameObject AtlasBtn { get { return widgetCollector ? widgetCollector.collects[6] as GameObject : null; } }
    #endregion
    #region 队伍按钮1
    private GameObject GroupBtn_1 { get { return widgetCollector ? widgetCollector.collects[7] as GameObject : null; } }
    #endregion
    #region 队伍按钮2
    private GameObject GroupBtn_2 { get { return widgetCollector ? widgetCollector.collects[8] as GameObject : null; } }
    #endregion
    #region 队伍按钮3
    private GameObject GroupBtn_3 { get { return widgetCollector ? widgetCollector.collects[9] as GameObject : null; } }
    #endregion
    #region 队伍按钮4
    private GameObject GroupBtn_4 { get { return widgetCollector ? widgetCollector.collects[10] as GameObject : null; } }
    #endregion
    #region 队伍按钮5
    private GameObject GroupBtn_5 { get { return widgetCollector ? widgetCollector.collects[11] as GameObject : null; } }
    #endregion
    #region 排序选项按钮
    private GameObject SortBtn { get { return widgetCollector ? widgetCollector.collects[12] as GameObject : null; } }
    /// <summary>
    /// Shows sortLabelID[SortType]; SetInfo and every sort button write it.
    /// </summary>
    private UILabel sortLabel { get { return (widgetCollector.collects[13] as GameObject).GetComponent<UILabel>(); } }
    private UILabel martialLabel { get { return (widgetCollector.collects[14] as GameObject).GetComponent<UILabel>(); } }
    #endregion
    #region 武将滑动控件
    /// <summary>
    /// Carries the ScrollPanel that SetupScrollPanel positions and clips and that ShowMartial fills
    /// with one button per card.
    /// </summary>
    private GameObject martialScrollPanel { get { return widgetCollector ? widgetCollector.collects[15] as GameObject : null; } }
    #endregion
    #region 队伍提示tip
    /// <summary>
    /// Parent under which SetupTeamGroupTip instantiates the tip prefab.
    /// </summary>
    GameObject TeamGroupTip { get { return widgetCollector ? widgetCollector.collects[16] as GameObject : null; } }
    #endregion
    #region 羁绊滑动控件
    private GameObject FettersScrollPanel { get { return widgetCollector ? widgetCollector.collects[17] as GameObject : null; } }
    private UILabel FetterLabel { get { return (widgetCollector.collects[18] as GameObject).GetComponent<UILabel>(); } }
    #endregion
    #endregion
    #region 左
    #region 问和羁绊信息按钮
    private GameObject QandA_Btn { get { return widgetCollector ? widgetCollector.collects[19] as GameObject : null; } }
    #endregion
    #endregion
    #region 右
    #region 说明界面
    /// <summary>
    /// Sort option panel. SortBtn and each sort button slide it between local y 0 (open) and -300
    /// (closed) with a 0.2 second TweenPosition.
    /// </summary>
    GameObject RuleContent { get { return widgetCollector ? widgetCollector.collects[20] as GameObject : null; } }
    #region 六选项
    private GameObject LevelSortBtn { get { return widgetCollector ? widgetCollector.collects[21] as GameObject : null; } }
    private GameObject StarSortBtn { get { return widgetCollector ? widgetCollector.collects[22] as GameObject : null; } }
    private GameObject ClassSortBtn { get { return widgetCollector ? widgetCollector.collects[23] as GameObject : null; } }
    private GameObject ForceSortBtn { get { return widgetCollector ? widgetCollector.collects[24] as GameObject : null; } }
    private GameObject TypeSortBtn { get { return widgetCollector ? widgetCollector.collects[25] as GameObject : null; } }
    #endregion
    #endregion
    #region 信息屏
    /// <summary>
    /// The three stat panels that SetObj gathers into InfoObj; their order must match the slot
    /// order of modelload.modelList and modelload.CardsData.
    /// </summary>
    private GameObject InfoScreen_Main { get { return widgetCollector ? widgetCollector.collects[26] as GameObject : null; } }
    private GameObject InfoScreen_Snd { get { return widgetCollector ? widgetCollector.collects[27] as GameObject : null; } }
    private GameObject InfoScreen_Trd { get { return widgetCollector ? widgetCollector.collects[28] as GameObject : null; } }
    private UILabel MainInfo { get { return (widgetCollector.collects[29] as GameObject).GetComponent<UILabel>(); } }
    private UILabel SndInfo { get { return (widgetCollector.collects[30] as GameObject).GetComponent<UILabel>(); } }
    private UILabel TrdInfo { get { return (widgetCollector.collects[31] as GameObject).GetComponent<UILabel>(); } }
    #endregion
    #region 探险出发按钮
    /// <summary>
    /// SetupMain sets this button's target to the page's GameObject, so its message is delivered to
    /// this component.
    /// </summary>
    private UIButtonMessage StartBtn { get { return (widgetCollector.collects[32] as GameObject).GetComponent<UIButtonMessage>(); } }
    #endregion
    #region 一键编队
    //bg
    private GameObject AutoContent { get { return widgetCollector ? widgetCollector.collects[33] as GameObject : null; } }
    /// <summary>
    /// The five auto-format choices; OnBtnClicked maps them to AutoFormat types 1 to 5 in this
    /// order.
    /// </summary>
    private GameObject AutoCombat { get { return widgetCollector ? widgetCollector.collects[34] as GameObject : null; } }
    private GameObject AutoSpeed { get { return widgetCollector ? widgetCollector.collects[35] as GameObject : null; } }
    private GameObject AutoPower { get { return widgetCollector ? widgetCollector.collects[36] as GameObject : null; } }
    private GameObject AutoDefense { get { return widgetCollector ? widgetCollector.collects[37] as GameObject : null; } }
    private GameObject AutoWeapon { get { return widgetCollector ? widgetCollector.collects[38] as GameObject : null; } }
    //按钮
    private GameObject AutoBtn { get { return widgetCollector ? widgetCollector.collects[39] as GameObject : null; } }
    private UILabel AutoSortLabel { get { return (widgetCollector.collects[40] as GameObject).GetComponent<UILabel>(); } }
    #endregion
    #endregion
    #endregion
    /// <summary>
    /// Translation IDs indexed by AutoFormat type 0 to 5. The one-argument AutoFormat writes
    /// TypeID[type] into AutoGroupLabel, and SetInfo starts the label at entry 0. SetBtn labels the
    /// five choice buttons with the IDs at indices 1 to 5.
    /// </summary>
    public int[] TypeID = new int[6] {
        5000184,	//自动编队
        5000958,	//智力输出
        5030014,	//速度流
        5030013,	//物理输出
        5030012,	//防御流
        5030016		//武器流
    };


    #region UI Setup
    /// <summary>
    /// Has two paths. If contents already exists, only the power label is refreshed. Otherwise the
    /// panel is created once (it outlives FakeHiding but not CleanUp) and SetupMain builds
    /// everything under it.
    /// </summary>
    void SetupUIWidgets(GameObject parent)
    {
        if (contents != null)
        {
            //进入编队界面
            Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
           FightingFormula.CardGroupPower(TargetGroupID));

        }
        else
        {
            if (panel == null)
            {
                panel = NGUITools.AddChild(parent);
                panel.name = "BCContingentPagePanel";
                panel.AddComponent<UIPanel>();
                    panel.GetComponent<UIPanel>().depth = 5;
            }
            SetupMain();
        }
        
    }
    /// <summary>
    /// Creates the shared top title under panel once, passing OnBackClicked and GotoMainPage as its
    /// callbacks. FakeHiding destroys it; because Unity compares a destroyed object equal to null,
    /// this check lets the next build create it again.
    /// </summary>
    void SetupAniTop()
    {
        if (anitop == null)
        {
            UIGeneralTopTitle top = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5000141), OnBackClicked, GotoMainPage, null);
            anitop = top.gameObject;
        }
    }

    /// <summary>
    /// Saves the group through FormCardGroup first. If that returns false, the page stays and shows
    /// the ShowNoMainGereralChoose message. Otherwise the course step advances, the stack is popped
    /// to its root and MainPage is pushed.
    /// </summary>
    void GotoMainPage()
    {
        if (!GameApp.Instance.MsgHandler.FormCardGroup(TargetGroupID, GameApp.Instance.SelfData.CardGroupList[TargetGroupID]))
        {
            ShowNoMainGereralChoose();
            return;
        }
        CourseManager.Instance.NextStepForSendMessage();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    /// <summary>
    /// Binds every button to OnBtnClicked and registers it under a course name. The overload with
    /// an ID also sets its label text. The five group buttons go through SetupBtnTeam, which adds
    /// no double-click preventer.
    /// </summary>
    void SetBtn()
    {
        SetupBtn(GroupInfoBtn, "GroupInfoBtn");
        SetupBtnTeam(GroupBtn_1, "GroupBtn_1");
        SetupBtnTeam(GroupBtn_2, "GroupBtn_2");
        SetupBtnTeam(GroupBtn_3, "GroupBtn_3");
        SetupBtnTeam(GroupBtn_4, "GroupBtn_4");
        SetupBtnTeam(GroupBtn_5, "GroupBtn_5");
        SetupBtn(AtlasBtn, "SetupBtn");
        SetupBtn(SortBtn, "SortBtn", 5000957);
        SetupBtn(AutoBtn, "AutoBtn", 5000184);
        SetupBtn(QandA_Btn, "QandA_Btn");
        SetupBtn(LevelSortBtn, "LevelSortBtn", 5000178);
        SetupBtn(StarSortBtn, "StarSortBtn", 5000961);
        SetupBtn(ClassSortBtn, "ClassSortBtn", 5000960);
        SetupBtn(ForceSortBtn, "ForceSortBtn", 5000958);
        SetupBtn(TypeSortBtn, "TypeSortBtn", 5000962);
        SetupBtn(AutoCombat, "AutoCombat", 5000958);
        SetupBtn(AutoSpeed, "AutoSpeed", 5030014);
        SetupBtn(AutoPower, "AutoPower", 5030013);
        SetupBtn(AutoDefense, "AutoDefense", 5030012);
        SetupBtn(AutoWeapon, "AutoWeapon", 5030016);

    }
    /// <summary>
    /// Fills the static texts: the power label, the sort label for the current SortType, the
    /// martial label and the auto-format label.
    /// </summary>
    void SetInfo()
    {
        if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
        {
            //战力
            Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
               FightingFormula.CardGroupPower(TargetGroupID));
        }
        else
        {
            //战力
            Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
           FightingFormula.CardGroupPower(TargetGroupID));
        }
        sortLabel.text = this.sortLabelID[SortType];
        martialLabel.text = CommonData.Instance.TranslatedString(5000738);
        // The public field is replaced by the label found under AutoBtn, so a value assigned to it
        // earlier is overwritten. The label starts at TypeID[0].
        AutoGroupLabel = AutoBtn.GetComponentInChildren<UILabel>();
        int nowGroupIndex = 0;
        AutoGroupLabel.text = CommonData.Instance.TranslatedString(TypeID[nowGroupIndex]);
    }

    /// <summary>
    /// Appends the three panels and labels in slot order. It relies on SetupMain having just
    /// created fresh InfoObj and LabelObj lists; otherwise every build would append three more
    /// entries.
    /// </summary>
    void SetObj()
    {
        InfoObj.Add(InfoScreen_Main);
        InfoObj.Add(InfoScreen_Snd);
        InfoObj.Add(InfoScreen_Trd);
        LabelObj.Add(MainInfo);
        LabelObj.Add(SndInfo);
        LabelObj.Add(TrdInfo);
    }

    /// <summary>
    /// Build order matters here. contents and the top title come first, then BCModelLoad, which
    /// needs contents, then the lists, then the widget prefab. SetInfo, SetBtn and SetObj all read
    /// widgets through the collector, so they must follow its creation.
    /// </summary>
    public void SetupMain()
    {
        contents = NGUITools.AddChild(panel);
        contents.name = "BCContingentPagePanelContents";
        contents.transform.localPosition = Vector3.zero;
        SetupAniTop();

        // FakeHiding destroyed the old contents together with its BCModelLoad. Once that destroy
        // has taken effect, Unity's equality makes modelload compare equal to null, so a new
        // loader is attached to the new contents.
        if (modelload == null)
        {
            AddModelLoad();
        }
        //Setup Widgets
        InfoObj = new List<GameObject>();
        LabelObj = new List<UILabel>();
        martialList = new List<GameObject>();
        UIButtonList = new List<GameObject>();
        
        // Instantiates the layout prefab from Resources under contents and keeps its
        // WidgetsCollector. Every widget property indexes into this collector.
        widgetCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/BCContingentPageContent") as GameObject).GetComponent<WidgetsCollector>();
        widgetCollector.transform.localPosition = Vector3.zero;

        SetInfo();
        SetBtn();
        SetObj();
        StartBtn.target = this.gameObject;
        UIButtonList.Add(GroupBtn_1);
        UIButtonList.Add(GroupBtn_2);
        UIButtonList.Add(GroupBtn_3);
        UIButtonList.Add(GroupBtn_4);
        UIButtonList.Add(GroupBtn_5);


        // Re-enables all five group buttons, so a button disabled by CheckTeamSprite during an
        // earlier visit is clickable again.
        StartTeamSprite(CurrentGroup);
        SetupScrollPanel();
        SetupFettersScrollPanel();
        // When the predecessor page is the rank battle page, the five group buttons are hidden, so
        // the group cannot be switched from here.
        if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
        {
            GroupBtn_1.SetActive(false);
            GroupBtn_2.SetActive(false);
            GroupBtn_3.SetActive(false);
            GroupBtn_4.SetActive(false);
            GroupBtn_5.SetActive(false);
        }

	}
	/// <summary>
	/// Rounds each occupied slot's InfoID down to a multiple of 100 by integer division; for
	/// example 10234 becomes 10200.
	/// </summary>
	public void SetupFettersScrollPanel()
	{
		List<int> FetterList = new List<int>();
		for (int i = 0; i < 3; i++)
		{
			if(GameApp.Instance.SelfData.CardGroupDataList[TargetGroupID][i] != null)
			{
				int cardID = GameApp.Instance.SelfData.CardGroupDataList[TargetGroupID][i].InfoID;
				FetterList.Add(cardID/100*100);
			}
		}	
        FetterList.Clear();
        FetterList = null;
	}

    /// <summary>
    /// Writes a fixed four-line text into LabelObj for every slot that has a model. LabelObj must
    /// have at least as many entries as modelload.modelList.
    /// </summary>
    void ShowCardInfo()
    {
        for (int i = 0; i < modelload.modelList.Count; i++)
        {
            if (modelload.modelList[i] != null)
            {
                LabelObj[i].text = "Hp : 9999" + "\n" +
                                   "Str : 9999" + "\n" +
                                   "Int : 9999" + "\n" +
                                   "Sp : 9999";
            }
        }
    }

    /// <summary>
    /// Places the list at local (75, 75) and clips it to the virtual screen width minus 150, with a
    /// height of 145; a 960-wide virtual screen gives an 810 by 145 clip. ShowMartial is handed to
    /// CDaemon.CallAfterOneFrame instead of running now.
    /// </summary>
    void SetupScrollPanel()
    {
		
		martialScrollPanel.transform.localPosition = new Vector3 (75,75,0);
		martialScrollPanel.GetComponent<ScrollPanel>().Panel.baseClipRegion = new Vector4(0,0, GetGameeScreenSize().x - 150, 145);
        CDaemon.CallAfterOneFrame(ShowMartial);
    }

    /// <summary>
    /// Builds or reorders the card scroll list. On the first call after a build it creates one
    /// button per selector card and records CardSortFragment and MartialOverview. Every call then
    /// splits the cards into generals, fragments ready to summon and other fragments, sorts them,
    /// and binds CallList[i] to martialList[i]. The sort buttons call it again directly, and that
    /// call reuses the existing buttons.
    /// </summary>
    void ShowMartial()
    {
        ShowCardInfo();
        if(!LoadCardObj)
        {
            // The button count equals the selector list size. Each card later lands in exactly one
            // of GeneralList, CallList or FragmentList, so CallList has one entry per button as
            // long as the selector list has not changed in between.
            martialList = martialScrollPanel.GetComponent<ScrollPanel>().init(GetSurpassSelectorList().Count, CardButton, UIScrollView.Movement.Horizontal);
            LoadCardObj = true;
            int i = 0;
            foreach(Card card in GetSurpassSelectorList())
            {
                // Keeps the first index seen for each InfoID; a later card with the same InfoID
                // does not overwrite it.
                if (!CardSortFragment.ContainsKey(card.InfoID))
                {
                    CardSortFragment[card.InfoID] = i;
                }

                // A fragment is filed under the general it converts to, so MaxTimes comes from
                // that general's SurpassData rather than from the fragment's own ID.
                int GeneralID = 0;
                if (card.Info.Type == CardType.Fragment)
                {
                    GeneralID = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.InfoID), false).InfoID;
                }
                else
                {
                    GeneralID = card.InfoID;
                }
                if (!MartialOverview.ContainsKey(CommonData.Instance.SurpassDataTable.GetSurpassData(GeneralID).MaxTimes))
                {
                    MartialOverview[CommonData.Instance.SurpassDataTable.GetSurpassData(GeneralID).MaxTimes] = new List<Card>();
                }
                MartialOverview[CommonData.Instance.SurpassDataTable.GetSurpassData(GeneralID).MaxTimes].Add(card);
                i++;
            }
        } 
        GeneralList = new List<Card>();
        CallList = new List<Card>();
        FragmentList = new List<Card>();
        int SummonFragmentNum = 0;//抽卡数量
        int NowFragmentNum = 0;//当前碎片数量
        foreach (Card card in GetSurpassSelectorList())
        {

            if (card.Info.Type != CardType.Fragment)
            {
                GeneralList.Add(card);
            }
            else
            {
                // A fragment goes to CallList when its owned count reaches SummonFragment for the
                // star of the card it converts to. For example, with 30 needed, 30 owned qualifies
                // and 29 does not. SelfData.fragment is indexed by the fragment's InfoID and must
                // contain it.
                SummonFragmentNum = CommonData.Instance.GameSettings.SummonFragment(
                    MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.Info.ID), false).Star);
                NowFragmentNum = GameApp.Instance.SelfData.fragment[card.InfoID];
                if (NowFragmentNum >= SummonFragmentNum)
                {
                    CallList.Add(card);
                }
                else
                {
                    FragmentList.Add(card);
                }
            }
            
        }

        // During a course step (CourseManager.Step not empty), the cheapest surpassable and
        // rank-up-able generals are found so they can be pinned near the front below. CallList,
        // which still holds only the ready fragments, is ordered by ascending star.
        if (CourseManager.Step != string.Empty)
        {
            ChooseSurpassCard(GeneralList);
            CanSurpassCards.Sort((Card x, Card y) =>
            {
                return this.PriceWithSurpass(x, y);
            });

            CallList.Sort((Card x, Card y) =>
            {
                return this.PriceWithCall(x, y);
            });


            ChooseRankUpCard(GeneralList);
            CanRankUpCards.Sort((Card x, Card y) =>
            {
                return this.PriceWithRankUp(x, y);
            });
        }
        // Sorts the generals by the chosen mode. Every comparer first moves cards with rank-battle
        // state 1 behind the rest.
        if (SortType == 0)
        {
            GeneralList.Sort((Card x, Card y) =>
            {
                return this.LevelGeneralSort(x, y);
            });} //等级排序
        else if (SortType == 1)
        {
            GeneralList.Sort((Card x, Card y) =>
            {
                return this.StarGeneralSort(x, y);
            });} //星级排序
        else if (SortType == 2)
        {
            GeneralList.Sort((Card x, Card y) =>
            {
                return this.QualityGeneralSort(x, y);
            });} //品质排序
        else if (SortType == 3)
        {
            GeneralList.Sort((Card x, Card y) =>
            {
                return this.ForceGeneralSort(x, y);
            });} //战力排序
        else if (SortType == 4)
        {
            GeneralList.Sort((Card x, Card y) =>
            {
                return this.TypeGeneralSort(x, y);
            });} //类型排序

        // Fragments closest to their summon requirement come first; ties keep selector order
        // through CardSortFragment.
        FragmentList.Sort((Card x, Card y) =>
        {
            return this.Fragmant(x, y);
        });
        // Final order: ready fragments, then sorted generals, then the remaining fragments.
        CallList.AddRange(GeneralList);
        CallList.AddRange(FragmentList);
        // Moves the first surpass card, then the first rank-up card, to index 1, or to index 0
        // when m_specialEvent is 22 or 21 respectively. The rank-up move runs second, so it can
        // push the surpass card from index 1 to 2. If both are the same card, the second move
        // decides its place.
        if (CourseManager.Step != string.Empty)
        {
            if (CanSurpassCards != null)
            {
                if (CanSurpassCards.Count > 0)
                {
                    if (CourseManager.Instance.stepData.m_specialEvent == 22)
                    {
                        CallList.Remove(CanSurpassCards[0]);
                        CallList.Insert(0, CanSurpassCards[0]);
                    }
                    else
                    {
                        CallList.Remove(CanSurpassCards[0]);
                        CallList.Insert(1, CanSurpassCards[0]);
                    }
                }
            }
            if (CanRankUpCards != null)
            {
                if (CanRankUpCards.Count > 0)
                {
                    if (CourseManager.Instance.stepData.m_specialEvent == 21)
                    {
                        CallList.Remove(CanRankUpCards[0]);
                        CallList.Insert(0, CanRankUpCards[0]);
                    }
                    else
                    {
                        CallList.Remove(CanRankUpCards[0]);
                        CallList.Insert(1, CanRankUpCards[0]);
                    }

                }
            }
        }
        // Binds each button. During a course step the drag-scroll component is removed, so the
        // list cannot be scrolled; otherwise it is added back. Fragments lose their BCDragRoleBtn.
        // Generals get one that drags a clone vertically and targets the TeamRoleSelector on the
        // widget root.
        for (int i = 0; i < CallList.Count; i++)
        {
            if (martialList[i] != null)
            {
                if (CourseManager.Step != string.Empty && martialList[i].GetComponent<UIDragScrollView>() != null)
                {
                    GameObject.Destroy(martialList[i].GetComponent<UIDragScrollView>());
                }
                if (martialList[i].GetComponent<UIDragScrollView>() == null && CourseManager.Step == string.Empty)
                {
                    martialList[i].AddComponent<UIDragScrollView>();
                }
                if (CallList[i].Info.Type == CardType.Fragment)
                {
                    if (martialList[i].GetComponent<BCDragRoleBtn>() != null)
                    {
                        GameObject.Destroy(martialList[i].GetComponent<BCDragRoleBtn>());
                    }
                }
                else
                {
                    if (martialList[i].GetComponent<BCDragRoleBtn>() == null)
                    {
                        roleBtn = martialList[i].AddComponent<BCDragRoleBtn>();
                    }
                    else
                    {
                        roleBtn = martialList[i].GetComponent<BCDragRoleBtn>();
                    }
                    roleBtn.groupCardButton = martialList[i].GetComponent<BCGroupCardButton>();
                    roleBtn.cardData = CallList[i];
                    roleBtn.teamRoleSelector = widgetCollector.gameObject.GetComponent<TeamRoleSelector>();
                    roleBtn.restriction = UIDragDropItem.Restriction.Vertical;
                    roleBtn.cloneOnDrag = true;
                }
                // Scales each button to 0.9 and gives its BCGroupCardButton the panel, the widget
                // root and this page before it shows the card. The course name martial_i ties
                // button i to course steps.
                martialList[i].transform.localScale = Vector3.one * 0.9f;
                martialList[i].GetComponent<BCGroupCardButton>().Panel = panel;
                martialList[i].GetComponent<BCGroupCardButton>().Parent = widgetCollector.gameObject;
                martialList[i].GetComponent<BCGroupCardButton>().contingentPage = this.gameObject.GetComponent<BCContingentPage>();
                martialList[i].GetComponent<BCGroupCardButton>().ShowCardData(CallList[i]);
                MainUIGeneral.AddCourseButton(martialList[i], "BCContingentPage", string.Format("martial_{0}", i));
                MainUIGeneral.AddUIButtonSoundPlayer(martialList[i], MainUIGeneral.SoundAgree);

                // Moves the whole widget tree, inactive children included, to the PCName layer.
                // This repeats for every button, but the result is the same after the first pass.
                widgetCollector.gameObject.layer = LayerMask.NameToLayer("PCName");
                foreach (Transform trans in widgetCollector.gameObject.GetComponentsInChildren<Transform>(true))
                {
                    trans.gameObject.layer = widgetCollector.gameObject.layer;
                }
            }
        }
    }

    /// <summary>
    /// Collects generals at max level whose first rank-up recipe is covered by the material pools.
    /// Each recipe material goes into one of three need lists. The pools are then consumed in
    /// stages: plain cards first, with what that pool has left added to the tear pool, and what
    /// that has left added to the dismantle pool.
    /// </summary>
    private void ChooseRankUpCard(List<Card> CardList)
    {
        CanRankUpCards = new List<Card>();
        foreach (Card nowCard in CardList)
        {
            RankupData data = CommonData.Instance.RankupDataTable.GetFirstRankupData(nowCard.InfoID);
            if (data != null)
            {
                if (nowCard.Level >= nowCard.Info.MaxLevel)
                {
                    CourseNeedCardList = new List<int>();
                    CourseNeedCardTearList = new List<int>();
                    CourseNeedDismantleList = new List<int>();
                    bool findNeedItem = false;
                    for (int i = 0; i < data.m_Materials.Count; i++)
                    {
                        if (data.m_Materials[i] != 0)
                        {
                            // An extra material with m_Dismantle 0 expands into the dismantle need
                            // list, any other extra material expands into the tear list, and an ID
                            // absent from ExtraMaterialTable is a plain card need. Material 0 is
                            // skipped.
                            if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(data.m_Materials[i]) &&
                                CommonData.Instance.ExtraMaterialTable.Data[data.m_Materials[i]].m_Dismantle == 0)
                            {
                                // m_NeedCardList holds (ID, count) pairs. For example, [501, 2, 0,
                                // 4, 702, 1] expands to 501, 501, 702, skipping the pair whose ID
                                // is 0. An odd trailing element is ignored because the loop runs
                                // Count / 2 times.
                                List<int> MaterialList = CommonData.Instance.ExtraMaterialTable.Data[data.m_Materials[i]].m_NeedCardList;
                                for (int j = 0; j < MaterialList.Count / 2; j++)
                                {
                                    if (MaterialList[j * 2] != 0)
                                    {
                                        for (int k = 0; k < MaterialList[j * 2 + 1]; k++)
                                        {
                                            CourseNeedDismantleList.Add(MaterialList[j * 2]);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(data.m_Materials[i]))
                                {
                                    List<int> MaterialList = CommonData.Instance.ExtraMaterialTable.Data[data.m_Materials[i]].m_NeedCardList;
                                    for (int j = 0; j < MaterialList.Count / 2; j++)
                                    {
                                        if (MaterialList[j * 2] != 0)
                                        {
                                            for (int k = 0; k < MaterialList[j * 2 + 1]; k++)
                                            {
                                                CourseNeedCardTearList.Add(MaterialList[j * 2]);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    CourseNeedCardList.Add(data.m_Materials[i]);
                                }
                            }

                        }
                    }
                    // These locals shadow the fields, so matching consumes copies and the fields
                    // themselves stay unchanged.
                    List<int> leastRankUpCard = new List<int>();
                    List<int> leastRankUpTearCard = new List<int>();
                    List<int> leastDismantleCard = new List<int>();
                    leastRankUpCard.AddRange(this.leastRankUpCard ?? new List<int>());
                    leastRankUpTearCard.AddRange(this.leastRankUpTearCard ?? new List<int>());
                    leastDismantleCard.AddRange(this.leastDismantleCard ?? new List<int>());
                    bool needItemsSet = true;
                    bool needTearItem = true;
                    // Each needed ID removes one equal entry from the pool, and the first need
                    // without a match ends the stage. Example: needs [501, 501] against pool [501,
                    // 702] match once, fail on the second 501 and reject the card.
                    for (int i = 0; i < CourseNeedCardList.Count; i++)
                    {
                        findNeedItem = false;
                        foreach (int needItem in leastRankUpCard)
                        {
                            if (needItem == CourseNeedCardList[i])
                            {
                                leastRankUpCard.Remove(needItem);
                                findNeedItem = true;
                                break;
                            }
                            else
                            {
                                findNeedItem = false;
                            }
                        }
                        if (findNeedItem == false)
                        {
                            needItemsSet = false;
                            break;
                        }
                    }
                    if (needItemsSet == true)
                    {
                        leastRankUpTearCard.AddRange(leastRankUpCard);
                        for (int i = 0; i < CourseNeedCardTearList.Count; i++)
                        {
                            findNeedItem = false;
                            foreach (int needItem in leastRankUpTearCard)
                            {
                                if (needItem == CourseNeedCardTearList[i])
                                {
                                    leastRankUpTearCard.Remove(needItem);
                                    findNeedItem = true;
                                    break;
                                }
                                else
                                {
                                    findNeedItem = false;
                                }
                            }
                            if (findNeedItem == false)
                            {
                                needTearItem = false;
                                break;
                            }
                        }
                        if (needTearItem == true)
                        {
                            leastDismantleCard.AddRange(leastRankUpTearCard);
                            for (int i = 0; i < CourseNeedDismantleList.Count; i++)
                            {
                                findNeedItem = false;
                                foreach (int needItem in leastDismantleCard)
                                {
                                    if (needItem == CourseNeedDismantleList[i])
                                    {
                                        leastDismantleCard.Remove(needItem);
                                        findNeedItem = true;
                                        break;
                                    }
                                    else
                                    {
                                        findNeedItem = false;
                                    }
                                }
                                if (findNeedItem == false)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    // findNeedItem holds the result of the last match attempted. A card whose
                    // recipe lists no usable material never sets it, so that card is not added.
                    if (findNeedItem == true)
                    {
                        CanRankUpCards.Add(nowCard);
                    }
                    leastRankUpCard = null;
                    leastRankUpTearCard = null;
                    leastDismantleCard = null;
					
                }
            }
        }
    }
    /// <summary>
    /// A general qualifies when its fragment count covers SurpassFragment for the next star; a
    /// 3-star card is checked against SurpassFragment(4). The card's SurpassData supplies the
    /// fragment ID, which must be a key in SelfData.fragment.
    /// </summary>
    private void ChooseSurpassCard(List<Card> CardList)
    {   
        CanSurpassCards = new List<Card>();
        foreach (Card nowCard in CardList)
        {
            int NeedSurpassPiece = CommonData.Instance.GameSettings.SurpassFragment(nowCard.Star + 1);
            int NowNumber = GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(nowCard.Info.ID).FragmentID];
            if (NowNumber >= NeedSurpassPiece)
            {
                CanSurpassCards.Add(nowCard);
            }
        }
    }

    /// <summary>
    /// Ascending star: a 2-star card sorts before a 4-star one because 2 - 4 = -2.
    /// </summary>
    private int PriceWithCall(Card x, Card y)
    {
        return x.Star - y.Star;
    }

    /// <summary>
    /// The +1 on both sides cancels, so this is also ascending current star.
    /// </summary>
    private int PriceWithSurpass(Card x, Card y)
    {
        // price(x) - price(y)
        return (x.Star + 1) - (y.Star + 1);
    }

    /// <summary>
    /// Ascending m_Charge of the first rank-up recipe. Both cards need recipe data, which holds for
    /// every card ChooseRankUpCard admits.
    /// </summary>
    private int PriceWithRankUp(Card x, Card y)
    {
        // price(x) - price(y)
        return CommonData.Instance.RankupDataTable.GetFirstRankupData(x.InfoID).m_Charge -
            CommonData.Instance.RankupDataTable.GetFirstRankupData(y.InfoID).m_Charge;
    }

    /// <summary>
    /// Same general filter and sort as ShowMartial, without the course-step handling. It assigns
    /// the shared GeneralList field as well as returning it, and UICardInfoPage receives this list.
    /// </summary>
    public List<Card> GetGeneralList()
    {
        GeneralList = new List<Card>();
        foreach (Card card in GetSurpassSelectorList())
        {

            if (card.Info.Type != CardType.Fragment)
            {
                GeneralList.Add(card);
            }

        }
        if (SortType == 0)
        {
            GeneralList.Sort((Card x, Card y) =>
            {
                return this.LevelGeneralSort(x, y);
            });}
        else if (SortType == 1)
        {
            GeneralList.Sort((Card x, Card y) =>
            {
                return this.StarGeneralSort(x, y);
            });}
        else if (SortType == 2)
        {
            GeneralList.Sort((Card x, Card y) =>
            {
                return this.QualityGeneralSort(x, y);
            });}
        else if (SortType == 3)
        {
            GeneralList.Sort((Card x, Card y) =>
            {
                return this.ForceGeneralSort(x, y);
            });}
        else if (SortType == 4)
        {
            GeneralList.Sort((Card x, Card y) =>
            {
                return this.TypeGeneralSort(x, y);
            });}
        return GeneralList;
    }

    /// <summary>
    /// Orders by quality, then level, then star, all descending, and finally by ascending first
    /// position in CardSortFragment.
    /// </summary>
    private int HaveGeneralSort(Card x, Card y)
    {
        //品质 > 等级 > 星级
        if (x.Info.QualityValue == y.Info.QualityValue)
		{
			if (x.Level == y.Level)
			{
				if (x.Star == y.Star)
				{
                    if (CardSortFragment[x.InfoID] == CardSortFragment[y.InfoID])
                    {
                        return 0;
                    }
                    else
                    {
                        return CardSortFragment[x.InfoID] - CardSortFragment[y.InfoID];
                    }
				}
				else
				{
					return (y.Star - x.Star);
				}
			}
			else
			{
				return (y.Level - x.Level);
			}
		}
		else
		{
			return (y.Info.QualityValue - x.Info.QualityValue);
		}
    }

    /// <summary>
    /// Moves cards whose rank-battle state is 1 behind all others. It returns 1000 when only x has
    /// state 1 and -1000 when only y has it. Every other case returns 0, including cards missing
    /// from DicMemberState, so the callers fall through to their own keys. Only the sign of 1000
    /// matters to List.Sort.
    /// </summary>
    private int HpSort(Card x, Card y)
    {
        if (PvpRankBattle.DicMemberState.ContainsKey(x.ID) &&
            PvpRankBattle.DicMemberState.ContainsKey(y.ID))
        {
            if (PvpRankBattle.DicMemberState[x.ID].State == 1 && PvpRankBattle.DicMemberState[y.ID].State == 1)
            {
                return 0;
            }
            else if (PvpRankBattle.DicMemberState[x.ID].State == 1)
            {
                return 1000;
            }
            else if (PvpRankBattle.DicMemberState[y.ID].State == 1)
            {
                return -1000;
            }
            else
            {
                return 0;
            }
        }
        else if (PvpRankBattle.DicMemberState.ContainsKey(x.ID))
        {
            if (PvpRankBattle.DicMemberState[x.ID].State == 1)
            {
                return 1000;
            }
            else
            {
                return 0;
            }

        }
        else if (PvpRankBattle.DicMemberState.ContainsKey(y.ID))
        {
            if (PvpRankBattle.DicMemberState[y.ID].State == 1)
            {
                return -1000;
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// HpSort first, then level, quality and star, all descending. Example: levels 30 and 25 give
    /// 25 - 30 = -5, so the level-30 card comes first.
    /// </summary>
    private int LevelGeneralSort(Card x, Card y)
    {
        if (HpSort(x, y) != 0)
        {
            return HpSort(x, y);
        }

        if (x.Level == y.Level)
        {
            if (x.Info.QualityValue == y.Info.QualityValue)
            {
                if (x.Star == y.Star)
                    return 0;
                else
                    return (y.Star - x.Star);
            }
            else
            {
                return (y.Info.QualityValue - x.Info.QualityValue);
            }
        }
        else
        {
            return (y.Level - x.Level);
        }
    }

    /// <summary>
    /// HpSort, then star, quality and level, all descending.
    /// </summary>
    private int StarGeneralSort(Card x, Card y)
    {
        if (HpSort(x, y) != 0)
        {
            return HpSort(x, y);
        }

        if (x.Star == y.Star)
        {
            if (x.Info.QualityValue == y.Info.QualityValue)
            {
                if (x.Level == y.Level)
                    return 0;
                else
                    return (y.Level - x.Level);
            }
            else
            {
                return (y.Info.QualityValue - x.Info.QualityValue);
            }
        }
        else
        {
            return (y.Star - x.Star);
        }
    }

    /// <summary>
    /// HpSort, then quality, star and level, all descending.
    /// </summary>
    private int QualityGeneralSort(Card x, Card y)
    {
        if (HpSort(x, y) != 0)
        {
            return HpSort(x, y);
        }

        if (x.Info.QualityValue == y.Info.QualityValue)
        {
            if (x.Star == y.Star)
            {
                if (x.Level == y.Level)
                    return 0;
                else
                    return (y.Level - x.Level);
            }
            else
            {
                return (y.Star - x.Star);
            }
        }
        else
        {
            return (y.Info.QualityValue - x.Info.QualityValue);
        }
    }

    private int ForceGeneralSort(Card x, Card y)
    {
        if (HpSort(x, y) != 0)
        {
            return HpSort(x, y);
        }

        // Power is HP / 2 + skill / 3 + (attack + int) / 2 in integer arithmetic. HP 1000, skill
        // 300, attack 200 and int 100 give 500 + 100 + 150 = 750. Higher power comes first, and
        // ties fall back to quality, star and level, descending.
        int Xpower = (x.HealthPoint / 2) + (x.SKillPoint / 3) + ((x.AttackValue + x.IntPoint) / 2);
        int Ypower = (y.HealthPoint / 2) + (y.SKillPoint / 3) + ((y.AttackValue + y.IntPoint) / 2);
        if (Xpower == Ypower)
        {
            if (x.Info.QualityValue == y.Info.QualityValue)
            {
                if (x.Star == y.Star)
                {
                    if (x.Level == y.Level)
                        return 0;
                    else
                        return (y.Level - x.Level);
                }
                else
                {
                    return (y.Star - x.Star);
                }
            }
            else
            {
                return (y.Info.QualityValue - x.Info.QualityValue);
            }
        }
        else
        {
            return Ypower - Xpower;
        }

    }

    /// <summary>
    /// HpSort, then Camp descending, then descending CardSortFragment position, so within one camp
    /// the card that appears later in the selector list comes first.
    /// </summary>
    private int TypeGeneralSort(Card x, Card y)
    {
        if (HpSort(x, y) != 0)
        {
            return HpSort(x, y);
        }

        if (x.Info.Camp == y.Info.Camp)
        {
            if (CardSortFragment[x.InfoID] == CardSortFragment[y.InfoID])
            {
                return 0;
            }
            else
            {
                return CardSortFragment[y.InfoID] - CardSortFragment[x.InfoID];
            }
        }
        else
        {
            return (y.Info.Camp - x.Info.Camp);
        }
    }

    /// <summary>
    /// Orders fragments by how much of the summon requirement they already hold, highest ratio
    /// first, and returns only -1, 0 or 1 before the tie-break.
    /// </summary>
    private int Fragmant(Card card1, Card card2)
    {
        int SummonFragmentNum1 = 0;//抽卡数量
        int SummonFragmentNum2 = 0;//抽卡数量
        int NowFragmentNum1 = 0;//当前碎片数量
        int NowFragmentNum2 = 0;//当前碎片数量

        int x = 0;
        int y = 0;
        SummonFragmentNum1 = CommonData.Instance.GameSettings.SummonFragment(
            MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card1.Info.ID), false).Star);
        SummonFragmentNum2 = CommonData.Instance.GameSettings.SummonFragment(
            MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card2.Info.ID), false).Star);
        NowFragmentNum1 = GameApp.Instance.SelfData.fragment[card1.InfoID];
        NowFragmentNum2 = GameApp.Instance.SelfData.fragment[card2.InfoID];
        float NowNumPercentage1 = 0;
        float NowNumPercentage2 = 0;
        // Example: card1 owns 10 of 50 (0.2) and card2 owns 30 of 60 (0.5). The ratio of card2 is
        // higher, so y = 1 and the method returns 1, placing card1 after card2.
        NowNumPercentage1 = NowFragmentNum1 / (float)SummonFragmentNum1;
        NowNumPercentage2 = NowFragmentNum2 / (float)SummonFragmentNum2;
        if (NowNumPercentage2 > NowNumPercentage1)
        { y = 1; }
        else if (NowNumPercentage2 < NowNumPercentage1)
        { x = 1; }
        // Equal ratios fall back to ascending first position in CardSortFragment, so both cards
        // must have been recorded there.
        if ((y - x) == 0)
        {
            //已有碎片与未有碎片之间排序
            return CardSortFragment[card1.InfoID] - CardSortFragment[card2.InfoID];
        }
        else
        {
            return y - x;
        }
    }

    /// <summary>
    /// Returns one card per ID in SurpassDataTable.summonCardInfoIds. That card is the first owned
    /// card whose InfoID rounds down to the ID at hundreds (10234 becomes 10200), or else a default
    /// card built from the matching fragment ID. Cards whose ID is "-1" are left out, so the result
    /// can be shorter than the ID table.
    /// </summary>
    private List<Card> GetSurpassSelectorList()
    {
        List<Card> SelectCardList = new List<Card>();
        List<Card> SummonCardList = new List<Card>();

        SummonCardList.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);

        ReadOnlyCollection<int> SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;
        for (int j = 0; j < SurpassCardList.Count; j++)
        {
            Card targetCard = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(item => SurpassCardList[j] == item.InfoID / 100 * 100);

            targetCard = targetCard ?? MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[j]).FragmentID, false);
            if (targetCard != null)
            {
                if (targetCard.ID != "-1")
                {
                    SelectCardList.Add(targetCard);
                }
            }

        }



        return SelectCardList;
    }
    #endregion

    #region Button Action

    /// <summary>
    /// Plays the cancel sound and advances the course step before trying to save. If FormCardGroup
    /// returns false, the page stays and shows a warning. Otherwise the dirty flag is cleared and
    /// the page pops.
    /// </summary>
    public void OnBackClicked()
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
        CourseManager.Instance.NextStepForSendMessage();
        if (!GameApp.Instance.MsgHandler.FormCardGroup(TargetGroupID, GameApp.Instance.SelfData.CardGroupList[TargetGroupID]))
        {
            ShowNoMainGereralChoose();
        }
        else
        {
            GameApp.Instance.SelfData.IsCardGroupListDirty = false;
            manager.PopPage();
            isPopPage = false;
            
        }
    }

    /// <summary>
    /// Guarded by SelfData.IsClickBtn in the same way as OnBtnClicked. It opens the PageQAInfo
    /// prefab under contents with info 507014, at local z -600 in front of the page content.
    /// </summary>
    void OnQAInfoBtn()
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            GameObject infoPage = NGUITools.AddChild(this.contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            infoPage.GetComponent<PageQAInfo>().ShowInfo(507014, false);
            infoPage.transform.localPosition = Vector3.back * 600;
        }

    }

    /// <summary>
    /// onClick is cleared first, so OnBtnClicked is the only handler left on the button. Course
    /// registration uses Name and the given course string.
    /// </summary>
    void SetupBtn(GameObject button, string courseNumber)
    {
        UIButton btn = button.GetComponent<UIButton>();
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, OnBtnClicked);
        MainUIGeneral.AddCourseButton(button, Name, courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Same as the overload above, but it first sets the first child label, if there is one, to the
    /// translation of ID.
    /// </summary>
    void SetupBtn(GameObject button, string courseNumber, int ID)
    {
        if (button.GetComponentInChildren<UILabel>() != null)
        {
            button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(ID);
        }
        UIButton btn = button.GetComponent<UIButton>();
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, OnBtnClicked);
        MainUIGeneral.AddCourseButton(button, Name, courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    void SetupBtnTeam(GameObject button, string courseNumber)
    {
        UIButton btn = button.GetComponent<UIButton>();
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, OnBtnClicked);
        MainUIGeneral.AddCourseButton(button, Name, courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }

    /// <summary>
    /// Runs when the last stat panel's close tween ends. Every panel whose slot has a model is
    /// moved to local y -500 and restored to scale one. modelload.modelList must have at least as
    /// many entries as InfoObj.
    /// </summary>
    void ScaleFinish()
    {
        for(int i = 0;i < InfoObj.Count;i++)
        {
            if (modelload.modelList[i] != null)
            {
                InfoObj[i].transform.localPosition = new Vector3(InfoObj[i].transform.localPosition.x, -500,
                                                    InfoObj[i].transform.localPosition.z);
                InfoObj[i].transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Single handler for every button on the page. IsClickBtn is set and Main.BtnClickCD is
    /// started; while the flag stays set, further clicks do nothing. The pressed object comes from
    /// UIButton.current. While the stat panels are open, only GroupInfoBtn responds.
    /// </summary>
    void OnBtnClicked()
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();


            GameObject btn = UIButton.current.gameObject;
            if (btn == GroupInfoBtn)//编队信息按钮
            {
                Debug.Log("GroupInfoBtn");
                // For each slot with a model, opening computes each stat's bonus as the team-aware
                // GetCardPower value minus the card's own value. Hp 1200 against HealthPoint 1000,
                // for example, is shown as +200 through the Color template.
                for(int i = 0;i < InfoObj.Count;i++)
                {
                    if (modelload.modelList[i] != null)
                    {
                        if (isInfoOpen == false)
                        {
                            string Color = " [00FA03]+{0}[-]";
                            string HpColor = string.Empty;
                            string PowColor = string.Empty;
                            string StrColor = string.Empty;
                            string IntColor = string.Empty;
                            int FriendID = 0;
                            int GroupID = 0;
                            string FriendSiklTipClolor = string.Empty;
                            GroupID = Pvp.MoneyGroupId;
                            // Reads the slot from Pvp.MoneyGroupId, which Show also copied into
                            // TargetGroupID. The slot's card must not be null.
                            FriendID = GameApp.Instance.SelfData.CardGroupDataList[Pvp.MoneyGroupId][i].InfoID;
                            // Delete buttons are hidden while the panels are open and shown again
                            // when they close.
                            for (int j = 0; j < modelload.DeleteBtns.Count; j++ )
                            {
                                modelload.DeleteBtns[j].SetActive(false);
                            }
                            // Friend skills are looked up by the slot's InfoID rounded down to
                            // hundreds. Only skills also returned by
                            // FindGroupIDAndActivedFromBackpack are listed, each on its own line.
                            List<FriendSkillTableEntry> FriendSkillList = CommonData.Instance.FriendSkillTable.FindGroupID(FriendID/100*100);
                            for (int j = 0; j < FriendSkillList.Count; j++ )
                            {
                                if (CommonData.Instance.FriendSkillTable.FindGroupIDAndActivedFromBackpack().Contains(FriendSkillList[j]))
                                {
                                    FriendSiklTipClolor = FriendSiklTipClolor + "\n[FFFC00]" + CommonData.Instance.FriendSkillTipTable.Data[FriendSkillList[j].m_Tip].m_Tip + "[-]";
                                }
                            }
                            HpColor = string.Format(Color, FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardGroupDataList[GroupID][i], GameApp.Instance.SelfData.CardGroupDataList[GroupID], GameApp.Instance.SelfData.MilitarySaintLevel, true).Hp - modelload.CardsData[i].HealthPoint);
                            PowColor = string.Format(Color, FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardGroupDataList[GroupID][i], GameApp.Instance.SelfData.CardGroupDataList[GroupID], GameApp.Instance.SelfData.MilitarySaintLevel, true).Pow - modelload.CardsData[i].SKillPoint);
                            StrColor = string.Format(Color, FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardGroupDataList[GroupID][i], GameApp.Instance.SelfData.CardGroupDataList[GroupID], GameApp.Instance.SelfData.MilitarySaintLevel, true).Str - modelload.CardsData[i].AttackValue);
                            IntColor = string.Format(Color, FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardGroupDataList[GroupID][i], GameApp.Instance.SelfData.CardGroupDataList[GroupID], GameApp.Instance.SelfData.MilitarySaintLevel, true).Int - modelload.CardsData[i].IntPoint);

                            // Each panel opens from scale zero at local y 40 with a 0.2 second
                            // scale tween; its scroll bar is set back to 0.
                            InfoObj[i].transform.localScale = Vector3.zero;
                            InfoObj[i].transform.localPosition = new Vector3(InfoObj[i].transform.localPosition.x, 40,
                                                                InfoObj[i].transform.localPosition.z);
                            TweenScale.Begin(InfoObj[i], 0.2f, Vector3.one);
                            LabelObj[i].text =
                                "\n" +
                                string.Format(MainUIGeneral.FormatString(5000122), modelload.CardsData[i].HealthPoint) +
                                HpColor +
                                "\n" +
                                string.Format(MainUIGeneral.FormatString(5000123), modelload.CardsData[i].SKillPoint) +
                                PowColor +
                                "\n" +
                                string.Format(MainUIGeneral.FormatString(5000124), modelload.CardsData[i].AttackValue) +
                                StrColor +
                                "\n" +
                                string.Format(MainUIGeneral.FormatString(5000125), modelload.CardsData[i].IntPoint) +
                                IntColor +
                                "\n\n" +
                                CommonData.Instance.TranslatedString(5066064) + "：" +
                                FriendSiklTipClolor;
                            TweenScale scale = InfoObj[i].GetComponent<TweenScale>();
                            // Removes any ScaleFinish left from a previous close, so it cannot
                            // fire when this opening tween finishes.
                            scale.onFinished.Clear();

                            InfoObj[i].GetComponentInChildren<UIScrollBar>().value = 0;
                        }
                        else
                        {
                            for (int j = 0; j < modelload.DeleteBtns.Count; j++)
                            {
                                modelload.DeleteBtns[j].SetActive(true);
                            }
                            TweenScale.Begin(InfoObj[i], 0.2f, Vector3.zero);
                            TweenScale scale = InfoObj[i].GetComponent<TweenScale>();
                            scale.onFinished.Clear();

                            // Only the last panel's tween calls ScaleFinish, which then handles
                            // every panel at once.
                            if (i == (InfoObj.Count - 1))
                                EventDelegate.Add(scale.onFinished, ScaleFinish);

                        }
                    }
                }

                // Toggled after the loop, so every panel in one press takes the same branch.
                if (isInfoOpen == true)
                {
                    isInfoOpen = false;
                }
                else
                {
                    isInfoOpen = true;
                }

                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.BCContingentPage, UIButtonRecordTable.buttonName.ExpeditionGroupInfo);
            }
            else
            {
                if (isInfoOpen == false)
                {
                    if (btn == AtlasBtn)                 //图鉴按钮
                    {
                        Debug.Log("AtlasBtn");
                        FakeHiding();
                        manager.PushPage("AtlasPage2");
                    }
                    else if (btn == GroupBtn_1)                           //队伍按钮一
                    {
                        // Switches the displayed group: both CurrentGroupID stores are set, the
                        // pressed button is disabled and the models are reloaded. TargetGroupID is
                        // not changed here, so the computed power text still reads the group it
                        // names.
                        PlayerData.Instance.CurrentGroupID = 0;
                        GameApp.Instance.SelfData.CurrentGroupID = 0;
                        CheckTeamSprite(0);modelload.DestoryModel();
                        if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
                        {
                            modelload.GroupCards(true);
                        // In rank-battle mode the power text shows Pvp.power instead of a value
                        // computed by FightingFormula.
                        Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + Pvp.power;
                        }
                        else
                        {
                            modelload.GroupCards(false);
                        Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
                        FightingFormula.CardGroupPower(TargetGroupID));
                        }
                    }
                    else if (btn == GroupBtn_2)                      //队伍按钮二
                    {
                        // Removes a tip left by an earlier press before the group check, so tips
                        // do not stack.
                        isDestory = true;
                        DestoryTipImmediately();
                        if (isOpenGroup_2 == true)
                        {
                            PlayerData.Instance.CurrentGroupID = 1;
                            GameApp.Instance.SelfData.CurrentGroupID = 1;
                            CheckTeamSprite(1); modelload.DestoryModel();
                        if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
                        {
                            modelload.GroupCards(true);
                            Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + Pvp.power;
                        }
                        else
                        {
                            modelload.GroupCards(false);
                            Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
                        FightingFormula.CardGroupPower(TargetGroupID));
                        }
                        }
                        else
                        {
                            SetupTeamGroupTip(CommonData.Instance.TranslatedString(5040051));
                        }
                    }
                    else if (btn == GroupBtn_3)                       //队伍按钮三
                    {
                        isDestory = true;
                        DestoryTipImmediately();
                        if (isOpenGroup_3 == true)
                        {
                            PlayerData.Instance.CurrentGroupID = 2;
                            GameApp.Instance.SelfData.CurrentGroupID = 2;
                            CheckTeamSprite(2); modelload.DestoryModel();
                        if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
                        {
                            modelload.GroupCards(true);
                            Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + Pvp.power;
                        }
                        else
                        {
                            modelload.GroupCards(false);
                            Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
                        FightingFormula.CardGroupPower(TargetGroupID));
                        }
                        }
                        else
                        {
                            SetupTeamGroupTip(CommonData.Instance.TranslatedString(5040052));
                        }
                    }
                    else if (btn == GroupBtn_4)                      //队伍按钮四
                    {
                        isDestory = true;
                        DestoryTipImmediately();
                        if (isOpenGroup_4 == true)
                        {
                            PlayerData.Instance.CurrentGroupID = 3;
                            GameApp.Instance.SelfData.CurrentGroupID = 3;
                            CheckTeamSprite(3); modelload.DestoryModel();
                        modelload.GroupCards(false);
                        if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
                        {
                            modelload.GroupCards(true);
                            Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + Pvp.power;
                        }
                        else
                        {
                            modelload.GroupCards(false);
                            Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
                        FightingFormula.CardGroupPower(TargetGroupID));
                        }
                        }
                        else
                        {
                            SetupTeamGroupTip(CommonData.Instance.TranslatedString(5040053));
                        }
                    }
                    else if (btn == GroupBtn_5)                       //队伍按钮五
                    {
                        isDestory = true;
                        DestoryTipImmediately();
                        if (isOpenGroup_5 == true)
                        {
                            PlayerData.Instance.CurrentGroupID = 4;
                            GameApp.Instance.SelfData.CurrentGroupID = 4;
                            CheckTeamSprite(4); modelload.DestoryModel();
                        if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
                        {
                            modelload.GroupCards(true);
                            Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + Pvp.power;
                        }
                        else
                        {
                            modelload.GroupCards(false);
                            Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
                        FightingFormula.CardGroupPower(TargetGroupID));
                        }
                        }
                        else
                        {
                            SetupTeamGroupTip(CommonData.Instance.TranslatedString(5040054));
                        }
                    }
                    else if (btn == SortBtn)                               //排序选项按钮
                    {
                        Debug.Log("SortBtn");
                        // Toggles the sort option panel between open (y 0) and closed (y -300);
                        // isExpansion records which state it was last sent to.
                        if (isExpansion == false)
                        {
                            isExpansion = true;
                            TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, 0,
                                                                RuleContent.transform.localPosition.z));
                        }
                        else
                        {
                            isExpansion = false;
                            TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300,
                                                                RuleContent.transform.localPosition.z));
                        }
                        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.BCContingentPage, UIButtonRecordTable.buttonName.ExpeditionSort);
                    }
                    else if (btn == AutoBtn)
                    {
                        Debug.Log("AutoBtn");

                        // Every auto-format path requires BountyChallengePage.canBattle; without
                        // it the press does nothing.
                        if (BountyChallengePage.canBattle == true)
                        {
                            CourseManager.Instance.NextStepForSendMessage();
                            // AutoBtn always uses type 1 with the index overload. It can pick only
                            // generals shown in the scroll list, or those listed in DicMemberState
                            // with a state other than 1.
                            AutoFormat(1, BCContingentPage.TargetGroupID);
                            Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
                        FightingFormula.CardGroupPower(TargetGroupID));
                            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.BCContingentPage, UIButtonRecordTable.buttonName.ExpeditionAuto);
                        }

                    }
                    else if (btn == AutoCombat)
                    {
                        if (BountyChallengePage.canBattle == true)
                        {
                            // Uses the index overload in rank-battle mode or when Pvp.IsMoneyMoney
                            // is set, and the overload that takes any available general otherwise.
                            if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)" || Pvp.IsMoneyMoney)//如果是进入塔防，跳过该步骤
                            {
                                AutoFormat(1, BCContingentPage.TargetGroupID);
                                Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
                        FightingFormula.CardGroupPower(TargetGroupID));
                            }
                            else
                            {
                                AutoFormat(1);
                                Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
                        FightingFormula.CardGroupPower(TargetGroupID));
                            }
                            if (isAuto)
                            {
                                isAuto = false;
                                TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300,
                                                                    AutoContent.transform.localPosition.z));
                            }
                        }
                    }
                    else if (btn == AutoSpeed)
                    {
                        if (BountyChallengePage.canBattle == true)
                        {
                            if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)" || Pvp.IsMoneyMoney)
                            {
                                AutoFormat(2, BCContingentPage.TargetGroupID);
                                Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
                        FightingFormula.CardGroupPower(TargetGroupID));
                            }
                            else
                            {
                                AutoFormat(2);
                                Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
                        FightingFormula.CardGroupPower(TargetGroupID));
                            }
                            if (isAuto)
                            {
                                isAuto = false;
                                TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300,
                                                                    AutoContent.transform.localPosition.z));
                            }
                        }
                    }
                    else if (btn == AutoPower)
                    {
                        if (BountyChallengePage.canBattle == true)
                        {
                            if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)" || Pvp.IsMoneyMoney)
                            {
                                AutoFormat(3, BCContingentPage.TargetGroupID);
                                Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
                        FightingFormula.CardGroupPower(TargetGroupID));
                            }
                            else
                            {
                                AutoFormat(3);
                                Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
                        FightingFormula.CardGroupPower(TargetGroupID));
                            }
                            if (isAuto)
                            {
                                isAuto = false;
                                TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300,
                                                                    AutoContent.transform.localPosition.z));
                            }
                        }
                    }
                    else if (btn == AutoDefense)
                    {
                        if (BountyChallengePage.canBattle == true)
                        {
                            if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)" || Pvp.IsMoneyMoney)
                            {
                                AutoFormat(4, BCContingentPage.TargetGroupID);
                                Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
                        FightingFormula.CardGroupPower(TargetGroupID));
                            }
                            else
                            {
                                AutoFormat(4);
                                Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
                        FightingFormula.CardGroupPower(TargetGroupID));
                            }
                            if (isAuto)
                            {
                                isAuto = false;
                                TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300,
                                                                    AutoContent.transform.localPosition.z));
                            }
                        }
                    }
                    else if (btn == AutoWeapon)
                    {
                        if (BountyChallengePage.canBattle == true)
                        {
                            if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)" || Pvp.IsMoneyMoney)
                            {
                                AutoFormat(5, BCContingentPage.TargetGroupID);
                                Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
                        FightingFormula.CardGroupPower(TargetGroupID));
                            }
                            else
                            {
                                AutoFormat(5);
                                Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263),
                        FightingFormula.CardGroupPower(TargetGroupID));
                            }
                            if (isAuto)
                            {
                                isAuto = false;
                                TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300,
                                                                    AutoContent.transform.localPosition.z));
                            }
                        }
                    }
                    else if (btn == LevelSortBtn)                          //等级排序按钮
                    {
                        // Changing the sort mode drops the built lists and calls ShowMartial
                        // directly. LoadCardObj is still true, so the existing buttons are rebound
                        // in the new order rather than recreated. The option panel is then closed
                        // if it was open.
                        GeneralList = null;
                        CallList = null;
                        FragmentList = null;
                        SortType = 0;
                        sortLabel.text = sortLabelID[SortType];

                        ShowMartial();
                        if (isExpansion == true)
                        {
                            isExpansion = false;
                            TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300,
                                                                RuleContent.transform.localPosition.z));
                        }
                    }
                    else if (btn == StarSortBtn)                           //星级排序按钮
                    {
                        GeneralList = null;
                        CallList = null;
                        FragmentList = null;
                        SortType = 1;
                        sortLabel.text = sortLabelID[SortType];

                        ShowMartial();
                        if (isExpansion == true)
                        {
                            isExpansion = false;
                            TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300,
                                                                RuleContent.transform.localPosition.z));
                        }
                    }
                    else if (btn == ClassSortBtn)                          //品质排序按钮
                    {
                        GeneralList = null;
                        CallList = null;
                        FragmentList = null;
                        SortType = 2;
                        sortLabel.text = sortLabelID[SortType];

                        ShowMartial();
                        if (isExpansion == true)
                        {
                            isExpansion = false;
                            TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300,
                                                                RuleContent.transform.localPosition.z));
                        }
                    }
                    else if (btn == ForceSortBtn)                          //武力排序按钮
                    {
                        GeneralList = null;
                        CallList = null;
                        FragmentList = null;
                        SortType = 3;
                        sortLabel.text = sortLabelID[SortType];

                        ShowMartial();
                        if (isExpansion == true)
                        {
                            isExpansion = false;
                            TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300,
                                                                RuleContent.transform.localPosition.z));
                        }
                    }
                    else if (btn == TypeSortBtn)                          //类型排序按钮
                    {
                        GeneralList = null;
                        CallList = null;
                        FragmentList = null;
                        SortType = 4;
                        sortLabel.text = sortLabelID[SortType];

                        ShowMartial();
                        if (isExpansion == true)
                        {
                            isExpansion = false;
                            TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300,
                                                                RuleContent.transform.localPosition.z));
                        }
                    }
                    else if (btn == QandA_Btn)                    //问号按钮
                    {
                        Debug.Log("QandA_Btn");

                        FakeHiding();
                        // FakeHiding runs before the push, so this page is rebuilt through
                        // BackShow on return. FriendSkillPage receives TargetGroupID and the
                        // current model loader.
                        FriendSkillPage page = Main.Instance.PageManager.PushPage("FriendSkillPage") as FriendSkillPage;
                        page.SetUpByModelLoad(BCContingentPage.TargetGroupID, modelload, false);
                        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.BCContingentPage, UIButtonRecordTable.buttonName.ExpeditionFriendSkill);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Enables every group button.
    /// </summary>
    void StartTeamSprite(int number)
    {
        for (int i = 0; i < UIButtonList.Count; i++)
        {
            UIButtonList[i].GetComponent<UIButton>().isEnabled = true;
        }

    }

    /// <summary>
    /// Re-enables all group buttons, then disables the pressed one to mark it as current. It
    /// depends on UIButton.current, which NGUI sets during a click callback, so it belongs inside
    /// OnBtnClicked.
    /// </summary>
    void CheckTeamSprite(int number)
    {
        for (int i = 0; i < UIButtonList.Count; i++)
        {
            UIButtonList[i].GetComponent<UIButton>().isEnabled = true;
        }
        UIButton.current.GetComponent<UIButton>().isEnabled = false;
    }

    /// <summary>
    /// Instantiates the tip prefab under TeamGroupTip and keeps it in Tip, so DestoryTipImmediately
    /// can remove it on the next group press.
    /// </summary>
    void SetupTeamGroupTip(string info)
    {
        Tip = NGUITools.AddChild(this.TeamGroupTip, Resources.Load("UILocal/Prefabs/TeamGroupTip") as GameObject);
        Tip.GetComponent<TeamGroupTip>().ShowTip(info, string.Empty, 0);
    }

    /// <summary>
    /// An empty slot 0 blocks the start with a message box. Otherwise TeamCards are written into
    /// the group's ID list, the group is sent through FormCardGroup and the battle is started on
    /// the ExpeditionPage found by its clone name, which must exist in the scene.
    /// </summary>
    void ExpeditionStart()
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (GameApp.Instance.SelfData.CardGroupList[TargetGroupID][0] == string.Empty)
            {
                //提示玩家没有选择主角不予出战
                UIMessageBoxInfo msgBox = new UIMessageBoxInfo();
                msgBox.title = CommonData.Instance.TranslatedString(5000031);
                msgBox.infomation = CommonData.Instance.TranslatedString(5070028);
                msgBox.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(msgBox, this.PagePanel.gameObject, new System.Action[1]);
                return;
            }
            ChangeGroupMember(TargetGroupID, TeamCards);
            GameApp.Instance.MsgHandler.FormCardGroup(TargetGroupID, GameApp.Instance.SelfData.CardGroupList[TargetGroupID]);
            GameApp.Instance.SelfData.IsCardGroupListDirty = false;
            //开始探险
            GameObject.Find("ExpeditionPage(Clone)").GetComponent<ExpeditionPage>().StartExpeditionBattle();
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.BCContingentPage, UIButtonRecordTable.buttonName.ExpeditionStart);
        }
    }
    #endregion

    #region Auto Group Format
    /// <summary>
    /// Rewrites the group's ID list from cardSelect, with generals filling slots 0 to 2 and
    /// equipment filling slots 3 to 6. The group's list must have at least MaxSelect (7) entries.
    /// </summary>
    private List<string> ChangeGroupMember(int groupIndex, Card[] cardSelect)
    {
        List<string> thisTmpSelect = new List<string>();
        thisTmpSelect.AddRange(CardGroupsID[groupIndex]);

        bool generalEmpty = true;
        bool equipmentEmpty = true;

        for (int i = 0; i < cardSelect.Length; ++i)
        {
            if (cardSelect[i] != null)
            {
                if (cardSelect[i].Info.Type == CardType.General)
                    generalEmpty = true;
                if (cardSelect[i].Info.Type == CardType.Equipment)
                    equipmentEmpty = true;
            }
        }

        // With these flags set, the general slots and then the equipment slots are blanked before
        // being refilled.
        if (generalEmpty)
        {
            for (int i = 0; i < MaxGeneral; ++i)
            {
                thisTmpSelect[i] = string.Empty;
            }
        }

        if (equipmentEmpty)
        {
            for (int i = MaxGeneral; i < MaxSelect; ++i)
            {
                thisTmpSelect[i] = string.Empty;
            }
        }

        // A null entry still advances the index for its position, so TeamCards {A, null, B} (all
        // generals) yields "A", "", "B" in slots 0 to 2. A card that is neither general nor
        // equipment takes no slot and advances neither index.
        int generalIndex = 0;
        int equipIndex = MaxGeneral;
        for (int i = 0; i < cardSelect.Length; ++i)
        {
            if (cardSelect[i] != null)
            {
                if (cardSelect[i].Info.Type == CardType.General)
                {
                    thisTmpSelect[generalIndex] = cardSelect[i].ID;
                    generalIndex++;
                }
                if (cardSelect[i].Info.Type == CardType.Equipment)
                {
                    thisTmpSelect[equipIndex] = cardSelect[i].ID;
                    equipIndex++;
                }
            }
            else
            {
                if (i < MaxGeneral)
                {
                    generalIndex++;
                }
                else
                {
                    equipIndex++;
                }
            }
        }

        // Replaces the whole inner list in SelfData.CardGroupList, so code holding a reference to
        // the old inner list does not see the new IDs.
        CardGroupsID[groupIndex] = thisTmpSelect;
        return CardGroupsID[groupIndex];
    }

    /// <summary>
    /// Picks the top three generals by Power for CurrentGroup, skipping cards whose rank-battle
    /// state is 1. Types 0 and 1 consider every such general, and types 2 to 5 keep only Camp 1 to
    /// 4. If a camp has no general, the group stays as it was, but the stored type and the label
    /// still change. The group list is marked dirty at the end.
    /// </summary>
    private void AutoFormat(int type)
    {
        List<Card> GeneralList = new List<Card>();
        foreach(Card card in AllCardList)
        {
            if (card.Info.Type == CardType.General)
            {
                if (PvpRankBattle.DicMemberState.ContainsKey(card.ID))
                {
                    if (PvpRankBattle.DicMemberState[card.ID].State != 1)
                    {
                        GeneralList.Add(card);
                    }
                }
                else
                {
                    GeneralList.Add(card);
                }
                
            }
        }

        switch (type)
        {
            case 0:
            case 1:
                for (int i = 0; i < 3; i++)
                {
                    GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                    TeamCards[i] = null;
                }
                GeneralList.Sort((Card x, Card y) =>
                {
                    return this.Power(x, y);
                });
                // With fewer than three candidates, the remaining slots stay empty because all
                // three were cleared first.
                for (int i = 0; i < GeneralList.Count; i++)
                {
                    if (i < 3)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = GeneralList[i].ID;
                        TeamCards[i] = GeneralList[i];
                    }
                }
                // Writes the type into this group's character and keeps the others. With stored
                // "000000", CurrentGroup 2 and type 1, the result is "001000". Each case below
                // builds the string the same way.
                string TearmGoupIDTmp = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TearmGoupIDTmp = TearmGoupIDTmp + type;
                    }
                    else
                    {
                        TearmGoupIDTmp = TearmGoupIDTmp + GroupTeamID[i];
                    }
                }
                GroupTeamID = TearmGoupIDTmp;
                AutoGroupLabel.text = CommonData.Instance.TranslatedString(TypeID[type]);
                // Models are rebuilt in normal mode after the slots change. The camp cases do this
                // only when they changed the group.
                modelload.DestoryModel();
                modelload.GroupCards(false);
                break;
            case 2:
                // Camp filter for type 2; types 3, 4 and 5 below use Camp 2, 3 and 4 in the same
                // way.
                List<Card> GeneralList1 = new List<Card>();
                foreach (Card card in GeneralList)
                {
                    if (card.Info.Camp == 1)
                    {
                        GeneralList1.Add(card);
                    }
                }
                if (GeneralList1.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                        TeamCards[i] = null;
                    }
                    GeneralList1.Sort((Card x, Card y) =>
                    {
                        return this.Power(x, y);
                    });
                    for (int i = 0; i < GeneralList1.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = GeneralList1[i].ID;
                            TeamCards[i] = GeneralList1[i];
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards(false);
                }
                string TearmGoupIDTmp1 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TearmGoupIDTmp1 = TearmGoupIDTmp1 + type;
                    }
                    else
                    {
                        TearmGoupIDTmp1 = TearmGoupIDTmp1 + GroupTeamID[i];
                    }
                }
                GroupTeamID = TearmGoupIDTmp1;
                AutoGroupLabel.text = CommonData.Instance.TranslatedString(TypeID[type]);

                GeneralList1.Clear();
                GeneralList1 = null;
                break;
            case 3:
                List<Card> GeneralList2 = new List<Card>();
                foreach (Card card in GeneralList)
                {
                    if (card.Info.Camp == 2)
                    {
                        GeneralList2.Add(card);
                    }
                }
                if (GeneralList2.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                        TeamCards[i] = null;
                    }
                    GeneralList2.Sort((Card x, Card y) =>
                    {
                        return this.Power(x, y);
                    });
                    for (int i = 0; i < GeneralList2.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = GeneralList2[i].ID;
                            TeamCards[i] = GeneralList2[i];
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards(false);
                }
                string TearmGoupIDTmp2 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TearmGoupIDTmp2 = TearmGoupIDTmp2 + type;
                    }
                    else
                    {
                        TearmGoupIDTmp2 = TearmGoupIDTmp2 + GroupTeamID[i];
                    }
                }
                GroupTeamID = TearmGoupIDTmp2;
                AutoGroupLabel.text = CommonData.Instance.TranslatedString(TypeID[type]);

                GeneralList2.Clear();
                GeneralList2 = null;
                break;
            case 4:
                List<Card> GeneralList3 = new List<Card>();
                foreach (Card card in GeneralList)
                {
                    if (card.Info.Camp == 3)
                    {
                        GeneralList3.Add(card);
                    }
                }
                if (GeneralList3.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                        TeamCards[i] = null;
                    }
                    GeneralList3.Sort((Card x, Card y) =>
                    {
                        return this.Power(x, y);
                    });
                    for (int i = 0; i < GeneralList3.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = GeneralList3[i].ID;
                            TeamCards[i] = GeneralList3[i];
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards(false);
                }
                string TearmGoupIDTmp3 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TearmGoupIDTmp3 = TearmGoupIDTmp3 + type;
                    }
                    else
                    {
                        TearmGoupIDTmp3 = TearmGoupIDTmp3 + GroupTeamID[i];
                    }
                }
                GroupTeamID = TearmGoupIDTmp3;
                AutoGroupLabel.text = CommonData.Instance.TranslatedString(TypeID[type]);

                GeneralList3.Clear();
                GeneralList3 = null;
                break;
            case 5:
                List<Card> GeneralList4 = new List<Card>();
                foreach (Card card in GeneralList)
                {
                    if (card.Info.Camp == 4)
                    {
                        GeneralList4.Add(card);
                    }
                }
                if (GeneralList4.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                        TeamCards[i] = null;
                    }
                    GeneralList4.Sort((Card x, Card y) =>
                    {
                        return this.Power(x, y);
                    });
                    for (int i = 0; i < GeneralList4.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = GeneralList4[i].ID;
                            TeamCards[i] = GeneralList4[i];
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards(false);
                }
                string TearmGoupIDTmp4 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TearmGoupIDTmp4 = TearmGoupIDTmp4 + type;
                    }
                    else
                    {
                        TearmGoupIDTmp4 = TearmGoupIDTmp4 + GroupTeamID[i];
                    }
                }
                GroupTeamID = TearmGoupIDTmp4;
                AutoGroupLabel.text = CommonData.Instance.TranslatedString(TypeID[type]);

                GeneralList4.Clear();
                GeneralList4 = null;
                break;
        }

        // Set on every path, including a camp with no match, so IsCardGroupListDirty alone does
        // not mean the slots changed.
        GameApp.Instance.SelfData.IsCardGroupListDirty = true;
    }

    /// <summary>
    /// Like AutoFormat(type), but it writes the slots of CurrentGroupIndex, reloads the models in
    /// PVP mode and leaves AutoGroupLabel untouched. A general missing from DicMemberState is taken
    /// only if a scroll button currently shows it.
    /// </summary>
    private void AutoFormat(int type, int CurrentGroupIndex)
    {
        List<Card> GeneralList = new List<Card>();
        GeneralList.Clear();
        foreach (Card card in AllCardList)
        {
            if (card.Info.Type == CardType.General)
            {
                if (PvpRankBattle.DicMemberState.ContainsKey(card.ID))
                {
                    if (PvpRankBattle.DicMemberState[card.ID].State != 1)
                    {
                        Debug.Log("add card 1");
                        GeneralList.Add(card);
                    }
                }
                else
                {
                    Debug.Log("add card 2");
                    Debug.Log("general card id:" + card.ID);
                    bool findCard = false;
                    // martialList must be non-null here. It is created in SetupMain and filled by
                    // ShowMartial, and FakeHiding nulls it.
                    foreach (GameObject martial in martialList)
                    {
                        BCGroupCardButton ShowCard = martial.GetComponent<BCGroupCardButton>();
                        if (ShowCard.showCard != null && ShowCard.showCard.ID == card.ID)
                        {
                            findCard = true;
                            break;
                        }
                    }
                    if(findCard)
                    GeneralList.Add(card);
                }
            }
        }
        Debug.Log("GeneralList count:" + GeneralList.Count);
        switch (type)
        {
            case 0:
            case 1:
                for (int i = 0; i < 3; i++)
                {
                    GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                    TeamCards[i] = null;
                }
                GeneralList.Sort((Card x, Card y) =>
                {
                    return this.Power(x, y);
                });
                for (int i = 0; i < GeneralList.Count; i++)
                {
                    if (i < 3)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = GeneralList[i].ID;
                        TeamCards[i] = GeneralList[i];
                    }
                }
                // Positions in the GroupTeamID string follow CurrentGroup, that is TargetGroupID.
                // Every call in OnBtnClicked also passes TargetGroupID as the index, so the two
                // agree.
                string TearmGoupIDTmp = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TearmGoupIDTmp = TearmGoupIDTmp + type;
                    }
                    else
                    {
                        TearmGoupIDTmp = TearmGoupIDTmp + GroupTeamID[i];
                    }
                }
                GroupTeamID = TearmGoupIDTmp;
                modelload.DestoryModel();
                modelload.GroupCards(true);
                break;
            case 2:
                List<Card> GeneralList1 = new List<Card>();
                foreach (Card card in GeneralList)
                {
                    if (card.Info.Camp == 1)
                    {
                        GeneralList1.Add(card);
                    }
                }
                if (GeneralList1.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                        TeamCards[i] = null;
                    }
                    GeneralList1.Sort((Card x, Card y) =>
                    {
                        return this.Power(x, y);
                    });
                    for (int i = 0; i < GeneralList1.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = GeneralList1[i].ID;
                            TeamCards[i] = GeneralList1[i];
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards(true);
                }
                string TearmGoupIDTmp1 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TearmGoupIDTmp1 = TearmGoupIDTmp1 + type;
                    }
                    else
                    {
                        TearmGoupIDTmp1 = TearmGoupIDTmp1 + GroupTeamID[i];
                    }
                }
                GroupTeamID = TearmGoupIDTmp1;

                GeneralList1.Clear();
                GeneralList1 = null;
                break;
            case 3:
                List<Card> GeneralList2 = new List<Card>();
                foreach (Card card in GeneralList)
                {
                    if (card.Info.Camp == 2)
                    {
                        GeneralList2.Add(card);
                    }
                }
                if (GeneralList2.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                        TeamCards[i] = null;
                    }
                    GeneralList2.Sort((Card x, Card y) =>
                    {
                        return this.Power(x, y);
                    });
                    for (int i = 0; i < GeneralList2.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = GeneralList2[i].ID;
                            TeamCards[i] = GeneralList2[i];
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards(true);
                }
                string TearmGoupIDTmp2 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TearmGoupIDTmp2 = TearmGoupIDTmp2 + type;
                    }
                    else
                    {
                        TearmGoupIDTmp2 = TearmGoupIDTmp2 + GroupTeamID[i];
                    }
                }
                GroupTeamID = TearmGoupIDTmp2;

                GeneralList2.Clear();
                GeneralList2 = null;
                break;
            case 4:
                List<Card> GeneralList3 = new List<Card>();
                foreach (Card card in GeneralList)
                {
                    if (card.Info.Camp == 3)
                    {
                        GeneralList3.Add(card);
                    }
                }
                if (GeneralList3.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                        TeamCards[i] = null;
                    }
                    GeneralList3.Sort((Card x, Card y) =>
                    {
                        return this.Power(x, y);
                    });
                    for (int i = 0; i < GeneralList3.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = GeneralList3[i].ID;
                            TeamCards[i] = GeneralList3[i];
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards(true);
                }
                string TearmGoupIDTmp3 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TearmGoupIDTmp3 = TearmGoupIDTmp3 + type;
                    }
                    else
                    {
                        TearmGoupIDTmp3 = TearmGoupIDTmp3 + GroupTeamID[i];
                    }
                }
                GroupTeamID = TearmGoupIDTmp3;

                GeneralList3.Clear();
                GeneralList3 = null;
                break;
            case 5:
                List<Card> GeneralList4 = new List<Card>();
                foreach (Card card in GeneralList)
                {
                    if (card.Info.Camp == 4)
                    {
                        GeneralList4.Add(card);
                    }
                }
                if (GeneralList4.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                        TeamCards[i] = null;
                    }
                    GeneralList4.Sort((Card x, Card y) =>
                    {
                        return this.Power(x, y);
                    });
                    for (int i = 0; i < GeneralList4.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = GeneralList4[i].ID;
                            TeamCards[i] = GeneralList4[i];
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards(true);
                }
                string TearmGoupIDTmp4 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TearmGoupIDTmp4 = TearmGoupIDTmp4 + type;
                    }
                    else
                    {
                        TearmGoupIDTmp4 = TearmGoupIDTmp4 + GroupTeamID[i];
                    }
                }
                GroupTeamID = TearmGoupIDTmp4;

                GeneralList4.Clear();
                GeneralList4 = null;
                break;
        }

        GameApp.Instance.SelfData.IsCardGroupListDirty = true;
    }

    /// <summary>
    /// Same integer formula as ForceGeneralSort: HP 1000, skill 300, attack 200 and int 100 give
    /// 750.
    /// </summary>
    private int Power(Card card)
    {
        int Power = (card.HealthPoint / 2) + (card.SKillPoint / 3) + ((card.AttackValue + card.IntPoint) / 2);
        return Power;
    }

    /// <summary>
    /// Returns Power2 - Power1, so sorting with it puts the strongest card first. Powers 750 and
    /// 900 give 900 - 750 = 150, which places the 900 card ahead.
    /// </summary>
    private int Power(Card card1, Card card2)
    {
        int Power1 = (card1.HealthPoint / 2) + (card1.SKillPoint / 3) + ((card1.AttackValue + card1.IntPoint) / 2);
        int Power2 = (card2.HealthPoint / 2) + (card2.SKillPoint / 3) + ((card2.AttackValue + card2.IntPoint) / 2);
        return Power2 - Power1;
    }
    #endregion

    #region 测试代码

    /// <summary>
    /// Destroys the last tip if it still exists. Tip keeps pointing at the destroyed object, which
    /// Unity then compares equal to null.
    /// </summary>
    void DestoryTipImmediately()
    {
        if (Tip != null)
        {
            GameObject.Destroy(Tip);
        }
    }

    /// <summary>
    /// Shows a message box on this page's panel with centred text and a one-element action array
    /// whose entry is null.
    /// </summary>
    public void ShowNoMainGereralChoose()
    {
        UIMessageBoxInfo msgBox = new UIMessageBoxInfo();
        msgBox.title = string.Empty;
        msgBox.infomation = CommonData.Instance.TranslatedString(5000163);
        msgBox.okString = CommonData.Instance.TranslatedString(5000014);
        msgBox.infoPivot = UIWidget.Pivot.Center;
        UIMessageBox.Show(msgBox, panel.GetComponent<UIPanel>(), new System.Action[1]);
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
    #endregion

    #region 清除数据
    /// <summary>
    /// Tears down what SetupMain built while keeping panel. Flags and lists are reset, contents
    /// (with the widget prefab and BCModelLoad) and the top title are destroyed, and contents is
    /// nulled so SetupUIWidgets rebuilds on the next Show or BackShow. It runs before another page
    /// is pushed and from Hide.
    /// </summary>
    public void FakeHiding()
    {
        isInfoOpen = false;
        LoadCardObj = false;

        GeneralList = null;
        CallList = null;
        FragmentList = null;
        FetterList = null;
        UIButtonList = null;
        martialList = null;
        CourseNeedCardList = null;
        CourseNeedCardTearList = null;
        CourseNeedDismantleList = null;
        leastRankUpCard = null;
        leastRankUpTearCard = null;
        leastDismantleCard = null;
        
        // GameObject.Destroy takes effect at the end of the frame, so these objects still exist
        // for the rest of the current one.
        GameObject.Destroy(contents);
        GameObject.Destroy(anitop);
        CleanPart();
    }

    /// <summary>
    /// Only nulls contents; the destroy itself happens in FakeHiding.
    /// </summary>
    void CleanPart()
    {
        contents = null;
    }

    /// <summary>
    /// Also drops panel, so a later SetupUIWidgets creates a new one under the manager's panel.
    /// </summary>
    void CleanUp()
    {
        CleanPart();
        panel = null;
    }
    #endregion
}
