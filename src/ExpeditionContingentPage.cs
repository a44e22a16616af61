/*
 * Lets the player arrange up to three cards for the expedition group Pvp.ExpeditionID, pick an
 * auto-formation rule, and start the expedition battle. Show or BackShow fills TeamCards from the
 * player's group data. SetupUIWidgets then builds the panel once and calls SetupMain, which
 * instantiates the content prefab and routes every button to OnBtnClicked. One frame later,
 * ShowMartial fills the horizontal card list. TeamCards (Card objects) and SelfData.CardGroupList
 * (ID strings) are kept side by side, and AutoFormat rewrites both. Leaving the page sends
 * FormCardGroup to the server. FakeHiding destroys the per-visit content so that the next show
 * rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using Game;

public class ExpeditionContingentPage : UIPageManager.UIPage
{


    /// <summary>
    /// Returns the player's live group table, not a copy. Each inner list holds card ID strings.
    /// ChangeGroupMember lays them out as general slots 0..MaxGeneral-1 followed by equipment slots
    /// MaxGeneral..MaxSelect-1. Assigning an entry through this property replaces that group in
    /// SelfData itself.
    /// </summary>
    public System.Collections.Generic.List<System.Collections.Generic.List<string>> CardGroupsID
    {
        get
        {
            return Game.GameApp.Instance.SelfData.CardGroupList;
        }
    }
    /// <summary>
    /// Count of general slots in a group. ChangeGroupMember uses it both as the end of the general
    /// range and as the first equipment index.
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
    /// Total slots per group, equal to MaxGeneral plus MaxEquipment (3 + 4 = 7). ChangeGroupMember
    /// clears equipment slots from index 3 up to, but not including, 7.
    /// </summary>
    public int MaxSelect
    {
        get
        {
            return 7;
        }
    }

    /// <summary>
    /// Rebuilt from MainUIGeneral on every access. AutoFormat reads it once per call to build its
    /// candidate pool.
    /// </summary>
    private List<Card> AllCardList
    {
        get
        {
            return MainUIGeneral.GetCardAlbumList();
        }
    }

    /// <summary>
    /// Reads and writes the static Pvp.ExpeditionID. Setting it therefore changes the group that
    /// every other method here works on, since they index by Pvp.ExpeditionID directly.
    /// </summary>
    public int CurrentGroup
    {
        get
        {
            return Pvp.ExpeditionID;
        }
        set
        {
            Pvp.ExpeditionID = value;
        }
    }

    /// <summary>
    /// Groups selector cards by the MaxTimes value of their surpass data, keyed on the summon
    /// target's InfoID for fragments. ShowMartial fills it only on the pass where LoadCardObj is
    /// false. FakeHiding does not reset it.
    /// </summary>
    public Dictionary<int, List<Card>> MartialOverview = new Dictionary<int, List<Card>>();

    /// <summary>
    /// Maps an InfoID to the position where it first appeared in GetSurpassSelectorList order. The
    /// ContainsKey check keeps the first position, so later passes do not move it. Fragmant,
    /// TypeGeneralSort and HaveGeneralSort use it as a tie-breaker and need both cards' InfoIDs to
    /// be present.
    /// </summary>
    public Dictionary<int, int> CardSortFragment = new Dictionary<int, int>();

    /// <summary>
    /// Three team slots parallel to CardGroupList[Pvp.ExpeditionID][0..2]; null marks an empty
    /// slot. ExpeditionStart hands this array to ChangeGroupMember before sending the formation.
    /// </summary>
    public Card[] TeamCards = new Card[3];

    /// <summary>
    /// One character per group, read positionally by AutoFormat for six groups. It is stored in
    /// PlayerPrefs under "&lt;AccountID&gt;_GroupTeamID", with "000000" as the default.
    /// </summary>
    public static string GroupTeamID
    {
        get
        {
            return PlayerPrefs.GetString(string.Format("{0}_GroupTeamID", Game.GameApp.Instance.SelfData.AccountID), "000000");
        }
        set
        {
            // The write is skipped while LoginPage.portalAccountId is zero. In that case the
            // getter keeps returning the previously stored string or the default, and AutoFormat's
            // update is lost.
            if (LoginPage.portalAccountId != 0)
            {
                PlayerPrefs.SetString(string.Format("{0}_GroupTeamID", Game.GameApp.Instance.SelfData.AccountID), value);
            }
        }
    }

    public override string Name
    {
        get
        {
            return "ExpeditionContingentPage";
        }
    }
    /// <summary>
    /// Prefab that ScrollPanel.init clones for each entry of the horizontal card list built in
    /// ShowMartial.
    /// </summary>
    public GameObject CardButton;
    public Card UseCard;
    /// <summary>
    /// Prefab that SetupFettersScrollPanel clones for each active friend-skill entry. When it is
    /// null, that method only collects IDs and builds nothing.
    /// </summary>
    public GameObject FetterItem;
    /// <summary>
    /// Lives on contents, so destroying contents in FakeHiding destroys it too. SetupMain's null
    /// check then succeeds, because Unity compares destroyed objects equal to null, and
    /// AddModelLoad attaches a new one.
    /// </summary>
    public ExpeditionModelLoad modelload;
    public bool isPopPage;
    /// <summary>
    /// Root panel created once under the page's parent. FakeHiding leaves it alone; only CleanUp
    /// (from Hide) drops the reference, so the next Show creates a fresh panel.
    /// </summary>
    private GameObject panel;

    /// <summary>
    /// Parent of every per-visit widget. Its null state is the flag SetupUIWidgets checks: null
    /// means rebuild everything, non-null means only refresh the combat label.
    /// </summary>
    private GameObject contents;

    /// <summary>
    /// Title bar with back and home callbacks. SetupAniTop creates it only while this is null;
    /// FakeHiding destroys it.
    /// </summary>
    private GameObject anitop;

    /// <summary>
    /// Last tip created by SetupTeamGroupTip. The group buttons pass it to DestoryTipImmediately
    /// before acting, so earlier tips are removed.
    /// </summary>
    private GameObject Tip;

    private UIPageManager manager;

    /// <summary>
    /// Rebuilt by ChooseRankUpCard and sorted by charge, but only while a course step is active.
    /// ShowMartial then moves its first entry near the front of the list.
    /// </summary>
    private List<Card> CanRankUpCards;

    /// <summary>
    /// Generals whose owned fragments cover the next star's surpass cost. Rebuilt by
    /// ChooseSurpassCard only while a course step is active.
    /// </summary>
    private List<Card> CanSurpassCards;

    /// <summary>
    /// ShowMartial partitions the selector list into these three lists. CallList ends up as the
    /// final display order: callable fragments, then sorted generals, then the remaining fragments.
    /// </summary>
    private List<Card> GeneralList;

    private List<Card> CallList;

    private List<Card> FragmentList;

    /// <summary>
    /// Friend-skill list items from the previous SetupFettersScrollPanel call. They are destroyed
    /// before a new set is created.
    /// </summary>
    private List<GameObject> FetterList;

    /// <summary>
    /// The five group buttons, in group order. StartTeamSprite and CheckTeamSprite loop over it to
    /// set which button is enabled.
    /// </summary>
    private List<GameObject> UIButtonList;

    /// <summary>
    /// Card list items created by ScrollPanel.init on the first ShowMartial pass. Later passes
    /// rebind item i to CallList[i] without creating new items.
    /// </summary>
    private List<GameObject> martialList;

    /// <summary>
    /// Three stat panels. Their order (main, second, third) lines up with modelload.modelList and
    /// with the team slots 0..2.
    /// </summary>
    private List<GameObject> InfoObj;

    private List<UILabel> LabelObj;

    /// <summary>
    /// Gates group buttons 2–5. While one is false, clicking that button shows a locked tip instead
    /// of switching groups.
    /// </summary>
    private bool isOpenGroup_2;
    private bool isOpenGroup_3;
    private bool isOpenGroup_4;
    private bool isOpenGroup_5;

    private bool isDestory;

    /// <summary>
    /// True while the sort rule panel (RuleContent) is raised to y = 0. False means it is lowered
    /// to y = -300.
    /// </summary>
    private bool isExpansion;
    /// <summary>
    /// Checked by the auto-type buttons: when true, they lower AutoContent to y = -300 and clear
    /// the flag.
    /// </summary>
    private bool isAuto;

    /// <summary>
    /// Set once the card list items and the two lookup dictionaries exist. FakeHiding clears it,
    /// which makes the next ShowMartial create items again.
    /// </summary>
    private bool LoadCardObj;

    /// <summary>
    /// While true, OnBtnClicked ignores every button except GroupInfoBtn, which closes the stat
    /// panels and clears the flag.
    /// </summary>
    public bool isInfoOpen;

    private ExpeditionDragRoleBtn roleBtn;

    private UIButton groupUIBtn_1;
    private UIButton groupUIBtn_2;
    private UIButton groupUIBtn_3;
    private UIButton groupUIBtn_4;
    private UIButton groupUIBtn_5;

    public UILabel AutoGroupLabel;

    /// <summary>
    /// Selects the general comparator in ShowMartial and GetGeneralList: 0 level, 1 star, 2
    /// quality, 3 force, 4 camp. It also indexes sortLabelID. FakeHiding does not reset it, so the
    /// choice survives rebuilds.
    /// </summary>
    private int SortType;

    /// <summary>
    /// Material IDs needed by the rank-up card being checked, split into three lists.
    /// ChooseRankUpCard recreates them for each card it examines.
    /// </summary>
    private List<int> CourseNeedCardList;

    private List<int> CourseNeedCardTearList;

    private List<int> CourseNeedDismantleList;

    /// <summary>
    /// Pools of available material IDs that ChooseRankUpCard matches against. A null pool is
    /// treated as empty through the ?? fallback.
    /// </summary>
    private List<int> leastRankUpCard;

    private List<int> leastRankUpTearCard;

    private List<int> leastDismantleCard;

    /// <summary>
    /// Built by a field initializer when the component is created, so CommonData must be loaded by
    /// then. Entries 0..4 line up with the SortType values and with the five sort button labels set
    /// in SetupMain.
    /// </summary>
    private string[] sortLabelID = new string[] { CommonData.Instance.TranslatedString(5000178), CommonData.Instance.TranslatedString(5000961), CommonData.Instance.TranslatedString(5000960), CommonData.Instance.TranslatedString(5000958), CommonData.Instance.TranslatedString(5000962) };

    /// <summary>
    /// Indexed by AutoFormat's type argument 0..5. Entries 1..5 match the labels given to
    /// AutoCombat, AutoSpeed, AutoPower, AutoDefense and AutoWeapon; entry 0 is the label SetupMain
    /// starts with.
    /// </summary>
    public int[] TypeID = new int[] { 5000184, 5000958, 5030014, 5030013, 5030012, 5030016 };

    /// <summary>
    /// Entry point when this page is pushed. It prunes and fills the team, then builds or refreshes
    /// the UI.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        // Enables the main model camera and disables the info model camera. GoToInfoPage does the
        // reverse before opening the card info page.
        Main.Instance.topFrame.PushTopObj();
        Main.Instance.isLongPress = true;
        Main.Instance.topFrame.modelCamera.enabled = true;
        Main.Instance.topFrame.infomodelcamera.enabled = false;

        // The goods bar and buy button are turned on after a 0.1 s delay here, whereas BackShow
        // turns them on at once.
        CDaemon.DelayCall(0.1f, delegate
        {
            Main.Instance.topFrame.goodsBar.gameObject.SetActive(true);
            Main.Instance.topFrame.goodsBuy.SetActive(true);
        });

        // If a card has been dead in a pvp, remove it from expedition cards
        for (int i = 0; i < 3; i++)
        {
            // A slot is cleared only when it holds a card, that card has an expedition state, and
            // the state is zero or less. Cards with no state entry stay in place.
            if (GameApp.Instance.SelfData.CardGroupDataList[Pvp.ExpeditionID][i] != null && PvpRankBattle.ExpeditionStates().ContainsKey(GameApp.Instance.SelfData.CardGroupDataList[Pvp.ExpeditionID][i].ID) && PvpRankBattle.ExpeditionStates()[GameApp.Instance.SelfData.CardGroupDataList[Pvp.ExpeditionID][i].ID].State <= 0)
            {
                GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][i] = string.Empty;
                TeamCards[i] = null;
            }
        }

        // Compares against string.Empty, so a slot holding null is not treated as empty and stops
        // the auto-fill below.
        bool IsAllEmpty = false;

        if (GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][0] == string.Empty && GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][1] == string.Empty && GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][2] == string.Empty)
        {
            IsAllEmpty = true;

        }
        else
        {
            // Copies Card objects from the group data so the page works on the same slots the
            // server data uses.
            TeamCards[0] = GameApp.Instance.SelfData.CardGroupDataList[Pvp.ExpeditionID][0];
            TeamCards[1] = GameApp.Instance.SelfData.CardGroupDataList[Pvp.ExpeditionID][1];
            TeamCards[2] = GameApp.Instance.SelfData.CardGroupDataList[Pvp.ExpeditionID][2];
        }

        // With every slot empty, the team is filled from the summon-selector list. Candidates are
        // sorted so that cards with state zero or less come last, then by level. A card is taken
        // if it has no expedition state or a state other than zero.
        if (IsAllEmpty)
        {
            TeamCards[0] = null;
            TeamCards[1] = null;
            TeamCards[2] = null;
            int Index = 0;
            List<Card> SurpassCardList = GetSurpassSelectorList();
            SurpassCardList.Sort((Card x, Card y) => { return LevelGeneralSort(x, y); });

            foreach (Card card in SurpassCardList)
            {
                if (PvpRankBattle.ExpeditionStates().ContainsKey(card.ID))
                {
                    if (PvpRankBattle.ExpeditionStates()[card.ID].State != 0)
                    {
                        GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][Index] = card.ID;
                        TeamCards[Index] = card;
                        Index++;
                    }
                }
                else
                {
                    GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][Index] = card.ID;
                    TeamCards[Index] = card;
                    Index++;
                }

                // Stops after three picks. With fewer eligible cards, the remaining slots keep
                // their cleared values (string.Empty and null).
                if (Index >= 3) break;
            }
        }

        // Builds the widgets on the first visit. On later visits, while contents still exists, it
        // only refreshes the combat label.
        this.SetupUIWidgets(p.PagePanel.gameObject);

    }

    /// <summary>
    /// Runs when this page becomes top again. The pages pushed from here (card info, atlas, friend
    /// skill) all call FakeHiding first, so contents is null and the widgets are rebuilt.
    /// </summary>
    public override void BackShow(UIPageManager.UIPage p)
    {
        Main.Instance.topFrame.goodsBar.gameObject.SetActive(true);
        Main.Instance.topFrame.goodsBuy.SetActive(true);

        Main.Instance.topFrame.PushTopObj();
        Main.Instance.isLongPress = true;
        Main.Instance.topFrame.modelCamera.enabled = true;
        Main.Instance.topFrame.infomodelcamera.enabled = false;
        // Takes all three slots as they are. There is none of Show's pruning by state or
        // auto-fill.
        List<Card> groupcards = GameApp.Instance.SelfData.CardGroupDataList[Pvp.ExpeditionID];
        for (int i = 0; i < 3; i++)
        {
            TeamCards[i] = groupcards[i];
        }
        this.SetupUIWidgets(p.PagePanel.gameObject);
    }

    /// <summary>模块加载处理方法</summary>
    private void AddModelLoad()
    {
        // Requires contents, because the loader component is attached to it. SetupMain creates
        // contents before calling this.
        if (contents != null)
        {
            if (modelload == null)
            {
                modelload = contents.AddComponent<ExpeditionModelLoad>();
            }

            // spritePage[Count - 2] is the page below this one, so the stack must hold at least
            // two pages. When that page's string is the PvpRankBattlePage clone, models are built
            // with GroupCards(true). The same test appears throughout this class.
            if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
            {
                Debug.Log("add pvp GroupCards");
                modelload.GroupCards(true);
            }
            else
            {
                modelload.GroupCards();
            }

            // The loader calls back into this page: tapping a model opens the card info page, and
            // changing the team refreshes the power label.
            modelload.OnContingentInfo = GoToInfoPage;
            modelload.OnContingentChangeCombat = ChangeCombat;
        }
    }

    /// <summary>
    /// Recomputes the power of group Pvp.ExpeditionID and writes it into the Combat label with the
    /// translated prefix.
    /// </summary>
    private void ChangeCombat()
    {
        Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
    }

    /// <summary>
    /// Opens the card info page. The page gets the general list in the current SortType order and
    /// the tapped card. A fragment is swapped for the default card of its summon target, so the
    /// info page always shows a full card.
    /// </summary>
    private void GoToInfoPage(Card card)
    {
        Main.Instance.topFrame.modelCamera.enabled = false;
        Main.Instance.topFrame.infomodelcamera.enabled = true;
        UICardInfoPage cipage = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
        cipage.SetCardList(GetGeneralList());
        if (card.Info.Type == CardType.Fragment)
        {
            card = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.Info.ID));
        }

        cipage.DisplayCardInfo(card, true);
        // Tears down this page's content. When the info page is popped, BackShow finds contents
        // null and rebuilds.
        FakeHiding();

    }

    /// <summary>Hide.</summary>
    public override void Hide()
    {
        // Clears the long-press and popup flags. FakeHiding then destroys the content and title
        // bar, and CleanUp also drops the panel reference, so the next Show starts from nothing.
        Main.Instance.isLongPress = false;
        isInfoOpen = false;
        isPopPage = false;
        FakeHiding();
        CleanUp();
    }

    /// <summary>Pages the panel.</summary>
    /// <value>The page panel.</value>
    public override UIPanel PagePanel
    {
        // panel is null before the first SetupUIWidgets and after CleanUp, so this getter only
        // works between those two points.
        get
        {
            return this.panel.GetComponent<UIPanel>();
        }
    }

    #region national book
    /// <summary>
    /// Must run before Show: the stack checks (spritePage) and every page push or pop go through
    /// this manager.
    /// </summary>
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }
    #endregion

    /// <summary>
    /// Converts the physical screen size into the UI root's virtual units by scaling with
    /// activeHeight / Screen.height. Example: activeHeight 540 on a 1920×1080 screen gives a ratio
    /// of 0.5, returning (960, 540). It needs a scene object named "UI Root (2D)".
    /// </summary>
    public Vector2 GetGameeScreenSize()
    {
        UIRoot uiroot = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
        float ratio = uiroot.activeHeight / (float)Screen.height;
        Vector2 vec;
        vec.x = Mathf.Ceil(Screen.width * ratio);
        vec.y = Mathf.Ceil(Screen.height * ratio);
        return vec;
    }

    /// <summary>获取窗体colliders上面觸發的UI控件</summary>
    private GameObject Window_Top { get { return widgetCollector ? widgetCollector.collects[(int)UIEnumTable.Window.Top] as GameObject : null; } }
    /// <summary>
    /// Like the other GameObject accessors in this class, it returns null when widgetCollector is
    /// unset or destroyed, relying on UnityEngine.Object's bool conversion. Each collects index
    /// comes from an enum and must match the slot order on the prefab's collector.
    /// </summary>
    private GameObject Window_Down { get { return widgetCollector ? widgetCollector.collects[(int)UIEnumTable.Window.Down] as GameObject : null; } }
    private GameObject Window_Left { get { return widgetCollector ? widgetCollector.collects[(int)UIEnumTable.Window.Left] as GameObject : null; } }
    private GameObject Window_Right { get { return widgetCollector ? widgetCollector.collects[(int)UIEnumTable.Window.Right] as GameObject : null; } }
    #region UIWidget

    /// <summary>
    /// Unlike the GameObject accessors, the UILabel and UIButtonMessage accessors have no
    /// widgetCollector check. They can only be used after SetupMain has instantiated the prefab.
    /// </summary>
    public UILabel Combat { get { return (widgetCollector.collects[(int)WidgetEnum.Label.Combat] as GameObject).GetComponent<UILabel>(); } }

    private GameObject GroupInfoBtn { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.GroupInfoBtn] as GameObject : null; } }

    private GameObject AtlasBtn { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.AtlasBtn] as GameObject : null; } }

    private GameObject GroupBtn_1 { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.GroupBtn_1] as GameObject : null; } }

    private GameObject GroupBtn_2 { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.GroupBtn_2] as GameObject : null; } }

    private GameObject GroupBtn_3 { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.GroupBtn_3] as GameObject : null; } }

    private GameObject GroupBtn_4 { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.GroupBtn_4] as GameObject : null; } }

    private GameObject GroupBtn_5 { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.GroupBtn_5] as GameObject : null; } }

    private GameObject SortBtn { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.SortBtn] as GameObject : null; } }

    private UILabel sortLabel { get { return (widgetCollector.collects[(int)WidgetEnum.Label.SortLabel] as GameObject).GetComponent<UILabel>(); } }

    private UILabel martialLabel { get { return (widgetCollector.collects[(int)WidgetEnum.Label.MartialLabel] as GameObject).GetComponent<UILabel>(); } }

    private GameObject martialScrollPanel { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Panel.MartialScrollPanel] as GameObject : null; } }

    private GameObject TeamGroupTip { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Panel.TeamGroupTip] as GameObject : null; } }

    private GameObject FettersScrollPanel { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Panel.FettersScrollPanel] as GameObject : null; } }

    private UILabel FetterLabel { get { return (widgetCollector.collects[(int)WidgetEnum.Label.FetterLabel] as GameObject).GetComponent<UILabel>(); } }

    private GameObject QandA_Btn { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.QandA_Btn] as GameObject : null; } }

    private GameObject RuleContent { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Panel.RuleContent] as GameObject : null; } }

    private GameObject LevelSortBtn { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.LevelSortBtn] as GameObject : null; } }

    private GameObject StarSortBtn { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.StarSortBtn] as GameObject : null; } }

    private GameObject ClassSortBtn { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.ClassSortBtn] as GameObject : null; } }

    private GameObject ForceSortBtn { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.ForceSortBtn] as GameObject : null; } }

    private GameObject TypeSortBtn { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.TypeSortBtn] as GameObject : null; } }

    private GameObject InfoScreen_Main { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Panel.InfoScreen_Main] as GameObject : null; } }

    private GameObject InfoScreen_Snd { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Panel.InfoScreen_Snd] as GameObject : null; } }

    private GameObject InfoScreen_Trd { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Panel.InfoScreen_Trd] as GameObject : null; } }

    private UILabel MainInfo { get { return (widgetCollector.collects[(int)WidgetEnum.Label.MainInfo] as GameObject).GetComponent<UILabel>(); } }

    private UILabel SndInfo { get { return (widgetCollector.collects[(int)WidgetEnum.Label.SndInfo] as GameObject).GetComponent<UILabel>(); } }

    private UILabel TrdInfo { get { return (widgetCollector.collects[(int)WidgetEnum.Label.TrdInfo] as GameObject).GetComponent<UILabel>(); } }

    private UIButtonMessage StartBtn { get { return (widgetCollector.collects[(int)WidgetEnum.Button.StartBtn] as GameObject).GetComponent<UIButtonMessage>(); } }

    private GameObject AutoContent { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Panel.AutoContent] as GameObject : null; } }

    private GameObject AutoCombat { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.AutoCombat] as GameObject : null; } }

    private GameObject AutoSpeed { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.AutoSpeed] as GameObject : null; } }

    private GameObject AutoPower { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.AutoPower] as GameObject : null; } }

    private GameObject AutoDefense { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.AutoDefense] as GameObject : null; } }

    private GameObject AutoWeapon { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.AutoWeapon] as GameObject : null; } }

    private GameObject AutoBtn { get { return widgetCollector ? widgetCollector.collects[(int)WidgetEnum.Button.AutoBtn] as GameObject : null; } }

    #endregion
    #region 初始化面板
    /// <summary>设置窗体布局</summary>
    private WidgetsCollector widgetCollector;

    /// <summary>
    /// Takes one of two paths. If contents still exists, it only updates the combat label and
    /// returns. Otherwise it creates the panel if needed and runs the full SetupMain build.
    /// </summary>
    private void SetupUIWidgets(GameObject parent)
    {
        if (contents != null)
        {
            Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
            
            return;
        }

        // The panel is created once, with depth 5, and reused across FakeHiding rebuilds. Only
        // contents beneath it is replaced.
        if (this.panel == null)
        {
            this.panel = NGUITools.AddChild(parent);
            this.panel.name = "ExpeditionContingentPagePanel";
            this.panel.AddComponent<UIPanel>();
            this.panel.GetComponent<UIPanel>().depth = 5;
        }

        SetupMain();
    }

    /// <summary>
    /// Creates the title bar once. Back goes to OnBackClicked and the home button goes to
    /// GotoMainPage.
    /// </summary>
    private void SetupAniTop()
    {
        if (anitop == null)
        {
            UIGeneralTopTitle topTitle = UIGeneralTopTitle.ShowTop(this.panel, CommonData.Instance.TranslatedString(5000141), OnBackClicked, GotoMainPage);

            anitop = topTitle.gameObject;

        }
    }

    private void GotoMainPage()
    {
        //创建编队
        if (!GameApp.Instance.MsgHandler.FormCardGroup(Pvp.ExpeditionID, GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID]))
        {
            // When FormCardGroup returns false, the formation is not sent. A message box is shown
            // and the page stays open.
            ShowNoMainGereralChoose();
            return;
        }

        // The course step advances only after the formation was accepted for sending.
        CourseManager.Instance.NextStepForSendMessage();

        global::CardButton.ShowBlood = false;
        // Pops every page above index 0 and then pushes MainPage, so the main page ends up
        // directly above the root.
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    /// <summary>
    /// Builds the page content in a fixed order. First contents, then the title bar and model
    /// loader, then the prefab, whose collector every widget accessor needs. Then buttons are wired
    /// and labels set. Last, the card list is scheduled for the next frame.
    /// </summary>
    public void SetupMain()
    {
        contents = NGUITools.AddChild(this.panel);
        contents.name = "ExpeditionContingentPagePanelContents";
        contents.transform.localPosition = new Vector3();

        SetupAniTop();

        if (modelload == null)
        {
            AddModelLoad();
        }

        // Fresh lists on each build. FakeHiding nulls them, and the previous widgets they
        // referenced were destroyed with contents.
        this.InfoObj = new List<GameObject>();

        this.LabelObj = new List<UILabel>();

        martialList = new List<GameObject>();
        UIButtonList = new List<GameObject>();

        // Loads the content prefab from Resources and places it under contents. From here on,
        // widgetCollector.collects is the only route to the page's widgets.
        widgetCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/ExpeditionContingentPageContent") as GameObject).GetComponent<WidgetsCollector>();
        widgetCollector.transform.localPosition = Vector3.zero;
        if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
        {
            Combat.text = CommonData.Instance.TranslatedString(5000113) + " "  + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
        }
        else
        {
            Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));        }
        // Shows the label for the current SortType. Because FakeHiding keeps SortType, a rebuilt
        // page keeps the last sort choice.
        sortLabel.text = sortLabelID[this.SortType];
        martialLabel.text = CommonData.Instance.TranslatedString(5000738);
        // Every button routes to OnBtnClicked, which decides what to do by comparing
        // UIButton.current with each accessor. The string argument is the course button name
        // registered for the button.
        SetupBtn(GroupInfoBtn, "GroupInfoBtn");
        SetupBtnTeam(GroupBtn_1, "GroupBtn_1");
        SetupBtnTeam(GroupBtn_2, "GroupBtn_2");
        SetupBtnTeam(GroupBtn_3, "GroupBtn_3");
        SetupBtnTeam(GroupBtn_4, "GroupBtn_4");
        SetupBtnTeam(GroupBtn_5, "GroupBtn_5");
        SetupBtn(AtlasBtn, "SetupBtn");
        // The three-argument overload also writes a translated label into the button's child
        // UILabel before wiring the click handler.
        SetupBtn(SortBtn, "SortBtn", 5000957);
        SetupBtn(AutoBtn, "AutoBtn", 5000957);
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
        this.InfoObj.Add(InfoScreen_Main);
        this.InfoObj.Add(InfoScreen_Snd);
        this.InfoObj.Add(InfoScreen_Trd);

        this.LabelObj.Add(MainInfo);
        this.LabelObj.Add(SndInfo);
        this.LabelObj.Add(TrdInfo);

        // The local SortType shadows the field. The field's sort choice is left alone, and the
        // auto label always starts at TypeID[0], whatever GroupTeamID stores.
        AutoGroupLabel = AutoBtn.GetComponentInChildren<UILabel>();
        int SortType = 0;

        AutoGroupLabel.text = CommonData.Instance.TranslatedString(TypeID[SortType]);

        // The start button sends its message to this page's GameObject; the handler method name is
        // set on the UIButtonMessage component.
        StartBtn.target = this.gameObject;

        UIButtonList.Add(GroupBtn_1);
        UIButtonList.Add(GroupBtn_2);
        UIButtonList.Add(GroupBtn_3);
        UIButtonList.Add(GroupBtn_4);
        UIButtonList.Add(GroupBtn_5);

        // Enables all five group buttons. A later group click disables the chosen one through
        // CheckTeamSprite.
        StartTeamSprite(CurrentGroup);

        // Sizes the card list's clip region now. Creating the items is deferred to the next frame.
        SetupScrollPanel();

        // When opened over the ranked PvP page, the five group buttons are hidden, so only the
        // current expedition group can be edited.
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
    /// Shows the friend-skill entries active for the current team. It collects each filled slot's
    /// base group ID, destroys the old list items, asks FriendSkillTable for active entries and
    /// creates one FettersItem per entry.
    /// </summary>
    public void SetupFettersScrollPanel()
    {

        List<int> cardGroupList = new List<int>();
        for (int i = 0; i < 3; i++)
        {
            if (GameApp.Instance.SelfData.CardGroupDataList[Pvp.ExpeditionID][i] != null)
            {
                int InfoID = GameApp.Instance.SelfData.CardGroupDataList[Pvp.ExpeditionID][i].InfoID;
                // Integer division drops the last two digits to reach the base group. For example,
                // InfoID 10234 becomes 10200.
                cardGroupList.Add(InfoID / 100 * 100);
            }
        }
        if (FetterItem != null)
        {
            if (FetterList != null)
            {
                for (int i = 0; i < FetterList.Count; i++)
                {
                    Destroy(FetterList[i]);
                }
            }
            List<FriendSkillTableEntry> validFriendships = CommonData.Instance.FriendSkillTable.FindGroupIDAndActived(cardGroupList);

            FetterList = FettersScrollPanel.GetComponent<ScrollPanel>().init(validFriendships.Count, FetterItem, UIScrollView.Movement.Vertical, true);

            for (int i = 0; i < validFriendships.Count; i++)
            {
                FetterList[i].AddComponent<UIDragScrollView>();
                FettersItem fi = FetterList[i].AddComponent<FettersItem>();
                fi.ShowFetterItem(validFriendships[i]);
                fi.parent = FettersScrollPanel;
            }
        }

        cardGroupList.Clear();
        cardGroupList = null;

    }

   

    /// <summary>
    /// For every slot with a loaded model, writes fixed stat text into the matching label.
    /// GroupInfoBtn later overwrites it with computed values, so LabelObj needs at least as many
    /// entries as modelList.
    /// </summary>
    private void ShowCardInfo()
    {
        for (int i = 0; i < modelload.modelList.Count; i++)
        {
            if (modelload.modelList[i] != null)
            {
                LabelObj[i].text = "Hp : 9999" + "\nStr : 9999" + "\nInt : 9999" + "\nSp : 9999";
            }
        }
    }

    /// <summary>
    /// Positions the horizontal list and clips it to the screen width minus 300 UI units, with a
    /// height of 145. Example: a 960-unit-wide screen gives a clip width of 660 starting 75 units
    /// left of centre.
    /// </summary>
    private void SetupScrollPanel()
    {
        martialScrollPanel.transform.localPosition = new Vector3(75f, 75f);

        ScrollPanel SP = martialScrollPanel.GetComponent<ScrollPanel>();
        SP.Panel.baseClipRegion = new Vector4(-75, 0, GetGameeScreenSize().x - 300, 145);

        // Waits one frame before filling the list, after the prefab instantiated above is in
        // place.
        CDaemon.CallAfterOneFrame(() =>
        {
            ShowMartial();
        });

    }

    /// <summary>
    /// Fills or refreshes the horizontal card list. On the first pass after a rebuild, it creates
    /// one item per selector card and records the two lookup dictionaries. Every pass partitions,
    /// sorts and orders the cards, then rebinds item i to CallList[i].
    /// </summary>
    private void ShowMartial()
    {
        ShowCardInfo();
        if (!LoadCardObj)
        {
            martialList = martialScrollPanel.GetComponent<ScrollPanel>().init(GetSurpassSelectorList().Count, CardButton, UIScrollView.Movement.Horizontal, true);
            LoadCardObj = true;

            int i = 0;
            // GetSurpassSelectorList returns cards in the table's summon order each time, so i is
            // a stable position for CardSortFragment.
            foreach (var card in GetSurpassSelectorList())
            {
                if (CardSortFragment.ContainsKey(card.InfoID) == false)
                {
                    CardSortFragment[card.InfoID] = i;
                }
                i++;
                int index = 0;
                if (card.Info.Type == CardType.Fragment)
                {
                    // A fragment is keyed by the InfoID of the card it summons, so fragments and
                    // owned cards of one character share the same surpass data.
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
        // Generals go to GeneralList. Fragments whose owned count reaches the summon cost for
        // their target's star go to CallList; the rest go to FragmentList. Example: cost 30 and 30
        // owned means callable, while 29 owned means it stays a fragment.
        GeneralList = new List<Card>();
        CallList = new List<Card>();
        FragmentList = new List<Card>();
        foreach (var card in GetSurpassSelectorList())
        {
            if (card.Info.Type != CardType.Fragment)
            {
                GeneralList.Add(card);
            }
            else
            {

                int NeedChip = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.Info.ID)).Star);
                int HaveChip = GameApp.Instance.SelfData.fragment[card.InfoID];
                if (HaveChip >= NeedChip)
                {
                    CallList.Add(card);
                }
                else
                {
                    FragmentList.Add(card);
                }
            }
        }

        // Runs only while a course step is active. The cheapest surpass candidate and the cheapest
        // rank-up candidate are found so they can be moved to the front below.
        if (CourseManager.Step != string.Empty)
        {
            ChooseSurpassCard(GeneralList);
            CanSurpassCards.Sort((Card x, Card y) => { return PriceWithSurpass(x, y); });

            CallList.Sort((Card x, Card y) => { return PriceWithCall(x, y); });

            ChooseRankUpCard(GeneralList);
            CanRankUpCards.Sort((Card x, Card y) => { return PriceWithRankUp(x, y); });
        }

        // A SortType outside 0..4 leaves GeneralList in selector order.
        if (SortType == 0)
        {
            GeneralList.Sort((Card x, Card y) => { return LevelGeneralSort(x, y); });
        }
        else if (SortType == 1)
        {
            GeneralList.Sort((Card x, Card y) => { return StarGeneralSort(x, y); });
        }
        else if (SortType == 2)
        {
            GeneralList.Sort((Card x, Card y) => { return QualityGeneralSort(x, y); });
        }
        else if (SortType == 3)
        {
            GeneralList.Sort((Card x, Card y) => { return ForceGeneralSort(x, y); });
        }
        else if (SortType == 4)
        {
            GeneralList.Sort((Card x, Card y) => { return TypeGeneralSort(x, y); });
        }

        // Fragments are ordered by how close they are to a summon, highest ratio first; see
        // Fragmant.
        FragmentList.Sort((Card x, Card y) => { return Fragmant(x, y); });

        // CallList already holds the callable fragments. Appending here gives the display order:
        // callable fragments, generals, other fragments. The order is complete because every
        // selector card went into exactly one of the three lists.
        CallList.AddRange(GeneralList);
        CallList.AddRange(FragmentList);

        // Special event 22 puts the first surpass candidate at index 0, otherwise at index 1.
        // Rank-up handling runs afterwards with event 21 and can push it back. Example: with event
        // 21 only, the surpass card goes to index 1, then the rank-up card takes index 0 and the
        // surpass card moves to index 2.
        if (CourseManager.Step != string.Empty)
        {
            if (CanSurpassCards != null && CanSurpassCards.Count > 0)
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
            if (CanRankUpCards != null && CanRankUpCards.Count > 0)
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
        // martialList was sized from the same selector list on the first pass, so its count
        // matches CallList.Count.
        for (int i = 0; i < CallList.Count; i++)
        {
            if (martialList[i] != null)
            {
                // Drag scrolling is removed while a course step is active and restored otherwise,
                // so the list stays fixed while a step points at an item.
                if (CourseManager.Step != string.Empty && martialList[i].GetComponent<UIDragScrollView>() != null)
                {
                    Destroy(martialList[i].GetComponent<UIDragScrollView>());
                }
                if (martialList[i].GetComponent<UIDragScrollView>() == null && CourseManager.Step == string.Empty)
                {
                    martialList[i].AddComponent<UIDragScrollView>();
                }

                // Fragments lose any drag button, so they cannot be dropped into a team slot.
                // Generals get an ExpeditionDragRoleBtn that clones on a vertical drag and reports
                // to the prefab's TeamRoleSelector.
                if (CallList[i].Info.Type == CardType.Fragment)
                {
                    if (martialList[i].GetComponent<ExpeditionDragRoleBtn>() != null)
                    {
                        Destroy(martialList[i].GetComponent<ExpeditionDragRoleBtn>());
                    }
                }
                else
                {
                    roleBtn = martialList[i].GetComponent<ExpeditionDragRoleBtn>();
                    if (roleBtn == null)
                    {
                        roleBtn = martialList[i].AddComponent<ExpeditionDragRoleBtn>();
                    }

                    roleBtn.groupCardButton = martialList[i].GetComponent<ExpeditionGroupCardButton>();
                    roleBtn.cardData = CallList[i];
                    roleBtn.teamRoleSelector = widgetCollector.gameObject.GetComponent<TeamRoleSelector>();
                    roleBtn.restriction = UIDragDropItem.Restriction.Vertical;
                    roleBtn.cloneOnDrag = true;
                }

                martialList[i].transform.localScale = Vector3.one * 0.9f;

                martialList[i].GetComponent<ExpeditionGroupCardButton>().Panel = panel;
                martialList[i].GetComponent<ExpeditionGroupCardButton>().Parent = widgetCollector.gameObject;
                martialList[i].GetComponent<ExpeditionGroupCardButton>().contingentPage = this.gameObject.GetComponent<ExpeditionContingentPage>();
                martialList[i].GetComponent<ExpeditionGroupCardButton>().ShowCardData(CallList[i]);

                // Course names follow display order ("martial_0", "martial_1", ...). Moving a card
                // to index 0 or 1 above is what lets a course step target it by name.
                MainUIGeneral.AddCourseButton(martialList[i], "ExpeditionContingentPage", string.Format("martial_{0}", i));
                MainUIGeneral.AddUIButtonSoundPlayer(martialList[i], MainUIGeneral.SoundAgree);

                // Moves the whole widget tree onto the "PCName" layer, including inactive
                // children. This runs for every item, so the items just bound also end up on that
                // layer.
                widgetCollector.gameObject.layer = LayerMask.NameToLayer("PCName");
                foreach (Transform tf in widgetCollector.gameObject.GetComponentsInChildren<Transform>(true))
                    tf.gameObject.layer = widgetCollector.gameObject.layer;
            }
        }
    }

    /// <summary>
    /// Finds max-level generals with first rank-up data whose materials can be covered from the
    /// least* pools. The materials are split three ways and matched greedily in that order. A card
    /// is added only if the last match attempted succeeded.
    /// </summary>
    private void ChooseRankUpCard(List<Card> CardList)
    {
        CanRankUpCards = new List<Card>();
        RankupData data;
        foreach (var card in CardList)
        {
            data = CommonData.Instance.RankupDataTable.GetFirstRankupData(card.InfoID);
            if ((data != null) && (card.Level >= card.Info.MaxLevel))
            {
                CourseNeedCardList = new List<int>();
                CourseNeedCardTearList = new List<int>();
                CourseNeedDismantleList = new List<int>();
                bool ok = false;
                // A material ID of zero is skipped. IDs found in ExtraMaterialTable are expanded
                // into card lists: those marked m_Dismantle == 0 go to the dismantle needs, the
                // others to the tear needs. IDs not in the table are needed as-is.
                for (int i = 0; i < data.m_Materials.Count; i++)
                {
                    if (data.m_Materials[i] != 0)
                    {
                        if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(data.m_Materials[i]) && CommonData.Instance.ExtraMaterialTable.Data[data.m_Materials[i]].m_Dismantle == 0)
                        {
                            List<int> MaterialList = CommonData.Instance.ExtraMaterialTable.Data[data.m_Materials[i]].m_NeedCardList;
                            // m_NeedCardList is read as (id, count) pairs, and zero ids are
                            // skipped. Example: [501, 2, 0, 5, 602, 1] adds 501, 501, 602.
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
                        else if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(data.m_Materials[i]))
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
                List<int> tmpCardList = new List<int>();
                List<int> tmpTearCardList = new List<int>();
                List<int> tmpDismantleList = new List<int>();
                // Works on copies, so the matching below never changes the least* pools
                // themselves.
                tmpCardList.AddRange(leastRankUpCard ?? new List<int>());
                tmpTearCardList.AddRange(leastRankUpTearCard ?? new List<int>());
                tmpDismantleList.AddRange(leastDismantleCard ?? new List<int>());
                bool isCardOk = true;
                bool isTearOk = true;
                for (int i = 0; i < CourseNeedCardList.Count; i++)
                {
                    ok = false;
                    foreach (int j in tmpCardList)
                    {
                        if (j == CourseNeedCardList[i])
                        {
                            // Each match removes one copy from the pool, and break follows at
                            // once. The foreach therefore never advances over the changed list,
                            // and one pool entry covers one need.
                            tmpCardList.Remove(j);
                            ok = true;
                            break;
                        }
                        ok = false;
                    }
                    if (!ok)
                    {
                        isCardOk = false;
                        break;
                    }
                }
                if (isCardOk)
                {
                    // Card-pool entries not used for card needs may also cover tear needs. Tear
                    // leftovers are likewise passed on to the dismantle pool below.
                    tmpTearCardList.AddRange(tmpCardList);
                    for (int i = 0; i < CourseNeedCardTearList.Count; i++)
                    {
                        ok = false;
                        foreach (int j in tmpTearCardList)
                        {
                            if (j == CourseNeedCardTearList[i])
                            {
                                tmpTearCardList.Remove(j);
                                ok = true;
                                break;
                            }
                            ok = false;
                        }
                        if (!ok)
                        {
                            isTearOk = false;
                            break;
                        }
                    }
                    if (isTearOk)
                    {
                        tmpDismantleList.AddRange(tmpTearCardList);
                        for (int i = 0; i < CourseNeedDismantleList.Count; i++)
                        {
                            ok = false;
                            foreach (int j in tmpDismantleList)
                            {
                                if (j == CourseNeedDismantleList[i])
                                {
                                    tmpDismantleList.Remove(j);
                                    ok = true;
                                    break;
                                }
                                ok = false;
                            }
                            if (!ok)
                            {
                                break;
                            }
                        }
                    }
                }

                // ok starts false and is only set by a successful match. A card with no material
                // needs at all is therefore not added, and a failure in any stage leaves ok false.
                if (ok)
                {
                    CanRankUpCards.Add(card);
                }
                tmpCardList = null;
                tmpTearCardList = null;
                tmpDismantleList = null;
            }
        }
    }

    /// <summary>
    /// A general qualifies when the owned count of its surpass fragment reaches the cost for the
    /// next star. Example: a 3-star card needs SurpassFragment(4) chips.
    /// </summary>
    private void ChooseSurpassCard(List<Card> CardList)
    {
        CanSurpassCards = new List<Card>();
        foreach (var card in CardList)
        {
            int NeedChip = CommonData.Instance.GameSettings.SurpassFragment(card.Star + 1);
            int HaveChip = GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(card.Info.ID).FragmentID];
            if (HaveChip >= NeedChip)
            {
                CanSurpassCards.Add(card);
            }
        }
    }

    /// <summary>
    /// Ascending star order: lower-star callable fragments sort first.
    /// </summary>
    private int PriceWithCall(Card x, Card y)
    {
        return x.Star - y.Star;
    }

    /// <summary>
    /// The +1 on both sides cancels out, so this orders exactly like a plain star difference.
    /// </summary>
    private int PriceWithSurpass(Card x, Card y)
    {
        return ((x.Star + 1) - (y.Star + 1));
    }

    /// <summary>
    /// Ascending by the m_Charge of each card's first rank-up data. Both cards must have rank-up
    /// data; ChooseRankUpCard only admits cards that do.
    /// </summary>
    private int PriceWithRankUp(Card x, Card y)
    {
        return (CommonData.Instance.RankupDataTable.GetFirstRankupData(x.InfoID).m_Charge - CommonData.Instance.RankupDataTable.GetFirstRankupData(y.InfoID).m_Charge);
    }

    /// <summary>
    /// Rebuilds the GeneralList field in the current SortType order and returns that list. A later
    /// rebuild assigns a new list, so a list already given to the info page is not changed by it.
    /// </summary>
    public List<Card> GetGeneralList()
    {
        GeneralList = new List<Card>();
        foreach (var card in GetSurpassSelectorList())
        {
            if (card.Info.Type != CardType.Fragment)
            {
                GeneralList.Add(card);
            }
        }
        if (SortType == 0)
        {
            GeneralList.Sort((Card x, Card y) => { return LevelGeneralSort(x, y); });
        }
        else if (SortType == 1)
        {
            GeneralList.Sort((Card x, Card y) => { return StarGeneralSort(x, y); });
        }
        else if (SortType == 2)
        {
            GeneralList.Sort((Card x, Card y) => { return QualityGeneralSort(x, y); });
        }
        else if (SortType == 3)
        {
            GeneralList.Sort((Card x, Card y) => { return ForceGeneralSort(x, y); });
        }
        else if (SortType == 4)
        {
            GeneralList.Sort((Card x, Card y) => { return TypeGeneralSort(x, y); });
        }
        return GeneralList;
    }

    //unused code

    private int HaveGeneralSort(Card x, Card y)
    {
        // Orders by quality, then level, then star, each descending. Remaining ties go by
        // first-seen selector position, ascending. Both InfoIDs must already be in
        // CardSortFragment.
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

                    return CardSortFragment[x.InfoID] - CardSortFragment[y.InfoID];

                }
                else
                    return y.Star - x.Star;
            }
            else
                return y.Level - x.Level;
        }
        else
            return y.Info.QualityValue - x.Info.QualityValue;
    }

    /// <summary>
    /// Pushes cards whose expedition state is zero or less after the others. Cards with no state
    /// entry count as active. Only the sign of the ±1000 result matters to List.Sort. Two cards on
    /// the same side return 0, and the caller falls through to its own criteria.
    /// </summary>
    private int HpSort(Card x, Card y)
    {
        if (PvpRankBattle.ExpeditionStates().ContainsKey(x.ID) && PvpRankBattle.ExpeditionStates().ContainsKey(y.ID))
        {
            if (PvpRankBattle.ExpeditionStates()[x.ID].State <= 0 && PvpRankBattle.ExpeditionStates()[y.ID].State <= 0)
            {
                return 0;
            }
            else if (PvpRankBattle.ExpeditionStates()[x.ID].State <= 0)
            {
                return 1000;
            }
            else if (PvpRankBattle.ExpeditionStates()[y.ID].State <= 0)
            {
                return -1000;
            }
            else return 0;
        }

        else if (PvpRankBattle.ExpeditionStates().ContainsKey(x.ID))
        {
            if (PvpRankBattle.ExpeditionStates()[x.ID].State <= 0)
            {
                return 1000;
            }
            else return 0;
        }
        else if (PvpRankBattle.ExpeditionStates().ContainsKey(y.ID))
        {
            if (PvpRankBattle.ExpeditionStates()[y.ID].State <= 0)
            {
                return -1000;
            }
            else return 0;
        }

        else return 0;


    }

    /// <summary>
    /// Comparators in this group first apply HpSort and return its result when it is non-zero.
    /// </summary>
    private int LevelGeneralSort(Card x, Card y)
    {
        if (HpSort(x, y) != 0)
        {
            return HpSort(x, y);
        }

        // Level descending, then quality descending, then star descending. Example: levels 30 and
        // 25 give 25 − 30 = −5, so the level-30 card comes first.
        if (x.Level == y.Level)
        {
            if (x.Info.QualityValue == y.Info.QualityValue)
            {
                return x.Star == y.Star ? 0 : y.Star - x.Star;
            }
            else
                return y.Info.QualityValue - x.Info.QualityValue;
        }
        else
            return y.Level - x.Level;
    }

    /// <summary>
    /// Star descending, then quality, then level, all descending.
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
                return x.Level == y.Level ? 0 : y.Level - x.Level;
            }
            else
                return y.Info.QualityValue - x.Info.QualityValue;
        }
        else
            return y.Star - x.Star;
    }

    /// <summary>
    /// Quality descending, then star, then level, all descending.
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
                return x.Level == y.Level ? 0 : y.Level - x.Level;
            }
            else
                return y.Star - x.Star;
        }
        else
            return y.Info.QualityValue - x.Info.QualityValue;
    }

    private int ForceGeneralSort(Card x, Card y)
    {
        if (HpSort(x, y) != 0)
        {
            return HpSort(x, y);
        }


        // Same formula as Power(Card), using integer division. Example: HP 1001, SP 300, Atk 151,
        // Int 150 gives 500 + 100 + 150 = 750. Higher power sorts first, with quality, star and
        // level as tie-breakers.
        int xPower = x.HealthPoint / 2 + x.SKillPoint / 3 + (x.AttackValue + x.IntPoint) / 2;
        int yPower = y.HealthPoint / 2 + y.SKillPoint / 3 + (y.AttackValue + y.IntPoint) / 2;

        if (xPower == yPower)
        {
            if (x.Info.QualityValue == y.Info.QualityValue)
            {
                if (x.Star == y.Star)
                {
                    return x.Level == y.Level ? 0 : y.Level - x.Level;
                }
                else
                    return y.Star - x.Star;
            }
            else
                return y.Info.QualityValue - x.Info.QualityValue;
        }
        else
            return yPower - xPower;
    }

    private int TypeGeneralSort(Card x, Card y)
    {
        if (HpSort(x, y) != 0)
        {
            return HpSort(x, y);
        }

        // Camp descending. Within a camp, the card seen later in selector order comes first,
        // because the subtraction is y minus x. Both InfoIDs must be in CardSortFragment.
        if (x.Info.Camp == y.Info.Camp)
        {
            if (CardSortFragment[x.InfoID] == CardSortFragment[y.InfoID])
            {
                return 0;
            }
            return CardSortFragment[y.InfoID] - CardSortFragment[x.InfoID];
        }
        else
            return y.Info.Camp - x.Info.Camp;
    }

    /// <summary>
    /// Compares fragments by owned/needed ratio, higher first. Example: 15/30 = 0.5 against 20/50 =
    /// 0.4 gives isSmall = 1, so it returns −1 and card1 sorts first. Equal ratios fall back to
    /// first-seen position.
    /// </summary>
    private int Fragmant(Card card1, Card card2)
    {
        int isSmall = 0;
        int isBig = 0;
        int NeedSummonChip1 = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card1.Info.ID)).Star);
        int NeedSummonChip2 = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card2.Info.ID)).Star);
        int HaveChip1 = GameApp.Instance.SelfData.fragment[card1.InfoID];
        int HaveChip2 = GameApp.Instance.SelfData.fragment[card2.InfoID];
        float Rate1 = 0;
        float Rate2 = 0;
        Rate1 = HaveChip1 / (float)NeedSummonChip1;
        Rate2 = HaveChip2 / (float)NeedSummonChip2;
        if (Rate2 > Rate1)
        {
            isBig = 1;
        }
        else if (Rate2 < Rate1)
        {
            isSmall = 1;
        }
        // isBig − isSmall is −1, 0 or 1, and 0 only when the ratios are equal, which leads to the
        // CardSortFragment tie-break.
        if (isBig - isSmall == 0)
        {
            return CardSortFragment[card1.InfoID] - CardSortFragment[card2.InfoID];
        }
        return isBig - isSmall;
    }
    #endregion

    /// <summary>
    /// Builds one entry per summonable InfoID, in table order. The entry is the first owned card
    /// whose InfoID rounded down to hundreds matches (for example 10234 → 10200); otherwise it is a
    /// default card built from that character's fragment ID. Results whose ID is "-1" are left out.
    /// </summary>
    private List<Card> GetSurpassSelectorList()
    {
        List<Card> SelectorList = new List<Card>();
        List<Card> CardList = new List<Card>();
        CardList.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);
        ReadOnlyCollection<int> SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;
        for (int i = 0; i < SurpassCardList.Count; i++)
        {
            // The delegate reads i, but FirstOrDefault runs it immediately inside this iteration,
            // so it sees the current index.
            Card card = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(delegate (Card item)
            {
                return SurpassCardList[i] == (item.InfoID / 100) * 100;
            });
            card = card ?? MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[i]).FragmentID);
            if (card != null && card.ID != "-1")
            {
                SelectorList.Add(card);
            }
        }

        return SelectorList;
    }

    #region 按键事件 
    /// <summary>
    /// Sends the formation with a no-op listener. On success it clears the dirty flag and pops this
    /// page; on failure it shows the message box and stays.
    /// </summary>
    public void OnBackClicked()
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
        CourseManager.Instance.NextStepForSendMessage();
        // Replacing the listener first makes sure that an EnterFightingPage callback left by
        // ExpeditionStart does not start a battle on this response.
        GameApp.Instance.MsgHandler.Listener.OnFormCardGroup = delegate (WebMsg msg)
        {
        };
        if (!GameApp.Instance.MsgHandler.FormCardGroup(Pvp.ExpeditionID, GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID]))
        {
            ShowNoMainGereralChoose();
        }
        else
        {

            GameApp.Instance.SelfData.IsCardGroupListDirty = false;

            global::CardButton.ShowBlood = false;
            manager.PopPage();
            isPopPage = false;
        }
    }

    /// <summary>
    /// Opens the help prefab under contents, placed 600 units toward the camera, for help entry
    /// 507014.
    /// </summary>
    private void OnQAInfoBtn()
    {
        // IsClickBtn is a guard shared with OnBtnClicked and ExpeditionStart: while it is true,
        // these handlers do nothing. BtnClickCD is called right after it is set.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;

            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);

            GameObject go = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            go.GetComponent<PageQAInfo>().ShowInfo(507014);
            go.transform.localPosition = Vector3.back * 600;
        }
    }

    /// <summary>
    /// onClick is cleared before the shared handler is added, so the button fires OnBtnClicked
    /// exactly once even if the prefab already had entries.
    /// </summary>
    private void SetupBtn(GameObject button, string courseNumber)
    {
        UIButton uibtn = button.GetComponent<UIButton>();

        uibtn.onClick.Clear();

        EventDelegate.Add(uibtn.onClick, OnBtnClicked);
        MainUIGeneral.AddCourseButton(button, "ExpeditionContingentPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    private void SetupBtn(GameObject button, string courseNumber, int ID)
    {
        if (button.GetComponentInChildren<UILabel>() != null)
        {
            button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(ID);
        }

        UIButton uibtn = button.GetComponent<UIButton>();

        uibtn.onClick.Clear();

        EventDelegate.Add(uibtn.onClick, OnBtnClicked);
        MainUIGeneral.AddCourseButton(button, "ExpeditionContingentPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Same wiring as SetupBtn but without the double-click preventer, so group buttons only rely
    /// on the IsClickBtn guard.
    /// </summary>
    private void SetupBtnTeam(GameObject button, string courseNumber)
    {
        UIButton uibtn = button.GetComponent<UIButton>();

        uibtn.onClick.Clear();

        EventDelegate.Add(uibtn.onClick, OnBtnClicked);
        MainUIGeneral.AddCourseButton(button, "ExpeditionContingentPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }



    /// <summary>
    /// Called when the last stat panel finishes shrinking. It moves each panel with a model down to
    /// y = −500 and restores its scale to one. The next open sets scale 0 and y 40 again before
    /// tweening in.
    /// </summary>
    private void ScaleFinish()
    {
        for (int i = 0; i < this.InfoObj.Count; i++)
        {
            if (modelload.modelList[i] != null)
            {
                InfoObj[i].transform.localPosition = new Vector3(InfoObj[i].transform.localPosition.x, -500, InfoObj[i].transform.localPosition.z);
                InfoObj[i].transform.localScale = Vector3.one;
            }
        }

    }

    /// <summary>
    /// Central click handler. It identifies the sender through UIButton.current and runs the
    /// matching branch, all behind the shared IsClickBtn guard.
    /// </summary>
    private void OnBtnClicked()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;

            Main.Instance.BtnClickCD();

            GameObject tmpButton = UIButton.current.gameObject;

            // Toggles the three stat panels, handling only slots with a loaded model. While
            // isInfoOpen is true, the later else-if returns early, so no other button works until
            // this one closes them.
            if (tmpButton == GroupInfoBtn)
            {
                Debug.Log("GroupInfoBtn");
                for (int i = 0; i < this.InfoObj.Count; i++)
                {
                    if (modelload.modelList[i] != null)
                    {
                        if (isInfoOpen == false)
                        {
                            // NGUI color markup around a "+value" string. Example: a bonus of 120
                            // becomes " [00FA03]+120[-]".
                            string color = " [00FA03]+{0}[-]";
                            string PlusHp = string.Empty;
                            string PlusInt = string.Empty;
                            string PlusStr = string.Empty;
                            string PlusSp = string.Empty;
                            int cardID = 0;
                            int groupIndex = 0;

                            string MyMindText = string.Empty;

                            groupIndex = Pvp.ExpeditionID;
                            // Reads the slot's card from the group data. A slot with a model is
                            // expected to hold a card there.
                            cardID = GameApp.Instance.SelfData.CardGroupDataList[Pvp.ExpeditionID][i].InfoID;
                            //停止长按触发
                            for (int j = 0; j < modelload.DeleteBtns.Count; j++)
                            {
                                modelload.DeleteBtns[j].SetActive(false);
                            }

                            // Friend-skill tips are listed only for entries of this card's base
                            // group that are also in the set active from the backpack.
                            List<FriendSkillTableEntry> relationEntries = CommonData.Instance.FriendSkillTable.FindGroupID(cardID / 100 * 100);
                            for (int j = 0; j < relationEntries.Count; j++)
                            {
                                if (CommonData.Instance.FriendSkillTable.FindGroupIDAndActivedFromBackpack().Contains(relationEntries[j]))
                                {
                                    MyMindText += "\n[FFFC00]" + CommonData.Instance.FriendSkillTipTable.Data[relationEntries[j].m_Tip].m_Tip + "[-]";
                                }
                            }
                            // Each bonus is the formation power for this slot (with the team and
                            // military saint level) minus the card's base stat. For example, a
                            // power Hp of 1500 over a base of 1200 shows "+300".
                            PlusHp = String.Format(color, FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardGroupDataList[groupIndex][i], GameApp.Instance.SelfData.CardGroupDataList[groupIndex], GameApp.Instance.SelfData.MilitarySaintLevel, true).Hp - modelload.CardsData[i].HealthPoint);
                            PlusSp = String.Format(color, FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardGroupDataList[groupIndex][i], GameApp.Instance.SelfData.CardGroupDataList[groupIndex], GameApp.Instance.SelfData.MilitarySaintLevel, true).Pow - modelload.CardsData[i].SKillPoint);
                            PlusStr = String.Format(color, FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardGroupDataList[groupIndex][i], GameApp.Instance.SelfData.CardGroupDataList[groupIndex], GameApp.Instance.SelfData.MilitarySaintLevel, true).Str - modelload.CardsData[i].AttackValue);
                            PlusInt = String.Format(color, FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardGroupDataList[groupIndex][i], GameApp.Instance.SelfData.CardGroupDataList[groupIndex], GameApp.Instance.SelfData.MilitarySaintLevel, true).Int - modelload.CardsData[i].IntPoint);


                            // Starts each panel at scale zero, raised to y = 40, then tweens it to
                            // full size over 0.2 s.
                            this.InfoObj[i].transform.localScale = Vector3.zero;
                            InfoObj[i].transform.localPosition = new Vector3(InfoObj[i].transform.localPosition.x, 40, InfoObj[i].transform.localPosition.z);
                            TweenScale.Begin(InfoObj[i], 0.2f, Vector3.one);

                            this.LabelObj[i].text = "\n" + string.Format(MainUIGeneral.FormatString(5000122), modelload.CardsData[i].HealthPoint) + PlusHp +
                                                  "\n" + string.Format(MainUIGeneral.FormatString(5000123), modelload.CardsData[i].SKillPoint) + PlusSp +
                                                  "\n" + string.Format(MainUIGeneral.FormatString(5000124), modelload.CardsData[i].AttackValue) + PlusStr +
                                                  "\n" + string.Format(MainUIGeneral.FormatString(5000125), modelload.CardsData[i].IntPoint) + PlusInt +
                                                    "\n\n" + CommonData.Instance.TranslatedString(5066064) + "：" + MyMindText;

                            TweenScale scale = InfoObj[i].GetComponent<TweenScale>();
                            scale.onFinished.Clear();
                            this.InfoObj[i].GetComponentInChildren<UIScrollBar>().value = 0f;
                        }
                        else
                        {
                            //恢复长按触发
                            for (int j = 0; j < modelload.DeleteBtns.Count; j++)
                            {
                                modelload.DeleteBtns[j].SetActive(true);
                            }

                            // Shrinks the panel to zero. Only the last panel's tween gets
                            // ScaleFinish, and only when the last slot has a model.
                            TweenScale.Begin(InfoObj[i], 0.2f, Vector3.zero);

                            TweenScale scale = InfoObj[i].GetComponent<TweenScale>();
                            scale.onFinished.Clear();

                            if (i == this.InfoObj.Count - 1)
                            {
                                EventDelegate.Add(scale.onFinished, ScaleFinish);
                            }
                        }
                    }
                }
                // The flag flips once per click, after all panels were handled, so each panel saw
                // the same open or closed state.
                if (isInfoOpen == true)
                {
                    isInfoOpen = false;
                }
                else
                {
                    isInfoOpen = true;
                }
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ExpeditionContingentPage, UIButtonRecordTable.buttonName.ExpeditionGroupInfo);
            }

            else if (isInfoOpen == true)
                return;

            else if (tmpButton == AtlasBtn)
            {
                // FakeHiding runs before the push, so returning from the atlas rebuilds this page
                // through BackShow.
                Debug.Log("AtlasBtn");
                FakeHiding();
                manager.PushPage("AtlasPage2");
            }
            else if (tmpButton == GroupBtn_1)
            {
                // Sets group 0 in both PlayerData and SelfData, disables the clicked button and
                // reloads the models. Over the ranked PvP page, the label shows Pvp.power instead
                // of a computed group power.
                Game.PlayerData.Instance.CurrentGroupID = 0;
                Game.GameApp.Instance.SelfData.CurrentGroupID = 0;
                CheckTeamSprite(0);
                modelload.DestoryModel();
                if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
                {
                    modelload.GroupCards(true);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + Pvp.power;

                }
                else
                {
                    modelload.GroupCards(false);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
                }
            }
            else if (tmpButton == GroupBtn_2)
            {
                // Any open tip is destroyed first, so only one tip exists. A locked group shows
                // its own translated tip and nothing else changes.
                this.isDestory = true;
                DestoryTipImmediately();
                if (this.isOpenGroup_2)
                {
                    Game.PlayerData.Instance.CurrentGroupID = 1;
                    Game.GameApp.Instance.SelfData.CurrentGroupID = 1;
                    CheckTeamSprite(1);
                    modelload.DestoryModel();
                    if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
                    {
                        modelload.GroupCards(true);
                        Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + Pvp.power;
                    }
                    else
                    {
                        modelload.GroupCards(false);
                        Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
                    }
                }
                else
                {

                    SetupTeamGroupTip(CommonData.Instance.TranslatedString(5040051));
                }
            }
            else if (tmpButton == GroupBtn_3)
            {
                this.isDestory = true;
                DestoryTipImmediately();
                if (this.isOpenGroup_3)
                {
                    Game.PlayerData.Instance.CurrentGroupID = 2;
                    Game.GameApp.Instance.SelfData.CurrentGroupID = 2;
                    CheckTeamSprite(2);
                    modelload.DestoryModel();
                    if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
                    {
                        modelload.GroupCards(true);
                        Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + Pvp.power;
                    }
                    else
                    {
                        modelload.GroupCards(false);
                        Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
                    }
                }
                else
                {
                    SetupTeamGroupTip(CommonData.Instance.TranslatedString(5040052));

                }
            }
            else if (tmpButton == GroupBtn_4)
            {
                this.isDestory = true;
                DestoryTipImmediately();
                if (this.isOpenGroup_4)
                {
                    Game.PlayerData.Instance.CurrentGroupID = 3;
                    Game.GameApp.Instance.SelfData.CurrentGroupID = 3;
                    CheckTeamSprite(3);
                    modelload.DestoryModel();
                    if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
                    {
                        modelload.GroupCards(true);
                        Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + Pvp.power;
                    }
                    else
                    {
                        modelload.GroupCards(false);
                        Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
                    }

                }
                else
                {
                    SetupTeamGroupTip(CommonData.Instance.TranslatedString(5040053));

                }
            }
            else if (tmpButton == GroupBtn_5)
            {
                this.isDestory = true;
                DestoryTipImmediately();
                if (this.isOpenGroup_5)
                {
                    Game.PlayerData.Instance.CurrentGroupID = 4;
                    Game.GameApp.Instance.SelfData.CurrentGroupID = 4;

                    CheckTeamSprite(4);
                    modelload.DestoryModel();
                    if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
                    {
                        modelload.GroupCards(true);
                        Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + Pvp.power;
                    }
                    else
                    {
                        modelload.GroupCards(false);
                        Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
                    }
                }
                else
                {
                    SetupTeamGroupTip(CommonData.Instance.TranslatedString(5040054));

                }
            }
            else if (tmpButton == SortBtn)
            {
                Debug.Log("SortBtn");
                // Toggles the sort rule panel between y = 0 and y = −300 with a 0.2 s tween.
                if (isExpansion == false)
                {
                    isExpansion = true;
                    TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, 0, RuleContent.transform.localPosition.z));
                }
                else
                {
                    isExpansion = false;
                    TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                }
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ExpeditionContingentPage, UIButtonRecordTable.buttonName.ExpeditionSort);
            }
            else if (tmpButton == AutoBtn)
            {
                Debug.Log("AutoBtn");
                CourseManager.Instance.NextStepForSendMessage();
                // Always uses the overload with an explicit group, passing Pvp.ExpeditionID, which
                // rebuilds models with GroupCards(true).
                AutoFormat(1, Pvp.ExpeditionID);
                Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ExpeditionContingentPage, UIButtonRecordTable.buttonName.ExpeditionAuto);
            }
            else if (tmpButton == AutoCombat)
            {
                // Over the ranked PvP page, or when Pvp.IsMoneyMoney is set, the explicit-group
                // overload is used. Otherwise the single-argument one runs, which also updates
                // AutoGroupLabel. Both write group Pvp.ExpeditionID, since CurrentGroup reads it.
                if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)" || Pvp.IsMoneyMoney)
                {

                    AutoFormat(1, Pvp.ExpeditionID);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
                }
                else
                {
                    AutoFormat(1);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
                }

                if (isAuto == true)
                {
                    isAuto = false;
                    TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300, AutoContent.transform.localPosition.z));
                }
            }
            else if (tmpButton == AutoSpeed)
            {
                if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)" || Pvp.IsMoneyMoney)
                {

                    AutoFormat(2, Pvp.ExpeditionID);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
                }
                else
                {
                    AutoFormat(2);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
                }
                if (isAuto == true)
                {
                    isAuto = false;
                    TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300, AutoContent.transform.localPosition.z));
                }
            }
            else if (tmpButton == AutoPower)
            {
                if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)" || Pvp.IsMoneyMoney)
                {

                    AutoFormat(3, Pvp.ExpeditionID);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
                }
                else
                {
                    AutoFormat(3);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
                }
                if (isAuto == true)
                {
                    isAuto = false;
                    TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300, AutoContent.transform.localPosition.z));
                }
            }
            else if (tmpButton == AutoDefense)
            {
                if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)" || Pvp.IsMoneyMoney)
                {

                    AutoFormat(4, Pvp.ExpeditionID);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
                }
                else
                {
                    AutoFormat(4);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
                }
                if (isAuto == true)
                {
                    isAuto = false;
                    TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300, AutoContent.transform.localPosition.z));
                }
            }
            else if (tmpButton == AutoWeapon)
            {
                if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)" || Pvp.IsMoneyMoney)
                {

                    AutoFormat(5, Pvp.ExpeditionID);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
                }
                else
                {
                    AutoFormat(5);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + String.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.ExpeditionID));
                }
                if (isAuto == true)
                {
                    isAuto = false;
                    TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300, AutoContent.transform.localPosition.z));
                }
            }
            else if (tmpButton == LevelSortBtn)
            {
                // Nulls the partition lists, stores the new SortType and reruns ShowMartial.
                // LoadCardObj is still true, so the existing items are reused and only rebound.
                // The rule panel is lowered if it was raised.
                GeneralList = null;
                CallList = null;
                FragmentList = null;

                SortType = 0;
                sortLabel.text = sortLabelID[SortType];
                ShowMartial();
                if (isExpansion == true)
                {
                    isExpansion = false;
                    TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                }
            }
            else if (tmpButton == StarSortBtn)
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
                    TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                }
            }
            else if (tmpButton == ClassSortBtn)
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
                    TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                }
            }
            else if (tmpButton == ForceSortBtn)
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
                    TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                }
            }
            else if (tmpButton == TypeSortBtn)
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
                    TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                }
            }
            else if (tmpButton == QandA_Btn)
            {
                Debug.Log("QandA_Btn");

                // FakeHiding destroys contents, but Unity's Destroy takes effect at the end of the
                // frame, so modelload is still usable when it is handed to the friend-skill page
                // below.
                FakeHiding();

                FriendSkillPage FriendSkillpage = Main.Instance.PageManager.PushPage("FriendSkillPage") as FriendSkillPage;
                FriendSkillpage.SetUpByExpeditionModelLoad(Pvp.ExpeditionID, modelload, false);

                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ExpeditionContingentPage, UIButtonRecordTable.buttonName.ExpeditionFriendSkill);
            }
        }
    }

    private void StartTeamSprite(int number)
    {
        // Enables all five group buttons; no button is marked as the current group.
        for (int i = 0; i < UIButtonList.Count; i++)
        {
            UIButtonList[i].GetComponent<UIButton>().isEnabled = true;
        }

    }

    private void CheckTeamSprite(int number)
    {
        for (int i = 0; i < UIButtonList.Count; i++)
        {
            UIButtonList[i].GetComponent<UIButton>().isEnabled = true;
        }

        // Disables the clicked button to mark the selected group. It relies on UIButton.current,
        // so it only works while a click is being handled.
        UIButton.current.GetComponent<UIButton>().isEnabled = false;
    }

    private void SetupTeamGroupTip(string info)
    {
        // The tip is created under TeamGroupTip and kept in Tip, so DestoryTipImmediately can
        // remove it.
        this.Tip = NGUITools.AddChild(this.TeamGroupTip, Resources.Load("UILocal/Prefabs/TeamGroupTip") as GameObject);
        this.Tip.GetComponent<TeamGroupTip>().ShowTip(info, string.Empty);
    }


    /// <summary>
    /// Starts the expedition. It refuses when slot 0 is empty, otherwise writes TeamCards into the
    /// group and sends the formation with EnterFightingPage as the response listener.
    /// </summary>
    private void ExpeditionStart()
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            // Only slot 0 is checked. A team whose first slot is empty gets the message box even
            // if slots 1 or 2 hold cards.
            if (GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID][0] == string.Empty)
            {
                UIMessageBoxInfo box = new UIMessageBoxInfo();
                box.title = CommonData.Instance.TranslatedString(5000031);
                box.infomation = CommonData.Instance.TranslatedString(5070028);
                box.okString = CommonData.Instance.TranslatedString(5000014);

                UIMessageBox.Show(box, this.PagePanel.gameObject, new System.Action[1]);
                return;
            }
            //编队
            ChangeGroupMember(Pvp.ExpeditionID, TeamCards);

            // The listener is set before sending, so the server's answer to this request triggers
            // EnterFightingPage.
            GameApp.Instance.MsgHandler.Listener.OnFormCardGroup = new MsgListener.Callback(EnterFightingPage);
            GameApp.Instance.MsgHandler.FormCardGroup(Pvp.ExpeditionID, GameApp.Instance.SelfData.CardGroupList[Pvp.ExpeditionID]);
            // The dirty flag is cleared right after sending, without waiting for the response.
            GameApp.Instance.SelfData.IsCardGroupListDirty = false;

            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ExpeditionContingentPage, UIButtonRecordTable.buttonName.ExpeditionStart);
        }
    }
    #endregion
    private void EnterFightingPage(WebMsg msg)
    {
        // Finds the expedition page by its clone name and starts the battle. The listener is then
        // reset to a no-op, so later FormCardGroup responses, such as the one from OnBackClicked,
        // do not start another battle.
        GameObject.Find("ExpeditionPage(Clone)").GetComponent<ExpeditionPage>().StartExpeditionBattle();
        GameApp.Instance.MsgHandler.Listener.OnFormCardGroup = delegate (WebMsg msg1)
        {
        };
    }

    #region 不同队伍的更改

    private List<string> ChangeGroupMember(int groupIndex, Card[] cardSelect)
    {
        // Works on a copy of the group and only writes it back at the end. Kinds absent from
        // cardSelect keep their current slots.
        List<string> CardGroup = new List<string>();
        CardGroup.AddRange(CardGroupsID[groupIndex]);
        bool isGeneralChange = false;
        bool isEquipChange = false;
        for (int i = 0; i < cardSelect.Length; i++)
        {
            if (cardSelect[i] != null)
            {
                if (cardSelect[i].Info.Type == CardType.General)
                {
                    isGeneralChange = true;
                }
                if (cardSelect[i].Info.Type == CardType.Equipment)
                {
                    isEquipChange = true;
                }
            }
        }

        // Clears all general slots if any selected card is a general, and all equipment slots
        // (3..6) if any is equipment. The inner list must be long enough for the cleared range.
        if (isGeneralChange)
        {
            for (int i = 0; i < MaxGeneral; i++)
            {
                CardGroup[i] = string.Empty;
            }
        }
        if (isEquipChange)
        {
            for (int i = MaxGeneral; i < MaxSelect; i++)
            {
                CardGroup[i] = string.Empty;
            }
        }
        // Generals fill from index 0 and equipment from MaxGeneral, each in cardSelect order.
        // Example: [A, null, B] with A and B generals gives slots ["A-ID", "", "B-ID"], because
        // the null at position 1 still advances Index.
        int Index = 0;
        int EquipIndex = MaxGeneral;
        for (int i = 0; i < cardSelect.Length; i++)
        {
            //生成
            if (cardSelect[i] != null)
            {
                if (cardSelect[i].Info.Type == CardType.General)
                {
                    CardGroup[Index] = cardSelect[i].ID;
                    Index++;
                }
                if (cardSelect[i].Info.Type == CardType.Equipment)
                {
                    CardGroup[EquipIndex] = cardSelect[i].ID;
                    EquipIndex++;
                }
            }
            else
            {
                if (i < MaxGeneral)
                {
                    Index++;
                }
                else
                {
                    EquipIndex++;
                }
            }
        }
        // Replaces the group's list in SelfData through CardGroupsID, so CardGroupList[groupIndex]
        // now refers to CardGroup.
        CardGroupsID[groupIndex] = CardGroup;

        return CardGroupsID[groupIndex];
    }
    #endregion

    #region 自动编组
    private void AutoFormat(int type)
    {
        // The pool is every general in the album whose expedition state is absent or non-zero.
        // Types 0 and 1 take the three strongest overall. Types 2–5 take the three strongest of
        // camp 1–4, and change the team only when that camp has at least one card.
        List<Card> AvailableCards = new List<Card>();
        foreach (Card card in AllCardList)
        {
            if (card.Info.Type == CardType.General)
            {
                if (PvpRankBattle.ExpeditionStates().ContainsKey(card.ID))
                {
                    if (PvpRankBattle.ExpeditionStates()[card.ID].State != 0)
                    {
                        AvailableCards.Add(card);
                    }
                }
                else
                {
                    AvailableCards.Add(card);
                }
            }
        }

        switch (type)
        {
            case 0:
            case 1:
                // Slots are cleared before filling. With fewer than three candidates, the rest
                // stay empty; with none, the team becomes empty and the models are still rebuilt.
                for (int i = 0; i < 3; i++)
                {
                    GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                    TeamCards[i] = null;
                }

                // Power(x, y) sorts by descending Power, so indexes 0..2 are the three strongest.
                AvailableCards.Sort((Card x, Card y) => { return Power(x, y); });
                for (int i = 0; i < AvailableCards.Count; i++)
                {
                    if (i < 3)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = AvailableCards[i].ID;
                        TeamCards[i] = AvailableCards[i];
                    }
                }
                string TmpStr = string.Empty;
                // Rebuilds GroupTeamID, replacing the character at CurrentGroup with the type
                // digit and copying the others. Example: "000000" with CurrentGroup 2 and type 3
                // gives "003000". The stored string needs at least six characters.
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TmpStr += type;
                    }
                    else
                    {
                        TmpStr += GroupTeamID[i];
                    }
                }
                GroupTeamID = TmpStr;
                AutoGroupLabel.text = CommonData.Instance.TranslatedString(TypeID[type]);
                modelload.DestoryModel();
                modelload.GroupCards();
                break;

            case 2:
                List<Card> FortunateCards = new List<Card>();
                foreach (Card card in AvailableCards)
                {
                    if (card.Info.Camp == 1)
                    {
                        FortunateCards.Add(card);
                    }
                }
                // Without a camp-1 general, slots and models stay as they were, but GroupTeamID
                // and the label still record type 2.
                if (FortunateCards.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                        TeamCards[i] = null;
                    }

                    FortunateCards.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < FortunateCards.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = FortunateCards[i].ID;
                            TeamCards[i] = FortunateCards[i];
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards();
                }
                string TmpStr2 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TmpStr2 += type;
                    }
                    else
                    {
                        TmpStr2 += GroupTeamID[i];
                    }
                }
                GroupTeamID = TmpStr2;
                AutoGroupLabel.text = CommonData.Instance.TranslatedString(TypeID[type]);
                FortunateCards.Clear();
                FortunateCards = null;
                break;

            case 3:
                List<Card> ZealousCards = new List<Card>();
                foreach (Card card in AvailableCards)
                {
                    if (card.Info.Camp == 2)
                    {
                        ZealousCards.Add(card);
                    }
                }
                if (ZealousCards.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                        TeamCards[i] = null;
                    }

                    ZealousCards.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < ZealousCards.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = ZealousCards[i].ID;
                            TeamCards[i] = ZealousCards[i];
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards();
                }
                string TmpStr3 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TmpStr3 += type;
                    }
                    else
                    {
                        TmpStr3 += GroupTeamID[i];
                    }
                }
                GroupTeamID = TmpStr3;
                AutoGroupLabel.text = CommonData.Instance.TranslatedString(TypeID[type]);
                ZealousCards.Clear();
                ZealousCards = null;
                break;

            case 4:
                List<Card> HeartiedCards = new List<Card>();
                foreach (Card card in AvailableCards)
                {
                    if (card.Info.Camp == 3)
                    {
                        HeartiedCards.Add(card);
                    }
                }
                if (HeartiedCards.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                        TeamCards[i] = null;
                    }

                    HeartiedCards.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < HeartiedCards.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = HeartiedCards[i].ID;
                            TeamCards[i] = HeartiedCards[i];
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards();
                }
                string TmpStr4 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TmpStr4 += type;
                    }
                    else
                    {
                        TmpStr4 += GroupTeamID[i];
                    }
                }
                GroupTeamID = TmpStr4;
                AutoGroupLabel.text = CommonData.Instance.TranslatedString(TypeID[type]);
                HeartiedCards.Clear();
                HeartiedCards = null;
                break;

            case 5:
                List<Card> BookedCards = new List<Card>();
                foreach (Card card in AvailableCards)
                {
                    if (card.Info.Camp == 4)
                    {
                        BookedCards.Add(card);
                    }
                }
                if (BookedCards.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                        TeamCards[i] = null;
                    }

                    BookedCards.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < BookedCards.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = BookedCards[i].ID;
                            TeamCards[i] = BookedCards[i];
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards();
                }

                string TmpStr5 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TmpStr5 += type;
                    }
                    else
                    {
                        TmpStr5 += GroupTeamID[i];
                    }
                }
                GroupTeamID = TmpStr5;
                AutoGroupLabel.text = CommonData.Instance.TranslatedString(TypeID[type]);
                BookedCards.Clear();
                BookedCards = null;
                break;
        }
        // Marks the groups as changed. OnBackClicked and ExpeditionStart clear this flag after
        // sending the formation.
        GameApp.Instance.SelfData.IsCardGroupListDirty = true;
    }

    private void AutoFormat(int type, int CurrentGroupIndex)
    {
        // Same selection as the single-argument overload. The differences are that slots are
        // written to CurrentGroupIndex, models are rebuilt with GroupCards(true), and
        // AutoGroupLabel is not updated.
        List<Card> AvailableCards = new List<Card>();
        foreach (Card card in AllCardList)
        {
            if (card.Info.Type == CardType.General)
            {
                if (PvpRankBattle.ExpeditionStates().ContainsKey(card.ID))
                {
                    if (PvpRankBattle.ExpeditionStates()[card.ID].State != 0)
                    {
                        AvailableCards.Add(card);
                    }
                }
                else
                {
                    AvailableCards.Add(card);
                }
            }
        }

        switch (type)
        {
            case 0:
            case 1:
                for (int i = 0; i < 3; i++)
                {
                    GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                    TeamCards[i] = null;
                }

                AvailableCards.Sort((Card x, Card y) => { return Power(x, y); });
                for (int i = 0; i < AvailableCards.Count; i++)
                {
                    if (i < 3)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = AvailableCards[i].ID;
                        TeamCards[i] = AvailableCards[i];
                    }
                }
                // The type digit is stored at CurrentGroup (Pvp.ExpeditionID), not at
                // CurrentGroupIndex. The callers in this class pass Pvp.ExpeditionID, so the two
                // are the same there.
                string TmpStr = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TmpStr += type;
                    }
                    else
                    {
                        TmpStr += GroupTeamID[i];
                    }
                }
                GroupTeamID = TmpStr;

                modelload.DestoryModel();
                modelload.GroupCards(true);
                break;

            case 2:
                List<Card> FortunateCards = new List<Card>();
                foreach (Card card in AvailableCards)
                {
                    if (card.Info.Camp == 1)
                    {
                        FortunateCards.Add(card);
                    }
                }
                if (FortunateCards.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                        TeamCards[i] = null;
                    }

                    FortunateCards.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < FortunateCards.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = FortunateCards[i].ID;
                            TeamCards[i] = FortunateCards[i];
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards(true);
                }
                string TmpStr2 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TmpStr2 += type;
                    }
                    else
                    {
                        TmpStr2 += GroupTeamID[i];
                    }
                }
                GroupTeamID = TmpStr2;
                FortunateCards.Clear();
                FortunateCards = null;
                break;

            case 3:
                List<Card> ZealousCards = new List<Card>();
                foreach (Card card in AvailableCards)
                {
                    if (card.Info.Camp == 2)
                    {
                        ZealousCards.Add(card);
                    }
                }
                if (ZealousCards.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                        TeamCards[i] = null;
                    }

                    ZealousCards.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < ZealousCards.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = ZealousCards[i].ID;
                            TeamCards[i] = ZealousCards[i];
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards(true);
                }
                string TmpStr3 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TmpStr3 += type;
                    }
                    else
                    {
                        TmpStr3 += GroupTeamID[i];
                    }
                }
                GroupTeamID = TmpStr3;
                ZealousCards.Clear();
                ZealousCards = null;
                break;

            case 4:
                List<Card> HeartiedCards = new List<Card>();
                foreach (Card card in AvailableCards)
                {
                    if (card.Info.Camp == 3)
                    {
                        HeartiedCards.Add(card);
                    }
                }
                if (HeartiedCards.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                        TeamCards[i] = null;
                    }

                    HeartiedCards.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < HeartiedCards.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = HeartiedCards[i].ID;
                            TeamCards[i] = HeartiedCards[i];
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards(true);
                }
                string TmpStr4 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TmpStr4 += type;
                    }
                    else
                    {
                        TmpStr4 += GroupTeamID[i];
                    }
                }
                GroupTeamID = TmpStr4;
                HeartiedCards.Clear();
                HeartiedCards = null;
                break;

            case 5:
                List<Card> BookedCards = new List<Card>();
                foreach (Card card in AvailableCards)
                {
                    if (card.Info.Camp == 4)
                    {
                        BookedCards.Add(card);
                    }
                }
                if (BookedCards.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                        TeamCards[i] = null;
                    }

                    BookedCards.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < BookedCards.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = BookedCards[i].ID;
                            TeamCards[i] = BookedCards[i];
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards(true);
                }

                string TmpStr5 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        TmpStr5 += type;
                    }
                    else
                    {
                        TmpStr5 += GroupTeamID[i];
                    }
                }
                GroupTeamID = TmpStr5;
                BookedCards.Clear();
                BookedCards = null;
                break;



        }
        GameApp.Instance.SelfData.IsCardGroupListDirty = true;
    }

    /// <summary>
    /// Power score with integer division on each term. Example: HP 800, SP 90, Atk 60, Int 41 gives
    /// 400 + 30 + 50 = 480.
    /// </summary>
    private int Power(Card card)
    {
        return (card.HealthPoint / 2) + (card.SKillPoint / 3) + ((card.AttackValue + card.IntPoint) / 2);
    }

    private int Power(Card card1, Card card2)
    {
        // Returns card2's power minus card1's, which sorts by descending power.
        return Power(card2) - Power(card1);
    }

    #endregion

    private void DestoryTipImmediately()
    {
        // Destroy removes the tip at the end of the frame. Afterwards Tip compares equal to null,
        // so a second call does nothing.
        if (this.Tip != null)
        {
            Destroy(this.Tip);
        }
    }

    private void ShowNoMainGereralChoose()
    {
        // Shown when FormCardGroup refuses to send the formation. The box has no title and is
        // centered on this page's panel.
        UIMessageBoxInfo box = new UIMessageBoxInfo();

        box.title = string.Empty;
        box.infomation = CommonData.Instance.TranslatedString(5000163);
        box.okString = CommonData.Instance.TranslatedString(5000014);
        box.infoPivot = UIWidget.Pivot.Center;

        UIMessageBox.Show(box, this.panel.GetComponent<UIPanel>(), new System.Action[1]);
    }


    private void Start()
    {

    }

    private void Update()
    {
    }

    public void FakeHiding()
    {
        // Resets everything SetupMain and ShowMartial build, except panel, SortType,
        // CardSortFragment and MartialOverview. With LoadCardObj false and contents null, the next
        // SetupUIWidgets does a full rebuild and ShowMartial creates new items.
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

        // Destroys contents together with the content prefab, the model loader and the card list
        // items, plus the title bar. Nulling the references afterwards lets the null checks in
        // SetupMain and SetupAniTop trigger a rebuild.
        Destroy(contents);

        Destroy(anitop);

        CleanPart();
    }

    private void CleanPart()
    {
        // Nulling contents is what sends SetupUIWidgets down the rebuild path instead of the
        // label-only refresh.
        contents = null;
    }

    private void CleanUp()
    {
        CleanPart();
        // Also drops the panel reference. The panel itself is not destroyed here, and the next
        // Show adds a new one under the parent.
        panel = null;
    }
}
