/*
 * Builds and runs a gem screen for one card, `UseCard`, on top of a panel that `Show` creates
 * under the given page. `SetupMain` loads the content prefab and reaches its widgets through fixed
 * `widgetCollector` indexes. It fills a horizontal list of heroes and fragments that the sort
 * buttons can reorder, lists the fetter entries of the active team, and wires the four gem buttons
 * and the resonance buttons. The resonance handlers ask `MsgHandler` for a roll, play a timed
 * effect, then either apply the result or open a window to accept, reroll or drop it. Leaving goes
 * through timed tweens and an `Invoke` of `LeavePage` or `LeaveToMainPage`. `Hide` sends the team
 * formation, and `FakeHiding` and `CleanUp` destroy what was built, so the next `Show` rebuilds
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Game;
using System.Linq;

public class NewGemPage : UIPageManager.UIPage
{
    /// <summary>
    /// Groups listed cards by the surpass table's `MaxTimes`; a fragment is filed under the
    /// `MaxTimes` of the card it summons. It is filled only on the first `ShowMartial` pass after
    /// `LoadCardObj` has been reset.
    /// </summary>
    public Dictionary<int, List<Card>> MartialOverview = new Dictionary<int, List<Card>>();
    /// <summary>
    /// Maps a card `InfoID` to the index at which it first appeared in `GetSurpassSelectorList`.
    /// The `ContainsKey` check keeps the first index. The comparators index it directly, so
    /// `ShowMartial` must register every card before any sort that falls back to this tie-break.
    /// </summary>
    public Dictionary<int, int> CardSortFragment = new Dictionary<int, int>();

    /// <summary>
    /// Indexed by `sortType` 0 to 4. It holds the same translation IDs that `SetupMain` puts on the
    /// Level, Star, Class, Force and Type sort buttons, in that order. Field initializers run when
    /// the component is created, so `CommonData.Instance` must already exist then.
    /// </summary>
    private string[] sortLabelID = { CommonData.Instance.TranslatedString(5000178), CommonData.Instance.TranslatedString(5000961), CommonData.Instance.TranslatedString(5000960), CommonData.Instance.TranslatedString(5000958), CommonData.Instance.TranslatedString(5000962) };
    /// <summary>
    /// Indexed by `Card.Info.Quality` in `SetGems`, so a quality outside 0 to 5 throws
    /// `IndexOutOfRangeException`.
    /// </summary>
    private Color[] nameColors = { new Color(1f, 1f, 1f), new Color(0f, 0.9019608f, 0f), new Color(0f, 0.5882353f, 1f), new Color(1f, 0.43137255f, 1f), new Color(0.98039216f, 1f, 0f), new Color(1f, 0.7058824f, 0f) };
    /// <summary>
    /// Fetches the album list again on every read, so each `AutoFormat` call sees the current
    /// cards.
    /// </summary>
    private List<Card> AllCardList
    {
        get { return MainUIGeneral.GetCardAlbumList();}
    }
    /// <summary>
    /// Filled by `ChooseSurpassCard` and `ChooseRankUpCard`, which move qualifying cards into these
    /// lists and out of `AllGeneralList`.
    /// </summary>
    private List<Card> CanRankUpCards;
    private List<Card> CanSurpassCards;
    private List<Card> GeneralList;
    /// <summary>
    /// After `ShowMartial` this holds the final display order: summonable fragments, then sorted
    /// heroes, then the remaining fragments. Entry i is drawn on `martialList[i]`.
    /// </summary>
    private List<Card> CallList;
    private List<Card> FragmentList;
    private List<Card> AllGeneralList;
    public Card PickCard;
    /// <summary>
    /// The card whose gems and resonance are shown. It must be set before `SetGems`, the gem
    /// buttons or any resonance method runs, because all of them read its `TotemList` and skill
    /// fields.
    /// </summary>
    public Card UseCard;
    private List<GameObject> FetterList;
    private List<GameObject> UIButtonList;
    private List<GameObject> martialList;
    private List<GameObject> InfoObj;
    private List<UILabel> LabelObj;

    private bool isOpenGroup_2;
    private bool isOpenGroup_3;
    private bool isOpenGroup_4;
    private bool isOpenGroup_5;
    private bool isDestory;
    /// <summary>
    /// True while the sort-rule panel is tweened up to y 0; false while it sits at y -300.
    /// </summary>
    private bool isExpansion;
    /// <summary>
    /// Chooses the branch in `LeavePage`. It is cleared in `Hide` and at the end of `LeavePage`.
    /// </summary>
    public bool isPopPage;
    private bool isAuto;
    /// <summary>
    /// Guards the one-time creation of the scroll buttons in `ShowMartial`. `FakeHiding` resets it
    /// so a rebuilt page creates fresh buttons.
    /// </summary>
    private bool LoadCardObj;
    /// <summary>
    /// Set while a resonance effect plays, from the server's success reply until the delayed
    /// callback. While it is set, `OnBackClicked` and `GotoMainPage` return at once.
    /// </summary>
    private bool IsAnimating;
    /// <summary>
    /// While true, `OnBtnClicked` ignores every button after consuming the click cooldown.
    /// </summary>
    public bool isInfoOpen;
    public int[] TypeID = new int[6] { 5000184, 5000958, 5030014, 5030013, 5030012, 5030016 };

    /// <summary>
    /// Scroll position that `LastCardClicked` writes back into the card list's scroll bar.
    /// </summary>
    public float scrollBarValue;
    private UIPageManager manager;
    public UINewGemPageContent NewGemPageContent;

    private UIButton groupUIBtn_1;
    private UIButton groupUIBtn_2;
    private UIButton groupUIBtn_3;
    private UIButton groupUIBtn_4;
    private UIButton groupUIBtn_5;


    /// <summary>
    /// Reads and writes `SelfData.CurrentGroupID` directly, with no local copy. It is used as the
    /// row of `CardGroupList` and as the character position in `GroupTeamID`.
    /// </summary>
    public int CurrentGroup
    {
        get { return GameApp.Instance.SelfData.CurrentGroupID; }
        set 
        {
                GameApp.Instance.SelfData.CurrentGroupID = value;
        }
    }

    /// <summary>
    /// A per-account string kept in `PlayerPrefs` under "&lt;AccountID&gt;_GroupTeamID", defaulting
    /// to six '0' characters, one digit per group. The setter writes only when
    /// `LoginPage.portalAccountId` is nonzero; otherwise the value is dropped and the getter keeps
    /// returning the earlier or default string. Example: group 2 set to type 3 turns "000000" into
    /// "003000".
    /// </summary>
    public static string GroupTeamID
    {
        get { return PlayerPrefs.GetString(string.Format("{0}_GroupTeamID", GameApp.Instance.SelfData.AccountID), "000000"); }
        set
        {
            if (LoginPage.portalAccountId != 0)
            {
                PlayerPrefs.SetString(string.Format("{0}_GroupTeamID", GameApp.Instance.SelfData.AccountID), value);
            }
           
        }
    }

    public override string Name
    {
        get { return "NewGemPage"; }
    }

    
    /// <summary>
    /// Resets `IsAnimating`, enables the model and name cameras, disables the info-model camera,
    /// then builds the widgets under the caller's panel.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        IsAnimating = false;
        Main.Instance.topFrame.PushTopObj();
        Main.Instance.isLongPress = true;
        Main.Instance.topFrame.modelCamera.enabled = true;
        Main.Instance.topFrame.infomodelcamera.enabled = false;
        Main.Instance.topFrame.namecamera.enabled = true;
        // A page without its own panel falls back to the top frame, so `SetupUIWidgets` always has
        // a parent object.
        if (p.PagePanel == null)
        {
            p = Main.Instance.topFrame;
        }
        SetupUIWidgets(p.PagePanel.gameObject);
    }

    /// <summary>
    /// Builds the `Combat` label from a translated prefix, the 1-based `CurrentGroupID` and a
    /// formatted power value. The power comes from the pvp group when one of the pvp modes is on,
    /// and otherwise from the current group. Example: `CurrentGroupID` 0 prints group number 1.
    /// </summary>
    private void ChangeCombat()
    {
        if (Pvp.IsOneByOne)
        {
            Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.cardGroupId)); ;
        }
        else if (Pvp.IsMoneyMoney)
        {
            Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.MoneyGroupId));
        }
        else
        {
            Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID));
        }
    }

    
    /// <summary>
    /// Swaps to the info-model camera and pushes the card info page, handing it the sorted hero
    /// list so it can page through it. `FakeHiding` then tears down this page's widgets.
    /// </summary>
    private void GoToInfoPage(Card card)
    {
        Main.Instance.topFrame.modelCamera.enabled = false;
        Main.Instance.topFrame.infomodelcamera.enabled = true;
        UICardInfoPage cardPage = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
        cardPage.SetCardList(GetGeneralList());
        // A fragment has no info of its own here, so it is replaced by a default card built from
        // the `InfoID` that `FragmentToCard` maps it to.
        if (card.Info.Type == CardType.Fragment)
        {
            card = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.Info.ID));
        }
        cardPage.DisplayCardInfo(card, true);
        FakeHiding();
    }

    /// <summary>
    /// Sends the formation of the group the page edited: the pvp group in either pvp mode,
    /// otherwise the current group. The normal branch depends on `getPower`, which `SetupMain` sets
    /// nonzero only in the `IsOneByOne` branch.
    /// </summary>
    public override void Hide()
    {
        Main.Instance.isLongPress = false;
        if (Pvp.IsOneByOne)
        {
            GameApp.Instance.MsgHandler.FormCardGroup(Pvp.cardGroupId, GameApp.Instance.SelfData.CardGroupList[Pvp.cardGroupId]);
        }
        else if (Pvp.IsMoneyMoney)
        {
            GameApp.Instance.MsgHandler.FormCardGroup(Pvp.MoneyGroupId, GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId]);
        }
        else
        {
            // With a stored power, only a change is reported: the power of `Pvp.cardGroupId` is
            // recomputed and posted to "pvp/power" when it differs.
            if (getPower != 0)
            {
                int newPower = FightingFormula.CardGroupPower(Pvp.cardGroupId);

                if (getPower != newPower)
                {
                    Debug.Log("flush power");

                    GameApp.Instance.MsgHandler.Send("pvp/power", new { power = newPower }, null);
                }
            }
            else
            {
                GameApp.Instance.MsgHandler.FormCardGroup(GameApp.Instance.SelfData.CurrentGroupID, GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID]);
                DoFormCardGroup = true;
            }

            // When the top frame asks for the main page model to be rebuilt, the formation is sent
            // here, unless the branch above already sent it and set `DoFormCardGroup`.
            if (Main.Instance.topFrame.bDestoryMainPageModel && !DoFormCardGroup)
            {
                GameApp.Instance.MsgHandler.FormCardGroup(GameApp.Instance.SelfData.CurrentGroupID, GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID]);
            }
        }

        // `FakeHiding` runs before `CleanUp`, so the contents and title bar are destroyed while
        // `panel` still refers to their parent.
        isInfoOpen = false;
        isPopPage = false;
        FakeHiding();
        CleanUp();
    }

    /// <summary>
    /// Reads the component from `panel` each time, so it throws if it is used before
    /// `SetupUIWidgets` has created the panel.
    /// </summary>
    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    /// <summary>
    /// Converts the screen size in pixels to UI units by the root's `activeHeight`, rounding up.
    /// Example: `activeHeight` 640 on a 1920x1280 screen gives scale 0.5 and size 960x640. The root
    /// is looked up by name on every call.
    /// </summary>
    public Vector2 GetGameeScreenSize()
    {
        UIRoot root = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
        float scaleFactor = root.activeHeight / (float)Screen.height;
        Vector2 GameScreenSize;
        GameScreenSize.x = Mathf.Ceil(Screen.width * scaleFactor);
        GameScreenSize.y = Mathf.Ceil(Screen.height * scaleFactor);
        return GameScreenSize;//GameScreenSize为游戏的分辨率
    }

    private GameObject panel;
    public GameObject CardButton;
    public GameObject FetterItem;
    public GameObject contents;
    public GameObject anitop;
    public GameObject arrow;
    /// <summary>
    /// Holds the prefab's widgets in an array whose fixed positions the properties below rely on; a
    /// reordered prefab would return the wrong object or a null cast.
    /// </summary>
    private WidgetsCollector widgetCollector;

    /// <summary>
    /// These getters return null when no collector exists, using Unity's bool conversion. `Combat`,
    /// `sortLabel`, `CardBtn` and `CardName` have no such guard and throw instead.
    /// </summary>
    private GameObject Window_Top
    {
        get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null; }
    }
    private GameObject Window_Down
    {
        get { return widgetCollector ? widgetCollector.collects[1] as GameObject : null; }
    }

    public UILabel Combat
    {
        get { return (widgetCollector.collects[4] as GameObject).GetComponent<UILabel>(); }
    }


    private GameObject SortBtn
    {
        get { return widgetCollector ? widgetCollector.collects[12] as GameObject : null; }
    }

    private UILabel sortLabel
    {
        get { return (widgetCollector.collects[13] as GameObject).GetComponent<UILabel>(); }
    }

    public GameObject martialScrollPanel
    {
        get { return widgetCollector ? widgetCollector.collects[15] as GameObject : null; }
    }

    private GameObject TeamGroupTip
    {
        get { return widgetCollector ? widgetCollector.collects[16] as GameObject : null; }
    }

    private GameObject FettersScrollPanel
    {
        get { return widgetCollector ? widgetCollector.collects[17] as GameObject : null; }
    }

    private GameObject RuleContent
    {
        get { return widgetCollector ? widgetCollector.collects[20] as GameObject : null; }
    }

    private GameObject LevelSortBtn
    {
        get { return widgetCollector ? widgetCollector.collects[21] as GameObject : null; }
    }

    private GameObject StarSortBtn
    {
        get { return widgetCollector ? widgetCollector.collects[22] as GameObject : null; }
    }

    private GameObject ClassSortBtn
    {
        get { return widgetCollector ? widgetCollector.collects[23] as GameObject : null; }
    }

    private GameObject ForceSortBtn
    {
        get { return widgetCollector ? widgetCollector.collects[24] as GameObject : null; }
    }

    private GameObject TypeSortBtn
    {
        get { return widgetCollector ? widgetCollector.collects[25] as GameObject : null; }
    }

    private GameObject InfoScreen_Main
    {
        get { return widgetCollector ? widgetCollector.collects[26] as GameObject : null; }
    }

    private GameObject InfoScreen_Snd
    {
        get { return widgetCollector ? widgetCollector.collects[27] as GameObject : null; }
    }

    private GameObject InfoScreen_Trd
    {
        get { return widgetCollector ? widgetCollector.collects[28] as GameObject : null; }
    }

    private GameObject AutoContent
    {
        get { return widgetCollector ? widgetCollector.collects[32] as GameObject : null; }
    }

    public UILabel AutoGroupLabel;

    public CardButton CardBtn
    {
        get { return (widgetCollector.collects[38] as GameObject).GetComponent<CardButton>(); }
    }

    public UILabel CardName
    {
        get { return (widgetCollector.collects[39] as GameObject).GetComponent<UILabel>(); }
    }

    private GameObject ChangeResonanceButton
    {
        get { return widgetCollector ? widgetCollector.collects[40] as GameObject : null; }
    } 

    /// <summary>
    /// The drag component of the last hero that `ShowMartial` processed; it is reassigned for each
    /// hero button.
    /// </summary>
    private GemDragRoleBtn roleBtn;

    /// <summary>
    /// If the contents object still exists, only the title bar is recreated, and only when it was
    /// destroyed. Otherwise a new panel at depth 5 is added under `parent` and `SetupMain` fills
    /// it.
    /// </summary>
    private void SetupUIWidgets(GameObject parent)
    {
        if(contents != null)
        {
            if (anitop == null)
            {
                SetupAniTop();
            }
            return;
        }
        // Only the reference is dropped here; `CleanUp` is where a panel is destroyed.
        if (panel != null)
        {
            panel = null;
        }

        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "NewGemPagePanel";
            panel.AddComponent<UIPanel>();
            panel.GetComponent<UIPanel>().depth = 5;
        }

        SetupMain();
    }

    /// <summary>
    /// Creates the shared title bar once. Its two callbacks are `OnBackClicked` and `GotoMainPage`.
    /// </summary>
    private void SetupAniTop()
    {
        if (anitop == null)
        {
            UIGeneralTopTitle uiTopTitle = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5040214)
                , OnBackClicked, GotoMainPage, null, null, null);
            anitop = uiTopTitle.gameObject;
        }
    }

    /// <summary>
    /// Refuses while a resonance effect plays, and requires slot 0 of the current group to hold a
    /// card. It then advances the tutorial, turns off `Pvp.active` in either pvp mode, tweens the
    /// bars away and leaves after 0.22 s.
    /// </summary>
    private void GotoMainPage()
    {
        if (IsAnimating)
        {
            return;
        }

        // An empty slot-0 string means the group has no leading hero, so the page shows a prompt
        // instead of leaving.
        if(GameApp.Instance.SelfData.CardGroupList[GameApp.Instance.SelfData.CurrentGroupID][0]==string.Empty)
        {
            //  弹出对话提示请选择主将
            ShowNoMainGereralChoose();
            return;
        }

        CourseManager.Instance.NextStepForSendMessage();
        if (Pvp.IsOneByOne || Pvp.IsMoneyMoney)
        {
            Pvp.active = false;
        }

        // The button row slides to x -1024. The side buttons move to the screen edges at half the
        // UI width. The lower window drops by 300 over 0.2 s, just before the delayed leave.
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().AllBtns, .2f, new Vector3(-1024, 0, 0));
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, .2f
            , new Vector3(-Main.Instance.GetGameeScreenSize().x / 2f, 120f, -5f));
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, .2f
            , new Vector3(Main.Instance.GetGameeScreenSize().x / 2f, 120f, -5f));

        TweenPosition.Begin(Window_Down, 0.2f, new Vector3(Window_Down.transform.localPosition.x, Window_Down.transform.localPosition.y - 300, Window_Down.transform.localPosition.z));
        Window_Top.SetActive(false);
        // `Invoke` finds the method by its string name, so renaming `LeaveToMainPage` would break
        // this call without a compile error.
        base.Invoke("LeaveToMainPage", .22f);
    }

    /// <summary>
    /// Pops every page above index 0, then pushes the main page.
    /// </summary>
    private void LeaveToMainPage()
    {
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    /// <summary>
    /// Builds the page in a fixed order. It creates the contents root and title, loads the content
    /// prefab and takes its collector, and sets the combat label. It then wires the sort, gem and
    /// resonance buttons, registers the info screens, and fills the hero list, which is deferred
    /// one frame, and the fetter list. Last it shows the tutorial arrow.
    /// </summary>
    public void SetupMain()
    {
        contents = NGUITools.AddChild(panel);
        contents.name = "NewGemPagePanelContents";
        contents.transform.localPosition = new Vector3();

        SetupAniTop();

        InfoObj = new List<GameObject>();
        LabelObj = new List<UILabel>();
        martialList = new List<GameObject>();
        UIButtonList = new List<GameObject>();
        GameObject WidgetsCollector = NGUITools.AddChild(contents,Resources.Load("UILocal/Prefabs/NewGemPageContent") as GameObject);
        widgetCollector = WidgetsCollector.GetComponent<WidgetsCollector>();
        widgetCollector.transform.localPosition = Vector3.zero;
        NewGemPageContent = widgetCollector.gameObject.GetComponent<UINewGemPageContent>();

        // In pvp modes the label leaves out the group number. `getPower` is kept only in
        // `IsOneByOne` mode, where `Hide` compares it with the power at exit.
        if (Pvp.IsOneByOne)
        {
            Combat.text = CommonData.Instance.TranslatedString(5000162) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.cardGroupId)); ;
            getPower = FightingFormula.CardGroupPower(Pvp.cardGroupId);
        }
        else if (Pvp.IsMoneyMoney)
        {
            Combat.text = CommonData.Instance.TranslatedString(5000162) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.MoneyGroupId));
            getPower = 0;
        }
        else
        {
            Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID));
            getPower = 0;
        }

        // `sortType` is not reset on rebuild, so the last chosen sort and its label carry over.
        sortLabel.text = sortLabelID[sortType];
        SetupBtn(SortBtn, "SortBtn",5000957);
        SetupBtn(LevelSortBtn, "LevelSortBtn", 5000178);
        SetupBtn(StarSortBtn, "StarSortBtn", 5000961);
        SetupBtn(ClassSortBtn, "ClassSortBtn", 5000960);
        SetupBtn(ForceSortBtn, "ForceSortBtn", 5000958);
        SetupBtn(TypeSortBtn, "TypeSortBtn", 5000962);
        SetupBtn(LevelSortBtn, "LevelSortBtn", 5000178);
        SetupBtn(StarSortBtn, "StarSortBtn", 5000961);
        SetupBtn(ClassSortBtn, "ClassSortBtn", 5000960);
        SetupBtn(ForceSortBtn, "ForceSortBtn", 5000958);

        // The content prefab is a fresh instance on each `SetupMain`, so adding handlers here
        // never stacks them on old buttons.
        EventDelegate.Add(NewGemPageContent.ChangeResonanceButton.onClick, OnChangeResonanceButtonClick);
        EventDelegate.Add(NewGemPageContent.ResonanceInfoButton.onClick, OnResonanceInfoButtonnClick);

        EventDelegate.Add(NewGemPageContent.FirstResonanceButton.onClick, OnChangeResonanceButtonClick);

        // Gem buttons 0 to 3 open the upgrade view for `TotemList` slots 0 to 3.
        EventDelegate.Add(NewGemPageContent.GemButton[0].GetComponent<UIButton>().onClick, OnGemButton1Click);
        EventDelegate.Add(NewGemPageContent.GemButton[1].GetComponent<UIButton>().onClick, OnGemButton2Click);
        EventDelegate.Add(NewGemPageContent.GemButton[2].GetComponent<UIButton>().onClick, OnGemButton3Click);
        EventDelegate.Add(NewGemPageContent.GemButton[3].GetComponent<UIButton>().onClick, OnGemButton4Click);

        InfoObj.Add(InfoScreen_Main);
        InfoObj.Add(InfoScreen_Snd);
        InfoObj.Add(InfoScreen_Trd);
        // Reads the `CurrentGroup`-th character of `GroupTeamID` as a digit. `int.Parse` throws on
        // a non-digit character, and indexing throws when the stored string is shorter than
        // `CurrentGroup + 1`.
        int sprite = int.Parse(GroupTeamID[CurrentGroup].ToString());
        SetupScrollPanel();
        SetupFettersScrollPanel();
        CourseArrow();
    }

    /// <summary>
    /// Sums a score over `TotemList` slots 0 to 5, skipping "0" and empty ones; each gem adds
    /// `GemScore(q)[0] + level * GemScore(q)[1]`. The level rises while the score reaches
    /// `ResonanceScore(level)`, up to 9. Cost is `GemResonanceMoney(0) * level +
    /// GemResonanceMoney(1)`. Example: two level-5 gems with `GemScore` [10, 2] give 40. With
    /// thresholds 30 and 60 that yields level 1. Reading six slots requires `TotemList` to hold at
    /// least six entries.
    /// </summary>
    public void CaculateResonanceLevelAndMoney()
    {
        int score = 0;
        for (int i = 0; i < 6; i++)
        {
            if (UseCard.TotemList[i] != "0" && UseCard.TotemList[i] != string.Empty)
            {
                Card card = GameApp.Instance.SelfData.CardAlbum[UseCard.TotemList[i]];
                int quality = card.Info.Quality;
                int level = card.Level;
                score += CommonData.Instance.GameSettings.GemScore(quality)[0] + level * CommonData.Instance.GameSettings.GemScore(quality)[1];
            }
        }

        // Level n means thresholds 0 to n-1 were all met. The loop stops at the first miss or at
        // 9, so a score above every threshold still caps at 9.
        _ResonanceLevel = 0;
        while (_ResonanceLevel < 9)
        {
            if (score >= CommonData.Instance.GameSettings.ResonanceScore(_ResonanceLevel))
            {
                _ResonanceLevel++;
            }
            else
            {
                break;
            }
        }

        // The money label turns red when the player's silver coins are below the cost;
        // `OnChangeResonanceButtonClick` uses the same comparison.
        _ResonanceMoney = CommonData.Instance.GameSettings.GemResonanceMoney(0) * _ResonanceLevel + CommonData.Instance.GameSettings.GemResonanceMoney(1);
        NewGemPageContent.ResonanceMoney.text = _ResonanceMoney.ToString();
        if (GameApp.Instance.SelfData.SilverCoin < _ResonanceMoney)
        {
            NewGemPageContent.ResonanceMoney.color = Color.red;
        }
        else
        {
            NewGemPageContent.ResonanceMoney.color = Color.white;
        }
    }

    /// <summary>
    /// Builds translation keys from the skill: the name is 700000000 + `skillID`, the description
    /// 700000000 + `skillID` * 100 + `SkillLv`. Example: skill 3 at level 2 reads key 700000302.
    /// Showing a resonance hides the tip and glow and disables the first-resonance button.
    /// </summary>
    public void SetResonanceInfo(int skillID, int SkillLv)
    {
        NewGemPageContent.ResonanceName.text = CommonData.Instance.TranslatedString(700000000 + skillID) + CommonData.Instance.TranslatedString(5000214) + SkillLv.ToString();
        NewGemPageContent.ResonanceInfo.text = CommonData.Instance.TranslatedString(700000000 + skillID * 100 + SkillLv);

        NewGemPageContent.ResonanceTip.SetActive(false);
        NewGemPageContent.Resonance.SetActive(true);

        NewGemPageContent.ResonanceLight.SetActive(false);
        NewGemPageContent.FirstResonanceButton.enabled = false;
    }

    /// <summary>
    /// With no resonance skill, it shows the tip. It lights and enables the first-resonance button
    /// only when the four-slot score reaches threshold 0, and sets the tip text to match either
    /// case.
    /// </summary>
    public void CleanResonanceInfo()
    {
        NewGemPageContent.ResonanceName.text = string.Empty;
        NewGemPageContent.ResonanceInfo.text = string.Empty;

        NewGemPageContent.ResonanceTip.SetActive(true);
        NewGemPageContent.Resonance.SetActive(false);

        if (ResonanceScore() >= CommonData.Instance.GameSettings.ResonanceScore(0))
        {
            NewGemPageContent.ResonanceLight.SetActive(true);
            NewGemPageContent.FirstResonanceButton.enabled = true;
            NewGemPageContent.ResonanceTip.transform.FindChild("Info1").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5063510);
        }
        else
        {
            NewGemPageContent.ResonanceLight.SetActive(false);
            NewGemPageContent.FirstResonanceButton.enabled = false;
            NewGemPageContent.ResonanceTip.transform.FindChild("Info1").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5063508);
            
        }
    }

    /// <summary>
    /// Uses the same per-gem formula as `CaculateResonanceLevelAndMoney`, but over slots 0 to 3
    /// only.
    /// </summary>
    private int ResonanceScore()
    {
        int score = 0;
        for (int i = 0; i < 4; i++)
        {
            if (UseCard.TotemList[i] != "0" && UseCard.TotemList[i] != string.Empty)
            {
                Card card = GameApp.Instance.SelfData.CardAlbum[UseCard.TotemList[i]];
                int quality = card.Info.Quality;
                int level = card.Level;
                score += CommonData.Instance.GameSettings.GemScore(quality)[0] + level * CommonData.Instance.GameSettings.GemScore(quality)[1];
            }
        }
        return score;
    }

    private void OnGemButton1Click()
    {
        ShowGemUpgrade(0);
    }

    private void OnGemButton2Click()
    {
        ShowGemUpgrade(1);
    }

    private void OnGemButton3Click()
    {
        ShowGemUpgrade(2);
    }

    private void OnGemButton4Click()
    {
        ShowGemUpgrade(3);
    }

    private GameObject BuildObj;

    /// <summary>
    /// `IsClickBtn` together with `BtnClickCD` debounces the click. The upgrade view is placed
    /// under `contents` and destroyed with it. When it closes, the gem display and resonance cost
    /// are recomputed. Only filled slots have active buttons (see `SetGems`), so `index` points at
    /// a real gem.
    /// </summary>
    private void ShowGemUpgrade(int index)
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            BuildObj = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/GemUpgrade") as GameObject);
            BuildObj.GetComponent<GemUpgrade>().Init(UseCard, UseCard.TotemList[index], PagePanel, manager);
            BuildObj.GetComponent<GemUpgrade>().CloseDelegate(() => { SetGems(); CaculateResonanceLevelAndMoney(); });
        }
    }

    private GameObject _resonanceSFX;
    private GemResonanceWindow _gemResonanceWindow;

    private int _ResonanceMoney;
    private int _ResonanceLevel;

    /// <summary>
    /// Needs coins at least equal to the `_ResonanceMoney` from the last cost calculation. On
    /// server success it refreshes the top frame, spawns the effect, and after 2.4 s either applies
    /// a saved result or opens the accept/reroll/drop window. The effect is destroyed at 2.5 s. A
    /// failed reply or too few coins shows a message box.
    /// </summary>
    private void OnChangeResonanceButtonClick()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);

            if (GameApp.Instance.SelfData.SilverCoin >= _ResonanceMoney)
            {
                GameApp.Instance.MsgHandler.ResonateTotem(UseCard.InfoID.ToString(), delegate(bool ok, string msg, bool isSave, int skillID, int skillLv)
                {
                    if (ok)
                    {
                        IsAnimating = true;

                        Main.Instance.topFrame.Refresh();
                        // The English language setting loads a separate effect prefab with an
                        // "_EN" suffix.
                        string SFXPath = "Gem_sfx" + (CommonData.lang == CommonData.Lang.EN ? "_EN" : string.Empty);
                        _resonanceSFX = NGUITools.AddChild(panel, Resources.Load("UILocal/SFX/" + SFXPath) as GameObject);
                        
                        // Height divided by width between 0.7 and 0.8 gets a wider clip region.
                        // Example: 768/1024 = 0.75 qualifies, 1080/1920 = 0.5625 does not.
                        if (Screen.height / (float)Screen.width > 0.7 && Screen.height / (float)Screen.width < 0.8)//IPad Resolve
                        {
                            _resonanceSFX.transform.FindChild("GameObject").GetChild(0).GetComponent<UIPanel>().baseClipRegion = new Vector4(0, -20, 1130, 600);
                        }

                        // This callback runs 0.1 s before the effect is destroyed at 2.5 s.
                        // `IsAnimating` is cleared here, which unblocks navigation.
                        CDaemon.DelayCall(2.4f, () => {
                            if (isSave)
                            {
                                SetResonanceInfo(skillID, skillLv);
                                UseCard.TotemSkillID = skillID;
                                UseCard.TotemSkillLv = skillLv;
                            }
                            else
                            {
                                // The window compares the card's current skill with the new roll.
                                // The new ID and level are kept in `_ResonatedNewID` and
                                // `_ResonatedNewLevel` so `OnResonanceApplyClick` can write them
                                // to the card.
                                _gemResonanceWindow = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/GemResonanceWindow") as GameObject).GetComponent<GemResonanceWindow>();
                                _gemResonanceWindow.SetResonanceInfo(UseCard.TotemSkillID, UseCard.TotemSkillLv, skillID, skillLv);
                                _gemResonanceWindow.SetCost(_ResonanceMoney);

                                EventDelegate.Add(_gemResonanceWindow.ApplyButton.onClick, OnResonanceApplyClick);
                                EventDelegate.Add(_gemResonanceWindow.AgainButton.onClick, OnResonanceAgainClick);
                                EventDelegate.Add(_gemResonanceWindow.DropButton.onClick, OnResonanceDropClick);

                                _ResonatedNewID = skillID;
                                _ResonatedNewLevel = skillLv;
                            }

                            IsAnimating = false;
                        });

                        CDaemon.DelayCall(2.5f, () =>
                        {
                            GameObject.Destroy(_resonanceSFX);
                            _resonanceSFX = null;
                        });
                    }
                    else
                    {
                        UIMessageBoxInfo mbinfo = new UIMessageBoxInfo();
                        mbinfo.title = CommonData.Instance.TranslatedString(5000031);
                        mbinfo.infomation = CommonData.Instance.TranslatedString(5063517);
                        mbinfo.okString = CommonData.Instance.TranslatedString(5000014);
                        UIMessageBox.Show(mbinfo, panel, new System.Action[1]);
                    }
                });
            }
            else
            {
                UIMessageBoxInfo mbinfo = new UIMessageBoxInfo();
                mbinfo.title = CommonData.Instance.TranslatedString(5000031);
                mbinfo.infomation = CommonData.Instance.TranslatedString(5000179);
                mbinfo.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(mbinfo, panel, new System.Action[1]);
            }
            // Sits outside the coin check but inside the debounce, so every accepted click is
            // recorded, whether or not the roll was requested.
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.GemPage, UIButtonRecordTable.buttonName.ResonanceGem, false);
        }
    }

    /// <summary>
    /// Opens a detail view for `UseCard` under the page panel, after the same debounce and sound as
    /// the other buttons.
    /// </summary>
    private void OnResonanceInfoButtonnClick()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            GameObject infoobj = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/GemResonanceInfo") as GameObject);
            infoobj.GetComponent<GemResonanceInfo>().SetCard(UseCard);
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.GemPage, UIButtonRecordTable.buttonName.SeeResonanceDetail, false);
        }
    }


    /// <summary>
    /// The last roll that was not saved automatically. Apply copies it onto `UseCard`, and Again
    /// overwrites it with the new roll.
    /// </summary>
    private int _ResonatedNewID;
    private int _ResonatedNewLevel;


    /// <summary>
    /// Sends acceptance (true) for `UseCard`. On success it closes the window and copies the
    /// pending skill onto the card and the display. On failure only a message is shown and the card
    /// keeps its old skill.
    /// </summary>
    private void OnResonanceApplyClick()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);

            GameApp.Instance.MsgHandler.ResonateTotemReply(UseCard.InfoID.ToString(), true, delegate(bool ok, string msg)
            {
                if (ok)
                {
                    //图腾共鸣一次被改变
                    _gemResonanceWindow.OnCloseClick();
                    SetResonanceInfo(_ResonatedNewID, _ResonatedNewLevel);
                    UseCard.TotemSkillID = _ResonatedNewID;
                    UseCard.TotemSkillLv = _ResonatedNewLevel;                 
                }
                else
                {
                    UIMessageBoxInfo mbinfo = new UIMessageBoxInfo();
                    mbinfo.title = CommonData.Instance.TranslatedString(5000031);
                    mbinfo.infomation = CommonData.Instance.TranslatedString(5063518);
                    mbinfo.okString = CommonData.Instance.TranslatedString(5000014);
                    UIMessageBox.Show(mbinfo, panel, new System.Action[1]);
                }
            });
        }
    }

    /// <summary>
    /// Rerolls from the open window with the same coin check. The window is hidden while the effect
    /// plays and shown again after 2.5 s with the new roll. `isSave` is not consulted here, so the
    /// result always waits in the window.
    /// </summary>
    private void OnResonanceAgainClick()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);

            if (GameApp.Instance.SelfData.SilverCoin >= _ResonanceMoney)
            {
                GameApp.Instance.MsgHandler.ResonateTotem(UseCard.InfoID.ToString(), delegate(bool ok, string msg, bool isSave, int skillID, int skillLv)
                {
                    if (ok)
                    {
                        Main.Instance.topFrame.Refresh();
                        
                        _gemResonanceWindow.gameObject.SetActive(false);
                        IsAnimating = true;

                        // Unlike the first roll, this path always loads the effect prefab without
                        // the language suffix.
                        _resonanceSFX = NGUITools.AddChild(panel, Resources.Load("UILocal/SFX/Gem_sfx") as GameObject);
                        if (Screen.height / (float)Screen.width > 0.7 && Screen.height / (float)Screen.width < 0.8)//IPad Resolve
                        {
                            _resonanceSFX.transform.FindChild("GameObject").GetChild(0).GetComponent<UIPanel>().baseClipRegion = new Vector4(0, -20, 1130, 600);
                        }

                        CDaemon.DelayCall(2.5f, () =>
                        {
                            GameObject.Destroy(_resonanceSFX);
                            _gemResonanceWindow.gameObject.SetActive(true);
                            _resonanceSFX = null;
                            _gemResonanceWindow.SetResonanceInfo(UseCard.TotemSkillID, UseCard.TotemSkillLv, skillID, skillLv);
                            _ResonatedNewID = skillID;
                            _ResonatedNewLevel = skillLv;
                            IsAnimating = false;
                        });
                    }
                    else
                    {
                        UIMessageBoxInfo mbinfo = new UIMessageBoxInfo();
                        mbinfo.title = CommonData.Instance.TranslatedString(5000031);
                        mbinfo.infomation = CommonData.Instance.TranslatedString(5063517);
                        mbinfo.okString = CommonData.Instance.TranslatedString(5000014);
                        UIMessageBox.Show(mbinfo, panel, new System.Action[1]);
                    }
                });
            }
            else
            {
                UIMessageBoxInfo mbinfo = new UIMessageBoxInfo();
                mbinfo.title = CommonData.Instance.TranslatedString(5000031);
                mbinfo.infomation = CommonData.Instance.TranslatedString(5000179);
                mbinfo.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(mbinfo, panel, new System.Action[1]);
            }
        }
    }


    /// <summary>
    /// Shows the card button and its name in the quality colour. The gem table row is `InfoID /
    /// 100`; example: 10203 reads row 102. Filled slots show their gem. Empty slots show an open
    /// tip, plus a preview icon when the table lists a gem type. The stat badges and resonance
    /// section are refreshed last.
    /// </summary>
    public void SetGems()
    {
        CardBtn.gameObject.SetActive(true);
        CardBtn.ShowCardButton(UseCard);

        CardName.gameObject.SetActive(true);
        CardName.text = UseCard.Info.Name;
        CardName.color = nameColors[UseCard.Info.Quality];
        CardName.effectColor = Color.black;

        int[] CardGemList = new int[4];
        CardGemList[0] = CommonData.Instance.GemTable.Data[UseCard.InfoID / 100].Gem1;
        CardGemList[1] = CommonData.Instance.GemTable.Data[UseCard.InfoID / 100].Gem2;
        CardGemList[2] = CommonData.Instance.GemTable.Data[UseCard.InfoID / 100].Gem3;
        CardGemList[3] = CommonData.Instance.GemTable.Data[UseCard.InfoID / 100].Gem4;

        for (int i = 0; i < 4; i++)
        {
            if (UseCard.TotemList[i] != "0" && UseCard.TotemList[i] != string.Empty)
            {
                NewGemPageContent.GemButton[i].gameObject.SetActive(true);
                NewGemPageContent.GemButton[i].SetCardInfo(GameApp.Instance.SelfData.CardAlbum[UseCard.TotemList[i]], false);
                NewGemPageContent.GemOpenTip[i].SetActive(false);
            }
            else
            {
                NewGemPageContent.GemButton[i].gameObject.SetActive(false);
                NewGemPageContent.GemOpenTip[i].SetActive(true);

                if (CardGemList[i] != 0)
                {
                    // The preview uses a default card whose ID is the gem type * 100 + 10.
                    // Example: gem type 5 gives card 510, whose head icon is loaded.
                    Card GemCard = MainUIGeneral.GenerateDefaultCard(CardGemList[i] * 100 + 10);
                    NewGemPageContent.GemTexture[i].mainTexture = Resources.Load("Texture/Icon/" + GemCard.Info.Appearance.HeadIcon) as Texture;
                    NewGemPageContent.GemTexture[i].gameObject.SetActive(true);
                }
                else
                {
                    NewGemPageContent.GemTexture[i].gameObject.SetActive(false);
                }
            }
        }

        SetGemStatus();

        if (UseCard.TotemSkillID != 0)
        {
            SetResonanceInfo(UseCard.TotemSkillID, UseCard.TotemSkillLv);
        }
        else
        {
            CleanResonanceInfo();
        }
    }


    /// <summary>
    /// Clears all badges, then for each filled slot shows the first nonzero stat among health,
    /// skill, attack and int, then the next nonzero stat after it. Example: [0, 12, 0, 7] shows
    /// "+12" with icon 1 and "+7" with icon 3. The index stops at 3, so [5, 0, 0, 0] shows "+5"
    /// then "+0". [0, 0, 0, 9] shows "+9" in both badges.
    /// </summary>
    private void SetGemStatus()
    {
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                NewGemPageContent.NewGemStatus[i].Status1Icon[j].SetActive(false);
                NewGemPageContent.NewGemStatus[i].Status2Icon[j].SetActive(false);
            }
            NewGemPageContent.NewGemStatus[i].StatusLabel[0].text = string.Empty;
            NewGemPageContent.NewGemStatus[i].StatusLabel[1].text = string.Empty;
            if (UseCard.TotemList[i] != "0" && UseCard.TotemList[i] != string.Empty)
            {
                Card cards = GameApp.Instance.SelfData.CardAlbum[UseCard.TotemList[i]];
                int[] PointInfo = new int[4];
                PointInfo[0] = cards.HealthPoint;
                PointInfo[1] = cards.SKillPoint;
                PointInfo[2] = cards.AttackValue;
                PointInfo[3] = cards.IntPoint;
                int pointIndex = 0;
                while (PointInfo[pointIndex] == 0)
                {
                    if (pointIndex < 3)
                    {
                        pointIndex += 1;
                    }
                    else
                    {
                        break;
                    }
                }
                NewGemPageContent.NewGemStatus[i].StatusLabel[0].text = "+" + PointInfo[pointIndex].ToString();
                NewGemPageContent.NewGemStatus[i].Status1Icon[pointIndex].SetActive(true);
                // Advances past the first stat so the second search starts after it, unless the
                // first already sat at the last position 3.
                if (pointIndex < 3)
                {
                    pointIndex += 1;
                }
                while (PointInfo[pointIndex] == 0)
                {
                    if (pointIndex < 3)
                    {
                        pointIndex += 1;
                    }
                    else
                    {
                        break;
                    }
                }
                NewGemPageContent.NewGemStatus[i].StatusLabel[1].text = "+" + PointInfo[pointIndex].ToString();
                NewGemPageContent.NewGemStatus[i].Status2Icon[pointIndex].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Sends rejection (false) of the pending roll with no callback; the window is not closed in
    /// this handler.
    /// </summary>
    private void OnResonanceDropClick()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameApp.Instance.MsgHandler.ResonateTotemReply(UseCard.InfoID.ToString(), false);
        }
    }

    /// <summary>
    /// Adds the tutorial arrow only during a tutorial step whose special event is 7. It is placed
    /// under the lower window at (-135, 280) and moved with all its children to the Default layer
    /// so that layer's camera draws it.
    /// </summary>
    private void CourseArrow()
    {
        if (CourseManager.Step != string.Empty)
        {
            if (CourseManager.Instance.stepData.m_specialEvent == 7)
            {
                arrow = NGUITools.AddChild(Window_Down, Resources.Load(string.Format("UILocal/Prefabs/{0}","Arrow_Group")) as GameObject);
                arrow.layer = LayerMask.NameToLayer("Default");
                foreach (Transform trans in arrow.GetComponentsInChildren<Transform>(true))
                {
                    trans.gameObject.layer = arrow.layer;
                }
                arrow.transform.localPosition = new Vector3(-135f, 280, 0);
            }
        }
    }

    /// <summary>
    /// Collects the `InfoID` of up to three team members from the group chosen by mode. Each ID is
    /// rounded down to a multiple of 100; example: 10237 becomes 10200. Empty slots are skipped.
    /// Old fetter items are destroyed, and one vertical scroll item is built per table entry that
    /// the IDs activate. The combat label is then refreshed. Without a `FetterItem` prefab, the
    /// list is left untouched.
    /// </summary>
    public void SetupFettersScrollPanel()
    {
        List<int> i = new List<int>();//每个英雄都有自己的id，但是它们的羁绊一样，这里除以100~把它们的id换成一样的
        if (Pvp.IsOneByOne)
        {
            for (int j = 0; j < 3; j++)
            {
                if (GameApp.Instance.SelfData.CardGroupDataList[Pvp.cardGroupId][j] != null)
                {
                    int cardInfoId = GameApp.Instance.SelfData.CardGroupDataList[Pvp.cardGroupId][j].InfoID;
                    i.Add(cardInfoId / 100 * 100);
                }
            }
        }
        else if (Pvp.IsMoneyMoney)
        {
            for (int j = 0; j < 3; j++)
            {
                if (GameApp.Instance.SelfData.CardGroupDataList[Pvp.MoneyGroupId][j] != null)
                {
                    int cardInfoId = GameApp.Instance.SelfData.CardGroupDataList[Pvp.MoneyGroupId][j].InfoID;
                    i.Add(cardInfoId / 100 * 100);
                }
            }
        }
        else
        {
            for (int j = 0; j < 3; j++)
            {
                if (GameApp.Instance.SelfData.CardGroupDataList[GameApp.Instance.SelfData.CurrentGroupID][j] != null)
                {
                    int cardInfoId = GameApp.Instance.SelfData.CardGroupDataList[GameApp.Instance.SelfData.CurrentGroupID][j].InfoID;
                    i.Add(cardInfoId / 100 * 100);
                }
            }
        }
        if (FetterItem != null)
        {
            if (FetterList != null)
            {
                for (int j = 0; j < FetterList.Count; j++)
                {
                    GameObject.Destroy(FetterList[j]);
                }
            }

            List<FriendSkillTableEntry> l = CommonData.Instance.FriendSkillTable.FindGroupIDAndActived(i);

            // `init` returns one spawned object per entry, so `FetterList[j]` lines up with
            // `l[j]`.
            FetterList = FettersScrollPanel.GetComponent<ScrollPanel>().init(l.Count, FetterItem, UIScrollView.Movement.Vertical, true, false);

            for (int j = 0; j < l.Count; j++)
            {
                FetterList[j].AddComponent<UIDragScrollView>();
                FetterList[j].AddComponent<FettersItem>().ShowFetterItem(l[j]);
                FetterList[j].GetComponent<FettersItem>().parent = FettersScrollPanel;
            }
        }
        i.Clear();
        i = null;

        if (Pvp.IsOneByOne)
        {
            Combat.text = CommonData.Instance.TranslatedString(5000162) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.cardGroupId)); ;
        }
        else if (Pvp.IsMoneyMoney)
        {
            Combat.text = CommonData.Instance.TranslatedString(5000162) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(Pvp.MoneyGroupId));
        }
        else
        {
            Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID));
        }
    }

    /// <summary>
    /// Moves the list to (75, 75) and clips it to the UI width minus 150 by 145 units high. The
    /// fill runs one frame later through `CallAfterOneFrame`.
    /// </summary>
    private void SetupScrollPanel()
    {
        martialScrollPanel.transform.localPosition = new Vector3(75, 75, 0);
        ScrollPanel ScrollPanel = martialScrollPanel.GetComponent<ScrollPanel>();
        ScrollPanel.Panel.baseClipRegion = new Vector4(0, 0, GetGameeScreenSize().x - 150, 145f);
        CDaemon.CallAfterOneFrame(() => { ShowMartial(); });
    }

    private void LastCardClicked()
    {
        martialScrollPanel.GetComponent<ScrollPanel>().ScrollBar.GetComponent<UIScrollBar>().value = scrollBarValue;
    }

    /// <summary>
    /// On the first pass after a reset, it spawns one button per selector-list card and records
    /// `CardSortFragment` and `MartialOverview`. Every pass then splits the cards into heroes,
    /// summonable fragments and other fragments, sorts each group and redraws the buttons in
    /// `CallList` order. The button count is fixed on the first pass, so it matches `CallList` only
    /// while the album yields the same cards.
    /// </summary>
    private void ShowMartial()
    {
        if (LoadCardObj == false)
        {
            martialList = martialScrollPanel.GetComponent<ScrollPanel>().init(GetSurpassSelectorList().Count, CardButton, UIScrollView.Movement.Horizontal, true, false);
            LoadCardObj = true;

            int i = 0;
            foreach (Card card in GetSurpassSelectorList())
            {
                if (!CardSortFragment.ContainsKey(card.InfoID))
                {
                    CardSortFragment[card.InfoID] = i;
                }
                i++;
                int infoid = 0;
                if (card.Info.Type == CardType.Fragment)
                {
                    infoid = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.InfoID)).InfoID;
                }
                else
                {
                    infoid = card.InfoID;
                }

                if (!MartialOverview.ContainsKey(CommonData.Instance.SurpassDataTable.GetSurpassData(infoid).MaxTimes))
                {
                    MartialOverview[CommonData.Instance.SurpassDataTable.GetSurpassData(infoid).MaxTimes] = new List<Card>();
                }
                MartialOverview[CommonData.Instance.SurpassDataTable.GetSurpassData(infoid).MaxTimes].Add(card);
            }
        }
        AllGeneralList = new List<Card>();
        GeneralList = new List<Card>();
        CallList = new List<Card>();
        FragmentList = new List<Card>();
        foreach (Card surpassCard in GetSurpassSelectorList())
        {
            if (surpassCard.Info.Type != CardType.Fragment)
            {
                GeneralList.Add(surpassCard);
                AllGeneralList.Add(surpassCard);
            }
            else
            {
                // A fragment counts as summonable when the player holds at least `SummonFragment`
                // pieces for the star of the card it turns into.
                int needFragment1 = CommonData.Instance.GameSettings.SummonFragment(
                    MainUIGeneral.GenerateDefaultCard
                    (CommonData.Instance.SurpassDataTable.FragmentToCard(surpassCard.Info.ID)).Star);
                int nowFragment1 = GameApp.Instance.SelfData.fragment[surpassCard.InfoID];
                if (nowFragment1 >= needFragment1)
                {
                    CallList.Add(surpassCard);
                }
                else
                {
                    FragmentList.Add(surpassCard);
                }
            }
        }
        // Summonable fragments are ordered by ascending `Star` through `PriceWithCall`.
        CallList.Sort((Card x, Card y) =>
        {
            return PriceWithCall(x, y);
        });

        // Heroes are sorted by the active `sortType`. Any value outside 0 to 4 leaves them in
        // selector-list order.
        if (sortType == 0)
        {
            AllGeneralList.Sort((Card x, Card y) => { return LevelGeneralSort(x, y); });
        }
        else if (sortType == 1)
        {
            AllGeneralList.Sort((Card x, Card y) => { return StarGeneralSort(x, y); });
        }
        else if (sortType == 2)
        {
            AllGeneralList.Sort((Card x, Card y) => { return QualityGeneralSort(x, y); });
        }
        else if (sortType == 3)
        {
            AllGeneralList.Sort((Card x, Card y) => { return ForceGeneralSort(x, y); });
        }
        else if (sortType == 4)
        {
            AllGeneralList.Sort((Card x, Card y) => { return TypeGeneralSort(x, y); });
        }

        FragmentList.Sort((Card x, Card y) => { return Fragmant(x, y); });

        // Final order: summonable fragments first, then heroes, then fragments still being
        // collected.
        CallList.AddRange(AllGeneralList);
        CallList.AddRange(FragmentList);

        for (int i = 0; i < CallList.Count; i++)
        {
            if (martialList[i] != null)
            {
                if (martialList[i].GetComponent<UIDragScrollView>() == null)
                {
                    martialList[i].AddComponent<UIDragScrollView>();
                }

                    // Fragments lose any drag component left from an earlier pass, so only heroes
                    // can be dragged. A hero drags a vertical-only clone and carries its card in
                    // `cardData`.
                    if (CallList[i].Info.Type == CardType.Fragment)
                    {
                        //残缺
                        if (martialList[i].GetComponent<GemDragRoleBtn>() != null)
                        {
                            GameObject.Destroy(martialList[i].GetComponent<GemDragRoleBtn>());
                        }
                    }
                    else
                    {
                        roleBtn = martialList[i].GetComponent<GemDragRoleBtn>();
                        if (roleBtn == null)
                        {
                            roleBtn = martialList[i].AddComponent<GemDragRoleBtn>();
                        }

                        roleBtn.gemGroupCardButton = martialList[i].GetComponent<GemGroupCardButton>();
                        roleBtn.cardData = CallList[i];
                        roleBtn.restriction = UIDragDropItem.Restriction.Vertical;
                        roleBtn.cloneOnDrag = true;
                    }

                    // Reused buttons are rescaled to 0.9 and given the panel, parent, page and
                    // card data again, so a re-sort only changes what each existing button shows.
                    martialList[i].transform.localScale = Vector3.one * 0.9f;
                    martialList[i].GetComponent<GemGroupCardButton>().Panel = panel;
                    martialList[i].GetComponent<GemGroupCardButton>().Parent = this.widgetCollector.gameObject;
                    martialList[i].GetComponent<GemGroupCardButton>().newGemPage = this.gameObject.GetComponent<NewGemPage>();
                    martialList[i].GetComponent<GemGroupCardButton>().ShowCardData(CallList[i]);

                // Each button is registered for the tutorial under "martial_<index>", so tutorial
                // steps address positions, not cards.
                MainUIGeneral.AddCourseButton(martialList[i],"NewGemPage", string.Format("martial_{0}", i));


            }
        }
        // Spawned buttons may come in on another layer; forcing every descendant onto the
        // collector's layer keeps them drawn by the same camera.
        foreach (Transform trans in this.widgetCollector.gameObject.GetComponentsInChildren<Transform>(true))
        {
            trans.gameObject.layer = this.widgetCollector.gameObject.layer;
        }
    }

    private bool DoFormCardGroup;
    private int getPower;
    /// <summary>
    /// Index into `sortLabelID` and the comparator switch; starts at 0, the level sort.
    /// </summary>
    private int sortType;

    /// <summary>
    /// Returns every album card whose `InfoID` equals `id` exactly, in album order.
    /// </summary>
    private List<Card> GetMatrialListInBag(int id)
    {
        List<Card> cards = new List<Card>();
        cards = MainUIGeneral.GetCardAlbumList();

        List<Card> matrialList = new List<Card>();
        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i].InfoID == id)
            {
                matrialList.Add(cards[i]);
            }
        }
        return matrialList;
    }

    /// <summary>
    /// Builds an unowned placeholder card: the given card info, level 1, every skill at level 1,
    /// and ID "-1".
    /// </summary>
    private Card GenerateDefaultCard(int cardID)
    {
        Card defaultCard = new Card();
        defaultCard.Info = CommonData.Instance.FindCardInfo(cardID);
        defaultCard.Level = 1;
        for (int i = 0; i < defaultCard.SkillLevelList.Length; i++)
        {
            defaultCard.SkillLevelList[i] = 1;
        }

        defaultCard.ID = "-1";
        return defaultCard;
    }

    /// <summary>
    /// Gives each material key a new list holding the same `Card` objects, so removing cards here
    /// leaves the caller's lists untouched. Each nonzero material takes the first remaining owned
    /// card of that ID, otherwise a placeholder. Example: materials [501, 501, 0] with one owned
    /// 501 card A give [A, placeholder 501].
    /// </summary>
    private List<Card> GenerateMaterialList(RankupData rankUpData, Dictionary<int, List<Card>> materialInBag)
    {
        List<Card> tempList = new List<Card>();
        Dictionary<int, List<Card>> copyInBag = new Dictionary<int, List<Card>>();
        foreach (int key in materialInBag.Keys)
        {
            List<Card> cards = new List<Card>();
            cards.AddRange(materialInBag[key]);
            copyInBag.Add(key, cards);
        }

        //浅层拷贝Dictionary
        for (int i = 0; i < rankUpData.Materials.Count; i++)
        {
            if (rankUpData.Materials[i] != 0)
            {
                Card defCard = GenerateDefaultCard(rankUpData.Materials[i]);
                if (copyInBag.ContainsKey(rankUpData.Materials[i]))
                {
                    List<Card> inBagCard = copyInBag[rankUpData.Materials[i]];
                    if (inBagCard.Count > 0)
                    {
                        defCard = inBagCard[0];
                        inBagCard.Remove(defCard);
                    }
                }

                tempList.Add(defCard);
            }
        }

        return tempList;
    }

    /// <summary>
    /// For each card, it looks up the first rank-up entry, gathers owned materials, and checks each
    /// material's owned `Amount` against the required amount. Qualifying cards move out of
    /// `AllGeneralList` or `CanSurpassCards` into `CanRankUpCards`; a card with no rank-up entry
    /// never qualifies. Both source lists must already exist, so `ShowMartial` and
    /// `ChooseSurpassCard` must run first.
    /// </summary>
    private void ChooseRankUpCard(List<Card> CardList)
    {
        CanRankUpCards = new List<Card>();
        foreach (Card card in CardList)
        {
            bool canRankUp = true;
            RankupData rankUpData = CommonData.Instance.RankupDataTable.GetFirstRankupData(card.InfoID);
            
            Dictionary<int, List<Card>> matrialInBag = new Dictionary<int, List<Card>>();
            if (rankUpData != null)
            {

                for (int i = 0; i < rankUpData.Materials.Count; i++)
                {
                    if (!matrialInBag.ContainsKey(rankUpData.Materials[i]))
                    {
                        List<Card> cards = GetMatrialListInBag(rankUpData.Materials[i]);
                        // The bag lists are sorted with `CardSorting`, then reversed, before
                        // materials are taken from their front.
                        CardSorting.SortCards(cards);
                        cards.Reverse();
                        matrialInBag.Add(rankUpData.Materials[i], cards);
                    }
                }


                List<Card> CardInMaterialPN = GenerateMaterialList(rankUpData, matrialInBag);
                //判断材料数据
                for (int i = 0; i < CardInMaterialPN.Count; i++)
                {
                    int amount = 0;
                    // The owned amount comes from the first album card with that `InfoID`, not
                    // from how many copies were collected above.
                    Card cardAmount = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(X => X.InfoID == CardInMaterialPN[i].InfoID);
                    if (cardAmount != null)
                    {
                        amount = cardAmount.Amount;
                    }

                    if (amount < rankUpData.Amount[i])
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
                if (AllGeneralList.Contains(card))
                {
                    AllGeneralList.Remove(card);
                }
                else if (CanSurpassCards.Contains(card))
                {
                    CanSurpassCards.Remove(card);
                }

                CanRankUpCards.Add(card);
            }
        }
    }

    /// <summary>
    /// A card qualifies when the player holds at least `SurpassFragment(Star + 1)` pieces of its
    /// own fragment, found through the surpass table. Qualifying cards move from `AllGeneralList`
    /// into `CanSurpassCards`.
    /// </summary>
    private void ChooseSurpassCard(List<Card> CardList)
    {
        CanSurpassCards = new List<Card>();
        foreach (Card card in CardList)
        {
            int needFragment  = CommonData.Instance.GameSettings.SurpassFragment(card.Star + 1);
            int nowFragment = GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(card.Info.ID).FragmentID];
            if (nowFragment >= needFragment)
            {
                if (AllGeneralList.Contains(card))
                {
                    AllGeneralList.Remove(card);
                }

                CanSurpassCards.Add(card);
            }
        }
    }

    /// <summary>
    /// Ascending by star; example: stars 2 and 4 return -2, so the 2-star card comes first.
    /// </summary>
    private int PriceWithCall(Card x, Card y)
    {
        return x.Star - y.Star;
    }
    /// <summary>
    /// Adding 1 to both stars cancels out, so this orders exactly as `PriceWithCall`.
    /// </summary>
    private int PriceWithSurpass(Card x, Card y)
    {
        return (x.Star + 1) - (y.Star + 1);
    }
    /// <summary>
    /// Ascending by the first rank-up entry's charge; a card with no entry throws.
    /// </summary>
    private int PriceWithRankUp(Card x, Card y)
    {
        return CommonData.Instance.RankupDataTable.GetFirstRankupData(x.InfoID).m_Charge - CommonData.Instance.RankupDataTable.GetFirstRankupData(y.InfoID).m_Charge;
    }
    /// <summary>
    /// Rebuilds `GeneralList` from the selector list, leaving out fragments, and sorts it by the
    /// active `sortType`. The field is replaced, so callers holding the old list keep their copy.
    /// </summary>
    public List<Card> GetGeneralList()
    {
        GeneralList = new List<Card>();
        foreach (Card surpassCard in GetSurpassSelectorList())
        {
            if (surpassCard.Info.Type != CardType.Fragment)
            {
                GeneralList.Add(surpassCard);
            }
        }

        if (sortType == 0)
        {
            GeneralList.Sort((Card x, Card y) => { return LevelGeneralSort(x, y); });
        }
        else if (sortType == 1)
        {
            GeneralList.Sort((Card x, Card y) => { return StarGeneralSort(x, y); });
        }
        else if (sortType == 2)
        {
            GeneralList.Sort((Card x, Card y) => { return QualityGeneralSort(x, y); });
        }
        else if (sortType == 3)
        {
            GeneralList.Sort((Card x, Card y) => { return ForceGeneralSort(x, y); });
        }
        else if (sortType == 4)
        {
            GeneralList.Sort((Card x, Card y) => { return TypeGeneralSort(x, y); });
        }
        return GeneralList;
    }

    /// <summary>
    /// Descending by quality, then level, then star; a full tie goes to the earlier first-seen
    /// index in `CardSortFragment`.
    /// </summary>
    private int HaveGeneralSort(Card x, Card y)
    {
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
            return y.Info.QualityValue - x.Info.QualityValue;
        }
    }
    /// <summary>
    /// Descending by level, then quality, then star; a full tie returns 0. `List.Sort` is not
    /// stable, so tied cards may swap between passes.
    /// </summary>
    private int LevelGeneralSort(Card x, Card y)
    {
        if (x.Level == y.Level)
        {
            if (x.Info.QualityValue == y.Info.QualityValue)
            {
                if (x.Star == y.Star)
                {
                    return 0;
                }
                else
                {
                    return y.Star - x.Star;//高的在上面
                }
            }
            else
            {
                return y.Info.QualityValue - x.Info.QualityValue;
            }
        }
        else
        {
            return y.Level - x.Level;
        }
    }
    /// <summary>
    /// Descending by star, then quality, then level.
    /// </summary>
    private int StarGeneralSort(Card x, Card y)
    {
        if (x.Star == y.Star)
        {
            if (x.Info.QualityValue == y.Info.QualityValue)
            {
                if (x.Level == y.Level)
                {
                    return 0;
                }
                else
                {
                    return y.Level - x.Level;
                }
            }
            else
            {
                return y.Info.QualityValue - x.Info.QualityValue;
            }
        }
        else
        {
            return y.Star - x.Star;
        }
    }
    /// <summary>
    /// Descending by quality, then star, then level.
    /// </summary>
    private int QualityGeneralSort(Card x, Card y)
    {
        if (x.Info.QualityValue == y.Info.QualityValue)
        {
            if (x.Star == y.Star)
            {
                if (x.Level == y.Level)
                {

                    return 0;
                }
                else
                {
                    return y.Level - x.Level;
                }
            }
            else
            {
                return y.Star - x.Star;
            }
        }
        else
        {
            return y.Info.QualityValue - x.Info.QualityValue;
        }
    }
    /// <summary>
    /// Power is each stat divided by its `BattlePoint` weight, summed and truncated, as in `Power`.
    /// Ordering is descending by power, then quality, star and level.
    /// </summary>
    private int ForceGeneralSort(Card x, Card y)
    {
        int xPower = (int)(x.HealthPoint / CommonData.Instance.GameSettings.BattlePoint(0)
            + x.SKillPoint / CommonData.Instance.GameSettings.BattlePoint(1)
            + x.AttackValue / CommonData.Instance.GameSettings.BattlePoint(2)
            + x.IntPoint / CommonData.Instance.GameSettings.BattlePoint(3));
        int yPower = (int)(y.HealthPoint / CommonData.Instance.GameSettings.BattlePoint(0)
            + y.SKillPoint / CommonData.Instance.GameSettings.BattlePoint(1)
            + y.AttackValue / CommonData.Instance.GameSettings.BattlePoint(2)
            + y.IntPoint / CommonData.Instance.GameSettings.BattlePoint(3));
        if (xPower == yPower)
        {
            if (x.Info.QualityValue == y.Info.QualityValue)
            {
                if (x.Star == y.Star)
                {
                    if (x.Level == y.Level)
                    {
                        return 0;
                    }
                    else
                    {
                        return y.Level - x.Level;
                    }
                }
                else
                {
                    return y.Star - x.Star;
                }
            }
            else
            {
                return y.Info.QualityValue - x.Info.QualityValue;
            }
        }
        else
        {
            return yPower - xPower;
        }
    }
    /// <summary>
    /// Descending by `Camp`. Within a camp the larger first-seen index comes first, the opposite of
    /// the tie-break in `HaveGeneralSort` and `Fragmant`.
    /// </summary>
    private int TypeGeneralSort(Card x, Card y)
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
    /// Progress is owned pieces divided by the pieces needed to summon. Higher progress comes
    /// first, and equal progress falls back to the first-seen index. Example: 3/10 = 0.3 against
    /// 5/20 = 0.25 returns -1, so card1 leads. A need of 0 gives infinity in float division, or NaN
    /// for 0/0, which compares as a tie.
    /// </summary>
    private int Fragmant(Card card1, Card card2)
    {
        int card1Ahead = 0;
        int card2Ahead = 0;
        int needFragment1 = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card1.Info.ID)).Star);
        int needFragment2 = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card2.Info.ID)).Star);
        int nowFragment1 = GameApp.Instance.SelfData.fragment[card1.InfoID];
        int nowFragment2 = GameApp.Instance.SelfData.fragment[card2.InfoID];
        float progress1 = 0f;
        float progress2 = 0f;
        progress1 = nowFragment1 / (float)needFragment1;
        progress2 = nowFragment2 / (float)needFragment2;
        if (progress2 > progress1)
            card2Ahead = 1;
        else if (progress2 < progress1)
            card1Ahead = 1;
        if (card2Ahead - card1Ahead == 0)
        {
            return CardSortFragment[card1.InfoID] - CardSortFragment[card2.InfoID];
        }
        else
        {
            return (card2Ahead - card1Ahead);
        }
    }

    /// <summary>
    /// For each summon `InfoID` in the surpass table, it takes the first album card whose `InfoID`
    /// rounded down to a multiple of 100 matches it; example: entry 10200 matches card 10237. The
    /// result has at most one card per entry, in table order.
    /// </summary>
    private List<Card> GetSurpassSelectorList()
    {
        List<Card> GeneralList = new List<Card>();
        List<Card> Cards = new List<Card>();
        Cards.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);
        ReadOnlyCollection<int> SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;
        for (int i = 0; i < SurpassCardList.Count; i++)
        {
            // `FirstOrDefault` runs immediately, so the lambda reads `i` while the loop is still
            // on that entry.
            Card surpassCard = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(item => SurpassCardList[i] == (item.InfoID / 100) * 100);
            if (surpassCard != null)
            {
                GeneralList.Add(surpassCard);
            }
        }
        return GeneralList;
    }

    /// <summary>
    /// Leaves the same way as `GotoMainPage`, without the slot-0 check and with the top frame's
    /// bars also tweened away. It ends in `LeavePage` after 0.22 s.
    /// </summary>
    public void OnBackClicked()
    {
        if (IsAnimating)
        {
            return;
        }

        CourseManager.Instance.NextStepForSendMessage();

        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().AllBtns, .2f, new Vector3(-1024, 0, 0));
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, .2f
            , new Vector3(-Main.Instance.GetGameeScreenSize().x / 2f, 120f, -5f));
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, .2f
            , new Vector3(Main.Instance.GetGameeScreenSize().x / 2f, 120f, -5f));

        // The top object moves to x = UI width / 2 - 888 - 17 and y = UI height / 2 + 115.
        // Example: width 960 gives x = -425.
        TweenPosition.Begin(Main.Instance.topFrame.topObj, .2f
            , new Vector3(0f + (Main.Instance.GetGameeScreenSize().x / 2f - 888f) - 17f, Main.Instance.GetGameeScreenSize().y / 2f + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, .2f
            , new Vector3(0f, Main.Instance.GetGameeScreenSize().y / 2f + 120, 0f));

        TweenPosition.Begin(Window_Down, 0.2f, new Vector3(Window_Down.transform.localPosition.x, Window_Down.transform.localPosition.y - 300, Window_Down.transform.localPosition.z));
        Window_Top.SetActive(false);
        base.Invoke("LeavePage", .22f);
    }

    /// <summary>
    /// Without `isPopPage`, either pvp mode tears this page down and pops back to the caller, while
    /// normal mode returns to the main page. With `isPopPage`, only this page is popped.
    /// </summary>
    private void LeavePage()
    {
        if (!isPopPage)
        {
            if (Pvp.IsOneByOne || Pvp.IsMoneyMoney)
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
        {
            manager.PopPage();
        }
        isPopPage = false;
    }

    /// <summary>
    /// Opens help entry 507001 under the contents, moved to z -600.
    /// </summary>
    private void OnQAInfoBtn()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            GameObject qainfo = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            qainfo.GetComponent<PageQAInfo>().ShowInfo(507001);
            qainfo.transform.localPosition = Vector3.back * 600;
        }
    }

    /// <summary>
    /// Clears `onClick` before routing it to `OnBtnClicked`, so repeated setup never stacks
    /// handlers. This overload also adds a double-click preventer.
    /// </summary>
    private void SetupBtn(GameObject button, string courseNumber)
    {
        UIButton btn = button.GetComponent<UIButton>();
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, OnBtnClicked);
        MainUIGeneral.AddCourseButton(button,"NewGemPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }
    /// <summary>
    /// Sets the child label from the translation ID when one exists. Unlike the two-argument
    /// overload, it adds no double-click preventer.
    /// </summary>
    private void SetupBtn(GameObject button, string courseNumber, int ID)
    {
        if (button.GetComponentInChildren<UILabel>() != null)
        {
            button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(ID);
        }
        UIButton btn = button.GetComponent<UIButton>();
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, OnBtnClicked);
        MainUIGeneral.AddCourseButton(button, "NewGemPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }

    private void SetupBtnTeam(GameObject button, string courseNumber)
    {
        UIButton btn = button.GetComponent<UIButton>();
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, OnBtnClicked);
        MainUIGeneral.AddCourseButton(button, "NewGemPage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }


    private void ScaleFinish()
    {
    }

    private GameObject Tip;
    /// <summary>
    /// Works out which button fired from `UIButton.current`. The sort button toggles the rule
    /// panel. Each sort button sets `sortType` and its label, reruns `ShowMartial` to re-sort the
    /// existing buttons, and collapses the panel. Every click first sets the shared `IsClickBtn`
    /// cooldown, even when `isInfoOpen` blocks the action.
    /// </summary>
    private void OnBtnClicked()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameObject nbtn = UIButton.current.gameObject;
            if (isInfoOpen == false)
            {
                if (nbtn == SortBtn)
                {
                    if (isExpansion == false)
                    {
                        isExpansion = true;
                        TweenPosition.Begin(RuleContent, .2f, new Vector3(RuleContent.transform.localPosition.x, 0, RuleContent.transform.localPosition.z));
                    }
                    else
                    {
                        isExpansion = false;
                        TweenPosition.Begin(RuleContent, .2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                    }
                }
                else if (nbtn == LevelSortBtn)
                {
                    // `ShowMartial` recreates these lists, so clearing them first leaves nothing
                    // stale if it throws partway.
                    GeneralList = null;
                    CallList = null;
                    FragmentList = null;
                    sortType = 0;
                    sortLabel.text = sortLabelID[sortType];
                    ShowMartial();
                    if (isExpansion)
                    {
                        isExpansion = false;
                        TweenPosition.Begin(RuleContent, .2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                    }
                }
                else if (nbtn == StarSortBtn)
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
                        TweenPosition.Begin(RuleContent, .2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                    }
                }
                else if (nbtn == ClassSortBtn)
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
                        TweenPosition.Begin(RuleContent, .2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                    }
                }
                else if (nbtn == ForceSortBtn)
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
                        TweenPosition.Begin(RuleContent, .2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                    }
                }
                else if (nbtn == TypeSortBtn)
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
                        TweenPosition.Begin(RuleContent, .2f, new Vector3(RuleContent.transform.localPosition.x, -300, RuleContent.transform.localPosition.z));
                    }
                }
                else if(nbtn == ChangeResonanceButton)
                {
                   
                }
            }
        }
    }

    /// <summary>
    /// Enables every team button and then disables the chosen one, so the selected button appears
    /// pressed. The list is empty after `SetupMain` and null after `FakeHiding`.
    /// </summary>
    private void StartTeamSprite(int number)
    {
        for (int i = 0; i < UIButtonList.Count; i++)
        {
            UIButtonList[i].GetComponent<UIButton>().isEnabled = true;
        }
        UIButtonList[number].GetComponent<UIButton>().isEnabled = false;
    }
    /// <summary>
    /// Same as `StartTeamSprite`, but the button disabled is the one that raised the current NGUI
    /// event.
    /// </summary>
    private void CheckTeamSprite(int number)
    {
        for (int i = 0; i < UIButtonList.Count; i++)
        {
            UIButtonList[i].GetComponent<UIButton>().isEnabled = true;
        }
        UIButton.current.GetComponent<UIButton>().isEnabled = false;
    }

    /// <summary>
    /// Adds the tip under the collector, so it is destroyed with the contents unless removed
    /// sooner.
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
            GameObject.Destroy(Tip);
        }
    }


    /// <summary>
    /// Centered prompt shown by `GotoMainPage` when slot 0 of the current group is empty.
    /// </summary>
    private void ShowNoMainGereralChoose()
    {
        UIMessageBoxInfo mbinfo = new UIMessageBoxInfo();
        mbinfo.title = string.Empty;
        mbinfo.infomation = CommonData.Instance.TranslatedString(5000163);
        mbinfo.okString = CommonData.Instance.TranslatedString(5000014);
        mbinfo.infoPivot = UIWidget.Pivot.Center;
        UIMessageBox.Show(mbinfo, panel.GetComponent<UIPanel>(), new System.Action[1]);
    }
    //强制更换组卡方式的方法：)
    private void AutoFormat(int type)
    {
         // Advances the tutorial and marks the main page model for rebuilding, then fills the
         // current group from owned General cards by descending power. Types 0 and 1 take the
         // strongest three overall. Types 2 to 5 take only `Camp` 1 to 4 and leave the group
         // unchanged when none match. Fewer than three matches leave the remaining slots empty.
         // The type digit is stored in `GroupTeamID`, and the group list is marked dirty.
         CourseManager.Instance.NextStepForSendMessage();
        Main.Instance.topFrame.bDestoryMainPageModel = true;//激活自动组卡时刷新
        Main.Instance.topFrame.contents.GetComponent<ModelLoad>().DestoryModel();	//自动组卡后主页需要更新
        List<Card> myCardList = new List<Card>();
        foreach (Card card in AllCardList)
        {
            if (card.Info.Type == CardType.General)
            {
                myCardList.Add(card);
            }
        }

        switch (type)
        {
            case 0:
            case 1:
                // All three slots are emptied first, so when fewer than three cards exist, the
                // unused slots stay empty.
                for (int i = 0; i < 3; i++)
                {
                    GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                }

                myCardList.Sort((Card x, Card y) => { return Power(x, y); });
                for (int i = 0; i < myCardList.Count; i++)
                {
                    if (i < 3)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = myCardList[i].ID;
                    }
                }
                //按战力排序
                string groupTeamId = string.Empty;
                // Rebuilds the six-character string with `type` written at `CurrentGroup` and the
                // other digits copied. Example: type 3 in group 1 turns "000000" into "030000".
                // Reading `GroupTeamID[i]` hits `PlayerPrefs` on each pass and needs at least six
                // stored characters.
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        groupTeamId += type;
                    }
                    else
                    {
                        groupTeamId += GroupTeamID[i];
                    }
                }
                GroupTeamID = groupTeamId;
                break;
            case 2:
                //1、筛选出所有势力为1的英雄
                List<Card> Attack = new List<Card>();
                foreach (Card card in myCardList)
                {
                    if (card.Info.Camp == 1)
                    {
                        Attack.Add(card);
                    }
                }

                // With no card of this camp, the group keeps its current members, though the type
                // digit is still stored below.
                if (Attack.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                    }

                    Attack.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < Attack.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = Attack[i].ID;
                        }
                    }
                }

                //3、组卡完成保存type，在index设为Null
                string attackGroupTeamId = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        attackGroupTeamId += type;
                    }
                    else
                    {
                        attackGroupTeamId += GroupTeamID[i];
                    }
                }
                GroupTeamID = attackGroupTeamId;
                Attack.Clear();
                Attack = null;
                break;
            case 3:
                //1、筛选出所有势力为2的英雄
                List<Card> Magic = new List<Card>();
                foreach (Card card in myCardList)
                {
                    if (card.Info.Camp == 2)
                    {
                        Magic.Add(card);
                    }
                }

                if (Magic.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                    }

                    Magic.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < Magic.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = Magic[i].ID;
                        }
                    }
                }

                //3、组卡完成保存type，在index设为Null
                string magicGroupTeamId = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        magicGroupTeamId += type;
                    }
                    else
                    {
                        magicGroupTeamId += GroupTeamID[i];
                    }
                }
                GroupTeamID = magicGroupTeamId;
                Magic.Clear();
                Magic = null;
                break;
            case 4:
                //1、筛选出所有势力为3的英雄
                List<Card> Defense = new List<Card>();
                foreach (Card card in myCardList)
                {
                    if (card.Info.Camp == 3)
                    {
                        Defense.Add(card);
                    }
                }

                if (Defense.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                    }

                    Defense.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < Defense.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = Defense[i].ID;
                        }
                    }
                }

                //3、组卡完成保存type，在index设为Null
                string defenseGroupTeamId = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        defenseGroupTeamId += type;
                    }
                    else
                    {
                        defenseGroupTeamId += GroupTeamID[i];
                    }
                }
                GroupTeamID = defenseGroupTeamId;
                Defense.Clear();
                Defense = null;
                break;
            case 5:
                //1、筛选出所有势力为4的英雄
                List<Card> Support = new List<Card>();
                foreach (Card card in myCardList)
                {
                    if (card.Info.Camp == 4)
                    {
                        Support.Add(card);
                    }
                }

                if (Support.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = string.Empty;
                    }

                    Support.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < Support.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroup][i] = Support[i].ID;
                        }
                    }
                }

                //3、组卡完成保存type，在index设为Null
                string supportGroupTeamId = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        supportGroupTeamId += type;
                    }
                    else
                    {
                        supportGroupTeamId += GroupTeamID[i];
                    }
                }
                GroupTeamID = supportGroupTeamId;
                Support.Clear();
                Support = null;
                break;
        }
        GameApp.Instance.SelfData.IsCardGroupListDirty = true;
       
    }

    //强制更换组卡方式的方法：)
    private void AutoFormat(int type, int CurrentGroupIndex)
    {
        // Same selection rules as the other overload, but the team slots are written to the row
        // `CurrentGroupIndex`.
        CourseManager.Instance.NextStepForSendMessage();
        Main.Instance.topFrame.bDestoryMainPageModel = true;//激活自动组卡时刷新
        Main.Instance.topFrame.contents.GetComponent<ModelLoad>().DestoryModel();	//自动组卡后主页需要更新
        List<Card> myCardList = new List<Card>();
        foreach (Card card in AllCardList)
        {
            if (card.Info.Type == CardType.General)
            {
                myCardList.Add(card);
            }
        }

        switch (type)
        {
            case 0:
            case 1:
                for (int i = 0; i < 3; i++)
                {
                    GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                }

                myCardList.Sort((Card x, Card y) => { return Power(x, y); });
                for (int i = 0; i < myCardList.Count; i++)
                {
                    if (i < 3)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = myCardList[i].ID;
                    }
                }
                //按战力排序
                string groupTeamId = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        groupTeamId += type;
                    }
                    else
                    {
                        groupTeamId += GroupTeamID[i];
                    }
                }
                GroupTeamID = groupTeamId;
                break;
            case 2:
                //1、筛选出所有势力为1的英雄
                List<Card> Attack = new List<Card>();
                foreach (Card card in myCardList)
                {
                    if (card.Info.Camp == 1)
                    {
                        Attack.Add(card);
                    }
                }

                if (Attack.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                    }

                    Attack.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < Attack.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = Attack[i].ID;
                        }
                    }
                }

                //3、组卡完成保存type，在index设为Null
                string attackGroupTeamId = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        attackGroupTeamId += type;
                    }
                    else
                    {
                        attackGroupTeamId += GroupTeamID[i];
                    }
                }
                GroupTeamID = attackGroupTeamId;
                Attack.Clear();
                Attack = null;
                break;
            case 3:
                //1、筛选出所有势力为2的英雄
                List<Card> Magic = new List<Card>();
                foreach (Card card in myCardList)
                {
                    if (card.Info.Camp == 2)
                    {
                        Magic.Add(card);
                    }
                }

                if (Magic.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                    }

                    Magic.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < Magic.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = Magic[i].ID;
                        }
                    }
                }

                //3、组卡完成保存type，在index设为Null
                string magicGroupTeamId = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        magicGroupTeamId += type;
                    }
                    else
                    {
                        magicGroupTeamId += GroupTeamID[i];
                    }
                }
                GroupTeamID = magicGroupTeamId;
                Magic.Clear();
                Magic = null;
                break;
            case 4:
                //1、筛选出所有势力为3的英雄
                List<Card> Defense = new List<Card>();
                foreach (Card card in myCardList)
                {
                    if (card.Info.Camp == 3)
                    {
                        Defense.Add(card);
                    }
                }

                if (Defense.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                    }

                    Defense.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < Defense.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = Defense[i].ID;
                        }
                    }
                }

                //3、组卡完成保存type，在index设为Null
                string defenseGroupTeamId = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        defenseGroupTeamId += type;
                    }
                    else
                    {
                        defenseGroupTeamId += GroupTeamID[i];
                    }
                }
                GroupTeamID = defenseGroupTeamId;
                Defense.Clear();
                Defense = null;
                break;
            case 5:
                //1、筛选出所有势力为4的英雄
                List<Card> Support = new List<Card>();
                foreach (Card card in myCardList)
                {
                    if (card.Info.Camp == 4)
                    {
                        Support.Add(card);
                    }
                }

                if (Support.Count > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = string.Empty;
                    }

                    Support.Sort((Card x, Card y) => { return Power(x, y); });
                    for (int i = 0; i < Support.Count; i++)
                    {
                        if (i < 3)
                        {
                            GameApp.Instance.SelfData.CardGroupList[CurrentGroupIndex][i] = Support[i].ID;
                        }
                    }
                }

                //3、组卡完成保存type，在index设为Null
                string supportGroupTeamId = string.Empty;
                for (int i = 0; i < 6; i++)
                {
                    if (i == CurrentGroup)
                    {
                        supportGroupTeamId += type;
                    }
                    else
                    {
                        supportGroupTeamId += GroupTeamID[i];
                    }
                }
                GroupTeamID = supportGroupTeamId;
                Support.Clear();
                Support = null;
                break;
        }
        GameApp.Instance.SelfData.IsCardGroupListDirty = true;

    }

    /// <summary>
    /// Divides each stat by its `BattlePoint` weight and truncates the sum to an int.
    /// </summary>
    private int Power(Card card)
    {
        return (int)(card.HealthPoint / CommonData.Instance.GameSettings.BattlePoint(0)
                    + card.SKillPoint / CommonData.Instance.GameSettings.BattlePoint(1)
                    + card.AttackValue / CommonData.Instance.GameSettings.BattlePoint(2)
                    + card.IntPoint / CommonData.Instance.GameSettings.BattlePoint(3));
    }

    /// <summary>
    /// Comparator for descending power. Example: powers 50 and 80 return 30, so the stronger card2
    /// sorts first.
    /// </summary>
    private int Power(Card card1, Card card2)
    {
        return Power(card2) - Power(card1);
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// Destroys the contents and title bar and drops the list references. It resets `LoadCardObj`
    /// so the next build spawns fresh buttons, and keeps `panel`. Unity destroys objects at the end
    /// of the frame. `contents` is not nulled here, but once destroyed it compares equal to null,
    /// so `SetupUIWidgets` rebuilds.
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
        GameObject.Destroy(contents);
        GameObject.Destroy(anitop);
    }

    private void CleanPart()
    {
        contents = null;
    }

    /// <summary>
    /// Clears `contents`, then destroys the panel, which takes any children still under it.
    /// </summary>
    private void CleanUp()
    {
        CleanPart();

        GameObject.Destroy(panel);
        panel = null;
    }
}
