/*
 * Runs the team-lineup page: a title bar, a horizontal strip of card buttons, group tabs, sort and
 * auto-fill controls, and the three slot models drawn by a ModelLoad component. Show prepares
 * cameras, builds the widgets through SetupUIWidgets and SetupMain, and snapshots the three card
 * IDs of the active group. Hide compares that snapshot and a saved power value against the current
 * group to decide whether to send FormCardGroup. In IsOneByOne, IsMoneyMoney and IsEscort modes
 * most code works on Pvp.CurrentCardGroupID; otherwise it works on SelfData.CurrentGroupID.
 * CallList holds the strip order, and InputData reads it by button index. FakeHiding tears down
 * the built content, and SetupMain must run again to rebuild it.
 */
using Game;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using UnityEngine;

public class ContingentPage : UIPageManager.UIPage
{
    /// <summary>
    /// Created by SetupUIWidgets as a child of the page panel it is given, with a UIPanel at depth
    /// 5; PagePanel reads that UIPanel and CleanUp destroys the object.
    /// </summary>
    private GameObject panel;
    /// <summary>
    /// Root for everything SetupMain builds. SetupUIWidgets treats a non-null value as already
    /// built and only restores the title bar; CleanPart nulls it so the next setup takes the full
    /// build path.
    /// </summary>
    public GameObject contents;
    /// <summary>
    /// Title bar object from UIGeneralTopTitle; SetupAniTop creates it only while this is null, and
    /// FakeHiding destroys it.
    /// </summary>
    public GameObject anitop;
    public GameObject CardButton;
    /// <summary>
    /// Card IDs already in use. In escort mode InputData masks matching strip buttons, and the
    /// two-argument AutoFormat skips these cards. It is recreated only when SetupUIWidgets finds no
    /// panel.
    /// </summary>
    public List<string> UsedCardIDList;
    public Card UseCard;
    public GameObject FetterItem;
    public ModelLoad modelload;
    /// <summary>
    /// When true, LeavePage pops a single page instead of returning to MainPage; Hide and LeavePage
    /// both reset it.
    /// </summary>
    public bool isPopPage = false;
    public GameObject arrow;
    /// <summary>
    /// Strip scroll position saved before AtlasPage2 is pushed; LastCardClicked writes it back when
    /// no course step is active.
    /// </summary>
    public float scrollBarValue;

    private UIPageManager manager;
    private WidgetsCollector widgetCollector;
    /// <summary>
    /// Filled by ChooseRankUpCard and only during a course step. The list is replaced on each call.
    /// </summary>
    private List<Card> CanRankUpCards;
    /// <summary>
    /// Filled by ChooseSurpassCard and only during a course step. A card is kept in either this
    /// list or CanRankUpCards, never both, depending on which chooser runs second.
    /// </summary>
    private List<Card> CanSurpassCards;
    private List<Card> GeneralList;
    /// <summary>
    /// Final display order of the strip. InputData(index) reads CallList[index], so its count must
    /// equal the number of buttons backpackinit creates from GetSurpassSelectorList.
    /// </summary>
    private List<Card> CallList;
    private List<Card> FragmentList;
    private List<Card> AllGeneralList;
    /// <summary>
    /// Generals that satisfy the current level's LevelSetTable rules. It stays null when no such
    /// level entry exists, which AutoFormat and the AutoBtn handler both test for.
    /// </summary>
    private List<Card> CharacterSetList;
    private List<GameObject> FetterList;
    private List<GameObject> UIButtonList;
    private List<GameObject> martialList;
    /// <summary>
    /// The three per-slot info panels; index i pairs with LabelObj[i], modelload.modelList[i] and
    /// modelload.CardsData[i].
    /// </summary>
    private List<GameObject> InfoObj;
    private List<UILabel> LabelObj;

    /// <summary>
    /// Set by SetupMain from the level and VIP thresholds. A tab whose flag is false shows a tip
    /// instead of switching groups.
    /// </summary>
    private bool isOpenGroup_2;
    private bool isOpenGroup_3;
    private bool isOpenGroup_4;
    private bool isOpenGroup_5;
    private bool isDestory = false;
    /// <summary>
    /// Whether RuleContent, the sort options panel, is raised to y 0 (true) or lowered to y -300
    /// (false).
    /// </summary>
    private bool isExpansion = false;
    private bool isAuto = false;
    /// <summary>
    /// Guards the one-time fill of CardSortFragment and MartialOverview in ShowMartial; FakeHiding
    /// resets it to false.
    /// </summary>
    private bool LoadCardObj = false;
    public bool isInfoOpen = false;
    private GameObject Tip;
    private DragRoleBtn roleBtn;
    /// <summary>
    /// Index 0 to 4 into sortLabelID that chooses the comparer: level, star, quality, power
    /// (CardPower) or camp.
    /// </summary>
    private int sortType = 0;
    private int oldPower;
    /// <summary>
    /// Snapshot of the group's three card IDs taken in Show; Hide compares it slot by slot to
    /// detect swaps that leave power unchanged.
    /// </summary>
    private List<string> oldCardsID;

    private UIButton groupUIBtn_1;
    private UIButton groupUIBtn_2;
    private UIButton groupUIBtn_3;
    private UIButton groupUIBtn_4;
    private UIButton groupUIBtn_5;
    public UILabel AutoGroupLabel;
    public EventDelegate.Callback OnFinishBtnClick;
    /// <summary>
    /// Strip cards grouped by the MaxTimes value of their surpass data. Fragments are grouped under
    /// the card they convert to.
    /// </summary>
    public Dictionary<int, List<Card>> MartialOverview = new Dictionary<int, List<Card>>();
    /// <summary>
    /// Maps InfoID to the card's position in the first selector list; the first position seen wins.
    /// TypeGeneralSort and Fragmant use it to break ties, so it must be filled before they run.
    /// </summary>
    public Dictionary<int, int> CardSortFragment = new Dictionary<int, int>();
    /// <summary>
    /// Set after Hide sends FormCardGroup in the normal branch, so the bDestoryMainPageModel check
    /// that follows does not send it a second time.
    /// </summary>
    private bool DoFormCardGroup;
    /// <summary>
    /// Nonzero only when SetupMain ran in IsOneByOne mode. Hide's last branch uses a nonzero value
    /// to send a "pvp/power" update instead of a group save.
    /// </summary>
    private int getPower;
    /// <summary>
    /// Translated sort names, indexed by sortType; the order must match the sort comparers 0 to 4.
    /// </summary>
    private string[] sortLabelID = new string[] { CommonData.Instance.TranslatedString(5000178), CommonData.Instance.TranslatedString(5000961), CommonData.Instance.TranslatedString(5000960), CommonData.Instance.TranslatedString(5000958), CommonData.Instance.TranslatedString(5000962) };
    /// <summary>
    /// Only element 0 is read, for the AutoGroupLabel text.
    /// </summary>
    public int[] TypeID = new int[] { 5000184, 5000958, 5030014, 5030013, 5030012, 5030016 };

    /// <summary>
    /// Fetched again on every access; AutoFormat filters it down to CardType.General cards.
    /// </summary>
    List<Card> AllCardList
    {
        get
        {
            return MainUIGeneral.GetCardAlbumList();
        }
    }

    /// <summary>
    /// Reads the saved power from a PlayerPrefs key chosen by mode, with IsOneByOne checked before
    /// IsMoneyMoney; an unset key gives 0. SetOldPower uses the same keys, so each mode keeps its
    /// own value.
    /// </summary>
    public int GetOldPower()
    {
        int power = 0;
        if (Pvp.IsOneByOne)
        {
            power = PlayerPrefs.GetInt("OldPower_OneByOne", 0);
        }
        else if (Pvp.IsMoneyMoney)
        {
            power = PlayerPrefs.GetInt("OldPower_Money", 0);
        }
        else
        {
            power = PlayerPrefs.GetInt("OldPower", 0);
        }

        return power;
    }

    /// <summary>
    /// Writes to the same mode-dependent key that GetOldPower reads; Hide calls it whenever it
    /// sends a new group.
    /// </summary>
    public void SetOldPower(int power)
    {
        if (Pvp.IsOneByOne)
        {
            PlayerPrefs.SetInt("OldPower_OneByOne", power);
        }
        else if (Pvp.IsMoneyMoney)
        {
            PlayerPrefs.SetInt("OldPower_Money", power);
        }
        else
        {
            PlayerPrefs.SetInt("OldPower", power);
        }
    }

    /// <summary>
    /// Pass-through to SelfData.CurrentGroupID. AutoFormat uses it both as the CardGroupList index
    /// and as the character position in GroupTeamID.
    /// </summary>
    public int CurrentGroup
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

    /// <summary>
    /// Per-account string with one digit per group, defaulting to six zeros. AutoFormat writes the
    /// auto-fill type into the current group's digit, so with "000000", group 2 and type 3 it
    /// becomes "003000". The setter skips the write while LoginPage.portalAccountId is 0, and the
    /// getter then keeps returning the old value.
    /// </summary>
    public static string GroupTeamID
    {
        get
        {
            return PlayerPrefs.GetString(string.Format("{0}_GroupTeamID", GameApp.Instance.SelfData.AccountID), "000000");
        }
        set
        {
            if (LoginPage.portalAccountId != 0)
                PlayerPrefs.SetString(string.Format("{0}_GroupTeamID", GameApp.Instance.SelfData.AccountID), value);
        }
    }

    public override string Name
    {
        get { return "ContingentPage"; }
    }

