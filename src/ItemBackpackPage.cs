/*
 * Runs the backpack screen. It sorts the player's owned cards into five tab lists by their
 * Info.Usage value. The active tab is shown as a scrolling grid on the right, and the selected
 * card's details appear on the left. From there the player can use items, merge fragments, open
 * gift bags, or sell and break items in batches of up to twelve. Show builds the prefab, maps the
 * widgets, loads the data and lays out both views. Each tab callback sets m_iCamp_Item and calls
 * ChangePageInit, and GetDataList picks the list for that tab. Sell and break modes are flags read
 * by the ChangViewMode coroutine. CancelCurrentMode returns to normal mode and rebuilds everything
 * when reset is set. When a gift bag raises the player's level, a chain of timed effects and
 * message boxes follows.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Game;
using static Quest;
using UnityEngine;
using System.Collections.ObjectModel;

/// <summary>
/// The page calls Invoke, CancelInvoke, StartCoroutine and Destroy as members and defines Update,
/// so it runs as a component on a scene object. The page manager drives it through Initialize, Show
/// and Hide.
/// </summary>
public class ItemBackpackPage : UIPageManager.UIPage
{
    /// <summary>
    /// Stored by Initialize. LeaveToMainPage and OnLeave use it to unwind the page stack to its
    /// root and then push the main page.
    /// </summary>
    private UIPageManager manager;
    /// <summary>
    /// The CardButtons living in the right-hand grid for the current tab. InputData(int) adds one
    /// per cell as the scroll panel creates it. Sell mode, break mode and CancelCurrentMode walk
    /// this list to grey out, re-enable or relabel cells. It is emptied on every tab change and by
    /// GetCardData, before the grid is rebuilt.
    /// </summary>
    private List<CardButton> ScrollPanelItem = new List<CardButton>();
    /// <summary>
    /// Cell objects returned by the scroll panel's backpackinit. InputData(int index) reads
    /// ObjList[index] and GetDataList()[index] together, so the cell order must match the order of
    /// the active tab list.
    /// </summary>
    private List<GameObject> ObjList = new List<GameObject>();
    /// <summary>
    /// Usage values for which SetLeftViewInfo shows the use button. On the fragment tab (3) the
    /// button is shown for every card, whatever its usage.
    /// </summary>
    private List<int> CandUseItemID = new List<int>() { 900001, 900008,900014,900015,900016,900017 };
    /// <summary>
    /// Prefab component holding widget references in a fixed-index array. MergewidgetCollector
    /// reads it by position, so the indices there must match the prefab.
    /// </summary>
    private WidgetsCollector widgetCollector;
    private GameObject panel;
    private GameObject content;
    private GameObject aniTop;
    /// <summary>
    /// One list per tab. GetDataList maps tab 0 to Consumables, 1 to Evolution, 2 to Soul, 3 to
    /// Fragment and 4 to Shield. GetCardData refills all five from the player's card album.
    /// </summary>
    private List<Card> CardListShow_Consumables = new List<Card>();
    private List<Card> CardListShow_Evolution = new List<Card>();
    private List<Card> CardListShow_Fragment = new List<Card>();
    private List<Card> CardListShow_Soul = new List<Card>();
    private List<Card> CardListShow_Shield = new List<Card>();
    private GameObject RightViewPoint;
    private GameObject LeftViewPoint;
    private GameObject CardBtnPoint;
    private GameObject ItemView;
    private GameObject EquipView;
    private GameObject SelectShieldInfoBoxObj;
    private UIButton UseBtn;
    private UIButton LeftBtn;
    private UIButton MidBtn;
    private UIButton RightBtn;
    private UIButton OkBtn;
    private UIButton CancelBtn;
    private UIButton BreakBtn;
    private UIButton BreakBtn_expensive;
    private UILabel UseBtnLabel;
    private UILabel LeftBtnLabel;
    private UILabel MidBtnLabel;
    private UILabel RightBtnLabel;
    private UILabel CardBtnLabel;
    private UILabel ItemTipBoxLabel;
    private UILabel TitleLabel;
    private UILabel OkBtnLabel;
    private UILabel CancelBtnLabel;
    private UILabel SynCountLabel;
    private UILabel BreakBtnLabel;
    private UILabel BreakBtnLabel_expensive;
    private GameObject BackPackInfoView;
    private GameObject SellBreakView;
    private GameObject NoDataLabel;
    private UIGrid SelectCardButtonList;
    private UILabel SelectCardCount;
    private UILabel WeaponSellTip;
    private GameObject TotalCoin;
    private UILabel CoinLabel;
    private ScrollPanel _scrollPanel;
    private CardButton CardBtn;
    private GameObject RightWindow;
    private UIButton GiftMagnifier;
    /// <summary>
    /// Selected entries in sell mode. Each is a scaled copy of a grid button whose card is a clone
    /// carrying the chosen quantity. AfterChooseCount stops adding once the list holds more than
    /// twelve.
    /// </summary>
    private List<CardButton> SellList = new List<CardButton>();
    /// <summary>
    /// Cloned cards chosen for breaking, with Amount set to the chosen count. Before a card is
    /// re-added, any earlier entry with the same InfoID is removed, so each item type appears once
    /// with its latest count.
    /// </summary>
    private List<Card> BreakList = new List<Card>();
    /// <summary>
    /// The combined return items for the whole break selection, one Card per InfoID, with amounts
    /// summed by BreakInitInput. Each recalculation zeroes these amounts and then re-adds them from
    /// BreakList.
    /// </summary>
    private List<Card> BreakInitList = new List<Card>();
    /// <summary>
    /// Buttons under the selection grid that display the BreakInitList entries. They are destroyed
    /// and recreated on every break recalculation and when break mode is cancelled.
    /// </summary>
    private List<CardButton> LeftInitObject = new List<CardButton>();
    /// <summary>
    /// Maps each break entry to its up-to-three return cards from the sell table. Each
    /// recalculation rewrites the entry for every card currently in BreakList.
    /// </summary>
    private Dictionary<Card, List<Card>> BreakInit = new Dictionary<Card, List<Card>>();
    /// <summary>
    /// The active tab, 0 to 4. GetDataList, the use-button handler, the left-panel labels and the
    /// shield-specific code all branch on it. SetaniTop resets it to 0, so a fresh Show opens on
    /// the first tab.
    /// </summary>
    private int m_iCamp_Item = 0;
    private CardButton OnSelectCardButton;
    private Card OnSelectCard;
    /// <summary>
    /// Sell and break mode flags. SellItem or BreakItem set one of them before ChangViewMode runs,
    /// ChangViewMode tests sell first, and CancelCurrentMode clears both.
    /// </summary>
    bool IsSellMode = false;
    bool IsBreakMode = false;
    /// <summary>
    /// Coin total shown in CoinLabel. Sell mode adds and subtracts per selection. Break mode
    /// recomputes it from zero over the whole BreakList on every change.
    /// </summary>
    private int TotalSellCoin = 0;
    /// <summary>
    /// Toggle state of the one-click break for usage 900006 cells. It is mirrored into the UIToggle
    /// on BreakBtn_expensive and cleared when break mode is cancelled.
    /// </summary>
    private bool isBreak_expensive = false;
    /// <summary>
    /// Number of cells the one-click break selected. When it is zero after a pass, the toggle stays
    /// off and a tip is shown instead.
    /// </summary>
    private int oneBreakCount = 0;
    /// <summary>
    /// When true, the next return to normal mode in ChangViewMode destroys the grid, reloads the
    /// card data and rebuilds the views, then clears the flag. CancelCurrentMode also skips its
    /// slide-in tween while it is set, because SetRightView runs its own.
    /// </summary>
    private bool reset = false;
    /// <summary>
    /// Box showing the level-up summary or a feature-unlock notice. SomethingOpen and
    /// OnLVUpInfoFinish close the current one before replacing or clearing it.
    /// </summary>
    private UIMessageBox _msgBox;
    /// <summary>
    /// Total stamina recovered across the levels gained, summed by GenerateLVUpString.
    /// </summary>
    private int staminaValue = 0;
    /// <summary>
    /// Quantity chooser for gift bags. Its OK callback reads chooseCount from this field, so the
    /// field must still hold the same box when OK is pressed.
    /// </summary>
    private UIMessageBox MsgBox;
    /// <summary>
    /// Quantity applied by AfterChooseCount. In break mode it is overwritten from the pressed
    /// button's chooseCount before use.
    /// </summary>
    private int OnChooseQuantity = 0;
    private int chooseMatchCount = 0;
    private ABAssetModel assetModel;
    private GameObject _vipUpSFX;
    /// <summary>
    /// Localized templates built once when the page object is constructed, so CommonData.Instance
    /// must already be loaded at that point. GenerateLVUpString replaces the &lt;$t&gt; marker in
    /// entries 1 to 3 with the new cap values.
    /// </summary>
    private string[] lvUpInfoStr = new string[]
    {
        CommonData.Instance.TranslatedString(5040128),
        CommonData.Instance.TranslatedString(5000055),
        CommonData.Instance.TranslatedString(5000054),
        CommonData.Instance.TranslatedString(5000056)
    };

    public override string Name
    {
        get
        {
            return "ItemBackpackPage";
        }
    }

    /// <summary>
    /// Asset path for the VIP-up effect. StartLVUpSFXLoading loads it through ABAssetModel.
    /// </summary>
    private string lvUpSFX { get { return "UILocal/SFX/VIP_up_in"; } }
    /// <summary>
    /// Destroys the whole page hierarchy. Because panel becomes null, the next Show rebuilds the
    /// prefab, widgets and data from scratch instead of reactivating.
    /// </summary>
    public override void Hide()
    {
        GameObject.DestroyImmediate(panel);
        panel = null;
    }

    /// <summary>
    /// Reads the UIPanel from the root object, so it is only usable between Show building the panel
    /// and Hide destroying it.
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
    /// Pushes the shared top frame and then either reactivates the existing panel or builds it. The
    /// build order matters: MergewidgetCollector must fill the widget fields before GetCardData and
    /// the view setup read them. SetaniTop also resets the tab to 0 before the views choose their
    /// list.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.topFrame.PushTopObj();
        if (panel != null)
            panel.SetActive(true);
        else
        {
            // The root panel is parented under the caller's panel at depth 15. The content panel
            // below it gets the same depth so its widgets draw in that layer.
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "BackpackPagePanel";
            panel.AddComponent<UIPanel>();
            PagePanel.depth = 15;
            content = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/BackpackContents_v2") as GameObject);
            // Adds an empty child carrying a BlurObj component to the content.
            NGUITools.AddChild(content).AddComponent<BlurObj>();
            content.AddComponent<UIPanel>().depth = PagePanel.depth;
            widgetCollector = content.GetComponent<WidgetsCollector>();
            MergewidgetCollector();
            GetCardData();
            SetaniTop();
            SetLeftView();
            SetRightView();   
        }
    }


    /// <summary>
    /// Used while the level-up page or the soul-change page is open on top. It hides the backpack
    /// content and drops the selection, so UnFakeHiding reselects the first card of the tab.
    /// </summary>
    private void FakeHiding()
    {
        OnSelectCard = null;
        OnSelectCardButton = null;
        content.SetActive(false);
    }
    /// <summary>
    /// Runs when the sub-page closes. The data is reloaded because the sub-page may have consumed
    /// items, and then both views are rebuilt around the new counts.
    /// </summary>
    private void UnFakeHiding()
    {
        content.SetActive(true);
        GetCardData();
        SetRightView();
        SetLeftView();  
    }

    /// <summary>
    /// Resets all mode flags and selections, empties every card list, and destroys the grid cells
    /// and sell copies. Both exits to the main page call it.
    /// </summary>
    private void CleanUp()
    {
        OnSelectCard = null;
        OnSelectCardButton = null;
        IsSellMode = false;
        IsBreakMode = false;
        isBreak_expensive = false;
        oneBreakCount = 0;
        ClearList(BreakInitList);
        ClearList(LeftInitObject);
        ClearList(BreakList);
        ClearList(CardListShow_Consumables);
        ClearList(CardListShow_Evolution);
        ClearList(CardListShow_Soul);
        ClearList(CardListShow_Fragment);
        ClearList(CardListShow_Shield);
        ClearList(ScrollPanelItem);
        DestoryObj(ObjList);
        DestoryObj(SellList);
    }

    /// <summary>
    /// Rebuilds the five tab lists from the album. Only non-null cards with Amount above zero
    /// count. The first matching usage group wins, in the order consumables, evolution, soul,
    /// fragment, shield. Cards whose usage matches no group are left out.
    /// </summary>
    private void GetCardData()
    {
        List<Card> CardAll = MainUIGeneral.GetCardAlbumList();
        // Usage values per group. Fragment also accepts any usage whose value divided by 100 lands
        // on one of its four-digit entries.
        List<int> Consumables = new List<int>() { 900001, 900002, 900006, 900008, 900014, 900015, 900016, 900017, 900018 };
        List<int> Evolution = new List<int>() { 900003, 900004, 900005, 900010, 900011, 900012 };
        List<int> Soul = new List<int> { 900013 };
        List<int> Fragment = new List<int>() { 9011, 9012, 9013, 9014, 900007, 900009 };
        CardListShow_Consumables.Clear();
        CardListShow_Evolution.Clear();
        CardListShow_Soul.Clear();
        CardListShow_Shield.Clear();
        CardListShow_Fragment.Clear();
        CardListShow_Shield.Clear();
        ScrollPanelItem.Clear();
        foreach (var card in CardAll)
        {
            if (card != null)
            {
                if (card.Amount > 0)
                {
                    if (Consumables.Contains(card.Info.Usage))
                    {
                        CardListShow_Consumables.Add(card);
                    }
                    else if (Evolution.Contains(card.Info.Usage))
                    {
                        CardListShow_Evolution.Add(card);
                    }
                    else if (Soul.Contains(card.Info.Usage))
                    {
                    }
                    else if (Fragment.Contains(card.Info.Usage) || Fragment.Contains(Mathf.FloorToInt(card.Info.Usage / 100f)))
                    {
                        CardListShow_Fragment.Add(card);
                    }
                    else if (card.Info.Usage == 900500)
                    {
                        CardListShow_Shield.Add(card);
                    }
                }
            }
           
        }
        // The soul tab is built from the player's fragment counts rather than from album cards,
        // then sorted by camp like the other lists. The fragment list is sorted by usage, and the
        // shield list keeps album order.
        CardListShow_Soul = GetSurpassSelectorList();
        CardListShow_Consumables = CardSorting.SortCards(CardListShow_Consumables, SortType.Camp);
        CardListShow_Evolution = CardSorting.SortCards(CardListShow_Evolution, SortType.Camp);
        CardListShow_Soul = CardSorting.SortCards(CardListShow_Soul, SortType.Camp);
        CardListShow_Fragment = CardSorting.SortCards(CardListShow_Fragment, SortType.Usage);
    }

    /// <summary>
    /// Copies widget references out of the collector's array by fixed index. Each index must point
    /// at the object that carries the component requested for it.
    /// </summary>
    private void MergewidgetCollector()
    {
        RightViewPoint = widgetCollector ? widgetCollector.collects[0] as GameObject : null;
        LeftViewPoint = widgetCollector ? widgetCollector.collects[1] as GameObject : null;
        CardBtnPoint = widgetCollector ? widgetCollector.collects[2] as GameObject : null;
        UseBtn = widgetCollector ? (widgetCollector.collects[3] as GameObject).GetComponent<UIButton>() : null;
        LeftBtn = widgetCollector ? (widgetCollector.collects[4] as GameObject).GetComponent<UIButton>() : null;
        MidBtn = widgetCollector ? (widgetCollector.collects[5] as GameObject).GetComponent<UIButton>() : null;
        RightBtn = widgetCollector ? (widgetCollector.collects[6] as GameObject).GetComponent<UIButton>() : null;
        OkBtn = widgetCollector ? (widgetCollector.collects[7] as GameObject).GetComponent<UIButton>() : null;
        CancelBtn = widgetCollector ? (widgetCollector.collects[8] as GameObject).GetComponent<UIButton>() : null;
        BreakBtn = widgetCollector ? (widgetCollector.collects[37] as GameObject).GetComponent<UIButton>() : null;
        BreakBtn_expensive = widgetCollector ? (widgetCollector.collects[46] as GameObject).GetComponent<UIButton>() : null;
        UseBtnLabel = widgetCollector ? (widgetCollector.collects[9] as GameObject).GetComponent<UILabel>() : null;
        LeftBtnLabel = widgetCollector ? (widgetCollector.collects[10] as GameObject).GetComponent<UILabel>() : null;
        MidBtnLabel = widgetCollector ? (widgetCollector.collects[11] as GameObject).GetComponent<UILabel>() : null;
        RightBtnLabel = widgetCollector ? (widgetCollector.collects[12] as GameObject).GetComponent<UILabel>() : null;
        OkBtnLabel = widgetCollector ? (widgetCollector.collects[13] as GameObject).GetComponent<UILabel>() : null;
        CancelBtnLabel = widgetCollector ? (widgetCollector.collects[14] as GameObject).GetComponent<UILabel>() : null;
        TitleLabel = widgetCollector ? (widgetCollector.collects[17] as GameObject).GetComponent<UILabel>() : null;
        BreakBtnLabel = widgetCollector ? (widgetCollector.collects[50] as GameObject).GetComponent<UILabel>() : null;
        BreakBtnLabel_expensive = widgetCollector ? (widgetCollector.collects[49] as GameObject).GetComponent<UILabel>() : null;
        SynCountLabel = widgetCollector ? (widgetCollector.collects[39] as GameObject).GetComponent<UILabel>() : null;
        CardBtnLabel = widgetCollector ? (widgetCollector.collects[15] as GameObject).GetComponent<UILabel>() : null;
        ItemTipBoxLabel = widgetCollector ? (widgetCollector.collects[16] as GameObject).GetComponent<UILabel>() : null;
        SynCountLabel = widgetCollector ? (widgetCollector.collects[39] as GameObject).GetComponent<UILabel>() : null;
        BackPackInfoView = widgetCollector ? widgetCollector.collects[26] as GameObject : null;
        SellBreakView = widgetCollector ? widgetCollector.collects[27] as GameObject : null;
        SelectCardButtonList = widgetCollector ? (widgetCollector.collects[28] as GameObject).GetComponent<UIGrid>() : null;
        SelectCardCount = widgetCollector ? (widgetCollector.collects[29] as GameObject).GetComponent<UILabel>() : null;
        WeaponSellTip = widgetCollector ? (widgetCollector.collects[30] as GameObject).GetComponent<UILabel>() : null;
        TotalCoin = widgetCollector ? widgetCollector.collects[31] as GameObject : null;
        CoinLabel = widgetCollector ? (widgetCollector.collects[32] as GameObject).GetComponent<UILabel>() : null;
        ItemView = widgetCollector ? widgetCollector.collects[33] as GameObject : null;
        EquipView = widgetCollector ? widgetCollector.collects[34] as GameObject : null;
        _scrollPanel = widgetCollector ? (widgetCollector.collects[18] as GameObject).GetComponent<ScrollPanel>() : null;
        RightWindow = widgetCollector ? widgetCollector.collects[41] as GameObject : null;
        NoDataLabel = widgetCollector ? widgetCollector.collects[43] as GameObject : null;
        GiftMagnifier = widgetCollector ? (widgetCollector.collects[51] as GameObject).GetComponent<UIButton>() : null;
        // The large preview button in the left panel. SetLeftViewInfo fills it through
        // InputData(GameObject, Card, bool) whenever the selection changes.
        CardBtn = NGUITools.AddChild(CardBtnPoint, Resources.Load("UILocal/Prefabs/BackPackCardButton") as GameObject).GetComponent<CardButton>();
        RightBtnLabel.text = CommonData.Instance.TranslatedString(5000145);
        MidBtnLabel.text = CommonData.Instance.TranslatedString(5000145);
    }

    /// <summary>
    /// Builds the shared top bar with five tab buttons. Str, btstr and ev are aligned by index, and
    /// each callback sets the matching m_iCamp_Item value.
    /// </summary>
    private void SetaniTop()
    {
        m_iCamp_Item = 0;
        UIGeneralTopTitle UITopTitle = null;
        // Passes 4 instead of 5 to ShowTop when the player's flags contain ShieldOff.
        int ShieldSwitch = GameApp.Instance.SelfData.Flags.Contains("ShieldOff") ? 4 : 5;
        string[] Str = new string[5]{
            CommonData.Instance.TranslatedString(5040221),  
            CommonData.Instance.TranslatedString(5040222),   
            CommonData.Instance.TranslatedString(5040223),
            CommonData.Instance.TranslatedString(5040203),
            CommonData.Instance.TranslatedString(5063616)
        };
        string[] btstr = new string[5]{
            "normalItemPage",  
            "elitepage",  
            "soulPage",
            "fragmentPage",
            "shield"
        };
        List<EventDelegate.Callback> ev = new List<EventDelegate.Callback>{
            new EventDelegate.Callback(ShowConsumables),
            new EventDelegate.Callback(ShowEvolution),
           new EventDelegate.Callback(ShowSoul),
           new EventDelegate.Callback(ShowFragment),
           new EventDelegate.Callback(ShowShield)
        };
        // The back button runs BackBtnClick and the home button runs GotoMainPage.
        UITopTitle = UIGeneralTopTitle.ShowTop(content, CommonData.Instance.TranslatedString(5040202), BackBtnClick, GotoMainPage, Str, btstr, ev, ShieldSwitch);
        UITopTitle.name = "Ani_Top";
        aniTop = UITopTitle.gameObject;
    }

    /// <summary>
    /// Home button. IsClickBtn is a shared click latch: it is set here and Main.Instance.BtnClickCD
    /// is started, so repeated taps are ignored while it stays set. All panels are tweened off
    /// screen over 0.2 s, and the page switch is invoked at 0.22 s so the slide can finish first.
    /// </summary>
    void GotoMainPage()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CleanUp();
            CourseManager.Instance.NextStepForSendMessage();//新手引导
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024, 0, 0));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
            // Moves the top frame to a position derived from the screen size. With a width of
            // 1280, the x is 640 - 888 - 17 = -265; the y is half the height plus 115.
            TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + ((Main.Instance.GetGameeScreenSize().x / 2 - 888) - 17), Main.Instance.GetGameeScreenSize().y / 2 + (115), Main.Instance.topFrame.topObj.transform.localPosition.z));
            TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2 + (120), 0));
            TweenPosition.Begin(RightWindow, 0.2f, new Vector3(550, 0, 0));
            TweenPosition.Begin(RightViewPoint, 0.2f, new Vector3(-800, -60, -5));
            TweenPosition.Begin(BreakBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2 + 120, Main.Instance.GetGameeScreenSize().y / 2 , 0));
            Invoke("LeaveToMainPage", 0.22f);
        }
    }

    /// <summary>
    /// Unwinds the page stack to its root and shows the main page. Unlike OnLeave it does not call
    /// CleanUp, because GotoMainPage already did.
    /// </summary>
    void LeaveToMainPage()
    {
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    /// <summary>
    /// Builds the player's character list for fragment costs. For each summonable card id in the
    /// surpass table, it looks for an owned card whose InfoID rounded down to a multiple of 100
    /// matches. For example, 123456 becomes 123400. If none is owned, a default card is generated
    /// from the surpass entry's FragmentID. Only cards of type General are returned.
    /// </summary>
    private List<Card> GetPlayerList()
    {
        List<Card> CardPlayerAll = new List<Card>();
        List<Card> PlayerCardPlayerAll = new List<Card>();
        PlayerCardPlayerAll.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);
        ReadOnlyCollection<int> SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;
        for (int i = 0; i < SurpassCardList.Count; i++)
        {
            Card find_card = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(item => SurpassCardList[i] == item.InfoID / 100 * 100);
            find_card = find_card ?? MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[i]).FragmentID);
            if (find_card != null)
            {
                CardPlayerAll.Add(find_card);
            }
        }
        List<Card> ListPlayCard = new List<Card>();
        for (int i = 0; i < CardPlayerAll.Count; i++)
        {
            if (CardPlayerAll[i].Info.Type == CardType.General)
            {
                ListPlayCard.Add(CardPlayerAll[i]);
            }
        }
        return ListPlayCard;
    }


    /// <summary>
    /// Fills the left panel for OnSelectCard, which must not be null. It sets the preview, the
    /// use-button visibility, the fragment-cost label for tabs 2 and 3, the description, the title
    /// and the owned amount.
    /// </summary>
    private void SetLeftViewInfo()
    {
        InputData(CardBtn.gameObject, OnSelectCard, false);
        if (CandUseItemID.Contains(OnSelectCard.Info.Usage) || m_iCamp_Item == 3)
            UseBtn.gameObject.SetActive(true);
        else
            UseBtn.gameObject.SetActive(false);

        if (m_iCamp_Item == 2)
        {
            SynCountLabel.gameObject.SetActive(true);

            // The fragment is mapped back to its character card. A player card counts as the same
            // character when both InfoIDs agree after integer division by 100. When several match,
            // the last one in the list wins.
            Card backPackfragment = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(OnSelectCard.Info.ID));
            int playerStar = 0;
            bool ownsCharacter = false;


            List<Card> ListPlayCard = GetPlayerList();
            Card playerCard = null;
            for (int i = 0; i < ListPlayCard.Count; i++)
            {
                if (ListPlayCard[i].InfoID / 100 == backPackfragment.InfoID / 100)
                {
                    playerStar = ListPlayCard[i].Star;
                    ownsCharacter = true;
                    playerCard = ListPlayCard[i];
                }
            }
            if (ownsCharacter)
            {
                int demandFragment = 0;
                // Below the star limit the cost is the surpass fragment count for the next star.
                // For example, a 3-star character asks SurpassFragment(4).
                if (playerStar < CommonData.Instance.GameSettings.StarLimit)
                {
                    
                    demandFragment = CommonData.Instance.GameSettings.SurpassFragment(playerStar + 1);
                    SynCountLabel.text = string.Format(MainUIGeneral.FormatString(5000211), demandFragment); 
                }
                else 
                {
                    // At the limit, a cost is shown only when the player's wakeup star limit is
                    // above the normal limit and the character is still below it. Otherwise the
                    // maxed-out text is shown.
                    if (GameApp.Instance.SelfData.WakeupStarLimit > CommonData.Instance.GameSettings.StarLimit)
                    {
                        if (playerStar < GameApp.Instance.SelfData.WakeupStarLimit)
                        {
                            // The wakeup row is keyed by the base id plus the current wakeup
                            // level. For example, InfoID 123456 with Wakeup 2 reads row 123402.
                            // Its first Amount is the cost, and StatusType picks which of two
                            // texts shows it.
                            WakeupData newWakeUpdata = CommonData.Instance.WakeupDataTable.GetWakeupData(playerCard.InfoID / 100 * 100 + playerCard.Wakeup);
                            demandFragment = newWakeUpdata.Amount[0];
                            if (newWakeUpdata.StatusType != 0)
                            {
                                SynCountLabel.text = string.Format(MainUIGeneral.FormatString(5020065), demandFragment); 
                            }
                            else
                            {
                                SynCountLabel.text = string.Format(MainUIGeneral.FormatString(5020066), demandFragment); 
                            }
                        }
                        else
                        {
                            SynCountLabel.text = CommonData.Instance.TranslatedString(5000212); 
                        }
                    }
                    else
                    {
                        SynCountLabel.text = CommonData.Instance.TranslatedString(5000212);     
                    }
                }
            }
            else
            {
                // Not owned: the cost is the summon fragment count for the fragment card's default
                // star value.
                playerStar = backPackfragment.Star;
                int demandFragment = CommonData.Instance.GameSettings.SummonFragment(playerStar);
                SynCountLabel.text = string.Format(MainUIGeneral.FormatString(5000213), demandFragment); 
            }
        }
        else if (m_iCamp_Item == 3)
        {
            SynCountLabel.gameObject.SetActive(true);
            // The fragment tab shows the FragmentAmount from the synthesis table, which is the
            // count needed to merge this fragment.
            SynCountLabel.text = string.Format(MainUIGeneral.FormatString(5000209), CommonData.Instance.ItemSynthesisTable.Data[OnSelectCard.InfoID].FragmentAmount);
        }
        else
            SynCountLabel.gameObject.SetActive(false);

        // The description comes from the appearance table by InfoID, so every card shown here
        // needs a row there.
        ItemTipBoxLabel.text = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[OnSelectCard.InfoID].Introduction);
        TitleLabel.text = OnSelectCard.Info.Name;
        CardBtnLabel.text = string.Format(MainUIGeneral.FormatString(5000208), OnSelectCard.Amount.ToString());
    }

    /// <summary>
    /// Lays out the left panel for the current tab. With an empty list it shows the no-data text,
    /// hides the left view and stops. Otherwise it keeps the current selection, or selects the
    /// first card, and fills the labels and buttons for that tab.
    /// </summary>
    private void SetLeftView()
    {
        EquipView.SetActive(false);
        GiftMagnifier.gameObject.SetActive(false);
        BreakBtnLabel.text = CommonData.Instance.TranslatedString(5040283);
        BreakBtnLabel_expensive.text = CommonData.Instance.TranslatedString(5040249);
        if (GetDataList().Count <= 0)
        {
            NoDataLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5040279);
            LeftViewPoint.SetActive(false);
            return;
        }
        else
        {
            NoDataLabel.GetComponent<UILabel>().text = String.Empty;
            if (!LeftViewPoint.activeSelf)
                LeftViewPoint.SetActive(true);
        }

        // Sets a first visibility for the use button. SetLeftViewInfo, reached through
        // SetCardButton below, sets it again from CandUseItemID and the tab, and that later
        // setting is what stays.
        if (m_iCamp_Item == 0 || m_iCamp_Item == 3)
        {
            UseBtn.gameObject.SetActive(true);
            BreakBtn.gameObject.SetActive(true);
        }
        else
        {
            UseBtn.gameObject.SetActive(false);
            BreakBtn.gameObject.SetActive(true);
        }

        if (GetDataList().Count > 0)
        {
            EnableSellCardBtn();
            EnableBreakCardBtn();
            // SetCardButton(Card) assigns OnSelectCard, so the code below can read it even when
            // nothing was selected before.
            if (OnSelectCard != null)
                SetCardButton(OnSelectCard);
            else
                SetCardButton(GetDataList()[0]);

            // On the consumables tab, the selected usage decides the gift-bag wiring. Usage 900014
            // gets the magnifier and the OnGiftBagList listener. Usage 900016 gets the listener
            // but no magnifier. Any other usage clears the listener, so a stale gift response is
            // not handled here.
            if (m_iCamp_Item == 0)
            {
                if (OnSelectCard.Info.Usage == 900014)
                {
                    GiftMagnifier.gameObject.SetActive(true);
                    EnableGiftMagnifierBtn();
                    GameApp.Instance.MsgHandler.Listener.OnGiftBagList = OnGiftBagList;
                }
                else if (OnSelectCard.Info.Usage == 900016)
                {
                    GiftMagnifier.gameObject.SetActive(false);
                    DisableGiftMagnifierBtn();
                    GameApp.Instance.MsgHandler.Listener.OnGiftBagList = OnGiftBagList;
                }
                else
                {
                    GiftMagnifier.gameObject.SetActive(false);
                    DisableGiftMagnifierBtn();
                    GameApp.Instance.MsgHandler.Listener.OnGiftBagList = null;
                }
            }

            // Recomputes the fragment-cost label from the first card in the tab list, using the
            // same rules as SetLeftViewInfo. Whatever this branch writes is the text left showing
            // when SetLeftView returns.
            if (m_iCamp_Item == 2)
            {
                SynCountLabel.gameObject.SetActive(true);

                Card backPackfragment = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(GetDataList()[0].Info.ID));
                int playerStar = 0;
                bool ownsCharacter = false;

                List<Card> ListPlayCard = GetPlayerList();
                Card playerCard = null;
                for (int i = 0; i < ListPlayCard.Count; i++)
                {
                    if (ListPlayCard[i].InfoID / 100 == backPackfragment.InfoID / 100)
                    {
                        playerStar = ListPlayCard[i].Star;
                        ownsCharacter = true;
                        playerCard = ListPlayCard[i];
                    }
                }
                if (ownsCharacter)
                {
                    int demandFragment = CommonData.Instance.GameSettings.SurpassFragment(playerStar + 1);
                    if (playerStar < CommonData.Instance.GameSettings.StarLimit)
                    {
                      
                        demandFragment = CommonData.Instance.GameSettings.SurpassFragment(playerStar + 1);
                        SynCountLabel.text = string.Format(MainUIGeneral.FormatString(5000211), demandFragment); 
                    }
                    
                    else 
                    {
                        if (GameApp.Instance.SelfData.WakeupStarLimit > CommonData.Instance.GameSettings.StarLimit)
                        {
                            if (playerStar < GameApp.Instance.SelfData.WakeupStarLimit)
                            {
                                WakeupData newWakeUpdata = CommonData.Instance.WakeupDataTable.GetWakeupData(playerCard.InfoID / 100 * 100 + playerCard.Wakeup);
                                demandFragment = newWakeUpdata.Amount[0];
                                if (newWakeUpdata.StatusType != 0)
                                {
                                    SynCountLabel.text = string.Format(MainUIGeneral.FormatString(5020065), demandFragment); 
                                }
                                else
                                {
                                    SynCountLabel.text = string.Format(MainUIGeneral.FormatString(5020066), demandFragment); 
                                }
                            }
                            else
                            {
                                SynCountLabel.text = CommonData.Instance.TranslatedString(5000212);
                            }
                        }
                        else 
                        {
                            SynCountLabel.text = CommonData.Instance.TranslatedString(5000212); 
                        }
                    }
                }
                else
                {
                    playerStar = backPackfragment.Star;
                    int demandFragment = CommonData.Instance.GameSettings.SummonFragment(playerStar);
                    SynCountLabel.text = string.Format(MainUIGeneral.FormatString(5000213), demandFragment);
                }
            }
            else if (m_iCamp_Item == 3)
            {
                // Uses the selected fragment when there is one, otherwise the first card of the
                // tab, to look up the merge requirement.
                if (OnSelectCard != null)
                {
                    SynCountLabel.gameObject.SetActive(true);
                    SynCountLabel.text = string.Format(MainUIGeneral.FormatString(5000209), CommonData.Instance.ItemSynthesisTable.Data[OnSelectCard.InfoID].FragmentAmount);
                }
                else
                {
                    SynCountLabel.gameObject.SetActive(true);
                    SynCountLabel.text = string.Format(MainUIGeneral.FormatString(5000209), CommonData.Instance.ItemSynthesisTable.Data[GetDataList()[0].InfoID].FragmentAmount);
                }
            }
            else
            {
                SynCountLabel.gameObject.SetActive(false);
            }

            // The fragment tab labels the use button with a different text from the other tabs,
            // matching the MergeFragment handler that EnableLeftCardBtn attaches there.
            CardBtnLabel.text = string.Format(MainUIGeneral.FormatString(5000208), OnSelectCard.Amount.ToString());
            if (m_iCamp_Item == 3)
                UseBtnLabel.text = CommonData.Instance.TranslatedString(5040243);
            else
                UseBtnLabel.text = CommonData.Instance.TranslatedString(5040242);        }
        else
        {
            DisableLeftCardBtn();
            DisableBreakCardBtn();
            TitleLabel.text = String.Empty;
            ItemTipBoxLabel.text = String.Empty;
            CardBtnLabel.text = String.Empty;
            CardBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds the right-hand grid. It clears the tracked cells and the scroll panel, fixes the
    /// panel position one frame later, and two frames later snaps the right window, grid and break
    /// button off screen and tweens them in. The cells are only created once the break-button tween
    /// finishes, so ScrollPanelItem stays empty for those frames.
    /// </summary>
    private void SetRightView()
    {
        if (ScrollPanelItem.Count > 0)
            ScrollPanelItem.Clear();

        _scrollPanel.Clear();

        CDaemon.CallAfterFrames(1, SetRightItemPosition);      
        CDaemon.CallAfterFrames(2, () =>          
        {
            RightWindow.transform.localPosition = new Vector3(550, 0, 0);
            TweenPosition.Begin(RightWindow, 0.2f, Vector3.zero);
            RightViewPoint.transform.localPosition = new Vector3(-800, -60, -5);
            TweenPosition.Begin(RightViewPoint, 0.2f, new Vector3(-200, -60, -5));
            // Starts the break button 120 units beyond half the screen width and slides it to
            // exactly half the width.
            BreakBtn.gameObject.transform.localPosition = new Vector3(Main.Instance.GetGameeScreenSize().x / 2 + 120, Main.Instance.GetGameeScreenSize().y / 2, 0);    //设置回收按钮默认位置
            TweenPosition left_anitop = TweenPosition.Begin(BreakBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, Main.Instance.GetGameeScreenSize().y / 2, 0));
            EventDelegate.Add(left_anitop.onFinished, () =>
            {
                showCardButton();
            });
        });
    }
    /// <summary>
    /// Creates one cell per card through backpackinit, with InputData(int) as the per-cell
    /// callback. The break button is disabled and re-enabled after a frame count that grows with
    /// the list: fewer than 20 cards wait 35 frames, 20 to 39 wait 50, 40 to 69 wait 80, and 70 or
    /// more wait 110. For example, 45 cards wait 80 frames.
    /// </summary>
    private void showCardButton()
    {
        GameObject carObj = Resources.Load("UILocal/Prefabs/BackPackCardButton") as GameObject;
        ObjList = _scrollPanel.backpackinit(GetDataList().Count, carObj, UIScrollView.Movement.Vertical, UIWidget.Pivot.Top, true, InputData);
        BreakBtn.enabled = false;
        if (GetDataList().Count < 20)
        {
            CDaemon.CallAfterFrames(35, () =>
            {
                // Unity reports a destroyed object as null, so this check skips the re-enable if
                // the page was torn down while waiting.
                if (BreakBtn != null)
                {
                    BreakBtn.enabled = true;
                }
            });
        }
        else if (GetDataList().Count >= 20 && GetDataList().Count < 40)
        {
            CDaemon.CallAfterFrames(50, () =>
            {
                if (BreakBtn != null)
                {
                    BreakBtn.enabled = true;
                }
            });
        }
        else if (GetDataList().Count >= 40 && GetDataList().Count < 70)
        {
            CDaemon.CallAfterFrames(80, () =>
            {
                if (BreakBtn != null)
                {
                    BreakBtn.enabled = true;
                }
            });
        }
        else if (GetDataList().Count >= 70)
        {
            CDaemon.CallAfterFrames(110, () =>
            {
                if (BreakBtn != null)
                {
                    BreakBtn.enabled = true;
                }
            });
        }

        
    }

    /// <summary>
    /// Moves the grid parent by (-200, 180) and sets the clip offset to the opposite (200, -180),
    /// so the clipped viewing area stays in place while the content shifts.
    /// </summary>
    private void SetRightItemPosition()
    {
        _scrollPanel.ObjParent.transform.localPosition = new Vector3(-200, 180, -5);
        _scrollPanel.Panel.clipOffset = new Vector2(200, -180);
    }
 

    /// <summary>
    /// Fills a display-only card button: the left preview or a break return item. Surpass points,
    /// star icon and level are hidden. With isbtn set, it restores the selection highlight when
    /// Data is the selected card and hooks CardButtonClick. On the shield tab it also reloads the
    /// shield info box with this card; that box's callback reloads the data and resets the page.
    /// </summary>
    private void InputData(GameObject item, Card Data, bool isbtn = false)
    {
        if (!item.activeSelf)
            item.SetActive(true);

        CardButton cardButton = item.GetComponent<CardButton>();
        CardButton.Property p = new CardButton.Property();
        Main.Instance.isLongPress = true;
        p.card = Data;
        p.enableState = CardEnable.Normal;
        p.isUsing = false;
        p.sortType = SortType.Camp;
        p.isLockShow = false;
        p.isAmountShow = false;
        cardButton.ShowCardButton(p);
        cardButton.EnableSurpassPoint(false);
        cardButton.starIcon.SetActive(false);
        cardButton.cardLV.enabled = false;
        cardButton.cardLVBackGround.enabled = false;
        if (isbtn)
        {
            if (OnSelectCard != null && OnSelectCard == Data)
            {
                cardButton.EnableStater(true);
                OnSelectCardButton = cardButton;
            }
            EventDelegate.Add(cardButton.uiButton.onClick, CardButtonClick);
        }
        if (m_iCamp_Item == 4)
        {
            SelectShieldInfoBoxObj.GetComponent<SelectShieldInfoBox>().Init(Data, ()=> 
            {
                GetCardData();
                ChangePageInit();
            });
        }
    }

    /// <summary>
    /// Scroll-panel callback for cell number index. It wires the cell's increase and decrease
    /// helpers to this page with page type 2 and hooks the decrease button to Decrease. It scales
    /// the cell to 0.8, records it in ScrollPanelItem and fills it with the card at the same index
    /// of the active list, with the amount visible.
    /// </summary>
    private void InputData(int index)
    {
        CardButton cardButton = ObjList[index].GetComponent<CardButton>();
        BreakIncrease breakIncrease = ObjList[index].GetComponent<BreakIncrease>();
        breakIncrease.parent = gameObject;
        breakIncrease.pageType = 2;
        BreakDecrease breakDeincrease = breakIncrease.BreakDecrease.GetComponent<BreakDecrease>();
        breakDeincrease.parent = gameObject;
        breakDeincrease.pageType = 2;
        
        UIButton decreaseButton = breakDeincrease.gameObject.GetComponent<UIButton>();
        EventDelegate.Add(decreaseButton.onClick, Decrease);
        ObjList[index].gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        ScrollPanelItem.Add(cardButton);
        CardButton.Property p = new CardButton.Property();
        Main.Instance.isLongPress = true;
        p.card = GetDataList()[index];
        p.enableState = CardEnable.Normal;
        p.isUsing = false;
        p.sortType = SortType.Camp;
        p.isLockShow = false;
        p.isAmountShow = true;
        cardButton.ShowCardButton(p);
        cardButton.EnableSurpassPoint(false);
        cardButton.starIcon.SetActive(false);
        cardButton.cardLV.enabled = false;
        cardButton.cardLVBackGround.enabled = false;

        // Shield cells show star and level. A shield with a non-empty OwnerID has its amount label
        // replaced by a localized marker.
        if (m_iCamp_Item == 4)
        {
            cardButton.starIcon.SetActive(true);
            cardButton.cardLV.enabled = true;
            if(p.card.OwnerID != string.Empty)
            {
                cardButton._cardAmount.gameObject.SetActive(true);
                cardButton._cardAmount.text = CommonData.Instance.TranslatedString(5000223);
            }
        }

        EventDelegate.Add(cardButton.uiButton.onClick, CardButtonClick);
        // Restores the highlight when the rebuilt cell holds the same Card object as the current
        // selection, and makes it the selected button again.
        if (OnSelectCard != null && OnSelectCard == GetDataList()[index])
        {
            cardButton.EnableStater(true);
            OnSelectCardButton = cardButton;
        }
    }

    /// <summary>
    /// Tab callbacks share one pattern: reload the lists, highlight the tab button, set
    /// m_iCamp_Item and call ChangePageInit, which resets selection, mode and both views. The first
    /// three also send a button record.
    /// </summary>
    private void ShowConsumables()
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ItemPage, UIButtonRecordTable.buttonName.enterConsumablesPage);
        GetCardData();
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(0);
        m_iCamp_Item = 0;
        ChangePageInit();
    }

    private void ShowEvolution()
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ItemPage, UIButtonRecordTable.buttonName.enterEvolutionPage);
        GetCardData();
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(1);
        m_iCamp_Item = 1;
        ChangePageInit();
    }

    private void ShowSoul()
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.ItemPage, UIButtonRecordTable.buttonName.enterSoulPage);
        GetCardData();
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(2);
        m_iCamp_Item = 2;
        ChangePageInit();
    }

    private void ShowFragment()
    {
        GetCardData();
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(3);
        m_iCamp_Item = 3;
        ChangePageInit();
    }

    /// <summary>
    /// The shield tab skips the data reload but creates the shield info box under the right window.
    /// ChangePageInit destroys that box again when any other tab is opened.
    /// </summary>
    private void ShowShield()
    {
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(4);
        SelectShieldInfoBoxObj = SelectShieldInfoBox.AddSelectShieldInfoBox(RightWindow).gameObject;
        m_iCamp_Item = 4;
        ChangePageInit();
    }

    /// <summary>
    /// Dispatches the use button by the selected card's usage, behind the shared click latch.
    /// Usages without a branch do nothing beyond setting the latch.
    /// </summary>
    private void UsedItem()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (OnSelectCard.Info.Usage == 900001)
            {
                // The level-up page is added on top and the backpack content is hidden. Its close
                // delegate calls UnFakeHiding to show the backpack again with fresh counts.
                GameObject p1 = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/LevelUpPage") as GameObject);
                p1.GetComponent<UILevelUpPage>().SetCloseDelegate(() =>
                {
                    UnFakeHiding();
                });
                FakeHiding();
            }
            else if (OnSelectCard.Info.Usage == 900008)                 //900008为体力宝石
            {
                OnItemStaminaClick();
            }
            else if (OnSelectCard.Info.Usage == 900017)                 //900017为VIP宝石
            {
                OnItemVipExpClick();
            }
            else if (OnSelectCard.Info.Usage == 900014)                 //900014为礼物礼品包
            {
                // With more than one bag, a chooser limited to the owned amount lets the player
                // pick how many to open. The OK callback sends that count; a single bag is opened
                // directly. The request uses the owned card's ID found by InfoID, and the reply
                // arrives in OnGiftBagList, which was set as the listener when the bag was
                // selected.
                if (OnSelectCard.Amount > 1)
                {
                    UIMessageBoxInfo Box = new UIMessageBoxInfo();
                    Box.title = CommonData.Instance.TranslatedString(5040242);
                    Box.okString = CommonData.Instance.TranslatedString(5000660);
                    Box.cancelBtnstring = CommonData.Instance.TranslatedString(5000661);
                    int count = 1;       //给出礼包的个数
                    int amount = OnSelectCard.Amount;   //该物品拥有的个数
					MsgBox = UIMessageBox.ShowGiftBagChooseCount(Box, PagePanel, OnSelectCard.InfoID, count, amount
                        , () =>
                        {
                            count = MsgBox.chooseCount;
                            GameApp.Instance.MsgHandler.GetGiftBagList(OnSelectCard.Info.ID, PlayerData.Instance.FindCardByInfoID(OnSelectCard.Info.ID).ID, count, 0);
                        },
                        () => {
                        });
                    
                }
                else
                {
                    GameApp.Instance.MsgHandler.GetGiftBagList(OnSelectCard.Info.ID, PlayerData.Instance.FindCardByInfoID(OnSelectCard.Info.ID).ID, 1, 0);
                }
            }
            else if (OnSelectCard.Info.Usage == 900016)                 //900016为角色礼物礼包
            {
                // For present type 3, every reward entry is turned into a one-copy hero card by
                // RetrieveHeroInfo. The choose-one box lists those cards, and both of its
                // callbacks are empty here.
                UIMessageBoxInfo Box = new UIMessageBoxInfo();
                Box.title = CommonData.Instance.TranslatedString(5062101);
                Box.okString = CommonData.Instance.TranslatedString(5000660);
                Box.cancelBtnstring = CommonData.Instance.TranslatedString(5000661);
                List<Card> cards = new List<Card>();
                int presentType = CommonData.Instance.PresentTable.Data[OnSelectCard.InfoID].m_PresentType;
                if (presentType == 3)
                {
                    List<RewardEntry> list = CommonData.Instance.RewardTable.Data[CommonData.Instance.PresentTable.Data[OnSelectCard.InfoID].m_RewardID_1];
                    foreach (RewardEntry reEntry in list)
                        RetrieveHeroInfo(reEntry, presentType, ref cards);
                }
                int count = 0;
                MsgBox = UIMessageBox.ShowHeroBagChooseOne(Box, PagePanel, OnSelectCard.InfoID, 1, cards
                    , () =>
                    { }, () => { });
            }
            else if (OnSelectCard.Info.Usage == 900015)                  //900015为角色转生卡
            {
                GameObject p1 = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/SoulChangePage") as GameObject);
                p1.GetComponent<UISoulChangePage>().SetCloseDelegate(() =>
                {
                    UnFakeHiding();
                });
                FakeHiding();
            }
            
        }
        
    }


    /// <summary>
    /// InfoIDs of character cards from the last gift-bag reply still waiting for their reveal
    /// animation. The front entry is removed as each one is shown.
    /// </summary>
    List<int> getCharacterCardList;
    /// <summary>
    /// Click handler for each character reveal. While cards remain it shows the next one, removes
    /// it and reports the remaining count to the display. When the queue is empty it restores the
    /// cameras and the content, runs any pending card-break animation, and then shows the reward
    /// list.
    /// </summary>
    private void NextShowCharacterAnimation(GameObject go, Dictionary<Reward, List<int>> nonCards, List<Card> Cards)
    {
        if (getCharacterCardList.Count != 0)
        {
            Card theCard = MainUIGeneral.GenerateDefaultCard(getCharacterCardList[0]);
            Card[] theCards = new Card[1] { theCard };
            CardTextureDisplay.Properties p = new CardTextureDisplay.Properties();
            p.card = theCards;
            p.OnScreenClick = new UIPageEventHandler(uiPageAnimation =>
                {
                    NextShowCharacterAnimation(go, nonCards, Cards);
                });
            p.type = CardTextureDisplay.DisplayType.MultiGacha;
            CardTextureDisplay ctDisplay = CardTextureDisplay.Show(panel, new Vector3(0, 0, -1), p);
            Main.Instance.topFrame.namecamera.enabled = true;
            Main.Instance.topFrame.modelCamera.enabled = false;
            getCharacterCardList.RemoveAt(0);
            ctDisplay.showedCount = getCharacterCardList.Count;
        }
        else
        {
            Main.Instance.topFrame.modelCamera.enabled = true;
            go.SetActive(true);
            if (Main.Instance.topFrame.brokenCards.Count > 0)
            {
                // Each card in the top frame's broken-card queue is replaced in the reward list by
                // its fragment. The fragment count is BreakToFragment(rank - 1), so a rank-4 card
                // gives BreakToFragment(3). The original card is then removed by InfoID.
                foreach (Card itemToSub in Main.Instance.topFrame.brokenCards)
                {
                    Card card = itemToSub;
                    Card fragment = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID).FragmentID);
                    fragment.fragment = CommonData.Instance.GameSettings.BreakToFragment(card.Info.Rank - 1);
                    Cards.Add(fragment);
                    Card find_usedCard = Cards.Find(x => x.InfoID == card.InfoID);
               		Cards.Remove(find_usedCard);
                }
                
                GameObject fadCardBroken2 = NGUITools.AddChild(go, Resources.Load("UILocal/Prefabs/CardBroken") as GameObject);
                fadCardBroken2.GetComponent<UIPanel>().depth = 30;
                CardBroken cardBroken2 = fadCardBroken2.GetComponent<CardBroken>();
                // Only the head of the broken-card queue is dequeued and animated here. The reward
                // list opens when that animation reports its end.
                cardBroken2.show(go, Main.Instance.topFrame.brokenCards.Dequeue(), false);
                BlurObj blur = fadCardBroken2.GetComponentInChildren<BlurObj>();
                if (blur)
                {
                    blur.IsMessageBox = true;
                    blur.UpdateRQ = true;
                }
                cardBroken2.m_EventCardBrokenEnd = () =>
                {
                    UIMessageBox Box = UIMessageBox.ShowGiftBagList(new UIMessageBoxInfo() { title = CommonData.Instance.TranslatedString(5000709), okString = CommonData.Instance.TranslatedString(506003) },
                PagePanel, nonCards, Cards, () =>
                {
                    // The level before the claim comes from beforeLevelUp. The level-up effect
                    // plays only when that value is set and below the current level; for example,
                    // 10 before and 12 now plays it. Closing the list also sets reset and cancels
                    // the mode, so the backpack reloads its counts.
                    lastLevel = GameApp.Instance.SelfData.beforeLevelUp;
                    if (lastLevel != 0 && lastLevel < GameApp.Instance.SelfData.Level)
                    {
                        DisplayLVUpSFX();
                    }
                    Main.Instance.topFrame.Refresh();
                    reset = true;
                    CancelCurrentMode();
                });
                    GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
                };
                     
            }
            else
            {
                UIMessageBox Box = UIMessageBox.ShowGiftBagList(new UIMessageBoxInfo() { title = CommonData.Instance.TranslatedString(5000709), okString = CommonData.Instance.TranslatedString(506003) },
            PagePanel, nonCards, Cards, () =>
            {
                lastLevel = GameApp.Instance.SelfData.beforeLevelUp;
                if (lastLevel != 0 && lastLevel < GameApp.Instance.SelfData.Level)
                {
                    DisplayLVUpSFX();
                }
                Main.Instance.topFrame.Refresh();
                reset = true;
                CancelCurrentMode();
            });
            GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
            }
            getCharacterCardList.Clear();     
        }
    }

    /// <summary>
    /// Handles the gift-bag reply; a failed result does nothing. Cards with usage from 900100 up to
    /// but not including 900500 are dropped. For example, 900300 is dropped, while 900099 and
    /// 900500 are kept. The character cards among the rest are queued for reveal animations. The
    /// first reveal starts at once with the content hidden; with no characters the reward list
    /// opens directly.
    /// </summary>
    private void OnGiftBagList(WebMsg msg)
    {
        GetGiftBagListMsg getMsg = msg as GetGiftBagListMsg;
        if (getMsg.m_Result)
        {
            List<Card> exceptEquipmentCard = new List<Card>();
            foreach (Card card in getMsg.cards)
            {
                if (card.Info.Usage < 900100 || card.Info.Usage >= 900500)
                {
                    exceptEquipmentCard.Add(card);
                }
            }
            getCharacterCardList = new List<int>();
            foreach (Card currCard in exceptEquipmentCard)
            {
                if (currCard.Info.Type == CardType.General)
                {
                    getCharacterCardList.Add(currCard.InfoID);
                }
            }
            if (getCharacterCardList.Count > 0)
            {
                Card theCard = MainUIGeneral.GenerateDefaultCard(getCharacterCardList[0]);
                Card[] theCards = new Card[1] { theCard };
                CardTextureDisplay.Properties p = new CardTextureDisplay.Properties();
                p.card = theCards;
                p.OnScreenClick = new UIPageEventHandler(uiPageAnimation =>
                    {
                        NextShowCharacterAnimation(content, getMsg.nonCardss, exceptEquipmentCard);
                    });
                p.type = CardTextureDisplay.DisplayType.MultiGacha;
                CardTextureDisplay ctDisplay = CardTextureDisplay.Show(panel, new Vector3(0, 0, -1), p);
                Main.Instance.topFrame.namecamera.enabled = true;
                Main.Instance.topFrame.modelCamera.enabled = false;
                content.SetActive(false);
                getCharacterCardList.RemoveAt(0);
                ctDisplay.showedCount = getCharacterCardList.Count;
            }
            else
            {
                UIMessageBox Box = UIMessageBox.ShowGiftBagList(new UIMessageBoxInfo() { title = CommonData.Instance.TranslatedString(5000709), okString = CommonData.Instance.TranslatedString(506003) },
                        PagePanel, getMsg.nonCardss, exceptEquipmentCard, () =>
                        {
                            lastLevel = GameApp.Instance.SelfData.beforeLevelUp;
                            if (lastLevel != 0 && lastLevel < GameApp.Instance.SelfData.Level)
                            {
                                DisplayLVUpSFX();
                            }
                            Main.Instance.topFrame.Refresh();
                            reset = true;
                            CancelCurrentMode();
                        });
                GameAudioManager.PlaySound("Sound/UI/UI_Tacky_prompt");
            }
        }
    }


    #region 領取礼品包升級音效
    /// <summary>
    /// Effect timings in seconds from the start of the level-up effect: level sound at 0.2, label
    /// sound at 0.3, click enabled at 1 and automatic finish at 2.
    /// </summary>
    float lvUpSoundDelay = 0.2f;          //播放lv_up音效的延遲時間
    float lvUpLabelSoundDelay = 0.3f;     //播放lvl_number音效的延遲時間
    float lvUpStayTime = 2f;              //动画显示时间  
    float lvUpEnableClickTime = 1f;
    /// <summary>
    /// Plays the localized level-up effect under the page panel and schedules its sounds, click
    /// hook and finish through Invoke. The effect ends either at lvUpStayTime or on a click, and
    /// both paths then open the level summary.
    /// </summary>
    public void DisplayLVUpSFX()
    {
        GameObject lvUpPrefab = Resources.Load(Main.Instance.SFXLanguage("UILocal/SFX/rank_up_in")) as GameObject;
        GameObject newLvUpGO = NGUITools.AddChild(panel, lvUpPrefab);
        newLvUpGO.transform.position = Main.Instance.GetBottomPanelPostion();
        Vector3 vec = Vector3.zero;
        vec.y = vec.y;
        newLvUpGO.transform.localPosition = vec;
        _lvUpSFX = newLvUpGO;
        Invoke("PlayLVUpSound", lvUpSoundDelay);
        Invoke("PlayLVUpLabelSound", lvUpLabelSoundDelay);
        Invoke("AddLVUpUIButtonMessage", lvUpEnableClickTime);
        Invoke("OnLvUpSFXFinish", lvUpStayTime);
    }
    void PlayLVUpSound()
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundQuest);
    }
    void PlayLVUpLabelSound()
    {
        GameAudioManager.PlayMultiSound("Sound/UI/UI_lv_up");
    }
    /// <summary>
    /// Forwards a click on the effect to OnLVUpSFXClick, with the content object as the message
    /// target. The effect may already be gone if the finish came first, hence the null check.
    /// </summary>
    void AddLVUpUIButtonMessage()
    {
        if (_lvUpSFX!=null)
        {
            MainUIGeneral.AddUIButtonMessage(_lvUpSFX, content, "OnLVUpSFXClick", UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddDoubleClickPreventer(_lvUpSFX);
        }
    }
    /// <summary>
    /// CancelInvoke stops every pending Invoke on this component, including the scheduled
    /// OnLvUpSFXFinish, so the finish runs once from here.
    /// </summary>
    void OnLVUpSFXClick(GameObject go)
    {
        UIButtonMessage uibm = go.GetComponent<UIButtonMessage>();
        if (uibm != null)
            Destroy(uibm);
        CancelInvoke();
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        OnLvUpSFXFinish();
    }
    private GameObject _lvUpSFX;
    /// <summary>
    /// Removes the effect and opens the level summary box.
    /// </summary>
    void OnLvUpSFXFinish()
    {
        if (_lvUpSFX != null)
        {
            Destroy(_lvUpSFX);
            _lvUpSFX = null;
        }
        ShowLVUpInfoMessageBox();
    }

    /// <summary>
    /// Shows the level summary. The box becomes clickable after one second, and a click then moves
    /// on to the feature-unlock checks.
    /// </summary>
    private void ShowLVUpInfoMessageBox()
    {
        UIMessageBoxInfo Box = new UIMessageBoxInfo();
        Box.title = CommonData.Instance.TranslatedString(5000031);
        Box.infomation = GenerateLVUpString();
        Box.infoPivot = UIWidget.Pivot.Center;
        _msgBox = UIMessageBox.Show(Box, panel.GetComponent<UIPanel>());
        Invoke("AddLvUpMsgBoxBtnMsg", 1f);
    }

    /// <summary>
    /// Builds the level summary text. It starts with the before and after levels. It then adds one
    /// line for each cap that rose, leading capacity, max stamina or friend count, but only when
    /// both level rows exist. It ends with the stamina recovered.
    /// </summary>
    private string GenerateLVUpString()
    {
        int nowLevel = GameApp.Instance.SelfData.Level;
        int beforeLevel = lastLevel;
        StringBuilder sb = new StringBuilder();
        PlayerLevelData nowData = CommonData.Instance.PlayerLevelDataTable.Get(nowLevel);
        PlayerLevelData beforeData = CommonData.Instance.PlayerLevelDataTable.Get(beforeLevel);
        sb.Append(string.Format(MainUIGeneral.FormatString(5040128), beforeLevel, nowLevel));
        sb.Append("\n");
        if (nowData != null && beforeData != null)
        {
            if (nowData.m_MaxLeadingCapacity > beforeData.m_MaxLeadingCapacity)
            {
                string leadingStr = lvUpInfoStr[1].Replace("<$t>", nowData.m_MaxLeadingCapacity.ToString());
                sb.Append(leadingStr);
                sb.Append("\n");
            }
            if (nowData.m_MaxStamina > beforeData.m_MaxStamina)
            {
                string staminaStr = lvUpInfoStr[2].Replace("<$t>", nowData.m_MaxStamina.ToString());
                sb.Append(staminaStr);
                sb.Append("\n");
            }
            if (nowData.m_FriendNum > beforeData.m_FriendNum)
            {
                string friendStr = lvUpInfoStr[3].Replace("<$t>", nowData.m_FriendNum.ToString());
                sb.Append(friendStr);
                sb.Append("\n");
            }
        }
        staminaValue = 0;
        // Sums the recovery of every level gained. Going from 10 to 12 adds the values for levels
        // 11 and 12. Every level in that range needs a row in the level table.
        for (int i = beforeLevel + 1; i <= nowLevel; i++)
        {
            staminaValue += CommonData.Instance.PlayerLevelDataTable.Get(i).lvUpStaminaRecovery;
        }
        sb.Append(string.Format(MainUIGeneral.FormatString(5000057), staminaValue));
        return sb.ToString();
    }

    /// <summary>
    /// Hooks a click on the current message box to OnLvUpMsgClick. The level summary and every
    /// unlock notice use this hook, which is what chains them together.
    /// </summary>
    private void AddLvUpMsgBoxBtnMsg()
    {
        BoxCollider boxCollider = _msgBox.tweenObject.GetComponent<BoxCollider>();
        if (boxCollider != null)
        {
            boxCollider.enabled = false;
            boxCollider.enabled = true;
        }
        MainUIGeneral.AddUIButtonMessage(_msgBox.tweenObject, gameObject, "OnLvUpMsgClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(_msgBox.tweenObject);
    }

    /// <summary>
    /// Each click on the summary or an unlock notice cancels pending invokes and runs the unlock
    /// checks again. Because each shown notice sets its own flag to 1, the next pass moves on to
    /// the following feature, until none is left and the box is closed.
    /// </summary>
    private void OnLvUpMsgClick(GameObject go)
    {
        UIButtonMessage uibm = go.GetComponent<UIButtonMessage>();
        if (uibm != null)
            Destroy(uibm);
        CancelInvoke();
        if (go.GetComponent<UIButtonMessage>() != null)
            Destroy(go.GetComponent<UIButtonMessage>());
        CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
        ShowOpenMesage();
    }

    /// <summary>
    /// Shows the first feature whose level threshold was crossed by this level-up and whose flag is
    /// still 0. For example, going from 9 to 12 with a shop level of 10 shows the shop notice,
    /// unless an earlier check matched first. The legend check instead requires a cleared stage and
    /// the level, not a crossing.
    /// </summary>
    private void ShowOpenMesage()
    {
        int level = GameApp.Instance.SelfData.Level;
        var settings = CommonData.Instance.GameSettings;
        if (level >= settings.EquipOpenLevel && lastLevel < settings.EquipOpenLevel && FightingFinish.EquipSysOpenStageID == 0)
        {
            FightingFinish.EquipSysOpenStageID = 1;
            SomethingOpen(5063125);
            return;
        }
        if (level >= settings.EquipUpLevel && lastLevel < settings.EquipUpLevel && FightingFinish.EquipLvUpOpenStageID == 0)
        {
            FightingFinish.EquipLvUpOpenStageID = 1;
            SomethingOpen(5063126);
            return;
        }
        if (level >= settings.DailyMissionLevel && lastLevel < settings.DailyMissionLevel && FightingFinish.QuestOpenStageID == 0)
        {
            FightingFinish.QuestOpenStageID = 1;
            SomethingOpen(5000452);
            return;
        }
        if (level >= settings.ShopOpenLevel && lastLevel < settings.ShopOpenLevel && FightingFinish.ShopOpenStageID == 0)
        {
            FightingFinish.ShopOpenStageID = 1;
            SomethingOpen(5000388);
            return;
        }
        if (level >= settings.SkillOpenLevel && lastLevel < settings.SkillOpenLevel && FightingFinish.SkillOpenStageID == 0)
        {
            FightingFinish.SkillOpenStageID = 1;
            SomethingOpen(5000395);
            return;
        }
        if (level >= settings.ActivityOpenLevel && lastLevel < settings.ActivityOpenLevel && FightingFinish.ActivityOpenStageID == 0)
        {
            FightingFinish.ActivityOpenStageID = 1;
            SomethingOpen(5000385);
            return;
        }
        if (level >= settings.PVPOpenLevel && lastLevel < settings.PVPOpenLevel && FightingFinish.LastPvpOpenPageID == 0)
        {
            FightingFinish.LastPvpOpenPageID = 1;
            SomethingOpen(5000280);
            return;
        }
        if (GameApp.Instance.SelfData.IsLevelClear(CommonData.Instance.SoulOpenTable.Data[settings.LegendOpenStage].m_ClearStage_1) && level >= settings.LegendOpenLevel && FightingFinish.LegendOpenStageID == 0)
        {
            FightingFinish.LegendOpenStageID = 1;
            SomethingOpen(5000384);
            return;
        }
        if (level >= settings.SuperPVPOpenLevel && lastLevel < settings.SuperPVPOpenLevel && FightingFinish.SuperPVPStageID == 0)
        {
            FightingFinish.SuperPVPStageID = 1;
            SomethingOpen(5120302);
            return;
        }
        if (level >= settings.TowerOpenLevel && lastLevel < settings.TowerOpenLevel && FightingFinish.LastTowerOpenPageID == 0)
        {
            FightingFinish.LastTowerOpenPageID = 1;
            SomethingOpen(5000290);
            return;
        }
        if (level >= settings.MoneymoneyOpenLevel && lastLevel < settings.MoneymoneyOpenLevel && FightingFinish.MoneymoneyOpenPageID == 0)
        {
            FightingFinish.MoneymoneyOpenPageID = 1;
            SomethingOpen(5000394);
            return;
        }
        if (level >= settings.EquipEnhanceLV && lastLevel < settings.EquipEnhanceLV && FightingFinish.EquipEnhanceOpenPageID == 0)
        {
            FightingFinish.EquipEnhanceOpenPageID = 1;
            SomethingOpen(5063119);
            return;
        }
        // When the equip-surpass or the all-hero threshold is crossed but the matching off flag is
        // set, the chain closes the box right there. Later features are then not announced in this
        // pass.
        if (level >= settings.EquipSurpassRankLimit && lastLevel < settings.EquipSurpassRankLimit)
        {
            if (GameApp.Instance.SelfData.Flags.Contains("EquipSurpassOff"))
            {
                OnLVUpInfoFinish();
                return;
            }
            if (FightingFinish.EquipSurpassStageID == 0)
            {
                FightingFinish.EquipSurpassStageID = 1;
                SomethingOpen(5063118);
                return;
            }
        }
        if (level >= settings.AllHeroOpenLevel && lastLevel < settings.AllHeroOpenLevel)
        {
            if (GameApp.Instance.SelfData.Flags.Contains("MilitarySaintOff"))
            {
                OnLVUpInfoFinish();
                return;
            }
            if (FightingFinish.SaintLevelStageID == 0)
            {
                FightingFinish.SaintLevelStageID = 1;
                SomethingOpen(5012018);
                return;
            }
        }
        if (level >= settings.CompanyOpenLevel && lastLevel < settings.CompanyOpenLevel && FightingFinish.GuildOpenStageID == 0)
        {
            FightingFinish.GuildOpenStageID = 1;
            SomethingOpen(5000294);
            return;
        }
        if (level >= settings.LinkPVPLv && lastLevel < settings.LinkPVPLv && FightingFinish.FriendsPVPStageID == 0)
        {
            FightingFinish.FriendsPVPStageID = 1;
            SomethingOpen(5120367);
            return;
        }
        if (level >= settings.GemOpen && lastLevel < settings.GemOpen && FightingFinish.GemOpenStageID == 0)
        {
            FightingFinish.GemOpenStageID = 1;
            SomethingOpen(5000292);
            return;
        }
        if (level >= settings.CarOpenLevel && lastLevel < settings.CarOpenLevel && !GameApp.Instance.SelfData.Flags.Contains("pvpEscortOff") && FightingFinish.EscortStageID == 0)
        {
            FightingFinish.EscortStageID = 1;
            SomethingOpen(5067203);
            return;
        }
        OnLVUpInfoFinish();
    }

    /// <summary>
    /// Closes the current box without its leave callback and opens an unlock notice with the given
    /// localized text. Its click hook is attached after lvUpEnableClickTime, like the level
    /// summary.
    /// </summary>
    private void SomethingOpen(int infomation)
    {
        if (_msgBox != null)
        {
            if (_msgBox.gameObject.GetComponent<BoxCollider>() != null)
            {
                _msgBox.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            _msgBox.LeaveFunction(null);
            _msgBox = null;
        }
        UIMessageBoxInfo Box = new UIMessageBoxInfo();
        Box.title = CommonData.Instance.TranslatedString(5000031);
        Box.infomation = MainUIGeneral.FormatString(infomation);
        Box.infoPivot = UIWidget.Pivot.Center;
        _msgBox = UIMessageBox.Show(Box, panel.GetComponent<UIPanel>());
        Invoke("AddLvUpMsgBoxBtnMsg", lvUpEnableClickTime);
    }

    /// <summary>
    /// Ends the level-up chain by closing any open box.
    /// </summary>
    void OnLVUpInfoFinish()
    {
        if (_msgBox != null)
        {
            if (_msgBox.gameObject.GetComponent<BoxCollider>() != null)
            {
                _msgBox.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            _msgBox.LeaveFunction(null);
            _msgBox = null;
        }
    }
    #endregion

    /// <summary>
    /// Player level before the last gift-bag claim. It is set when the reward list closes, and the
    /// level summary and the unlock checks compare against it.
    /// </summary>
    int lastLevel = 0;



    /// <summary>
    /// Adds a one-copy card only for reward type 5 entries when the present type is 3. Other
    /// entries are ignored.
    /// </summary>
    private void RetrieveHeroInfo(RewardEntry reEntry, int presentType, ref List<Card> Cards)
    {
        if (reEntry.info.m_RewardType_1 == 5 && presentType == 3)
        {
            Card newCard = new Card();
            newCard.Info = CommonData.Instance.CardInfoTable.Data[reEntry.info.m_RewardType_2];
            newCard.Amount = 1;
            Cards.Add(newCard);
        }
    }

    /// <summary>
    /// Folds one reward entry into the preview data. Silver, gold, exp, ticket and guild rewards
    /// each sum into a one-slot list; for example, two silver entries of 100 and 50 give [150]. PvP
    /// rewards use four slots selected by subtype 1 to 4, and escort rewards two slots by subtype 1
    /// or 2. Other subtypes add nothing.
    /// </summary>
    private void RetrieveRewardInfo(RewardEntry reEntry, int presentType, ref Dictionary<Reward, List<int>> nonCards, ref List<Card> Cards)
    {
        switch (reEntry.info.m_RewardType_1)
        {
            case 1:
                if (nonCards.ContainsKey(Reward.Silver))
                    nonCards[Reward.Silver][0] += reEntry.info.m_RewardCount;
                else
                {
                    List<int> datas1 = new List<int>();
                    datas1.Add(reEntry.info.m_RewardCount);
                    nonCards.Add(Reward.Silver, datas1);
                }
                break;
            case 2:
                if (nonCards.ContainsKey(Reward.Gold))
                    nonCards[Reward.Gold][0] += reEntry.info.m_RewardCount;
                else
                {
                    List<int> datas2 = new List<int>();
                    datas2.Add(reEntry.info.m_RewardCount);
                    nonCards.Add(Reward.Gold, datas2);
                }
                break;
            case 3:
                if (nonCards.ContainsKey(Reward.Exp))
                    nonCards[Reward.Exp][0] += reEntry.info.m_RewardCount;
                else
                {
                    List<int> datas3 = new List<int>();
                    datas3.Add(reEntry.info.m_RewardCount);
                    nonCards.Add(Reward.Exp, datas3);
                }
                break;
            case 4:
                if (nonCards.ContainsKey(Reward.Ticket))
                    nonCards[Reward.Ticket][0] += reEntry.info.m_RewardCount;
                else
                {
                    List<int> datas4 = new List<int>();
                    datas4.Add(reEntry.info.m_RewardCount);
                    nonCards.Add(Reward.Ticket, datas4);
                }
                break;
            // Card rewards: present type 1 adds every entry as its own card, so the same item can
            // appear twice. Present type 2 adds an InfoID only the first time it is seen. For
            // fragments the count goes into the fragment field rather than Amount.
            case 5:
                if (presentType == 1)
                {
                    Card newCard = new Card();
                    newCard.Info = CommonData.Instance.CardInfoTable.Data[reEntry.info.m_RewardType_2];
                    newCard.Amount = reEntry.info.m_RewardCount;
                    Cards.Add(newCard);
                }
                else if (presentType == 2)
                {
                    if (Cards.Count > 0)
                    {
                        Card find_card = Cards.Find(obj => obj.InfoID == reEntry.info.m_RewardType_2);
                        if (find_card != null)
                        {
                        }
                        else
                        {
                            Card newCard4 = new Card();
                            newCard4.Info = CommonData.Instance.CardInfoTable.Data[reEntry.info.m_RewardType_2];
                            if (newCard4.IsFragment)
                            {
                                newCard4.fragment = reEntry.info.m_RewardCount;
                            }
                            else
                                newCard4.Amount = reEntry.info.m_RewardCount;
                            Cards.Add(newCard4);
                        }
                    }
                    else
                    {
                        Card newCard4 = new Card();
                        newCard4.Info = CommonData.Instance.CardInfoTable.Data[reEntry.info.m_RewardType_2];
                        if (newCard4.IsFragment)
                        {
                            newCard4.fragment = reEntry.info.m_RewardCount;
                        }
                        else
                            newCard4.Amount = reEntry.info.m_RewardCount;
                        Cards.Add(newCard4);
                    }
                }
                break;
            case 6:
                if (!nonCards.ContainsKey(Reward.Pvp))
                {
                    List<int> datas = new List<int>();
                    for (int i = 0; i < 4; ++i)
                        datas.Add(0);
                    nonCards.Add(Reward.Pvp, datas);
                }
                if (reEntry.info.m_RewardType_2 == 1)
                    nonCards[Reward.Pvp][0] += reEntry.info.m_RewardCount;
                else if (reEntry.info.m_RewardType_2 == 2)
                    nonCards[Reward.Pvp][1] += reEntry.info.m_RewardCount;
                else if (reEntry.info.m_RewardType_2 == 3)
                    nonCards[Reward.Pvp][2] += reEntry.info.m_RewardCount;
                else if (reEntry.info.m_RewardType_2 == 4)
                    nonCards[Reward.Pvp][3] += reEntry.info.m_RewardCount;
                break;
            case 7:
                if (nonCards.ContainsKey(Reward.Guild))
                    nonCards[Reward.Guild][0] += reEntry.info.m_RewardCount;
                else
                {
                    List<int> datas = new List<int>();
                    datas.Add(reEntry.info.m_RewardCount);
                    nonCards.Add(Reward.Guild, datas);
                }
                break;
            case 8:
                if (!nonCards.ContainsKey(Reward.Escort))
                {
                    List<int> datas = new List<int>();
                    for (int i = 0; i < 2; ++i)
                        datas.Add(0);
                    nonCards.Add(Reward.Escort, datas);
                }
                if (reEntry.info.m_RewardType_2 == 1)
                    nonCards[Reward.Escort][0] += reEntry.info.m_RewardCount;
                else if (reEntry.info.m_RewardType_2 == 2)
                    nonCards[Reward.Escort][1] += reEntry.info.m_RewardCount;
                break;
        }
    }

    /// <summary>
    /// 查看礼品包
    /// </summary>
    void GiftContentList()
    {
        // Opens the gift-bag preview behind the click latch. Present type 1 reads reward list 1.
        // Present type 2 merges reward lists 1 to 3, skipping any id of 0, and keeps the first
        // copy of each card. The box then shows the summed currencies and the card list.
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            UIMessageBoxInfo Box = new UIMessageBoxInfo();
            Box.title = CommonData.Instance.TranslatedString(5090021);//物品内容
            Box.okString = CommonData.Instance.TranslatedString(506003);
            UIMessageBox GiftContent;
            int itemID = OnSelectCard.Info.ID;                                              //ItemID
            Dictionary<Reward, List<int>> nonCardss = new Dictionary<Reward, List<int>>();
            List<Card> cards = new List<Card>();
            if (itemID > 0)
            {
                int presentType = CommonData.Instance.PresentTable.Data[itemID].m_PresentType;
                if (presentType == 1)
                {
                    List<RewardEntry> list = CommonData.Instance.RewardTable.Data[CommonData.Instance.PresentTable.Data[itemID].m_RewardID_1];
                    foreach (RewardEntry reEntry in list)
                        RetrieveRewardInfo(reEntry, presentType, ref nonCardss, ref cards);
                }
                else if (presentType == 2)
                {
                    if (CommonData.Instance.PresentTable.Data[itemID].m_RewardID_1 != 0)
                    {
                        List<RewardEntry> list = CommonData.Instance.RewardTable.Data[CommonData.Instance.PresentTable.Data[itemID].m_RewardID_1];
                        foreach (RewardEntry reEntry in list)
                            RetrieveRewardInfo(reEntry, presentType, ref nonCardss, ref cards);
                    }
                    if (CommonData.Instance.PresentTable.Data[itemID].m_RewardID_2 != 0)
                    {
                        List<RewardEntry> list = CommonData.Instance.RewardTable.Data[CommonData.Instance.PresentTable.Data[itemID].m_RewardID_2];
                        foreach (RewardEntry reEntry in list)
                            RetrieveRewardInfo(reEntry, presentType, ref nonCardss, ref cards);
                    }
                    if (CommonData.Instance.PresentTable.Data[itemID].m_RewardID_3 != 0)
                    {
                        List<RewardEntry> list = CommonData.Instance.RewardTable.Data[CommonData.Instance.PresentTable.Data[itemID].m_RewardID_3];
                        foreach (RewardEntry reEntry in list)
                            RetrieveRewardInfo(reEntry, presentType, ref nonCardss, ref cards);
                    }
                }
                GiftContent = UIMessageBox.ShowGiftBagInfo(Box, PagePanel, itemID, nonCardss, cards, presentType, () => { });
            }
            else
            {
                Debug.LogError("Gift Bag ID is not found.");
            }
        }
    }

    /// <summary>
    /// 碎片合成
    /// </summary>
    private void MergeFragment()
    {
        // Merges fragments behind the click latch. If the owned amount is below the synthesis
        // requirement, a tip is shown. Otherwise a confirm box previews the resulting card at its
        // configured amount. Confirming sends FragmentSummon, and on success OnSellCardWithAmount
        // resets and rebuilds the backpack.
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            ItemSynthesis Fragment = CommonData.Instance.ItemSynthesisTable.Data[OnSelectCard.Info.ID];
            if (OnSelectCard.Amount < Fragment.FragmentAmount)
            {
                AllTip tip = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
                tip.ShowTip(CommonData.Instance.TranslatedString(5040253));
            }
            else
            {
                Card getCard = MainUIGeneral.GenerateDefaultCard(Fragment.ItemID);
                getCard.Amount = Fragment.Amount;
                UIMessageBox.Show(panel.transform.parent.gameObject, CommonData.Instance.TranslatedString(5040251), CommonData.Instance.TranslatedString(5040252), CommonData.Instance.TranslatedString(5000014), () =>
                {
                    MessageHandler.FragmentSummon(OnSelectCard.Info.ID, (ok, msg, card) =>
                    {
                        if (ok)
                            OnSellCardWithAmount(null);
                    });
                }
                , CommonData.Instance.TranslatedString(5000023), () => { }
                 , new List<Card> { getCard} );
            }
        }
    }

    /// <summary>
    /// 出售物品
    /// </summary>
    private void SellItem()
    {
        // Enters sell mode. The view change runs in the ChangViewMode coroutine.
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            IsSellMode = true;
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            IEChangViewMode();
        }
    }

    /// <summary>
    /// Sends the sell selection behind the click latch. Each copy in SellList adds its card ID and
    /// chosen amount. If any card has no sell-table row, a message is shown and nothing is sent. On
    /// reply OnSoldCardWithAmount rebuilds the page.
    /// </summary>
    private void SellItemEnter()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (SellList.Count <= 0)
                return;

            List<Card> list = new List<Card>();
            List<string> ids = new List<string>();
            List<int> counts = new List<int>();
            int TotalCoin = 0;
            bool hasOneAbove3Star = false;

            for (int i = 0; i < SellList.Count; i++)
            {
                list.Add(SellList[i].ButtonCard);
                ids.Add(list[i].ID);
                counts.Add(list[i].Amount);

                if (list[i].Star >= 3)
                    hasOneAbove3Star = true;

                if (CommonData.Instance.ItemSellTable.Data.ContainsKey(list[i].Info.ID))
                    TotalCoin += CommonData.Instance.ItemSellTable.Data[list[i].Info.ID].Coin * list[i].Amount;
                else
                {
                    UIMessageBox.Show(PagePanel, "Tip", "Not this Item", "Yes", () => { });
                    return;
                }
            }
							GameApp.Instance.MsgHandler.Listener.OnSoldCardWithAmount = OnSoldCardWithAmount;
							GameApp.Instance.MsgHandler.SellCard(ids, counts, false, false);
        }
    }

    /// <summary>
    /// Merge success path: reset makes the return to normal mode reload data and the grid.
    /// </summary>
    void OnSellCardWithAmount(WebMsg msg)
    {
        reset = true;
        CancelCurrentMode();
    }
	/// <summary>
	/// Sell and break reply: reset makes the return to normal mode reload data and the grid, so
	/// sold counts disappear.
	/// </summary>
	void OnSoldCardWithAmount(WebMsg msg)
	{
		reset = true;
		CancelCurrentMode();
	}

    /// <summary>
    /// Grid cell click. In break mode the click adds one to the pressed cell's count through
    /// Increase, which acts on onPressCardBtn, so that field must already point at a cell. In
    /// normal mode it moves the highlight to the clicked cell, refills the left panel and rewires
    /// the gift-bag listener and magnifier for the new usage.
    /// </summary>
    void CardButtonClick()
    {
        CardButton cardButton = UIButton.current.gameObject.GetComponent<CardButton>();
        OnSelectCard = cardButton.ButtonCard;
        if (IsBreakMode) 
        {
            Increase();
        }
        else
        {
            if (OnSelectCardButton != null)
            {
                OnSelectCardButton.EnableStater(false);
            }
            OnSelectCardButton = cardButton;
            //3.转换左边信息至刚刚点击的物品
            SetCardButton(OnSelectCard);
            //4.设置刚刚点击的物品为选择状态
            OnSelectCardButton.EnableStater(true);

            if (OnSelectCard.Info.Usage == 900014)
            {
                GiftMagnifier.gameObject.SetActive(true);
                EnableGiftMagnifierBtn();
                GameApp.Instance.MsgHandler.Listener.OnGiftBagList = OnGiftBagList;
            }
            else if (OnSelectCard.Info.Usage == 900016)
            {
                GiftMagnifier.gameObject.SetActive(false);
                DisableGiftMagnifierBtn();
                GameApp.Instance.MsgHandler.Listener.OnGiftBagList = OnGiftBagList;
            }
            else
            {
                GiftMagnifier.gameObject.SetActive(false);
                DisableGiftMagnifierBtn();
                GameApp.Instance.MsgHandler.Listener.OnGiftBagList = null;
            }
        }
    }

    /// <summary>
    /// Applies a quantity change to the active mode. In sell mode each call toggles the card: the
    /// first call adds a copy with OnChooseQuantity, and the next removes it. In break mode it
    /// recomputes the whole break preview from the pressed cell's chooseCount.
    /// </summary>
    public void AfterChooseCount(CardButton cardButton)
    {
        if (IsSellMode) 
        {
            CardButton findCardInSellList = SellList.Find(p => p.ButtonCard.ID == cardButton.ButtonCard.ID);
            if (SellList.Count > 12)
                return;
            if (findCardInSellList == null)
            {
                if (!GameApp.Instance.SelfData.IsClickBtn)
                {
                    GameApp.Instance.SelfData.IsClickBtn = true;
                    Main.Instance.BtnClickCD();
                }

                GameObject obj = NGUITools.AddChild(SelectCardButtonList.gameObject, cardButton.gameObject);
                obj.transform.localScale = obj.transform.localScale * 0.7f;
                findCardInSellList = obj.GetComponent<CardButton>();
                // The original amount is saved and written back after the clone's amount is set.
                // The grid label can then show chosen over total, for example 4/10.
                int OrginalAmount = cardButton.ButtonCard.Amount;
                findCardInSellList.ButtonCard = cardButton.ButtonCard.Clone();
                findCardInSellList.ButtonCard.Amount = OnChooseQuantity;
                cardButton.ButtonCard.Amount = OrginalAmount;
                findCardInSellList.uiButton.onClick.Clear();
                EventDelegate.Add(findCardInSellList.uiButton.onClick, InSellCardButtonBoxClick);
                SellList.Add(findCardInSellList);
                SelectCardButtonList.repositionNow = true;
                cardButton.EnableStater(true);
                cardButton._cardAmount.text = OnChooseQuantity + "/" + cardButton.ButtonCard.Amount;    //选择数量//总共数量

                findCardInSellList._cardAmount.text = OnChooseQuantity.ToString();
                // Adds unit coin times quantity from the sell table; for example, 30 coins per
                // unit and 4 units adds 120.
                TotalSellCoin += CommonData.Instance.ItemSellTable.Data[OnSelectCard.InfoID].Coin * OnChooseQuantity;
                CoinLabel.text = TotalSellCoin.ToString();
                SelectCardCount.text = SellList.Count.ToString() + "/12";
                if (WeaponSellTip.gameObject.activeSelf)
                    WeaponSellTip.gameObject.SetActive(false);
            }
            else
            {
                cardButton._cardAmount.text = cardButton.ButtonCard.Amount.ToString();
                TotalSellCoin -= (CommonData.Instance.ItemSellTable.Data[OnSelectCard.InfoID].Coin) * findCardInSellList.ButtonCard.Amount;
                DestroyImmediate(findCardInSellList.gameObject);
                SellList.Remove(findCardInSellList);
                CoinLabel.text = TotalSellCoin.ToString();
                SelectCardButtonList.repositionNow = true;
                cardButton.EnableStater(false);
                SelectCardCount.text = SellList.Count.ToString() + "/12";
                if (SellList.Count <= 0)
                    WeaponSellTip.gameObject.SetActive(true);
            }
            // At twelve selections, every unselected cell is greyed and made unclickable. Back at
            // eleven, unselected cells are re-enabled, except those missing from the sell table or
            // of sell type 2, which sell mode never allows.
            if (SellList.Count >= 12)
            {
                for (int i = 0; i < ScrollPanelItem.Count; i++)
                {
                    if (ScrollPanelItem[i].stater.activeSelf)
                        continue;
                    ScrollPanelItem[i].uiButton.collider.enabled = false;
                    DisableBtn_OnlyColor(ScrollPanelItem[i].uiButton);
                }
            }
            else if (SellList.Count == 11)
            {
                for (int i = 0; i < ScrollPanelItem.Count; i++)
                {
                    if (CommonData.Instance.ItemSellTable.Data.ContainsKey(ScrollPanelItem[i].ButtonCard.InfoID))
                    {
                        if (CommonData.Instance.ItemSellTable.Data[ScrollPanelItem[i].ButtonCard.InfoID].Type == 2)
                            continue;
                    }
                    else
                        continue;
                    if (ScrollPanelItem[i].stater.activeSelf)
                        continue;
                    ScrollPanelItem[i].uiButton.collider.enabled = true;
                    EnableBtn_OnlyColor(ScrollPanelItem[i].uiButton);
                }
            }
        }
        else if (IsBreakMode)
        {
            #region ss
            if (BreakList.Count > 12)
                return;
            if (!GameApp.Instance.SelfData.IsClickBtn)
            {
                GameApp.Instance.SelfData.IsClickBtn = true;
                Main.Instance.BtnClickCD();
            }
            //初始化放入回收框的物品列表
            for (int i = 0; i < BreakInitList.Count; i++)
            {
                if (BreakInitList[i] != null)
                    BreakInitList[i].Amount = 0;
            }
            //初始化回收返回物品框内物品
            for (int i = 0; i < LeftInitObject.Count; i++)
            {
                if (LeftInitObject.Count > 0 && LeftInitObject[i] != null)
                    DestroyImmediate(LeftInitObject[i].gameObject);
            }
            LeftInitObject.Clear();
            //初始化回收物品列表
            for (int i = 0; i < BreakList.Count; i++)
            {
                if (BreakList[i].InfoID == OnSelectCard.InfoID)
                {
                    BreakList.Remove(BreakList[i]);
                }
            }
            //放入回收物品
            Card card = OnSelectCard.Clone();
            OnChooseQuantity = cardButton.chooseCount;
            card.Amount = OnChooseQuantity;
            // A count of zero removes the card from the break selection, because its old entry was
            // already dropped above.
            if (card.Amount > 0)  //当兑换为零时不加入兑换列表
            {
                BreakList.Add(card);
            }
            TotalSellCoin = 0;
            //查找回收物品的回收列表
            foreach (var card_s in BreakList)
            {
                if (!BreakInit.ContainsKey(card_s))
                {
                    BreakInit[card_s] = new List<Card>();
                }
                List<Card> InitList = new List<Card>();
                if (CommonData.Instance.ItemSellTable.Data[card_s.InfoID].ItemName1 != 0)
                {
                    Card card1 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[card_s.InfoID].ItemName1);
                    card1.Amount = CommonData.Instance.ItemSellTable.Data[card_s.InfoID].Amount1;
                    InitList.Add(card1);
                }

                if (CommonData.Instance.ItemSellTable.Data[card_s.InfoID].ItemName2 != 0)
                {
                    Card card2 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[card_s.InfoID].ItemName2);
                    card2.Amount = CommonData.Instance.ItemSellTable.Data[card_s.InfoID].Amount2;
                    InitList.Add(card2);
                }

                if (CommonData.Instance.ItemSellTable.Data[card_s.InfoID].ItemName3 != 0)
                {
                    Card card3 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[card_s.InfoID].ItemName3);
                    card3.Amount = CommonData.Instance.ItemSellTable.Data[card_s.InfoID].Amount3;
                    InitList.Add(card3);
                }

                BreakInit[card_s] = InitList;

                //将上面获得的兑换物品列表物品放入回收属性栏
                if (CommonData.Instance.ItemSellTable.Data[card_s.InfoID].ItemName1 != 0)
                {
                    // Each return item is multiplied by the break count. For example, a row giving
                    // 2 of one item, broken 3 times, adds 6 to that item's total in BreakInitList.
                    BreakInitInput(InitList[0].InfoID, InitList[0].Amount * card_s.Amount);
                }

                if (CommonData.Instance.ItemSellTable.Data[card_s.InfoID].ItemName2 != 0)
                {
                    BreakInitInput(InitList[1].InfoID, InitList[1].Amount * card_s.Amount);
                }

                if (CommonData.Instance.ItemSellTable.Data[card_s.InfoID].ItemName3 != 0)
                {
                    BreakInitInput(InitList[2].InfoID, InitList[2].Amount * card_s.Amount);
                }

                // Coins come from the same sell-table row; 10 coins per unit and 3 units adds 30
                // to the recomputed total.
                TotalSellCoin += (CommonData.Instance.ItemSellTable.Data[card_s.InfoID].Coin * card_s.Amount);
            }
            CoinLabel.text = TotalSellCoin.ToString();

            ///刷新显示放入回收框的物品
            for (int i = 0; i < BreakInitList.Count; i++)
            {
                if (BreakInitList[i] != null && BreakInitList[i].Amount > 0)
                    BreakInitObj(BreakInitList[i]);
            }

            SelectCardButtonList.repositionNow = true;
            cardButton.EnableStater(true);
            cardButton.stater.SetActive(false);
            if (OnChooseQuantity < 1)
                cardButton._cardAmount.text = cardButton.ButtonCard.Amount.ToString();
            else
                cardButton._cardAmount.text = OnChooseQuantity + "/" + cardButton.ButtonCard.Amount;    //选择数量//总共数量
            SelectCardCount.text = SellList.Count.ToString() + "/12";
            if (WeaponSellTip.gameObject.activeSelf)
                WeaponSellTip.gameObject.SetActive(false);
            if (BreakList.Count <= 0)
                WeaponSellTip.gameObject.SetActive(true);
            //回收物品达到12个则物品栏物品不可被点击
            if (BreakList.Count >= 12 && !isSelectFull)
            {
                isSelectFull = true;
                AllTip tip = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
                tip.ShowTip(CommonData.Instance.TranslatedString(5040246));
                for (int i = 0; i < ScrollPanelItem.Count; i++)
                {
                    if (ScrollPanelItem[i].chooseCount > 0)                 //如果物品已经有被选中的，则被选中的依旧不能被点击
                        continue;
                    ScrollPanelItem[i].uiButton.collider.enabled = false;
                    DisableBtn_OnlyColor(ScrollPanelItem[i].uiButton);
                }
            }
            else if (BreakList.Count == 11 && isSelectFull)             //回收的个数为从十二变成十一时恢复显示
            {
                isSelectFull = false;
                for (int i = 0; i < ScrollPanelItem.Count; i++)
                {
                    if (ScrollPanelItem[i].chooseCount > 0)                 //如果物品已经有被选中的，则被选中的依旧不能被点击
                        continue;
                    ScrollPanelItem[i].uiButton.collider.enabled = true;
                    EnableBtn_OnlyColor(ScrollPanelItem[i].uiButton);
                }
            }
            #endregion
        }
    }

    /// <summary>
    /// Latch for the twelve-entry break limit. It is cleared by CancelCurrentMode and when the
    /// count drops to eleven.
    /// </summary>
    private bool isSelectFull = false;

    /// <summary>
    /// Clicking a copy in the sell selection removes it. The coin total is lowered, with a floor of
    /// zero, and the highlight is cleared on the grid cell with the same card ID.
    /// </summary>
    void InSellCardButtonBoxClick()
    {
        CardButton SellCardButton = UIButton.current.gameObject.GetComponent<CardButton>();
        CardButton OtherCardButton = ScrollPanelItem.Find(p => p.ButtonCard.ID == SellCardButton.ButtonCard.ID);
        TotalSellCoin -= CommonData.Instance.ItemSellTable.Data[SellCardButton.ButtonCard.InfoID].Coin * SellCardButton.ButtonCard.Amount;
        if (TotalSellCoin < 0)
            TotalSellCoin = 0;
        CoinLabel.text = TotalSellCoin.ToString();
        DestroyImmediate(SellCardButton.gameObject);
        SellList.Remove(SellCardButton);
        SelectCardButtonList.repositionNow = true;
        OtherCardButton.EnableStater(false);
        SelectCardCount.text = SellList.Count.ToString() + "/12";
        if (SellList.Count <= 0)
            WeaponSellTip.gameObject.SetActive(true);
    }

    /// <summary>
    /// Enters break mode behind the click latch. It replays the slide-in of the right window and
    /// grid before ChangViewMode switches the panels.
    /// </summary>
    private void BreakItem()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            //新手引导
            CourseManager.Instance.NextStepForSendMessage();
            RightWindow.transform.localPosition = new Vector3(550, 0, 0);
            TweenPosition.Begin(RightWindow, 0.2f, Vector3.zero);
            RightViewPoint.transform.localPosition = new Vector3(-800, -60, -5);
            TweenPosition.Begin(RightViewPoint, 0.2f, new Vector3(-200, -60, -5));

            IsBreakMode = true;
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            IEChangViewMode();
        }
    }

    /// <summary>
    /// Sends the break selection behind the click latch. Fragment cards are sent by their InfoID as
    /// text, other cards by their ID, along with the chosen counts. isHasFragment is passed as the
    /// last argument. As with selling, an item with no sell-table row stops the request with a
    /// message.
    /// </summary>
    private void BreakItemEnter()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            //新手引导
            CourseManager.Instance.NextStepForSendMessage();
            
            if (BreakList.Count <= 0)
                return;

            List<Card> list = new List<Card>();
            List<string> ids = new List<string>();
            List<int> counts = new List<int>();
            int TotalCoin = 0;
            bool hasOneAbove3Star = false;
            bool isHasFragment = false;
            for (int i = 0; i < BreakList.Count; i++)
            {
                list.Add(BreakList[i]);
                //新加碎片为id
                if (list[i].Info.Type == CardType.Fragment)
                {
                    ids.Add(list[i].InfoID.ToString());
                    isHasFragment = true;
                }
                else
                    ids.Add(list[i].ID);

                counts.Add(list[i].Amount);

                if (list[i].Star >= 3)
                    hasOneAbove3Star = true;

                if (CommonData.Instance.ItemSellTable.Data.ContainsKey(list[i].Info.ID))
                    TotalCoin += CommonData.Instance.ItemSellTable.Data[list[i].Info.ID].Coin * list[i].Amount;
                else
                {
                    UIMessageBox.Show(PagePanel, "Tip", "Not this Item", "Yes", () => { });
                    return;
                }
            }
            GameApp.Instance.MsgHandler.Listener.OnSoldCardWithAmount = OnSoldCardWithAmount;
            GameApp.Instance.MsgHandler.SellCard(ids, counts, false, isHasFragment);
        }
    }

    #region 一键回收角色卡模式
    /// <summary>
    /// 一键回收角色卡模式设置
    /// </summary>
    private void OneClickBreakBtn_expensive()
    {
       //新手引导
        CourseManager.Instance.NextStepForSendMessage();
        // First press: every cell with usage 900006 is selected at its full amount. If none exist
        // a tip is shown and the toggle stays off. Second press: those cells are cleared again and
        // the counter resets. The UIToggle is then set to match.
        if (!isBreak_expensive)
        {
            for (int i = 0; i < ScrollPanelItem.Count; i++)
            {
                if (ScrollPanelItem[i].ButtonCard.Info.Usage == 900006)
                {
                    OneClickBreak(ScrollPanelItem[i]);
                    oneBreakCount = oneBreakCount + 1;
                }
            }
            if (oneBreakCount == 0)
            {
                AllTip tip = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
                tip.ShowTip(CommonData.Instance.TranslatedString(5040236));
            }
            else
            {
                isBreak_expensive = true;
            }
        }
        else
        {
            for (int i = 0; i < ScrollPanelItem.Count; i++)
            {
                if (ScrollPanelItem[i].ButtonCard.Info.Usage == 900006)
                {
                    OneClickBreak_Cancel(ScrollPanelItem[i]);
                }
            }
            isBreak_expensive = false;
            oneBreakCount = 0;
        }
        BreakBtn_expensive.GetComponent<UIToggle>().value = isBreak_expensive;
        
    }
    /// <summary>
    /// 一键回收角色卡模式
    /// </summary>
    private void OneClickBreak(CardButton cardButton)
    {
        // Selects one cell at its full owned amount and runs the same break recalculation as
        // AfterChooseCount. Its decrease button is shown so the count can be lowered afterwards.
        OnSelectCard = cardButton.ButtonCard;
        cardButton.gameObject.GetComponent<BreakIncrease>().BreakDecrease.SetActive(true);
        #region ss
        if (BreakList.Count > 12)
            return;
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
        }
        //初始化放入回收框的物品列表
        for (int i = 0; i < BreakInitList.Count; i++)
        {
            if (BreakInitList[i] != null)
                BreakInitList[i].Amount = 0;
        }
        //初始化回收返回物品框内物品
        for (int i = 0; i < LeftInitObject.Count; i++)
        {
            if (LeftInitObject.Count > 0 && LeftInitObject[i] != null)
                DestroyImmediate(LeftInitObject[i].gameObject);
        }
        LeftInitObject.Clear();
        //初始化回收物品列表
        for (int i = 0; i < BreakList.Count; i++)
        {
            if (BreakList[i].InfoID == OnSelectCard.InfoID)
            {
                BreakList.Remove(BreakList[i]);
            }
        }
        //放入回收物品
        Card card = OnSelectCard.Clone();
        cardButton.chooseCount = OnSelectCard.Amount;
        OnChooseQuantity = cardButton.chooseCount;
        card.Amount = OnChooseQuantity;
        if (card.Amount > 0)  //当兑换为零时不加入兑换列表
        {
            BreakList.Add(card);
        }
        TotalSellCoin = 0;
        //查找回收物品的回收列表
        foreach (var card_s in BreakList)
        {
            if (!BreakInit.ContainsKey(card_s))
            {
                BreakInit[card_s] = new List<Card>();
            }
            List<Card> InitList = new List<Card>();
            if (CommonData.Instance.ItemSellTable.Data[card_s.InfoID].ItemName1 != 0)
            {
                Card card1 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[card_s.InfoID].ItemName1);
                card1.Amount = CommonData.Instance.ItemSellTable.Data[card_s.InfoID].Amount1;
                InitList.Add(card1);
            }

            if (CommonData.Instance.ItemSellTable.Data[card_s.InfoID].ItemName2 != 0)
            {
                Card card2 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[card_s.InfoID].ItemName2);
                card2.Amount = CommonData.Instance.ItemSellTable.Data[card_s.InfoID].Amount2;
                InitList.Add(card2);
            }

            if (CommonData.Instance.ItemSellTable.Data[card_s.InfoID].ItemName3 != 0)
            {
                Card card3 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[card_s.InfoID].ItemName3);
                card3.Amount = CommonData.Instance.ItemSellTable.Data[card_s.InfoID].Amount3;
                InitList.Add(card3);
            }

            BreakInit[card_s] = InitList;

            //将上面获得的兑换物品列表物品放入回收属性栏
            if (CommonData.Instance.ItemSellTable.Data[card_s.InfoID].ItemName1 != 0)
            {
                BreakInitInput(InitList[0].InfoID, InitList[0].Amount * card_s.Amount);
            }

            if (CommonData.Instance.ItemSellTable.Data[card_s.InfoID].ItemName2 != 0)
            {
                BreakInitInput(InitList[1].InfoID, InitList[1].Amount * card_s.Amount);
            }

            if (CommonData.Instance.ItemSellTable.Data[card_s.InfoID].ItemName3 != 0)
            {
                BreakInitInput(InitList[2].InfoID, InitList[2].Amount * card_s.Amount);
            }

            TotalSellCoin += (CommonData.Instance.ItemSellTable.Data[card_s.InfoID].Coin * card_s.Amount);
        }
       
        CoinLabel.text = TotalSellCoin.ToString();

        ///刷新显示放入回收框的物品
        for (int i = 0; i < BreakInitList.Count; i++)
        {
            if (BreakInitList[i] != null && BreakInitList[i].Amount > 0)
                BreakInitObj(BreakInitList[i]);
        }

        SelectCardButtonList.repositionNow = true;
        cardButton.EnableStater(true);
        cardButton.stater.SetActive(false);
        if (OnChooseQuantity < 1)
            cardButton._cardAmount.text = cardButton.ButtonCard.Amount.ToString();
        else
            cardButton._cardAmount.text = OnChooseQuantity + "/" + cardButton.ButtonCard.Amount;    //选择数量//总共数量
        SelectCardCount.text = SellList.Count.ToString() + "/12";
        if (WeaponSellTip.gameObject.activeSelf)
            WeaponSellTip.gameObject.SetActive(false);
        if (BreakList.Count <= 0)
            WeaponSellTip.gameObject.SetActive(true);
        //回收物品达到12个则物品栏物品不可被点击
        if (BreakList.Count >= 12 && !isSelectFull)
        {
            isSelectFull = true;
            AllTip tip = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
            tip.ShowTip(CommonData.Instance.TranslatedString(5040246));
            for (int i = 0; i < ScrollPanelItem.Count; i++)
            {
                if (ScrollPanelItem[i].chooseCount > 0)                 //如果物品已经有被选中的，则被选中的依旧不能被点击
                    continue;
                ScrollPanelItem[i].uiButton.collider.enabled = false;
                DisableBtn_OnlyColor(ScrollPanelItem[i].uiButton);
            }
        }
        else if (BreakList.Count == 11 && isSelectFull)             //回收的个数为从十二变成十一时恢复显示
        {
            isSelectFull = false;
            for (int i = 0; i < ScrollPanelItem.Count; i++)
            {
                if (ScrollPanelItem[i].chooseCount > 0)                 //如果物品已经有被选中的，则被选中的依旧不能被点击
                    continue;
                ScrollPanelItem[i].uiButton.collider.enabled = true;
                EnableBtn_OnlyColor(ScrollPanelItem[i].uiButton);
            }
        }
        #endregion
    }
    /// <summary>
    /// 取消一键回收角色卡模式
    /// </summary>
    private void OneClickBreak_Cancel(CardButton cardButton)
    {
        // Clears one cell from the break selection by setting its count to zero and recalculating,
        // which drops its entry, and then hides its decrease button.
        onPressCardBtn = cardButton;
        OnSelectCard = cardButton.ButtonCard;
        if (onPressCardBtn.chooseCount > 0)
        {
            onPressCardBtn.chooseCount = 0;
            AfterChooseCount(onPressCardBtn);
        }
        if (onPressCardBtn.chooseCount < 1)
        {
            onPressCardBtn.gameObject.GetComponent<BreakIncrease>().BreakDecrease.SetActive(false);
        }
    }
    #endregion

    ///<summary>
    ///設置左邊視窗
    ///</summary>
    private void SetCardButton(CardButton CardBtn)
    {
        // Moves the highlight to the given button and refills the left panel. On the fragment tab
        // the use button is enabled only when the owned amount meets the synthesis requirement;
        // for example, 8 owned against 10 needed keeps it disabled.
        if (OnSelectCardButton != null) OnSelectCardButton.EnableStater(false);
        OnSelectCardButton = CardBtn;
        OnSelectCard = CardBtn.ButtonCard;
        if (m_iCamp_Item == 3)
        {
            ItemSynthesis Fragment = CommonData.Instance.ItemSynthesisTable.Data[OnSelectCard.Info.ID];
            if (OnSelectCard.Amount < Fragment.FragmentAmount)
                DisableLeftCardBtn();
            else
                EnableLeftCardBtn();
        }
        else
        {
            EnableLeftCardBtn();
        }
        SetLeftViewInfo();
        OnSelectCardButton.EnableStater(true);
        OnSelectCardButton.stater.SetActive(false);
    }

    /// <summary>
    /// Same left-panel refresh as the button overload, but the grid highlight is left untouched.
    /// </summary>
    private void SetCardButton(Card CardBtn)
    {
        OnSelectCard = CardBtn;
        if (m_iCamp_Item == 3)
        {
            ItemSynthesis Fragment = CommonData.Instance.ItemSynthesisTable.Data[OnSelectCard.Info.ID];
            if (OnSelectCard.Amount < Fragment.FragmentAmount)
                DisableLeftCardBtn();
            else
                EnableLeftCardBtn();
        }
        else
        {
            EnableLeftCardBtn();
        }
        SetLeftViewInfo();
    }

    private void DisableSellCardBtn()
    {
    }

    private void EnableSellCardBtn()
    {
    }

    /// <summary>
    /// Clears the break button's handlers so it does nothing when pressed.
    /// </summary>
    private void DisableBreakCardBtn()
    {
        BreakBtn.pressed = Color.gray;
        BreakBtn.onClick.Clear();
    }

    /// <summary>
    /// Hooks BreakItem and registers the button with the tutorial system under the item page.
    /// </summary>
    private void EnableBreakCardBtn()
    {
        BreakBtn.defaultColor = Color.white;
        EventDelegate.Add(BreakBtn.onClick, BreakItem);
        MainUIGeneral.AddCourseButton(BreakBtn.gameObject, "itemPage", "BreakBtn");
    }

    private void DisableGiftMagnifierBtn()
    {
        GiftMagnifier.onClick.Clear();
    }

    /// <summary>
    /// Clears before adding, so repeated selection of gift bags leaves exactly one preview handler.
    /// </summary>
    private void EnableGiftMagnifierBtn()
    {
        GiftMagnifier.onClick.Clear();
        EventDelegate.Add(GiftMagnifier.onClick, GiftContentList);
    }

    /// <summary>
    /// 关闭物品使用按键
    /// </summary>
    private void DisableLeftCardBtn()
    {
        // Greys the use button and removes its handler. The button stays visible but does nothing.
        UseBtn.normalSprite = "kf_n1_p015_3";
        UseBtnLabel.color = Color.gray;
        UseBtnLabel.effectColor = new Color(0.15f, 0.15f, 0.15f);
        UseBtn.onClick.Clear();
    }

    /// <summary>
    /// Clears before adding, so the use button runs a single handler. On the fragment tab that is
    /// MergeFragment, otherwise UsedItem.
    /// </summary>
    private void EnableLeftCardBtn()
    {
        UseBtn.onClick.Clear();
        UseBtn.normalSprite = "kf_n1_p014";
        UseBtnLabel.color = Color.white;
        UseBtnLabel.effectColor = new Color(0.4f, 0.15f, 0);
        if (m_iCamp_Item == 3)
            EventDelegate.Add(UseBtn.onClick, MergeFragment);
        else
            EventDelegate.Add(UseBtn.onClick, UsedItem);
    }

    /// <summary>
    /// Same greying as DisableLeftCardBtn.
    /// </summary>
    private void DisableLeftCardBtn_Fragment()
    {
        UseBtn.normalSprite = "kf_n1_p015_3";
        UseBtnLabel.color = Color.gray;
        UseBtnLabel.effectColor = new Color(0.15f, 0.15f, 0.15f);
        UseBtn.onClick.Clear();
    }

    /// <summary>
    /// Unlike EnableLeftCardBtn, this variant adds a handler without clearing the existing ones
    /// first.
    /// </summary>
    private void EnableLeftCardBtn_Fragment()
    {
        UseBtn.normalSprite = "kf_n1_p014";
        UseBtnLabel.color = Color.white;
        UseBtnLabel.effectColor = new Color(0.4f, 0.15f, 0);
        if (m_iCamp_Item == 3)
            EventDelegate.Add(UseBtn.onClick, MergeFragment);
        else
            EventDelegate.Add(UseBtn.onClick, UsedItem);
    }

    /// <summary>
    /// Greys a button and clears its handlers.
    /// </summary>
    private void DisableBtn(UIButton UIBtn)
    {
        UIBtn.defaultColor = Color.gray;
        UIBtn.hover = Color.gray;
        UIBtn.pressed = Color.gray;
        UIBtn.onClick.Clear();
    }

    /// <summary>
    /// Adds a handler without clearing the existing ones. ChangViewMode clears the OK and cancel
    /// buttons before calling it.
    /// </summary>
    private void EnableBtn(UIButton UIBtn, EventDelegate.Callback ev)
    {
        UIBtn.defaultColor = Color.white;
        UIBtn.hover = Color.white;
        EventDelegate.Add(UIBtn.onClick, ev);
    }

    private void DisableBtn_AllColor(UIButton UIBtn)
    {
        UIBtn.defaultColor = Color.gray;
        UIBtn.pressed = Color.gray;
        UIBtn.hover = Color.gray;
        UIBtn.disabledColor = Color.gray;
        UIBtn.onClick.Clear();
    }

    /// <summary>
    /// Changes colours only. Callers switch the collider separately to block or allow clicks.
    /// </summary>
    private void DisableBtn_OnlyColor(UIButton UIBtn)
    {
        UIBtn.defaultColor = Color.gray;
        UIBtn.pressed = Color.gray;
        UIBtn.hover = Color.gray;
        UIBtn.disabledColor = Color.gray;
    }

    private void EnableBtn_AllColor(UIButton UIBtn, EventDelegate.Callback ev)
    {
        UIBtn.defaultColor = Color.white;
        UIBtn.hover = Color.white;
        UIBtn.pressed = Color.gray;
        UIBtn.disabledColor = Color.gray;
        EventDelegate.Add(UIBtn.onClick, ev);
    }

    private void EnableBtn_OnlyColor(UIButton UIBtn)
    {
        UIBtn.defaultColor = Color.white;
        UIBtn.hover = Color.white;
        UIBtn.pressed = Color.gray;
        UIBtn.disabledColor = Color.gray;
    }

    /// <summary>
    /// Adds amount to the return item with the same InfoID, or appends a new entry. For example,
    /// two break cards each returning 4 of one item leave a single entry of 8.
    /// </summary>
    private void BreakInitInput(int cardID, int amount)
    {
        Card card = MainUIGeneral.GenerateDefaultCard(cardID);
        if (BreakInitList.Count == 0)
        {
            BreakInitList.Add(card);
            BreakInitList[0].Amount = amount;
            return;
        }
        for (int i = 0; i < BreakInitList.Count; i++)
        {
            if (BreakInitList[i].InfoID == cardID)
            {
                BreakInitList[i].Amount += amount;
                return;
            }
        }
        BreakInitList.Add(card);
        BreakInitList[BreakInitList.Count - 1].Amount = amount;
    }

    /// <summary>
    /// Adds a small, clickable return-item button to the selection grid with its total. Clicking it
    /// opens the item detail.
    /// </summary>
    private void BreakInitObj(Card card)
    {
        CardButton cardButton = NGUITools.AddChild(SelectCardButtonList.gameObject, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
        cardButton.gameObject.transform.localScale = cardButton.gameObject.transform.localScale * 0.7f;
        UIButton btn = cardButton.gameObject.GetComponent<UIButton>();
        InputData(cardButton.gameObject, card);
        LeftInitObject.Add(cardButton);
        cardButton._cardAmount.text = card.Amount.ToString();
        cardButton._cardAmount.gameObject.SetActive(true);
        EnableBtn(btn, ShowCardDetail);
    }

    private void ListInput(List<Card> List, Card card)
    {
        if (List.Count == 0)
        {
            List.Add(card);
        }
        for (int i = 0; i < List.Count; i++)
        {
            if (List[i].InfoID == card.InfoID)
            {
                return;
            }
            List.Add(card);
        }
    }

    /// <summary>
    /// Shows the clicked button's card name and its description from the appearance table.
    /// </summary>
    private void ShowCardDetail()
    {

        Card card = UIButton.current.gameObject.GetComponent<CardButton>().ButtonCard;
        UIMessageBoxInfo Box = new UIMessageBoxInfo();
        Box.title = CommonData.Instance.TranslatedString(5110022);
        Box.infomation = card.Info.Name;//角色名字
        string info = null;
        info = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[card.InfoID].Introduction);
        UIMessageBox.ShowCardDetail(Box, PagePanel, info, card.InfoID, () => { }, () => { });
    }

    /// <summary>
    /// Back button behind the click latch. It slides every panel off screen like GotoMainPage, then
    /// OnLeave runs at 0.3 s, which cleans up and returns to the main page.
    /// </summary>
    private void BackBtnClick()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024, 0, 0));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
            TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + ((Main.Instance.GetGameeScreenSize().x / 2 - 888) - 17), Main.Instance.GetGameeScreenSize().y / 2 + (115), Main.Instance.topFrame.topObj.transform.localPosition.z));
            TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2 + (120), 0));
            TweenPosition.Begin(RightWindow, 0.2f, new Vector3(550, 0, 0));
            TweenPosition.Begin(RightViewPoint, 0.2f, new Vector3(-800, -60, -5));
            TweenPosition.Begin(BreakBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2 + 120, Main.Instance.GetGameeScreenSize().y / 2, 0));
            Invoke("OnLeave", 0.3f);
        }
    }

    /// <summary>
    /// Opens the page help panel behind the click latch and places it at z = -600 relative to the
    /// content.
    /// </summary>
    private void OnQAInfoBtn()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            GameObject QAInfo = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            QAInfo.GetComponent<PageQAInfo>().ShowInfo(507004);
            QAInfo.transform.localPosition = Vector3.back * 600;
        }
    }

    /// <summary>
    /// Press state read by Update in break mode. The fields are public, so code outside this class
    /// can set them.
    /// </summary>
    public bool BtnPressed = false;               //按下按钮标志
    public bool isIncrease = false;               //表示是按钮是+，由此判断按住之后进行增加数量操作
    float PressTime = 0f;                         //按键持续按压时间
    int chooseCount = 0;                          //选择个数
    public bool isDecrease = false;  
    float TotalPressTime = 0f; 
    /// <summary>
    /// Repeats increase or decrease while a button is held in break mode. During the first 2 s of a
    /// hold a step fires every 0.9 s, between 2 s and 6 s every 0.35 s, and after 6 s every 0.1 s.
    /// Holding 2.5 s steps at about 0.9, 1.8, 2.15 and 2.5 s. Releasing resets all timers.
    /// </summary>
    void Update()
    {
        if (IsBreakMode)
        {
            if (BtnPressed)
            {
                PressTime += Time.deltaTime;
                TotalPressTime += Time.deltaTime;
            }
            else
            {
                PressTime = 0;
                chooseCount = 0;
                TotalPressTime = 0;     //初始化按键时间
            }

            if (TotalPressTime > 6)
            {
                #region ss
                if (PressTime > 0.1f)
                {
                    if (isIncrease)
                    {
                        Increase();
                    }
                    else if (isDecrease)
                    {
                        Decrease();
                    }
                    PressTime = 0;
                } 
                #endregion
            }
            else if (TotalPressTime > 2)
            {
                #region ss
                if (PressTime > 0.35f)
                {
                    if (isIncrease)
                    {
                        Increase();
                    }
                    else if (isDecrease)
                    {
                        Decrease();
                    }
                    PressTime = 0;
                } 
                #endregion
            }
            else if (PressTime > 0.9f)   //每隔0.9秒进行依次增加
            {
                if (isIncrease)
                {
                    Increase();
                }
                else if (isDecrease)
                {
                    Decrease();
                }
                PressTime = 0;
            }
        }
    }
    /// <summary>
    /// The grid cell that Increase and Decrease act on.
    /// </summary>
    public CardButton onPressCardBtn;
    /// <summary>
    /// Raises the pressed cell's count by one, up to the card's amount, and recalculates the break
    /// preview. It also floats a "+coin" label with the per-unit value. The decrease button is
    /// shown once the count is above zero.
    /// </summary>
    private void Increase()
    {
        OnSelectCard = onPressCardBtn.ButtonCard;
        if (onPressCardBtn.chooseCount < OnSelectCard.Amount)
        {
            onPressCardBtn.chooseCount = onPressCardBtn.chooseCount + 1;
            AfterChooseCount(onPressCardBtn);
            GameObject objCoin = NGUITools.AddChild(TotalCoin, Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
            objCoin.GetComponent<JumpUpLabel>().Label.text = "+" + CommonData.Instance.ItemSellTable.Data[onPressCardBtn.ButtonCard.InfoID].Coin;
        }
        if (onPressCardBtn.chooseCount > 0)
        {
            onPressCardBtn.gameObject.GetComponent<BreakIncrease>().BreakDecrease.SetActive(true);
        }       
    }

    /// <summary>
    /// Lowers the pressed cell's count by one, down to zero, recalculates and floats a red "-coin"
    /// label. The decrease button is hidden at zero.
    /// </summary>
    private void Decrease()
    {
        OnSelectCard = onPressCardBtn.ButtonCard;
        if (onPressCardBtn.chooseCount > 0)
        {
            onPressCardBtn.chooseCount = onPressCardBtn.chooseCount - 1;
            AfterChooseCount(onPressCardBtn);
            GameObject objCoin = NGUITools.AddChild(TotalCoin, Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
            objCoin.GetComponent<JumpUpLabel>().Label.color = Color.red;
            objCoin.GetComponent<JumpUpLabel>().Label.text = "-" + CommonData.Instance.ItemSellTable.Data[onPressCardBtn.ButtonCard.InfoID].Coin;
        }
        if (onPressCardBtn.chooseCount < 1)
        {
            onPressCardBtn.gameObject.GetComponent<BreakIncrease>().BreakDecrease.SetActive(false);
        }
    }

    /// <summary>
    /// Asks the server to use the selected stamina item. GetStamina receives the outcome.
    /// </summary>
    private void OnItemStaminaClick()
    {
        int cardID = OnSelectCard.InfoID;
        MessageHandler msgH = GameApp.Instance.MsgHandler;
        msgH.GetStamina_item(cardID, GetStamina);
    }

    int beforeVIP;
    int afterVIP;
    /// <summary>
    /// Records the VIP level before the request, so GetVipExp can tell whether the item raised it.
    /// </summary>
    private void OnItemVipExpClick()
    {
        beforeVIP = GameApp.Instance.SelfData.vipLevel;
        int cardID = OnSelectCard.InfoID;
        MessageHandler msgH = GameApp.Instance.MsgHandler;
        msgH.GetVipExp_item(cardID, GetVipExp);
    }

    /// <summary>
    /// On success it refreshes the top frame and decrements the local amount. At zero the page
    /// resets and rebuilds. Otherwise the labels are updated and a tip shows the value read from
    /// Info.m_FeverSkillID.
    /// </summary>
    void GetStamina(bool ok)
    {
        if (ok)
        {
            Main.Instance.topFrame.Refresh();
            OnSelectCard.Amount--;
            if (OnSelectCard.Amount <= 0)
            {
                reset = true;
                CancelCurrentMode();
            }
            else
            {
                OnSelectCardButton._cardAmount.text = OnSelectCard.Amount.ToString();
                int RestoreStamina = OnSelectCard.Info.m_FeverSkillID;
                CardBtnLabel.text = string.Format(MainUIGeneral.FormatString(5000208), OnSelectCard.Amount.ToString());
                AllTip tip = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
                tip.ShowTip(string.Format(MainUIGeneral.FormatString(5066350), RestoreStamina.ToString()));
            }
        }
        else
        {
            Debug.Log("Error code: not OK!!!");
        }
    }

    /// <summary>
    /// Same flow as GetStamina. A higher VIP level afterwards also loads and plays the VIP-up
    /// effect.
    /// </summary>
    void GetVipExp(bool ok)
    {
        if (ok)
        {
            afterVIP = GameApp.Instance.SelfData.vipLevel;
            if (afterVIP > beforeVIP)
            {
                StartLVUpSFXLoading();
            }
            Main.Instance.topFrame.Refresh();
            OnSelectCard.Amount--;
            if (OnSelectCard.Amount <= 0)
            {
                reset = true;
                CancelCurrentMode();
            }
            else
            {
                OnSelectCardButton._cardAmount.text = OnSelectCard.Amount.ToString();
                int AddVipExp = OnSelectCard.Info.m_FeverSkillID;
                CardBtnLabel.text = string.Format(MainUIGeneral.FormatString(5000208), OnSelectCard.Amount.ToString());
                AllTip tip = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
                tip.ShowTip(string.Format(MainUIGeneral.FormatString(8000041), AddVipExp.ToString()));
            }
        }
        else
        {
            Debug.Log("Error code: not OK!!!");
        }
    }

    /// <summary>
    /// 开启vipup音效
    /// </summary>
    public void StartLVUpSFXLoading()
    {
        assetModel = new ABAssetModel();
        assetModel.GetAsset(lvUpSFX, DisplayVipUpSFX);
    }

    /// <summary>
    /// Adds the loaded effect to the content at z = -680 and schedules the same sound and finish
    /// delays as the level-up effect. It also starts the ticket bonus coroutine with the effect's
    /// stay time.
    /// </summary>
    private void DisplayVipUpSFX(object asset)
    {
        assetModel = null;
        GameObject lvUpPrefab = asset as GameObject;
        GameObject newLvUpGO = NGUITools.AddChild(content, lvUpPrefab);
        Vector3 vec = newLvUpGO.transform.localPosition;
        vec.z = -680f;
        newLvUpGO.transform.localPosition = vec;
        _vipUpSFX = newLvUpGO;
        Invoke("PlayLVUpSound", lvUpSoundDelay);
        Invoke("PlayLVUpLabelSound", lvUpLabelSoundDelay);
        Invoke("OnVipLvUpSFXFinish", lvUpStayTime);
        StartCoroutine(OnGetTicket(lvUpStayTime));
    }

    /// <summary>
    /// Adds the new VIP level's ticket bonus to the player's data at once. Only when it is positive
    /// does it wait out the effect and show a message. It then flags the top frame and syncs the
    /// marquee.
    /// </summary>
    private IEnumerator OnGetTicket(float delay)
    {
        int ticket = CommonData.Instance.VipTable[PlayerData.Instance.vipLevel].ticket;
        PlayerData.Instance.ticket += ticket;
        if (ticket > 0)
        {
            yield return new WaitForSeconds(delay);
            string msg = string.Format(MainUIGeneral.FormatString(8000030), ticket);
            UIMessageBox.Show(PagePanel, CommonData.Text(5000031), msg, CommonData.Text(5000014), () => { });
        }
        Main.Instance.topFrame.toVipPowerPage = true;
        CDaemon<SyncOnlineTimes>.Instance.syncMarqueeNow();
    }

    /// <summary>
    /// vipup音效播放完毕
    /// </summary>
    void OnVipLvUpSFXFinish()
    {
        if (_vipUpSFX != null)
        {
            Destroy(_vipUpSFX);
            _vipUpSFX = null;
        }
    }

    /// <summary>
    /// Returns the live list for the current tab, so changes to it show up in the grid logic. An
    /// unknown tab gets a new empty list.
    /// </summary>
    private List<Card> GetDataList()
    {
        if (m_iCamp_Item == 0)
        {
            return CardListShow_Consumables;
        }
        else if (m_iCamp_Item == 1)
        {
            return CardListShow_Evolution;
        }
        else if (m_iCamp_Item == 2)
        {
            return CardListShow_Soul;
        }
        else if (m_iCamp_Item == 3)
        {
            return CardListShow_Fragment;
        }
        else if (m_iCamp_Item == 4)
        {
            return CardListShow_Shield;
        }
        return new List<Card>();
    }

    private void IEChangViewMode()
    {
        StartCoroutine("ChangViewMode");
    }

    /// <summary>
    /// Reconfigures the page for the current mode. Sell copies are destroyed and the break list
    /// emptied first. Unity's Destroy finishes at the end of the frame, so the coroutine yields
    /// once before rearranging the grid.
    /// </summary>
    private IEnumerator ChangViewMode()
    {
        DestoryObj(SellList);
        BreakList.Clear();
        yield return null;
        if (IsSellMode)
        {
            ScrollPanelItem.ForEach((X) =>
            {
                X.EnableStater(false);
                if (X.IsUsing)
                {
                    X.uiButton.onClick.Clear();
                    DisableBtn(X.uiButton);
                }

            });

            BackPackInfoView.SetActive(false);
            SellBreakView.SetActive(true);
            TotalCoin.SetActive(true);
            CoinLabel.text = "0";
            UseBtnLabel.text = CommonData.Instance.TranslatedString(5040277);
            TitleLabel.text = CommonData.Instance.TranslatedString(5040271);
            WeaponSellTip.text = CommonData.Instance.TranslatedString(5040281);
            OkBtnLabel.text = CommonData.Instance.TranslatedString(5040276);
            CancelBtnLabel.text = CommonData.Instance.TranslatedString(5040277);
            UseBtn.onClick.Clear();
            BreakBtn.onClick.Clear();
            OkBtn.onClick.Clear();
            CancelBtn.onClick.Clear();
            UseBtn.gameObject.SetActive(false);
            EnableBtn(OkBtn, SellItemEnter);
            EnableBtn(CancelBtn, CancelCurrentMode);
            
            OkBtn.gameObject.SetActive(true);
            CancelBtn.gameObject.SetActive(true);
            // Sell mode disables cells whose item has no sell-table row or has sell type 2, so
            // only sellable items can be picked.
            for (int i = 0; i < ScrollPanelItem.Count; i++)
            {
                if (CommonData.Instance.ItemSellTable.Data.ContainsKey(ScrollPanelItem[i].ButtonCard.InfoID))
                {
                    if (CommonData.Instance.ItemSellTable.Data[ScrollPanelItem[i].ButtonCard.InfoID].Type == 2)
                    {
                        ScrollPanelItem[i].collider.enabled = false;
                        DisableBtn_OnlyColor(ScrollPanelItem[i].uiButton);
                    }
                }
                else
                {
                    ScrollPanelItem[i].collider.enabled = false;
                    DisableBtn_OnlyColor(ScrollPanelItem[i].uiButton);
                }
            }
            SelectCardCount.text = "0/12";
            SelectCardCount.gameObject.SetActive(false);
            WeaponSellTip.gameObject.SetActive(true);
        }
        else if (IsBreakMode)
        {
            ScrollPanelItem.ForEach((X) =>
            {
                X.EnableStater(false);
                if (X.IsUsing)
                {
                    X.uiButton.onClick.Clear();
                    DisableBtn(X.uiButton);
                }

            });

            BackPackInfoView.SetActive(false);
            SellBreakView.SetActive(true);
            TotalCoin.SetActive(true);
            CoinLabel.text = "0";
            UseBtnLabel.text = CommonData.Instance.TranslatedString(5040277);
            TitleLabel.text = CommonData.Instance.TranslatedString(5040283);
            WeaponSellTip.text = CommonData.Instance.TranslatedString(5040287);
            OkBtnLabel.text = CommonData.Instance.TranslatedString(5040276);
            CancelBtnLabel.text = CommonData.Instance.TranslatedString(5040277);
            UseBtn.onClick.Clear();
            OkBtn.onClick.Clear();
            CancelBtn.onClick.Clear();
            DisableBtn_AllColor(BreakBtn);
            UseBtn.gameObject.SetActive(false);
            EnableBtn(OkBtn, BreakItemEnter);
            MainUIGeneral.AddCourseButton(OkBtn.gameObject, "weapon", "OkBtn");
            EnableBtn(CancelBtn, CancelCurrentMode);
            MainUIGeneral.AddCourseButton(CancelBtn.gameObject, "weapon", "CancelBtn");
            EnableBtn(BreakBtn_expensive, OneClickBreakBtn_expensive);
            MainUIGeneral.AddCourseButton(BreakBtn_expensive.gameObject, "itemPage", "BreakBtn_expensive");
            OkBtn.gameObject.SetActive(true);
            CancelBtn.gameObject.SetActive(true);
            // The one-click break toggle is offered only on the consumables tab. Every cell's
            // increase helper is switched on so presses can change counts.
            if (m_iCamp_Item == 0)
            {
                BreakBtn_expensive.gameObject.SetActive(true);
            }
            else
            {
                BreakBtn_expensive.gameObject.SetActive(false);
            }
            for (int i = 0; i < ScrollPanelItem.Count; i++)
            {
                BreakIncrease breakIncrease = ScrollPanelItem[i].gameObject.GetComponent<BreakIncrease>();
                breakIncrease.enabled = true;
            }
        }
        else
        {
            // Back to normal mode: click handlers return to cells marked as in use, chosen counts
            // are zeroed and decrease buttons hidden. The previous selection highlight is
            // restored.
            ScrollPanelItem.ForEach((X) =>
            {
                if (X.IsUsing)
                    EnableBtn(X.uiButton, CardButtonClick);
                X.EnableStater(false);
                //更新BreakIncrease里的数量
                X.chooseCount = 0;
                X.gameObject.GetComponent<BreakIncrease>().BreakDecrease.SetActive(false);
            });
            if (OnSelectCardButton != null)
                OnSelectCardButton.EnableStater(true);

            // After a sell, break, merge or reward claim, the old cells are destroyed and the
            // selection dropped. The card data is reloaded and the grid rebuilt and repositioned
            // before reset is cleared.
            if (reset)
            {
                for (int i = 0; i < ObjList.Count; i++) { Destroy(ObjList[i]); }
                OnSelectCard = null;
                OnSelectCardButton = null;
                ObjList.Clear();
                GetCardData();
                SetRightView();
                _scrollPanel.ObjGride.repositionNow = true;
                _scrollPanel.ReSetScrollViewControlView();

                reset = false;
            }

            BackPackInfoView.SetActive(true);
            SellBreakView.SetActive(false);
            UseBtn.onClick.Clear();
            BreakBtn.onClick.Clear();
            OkBtn.onClick.Clear();
            CancelBtn.onClick.Clear();
            EnableBtn_OnlyColor(BreakBtn);
            UseBtn.gameObject.SetActive(true);
            OkBtn.gameObject.SetActive(false);
            CancelBtn.gameObject.SetActive(false);
            BreakBtn_expensive.gameObject.SetActive(false);
            SetLeftView();
        }
    }

    /// <summary>
    /// Builds the soul tab from the player's fragment counts. For every summonable card in the
    /// surpass table with a positive count for its FragmentID, it adds a default fragment card
    /// whose Amount is that count.
    /// </summary>
    private List<Card> GetSurpassSelectorList()
    {
        List<Card> FragmentList = new List<Card>();
        List<Card> PlayerCardAll = new List<Card>();
        PlayerCardAll.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);
        ReadOnlyCollection<int> SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;
        for (int i = 0; i < SurpassCardList.Count; i++)
        {
            Card find_card = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(item => SurpassCardList[i] == item.InfoID / 100 * 100);
            int fragment_amount = GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[i]).FragmentID];
            if(fragment_amount > 0)
            {
                find_card = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[i]).FragmentID);
                find_card.Amount = fragment_amount;
                FragmentList.Add(find_card);
            }
        }
        return FragmentList;
    }

    /// <summary>
    /// Resets the page for a tab switch. It closes the shield box unless the shield tab is active,
    /// scrolls to the top and clears the selection. An active mode is cancelled, which refreshes
    /// the left view through ChangViewMode; otherwise the left view is refreshed directly. The grid
    /// is rebuilt either way.
    /// </summary>
    private void ChangePageInit()//切换栏目事初始化
    {
        if (SelectShieldInfoBoxObj != null && m_iCamp_Item != 4)
        {
            DestroyObject(SelectShieldInfoBoxObj);
        }
        _scrollPanel.ScrollBar.GetComponent<UIScrollBar>().value = 0f;
        OnSelectCardButton = null;
        OnSelectCard = null;
        ScrollPanelItem.Clear();
        TitleLabel.text = string.Empty;
        ItemTipBoxLabel.text = string.Empty;
        if (IsSellMode)     //出售状态的情况下
        {
            CancelCurrentMode();
        }
        else if (IsBreakMode)  //回收状态的情况下
        {
            CancelCurrentMode();
        }
        else
            SetLeftView();
        SetRightView();

    }
    /// <summary>
    /// Leaves sell or break mode. It clears the selections and return previews, restores every grid
    /// cell's amount text and clickability, and runs ChangViewMode for normal mode. Without reset
    /// it replays the slide-in; with reset, SetRightView inside ChangViewMode provides it.
    /// </summary>
    private void CancelCurrentMode()
    {
        CourseManager.Instance.NextStepForSendMessage();//新手引导
        if (!reset)
        {
            RightWindow.transform.localPosition = new Vector3(550, 0, 0);
            TweenPosition.Begin(RightWindow, 0.2f, Vector3.zero);
            RightViewPoint.transform.localPosition = new Vector3(-800, -60, -5);
            TweenPosition.Begin(RightViewPoint, 0.2f, new Vector3(-200, -60, -5));
        }
        if (IsSellMode)
        {
            IsSellMode = false;
            TotalSellCoin = 0;
        }

        if (IsBreakMode)
        {
            for (int i = 0; i < LeftInitObject.Count; i++)                     //回收返回物品清除
            {
                if (LeftInitObject[i].gameObject != null)
                    DestroyImmediate(LeftInitObject[i].gameObject);
            }
            BreakInitList.Clear();
            LeftInitObject.Clear();
            BreakList.Clear();
            IsBreakMode = false;
            isBreak_expensive = false;
            BreakBtn_expensive.GetComponent<UIToggle>().value = isBreak_expensive;
            oneBreakCount = 0;
        }

        for (int i = 0; i < ScrollPanelItem.Count; i++)
        {
            if(ScrollPanelItem[i] != null)
            {
                ScrollPanelItem[i]._cardAmount.text = ScrollPanelItem[i].ButtonCard.Amount.ToString();
                ScrollPanelItem[i].uiButton.collider.enabled = true;
                EnableBtn_OnlyColor(ScrollPanelItem[i].uiButton);
            }
            
        }
        isSelectFull = false;
        IEChangViewMode();
    }

    private void CheckType()
    {
    }

    /// <summary>
    /// Clears page state before returning to the main page, since BackBtnClick does not call
    /// CleanUp itself.
    /// </summary>
    private void OnLeave()
    {
        CleanUp();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    /// <summary>
    /// Destroys each button's object and empties the list, so the caller's list can be reused.
    /// </summary>
    private void DestoryObj(List<CardButton> data)
    {
        foreach (CardButton cardButton in data)
            Destroy(cardButton.gameObject);
        data.Clear();
    }

    private void DestoryObj(IList data)
    {
        foreach (var obj in data)
            Destroy(obj as GameObject);
        data.Clear();
    }

    /// <summary>
    /// Empties the list in place. The list object itself stays with the caller for reuse.
    /// </summary>
    private void ClearList(IList Listobj)
    {
        Listobj.Clear();
        Listobj = null;
    }
}
