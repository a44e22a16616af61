/*
 * This page lets the player pick a three-general team for the level chosen on
 * SpecialTimeBossChoicePage and then starts the battle with that team. Show takes the group index
 * from Pvp.MoneyGroupId and fills an empty group with the highest-ranked cards. It then builds
 * NGUI widgets from a prefab whose WidgetsCollector hands out each widget by a fixed index. It
 * also fills a horizontal card list and, after a short delay, auto-fills the team, preferring
 * generals that match the level's suggested list. Team state lives in three places that must stay
 * in step: the ID strings in GameApp.Instance.SelfData.CardGroupList, the TeamCards array, and the
 * STBModelLoad that shows the chosen models. ExpeditionStart commits the group and schedules
 * EnterBattleEvent. FakeHiding tears the UI down and drops cached lists, so the next build starts
 * from scratch.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Game;

public class STBContingentPage : UIPageManager.UIPage
{
    /// <summary>
    /// Prefab handed to ScrollPanel.init in ShowMartial, which creates one instance of it for every
    /// card returned by GetSurpassSelectorList.
    /// </summary>
    public GameObject CardButton;
    public Card UseCard;
    public GameObject FetterItem;
    /// <summary>
    /// Added to contents by AddModelLoad and destroyed along with contents by FakeHiding. Unity's
    /// overloaded == then makes this field compare equal to null, so RunSetAutoWu adds a fresh
    /// loader after the next build.
    /// </summary>
    public STBModelLoad modelload;

    /// <summary>
    /// Static, so every instance shares it. Show resets it from Pvp.MoneyGroupId each time. It
    /// selects the group that the auto-fill, the power label, ExpeditionStart and the back button
    /// all work on.
    /// </summary>
    public static int TargetGroupID = 0;
    /// <summary>
    /// Each inner list holds card ID strings, with an empty string marking an empty slot.
    /// ChangeGroupMember treats slots 0 to MaxGeneral-1 as generals and MaxGeneral to MaxSelect-1
    /// as equipment, so each inner list needs at least MaxSelect entries.
    /// </summary>
    public List<List<string>> CardGroupsID { get { return GameApp.Instance.SelfData.CardGroupList; } }
    public int MaxGeneral { get { return 3; } }
    public int MaxEquipment { get { return 4; } }
    /// <summary>
    /// Three general slots plus four equipment slots; ChangeGroupMember blanks and refills this
    /// many entries.
    /// </summary>
    public int MaxSelect { get { return 7; } }
    List<Card> AllCardList { get { return MainUIGeneral.GetCardAlbumList(); } }
    /// <summary>
    /// Cards from the selector list grouped by their surpass data MaxTimes. It is filled only on
    /// the first ShowMartial pass after a build, when LoadCardObj is false.
    /// </summary>
    public Dictionary<int, List<Card>> MartialOverview = new Dictionary<int, List<Card>>();
    /// <summary>
    /// Maps each InfoID to its first position in the GetSurpassSelectorList order; later duplicates
    /// keep the first index. HaveGeneralSort, TypeGeneralSort and Fragmant use it as the final
    /// tiebreaker, so an InfoID missing from it would throw in those comparers.
    /// </summary>
    public Dictionary<int, int> CardSortFragment = new Dictionary<int, int>();
    /// <summary>
    /// Card objects for the three general slots of the current group, kept in step with the ID
    /// strings in CardGroupList; null means an empty slot. ExpeditionStart writes these back
    /// through ChangeGroupMember.
    /// </summary>
    public Card[] TeamCards = new Card[3];
    /// <summary>
    /// Indexed by SortType 0 to 4, in the same order as the labels SetUIWidget gives the Level,
    /// Star, Class, Force and Type sort buttons. As a field initializer it runs when the component
    /// is created, so CommonData must already be loaded then.
    /// </summary>
    string[] sortLabelID = { CommonData.Instance.TranslatedString(5000178), CommonData.Instance.TranslatedString(5000961), CommonData.Instance.TranslatedString(5000960), CommonData.Instance.TranslatedString(5000958), CommonData.Instance.TranslatedString(5000962) };

    public int CurrentGroup { get { return TargetGroupID; } }
    /// <summary>
    /// Per-account PlayerPrefs string holding one digit per group: the last auto-format type used
    /// for that group. It defaults to six zeros, and the AutoFormat paths rebuild it by reading
    /// characters 0 to 5.
    /// </summary>
    public static string GroupTeamID
    {
        get
        {
            return PlayerPrefs.GetString(string.Format("{0}_GroupTeamID", GameApp.Instance.SelfData.AccountID), "000000");
        }
        set
        {
            // When LoginPage.portalAccountId is zero the new value is dropped without being
            // stored, so later reads return the old string or the default.
            if (LoginPage.portalAccountId != 0)
            {
                PlayerPrefs.SetString(string.Format("{0}_GroupTeamID", GameApp.Instance.SelfData.AccountID), value);
            }
        }
    }
    /// <summary>
    /// Translated label IDs indexed by auto-format type. Each entry matches the label SetUIWidget
    /// gives the button that triggers that type, for example AutoSpeed gets 5030014 and calls type
    /// 2. AutoGroupLabel shows TypeID[type] after an auto-format.
    /// </summary>
    public int[] TypeID = { 5000184, 5000958, 5030014, 5030013, 5030012, 5030016 };
    /// <summary>
    /// Shared wait: RunSetAutoWu, RunSetScrollView and the Invoke of EnterBattleEvent all use it.
    /// </summary>
    private float delayTime = 0.25f;
    /// <summary>
    /// WuItem objects built by SetupWuScrollPanel; FindWuListForAuto reads their id values to find
    /// matching generals.
    /// </summary>
    private List<GameObject> wuList = new List<GameObject>();
    /// <summary>
    /// The level's SuggestList with duplicates removed, first occurrence kept.
    /// </summary>
    private List<int> checkWuList = new List<int>();

    public override string Name { get { return "STBContingentPage"; } }

    /// <summary>
    /// Order matters here. TargetGroupID must be set before CheckAutoSetCardGroup reads it, and the
    /// group must be filled before SetupUIWidgets computes the power label and later builds the
    /// models.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.topFrame.PushTopObj();
        Main.Instance.isLongPress = true;
        Main.Instance.topFrame.modelCamera.enabled = true;
        Main.Instance.topFrame.infomodelcamera.enabled = false;
        Main.Instance.topFrame.namecamera.enabled = true;
        TargetGroupID = Pvp.MoneyGroupId;
        CheckAutoSetCardGroup();
        SetupUIWidgets(p.PagePanel.gameObject);
    }
    /// <summary>
    /// Passed to GetKingAvaliableLevels in FindUseLevelGroupData.
    /// </summary>
    private int SRBBattleType = 6;
    /// <summary>
    /// Generals whose kind matches a suggested entry, rebuilt by FindWuListForAuto in GeneralList
    /// order; UseHasWUAddCard places them in the team before any other general.
    /// </summary>
    private List<Card> hasWuList = new List<Card>();
    /// <summary>
    /// If all three general slots of the group are empty, TeamCards and the group are filled from
    /// the selector list sorted by LevelGeneralSort. Otherwise TeamCards is copied from
    /// CardGroupDataList. With fewer than three candidates the loop ends early and the remaining
    /// slots stay empty. Entries can be cards made by GenerateDefaultCard for kinds the player does
    /// not own.
    /// </summary>
    private void CheckAutoSetCardGroup()
    {
        bool isEmpty = false;
        if (GameApp.Instance.SelfData.CardGroupList[TargetGroupID][0] == string.Empty &&
            GameApp.Instance.SelfData.CardGroupList[TargetGroupID][1] == string.Empty &&
            GameApp.Instance.SelfData.CardGroupList[TargetGroupID][2] == string.Empty)
        {
            isEmpty = true;
        }
        else
        {
            TeamCards[0] = GameApp.Instance.SelfData.CardGroupDataList[TargetGroupID][0];
            TeamCards[1] = GameApp.Instance.SelfData.CardGroupDataList[TargetGroupID][1];
            TeamCards[2] = GameApp.Instance.SelfData.CardGroupDataList[TargetGroupID][2];
        }

        if (isEmpty)
        {
            TeamCards[0] = null;
            TeamCards[1] = null;
            TeamCards[2] = null;
            int index = 0;
            List<Card> list = GetSurpassSelectorList();//将英雄排序：等级->品质->星级
            list.Sort((Card x, Card y) => { return LevelGeneralSort(x, y); });
            foreach(Card card in list)
            {
                GameApp.Instance.SelfData.CardGroupList[TargetGroupID][index] = card.ID;
                TeamCards[index] = card;
                index++;
                if (index >= MaxGeneral)
                    break;
            }
        }
    }

    /// <summary>
    /// Does nothing until contents exists. The loader is added only once per contents object.
    /// GroupCards gets true when the page below this one on manager.spritePage is the PvP rank
    /// battle page; the code reads the second-to-last entry, so it assumes at least two pages are
    /// on the stack. The callbacks let the loader open the info page, refresh fetters and refresh
    /// the power label.
    /// </summary>
    private void AddModelLoad()
    {
        if (contents != null)
        {
            if (modelload == null)
            {
                modelload = contents.AddComponent<STBModelLoad>();
            }

            // The comparison uses the Unity object's ToString text, "name (Type)", so renaming the
            // clone or its component would change which branch runs.
            if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
            {
                modelload.GroupCards(true);
            }
            else
            {
                modelload.GroupCards(false);
            }

            modelload.OnContingentInfo = GoToInfoPage;
            modelload.OnContingentFetter = SetupFettersScrollPanel;
            modelload.OnContingentChangeCombat = ChangeCombat;
        }

    }

    /// <summary>
    /// Rebuilds the power label from FightingFormula.CardGroupPower for TargetGroupID; STBModelLoad
    /// calls it through OnContingentChangeCombat.
    /// </summary>
    private void ChangeCombat()
    {
        Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
    }

    /// <summary>
    /// Swaps to the info model camera, pushes UICardInfoPage browsable over GetGeneralList, and
    /// turns a fragment into the default card of the kind it summons before showing it. FakeHiding
    /// then tears this page's UI down rather than hiding it. No OnCardInfoPageLeave callback is set
    /// here, unlike OnCardBtnClick.
    /// </summary>
    private void GoToInfoPage(Card card)
    {
        Main.Instance.topFrame.modelCamera.enabled = false;
        Main.Instance.topFrame.infomodelcamera.enabled = true;

        UICardInfoPage cardInfoPage = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
        cardInfoPage.SetCardList(GetGeneralList());
        if (card.Info.Type == CardType.Fragment)
        {
            card = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.Info.ID));
        }
        cardInfoPage.DisplayCardInfo(card, true, true);
        FakeHiding();
    }

    /// <summary>
    /// Cleared by Hide and OnBackClicked.
    /// </summary>
    public bool isPopPage = false;
    /// <summary>
    /// FakeHiding destroys the widgets, then CleanUp also drops the panel reference, so the next
    /// Show builds a new panel in SetupUIWidgets.
    /// </summary>
    public override void Hide()
    {
        Main.Instance.isLongPress = false;
        isInfoOpen = false;
        isWuStatusWinOpen = false;
        isPopPage = false;
        FakeHiding();
        CleanUp();
    }

    /// <summary>
    /// Reads the UIPanel that SetupUIWidgets adds to panel.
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
    /// Converts the pixel screen size into UIRoot virtual units by scaling with activeHeight /
    /// Screen.height. Example: activeHeight 640 on a 1280x720 screen gives scale 0.8889; x =
    /// Ceil(1137.78) = 1138 and y comes out at about 640.
    /// </summary>
    public Vector2 GetGameeScreenSize()
    {
        UIRoot uiRoot = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
        float scale = uiRoot.activeHeight / (float)Screen.height;
        Vector2 vec2;
        vec2.x = Mathf.Ceil(Screen.width * scale);
        vec2.y = Mathf.Ceil(Screen.height * scale);
        return vec2;
    }

    #region SetupWidget

    /// <summary>
    /// Child of panel that holds the widget prefab and the model loader. SetupUIWidgets treats
    /// non-null as "already built", and CleanPart nulls it after a teardown.
    /// </summary>
    GameObject contents;

    GameObject panel, Tip;
    UIPageManager manager;
    WidgetsCollector widgetCollector;

    /// <summary>
    /// Every accessor below indexes widgetCollector.collects in the order the
    /// STBContingentPageContent prefab lists its widgets, so these indices must match the prefab.
    /// The (bool) cast uses Unity's object truth test, so a missing or destroyed collector yields
    /// null. The UILabel and UIButtonMessage accessors have no such check.
    /// </summary>
    GameObject Window_Top { get { return (bool)widgetCollector ? widgetCollector.collects[0] as GameObject : null; } }
    GameObject Window_Down { get { return (bool)widgetCollector ? widgetCollector.collects[1] as GameObject : null; } }
    GameObject Window_Left { get { return (bool)widgetCollector ? widgetCollector.collects[2] as GameObject : null; } }
    GameObject Window_Right { get { return (bool)widgetCollector ? widgetCollector.collects[3] as GameObject : null; } }

    public UILabel Combat { get { return (widgetCollector.collects[4] as GameObject).GetComponent<UILabel>(); } }
    GameObject GroupInfoBtn { get { return (bool)widgetCollector ? widgetCollector.collects[5] as GameObject : null; } }
    GameObject AtlasBtn { get { return (bool)widgetCollector ? widgetCollector.collects[6] as GameObject : null; } }
    GameObject GroupBtn_1 { get { return (bool)widgetCollector ? widgetCollector.collects[7] as GameObject : null; } }
    GameObject GroupBtn_2 { get { return (bool)widgetCollector ? widgetCollector.collects[8] as GameObject : null; } }
    GameObject GroupBtn_3 { get { return (bool)widgetCollector ? widgetCollector.collects[9] as GameObject : null; } }
    GameObject GroupBtn_4 { get { return (bool)widgetCollector ? widgetCollector.collects[10] as GameObject : null; } }
    GameObject GroupBtn_5 { get { return (bool)widgetCollector ? widgetCollector.collects[11] as GameObject : null; } }
    GameObject SortBtn { get { return (bool)widgetCollector ? widgetCollector.collects[12] as GameObject : null; } }
    UILabel sortLabel { get { return (widgetCollector.collects[13] as GameObject).GetComponent<UILabel>(); } }
    UILabel martialLabel { get { return (widgetCollector.collects[14] as GameObject).GetComponent<UILabel>(); } }
    GameObject martialScrollPanel { get { return (bool)widgetCollector ? widgetCollector.collects[15] as GameObject : null; } }
    GameObject TeamGroupTip { get { return (bool)widgetCollector ? widgetCollector.collects[16] as GameObject : null; } }
    GameObject FettersScrollPanel { get { return (bool)widgetCollector ? widgetCollector.collects[17] as GameObject : null; } }
    UILabel FetterLabel { get { return (widgetCollector.collects[18] as GameObject).GetComponent<UILabel>(); } }
    GameObject QandA_Btn { get { return (bool)widgetCollector ? widgetCollector.collects[19] as GameObject : null; } }
    GameObject RuleContent { get { return (bool)widgetCollector ? widgetCollector.collects[20] as GameObject : null; } }
    GameObject LevelSortBtn { get { return (bool)widgetCollector ? widgetCollector.collects[21] as GameObject : null; } }
    GameObject StarSortBtn { get { return (bool)widgetCollector ? widgetCollector.collects[22] as GameObject : null; } }
    GameObject ClassSortBtn { get { return (bool)widgetCollector ? widgetCollector.collects[23] as GameObject : null; } }
    GameObject ForceSortBtn { get { return (bool)widgetCollector ? widgetCollector.collects[24] as GameObject : null; } }
    GameObject TypeSortBtn { get { return (bool)widgetCollector ? widgetCollector.collects[25] as GameObject : null; } }

    /// <summary>
    /// The three per-slot stat panels; SetUIList puts them into InfoObj in slot order 0, 1, 2.
    /// </summary>
    GameObject InfoScreen_Main { get { return (bool)widgetCollector ? widgetCollector.collects[26] as GameObject : null; } }
    GameObject InfoScreen_Snd { get { return (bool)widgetCollector ? widgetCollector.collects[27] as GameObject : null; } }
    GameObject InfoScreen_Trd { get { return (bool)widgetCollector ? widgetCollector.collects[28] as GameObject : null; } }
    UILabel MainInfo { get { return (widgetCollector.collects[29] as GameObject).GetComponent<UILabel>(); } }
    UILabel SndInfo { get { return (widgetCollector.collects[30] as GameObject).GetComponent<UILabel>(); } }
    UILabel TrdInfo { get { return (widgetCollector.collects[31] as GameObject).GetComponent<UILabel>(); } }
    UIButtonMessage StartBtn { get { return (widgetCollector.collects[32] as GameObject).GetComponent<UIButtonMessage>(); } }

    /// <summary>
    /// The auto-format panel and its buttons; each button maps to one AutoFormat type in
    /// OnBtnClicked.
    /// </summary>
    GameObject AutoContent { get { return (bool)widgetCollector ? widgetCollector.collects[33] as GameObject : null; } }
    GameObject AutoCombat { get { return (bool)widgetCollector ? widgetCollector.collects[34] as GameObject : null; } }
    GameObject AutoSpeed { get { return (bool)widgetCollector ? widgetCollector.collects[35] as GameObject : null; } }
    GameObject AutoPower { get { return (bool)widgetCollector ? widgetCollector.collects[36] as GameObject : null; } }
    GameObject AutoDefense { get { return (bool)widgetCollector ? widgetCollector.collects[37] as GameObject : null; } }
    GameObject AutoWeapon { get { return (bool)widgetCollector ? widgetCollector.collects[38] as GameObject : null; } }
    GameObject AutoBtn { get { return (bool)widgetCollector ? widgetCollector.collects[39] as GameObject : null; } }

    /// <summary>
    /// Suggested-list widgets: the scroll view that SetupWuScrollPanel fills, its scroll bar,
    /// labels, the stamina cost panel, and the status window toggled by WuStatusBtn.
    /// </summary>
    GameObject WuPanel { get { return (bool)widgetCollector ? widgetCollector.collects[40] as GameObject : null; } }
    GameObject WuScrollView { get { return (bool)widgetCollector ? widgetCollector.collects[41] as GameObject : null; } }
    GameObject WuScrollBar { get { return (bool)widgetCollector ? widgetCollector.collects[42] as GameObject : null; } }
    UILabel WuLabel { get { return (widgetCollector.collects[43] as GameObject).GetComponent<UILabel>(); } }
    UILabel StartLabel { get { return (widgetCollector.collects[44] as GameObject).GetComponent<UILabel>(); } }
    GameObject MinaPanel { get { return (bool)widgetCollector ? widgetCollector.collects[45] as GameObject : null; } }
    UILabel MinaValue { get { return (widgetCollector.collects[46] as GameObject).GetComponent<UILabel>(); } }
    GameObject WuStatusBtn { get { return (bool)widgetCollector ? widgetCollector.collects[47] as GameObject : null; } }
    UILabel LimitTip { get { return (widgetCollector.collects[48] as GameObject).GetComponent<UILabel>(); } }
    GameObject WuStatusWin { get { return (bool)widgetCollector ? widgetCollector.collects[49] as GameObject : null; } }
    UILabel WinLimitTip { get { return (widgetCollector.collects[50] as GameObject).GetComponent<UILabel>(); } }

    /// <summary>
    /// When contents still exists the UI is already built, so only the power label is refreshed.
    /// FakeHiding destroys panel without nulling the field, but once the destruction has happened
    /// Unity's overloaded == makes panel compare equal to null, so a full rebuild runs. The panel
    /// is created at depth 5 and filled by SetupMain.
    /// </summary>
    private void SetupUIWidgets(GameObject parent)
    {
        if (contents != null)
        {
            Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
            return;
        }

        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "STBContingentPagePanel";
            panel.AddComponent<UIPanel>();
            panel.GetComponent<UIPanel>().depth = 5;
            SetupMain();
        }
    }

    /// <summary>
    /// Creates the top title bar once per build. Its back action is OnBackClicked and its other
    /// action is GotoMainPage. FakeHiding destroys it, after which the null test passes again.
    /// </summary>
    private void SetupAniTop()
    {
        if (anitop == null)
        {
            UIGeneralTopTitle t = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5000141), OnBackClicked, GotoMainPage);
            anitop = t.gameObject;
        }
    }

    /// <summary>
    /// Submits the current group through FormCardGroup. If that returns false, a message box
    /// appears and the player stays on this page. Otherwise the tutorial step advances, every page
    /// down to the root is popped, and MainPage is pushed.
    /// </summary>
    private void GotoMainPage()
    {
        if (
        !GameApp.Instance.MsgHandler.FormCardGroup(TargetGroupID, GameApp.Instance.SelfData.CardGroupList[TargetGroupID]))
        {
            ShowNoMainGereralChoose();
            return;
        }

        CourseManager.Instance.NextStepForSendMessage();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    GameObject anitop;

    /// <summary>
    /// Toggled by GroupInfoBtn. While it is true, OnBtnClicked ignores every other button so the
    /// stat panels stay consistent.
    /// </summary>
    public bool isInfoOpen = false;
    public bool isWuStatusWinOpen = false;

    /// <summary>
    /// Every button is routed to OnBtnClicked, which tells them apart by UIButton.current. The
    /// string names the button for the tutorial system through AddCourseButton, and the int
    /// overload also sets the child label text. StartBtn is a UIButtonMessage, so its click goes by
    /// SendMessage to a method of this page named on the prefab, not through OnBtnClicked.
    /// </summary>
    private void SetUIWidget()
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
        SetupBtn(WuStatusBtn, "WuStatusBtn", 5120517);
        StartBtn.target = gameObject;
    }

    /// <summary>
    /// The order of these Add calls fixes the index mapping. InfoObj[i] and LabelObj[i] belong to
    /// team slot i and to modelload.modelList[i], and UIButtonList[i] is the button for group i
    /// that CheckTeamSprite re-enables.
    /// </summary>
    private void SetUIList()
    {
        InfoObj.Add(InfoScreen_Main);
        InfoObj.Add(InfoScreen_Snd);
        InfoObj.Add(InfoScreen_Trd);
        LabelObj.Add(MainInfo);
        LabelObj.Add(SndInfo);
        LabelObj.Add(TrdInfo);
        UIButtonList.Add(GroupBtn_1);
        UIButtonList.Add(GroupBtn_2);
        UIButtonList.Add(GroupBtn_3);
        UIButtonList.Add(GroupBtn_4);
        UIButtonList.Add(GroupBtn_5);
    }

    /// <summary>
    /// Sets the power label, the current sort label and static texts. AutoGroupLabel is taken from
    /// AutoBtn's child label here, so SetUIWidget must run first. The limit tip starts hidden, and
    /// the stamina panel is refreshed last.
    /// </summary>
    private void SetupInfo()
    {
        if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
        {
            Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
        }
        else
        {
            Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
        }
        sortLabel.text = sortLabelID[SortType];
        martialLabel.text = CommonData.Instance.TranslatedString(5000738);
        WuLabel.text = CommonData.Instance.TranslatedString(5120511);
        StartLabel.text = CommonData.Instance.TranslatedString(5120510);

        AutoGroupLabel = AutoBtn.GetComponentInChildren<UILabel>();
        AutoGroupLabel.text = CommonData.Instance.TranslatedString(TypeID[0]);

        LimitTip.enabled = false;
        ReSetStaMina();
    }

    /// <summary>
    /// Reads the stamina cost of the chosen level. A cost of 0 hides the panel. Otherwise the cost
    /// is shown in white when the player has enough stamina and in red when not; for example, cost
    /// 6 with 5 stamina is red. ExpeditionStart passes this method to BuyStaminaMessage so the
    /// colour updates after a purchase.
    /// </summary>
    private void ReSetStaMina()
    {
        int sysPrice = CommonData.Instance.LevelTable.Data[SpecialTimeBossChoicePage.choiceLevel].m_StaminaCost;
        if (sysPrice != 0)
        {
            MinaValue.text = CommonData.Instance.LevelTable.Data[SpecialTimeBossChoicePage.choiceLevel].m_StaminaCost.ToString();
            MinaValue.color = GameApp.Instance.SelfData.Stamina >= sysPrice ? new Color(1f, 1f, 1f, 1f) : new Color(0.8627451f, 0f, 0f, 1f);
            MinaPanel.SetActive(true);
        }
        else
        {
            MinaPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Hides all five group-selection buttons right after SetUIWidget wired them, so the visible
    /// page shows only the group chosen by TargetGroupID.
    /// </summary>
    private void SetGroupBtn()
    {
        GroupBtn_1.SetActive(false);
        GroupBtn_2.SetActive(false);
        GroupBtn_3.SetActive(false);
        GroupBtn_4.SetActive(false);
        GroupBtn_5.SetActive(false);
    }

    /// <summary>
    /// Build order matters. The lists must exist before SetUIList fills them, and the prefab must
    /// be instantiated before any widget accessor runs. RunSetAutoWu reads GeneralList and wuList,
    /// which ShowMartial fills (deferred one frame by SetupScrollPanel) and SetupWuScrollPanel
    /// fills, so it starts only after delayTime.
    /// </summary>
    public void SetupMain()
    {
        contents = NGUITools.AddChild(panel);
        contents.name = "STBContingentPagePanelContents";
        contents.transform.localPosition = Vector3.zero;
        SetupAniTop();

        InfoObj = new List<GameObject>();
        LabelObj = new List<UILabel>();
        martialList = new List<GameObject>();
        UIButtonList = new List<GameObject>();

        widgetCollector = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/STBContingentPageContent") as GameObject).GetComponent<WidgetsCollector>();
        widgetCollector.transform.localPosition = Vector3.zero;

        SetUIWidget();
        SetGroupBtn();
        SetUIList();
        StartTeamSprite(CurrentGroup);
        SetupScrollPanel();
        SetupWuScrollPanel();
        SetupInfo();
        StartCoroutine(RunSetAutoWu(delayTime));
    }

    /// <summary>
    /// Blanks the general ID slots 0 to MaxGeneral-1 of the given group. TeamCards is cleared
    /// whichever group index is passed.
    /// </summary>
    private void ClearCardGroupList(int index)
    {
        for (int i = 0; i < MaxGeneral; i++)
        {
            GameApp.Instance.SelfData.CardGroupList[index][i] = string.Empty;
            TeamCards[i] = null;
        }
    }

    /// <summary>
    /// Walks the album's generals and, for each, checks the martial buttons for one whose showCard
    /// has the same ID. Matching cards go into a list local to this call. This throws if
    /// martialList has been nulled by FakeHiding.
    /// </summary>
    private void GetGeneralListUseMatialList()
    {
        List<Card> markList = new List<Card>();
        markList.Clear();
        foreach (Card card in AllCardList)
        {
            if (card.Info.Type == CardType.General)
            {
                bool hasCard = false;
                foreach (GameObject positionButton in martialList)
                {
                    STBGroupCardButton posterCardButton = positionButton.GetComponent<STBGroupCardButton>();
                    if (posterCardButton.showCard != null)
                    {
                        if (posterCardButton.showCard.ID == card.ID)
                        {
                            hasCard = true;
                            break;
                        }
                    }
                }

                if (hasCard)
                {
                    markList.Add(card);
                }
            }
        }
    }

    /// <summary>
    /// After the delay, the group is cleared and GeneralList is sorted strongest first by Power.
    /// Suggested generals are then put in front and the remaining slots filled. AddModelLoad comes
    /// after the group is filled, because it calls GroupCards. ShowCardInfo needs
    /// modelload.modelList, so it runs last.
    /// </summary>
    IEnumerator RunSetAutoWu(float wt)
    {
        yield return new WaitForSeconds(wt);
        GetGeneralListUseMatialList();
        ClearCardGroupList(TargetGroupID);

        GeneralList.Sort((Card x, Card y) => { return Power(x, y); });

        FindWuListForAuto();
        UseHasWUAddCard(TargetGroupID);
        if (modelload == null)
        {
            AddModelLoad();
        }
        ShowCardInfo();
    }

    /// <summary>
    /// Hides the view while it is rebuilt and destroys the previous items. The suggested list is
    /// de-duplicated and zero entries are skipped; for example, SuggestList [a, b, a, 0] becomes
    /// [a, b, 0] and yields two items. Each item is scaled to 0.75, can drag the scroll view, and
    /// sends OnWuCardBtnClick with its own GameObject when clicked.
    /// </summary>
    private void SetupWuScrollPanel()
    {
        WuScrollView.SetActive(false);
        DestoryItem(wuList);
        wuList.Clear();
        List<int> s = CommonData.Instance.KingSettingDataTable.Data[SpecialTimeBossChoicePage.choiceLevel].SuggestList;
        checkWuList.Clear();
        foreach (int damy in s)
        {
            if (!checkWuList.Contains(damy))
            {
                checkWuList.Add(damy);
            }
        }
        for (int i = 0; i < checkWuList.Count; i++)
        {
            if (checkWuList[i] != 0)
            {
                GameObject obj = NGUITools.AddChild(WuScrollView, cardPref);
                obj.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
                obj.AddComponent<UIDragScrollView>();
                WuItem item = obj.GetComponent<WuItem>();
                item.parent = gameObject;
                obj.AddComponent<UIButtonMessage>();
                obj.GetComponent<UIButtonMessage>().target = gameObject;
                obj.GetComponent<UIButtonMessage>().functionName = "OnWuCardBtnClick";
                item.SetItem(checkWuList[i]);
                wuList.Add(obj);
            }
        }
        StartCoroutine(RunSetScrollView(delayTime, WuScrollView, WuScrollBar));
    }

    /// <summary>
    /// The scroll bar is set before the wait. After the wait the grid is enabled so the new
    /// children are laid out, the view is re-anchored to the top and reset, and only then is it
    /// shown, so the player never sees the unsorted layout.
    /// </summary>
    IEnumerator RunSetScrollView(float wt, GameObject scrollView, GameObject scrollBar)
    {
        scrollBar.GetComponent<UIScrollBar>().value = 0.02f;
        yield return new WaitForSeconds(wt);
        scrollView.GetComponent<UIGrid>().enabled = true;
        scrollView.GetComponent<UIScrollView>().contentPivot = UIWidget.Pivot.Top;
        scrollView.GetComponent<UIScrollView>().ResetPosition();
        scrollBar.GetComponent<UIScrollBar>().value = 0.01f;
        scrollView.SetActive(true);
    }

    /// <summary>
    /// Destroys each live entry. The list itself is not emptied, so callers clear it themselves.
    /// </summary>
    private void DestoryItem(List<GameObject> gList)
    {
        if ((gList != null) && (gList.Count > 0))
        {
            foreach (GameObject item in gList)
            {
                if (item != null)
                {
                    Destroy(item);
                }
            }
        }
    }

    /// <summary>
    /// Collects the kind ID of each filled general slot, which is InfoID rounded down to a multiple
    /// of 100; for example 123456 becomes 123400.
    /// </summary>
    public void SetupFettersScrollPanel()
    {
        List<int> tempList = new List<int>();
        for (int i = 0; i < MaxGeneral; i++)
        {
            if (GameApp.Instance.SelfData.CardGroupDataList[TargetGroupID][i] != null)
            {
                int temp = GameApp.Instance.SelfData.CardGroupDataList[TargetGroupID][i].InfoID;
                tempList.Add((temp / 100) * 100);
            }
        }
        tempList.Clear();
        tempList = null;
    }

    /// <summary>
    /// For every slot that has a model, writes a fixed four-line stat text into its label. The loop
    /// runs over modelList.Count, so that count must not exceed the three LabelObj entries.
    /// </summary>
    private void ShowCardInfo()
    {
        for (int i = 0; i < modelload.modelList.Count; i++)
        {
            if (modelload.modelList[i] != null)
            {
                LabelObj[i].text = "Hp : 9999" + "\n" + "Str : 9999" + "\n" + "Int : 9999" + "\n" + "Sp : 9999";
            }
        }
    }

    /// <summary>
    /// The clip width is the virtual screen width minus 300, with a height of 145; on the 1138-wide
    /// example from GetGameeScreenSize that gives 838. ShowMartial waits a frame so the new clip
    /// region is in place first.
    /// </summary>
    private void SetupScrollPanel()
    {
        ScrollPanel scrollPanel = martialScrollPanel.GetComponent<ScrollPanel>();
        scrollPanel.Panel.baseClipRegion = new Vector4(0, 0, GetGameeScreenSize().x - 300, 145f);

        CDaemon.CallAfterOneFrame(() => ShowMartial());
    }

    /// <summary>
    /// Selects the comparer used for GeneralList (0 level, 1 star, 2 quality, 3 force, 4 camp) and
    /// indexes sortLabelID.
    /// </summary>
    private int SortType;

    /// <summary>
    /// Prefab for suggested items; SetupWuScrollPanel expects it to carry a WuItem component.
    /// </summary>
    public GameObject cardPref;

    /// <summary>
    /// The first pass after a build creates one button per selector card and fills CardSortFragment
    /// and MartialOverview. Every pass then splits the cards into GeneralList (non-fragments),
    /// CallList (fragments with enough owned to summon) and FragmentList. They are joined as
    /// summonable fragments, then generals sorted by SortType, then other fragments sorted by
    /// progress. During a tutorial step, the first cards that can surpass or rank up are moved to
    /// the front.
    /// </summary>
    private void ShowMartial()
	{
		if (!LoadCardObj)
		{
			// The button count equals the selector list count, which the binding loop below relies
			// on.
			martialList = martialScrollPanel.GetComponent<ScrollPanel>().init(GetSurpassSelectorList().Count, CardButton, UIScrollView.Movement.Horizontal);
            LoadCardObj = true;
            int index = 0;
			foreach(Card card in GetSurpassSelectorList())
			{
				if (!CardSortFragment.ContainsKey(card.InfoID))
				{
					CardSortFragment[card.InfoID] = index;
				}
				index ++;

                // A fragment's surpass data is looked up through the default card it summons, so
                // fragments and owned generals of the same kind land under the same MaxTimes key.
                int cardID = 0;
                if (card.Info.Type == CardType.Fragment)
                {
                    cardID = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.InfoID)).InfoID;
                }
                else
                {
                    cardID = card.InfoID;
                }

				if (!MartialOverview.ContainsKey(CommonData.Instance.SurpassDataTable.GetSurpassData(cardID).MaxTimes))
				{
					MartialOverview[CommonData.Instance.SurpassDataTable.GetSurpassData(cardID).MaxTimes] = new List<Card>();
				}
				MartialOverview[CommonData.Instance.SurpassDataTable.GetSurpassData(cardID).MaxTimes].Add(card);
			}
		}

        // Fresh lists every pass, so the sort buttons can null them first and call this again
        // without stale entries.
        GeneralList = new List<Card>();
		CallList = new List<Card>();
		FragmentList = new List<Card>();
		foreach (Card card in GetSurpassSelectorList())
		{
			if (card.Info.Type != CardType.Fragment)
			{
				GeneralList.Add(card);
			}
			else
			{
                // A fragment goes into CallList when the owned count reaches the summon cost for
                // its card's star. For example, need 30 and owned 30 means it is summonable; owned
                // 29 sends it to FragmentList.
                int need = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.Info.ID)).Star);
                int owned = GameApp.Instance.SelfData.fragment[card.InfoID];

                if (owned >= need)
                {
                    CallList.Add(card);
                }
				else
				{
					FragmentList.Add(card);
				}
			}
		}
        // Only during a tutorial step: finds generals that can surpass or rank up and orders them,
        // lowest star first for surpass and lowest charge first for rank-up, so the cheapest one
        // is shown first.
        if(CourseManager.Step!= string.Empty)
        {
            ChooseSurpassCard(GeneralList);
            CanSurpassCards.Sort((Card x, Card y) => { return PriceWithSurpass(x, y); });
            CallList.Sort((Card x, Card y) => { return PriceWithCall(x, y); });
            ChooseRankUpCard(GeneralList);
            CanRankUpCards.Sort((Card x, Card y) => { return PriceWithRankUp(x, y); });
        }

        

        // Every comparer below puts higher values first; see the individual methods for their
        // tiebreak order.
        if (SortType == 0)
            GeneralList.Sort((Card x, Card y) => { return LevelGeneralSort(x, y); });
        else if (SortType == 1)
            GeneralList.Sort((Card x, Card y) => { return StarGeneralSort(x, y); });
        else if (SortType == 2)
            GeneralList.Sort((Card x, Card y) => { return QualityGeneralSort(x, y); });
        else if (SortType == 3)
            GeneralList.Sort((Card x, Card y) => { return ForceGeneralSort(x, y); });
        else if (SortType == 4)
            GeneralList.Sort((Card x, Card y) => { return TypeGeneralSort(x, y); });

        FragmentList.Sort((Card x, Card y) => { return Fragmant(x, y); });
        // CallList already holds the summonable fragments, so the final order is summonable, then
        // generals, then fragments. For example, 2 summonable, 5 generals and 3 fragments take
        // positions 0-1, 2-6 and 7-9.
        CallList.AddRange(GeneralList);
        CallList.AddRange(FragmentList);
        if (CourseManager.Step != string.Empty)
        {

            // Remove then Insert moves the card rather than duplicating it. Event 22 puts the
            // surpass card first; otherwise it goes to position 1. The rank-up move below runs
            // afterwards, so with both present and event 21 the rank-up card takes position 0 and
            // pushes the surpass card down by one.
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

        

        // CallList holds every selector card, so its count matches the buttons created in the
        // first pass and i stays inside martialList.
        for (int i = 0; i < CallList.Count; i++)
        {
            if (martialList[i] != null)
            {
                // During a tutorial step the drag-scroll component is removed so the list cannot
                // scroll away from the highlighted card. Outside a step it is added back if
                // missing.
                if (CourseManager.Step != string.Empty && martialList[i].GetComponent<UIDragScrollView>() != null)
                {
                    DestroyObject(martialList[i].GetComponent<UIDragScrollView>());
                }

                if (martialList[i].GetComponent<UIDragScrollView>() == null && CourseManager.Step == string.Empty)
                {
                    martialList[i].AddComponent<UIDragScrollView>();
                }

                // Fragment buttons lose their drag component so they cannot be dropped into a team
                // slot. General buttons get a STBDragRoleBtn bound to this card that clones on
                // drag and moves vertically toward the TeamRoleSelector.
                if (CallList[i].Info.Type == CardType.Fragment)
                {
                    if (martialList[i].GetComponent<STBDragRoleBtn>() != null)
                    {
                        DestroyObject(martialList[i].GetComponent<STBDragRoleBtn>());
                    }
                }
                else
                {
                    if (martialList[i].GetComponent<STBDragRoleBtn>() == null)
                    {
                        roleBtn = martialList[i].AddComponent<STBDragRoleBtn>();
                    }
                    else
                    {
                        roleBtn = martialList[i].GetComponent<STBDragRoleBtn>();
                    }
                    roleBtn.groupCardButton = martialList[i].GetComponent<STBGroupCardButton>();
                    roleBtn.cardData = CallList[i];
                    roleBtn.teamRoleSelector = widgetCollector.gameObject.GetComponent<TeamRoleSelector>();
                    roleBtn.restriction = UIDragDropItem.Restriction.Vertical;
                    roleBtn.cloneOnDrag = true;
                }

                martialList[i].transform.localScale = Vector3.one * 0.9f;
                martialList[i].GetComponent<STBGroupCardButton>().Panel = panel;
                martialList[i].GetComponent<STBGroupCardButton>().Parent = widgetCollector.gameObject;
                martialList[i].GetComponent<STBGroupCardButton>().contingentPage = gameObject.GetComponent<STBContingentPage>();
                
                martialList[i].GetComponent<STBGroupCardButton>().ShowCardData(CallList[i]);

                MainUIGeneral.AddCourseButton(martialList[i], "STBContingentPage", String.Format("martial_{0}", i));
                MainUIGeneral.AddUIButtonSoundPlayer(martialList[i], MainUIGeneral.SoundAgree);

                // Puts the collector and all of its children, inactive ones included, on the
                // "PCName" layer so the buttons configured above share that layer.
                widgetCollector.gameObject.layer = LayerMask.NameToLayer("PCName");
                Transform[] trans = widgetCollector.gameObject.GetComponentsInChildren<Transform>(true);
                foreach (Transform tr in trans)
                {
                    tr.gameObject.layer = widgetCollector.gameObject.layer;
                }
            }
        }
    }

    /// <summary>
    /// Filled by ChooseRankUpCard and ChooseSurpassCard during tutorial steps; ShowMartial moves
    /// their first entries forward.
    /// </summary>
    private List<Card> CanRankUpCards;
    private List<Card> CanSurpassCards;
    /// <summary>
    /// Only cards at max level that have first rank-up data are considered. Each material is
    /// expanded into one of three need lists: plain card IDs, tear materials, or dismantle
    /// materials (those with m_Dismantle == 0). Each need list is matched against a copy of its
    /// pool, and unmatched entries of one pool carry into the next. The card is added when the last
    /// check that ran succeeded. If all three need lists are empty, isContainsCard keeps its
    /// initial false and the card is not added.
    /// </summary>
    private void ChooseRankUpCard(List<Card> CardList)
    {
        CanRankUpCards = new List<Card>();
        foreach (Card card in CardList)
        {
            RankupData cardData = CommonData.Instance.RankupDataTable.GetFirstRankupData(card.InfoID);
            if (cardData != null && card.Level >= card.Info.MaxLevel)
            {

                CourseNeedCardList = new List<int>();
                CourseNeedCardTearList = new List<int>();
                CourseNeedDismantleList = new List<int>();
                bool isContainsCard = false;
                for (int i = 0; i < cardData.m_Materials.Count; i++)
                {
                    if (cardData.m_Materials[i] != 0)
                    {
                        if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(cardData.m_Materials[i]) && CommonData.Instance.ExtraMaterialTable.Data[cardData.m_Materials[i]].m_Dismantle == 0)
                        {
                            List<int> dismantle = CommonData.Instance.ExtraMaterialTable.Data[cardData.m_Materials[i]].m_NeedCardList;
                            // m_NeedCardList is read as (card id, count) pairs, and each id is
                            // repeated count times; for example [501, 2, 502, 1] adds 501, 501,
                            // 502. Pairs with id 0 are skipped, and an odd trailing entry is
                            // ignored by the Count / 2 bound.
                            for (int j = 0; j < dismantle.Count / 2; j++)
                            {
                                if (dismantle[j * 2] != 0)
                                {
                                    for (int k = 0; k < dismantle[j * 2 + 1]; k++)
                                    {
                                        CourseNeedDismantleList.Add(dismantle[j * 2]);
                                    }
                                }

                            }
                        }
                        else if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(cardData.m_Materials[i]))
                        {
                            List<int> dismantle = CommonData.Instance.ExtraMaterialTable.Data[cardData.m_Materials[i]].m_NeedCardList;
                            for (int j = 0; j < dismantle.Count / 2; j++)
                            {
                                if (dismantle[j * 2] != 0)
                                {
                                    for (int k = 0; k < dismantle[j * 2 + 1]; k++)
                                    {
                                        CourseNeedCardTearList.Add(dismantle[j * 2]);
                                    }
                                }

                            }

                        }
                        else
                        {
                            CourseNeedCardList.Add(cardData.m_Materials[i]);
                        }
                    }


                }
                    // Copies, so the Remove calls below consume items without touching the stored
                    // pools; a null pool counts as empty.
                    List<int> CardsRankUp = new List<int>();
                    List<int> CardsRankUpTear = new List<int>();
                    List<int> CardsRankUpDismantle = new List<int>();
                    CardsRankUp.AddRange(leastRankUpCard ?? new List<int>());
                    CardsRankUpTear.AddRange(leastRankUpTearCard ?? new List<int>());
                    CardsRankUpDismantle.AddRange(leastDismantleCard ?? new List<int>());
                    bool isContanisCardsLeftCount = true;
                    bool isContanisCardsLeftTearCount = true;
                    for (int i = 0; i < CourseNeedCardList.Count; i++)
                    {
                        isContainsCard = false;
                        // Remove inside the foreach is followed at once by break, so the
                        // enumerator never advances after the list changes. Each need consumes one
                        // matching item, so two identical needs require two identical items.
                        foreach (int materialId in CardsRankUp)
                        {
                            if (materialId == CourseNeedCardList[i])
                            {
                                CardsRankUp.Remove(materialId);
                                isContainsCard = true;
                                break;
                            }
                            else
                            {
                                isContainsCard = false;
                            }
                        }                        
                        if (!isContainsCard)
                        {
                            isContanisCardsLeftCount = false;
                            break;
                        }                        
                    }
                    if (isContanisCardsLeftCount)
                    {
                        // Plain items left over after the card needs are also allowed to satisfy
                        // tear needs.
                        CardsRankUpTear.AddRange(CardsRankUp);
                        for (int i = 0; i < CourseNeedCardTearList.Count; i++)
                        {
                            isContainsCard = false;
                            foreach (int materialId in CardsRankUpTear)
                            {
                                if (materialId == CourseNeedCardTearList[i])
                                {
                                    CardsRankUpTear.Remove(materialId);
                                    isContainsCard = true;
                                    break;
                                }
                                else
                                {
                                    isContainsCard = false;
                                }
                            }
                            if (!isContainsCard)
                            {
                                isContanisCardsLeftTearCount = false;
                                break;
                            }
                        }
                        if (isContanisCardsLeftTearCount)
                        {
                            // Leftovers from the tear pool likewise count toward dismantle needs.
                            CardsRankUpDismantle.AddRange(CardsRankUpTear);
                            for (int i = 0; i < CourseNeedDismantleList.Count; i++)
                            {
                                isContainsCard = false;
                                foreach (int materialId in CardsRankUpDismantle)
                                {
                                    if (materialId == CourseNeedDismantleList[i])
                                    {
                                        CardsRankUpDismantle.Remove(materialId);
                                        isContainsCard = true;
                                        break;
                                    }
                                    else
                                    {
                                        isContainsCard = false;
                                    }
                                }
                                if (!isContainsCard)
                                {
                                    break;
                                }
                            }
                    }                    
                }

                // Reflects the last need checked, which is true only when every check that ran
                // found its item.
                if (isContainsCard)
                {
                    CanRankUpCards.Add(card);
                }
                CardsRankUp = null;

            }
        }
    }
    /// <summary>
    /// A card qualifies when the owned fragments of its surpass FragmentID reach the cost for the
    /// next star; for example, need 20 and owned 25 qualifies.
    /// </summary>
    private void ChooseSurpassCard(List<Card> CardList)
    {
        CanSurpassCards = new List<Card>();
        foreach (Card card in CardList)
        {
            int need = CommonData.Instance.GameSettings.SurpassFragment(card.Star + 1);
            int owned = GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(card.Info.ID).FragmentID];
            if (owned >= need)
            {
                CanSurpassCards.Add(card);
            }
        }
    }
    /// <summary>
    /// Ascending by star, so lower-star cards come first. PriceWithSurpass gives the same order,
    /// since the +1 cancels out.
    /// </summary>
    private int PriceWithCall(Card x, Card y)
    {
        return x.Star - y.Star;
    }
    private int PriceWithSurpass(Card x, Card y)
    {
        return (x.Star + 1) - (y.Star + 1);
    }
    /// <summary>
    /// Ascending by the first rank-up's m_Charge, cheapest first.
    /// </summary>
    private int PriceWithRankUp(Card x, Card y)
    {
        return CommonData.Instance.RankupDataTable.GetFirstRankupData(x.InfoID).m_Charge - CommonData.Instance.RankupDataTable.GetFirstRankupData(y.InfoID).m_Charge;
    }

    /// <summary>
    /// Stays true across sort-button rebuilds so the buttons are reused. FakeHiding resets it so
    /// the next build creates new buttons and re-reads the card order.
    /// </summary>
    private bool LoadCardObj = false;
    /// <summary>
    /// 获取将领
    /// </summary>
    /// <returns></returns>
    public List<Card> GetGeneralList()
    {
        // Replaces the GeneralList field with the non-fragment selector cards sorted by SortType
        // and returns that same instance. Both info pages browse this list, and a later
        // ShowMartial or RunSetAutoWu will replace or re-sort the field.
        GeneralList = new List<Card>();
        foreach (Card card in GetSurpassSelectorList())
        {
            if (card.Info.Type != CardType.Fragment)
            {
                GeneralList.Add(card);
            }

        }
        if (SortType == 0)
            GeneralList.Sort((Card x, Card y) => { return LevelGeneralSort(x, y); });
        else if (SortType == 1)
            GeneralList.Sort((Card x, Card y) => { return StarGeneralSort(x, y); });
        else if (SortType == 2)
            GeneralList.Sort((Card x, Card y) => { return QualityGeneralSort(x, y); });
        else if (SortType == 3)
            GeneralList.Sort((Card x, Card y) => { return ForceGeneralSort(x, y); });
        else if (SortType == 4)
            GeneralList.Sort((Card x, Card y) => { return TypeGeneralSort(x, y); });

        return GeneralList;
    }
    /// <summary>
    /// Quality descending, then level descending, then star descending, and finally the selector
    /// order ascending so that ties keep a stable order.
    /// </summary>
    int HaveGeneralSort(Card x, Card y)
    {
        if (x.Info.QualityValue == y.Info.QualityValue)
        {
            if (x.Level == y.Level)
            {
                if (x.Star == y.Star)
                {
                    if (CardSortFragment[x.InfoID] == CardSortFragment[y.InfoID])
                        return 0;
                    return CardSortFragment[x.InfoID] - CardSortFragment[y.InfoID];
                }
                return y.Star - x.Star;
            }
            return y.Level - x.Level;
        }
        return y.Info.QualityValue - x.Info.QualityValue;
    }

    /// <summary>
    /// Returns 0 for every pair, so the HpSort check at the top of each comparer always falls
    /// through to the next key.
    /// </summary>
    int HpSort(Card x, Card y)
    {
        return 0;
    }

    /// <summary>
    /// Level descending, then quality, then star. For example, levels 30 and 25 return 25 - 30 =
    /// -5, so the level-30 card sorts first.
    /// </summary>
    int LevelGeneralSort(Card x, Card y)
    {
        if (HpSort(x, y) != 0)
            return HpSort(x, y);
        if (x.Level == y.Level)
        {
            if (x.Info.QualityValue == y.Info.QualityValue)
            {
                if (x.Star == y.Star)
                    return 0;
                return y.Star - x.Star;
            }
            return y.Info.QualityValue - x.Info.QualityValue;
        }
        return y.Level - x.Level;
    }

    /// <summary>
    /// Star descending, then quality, then level.
    /// </summary>
    int StarGeneralSort(Card x, Card y)
    {
        if (HpSort(x, y) != 0)
            return HpSort(x, y);
        if (x.Star == y.Star)
        {
            if (x.Info.QualityValue == y.Info.QualityValue)
            {
                if (x.Level == y.Level)
                    return 0;
                return y.Level - x.Level;
            }
            return y.Info.QualityValue - x.Info.QualityValue;
        }
        return y.Star - x.Star;
    }

    /// <summary>
    /// Quality descending, then star, then level.
    /// </summary>
    int QualityGeneralSort(Card x, Card y)
    {
        if (HpSort(x, y) != 0)
            return HpSort(x, y);
        if (x.Info.QualityValue == y.Info.QualityValue)
        {
            if (x.Star == y.Star)
            {
                if (x.Level == y.Level)
                    return 0;
                return y.Level - x.Level;
            }
            return y.Star - x.Star;
        }
        return y.Info.QualityValue - x.Info.QualityValue;
    }

    int ForceGeneralSort(Card x, Card y)
    {
        if (HpSort(x, y) != 0)
            return HpSort(x, y);
        // The same score as Power, using integer division. For example, HP 1000, skill 300, attack
        // 200 and int 101 give 500 + 100 + 150 = 750.
        int xForce = x.HealthPoint / 2 + x.SKillPoint / 3 + (x.AttackValue + x.IntPoint) / 2;
        int yForce = y.HealthPoint / 2 + y.SKillPoint / 3 + (y.AttackValue + y.IntPoint) / 2;

        if (xForce == yForce)
        {
            if (x.Info.QualityValue == y.Info.QualityValue)
            {
                if (x.Star == y.Star)
                {
                    if (x.Level == y.Level)
                        return 0;
                    return y.Level - x.Level;
                }
                return y.Star - x.Star;
            }
            return y.Info.QualityValue - x.Info.QualityValue;
        }
        return yForce - xForce;
    }

    /// <summary>
    /// Camp descending. Within one camp, cards later in the selector order come first, the reverse
    /// of HaveGeneralSort.
    /// </summary>
    int TypeGeneralSort(Card x, Card y)
    {
        if (HpSort(x, y) != 0)
            return HpSort(x, y);
        if (x.Info.Camp == y.Info.Camp)
        {
            if (CardSortFragment[x.InfoID] == CardSortFragment[y.InfoID])
                return 0;
            return CardSortFragment[y.InfoID] - CardSortFragment[x.InfoID];
        }
        return y.Info.Camp - x.Info.Camp;
    }

    /// <summary>
    /// Compares owned/needed summon progress and uses only the sign, so the card closer to
    /// summoning comes first. For example, 15/30 = 0.5 against 10/10 = 1.0 returns 1, placing card2
    /// first. Equal ratios fall back to the selector order.
    /// </summary>
    int Fragmant(Card card1, Card card2)
    {
        int card1Result = 0;
        int card2Result = 0;
        int card1Need = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card1.Info.ID)).Star);
        int card2Need = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card2.Info.ID)).Star);
        int card1Owned = GameApp.Instance.SelfData.fragment[card1.InfoID];
        int card2Owned = GameApp.Instance.SelfData.fragment[card2.InfoID];
        float sortValue1 = 0.0f;
        float sortValue2 = 0.0f;
        sortValue1 = card1Owned * 1.0f / card1Need * 1.0f;
        sortValue2 = card2Owned * 1.0f / card2Need * 1.0f;
        if (sortValue2 > sortValue1)
        {
            card2Result = 1;
        }
        else if (sortValue1 > sortValue2)
        {
            card1Result = 1;
        }
        if ((card2Result - card1Result) == 0)
        {
            return CardSortFragment[card1.InfoID] - CardSortFragment[card2.InfoID];
        }
        return card2Result - card1Result;
    }

    /// <summary>
    /// Per-card need lists rebuilt inside ChooseRankUpCard; FakeHiding nulls them.
    /// </summary>
    private List<int> CourseNeedCardList;
    private List<int> CourseNeedCardTearList;
    private List<int> CourseNeedDismantleList;

    /// <summary>
    /// Material pools that ChooseRankUpCard matches against; a null pool is treated as empty.
    /// </summary>
    List<int> leastRankUpCard;
    List<int> leastRankUpTearCard;
    List<int> leastDismantleCard;


    /// <summary>
    /// Returns one card per summonable kind, in summonCardInfoIds order. For each kind it takes the
    /// first album card whose InfoID rounded down to 100 equals the kind (for example 100305
    /// becomes 100300); otherwise it uses a default card made from that kind's FragmentID. Null
    /// results and cards with ID "-1" are skipped. A new list is built on every call.
    /// </summary>
    List<Card> GetSurpassSelectorList()
    {
        List<Card> surpassSelectorCardList = new List<Card>();
        {
            List<Card> cardSelectorCardList = new List<Card>();
            cardSelectorCardList.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);

            ReadOnlyCollection<int> SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;
            for (int i = 0; i < SurpassCardList.Count; i++)
            {                
                Card card = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(item => SurpassCardList[i] == (item.InfoID / 100) * 100);
				card = card ?? MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[i]).FragmentID);
                if (card != null && card.ID != "-1")
                {
                    surpassSelectorCardList.Add(card);
                }
            }
        }
        return surpassSelectorCardList;
    }

    /// <summary>
    /// The tutorial step advances before validation, so it advances even when FormCardGroup rejects
    /// the group and the page stays open. On success the dirty flag is cleared and this page is
    /// popped.
    /// </summary>
    public void OnBackClicked()
    {
        CourseManager.Instance.NextStepForSendMessage();
        // 检查卡组数据是否合法
        if (
            !GameApp.Instance.MsgHandler.FormCardGroup(TargetGroupID, GameApp.Instance.SelfData.CardGroupList[TargetGroupID]))
        {
            ShowNoMainGereralChoose();
            return;
        }

        GameApp.Instance.SelfData.IsCardGroupListDirty = false;

        manager.PopPage();
        isPopPage = false;
    }

    /// <summary>
    /// IsClickBtn together with BtnClickCD acts as a shared debounce for page buttons. The info
    /// prefab is placed at z = -600 so it sits in front of the page content.
    /// </summary>
    private void OnQAInfoBtn() 
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            GameObject obj = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            PageQAInfo info = obj.GetComponent<PageQAInfo>();
            info.ShowInfo(507014);
            obj.transform.localPosition = Vector3.back * 600;
        }
    }

    /// <summary>
    /// Clears existing onClick handlers first, so calling it again on a rebuilt widget does not
    /// stack duplicate OnBtnClicked handlers.
    /// </summary>
    private void SetupBtn(GameObject button, string courseNumber)
    {
        UIButton uiBtn = button.GetComponent<UIButton>();
        uiBtn.onClick.Clear();
        EventDelegate.Add(uiBtn.onClick, OnBtnClicked);
        
        MainUIGeneral.AddCourseButton(button, "STBContingentPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    private void SetupBtn(GameObject button, string courseNumber, int ID)
    {
        if (button.GetComponentInChildren<UILabel>() != null)
        {
            button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(ID);
        }
        UIButton uiBtn = button.GetComponent<UIButton>();
        uiBtn.onClick.Clear();
        EventDelegate.Add(uiBtn.onClick, OnBtnClicked);

        MainUIGeneral.AddCourseButton(button, "STBContingentPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Like SetupBtn, but without the double-click preventer, so group buttons rely only on the
    /// IsClickBtn debounce.
    /// </summary>
    private void SetupBtnTeam(GameObject button, string courseNumber)
    {
        UIButton uiBtn = button.GetComponent<UIButton>();
        uiBtn.onClick.Clear();
        EventDelegate.Add(uiBtn.onClick, OnBtnClicked);

        MainUIGeneral.AddCourseButton(button, "STBContingentPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }

    /// <summary>
    /// Called when the last stat panel finishes its close tween. It moves every panel that has a
    /// model to y = -500 and restores scale 1, which undoes the scale-0 start that the open
    /// animation needs.
    /// </summary>
    void ScaleFinish()
    {
        for (int i = 0; i < InfoObj.Count; i++)
        {
            if (modelload.modelList[i] != null)
            {
                InfoObj[i].transform.localPosition = new Vector3(InfoObj[i].transform.localPosition.x, -500f, InfoObj[i].transform.localPosition.z);
                InfoObj[i].transform.localScale = Vector3.one;
            }
        }
    }
    /// <summary>
    /// HideUI hides the models and panel without destroying them. ShowUI restores both and re-runs
    /// SetupScrollPanel, so ShowMartial rebinds the existing buttons with LoadCardObj still true.
    /// </summary>
    private void HideUI()
    {
        if (modelload != null)
        {
            modelload.AllModel.SetActive(false);
        }
        panel.SetActive(false);
    }

    public void ShowUI()
    {
        if (modelload != null)
        {
            modelload.AllModel.SetActive(true);
        }
        panel.SetActive(true);
        ChangeCombat();
        SetupScrollPanel();
    }

    /// <summary>
    /// src is the item GameObject sent by UIButtonMessage. Level data comes from
    /// CollectionDataTable by the item id, and SurpassTimes is set to WakeupStarLimit + 10 on the
    /// CardButton's card. HideUI runs a frame later, after the info page is pushed, and ShowUI runs
    /// again when that page is left.
    /// </summary>
    void OnWuCardBtnClick(GameObject src)
    {
        GameObject obj = src.GetComponent<WuItem>().CardBtn;
        int cardkind = src.GetComponent<WuItem>().id;
        UICardInfoPage cardInfoPage = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
        cardInfoPage.OnCardInfoPageLeave = ShowUI;
        Card linshi = obj.GetComponent<CardButton>().QualityBtnCard;
        int star = CommonData.Instance.CollectionDataTable.Data[cardkind].STAR;
        int level = CommonData.Instance.CollectionDataTable.Data[cardkind].LV;
        linshi.SurpassTimes = GameApp.Instance.SelfData.WakeupStarLimit + 10;
        linshi.Level = level;
        cardInfoPage.AtlasCardInfo(linshi);
        CDaemon.CallAfterFrames(1, () => HideUI());
    }

    /// <summary>
    /// Like GoToInfoPage, but this page is only hidden a frame later, not torn down, and ShowUI
    /// brings it back when the info page is left.
    /// </summary>
    public void OnCardBtnClick(Card showCard) 
    {
        Main.Instance.topFrame.modelCamera.enabled = false;
        Main.Instance.topFrame.infomodelcamera.enabled = true;

        UICardInfoPage cardInfoPage = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
        cardInfoPage.OnCardInfoPageLeave = ShowUI;
        cardInfoPage.SetCardList(GetGeneralList());
        if (showCard.Info.Type == CardType.Fragment)
        {
            showCard = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(showCard.Info.ID));
        }
        cardInfoPage.DisplayCardInfo(showCard, true , true);
        CDaemon.CallAfterFrames(1, () => HideUI());
    }

    /// <summary>
    /// The shared debounce runs first, then the method dispatches on the identity of the clicked
    /// button's GameObject. GroupInfoBtn is handled before the isInfoOpen check, so it can always
    /// close the stat panels; every other button does nothing while they are open.
    /// </summary>
    void OnBtnClicked()//关闭按钮等的回掉 
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            GameObject btnObj = UIButton.current.gameObject;

            if (btnObj == GroupInfoBtn)
            {
                // Each slot with a model toggles its panel. Opening hides the delete buttons and
                // shows base stats plus bonuses, where a bonus is GetCardPower within the group
                // minus the card's own value. For example, base HP 1000 with a group HP of 1150
                // shows " [00FA03]+150[-]", NGUI colour markup in green. Active friend-skill tips
                // for the card's kind are appended in yellow.
                for (int i = 0; i < InfoObj.Count; i++)
                {
                    if (modelload.modelList[i] != null)
                    {
                        if (!isInfoOpen)
                        {
                            string fpnum = " [00FA03]+{0}[-]";
                            string hpBonus = string.Empty;
                            string skillBonus = string.Empty;
                            string attackBonus = string.Empty;
                            string intBonus = string.Empty;
                            int groupID = 0;
                            int currentGroup = 0;
		                    string friendSkillTips = string.Empty;

                            currentGroup = Pvp.MoneyGroupId;
                            groupID = GameApp.Instance.SelfData.CardGroupDataList[Pvp.MoneyGroupId][i].InfoID;

                            for (int j = 0; j < modelload.DeleteBtns.Count; j++)
                            {
                                modelload.DeleteBtns[j].SetActive(false);
                            }
                            // Friend skills are looked up by kind ID, the InfoID rounded down to a
                            // multiple of 100.
                            List<FriendSkillTableEntry> temp = CommonData.Instance.FriendSkillTable.FindGroupID(groupID / 100 * 100);
                            for (int n = 0; n < temp.Count; n++)
                            {
                                if (CommonData.Instance.FriendSkillTable.FindGroupIDAndActivedFromBackpack().Contains(temp[n]))
                                {
                                    friendSkillTips = friendSkillTips + "\n[FFFC00]" + CommonData.Instance.FriendSkillTipTable.Data[temp[n].m_Tip].m_Tip + "[-]";
                                }
                            }

                            hpBonus = string.Format(fpnum, FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardGroupDataList[currentGroup][i], GameApp.Instance.SelfData.CardGroupDataList[currentGroup], GameApp.Instance.SelfData.MilitarySaintLevel, true).Hp - modelload.CardsData[i].HealthPoint);
                            skillBonus = string.Format(fpnum, FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardGroupDataList[currentGroup][i], GameApp.Instance.SelfData.CardGroupDataList[currentGroup], GameApp.Instance.SelfData.MilitarySaintLevel, true).Pow - modelload.CardsData[i].SKillPoint);
                            attackBonus = string.Format(fpnum, FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardGroupDataList[currentGroup][i], GameApp.Instance.SelfData.CardGroupDataList[currentGroup], GameApp.Instance.SelfData.MilitarySaintLevel, true).Str - modelload.CardsData[i].AttackValue);
                            intBonus = string.Format(fpnum, FightingFormula.GetCardPower(GameApp.Instance.SelfData.CardGroupDataList[currentGroup][i], GameApp.Instance.SelfData.CardGroupDataList[currentGroup], GameApp.Instance.SelfData.MilitarySaintLevel, true).Int - modelload.CardsData[i].IntPoint);
                            // The panel is moved to y = 40 and scaled from 0 to 1 over 0.2 s.
                            InfoObj[i].transform.localScale = Vector3.zero;
                            InfoObj[i].transform.localPosition = new Vector3(InfoObj[i].transform.localPosition.x, 40f, InfoObj[i].transform.localPosition.z);
                            TweenScale.Begin(InfoObj[i], 0.2f, Vector3.one);
                            LabelObj[i].text = "\n" + string.Format(MainUIGeneral.FormatString(5000122), modelload.CardsData[i].HealthPoint) + hpBonus + "\n" + 
                                               string.Format(MainUIGeneral.FormatString(5000123), modelload.CardsData[i].SKillPoint) + skillBonus + "\n" + 
                                               string.Format(MainUIGeneral.FormatString(5000124), modelload.CardsData[i].AttackValue) + attackBonus + "\n" + 
                                               string.Format(MainUIGeneral.FormatString(5000125), modelload.CardsData[i].IntPoint) + intBonus + "\n\n" + CommonData.Instance.TranslatedString(5066064) + "：" + friendSkillTips;
                            TweenScale ts = InfoObj[i].GetComponent<TweenScale>();
                            ts.onFinished.Clear();
                            InfoObj[i].GetComponentInChildren<UIScrollBar>().value = 0f;
                        }
                        else
                        {
                            for (int j = 0; j < modelload.DeleteBtns.Count; j++)
                            {
                                modelload.DeleteBtns[j].SetActive(true);
                            }
                            TweenScale.Begin(InfoObj[i], 0.2f, Vector3.zero);
                            TweenScale ts = InfoObj[i].GetComponent<TweenScale>();
                            ts.onFinished.Clear();
                            // Only the last panel's close tween calls ScaleFinish, which resets
                            // every panel at once.
                            if (i == InfoObj.Count - 1)
                            {
                                EventDelegate.Add(ts.onFinished, ScaleFinish);
                            }
                        }
                    }
                }

                if (isInfoOpen)
                {
                    isInfoOpen = false;
                }
                else
                {
                    isInfoOpen = true;
                }
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.STBContingentPage, UIButtonRecordTable.buttonName.ExpeditionGroupInfo);
            }
            else if (isInfoOpen)
            {
                return;
            }
            else if (btnObj == AtlasBtn)
            {
                FakeHiding();
                manager.PushPage("AtlasPage2");
            }
            else if (btnObj == GroupBtn_1)
            {
                // Switches the current group on both data holders and marks this button as
                // selected, then rebuilds the models. On the PvP rank path the label shows
                // Pvp.power instead of a computed group power.
                PlayerData.Instance.CurrentGroupID = 0;
                GameApp.Instance.SelfData.CurrentGroupID = 0;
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
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
                }
            }
            else if (btnObj == GroupBtn_2)
            {
                // Any earlier tip is destroyed first, so at most one tip exists. When the group is
                // not open, a tip with this group's text is created under TeamGroupTip instead of
                // switching.
                isDestory = true;
                DestoryTipImmediately();
                if (isOpenGroup_2)
                {
                    PlayerData.Instance.CurrentGroupID = 1;
                    GameApp.Instance.SelfData.CurrentGroupID = 1;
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
                        Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
                    }
                }
                else
                {
                    SetupTeamGroupTip(CommonData.Instance.TranslatedString(5040051));
                }
            }
            else if (btnObj == GroupBtn_3)
            {
                isDestory = true;
                DestoryTipImmediately();
                if (isOpenGroup_3)
                {
                    PlayerData.Instance.CurrentGroupID = 2;
                    GameApp.Instance.SelfData.CurrentGroupID = 2;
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
                        Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
                    }

                }
                else
                {
                    SetupTeamGroupTip(CommonData.Instance.TranslatedString(5040052));
                }
            }
            else if (btnObj == GroupBtn_4)
            {
                isDestory = true;
                DestoryTipImmediately();
                if (isOpenGroup_4)
                {
                    PlayerData.Instance.CurrentGroupID = 3;
                    GameApp.Instance.SelfData.CurrentGroupID = 3;
                    CheckTeamSprite(3);

                    modelload.DestoryModel();
                    modelload.GroupCards(false);
                    if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)")
                    {
                        modelload.GroupCards(true);
                        Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + Pvp.power;
                    }
                    else
                    {
                        modelload.GroupCards(false);
                        Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
                    }
                }
                else
                {
                    SetupTeamGroupTip(CommonData.Instance.TranslatedString(5040053));
                }
            }
            else if (btnObj == GroupBtn_5)
            {
                isDestory = true;
                DestoryTipImmediately();
                if (isOpenGroup_5)
                {
                    PlayerData.Instance.CurrentGroupID = 4;
                    GameApp.Instance.SelfData.CurrentGroupID = 4;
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
                        Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
                    }
                }
                else
                {
                    SetupTeamGroupTip(CommonData.Instance.TranslatedString(5040054));
                }
            }
            else if (btnObj == SortBtn)
            {
                // Slides the sort rule panel in (y = 0) or out (y = -300) and records the click.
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

                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.STBContingentPage, UIButtonRecordTable.buttonName.ExpeditionSort);
            }
            else if (btnObj == AutoBtn)
            {
                // Always runs the two-argument type 1 auto-format, which prefers suggested
                // generals, on TargetGroupID.
                CourseManager.Instance.NextStepForSendMessage();
                AutoFormat(1, TargetGroupID);
                Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.STBContingentPage, UIButtonRecordTable.buttonName.ExpeditionAuto);
            }
            else if (btnObj == AutoCombat)
            {
                // On the PvP rank path or when Pvp.IsMoneyMoney is set, the two-argument overload
                // fills the team from GeneralList with suggested generals first and calls
                // GroupCards(true). Otherwise the one-argument overload picks from all album
                // generals and calls GroupCards(false). The same split applies to the four type
                // buttons below.
                if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)" || Pvp.IsMoneyMoney)
				{
					AutoFormat(1, TargetGroupID);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
				}
				else
				{
					AutoFormat(1);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
				}
                if (isAuto)
                {
                    isAuto = false;
                    TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300, AutoContent.transform.localPosition.z));
                }
            }
            else if (btnObj == AutoSpeed)
            {
                if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)" || Pvp.IsMoneyMoney)
				{
					AutoFormat(2, TargetGroupID);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
				}
				else
				{
					AutoFormat(2);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
				}
                if (isAuto)
                {
                    isAuto = false;
                    TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300, AutoContent.transform.localPosition.z));
                }
            }
            else if (btnObj == AutoPower)
            {
                if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)" || Pvp.IsMoneyMoney)
				{
					AutoFormat(3, TargetGroupID);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
				}
				else
				{
					AutoFormat(3);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
				}
                if (isAuto)
                {
                    isAuto = false;
                    TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300, AutoContent.transform.localPosition.z));
                }
            }
            else if (btnObj == AutoDefense)
            {
                if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)" || Pvp.IsMoneyMoney)
				{
					AutoFormat(4, TargetGroupID);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
				}
				else
				{
					AutoFormat(4);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
				}
                if (isAuto)
                {
                    isAuto = false;
                    TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300, AutoContent.transform.localPosition.z));
                }
            }
            else if (btnObj == AutoWeapon)
            {
                if (manager.spritePage[manager.spritePage.Count - 2].ToString() == "PvpRankBattlePage(Clone) (PvpRankBattlePage)" || Pvp.IsMoneyMoney)
				{
					AutoFormat(5, TargetGroupID);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
				}
				else
				{
					AutoFormat(5);
                    Combat.text = CommonData.Instance.TranslatedString(5000113) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(TargetGroupID));
				}


                if (isAuto)
                {
                    isAuto = false;
                    TweenPosition.Begin(AutoContent, 0.2f, new Vector3(AutoContent.transform.localPosition.x, -300, AutoContent.transform.localPosition.z));
                }
            }
            else if (btnObj == LevelSortBtn)
            {
                // Nulling the lists and calling ShowMartial rebuilds and rebinds the existing
                // buttons in the new order, because LoadCardObj stays true. The rule panel is then
                // slid away if it was open.
                GeneralList = null;
                CallList = null;
                FragmentList = null;
                SortType = 0;
                sortLabel.text = sortLabelID[SortType];
                ShowMartial();

                if (isExpansion)
                {
                    isExpansion = false;
                    TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                }
            }
            else if (btnObj == StarSortBtn)
            {
                GeneralList = null;
                CallList = null;
                FragmentList = null;
                SortType = 1;
                sortLabel.text = sortLabelID[SortType];
                ShowMartial();

                if (isExpansion)
                {
                    isExpansion = false;
                    TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                }
            }
            else if (btnObj == ClassSortBtn)
            {
                GeneralList = null;
                CallList = null;
                FragmentList = null;
                SortType = 2;
                sortLabel.text = sortLabelID[SortType];
                ShowMartial();

                if (isExpansion)
                {
                    isExpansion = false;
                    TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                }
            }
            else if (btnObj == ForceSortBtn)
            {
                GeneralList = null;
                CallList = null;
                FragmentList = null;
                SortType = 3;
                sortLabel.text = sortLabelID[SortType];
                ShowMartial();

                if (isExpansion)
                {
                    isExpansion = false;
                    TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                }
            }
            else if (btnObj == TypeSortBtn)
            {
                GeneralList = null;
                CallList = null;
                FragmentList = null;
                SortType = 4;
                sortLabel.text = sortLabelID[SortType];
                ShowMartial();

                if (isExpansion)
                {
                    isExpansion = false;
                    TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                }
            }
            else if (btnObj == QandA_Btn)
            {
                // Tears down this page's UI, then opens the friend skill page for the group,
                // passing it the model loader.
                FakeHiding();
                FriendSkillPage friendSkillPage = (Main.Instance.PageManager.PushPage("FriendSkillPage") as FriendSkillPage);
                friendSkillPage.SetUpByModelLoad(TargetGroupID, modelload, false);
                UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.STBContingentPage, UIButtonRecordTable.buttonName.ExpeditionFriendSkill);
            }
            else if (btnObj == WuStatusBtn)
            {
                // Opening activates the window, scales it up from 0 and fills its text. Closing
                // scales it down and deactivates it only when the tween finishes. Clearing
                // onFinished each time stops an earlier close callback from hiding a window that
                // has just been reopened.
                if (!isWuStatusWinOpen)
                {
                    WuStatusWin.SetActive(true);
                    WuStatusWin.transform.localScale = Vector3.zero;
                    TweenScale.Begin(WuStatusWin, 0.2f, Vector3.one);
                    WinLimitTip.text = King.GetStatusContent(0);
                    TweenScale ts = WuStatusWin.GetComponent<TweenScale>();
                    ts.onFinished.Clear();
                }
                else
                {
                    TweenScale.Begin(WuStatusWin, 0.2f, Vector3.zero);
                    TweenScale ts = WuStatusWin.GetComponent<TweenScale>();
                    ts.onFinished.Clear();
                    EventDelegate.Add(ts.onFinished, () => 
                    {
                        WuStatusWin.SetActive(false);
                    });
                }
                
                if (isWuStatusWinOpen)
                {
                    isWuStatusWinOpen = false;
                }
                else
                {
                    isWuStatusWinOpen = true;
                }
            }
        }
    }

    /// <summary>
    /// Returns an empty string when getSkill is 0. Otherwise it formats the level's HeroTip text
    /// with getDouble.
    /// </summary>
    string GetStrSkillInfo(int levelID, int getSkill, float getDouble)
    {
        string str = string.Empty;
        if (getSkill != 0)
        {
            str = string.Format(MainUIGeneral.FormatString(CommonData.Instance.KingSettingTIPDataTable.Data[getSkill].HeroTip), getDouble);
        }
        return str;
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
    /// Re-enables every group button, then disables the one just clicked to mark it as selected. It
    /// reads UIButton.current, so it works only inside a click handler.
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
    /// Keeps the instance in Tip so DestoryTipImmediately can remove it before the next tip is
    /// created.
    /// </summary>
    void SetupTeamGroupTip(string info)
    {
        Tip = NGUITools.AddChild(TeamGroupTip, Resources.Load("UILocal/Prefabs/TeamGroupTip") as GameObject);
        TeamGroupTip tip = Tip.GetComponent<TeamGroupTip>();
        tip.ShowTip(info, string.Empty, 0);
    }

    #endregion

    #region BattleRelated

    /// <summary>
    /// After the debounce, the start is refused with a message when slot 0 is empty. When the
    /// player lacks stamina, a purchase prompt opens with ReSetStaMina as its callback. Otherwise
    /// TeamCards is written into the group, the group is submitted, the team is stored on Main, a
    /// loading box is shown, and EnterBattleEvent is invoked after delayTime.
    /// </summary>
    void ExpeditionStart()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            if (GameApp.Instance.SelfData.CardGroupList[TargetGroupID][0] == string.Empty)
            {
                UIMessageBoxInfo msg = new UIMessageBoxInfo();
                msg.title = CommonData.Instance.TranslatedString(5000031);
                msg.infomation = CommonData.Instance.TranslatedString(5070028);
                msg.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(msg, PagePanel.gameObject, (Action)null);
                return;
            }
            if (CommonData.Instance.LevelTable.Data[SpecialTimeBossChoicePage.choiceLevel].m_StaminaCost != 0 && GameApp.Instance.SelfData.Stamina < CommonData.Instance.LevelTable.Data[SpecialTimeBossChoicePage.choiceLevel].m_StaminaCost)
            {
                Main.Instance.topFrame.BuyStaminaMessage(ReSetStaMina);
                return;
            }

            // The group lists are rebuilt from TeamCards before submission, so the Card array
            // rather than the ID strings decides what is sent.
            ChangeGroupMember(TargetGroupID,TeamCards);
            GameApp.Instance.MsgHandler.FormCardGroup(TargetGroupID, GameApp.Instance.SelfData.CardGroupList[TargetGroupID]);
            GameApp.Instance.SelfData.IsCardGroupListDirty = false;
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.STBContingentPage, UIButtonRecordTable.buttonName.STBStart);
            CourseManager.Instance.NextStepForSendMessage();

            Main.Instance.CurrentGroupID = TargetGroupID;
            Main.Instance.CurrentGroup = GameApp.Instance.SelfData.CardGroupDataList[TargetGroupID];
            Main.Instance.ShowUILoadingBox("enterBattle");
            Invoke("EnterBattleEvent", delayTime);
        }
    }

    /// <summary>
    /// CurrentLevelGroup must be set first, because levelData and GetBattleLevelData both read it.
    /// AFBattleList gets the number of levels in the group.
    /// </summary>
    void EnterBattleEvent()
    {
        Main.Instance.CurrentLevelGroup = FindUseLevelGroupData();
        BattleRoundPage.AFBattleList = levelData.Length;
        BattleRoundPage.AFBattleGroupID = Main.Instance.CurrentLevelGroup.Info.m_ID;
        Main.Instance.CurrentLevel = new Level() { Info = GetBattleLevelData(), Status = LevelStatus.Enabled };

        Main.Instance.EnterBattle(0);
    }

    /// <summary>
    /// Returns the group's level whose m_ID equals the chosen level, or null when none matches.
    /// </summary>
    private LevelInfo GetBattleLevelData()
    {
        List<LevelInfo> temp = new List<LevelInfo>();
        temp.AddRange(Main.Instance.CurrentLevelGroup.Info.m_Levels);
        LevelInfo levelInfo = null;
        foreach (LevelInfo linfo in temp)
        {
            if (linfo.m_ID == SpecialTimeBossChoicePage.choiceLevel)
            {
                levelInfo = linfo;
                break;
            }
        }
        return levelInfo;
    }

    /// <summary>
    /// Builds a new array copy of the current level group's levels on every access.
    /// </summary>
    private LevelInfo[] levelData
    {
        get
        {
            List<LevelInfo> temp = new List<LevelInfo>();
            temp.AddRange(Main.Instance.CurrentLevelGroup.Info.m_Levels);
            return temp.ToArray();
        }
    }

    private List<LevelGroup> BattleData;

    /// <summary>
    /// Fetches the available levels for battle type SRBBattleType and returns the first one whose
    /// ID equals SpecialTimeBossChoicePage.ShowLevelGroup, or null when none matches. Entries
    /// without Info are skipped.
    /// </summary>
    private LevelGroup FindUseLevelGroupData()
    {
        LevelGroup levelGroup = null;
        BattleData = GameApp.Instance.SelfData.GetKingAvaliableLevels(SRBBattleType, 0, true);
        for (int i = 0; i < BattleData.Count; i++)
        {
            LevelGroup temp = BattleData[i];
            if (temp.Info != null && temp.Info.m_ID == SpecialTimeBossChoicePage.ShowLevelGroup)
            {
                levelGroup = temp;
                break;
            }
        }
        return levelGroup;
    }

    List<string> ChangeGroupMember(int groupIndex, Card[] cardSelect)
    {
        // Works on a copy of the group's IDs and writes it back as a new list at the end. Both
        // flags start true, so all MaxSelect slots of the copy are blanked before refilling.
        List<string> temp = new List<string>();
        temp.AddRange(CardGroupsID[groupIndex]);

        bool isCleanGeneral = true;
        bool isCleanEquipment = true;
        for (int i = 0; i < cardSelect.Length; i++)
        {
            if (cardSelect[i] != null)
            {
                if (cardSelect[i].Info.Type == CardType.General)
                {
                    isCleanGeneral = true;
                }
                if (cardSelect[i].Info.Type == CardType.Equipment)
                {
                    isCleanEquipment = true;
                }
            }
        }

        if (isCleanGeneral)
        {
            for (int i = 0; i < MaxGeneral; i++)
            {
                temp[i] = string.Empty;
            }
        }


        if (isCleanEquipment)
        {
            for (int i = MaxGeneral; i < MaxSelect; i++)
            {
                temp[i] = string.Empty;
            }
        }

        // Generals are packed from slot 0 and equipment from slot MaxGeneral. A null at index i <
        // MaxGeneral still advances the general counter, which keeps the gap. For example, [A,
        // null, B] gives slots "A", "", "B".
        int countGeneral = 0;
        int countEquipment = MaxGeneral;

        for (int i = 0; i < cardSelect.Length; i++)
        {
            if (cardSelect[i] != null)
            {
                if (cardSelect[i].Info.Type == CardType.General)
                {
                    temp[countGeneral] = cardSelect[i].ID;
                    countGeneral++;
                }
                if (cardSelect[i].Info.Type == CardType.Equipment)
                {
                    temp[countEquipment] = cardSelect[i].ID;
                    countEquipment++;
                }
            }
            else
            {
                if (i < MaxGeneral)
                {
                    countGeneral++;
                }
                else
                {
                    countEquipment++;
                }
            }
        }

        CardGroupsID[groupIndex] = temp;
        return CardGroupsID[groupIndex];
    }

    /// 自动编队
    void AutoFormat(int type)
    {
        // Works on every general in the album, not only the selector list. Types 0 and 1 take the
        // three strongest by Power. Types 2 to 5 keep only camps 1 to 4 and change the team only
        // when at least one card matches, so an empty camp leaves the team as it was. In every
        // case the type is recorded in GroupTeamID.
        List<Card> wantList = new List<Card>();
        foreach (Card card in AllCardList)
        {
            if (card.Info.Type == CardType.General)
            {
                wantList.Add(card);
            }
        }
        switch (type)
        {
            case 0:
            case 1:
                ClearCardGroupList(CurrentGroup);
                wantList.Sort((Card x, Card y) => { return Power(x, y); });
                for (int i = 0; i < wantList.Count; i++)
                {
                    if (i < 3)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = wantList[i].ID;
                        TeamCards[i] = wantList[i];
                    }
                }
                // Rebuilds the six-character preference string, replacing only this group's
                // character with the type digit. For example, "000000" with CurrentGroup 2 and
                // type 3 becomes "003000".
                string temp1 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        temp1 += type;
                    }
                    else
                    {
                        temp1 += GroupTeamID[i];
                    }
                }
                GroupTeamID = temp1;

                AutoGroupLabel.text = CommonData.Instance.TranslatedString(TypeID[type]);

                // Models are rebuilt with GroupCards(false), the non-PvP mode, after the slots are
                // filled.
                modelload.DestoryModel();
                modelload.GroupCards(false);
                break;
            case 2:
                List<Card> speed = new List<Card>();
                foreach (Card card in wantList)
                {
                    if (card.Info.Camp == 1)
                    {
                        speed.Add(card);
                    }
                }
                if (speed.Count > 0)
                {
                    ClearCardGroupList(CurrentGroup);
                    speed.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < speed.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = speed[i].ID;
                            TeamCards[i] = speed[i];
                        }
                    }

                    modelload.DestoryModel();
                    modelload.GroupCards(false);
                }
                string temp2 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        temp2 += type;
                    }
                    else
                    {
                        temp2 += GroupTeamID[i];
                    }
                }
                GroupTeamID = temp2;
                AutoGroupLabel.text = CommonData.Instance.TranslatedString(TypeID[type]);
                speed.Clear();
                speed = null;
                break;
            case 3:
                List<Card> force = new List<Card>();
                foreach (Card card in wantList)
                {
                    if (card.Info.Camp == 2)
                    {
                        force.Add(card);
                    }
                }
                if (force.Count > 0)
                {
                    ClearCardGroupList(CurrentGroup);
                    force.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < force.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = force[i].ID;
                            TeamCards[i] = force[i];
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards(false);
                }
                string temp3 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        temp3 += type;
                    }
                    else
                    {
                        temp3 += GroupTeamID[i];
                    }
                }
                GroupTeamID = temp3;
                AutoGroupLabel.text = CommonData.Instance.TranslatedString(TypeID[type]);
                force.Clear();
                force = null;
                break;
            case 4:
                List<Card> defense = new List<Card>();
                foreach (Card card in wantList)
                {
                    if (card.Info.Camp == 3)
                    {
                        defense.Add(card);
                    }
                }
                if (defense.Count > 0)
                {
                    ClearCardGroupList(CurrentGroup);
                    defense.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < defense.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = defense[i].ID;
                            TeamCards[i] = defense[i];
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards(false);
                }
                string temp4 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        temp4 += type;
                    }
                    else
                    {
                        temp4 += GroupTeamID[i];
                    }
                }
                GroupTeamID = temp4;
                AutoGroupLabel.text = CommonData.Instance.TranslatedString(TypeID[type]);
                defense.Clear();
                defense = null;
                break;
            case 5:
                List<Card> weapons = new List<Card>();
                foreach (Card card in wantList)
                {
                    if (card.Info.Camp == 4)
                    {
                        weapons.Add(card);
                    }
                }
                if (weapons.Count > 0)
                {
                    ClearCardGroupList(CurrentGroup);
                    weapons.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < weapons.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = weapons[i].ID;
                            TeamCards[i] = weapons[i];
                        }
                    }
                    modelload.DestoryModel();
                    modelload.GroupCards(false);
                }
                string temp5 = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        temp5 += type;
                    }
                    else
                    {
                        temp5 += GroupTeamID[i];
                    }
                }
                GroupTeamID = temp5;
                AutoGroupLabel.text = CommonData.Instance.TranslatedString(TypeID[type]);
                weapons.Clear();
                weapons = null;
                break;
        }
        // Marks the group as changed; OnBackClicked and ExpeditionStart clear this flag after
        // submitting the group.
        GameApp.Instance.SelfData.IsCardGroupListDirty = true;
    }

    /// <summary>
    /// GeneralList is replaced by ShowMartial and GetGeneralList and sorted in place by the
    /// auto-format paths; FakeHiding nulls all of these lists.
    /// </summary>
    private List<Card> GeneralList;
    private List<Card> CallList;
    private List<Card> FragmentList;
    private List<GameObject> FetterList;
    private List<GameObject> UIButtonList;
    private List<GameObject> martialList;
    private List<GameObject> InfoObj;
    private List<UILabel> LabelObj;

    /// <summary>
    /// Gate for group buttons 2 to 5; when false, OnBtnClicked shows a tip instead of switching.
    /// </summary>
    private bool isOpenGroup_2;
    private bool isOpenGroup_3;
    private bool isOpenGroup_4;
    private bool isOpenGroup_5;

    private STBDragRoleBtn roleBtn;
    private UIButton groupUIBtn_1;
    private UIButton groupUIBtn_2;
    private UIButton groupUIBtn_3;
    private UIButton groupUIBtn_4;
    private UIButton groupUIBtn_5;
    public UILabel AutoGroupLabel;

    private bool isExpansion = false;
    private bool isAuto = false;

    /// <summary>
    /// Keeps the GeneralList order, so after a Power sort the strongest matching generals come
    /// first. A general matches when its m_ID rounded down to 100 equals a suggested item's id
    /// rounded the same way; for example 120305 and 120301 both give 120300.
    /// </summary>
    private void FindWuListForAuto()
    {
        hasWuList.Clear();
        foreach (Card gCard in GeneralList)
        {
            int gcardKind = gCard.Info.m_ID / 100 * 100;
            int wCardKind = 0;
            int wCardGroup = 0;
            foreach (GameObject obj in wuList)
            {
                wCardKind = obj.GetComponent<WuItem>().id;
                wCardGroup = wCardKind / 100 * 100;
                if (gcardKind == wCardGroup)
                {
                    hasWuList.Add(gCard);
                    break;
                }
            }
        }
    }
    private void UseHasWUAddCard(int CurrentGroupIndex)
    {
        if (hasWuList != null && hasWuList.Count > 0)
        {
            int add = 0;
            Dictionary<int, Card> hasCardList = new Dictionary<int, Card>();
            // Up to three matched generals take slots 0, 1 and 2 in order, and their m_ID values
            // are recorded so they are not placed twice.
            for (int i = 0; i < hasWuList.Count; i++)
            {
                if (i < 3)
                {
                    GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = hasWuList[i].ID;
                    TeamCards[i] = hasWuList[i];
                    hasCardList.Add(hasWuList[i].Info.m_ID, hasWuList[i]);
                    add++;
                }
            }
            // The remaining slots are filled from GeneralList, skipping recorded m_IDs. For
            // example, with matched [C] and GeneralList [A, B, C, D], the team becomes C, A, B.
            int left = MaxGeneral - hasCardList.Count;
            if (left > 0)
            {
                int leftCount = 0;
                int gIndex = add;

                for (int i = 0; i < GeneralList.Count; i++)
                {
                    if (leftCount < left)
                    {
                        if (!hasCardList.ContainsKey(GeneralList[i].Info.m_ID))
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][gIndex] = GeneralList[i].ID;
                            TeamCards[gIndex] = GeneralList[i];
                            leftCount++;
                            gIndex++;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        else
        {
            // With no matches, hasWuList.Count is 0, so this takes the first three GeneralList
            // entries.
            for (int i = 0; i < GeneralList.Count; i++)
            {
                if (i < 3 - hasWuList.Count)
                {
                    GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = GeneralList[i].ID;
                    TeamCards[i] = GeneralList[i];
                }
            }
        }
    }

    private void SetAutoTeamUseWu(int type, int CurrentGroupIndex)
    {
        // Same sequence as RunSetAutoWu, but it also records the type in GroupTeamID and rebuilds
        // the models in PvP mode. CurrentGroup and the index passed in are both TargetGroupID at
        // every call shown.
        ClearCardGroupList(CurrentGroupIndex);
        GeneralList.Sort((Card x, Card y) => { return Power(x, y); });
        FindWuListForAuto();
        UseHasWUAddCard(CurrentGroupIndex);

        string temp1 = string.Empty;
        for (int i = 0; i < 6; i++)
        {
            if (i == CurrentGroup)
            {
                temp1 += type;
            }
            else
            {
                temp1 += GroupTeamID[i];
            }
        }
        GroupTeamID = temp1;
        modelload.DestoryModel();
        modelload.GroupCards(true);
    }

    private void SetAutoSpeed(int type, int CurrentGroupIndex)
    {
        // Keeps camp 1 generals from GeneralList. The team is replaced only when at least one
        // exists, and the type is recorded either way. SetAutoPower, SetAutoDefense and
        // SetAutoWeapons below follow the same steps for camps 2, 3 and 4.
        List<Card> speed = new List<Card>();
        foreach (Card card in GeneralList)
        {
            if (card.Info.Camp == 1)
            {
                speed.Add(card);
            }
        }

        if (speed.Count > 0)
        {
            ClearCardGroupList(CurrentGroupIndex);
            speed.Sort((Card x, Card y) => { return Power(x, y); });
            for (int i = 0; i < speed.Count; i++)
            {
                if (i < 3)
                {
                    GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = speed[i].ID;
                    TeamCards[i] = speed[i];
                }
            }

            modelload.DestoryModel();
            modelload.GroupCards(true);
        }
        string temp1 = string.Empty;
        for (int i = 0; i < 6; i++)
        {
            if (i == CurrentGroup)
            {
                temp1 += type;
            }
            else
            {
                temp1 += GroupTeamID[i];
            }
        }
        GroupTeamID = temp1;
        speed.Clear();
        speed = null;
    }

    private void SetAutoPower(int type, int CurrentGroupIndex)
    {
        List<Card> force = new List<Card>();
        foreach (Card card in GeneralList)
        {
            if (card.Info.Camp == 2)
            {
                force.Add(card);
            }
        }
        if (force.Count > 0)
        {
            ClearCardGroupList(CurrentGroupIndex);
            force.Sort((Card x, Card y) => { return Power(x, y); });
            for (int i = 0; i < force.Count; i++)
            {
                if (i < 3)
                {
                    GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = force[i].ID;
                    TeamCards[i] = force[i];
                }
            }
            modelload.DestoryModel();
            modelload.GroupCards(true);
        }
        string temp1 = string.Empty;
        for (int i = 0; i < 6; i++)
        {
            if (i == CurrentGroup)
            {
                temp1 += type;
            }
            else
            {
                temp1 += GroupTeamID[i];
            }
        }
        GroupTeamID = temp1;
        force.Clear();
        force = null;
    }

    private void SetAutoDefense(int type, int CurrentGroupIndex)
    {
        List<Card> defense = new List<Card>();
        foreach (Card card in GeneralList)
        {
            if (card.Info.Camp == 3)
            {
                defense.Add(card);
            }
        }
        if (defense.Count > 0)
        {
            ClearCardGroupList(CurrentGroupIndex);
            defense.Sort((Card x, Card y) => { return Power(x, y); });
            for (int i = 0; i < defense.Count; i++)
            {
                if (i < 3)
                {
                    GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = defense[i].ID;
                    TeamCards[i] = defense[i];
                }
            }
            modelload.DestoryModel();
            modelload.GroupCards(true);
        }
        string temp1 = string.Empty;
        for (int i = 0; i < 6; i++)
        {
            if (i == CurrentGroup)
            {
                temp1 += type;
            }
            else
            {
                temp1 += GroupTeamID[i];
            }
        }
        GroupTeamID = temp1;
        defense.Clear();
        defense = null;
    }

    private void SetAutoWeapons(int type, int CurrentGroupIndex)
    {
        List<Card> weapons = new List<Card>();
        foreach (Card card in GeneralList)
        {
            if (card.Info.Camp == 4)
            {
                weapons.Add(card);
            }
        }
        if (weapons.Count > 0)
        {
            ClearCardGroupList(CurrentGroupIndex);
            weapons.Sort((Card x, Card y) => { return Power(x, y); });
            for (int i = 0; i < weapons.Count; i++)
            {
                if (i < 3)
                {
                    GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = weapons[i].ID;
                    TeamCards[i] = weapons[i];
                }
            }
            modelload.DestoryModel();
            modelload.GroupCards(true);
        }
        string temp1 = string.Empty;
        for (int i = 0; i < 6; i++)
        {
            if (i == CurrentGroup)
            {
                temp1 += type;
            }
            else
            {
                temp1 += GroupTeamID[i];
            }
        }
        GroupTeamID = temp1;
        weapons.Clear();
        weapons = null;
    }

    /// 自动编队
    void AutoFormat(int type, int CurrentGroupIndex)
    {
        // Picks from GeneralList, which ShowMartial or GetGeneralList must have filled before this
        // runs. Types 0 and 1 both use the suggested-first fill.
        GetGeneralListUseMatialList();
        switch (type)
        {
            case 0:
            case 1:
                SetAutoTeamUseWu(type, CurrentGroupIndex);
                break;
            case 2:
                SetAutoSpeed(type, CurrentGroupIndex);
                break;
            case 3:
                SetAutoPower(type, CurrentGroupIndex);
                break;
            case 4:
                SetAutoDefense(type, CurrentGroupIndex);
                break;
            case 5:
                SetAutoWeapons(type, CurrentGroupIndex);
                break;
        }
        GameApp.Instance.SelfData.IsCardGroupListDirty = true;
    }

    private int Power(Card card)
    {
        // Integer-division score: half the HP, a third of the skill points, and half of attack
        // plus intelligence.
        return (card.HealthPoint / 2 + card.SKillPoint / 3 + (card.AttackValue + card.IntPoint) / 2);
    }

    private int Power(Card card1, Card card2)
    {
        // Reversed so that List.Sort puts the higher Power first.
        return Power(card2) - Power(card1);
    }

    bool isDestory = false;
    private void DestoryTipImmediately()
    {
        if (Tip != null)
        {
            Destroy(Tip);
        }
    }

    private void ShowNoMainGereralChoose()
    {
        UIMessageBoxInfo msg = new UIMessageBoxInfo();
        msg.title = "";
        msg.infomation = CommonData.Instance.TranslatedString(5000163);
        msg.okString = CommonData.Instance.TranslatedString(5000014);
        msg.infoPivot = UIWidget.Pivot.Center;
        UIMessageBox.Show(msg, panel.GetComponent<UIPanel>(), (Action)null);
    }

    void Start()
    {

    }

    void Update()
    {

    }
    #endregion

    /// <summary>
    /// Destroys the suggested items, contents, the top bar and the panel, then drops the cached
    /// lists. Unity performs these destructions at the end of the frame. LoadCardObj is reset so
    /// the next ShowMartial creates new buttons. CleanPart nulls contents so SetupUIWidgets takes
    /// the full rebuild path.
    /// </summary>
    public void FakeHiding()
    {
        isInfoOpen = false;
        isWuStatusWinOpen = false;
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
        DestoryItem(wuList);
        UnityEngine.Object.Destroy(contents);
        UnityEngine.Object.Destroy(anitop);
        UnityEngine.Object.Destroy(panel);
        CleanPart();
    }

    private void CleanPart()
    {
        contents = null;
    }

    /// <summary>
    /// Also drops the panel reference, so SetupUIWidgets creates a new panel on the next Show.
    /// </summary>
    private void CleanUp()
    {
        CleanPart();
        panel = null;
    }
}