    /// <summary>
    /// Enables the model and name cameras, turns off the info camera and disables friend battles;
    /// FakeHiding turns friend battles back on.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        if (string.Empty != CourseManager.Step)
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_25, true);

        Main.Instance.topFrame.CanAskFriendBattle = false;
        Main.Instance.topFrame.PushTopObj();
        Main.Instance.isLongPress = true;

        Main.Instance.topFrame.modelCamera.enabled = true;
        Main.Instance.topFrame.infomodelcamera.enabled = false;
        Main.Instance.topFrame.namecamera.enabled = true;

        // Falls back to the top frame when the page passed in has no panel, so the widgets always
        // have a parent.
        if (p.PagePanel == null)
            p = Main.Instance.topFrame;

        //HUD布局
        SetupUIWidgets(p.PagePanel.gameObject);

        // Hide compares these three IDs with the group's current slots. Changing slots is then
        // detected even when total power is unchanged.
        oldCardsID = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            oldCardsID.Add(GameApp.Instance.SelfData.CardGroupList[Pvp.CurrentCardGroupID][i]);
        }
    }


    #region //载入角色模型

    /// <summary>
    /// Adds ModelLoad to contents once. PvP modes load through GroupCards and the normal mode
    /// through FirstGroupCards. The three callbacks let the model component open the info page,
    /// show course targets and refresh the combat label.
    /// </summary>
    private void AddModelLoad()
    {
        if (contents != null)
        {
            if (modelload == null)
            {
                modelload = contents.AddComponent<ModelLoad>();
            }
            if (Pvp.IsMoneyMoney || Pvp.IsOneByOne || Pvp.IsEscort)
            {
                modelload.GroupCards();
            }
            else
            {
                modelload.FirstGroupCards();
            }

            modelload.OnContingentInfo = GoToInfoPage;
            modelload.OnContingentShowSFX = ContingentShowSFX;
            modelload.OnContingentChangeCombat = ChangeCombat;
        }
    }

    #endregion

    #region //载入战力

    /// <summary>
    /// Called back by ModelLoad after the team changes. The normal-mode text adds the 1-based group
    /// number (CurrentGroupID 0 shows 1), and the no-model tip is refreshed afterwards.
    /// </summary>
    private void ChangeCombat()
    {
        if (Pvp.IsMoneyMoney || Pvp.IsEscort || Pvp.IsOneByOne)
        {
            Combat.text = CommonData.Instance.TranslatedString(5000162) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.CurrentCardGroupID));
        }

        else
        {
            Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.CurrentCardGroupID));
        }

        ShowNoModelTip();
    }

    #endregion

    #region //导师引导箭头

    /// <summary>
    /// Only course special events 7, 8 and 9 enable a TeamRoleSelector target; ShowMartial runs the
    /// same check after it rebuilds the strip.
    /// </summary>
    private void ContingentShowSFX()
    {
        if (CourseManager.Step != string.Empty)
        {
            if (CourseManager.Instance.stepData.m_specialEvent == 7
                || CourseManager.Instance.stepData.m_specialEvent == 8
                || CourseManager.Instance.stepData.m_specialEvent == 9)
            {
                widgetCollector.gameObject.GetComponent<TeamRoleSelector>().CourseTargetEnable(true, CourseManager.Instance.stepData.m_specialEvent);
            }
        }
    }

    #endregion

    #region //详情Scale

    /// <summary>
    /// Switches to the info camera and pushes UICardInfoPage with the current sorted general list.
    /// FakeHiding then destroys this page's content, so coming back needs SetupMain to rebuild it.
    /// </summary>
    private void GoToInfoPage(Card card)
    {
        Main.Instance.topFrame.modelCamera.enabled = false;
        Main.Instance.topFrame.infomodelcamera.enabled = true;
        UIPageManager.UIPage page = Main.Instance.PageManager.PushPage("UICardInfoPage");

        UICardInfoPage cardInfoPage = page as UICardInfoPage;
        cardInfoPage.SetCardList(GetGeneralList());
        if (card.Info.Type == CardType.Fragment)
        {
            // A fragment has no card data of its own, so the info page gets the default card its
            // FragmentToCard target produces.
            card = MainUIGeneral.GenerateDefaultCard(
                CommonData.Instance.SurpassDataTable.FragmentToCard(card.Info.ID), false);

        }
        cardInfoPage.DisplayCardInfo(card, true, true, null);


        FakeHiding();

        card = null;
    }

    #endregion

    #region //Dispaly界面 && 阵容保存

    /// <summary>
    /// Saves the lineup in one of three ways. IsOneByOne and IsMoneyMoney resend the group when the
    /// saved power or a slot changed. IsEscort with a formation limit exchanges slot lists. Every
    /// other mode either sends a power update or resends the group. Teardown follows in all cases.
    /// </summary>
    public override void Hide()
    {
        Main.Instance.isLongPress = false;

        int oldPower = GetOldPower();
        if (Pvp.IsOneByOne || Pvp.IsMoneyMoney)
        {
            // Any slot whose ID differs from the Show snapshot marks the group as changed.
            bool isCardsChange = false;
            if (oldCardsID != null)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (oldCardsID[i] != GameApp.Instance.SelfData.CardGroupList[Pvp.CurrentCardGroupID][i])
                        isCardsChange = true;
                }
            }





            int newPower = FightingFormula.CardGroupPower(Pvp.CurrentCardGroupID);

            // Either a power change or a slot change triggers the send, and the new power is
            // stored first so the next Hide compares against it.
            if (oldPower != newPower || isCardsChange == true)
            {
                SetOldPower(newPower);


                GameApp.Instance.MsgHandler.FormCardGroup(Pvp.CurrentCardGroupID, GameApp.Instance.SelfData.CardGroupList[Pvp.CurrentCardGroupID]);
            }
        }
        else if (Pvp.IsEscort)
        {
            if (Pvp.HasFormationLimit)
            {
                // Exchanges the lists: the ContingentCardIDList entries are copied aside,
                // ContingentCardIDList is refilled from the escort group, and the copied first
                // three IDs are written back into the escort group's slots. Needs at least three
                // copied IDs.
                List<string> newCardIds = new List<string>();
                newCardIds.AddRange(GameApp.Instance.SelfData.ContingentCardIDList);

                GameApp.Instance.SelfData.ContingentCardIDList.Clear();
                GameApp.Instance.SelfData.ContingentCardIDList.AddRange(GameApp.Instance.SelfData.CardGroupList[Pvp.EscortGroupId]);

                GameApp.Instance.SelfData.CardGroupList[Pvp.EscortGroupId][0] = newCardIds[0];
                GameApp.Instance.SelfData.CardGroupList[Pvp.EscortGroupId][1] = newCardIds[1];
                GameApp.Instance.SelfData.CardGroupList[Pvp.EscortGroupId][2] = newCardIds[2];
            }
        }
        else
        {
            #region 界面关闭时保存阵容操作等
            // A nonzero getPower sends only a "pvp/power" update, and only when the recomputed
            // power differs.
            if (getPower != 0)
            {
                int newPower = FightingFormula.CardGroupPower(Pvp.cardGroupId);
                if (getPower != newPower)
                {
                    Debug.Log("flush power");
                    GameApp.Instance.MsgHandler.Send("pvp/power", new { power = newPower }, null, true);
                }
            }
            else
            {
                bool isCardsChange = false;
                if (oldCardsID != null)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (oldCardsID[i] != GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][i])
                            isCardsChange = true;

                    }
                }

                int newPower = FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID);

                // Same rule as the PvP branch but on SelfData.CurrentGroupID: a power or slot
                // change stores the power and sends that group.
                if (oldPower != newPower || isCardsChange == true)
                {
                    SetOldPower(newPower);

                    GameApp.Instance.MsgHandler.FormCardGroup(GameApp.Instance.SelfData.CurrentGroupID, GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID]);



                    DoFormCardGroup = true;


                }
            }
            // Group tabs and auto-fill set bDestoryMainPageModel. When it is set and nothing was
            // sent above, the current group is sent anyway.
            if (Main.Instance.topFrame.bDestoryMainPageModel && !DoFormCardGroup)
                GameApp.Instance.MsgHandler.FormCardGroup(GameApp.Instance.SelfData.CurrentGroupID, GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID]);
            #endregion
        }

        isInfoOpen = false;
        isPopPage = false;

        // FakeHiding destroys the content and CleanUp then destroys the panel, so a later Show
        // rebuilds everything from scratch.
        FakeHiding();
        CleanUp();

        if (oldCardsID != null)
        {
            oldCardsID.Clear();
            oldCardsID = null;
        }
    }

    #endregion

    #region //Page Init

    /// <summary>
    /// Valid only after SetupUIWidgets has created panel and before CleanUp destroys it.
    /// </summary>
    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    #endregion

    #region //初始化界面屏幕宽高

    /// <summary>
    /// Converts the device resolution into UIRoot virtual units by scaling both sides with
    /// activeHeight / Screen.height and rounding up. For example, activeHeight 640 on a 2560x1280
    /// screen gives ratio 0.5 and a size of 1280x640. The root is looked up by its object name.
    /// </summary>
    public Vector2 GetGameeScreenSize()
    {
        UIRoot root = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
        float ratio = (float)root.activeHeight / Screen.height;
        Vector2 screenSize = new Vector2();
        screenSize.x = Mathf.Ceil(Screen.width * ratio);
        screenSize.y = Mathf.Ceil(Screen.height * ratio);
        return screenSize;
    }

    #endregion

    #region //UI的控件对象
    /// <summary>
    /// Each accessor reads a fixed slot of widgetCollector.collects, so these indices must follow
    /// the ContingentPageContent prefab's order; slot 19 has no accessor. GameObject accessors
    /// return null before the prefab exists, but the UILabel and UISprite accessors dereference the
    /// slot directly.
    /// </summary>
    private GameObject Window_Top { get { return (widgetCollector) ? widgetCollector.collects[0] as GameObject : null; } }
    private GameObject Window_Down { get { return (widgetCollector) ? widgetCollector.collects[1] as GameObject : null; } }
    private GameObject Window_Left { get { return (widgetCollector) ? widgetCollector.collects[2] as GameObject : null; } }
    private GameObject Window_Right { get { return (widgetCollector) ? widgetCollector.collects[3] as GameObject : null; } }
    public UILabel Combat { get { return (widgetCollector.collects[4] as GameObject).GetComponent<UILabel>(); } }
    private GameObject GroupInfoBtn { get { return (widgetCollector) ? widgetCollector.collects[5] as GameObject : null; } }
    private GameObject AtlasBtn { get { return (widgetCollector) ? widgetCollector.collects[6] as GameObject : null; } }
    private GameObject GroupBtn_1 { get { return (widgetCollector) ? widgetCollector.collects[7] as GameObject : null; } }
    private GameObject GroupBtn_2 { get { return (widgetCollector) ? widgetCollector.collects[8] as GameObject : null; } }
    private GameObject GroupBtn_3 { get { return (widgetCollector) ? widgetCollector.collects[9] as GameObject : null; } }
    private GameObject GroupBtn_4 { get { return (widgetCollector) ? widgetCollector.collects[10] as GameObject : null; } }
    private GameObject GroupBtn_5 { get { return (widgetCollector) ? widgetCollector.collects[11] as GameObject : null; } }
    private GameObject SortBtn { get { return (widgetCollector) ? widgetCollector.collects[12] as GameObject : null; } }
    private UILabel sortLabel { get { return (widgetCollector.collects[13] as GameObject).GetComponent<UILabel>(); } }
    private GameObject AutoBtn { get { return (widgetCollector) ? widgetCollector.collects[14] as GameObject : null; } }
    public GameObject martialScrollPanel { get { return (widgetCollector) ? widgetCollector.collects[15] as GameObject : null; } }
    private GameObject TeamGroupTip { get { return (widgetCollector) ? widgetCollector.collects[16] as GameObject : null; } }
    private GameObject FettersScrollPanel { get { return (widgetCollector) ? widgetCollector.collects[17] as GameObject : null; } }
    private UILabel FetterLabel { get { return (widgetCollector.collects[18] as GameObject).GetComponent<UILabel>(); } }
    private GameObject RuleContent { get { return (widgetCollector) ? widgetCollector.collects[20] as GameObject : null; } }
    private GameObject LevelSortBtn { get { return (widgetCollector) ? widgetCollector.collects[21] as GameObject : null; } }
    private GameObject StarSortBtn { get { return (widgetCollector) ? widgetCollector.collects[22] as GameObject : null; } }
    private GameObject ClassSortBtn { get { return (widgetCollector) ? widgetCollector.collects[23] as GameObject : null; } }
    private GameObject ForceSortBtn { get { return (widgetCollector) ? widgetCollector.collects[24] as GameObject : null; } }
    private GameObject TypeSortBtn { get { return (widgetCollector) ? widgetCollector.collects[25] as GameObject : null; } }
    private GameObject InfoScreen_Main { get { return (widgetCollector) ? widgetCollector.collects[26] as GameObject : null; } }
    private GameObject InfoScreen_Snd { get { return (widgetCollector) ? widgetCollector.collects[27] as GameObject : null; } }
    private GameObject InfoScreen_Trd { get { return (widgetCollector) ? widgetCollector.collects[28] as GameObject : null; } }
    private UILabel MainInfo { get { return (widgetCollector.collects[29] as GameObject).GetComponent<UILabel>(); } }
    private UILabel SndInfo { get { return (widgetCollector.collects[30] as GameObject).GetComponent<UILabel>(); } }
    private UILabel TrdInfo { get { return (widgetCollector.collects[31] as GameObject).GetComponent<UILabel>(); } }
    private GameObject AutoContent { get { return (widgetCollector) ? widgetCollector.collects[32] as GameObject : null; } }
    private GameObject AutoCombat { get { return (widgetCollector) ? widgetCollector.collects[33] as GameObject : null; } }
    private GameObject AutoSpeed { get { return (widgetCollector) ? widgetCollector.collects[34] as GameObject : null; } }
    private GameObject AutoPower { get { return (widgetCollector) ? widgetCollector.collects[35] as GameObject : null; } }
    private GameObject AutoDefense { get { return (widgetCollector) ? widgetCollector.collects[36] as GameObject : null; } }
    private GameObject AutoWeapon { get { return (widgetCollector) ? widgetCollector.collects[37] as GameObject : null; } }
    private GameObject MilitarySaintBtn { get { return (widgetCollector) ? widgetCollector.collects[38] as GameObject : null; } }
    private UILabel SaintLevel { get { return (widgetCollector.collects[39] as GameObject).GetComponent<UILabel>(); } }
    private UISprite SaintCheck { get { return (widgetCollector.collects[40] as GameObject).GetComponent<UISprite>(); } }
    private GameObject OnFire { get { return (widgetCollector) ? widgetCollector.collects[41] as GameObject : null; } }
    private UISprite SaintLock { get { return (widgetCollector.collects[42] as GameObject).GetComponent<UISprite>(); } }
    private GameObject OnTest { get { return (widgetCollector) ? widgetCollector.collects[43] as GameObject : null; } }
    private GameObject PhotoCombat { get { return (widgetCollector) ? widgetCollector.collects[44] as GameObject : null; } }
    private GameObject PhotoCombatObj { get { return (widgetCollector) ? widgetCollector.collects[45] as GameObject : null; } }
    private GameObject PhotoTextureObj { get { return (widgetCollector) ? widgetCollector.collects[46] as GameObject : null; } }
    public GameObject PhotoTexture { get { return (widgetCollector) ? widgetCollector.collects[47] as GameObject : null; } }

    private GameObject FinishBtn { get { return (widgetCollector) ? widgetCollector.collects[48] as GameObject : null; } }
    private UILabel FinishBtnLabel { get { return (widgetCollector.collects[49] as GameObject).GetComponent<UILabel>(); } }
    private UILabel LimitTipLabel { get { return (widgetCollector.collects[50] as GameObject).GetComponent<UILabel>(); } }
    private GameObject NoModelTipObj { get { return (widgetCollector) ? widgetCollector.collects[51] as GameObject : null; } }
    private UILabel NoModelTipLabel { get { return (widgetCollector.collects[52] as GameObject).GetComponent<UILabel>(); } }
    private UISprite NoModelTipSprite { get { return (widgetCollector.collects[53] as GameObject).GetComponent<UISprite>(); } }

    #region //统一设置UI
    /// <summary>
    /// Entry point from Show. When contents already exists only the title bar is restored;
    /// otherwise a fresh panel is created and SetupMain builds the page.
    /// </summary>
    private void SetupUIWidgets(GameObject parent)
    {
        if (contents != null)
        {
            if (anitop == null)
                SetupAniTop();
            return;
        }

        // An existing panel reference is dropped here, and UsedCardIDList is created only when
        // there was none. A re-setup therefore keeps the IDs marked earlier.
        if (panel != null)
            panel = null;
        else
            UsedCardIDList = new List<string>();

        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "ContingentPagePanel";
            panel.AddComponent<UIPanel>();

            panel.GetComponent<UIPanel>().depth = 5;
        }

        SetupMain();
    }
    #endregion

    #region //最上一块
    /// <summary>
    /// Builds the title bar on panel with two callbacks: OnBackClicked and GotoMainPage.
    /// </summary>
    void SetupAniTop()
    {
        if (anitop == null)
        {
            //鼠标返回键
            UIGeneralTopTitle aniTopTitle = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5000113), OnBackClicked, GotoMainPage);
            anitop = aniTopTitle.gameObject;
        }
    }

    /// <summary>
    /// Refuses to leave while slot 0 of the current group is empty, and also in IsOneByOne while
    /// slot 0 of Pvp.cardGroupId is empty. Otherwise it tweens the frame away over 0.2 s and
    /// schedules the page change 0.22 s later so the slide finishes first.
    /// </summary>
    void GotoMainPage()
    {
        if (GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][0] == string.Empty)
        {
            ShowNoMainGereralChoose();

            return;
        }

        if (Pvp.IsOneByOne && GameApp.Instance.SelfData.CardGroupList[Pvp.cardGroupId][0] == string.Empty)
        {
            ShowNoMainGereralChoose();
            return;
        }

        // The top-frame model is rebuilt elsewhere only when this flag is set, so the page models
        // are destroyed before leaving.
        if (Main.Instance.topFrame.bDestoryMainPageModel)
            modelload.DestoryModel();

        CourseManager.Instance.NextStepForSendMessage();

        // Leaving any of the three PvP modes this way clears Pvp.active, which also decides
        // whether AtlasBtn appears on the next build.
        if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsEscort) Pvp.active = false;

        //从物体位置移到最下面
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024, 0, 0));
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
        TweenPosition.Begin(Window_Left, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2 - 120, 0, 0));
        TweenPosition.Begin(Window_Right, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2 + 120, 0, 0));
        // Window_Down slides 300 units below its current spot, while the side windows move 120
        // units past the screen edges.
        TweenPosition.Begin(Window_Down, 0.2f, new Vector3(Window_Down.transform.localPosition.x, Window_Down.transform.localPosition.y - 300, Window_Down.transform.localPosition.z));
        Window_Top.SetActive(false);

        Invoke("LeaveToMainPage", 0.22f);


    }

    /// <summary>
    /// Clears the page stack down to index 0 before pushing MainPage, so this page is not left
    /// underneath.
    /// </summary>
    void LeaveToMainPage()
    {
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }
    #endregion

    #region //Main
    /// <summary>
    /// Order matters here: contents, the title bar and ModelLoad come first, then the prefab behind
    /// widgetCollector. Every widget accessor below depends on that prefab. Public because
    /// OnAnimationFinish_1 calls it again to rebuild after FakeHiding.
    /// </summary>
    public void SetupMain()
    {
        contents = NGUITools.AddChild(panel);
        contents.name = "ContingentPagePanelContents";
        contents.transform.localPosition = new Vector3();

        SetupAniTop();
        //载入模型
        if (modelload == null)
            AddModelLoad();

        InfoObj = new List<GameObject>();
        LabelObj = new List<UILabel>();
        martialList = new List<GameObject>();
        UIButtonList = new List<GameObject>();
        // From here on the collects slots exist; any accessor used before this line would find no
        // widgetCollector.
        widgetCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/ContingentPageContent") as GameObject).GetComponent<WidgetsCollector>();
        widgetCollector.transform.localPosition = Vector3.zero;
        //设置战力
        if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsEscort)
        {
            Combat.text = CommonData.Instance.TranslatedString(5000162) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.CurrentCardGroupID));
            // Only IsOneByOne records a starting power, which Hide later compares in its
            // power-update path.
            getPower = Pvp.IsOneByOne ? FightingFormula.CardGroupPower(Pvp.CurrentCardGroupID) : 0;
        }
        else
        {
            Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) +
                " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID));
            getPower = 0;
        }
        //头像羁绊
        FetterLabel.text = CommonData.Instance.TranslatedString(5120031);

        // Each side window starts 120 units past its screen edge and tweens to the edge over 0.2
        // s.
        Window_Left.transform.localPosition = new Vector3(-Main.Instance.GetGameeScreenSize().x / 2 - 120, 0, 0);
        TweenPosition.Begin(Window_Left, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 0, 0));
        Window_Right.transform.localPosition = new Vector3(Main.Instance.GetGameeScreenSize().x / 2 + 120, 0, 0);
        TweenPosition.Begin(Window_Right, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 0, 0));
        sortLabel.text = sortLabelID[sortType];

        //左侧
        SetupBtn(GroupInfoBtn, "GroupInfoBtn");
        SetupBtnTeam(GroupBtn_1, "GroupBtn_1");
        SetupBtnTeam(GroupBtn_2, "GroupBtn_2");
        SetupBtnTeam(GroupBtn_3, "GroupBtn_3");
        SetupBtnTeam(GroupBtn_4, "GroupBtn_4");
        SetupBtnTeam(GroupBtn_5, "GroupBtn_5");
        SetupBtn(SortBtn, "SortBtn", 5000957);
        SetupBtn(AutoBtn, "AutoBtn", 5000957);
        SetupBtn(AtlasBtn, "AtlasBtn", 5012019);
        // When the MilitarySaint entry is hidden (by the "MilitarySaintOff" flag or in escort),
        // AtlasBtn moves up to y 125. When it is shown, it takes y 125 and AtlasBtn drops to y 20.
        if (GameApp.Instance.SelfData.Flags.Contains("MilitarySaintOff") || Pvp.IsEscort)
        {
            MilitarySaintBtn.transform.parent.gameObject.SetActive(false);

            AtlasBtn.transform.localPosition = new Vector3(AtlasBtn.transform.localPosition.x, 125, AtlasBtn.transform.localPosition.z);
        }
        else
        {
            MilitarySaintBtn.transform.parent.gameObject.SetActive(true);
            SetupBtn(MilitarySaintBtn, "MilitarySaintBtn", 5012001);

            MilitarySaintBtn.transform.parent.gameObject.transform.localPosition = new Vector3(MilitarySaintBtn.transform.parent.gameObject.transform.localPosition.x, 125, MilitarySaintBtn.transform.parent.gameObject.transform.localPosition.z);

            AtlasBtn.transform.localPosition = new Vector3(AtlasBtn.transform.localPosition.x, 20, AtlasBtn.transform.localPosition.z);
        }

        if (!Pvp.active)
        {
            AtlasBtn.SetActive(true);
        }
        else
        {
            AtlasBtn.SetActive(false);
        }
        //中间
        CheckSainLevel();

        SetupBtn(LevelSortBtn, "LevelSortBtn", 5000178);
        SetupBtn(StarSortBtn, "StarSortBtn", 5000961);
        SetupBtn(ClassSortBtn, "ClassSortBtn", 5000960);
        SetupBtn(ForceSortBtn, "ForceSortBtn", 5000958);
        SetupBtn(TypeSortBtn, "TypeSortBtn", 5000962);
        SetupBtn(LevelSortBtn, "LevelSortBtn", 5000178);
        SetupBtn(StarSortBtn, "StarSortBtn", 5000961);
        SetupBtn(ClassSortBtn, "ClassSortBtn", 5000960);
        SetupBtn(ForceSortBtn, "ForceSortBtn", 5000958);
        SetupBtn(TypeSortBtn, "TypeSortBtn", 5000962);

        //右侧
        SetupBtn(AutoCombat, "AutoCombat", 5000958);
        SetupBtn(AutoSpeed, "AutoSpeed", 5030014);
        SetupBtn(AutoPower, "AutoPower", 5030013);
        SetupBtn(AutoDefense, "AutoDefense", 5030012);
        SetupBtn(AutoWeapon, "AutoWeapon", 5030016);
        SetupBtn(FinishBtn, "FinishBtn", 5030016);

        InfoObj.Add(InfoScreen_Main);
        InfoObj.Add(InfoScreen_Snd);
        InfoObj.Add(InfoScreen_Trd);
        LabelObj.Add(MainInfo);
        LabelObj.Add(SndInfo);
        LabelObj.Add(TrdInfo);

        // The label inside AutoBtn is kept public and set from TypeID[0].
        AutoGroupLabel = AutoBtn.GetComponentInChildren<UILabel>();
        int number = int.Parse(GroupTeamID[CurrentGroup].ToString());
        AutoGroupLabel.text = CommonData.Instance.TranslatedString(TypeID[0]);

        UIButtonList.Add(GroupBtn_1);
        UIButtonList.Add(GroupBtn_2);
        UIButtonList.Add(GroupBtn_3);
        UIButtonList.Add(GroupBtn_4);
        UIButtonList.Add(GroupBtn_5);

        // Marks the active tab by disabling its button; UIButtonList must be filled first, and
        // CurrentGroup must be 0 to 4.
        StartTeamSprite(CurrentGroup);

        // Tab unlock rules: group 2 needs level 30 or VIP 2, group 3 needs level 50 or VIP 4,
        // group 4 needs VIP 6 and group 5 needs VIP 8. Unlocking hides the tab's child UITexture
        // and sets the matching isOpenGroup flag.
        if (GameApp.Instance.SelfData.Level >= 30 || GameApp.Instance.SelfData.vipLevel >= 2)
        {
            GroupBtn_2.GetComponentInChildren<UITexture>().enabled = false;
            isOpenGroup_2 = true;
        }
        if (GameApp.Instance.SelfData.Level >= 50 || GameApp.Instance.SelfData.vipLevel >= 4)
        {
            GroupBtn_3.GetComponentInChildren<UITexture>().enabled = false;
            isOpenGroup_3 = true;
        }
        if (GameApp.Instance.SelfData.vipLevel >= 6)
        {
            GroupBtn_4.GetComponentInChildren<UITexture>().enabled = false;
            isOpenGroup_4 = true;
        }
        if (GameApp.Instance.SelfData.vipLevel >= 8)
        {
            GroupBtn_5.GetComponentInChildren<UITexture>().enabled = false;
            isOpenGroup_5 = true;
        }

        // Builds the card strip; it needs martialList and the other lists created above.
        SetupScrollPanel();

        //创建箭头
        CourseArrow();

        // The PvP modes work on one fixed group, so all five group tabs are hidden.
        if (Pvp.IsMoneyMoney || Pvp.IsOneByOne || Pvp.IsEscort)
        {
            GroupBtn_1.SetActive(false);
            GroupBtn_2.SetActive(false);
            GroupBtn_3.SetActive(false);
            GroupBtn_4.SetActive(false);
            GroupBtn_5.SetActive(false);
        }

        // FinishBtn exists only in escort mode, where its click runs OnFinishBtnClick once.
        if (Pvp.IsEscort)
        {
            FinishBtn.SetActive(true);
            FinishBtnLabel.text = CommonData.Instance.TranslatedString(5000327);
        }
        else
        {
            FinishBtn.SetActive(false);
        }

        OnTest.SetActive(false);

        // The ShareSnapshot button is hidden only when the "IOSShareSnapShot" flag is present;
        // otherwise it gets this page and its ModelLoad.
        if (!GameApp.Instance.SelfData.Flags.Contains("IOSShareSnapShot"))
        {
            OnTest.SetActive(true);

            OnTest.GetComponent<ShareSnapshot>().modelload = modelload;
            OnTest.GetComponent<ShareSnapshot>().contingentPage = this.GetComponent<ContingentPage>();

            OnTest.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5066427);
        }

        widgetCollector.gameObject.layer = LayerMask.NameToLayer("PCName");

        // Passing true includes inactive children, so objects activated later also render on the
        // PCName layer.
        foreach (Transform trans in widgetCollector.gameObject.GetComponentsInChildren<Transform>(true))
        {
            trans.gameObject.layer = widgetCollector.gameObject.layer;
        }

        #region 阵容人物数量小于3的提示

        NoModelTipLabel.text = CommonData.Instance.TranslatedString(5040055);
        // Sizes the tip background to the label plus 20 units of padding, so a 180-wide label gets
        // a 200-wide sprite.
        NoModelTipSprite.width = NoModelTipLabel.width + 20;

        NoModelTipObj.SetActive(false);

        ShowNoModelTip();
        #endregion

        // Deferred by one frame, then PhotoCombat is switched to the Water layer and its two parts
        // are pinned to the top-right and top-left corners of the virtual screen.
        CDaemon.CallAfterOneFrame(delegate()
        {
            #region 暂存板等

            PhotoCombat.SetActive(true);
            PhotoCombat.GetComponentInChildren<BackPosition>().Show();
            PhotoCombat.layer = LayerMask.NameToLayer("Water");
            foreach (Transform trans in PhotoCombat.gameObject.GetComponentsInChildren<Transform>(true))
            {
                trans.gameObject.layer = PhotoCombat.layer;
            }
            PhotoCombatObj.transform.localPosition = new Vector3(Main.Instance.GetGameeScreenSize().x / 2, Main.Instance.GetGameeScreenSize().y / 2, 0);
            PhotoTextureObj.transform.localPosition = new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, Main.Instance.GetGameeScreenSize().y / 2, 0);
            PhotoTextureObj.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5066421);

            #endregion
        });
    }

    /// <summary>
    /// Sums CardMilitarySaintPower over every non-fragment strip card and compares the total with
    /// CompatExp of the player's current MilitarySaintTable row. The fire effect and check mark
    /// appear only when the total reaches it and the player has reached AllHeroOpenLevel.
    /// </summary>
    public void CheckSainLevel()
    {
        SaintLevel.text = CommonData.Instance.TranslatedString(5000214) + GameApp.Instance.SelfData.MilitarySaintLevel;

        int countPower = 0;
        List<Game.Card> cardList = GetGeneralList();

        for (int i = 0; i < cardList.Count; i++)
        {
            countPower += FightingFormula.CardMilitarySaintPower(cardList[i]);
        }

        if (countPower >= CommonData.Instance.MilitarySaintTable.Data[GameApp.Instance.SelfData.MilitarySaintLevel].CompatExp
            && GameApp.Instance.SelfData.Level >= CommonData.Instance.GameSettings.AllHeroOpenLevel)
        {
            OnFire.SetActive(true);
            SaintCheck.enabled = true;
        }
        else
        {
            OnFire.SetActive(false);
            SaintCheck.enabled = false;
        }

        // Below AllHeroOpenLevel the MilitarySaint button is tinted grey in all states and
        // SaintLock is shown; the click handler then shows a message instead of opening the
        // content.
        if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.AllHeroOpenLevel)
        {
            UIButton saintButton = MilitarySaintBtn.GetComponent<UIButton>();
            saintButton.defaultColor = Color.gray;
            saintButton.disabledColor = Color.gray;
            saintButton.hover = Color.gray;
            SaintLock.enabled = true;
        }
        else
        {
            MilitarySaintBtn.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>().color = Color.white;
            SaintLock.enabled = false;
        }
    }

    /// <summary>
    /// Only course special event 7 adds the arrow, under Window_Down at (-135, 280). The arrow is
    /// put on the Default layer rather than PCName.
    /// </summary>
    void CourseArrow()
    {
        if (CourseManager.Step != string.Empty)
        {
            if (CourseManager.Instance.stepData.m_specialEvent == 7)
            {
                arrow = NGUITools.AddChild(Window_Down, Resources.Load("UILocal/Prefabs/Arrow_Group") as GameObject);

                arrow.layer = LayerMask.NameToLayer("Default");

                foreach (Transform trans in arrow.GetComponentsInChildren<Transform>(true))
                {
                    trans.gameObject.layer = arrow.layer;
                }

                arrow.transform.localPosition = new Vector3(-135, 280, 0);
            }
        }
    }

    /// <summary>
    /// Collects the group IDs of the filled slots by dropping the last two digits of InfoID (123456
    /// becomes 123400). It then asks FriendSkillTable for the entries active for that set and
    /// rebuilds the fetter list. The old items are destroyed first, and the combat label is
    /// refreshed at the end.
    /// </summary>
    public void SetupFettersScrollPanel()
    {
        List<int> FriendSkillIds = new List<int>();
        for (int i = 0; i < 3; i++)
        {
            if (GameApp.Instance.SelfData.CardGroupDataList[Pvp.CurrentCardGroupID][i] != null)
            {
                int InfoId = GameApp.Instance.SelfData.CardGroupDataList[Pvp.CurrentCardGroupID][i].InfoID;
                FriendSkillIds.Add(InfoId / 100 * 100);
            }
        }

        // With no FetterItem template nothing is rebuilt, but the combat text below is still
        // updated.
        if (FetterItem != null)
        {
            if (FetterList != null)
            {
                for (int i = 0; i < FetterList.Count; i++)
                {
                    Destroy(FetterList[i]);
                }
            }
            List<FriendSkillTableEntry> FriendEntries = CommonData.Instance.FriendSkillTable.FindGroupIDAndActived(FriendSkillIds);

            // init returns one item per entry; each item gets drag-scroll support and shows its
            // entry.
            FetterList = FettersScrollPanel.GetComponent<ScrollPanel>().init(FriendEntries.Count, FetterItem, UIScrollView.Movement.Vertical, true, false);

            for (int i = 0; i < FriendEntries.Count; i++)
            {
                FetterList[i].AddComponent<UIDragScrollView>();
                FettersItem fetterItem = FetterList[i].AddComponent<FettersItem>();
                fetterItem.ShowFetterItem(FriendEntries[i]);
                fetterItem.parent = FettersScrollPanel;


            }
        }

        FriendSkillIds.Clear();
        FriendSkillIds = null;


        if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsEscort)
        {
            Combat.text = CommonData.Instance.TranslatedString(5000162) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.CurrentCardGroupID));

        }

        else
        {
            Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID));
        }


    }

    /// <summary>
    /// The clip region spans the virtual screen width minus 150 (minus 310 in escort, which also
    /// shifts the panel to x -5) and is 145 high. A 1280-wide screen gives a 1130-wide strip.
    /// </summary>
    void SetupScrollPanel()
    {
        martialScrollPanel.transform.localPosition = new Vector3(75, 75, 0);
        ScrollPanel scrollPanel = martialScrollPanel.GetComponent<ScrollPanel>();
        scrollPanel.Panel.baseClipRegion = new Vector4(0, 0, GetGameeScreenSize().x - 150, 145);
        if (Pvp.IsEscort)
        {
            martialScrollPanel.transform.localPosition = new Vector3(-5, 75, 0);
            scrollPanel.Panel.baseClipRegion = new Vector4(0, 0, GetGameeScreenSize().x - 310, 145);
        }
        ShowMartial();
    }

    void LastCardClicked()
    {
        if (CourseManager.Step == string.Empty)
            martialScrollPanel.GetComponent<ScrollPanel>().ScrollBar.GetComponent<UIScrollBar>().value = scrollBarValue;
    }

    /// <summary>
    /// Rebuilds the strip. It partitions the selector cards into general, summonable-fragment and
    /// fragment lists, sorts each one, concatenates them into CallList, and recreates the buttons.
    /// </summary>
    void ShowMartial()
    {
        List<Card> SurpassCardInAlbum = GetSurpassSelectorList();

        // Runs once per build: records each card's first list position in CardSortFragment and
        // groups cards by surpass MaxTimes, with fragments resolved to their target card's ID.
        if (!LoadCardObj)
        {
            LoadCardObj = true;

            int sortorder = 0;
            for (int j = 0; j < SurpassCardInAlbum.Count; j++)
            {
                Card card = SurpassCardInAlbum[j];

                if (CardSortFragment.ContainsKey(card.InfoID) == false)
                    CardSortFragment[card.InfoID] = sortorder;

                sortorder++;

                int id = 0;
                if (card.Info.Type == CardType.Fragment)
                    id = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.InfoID), false).InfoID;
                else
                    id = card.InfoID;

                if (!MartialOverview.ContainsKey(CommonData.Instance.SurpassDataTable.GetSurpassData(id).MaxTimes))
                {
                    MartialOverview[CommonData.Instance.SurpassDataTable.GetSurpassData(id).MaxTimes] = new List<Card>();
                }
                MartialOverview[CommonData.Instance.SurpassDataTable.GetSurpassData(id).MaxTimes].Add(card);
            }
        }

        if (CharacterSetList != null)
        {
            CharacterSetList.Clear();
            CharacterSetList = null;
        }


        AllGeneralList = new List<Card>();
        GeneralList = new List<Card>();
        CallList = new List<Card>();
        FragmentList = new List<Card>();

        for (int i = 0; i < SurpassCardInAlbum.Count; i++)
        {
            Card card = SurpassCardInAlbum[i];
            if (card.Info.Type != CardType.Fragment)
            {
                GeneralList.Add(card);
                AllGeneralList.Add(card);
            }
            else
            {
                // A fragment goes to CallList when the owned count reaches SummonFragment of its
                // target card's star. If that returns 30, holding 30 puts it in CallList and
                // holding 29 puts it in FragmentList.
                int totalRequireCount = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.Info.ID), false).Star);
                int curSelfCount = GameApp.Instance.SelfData.fragment[card.InfoID];
                if (curSelfCount >= totalRequireCount)
                {
                    CallList.Add(card);
                }
                else
                {
                    FragmentList.Add(card);
                }
            }
        }


        //优先显示进化、进阶的卡片
        if (CourseManager.Step != string.Empty)
        {
            if (CourseManager.Instance.stepData.m_specialEvent == 22)
            {
                ChooseRankUpCard(GeneralList);
                CanRankUpCards.Sort((x, y) => PriceWithRankUp(x, y));

                ChooseSurpassCard(GeneralList);
                CanSurpassCards.Sort((x, y) => PriceWithSurpass(x, y));
            }
            else
            {
                ChooseSurpassCard(GeneralList);
                CanSurpassCards.Sort((x, y) => PriceWithSurpass(x, y));

                ChooseRankUpCard(GeneralList);
                CanRankUpCards.Sort((x, y) => PriceWithRankUp(x, y));
            }
        }

        // Summonable fragments are ordered by ascending star.
        CallList.Sort((x, y) => PriceWithCall(x, y));

        if (sortType == 0)
        {
            AllGeneralList.Sort((x, y) => LevelGeneralSort(x, y));
        }
        else if (sortType == 1)
        {
            AllGeneralList.Sort((x, y) => StarGeneralSort(x, y));
        }
        else if (sortType == 2)
        {
            AllGeneralList.Sort((x, y) => QualityGeneralSort(x, y));
        }
        else if (sortType == 3)
        {
            AllGeneralList.Sort((x, y) => ForceGeneralSort(x, y));
        }
        else if (sortType == 4)
        {
            AllGeneralList.Sort((x, y) => TypeGeneralSort(x, y));
        }

        // Fragments are ordered by how close they are to summoning; see Fragmant.
        FragmentList.Sort((x, y) => Fragmant(x, y));

        if (CourseManager.Step != string.Empty)
        {
            // Course order is summonable fragments, rank-up cards, surpass cards, remaining
            // generals, then other fragments. The lists are disjoint, so the total equals the
            // selector count the buttons use.
            CallList.AddRange(CanRankUpCards);
            CallList.AddRange(CanSurpassCards);
            CallList.AddRange(AllGeneralList);
            CallList.AddRange(FragmentList);

            // Event 22 moves the first surpass card to the front, and event 21 moves the first
            // rank-up card to the front.
            if (CourseManager.Instance.stepData.m_specialEvent == 22)
            {
                if (CanSurpassCards != null && CanSurpassCards.Count > 0)
                {
                    CallList.Remove(CanSurpassCards[0]);
                    CallList.Insert(0, CanSurpassCards[0]);
                }
                else if (CanSurpassCards != null && CanSurpassCards.Count > 0)
                {
                    CallList.Remove(CanSurpassCards[0]);
                    CallList.Insert(1, CanSurpassCards[0]);
                }
            }
            if (CourseManager.Instance.stepData.m_specialEvent == 21)
            {
                if (CanRankUpCards != null && CanRankUpCards.Count > 0)
                {
                    CallList.Remove(CanRankUpCards[0]);
                    CallList.Insert(0, CanRankUpCards[0]);
                }
                else if (CanRankUpCards != null && CanRankUpCards.Count > 0)
                {
                    CallList.Remove(CanRankUpCards[0]);
                    CallList.Insert(1, CanRankUpCards[0]);
                }

            }

            // Event 23 moves GeneralList[0], the first general in album order before sorting, to
            // the front.
            if (CourseManager.Instance.stepData.m_specialEvent == 23)
            {
                CallList.Remove(GeneralList[0]);
                CallList.Insert(0, GeneralList[0]);
            }
        }
        else
        {

            if (Main.Instance.CurrentLevel != null && CommonData.Instance.LevelSetTable.Data.ContainsKey(Main.Instance.CurrentLevel.Info.m_ID))
            {
                CharacterSetList = new List<Card>();
                // Runs backwards so removing from AllGeneralList does not shift indices still to
                // be visited. Matches are counted across every rule row and every allowed
                // LevelType value, using the card's CharacterSetTable row (InfoID / 100) at each
                // rule's column. A card qualifies when the count reaches the number of rule rows;
                // with two rows, one match in each gives 2 and qualifies.
                for (int i = AllGeneralList.Count - 1; i >= 0; i--)
                {
                    int epCount = 0;
                    for (int n = 0; n < CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID].Count; n++)
                    {
                        for (int h = 0; h < CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID][n].LevelType.Count; h++)
                        {
                            if (CommonData.Instance.CharacterSetTable.Data[AllGeneralList[i].InfoID / 100].CharacterType[CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID][n].m_ColumnNumber] == CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID][n].LevelType[h])
                            {
                                epCount += 1;
                            }
                        }
                    }

                    if (CommonData.Instance.LevelSetTable.Data.ContainsKey(Main.Instance.CurrentLevel.Info.m_ID) && epCount >= CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID].Count)
                    {
                        CharacterSetList.Add(AllGeneralList[i]);
                        AllGeneralList.Remove(AllGeneralList[i]);
                    }
                }
                // Qualifying cards are listed before all other generals, and each card appears
                // only once because it was removed from AllGeneralList.
                CallList.AddRange(CharacterSetList);
            }

            CallList.AddRange(AllGeneralList);
            CallList.AddRange(FragmentList);
            // An existing but empty CharacterSetList sets LevelSetCount false and hooks OnDeletBtn
            // to show a tip. A null or non-empty list sets it true.
            if (CharacterSetList != null && CharacterSetList.Count <= 0)
            {
                modelload.LevelSetCount = false;
                modelload.OnDeletInfo = OnDeletBtn;
            }
            else
            {
                modelload.LevelSetCount = true;
            }
        }

        if (CourseManager.Step != string.Empty)
        {
            if (CourseManager.Instance.stepData.m_specialEvent == 7
                || CourseManager.Instance.stepData.m_specialEvent == 8
                || CourseManager.Instance.stepData.m_specialEvent == 9)
            {
                widgetCollector.gameObject.GetComponent<TeamRoleSelector>().CourseTargetEnable(true, CourseManager.Instance.stepData.m_specialEvent);
            }
        }

        // Old buttons are destroyed before backpackinit creates one button per selector card and
        // calls InputData for each index.
        if (martialList.Count > 0)
        {
            for (int i = 0; i < martialList.Count; i++)
            {
                Destroy(martialList[i]);
            }
            martialList.Clear();
        }

        martialScrollPanel.GetComponent<ScrollPanel>().ScrollBar.GetComponent<UIScrollBar>().value = 0f;
        martialList = martialScrollPanel.GetComponent<ScrollPanel>().backpackinit(GetSurpassSelectorList().Count, CardButton, UIScrollView.Movement.Horizontal, UIWidget.Pivot.Left, true, InputData);
        // Offsets the clip by half the panel width minus 70 and by -15 vertically; a 1130-wide
        // panel gives an x offset of 495.
        martialScrollPanel.GetComponent<ScrollPanel>().ObjParent.GetComponent<UIPanel>().clipOffset = new Vector2(martialScrollPanel.GetComponent<ScrollPanel>().ObjParent.GetComponent<UIPanel>().width / 2 - 70, -15f);
    }

    /// <summary>
    /// Called by ScrollPanel for each new button. It pairs the button with CallList[index], adds
    /// drag-scroll support outside course steps, and sets up dragging into the team.
    /// </summary>
    private void InputData(int index)
    {
        if (martialList != null && martialList[index] != null)
        {
            // During a course step the drag-scroll component is removed, and outside a step it is
            // added back only if missing.
            if (CourseManager.Step != string.Empty && martialList[index].GetComponent<UIDragScrollView>() != null)//移除按钮滤板，新手引到链接完必须注销掉
            {
                Destroy(martialList[index].GetComponent<UIDragScrollView>());
            }

            if (martialList[index].GetComponent<UIDragScrollView>() == null && CourseManager.Step == string.Empty)//按钮滤板
            {
                martialList[index].AddComponent<UIDragScrollView>();
            }

            // Fragments can't be dragged into the team, so any DragRoleBtn is removed; generals
            // reuse or add one.
            if (CallList[index].Info.Type == CardType.Fragment)
            {
                if (martialList[index].GetComponent<DragRoleBtn>() != null)
                {
                    Destroy(martialList[index].GetComponent<DragRoleBtn>());
                }
            }
            else
            {
                roleBtn = martialList[index].GetComponent<DragRoleBtn>();
                if (roleBtn == null)
                {
                    roleBtn = martialList[index].AddComponent<DragRoleBtn>();
                }

                // Course steps other than events 7, 8 and 9 remove the drag component from
                // generals.
                if (CourseManager.Step != string.Empty && CourseManager.Instance.stepData.m_specialEvent != 7
                    && CourseManager.Instance.stepData.m_specialEvent != 8
                    && CourseManager.Instance.stepData.m_specialEvent != 9)
                {
                    if (martialList[index].GetComponent<DragRoleBtn>() != null) //新手引到链接完必须注销掉
                    {
                        Destroy(martialList[index].GetComponent<DragRoleBtn>());
                    }
                }

                // roleBtn holds this button's own drag component, which may have just been
                // destroyed above.
                roleBtn.groupCardButton = martialList[index].GetComponent<GroupCardButton>();
                // cardData must be CallList[index] so the dropped card matches the button that
                // shows it.
                roleBtn.cardData = CallList[index];
                roleBtn.teamRoleSelector = widgetCollector.gameObject.GetComponent<TeamRoleSelector>();
                roleBtn.restriction = UIDragDropItem.Restriction.Vertical;
                roleBtn.cloneOnDrag = true;
            }
            // Buttons are drawn at 90% scale and linked back to this page's panel, widget root and
            // component.
            martialList[index].transform.localScale = Vector3.one * 0.9f;
            martialList[index].GetComponent<GroupCardButton>().Panel = panel;
            martialList[index].GetComponent<GroupCardButton>().Parent = widgetCollector.gameObject;
            martialList[index].GetComponent<GroupCardButton>().contingentPage = this.gameObject.GetComponent<ContingentPage>();

            martialList[index].GetComponent<GroupCardButton>().ShowCardData(CallList[index]);

            // In escort mode a button whose card ID is in UsedCardIDList shows the mask and a
            // centre label, and its drag is disabled; the search stops at the first match.
            if (Pvp.IsEscort)
            {
                for (int i = 0; i < UsedCardIDList.Count; i++)
                {
                    if (martialList[index].GetComponent<GroupCardButton>().showCard.ID == UsedCardIDList[i])
                    {
                        martialList[index].GetComponent<GroupCardButton>().CardButton.GetComponent<CardButton>().centerInfo.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5067048);
                        martialList[index].GetComponent<GroupCardButton>().CardButton.GetComponent<CardButton>().MaskObject.SetActive(true);
                        if(martialList[index].GetComponent<DragRoleBtn>() != null )
                            martialList[index].GetComponent<DragRoleBtn>().enabled = false;
                        break;
                    }
                }
            }

            // Each button gets a course hook named "martial_{index}", such as "martial_0" for the
            // first, plus a click sound.
            MainUIGeneral.AddCourseButton(martialList[index], "ContingentPage", string.Format("martial_{0}", index));
            MainUIGeneral.AddUIButtonSoundPlayer(martialList[index], MainUIGeneral.SoundSgear);
        }
    }

    /// <summary>
    /// The tip shows only when all three slots of Pvp.CurrentCardGroupID are empty strings; one
    /// filled slot hides it.
    /// </summary>
    public void ShowNoModelTip()
    {
        if (
            GameApp.Instance.SelfData.CardGroupList[Pvp.CurrentCardGroupID][0] == string.Empty
            &&
            GameApp.Instance.SelfData.CardGroupList[Pvp.CurrentCardGroupID][1] == string.Empty
            &&
            GameApp.Instance.SelfData.CardGroupList[Pvp.CurrentCardGroupID][2] == string.Empty
            )
        {
            NoModelTipObj.SetActive(true);
        }
        else
        {
            NoModelTipObj.SetActive(false);
        }
    }

    /// <summary>
    /// Hooked into ModelLoad.OnDeletInfo when the level-set list is empty; it replaces any open tip
    /// with a new one.
    /// </summary>
    void OnDeletBtn()
    {
        DestoryTipImmediately();
        SetupTeamGroupTip(CommonData.Instance.TranslatedString(5066435));
    }

    /// <summary>
    /// Returns every card in cardList whose InfoID equals id exactly; an empty list means none is
    /// owned.
    /// </summary>
    List<Card> GetMatrialListInBag(List<Card> cardList, int id)
    {
        List<Card> matrilaInBag = new List<Card>();
        for (int i = 0; i < cardList.Count; i++)
        {
            if (cardList[i].InfoID == id)
            {
                matrilaInBag.Add(cardList[i]);
            }
        }
        return matrilaInBag;
    }

    /// <summary>
    /// Builds an unowned card for a material ID: level 1, every skill level 1, and ID "-1" so it
    /// can't match a real album card.
    /// </summary>
    Card GenerateDefaultCard(int cardID)
    {
        Card card = new Card();
        card.Info = CommonData.Instance.FindCardInfo(cardID);
        card.Level = 1;
        for (int i = 0; i < card.SkillLevelList.Length; ++i)
        {
            card.SkillLevelList[i] = 1;
        }
        card.ID = "-1";
        return card;
    }

    /// <summary>
    /// Builds one card per nonzero material ID, preferring owned cards from materialInBag and
    /// falling back to GenerateDefaultCard. It works on copied lists so the caller's dictionary is
    /// unchanged.
    /// </summary>
    List<Card> GenerateMaterialList(RankupData rankUpData, Dictionary<int, List<Card>> materialInBag)
    {
        List<Card> cardList = new List<Card>();
        Dictionary<int, List<Card>> tmpMaterialInBag = new Dictionary<int, List<Card>>();
        foreach (int key in materialInBag.Keys)
        {
            List<Card> newCardList = new List<Card>();
            newCardList.AddRange(materialInBag[key]);
            tmpMaterialInBag.Add(key, newCardList);
        }
        for (int i = 0; i < rankUpData.Materials.Count; ++i)
        {
            if (rankUpData.Materials[i] != 0)
            {
                Card card = GenerateDefaultCard(rankUpData.Materials[i]);
                if (tmpMaterialInBag.ContainsKey(rankUpData.Materials[i]))
                {
                    List<Card> list = tmpMaterialInBag[rankUpData.Materials[i]];
                    // Owned cards are used in the order the caller sorted them, and each is
                    // removed so a repeated material ID takes the next one. For materials [A, A,
                    // 0, B] with one A owned, the result is the owned A, a default A and a default
                    // B.
                    if (list.Count > 0)
                    {
                        card = list[0];
                        list.Remove(card);
                    }
                }

                cardList.Add(card);
            }
        }
        return cardList;
    }

    /// <summary>
    /// A card qualifies when its first RankupData exists and, for each generated material, the
    /// Amount of the first album card with that InfoID reaches rankupData.Amount[i]. A missing
    /// album card counts as 0 and fails any positive requirement.
    /// </summary>
    void ChooseRankUpCard(List<Card> CardList)
    {
        CanRankUpCards = new List<Card>();

        foreach (var item in CardList)
        {
            bool canRankUp = true;

            RankupData rankupData = CommonData.Instance.RankupDataTable.GetFirstRankupData(item.InfoID);

            //进阶材料
            Dictionary<int, List<Card>> materialInBag = new Dictionary<int, List<Card>>();
            if (rankupData != null)
            {
                List<Card> HaveCards = GameApp.Instance.SelfData.CardAlbum.Values.ToList<Card>();

                for (int i = 0; i < rankupData.Materials.Count; ++i)
                {
                    if (!materialInBag.ContainsKey(rankupData.Materials[i]))
                    {
                        // Owned copies of each material ID are collected once, sorted by level and
                        // then reversed.
                        List<Card> matrialInBag = GetMatrialListInBag(HaveCards, rankupData.Materials[i]);
                        CardSorting.SortCards(matrialInBag, SortType.LV);
                        matrialInBag.Reverse();
                        materialInBag.Add(rankupData.Materials[i], matrialInBag);
                    }
                }

                List<Card> CardInMaterialPN = GenerateMaterialList(rankupData, materialInBag);

                for (int i = 0; i < CardInMaterialPN.Count; ++i)
                {
                    int count = 0;
                    Card cd = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(X => X.InfoID == CardInMaterialPN[i].InfoID);
                    if (cd != null)
                    {
                        count = cd.Amount;
                    }
                    if (count < rankupData.Amount[i])
                    {
                        canRankUp = false;
                        break;
                    }
                }
            }
            else
            {
                canRankUp = false;
            }

            if (canRankUp)
            {
                // A qualifying card leaves AllGeneralList so the general block doesn't list it
                // again.
                if (AllGeneralList.Contains(item))
                {
                    AllGeneralList.Remove(item);
                }

                if (CourseManager.Step != string.Empty)
                {
                    if (CourseManager.Instance.stepData.m_specialEvent != 22)
                    {
                        if (CanSurpassCards.Contains(item))
                        {
                            CanSurpassCards.Remove(item);
                        }
                    }
                }
                else
                {
                    if (CanSurpassCards.Contains(item))
                    {
                        CanSurpassCards.Remove(item);
                    }
                }

                CanRankUpCards.Add(item);


            }

        }
    }

    /// <summary>
    /// A card qualifies when the fragments owned for its surpass FragmentID reach
    /// SurpassFragment(star + 1). A 3-star card needs SurpassFragment(4).
    /// </summary>
    void ChooseSurpassCard(List<Card> CardList)
    {
        CanSurpassCards = new List<Card>();

        foreach (var item in CardList)
        {
            int count = CommonData.Instance.GameSettings.SurpassFragment(item.Star + 1);

            int have = GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(item.Info.ID).FragmentID];
            if (have >= count)
            {
                if (AllGeneralList.Contains(item))
                {
                    AllGeneralList.Remove(item);
                }

                if (CourseManager.Step != string.Empty)
                {
                    if (CourseManager.Instance.stepData.m_specialEvent == 22)
                    {
                        if (CanRankUpCards.Contains(item))
                        {
                            CanRankUpCards.Remove(item);
                        }
                    }
                }


                CanSurpassCards.Add(item);
            }
        }
    }

    /// <summary>
    /// Ascending star; a 2-star card sorts before a 4-star one.
    /// </summary>
    int PriceWithCall(Card x, Card y)
    {
        return x.Star - y.Star;
    }
    /// <summary>
    /// The +1 on both sides cancels, so this is also ascending star.
    /// </summary>
    int PriceWithSurpass(Card x, Card y)
    {
        return (x.Star + 1) - (y.Star + 1);
    }
    /// <summary>
    /// Ascending m_Charge of each card's first rank-up data; a card with no such data can't be
    /// compared.
    /// </summary>
    int PriceWithRankUp(Card x, Card y)
    {
       return CommonData.Instance.RankupDataTable.GetFirstRankupData(x.InfoID).m_Charge - CommonData.Instance.RankupDataTable.GetFirstRankupData(y.InfoID).m_Charge;
    }

    /// <summary>
    /// Rebuilds the GeneralList field from the selector cards without fragments and sorts it by
    /// sortType. It overwrites the list ShowMartial built, so callers see the current sort.
    /// </summary>
    public List<Card> GetGeneralList()
    {
        GeneralList = new List<Card>();
        List<Card> SurpassCardInAlbum = GetSurpassSelectorList();
        for (int i = 0; i < SurpassCardInAlbum.Count; i++)
        {
            Card card = SurpassCardInAlbum[i];
            if (card.Info.Type != CardType.Fragment)
            {
                GeneralList.Add(card);
            }
        }

        if (sortType == 0)
        {
            GeneralList.Sort((x, y) => LevelGeneralSort(x, y));
        }
        else if (sortType == 1)
        {
            GeneralList.Sort((x, y) => StarGeneralSort(x, y));
        }
        else if (sortType == 2)
        {
            GeneralList.Sort((x, y) => QualityGeneralSort(x, y));
        }
        else if (sortType == 3)
        {
            GeneralList.Sort((x, y) => ForceGeneralSort(x, y));
        }

        else if (sortType == 4)
        {
            GeneralList.Sort((x, y) => TypeGeneralSort(x, y));
        }
        return GeneralList;
    }

    int HaveGeneralSort(Card x, Card y)
    {
        if (x.Info.QualityValue != y.Info.QualityValue)
        {
            return y.Info.QualityValue - x.Info.QualityValue;
        }
        else if (x.Level != y.Level)
        {
            return y.Level - x.Level;
        }
        else if (x.Star != y.Star)
        {
            return y.Star - x.Star;
        }
        else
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
    }

    /// <summary>
    /// Descending level, then quality, then star. For example, level 40 sorts before level 30, and
    /// equal levels fall back to QualityValue.
    /// </summary>
    int LevelGeneralSort(Card x, Card y)
    {
        if (x.Level != y.Level)
        {
            return y.Level - x.Level;
        }
        else if (x.Info.QualityValue != y.Info.QualityValue)
        {
            return y.Info.QualityValue - x.Info.QualityValue;
        }
        else if (x.Star != y.Star)
        {
            return y.Star - x.Star;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Descending star, then quality, then level.
    /// </summary>
    int StarGeneralSort(Card x, Card y)
    {
        if (x.Star != y.Star)
        {
            return y.Star - x.Star;
        }
        else if (x.Info.QualityValue != y.Info.QualityValue)
        {
            return y.Info.QualityValue - x.Info.QualityValue;
        }
        else if (x.Level != y.Level)
        {
            return y.Level - x.Level;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Descending QualityValue, then star, then level.
    /// </summary>
    int QualityGeneralSort(Card x, Card y)
    {
        if (x.Info.QualityValue != y.Info.QualityValue)
        {
            return y.Info.QualityValue - x.Info.QualityValue;
        }
        else if (x.Star != y.Star)
        {
            return y.Star - x.Star;
        }
        else if (x.Level != y.Level)
        {
            return y.Level - x.Level;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Power is computed on every comparison with CardPower(card, 1). Higher power sorts first,
    /// with ties broken by quality, star and level.
    /// </summary>
    int ForceGeneralSort(Card x, Card y)
    {
        int ForceX = FightingFormula.CardPower(x, 1);
        int ForceY = FightingFormula.CardPower(y, 1);

        if (ForceX != ForceY)
        {
            return ForceY - ForceX;
        }
        else if (x.Info.QualityValue != y.Info.QualityValue)
        {
            return y.Info.QualityValue - x.Info.QualityValue;
        }
        else if (x.Star != y.Star)
        {
            return y.Star - x.Star;
        }
        else if (x.Level != y.Level)
        {
            return y.Level - x.Level;
        }
        else
        {
            return 0;
        }
    }
    /// <summary>
    /// Higher Camp values come first, so camp 3 sorts before camp 1. Within a camp, a higher
    /// CardSortFragment position comes first. Both InfoIDs must already be in CardSortFragment.
    /// </summary>
    int TypeGeneralSort(Card x, Card y)
    {
        if (x.Info.Camp == y.Info.Camp)
        {
            if (CardSortFragment[x.InfoID] == CardSortFragment[y.InfoID])
            {
                return 0;
            }
            return CardSortFragment[y.InfoID] - CardSortFragment[x.InfoID];
        }
        else
        {
            return y.Info.Camp - x.Info.Camp;
        }
    }

    /// <summary>
    /// Ranks fragments by owned / required count, higher ratio first. For example, 10/20 = 0.5
    /// against 15/40 = 0.375 returns -1 and puts card1 first. Equal ratios fall back to ascending
    /// CardSortFragment position.
    /// </summary>
    int Fragmant(Card card1, Card card2)
    {
        int add1 = 0;
        int add2 = 0;
        int totalCount1 = CommonData.Instance.GameSettings.SummonFragment(
            MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card1.Info.ID), false).Star);
        int totalCount2 = CommonData.Instance.GameSettings.SummonFragment(
            MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card2.Info.ID), false).Star);
        int curSelfCount1 = GameApp.Instance.SelfData.fragment[card1.InfoID];
        int curSelfCount2 = GameApp.Instance.SelfData.fragment[card2.InfoID];
        float persent1 = 0;
        float persent2 = 0;

        persent1 = (float)curSelfCount1 / totalCount1;
        persent2 = (float)curSelfCount2 / totalCount2;

        if (persent2 > persent1)
        {
            add2 = 1;
        }
        else if (persent2 < persent1)
        {
            add1 = 1;
        }

        if (add2 - add1 == 0)
        {
            return CardSortFragment[card1.InfoID] - CardSortFragment[card2.InfoID];
        }
        else
        {
            return add2 - add1;
        }
    }

    /// <summary>
    /// Walks the summon info IDs and takes, for each, an owned card in the same hundred-block (e.g.
    /// 123456 for 123400), or else a default card built from the surpass FragmentID. A card is kept
    /// only if CollectionDataTable has the ID plus 13 (123413) with a nonzero Version_series.
    /// </summary>
    private List<Card> GetSurpassSelectorList()
    {
        List<Card> SelectorList = new List<Card>();
        List<Card> HaveCards = new List<Card>();
        HaveCards.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);

        ReadOnlyCollection<int> SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;

        for (int i = 0; i < SurpassCardList.Count; i++)
        {
            Card c = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(
               item => SurpassCardList[i] == item.InfoID / 100 * 100);

            c = c ?? MainUIGeneral.GenerateDefaultCard(
                        CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[i]).FragmentID, false);

            int cardId = SurpassCardList[i] + 13;
            if (CommonData.Instance.CollectionDataTable.CardIDList.Contains(cardId))
            {
                if (CommonData.Instance.CollectionDataTable.Data[cardId].Version_series == 0)
                    c = null;
            }
            else
                c = null;

            if (c != null)
            {
                // In escort with a formation limit, cards below CarAttackLimit(0) in level or
                // CarAttackLimit(1) in quality are dropped, and the limit tip text is set.
                if (Pvp.IsEscort && Pvp.HasFormationLimit)
                {
                    if (c.Level < GameSettings.Instance.CarAttackLimit(0) || c.Info.QualityValue < GameSettings.Instance.CarAttackLimit(1))
                    {
                        LimitTipLabel.text = CommonData.Instance.TranslatedString(5067201);

                        continue;
                    }
                }
                SelectorList.Add(c);
            }
        }

        return SelectorList;
    }

    #endregion
    #endregion

    #region //界面触发逻辑
    /// <summary>
    /// Escort mode skips the slot-0 check; other modes block leaving while slot 0 of
    /// Pvp.CurrentCardGroupID is empty. The frame tweens out, the models are destroyed, and
    /// LeavePage runs after 0.22 s.
    /// </summary>
    public void OnBackClicked()
    {
        if (!Pvp.IsEscort && GameApp.Instance.SelfData.CardGroupList[Pvp.CurrentCardGroupID][0] == string.Empty)
        {
            ShowNoMainGereralChoose();

            return;
        }

        CourseManager.Instance.NextStepForSendMessage();

        //从物体位置移到最下面
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024, 0, 0));
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
        // Moves the top frame object to x = half width - 905 and y = half height + 115; on a
        // 1280x640 virtual screen that is (-265, 435).
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + (Main.Instance.GetGameeScreenSize().x / 2 - 888) - 17, Main.Instance.GetGameeScreenSize().y / 2 + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2 + 120, 0));
        TweenPosition.Begin(Window_Left, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2 - 120, 0, 0));
        TweenPosition.Begin(Window_Right, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2 + 120, 0, 0));
        TweenPosition.Begin(Window_Down, 0.2f, new Vector3(Window_Down.transform.localPosition.x, Window_Down.transform.localPosition.y - 300, Window_Down.transform.localPosition.z));
        Window_Top.SetActive(false);

        modelload.DestoryModel();

        Invoke("LeavePage", 0.22f);
    }

    /// <summary>
    /// PvP modes pop back to the page that opened this one after FakeHiding. The normal mode clears
    /// the stack to MainPage, and isPopPage forces a single pop.
    /// </summary>
    void LeavePage()
    {
        if (string.Empty != CourseManager.Step)
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_27, true);

        if (!isPopPage)
        {
            if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsEscort)
            {
                FakeHiding();
                manager.PopPage();
            }
            else
            {
                manager.PopPagesTo(0);
                manager.PushPage("MainPage");
            }
        }
        else
            manager.PopPage();


        isPopPage = false;
    }

    void OnQAInfoBtn()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {

            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);

            GameObject PageQAObj = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            PageQAObj.GetComponent<PageQAInfo>().ShowInfo(507001, true);
            PageQAObj.transform.localPosition = Vector3.back * 600;

        }
    }
    #endregion

    #region //按钮处理集合

    /// <summary>
    /// Clears onClick first so a rebuild through SetupMain doesn't stack duplicate handlers. Only
    /// this overload adds the double-click preventer.
    /// </summary>
    void SetupBtn(GameObject button, string courseNumber)
    {
        UIButton btn = button.GetComponent<UIButton>();
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, OnBtnClicked);

        MainUIGeneral.AddCourseButton(button, "ContingentPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Sets the first child label to the translated ID when a label exists, then wires the shared
    /// click handler and a course hook.
    /// </summary>
    void SetupBtn(GameObject button, string courseNumber, int ID)
    {
        if (button.GetComponentInChildren<UILabel>() != null)
            button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(ID);

        UIButton btn = button.GetComponent<UIButton>();
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, OnBtnClicked);
        MainUIGeneral.AddCourseButton(button, "ContingentPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }

    /// <summary>
    /// Same wiring as SetupBtn without a label or double-click preventer; used for the five group
    /// tabs.
    /// </summary>
    void SetupBtnTeam(GameObject button, string courseNumber)
    {
        UIButton btn = button.GetComponent<UIButton>();
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, OnBtnClicked);
        MainUIGeneral.AddCourseButton(button, "ContingentPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }


    /// <summary>
    /// Runs after the last info panel's close tween: every slot with a model has its panel parked
    /// at y -500 with scale reset to 1.
    /// </summary>
    void ScaleFinish()
    {
        for (int i = 0; i < InfoObj.Count; i++)
        {
            if (modelload.modelList[i] != null)
            {
                InfoObj[i].transform.localPosition = new Vector3(InfoObj[i].transform.localPosition.x, -500, InfoObj[i].transform.localPosition.z);
                InfoObj[i].transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Shows a single-card display on the panel at z -49; the screen click calls
    /// OnAnimationFinish_1.
    /// </summary>
    public void SetupAnimation_1(Card surpass)
    {
        CardTextureDisplay.Properties p = new CardTextureDisplay.Properties();
        Card[] display = new Card[] { surpass };
        p.card = display;
        p.OnScreenClick = OnAnimationFinish_1;
        p.type = CardTextureDisplay.DisplayType.MultiGacha;
        CardTextureDisplay.Show(panel, new Vector3(0, 0, -49), p);
    }

    /// <summary>
    /// Restores the model camera and rebuilds the page content through SetupMain.
    /// </summary>
    private void OnAnimationFinish_1(UIPageAnimation page)
    {
        Main.Instance.topFrame.infomodelcamera.enabled = false;
        Main.Instance.topFrame.modelCamera.enabled = true;
        SetupMain();
    }

    /// <summary>
    /// Single handler for every button, dispatched on UIButton.current. IsClickBtn and BtnClickCD
    /// act as a cooldown. While the info panels are open, only GroupInfoBtn responds.
    /// </summary>
    void OnBtnClicked()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            GameObject uIButton = UIButton.current.gameObject;
            if (uIButton == GroupInfoBtn)//组员信息
            {
                for (int i = 0; i < InfoObj.Count; i++)
                {
                    if (modelload.modelList[i] != null)
                    {
                        if (!isInfoOpen)
                        {
                            // NGUI colour markup that prints a green " +N" after each base stat.
                            string t = " [00FA03]+{0}[-]";
                            string HPInfo = string.Empty;
                            string POWInfo = string.Empty;
                            string STRInfo = string.Empty;
                            string INTInfo = string.Empty;
                            int cardID = GameApp.Instance.SelfData.CardGroupDataList[Pvp.CurrentCardGroupID][i].InfoID;
                            int groupindex = Pvp.CurrentCardGroupID;
                            string adkill = string.Empty;

                            for (int j = 0; j < modelload.DeleteBtns.Count; j++)
                            {
                                modelload.DeleteBtns[j].SetActive(false);
                            }

                            // Friend skills of the slot's group ID (InfoID / 100 * 100) are listed
                            // in yellow when they appear among the entries active from the
                            // backpack.
                            List<FriendSkillTableEntry> friendSkill = CommonData.Instance.FriendSkillTable.FindGroupID(cardID / 100 * 100);
                            for (int f = 0; f < friendSkill.Count; f++)
                            {
                                if (CommonData.Instance.FriendSkillTable.FindGroupIDAndActivedFromBackpack().Contains(friendSkill[f]))
                                {
                                    adkill = adkill + "\n[FFFC00]" + CommonData.Instance.FriendSkillTipTable.Data[friendSkill[f].m_Tip].m_Tip + "[-]";
                                }
                            }

                            // Each bonus is the full GetCardPower stat (with team and saint level)
                            // minus the slot's base stat in CardsData. An Hp of 1500 against a
                            // base of 1200 prints " +300".
                            HPInfo = string.Format(t, FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardGroupDataList[groupindex][i], GameApp.Instance.SelfData.CardGroupDataList[groupindex], GameApp.Instance.SelfData.MilitarySaintLevel, true).Hp - modelload.CardsData[i].HealthPoint);
                            POWInfo = string.Format(t, FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardGroupDataList[groupindex][i], GameApp.Instance.SelfData.CardGroupDataList[groupindex], GameApp.Instance.SelfData.MilitarySaintLevel, true).Pow - modelload.CardsData[i].SKillPoint);
                            STRInfo = string.Format(t, FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardGroupDataList[groupindex][i], GameApp.Instance.SelfData.CardGroupDataList[groupindex], GameApp.Instance.SelfData.MilitarySaintLevel, true).Str - modelload.CardsData[i].AttackValue);
                            INTInfo = string.Format(t, FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardGroupDataList[groupindex][i], GameApp.Instance.SelfData.CardGroupDataList[groupindex], GameApp.Instance.SelfData.MilitarySaintLevel, true).Int - modelload.CardsData[i].IntPoint);

                            // Opening starts from zero scale at y 40 and grows to full size in 0.2
                            // s, with the scroll bar reset to the top.
                            InfoObj[i].transform.localScale = new Vector3();
                            InfoObj[i].transform.localPosition = new Vector3(InfoObj[i].transform.localPosition.x, 40, InfoObj[i].transform.localPosition.z);
                            TweenScale.Begin(InfoObj[i], 0.2f, Vector3.one);
                            LabelObj[i].text =
                                "\n" + string.Format(MainUIGeneral.FormatString(5000122), modelload.CardsData[i].HealthPoint) + HPInfo +
                                "\n" + string.Format(MainUIGeneral.FormatString(5000123), modelload.CardsData[i].SKillPoint) + POWInfo +
                                "\n" + string.Format(MainUIGeneral.FormatString(5000124), modelload.CardsData[i].AttackValue) + STRInfo +
                                "\n" + string.Format(MainUIGeneral.FormatString(5000125), modelload.CardsData[i].IntPoint) + INTInfo +
                                "\n\n" + CommonData.Instance.TranslatedString(5066064) + ":" + adkill;

                            TweenScale mTweenScale = InfoObj[i].GetComponent<TweenScale>();
                            mTweenScale.onFinished.Clear();

                            InfoObj[i].GetComponentInChildren<UIScrollBar>().value = 0f;
                        }
                        else
                        {
                            for (int j = 0; j < modelload.DeleteBtns.Count; j++)
                            {
                                modelload.DeleteBtns[j].SetActive(true);
                            }

                            // Closing shrinks each panel to zero; ScaleFinish is attached only to
                            // the last index's tween, so it runs once.
                            TweenScale.Begin(InfoObj[i], 0.2f, Vector3.zero);
                            TweenScale mTweenScale = InfoObj[i].GetComponent<TweenScale>();
                            mTweenScale.onFinished.Clear();
                            if (i == InfoObj.Count - 1)
                            {
                                EventDelegate.Add(mTweenScale.onFinished, ScaleFinish);
                            }
                        }
                    }
                }
                // The flag flips after the loop so every slot sees the same state.
                if (isInfoOpen)
                {
                    isInfoOpen = false;
                }
                else
                {
                    isInfoOpen = true;
                }
            }
            else
            {
                if (!isInfoOpen)
                {
                    // Atlas requires slot 0 filled (also in IsOneByOne for Pvp.cardGroupId). It
                    // saves the scroll position for LastCardClicked, then tears down before
                    // pushing AtlasPage2.
                    if (uIButton == AtlasBtn)
                    {

                        if (GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][0] == string.Empty)
                        {
                            ShowNoMainGereralChoose();

                            return;
                        }



                        if (Pvp.IsOneByOne && GameApp.Instance.SelfData.CardGroupList[Pvp.cardGroupId][0] == string.Empty)
                        {
                            ShowNoMainGereralChoose();

                            return;
                        }

                        scrollBarValue = martialScrollPanel.GetComponent<ScrollPanel>().ScrollBar.GetComponent<UIScrollBar>().value;
                        FakeHiding();
                        manager.PushPage("AtlasPage2");
                    }
                    else if (uIButton == GroupBtn_1) // 编成1
                    {
                        if (GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][0] == string.Empty)
                        {
                            ShowNoMainGereralChoose();

                            return;
                        }
                        Main.Instance.topFrame.bDestoryMainPageModel = true;
                        Game.PlayerData.Instance.CurrentGroupID = 0;
                        GameApp.Instance.SelfData.CurrentGroupID = 0;
                        CheckTeamSprite(0);
                        modelload.DestoryModel();
                        modelload.GroupCards();
                        Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) +
                            " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID));
                        int number = int.Parse(GroupTeamID[CurrentGroup].ToString());
                    }
                    else if (uIButton == GroupBtn_2) // 编成2
                    {
                        if (GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][0] == string.Empty)
                        {
                            ShowNoMainGereralChoose();

                            return;
                        }
                        Main.Instance.topFrame.bDestoryMainPageModel = true;
                        isDestory = true;
                        DestoryTipImmediately();
                        // A locked tab replaces any open tip with its own message and leaves the
                        // current group unchanged.
                        if (isOpenGroup_2)
                        {
                            Game.PlayerData.Instance.CurrentGroupID = 1;
                            GameApp.Instance.SelfData.CurrentGroupID = 1;
                            CheckTeamSprite(1);
                            modelload.DestoryModel();
                            modelload.GroupCards();
                            Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) +
                                " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID));
                        }
                        else
                        {
                            SetupTeamGroupTip(CommonData.Instance.TranslatedString(5040051));
                        }
                        int number = int.Parse(GroupTeamID[CurrentGroup].ToString());
                    }
                    else if (uIButton == GroupBtn_3) // 编成3
                    {
                        if (GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][0] == string.Empty)
                        {
                            ShowNoMainGereralChoose();

                            return;
                        }
                        Main.Instance.topFrame.bDestoryMainPageModel = true;
                        isDestory = true;
                        DestoryTipImmediately();
                        if (isOpenGroup_3)
                        {
                            Game.PlayerData.Instance.CurrentGroupID = 2;
                            GameApp.Instance.SelfData.CurrentGroupID = 2;
                            CheckTeamSprite(2);
                            modelload.DestoryModel();
                            modelload.GroupCards();
                            Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) +
                                " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID));
                        }
                        else
                        {
                            SetupTeamGroupTip(CommonData.Instance.TranslatedString(5040052));
                        }
                        int number = int.Parse(GroupTeamID[CurrentGroup].ToString());
                    }
                    else if (uIButton == GroupBtn_4) // 编成4
                    {
                        if (GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][0] == string.Empty)
                        {
                            ShowNoMainGereralChoose();

                            return;
                        }
                        Main.Instance.topFrame.bDestoryMainPageModel = true;
                        isDestory = true;
                        DestoryTipImmediately();
                        if (isOpenGroup_4)
                        {
                            Game.PlayerData.Instance.CurrentGroupID = 3;
                            GameApp.Instance.SelfData.CurrentGroupID = 3;
                            CheckTeamSprite(3);
                            modelload.DestoryModel();
                            modelload.GroupCards();
                            Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) +
                                " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID));
                        }
                        else
                        {
                            SetupTeamGroupTip(CommonData.Instance.TranslatedString(5040053));
                        }
                        int number = int.Parse(GroupTeamID[CurrentGroup].ToString());
                    }
                    else if (uIButton == GroupBtn_5) // 编成5
                    {
                        if (GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][0] == string.Empty)
                        {
                            ShowNoMainGereralChoose();

                            return;
                        }
                        Main.Instance.topFrame.bDestoryMainPageModel = true;
                        isDestory = true;
                        DestoryTipImmediately();
                        if (isOpenGroup_5)
                        {
                            Game.PlayerData.Instance.CurrentGroupID = 4;
                            GameApp.Instance.SelfData.CurrentGroupID = 4;
                            CheckTeamSprite(4);
                            modelload.DestoryModel();
                            modelload.GroupCards();
                            Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) +
                                " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID));
                        }
                        else
                        {
                            SetupTeamGroupTip(CommonData.Instance.TranslatedString(5040054));
                        }
                        int number = int.Parse(GroupTeamID[CurrentGroup].ToString());
                    }
                    else if (uIButton == SortBtn)
                    {
                        // Toggles the sort panel between y 0 and y -300.
                        if (!isExpansion)
                        {
                            isExpansion = true;
                            TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, 0, RuleContent.transform.localPosition.z));
                        }
                        else
                        {
                            isExpansion = false;
                            TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                        }
                    }
                    else if (uIButton == AutoBtn)
                    {
                        if (string.Empty != CourseManager.Step)
                            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_26, true);

                        CourseManager.Instance.NextStepForSendMessage();

                        // An existing but empty level-set list blocks auto-fill with a tip; a null
                        // list lets it run.
                        if (CharacterSetList != null && CharacterSetList.Count <= 0)
                        {
                            DestoryTipImmediately();
                            SetupTeamGroupTip(CommonData.Instance.TranslatedString(5066435));
                            return;
                        }

                        // Type 1 fills by overall power. PvP modes fill Pvp.CurrentCardGroupID,
                        // and the normal mode fills the current group.
                        if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsEscort)
                        {
                            AutoFormat(1, Pvp.CurrentCardGroupID);
                            Combat.text = CommonData.Instance.TranslatedString(5000162) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.CurrentCardGroupID));

                        }

                        else
                        {

                            AutoFormat(1);
                            Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID));

                        }
                    }
                    else if (uIButton == AutoCombat)
                    {

                        if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsEscort)
                        {
                            AutoFormat(1, Pvp.CurrentCardGroupID);
                            Combat.text = CommonData.Instance.TranslatedString(5000162) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.CurrentCardGroupID));
                        }
                        else
                        {
                            AutoFormat(1);
                            Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID));
                        }
                        if (isAuto)
                        {
                            isAuto = false;
                            TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300, AutoContent.transform.localPosition.z));
                        }
                    }
                    else if (uIButton == AutoSpeed)
                    {
                        if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsEscort)
                        {
                            AutoFormat(2, Pvp.CurrentCardGroupID);
                            Combat.text = CommonData.Instance.TranslatedString(5000162) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.CurrentCardGroupID));
                        }

                        else
                        {
                            AutoFormat(2);
                            Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID));
                        }
                        if (isAuto)
                        {
                            isAuto = false;
                            TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300, AutoContent.transform.localPosition.z));
                        }
                    }
                    else if (uIButton == AutoPower)
                    {

                        if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsEscort)
                        {
                            AutoFormat(3, Pvp.CurrentCardGroupID);
                            Combat.text = CommonData.Instance.TranslatedString(5000162) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.CurrentCardGroupID));
                        }
                        else
                        {
                            AutoFormat(3);
                            Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID));
                        }
                        if (isAuto)
                        {
                            isAuto = false;
                            TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300, AutoContent.transform.localPosition.z));
                        }
                    }
                    else if (uIButton == AutoDefense)
                    {

                        if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsEscort)
                        {
                            AutoFormat(4, Pvp.CurrentCardGroupID);
                            Combat.text = CommonData.Instance.TranslatedString(5000162) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.CurrentCardGroupID));
                        }
                        else
                        {
                            AutoFormat(4);
                            Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID));
                        }
                        if (isAuto)
                        {
                            isAuto = false;
                            TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300, AutoContent.transform.localPosition.z));
                        }
                    }
                    else if (uIButton == AutoWeapon)
                    {


                        if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsEscort)
                        {
                            AutoFormat(5, Pvp.CurrentCardGroupID);
                            Combat.text = CommonData.Instance.TranslatedString(5000162) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.CurrentCardGroupID));
                        }

                        else
                        {
                            AutoFormat(5);
                            Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID));
                        }
                        if (isAuto)
                        {
                            isAuto = false;
                            TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300, AutoContent.transform.localPosition.z));
                        }
                    }
                    else if (uIButton == LevelSortBtn)
                    {
                        // Clearing the lists and setting sortType before ShowMartial makes the
                        // strip rebuild in the new order; an open sort panel is then lowered.
                        GeneralList = null;
                        CallList = null;
                        FragmentList = null;
                        sortType = 0;
                        sortLabel.text = sortLabelID[sortType];
                        ShowMartial();
                        if (isExpansion)
                        {
                            isExpansion = false;
                            TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                        }

                    }
                    else if (uIButton == StarSortBtn)
                    {
                        GeneralList = null;
                        CallList = null;
                        FragmentList = null;
                        sortType = 1;
                        sortLabel.text = sortLabelID[sortType];
                        ShowMartial();
                        if (isExpansion)
                        {
                            isExpansion = false;
                            TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                        }
                    }
                    else if (uIButton == ClassSortBtn)
                    {
                        GeneralList = null;
                        CallList = null;
                        FragmentList = null;
                        sortType = 2;
                        sortLabel.text = sortLabelID[sortType];
                        ShowMartial();
                        if (isExpansion)
                        {
                            isExpansion = false;
                            TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                        }
                    }
                    else if (uIButton == ForceSortBtn)
                    {
                        GeneralList = null;
                        CallList = null;
                        FragmentList = null;
                        sortType = 3;
                        sortLabel.text = sortLabelID[sortType];
                        ShowMartial();
                        if (isExpansion)
                        {
                            isExpansion = false;
                            TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                        }
                    }
                    else if (uIButton == TypeSortBtn)
                    {
                        GeneralList = null;
                        CallList = null;
                        FragmentList = null;
                        sortType = 4;
                        sortLabel.text = sortLabelID[sortType];
                        ShowMartial();
                        if (isExpansion)
                        {
                            isExpansion = false;
                            TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                        }
                    }

                    else if (uIButton == FinishBtn)
                    {
                        // Escort requires slot 0 of EscortGroupId to be filled. The callback is
                        // cleared after it runs, so it fires only once per assignment.
                        if (Pvp.IsEscort && GameApp.Instance.SelfData.CardGroupList[Pvp.EscortGroupId][0] == string.Empty)
                        {
                            ShowNoMainGereralChoose();

                            return;
                        }

                        if (OnFinishBtnClick != null)
                        {
                            GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree", Vector3.zero);
                            OnFinishBtnClick();
                            OnFinishBtnClick = null;
                        }
                    }
                    #region //军团特训
                    else if (uIButton == MilitarySaintBtn)
                    {
                        // Below AllHeroOpenLevel a message box shows the required level; otherwise
                        // the MilitarySaint content opens under contents on the PCName layer.
                        if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.AllHeroOpenLevel)
                        {
                            UIMessageBoxInfo uiInfo = new UIMessageBoxInfo();

                            uiInfo.title = CommonData.Instance.TranslatedString(5000031);
                            uiInfo.infomation = string.Format(MainUIGeneral.FormatString(5012017), CommonData.Instance.GameSettings.AllHeroOpenLevel);
                            uiInfo.okString = CommonData.Instance.TranslatedString(5000014);
                            UIMessageBox.Show(uiInfo, panel.GetComponent<UIPanel>(), new System.Action[1]);
                            return;
                        }

                        //点击军团特训引到结束
                        CourseManager.Instance.NextStepForSendMessage();

                        GameObject content = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/MilitarySaintContent") as GameObject);
                        content.GetComponent<MilitarySaintContant>().page = this.gameObject.GetComponent<ContingentPage>();
                        content.layer = LayerMask.NameToLayer("PCName");

                        foreach (Transform trans in content.GetComponentsInChildren<Transform>(true))
                        {
                            trans.gameObject.layer = content.layer;
                        }
                    }
                    #endregion
                }
            }
        }
    }
    #endregion

    #region //队伍颜色切换

    /// <summary>
    /// Enables every tab, then disables the one at number to mark it active; number must be a valid
    /// UIButtonList index.
    /// </summary>
    void StartTeamSprite(int number)
    {
        for (int i = 0; i < UIButtonList.Count; i++)
        {
            UIButtonList[i].GetComponent<UIButton>().isEnabled = true;
        }
        UIButtonList[number].GetComponent<UIButton>().isEnabled = false;
    }

    /// <summary>
    /// Uses UIButton.current rather than number, so it only works from inside a click handler.
    /// </summary>
    void CheckTeamSprite(int number)
    {
        for (int i = 0; i < UIButtonList.Count; i++)
        {
            UIButtonList[i].GetComponent<UIButton>().isEnabled = true;
        }
        UIButton.current.GetComponent<UIButton>().isEnabled = false;
    }

    #endregion

    #region //添加队伍未获得前的事件TIP

    private void SetupTeamGroupTip(string info)
    {
        // Tip holds only the latest tip, so callers run DestoryTipImmediately first to avoid
        // stacking.
        Tip = NGUITools.AddChild(widgetCollector.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
        Tip.GetComponent<AllTip>().ShowTip(info);
    }

    private void DestoryTipImmediately()
    {
        if (Tip != null)
            GameObject.Destroy(Tip);
    }
    #endregion

    //添加没有选择武将时 含调整为空时的提示
    public void ShowNoMainGereralChoose()
    {
        // Shown from every path that needs slot 0 filled; the box has one OK button and no title.
        UIMessageBoxInfo uiInfo = new UIMessageBoxInfo();
        uiInfo.title = string.Empty;
        uiInfo.infomation = CommonData.Instance.TranslatedString(5000163);
        uiInfo.okString = CommonData.Instance.TranslatedString(5000014);
        uiInfo.infoPivot = UIWidget.Pivot.Center;
        UIMessageBox.Show(uiInfo, panel.GetComponent<UIPanel>(), new System.Action[1]);
    }

    /// <summary>
    /// Auto-fills CurrentGroup from owned generals. It destroys the top-frame model and sets
    /// bDestoryMainPageModel so Hide resends the group, writes the type into GroupTeamID, and marks
    /// the card groups dirty.
    /// </summary>
    private void AutoFormat(int type)
    {
        CourseManager.Instance.NextStepForSendMessage();

        Main.Instance.topFrame.bDestoryMainPageModel = true;
        Main.Instance.topFrame.contents.GetComponent<ModelLoad>().DestoryModel();
        List<Card> HaveCardList = new List<Card>();
        foreach (var item in AllCardList)
        {
            if (item.Info.Type == CardType.General)
            {
                HaveCardList.Add(item);
            }
        }

        switch (type)
        {
            case 0:
            case 1:
                // Types 0 and 1 clear all three slots, then fill up to three by descending power.
                // When the current level has LevelSetTable rules, only CharacterSetList is used,
                // and a null list leaves the slots empty.
                for (int i = 0; i < 3; i++)
                {
                    GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                }
                if (Main.Instance.CurrentLevel != null)
                {
                    if (CommonData.Instance.LevelSetTable.Data.ContainsKey(Main.Instance.CurrentLevel.Info.m_ID))
                    {
                        if (CharacterSetList != null)
                        {
                            CharacterSetList.Sort((x, y) => Power(x, y));
                            for (int i = 0; i < CharacterSetList.Count; i++)
                            {
                                if (i < 3)
                                {
                                    GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = CharacterSetList[i].ID;
                                }
                            }
                        }
                    }
                    else
                    {
                        HaveCardList.Sort((x, y) => Power(x, y));
                        for (int i = 0; i < HaveCardList.Count; i++)
                        {
                            if (i < 3)
                            {
                                GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = HaveCardList[i].ID;
                            }
                        }
                    }
                }
                else
                {
                    HaveCardList.Sort((x, y) => Power(x, y));
                    for (int i = 0; i < HaveCardList.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = HaveCardList[i].ID;
                        }
                    }
                }
                // Rebuilds all six digits, writing type at CurrentGroup. With "000000", group 1
                // and type 1 the result is "010000".
                string id1 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        id1 = id1 + type;
                    }
                    else
                    {
                        id1 = id1 + GroupTeamID[i];
                    }
                }
                GroupTeamID = id1;
                modelload.DestoryModel();
                modelload.GroupCards();
                break;
            case 2:
                List<Card> HaveCardsList1 = new List<Card>();
                foreach (var item in HaveCardList)
                {
                    if (item.Info.Camp == 1)
                    {
                        HaveCardsList1.Add(item);
                    }
                }
                // Camp types change the group only when at least one general of that camp exists;
                // otherwise the slots stay as they were.
                if (HaveCardsList1.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                    }
                    HaveCardsList1.Sort((x, y) => Power(x, y));
                    for (int i = 0; i < HaveCardsList1.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = HaveCardsList1[i].ID;
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards();
                }
                string id2 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        id2 = id2 + type;
                    }
                    else
                    {
                        id2 = id2 + GroupTeamID[i];
                    }
                }
                GroupTeamID = id2;
                HaveCardsList1.Clear();
                HaveCardsList1 = null;
                break;
            case 3:
                List<Card> HaveCardsList2 = new List<Card>();
                foreach (var item in HaveCardList)
                {
                    if (item.Info.Camp == 2)
                    {
                        HaveCardsList2.Add(item);
                    }
                }
                if (HaveCardsList2.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                    }
                    HaveCardsList2.Sort((x, y) => Power(x, y));
                    for (int i = 0; i < HaveCardsList2.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = HaveCardsList2[i].ID;
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards();
                }
                string id3 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        id3 = id3 + type;
                    }
                    else
                    {
                        id3 = id3 + GroupTeamID[i];
                    }
                }
                GroupTeamID = id3;
                HaveCardsList2.Clear();
                HaveCardsList2 = null;
                break;
            case 4:
                List<Card> HaveCardsList3 = new List<Card>();
                foreach (var item in HaveCardList)
                {
                    if (item.Info.Camp == 3)
                    {
                        HaveCardsList3.Add(item);
                    }
                }
                if (HaveCardsList3.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                    }
                    HaveCardsList3.Sort((x, y) => Power(x, y));
                    for (int i = 0; i < HaveCardsList3.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = HaveCardsList3[i].ID;
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards();
                }
                string id4 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        id4 = id4 + type;
                    }
                    else
                    {
                        id4 = id4 + GroupTeamID[i];
                    }
                }
                GroupTeamID = id4;
                HaveCardsList3.Clear();
                HaveCardsList3 = null;
                break;
            case 5:
                List<Card> HaveCardsList4 = new List<Card>();
                foreach (var item in HaveCardList)
                {
                    if (item.Info.Camp == 4)
                    {
                        HaveCardsList4.Add(item);
                    }
                }
                if (HaveCardsList4.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                    }
                    HaveCardsList4.Sort((x, y) => Power(x, y));
                    for (int i = 0; i < HaveCardsList4.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = HaveCardsList4[i].ID;
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards();
                }
                string id5 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        id5 = id5 + type;
                    }
                    else
                    {
                        id5 = id5 + GroupTeamID[i];
                    }
                }
                GroupTeamID = id5;
                HaveCardsList4.Clear();
                HaveCardsList4 = null;
                break;
        }
        // Marks the groups dirty and refreshes the no-model tip after any type.
        GameApp.Instance.SelfData.IsCardGroupListDirty = true;
        ShowNoModelTip();
    }

    /// <summary>
    /// PvP variant that fills the given group index. It skips cards in UsedCardIDList and, in
    /// escort with a formation limit, cards under the CarAttackLimit thresholds. It has no
    /// level-set branch.
    /// </summary>
    private void AutoFormat(int type, int CurrentGroupIndex)
    {

        CourseManager.Instance.NextStepForSendMessage();

        Main.Instance.topFrame.bDestoryMainPageModel = true;
        Main.Instance.topFrame.contents.GetComponent<ModelLoad>().DestoryModel();

        List<Card> HaveCardList = new List<Card>();
        foreach (var item in AllCardList)
        {
            if (item.Info.Type == CardType.General)
            {
                bool isInOpenedList = false;
                for (int i = 0; i < UsedCardIDList.Count; ++i)
                {
                    if (item.ID == UsedCardIDList[i])
                    {
                        isInOpenedList = true;
                        break;
                    }
                }

                if (Pvp.IsEscort && Pvp.HasFormationLimit)
                {
                    if (item.Level < GameSettings.Instance.CarAttackLimit(0) || item.Info.QualityValue < GameSettings.Instance.CarAttackLimit(1))
                    {
                        isInOpenedList = true;
                    }
                }

                if (!isInOpenedList)
                {
                    HaveCardList.Add(item);
                }
            }
        }

        switch (type)
        {
            case 0:
            case 1:
                // The top three by descending power fill the slots; with fewer than three
                // candidates the remaining slots stay empty strings.
                for (int i = 0; i < 3; i++)
                {
                    GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                }

                HaveCardList.Sort((x, y) => Power(x, y));

                for (int i = 0; i < HaveCardList.Count; i++)
                {
                    if (i < 3)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = HaveCardList[i].ID;
                    }
                }
                string id1 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        id1 = id1 + type;
                    }
                    else
                    {
                        id1 = id1 + GroupTeamID[i];
                    }
                }
                GroupTeamID = id1;
                modelload.DestoryModel();
                modelload.GroupCards();
                break;
            case 2:
                List<Card> HaveCardsList1 = new List<Card>();
                foreach (var item in HaveCardList)
                {
                    if (item.Info.Camp == 1)
                    {
                        HaveCardsList1.Add(item);
                    }
                }
                if (HaveCardsList1.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                    }
                    HaveCardsList1.Sort((x, y) => Power(x, y));
                    for (int i = 0; i < HaveCardsList1.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = HaveCardsList1[i].ID;
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards();
                }
                string id2 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        id2 = id2 + type;
                    }
                    else
                    {
                        id2 = id2 + GroupTeamID[i];
                    }
                }
                GroupTeamID = id2;
                HaveCardsList1.Clear();
                HaveCardsList1 = null;
                break;
            case 3:
                List<Card> HaveCardsList2 = new List<Card>();
                foreach (var item in HaveCardList)
                {
                    if (item.Info.Camp == 2)
                    {
                        HaveCardsList2.Add(item);
                    }
                }
                if (HaveCardsList2.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                    }
                    HaveCardsList2.Sort((x, y) => Power(x, y));
                    for (int i = 0; i < HaveCardsList2.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = HaveCardsList2[i].ID;
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards();
                }
                string id3 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        id3 = id3 + type;
                    }
                    else
                    {
                        id3 = id3 + GroupTeamID[i];
                    }
                }
                GroupTeamID = id3;
                HaveCardsList2.Clear();
                HaveCardsList2 = null;
                break;
            case 4:
                List<Card> HaveCardsList3 = new List<Card>();
                foreach (var item in HaveCardList)
                {
                    if (item.Info.Camp == 3)
                    {
                        HaveCardsList3.Add(item);
                    }
                }
                if (HaveCardsList3.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                    }
                    HaveCardsList3.Sort((x, y) => Power(x, y));
                    for (int i = 0; i < HaveCardsList3.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = HaveCardsList3[i].ID;
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards();
                }
                string id4 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        id4 = id4 + type;
                    }
                    else
                    {
                        id4 = id4 + GroupTeamID[i];
                    }
                }
                GroupTeamID = id4;
                HaveCardsList3.Clear();
                HaveCardsList3 = null;
                break;
            case 5:
                List<Card> HaveCardsList4 = new List<Card>();
                foreach (var item in HaveCardList)
                {
                    if (item.Info.Camp == 4)
                    {
                        HaveCardsList4.Add(item);
                    }
                }
                if (HaveCardsList4.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                    }
                    HaveCardsList4.Sort((x, y) => Power(x, y));
                    for (int i = 0; i < HaveCardsList4.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = HaveCardsList4[i].ID;
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards();
                }
                string id5 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        id5 = id5 + type;
                    }
                    else
                    {
                        id5 = id5 + GroupTeamID[i];
                    }
                }
                GroupTeamID = id5;
                HaveCardsList4.Clear();
                HaveCardsList4 = null;
                break;
        }
        GameApp.Instance.SelfData.IsCardGroupListDirty = true;
        ShowNoModelTip();

    }

    /// <summary>
    /// Card power at the same second argument the force sort uses.
    /// </summary>
    private int Power(Card card)
    {
        return FightingFormula.CardPower(card, 1);
    }

    /// <summary>
    /// Descending comparer: powers 900 and 1200 return 300, so the 1200 card sorts first.
    /// </summary>
    private int Power(Card card1, Card card2)
    {
        return Power(card2) - Power(card1);
    }

    void Start()
    {
    }

    void Update()
    {
        
    }

    #region //卸载数据与内存

    /// <summary>
    /// 暂时卸载模型信息等，如果动作特别复杂容易把动作移到关闭时在处理
    /// </summary>
    public void FakeHiding()
    {
        // Destroys the models and contents and nulls the lists. LoadCardObj is reset so the next
        // ShowMartial refills its lookups, and SetupMain must recreate everything before the
        // widgets are used again. It also re-enables friend battles, which Show turned off.
        if (modelload != null)
            modelload.DestoryModel();

        isInfoOpen = false;
        LoadCardObj = false;
        GeneralList = null;
        CallList = null;
        FragmentList = null;
        FetterList = null;
        UIButtonList = null;
        martialList = null;
        GameObject.Destroy(contents);
        GameObject.Destroy(anitop);

        Main.Instance.topFrame.CanAskFriendBattle = true;
    }

    void CleanPart()
    {
        // With contents null, the next SetupUIWidgets takes the full build path instead of only
        // restoring the title bar.
        contents = null;
    }

    void CleanUp()
    {
        // Runs after FakeHiding in Hide; destroying panel removes the last object this page
        // created.
        CleanPart();

        GameObject.Destroy(panel);
        panel = null;
    }
    #endregion
}
