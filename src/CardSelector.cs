/*
 * Shows the player's card album in a paged TouchScrollPanel and lets the user pick cards in one of
 * several modes: a single pick, a multi pick, bag browsing, surpass, feeding, or editing a battle
 * group. The static Show and ShowData methods instantiate the prefab and call an Initialize
 * overload. Initialize stores the properties and mode flags, then GeneralInitialize sorts the
 * album into per-tab lists. SetupUIWidgets then builds the top and bottom bars, the scroll panel
 * and the arrows, and picks the first page. Each click goes through OnTSPButtonClick, which
 * updates _cardsOnSelect, asks GetEnableListFN for fresh enable states and, in the group editor,
 * copies the choice into group slots (0-2 for generals, 3-6 for equipment). The page shares
 * several values with the singletons Main.Instance and GameApp.Instance.SelfData: the sort type,
 * the saved page indexes, SelectEditCardID, the IsClickBtn click lock and the group data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game;
using System.Text.RegularExpressions;

/// <summary>
/// A UIPageControl subclass. Unity calls Start after Show has already run Initialize, so Start can
/// read the mode flags and the properties that Initialize set.
/// </summary>
public class CardSelector : UIPageControl
{
	/// <summary>
	/// Static, so every instance shares it. OnTSPButtonClick_Overview sets it to the CardGroup key
	/// of the overview item that was clicked.
	/// </summary>
	public static int ActCardGroup = 0;
    #region Property
    /// <summary>
    /// Holds the caller's settings for single-pick mode. It is filled only by the SingleProperties
    /// overloads.
    /// </summary>
    public CardSelector.SingleProperties singleProp;
    /// <summary>
    /// Holds the caller's settings for multi-pick mode. It is filled only by the MultiProperties
    /// overload.
    /// </summary>
    private CardSelector.MultiProperties multiProp;
    /// <summary>
    /// Points at whichever of singleProp or multiProp the Initialize overload received. The code
    /// that both modes share reads only this field, and the code for one mode reads the typed field
    /// after checking _isMultiSelect.
    /// </summary>
    private CardSelector.Properties currentProperties = null;

    /// <summary>
    /// Set to true only by the MultiProperties Initialize overload. It decides whether a click
    /// toggles membership in _cardsOnSelect or calls the single-select callback.
    /// </summary>
    private bool _isMultiSelect = false;
    /// <summary>
    /// Holds the current selection. In the group editor the list is positional: indexes 0-2 are
    /// general slots, 3-6 are equipment slots, and null means an empty slot, so the list is never
    /// shortened there. Elsewhere cards are simply added and removed.
    /// </summary>
    private List<Card> _cardsOnSelect;
    /// <summary>
    /// Maps card ID to its CardEnable state. It is rebuilt through GetEnableListFN after each
    /// change, and a missing ID is treated as Normal.
    /// </summary>
    private Dictionary<string, CardEnable> _enableList;
    /// <summary>
    /// The list the caller and the surpass layout read. RefreashCardListShow rebuilds it, and
    /// GeneralInitialize then replaces it with the caller's cardListShow.
    /// </summary>
    public List<Card> CardListShow;
    /// <summary>
    /// Every album card that is not a General. It is filled only by GeneralInitialize.
    /// </summary>
    private List<Card> CardListShow_Props = new List<Card>();
    /// <summary>
    /// Non-general cards whose Usage is RankUp. This list feeds the bag's first tab (m_Class 0).
    /// </summary>
    private List<Card> CardListShow_Equipment = new List<Card>();
    /// <summary>
    /// The subset of the RankUp cards whose WeaponType is not 22. It feeds the group editor's
    /// equipment tab.
    /// </summary>
    private List<Card> New_CardListShow_Equipment = new List<Card>();
    /// <summary>
    /// Non-general, non-RankUp cards, filtered by feedCardType. This list feeds the bag's second
    /// tab (m_Class 1).
    /// </summary>
    private List<Card> CardListShow_Evolution = new List<Card>();
    /// <summary>
    /// General cards only. This list feeds the group editor's general tab.
    /// </summary>
    private List<Card> CardListShow_General = new List<Card>();
    /// <summary>
    /// Scratch list that InsertUsingCardToFront builds outside group mode. It then becomes the new
    /// CardListShow_Equipment.
    /// </summary>
    private List<Card> EquipmentSort = null;
    public int surpass = 0;
    public UIPageManager manager;
    /// <summary>
    /// In group mode, selects which tab is shown. General shows CardListShow_General, and the
    /// Fragment value shows New_CardListShow_Equipment.
    /// </summary>
    private int GroupType = (int)CardBtnType.General;
    /// <summary>
    /// The bag tab: 0 shows CardListShow_Equipment and 1 shows CardListShow_Evolution. Its value is
    /// saved per account through LastBagPageID.
    /// </summary>
    private int m_Class = 0;
    private int OverViewTotalBag = 0;

    /// <summary>
    /// At most one selection-tip effect exists at a time. SetSelectCardTip destroys the old one
    /// before it creates another.
    /// </summary>
    private GameObject TipParticle = null;

    public enum FeedCardType
    {
        Normal = 0,
        LevelUp = 1,
        SkillUp = 2,
    }

    /// <summary>
    /// Copied from MultiProperties. It decides which non-general, non-RankUp cards land in
    /// CardListShow_Evolution.
    /// </summary>
    public FeedCardType feedCardType = FeedCardType.Normal;

    /// <summary>
    /// Gives outside code and the item makers one handle on the active settings, whatever the mode.
    /// </summary>
    public CardSelector.Properties Prop
    {
        get
        {
            return currentProperties;
        }
    }

    /// <summary>
    /// Collects every CardButton the item makers produced, without duplicates.
    /// RefreashCardButtonsState walks this list to repaint the selection and enable states.
    /// </summary>
    List<CardButton> tspItems = new List<CardButton>();
    /// <summary>
    /// The only line that names this list.
    /// </summary>
    List<GameObject> BtnAll = new List<GameObject>();
    /// <summary>
    /// The scroll panel is placed here, off screen to the right, and then tweened to the centre.
    /// LeaveFunction tweens it off the other side to -1024.
    /// </summary>
    Vector3 tspPos = new Vector3(1024f, -55f, 0);

    /// <summary>
    /// Top-left slot of the normal grid. OnTSPLayoutPage adds xShift per column and yShift per row
    /// to it.
    /// </summary>
    Vector3 firstItemPos = new Vector3(-340f, 123f, 0f);
    /// <summary>
    /// Top-left slot of the surpass layout, where items fill columns of four.
    /// </summary>
    Vector3 firstSurpassItemPos = new Vector3(-215f, 123f, 0);

    /// <summary>
    /// ID given to the placeholder "remove" card that RefreashCardListShow puts first. A click on
    /// it calls OnCardRemove instead of selecting.
    /// </summary>
    private string removeBtnID = CardButton.removeCardID;

    /// <summary>
    /// Column step of the normal grid. With itemPreLine at 6, item 7 lands at x = -340 + 135 * 1 =
    /// -205.
    /// </summary>
    float xShift = 135f;
    /// <summary>
    /// Row step of the normal grid. Item 7 is in row 7 / 6 = 1, so y = 123 - 123 = 0.
    /// </summary>
    float yShift = -123f;

    /// <summary>
    /// Column step of the surpass layout. Item 5 is in column 5 / 4 = 1, so x = -215 + 420 = 205.
    /// </summary>
    float xShiftSurpass = 420f;
    /// <summary>
    /// Row step of the surpass layout. Item 5 is in row 5 % 4 = 1, so y = 123 - 100 = 23.
    /// </summary>
    float yShiftSurpass = -100f;

    /// <summary>
    /// The left team panel (UITeamGroup). AddGroupsToAniGroup creates it only once, and later calls
    /// see it is not null and return.
    /// </summary>
    private GameObject GeneralCardGroup = null;
    /// <summary>
    /// The right equipment panel (TeamEquipment). SetupEquiScreen creates it once, on the same
    /// guard pattern.
    /// </summary>
    private GameObject EquipmentCardGroup = null;
    /// <summary>
    /// The panel's sort button. OnBtnClicked sends clicks on it to the reset handler.
    /// </summary>
    private GameObject CardGroupSort = null;
    private List<GameObject> AbilityObj = null;
    /// <summary>
    /// Index of the group slot that changed most recently. JumpAbilityLabel uses it to choose which
    /// stats to float up and where.
    /// </summary>
    int AddAbilityCardID = 0;
    /// <summary>
    /// A snapshot of the group's cards, used to find which slot changed. It is the same list object
    /// as SelfData.CardGroupDataList[CurrentGroup], so writes to it change the shared group data.
    /// </summary>
    List<Card> AddAbilityCards = null;

    /// <summary>
    /// Columns per row in the normal grid.
    /// </summary>
    int itemPreLine = 6;
    /// <summary>
    /// 18 items per page, which is three rows of six, outside the group editor.
    /// </summary>
    int itemsPerPage = 18;
    /// <summary>
    /// 12 items per page, which is two rows of six, inside the group editor where the team panels
    /// take space.
    /// </summary>
    int itemsPerPageSelect = 12;
    /// <summary>
    /// 8 items per page on surpass pages, which is two columns of four.
    /// </summary>
    int itemsPerPageSurpass = 8;
    /// <summary>
    /// The group index that expedition mode (CardButton.ShowBlood) always edits, whatever group is
    /// saved.
    /// </summary>
    int expeditionIdx = 6;

    /// <summary>
    /// X positions for the floating stat labels, one per group slot, indexed by AddAbilityCardID.
    /// Seven entries match the seven slots.
    /// </summary>
    int[] AddAbilityList = new int[] { -355, -211, -107, 37, 142, 247, 352 };
    /// <summary>
    /// Alpha curve put on each floating stat label's TweenAlpha in JumpAbilityLabel.
    /// </summary>
    public AnimationCurve AbilityCurve = new AnimationCurve();

    private SurpassPage surpassPage;
    private AtlasPage2 atlasPage;
    private UIPageManager mainmanager;
    public GameObject cardBtnPref;
    public GameObject surpassItems;
    public GameObject OverviewItem;
    /// <summary>
    /// Cards grouped by their SurpassData MaxTimes. A fragment is grouped under the card it turns
    /// into. GeneralInitialize fills it in surpass and group modes.
    /// </summary>
    public Dictionary<int, List<Card>> MartialOverview = new Dictionary<int, List<Card>>();
    /// <summary>
    /// Maps InfoID to the position where that InfoID first appears in CardListShow. The comparers
    /// use it as the final tie-break, so ties keep the caller's order.
    /// </summary>
    public Dictionary<int, int> CardSortFragment = new Dictionary<int, int>();

    // Title Attributes

    private Vector3 sortBtnPagePos = new Vector3(0, 0, -1000f);
    /// <summary>
    /// Arrow bar position outside the group editor.
    /// </summary>
    private Vector3 ArrowBtnPos = new Vector3(0, -60, -1);
    /// <summary>
    /// Arrow bar position inside the group editor, 90 units higher than ArrowBtnPos.
    /// </summary>
    private Vector3 ArrowPos_Group = new Vector3(0, 30, -1);

    /// <summary>
    /// These field initializers run when Unity constructs the component, so CommonData.Instance
    /// must already exist. They are read once, so a later language change does not update them.
    /// </summary>
    private string defaultTitleStr = CommonData.Instance.TranslatedString(
        Multilingual.StringTag.UI_GENERAL_SELECT_CARD);
    private string backBtnStr = CommonData.Instance.TranslatedString(
        Multilingual.StringTag.UI_GENERAL_BUTTON_BACK);
    private string resetBtnStr = CommonData.Instance.TranslatedString(
        Multilingual.StringTag.UI_GENERAL_BUTTON_RESET);
    private string selectOKBtnStr = CommonData.Instance.TranslatedString(
        5000014);
    private string saleBtnStr = CommonData.Instance.TranslatedString(
        Multilingual.StringTag.UI_GENERAL_BUTTON_SALE);

    UIGeneralTopTitle topTitle;
    UIGeneralTopTitle bottomBar;

    public List<Card> AllCardList = new List<Card>();

    List<Card> GeneralList = null;
    List<Card> FragmentList = null;
    List<object> AllCardGrou = null;
    private SortButtonPage sortBtnPage;
    private string catagory = "CardSelector";
    private GameObject leftArrow;
    private GameObject rightArrow;
    private GameObject comfirmSFX;
    /// <summary>
    /// Sort names indexed by (int)CurrentSort. Every reader checks the index against Length and
    /// shows an empty string past the end, and the sort page returns an index that is cast back to
    /// SortType.
    /// </summary>
    private string[] SortListStr =
	{
		CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_SORT_NAME),
		CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_SORT_QUALITY),
		CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_SORT_LV),
		CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_SORT_RANK),
		CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_ATTR_ATTACK),
		CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_ATTR_INTEL),
		CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_ATTR_HP)
	};

    #region 页面切换动画
    public AnimationClip pageIn;
    public AnimationClip pageOut;
    /// <summary>
    /// Clip name that StartFunction plays when an Animation component is present.
    /// </summary>
    string pageInName = "PageIn";
    string pageOutName = "PageOut";
    /// <summary>
    /// Used for both the enter and the leave transitions of the base page.
    /// </summary>
    float animationDuration = 0.25f;
    #endregion
    #endregion
    #region Bool
    /// <summary>
    /// Surpass mode: a two-column layout, SurpassItems prefabs and fragment progress bars.
    /// </summary>
    bool isSurpass = false;
    /// <summary>
    /// Bag mode: the Equipment and Evolution tabs, with the page index saved per tab.
    /// </summary>
    bool isBag = false;
    /// <summary>
    /// Feed mode, which swaps in a plain top title with a sort button in place of the tab bar.
    /// </summary>
    bool isFeed = false;

    /// <summary>
    /// Group-edit mode: the General and Fragment tabs plus the team panels.
    /// </summary>
    bool isGroup = false;
    /// <summary>
    /// Set when the overview panel replaces the normal scroll panel.
    /// </summary>
    bool isOverView = false;
    /// <summary>
    /// In PvP the group comes from Pvp.cardGroupId instead of the saved group.
    /// </summary>
    bool isPvp = false;
    #endregion
    #region List
    /// <summary>
    /// The seven slot IDs (generals, then equipment) built during a group click. They are copied
    /// into GroupIDList_Res and then cleared.
    /// </summary>
    public List<string> TeamCard = new List<string>();
    /// <summary>
    /// Prefabs for the team panel. Only element 0 is instantiated, by AddGroupsToAniGroup.
    /// </summary>
    public List<GameObject> teamGroup;
    /// <summary>
    /// The equipment panel's CardButton objects, in slot order.
    /// </summary>
    private List<GameObject> EquiBtns = null;
    private UILabel equiTitle;
    /// <summary>
    /// General slot IDs (group slots 0-2). Rebuilt at the start of each click and in
    /// UpdateSelectCardTip.
    /// </summary>
    private List<string> TeamCard_General = new List<string>();
    /// <summary>
    /// Equipment slot IDs (group slots 3-6), rebuilt the same way.
    /// </summary>
    private List<string> TeamCard_Equipment = new List<string>();
    /// <summary>
    /// A working copy of the saved group's card IDs, where an empty string marks an empty slot.
    /// Clicks edit this copy, and UpdateGroupMember turns it back into cards.
    /// </summary>
    private List<string> GroupIDList_Res = null;
    private List<Card> TeamCard_Card = new List<Card>();
    private List<Card> GroupCard = null;
    /// <summary>
    /// Candidates that ChooseRankUpCard finds, cheapest first. Only the first one is moved to the
    /// front of the surpass list.
    /// </summary>
    private List<Card> CanRankUpCards;
    /// <summary>
    /// Cards that already own enough fragments for their next star.
    /// </summary>
    private List<Card> CanSurpassCards;
    /// <summary>
    /// Fragments that already reach the count needed to summon their card.
    /// </summary>
    private List<Card> CanCallCards;
    private List<UITeamGroup> teamGroups;
    #endregion
    #region Other
    /// <summary>
    /// Passed on to the team panel when it is built. The setter does not touch a panel that already
    /// exists.
    /// </summary>
    private bool isDisplayEquiCard = false;
    private GameObject hidePanel;

    #endregion
    #region Rank Up
    /// <summary>
    /// Material InfoIDs the player owns that are not in ExtraMaterialTable, one entry per card.
    /// Filled by CheckRankUpCard.
    /// </summary>
    private List<int> leastRankUpCard;
    /// <summary>
    /// Card IDs that owned table materials expand into, where the material's m_Dismantle is not 0.
    /// </summary>
    private List<int> leastRankUpTearCard;
    /// <summary>
    /// Card IDs that owned table materials expand into, where the material's m_Dismantle is 0.
    /// </summary>
    private List<int> leastDismantleCard;
    /// <summary>
    /// Per item, the plain materials that the first rank-up step needs. OnTSPMakeItems rebuilds
    /// these lists for every item.
    /// </summary>
    private List<int> NeedCardList;
    private List<int> NeedCardTearList;
    private List<int> NeedDismantleList;

    /// <summary>
    /// Filled by CourseRankUpCard from BookForRank and RankUpCost cards.
    /// </summary>
    private List<int> CourseleastRankUpCard;
    private List<int> CourseleastRankUpTearCard;
    private List<int> CourseleastDismantleCard;
    /// <summary>
    /// Requirement lists that ChooseRankUpCard rebuilds for each card it checks.
    /// </summary>
    private List<int> CourseNeedCardTearList;
    private List<int> CourseNeedCardList;
    private List<int> CourseNeedDismantleList;
    #endregion
    /// <summary>
    /// Counter used to give each surpass item a distinct tutorial tag, Icons_0, Icons_1 and so on.
    /// Nothing in this class resets it.
    /// </summary>
    private int IconsID = 0;

    /// <summary>
    /// Fetched again on every read, so each loop over it sees the album as it is at that moment.
    /// </summary>
    private List<Card> CardList
    {
        get
        {
            return MainUIGeneral.GetCardAlbumList();
        }

    }

    /// <summary>
    /// Replaced whenever a tab change or the overview rebuilds the panel, and the old panel object
    /// is destroyed first.
    /// </summary>
    public TouchScrollPanel touchScrollPanel
    {
        get;
        private set;
    }
    /// <summary>
    /// Counts every album card, including those that RefreshTopAniInfo leaves out.
    /// </summary>
    private int CardCount
    {
        get
        {
            return GameApp.Instance.SelfData.CardAlbum.Values.Count;
        }
    }
    /// <summary>
    /// Kept on Main.Instance, so the chosen sort carries over to the next CardSelector.
    /// </summary>
    private SortType CurrentSort
    {
        get
        {
            return Main.Instance.CardSort;
        }
        set
        {
            Main.Instance.CardSort = value;
        }
    }
    private int PlayerBagSize
    {
        get
        {
            return GameApp.Instance.SelfData.CardCapacity;
        }
    }
    private string SortBtnStr
    {
        get
        {
            return CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_GENERAL_BUTTON_SORT);
        }
    }

    private string SortTypeStr
    {
        get
        {
            return CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_GENERAL_SORT_FILTER);
        }
    }
    #region Multi-Group
    /// <summary>
    /// Per-group lists of card IDs, indexed by CurrentGroup.
    /// </summary>
    private List<List<string>> GroupIDList
    {
        get
        {
            return GameApp.Instance.SelfData.CardGroupList;
        }
    }

    private int IconLabelIdx = 0;
    public List<UITeamGroup> TeamGroups
    {
        get
        {
            return teamGroups;
        }
    }

    /// <summary>
    /// The group being edited. GeneralInitialize chooses it in this order: PvP group, then
    /// expedition group 6, then the saved current group.
    /// </summary>
    public int CurrentGroup;
    /// <summary>
    /// Read and written only by ChangePage.
    /// </summary>
    private int page = 0;

    /// <summary>
    /// Reads and writes the saved current group on SelfData.
    /// </summary>
    public int MyCurrentGroup
    {
        get
        {
            return GameApp.Instance.SelfData.CurrentGroupID;
        }
        set
        {
            GameApp.Instance.SelfData.CurrentGroupID = value;
        }
    }
    #endregion

    public CardSelector()
    {
    }

    /* Properties methods */
    public bool IsDisplayEquiCard
    {
        // Has to be set before the team panel is created, because AddGroupsToAniGroup copies the
        // value into it only once.
        set
        {
            isDisplayEquiCard = value;
        }
    }
    /// <summary>
    /// Stored in PlayerPrefs under the key "&lt;AccountID&gt;_BagPageID" and read as 0 when
    /// missing. The setter writes only when LoginPage.portalAccountId is not 0, so otherwise a tab
    /// change is not saved.
    /// </summary>
    public static int LastBagPageID
    {
        get
        {
            return PlayerPrefs.GetInt(string.Format("{0}_BagPageID", GameApp.Instance.SelfData.AccountID), 0);
        }
        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                PlayerPrefs.SetInt(string.Format("{0}_BagPageID", GameApp.Instance.SelfData.AccountID), value);
            }
        }
    }
    /* Function methods */
    public static CardSelector Show(GameObject parent, Vector3 localPosition,
                                    CardSelector.SingleProperties properties,
                                    bool isSurpass = false, bool isBag = false)
    {
        // Creates the CardSelector prefab under parent and runs the single-select setup straight
        // away, so the returned page already has its lists and widgets.
        GameObject go = NGUITools.AddChild(parent,
            Resources.Load("UILocal/Prefabs/CardSelector") as GameObject);

        CardSelector page = go.GetComponent<CardSelector>();

        page.transform.localPosition = localPosition;
        page.Initialize(properties, isSurpass, isBag);
        return page;
    }
    /// <summary>
    /// Builds the same prefab but runs InitializeData, which skips SetupUIWidgets. The page gets
    /// its card lists and no bars, scroll panel or arrows.
    /// </summary>
    public static CardSelector ShowData(GameObject parent, Vector3 localPosition,
                                    CardSelector.SingleProperties properties,
                                    bool isSurpass = false, bool isBag = false)
    {
        GameObject go = NGUITools.AddChild(parent,
            Resources.Load("UILocal/Prefabs/CardSelector") as GameObject);

        CardSelector page = go.GetComponent<CardSelector>();

        page.transform.localPosition = localPosition;
        page.InitializeData(properties, isSurpass, isBag);
        return page;
    }
    /// <summary>
    /// The multi-select entry point that group edit, surpass, bag and feed screens use. It turns on
    /// the matching flags through Initialize.
    /// </summary>
    public static CardSelector Show(GameObject parent, Vector3 localPosition,
                                    CardSelector.MultiProperties properties,
                                    bool isSurpass = false, bool isGroup = false, bool isPvp = false, bool isBag = false, bool isFeed = false)
    {
        GameObject go = NGUITools.AddChild(parent,
            Resources.Load("UILocal/Prefabs/CardSelector") as GameObject);

        CardSelector page = go.GetComponent<CardSelector>();

        page.transform.localPosition = localPosition;
        page.Initialize(properties, isSurpass, isGroup, isPvp, isBag, isFeed);
        return page;
    }

    /// <summary>
    /// Sets the global long-press flag. Group mode turns it off, multi mode turns it off only when
    /// MultiProperties.isLongPress is set, and single mode turns it on. When multiProp.isLongPress
    /// is false the flag is left as it was.
    /// </summary>
    void Start()
    {
        if (isGroup)
        {
            Main.Instance.isLongPress = false;
        } 
        else
        {
            if (multiProp != null)
            {
                if (multiProp.isLongPress)
                {
                    Main.Instance.isLongPress = false;
                }
            }
            else
                Main.Instance.isLongPress = true;
        }


        // Clears the "new" mark on every album card. The stater refresh runs once per card, so an
        // empty album makes no call at all.
        foreach (Card card in GameApp.Instance.SelfData.CardAlbum.Values)
        {
            card.NewGot = false;
            StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.NewCard);
        }

    }

    void Update()
    {

    }

    /// <summary>
    /// Does the same work as Initialize(SingleProperties) except SetupUIWidgets, which leaves
    /// touchScrollPanel, topTitle and bottomBar unset. Methods that use them must not be called on
    /// such a page.
    /// </summary>
    public void InitializeData(CardSelector.SingleProperties properties, bool isSurpass = false, bool isBag = false)
    {
        // The background texture moves to the GyroController's saved x and y with z 10, or to (0,
        // -60, 0) when no controller is found.
        Transform background = transform.FindChild("Background/Texture");

        if (background)
        {
            GameObject cameraAnchor = GameObject.Find("UI Root (2D)/Camera/Anchor/Background");
            GyroController gc = (cameraAnchor == null) ? null : cameraAnchor.GetComponent<GyroController>();

            Vector3 chengePos = new Vector3(0, -60f, 0);
            if (gc != null)
                chengePos = new Vector3(gc.thisOriginLocPos.x, gc.thisOriginLocPos.y, 10);

            background.localPosition = chengePos;
        }

        this.singleProp = properties;
        this.currentProperties = singleProp;
        this._isMultiSelect = false;
        this.isSurpass = isSurpass;
        this.isBag = isBag;

        GeneralInitialize();
    }

    /// <summary>
    /// Single-select setup. The properties are stored before GeneralInitialize because that method
    /// reads currentProperties.
    /// </summary>
    public void Initialize(CardSelector.SingleProperties properties, bool isSurpass = false, bool isBag = false)
    {
        Transform background = transform.FindChild("Background/Texture");

        if (background)
        {
            GameObject cameraAnchor = GameObject.Find("UI Root (2D)/Camera/Anchor/Background");
            GyroController gc = (cameraAnchor == null) ? null : cameraAnchor.GetComponent<GyroController>();

            Vector3 chengePos = new Vector3(0, -60f, 0);
            if (gc != null)
                chengePos = new Vector3(gc.thisOriginLocPos.x, gc.thisOriginLocPos.y, 10);

            background.localPosition = chengePos;
        }

        this.singleProp = properties;
        this.currentProperties = singleProp;
        this._isMultiSelect = false;
        this.isSurpass = isSurpass;
        this.isBag = isBag;

        GeneralInitialize();
        SetupUIWidgets();
    }
    /// <summary>
    /// Copies feedCardType before GeneralInitialize, because the card bucketing there depends on
    /// it.
    /// </summary>
    public void Initialize(CardSelector.MultiProperties properties, bool isSurpass = false, bool isGroup = false, bool isPvp = false, bool isBag = false, bool isFeed = false)
    {
        Transform background = transform.FindChild("Background/Texture");

        if (background)
        {
            GameObject cameraAnchor = GameObject.Find("UI Root (2D)/Camera/Anchor/Background");
            GyroController gc = (cameraAnchor == null) ? null : cameraAnchor.GetComponent<GyroController>();

            Vector3 chengePos = new Vector3(0, -60f, 0);
            if (gc != null)
                chengePos = new Vector3(gc.thisOriginLocPos.x, gc.thisOriginLocPos.y, 10);

            background.localPosition = chengePos;
        }

        this.multiProp = properties;
        this.currentProperties = multiProp;
        this._isMultiSelect = true;
        this.isSurpass = isSurpass;
        this.isGroup = isGroup;
        this.isPvp = isPvp;
        this.isBag = isBag;
        this.isFeed = isFeed;
        this.feedCardType = properties.feedCardType;

        GeneralInitialize();
        SetupUIWidgets();
    }
    /// <summary>
    /// Picks the group, cleans the incoming selection, gets the first enable map, sorts the album
    /// into the tab lists and, for surpass or group mode, builds the overview and ordering tables.
    /// SetupUIWidgets depends on all of these lists.
    /// </summary>
    private void GeneralInitialize()
    {
        // PvP takes priority over expedition (CardButton.ShowBlood), and expedition takes priority
        // over the saved group.
        if (isPvp)
        {
            CurrentGroup = Pvp.cardGroupId;
        }
        else if (CardButton.ShowBlood) //探险队伍强制使用6队编组
        {
            CurrentGroup = expeditionIdx;
        }
        else
        {
            CurrentGroup = MyCurrentGroup;
        }

        // When the caller passes cardsOnSelect, that same list object is used, so slots cleared
        // below are also cleared in the caller's list.
        _cardsOnSelect = new List<Card>();
        if (currentProperties.cardsOnSelect != null)
        {
            _cardsOnSelect = currentProperties.cardsOnSelect;

            for (int i = 0; i < _cardsOnSelect.Count; i++)
            {
                //出售后清除编辑队伍中SelectCard
                if (Main.Instance.SelectEditCardID == "reset")
                {
                    // "reset" clears every slot. Otherwise only a slot holding the card named by
                    // SelectEditCardID is cleared.
                    _cardsOnSelect[i] = null;
                }
                else if (_cardsOnSelect[i] != null && _cardsOnSelect[i].ID == Main.Instance.SelectEditCardID)
                {
                    _cardsOnSelect[i] = null;
                }

                if (CurrentGroup == expeditionIdx && _cardsOnSelect[i] != null)
                {
                    // Expedition general slots 0-2 are emptied when the card's expedition State is
                    // 0 or less.
                    if (i < 3 //0,1,2是卡片位
                        && PvpRankBattle.ExpeditionStates().ContainsKey(_cardsOnSelect[i].ID)
                        && PvpRankBattle.ExpeditionStates()[_cardsOnSelect[i].ID].State <= 0)
                    {
                        _cardsOnSelect[i] = null;
                    }

                    // Expedition equipment slots 3-6 are emptied when State has reached
                    // EquipDurable for the card's quality. Cards with no expedition entry stay in
                    // their slots.
                    if (i >= 3 && i < 7   //3-6 是装备
                        && PvpRankBattle.ExpeditionStates().ContainsKey(_cardsOnSelect[i].ID)
                        && PvpRankBattle.ExpeditionStates()[_cardsOnSelect[i].ID].State >= CommonData.Instance.GameSettings.EquipDurable(_cardsOnSelect[i].Info.Quality))
                    {
                        _cardsOnSelect[i] = null;
                    }
                }
            }
        }

        // GetEnableListFN receives the cleaned selection and the current map, which is null here
        // on a new page.
        if (currentProperties.GetEnableListFN != null)
        {
            _enableList = currentProperties.GetEnableListFN(_cardsOnSelect, _enableList);
        }
        // A null result is replaced with an empty map only at this point.
        if (_enableList == null)
        {
            _enableList = new Dictionary<string, CardEnable>();
        }

        // Defaults cardsInUsing to an empty list, so the later Contains calls and the loop over it
        // work without null checks.
        if (currentProperties.cardsInUsing == null)
        {
            currentProperties.cardsInUsing = new List<Card>();
        }


        CardListShow_General = new List<Card>();
        CardListShow_Props = new List<Card>();
        CardListShow_Equipment = new List<Card>();
        New_CardListShow_Equipment = new List<Card>();
        CardListShow_Evolution = new List<Card>();

        // Sorts each card into lists. Generals go to the general list, and every other card goes
        // to Props. A RankUp card also goes to the equipment list, and to New_ unless its
        // WeaponType is 22. A non-RankUp card goes to Evolution only when it matches feedCardType:
        // LevelUp needs LevelUp usage, SkillUp needs SkillUp usage, and Normal takes all of them.
        foreach (Card card in CardList)
        {
            if (card != null)
            {
                if (card.Info.Type == CardType.General)
                {
                    CardListShow_General.Add(card);
                }
                else
                {
                    CardListShow_Props.Add(card);
                    if (card.Info.Usage == UsageType.RankUp)
                    {
                        CardListShow_Equipment.Add(card);
                        if (card.Info.WeaponType != 22)
                        {
                            New_CardListShow_Equipment.Add(card);
                        }
                    }
                    else if (feedCardType == FeedCardType.LevelUp && card.Info.Usage == UsageType.LevelUp)
                    {
                        CardListShow_Evolution.Add(card);
                    }
                    else if (feedCardType == FeedCardType.SkillUp && card.Info.Usage == UsageType.SkillUp)
                    {
                        CardListShow_Evolution.Add(card);
                    }
                    else if (feedCardType == FeedCardType.Normal)
                    {
                        CardListShow_Evolution.Add(card);
                    }
                }
            }
        }
        // Sorts every tab list by the stored sort. The CardListShow this call builds is replaced
        // on the next line.
        RefreashCardListShow(CurrentSort);

        // From here on CardListShow is the caller's list, which the surpass layout and the
        // grouping below use.
        CardListShow = currentProperties.cardListShow;

        // Example: if CardListShow holds A (InfoID 10), B (InfoID 10) and C (InfoID 12),
        // CardSortFragment becomes {10: 0, 12: 2}. Each card is also added to MartialOverview
        // under its SurpassData MaxTimes. A fragment is looked up through FragmentToCard first.
        if ((isSurpass || isGroup))
        {
            int count = 0;
            foreach (Card card in CardListShow)
            {
                if (!CardSortFragment.ContainsKey(card.InfoID))
                    CardSortFragment[card.InfoID] = count;
                count++;

                int index = 0;
                if (card.Info.Type == Game.CardType.Fragment)
                {
                    index = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.InfoID)).InfoID;
                }
                else
                {
                    index = card.InfoID;
                }

                if (MartialOverview.ContainsKey(CommonData.Instance.SurpassDataTable.GetSurpassData(index).MaxTimes) == false)
                {
                    MartialOverview[CommonData.Instance.SurpassDataTable.GetSurpassData(index).MaxTimes] = new List<Card>();
                }
                MartialOverview[CommonData.Instance.SurpassDataTable.GetSurpassData(index).MaxTimes].Add(card);
            }
        }
    }
    /// <summary>
    /// The order matters. SetupAniTop can change m_Class before SetupItems reads it, and
    /// CheckRankUpCard fills the material pools before any item is built. SetupItems creates
    /// touchScrollPanel before the arrows and the first page are set.
    /// </summary>
    private void SetupUIWidgets()
    {
        // Both branches copy the saved bag tab into m_Class, so m_Class equals LastBagPageID.
        if (LastBagPageID == 0)
        {
            m_Class = 0;
        }
        else
        {
            m_Class = LastBagPageID;
        }
        SetupAniTop();

        // Bag pages that are not feed pages get the sort and sale bottom bar. Multi pages outside
        // group mode get the reset and OK bar, and group mode gets the sort and OK bar. A
        // single-select page outside the bag gets no bottomBar, which stays null.
        if (isBag && isFeed == false)
        {
            SetupAniBotton_Bag();
        }

        if (_isMultiSelect)
        {
            if (!isGroup)
            {
                SetupAniBotton();
            }
        }

        if (_isMultiSelect)
        {
            if (isGroup)
            {
                SetupAniGroupBotton();
            }
        }

        // Must run before SetupItems, because OnTSPMakeItems reads leastRankUpCard and the other
        // pools while it builds each visible card.
        CheckRankUpCard();
        SetupItems();
        SetupArrow();

        // Surpass and bag pages return to the page index saved on Main.Instance. Any other page
        // starts at page 0.
        if (isSurpass)
        {
            ChangePageGeneral();
        }
        else if (isBag && m_Class == 0)
        {
            ChangePageCardEquipment();
        }
        else if (isBag && m_Class == 1)
        {
            ChangePageCardOther();
        }
        else
        {
            EnterPage(0);
        }
        //点击确定按钮的音效，默认各个页面有可能都用到
        if (_isMultiSelect && comfirmSFX == null)
        {
            // The confirm sound effect is created once, next to the OK button. It exists only in
            // multi mode, which is the only mode whose code toggles it.
            comfirmSFX = NGUITools.AddChild(bottomBar.rightButton.transform.parent.gameObject,
                Resources.Load("UILocal/SFX/ui_yes_sfx") as GameObject);

            comfirmSFX.transform.localPosition = bottomBar.rightButton.transform.localPosition;
        }
        // Gives the caller one early callback so it can fill the bottom labels for the initial
        // selection.
        if (_isMultiSelect && multiProp.OnCardSelect != null)
        {
            UpdateBottomState();
            multiProp.OnCardSelect(_cardsOnSelect, bottomBar.leftSmallLabel, bottomBar.rightSmallLabel);
        }
        StartFunction(null, animationDuration);
    }

    /// <summary>
    /// Builds the top bar for the mode: a plain title for surpass, General and Fragment tabs for
    /// group mode, a sort and sale bar for feed, and Equipment and Evolution tabs for everything
    /// else. An empty titleStr falls back to the default select-card title.
    /// </summary>
    private void SetupAniTop()
    {
        string titleStr = string.Empty;
        if (_isMultiSelect)
        {
            titleStr = multiProp.titleStr;
        }
        else
        {
            titleStr = singleProp.titleStr;
        }

        if (titleStr == string.Empty)
        {
            titleStr = defaultTitleStr;
        }
        // Set the top title of the page
        if (isSurpass == true)
        {
            // Surpass gets only a title and a back button, with no tabs.
            StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Surpass);
            topTitle = UIGeneralTopTitle.ShowCustomBattleTopTitle(gameObject,
                    "UILocal/Prefabs/Top_Surpass",
                    titleStr,
                    backBtnStr,
                    OnTopLeftBtnClick, null, null,
                    titleStr, true, true);
        }
        else if (isGroup)
        {
            // GroupTab defaults to -1, so any value other than 0 (the default included) opens the
            // Fragment tab. Only GroupTab 0 keeps General.
            if (multiProp != null && multiProp.GroupTab != 0)
            {
                GroupType = (int)CardBtnType.Fragment;
            }
            // When the card being edited is an Equipment card in the album, the Fragment tab opens
            // so that the card's slot is visible.
            foreach (Card card in MainUIGeneral.GetCardAlbumList())
            {
                if (card.Info.Type == CardType.Equipment && card.ID == Main.Instance.SelectEditCardID)
                {
                    GroupType = (int)CardBtnType.Fragment;
                }
            }
            // Turns the "Equipment" marker into "reset". GeneralInitialize has already run, so the
            // change affects only later checks such as AddGroupsToAniGroup and the first click.
            if (Main.Instance.SelectEditCardID == "Equipment")
            {
                Main.Instance.SelectEditCardID = "reset";
            }

            string[] tabString = { CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_GENERAL_MARTIAL_HALL), CommonData.Instance.TranslatedString(5000048) };

            UIGeneralTopTitle.BtnCallBack[] btnCallBacks = 
            { 
                OnMartial, OnBag
            };
            topTitle = UIGeneralTopTitle.ShowCustomBattleTopTitle(gameObject,
                    "UILocal/Prefabs/Top_Surpass",
                    titleStr,
                    backBtnStr,
                    OnTopLeftBtnClick, tabString, btnCallBacks,
                    titleStr, true, false);

            UISprite bager = topTitle.Fragment.gameObject.transform.FindChild("Sprite").GetComponent<UISprite>();
            bager.spriteName = "k02_p17_g";

            switch (GroupType)
            {
                case (int)CardBtnType.General:
                    topTitle.Fragment.Selected = false;
                    topTitle.General.Selected = true;
                    break;
                case (int)CardBtnType.Fragment:
                    topTitle.Fragment.Selected = true;
                    topTitle.General.Selected = false;
                    break;
            }
        }
        else
        {

            StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.RankUp);

            // A NumberTab of 0 or more overrides the saved bag tab. The default -1 keeps
            // LastBagPageID.
            if (multiProp != null && multiProp.NumberTab >= 0)
            {
                m_Class = multiProp.NumberTab;
            }

            string[] tabString = { CommonData.Instance.TranslatedString(5000048),
				CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_CARD_TRAINING) };

            UIGeneralTopTitle.BtnCallBack[] btnCallBacks = 
            { 
                OnEquipment, OnEvolution
            };

            // Feed pages use a plain top title: the sort button on the right and a sale-labelled
            // button wired to OnTopLeftBtnClick on the left. The two small labels are swapped and
            // the new left one is hidden, so RefreshTopAniInfo's count text lands on the hidden
            // label.
            if (isFeed)
            {
                topTitle = UIGeneralTopTitle.ShowTopTitle(gameObject,
                                                      titleStr, SortBtnStr, OnTopRightBtnClick,
                                                      saleBtnStr, OnTopLeftBtnClick,
                                                      titleStr, true);

                UILabel temp = topTitle.leftSmallLabel;
                topTitle.leftSmallLabel = topTitle.rightSmallLabel;
                topTitle.rightSmallLabel = temp;

                topTitle.leftSmallLabel.gameObject.SetActive(false);
            }
            else
            {
                topTitle = UIGeneralTopTitle.ShowClassBattleTopTitle(gameObject, "UILocal/Prefabs/Top_Class",
                                                                    titleStr, backBtnStr, OnTopLeftBtnClick, tabString,
                                                                    btnCallBacks, titleStr, true);

                // Only tabs 0 and 1 set the selection and the single-mode title. Any other m_Class
                // leaves the tab states as the prefab had them.
                switch (m_Class)
                {
                    case 0:
                        topTitle.Equipment.Selected = true;
                        topTitle.Evolution.Selected = false;
                        topTitle.Other.Selected = false;
                        if (!_isMultiSelect)
                        {
                            topTitle.title.text = CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_CARD_EQUIP);
                        }
                        break;
                    case 1:
                        topTitle.Equipment.Selected = false;
                        topTitle.Evolution.Selected = true;
                        topTitle.Other.Selected = false;
                        if (!_isMultiSelect)
                        {
                            topTitle.title.text = CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_CARD_EVOLVE);
                        }
                        break;
                }
            }
        }

        topTitle.gameObject.name = "Ani_Top";
        topTitle.rightButton.gameObject.name = "Button_Sort";
        topTitle.leftButton.gameObject.name = "Button_Back";

        MainUIGeneral.AddUIButtonSoundPlayer(topTitle.leftButton.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddUIButtonSoundPlayer(topTitle.rightButton.gameObject, MainUIGeneral.SoundCancel);

        // The count and sort labels are not filled in when the selector sits under a panel named
        // "CardSurpassPanel".
        if (gameObject.transform.parent.name != "CardSurpassPanel")
        {
            RefreshTopAniInfo();
        }
    }
    /// <summary>
    /// A fragment can be summoned when the owned count reaches SummonFragment for the star of the
    /// card it turns into. Example: the target card has 3 stars, SummonFragment(3) returns 30 and
    /// 30 are owned, so the card is added.
    /// </summary>
    private void ChooseCallCard(List<Card> CardList)
    {
        CanCallCards = new List<Card>();
        foreach (Card card in CardList)
        {
            int MaxFragment = CommonData.Instance.GameSettings.SummonFragment(
                                    MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.Info.ID)).Star);
            int CurrentFragment = GameApp.Instance.SelfData.fragment[card.Info.ID];
            if (CurrentFragment >= MaxFragment)
            {
                CanCallCards.Add(card);
            }
        }
    }
    /// <summary>
    /// Tells the user that expired expedition cards were taken out of the team. It shows only
    /// inside EditGroupManager, and its OK action does nothing.
    /// </summary>
    private void ShowGroupCardRemoveMsg()
    {
        if (gameObject.transform.parent.name == "EditGroupManager(Clone)")
        {
            UIMessageBox.Show(this.gameObject.transform.parent.gameObject.GetComponent<UIPanel>(),
                                 CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_TIP_TITLE),
                                 CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_INFO_TEAM_EXPIRED_CARD_DELETED),
                                 CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_GENERAL_BUTTON_ENTER),
                                 () =>
                                 {
                                    
                                 });
        }
    }
    /// <summary>
    /// A card can surpass when the fragments owned for its FragmentID reach SurpassFragment(Star +
    /// 1). Example: a card with 2 stars needs SurpassFragment(3).
    /// </summary>
    private void ChooseSurpassCard(List<Card> CardList)
    {
        CanSurpassCards = new List<Card>();
        foreach (Card card in CardList)
        {
            int NeedFragment = CommonData.Instance.GameSettings.SurpassFragment(card.Star + 1);

            int CurrentFragment = Game.GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(card.Info.ID).FragmentID];
            if (CurrentFragment >= NeedFragment)
            {
                CanSurpassCards.Add(card);
            }
        }
    }
    /// <summary>
    /// Finds max-level cards whose first rank-up step can be paid for with owned materials. Each
    /// requirement is split into plain, tear and dismantle lists, and they are matched in that
    /// order against copies of the owned pools. Unused pool entries flow down to the next pool. A
    /// card is added only when the last matching attempt succeeded.
    /// </summary>
    private void ChooseRankUpCard(List<Card> CardList)
    {
        CanRankUpCards = new List<Card>();
        RankupData rankUpData;
        foreach (Card card in CardList)
        {
            // A null RankupData means the card has no further rank-up step, so the card is
            // skipped.
            rankUpData = CommonData.Instance.RankupDataTable.GetFirstRankupData(card.InfoID);
            if (rankUpData == null)
            {
                continue; //顶级卡无法突破
            }
            else
            if (card.Level >= card.Info.MaxLevel)
            {
                // The Course requirement fields are rebuilt for every card, so after the loop they
                // hold only the last card checked.
                CourseNeedCardList = new List<int>();
                CourseNeedCardTearList = new List<int>();
                CourseNeedDismantleList = new List<int>();
                bool IsCanRankup = false;
                // Each material ID of 0 is skipped. A material in ExtraMaterialTable is expanded
                // from its m_NeedCardList (ID, count) pairs. Example: [501, 2, 0, 3, 502, 1] adds
                // 501, 501 and 502, and pairs whose ID is 0 are dropped. Other materials are
                // needed as they are.
                for (int i = 0; i < rankUpData.m_Materials.Count; i++)
                {
                    if (rankUpData.m_Materials[i] != 0)
                    {
                        if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(rankUpData.m_Materials[i]) && CommonData.Instance.ExtraMaterialTable.Data[rankUpData.m_Materials[i]].m_Dismantle == 0)
                        {
                            List<int> Tear = CommonData.Instance.ExtraMaterialTable.Data[rankUpData.m_Materials[i]].m_NeedCardList;
                            for (int j = 0; j < Tear.Count / 2; j++)
                            {
                                if (Tear[j * 2] != 0)
                                {
                                    for (int k = 0; k < Tear[j * 2 + 1]; k++)
                                    {
                                        CourseNeedDismantleList.Add(Tear[j * 2]);
                                    }
                                }
                            }
                        }
                        else if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(rankUpData.m_Materials[i]))
                        {
                            List<int> Tear = CommonData.Instance.ExtraMaterialTable.Data[rankUpData.m_Materials[i]].m_NeedCardList;
                            for (int j = 0; j < Tear.Count / 2; j++)
                            {
                                if (Tear[j * 2] != 0)
                                {

                                    for (int k = 0; k < Tear[j * 2 + 1]; k++)
                                    {
                                        CourseNeedCardTearList.Add(Tear[j * 2]);
                                    }

                                }
                            }
                        }
                        else
                        {
                            CourseNeedCardList.Add(rankUpData.m_Materials[i]);
                        }
                    }
                }
                // Copies of the owned pools, so matching one card does not use up materials for
                // the next card.
                List<int> leastRankUpCard2 = new List<int>();
                List<int> leastRankUpTearCard2 = new List<int>();
                List<int> leastDismantleCard2 = new List<int>();

                leastRankUpCard2.AddRange(leastRankUpCard);
                leastRankUpTearCard2.AddRange(leastRankUpTearCard);
                leastDismantleCard2.AddRange(leastDismantleCard);

                //开销计划
                bool A = true;
                // A records whether every plain requirement was found. A1 does the same for tear
                // requirements. A failure at one level skips the levels after it.
                bool A1 = true;
                for (int i = 0; i < CourseNeedCardList.Count; i++)
                {
                    IsCanRankup = false;
                    // Removing inside a foreach is fine here only because the loop breaks right
                    // after the removal, before the enumerator moves on.
                    foreach (int Card in leastRankUpCard2)
                    {
                        if (Card == CourseNeedCardList[i])
                        {
                            leastRankUpCard2.Remove(Card);
                            IsCanRankup = true;
                            break;
                        }
                        else
                        {
                            IsCanRankup = false;
                        }
                    }
                    if (!IsCanRankup)
                    {
                        A = false;
                        break;
                    }
                }
                if (A)
                {
                    // Plain pool cards left over after the plain requirements may also pay for
                    // tear requirements.
                    leastRankUpTearCard2.AddRange(leastRankUpCard2);
                    for (int i = 0; i < CourseNeedCardTearList.Count; i++)
                    {
                        IsCanRankup = false;
                        foreach (int Card in leastRankUpTearCard2)
                        {
                            if (Card == CourseNeedCardTearList[i])
                            {
                                leastRankUpTearCard2.Remove(Card);
                                IsCanRankup = true;
                                break;
                            }
                            else
                            {
                                IsCanRankup = false;
                            }
                        }
                        if (!IsCanRankup)
                        {
                            A1 = false;
                            break;
                        }
                    }
                    if (A1)
                    {
                        // Cards left in the tear pool may also pay for dismantle requirements.
                        leastDismantleCard2.AddRange(leastRankUpTearCard2);
                        for (int i = 0; i < CourseNeedDismantleList.Count; i++)
                        {
                            IsCanRankup = false;
                            foreach (int Card in leastDismantleCard2)
                            {
                                if (Card == CourseNeedDismantleList[i])
                                {
                                    leastDismantleCard2.Remove(Card);
                                    IsCanRankup = true;
                                    break;
                                }
                                else
                                {
                                    IsCanRankup = false;
                                }
                            }
                            if (!IsCanRankup)
                            {
                                break;
                            }
                        }
                    }
                }

                // IsCanRankup holds the result of the last attempted match. If all three
                // requirement lists are empty it stays false and the card is never added.
                if (IsCanRankup)
                {
                    CanRankUpCards.Add(card);
                }

                leastRankUpCard2 = null;
                leastRankUpTearCard2 = null;
                leastDismantleCard2 = null;
            }
        }
    }
    #region 下部分按钮
    /// <summary>
    /// Builds the scroll panel for the current mode and tab. Group-editor pages also create the
    /// team panels, only on the first call. Surpass pages build GeneralList: generals first, then
    /// fragments, with one candidate of each kind pulled to the front. The panel is created off
    /// screen and slides in.
    /// </summary>
    void SetupItems()
    {
        AllCardList = new List<Card>();

        TouchScrollPanel.Properties properties = new TouchScrollPanel.Properties();

        // The bag's Equipment tab. Inside EditGroupManager it also uses 12 items per page and
        // builds the team panels.
        if (!isSurpass && !isGroup && m_Class == 0)
        {
            properties.Data = CardListShow_Equipment.ToArray();
            properties.pageDistance = 1024f;
            properties.itemPrefab = cardBtnPref;

            // Checking the parent's name this way recurs throughout the class to detect the group
            // editor. Renaming the EditGroupManager clone changes all of these branches.
            if (gameObject.transform.parent.name == "EditGroupManager(Clone)")
            {
                properties.itemsPerPage = itemsPerPageSelect;

                AddGroupsToAniGroup();
                SetupEquiScreen(gameObject.transform.parent.gameObject);
                UpdateGroupEquipment(false);
            }
            else
            {
                properties.itemsPerPage = itemsPerPage;
            }

        }
        else if (!isSurpass && !isGroup && m_Class == 1)
        {

            properties.Data = CardListShow_Evolution.ToArray();
            properties.pageDistance = 1024f;
            properties.itemPrefab = cardBtnPref;

            if (gameObject.transform.parent.name == "EditGroupManager(Clone)")
            {
                properties.itemsPerPage = itemsPerPageSelect;

                AddGroupsToAniGroup();
                SetupEquiScreen(gameObject.transform.parent.gameObject);
                UpdateGroupEquipment(false);
            }
            else
            {
                properties.itemsPerPage = itemsPerPage;
            }
        }
        else if (isGroup && GroupType == (int)CardBtnType.General)
        {
            // Group mode, General tab: only generals, 12 per page, with the team panels.
            properties.Data = CardListShow_General.ToArray();
            properties.pageDistance = 1024f;
            properties.itemPrefab = cardBtnPref;

            if (isGroup)
            {
                properties.itemsPerPage = itemsPerPageSelect;

                AddGroupsToAniGroup();
                SetupEquiScreen(gameObject.transform.parent.gameObject);
                UpdateGroupEquipment(false);
            }
            else
            {
                properties.itemsPerPage = itemsPerPage;
            }
        }
        else if (isGroup && GroupType == (int)CardBtnType.Fragment)
        {
            // Group mode, Fragment tab: it shows New_CardListShow_Equipment, which leaves out
            // WeaponType 22.
            properties.Data = New_CardListShow_Equipment.ToArray();
            properties.pageDistance = 1024f;
            properties.itemPrefab = cardBtnPref;

            if (isGroup)
            {
                properties.itemsPerPage = itemsPerPageSelect;

                AddGroupsToAniGroup();
                SetupEquiScreen(gameObject.transform.parent.gameObject);
                UpdateGroupEquipment(false);
            }
            else
            {
                properties.itemsPerPage = itemsPerPage;
            }
        }
        else if (isSurpass)
        {
            // Surpass mode: CardListShow is split into real cards and fragments so that each part
            // can be sorted on its own terms.
            GeneralList = new List<Card>();
            FragmentList = new List<Card>();
            foreach (Card card in CardListShow)
            {
                if (card.Info.Type != CardType.Fragment)
                {
                    GeneralList.Add(card);
                }
                else
                {
                    FragmentList.Add(card);
                }
            }
            // Candidates are computed only while a tutorial course step is active, which is when
            // Step is not empty. Each candidate list is sorted cheapest first.
            if (CourseManager.Step != string.Empty)
            {
                ChooseSurpassCard(GeneralList);
                CanSurpassCards.Sort((Card x, Card y) =>
                                {
                                    return PriceWithSurpass(x, y);
                                });
                ChooseCallCard(FragmentList);
                CanCallCards.Sort((Card x, Card y) =>
                                {
                                    return PriceWithCall(x, y);
                                });
                CourseRankUpCard();
                ChooseRankUpCard(GeneralList);
                CanRankUpCards.Sort((Card x, Card y) =>
                                {
                                    return PriceWithRankUp(x, y);
                                });
            }
            // Generals are sorted by quality, then level, then star, all descending, with ties in
            // first-seen order. Fragments are sorted by completion ratio, descending.
            GeneralList.Sort((Card x, Card y) =>
                            {
                                return HaveGeneralSort(x, y);
                            });
            FragmentList.Sort((Card x, Card y) =>
                            {
                                return Fragmant(x, y);
                            });
            // Fragments always follow all generals in the final list.
            GeneralList.AddRange(FragmentList);
            // Each move inserts at index 0, so the finished list starts with the cheapest rank-up
            // card, then the cheapest surpass card, then the cheapest call card, each one only
            // when present.
            if (CourseManager.Step != string.Empty)
            {
                if (CanCallCards != null && CanCallCards.Count > 0)
                {
                    GeneralList.Remove(CanCallCards[0]);
                    GeneralList.Insert(0, CanCallCards[0]);
                }
                if (CanSurpassCards != null && CanSurpassCards.Count > 0)
                {
                    GeneralList.Remove(CanSurpassCards[0]);
                    GeneralList.Insert(0, CanSurpassCards[0]);
                }
                if (CanRankUpCards != null && CanRankUpCards.Count > 0)
                {
                    GeneralList.Remove(CanRankUpCards[0]);
                    GeneralList.Insert(0, CanRankUpCards[0]);
                }
            }

            // AllCardList is the same list object as the panel's source here, so later changes to
            // GeneralList also show through AllCardList.
            properties.Data = GeneralList.ToArray();
            properties.pageDistance = 1024f;
            properties.itemPrefab = surpassItems;
            properties.itemsPerPage = itemsPerPageSurpass;

            AllCardList = GeneralList;
        }
        // TouchScrollPanel calls these for page layout, for item clicks (sent back by message name
        // through callbackAdapter), for building each item, and for page changes, which refresh
        // the arrows.
        properties.layoutCallback = OnTSPLayoutPage;
        properties.btnClickedCallback = OnTSPButtonClick;
        properties.makeItemCallback = OnTSPMakeItems;
        properties.scrollPageChanged = OnTSPPageChanged;
        properties.pageIdxLabelPrefab = Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject;

        // The panel is a child of this page. tspPos puts it off screen to the right, and it tweens
        // in to (0, -50) over 0.3 s.
        touchScrollPanel = TouchScrollPanel.CreatePanel(this.gameObject,
            Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, properties);

        touchScrollPanel.transform.localPosition = tspPos;
        TweenPosition.Begin(touchScrollPanel.gameObject, 0.3f, new Vector3(0f, -50f, 0f));

        UpdateSelectCardTip();
    }
    /// <summary>
    /// The bottom bar for bag pages, with the sort and bag-expand actions. Both buttons use the
    /// same background sprite set, and the right button's icon is resized to its pixel size.
    /// </summary>
    private void SetupAniBotton_Bag()
    {
        bottomBar = UIGeneralTopTitle.ShowCustomTopTitle(this.gameObject,
                                                      "UILocal/Prefabs/Bottom_Ani",
                                                      string.Empty, SortBtnStr, OnTopRightBtnClick,
                                                      saleBtnStr, OnBagExpand);

        bottomBar.gameObject.name = "Ani_Bottom";
        bottomBar.rightButton.gameObject.name = "Button_Sale";

        bottomBar.rightButton.GetComponent<UIImageButton>().normalSprite = "01_p04";
        bottomBar.rightButton.GetComponent<UIImageButton>().hoverSprite = "01_p04";
        bottomBar.rightButton.GetComponent<UIImageButton>().pressedSprite = "01_p04a";
        bottomBar.rightButton.GetComponent<UIImageButton>().disabledSprite = "01_p04a";


        bottomBar.leftButton.GetComponent<UIImageButton>().normalSprite = "01_p04";
        bottomBar.leftButton.GetComponent<UIImageButton>().hoverSprite = "01_p04";
        bottomBar.leftButton.GetComponent<UIImageButton>().pressedSprite = "01_p04a";
        bottomBar.leftButton.GetComponent<UIImageButton>().disabledSprite = "01_p04a";


        UISprite sSprite = bottomBar.rightButton.gameObject.transform.FindChild("Background").GetComponent<UISprite>();
        UISprite bSprite = bottomBar.leftButton.gameObject.transform.FindChild("Background").GetComponent<UISprite>();

        sSprite.spriteName = "01_p04";
        bSprite.spriteName = "01_p04";

        UISprite sGear = bottomBar.rightButton.gameObject.transform.FindChild("Sprite").GetComponent<UISprite>();
        UISprite bGear = bottomBar.leftButton.gameObject.transform.FindChild("Sprite").GetComponent<UISprite>();

        sGear.spriteName = "kf_k04_p04";
        sGear.MakePixelPerfect();
        bGear.spriteName = "k02_p17_n";

        MainUIGeneral.AddUIButtonSoundPlayer(bottomBar.leftButton.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddUIButtonSoundPlayer(bottomBar.rightButton.gameObject, MainUIGeneral.SoundCancel);
        bottomBar.leftSmallLabel.text = string.Empty;
        // The small right label shows the current sort name, or nothing when the index is past the
        // end of SortListStr.
        bottomBar.rightSmallLabel.text = (int)CurrentSort < SortListStr.Length ? SortListStr[(int)CurrentSort] : string.Empty;
    }
    /// <summary>
    /// The multi-select bottom bar: the left button resets the selection and the right button
    /// confirms it.
    /// </summary>
    private void SetupAniBotton()
    {
        bottomBar = UIGeneralTopTitle.ShowCustomTopTitle(this.gameObject,
                                                      "UILocal/Prefabs/Bottom_Ani_Sale",
                                                      string.Empty, resetBtnStr, OnBottomLeftBtnClick,
                                                      selectOKBtnStr, OnBottomRightBtnClick);

        bottomBar.gameObject.name = "Ani_Bottom";

        bottomBar.rightButton.gameObject.name = "Button_OK";
        bottomBar.leftButton.gameObject.name = "Button_Refresh";
        MainUIGeneral.AddUIButtonSoundPlayer(bottomBar.leftButton.gameObject, MainUIGeneral.SoundCancel);
        MainUIGeneral.AddUIButtonSoundPlayer(bottomBar.rightButton.gameObject, MainUIGeneral.SoundAgree);

        ChangeBottomRightBtnStatus();
        bottomBar.leftButton.gameObject.transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = "kf_k02_p23";
        bottomBar.leftButton.gameObject.transform.FindChild("Sprite").GetComponent<UISprite>().MakePixelPerfect();

        bottomBar.leftSmallLabel.text = string.Empty;
        bottomBar.rightSmallLabel.text = string.Empty;
    }
    /// <summary>
    /// On expedition pages the OK button's icon is hidden and a text label is shown instead. Other
    /// pages keep the icon and swap its sprite.
    /// </summary>
    private void ChangeBottomRightBtnStatus()
    {
        if (CardButton.ShowBlood)
        {
            bottomBar.rightButton.gameObject.transform.FindChild("Sprite").gameObject.SetActive(false);
            bottomBar.rightBtnLabel.enabled = true;
            bottomBar.rightBtnLabel.text = CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_GENERAL_AGREE);
        }
        else
        {
            bottomBar.rightButton.gameObject.transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = "kf_k02_p24";
        }
    }

    /// <summary>
    /// The group-edit bottom bar. Its left button carries the reset label but is wired to
    /// OnTopRightBtnClick, so it opens the sort page. The right button confirms through
    /// OnBottomRightBtnClick.
    /// </summary>
    private void SetupAniGroupBotton()
    {
        bottomBar = UIGeneralTopTitle.ShowCustomTopTitle(this.gameObject,
                                                      "UILocal/Prefabs/Bottom_Ani",
                                                      string.Empty, resetBtnStr, OnTopRightBtnClick,
                                                      selectOKBtnStr, OnBottomRightBtnClick);

        bottomBar.gameObject.name = "Ani_Bottom";

        bottomBar.rightButton.gameObject.name = "Button_OK";
        bottomBar.leftButton.gameObject.name = "Button_Sort";
        MainUIGeneral.AddUIButtonSoundPlayer(bottomBar.leftButton.gameObject, MainUIGeneral.SoundCancel);
        MainUIGeneral.AddUIButtonSoundPlayer(bottomBar.rightButton.gameObject, MainUIGeneral.SoundAgree);

        ChangeBottomRightBtnStatus();

        bottomBar.leftSmallLabel.text = string.Empty;
        bottomBar.rightSmallLabel.text = (int)CurrentSort < SortListStr.Length ? SortListStr[(int)CurrentSort] : string.Empty;
    }

    /// <summary>
    /// The arrows call EnterPreviousPage and EnterNextPage by message name. Renaming those methods
    /// would silently break the arrows.
    /// </summary>
    private void SetupArrow()
    {
        GameObject arrow = NGUITools.AddChild(gameObject,
            Resources.Load("UILocal/Prefabs/Ani_Arrow") as GameObject);

        arrow.name = "Ani_Arrow";

        // Each arrow is also registered as a tutorial course button, so CourseManager can point at
        // it and be told when it is pressed.
        leftArrow = arrow.transform.FindChild("LButton").gameObject;
        MainUIGeneral.AddCourseButton(leftArrow, "CardBagswitch", "prev");
        MainUIGeneral.AddUIButtonMessage(leftArrow,
            this.gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(leftArrow, MainUIGeneral.SoundAgree);
        rightArrow = arrow.transform.FindChild("RButton").gameObject;
        MainUIGeneral.AddCourseButton(rightArrow, "CardBagswitch", "next");
        MainUIGeneral.AddUIButtonMessage(rightArrow,
            this.gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(rightArrow, MainUIGeneral.SoundAgree);
        if (gameObject.transform.parent.name == "EditGroupManager(Clone)")
        {
            arrow.transform.localPosition = ArrowPos_Group;
        }
        else
        {
            arrow.transform.localPosition = ArrowBtnPos;
        }
    }
    /// <summary>
    /// Routes clicks on this button to OnBtnClicked by message. It adds the tutorial tag, a sound
    /// and a double-click blocker, and sets the label text only on UIImageButton objects.
    /// </summary>
    private void SetupBtn(GameObject button, string text, string courseNumber)
    {
        UIImageButton imgBtn = button.GetComponent<UIImageButton>();
        if (imgBtn != null)
        {
            button.GetComponentInChildren<UILabel>().text = text;
        }

        MainUIGeneral.AddCourseButton(button, catagory, courseNumber);

        MainUIGeneral.AddUIButtonMessage(button,
            this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }
    /// <summary>
    /// Same as SetupBtn, but it then removes any UIButtonSoundPlayer, so equipment slot clicks make
    /// no default sound. Their handlers play their own sounds.
    /// </summary>
    private void SetupTeamBtn(GameObject button, string text, string courseNumber)
    {
        UIImageButton imgBtn = button.GetComponent<UIImageButton>();
        if (imgBtn != null)
        {
            button.GetComponentInChildren<UILabel>().text = text;
        }

        MainUIGeneral.AddCourseButton(button, catagory, courseNumber);

        MainUIGeneral.AddUIButtonMessage(button,
            this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(button);
        GameObject.Destroy(button.GetComponent<UIButtonSoundPlayer>());
    }
    #endregion
    /// <summary>
    /// The shared click target for the team panels. It first saves the current page index, then
    /// routes the click: the sort button resets the selection, and a team or equipment slot either
    /// deselects its card or switches to the matching tab.
    /// </summary>
    public void OnBtnClicked(GameObject src)
    {
        GetChangePages();
        // The CardGroupSort button acts like the reset button, not like the sort page.
        if (src == CardGroupSort)
        {
            OnBottomLeftBtnClick(true);
        }
        else if (src == GeneralCardGroup || src.transform.parent.gameObject.GetComponent<UITeamGroup>() != null)
        {
            // A filled slot deselects its card through OnTSPButtonClick, and an empty slot just
            // switches tab.
            if (src.GetComponent<CardButton>() != null)
            {
                if (src.GetComponent<CardButton>().ButtonCard != null)
                {
                    OnTSPButtonClick(src);
                    GameAudioManager.PlaySound("Sound/UI/UI_sgear");
                }
                else
                {
                    OnMartial(true);
                    GameAudioManager.PlaySound("Sound/UI/UI_agree");
                }
            }
            // Runs again after the branch above. OnMartial returns at once when the General tab is
            // already showing.
            OnMartial(true);
        }
        else if (src == EquipmentCardGroup || src.transform.parent.gameObject.GetComponent<TeamEquipment>() != null)
        {
            // Same handling for equipment slots, which switch to the Fragment tab through OnBag.
            if (src.GetComponent<CardButton>() != null)
            {
                if (src.GetComponent<CardButton>().ButtonCard != null)
                {
                    OnTSPButtonClick(src);
                    GameAudioManager.PlaySound("Sound/UI/UI_sgear");
                }
                else
                {
                    OnBag(true);
                    GameAudioManager.PlaySound("Sound/UI/UI_agree");
                }
            }
            OnBag(true);
        }
    }
    /// <summary>
    /// Adds an Animation with the two page clips only when none exists and both clips are assigned.
    /// StartFunction and LeaveFunction play them only when an Animation is present.
    /// </summary>
    private void SetupPageAnimation()
    {
        if (gameObject.animation == null && pageIn != null && pageOut != null)
        {
            Animation pageAnimation = gameObject.AddComponent<Animation>();
            pageAnimation.AddClip(pageIn, pageInName);
            pageAnimation.AddClip(pageOut, pageOutName);
        }
    }
    private void EnableStater(CardButton cb, bool enable)
    {
        cb.EnableStater(enable);
    }


    /// <summary>
    /// Repaints every built item. In multi mode the selection marker follows _cardsOnSelect. An
    /// item's enable state comes from _enableList, and an item with no entry or no card shows as
    /// Normal. The click handlers call this by name, 0.1 s later.
    /// </summary>
    public void RefreashCardButtonsState()
    {
        foreach (CardButton card in tspItems)
        {
            if (_isMultiSelect)
            {
                card.EnableStater(_cardsOnSelect.Contains(card.ButtonCard));
            }
            if (card.ButtonCard != null)
            {
                if (_enableList.ContainsKey(card.ButtonCard.ID))
                {
                    card.ShowEnableCardState(_enableList[card.ButtonCard.ID]);
                }
                else
                {
                    card.ShowEnableCardState(CardEnable.Normal);
                }
            }
            else
            {
                card.ShowEnableCardState(CardEnable.Normal);
            }
        }
    }



    /// <summary>
    /// Rebuilds CardListShow from the tab list for the mode, leaving out null entries. It then
    /// re-sorts every tab list, moves cards in use to the front (except on expedition pages) and,
    /// for single pick with hasRemove, adds the remove placeholder.
    /// </summary>
    private void RefreashCardListShow(SortType type)
    {
        if (CardListShow != null)
        {
            CardListShow.Clear();
        }
        CardListShow = new List<Card>();

        // Group mode is checked before bag mode. If neither applies, CardListShow is left empty.
        if (isGroup && GroupType == (int)CardBtnType.General)
        {
            foreach (Card card in CardListShow_General)
            {
                if (card != null)
                {
                    CardListShow.Add(card);
                }
            }
        }

        else if (isGroup && GroupType == (int)CardBtnType.Fragment)
        {
            foreach (Card card in New_CardListShow_Equipment)
            {
                if (card != null)
                {
                    CardListShow.Add(card);
                }
            }
        }

        else if (isBag && m_Class == 0)
        {

            foreach (Card card in CardListShow_Equipment)
            {
                if (card != null)
                {
                    CardListShow.Add(card);
                }
            }
        }
        else if (isBag && m_Class == 1)
        {
            foreach (Card card in CardListShow_Evolution)
            {
                if (card != null)
                {
                    CardListShow.Add(card);
                }
            }
        }

        // SortCards returns a list that is stored back, so every tab list is replaced, not sorted
        // in place.
        CardListShow = CardSorting.SortCards(CardListShow, type);
        CardListShow_General = CardSorting.SortCards(CardListShow_General, type);
        New_CardListShow_Equipment = CardSorting.SortCards(New_CardListShow_Equipment, type);
        CardListShow_Equipment = CardSorting.SortCards(CardListShow_Equipment, type);
        CardListShow_Evolution = CardSorting.SortCards(CardListShow_Evolution, type);

        // Expedition pages keep the plain sorted order, with no cards-in-use first.
        if (CardButton.ShowBlood == false)
        {
            InsertUsingCardToFront();
        }

        if (!_isMultiSelect && singleProp.hasRemove && CardListShow.Count > 0)
        {
            // The remove entry is a placeholder card built from the first shown card with the
            // remove ID put in. It is added only when the list is non-empty.
            Card removeBtnData = MainUIGeneral.GenerateDefaultCard(CardListShow[0].InfoID);
            removeBtnData.ID = removeBtnID;

            CardListShow.Insert(0, removeBtnData);
        }
    }

    /// <summary>
    /// Sends the re-sorted list for the current tab to the panel. Bag tab 0 is checked first, then
    /// the group tabs, then bag tab 1, and any other mode keeps the old data.
    /// </summary>
    private void UpdatePageState()
    {
        if (isBag && m_Class == 0)
        {
            touchScrollPanel.Data = CardListShow_Equipment.ToArray();
        }
        else if (isGroup && GroupType == (int)CardBtnType.Fragment)
        {
            touchScrollPanel.Data = New_CardListShow_Equipment.ToArray();
        }
        else if (isGroup && GroupType == (int)CardBtnType.General)
        {
            touchScrollPanel.Data = CardListShow_General.ToArray();
        }
        else if (isBag && m_Class == 1)
        {
            touchScrollPanel.Data = CardListShow_Evolution.ToArray();
        }
        // Re-applies the current page index after Data has changed, so the visible page follows
        // the new order without jumping.
        touchScrollPanel.Page = touchScrollPanel.Page;
        RefreshTopAniInfo();
    }

    private void EnterPage(int index)
    {
        touchScrollPanel.Page = index;
    }

    /// <summary>
    /// Refreshes the top bar's sort name and card count, and the bottom bar's sort name when a
    /// bottom bar exists.
    /// </summary>
    private void RefreshTopAniInfo()
    {
        topTitle.rightSmallLabel.text = (int)CurrentSort < SortListStr.Length ? SortListStr[(int)CurrentSort] : string.Empty;
        if (bottomBar != null)
        {
            if (_isMultiSelect && isGroup)
            {
                bottomBar.rightSmallLabel.text = (int)CurrentSort < SortListStr.Length ? SortListStr[(int)CurrentSort] : string.Empty;
            }
            else
            {
                bottomBar.rightSmallLabel.text = (int)CurrentSort < SortListStr.Length ? SortListStr[(int)CurrentSort] : string.Empty;
            }
        }

        // Cards whose Info.Type is 0 are left out of the count. Example: an album of 50 cards with
        // 8 of Type 0 and a capacity of 100 shows "42/100".
        List<Card> _card = new List<Card>();

        foreach (Card card in CardList)
        {
            if (card.Info.Type == 0)
            {
                _card.Add(card);
            }
        }

        topTitle.leftSmallLabel.text = (CardCount - _card.Count).ToString() + "/"
                                        + PlayerBagSize.ToString();
    }

    /// <summary>
    /// Hides the left arrow on page 0 and the right arrow on the last page. The count comes from
    /// the list the current mode shows, divided by that mode's page size.
    /// </summary>
    private void UpdateArrows()
    {
        int totalCards = 0;

        if (isSurpass)
        {
            totalCards = GeneralList.Count;
        }
        else if (isGroup && GroupType == (int)CardBtnType.General)
        {
            totalCards = CardListShow_General.Count;
        }
        else if (isGroup && GroupType == (int)CardBtnType.Fragment)
        {
            totalCards = New_CardListShow_Equipment.Count;
        }
        else if (m_Class == 0)
        {
            totalCards = CardListShow_Equipment.Count;
        }
        else if (m_Class == 1)
        {
            totalCards = CardListShow_Evolution.Count;
        }
        // totalPages is the last zero-based page index. Example: 18 cards at 18 per page gives 1 -
        // 1 = 0, and 19 cards gives 1. With 0 cards it gives -1, so both arrows are hidden on page
        // 0.
        int totalPages;
        if (isSurpass)
        {
            totalPages = totalCards / itemsPerPageSurpass + (totalCards % itemsPerPageSurpass == 0 ? -1 : 0);
        }
        else if (isGroup)
        {
            totalPages = totalCards / itemsPerPageSelect + (totalCards % itemsPerPageSelect == 0 ? -1 : 0);
        }
        else
        {
            totalPages = totalCards / itemsPerPage + (totalCards % itemsPerPage == 0 ? -1 : 0);
        }

        if (touchScrollPanel.Page == 0)
        {
            leftArrow.SetActive(false);
        }
        else
        {
            leftArrow.SetActive(true);
        }

        if (touchScrollPanel.Page >= totalPages)
        {
            rightArrow.SetActive(false);
        }
        else
        {
            rightArrow.SetActive(true);
        }
    }

    /// <summary>
    /// Moves cards in use forward. Generals in use are moved to the front of the general list.
    /// Outside group mode, equipment in use is taken out of CardListShow_Equipment, sorted and put
    /// back in front of the rest, and moved to the end of New_CardListShow_Equipment. Inside group
    /// mode, equipment in use goes to the front of both lists.
    /// </summary>
    private void InsertUsingCardToFront()
    {
        bool CanSort = true;
        EquipmentSort = new List<Card>();
        // These locals refer to the same list objects, not copies. Removals through them change
        // the fields directly.
        List<Card> CardListShow_Equipment1 = CardListShow_Equipment;
        List<Card> CardListShow_Equipment2 = New_CardListShow_Equipment;
        // Each Insert(0) goes in front of the previous one. In-use generals [G1, G2] therefore end
        // up as G2, G1 at the head of the list.
        foreach (Card card in currentProperties.cardsInUsing)
        {
            if (card.Info.Type == CardType.General)
            {
                CardListShow_General.Remove(card);
                CardListShow_General.Insert(0, card);
            }
            else if (card.Info.Type == CardType.Equipment)
            {
                // EquipmentSort is checked by ID so that an equipment card listed twice in
                // cardsInUsing is moved only once.
                if (isGroup == false)
                {
                    foreach (Card AlreadyCard in EquipmentSort)
                    {
                        if (AlreadyCard != null && AlreadyCard.ID == card.ID)
                        {
                            CanSort = false;
                            break;
                        }
                    }
                    if (CanSort)
                    {
                        CardListShow_Equipment1.Remove(card);

                        EquipmentSort.Add(card);
                        CardListShow_Equipment2.Remove(card);
                        CardListShow_Equipment2.Add(card);
                    }
                    CanSort = true;
                }
                else
                {
                    CardListShow_Equipment.Remove(card);
                    CardListShow_Equipment.Insert(0, card);
                    New_CardListShow_Equipment.Remove(card);
                    New_CardListShow_Equipment.Insert(0, card);
                }
            }
        }
        // The result is: in-use equipment, sorted by the current sort, then the other equipment in
        // its existing order. This becomes CardListShow_Equipment.
        if (isGroup == false)
        {
            EquipmentSort = CardSorting.SortCards(EquipmentSort, CurrentSort);

            EquipmentSort.AddRange(CardListShow_Equipment1);

            CardListShow_Equipment = EquipmentSort;
        }
    }

    /// <summary>
    /// Dims the left button's label to half alpha when nothing is selected. The button itself is
    /// disabled only while no training course is running. The confirm effect is toggled and then
    /// switched off again, so it ends up inactive.
    /// </summary>
    private void SetBottomButtonState(bool enable)
    {
        Color lColor = bottomBar.leftBtnLabel.color;
        lColor.a = enable ? 1f : 0.5f;

        bottomBar.leftBtnLabel.color = lColor;

        //Set Left Botton Function
        if (CourseManager.Instance == null || (CourseManager.Instance != null && CourseManager.Instance.TrainingEnable == false))
        {
            bottomBar.leftButton.isEnabled = enable;
        }

        // comfirmSFX is created only on multi-select pages. The methods that reach this line run
        // only in multi mode.
        NGUITools.SetActive(comfirmSFX, enable);
        comfirmSFX.gameObject.SetActive(false);
    }

    private void UpdateBottomState()
    {
        SetBottomButtonState(_cardsOnSelect.Count > 0);
    }

    /// <summary>
    /// Handles the back button. In group mode it asks the user to confirm, because leaving drops
    /// the edits, unless this is an expedition. Then it slides the team panels out and calls
    /// OnBackFN.
    /// </summary>
    private void OnTopLeftBtnClick(bool isLeft)
    {
        // Clears all saved page indexes, then GetChangePages saves the current tab's index again.
        // Only the current tab's page is remembered.
        Main.Instance.GeneralPages = 0;
        Main.Instance.CardBag_EquipmentPages = 0;
        Main.Instance.CardBag_OtherPages = 0;
        GetChangePages();
        // IsClickBtn is a global click lock. The handler sets it and starts BtnClickCD, so a
        // second tap during the cooldown is ignored.
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            if (isGroup == false)
            {
                if (currentProperties.OnBackFN != null)
                {
                    GameApp.Instance.SelfData.IsClickBtn = true;
                    Main.Instance.BtnClickCD();
                    // The team panels slide back to the off-screen positions they were created at,
                    // (750, -185) and (-750, -173).
                    if (EquipmentCardGroup != null && GeneralCardGroup != null)
                    {
                        TweenPosition.Begin(EquipmentCardGroup, 0.2f, new Vector3(750f, -185f, 0f));
                        TweenPosition.Begin(GeneralCardGroup, 0.2f, new Vector3(-750f, -173f, 0f));
                    }
                    currentProperties.OnBackFN(this);
                }
            }
            else
            {
                if (CardButton.ShowBlood)
                {
                    if (currentProperties.OnBackFN != null)
                    {
                        GameApp.Instance.SelfData.IsClickBtn = true;
                        Main.Instance.BtnClickCD();
                        if (EquipmentCardGroup != null && GeneralCardGroup != null)
                        {
                            TweenPosition.Begin(EquipmentCardGroup, 0.2f, new Vector3(750f, -185f, 0f));
                            TweenPosition.Begin(GeneralCardGroup, 0.2f, new Vector3(-750f, -173f, 0f));
                        }
                        // In the expedition editor, the EditGroupManager's leave-finished handler
                        // is pointed at its top-page return before the page leaves.
                        if (this.gameObject.transform.parent.name == "EditGroupManager(Clone)")
                        {
                            this.gameObject.transform.parent.GetComponent<EditGroupManager>().OnEditGroupLeaveFinish = this.gameObject.transform.parent.GetComponent<EditGroupManager>().OnBackToTopPage;
                        }
                        currentProperties.OnBackFN(this);
                    }
                }
                else
                {
                    // Without expedition, leaving the group editor first asks for confirmation.
                    // Cancel does nothing, and OK runs the same back sequence.
                    UIMessageBox.Show(touchScrollPanel.gameObject.GetComponent<UIPanel>(),
                                        CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_TIP_TITLE),
                                        CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_InfoCardAbandon),
                                        CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_GENERAL_BUTTON_ENTER),
                                        () =>
                                        {

                                            if (currentProperties.OnBackFN != null)
                                            {
                                                GameApp.Instance.SelfData.IsClickBtn = true;
                                                Main.Instance.BtnClickCD();
                                                if (EquipmentCardGroup != null && GeneralCardGroup != null)
                                                {
                                                    TweenPosition.Begin(EquipmentCardGroup, 0.2f, new Vector3(750f, -185f, 0f));
                                                    TweenPosition.Begin(GeneralCardGroup, 0.2f, new Vector3(-750f, -173f, 0f));
                                                }
                                                currentProperties.OnBackFN(this);
                                            }
                                        },
                                        CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_GENERAL_BUTTON_CANCEL),
                                        () => { });
                }
            }
        }
    }

    /// <summary>
    /// Opens the sort page with the current sort highlighted. The choice comes back through
    /// OnSortBtnClick. The page is placed at y -20 and closes on Escape.
    /// </summary>
    private void OnTopRightBtnClick(bool isLeft)
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            sortBtnPage = SortButtonPage.Show(this.gameObject, sortBtnPagePos,
                SortBtnStr, SortListStr.ToList<string>(), (int)CurrentSort,
                OnSortBtnClick);
            Vector3 temp = sortBtnPage.transform.localPosition;
            temp.y = -20f;
            sortBtnPage.transform.localPosition = temp;
            sortBtnPage.AddKeyBind(KeyCode.Escape);
        }
    }

    /// <summary>
    /// The reset button. It clears the team panel and the group slot IDs, points the tip at the
    /// first empty slot, and clears the selection. Then it refreshes the enable map, the caller's
    /// labels and, 0.1 s later, the item states.
    /// </summary>
    private void OnBottomLeftBtnClick(bool isLeft)
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            // Must run before UpdateSelectCardTip, which looks for the first empty string in
            // GroupIDList_Res.
            UpdateGroupMember_1();
            UpdateSelectCardTip();
            // Group mode keeps the seven positional slots and nulls each one. It does not clear
            // the list, because later code indexes slots 0-6.
            if (isGroup == true)
            {
                for (int i = 0; i < _cardsOnSelect.Count; i++)
                {
                    _cardsOnSelect[i] = null;
                    if (i >= 3)
                    {
                        // Slot i from 3 up maps to equipment button i - 3, whose durability
                        // overlay is destroyed at once.
                        if (EquipmentCardGroup.GetComponent<TeamEquipment>().CardBtns[i - 3].DurableGroup != null)
                            DestroyImmediate(EquipmentCardGroup.GetComponent<TeamEquipment>().CardBtns[i - 3].DurableGroup);
                    }
                }
            }
            else
            {
                _cardsOnSelect.Clear();
            }
            if (currentProperties.GetEnableListFN != null)
            {
                _enableList = currentProperties.GetEnableListFN(_cardsOnSelect, _enableList);
            }

            if (_isMultiSelect && multiProp.OnCardSelect != null)
            {
                UpdateBottomState();
                multiProp.OnCardSelect(_cardsOnSelect, bottomBar.leftSmallLabel,
                    bottomBar.rightSmallLabel);
            }
            // Called by name through Invoke, so the method name must not change.
            Invoke("RefreashCardButtonsState", 0.1f);
        }
    }

    /// <summary>
    /// If the bag manager holds pending lock changes, they are sent first, and OnLockCard opens the
    /// sale page when the reply comes. With nothing pending, this page is destroyed and the sale
    /// page is pushed right away.
    /// </summary>
    private void OnBagToSale(bool isLeft)
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            // Looks among the parent's children for a CardBagManager. A missing manager counts as
            // nothing pending.
            CardBagManager CardManager = transform.parent.GetComponentInChildren<CardBagManager>();

            GameApp.Instance.MsgHandler.Listener.OnLockCard = OnLockCard;
            // Both lists are cleared right after sending, so a second press sends nothing.
            if (CardManager != null && CardManager.m_CardIDList.Count > 0 && CardManager.m_CardValueList.Count > 0)
            {
                GameApp.Instance.MsgHandler.LockCard(CardManager.m_CardIDList, CardManager.m_CardValueList);
                CardManager.m_CardIDList.Clear();
                CardManager.m_CardValueList.Clear();
            }
            else
            {
                // Object.Destroy takes effect at the end of the frame, so the PushPage on the next
                // line still runs on this component.
                Object.Destroy(gameObject);
                manager.PushPage("UICardSale");
            }
        }
    }

    /// <summary>
    /// Swaps this page for the bag-capacity expansion page.
    /// </summary>
    void OnBagExpand(bool isLeft)
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            Object.Destroy(gameObject);
            manager.PushPage("StoreBoxExtendPage");
        }
    }

    /// <summary>
    /// Opens the sale page only when the lock request came back with ErrorCode 0. On any error this
    /// page stays open.
    /// </summary>
    private void OnLockCard(WebMsg msg)
    {
        if (msg.ErrorCode == 0)
        {
            Object.Destroy(gameObject);
            manager.PushPage("UICardSale");
        }
    }

    /// <summary>
    /// Sets IsClickBtn and then plays the leave animation. OnBagToSaleCard pushes the sale page
    /// only if the flag has been cleared again by the time the leave finishes.
    /// </summary>
    private void OnBagPageToSalePage(UIPageAnimation uiPageAnim)
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            LeaveFunction(OnBagToSaleCard);
        }
    }
    private void OnBagToSaleCard(UIPageAnimation page)
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            manager.PushPage("UICardSale");
        }
    }

    /// <summary>
    /// The OK button passes the current selection to OnCardSelectOK. In expedition mode any empty
    /// slot blocks the team panels from sliding out, but the callback still runs.
    /// </summary>
    private void OnBottomRightBtnClick(bool isLeft)
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (_isMultiSelect && multiProp.OnCardSelectOK != null)
            {
                bool IsCanGo = true;
                // Expedition teams need every slot of _cardsOnSelect filled before the panels may
                // leave.
                if (CardButton.ShowBlood)
                {
                    for (int i = 0; i < _cardsOnSelect.Count; i++)
                    {
                        if (_cardsOnSelect[i] == null)
                            IsCanGo = false;
                    }
                }
                // The callback runs before the slide-out check, so it sees the selection as it is,
                // empty slots included.
                multiProp.OnCardSelectOK(_cardsOnSelect, this);
                if (_cardsOnSelect.Count > 0 && _cardsOnSelect[0] != null && IsCanGo == true)
                {
                    if (_cardsOnSelect[0].Info.Type == CardType.General && EquipmentCardGroup != null && GeneralCardGroup != null)
                    {
                        TweenPosition.Begin(EquipmentCardGroup, 0.2f, new Vector3(750f, -185f, 0f));
                        TweenPosition.Begin(GeneralCardGroup, 0.2f, new Vector3(-750f, -173f, 0f));
                    }
                }
            }
        }
    }

    // edit card group leave
    public void OnEditExpeditionCardPageLeave()
    {
        // Slides both team panels back off screen so an outside caller can close the expedition
        // editor.
        if (EquipmentCardGroup != null && GeneralCardGroup != null)
        {
            TweenPosition.Begin(EquipmentCardGroup, 0.2f, new Vector3(750f, -185f, 0f));
            TweenPosition.Begin(GeneralCardGroup, 0.2f, new Vector3(-750f, -173f, 0f));
        }
    }
    /// <summary>
    /// Moves the top bar up 80, the bottom bar (if any) down 80, and the scroll panel off to x
    /// -1024, then runs the timed leave with animationDuration.
    /// </summary>
    public override void LeaveFunction(UIPageEventHandler fn)
    {
        TweenPosition.Begin(topTitle.gameObject, 0.2f, new Vector3(topTitle.gameObject.transform.localPosition.x,
            topTitle.gameObject.transform.localPosition.y + 80f,
            topTitle.gameObject.transform.localPosition.z));

        if (bottomBar != null)
            TweenPosition.Begin(bottomBar.gameObject, 0.2f, new Vector3(bottomBar.gameObject.transform.localPosition.x,
                bottomBar.gameObject.transform.localPosition.y - 80f,
                bottomBar.gameObject.transform.localPosition.z));

        TweenPosition.Begin(touchScrollPanel.gameObject, 0.2f, new Vector3(-1024f, -55f, 0f));

        // Calls the overload that takes a duration, which plays PageOut and then hands over to the
        // base class.
        LeaveFunction(fn, animationDuration);
    }

    /// <summary>
    /// Plays the PageIn clip only when an Animation component exists, then lets the base class run
    /// its timed start.
    /// </summary>
    public override void StartFunction(UIPageEventHandler fn, float durationTime)
    {
        if (gameObject.animation != null)
        {
            gameObject.animation.Play(pageInName);
        }
        base.StartFunction(fn, durationTime);
    }

    /// <summary>
    /// Plays the PageOut clip only when an Animation component exists, then lets the base class run
    /// its timed leave.
    /// </summary>
    public override void LeaveFunction(UIPageEventHandler fn, float durationTime)
    {
        if (gameObject.animation != null)
        {
            gameObject.animation.Play(pageOutName);
        }
        base.LeaveFunction(fn, durationTime);
    }

    /// <summary>
    /// Builds the left team panel only once. It first cleans the saved group: it clears slots for a
    /// reset or for the card being edited, and it drops expedition cards that are out of State or
    /// durability. The ID copy and the shared card data are cleaned together so they stay aligned.
    /// </summary>
    private void AddGroupsToAniGroup()
    {
        if (GeneralCardGroup != null)
            return;

        // The ID list is copied, so edits go to GroupIDList_Res and not to the saved group until
        // the caller stores them.
        GroupIDList_Res = new List<string>(GroupIDList[CurrentGroup]);

        // "reset" empties every slot. Otherwise only the slot holding SelectEditCardID is emptied.
        for (int i = 0; i < GroupIDList_Res.Count; i++)
        {
            //Edit/Reset Group 清除卡位上的Select Card
            if (Main.Instance.SelectEditCardID == "reset")
            {
                GroupIDList_Res[i] = string.Empty;
            }
            else if (GroupIDList_Res[i] == Main.Instance.SelectEditCardID)
            {
                GroupIDList_Res[i] = string.Empty;
            }
        }

        // This is the shared list on SelfData, not a copy, so nulling slots below changes the
        // saved team data at once.
        List<List<Card>> CardGroupDataList = GameApp.Instance.SelfData.CardGroupDataList;
        bool IsShowRemindMsg = false;           //是否显示卡片被删除信息

        // Assumes the card list and the ID list have the same length, because index j is used for
        // both.
        for (int j = 0; j < CardGroupDataList[CurrentGroup].Count; j++)
        {
            //Edit/Reset Group 清除卡位上的Select Card
            if (Main.Instance.SelectEditCardID == "reset")
            {
                CardGroupDataList[CurrentGroup][j] = null;
            }
            else if (CardGroupDataList[CurrentGroup][j] != null && CardGroupDataList[CurrentGroup][j].ID == Main.Instance.SelectEditCardID)
            {
                CardGroupDataList[CurrentGroup][j] = null;
            }

            // Uses the same expedition rules as GeneralInitialize. It also sets a flag so the user
            // is told once, after the loop, that cards were removed.
            if (CurrentGroup == expeditionIdx && CardGroupDataList[CurrentGroup][j] != null)
            {
                if (j < 3 //0,1,2是卡片位
                    && PvpRankBattle.ExpeditionStates().ContainsKey(CardGroupDataList[CurrentGroup][j].ID)
                    && PvpRankBattle.ExpeditionStates()[CardGroupDataList[CurrentGroup][j].ID].State <= 0)
                {
                    GroupIDList_Res[j] = string.Empty;
                    CardGroupDataList[CurrentGroup][j] = null;
                    IsShowRemindMsg = true;
                }
                if (j >= 3 && j < 7   //3-6 是装备
                    && PvpRankBattle.ExpeditionStates().ContainsKey(CardGroupDataList[CurrentGroup][j].ID)
                    && PvpRankBattle.ExpeditionStates()[CardGroupDataList[CurrentGroup][j].ID].State >= CommonData.Instance.GameSettings.EquipDurable(CardGroupDataList[CurrentGroup][j].Info.Quality))
                {
                    GroupIDList_Res[j] = string.Empty;
                    CardGroupDataList[CurrentGroup][j] = null;
                    IsShowRemindMsg = true;
                }
            }
        }
        if (IsShowRemindMsg == true)
        {
            ShowGroupCardRemoveMsg();
        }

        // The panel starts at x -750 and tweens to x -230. OnTopLeftBtnClick and
        // OnBottomRightBtnClick send it back to -750.
        teamGroups = new List<UITeamGroup>();
        UITeamGroup teamGroup1 = NGUITools.AddChild(gameObject.transform.parent.gameObject,
                                                this.teamGroup[0]).GetComponent<UITeamGroup>();
        teamGroup1.catagory = "BattleGroup" + CurrentGroup;
        teamGroup1.transform.localPosition = new Vector3(-750f, -173f, 0f);
        TweenPosition.Begin(teamGroup1.gameObject, 0.2f, new Vector3(-230f, -173f, 0f));
        CardGroupSort = teamGroup1.CardGroupSort;

        GeneralCardGroup = teamGroup1.gameObject;
        SetupBtn(GeneralCardGroup, "0", "GeneralCardGroup");
        SetupBtn(CardGroupSort, "0", "CardGroupSort");

        // The panel gets the shared card list object, so it shows the cleaned slots.
        teamGroup1.TeamCards = CardGroupDataList[CurrentGroup];
        teamGroup1.btnFunctionTarget = this.gameObject;
        // Slot clicks arrive by message name as TeamClicked1 to TeamClicked3, so those method
        // names must stay as they are.
        for (int k = 1; k <= 3; k++)
        {
            teamGroup1.memberClicked[k - 1] = "TeamClicked" + k;
        }
        teamGroup1.memberDragged = "OnDrag";
        teamGroup1.memberPressed = "OnPress";
        teamGroup1.IsDisplayEquiCard = isDisplayEquiCard;
        teamGroups.Add(teamGroup1);
    }

    /// <summary>
    /// The team panel sends presses here by the name set in memberPressed. The empty body means
    /// presses do nothing.
    /// </summary>
    public void OnPress(bool isDown)
    {

    }
    /// <summary>
    /// The team panel sends drags here by the name set in memberDragged. The empty body means drags
    /// do nothing.
    /// </summary>
    public void OnDrag(Vector2 delta)
    {

    }
    /// <summary>
    /// Clicking a filled team slot deselects its card through OnTSPButtonClick, and clicking an
    /// empty one only plays the agree sound. Either way the General tab is shown. TeamClicked2 and
    /// TeamClicked3 do the same.
    /// </summary>
    void TeamClicked1(GameObject src)
    {
        if (src.GetComponent<CardButton>().ButtonCard != null)
        {
            OnTSPButtonClick(src);
            GameAudioManager.PlaySound("Sound/UI/UI_sgear");
        }
        else
        {
            GameAudioManager.PlaySound("Sound/UI/UI_agree");
        }
        OnMartial(true);
    }
    void TeamClicked2(GameObject src)
    {
        if (src.GetComponent<CardButton>().ButtonCard != null)
        {
            OnTSPButtonClick(src);
            GameAudioManager.PlaySound("Sound/UI/UI_sgear");
        }
        else
        {
            GameAudioManager.PlaySound("Sound/UI/UI_agree");
        }
        OnMartial(true);
    }
    void TeamClicked3(GameObject src)
    {
        if (src.GetComponent<CardButton>().ButtonCard != null)
        {
            OnTSPButtonClick(src);
            GameAudioManager.PlaySound("Sound/UI/UI_sgear");
        }
        else
        {
            GameAudioManager.PlaySound("Sound/UI/UI_agree");
        }
        OnMartial(true);
    }
    // for group
    private void UpdateGroupMember()
    {
        // Turns GroupIDList_Res back into cards for the team panel and finds which slot changed
        // against the AddAbilityCards snapshot. It then floats that slot's stats. AddAbilityCards
        // must already be set, which the first OnTSPButtonClick does.
        if (teamGroups != null)
        {
            List<Card> cards = new List<Card>();
            for (int i = 0; i < GroupIDList_Res.Count; i++)
            {
                if (GroupIDList_Res[i] != string.Empty)
                {
                    cards.Add(GameApp.Instance.SelfData.CardAlbum[GroupIDList_Res[i]]);
                }
                else
                {
                    cards.Add(null);
                }
            }
            teamGroups[0].TeamCards = cards;
            // Compares slot by slot and keeps the last index that differs. Example: [A, null]
            // before and [A, B] after gives 1. When nothing differs, AddAbilityCardID keeps its
            // old value.
            for (int i = 0; i < GroupIDList_Res.Count; i++)
            {
                if (AddAbilityCards[i] != cards[i])
                {
                    AddAbilityCardID = i;
                }
                AddAbilityCards[i] = cards[i];
            }
            // Writing into AddAbilityCards also writes into the shared group data, since both
            // names refer to the same list.
            StartCoroutine(JumpAbilityLabel(AddAbilityCardID));
        }
    }
    /// <summary>
    /// Floats one label for each positive stat of the card in slot ID. The stats are HP, skill,
    /// attack and intelligence, in that order, 0.25 s apart. An empty slot shows nothing, so
    /// removing a card produces no labels.
    /// </summary>
    private IEnumerator JumpAbilityLabel(int ID)
    {
        int[] AbilityLabelID = new int[] { 
                Multilingual.StringTag.UI_TEAM_ADD_ATTR_1, 
                Multilingual.StringTag.UI_TEAM_ADD_ATTR_2, 
                Multilingual.StringTag.UI_TEAM_ADD_ATTR_3, 
                Multilingual.StringTag.UI_TEAM_ADD_ATTR_4
            };
        // Both branches below read the same four stats, so equipment and generals show the same
        // set.
        int[] totleProperties = new int[4];
        if (AddAbilityCards[ID] != null)
        {
            if (AddAbilityCards[ID].Info.Type == CardType.Equipment)
            {
                totleProperties[0] = AddAbilityCards[ID].HealthPoint;
                totleProperties[1] = AddAbilityCards[ID].SKillPoint;
                totleProperties[2] = AddAbilityCards[ID].AttackValue;
                totleProperties[3] = AddAbilityCards[ID].IntPoint;
            }
            else
            {
                totleProperties[0] = AddAbilityCards[ID].HealthPoint;
                totleProperties[1] = AddAbilityCards[ID].SKillPoint;
                totleProperties[2] = AddAbilityCards[ID].AttackValue;
                totleProperties[3] = AddAbilityCards[ID].IntPoint;
            }
            // Each label starts at the slot's x and y -190, rises to y -120 over 0.8 s and fades
            // over 0.75 s along AbilityCurve. OnFinished destroys it after 0.75 s.
            for (int i = 0; i < 4; i++)
            {
                if (totleProperties[i] > 0)
                {
                    GameObject Ability = NGUITools.AddChild(this.gameObject.transform.gameObject,
                                                                Resources.Load("UILocal/Prefabs/AbilityLabel") as GameObject);
                    Ability.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(AbilityLabelID[i]) + totleProperties[i];
                    Ability.transform.localScale = new Vector3(1, 1, 1);
                    Ability.transform.localPosition = new Vector3(AddAbilityList[ID], -190f, -20f);
                    TweenPosition.Begin(Ability, 0.8f, new Vector3(AddAbilityList[ID], -120f, -20f));
                    TweenAlpha.Begin(Ability, 0.75f, 0);
                    TweenAlpha Curve = Ability.GetComponent<TweenAlpha>();
                    Curve.animationCurve = AbilityCurve;
                    StartCoroutine(OnFinished(Ability));
                    yield return new WaitForSeconds(0.25f);
                }
            }
        }
    }
    /// <summary>
    /// Destroys the label once its 0.75 s fade has run.
    /// </summary>
    private IEnumerator OnFinished(GameObject src)
    {
        yield return new WaitForSeconds(0.75f);
        Destroy(src);
    }
    /// <summary>
    /// Empties every slot of GroupIDList_Res and the team panel, and sets the equipment panel to
    /// all empty. Does nothing when no team panel exists.
    /// </summary>
    private void UpdateGroupMember_1()
    {
        if (teamGroups != null)
        {
            List<Card> cards = new List<Card>();
            for (int i = 0; i < GroupIDList_Res.Count; i++)
            {
                cards.Add(null);
                GroupIDList_Res[i] = string.Empty;
            }
            teamGroups[0].TeamCards = cards;
            UpdateGroupEquipment(true);
        }
    }
    /// <summary>
    /// Places one page of items. The group editor uses the six-column grid raised by 27. Other
    /// non-surpass pages use the plain grid. Surpass pages fill columns of four.
    /// </summary>
    void OnTSPLayoutPage(GameObject[] items)
    {
        if (gameObject.transform.parent.name == "EditGroupManager(Clone)")
        {
            for (int i = 0; i < items.Length; i++)
            {
                Vector3 pos = firstItemPos;
                pos.x += xShift * (i % itemPreLine);
                // In the group editor, item 6 (row 1, column 0) lands at y = 123 - 123 + 27 = 27.
                pos.y += yShift * (i / itemPreLine) + 27;

                items[i].transform.localPosition = pos;
            }
        }
        else if (!isSurpass)
        {
            for (int i = 0; i < items.Length; i++)
            {
                Vector3 pos = firstItemPos;
                pos.x += xShift * (i % itemPreLine);
                pos.y += yShift * (i / itemPreLine);

                items[i].transform.localPosition = pos;
            }
        }
        else
        {
            // Surpass order runs down a column first: items 0-3 form column 0 and items 4-7 form
            // column 1.
            for (int i = 0; i < items.Length; i++)
            {
                Vector3 pos = firstSurpassItemPos;
                pos.x += xShiftSurpass * (i / 4);
                pos.y += yShiftSurpass * (i % 4);

                items[i].transform.localPosition = pos;
            }
        }
    }
    /// <summary>
    /// Opens one MartialOverview group as a new surpass-style panel. The existing panel is found by
    /// its default clone name and hidden. The new panel gets another name, so a later Find does not
    /// hit it.
    /// </summary>
    void OnTSPButtonClick_Overview(GameObject src)
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            isOverView = true;

            // The hidden panel is kept in hidePanel and not destroyed.
            GameObject temp = GameObject.Find("SimpleScrollPanel(Clone)");
            if (temp != null)
            {
                hidePanel = temp;
                touchScrollPanel = temp.GetComponent<TouchScrollPanel>();
                touchScrollPanel.gameObject.SetActive(false);
            }

            // Sorting puts cards whose ID is "-1" last, with ties in first-seen order from
            // CardSortFragment.
            MartialOverview[src.GetComponent<OverviewItem>().CardGroup].Sort((Card x, Card y) =>
                { return AllCardsSort(x, y); });
            AllCardList = MartialOverview[src.GetComponent<OverviewItem>().CardGroup];

            TouchScrollPanel.Properties properties = new TouchScrollPanel.Properties();

            properties.Data = MartialOverview[src.GetComponent<OverviewItem>().CardGroup].ToArray();
            properties.pageDistance = 1024f;
            properties.itemPrefab = surpassItems;
            properties.itemsPerPage = itemsPerPageSurpass;

            properties.layoutCallback = OnTSPLayoutPage;
            properties.btnClickedCallback = OnTSPButtonClick;
            properties.makeItemCallback = OnMakeItemOverView;
            properties.scrollPageChanged = OnTSPPageChanged;
            properties.pageIdxLabelPrefab = Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject;
            properties.pageIdxPosition = new Vector3(0, -250, -1);
            touchScrollPanel = TouchScrollPanel.CreatePanel(this.gameObject,
                Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, properties);
            touchScrollPanel.name = "SimpleItemScrollPanel";
            touchScrollPanel.transform.localPosition = tspPos;
            TweenPosition.Begin(touchScrollPanel.gameObject, 0.2f, new Vector3(0f, -55f, 0f));

            EnterPage(0);
            OverViewTotalBag = MartialOverview[src.GetComponent<OverviewItem>().CardGroup].Count;
            Debug.Log("cardGroup:" + src.GetComponent<OverviewItem>().CardGroup);
            // The chosen group key is kept in a static field, so it outlives this page.
            ActCardGroup = src.GetComponent<OverviewItem>().CardGroup;
        }
    }


    /// <summary>
    /// The click handler for every item and team slot. It checks the click lock, the enable state
    /// and the remove placeholder, then toggles the card. Single mode calls the select callback.
    /// Multi mode updates _cardsOnSelect, and in the editor it fills or clears a positional slot,
    /// moves the tip and may switch tab. Finally it syncs GroupIDList_Res and refreshes.
    /// </summary>
    void OnTSPButtonClick(GameObject src)
    {
        TeamCard_General = new List<string>();
        TeamCard_Equipment = new List<string>();
        GetChangePages();
        int Tab = 0;
        // Set up on the first click only. The snapshot becomes the shared group card list, cleaned
        // for a reset or for the card being edited.
        if (AddAbilityCards == null)
        {
            AddAbilityCards = new List<Card>();
            List<List<Card>> CardGroupDataList = GameApp.Instance.SelfData.CardGroupDataList;

            // The new list made just above is replaced at once, so AddAbilityCards refers to the
            // SelfData list itself.
            AddAbilityCards = CardGroupDataList[CurrentGroup];
            for (int i = 0; i < AddAbilityCards.Count; i++)
            {
                //Edit/Reset Group 清除卡位上的Select Card
                if (Main.Instance.SelectEditCardID == "reset")
                {
                    AddAbilityCards[i] = null;
                }
                else if (AddAbilityCards[i] != null && AddAbilityCards[i].ID == Main.Instance.SelectEditCardID)
                {
                    AddAbilityCards[i] = null;
                }
            }
        }
        // Ignored while a page is turning or while the click cooldown runs. BtnCardClickCD starts
        // the cooldown for card clicks.
        if (!GameApp.Instance.SelfData.OnChangePage && !GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnCardClickCD();

            CardButton cb;

            // Surpass items wrap the CardButton in a child named "CardButton", unless the click
            // came from the button itself.
            if (isSurpass == false)
            {
                cb = src.GetComponent<CardButton>();
            }
            else
            {
                if (src.GetComponent<CardButton>() != null)
                {
                    cb = src.GetComponent<CardButton>();
                }
                else
                {
                    cb = src.transform.FindChild("CardButton").GetComponent<CardButton>();
                }
            }

            if (cb.ButtonCard == null)
            {
                return;
            }
            // On expedition pages, a dead card cannot be picked unless it is already selected (its
            // marker is showing), so it can still be removed.
            if (CardButton.ShowBlood && cb.ButtonCard.IsDead && cb.stater.activeSelf==false)
            {
                return;
            }
            // Splits the slot IDs into general slots 0-2 and equipment slots 3-6 for the fill
            // logic below.
            if (gameObject.transform.parent.name == "EditGroupManager(Clone)")
            {
                for (int i = 0; i < GroupIDList_Res.Count; i++)
                {
                    if (i < 3)
                    {
                        TeamCard_General.Add(GroupIDList_Res[i]);
                    }
                    else if (i < 7)
                    {
                        TeamCard_Equipment.Add(GroupIDList_Res[i]);
                    }
                }
            }
            // A fresh enable map is fetched before the change. A card Disabled in it, or a button
            // already in the Disabled state, cancels the click.
            Dictionary<string, CardEnable> newEnableList = new Dictionary<string, CardEnable>();
            if (currentProperties.GetEnableListFN != null)
            {
                newEnableList = currentProperties.GetEnableListFN(_cardsOnSelect, _enableList);
            }

            // TeamCard is cleared on every early return so that stale slot IDs are not carried
            // forward.
            if (newEnableList.ContainsKey(cb.ButtonCard.ID) &&
                newEnableList[cb.ButtonCard.ID] == CardEnable.Disable)
            {
                TeamCard.Clear();
                return;
            }

            if (cb.EnableState == CardEnable.Disable || cb.ButtonCard == null)
            {
                TeamCard.Clear();
                return;
            }

            // The remove placeholder calls OnCardRemove. This path is meant only for single-select
            // pages, where singleProp is set.
            if (cb.ButtonCard.ID == removeBtnID && singleProp.OnCardRemove != null)
            {
                singleProp.OnCardRemove(this);
                TeamCard.Clear();
                return;
            }

            // Single-select mode passes the card straight to the caller, and no selection list is
            // kept.
            if (_isMultiSelect == false)
            {
                if (singleProp.OnCardSelect != null)
                {
                    singleProp.OnCardSelect(cb.ButtonCard, null, null);
                }
            }
            else
            {
                // The card is already selected, so the click removes it.
                if (_cardsOnSelect.Contains(cb.ButtonCard))
                {
                    // In the editor the card's slot is nulled in place and the list keeps its
                    // length. The tip moves to the first empty slot in the same section, general
                    // or equipment.
                    if (gameObject.transform.parent.name == "EditGroupManager(Clone)")
                    {
                        for (int i = 0; i < _cardsOnSelect.Count; i++)
                        {
                            if (_cardsOnSelect[i] == cb.ButtonCard)
                            {
                                _cardsOnSelect[i] = null;
                                if (i >= TeamCard_General.Count)
                                {
                                    if (EquipmentCardGroup.GetComponent<TeamEquipment>().CardBtns[i - TeamCard_General.Count].DurableGroup != null)
                                        DestroyImmediate(EquipmentCardGroup.GetComponent<TeamEquipment>().CardBtns[i - TeamCard_General.Count].DurableGroup);
                                }
                                // For a general slot the search for a free slot covers indexes
                                // 0-2. For an equipment slot it covers 3-6.
                                if (i < TeamCard_General.Count)
                                {
                                    for (int j = 0; j < TeamCard_General.Count; j++)
                                    {
                                        if (_cardsOnSelect[j] == null)
                                        {
                                            SetSelectCardTip(j);
                                            break;
                                        }
                                    }
                                }
                                else
                                {

                                    for (int j = TeamCard_General.Count; j < TeamCard_General.Count + TeamCard_Equipment.Count; j++)
                                    {
                                        if (_cardsOnSelect[j] == null)
                                        {
                                            SetSelectCardTip(j);
                                            break;
                                        }
                                    }
                                }
                                // TeamCard becomes the general list with the equipment IDs
                                // appended, which is the full seven-slot layout. The freed slot is
                                // set to null, which is turned into an empty string later.
                                TeamCard_General.AddRange(TeamCard_Equipment);
                                TeamCard = TeamCard_General;
                                TeamCard[i] = null;
                                // Setting i past the end stops the scan after the first matching
                                // slot.
                                i = _cardsOnSelect.Count;
                            }

                        }
                    }
                    else
                    {
                        _cardsOnSelect.Remove(cb.ButtonCard);
                    }
                    EnableStater(cb, false);

                }
                else
                {
                    // The card is not yet selected, so the click adds it. In the editor its ID
                    // goes into the first empty slot of its section, and the tip or tab moves to
                    // where the next card should go.
                    if (gameObject.transform.parent.name == "EditGroupManager(Clone)")
                    {
                        if (cb.ButtonCard.Info.Type == CardType.General)
                        {
                            for (int i = 0; i < TeamCard_General.Count; i++)
                            {

                                // Only the first empty general slot is filled. Setting i to Count
                                // ends the scan.
                                if (TeamCard_General[i] == string.Empty)
                                {

                                    TeamCard_General[i] = cb.ButtonCard.ID;
                                    i = TeamCard_General.Count;


                                    // Finds the next empty general slot. If the list has fewer
                                    // generals than that slot index, the tab switches to equipment
                                    // (Tab 2) when unplaced equipment remains; otherwise the tip
                                    // is removed.
                                    int j = 0;
                                    for (j = 0; j < TeamCard_General.Count; j++)
                                    {
                                        if (TeamCard_General[j] == string.Empty)
                                        {
                                            // Example: slots ["a", "b", ""] with only 2 generals
                                            // in the list gives j = 2, which is not below 2. The
                                            // page then looks at equipment instead.
                                            if (j < CardListShow_General.Count)
                                            {
                                                SetSelectCardTip(j);
                                            }
                                            else
                                            {
                                                if (New_CardListShow_Equipment.Count > 0)
                                                {
                                                    int eCount = 0;
                                                    TeamCard_Equipment.ForEach((X) => { eCount += (X == string.Empty) ? 0 : 1; });
                                                    if (New_CardListShow_Equipment.Count > eCount)
                                                    {
                                                        Tab = 2;
                                                    }
                                                    else
                                                    {
                                                        SetSelectCardTip(-1);
                                                    }
                                                }
                                                else
                                                {
                                                    SetSelectCardTip(-1);
                                                }

                                            }
                                            break;
                                        }
                                    }
                                    // All three general slots are full. The tab switches to
                                    // equipment if an empty equipment slot has a matching card
                                    // left; otherwise the tip is removed.
                                    if (j == TeamCard_General.Count)
                                    {
                                        int m = 0;
                                        for (m = 0; m < TeamCard_Equipment.Count; m++)
                                        {
                                            if (TeamCard_Equipment[m] == string.Empty)
                                            {
                                                if (m < New_CardListShow_Equipment.Count)
                                                {
                                                    Tab = 2;
                                                }
                                                else
                                                {
                                                    SetSelectCardTip(-1);
                                                }
                                                break;
                                            }
                                        }
                                        if (m == TeamCard_Equipment.Count)
                                        {
                                            SetSelectCardTip(-1);
                                        }

                                    }
                                }
                            }
                        }
                        else
                        {
                            // Equipment follows the same plan as generals: fill the first empty
                            // slot 3-6, then point the tip at the next one (index j + 3) or switch
                            // to the General tab (Tab 1).
                            for (int i = 0; i < TeamCard_Equipment.Count; i++)
                            {
                                if (TeamCard_Equipment[i] == string.Empty)
                                {
                                    TeamCard_Equipment[i] = cb.ButtonCard.ID;
                                    i = TeamCard_General.Count;

                                    int j = 0;
                                    // Example: equipment slots ["e1", "", "", ""] with 3 equipment
                                    // cards gives j = 1, and 1 < 3, so the tip goes to slot 4.
                                    for (j = 0; j < TeamCard_Equipment.Count; j++)
                                    {
                                        if (TeamCard_Equipment[j] == string.Empty)
                                        {
                                            if (j < New_CardListShow_Equipment.Count)
                                            {
                                                SetSelectCardTip(j + 3);
                                            }
                                            else if (CardListShow_General.Count > 0)
                                            {
                                                int gCount = 0;
                                                TeamCard_General.ForEach((X) => { gCount += (X == string.Empty) ? 0 : 1; });
                                                if (CardListShow_General.Count > gCount)
                                                {
                                                    Tab = 1;
                                                }
                                                else
                                                {
                                                    SetSelectCardTip(-1);
                                                }

                                            }
                                            else
                                            {
                                                SetSelectCardTip(-1);
                                            }
                                            break;
                                        }
                                    }
                                    if (j == TeamCard_Equipment.Count)
                                    {
                                        int m = 0;
                                        for (m = 0; m < TeamCard_General.Count; m++)
                                        {
                                            if (TeamCard_General[m] == string.Empty)
                                            {
                                                if (m < CardListShow_General.Count)
                                                {
                                                    Tab = 1;
                                                }
                                                else
                                                {
                                                    SetSelectCardTip(-1);
                                                }
                                                break;
                                            }
                                        }
                                        if (m == TeamCard_General.Count)
                                        {
                                            SetSelectCardTip(-1);
                                        }
                                    }
                                }
                            }
                        }
                        // _cardsOnSelect must hold at least seven entries here, since generals go
                        // into the first null of 0-2 and equipment into the first null of 3-6. If
                        // the section is full, the card is not placed.
                        if (cb.ButtonCard.Info.Type == CardType.General)
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                if (_cardsOnSelect[i] == null)
                                {
                                    _cardsOnSelect[i] = cb.ButtonCard;
                                    i = 3;
                                }
                            }
                        }
                        else
                        {
                            for (int i = 3; i < 7; i++)
                            {
                                if (_cardsOnSelect[i] == null)
                                {
                                    _cardsOnSelect[i] = cb.ButtonCard;
                                    i = 7;
                                }

                            }
                        }
                        // TeamCard refers to the TeamCard_General object itself, with the
                        // equipment IDs appended to it.
                        TeamCard_General.AddRange(TeamCard_Equipment);
                        TeamCard = TeamCard_General;


                    }
                    else
                    {
                        // Outside the editor the selection is an unordered list and the card is
                        // simply appended.
                        _cardsOnSelect.Add(cb.ButtonCard);



                    }
                    EnableStater(cb, true);
                }

                // Lets the caller update the bottom labels for the new selection, after the OK and
                // reset buttons are enabled or dimmed.
                if (multiProp.OnCardSelect != null)
                {
                    UpdateBottomState();
                    multiProp.OnCardSelect(_cardsOnSelect, bottomBar.leftSmallLabel,
                        bottomBar.rightSmallLabel);
                }
            }

            // Recomputes the enable map from the updated selection, so other cards can become
            // Disabled or Normal.
            if (currentProperties.GetEnableListFN != null)
            {
                _enableList = currentProperties.GetEnableListFN(_cardsOnSelect, _enableList);
            }

            // Copies the seven-slot result back into GroupIDList_Res, turning null into an empty
            // string. Then it refreshes the team and equipment panels and the floating stats.
            if (gameObject.transform.parent.name == "EditGroupManager(Clone)")
            {
                // The copy must be taken first. TeamCard and TeamCard_General are the same list,
                // so the Clear calls below would empty it.
                List<string> TeamCard_Res = new List<string>(TeamCard);
                Debug.Log("TeamCard_Res Count:" + TeamCard_Res.Count);
                Debug.Log("GroupIDList_Res Count:" + GroupIDList_Res.Count);
                for (int i = 0; i < GroupIDList_Res.Count; i++)
                {
                    GroupIDList_Res[i] = TeamCard_Res[i];
                    if (GroupIDList_Res[i] == null)
                    {
                        GroupIDList_Res[i] = string.Empty;
                    }
                }
                // Clearing here leaves the next click to rebuild the slot lists from
                // GroupIDList_Res.
                TeamCard.Clear();
                TeamCard_Card.Clear();
                TeamCard_General.Clear();
                TeamCard_Equipment.Clear();
                UpdateGroupMember();
                UpdateGroupEquipment(false);
            }
            // Switches tab only after the slots are synced, so the new tab's tip sees the updated
            // group.
            if (Tab == 1)
            {
                OnMartial(true);
            }
            else if (Tab == 2)
            {
                OnBag(true);
            }

            // Delays the repaint by 0.1 s through Invoke by name, so the enable map and the panels
            // settle first.
            Invoke("RefreashCardButtonsState", 0.1f);
        }
    }
    /// <summary>
    /// Moves the highlight effect. Indexes inside the general range go to that team slot, indexes
    /// inside the equipment range go to the equipment button idx - 3, and anything else (such as
    /// -1) only removes the old effect. The ranges come from the current counts of TeamCard_General
    /// and TeamCard_Equipment.
    /// </summary>
    private void SetSelectCardTip(int idx)
    {
        if (TipParticle != null)
            DestroyImmediate(TipParticle);
        // When both lists are empty, no index fits either range. That is why UpdateSelectCardTip
        // fills them before calling and clears them afterwards.
        if (idx >= 0 && idx < TeamCard_General.Count)
            TipParticle = NGUITools.AddChild(TeamGroups[0].CardButtons[idx].TipObj,
                                                    Resources.Load("UILocal/SFX/ui_team_side_sfx") as GameObject);
        else if (idx > TeamCard_General.Count - 1 && idx < TeamCard_General.Count + TeamCard_Equipment.Count)
            TipParticle = NGUITools.AddChild(EquipmentCardGroup.GetComponent<TeamEquipment>().CardBtns[idx - TeamCard_General.Count].TipObj,
                                                    Resources.Load("UILocal/SFX/ui_team_side_sfx") as GameObject);
    }
    /// <summary>
    /// Points the tip at the first empty slot of the current tab's section, but only if the list
    /// has enough cards to fill it. Outside the editor both lists stay empty, so the tip is just
    /// removed.
    /// </summary>
    public void UpdateSelectCardTip()
    {
        TeamCard_General.Clear();
        TeamCard_Equipment.Clear();
        if (gameObject.transform.parent.name == "EditGroupManager(Clone)")
        {
            for (int i = 0; i < GroupIDList_Res.Count; i++)
            {
                if (i < 3)
                {
                    TeamCard_General.Add(GroupIDList_Res[i]);
                }
                else if (i < 7)
                {
                    TeamCard_Equipment.Add(GroupIDList_Res[i]);
                }
            }
        }
        // Example: general slots ["a", "", "b"] with 5 generals puts the tip at slot 1. With only
        // 1 general it removes the tip, because 1 is not greater than 1.
        int m = 0;
        if (GroupType == (int)CardBtnType.General)
        {
            for (m = 0; m < TeamCard_General.Count; m++)
            {
                if (TeamCard_General[m] == string.Empty)
                {
                    if (CardListShow_General.Count > m)
                    {
                        SetSelectCardTip(m);
                    }
                    else
                    {
                        SetSelectCardTip(-1);
                    }
                    break;
                }
            }
            if (m == TeamCard_General.Count)
            {
                SetSelectCardTip(-1);
            }
        }
        else if (GroupType == (int)CardBtnType.Fragment)
        {
            for (m = 0; m < TeamCard_Equipment.Count; m++)
            {
                if (TeamCard_Equipment[m] == string.Empty)
                {
                    if (New_CardListShow_Equipment.Count > m)
                    {
                        SetSelectCardTip(m + 3);
                    }
                    else
                    {
                        SetSelectCardTip(-1);
                    }
                    break;
                }
            }
            if (m == TeamCard_Equipment.Count)
            {
                SetSelectCardTip(-1);
            }
        }
        // Emptied again so that SetSelectCardTip calls elsewhere use the lists the click handler
        // builds.
        TeamCard_General.Clear();
        TeamCard_Equipment.Clear();
    }

    /// <summary>
    /// Builds the equipment panel once, off screen at x 750 and sliding to x 195. Its buttons are
    /// registered as Equipment1 to Equipment4 for the tutorial.
    /// </summary>
    private void SetupEquiScreen(GameObject parent)
    {

        if (EquipmentCardGroup != null)
            return;

        // The panel is a child of the given parent, which is the group editor, not of this
        // selector.
        TeamEquipment teamGroup2 = TeamEquipment.Show_1(parent,
                                                   new Vector3(750f, -185f, 0f));
        TweenPosition.Begin(teamGroup2.gameObject, 0.2f, new Vector3(195f, -185f, 0f));
        EquipmentCardGroup = teamGroup2.gameObject;
        SetupBtn(EquipmentCardGroup, "0", "EquipmentCardGroup");

        EquiBtns = new List<GameObject>();
        for (int i = 0; i < teamGroup2.CardBtns.Count; i++)
        {
            EquiBtns.Add(teamGroup2.CardBtns[i].gameObject);
        }

        equiTitle = teamGroup2.titleLabel;

        // There are four tag names here, so the panel's CardBtns must have no more than four
        // entries.
        string[] equiBtnTitles = new string[] { "Equipment1", "Equipment2", "Equipment3", "Equipment4" };
        for (int i = 0; i < EquiBtns.Count; i++)
        {
            SetupTeamBtn(EquiBtns[i], string.Empty, equiBtnTitles[i]);
        }
    }

    /// <summary>
    /// The number of general slots. Equipment starts at group slot index 3.
    /// </summary>
    private int MaxGeneralCard
    {
        get
        {
            return 3;
        }
    }

    /// <summary>
    /// Shows group slots 3 and up on the equipment buttons, or shows them all empty when Clear is
    /// true (the team-disband case). Slot i maps to button i - 3.
    /// </summary>
    private void UpdateGroupEquipment(bool Clear)
    {
        List<Card> cards = new List<Card>();

        if (Clear == false)            //Clear用于解散队伍  
        {
            for (int i = 0; i < GroupIDList_Res.Count; i++)
            {
                if (GroupIDList_Res[i] != string.Empty)
                {
                    cards.Add(GameApp.Instance.SelfData.CardAlbum[GroupIDList_Res[i]]);
                }
                else
                {
                    cards.Add(null);
                }
            }
        }
        else if (Clear == true)
        {
            for (int i = 0; i < GroupIDList_Res.Count; i++)
            {
                cards.Add(null);
            }
        }

        equiTitle.text = MainUIGeneral.FormatString(Multilingual.StringTag.UI_TEAM_EQUIP_NUM);

        CardButton cbControl = null;
        // Example: seven slot IDs fill slots 3-6 onto buttons 0-3. Extra slots beyond the button
        // count are skipped.
        for (int i = MaxGeneralCard; i < cards.Count; i++)
        {
            if (i - MaxGeneralCard < EquiBtns.Count)
                if (EquiBtns[i - MaxGeneralCard] != null)
                {
                    cbControl = EquiBtns[i - MaxGeneralCard].GetComponent<CardButton>();
                    if (cbControl != null)
                    {
                        CardButton.Property btnProperty = new CardButton.Property();
                        btnProperty.card = cards[i];
                        btnProperty.enableState = CardEnable.Normal;
                        btnProperty.sortType = SortType.Rank;
                        btnProperty.isLockShow = false;
                        cbControl.ShowCardButton(btnProperty);
                    }
                }
        }
    }

    /// <summary>
    /// Builds one surpass-style item for the overview panel. A real card shows its fragment
    /// progress toward the next star. A fragment shows a darkened icon of the card it turns into,
    /// with its summon progress. Clicks on the item or the inner button are sent back through
    /// callbackAdapter.
    /// </summary>
    void OnMakeItemOverView(GameObject item, object data, string callbackAdapter)
    {
        CardButton cardWidgets = item.transform.FindChild("CardButton").GetComponent<CardButton>();
        cardWidgets.SetupSkillUpIcon(false);
        SurpassItems UIcontrol = item.GetComponent<SurpassItems>();

        Card itemData = data as Card;

        // The remove placeholder is shown as it is, without enable or selection state.
        if (itemData != null && itemData.ID == removeBtnID)
        {
            cardWidgets.ShowCardButton(itemData);
        }
        else
        {
            CardEnable enable;
            if (itemData == null)
            {
                enable = CardEnable.Normal;
            }
            else
            {
                if (!_enableList.TryGetValue(itemData.ID, out enable))
                    enable = CardEnable.Normal;
            }

            // Cards listed in cardsInUsing get the in-use look. Selection markers follow
            // _cardsOnSelect and, in multi mode, the caller's cardsOnSelect.
            cardWidgets.ShowCardButton(itemData
                , enable
                , currentProperties.cardsInUsing.Contains(itemData)
                , CurrentSort, false);
            cardWidgets.ShowButtonRank(itemData, 0);
            EnableStater(cardWidgets, _cardsOnSelect.Contains(itemData));
            if (_isMultiSelect)
            {
                cardWidgets.EnableStater((currentProperties.cardsOnSelect).Contains(itemData));
            }

            // team overview selector
            if (Prop.skillCompareCard != null && itemData != null)
            {
                // A skill-up icon shows when the compare card's level-2 skill ID is not 0 and
                // equals this card's level-2 upgrade skill ID. The compare card itself never gets
                // the icon.
                if (Prop.skillCompareCard.ID != itemData.ID)
                {
                    int upgradeSkillID = Prop.skillCompareCard.Info.GetSkillID(1);	// lv.2  level skill id
                    int tarSkillID = itemData.Info.GetUpgradeSkillID(1);			// lv.2  level skill id

                    cardWidgets.SetupSkillUpIcon(upgradeSkillID != 0 && upgradeSkillID == tarSkillID);
                }
            }
            else
            {
                cardWidgets.SetupSkillUpIcon(false);
            }
            // team overview selector
        }

        // Both the item and its inner CardButton send clicks to the panel, so a click on either
        // area selects the card.
        MainUIGeneral.AddUIButtonMessage(item,
            touchScrollPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonMessage(cardWidgets.gameObject,
            touchScrollPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(item);
        if (tspItems == null)
        {
            tspItems = new List<CardButton>();
        }
        if (!tspItems.Contains(cardWidgets))
        {
            tspItems.Add(cardWidgets);
        }
        // Progress example: a card with 2 stars is compared against SurpassFragment(3) fragments
        // of its FragmentID.
        int MaxFragment = 0;
        if (itemData.Info.Type != CardType.Fragment)
        {
            MaxFragment = CommonData.Instance.GameSettings.SurpassFragment(itemData.Star + 1);
            UIcontrol.SurpassItemData(itemData, Game.GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(itemData.Info.ID).FragmentID], MaxFragment,
                                        mainmanager, itemData);
            cardWidgets.ForegroundSprite.enabled = false;
            cardWidgets.cardIcon.GetComponent<UITexture>().color = Color.white;
            cardWidgets.cardLV.enabled = true;
            cardWidgets.centerInfo.GetComponent<UILabel>().text = string.Empty;
        }
        else
        {
            // For a fragment the target is SummonFragment of the generated card's star, and the
            // count is the fragment's own InfoID entry.
            MaxFragment =
                CommonData.Instance.GameSettings.SummonFragment(
                    MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(itemData.Info.ID)).Star
                    );

            UIcontrol.SurpassItemData(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(itemData.Info.ID)),
                                          Game.GameApp.Instance.SelfData.fragment[itemData.Info.ID],
                                          MaxFragment, mainmanager, itemData);
            // ButtonCard is replaced with the generated card, so a click on a fragment acts on the
            // card it turns into.
            cardWidgets.ButtonCard = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(itemData.Info.ID));
            cardWidgets.ForegroundSprite.enabled = false;
            cardWidgets.cardIcon.GetComponent<UITexture>().color = Color.black;
            cardWidgets.cardLV.enabled = false;
            cardWidgets.centerInfo.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_CARD_FRAGMENT);

        }
    }

    /// <summary>
    /// Builds the owned-material pools used to check rank-up. Only Materials and RankUpCost cards
    /// count, and each owned card adds its expansion once. Example: an owned table material with
    /// pairs [501, 2] adds 501 twice to the tear or dismantle pool, depending on its m_Dismantle.
    /// </summary>
    private void CheckRankUpCard()
    {
        leastRankUpCard = new List<int>();
        leastRankUpTearCard = new List<int>();
        leastDismantleCard = new List<int>();
        // The pools hold InfoIDs, not card IDs, so two copies of the same material give two equal
        // entries.
        foreach (Card card in MainUIGeneral.GetCardAlbumList())
        {
            if (card.Info.Usage == UsageType.Materials || card.Info.Usage == UsageType.RankUpCost)
            {
                if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(card.InfoID) && CommonData.Instance.ExtraMaterialTable.Data[card.InfoID].m_Dismantle == 0)
                {
                    List<int> Tear = CommonData.Instance.ExtraMaterialTable.Data[card.InfoID].m_NeedCardList;
                    for (int i = 0; i < Tear.Count / 2; i++)
                    {
                        if (Tear[i * 2] != 0)
                        {
                            for (int j = 0; j < Tear[i * 2 + 1]; j++)
                            {
                                leastDismantleCard.Add(Tear[i * 2]);
                            }
                        }
                    }
                }
                else if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(card.InfoID))
                {
                    List<int> Tear = CommonData.Instance.ExtraMaterialTable.Data[card.InfoID].m_NeedCardList;
                    for (int i = 0; i < Tear.Count / 2; i++)
                    {
                        if (Tear[i * 2] != 0)
                        {
                            for (int j = 0; j < Tear[i * 2 + 1]; j++)
                            {
                                leastRankUpTearCard.Add(Tear[i * 2]);
                            }
                        }
                    }
                }
                else
                {
                    // Materials that are not in ExtraMaterialTable go into the plain pool under
                    // their own InfoID.
                    leastRankUpCard.Add(card.InfoID);
                }
            }
        }
    }
    /// <summary>
    /// Builds the tutorial-course pools from BookForRank and RankUpCost cards. Both table branches
    /// add to CourseleastRankUpTearCard, whatever the m_Dismantle value. CourseleastDismantleCard
    /// is only reset here.
    /// </summary>
    private void CourseRankUpCard()
    {
        CourseleastRankUpCard = new List<int>();
        CourseleastRankUpTearCard = new List<int>();
        CourseleastDismantleCard = new List<int>();
        foreach (Card card in MainUIGeneral.GetCardAlbumList())
        {
            if (card.Info.Usage == UsageType.BookForRank || card.Info.Usage == UsageType.RankUpCost)
            {
                if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(card.InfoID) && CommonData.Instance.ExtraMaterialTable.Data[card.InfoID].m_Dismantle == 0)
                {
                    List<int> Tear = CommonData.Instance.ExtraMaterialTable.Data[card.InfoID].m_NeedCardList;
                    for (int i = 0; i < Tear.Count / 2; i++)
                    {
                        if (Tear[i * 2] != 0)
                        {
                            for (int j = 0; j < Tear[i * 2 + 1]; j++)
                            {
                                CourseleastRankUpTearCard.Add(Tear[i * 2]);
                            }
                        }
                    }

                }
                else if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(card.InfoID))
                {
                    List<int> Tear = CommonData.Instance.ExtraMaterialTable.Data[card.InfoID].m_NeedCardList;
                    for (int i = 0; i < Tear.Count / 2; i++)
                    {
                        if (Tear[i * 2] != 0)
                        {
                            for (int j = 0; j < Tear[i * 2 + 1]; j++)
                            {
                                CourseleastRankUpTearCard.Add(Tear[i * 2]);
                            }
                        }
                    }
                }
                else
                {
                    CourseleastRankUpCard.Add(card.InfoID);
                }
            }
        }
    }
    /// <summary>
    /// Builds one grid item. Non-surpass pages get a CardButton with its enable state, in-use look,
    /// rank-up icon, selection markers and skill-up icon. Surpass pages get a SurpassItems row with
    /// fragment progress and a tutorial tag. Clicks go back through callbackAdapter to the panel.
    /// </summary>
    void OnTSPMakeItems(GameObject item, object data, string callbackAdapter)
    {
        if (!isSurpass)
        {
            CardButton cardWidgets = item.GetComponent<CardButton>();
            cardWidgets.SetupSkillUpIcon(false);

            Card itemData = data as Card;

            if (itemData != null && itemData.ID == removeBtnID)
            {
                cardWidgets.ShowCardButton(itemData);
            }
            else
            {
                CardEnable enable;
                if (itemData == null)
                {
                    enable = CardEnable.Normal;
                }
                else
                {
                    if (!_enableList.TryGetValue(itemData.ID, out enable))
                        enable = CardEnable.Normal;
                }

                cardWidgets.ShowCardButton(itemData
                    , enable
                    , currentProperties.cardsInUsing.Contains(itemData)
                    , CurrentSort, false);
                // The rank-up icon starts hidden and is turned on only after the material check
                // passes.
                cardWidgets.rankUpIcon.enabled = false;

                NeedCardList = new List<int>();
                NeedCardTearList = new List<int>();
                NeedDismantleList = new List<int>();
                bool IsCanRankup = false;
                // This uses the same three-level matching as ChooseRankUpCard, against copies of
                // the owned pools.
                RankupData rankUpData = CommonData.Instance.RankupDataTable.GetFirstRankupData(itemData.InfoID);
                // The check runs only for cards that have rank-up data, have reached MaxLevel and
                // have WeaponType 0. Every other card keeps the icon hidden.
                if (rankUpData != null && itemData.Level >= itemData.Info.MaxLevel && itemData.Info.WeaponType == 0)
                {
                    for (int i = 0; i < rankUpData.m_Materials.Count; i++)
                    {
                        if (rankUpData.m_Materials[i] != 0)
                        {
                            if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(rankUpData.m_Materials[i]) && CommonData.Instance.ExtraMaterialTable.Data[rankUpData.m_Materials[i]].m_Dismantle == 0)
                            {
                                List<int> Tear = CommonData.Instance.ExtraMaterialTable.Data[rankUpData.m_Materials[i]].m_NeedCardList;
                                for (int j = 0; j < Tear.Count / 2; j++)
                                {
                                    if (Tear[j * 2] != 0)
                                    {
                                        for (int k = 0; k < Tear[j * 2 + 1]; k++)
                                        {
                                            NeedDismantleList.Add(Tear[j * 2]);
                                        }
                                    }

                                }
                            }
                            else if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(rankUpData.m_Materials[i]))
                            {
                                List<int> Tear = CommonData.Instance.ExtraMaterialTable.Data[rankUpData.m_Materials[i]].m_NeedCardList;
                                for (int j = 0; j < Tear.Count / 2; j++)
                                {
                                    if (Tear[j * 2] != 0)
                                    {
                                        for (int k = 0; k < Tear[j * 2 + 1]; k++)
                                        {
                                            NeedCardTearList.Add(Tear[j * 2]);
                                        }

                                    }
                                }
                            }
                            else
                            {
                                NeedCardList.Add(rankUpData.m_Materials[i]);
                            }
                        }
                    }
                    // The pools are copied per item, so one item's matches do not reduce the pools
                    // for the next.
                    List<int> leastRankUpCard2 = new List<int>();
                    List<int> leastRankUpTearCard2 = new List<int>();
                    List<int> leastDismantleCard2 = new List<int>();
                    leastRankUpCard2.AddRange(leastRankUpCard);
                    leastRankUpTearCard2.AddRange(leastRankUpTearCard);
                    leastDismantleCard2.AddRange(leastDismantleCard);
                    //开销计划
                    bool A = true;
                    bool A1 = true;
                    for (int i = 0; i < NeedCardList.Count; i++)
                    {
                        IsCanRankup = false;
                        foreach (int Card in leastRankUpCard2)
                        {
                            if (Card == NeedCardList[i])
                            {
                                leastRankUpCard2.Remove(Card);
                                IsCanRankup = true;
                                break;
                            }
                            else
                            {
                                IsCanRankup = false;
                            }
                        }
                        if (!IsCanRankup)
                        {
                            A = false;
                            break;
                        }
                    }
                    // Plain cards left over after the plain requirements move into the tear pool.
                    // Tear cards left over move into the dismantle pool.
                    if (A)
                    {
                        leastRankUpTearCard2.AddRange(leastRankUpCard2);
                        for (int i = 0; i < NeedCardTearList.Count; i++)
                        {
                            IsCanRankup = false;
                            foreach (int Card in leastRankUpTearCard2)
                            {
                                if (Card == NeedCardTearList[i])
                                {
                                    leastRankUpTearCard2.Remove(Card);
                                    IsCanRankup = true;
                                    break;
                                }
                                else
                                {
                                    IsCanRankup = false;
                                }
                            }
                            if (!IsCanRankup)
                            {
                                A1 = false;
                                break;
                            }
                        }
                        if (A1)
                        {
                            leastDismantleCard2.AddRange(leastRankUpTearCard2);
                            for (int i = 0; i < NeedDismantleList.Count; i++)
                            {
                                IsCanRankup = false;
                                foreach (int Card in leastDismantleCard2)
                                {
                                    if (Card == NeedDismantleList[i])
                                    {
                                        leastDismantleCard2.Remove(Card);
                                        IsCanRankup = true;
                                        break;
                                    }
                                    else
                                    {
                                        IsCanRankup = false;
                                    }
                                }
                                if (!IsCanRankup)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // As in ChooseRankUpCard, an item whose step lists no materials at all is not
                    // marked.
                    if (IsCanRankup)
                    {
                        cardWidgets.rankUpIcon.enabled = true;
                    }
                    else
                    {
                        cardWidgets.rankUpIcon.enabled = false;
                    }
                    leastRankUpCard2 = null;
                    leastRankUpTearCard2 = null;
                    leastDismantleCard2 = null;


                }

                EnableStater(cardWidgets, _cardsOnSelect.Contains(itemData));

                if (_isMultiSelect)
                {
                    cardWidgets.EnableStater((currentProperties.cardsOnSelect).Contains(itemData));
                }

                // team 下方滑动页面 升级卡选择器
                if (Prop.skillCompareCard != null && itemData != null)
                {
                    // In non-surpass lists an all-purpose skill book always gets the skill-up
                    // icon. The && binds tighter than the ||, so the skill ID match is not needed
                    // for it.
                    if (Prop.skillCompareCard.ID != itemData.ID)
                    {
                        int upgradeSkillID = Prop.skillCompareCard.Info.GetSkillID(1);	// lv.2  level skill id
                        int tarSkillID = itemData.Info.GetUpgradeSkillID(1);			// lv.2  level skill id

                        // Example: with upgradeSkillID 0 and IsAllPurposeSkillBook true, the icon
                        // still shows.
                        cardWidgets.SetupSkillUpIcon(upgradeSkillID != 0 && upgradeSkillID == tarSkillID || itemData.Info.IsAllPurposeSkillBook);
                    }
                }
                else
                {
                    cardWidgets.SetupSkillUpIcon(false);
                }
                // team 下方滑动页面 升级卡选择器
            }

            MainUIGeneral.AddUIButtonMessage(item,
                touchScrollPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddDoubleClickPreventer(item);
            if (tspItems == null)
            {
                tspItems = new List<CardButton>();
            }
            if (!tspItems.Contains(cardWidgets))
            {
                tspItems.Add(cardWidgets);
            }
        }
        else
        {
            // Surpass items show no in-use state. Their button is shown with the final flag set to
            // true, where non-surpass items pass false.
            CardButton cardWidgets = item.transform.FindChild("CardButton").GetComponent<CardButton>();
            cardWidgets.SetupSkillUpIcon(false);
            SurpassItems UIcontrol = item.GetComponent<SurpassItems>();

            Card itemData = data as Card;

            if (itemData != null && itemData.ID == removeBtnID)
            {
                cardWidgets.ShowCardButton(itemData);
            }
            else
            {
                CardEnable enable;
                if (itemData == null)
                {
                    enable = CardEnable.Normal;
                }
                else
                {
                    if (!_enableList.TryGetValue(itemData.ID, out enable))
                        enable = CardEnable.Normal;
                }

                // ShowButtonRank is called with 0 after the button is drawn.
                cardWidgets.ShowCardButton(itemData
                    , enable
                    , false
                    , CurrentSort, true);
                cardWidgets.ShowButtonRank(itemData, 0);
                EnableStater(cardWidgets, _cardsOnSelect.Contains(itemData));
                if (_isMultiSelect)
                {
                    cardWidgets.EnableStater((currentProperties.cardsOnSelect).Contains(itemData));
                }

                // team 下方滑动页面 升级卡选择器
                if (Prop.skillCompareCard != null && itemData != null)
                {
                    if (Prop.skillCompareCard.ID != itemData.ID)
                    {
                        int upgradeSkillID = Prop.skillCompareCard.Info.GetSkillID(1);	// lv.2  level skill id
                        int tarSkillID = itemData.Info.GetUpgradeSkillID(1);			// lv.2  level skill id

                        cardWidgets.SetupSkillUpIcon(upgradeSkillID != 0 && upgradeSkillID == tarSkillID);
                    }
                }
                else
                {
                    cardWidgets.SetupSkillUpIcon(false);
                }
                // team 下方滑动页面 升级卡选择器
            }

            // Each surpass item gets a new tag (Icons_0, Icons_1 and so on) so the tutorial can
            // point at a specific row. The counter keeps rising across page rebuilds.
            MainUIGeneral.AddCourseButton(cardWidgets.gameObject, "CardIcon", string.Format("Icons_{0}", IconsID));
            IconsID++;
            MainUIGeneral.AddUIButtonMessage(item,
              touchScrollPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonMessage(cardWidgets.gameObject,
            touchScrollPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddDoubleClickPreventer(item);
            if (tspItems == null)
            {
                tspItems = new List<CardButton>();
            }
            if (!tspItems.Contains(cardWidgets))
            {
                tspItems.Add(cardWidgets);
            }
            // The progress data is set up the same way as in OnMakeItemOverView, for both real
            // cards and fragments.
            int MaxFragment = 0;
            if (itemData.Info.Type != CardType.Fragment)
            {
                MaxFragment = CommonData.Instance.GameSettings.SurpassFragment(itemData.Star + 1);
                UIcontrol.SurpassItemData(itemData, Game.GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(itemData.Info.ID).FragmentID], MaxFragment,
                                            mainmanager, itemData);
                cardWidgets.ForegroundSprite.enabled = false;
                cardWidgets.cardIcon.GetComponent<UITexture>().color = Color.white;
                cardWidgets.cardLV.enabled = true;
                cardWidgets.centerInfo.GetComponent<UILabel>().text = string.Empty;
            }
            else
            {
                MaxFragment =
                    CommonData.Instance.GameSettings.SummonFragment(
                        MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(itemData.Info.ID)).Star
                        );

                UIcontrol.SurpassItemData(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(itemData.Info.ID)),
                                              Game.GameApp.Instance.SelfData.fragment[itemData.Info.ID],
                                              MaxFragment, mainmanager, itemData);
                cardWidgets.ButtonCard = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(itemData.Info.ID));
                cardWidgets.ForegroundSprite.enabled = false;
                cardWidgets.cardIcon.GetComponent<UITexture>().color = Color.black;
                cardWidgets.cardLV.enabled = false;
                cardWidgets.centerInfo.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_CARD_FRAGMENT);
            }
        }
    }

    /// <summary>
    /// Keeps the arrows in step when the user drags between pages.
    /// </summary>
    private void OnTSPPageChanged(TouchScrollPanel src)
    {
        UpdateArrows();
    }

    /// <summary>
    /// Stores the new sort on Main.Instance so it persists, re-sorts every list, sends the current
    /// tab's list to the panel and closes the sort page.
    /// </summary>
    private void OnSortBtnClick(int index)
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            // The index comes from the sort page's position in SortListStr and is cast straight
            // back to SortType.
            CurrentSort = (SortType)index;

            RefreashCardListShow(CurrentSort);

            UpdatePageState();
            if (sortBtnPage != null)
            {
                sortBtnPage.LeaveFunction(null);
            }
        }
    }

    /// <summary>
    /// Reports the press to the tutorial course, turns the page back, updates the arrows, and
    /// clears OnChangePage after 0.9 s. While that flag is set, OnTSPButtonClick ignores card
    /// clicks.
    /// </summary>
    private void EnterPreviousPage(GameObject go)
    {
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        touchScrollPanel.PrevPage();
        UpdateArrows();
        // Clears the flag only after the page turn has time to finish.
        StartCoroutine(ChangeStatus(0.9f));
    }

    private void EnterNextPage(GameObject go)
    {
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        touchScrollPanel.NextPage();
        UpdateArrows();
        StartCoroutine(ChangeStatus(0.9f));
    }

    /// <summary>
    /// Clears the OnChangePage flag after wt seconds.
    /// </summary>
    private IEnumerator ChangeStatus(float wt)
    {
        yield return new WaitForSeconds(wt);
        GameApp.Instance.SelfData.OnChangePage = false;
    }

    /// <summary>
    /// page is updated only when it is below the panel's current page, and then the panel moves to
    /// the new page.
    /// </summary>
    void ChangePage(int to)
    {
        if (page < touchScrollPanel.Page)
        {
            page = to;
        }
        touchScrollPanel.Page = to;
    }

    /// <summary>
    /// Example: HP 100, skill 30, attack 40 and intelligence 20 give 50 + 10 + 30 = 90. Each part
    /// uses integer division.
    /// </summary>
    int Power(Card card)
    {
        return card.HealthPoint / 2 + card.SKillPoint / 3 + (card.AttackValue + card.IntPoint) / 2;
    }
    /// <summary>
    /// Returns Power(card2) - Power(card1), which sorts the strongest card first.
    /// </summary>
    int Power(Card card1, Card card2)
    {
        return Power(card2) - Power(card1);
    }
    int Fragmant(Card card)
    {
        return Game.GameApp.Instance.SelfData.fragment[card.InfoID];
    }
    /// <summary>
    /// Keeps the first-seen order recorded in CardSortFragment.
    /// </summary>
    int GroupGeneral(Card card1, Card card2)
    {
        return CardSortFragment[card1.InfoID] - CardSortFragment[card2.InfoID];
    }


    /// <summary>
    /// Sorts fragments so that the highest share of the summon count comes first, and equal shares
    /// keep first-seen order. Example: 6 of 10 and 3 of 5 are both 0.6, so the tie-break decides.
    /// </summary>
    int Fragmant(Card card1, Card card2)
    {
        int value1 = 0;
        int value2 = 0;
        int fragmentMax1 = CommonData.Instance.GameSettings.SummonFragment(
                                    MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card1.Info.ID)).Star);
        int fragmentMax2 = CommonData.Instance.GameSettings.SummonFragment(
                                    MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card2.Info.ID)).Star);
        int fragmentCurrent1 = Game.GameApp.Instance.SelfData.fragment[card1.InfoID];
        int fragmentCurrent2 = Game.GameApp.Instance.SelfData.fragment[card2.InfoID];

        float precent1 = 0f;
        float precent2 = 0f;
        // Float division keeps fractions, so 7 of 10 (0.7) ranks ahead of 3 of 5 (0.6).
        precent1 = fragmentCurrent1 / (float)fragmentMax1;
        precent2 = fragmentCurrent2 / (float)fragmentMax2;
        if (precent2 > precent1)
        {
            value2 = 1;
        }
        else if (precent2 < precent1)
        {
            value1 = 1;
        }
        // The result is only -1, 0 or 1 before the tie-break, which falls back to CardSortFragment
        // order.
        if ((value2 - value1) == 0)
        {
            return CardSortFragment[card1.InfoID] - CardSortFragment[card2.InfoID];
        }
        else
        {
            return value2 - value1;
        }
    }

    /// <summary>
    /// Cards whose ID is "-1" sort after all others. Among equals, first-seen order from
    /// CardSortFragment decides.
    /// </summary>
    int AllCardsSort(Card card1, Card card2)
    {
        int GotNew1 = 1;

        int GotNew2 = 1;

        if (card1.ID == "-1")
        {
            GotNew1 = 0;
        }
        if (card2.ID == "-1")
        {
            GotNew2 = 0;
        }

        // When exactly one card has ID "-1", the result is ±1 and that card goes last.
        if ((GotNew1 - GotNew2) == 0)
        {
            return CardSortFragment[card1.InfoID] - CardSortFragment[card2.InfoID];
        }
        else
        {
            return GotNew2 - GotNew1;
        }
    }

    /// <summary>
    /// Sorts by quality, then level, then star, each descending. Ties fall back to the first-seen
    /// order in CardSortFragment, so both cards' InfoIDs must be present there.
    /// </summary>
    int HaveGeneralSort(Card x, Card y)
    {
        if (x.Info.Quality == y.Info.Quality)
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
                    return y.Star - x.Star;
                }
            }
            else
            {
                return y.Level - x.Level;
            }
        }
        else
        {
            return y.Info.Quality - x.Info.Quality;
        }
    }

    /// <summary>
    /// Lower stars first, which are the cheapest summons.
    /// </summary>
    int PriceWithCall(Card x, Card y)
    {

        return x.Star - y.Star;
    }
    /// <summary>
    /// The +1 terms cancel, so this sorts by star ascending, the same as PriceWithCall.
    /// </summary>
    int PriceWithSurpass(Card x, Card y)
    {

        return (x.Star + 1) - (y.Star + 1);
    }
    /// <summary>
    /// Cheapest first rank-up charge first. It is used only on CanRankUpCards, which all have
    /// rank-up data.
    /// </summary>
    int PriceWithRankUp(Card x, Card y)
    {

        return CommonData.Instance.RankupDataTable.GetFirstRankupData(x.InfoID).m_Charge - CommonData.Instance.RankupDataTable.GetFirstRankupData(y.InfoID).m_Charge;
    }

    /// <summary>
    /// Switches group mode to the equipment tab. It rebuilds the panel for
    /// New_CardListShow_Equipment, opens page 0, starts the click cooldown and moves the tip.
    /// </summary>
    void OnBag(bool left)
    {

        // Returns when the tab is already showing, so repeated calls from the slot handlers do not
        // rebuild the panel.
        if (GroupType == (int)CardBtnType.Fragment)
        {
            return;
        }
        GroupType = (int)CardBtnType.Fragment;

        // The old panel is destroyed before SetupItems makes a new one. The team panels survive,
        // because AddGroupsToAniGroup and SetupEquiScreen return early.
        if (touchScrollPanel)
        {
            UnityEngine.Object.Destroy(touchScrollPanel.gameObject);
        }

        topTitle.Fragment.Selected = true;
        topTitle.General.Selected = false;

        SetupItems();
        EnterPage(0);
        // Locks clicks without checking the lock first, so a switch made by code still starts the
        // cooldown.
        GameApp.Instance.SelfData.IsClickBtn = true;
        Main.Instance.BtnClickCD();
        UpdateSelectCardTip();
    }

    /// <summary>
    /// The General-tab version of OnBag: it rebuilds the panel from CardListShow_General.
    /// </summary>
    void OnMartial(bool left)
    {
        if (GroupType == (int)CardBtnType.General)
        {
            return;
        }
        GroupType = (int)CardBtnType.General;

        if (touchScrollPanel)
        {
            UnityEngine.Object.Destroy(touchScrollPanel.gameObject);
        }

        topTitle.Fragment.Selected = false;
        topTitle.General.Selected = true;

        SetupItems();
        EnterPage(0);
        GameApp.Instance.SelfData.IsClickBtn = true;
        Main.Instance.BtnClickCD();
        UpdateSelectCardTip();
    }

    /// <summary>
    /// The bag's Equipment tab button. It saves the outgoing tab's page, saves tab 0 for the
    /// account, rebuilds the panel and goes back to the page saved for this tab.
    /// </summary>
    void OnEquipment(bool left)
    {
        // Runs before m_Class changes, so the page index is saved under the tab being left.
        GetChangePages();
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            if (m_Class == 0)
            {
                return;
            }
            m_Class = 0;
            // Only saved when LoginPage.portalAccountId is not 0 (see LastBagPageID).
            LastBagPageID = 0;
            if (touchScrollPanel)
            {
                UnityEngine.Object.Destroy(touchScrollPanel.gameObject);
            }

            SetupItems();
            ChangePageCardEquipment();
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (topTitle && !_isMultiSelect)
            {
                topTitle.title.text = CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_CARD_EQUIP);
            }
        }
    }

    void OnEvolution(bool left)
    {
        GetChangePages();
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            if (m_Class == 1)
            {
                return;
            }
            m_Class = 1;

            LastBagPageID = 1;

            if (touchScrollPanel)
            {
                UnityEngine.Object.Destroy(touchScrollPanel.gameObject);
            }

            SetupItems();
            ChangePageCardOther();
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (topTitle && !_isMultiSelect)
            {
                topTitle.title.text = CommonData.Instance.TranslatedString(Multilingual.StringTag.UI_CARD_EVOLVE);
            }
        }
    }

    /// <summary>
    /// Saves the current panel page on Main.Instance: the general page for surpass, or the
    /// equipment or other page for the bag tabs. Group pages save nothing.
    /// </summary>
    void GetChangePages()
    {
        if (isSurpass)
        {
            if (touchScrollPanel != null)
            {
                Main.Instance.GeneralPages = touchScrollPanel.Page;
            }
        }
        else if (isBag && m_Class == 0)
        {
            Main.Instance.CardBag_EquipmentPages = touchScrollPanel.Page;
        }
        else if (isBag && m_Class == 1)
        {
            Main.Instance.CardBag_OtherPages = touchScrollPanel.Page;
        }
    }
    /// <summary>
    /// Returns to the saved surpass page and updates the arrows.
    /// </summary>
    void ChangePageGeneral()
    {
        EnterPage(Main.Instance.GeneralPages);
        UpdateArrows();
    }
    void ChangePageCardEquipment()
    {

        EnterPage(Main.Instance.CardBag_EquipmentPages);
        UpdateArrows();
    }
    void ChangePageCardOther()
    {
        EnterPage(Main.Instance.CardBag_OtherPages);
        UpdateArrows();
    }
    /// <summary>
    /// Saves the current page for the next visit, drops the list references and turns off the
    /// global long-press flag. A null touchScrollPanel is only checked on surpass pages.
    /// </summary>
    void OnDestroy()
    {
        GetChangePages();
        leastRankUpCard = null;
        CourseleastRankUpCard = null;
        CourseleastDismantleCard = null;
        CourseNeedDismantleList = null;
        NeedCardList = null;
        CourseNeedCardList = null;
        NeedCardTearList = null;
        CourseNeedCardTearList = null;
        EquipmentSort = null;
        CardListShow_Equipment = null;
        New_CardListShow_Equipment = null;
        CardListShow_General = null;
        CardListShow_Evolution = null;
        CanRankUpCards = null;
        CanSurpassCards = null;
        CanCallCards = null;
        CardListShow_Props = null;
        // Clears this object's references through the project's own release helper before the
        // component goes away.
        MRelease.ClearAllObjectPoint(this);
        Main.Instance.isLongPress = false;
    }
    /// <summary>
    /// Settings shared by single and multi selection. The Initialize overloads read them, and some
    /// of these lists are used by reference.
    /// </summary>
    public class Properties
    {
        /// <summary>
        /// An empty string falls back to the translated "select card" title.
        /// </summary>
        public string titleStr;
        /// <summary>
        /// Used as it is, not copied. The page nulls or changes its slots, and the caller sees
        /// those changes.
        /// </summary>
        public List<Card> cardsOnSelect = null;
        /// <summary>
        /// Cards shown as in use, and moved to the front by InsertUsingCardToFront. Null becomes an
        /// empty list.
        /// </summary>
        public List<Card> cardsInUsing = null;
        /// <summary>
        /// When set, items whose level-2 upgrade skill matches this card's level-2 skill get the
        /// skill-up icon.
        /// </summary>
        public Card skillCompareCard = null; // team top scroll

        /// <summary>
        /// Called with this page when the back button is pressed, after the team panels start
        /// sliding out.
        /// </summary>
        public CardSelector.CardSelectorEvent OnBackFN = null;
        /// <summary>
        /// Called with the current selection and the previous map. It returns the map of card ID to
        /// enable state, with Disabled blocking clicks.
        /// </summary>
        public CardSelector.CardEnableEvent GetEnableListFN = null;

        // UIBattlePreparePage specialized properties
        public List<Card> cardListShow = null;
    }

    /// <summary>
    /// Settings for picking one card. A click calls OnCardSelect straight away.
    /// </summary>
    public class SingleProperties : Properties
    {
        /// <summary>
        /// Adds the remove placeholder at the top of a non-empty list. Clicking it calls
        /// OnCardRemove.
        /// </summary>
        public bool hasRemove = false;

        public CardSelect OnCardSelect = null;
        public CardSelectorEvent OnCardRemove = null;
    }

    /// <summary>
    /// Settings for multi-select pages, including the tab choice and the select and OK callbacks.
    /// </summary>
    public class MultiProperties : Properties
    {
        /// <summary>
        /// -1 keeps the saved bag tab. 0 or more forces that tab.
        /// </summary>
        public int NumberTab = -1;
        /// <summary>
        /// Only 0 keeps the General tab in group mode. Any other value, the default -1 included,
        /// opens the Fragment tab.
        /// </summary>
        public int GroupTab = -1;
        public MultiCardSelect OnCardSelect = null;
        public CardSelectOK OnCardSelectOK = null;
        /// <summary>
        /// When true, Start turns off the global long-press flag.
        /// </summary>
        public bool isLongPress = false;

        public FeedCardType feedCardType = FeedCardType.Normal;
    }



    /// <summary>
    /// Used for back and remove actions. It receives the page that raised it.
    /// </summary>
    public delegate void CardSelectorEvent(CardSelector cardSelector);

    /// <summary>
    /// Single-select callback. This class passes null for both labels.
    /// </summary>
    public delegate void CardSelect(Card cardBtnOnSelect, UILabel bottomLeft, UILabel bottomRight);

    /// <summary>
    /// Multi-select callback, called after each change so the caller can write totals into the
    /// bottom labels.
    /// </summary>
    public delegate void MultiCardSelect(List<Card> cardOnSelect, UILabel bottomLeft, UILabel bottomRight);

    /// <summary>
    /// Called by the OK button with the selection, even when expedition slots are still empty.
    /// </summary>
    public delegate void CardSelectOK(List<Card> cardOnSelect, CardSelector cardSelector);

    /// <summary>
    /// Returns the new enable map. A null result is replaced with an empty map only during
    /// initialization.
    /// </summary>
    public delegate Dictionary<string, CardEnable> CardEnableEvent(List<Card> cardOnSelect, Dictionary<string, CardEnable> enableList);

    /// <summary>
    /// Orders cards with ID "-1" after the rest, then by InfoID ascending. This is AllCardsSort
    /// without the first-seen table.
    /// </summary>
    class UpgradeItemCompare : IComparer<Card>
    {
        public int Compare(Card x, Card y)
        {
            int GotNew1 = 1;

            int GotNew2 = 1;

            if (x.ID == "-1")
            {
                GotNew1 = 0;
            }
            if (y.ID == "-1")
            {
                GotNew2 = 0;
            }

            if ((GotNew1 - GotNew2) == 0)
            {
                return x.InfoID - y.InfoID;
            }
            else
            {
                return GotNew2 - GotNew1;
            }
        }
    }
    /// <summary>
    /// Orders by InfoID ascending.
    /// </summary>
    class UpgradeGeneralCompare : IComparer<Card>
    {
        public int Compare(Card x, Card y)
        {
            int v1 = x.InfoID;
            int v2 = y.InfoID;
            return v1 - v2;
        }
    }
    /// <summary>
    /// Orders fragments by how many full summon sets they hold. Unlike Fragmant(Card, Card) it has
    /// no tie-break.
    /// </summary>
    class UpgradeFragmentCompare : IComparer<Card>
    {
        public int Compare(Card x, Card y)
        {
            int value1 = 0;
            int value2 = 0;
            int fragmentMax1 = CommonData.Instance.GameSettings.SummonFragment(
                MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(x.Info.ID)).Star);
            int fragmentMax2 = CommonData.Instance.GameSettings.SummonFragment(
                MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(y.Info.ID)).Star);
            int fragmentCurrent1 = Game.GameApp.Instance.SelfData.fragment[x.InfoID];
            int fragmentCurrent2 = Game.GameApp.Instance.SelfData.fragment[y.InfoID];

            // Integer division, so 7 of 10 and 3 of 5 both give 0 and compare equal. Only holdings
            // at or above the summon count (a ratio of 1 or more) rank ahead.
            if (fragmentCurrent2 / fragmentMax2 > fragmentCurrent1 / fragmentMax1)
            {
                value2 = 1;
            }
            else if (fragmentCurrent2 / fragmentMax2 < fragmentCurrent1 / fragmentMax1)
            {
                value1 = 1;
            }
            return value2 - value1;
        }
    }
    /// <summary>
    /// Orders by quality, then level, then star, all descending, and returns 0 on a full tie. This
    /// is HaveGeneralSort without the first-seen tie-break.
    /// </summary>
    class GaneralCardSort : IComparer<Card>
    {
        public int Compare(Card x, Card y)
        {
            if (x.Info.Quality == y.Info.Quality)
            {
                if (x.Level == y.Level)
                {
                    if (x.Star == y.Star)
                    {
                        return 0;
                    }
                    else
                    {
                        return y.Star - x.Star;
                    }
                }
                else
                {
                    return y.Level - x.Level;
                }
            }
            else
            {
                return y.Info.Quality - x.Info.Quality;
            }
        }
    }
}
