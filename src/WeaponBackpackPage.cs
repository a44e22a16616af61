/*
 * Drives the equipment backpack screen. It splits the card album into cards of Info.Type 0
 * (Surpass) and four gear lists, shows the current tab's list as a scrolling grid on the right,
 * and shows the selected item's details on the left. It switches between a normal view and sell,
 * break and equip modes. The mode flags, the selection fields and the lists of tiles and chosen
 * cards are shared by all handlers; ChangViewMode, started through IEChangViewMode, reads the
 * flags one frame later to rewire panels and buttons. Show builds the UI in a fixed order,
 * CancelCurrentMode returns to the normal view, and CleanUp resets all page state. Requests for
 * selling, breaking, equipping and lock toggles set a reply callback on the message listener just
 * before sending, and the sale and equip replies reload the lists and views.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 裝備背包頁面
/// </summary>
public class WeaponBackpackPage : UIPageManager.UIPage
{
    #region PagePanelObj
    /// <summary>
    /// 背包ＵＩ頁面管理
    /// </summary>
    private UIPageManager manager = null;

    /// <summary>
    /// ＵＩ子物件路徑收集器
    /// </summary>
    private WidgetsCollector widgetCollector = null;

    /// <summary>
    /// 基本面板物件
    /// </summary>
    private GameObject panel = null;

    /// <summary>
    /// 頁面內容物件
    /// </summary>
    private GameObject content = null;

    /// <summary>
    /// 標題動畫物件
    /// </summary>
    private GameObject aniTop = null;

    /// <summary>
    /// 右側視角
    /// </summary>
    private GameObject RightViewPoint = null;

    /// <summary>
    /// 左側視角
    /// </summary>
    private GameObject LeftViewPoint = null;

    /// <summary>
    /// 卡牌背包物件
    /// </summary>
    private GameObject BackPackInfoView = null;

    /// <summary>
    /// 販賣分解物件
    /// </summary>
    private GameObject SellBreakView = null;

    /// <summary>
    /// 武器按鈕建立點
    /// </summary>
    private GameObject WeaponCardBtnPoint = null;

    /// <summary>
    /// 武器按鈕建立點
    /// </summary>
    private GameObject SurpassCardBtnPoint = null;

    /// <summary>
    /// 項目物件
    /// </summary>
    private GameObject ItemView = null;

    /// <summary>
    /// 裝備物件
    /// </summary>
    private GameObject EquipView = null;

    /// <summary>
    /// 裝備卡牌
    /// </summary>
    private GameObject EquipCardEnterPage = null;

    /// <summary>
    /// Action buttons resolved by MergewidgetCollector. UseBtn is relabelled and rewired per mode:
    /// enhance in the normal view, cancel in equip mode, hidden in sell and break views. RightBtn
    /// equips or takes off gear. OkBtn and CancelBtn are shown only in the sell and break views.
    /// LockBtn flips the selected card's Valuable flag.
    /// </summary>
    private UIButton UseBtn = null;
    private UIButton LeftBtn = null;
    private UIButton MidBtn = null;
    private UIButton RightBtn = null;
    private UIButton OkBtn = null;
    private UIButton CancelBtn = null;
    private UIButton LockBtn = null;
    /// <summary>
    /// Take-off tile created under the grid's parent when equip mode starts on gear that already
    /// has an owner; CancelCurrentMode destroys it when equip mode ends.
    /// </summary>
    private UIButton ReleaseWeaponButton = null;
    private UISprite LockBtnSprite = null;
    private UIButton BreakBtn = null;
    /// <summary>
    /// 指定分解白色品牌按鈕
    /// </summary>
    private UIButton BreakBtn_white = null;
    /// <summary>
    /// 指定分解綠色品牌按鈕
    /// </summary>
    private UIButton BreakBtn_green = null;

    /// <summary>
    /// Overlays shown over the equip and enhance buttons while the player's level is below
    /// EquipOpenLevel or EquipUpLevel. The buttons underneath are only greyed, and OnRightBtnClick
    /// and IntensifyItem repeat the level check themselves.
    /// </summary>
    private GameObject NewHandLock_Equip = null;
    private GameObject NewHandLock_Enhance = null;

    private UILabel UseBtnLabel = null;
    private UILabel LeftBtnLabel = null;
    private UILabel MidBtnLabel = null;
    private UILabel RightBtnLabel = null;
    private UILabel OkBtnLabel = null;
    private UILabel CancelBtnLabel = null;
    private UILabel BreakBtnLabel = null;
    /// <summary>
    /// 白色品質英雄分解Label
    /// </summary>
    private UILabel BreakBtnLabel_white = null;
    /// <summary>
    /// 綠色品質英雄分解Label
    /// </summary>
    private UILabel BreakBtnLabel_green = null;
    /// <summary>
    /// Left-panel detail labels: ItemTipBoxLabel receives the card's introduction text, and
    /// ItemValue1Label to ItemValue4Label receive the four stat values formatted by
    /// SetColorOnValue.
    /// </summary>
    private UILabel ItemTipBoxLabel = null;
    private UILabel ItemValue1Label = null;
    private UILabel ItemValue2Label = null;
    private UILabel ItemValue3Label = null;
    private UILabel ItemValue4Label = null;
    private UILabel TitleLabel = null;
    /// <summary>
    /// Count of chosen cards against the cap of 12, written as SellList.Count followed by "/12".
    /// </summary>
    private UILabel SelectCardCount = null;
    /// <summary>
    /// Hint shown in the sell and break views while nothing is chosen; ChangViewMode replaces its
    /// text for each mode.
    /// </summary>
    private UILabel WeaponSellTip = null;
    private UILabel SurpassCardLabel = null;

    /// <summary>
    /// Right-hand window; it is placed at x = 550 and tweened to the origin whenever the grid is
    /// rebuilt or break mode starts, and tweened back out before the page is left.
    /// </summary>
    private GameObject RightWindow = null;

    /// <summary>
    /// 若無卡牌所顯示之提示Label
    /// </summary>
    private GameObject NoDataLabel = null;
    /// <summary>
    /// Parent of the floating "+n" and "-n" labels, and shown with CoinLabel in the sell and break
    /// views; CoinLabel displays TotalSellCoin.
    /// </summary>
    private GameObject TotalCoin = null;
    private UILabel CoinLabel = null;
    /// <summary>
    /// Grid in the sell and break view that holds the cloned sell tiles and the material tiles of a
    /// break; setting repositionNow makes it lay its children out again.
    /// </summary>
    private UIGrid SelectCardButtonList = null;
    /// <summary>
    /// Scroll grid for the right side; backpackinit creates one tile per card and calls back
    /// InputData(int) to fill each.
    /// </summary>
    private ScrollPanel _scrollPanel;

    /// <summary>
    /// CardButton of each tile in the right grid, appended by InputData(int) as tiles are filled.
    /// Mode code walks this list to enable, grey or mark tiles, and ChangePageInit drops the
    /// references before a rebuild.
    /// </summary>
    private List<CardButton> ScrollPanelItem = new List<CardButton>();
    /// <summary>
    /// GameObjects returned by backpackinit, at the same positions as their cards in GetDataList;
    /// InputData(int) reads tile n from here.
    /// </summary>
    private List<GameObject> ObjList = new List<GameObject>();

    /// <summary>
    /// Card album as split by GetCardData: Surpass holds cards with Info.Type 0, the other four
    /// hold gear picked by Usage / 100. GetDataList returns these same list objects, so removing
    /// from its result edits them.
    /// </summary>
    private List<Game.Card> Surpass = new List<Game.Card>();
    private List<Game.Card> Weapon = new List<Game.Card>();
    private List<Game.Card> Armor = new List<Game.Card>();
    private List<Game.Card> Accessories = new List<Game.Card>();
    private List<Game.Card> Marking = new List<Game.Card>();

    /// <summary>
    /// 販賣列表
    /// </summary>
    private List<CardButton> SellList = new List<CardButton>();
    /// <summary>
    /// 分解列表
    /// </summary>
    private List<Game.Card> BreakList = new List<Game.Card>();
    /// <summary>
    /// 分解物初始化列表
    /// </summary>
    private List<Game.Card> BreakInitList = new List<Game.Card>();
    /// <summary>
    /// 分解物件初始化列表
    /// </summary>
    private List<CardButton> LeftInitObject = new List<CardButton>();

    /// <summary>
    /// 指定英雄分解物件初始化依清單
    /// </summary>
    private Dictionary<Game.Card, List<Game.Card>> BreakInit = new Dictionary<Game.Card, List<Game.Card>>();

    /// <summary>
    /// Current tab index: 0, 1 and 2 select Weapon, Armor and Accessories in GetDataList, and 3
    /// selects Marking, where equipping is turned off. It also serves as the zero-based slot, so
    /// the slot sent to the server is m_iCamp_Weapon + 1.
    /// </summary>
    private int m_iCamp_Weapon = 0;
    /// <summary>
    /// 強化頁返回
    /// </summary>
    private bool fromIntensifyBack = false;
    /// <summary>
    /// Tab index saved by IntensifyItem so that SetaniTop can reopen the same tab when the page is
    /// built again.
    /// </summary>
    private int m_iCamp_tmp;
    /// <summary>
    /// Left-panel tiles created once per build in MergewidgetCollector: WeaponCardBtn shows the
    /// selected gear, SurpassCardBtn its owner or, in equip mode, the card chosen to receive it.
    /// </summary>
    private CardButton WeaponCardBtn = null;
    private CardButton SurpassCardBtn = null;
    /// <summary>
    /// Grid tile currently highlighted; handlers turn its stater off before pointing this at
    /// another tile.
    /// </summary>
    private CardButton OnSelectCardButton = null;

    /// <summary>
    /// Card shown on the left in the normal view. In equip mode it is the card chosen to receive
    /// OnEquipmentCard, and null there means the gear is to be taken off.
    /// </summary>
    private Game.Card OnSelectCard = null;
    /// <summary>
    /// Gear being assigned while IsEquipmentMode is true, moved here from OnSelectCard when equip
    /// mode starts.
    /// </summary>
    private Game.Card OnEquipmentCard = null;

    /// <summary>
    /// Mode flags. ChangViewMode tests them in the order sell, break, equip and falls back to the
    /// normal view; CancelCurrentMode clears whichever of them is set.
    /// </summary>
    private bool IsSellMode = false;
    private bool IsEquipmentMode = false;
    private bool IsBreakMode = false;
    /// <summary>
    /// Coin total for the current sell or break selection. Break handlers rebuild it from zero over
    /// BreakList on every change, and CancelCurrentMode zeroes it on leaving sell mode.
    /// </summary>
    private int TotalSellCoin = 0;
    public bool BtnPressed = false;
    public bool isIncrease = false;
    public bool isDecrease = false;
    private float PressTime = 0;
    private int OnChooseCount;
    public CardButton onPressCardBtn;

    /// <summary>
    /// 英雄鎖住卡牌列表
    /// </summary>
    private List<string> OnLockCardList = new List<string>();
    /// <summary>
    /// 英雄鎖住卡牌數值
    /// </summary>
    private List<bool> OnLockCardValue = new List<bool>();

    /// <summary>
    /// Set after a sale or break reply and on leaving equip mode; the normal branch of
    /// ChangViewMode then destroys the grid, reloads the card data, rebuilds both views and clears
    /// the flag.
    /// </summary>
    private bool reset = false;
    /// <summary>
    /// 是否已滿12個可分解裝備
    /// </summary>
    private bool isSelectFull = false;
    /// <summary>
    /// 是否白色品質英雄分解
    /// </summary>
    private bool isBreak_white = false;
    /// <summary>
    /// 是否綠色品質英雄分解
    /// </summary>
    private bool isBreak_green = false;
    private UIMessageBox MsgBox = null;
    /// <summary>
    /// Owner of the gear, stored before an unequip request so OnEquipCard can name it in the tip
    /// after OnSelectCard has been cleared; OnEquipCard resets it.
    /// </summary>
    private Game.Card OldOwner = null;
    /// <summary>
    /// 每次有幾個一鍵分解物件
    /// </summary>
    private int oneBreakCount = 0;


    #endregion

    /// <summary>
    /// 頁面名稱
    /// </summary>
    public override string Name
    {
        get
        {
            return "WeaponBackpackPage";
        }
    }

    /// <summary>
    /// 隱藏打開的頁面
    /// </summary>
    public override void Hide()
    {
        // Clears the long-press flag that InputData raises while filling tiles, then destroys the
        // panel at once so the next Show builds a fresh page through its else branch.
        Main.Instance.isLongPress = false;
        UnityEngine.Object.DestroyImmediate(panel);
        panel = null;
        CleanUp();
    }

    /// <summary>
    /// 頁面的Panel元件
    /// </summary>
    public override UIPanel PagePanel
    {
        get
        {
            // Valid only while a panel exists, that is between Show and Hide; after Hide or
            // IntensifyItem panel is null.
            return panel.GetComponent<UIPanel>();
        }
    }

    /// <summary>
    /// 初始化背包
    /// </summary>
    /// <param name="manager">背包ＵＩ頁面管理</param>
    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    /// <summary>
    /// 開啟一個頁面
    /// </summary>
    /// <param name="p">目前是哪個頁面</param>
    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.topFrame.PushTopObj();
        // A panel kept from an earlier Show is only reactivated; its card data and grid are not
        // reloaded here.
        if (panel != null)
        {
            panel.SetActive(true);
        }
        else
        {
            // First show: builds the page under the caller's panel, with its own UIPanel at depth
            // 15, and gives the content panel the same depth.
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "WeaponBackpackPagePanel";
            panel.AddComponent<UIPanel>();
            PagePanel.depth = 15;
            IsSellMode = false;
            // Loads the backpack prefab under the panel and adds a BlurObj on an empty child of
            // it.
            content = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/BackpackContents_v2") as GameObject);
            NGUITools.AddChild(content).AddComponent<BlurObj>();
            content.AddComponent<UIPanel>().depth = PagePanel.depth;
            // The calls below run in a fixed order: widgets are resolved before anything touches
            // them, GetCardData fills the lists that GetDataList returns, and SetaniTop sets
            // m_iCamp_Weapon, which both views read through GetDataList.
            widgetCollector = content.GetComponent<WidgetsCollector>();
            MergewidgetCollector();
            GetCardData();
            SetaniTop();
            SetRightView();
            SetLeftView();
        }
    }

    /// <summary>
    /// 偽隱藏
    /// </summary>
    private void FakeHiding()
    {
        // Hides the content without destroying it and drops the selection, so UnFakeHiding starts
        // again from the first card of the current list.
        OnSelectCard = null;
        OnSelectCardButton = null;
        content.SetActive(false);
    }

    /// <summary>
    /// 取消偽隱藏
    /// </summary>
    private void UnFakeHiding()
    {
        content.SetActive(true);
        // Reloads the album before rebuilding so both views reflect the cards as they are now.
        GetCardData();
        SetRightView();
        SetLeftView();
    }

    /// <summary>
    /// 資源清除
    /// </summary>
    private void CleanUp()
    {
        // Resets selection and mode state, sends pending lock changes and empties the tracking
        // lists; it is reached from Hide, IntensifyItem, GotoMainPage and OnLeave.
        OnSelectCard = null;
        OnSelectCardButton = null;
        fromIntensifyBack = false;
        // Lock toggles are collected locally and sent in one batch when the page is cleaned up.
        // The message keeps the batch it was sent with and the page starts a new one, so a second
        // clean-up before the reply (leaving runs CleanUp, then Hide runs it again) sends nothing.
        if (OnLockCardList.Count > 0)
        {
            Game.GameApp.Instance.MsgHandler.Listener.OnLockCard = OnLockCard;
            Game.GameApp.Instance.MsgHandler.LockCard(OnLockCardList, OnLockCardValue);
            OnLockCardList = new List<string>();
            OnLockCardValue = new List<bool>();
        }
        IsEquipmentMode = false;
        IsSellMode = false;
        //增加新模式
        IsBreakMode = false;
        isBreak_white = false;
        isBreak_green = false;
        oneBreakCount = 0;
        // ClearList empties these lists in place; the category lists are filled again by the next
        // GetCardData.
        ClearList(BreakInitList);
        ClearList(LeftInitObject);
        ClearList(BreakList);

        ClearList(Weapon);
        ClearList(Armor);
        ClearList(Accessories);
        ClearList(Marking);
        // ScrollPanelItem is emptied without destroying anything; ObjList, which holds the same
        // tiles as GameObjects, is destroyed on the next line.
        ClearList(ScrollPanelItem);
        DestoryObj(ObjList);
        DestoryObj(SellList);
        DestoryObj(BreakList);
    }

    /// <summary>
    /// 取得卡片資料並作分類
    /// </summary>
    private void GetCardData()
    {
        // Splits the album into Surpass (Info.Type 0) and four gear lists by the part of
        // Info.Usage above the last two digits: Usage 900123 gives FloorToInt(9001.23) = 9001,
        // which matches WeaponList, so the card goes to Weapon. Gear whose value matches none of
        // the four lists is left out, and null entries are skipped.
        List<Game.Card> cardab = MainUIGeneral.GetCardAlbumList();
        List<int> WeaponList = new List<int>() { 9001 };
        List<int> ArmorList = new List<int>() { 9002 };
        List<int> Accessoriess = new List<int>() { 9003 };
        List<int> Markings = new List<int>() { 9004 };
        // The lists are emptied in place before refilling, so repeated calls do not duplicate
        // cards.
        ClearList(Surpass);
        ClearList(Weapon);
        ClearList(Armor);
        ClearList(Accessories);
        ClearList(Marking);

        foreach (Game.Card card in cardab)
        {
            if (card == null) continue;
            if (card.Info.Type == 0)
            {
                Surpass.Add(card);
            }
            else
            {
                if (WeaponList.Contains(Mathf.FloorToInt(card.Info.Usage / 100f)))
                {
                    Weapon.Add(card);
                }
                else if (ArmorList.Contains(Mathf.FloorToInt(card.Info.Usage / 100f)))
                {
                    Armor.Add(card);
                }
                else if (Accessoriess.Contains(Mathf.FloorToInt(card.Info.Usage / 100f)))
                {
                    Accessories.Add(card);
                }
                else if (Markings.Contains(Mathf.FloorToInt(card.Info.Usage / 100f)))
                {
                    Marking.Add(card);
                }
            }
        }
        // Each gear list is replaced by the result of SortCards with SortType.Camp, which sets the
        // grid order; Surpass keeps album order.
        Weapon = CardSorting.SortCards(Weapon, SortType.Camp);
        Armor = CardSorting.SortCards(Armor, SortType.Camp);
        Accessories = CardSorting.SortCards(Accessories, SortType.Camp);
        Marking = CardSorting.SortCards(Marking, SortType.Camp);
    }

    /// <summary>
    /// 匯整widgetcollector
    /// </summary>
    private void MergewidgetCollector()
    {
        // Each index into collects is tied to the order of objects in the prefab's
        // WidgetsCollector; changing that order breaks the matching field. Without a collector
        // each ternary yields null.
        RightViewPoint = widgetCollector ? (widgetCollector.collects[0] as GameObject) : null;
        LeftViewPoint = widgetCollector ? (widgetCollector.collects[1] as GameObject) : null;
        _scrollPanel = widgetCollector ? (widgetCollector.collects[18] as GameObject).GetComponent<ScrollPanel>() : null;
        WeaponCardBtnPoint = widgetCollector ? (widgetCollector.collects[19] as GameObject) : null;
        SurpassCardBtnPoint = widgetCollector ? (widgetCollector.collects[20] as GameObject) : null;

        ItemValue1Label = widgetCollector ? (widgetCollector.collects[21] as GameObject).GetComponent<UILabel>() : null;
        ItemValue2Label = widgetCollector ? (widgetCollector.collects[22] as GameObject).GetComponent<UILabel>() : null;
        ItemValue3Label = widgetCollector ? (widgetCollector.collects[23] as GameObject).GetComponent<UILabel>() : null;
        ItemValue4Label = widgetCollector ? (widgetCollector.collects[24] as GameObject).GetComponent<UILabel>() : null;

        ItemTipBoxLabel = widgetCollector ? (widgetCollector.collects[25] as GameObject).GetComponent<UILabel>() : null;
        SurpassCardLabel = widgetCollector ? (widgetCollector.collects[40] as GameObject).GetComponent<UILabel>() : null;

        UseBtn = widgetCollector ? (widgetCollector.collects[3] as GameObject).GetComponent<UIButton>() : null;
        LeftBtn = widgetCollector ? (widgetCollector.collects[4] as GameObject).GetComponent<UIButton>() : null;
        MidBtn = widgetCollector ? (widgetCollector.collects[5] as GameObject).GetComponent<UIButton>() : null;
        RightBtn = widgetCollector ? (widgetCollector.collects[6] as GameObject).GetComponent<UIButton>() : null;
        OkBtn = widgetCollector ? (widgetCollector.collects[7] as GameObject).GetComponent<UIButton>() : null;
        CancelBtn = widgetCollector ? (widgetCollector.collects[8] as GameObject).GetComponent<UIButton>() : null;
        //新增分解按鈕
        BreakBtn = widgetCollector ? (widgetCollector.collects[37] as GameObject).GetComponent<UIButton>() : null;
        //新增白色分解按鈕
        BreakBtn_white = widgetCollector ? (widgetCollector.collects[44] as GameObject).GetComponent<UIButton>() : null;
        //新增綠色分解按鈕
        BreakBtn_green = widgetCollector ? (widgetCollector.collects[45] as GameObject).GetComponent<UIButton>() : null;

        UseBtnLabel = widgetCollector ? (widgetCollector.collects[9] as GameObject).GetComponent<UILabel>() : null;
        LeftBtnLabel = widgetCollector ? (widgetCollector.collects[10] as GameObject).GetComponent<UILabel>() : null;
        MidBtnLabel = widgetCollector ? (widgetCollector.collects[11] as GameObject).GetComponent<UILabel>() : null;
        RightBtnLabel = widgetCollector ? (widgetCollector.collects[12] as GameObject).GetComponent<UILabel>() : null;
        OkBtnLabel = widgetCollector ? (widgetCollector.collects[13] as GameObject).GetComponent<UILabel>() : null;
        CancelBtnLabel = widgetCollector ? (widgetCollector.collects[14] as GameObject).GetComponent<UILabel>() : null;
        TitleLabel = widgetCollector ? (widgetCollector.collects[17] as GameObject).GetComponent<UILabel>() : null;

        //新增白色品牌分解按鈕Label
        BreakBtnLabel_white = widgetCollector ? (widgetCollector.collects[47] as GameObject).GetComponent<UILabel>() : null;
        //新增綠色品牌分解按鈕Label
        BreakBtnLabel_green = widgetCollector ? (widgetCollector.collects[48] as GameObject).GetComponent<UILabel>() : null;
        //新增分類按鈕
        BreakBtnLabel = widgetCollector ? (widgetCollector.collects[50] as GameObject).GetComponent<UILabel>() : null;
        BackPackInfoView = widgetCollector ? (widgetCollector.collects[26] as GameObject) : null;
        SellBreakView = widgetCollector ? (widgetCollector.collects[27] as GameObject) : null;
        SelectCardButtonList = widgetCollector ? (widgetCollector.collects[28] as GameObject).GetComponent<UIGrid>() : null;
        SelectCardCount = widgetCollector ? (widgetCollector.collects[29] as GameObject).GetComponent<UILabel>() : null;
        WeaponSellTip = widgetCollector ? (widgetCollector.collects[30] as GameObject).GetComponent<UILabel>() : null;
        TotalCoin = widgetCollector ? (widgetCollector.collects[31] as GameObject) : null;
        CoinLabel = widgetCollector ? (widgetCollector.collects[32] as GameObject).GetComponent<UILabel>() : null;
        ItemView = widgetCollector ? (widgetCollector.collects[33] as GameObject) : null;
        EquipView = widgetCollector ? (widgetCollector.collects[34] as GameObject) : null;
        LockBtn = widgetCollector ? (widgetCollector.collects[35] as GameObject).GetComponent<UIButton>() : null;
        LockBtnSprite = widgetCollector ? (widgetCollector.collects[36] as GameObject).GetComponent<UISprite>() : null;
        NewHandLock_Enhance = widgetCollector ? (widgetCollector.collects[38] as GameObject) : null;
        NewHandLock_Equip = widgetCollector ? (widgetCollector.collects[42] as GameObject) : null;
        RightWindow = widgetCollector ? (widgetCollector.collects[41] as GameObject) : null;
        NoDataLabel = widgetCollector ? (widgetCollector.collects[43] as GameObject) : null;

        // The two left-panel tiles come from the same card-button prefab and are filled later by
        // InputData.
        WeaponCardBtn = NGUITools.AddChild(WeaponCardBtnPoint, Resources.Load("UILocal/Prefabs/BackPackCardButton") as GameObject).GetComponent<CardButton>();
        SurpassCardBtn = NGUITools.AddChild(SurpassCardBtnPoint, Resources.Load("UILocal/Prefabs/BackPackCardButton") as GameObject).GetComponent<CardButton>();
    }

    /// <summary>
    /// 初始化標題欄
    /// </summary>
    private void SetaniTop()
    {
        // A build after IntensifyItem restores the saved tab once and clears the flag; any other
        // build starts on tab 0.
        if (fromIntensifyBack == true)  // 如果從強化頁面返回
        {
            fromIntensifyBack = false;
            m_iCamp_Weapon = m_iCamp_tmp;
        }
        else  // 如果不是從強化頁面返回
        {
            m_iCamp_Weapon = 0;
        }


        UIGeneralTopTitle Titleobj = null;
        // Three tabs with the callbacks ShowPage1 to ShowPage3. m_iCamp_Weapon is passed as the
        // starting tab, so it must be set above first; BackBtnClick and GotoMainPage are handed to
        // the title bar as its two navigation callbacks.
        string[] Btn_Titles = { CommonData.Instance.TranslatedString(5040211), CommonData.Instance.TranslatedString(5040212), CommonData.Instance.TranslatedString(5040213) };
        string[] Btn_Names = { "Weapon", "Armor", "Accessories" };
        List<EventDelegate.Callback> TitleCallbacks = new List<EventDelegate.Callback>() { ShowPage1, ShowPage2, ShowPage3 };
        Titleobj = UIGeneralTopTitle.ShowTop(content, CommonData.Instance.TranslatedString(5040201), BackBtnClick, GotoMainPage,
                Btn_Titles, Btn_Names, TitleCallbacks, 3, m_iCamp_Weapon, false);
        // Kept in aniTop so the leave tweens can reach the title's buttons.
        Titleobj.name = "Ani_Top";
        aniTop = Titleobj.gameObject;
    }

    /// <summary>
    /// 按下返回時所觸發事件
    /// </summary>
    private void GotoMainPage()
    {
        // Cleans up at once, slides the title buttons, top bar, right window, grid and break
        // button off screen over 0.2 s, and switches page after 0.22 s so the tweens have
        // finished.
        CleanUp();
        CourseManager.Instance.NextStepForSendMessage();
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024, 0f, 0f));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
        // Top bar x is half the screen width minus 888, minus 17: on a 1280-wide screen that is
        // 640 - 888 - 17 = -265; y is half the height plus 115.
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0f + ((Main.Instance.GetGameeScreenSize().x / 2) - 888) - 17f, Main.Instance.GetGameeScreenSize().y / 2 + 115f, Main.Instance.topFrame.topObj.transform.localPosition.z));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0f, Main.Instance.GetGameeScreenSize().y / 2 + 120f, 0f));
        TweenPosition.Begin(RightWindow, 0.2f, new Vector3(550, 0f, 0));
        TweenPosition.Begin(RightViewPoint, 0.2f, new Vector3(-800, -60, -5));
        TweenPosition.Begin(BreakBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2 + 120, Main.Instance.GetGameeScreenSize().y / 2, 0f));
        // Invoke looks the method up by name, so the string must match LeaveToMainPage.
        Invoke("LeaveToMainPage", 0.22f);
    }

    /// <summary>
    /// 返回主畫面
    /// </summary>
    private void LeaveToMainPage()
    {
        // Pops the manager's stack down to index 0 and pushes MainPage.
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    /// <summary>
    /// 列表選擇時要顯示之訊息
    /// </summary>
    private void SetLeftViewInfo()
    {
        // Requires OnSelectCard. An OwnerID that is neither empty nor "0" means the gear is
        // equipped; its owner is looked up among the Surpass cards and shown in SurpassCardBtn. If
        // the owner is not found, SurpassCardBtn keeps whatever it showed before.
        if (OnSelectCard.OwnerID != string.Empty && OnSelectCard.OwnerID != "0")
        {
            Game.Card card = Surpass.Find(x => x.ID == OnSelectCard.OwnerID);
            if (card != null) InputData(SurpassCardBtn.gameObject, card);
        }
        else
        {
            SurpassCardBtn.gameObject.SetActive(false);
        }
        // isbtn defaults to false, so this tile shows no in-use mark and gets no click handler.
        InputData(WeaponCardBtn.gameObject, OnSelectCard);

        // Outside equip mode the level gates apply: below EquipOpenLevel the equip lock shows and
        // RightBtn is greyed, below EquipUpLevel the enhance lock shows and UseBtn is greyed. Only
        // colours change; the click handlers stay and check the level again.
        if (!IsEquipmentMode)
        {
            if (CommonData.Instance.GameSettings.EquipOpenLevel > Game.GameApp.Instance.SelfData.Level)
            {
                NewHandLock_Equip.SetActive(true);
                DisableBtn_OnlyColor(RightBtn);
            }
            else
            {
                NewHandLock_Equip.SetActive(false);
            }
            if (CommonData.Instance.GameSettings.EquipUpLevel > Game.GameApp.Instance.SelfData.Level)
            {
                NewHandLock_Enhance.SetActive(true);
                DisableBtn_OnlyColor(UseBtn);
            }
            else
            {
                NewHandLock_Enhance.SetActive(false);
            }
        }

        // Introduction text comes from CardAppearanceTable keyed by Info.ID and is passed through
        // TranslatedString.
        ItemTipBoxLabel.text = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[OnSelectCard.Info.ID].Introduction);
        TitleLabel.text = OnSelectCard.Info.Name;
        // Each shown stat is the base value plus the enchant value at a fixed index: 0 to
        // HealthPoint, 1 to SKillPoint, 2 to AttackValue, 3 to IntPoint. With HealthPoint 0 and
        // enchant 12, the first label reads +12 through SetColorOnValue.
        int Hp = OnSelectCard.HealthPoint + OnSelectCard.EquipEnchantValue[0];
        int Sp = OnSelectCard.SKillPoint + OnSelectCard.EquipEnchantValue[1];
        int Ap = OnSelectCard.AttackValue + OnSelectCard.EquipEnchantValue[2];
        int Ip = OnSelectCard.IntPoint + OnSelectCard.EquipEnchantValue[3];
        ItemValue1Label.text = SetColorOnValue(Hp);
        ItemValue2Label.text = SetColorOnValue(Sp);
        ItemValue3Label.text = SetColorOnValue(Ap);
        ItemValue4Label.text = SetColorOnValue(Ip);
        OnLockState(OnSelectCard);
    }

    private void SetLeftViewSurpassInfo(Game.Card TargetCard)
    {
        InputData(SurpassCardBtn.gameObject, TargetCard);
    }

    #region 設置左視角
    /// <summary>
    /// 左視角設定
    /// </summary>
    private void SetLeftView()
    {
        // With an empty list the no-data text is shown, the left view is hidden and the method
        // returns before any button is touched.
        if (GetDataList().Count <= 0)
        {
            NoDataLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5040279);/*"沒有可以顯示的裝備。"*/;
            LeftViewPoint.SetActive(false);
            return;
        }
        NoDataLabel.GetComponent<UILabel>().text = string.Empty;
        // Puts the left side back into the info layout that the sell and break views replace.
        ItemView.SetActive(false);
        LeftViewPoint.SetActive(true);
        SellBreakView.SetActive(false);
        BackPackInfoView.SetActive(true);
        UseBtn.gameObject.SetActive(true);
        LockBtn.gameObject.SetActive(true);
        // Keeps the current selection when there is one, otherwise selects the first card;
        // SetCardButton(Card) sets OnSelectCard before the OwnerID checks below read it.
        if (OnSelectCard != null)
        {
            SetCardButton(OnSelectCard);
        }
        else
        {
            SetCardButton(GetDataList()[0]);
        }
        //倉庫頁面 為OnSelectCard數值

        UseBtnLabel.text = CommonData.Instance.TranslatedString(5040241);/*"強化"*/
        // Gear tabs show the equip button, move UseBtn into LeftBtn's place, wire RightBtn to
        // OnRightBtnClick and label it take off or equip by whether the gear has an owner.
        if (m_iCamp_Weapon != 3)/*如果不是寶物*/
        {
            RightBtn.gameObject.SetActive(true);
            UseBtn.gameObject.transform.localPosition = LeftBtn.gameObject.transform.localPosition;
            EnableBtn(RightBtn, OnRightBtnClick);
            RightBtnLabel.color = RightBtn.defaultColor;
            if (OnSelectCard.OwnerID != string.Empty && OnSelectCard.OwnerID != "0")
            {
                RightBtnLabel.text = CommonData.Instance.TranslatedString(5130002);/*"卸下"*/
            }
            else
            {
                RightBtnLabel.text = CommonData.Instance.TranslatedString(5130001);/*"裝備"*/
            }

        }
        else if (m_iCamp_Weapon == 3)/*如果是寶物 則取消按鈕功能 不顯示外加功能*/
        {
            // Tab 3 greys RightBtn and removes its click handlers.
            DisableBtn(RightBtn);
            RightBtnLabel.color = RightBtn.defaultColor;
        }

        WeaponSellTip.text = CommonData.Instance.TranslatedString(5040281);//"當前沒有選擇可賣去的裝備。"
        // UseBtn gets IntensifyItem here; ChangViewMode clears UseBtn's clicks before the modes
        // that reuse it.
        EnableLeftCardBtn();
        // The lock and break buttons are wired on each call and passed to
        // MainUIGeneral.AddCourseButton under fixed keys.
        EventDelegate.Add(LockBtn.onClick, LockEquip);
        MainUIGeneral.AddCourseButton(LockBtn.gameObject, "weaponPage", "LockBtn");
        //增加分解按鈕連結決定
        EventDelegate.Add(BreakBtn.onClick, BreakItem);
        MainUIGeneral.AddCourseButton(BreakBtn.gameObject, "weaponPage", "BreakBtn");//"分解"
        BreakBtnLabel.text = CommonData.Instance.TranslatedString(5040283);
        BreakBtnLabel_white.text = CommonData.Instance.TranslatedString(5040247);//"分解"
        BreakBtnLabel_green.text = CommonData.Instance.TranslatedString(5040248);//"分解"
        OnLockState(OnSelectCard);

        // The same level gates as in SetLeftViewInfo are applied again after RightBtn was
        // re-enabled above, so the grey colour set here is the one that stays.
        if (!IsEquipmentMode)
        {
            if (CommonData.Instance.GameSettings.EquipOpenLevel > Game.GameApp.Instance.SelfData.Level)
            {
                NewHandLock_Equip.SetActive(true);
                DisableBtn_OnlyColor(RightBtn);
            }
            else
            {
                NewHandLock_Equip.SetActive(false);
            }
            if (CommonData.Instance.GameSettings.EquipUpLevel > Game.GameApp.Instance.SelfData.Level)
            {
                NewHandLock_Enhance.SetActive(true);
                DisableBtn_OnlyColor(UseBtn);
            }
            else
            {
                NewHandLock_Enhance.SetActive(false);
            }
        }
    }

    #endregion

    #region 設置右視角
    /// <summary>
    /// 右視角設定
    /// </summary>
    private void SetRightView()
    {
        // The button references are dropped and the old tiles destroyed (and their card swap
        // stopped) before backpackinit builds the new ones, as the item backpack does.
        if (ScrollPanelItem.Count > 0)
        {
            ScrollPanelItem.Clear();
        }
        _scrollPanel.Clear();
        GameObject CardPrefab = Resources.Load("UILocal/Prefabs/BackPackCardButton") as GameObject;
        // backpackinit creates one tile per card of the current list and calls InputData(int) for
        // each; ObjList receives the tiles in list order.
        ObjList = _scrollPanel.backpackinit(GetDataList().Count, CardPrefab, UIScrollView.Movement.Vertical, UIWidget.Pivot.Top, true, InputData);
        // The grid offset is set one frame later and the slide-in starts after two frames.
        CDaemon.CallAfterFrames(1, SetRightItemPosition);
        CDaemon.CallAfterFrames(2, () =>
        {
            // Each panel jumps to an off-screen start (right window at x 550, grid at x -800,
            // break button 120 past the right half-width) and tweens over 0.2 s to its resting
            // place.
            RightWindow.transform.localPosition = new Vector3(550, 0, 0);
            TweenPosition.Begin(RightWindow, 0.2f, Vector3.zero);
            RightViewPoint.transform.localPosition = new Vector3(-800, -60, -5);
            TweenPosition.Begin(RightViewPoint, 0.2f, new Vector3(-200, -60, -5));
            BreakBtn.gameObject.transform.localPosition = new Vector3(Main.Instance.GetGameeScreenSize().x / 2 + 120, Main.Instance.GetGameeScreenSize().y / 2, 0f);
            TweenPosition.Begin(BreakBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, Main.Instance.GetGameeScreenSize().y / 2, 0f));
        });
        // The break button ignores touches for 15 frames; at 60 frames per second that roughly
        // covers the slide-in, which starts after 2 frames and lasts 0.2 s, about 14 frames in
        // all.
        BreakBtn.collider.enabled = false;
        CDaemon.CallAfterFrames(15, () =>
        {
            BreakBtn.collider.enabled = true;
        });
    }

    /// <summary>
    /// Moves the grid parent to (-200, 180) and sets the clip offset to (200, -180), the negation
    /// of that move, so the clip region lines up with the moved content.
    /// </summary>
    private void SetRightItemPosition()
    {
        _scrollPanel.ObjParent.transform.localPosition = new Vector3(-200, 180, -5);
        _scrollPanel.Panel.clipOffset = new Vector2(200, -180);
    }

    /// <summary>
    /// 輸入指定資料
    /// </summary>
    /// <param name="item"></param>
    /// <param name="Data"></param>
    private void InputData(GameObject item, Game.Card Data, bool isbtn = false)
    {
        // Fills one tile from Data. isbtn marks grid tiles: only then is equipped gear shown as in
        // use and CardButtonClick added; left-panel and material tiles pass false.
        if (!item.activeSelf) item.SetActive(true);
        CardButton a = item.GetComponent<CardButton>();
        CardButton.Property b = new CardButton.Property();
        // isLongPress is raised whenever a tile is filled; Hide clears it.
        Main.Instance.isLongPress = true;
        b.card = Data;
        if (Data.OwnerID == string.Empty || Data.OwnerID == "0")
        {
            b.isUsing = false;
        }
        else
        {
            if (isbtn)
            {
                b.isUsing = true;
            }
            else
            {
                b.isUsing = false;
            }
        }
        b.isLockShow = false;
        b.isAmountShow = false;
        b.enableState = CardEnable.Normal;
        b.sortType = SortType.Camp;
        a.ShowCardButton(b);
        a.EnableSurpassPoint(false);
        a.starIcon.SetActive(false);
        // When the card is the current selection, the tile is highlighted and becomes
        // OnSelectCardButton.
        if (isbtn)
        {
            if (OnSelectCard != null && OnSelectCard == Data)
            {
                a.EnableStater(true);
                OnSelectCardButton = a;
            }
            EventDelegate.Add(a.uiButton.onClick, CardButtonClick);
        }
    }

    private void InputData(int index)
    {
        // Callback from backpackinit for one tile. The tile is scaled to 0.8 and added to
        // ScrollPanelItem before the bounds check, so a tile past the end of GetDataList is
        // tracked but left unfilled.
        CardButton a_instence = ObjList[index].GetComponent<CardButton>();
        ObjList[index].gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        ScrollPanelItem.Add(a_instence);
        CardButton.Property b = new CardButton.Property();
        Main.Instance.isLongPress = true;
        if (index + 1 > GetDataList().Count) return;
        //如果index > 卡組數目  直接回傳不做動作
        b.card = GetDataList()[index];
        b.enableState = CardEnable.Normal;
        //跟倉庫按鈕不同的地方 當前非空按鈕為已使用中
        if (b.card.OwnerID == string.Empty || b.card.OwnerID == "0")
        {
            b.isUsing = false;
        }
        else
        {
            b.isUsing = true;
        }
        b.sortType = SortType.Camp;
        b.isLockShow = false;
        b.isAmountShow = false;
        a_instence.ShowCardButton(b);
        a_instence.EnableSurpassPoint(false);
        a_instence.EnableStater(false);
        // The remove button on BreakIncrease starts hidden; the break handlers show it once the
        // card is chosen.
        a_instence.gameObject.GetComponent<BreakIncrease>().BreakDecrease.SetActive(false);
        a_instence.starIcon.SetActive(false);
        EventDelegate.Add(a_instence.uiButton.onClick, CardButtonClick);
        // Compares references, so a tile is highlighted only if it holds the very Card object in
        // OnSelectCard.
        if (OnSelectCard != null && OnSelectCard == GetDataList()[index])
        {
            a_instence.EnableStater(true);
            OnSelectCardButton = a_instence;
        }
    }
    #endregion

    #region 按鈕事件
    /// <summary>
    /// 前往武器裝備頁
    /// </summary>
    private void ShowPage1()
    {
        // Tab handlers log the press, move the title's highlight, set the tab index and rebuild
        // through ChangePageInit, which also ends any open mode.
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.EquipmentPage, UIButtonRecordTable.buttonName.enterWeaponPage, false);
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(0);
        m_iCamp_Weapon = 0;
        ChangePageInit();
    }

    /// <summary>
    /// 前往護具裝備頁
    /// </summary>
    private void ShowPage2()
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.EquipmentPage, UIButtonRecordTable.buttonName.enterArmorPage, false);
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(1);
        m_iCamp_Weapon = 1;
        ChangePageInit();
    }

    /// <summary>
    /// 前往飾品裝備頁
    /// </summary>
    private void ShowPage3()
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.EquipmentPage, UIButtonRecordTable.buttonName.enterAccessoriesPage, false);
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(2);
        m_iCamp_Weapon = 2;
        ChangePageInit();
    }

    /// <summary>
    /// 前往寶洞裝備頁
    /// </summary>
    private void ShowPage4()
    {
        // Selects index 3, the Marking list, where RightBtn is disabled and IntensifyItem opens
        // TreasurePage.
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.EquipmentPage, UIButtonRecordTable.buttonName.enterMarkingPage, false);
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(3);
        m_iCamp_Weapon = 3;
        ChangePageInit();
    }

    /// <summary>
    /// 強化道具
    /// </summary>
    private void IntensifyItem()
    {
        // IsClickBtn is a shared debounce flag: this handler sets it and calls BtnClickCD, and
        // every handler here that checks it does nothing while it is true.
        if (false == Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            // Below EquipUpLevel only a message with the required level is shown.
            if (CommonData.Instance.GameSettings.EquipUpLevel > Game.GameApp.Instance.SelfData.Level)
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = string.Format(MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5063124)), CommonData.Instance.GameSettings.EquipUpLevel);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, PagePanel, new System.Action[] { null });
                return;
            }
            CourseManager.Instance.NextStepForSendMessage();
            // Tab 3 opens TreasurePage with the selected card's ID; the other tabs open
            // StrengthenPage with the Card itself.
            if (m_iCamp_Weapon == 3)
            {
                UIPageManager.UIPage page = Main.Instance.PageManager.PushPage("TreasurePage");
                page.GetComponent<TreasurePage>().selectCardID = OnSelectCard.ID;
            }
            else
            {
                UIPageManager.UIPage page = Main.Instance.PageManager.PushPage("StrengthenPage");
                page.GetComponent<StrengthenPage>().DataCard = OnSelectCard;
            }
            // CleanUp clears fromIntensifyBack, so the tab is saved and the flag set only after
            // it. panel is set to null so the next Show builds a new page, in which SetaniTop
            // reads the flag.
            CleanUp();
            panel = null;

            // Destroy is deferred to the end of the frame, after the new page was pushed.
            Destroy(content);
            Destroy(aniTop);

            m_iCamp_tmp = m_iCamp_Weapon;
            fromIntensifyBack = true;
        }
    }
    /// <summary>
    /// 前往販賣模式
    /// </summary>
    private void SellItem()
    {
        // Only sets the mode here; ChangViewMode applies the sell view one frame later.
        if (false == Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            IsSellMode = true;
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            IEChangViewMode();
        }
    }

    /// <summary>
    /// 按鈕沒開顯示提示
    /// </summary>
    private void OnBtnNotOpen()
    {
        // Message box with one OK button and no callback.
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = CommonData.Instance.TranslatedString(5000031);
        info.infomation = MainUIGeneral.FormatString(5002305);
        info.okString = CommonData.Instance.TranslatedString(5000014);
        UIMessageBox.Show(info, panel.GetComponent<UIPanel>(), new System.Action[] { null });
    }

    /// <summary>
    /// 進入販賣
    /// </summary>
    private void SellItemEnter()
    {
        // Nothing is sent while SellList is empty. Every chosen card needs an ItemSellTable row:
        // one missing row shows a message box and aborts the whole sale.
        if (false == Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            if (SellList.Count <= 0) return;

            // Card IDs and amounts are sent as parallel lists in SellList order; the summed Coin
            // values only update CoinLabel.
            List<Game.Card> SellCardsList = new List<Game.Card>();
            List<string> SellCardidsList = new List<string>();
            List<int> SellAmountList = new List<int>();
            int getCoin = 0;
            bool IsSellOverStar3 = false;
            for (int i = 0; i < SellList.Count; i++)
            {
                SellCardsList.Add(SellList[i].ButtonCard);
                SellCardidsList.Add(SellCardsList[i].ID);
                SellAmountList.Add(SellCardsList[i].Amount);
                if (SellCardsList[i].Star >= 3)
                    IsSellOverStar3 = true;

                ItemSell Data;
                if (CommonData.Instance.ItemSellTable.Data.ContainsKey(SellCardsList[i].Info.ID))
                {
                    Data = CommonData.Instance.ItemSellTable.Data[SellCardsList[i].Info.ID];
                }
                else
                {
                    UIMessageBox.Show(PagePanel, "Tip", "Not this Item", "Yes", () =>
                    {
                        return;
                    });
                    return;
                }
                getCoin += Data.Coin;
            }
            CoinLabel.text = getCoin.ToString();
            // The reply callback is set just before the request so that OnSoldCardWithAmount
            // handles this sale.
            Game.GameApp.Instance.MsgHandler.Listener.OnSoldCardWithAmount = OnSoldCardWithAmount;
            Game.GameApp.Instance.MsgHandler.SellCard(SellCardidsList, SellAmountList, false, false);
        }
    }

    /// <summary>
    /// 接收伺服器成功回應後刷掉資訊
    /// </summary>
    /// <param name="msg"></param>
    private void OnSellCardWithAmount(WebMsg msg)
    {
        // Handles a SellCardMsg: each returned card ID is matched to a grid tile, which is dropped
        // from the tracking lists and from the category list (GetDataList returns that list
        // itself) and destroyed at once.
        Game.SellCardMsg data = msg as Game.SellCardMsg;
        for (int i = 0; i < data.m_CardIDs.Count; i++)
        {
            var itm = ScrollPanelItem.Find(p =>
            {
                if (p == null) return false;
                return p.ButtonCard.ID == data.m_CardIDs[i];
            });
            if (itm != null)
            {
                ObjList.Remove(itm.gameObject);
                ScrollPanelItem.Remove(itm);
                ObjList.Remove(itm.gameObject);
                GetDataList().Remove(itm.ButtonCard);
                UnityEngine.Object.DestroyImmediate(itm.gameObject);
            }
        }
        // CancelCurrentMode leaves the sell or break view; then the first remaining card is
        // selected or, with none left, the left tile is hidden and the no-data text shown.
        CancelCurrentMode();
        if (GetDataList().Count > 0)
        {
            SetCardButton(GetDataList()[0]);
            _scrollPanel.ObjGride.repositionNow = true;
            _scrollPanel.ReSetScrollViewControlView();
            NoDataLabel.GetComponent<UILabel>().text = string.Empty;
        }
        else
        {
            WeaponCardBtn.gameObject.SetActive(false);
            NoDataLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5040279);
        }
    }

    /// <summary>
    /// 伺服器回復販賣指定ＩＤ卡片與指定數量
    /// </summary>
    /// <param name="msg"></param>
    private void OnSoldCardWithAmount(WebMsg msg)
    {
        // Reply to SellCard from both selling and breaking. Like OnSellCardWithAmount it removes
        // each returned card's tile and category entry, and it also sets reset so the normal view
        // reloads the album and rebuilds both views.
        Game.SoldCardWithAmountMsg data = msg as Game.SoldCardWithAmountMsg;
        for (int i = 0; i < data.m_CardIDs.Count; i++)
        {
            var itm = ScrollPanelItem.Find(p =>
            {
                if (p == null) return false;
                return p.ButtonCard.ID == data.m_CardIDs[i];
            });
            if (itm != null)
            {
                ObjList.Remove(itm.gameObject);
                ScrollPanelItem.Remove(itm);
                ObjList.Remove(itm.gameObject);
                GetDataList().Remove(itm.ButtonCard);
                UnityEngine.Object.DestroyImmediate(itm.gameObject);
            }
        }
        // reset is read by ChangViewMode, which CancelCurrentMode starts; the rebuild happens a
        // frame later.
        reset = true;
        CancelCurrentMode();
        if (GetDataList().Count > 0)
        {
            SetCardButton(GetDataList()[0]);
            _scrollPanel.ObjGride.repositionNow = true;
            _scrollPanel.ReSetScrollViewControlView();
            NoDataLabel.GetComponent<UILabel>().text=string.Empty;
        }
        else
        {
            WeaponCardBtn.gameObject.SetActive(false);
            NoDataLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5040279);
        }
    }

    /// <summary>
    /// 進入分解模式
    /// //增加點選左側分解按下就跳出右側表格!!!
    /// </summary>
    private void BreakItem()
    {
        // Enters break mode: the right window and grid replay their slide-in, and ChangViewMode
        // swaps in the break controls a frame later.
        if (false == Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            CourseManager.Instance.NextStepForSendMessage();
            IsBreakMode = true;
            RightWindow.transform.localPosition = new Vector3(550, 0, 0);
            TweenPosition.Begin(RightWindow, 0.2f, Vector3.zero);
            RightViewPoint.transform.localPosition = new Vector3(-800, -60, -5);
            TweenPosition.Begin(RightViewPoint, 0.2f, new Vector3(-200, -60, -5));
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            IEChangViewMode();
        }
    }

    /// <summary>
    /// 進入分解
    /// </summary>
    private void BreakItemEnter()
    {
        // Same request path as SellItemEnter but over the cards in BreakList: an empty selection
        // sends nothing, a card missing from ItemSellTable aborts with a message box, and the IDs
        // and amounts go out through SellCard with OnSoldCardWithAmount as the reply handler.
        if (false == Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStepForSendMessage();
            if (BreakList.Count <= 0) return;

            List<Game.Card> SellCardsList = new List<Game.Card>();
            List<string> SellCardidsList = new List<string>();
            List<int> SellAmountList = new List<int>();
            int getCoin = 0;
            bool IsSellOverStar3 = false;
            //分解進入
            for (int i = 0; i < BreakList.Count; i++)
            {
                SellCardsList.Add(BreakList[i]);
                SellCardidsList.Add(SellCardsList[i].ID);
                SellAmountList.Add(SellCardsList[i].Amount);
                if (SellCardsList[i].Star >= 3)
                    IsSellOverStar3 = true;

                ItemSell Data;
                if (CommonData.Instance.ItemSellTable.Data.ContainsKey(SellCardsList[i].Info.ID))
                {
                    Data = CommonData.Instance.ItemSellTable.Data[SellCardsList[i].Info.ID];
                }
                else
                {
                    UIMessageBox.Show(PagePanel, "Tip", "Not this Item", "Yes", () =>
                    {
                        return;
                    });
                    return;
                }
                getCoin += Data.Coin;
            }
            Game.GameApp.Instance.MsgHandler.Listener.OnSoldCardWithAmount = OnSoldCardWithAmount;
            Game.GameApp.Instance.MsgHandler.SellCard(SellCardidsList, SellAmountList, false, false);
        }
    }

    /// <summary>
    /// 卡片按鈕點下後事件
    /// </summary>
    private void CardButtonClick()
    {
        // Handles clicks on grid tiles, by mode. The clicked card becomes OnSelectCard first in
        // every mode, so even a sell click that hits the cap changes the selection.
        CardButton itemClick = UIButton.current.gameObject.GetComponent<CardButton>();
        OnSelectCard = itemClick.ButtonCard;

        if (IsSellMode)
        {
            // Sell mode toggles the card in SellList by ID. The cap check comes before the toggle,
            // so with 12 chosen a click here neither adds nor removes; the cloned tiles' own
            // handler, InSellCardButtonBoxClick, still removes.
            CardButton scrollitm = SellList.Find(p => p.ButtonCard.ID == itemClick.ButtonCard.ID);
            if (SellList.Count >= 12) return;
            if (scrollitm == null)
            {
                // Adding clones the clicked tile into the selection grid at 70% scale, replaces
                // its click handler with InSellCardButtonBoxClick, adds the card's sale Coin to
                // the total and updates the count, e.g. "3/12".
                GameObject button = NGUITools.AddChild(SelectCardButtonList.gameObject, itemClick.gameObject);
                button.transform.localScale = button.transform.localScale * 0.7f;
                scrollitm = button.GetComponent<CardButton>();
                scrollitm.ButtonCard = itemClick.ButtonCard;
                scrollitm.uiButton.onClick.Clear();
                EventDelegate.Add(scrollitm.uiButton.onClick, InSellCardButtonBoxClick);
                SellList.Add(scrollitm);
                SelectCardButtonList.repositionNow = true;
                itemClick.EnableStater(true);

                TotalSellCoin += CommonData.Instance.ItemSellTable.Data[(scrollitm.ButtonCard.InfoID)].Coin;
                CoinLabel.text = TotalSellCoin.ToString();
                SelectCardCount.text = SellList.Count + "/12";
                if (WeaponSellTip.gameObject.activeSelf) WeaponSellTip.gameObject.SetActive(false);
            }
            else
            {
                UnityEngine.Object.DestroyImmediate(scrollitm.gameObject);
                SellList.Remove(scrollitm);
                SelectCardButtonList.repositionNow = true;
                itemClick.EnableStater(false);
                SelectCardCount.text = SellList.Count + "/12";
                if (SellList.Count <= 0) WeaponSellTip.gameObject.SetActive(true);
            }
        }
        #region 分解邏輯
        else if (IsBreakMode)
        {
            // Break mode: at 12 chosen cards further clicks are ignored. Each click rebuilds the
            // selection: material amounts are zeroed, their display tiles destroyed, and the
            // material list and coin total recomputed over all of BreakList.
            if (BreakList.Count >= 12)
            {
                return;
            }
            if (!Game.GameApp.Instance.SelfData.IsClickBtn)
            {
                Game.GameApp.Instance.SelfData.IsClickBtn = true;
                Main.Instance.BtnClickCD();
            }
            // Entries in BreakInitList are kept with Amount 0 so BreakInitInput can add to them
            // again; only entries with a positive amount get a tile later.
            for (int i = 0; i < BreakInitList.Count; i++)
            {
                if (BreakInitList[i] != null && BreakInitList[i].Amount > 0)
                {
                    BreakInitList[i].Amount = 0;
                }
            }
            for (int i = 0; i < LeftInitObject.Count; i++)
            {
                if (LeftInitObject.Count > 0 && LeftInitObject[i] != null)
                {
                    UnityEngine.Object.DestroyImmediate(LeftInitObject[i].gameObject);
                }
            }
            LeftInitObject.Clear();
            // Any entry with the same ID is dropped and the card appended, so afterwards the card
            // is in BreakList and its tile has chooseCount 1; taking it out again goes through
            // RemoveCurrentChoose.
            for (int i = 0; i < BreakList.Count; i++)
            {
                if (BreakList[i].ID == OnSelectCard.ID)
                {
                    BreakList.Remove(BreakList[i]);
                    itemClick.chooseCount = 0;
                }
            }
            if (!BreakList.Contains(OnSelectCard))
            {
                BreakList.Add(OnSelectCard);
                itemClick.chooseCount = 1;
            }
            // The coin total is recomputed over the whole list. lastItemCoin ends as the last item's value
            // and is shown as the "+" pop-up.
            TotalSellCoin = 0;
            int lastItemCoin = 0;

            // For each chosen card, up to three material rows (ItemName1 to ItemName3 with Amount1
            // to Amount3) of its ItemSellTable row become default cards, stored in BreakInit and
            // merged by InfoID into BreakInitList.
            foreach (Game.Card Data in BreakList)
            {
                if (!BreakInit.ContainsKey(Data)) BreakInit[Data] = new List<Game.Card>();
                List<Game.Card> tmp = new List<Game.Card>();
                if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName1 != 0)
                {
                    Game.Card item_tmp = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName1, false);
                    item_tmp.Amount = CommonData.Instance.ItemSellTable.Data[Data.InfoID].Amount1;
                    tmp.Add(item_tmp);
                }
                if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName2 != 0)
                {
                    Game.Card item_tmp = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName2, false);
                    item_tmp.Amount = CommonData.Instance.ItemSellTable.Data[Data.InfoID].Amount2;
                    tmp.Add(item_tmp);
                }
                if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName3 != 0)
                {
                    Game.Card item_tmp = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName3, false);
                    item_tmp.Amount = CommonData.Instance.ItemSellTable.Data[Data.InfoID].Amount3;
                    tmp.Add(item_tmp);
                }
                BreakInit[Data] = tmp;
                if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName1 != 0)
                {
                    BreakInitInput(tmp[0].InfoID, tmp[0].Amount);
                }
                if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName2 != 0)
                {
                    BreakInitInput(tmp[1].InfoID, tmp[1].Amount);
                }
                if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName3 != 0)
                {
                    BreakInitInput(tmp[2].InfoID, tmp[2].Amount);
                }
                // Level-up refund: CalculateUpTotalCoin sums the costs of levels 1 to Level - 1,
                // then the result is scaled by EquipUpBack percent and truncated, e.g. 29 coins at
                // 50 gives 14. Every case makes the same call, and a quality outside 0 to 4 gives
                // no refund.
                int UpCoin = 0;
                if (Data.Level > 1)
                {
                    switch (Data.Info.Quality)
                    {
                        case 0:
                            UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                            break;
                        case 1:
                            UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                            break;
                        case 2:
                            UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                            break;
                        case 3:
                            UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                            break;
                        case 4:
                            UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                            break;
                    }
                    float n = CommonData.Instance.GameSettings.EquipUpBack;
                    UpCoin = (int)(UpCoin * (n / 100));
                }
                // The refining part uses the single largest positive enchant value; ties keep the
                // lower index, e.g. values [0, 5, 5, 3] give enType 1 and envalue 5.
                int enCoin = 0;
                int enCoin1 = 0;
                int enType = 0;
                int envalue = 0;
                for (int i = 0; i < Data.EquipEnchantValue.Length; i++)
                {
                    if (Data.EquipEnchantValue[i] > 0)
                    {
                        if (Data.EquipEnchantValue[i] > envalue)
                        {
                            enType = i;
                            envalue = Data.EquipEnchantValue[i];
                        }
                        else if (envalue == 0)
                        {
                            enType = i;
                            envalue = Data.EquipEnchantValue[i];
                        }
                    }
                }
                if (envalue > 0)
                {
                    // Each branch takes the middle entry of the ';'-separated plus and minus range
                    // strings, e.g. "4;6;8" gives 6; a string with fewer than two parts or a
                    // non-numeric middle entry throws.
                    int Dvalue = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].Dvalue;
                    switch (enType)
                    {
                        case 0:
                            string[] hpplus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].HP_PlusRange.Split(';');
                            int hpmidplus = int.Parse(hpplus[1]);
                            string[] hpminus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].HP_MinusRange.Split(';');
                            int hpmidminus = int.Parse(hpminus[1]);
                            enCoin = CalculateEnhanceTotalCoin(envalue, hpmidplus, hpmidminus, Dvalue);
                            enCoin1 = CalculateEnhanceTotalCrystal(envalue, hpmidplus, hpmidminus, Dvalue);
                            break;
                        case 1:
                            string[] atkplus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].ATK_PlusRange.Split(';');
                            int atkmidplus = int.Parse(atkplus[1]);
                            string[] atkminus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].ATK_MinusRange.Split(';');
                            int atkmidminus = int.Parse(atkminus[1]);
                            enCoin = CalculateEnhanceTotalCoin(envalue, atkmidplus, atkmidminus, Dvalue);
                            enCoin1 = CalculateEnhanceTotalCrystal(envalue, atkmidplus, atkmidminus, Dvalue);
                            break;
                        case 2:
                            string[] Intplus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].INT_PlusRange.Split(';');
                            int Intmidplus = int.Parse(Intplus[1]);
                            string[] Intminus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].INT_MinusRange.Split(';');
                            int Intmidminus = int.Parse(Intminus[1]);
                            enCoin = CalculateEnhanceTotalCoin(envalue, Intmidplus, Intmidminus, Dvalue);
                            enCoin1 = CalculateEnhanceTotalCrystal(envalue, Intmidplus, Intmidminus, Dvalue);
                            break;
                        case 3:
                            string[] skplus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].SkillE_PlusRange.Split(';');
                            int skmidplus = int.Parse(skplus[1]);
                            string[] skminus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].SkillE_MinusRange.Split(';');
                            int skmidminus = int.Parse(skminus[1]);
                            enCoin = CalculateEnhanceTotalCoin(envalue, skmidplus, skmidminus, Dvalue);
                            enCoin1 = CalculateEnhanceTotalCrystal(envalue, skmidplus, skmidminus, Dvalue);
                            break;
                    }
                    // The result of CalculateEnhanceTotalCrystal is added as a material under a
                    // fixed card ID, merged with any amount already there.
                    BreakInitInput(840140, enCoin1);
                }
                // Card total is level refund plus refining coin plus the row's base Coin, e.g. 14
                // + 150 + 100 = 264.
                int getCoin = UpCoin + enCoin + CommonData.Instance.ItemSellTable.Data[Data.InfoID].Coin;
                TotalSellCoin += getCoin;
                lastItemCoin = getCoin;
            }
            GameObject jumpLabel = NGUITools.AddChild(TotalCoin, Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
            jumpLabel.GetComponent<JumpUpLabel>().Label.text = "+" + lastItemCoin;
            CoinLabel.text = TotalSellCoin.ToString();
            // One display tile for each material with a positive amount, tracked in LeftInitObject
            // so the next recompute can destroy it.
            for (int i = 0; i < BreakInitList.Count; i++)
            {
                if (BreakInitList[i] != null && BreakInitList[i].Amount > 0)
                {
                    BreakInitObj(BreakInitList[i]);
                }
            }

            // The chosen tile hides its marker, stops taking clicks, and shows its remove button
            // wired to RemoveCurrentChoose.
            SelectCardButtonList.repositionNow = true;
            itemClick.EnableStater(true);
            itemClick.stater.SetActive(false);
            itemClick.collider.enabled = false;
            UIButton removeBtn = itemClick.gameObject.GetComponent<BreakIncrease>().BreakDecrease.GetComponent<UIButton>();
            removeBtn.gameObject.SetActive(true);
            EventDelegate.Add(removeBtn.onClick, RemoveCurrentChoose);
            SelectCardCount.text = SellList.Count + "/12";
            if (WeaponSellTip.gameObject.activeSelf) WeaponSellTip.gameObject.SetActive(false);
            if (BreakList.Count <= 0) WeaponSellTip.gameObject.SetActive(true);
            // At 12 chosen cards isSelectFull is set, a tip is shown and each tile with
            // chooseCount 0 is greyed with its collider off; dropping back to 11 undoes that.
            if (BreakList.Count >= 12 && isSelectFull == false)
            {
                isSelectFull = true;
                AllTip tipshow = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
                tipshow.ShowTip(CommonData.Instance.TranslatedString(5040246));//"只能同時分解12個。"
                for (int i = 0; i < ScrollPanelItem.Count; i++)
                {
                    if (ScrollPanelItem[i].chooseCount <= 0)
                    {
                        ScrollPanelItem[i].uiButton.collider.enabled = false;
                        DisableBtn_ColorCollider(ScrollPanelItem[i].uiButton);
                    }
                }
            }
            else if (BreakList.Count == 11 && isSelectFull == true)
            {
                isSelectFull = false;
                for (int i = 0; i < ScrollPanelItem.Count; i++)
                {
                    if (ScrollPanelItem[i].chooseCount <= 0)
                    {
                        ScrollPanelItem[i].uiButton.collider.enabled = true;
                        EnableBtn_ColorCollider(ScrollPanelItem[i].uiButton);
                    }
                }
            }
        }
        #endregion
        else if (IsEquipmentMode)
        {
            // Equip mode: the clicked card from the Surpass list becomes the receiver and is shown
            // in the owner tile. RightBtn is disabled when that card already owns the gear, so the
            // same assignment is not offered again.
            if (OnSelectCardButton != null) OnSelectCardButton.EnableStater(false);
            OnSelectCardButton = itemClick;
            OnSelectCardButton.EnableStater(true);
            SurpassCardLabel.text = string.Empty;
            RightBtnLabel.text = CommonData.Instance.TranslatedString(5040219);
            SurpassCardBtn.gameObject.SetActive(true);
            InputData(SurpassCardBtn.gameObject, itemClick.ButtonCard);
            if (OnSelectCard.ID == OnEquipmentCard.OwnerID)
            {
                DisableBtn(RightBtn);
                RightBtnLabel.color = RightBtn.defaultColor;
            }
            else
            {
                EnableBtn(RightBtn, OnRightBtnClick);
                RightBtnLabel.color = RightBtn.defaultColor;
            }
        }
        else
        {
            // Normal view: the clicked gear becomes the selection and RightBtn is labelled take
            // off or equip by its OwnerID; the owner tile is hidden before SetLeftViewInfo shows
            // it again for equipped gear, and the new tile is highlighted.
            if (OnSelectCardButton != null) OnSelectCardButton.EnableStater(false);
            if (OnSelectCard.OwnerID != string.Empty && OnSelectCard.OwnerID != "0")
            {
                RightBtnLabel.text = CommonData.Instance.TranslatedString(5130002);/*"卸下"*/
            }
            else
            {
                RightBtnLabel.text = CommonData.Instance.TranslatedString(5130001);/*"裝備"*/
            }
            SurpassCardBtn.gameObject.SetActive(false);
            OnSelectCardButton = itemClick;
            OnSelectCard = itemClick.ButtonCard;
            SetLeftViewInfo();
            OnSelectCardButton.EnableStater(true);
        }
        // This cap check runs after every mode branch. Reaching 12 greys each tile whose card is
        // not in BreakList; at 11 it re-enables only tiles with a sell-table row whose Type is not
        // 2 and whose marker is not showing.
        if (BreakList.Count >= 12 && isSelectFull == false)
        {
            isSelectFull = true;
            for (int i = 0; i < ScrollPanelItem.Count; i++)
            {
                if (!BreakList.Contains(ScrollPanelItem[i].ButtonCard))
                {
                    ScrollPanelItem[i].uiButton.collider.enabled = false;
                    DisableBtn_ColorCollider(ScrollPanelItem[i].uiButton);
                }
            }
        }
        else if (BreakList.Count == 11 && isSelectFull == true)
        {
            isSelectFull = false;
            for (int i = 0; i < ScrollPanelItem.Count; i++)
            {
                if (CommonData.Instance.ItemSellTable.Data.ContainsKey(ScrollPanelItem[i].ButtonCard.InfoID))
                {
                    if (CommonData.Instance.ItemSellTable.Data[ScrollPanelItem[i].ButtonCard.InfoID].Type == 2) continue;
                }
                else continue;
                if (ScrollPanelItem[i].stater.activeSelf) continue;
                ScrollPanelItem[i].uiButton.collider.enabled = true;
                EnableBtn_ColorCollider(ScrollPanelItem[i].uiButton);
            }
        }
    }

    /// <summary>
    /// 取消指定分解項目
    /// </summary>
    private void RemoveCurrentChoose()
    {
        // Reached from a tile's remove button, so the tile is found as the nearest CardButton
        // above it. Removing a card of quality 0 or 1 turns off the matching one-click toggle, so
        // that toggle no longer shows as on.
        CardButton itemClick = UIButton.current.gameObject.transform.GetComponentInParent<CardButton>();
        OnSelectCard = itemClick.ButtonCard;
        if (false == Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
        }

        if (itemClick.ButtonCard.Info.Quality == 0)
        {
            isBreak_white = false;
            BreakBtn_white.GetComponent<UIToggle>().value = isBreak_white;
        }
        else if (itemClick.ButtonCard.Info.Quality == 1)
        {
            isBreak_green = false;
            BreakBtn_green.GetComponent<UIToggle>().value = isBreak_green;
        }
        for (int i = 0; i < BreakInitList.Count; i++)
        {
            if (BreakInitList[i] != null && BreakInitList[i].Amount > 0)
            {
                BreakInitList[i].Amount = 0;
            }
        }
        for (int i = 0; i < LeftInitObject.Count; i++)
        {
            if (LeftInitObject.Count > 0 && LeftInitObject[i] != null)
            {
                UnityEngine.Object.DestroyImmediate(LeftInitObject[i].gameObject);
            }
        }
        LeftInitObject.Clear();
        // The card is taken out of BreakList by ID; totals and material tiles are then rebuilt
        // over the remaining cards in the same way as in CardButtonClick.
        for (int i = 0; i < BreakList.Count; i++)
        {
            if (BreakList[i].ID == OnSelectCard.ID)
            {
                BreakList.Remove(BreakList[i]);
                itemClick.chooseCount = 0;
            }
        }
        // The total from before removal is kept, so the pop-up can show how much was removed: previousTotal
        // minus the new total.
        int previousTotal = TotalSellCoin;
        TotalSellCoin = 0;
        int removedCoin = 0;
        foreach (Game.Card Data in BreakList)
        {
            if (!BreakInit.ContainsKey(Data)) BreakInit[Data] = new List<Game.Card>();
            List<Game.Card> tmp = new List<Game.Card>();
            if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName1 != 0)
            {
                Game.Card item_tmp = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName1, false);
                item_tmp.Amount = CommonData.Instance.ItemSellTable.Data[Data.InfoID].Amount1;
                tmp.Add(item_tmp);
            }
            if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName2 != 0)
            {
                Game.Card item_tmp = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName2, false);
                item_tmp.Amount = CommonData.Instance.ItemSellTable.Data[Data.InfoID].Amount2;
                tmp.Add(item_tmp);
            }
            if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName3 != 0)
            {
                Game.Card item_tmp = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName3, false);
                item_tmp.Amount = CommonData.Instance.ItemSellTable.Data[Data.InfoID].Amount3;
                tmp.Add(item_tmp);
            }
            BreakInit[Data] = tmp;
            if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName1 != 0)
            {
                BreakInitInput(tmp[0].InfoID, tmp[0].Amount);
            }
            if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName2 != 0)
            {
                BreakInitInput(tmp[1].InfoID, tmp[1].Amount);
            }
            if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName3 != 0)
            {
                BreakInitInput(tmp[2].InfoID, tmp[2].Amount);
            }
            int UpCoin = 0;
            if (Data.Level > 1)
            {
                switch (Data.Info.Quality)
                {
                    case 0:
                        UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                        break;
                    case 1:
                        UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                        break;
                    case 2:
                        UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                        break;
                    case 3:
                        UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                        break;
                    case 4:
                        UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                        break;
                }
                float n = CommonData.Instance.GameSettings.EquipUpBack;
                UpCoin = (int)(UpCoin * (n / 100));
            }
            int enCoin = 0;
            int enCoin1 = 0;
            int enType = 0;
            int envalue = 0;
            for (int i = 0; i < Data.EquipEnchantValue.Length; i++)
            {
                if (Data.EquipEnchantValue[i] > 0)
                {
                    if (Data.EquipEnchantValue[i] > envalue)
                    {
                        enType = i;
                        envalue = Data.EquipEnchantValue[i];
                    }
                    else if (envalue == 0)
                    {
                        enType = i;
                        envalue = Data.EquipEnchantValue[i];
                    }
                }
            }
            if (envalue > 0)
            {
                int Dvalue = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].Dvalue;
                switch (enType)
                {
                    case 0:
                        string[] hpplus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].HP_PlusRange.Split(';');
                        int hpmidplus = int.Parse(hpplus[1]);
                        string[] hpminus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].HP_MinusRange.Split(';');
                        int hpmidminus = int.Parse(hpminus[1]);
                        enCoin = CalculateEnhanceTotalCoin(envalue, hpmidplus, hpmidminus, Dvalue);
                        enCoin1 = CalculateEnhanceTotalCrystal(envalue, hpmidplus, hpmidminus, Dvalue);
                        break;
                    case 1:
                        string[] atkplus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].ATK_PlusRange.Split(';');
                        int atkmidplus = int.Parse(atkplus[1]);
                        string[] atkminus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].ATK_MinusRange.Split(';');
                        int atkmidminus = int.Parse(atkminus[1]);
                        enCoin = CalculateEnhanceTotalCoin(envalue, atkmidplus, atkmidminus, Dvalue);
                        enCoin1 = CalculateEnhanceTotalCrystal(envalue, atkmidplus, atkmidminus, Dvalue);
                        break;
                    case 2:
                        string[] Intplus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].INT_PlusRange.Split(';');
                        int Intmidplus = int.Parse(Intplus[1]);
                        string[] Intminus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].INT_MinusRange.Split(';');
                        int Intmidminus = int.Parse(Intminus[1]);
                        enCoin = CalculateEnhanceTotalCoin(envalue, Intmidplus, Intmidminus, Dvalue);
                        enCoin1 = CalculateEnhanceTotalCrystal(envalue, Intmidplus, Intmidminus, Dvalue);
                        break;
                    case 3:
                        string[] skplus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].SkillE_PlusRange.Split(';');
                        int skmidplus = int.Parse(skplus[1]);
                        string[] skminus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].SkillE_MinusRange.Split(';');
                        int skmidminus = int.Parse(skminus[1]);
                        enCoin = CalculateEnhanceTotalCoin(envalue, skmidplus, skmidminus, Dvalue);
                        enCoin1 = CalculateEnhanceTotalCrystal(envalue, skmidplus, skmidminus, Dvalue);
                        break;
                }
                BreakInitInput(840140, enCoin1);
            }
            int getCoin = UpCoin + enCoin + CommonData.Instance.ItemSellTable.Data[Data.InfoID].Coin;
            TotalSellCoin += getCoin;
            removedCoin = getCoin;
        }
        // The loop leaves removedCoin at the last card's value; it is replaced here by the drop in
        // the total, e.g. 500 before and 320 after shows -180.
        removedCoin = previousTotal - TotalSellCoin;
        GameObject jumpLabel = NGUITools.AddChild(TotalCoin, Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
        jumpLabel.GetComponent<JumpUpLabel>().Label.color = Color.red;
        jumpLabel.GetComponent<JumpUpLabel>().Label.text = "-" + removedCoin;
        CoinLabel.text = TotalSellCoin.ToString();
        for (int i = 0; i < BreakInitList.Count; i++)
        {
            if (BreakInitList[i] != null && BreakInitList[i].Amount > 0)
            {
                BreakInitObj(BreakInitList[i]);
            }
        }

        // The tile takes clicks again and hides its remove button; at 11 chosen cards the cap lock
        // on other tiles is lifted.
        SelectCardButtonList.repositionNow = true;
        itemClick.EnableStater(true);
        itemClick.stater.SetActive(false);
        itemClick.collider.enabled = true;
        UIButton removeBtn = itemClick.gameObject.GetComponent<BreakIncrease>().BreakDecrease.GetComponent<UIButton>();
        removeBtn.gameObject.SetActive(false);
        if (BreakList.Count == 11 && isSelectFull == true)
        {
            isSelectFull = false;
            for (int i = 0; i < ScrollPanelItem.Count; i++)
            {
                if (ScrollPanelItem[i].chooseCount <= 0)
                {
                    ScrollPanelItem[i].uiButton.collider.enabled = true;
                    EnableBtn_ColorCollider(ScrollPanelItem[i].uiButton);
                }
            }
        }
    }

    /// <summary>
    /// 計算升級總金額
    /// </summary>
    /// <param name="quality"></param>
    /// <param name="cardLevel"></param>
    /// <returns></returns>
    private int CalculateUpTotalCoin(int quality, int cardLevel)
    {
        // Sums a*i*i + b*i + c for i = 1 to cardLevel - 1, with [a, b, c] from
        // EquipUpMoney(quality). With [2, 3, 5] and level 3: i = 1 gives 10, i = 2 gives 19, total
        // 29. Level 1 or lower gives 0.
        int totalCoin = 0;
        for (int i = 1; i < cardLevel; i++)
        {
            totalCoin = totalCoin + CommonData.Instance.GameSettings.EquipUpMoney(quality)[0] * i * i +
                                    CommonData.Instance.GameSettings.EquipUpMoney(quality)[1] * i +
                                    CommonData.Instance.GameSettings.EquipUpMoney(quality)[2];
        }
        return totalCoin;
    }

    /// <summary>
    /// 精煉總金額計算
    /// </summary>
    /// <param name="abilityValue"></param>
    /// <param name="midPlus"></param>
    /// <param name="midMinus"></param>
    /// <param name="Dvalue"></param>
    /// <returns></returns>
    private int CalculateEnhanceTotalCoin(int abilityValue, int midPlus, int midMinus, int Dvalue)
    {
        // Treats the gain per refining step as (50 + Dvalue)% of midPlus minus (50 - Dvalue)% of
        // midMinus, divides abilityValue by it and truncates, then prices the steps at
        // EquipEnhanceMoney(0)[1] scaled by EquipEnhanceBack(1) percent. With Dvalue 10, midPlus
        // 20, midMinus 10: 12 - 4 = 8 per step; a value of 30 gives 3 steps; at 100 coins and 50
        // that is 150.
        int times = 0;
        int totalCoin = 0;
        float _EnValue = abilityValue;
        float _Dvalue = Dvalue;
        float _midPlus = midPlus;
        float _midMinus = midMinus;
        float _Coin = CommonData.Instance.GameSettings.EquipEnhanceMoney(0)[1];
        float _n = CommonData.Instance.GameSettings.EquipEnhanceBack(1);
        times = (int)(_EnValue / ((50 + _Dvalue) / 100 * _midPlus - (50 - _Dvalue) / 100 * _midMinus));
        totalCoin = (int)(times * _Coin * (_n / 100));
        return totalCoin;
    }

    /// <summary>
    /// 精煉總晶鑽
    /// </summary>
    /// <param name="abilityValue"></param>
    /// <param name="midPlus"></param>
    /// <param name="midMinus"></param>
    /// <param name="Dvalue"></param>
    /// <returns></returns>
    private int CalculateEnhanceTotalCrystal(int abilityValue, int midPlus, int midMinus, int Dvalue)
    {
        // Same step count as CalculateEnhanceTotalCoin, but priced with EquipEnhanceMoney(0)[0]
        // and scaled by EquipEnhanceBack(0) percent, truncated to int.
        int times = 0;
        int totalCoin = 0;
        float _EnValue = abilityValue;
        float _Dvalue = Dvalue;
        float _midPlus = midPlus;
        float _midMinus = midMinus;
        float _Coin = CommonData.Instance.GameSettings.EquipEnhanceMoney(0)[0];
        float _n = CommonData.Instance.GameSettings.EquipEnhanceBack(0);
        times = (int)(_EnValue / ((50 + _Dvalue) / 100 * _midPlus - (50 - _Dvalue) / 100 * _midMinus));
        totalCoin = (int)(times * _Coin * (_n / 100));
        return totalCoin;
    }

    /// <summary>
    /// 白色品質英雄一鍵分解
    /// </summary>
    private void OneClickBreakBtn_white()
    {
        // Toggles the selection of every quality 0 tile that is neither Valuable nor in use.
        // Turning on passes each through OneClickBreak and, when no tile qualified, shows a tip
        // and leaves the flag off; turning off passes each through OneClickBreak_Cancel. The
        // UIToggle is set from the flag at the end so it matches the outcome.
        CourseManager.Instance.NextStepForSendMessage();
        oneBreakCount = 0;
        if (isBreak_white == false)
        {
            for (int i = 0; i < ScrollPanelItem.Count; i++)
            {
                if (ScrollPanelItem[i].ButtonCard.Valuable || ScrollPanelItem[i].IsUsing) continue;
                if (ScrollPanelItem[i].ButtonCard.Info.Quality == 0)
                {
                    OneClickBreak(ScrollPanelItem[i]);
                    oneBreakCount = oneBreakCount + 1;
                }
            }
            if (oneBreakCount == 0)
            {
                AllTip tipshow = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
                tipshow.ShowTip(CommonData.Instance.TranslatedString(5040234));
            }
            else isBreak_white = true;
        }
        else
        {
            for (int i = 0; i < ScrollPanelItem.Count; i++)
            {
                if (ScrollPanelItem[i].ButtonCard.Valuable || ScrollPanelItem[i].IsUsing) continue;
                if (ScrollPanelItem[i].ButtonCard.Info.Quality == 0)
                {
                    OneClickBreak_Cancel(ScrollPanelItem[i]);
                }
            }
            isBreak_white = false;
            oneBreakCount = 0;
        }

        BreakBtn_white.GetComponent<UIToggle>().value = isBreak_white;
    }

    /// <summary>
    /// 綠色品質英雄一鍵分解
    /// </summary>
    private void OneClickBreakBtn_green()
    {
        // Same as the quality 0 version for quality 1 tiles, with its own flag, toggle and
        // empty-list tip.
        CourseManager.Instance.NextStepForSendMessage();
        oneBreakCount = 0;
        if (isBreak_green == false)
        {
            for (int i = 0; i < ScrollPanelItem.Count; i++)
            {
                if (ScrollPanelItem[i].ButtonCard.Valuable || ScrollPanelItem[i].IsUsing) continue;
                if (ScrollPanelItem[i].ButtonCard.Info.Quality == 1)
                {
                    OneClickBreak(ScrollPanelItem[i]);
                    oneBreakCount = oneBreakCount + 1;
                }
            }
            if (oneBreakCount == 0)
            {
                AllTip tipshow = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
                tipshow.ShowTip(CommonData.Instance.TranslatedString(5040235));/*"目前倉庫內沒有此品質英雄。"*/
            }
            else isBreak_green = true;
        }
        else
        {
            for (int i = 0; i < ScrollPanelItem.Count; i++)
            {
                if (ScrollPanelItem[i].ButtonCard.Valuable || ScrollPanelItem[i].IsUsing) continue;
                if (ScrollPanelItem[i].ButtonCard.Info.Quality == 1)
                {
                    OneClickBreak_Cancel(ScrollPanelItem[i]);
                }
            }
            isBreak_green = false;
            oneBreakCount = 0;
        }
        BreakBtn_green.GetComponent<UIToggle>().value = isBreak_green;
    }

    /// <summary>
    /// 一鍵分解方法
    /// </summary>
    /// <param name="cardButton"></param>
    private void OneClickBreak(CardButton cardButton)
    {
        // Adds one tile to the break selection the way a click does, without the "+" pop-up. It
        // returns early once 12 cards are chosen and isSelectFull is set, so the rest of a
        // one-click batch stops adding at the cap.
        OnSelectCard = cardButton.ButtonCard;
        if (BreakList.Count >= 12 && isSelectFull) return;
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
        }
        for (int i = 0; i < BreakInitList.Count; i++)
        {
            if (BreakInitList[i] != null && BreakInitList[i].Amount > 0)
            {
                BreakInitList[i].Amount = 0;
            }
        }
        for (int i = 0; i < LeftInitObject.Count; i++)
        {
            if (LeftInitObject.Count > 0 && LeftInitObject[i] != null)
            {
                UnityEngine.Object.DestroyImmediate(LeftInitObject[i].gameObject);
            }
        }
        LeftInitObject.Clear();
        for (int i = 0; i < BreakList.Count; i++)
        {
            if (BreakList[i].ID == OnSelectCard.ID)
            {
                BreakList.Remove(BreakList[i]);
                cardButton.chooseCount = 0;
            }
        }
        if (!BreakList.Contains(OnSelectCard))
        {
            BreakList.Add(OnSelectCard);
            cardButton.chooseCount = 1;
        }
        TotalSellCoin = 0;
        int lastItemCoin = 0;

        foreach (Game.Card Data in BreakList)
        {
            if (!BreakInit.ContainsKey(Data)) BreakInit[Data] = new List<Game.Card>();
            List<Game.Card> tmp = new List<Game.Card>();
            if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName1 != 0)
            {
                Game.Card item_tmp = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName1, false);
                item_tmp.Amount = CommonData.Instance.ItemSellTable.Data[Data.InfoID].Amount1;
                tmp.Add(item_tmp);
            }
            if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName2 != 0)
            {
                Game.Card item_tmp = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName2, false);
                item_tmp.Amount = CommonData.Instance.ItemSellTable.Data[Data.InfoID].Amount2;
                tmp.Add(item_tmp);
            }
            if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName3 != 0)
            {
                Game.Card item_tmp = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName3, false);
                item_tmp.Amount = CommonData.Instance.ItemSellTable.Data[Data.InfoID].Amount3;
                tmp.Add(item_tmp);
            }
            BreakInit[Data] = tmp;
            if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName1 != 0)
            {
                BreakInitInput(tmp[0].InfoID, tmp[0].Amount);
            }
            if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName2 != 0)
            {
                BreakInitInput(tmp[1].InfoID, tmp[1].Amount);
            }
            if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName3 != 0)
            {
                BreakInitInput(tmp[2].InfoID, tmp[2].Amount);
            }
            int UpCoin = 0;
            if (Data.Level > 1)
            {
                switch (Data.Info.Quality)
                {
                    case 0:
                        UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                        break;
                    case 1:
                        UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                        break;
                    case 2:
                        UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                        break;
                    case 3:
                        UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                        break;
                    case 4:
                        UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                        break;
                }
                float n = CommonData.Instance.GameSettings.EquipUpBack;
                UpCoin = (int)(UpCoin * (n / 100));
            }
            int enCoin = 0;
            int enCoin1 = 0;
            int enType = 0;
            int envalue = 0;
            for (int i = 0; i < Data.EquipEnchantValue.Length; i++)
            {
                if (Data.EquipEnchantValue[i] > 0)
                {
                    if (Data.EquipEnchantValue[i] > envalue)
                    {
                        enType = i;
                        envalue = Data.EquipEnchantValue[i];
                    }
                    else if (envalue == 0)
                    {
                        enType = i;
                        envalue = Data.EquipEnchantValue[i];
                    }
                }
            }
            if (envalue > 0)
            {
                int Dvalue = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].Dvalue;
                switch (enType)
                {
                    case 0:
                        string[] hpplus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].HP_PlusRange.Split(';');
                        int hpmidplus = int.Parse(hpplus[1]);
                        string[] hpminus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].HP_MinusRange.Split(';');
                        int hpmidminus = int.Parse(hpminus[1]);
                        enCoin = CalculateEnhanceTotalCoin(envalue, hpmidplus, hpmidminus, Dvalue);
                        enCoin1 = CalculateEnhanceTotalCrystal(envalue, hpmidplus, hpmidminus, Dvalue);
                        break;
                    case 1:
                        string[] atkplus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].ATK_PlusRange.Split(';');
                        int atkmidplus = int.Parse(atkplus[1]);
                        string[] atkminus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].ATK_MinusRange.Split(';');
                        int atkmidminus = int.Parse(atkminus[1]);
                        enCoin = CalculateEnhanceTotalCoin(envalue, atkmidplus, atkmidminus, Dvalue);
                        enCoin1 = CalculateEnhanceTotalCrystal(envalue, atkmidplus, atkmidminus, Dvalue);
                        break;
                    case 2:
                        string[] Intplus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].INT_PlusRange.Split(';');
                        int Intmidplus = int.Parse(Intplus[1]);
                        string[] Intminus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].INT_MinusRange.Split(';');
                        int Intmidminus = int.Parse(Intminus[1]);
                        enCoin = CalculateEnhanceTotalCoin(envalue, Intmidplus, Intmidminus, Dvalue);
                        enCoin1 = CalculateEnhanceTotalCrystal(envalue, Intmidplus, Intmidminus, Dvalue);
                        break;
                    case 3:
                        string[] skplus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].SkillE_PlusRange.Split(';');
                        int skmidplus = int.Parse(skplus[1]);
                        string[] skminus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].SkillE_MinusRange.Split(';');
                        int skmidminus = int.Parse(skminus[1]);
                        enCoin = CalculateEnhanceTotalCoin(envalue, skmidplus, skmidminus, Dvalue);
                        enCoin1 = CalculateEnhanceTotalCrystal(envalue, skmidplus, skmidminus, Dvalue);
                        break;
                }
                BreakInitInput(840140, enCoin1);
            }
            int getCoin = UpCoin + enCoin + CommonData.Instance.ItemSellTable.Data[Data.InfoID].Coin;
            TotalSellCoin += getCoin;
            lastItemCoin = getCoin;
        }
        CoinLabel.text = TotalSellCoin.ToString();
        for (int i = 0; i < BreakInitList.Count; i++)
        {
            if (BreakInitList[i] != null && BreakInitList[i].Amount > 0)
            {
                BreakInitObj(BreakInitList[i]);
            }
        }

        SelectCardButtonList.repositionNow = true;
        cardButton.EnableStater(true);
        cardButton.stater.SetActive(false);
        cardButton.collider.enabled = false;
        UIButton removeBtn = cardButton.gameObject.GetComponent<BreakIncrease>().BreakDecrease.GetComponent<UIButton>();
        removeBtn.gameObject.SetActive(true);
        EventDelegate.Add(removeBtn.onClick, RemoveCurrentChoose);
        SelectCardCount.text = SellList.Count + "/12";
        if (WeaponSellTip.gameObject.activeSelf) WeaponSellTip.gameObject.SetActive(false);

        if (BreakList.Count <= 0) WeaponSellTip.gameObject.SetActive(true);
        // Reaching 12 here sets isSelectFull, which makes the later OneClickBreak calls of the
        // same batch return at once.
        if (BreakList.Count >= 12 && isSelectFull == false)
        {
            isSelectFull = true;
            AllTip tipshow = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
            tipshow.ShowTip(CommonData.Instance.TranslatedString(5040246));//"只能同時分解12個。"
            for (int i = 0; i < ScrollPanelItem.Count; i++)
            {
                if (ScrollPanelItem[i].chooseCount <= 0)
                {
                    ScrollPanelItem[i].uiButton.collider.enabled = false;
                    DisableBtn_ColorCollider(ScrollPanelItem[i].uiButton);
                }
            }
        }
        else if (BreakList.Count == 11 && isSelectFull == true)
        {
            isSelectFull = false;
            for (int i = 0; i < ScrollPanelItem.Count; i++)
            {
                if (ScrollPanelItem[i].chooseCount <= 0)
                {
                    ScrollPanelItem[i].uiButton.collider.enabled = true;
                    EnableBtn_ColorCollider(ScrollPanelItem[i].uiButton);
                }
            }
        }
    }

    /// <summary>
    /// 一鍵分解取消
    /// </summary>
    /// <param name="cardButton"></param>
    private void OneClickBreak_Cancel(CardButton cardButton)
    {
        // Removes one tile's card from the break selection without a pop-up, recomputes totals and
        // material tiles over what remains, and makes the tile clickable again with its remove
        // button hidden.
        OnSelectCard = cardButton.ButtonCard;
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
        }
        for (int i = 0; i < BreakInitList.Count; i++)
        {
            if (BreakInitList[i] != null && BreakInitList[i].Amount > 0)
            {
                BreakInitList[i].Amount = 0;
            }
        }
        for (int i = 0; i < LeftInitObject.Count; i++)
        {
            if (LeftInitObject.Count > 0 && LeftInitObject[i] != null)
            {
                UnityEngine.Object.DestroyImmediate(LeftInitObject[i].gameObject);
            }
        }
        LeftInitObject.Clear();
        for (int i = 0; i < BreakList.Count; i++)
        {
            if (BreakList[i].ID == OnSelectCard.ID)
            {
                BreakList.Remove(BreakList[i]);
                cardButton.chooseCount = 0;
            }
        }
        TotalSellCoin = 0;
        int lastItemCoin = 0;
        foreach (Game.Card Data in BreakList)
        {
            if (!BreakInit.ContainsKey(Data)) BreakInit[Data] = new List<Game.Card>();
            List<Game.Card> tmp = new List<Game.Card>();
            if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName1 != 0)
            {
                Game.Card item_tmp = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName1, false);
                item_tmp.Amount = CommonData.Instance.ItemSellTable.Data[Data.InfoID].Amount1;
                tmp.Add(item_tmp);
            }
            if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName2 != 0)
            {
                Game.Card item_tmp = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName2, false);
                item_tmp.Amount = CommonData.Instance.ItemSellTable.Data[Data.InfoID].Amount2;
                tmp.Add(item_tmp);
            }
            if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName3 != 0)
            {
                Game.Card item_tmp = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName3, false);
                item_tmp.Amount = CommonData.Instance.ItemSellTable.Data[Data.InfoID].Amount3;
                tmp.Add(item_tmp);
            }
            BreakInit[Data] = tmp;
            if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName1 != 0)
            {
                BreakInitInput(tmp[0].InfoID, tmp[0].Amount);
            }
            if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName2 != 0)
            {
                BreakInitInput(tmp[1].InfoID, tmp[1].Amount);
            }
            if (CommonData.Instance.ItemSellTable.Data[Data.InfoID].ItemName3 != 0)
            {
                BreakInitInput(tmp[2].InfoID, tmp[2].Amount);
            }
            int UpCoin = 0;
            if (Data.Level > 1)
            {
                switch (Data.Info.Quality)
                {
                    case 0:
                        UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                        break;
                    case 1:
                        UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                        break;
                    case 2:
                        UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                        break;
                    case 3:
                        UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                        break;
                    case 4:
                        UpCoin = CalculateUpTotalCoin(Data.Info.Quality, Data.Level);
                        break;
                }
                float n = CommonData.Instance.GameSettings.EquipUpBack;
                UpCoin = (int)(UpCoin * (n / 100));
            }
            int enCoin = 0;
            int enCoin1 = 0;
            int enType = 0;
            int envalue = 0;
            for (int i = 0; i < Data.EquipEnchantValue.Length; i++)
            {
                if (Data.EquipEnchantValue[i] > 0)
                {
                    if (Data.EquipEnchantValue[i] > envalue)
                    {
                        enType = i;
                        envalue = Data.EquipEnchantValue[i];
                    }
                    else if (envalue == 0)
                    {
                        enType = i;
                        envalue = Data.EquipEnchantValue[i];
                    }
                }
            }
            if (envalue > 0)
            {
                int Dvalue = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].Dvalue;
                switch (enType)
                {
                    case 0:
                        string[] hpplus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].HP_PlusRange.Split(';');
                        int hpmidplus = int.Parse(hpplus[1]);
                        string[] hpminus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].HP_MinusRange.Split(';');
                        int hpmidminus = int.Parse(hpminus[1]);
                        enCoin = CalculateEnhanceTotalCoin(envalue, hpmidplus, hpmidminus, Dvalue);
                        enCoin1 = CalculateEnhanceTotalCrystal(envalue, hpmidplus, hpmidminus, Dvalue);
                        break;
                    case 1:
                        string[] atkplus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].ATK_PlusRange.Split(';');
                        int atkmidplus = int.Parse(atkplus[1]);
                        string[] atkminus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].ATK_MinusRange.Split(';');
                        int atkmidminus = int.Parse(atkminus[1]);
                        enCoin = CalculateEnhanceTotalCoin(envalue, atkmidplus, atkmidminus, Dvalue);
                        enCoin1 = CalculateEnhanceTotalCrystal(envalue, atkmidplus, atkmidminus, Dvalue);
                        break;
                    case 2:
                        string[] Intplus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].INT_PlusRange.Split(';');
                        int Intmidplus = int.Parse(Intplus[1]);
                        string[] Intminus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].INT_MinusRange.Split(';');
                        int Intmidminus = int.Parse(Intminus[1]);
                        enCoin = CalculateEnhanceTotalCoin(envalue, Intmidplus, Intmidminus, Dvalue);
                        enCoin1 = CalculateEnhanceTotalCrystal(envalue, Intmidplus, Intmidminus, Dvalue);
                        break;
                    case 3:
                        string[] skplus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].SkillE_PlusRange.Split(';');
                        int skmidplus = int.Parse(skplus[1]);
                        string[] skminus = CommonData.Instance.EquipEnhanceTable.Data[Data.InfoID].SkillE_MinusRange.Split(';');
                        int skmidminus = int.Parse(skminus[1]);
                        enCoin = CalculateEnhanceTotalCoin(envalue, skmidplus, skmidminus, Dvalue);
                        enCoin1 = CalculateEnhanceTotalCrystal(envalue, skmidplus, skmidminus, Dvalue);
                        break;
                }
                BreakInitInput(840140, enCoin1);
            }
            int getCoin = UpCoin + enCoin + CommonData.Instance.ItemSellTable.Data[Data.InfoID].Coin;
            TotalSellCoin += getCoin;
            lastItemCoin = getCoin;
        }
        CoinLabel.text = TotalSellCoin.ToString();
        for (int i = 0; i < BreakInitList.Count; i++)
        {
            if (BreakInitList[i] != null && BreakInitList[i].Amount > 0)
            {
                BreakInitObj(BreakInitList[i]);
            }
        }

        SelectCardButtonList.repositionNow = true;
        cardButton.EnableStater(true);
        cardButton.stater.SetActive(false);
        cardButton.collider.enabled = true;
        UIButton removeBtn = cardButton.gameObject.GetComponent<BreakIncrease>().BreakDecrease.GetComponent<UIButton>();
        removeBtn.gameObject.SetActive(false);
        if (BreakList.Count == 11 && isSelectFull == true)
        {
            isSelectFull = false;
            for (int i = 0; i < ScrollPanelItem.Count; i++)
            {
                if (ScrollPanelItem[i].chooseCount <= 0)
                {
                    ScrollPanelItem[i].uiButton.collider.enabled = true;
                    EnableBtn_ColorCollider(ScrollPanelItem[i].uiButton);
                }
            }
        }
    }

    /// <summary>
    /// 退出販賣列表所選項目
    /// </summary>
    private void InSellCardButtonBoxClick()
    {
        // Click on a cloned tile in the selection grid: the clone is destroyed and dropped from
        // SellList, and the grid tile with the same card ID loses its highlight.
        CardButton itemClick = UIButton.current.gameObject.GetComponent<CardButton>();
        CardButton scrollitm = ScrollPanelItem.Find(p => p.ButtonCard.ID == itemClick.ButtonCard.ID);
        UnityEngine.Object.DestroyImmediate(itemClick.gameObject);
        SellList.Remove(itemClick);
        SelectCardButtonList.repositionNow = true;

        scrollitm.EnableStater(false);
        SelectCardCount.text = SellList.Count + "/12";
        if (SellList.Count <= 0) WeaponSellTip.gameObject.SetActive(true);
    }

    /// <summary>
    /// 裝備種類按鈕觸發時呼叫之方法
    /// </summary>
    /// <param name="CardBtn"></param>
    private void SetCardButton(CardButton CardBtn)
    {
        // Moves the highlight to CardBtn and shows its card on the left.
        if (OnSelectCardButton != null) OnSelectCardButton.EnableStater(false);
        OnSelectCardButton = CardBtn;
        OnSelectCard = CardBtn.ButtonCard;
        SetLeftViewInfo();
        OnSelectCardButton.EnableStater(true);
    }

    /// <summary>
    /// Selects a card and fills the left side without touching tile highlights.
    /// </summary>
    private void SetCardButton(Game.Card CardBtn)
    {
        OnSelectCard = CardBtn;
        SetLeftViewInfo();
    }

    private void SetSurpassCardButton(Game.Card TargetCard)
    {
        SetLeftViewSurpassInfo(TargetCard);
    }

    /// <summary>
    /// Greys UseBtn and removes its click handlers; EnableLeftCardBtn restores the colours and adds
    /// IntensifyItem.
    /// </summary>
    private void DisableLeftCardBtn()
    {
        UseBtn.defaultColor = Color.gray;
        UseBtn.hover = Color.gray;
        UseBtn.pressed = Color.gray;
        UseBtn.onClick.Clear();
    }

    private void EnableLeftCardBtn()
    {
        UseBtn.defaultColor = Color.white;
        UseBtn.hover = Color.white;
        EventDelegate.Add(UseBtn.onClick, IntensifyItem);
        MainUIGeneral.AddCourseButton(UseBtn.gameObject, "WeaponBackpackPage", "EquipEnhancement");
    }

    /// <summary>
    /// 按鈕轉暗
    /// </summary>
    /// <param name="UIBtn"></param>
    private void DisableBtn(UIButton UIBtn)
    {
        // Greys the button and removes every click handler, so EnableBtn must add one back.
        UIBtn.defaultColor = Color.gray;
        UIBtn.hover = Color.gray;
        UIBtn.pressed = Color.gray;
        UIBtn.onClick.Clear();
    }

    /// <summary>
    /// 按鈕解鎖
    /// </summary>
    /// <param name="UIBtn"></param>
    private void EnableBtn(UIButton UIBtn, EventDelegate.Callback ev)
    {
        // Adds ev to the existing click list without clearing it, so code that rewires a button
        // clears onClick first, as ChangViewMode does.
        UIBtn.defaultColor = Color.white;
        UIBtn.hover = Color.white;
        UIBtn.defaultColor = Color.white;
        EventDelegate.Add(UIBtn.onClick, ev);
    }
    /// <summary>
    /// 按鈕轉暗包住事件
    /// </summary>
    /// <param name="UIBtn"></param>
    private void DisableBtn_AllColor(UIButton UIBtn)
    {
        // Greys all four colours and removes the click handlers; used on BreakBtn while the break
        // view is open.
        UIBtn.defaultColor = Color.gray;
        UIBtn.pressed = Color.gray;
        UIBtn.hover = Color.gray;
        UIBtn.disabledColor = Color.gray;
        UIBtn.onClick.Clear();
    }
    /// <summary>
    /// 按鈕轉暗不包住指示器與事件
    /// </summary>
    /// <param name="UIBtn"></param>
    private void DisableBtn_ColorCollider(UIButton UIBtn)
    {
        // Greys the button and turns off its collider but keeps its handlers, so
        // EnableBtn_ColorCollider restores it without rewiring.
        UIBtn.defaultColor = Color.gray;
        UIBtn.pressed = Color.gray;
        UIBtn.hover = Color.gray;
        UIBtn.disabledColor = Color.gray;
        UIBtn.collider.enabled = false;
    }
    /// <summary>
    /// 按鈕轉暗不包住事件
    /// </summary>
    /// <param name="UIBtn"></param>
    private void DisableBtn_OnlyColor(UIButton UIBtn)
    {
        // Colour only: the button still takes clicks, which lets the level-gated buttons show
        // their own messages.
        UIBtn.defaultColor = Color.gray;
        UIBtn.hover = Color.gray;
        UIBtn.pressed = Color.gray;
        UIBtn.disabledColor = Color.gray;
    }
    /// <summary>
    /// 按鈕解鎖包住事件
    /// </summary>
    /// <param name="UIBtn"></param>
    private void EnableBtn_AllColor(UIButton UIBtn, EventDelegate.Callback ev)
    {
        UIBtn.defaultColor = Color.white;
        UIBtn.hover = Color.white;
        UIBtn.pressed = Color.gray;
        UIBtn.disabledColor = Color.gray;
        EventDelegate.Add(UIBtn.onClick, ev);
    }
    /// <summary>
    /// 按鈕解鎖指示器與事件
    /// </summary>
    /// <param name="UIBtn"></param>
    private void EnableBtn_ColorCollider(UIButton UIBtn)
    {
        // Restores colours and turns the collider back on; the handlers kept by
        // DisableBtn_ColorCollider work again.
        UIBtn.defaultColor = Color.white;
        UIBtn.hover = Color.white;
        UIBtn.pressed = Color.gray;
        UIBtn.disabledColor = Color.gray;
        UIBtn.collider.enabled = true;
    }
    /// <summary>
    /// 按鈕解鎖不包住事件
    /// </summary>
    /// <param name="UIBtn"></param>
    private void EnableBtn_OnlyColor(UIButton UIBtn)
    {
        // Restores colours only; CancelCurrentMode uses it on tracked tiles after turning their
        // colliders back on.
        UIBtn.defaultColor = Color.white;
        UIBtn.hover = Color.white;
        UIBtn.pressed = Color.gray;
        UIBtn.disabledColor = Color.gray;
    }

    /// <summary>
    /// 按下英雄鎖定卡牌
    /// </summary>
    private void LockEquip()
    {
        // Flips the selected card's Valuable flag at once and records the change for the batch
        // that CleanUp sends. A card already in the batch is removed from it instead, since two
        // flips cancel out: lock then unlock leaves both lists empty.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            OnSelectCard.Valuable = !OnSelectCard.Valuable;

            if (OnLockCardList.Contains(OnSelectCard.ID))
            {
                for (int i = 0; i < OnLockCardList.Count; i++)
                {
                    if (OnSelectCard.ID == OnLockCardList[i])
                    {
                        OnLockCardList.RemoveAt(i);
                        OnLockCardValue.RemoveAt(i);
                    }
                }
            }
            else
            {
                OnLockCardList.Add(OnSelectCard.ID);
                OnLockCardValue.Add(OnSelectCard.Valuable);
            }
            // Shows the tip for the new state and updates the lock sprite.
            if (OnSelectCard.Valuable)
            {
                AllTip tipshow = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
                string tipshow_txt = CommonData.Instance.TranslatedString(5040290);
                tipshow.ShowTip(tipshow_txt);
            }
            else
            {
                AllTip tipshow = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
                string tipshow_txt = CommonData.Instance.TranslatedString(5040291);
                tipshow.ShowTip(tipshow_txt);
            }
            Debug.Log("LockBtn !!!");
            OnLockState(OnSelectCard);
        }
    }

    /// <summary>
    /// 鎖住狀態圖
    /// </summary>
    /// <param name="card"></param>
    private void OnLockState(Game.Card card)
    {
        // Picks the lock sprite from Valuable; Valuable cards are also skipped by one-click
        // breaking and greyed in the sell and break views.
        if (card.Valuable)
        {
            LockBtn.normalSprite = "kf_k06_p07";
        }
        else LockBtn.normalSprite = "kf_k06_p07_1";
    }

    /// <summary>
    /// 取得伺服器成功回應後清除
    /// </summary>
    /// <param name="msg"></param>
    private void OnLockCard(WebMsg msg)
    {
        // Reply to the lock batch: empties the pending lists the page holds at that moment.
        OnLockCardList.Clear();
        OnLockCardValue.Clear();
    }

    /// <summary>
    /// 取得伺服器成功回應後清除
    /// </summary>
    /// <param name="msg"></param>
    private void OnEquipCard(WebMsg msg)
    {
        // Reply to EquipCard. A null OnSelectCard means the gear was taken off, so the tip names
        // OldOwner, looked up again in CardAlbum, and OldOwner is cleared. Otherwise <$t> is
        // replaced by the receiver's name and <$s> by the gear's, each coloured by quality.
        if (OnSelectCard == null)
        {
            string Replace = CommonData.Instance.TranslatedString(5130009).Replace("<$t>", setSurpassNameColor(Game.GameApp.Instance.SelfData.CardAlbum[OldOwner.ID].Info.Name, Game.GameApp.Instance.SelfData.CardAlbum[OldOwner.ID].Info.Quality));
            Replace = "[ffff00]" + Replace + "[-]";
            AllTip tipshow = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
            tipshow.InfoLabel.color = Color.white;
            tipshow.ShowTip(Replace);
            OldOwner = null;
        }
        else
        {
            string Replace = CommonData.Instance.TranslatedString(5130008).Replace("<$t>", setSurpassNameColor(OnSelectCard.Info.Name, OnSelectCard.Info.Quality));
            Replace = "[ffff00]" + Replace.Replace("<$s>", setSurpassNameColor(OnEquipmentCard.Info.Name, OnEquipmentCard.Info.Quality)) + "[-]";
            AllTip tipshow = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
            tipshow.InfoLabel.color = Color.white;
            tipshow.ShowTip(Replace);
        }
        // The album is reloaded and ChangePageInit ends equip mode and rebuilds the current tab.
        GetCardData();
        SurpassCardLabel.text = string.Empty;
        ChangePageInit();
    }

    /// <summary>
    /// 卸下裝備紐
    /// </summary>
    private void OnRightBtnClick()
    {
        // Equip button. Below EquipOpenLevel it only shows a message with the required level, and
        // on tab 3 it does nothing. The first press enters equip mode; a press while in equip mode
        // sends the request.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (CommonData.Instance.GameSettings.EquipOpenLevel > Game.GameApp.Instance.SelfData.Level)
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = string.Format(MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5063123)), CommonData.Instance.GameSettings.EquipOpenLevel);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, PagePanel, new System.Action[] { null });
                return;
            }
            if (m_iCamp_Weapon == 3) return;
            if (IsEquipmentMode)
            {
                // The slot is the tab index plus one, so tabs 0 to 2 send 1 to 3.
                int Loc = (m_iCamp_Weapon + 1);
                if (Loc < 4)
                {
                    // No receiver chosen (after OnReleaseWeaponClick): asks the server to clear
                    // slot Loc on the current owner, storing that owner for the tip.
                    if (OnSelectCard == null)
                    {
                        OldOwner = Game.GameApp.Instance.SelfData.CardAlbum[OnEquipmentCard.OwnerID];
                        Game.GameApp.Instance.MsgHandler.Listener.OnEquipCard = OnEquipCard;
                        Game.GameApp.Instance.MsgHandler.EquipCard(OnEquipmentCard.OwnerID, Loc, string.Empty);
                    }
                    else if (OnSelectCard.EquipmentList[m_iCamp_Weapon] != string.Empty && OnSelectCard.EquipmentList[m_iCamp_Weapon] != "0")
                    {
                        // The receiver already has gear in this slot: a confirmation page shows
                        // the new gear against the old one, and its OK sends the request.
                        ShowEquipCardEnterPage(OnEquipmentCard, Game.GameApp.Instance.SelfData.CardAlbum[OnSelectCard.EquipmentList[m_iCamp_Weapon]]);
                    }
                    else
                    {
                        // Empty slot: equips the gear straight onto the receiver, or sends an
                        // empty gear ID if OnEquipmentCard is null.
                        Game.GameApp.Instance.MsgHandler.Listener.OnEquipCard = OnEquipCard;
                        Game.GameApp.Instance.MsgHandler.EquipCard(OnSelectCard.ID, Loc, OnEquipmentCard != null ? OnEquipmentCard.ID : string.Empty);
                    }
                }
                else if (Loc < 4)
                {
                    Game.GameApp.Instance.MsgHandler.Listener.OnEquipCard = OnEquipCard;
                    Game.GameApp.Instance.MsgHandler.EquipCard(OnSelectCard.ID, Loc, OnEquipmentCard != null ? OnEquipmentCard.ID : string.Empty);
                }
            }
            else
            {
                // Entering equip mode: the gear moves to OnEquipmentCard and the grid will list
                // the Surpass cards. Equipped gear gets a take-off tile in the grid and its owner
                // set as receiver; unequipped gear starts with no receiver. ChangViewMode rebuilds
                // the grid a frame later.
                IsEquipmentMode = true;
                OnEquipmentCard = OnSelectCard;
                OnSelectCard = null;
                if (OnEquipmentCard.OwnerID != string.Empty && OnEquipmentCard.OwnerID != "0")
                {
                    ReleaseWeaponButton = NGUITools.AddChild(_scrollPanel.ObjParent, Resources.Load("UILocal/Prefabs/TakeOffBtn") as GameObject).GetComponent<UIButton>();
                    UILabel Title = NGUITools.AddChild(ReleaseWeaponButton.gameObject, Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject).GetComponent<UILabel>();
                    Title.text = CommonData.Instance.TranslatedString(5040215);
                    Title.depth = 25;
                    EventDelegate.Add(ReleaseWeaponButton.onClick, OnReleaseWeaponClick);
                    SurpassCardLabel.text = CommonData.Instance.TranslatedString(5130004);

                    RightBtnLabel.text = CommonData.Instance.TranslatedString(5040219);
                    OnSelectCard = Game.GameApp.Instance.SelfData.CardAlbum[OnEquipmentCard.OwnerID];
                }
                else
                {
                    SurpassCardLabel.text = CommonData.Instance.TranslatedString(5130003);
                }
                IEChangViewMode();
            }
        }
    }

    /// <summary>
    /// 按下卸下裝備
    /// </summary>
    private void OnReleaseWeaponClick()
    {
        // Choosing take off: clearing OnSelectCard makes the next RightBtn press send an unequip
        // request, and the owner tile is hidden.
        OnSelectCard = null;
        EnableBtn(RightBtn, OnRightBtnClick);
        RightBtnLabel.color = RightBtn.defaultColor;
        SurpassCardBtn.gameObject.SetActive(false);
        SurpassCardLabel.text = CommonData.Instance.TranslatedString(5040215);
    }

    /// <summary>
    /// 顯示是否要裝備跳轉
    /// </summary>
    private void ShowEquipCardEnterPage(Game.Card NewCard, Game.Card OldCard)
    {
        // Created under the panel on first use and reused by reactivating; Init hands it both
        // cards and the OK and NO callbacks.
        if (EquipCardEnterPage == null)
        {
            EquipCardEnterPage = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/ChangeWeaponEnterPage") as GameObject);
        }
        else
        {
            EquipCardEnterPage.SetActive(true);
        }
        EquipCardEnterPage.GetComponent<ChangeWeaponEnterPage>().Init(NewCard, OldCard, OK, NO);
    }

    private void OK()
    {
        // Sends the swap for the chosen receiver in slot m_iCamp_Weapon + 1, then hides the
        // confirmation page.
        Game.GameApp.Instance.MsgHandler.Listener.OnEquipCard = OnEquipCard;
        Game.GameApp.Instance.MsgHandler.EquipCard(OnSelectCard.ID, m_iCamp_Weapon + 1, OnEquipmentCard != null ? OnEquipmentCard.ID : string.Empty);
        EquipCardEnterPage.SetActive(false);
        Debug.Log("ok");
    }

    private void NO()
    {
        EquipCardEnterPage.SetActive(false);
        Debug.Log("no");
    }

    /// <summary>
    /// Adds amount of cardID to BreakInitList, merging by InfoID: two chosen cards that each yield
    /// 3 of the same material leave one entry with Amount 6. An ID not yet present gets a new
    /// default card appended.
    /// </summary>
    private void BreakInitInput(int cardID, int amount)
    {
        Game.Card item = MainUIGeneral.GenerateDefaultCard(cardID, false);
        if (BreakInitList.Count == 0)
        {
            BreakInitList.Add(item);
            BreakInitList[0].Amount = amount;
        }
        else
        {
            for (int i = 0; i < BreakInitList.Count; i++)
            {
                if (BreakInitList[i].InfoID == cardID)
                {
                    BreakInitList[i].Amount += amount;
                    return;
                }
            }
            BreakInitList.Add(item);
            BreakInitList[BreakInitList.Count - 1].Amount = amount;
        }
    }

    /// <summary>
    /// Builds a non-clickable display tile at 70% scale for one material, with its amount label
    /// shown, and tracks it in LeftInitObject so each recompute destroys it.
    /// </summary>
    private void BreakInitObj(Game.Card card)
    {
        CardButton New_cardButton = NGUITools.AddChild(SelectCardButtonList.gameObject, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
        New_cardButton.gameObject.transform.localScale = New_cardButton.gameObject.transform.localScale * 0.7f;
        New_cardButton.collider.enabled = false;
        InputData(New_cardButton.gameObject, card);
        LeftInitObject.Add(New_cardButton);
        New_cardButton._cardAmount.text = card.Amount.ToString();
        New_cardButton._cardAmount.gameObject.SetActive(true);
    }

    /// <summary>
    /// 按返回按鈕時所做之動畫
    /// </summary>
    private void BackBtnClick()
    {
        // Same slide-out as GotoMainPage plus a sound, but CleanUp and the page switch wait 0.3 s
        // in OnLeave, after the 0.2 s tweens.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStepForSendMessage();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024, 0f, 0f));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
            TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0f + ((Main.Instance.GetGameeScreenSize().x / 2) - 888) - 17f, Main.Instance.GetGameeScreenSize().y / 2 + 115f, Main.Instance.topFrame.topObj.transform.localPosition.z));
            TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0f, Main.Instance.GetGameeScreenSize().y / 2 + 120f, 0f));
            TweenPosition.Begin(RightWindow, 0.2f, new Vector3(550, 0f, 0));
            TweenPosition.Begin(RightViewPoint, 0.2f, new Vector3(-800, -60, -5));
            TweenPosition.Begin(BreakBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2 + 120, Main.Instance.GetGameeScreenSize().y / 2, 0f));
            Invoke("OnLeave", 0.3f);
        }
    }

    private void OnQAInfoBtn()
    {
        // Opens the help panel for a fixed topic ID and places it at z = -600.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            GameObject QAInfo = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            QAInfo.GetComponent<PageQAInfo>().ShowInfo(507003, false);
            QAInfo.transform.localPosition = Vector3.back * 600;
        }
    }

    /// <summary>
    /// 按下增加
    /// </summary>
    private void Increase()
    {
    }

    /// <summary>
    /// 依照指定數值加上顏色
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private string SetColorOnValue(int value)
    {
        // Positive values get the first colour tag and a plus sign, zero prints no number and
        // negatives keep their minus: 5 gives "[00ff00] +5[-]", 0 gives "[000000] [-]", -3 gives
        // "[000000] -3[-]".
        return string.Format("{0}{1}{2}", value > 0 ? "[00ff00] +" : "[000000] ", value != 0 ? value.ToString() : string.Empty, "[-]");
    }

    /// <summary>
    /// 取得指定分類項目
    /// </summary>
    /// <returns></returns>
    private List<Game.Card> GetDataList()
    {
        // Equip mode lists Surpass whatever the tab. Tabs 0 to 3 return the live category lists,
        // so removing from the result edits them; any other index returns a new empty list that is
        // not kept.
        if (IsEquipmentMode)
        {
            return Surpass;
        }

        if (m_iCamp_Weapon == 0)
        {
            return Weapon;
        }
        else if (m_iCamp_Weapon == 1)
        {
            return Armor;
        }
        else if (m_iCamp_Weapon == 2)
        {
            return Accessories;
        }
        else if (m_iCamp_Weapon == 3)
        {
            return Marking;
        }
        else return new List<Game.Card>();
    }

    /// <summary>
    /// 刷新ＩＥＮＵＭ
    /// </summary>
    private void IEChangViewMode()
    {
        // Starts the coroutine by name, so the string must match ChangViewMode.
        base.StartCoroutine("ChangViewMode");
    }

    /// <summary>
    /// 改變介面時觸發
    /// </summary>
    private IEnumerator ChangViewMode()
    {
        // Destroys the cloned sell tiles, then waits one frame so Unity's deferred Destroy has run
        // before tiles and buttons are rewired for the mode the flags give.
        DestoryObj(SellList);
        yield return null;
        if (IsSellMode)
        {
            // Sell view: in-use gear loses its click handler, UseBtn is hidden, OK sells and
            // Cancel returns through fromBreakModeBack; gear with no ItemSellTable row, a row of
            // Type 2, or the Valuable flag is greyed with its collider off.
            ScrollPanelItem.ForEach(X =>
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
            UseBtnLabel.text = CommonData.Instance.TranslatedString(5040277);/*"取消"*/
            TitleLabel.text = CommonData.Instance.TranslatedString(5040271);/*"出售英雄"*/
            WeaponSellTip.text = CommonData.Instance.TranslatedString(5040281);/*"當前沒有選擇可賣去的裝備。"*/
            OkBtnLabel.text = CommonData.Instance.TranslatedString(5040276);/*"販賣"*/
            CancelBtnLabel.text = CommonData.Instance.TranslatedString(5040277);/*"取消"*/

            UseBtn.onClick.Clear();
            OkBtn.onClick.Clear();
            CancelBtn.onClick.Clear();
            UseBtn.gameObject.SetActive(false);
            EnableBtn(OkBtn, SellItemEnter);
            EnableBtn(CancelBtn, fromBreakModeBack);
            OkBtn.gameObject.SetActive(true);
            CancelBtn.gameObject.SetActive(true);
            LockBtn.gameObject.SetActive(false);
            for (int i = 0; i < ScrollPanelItem.Count; i++)
            {
                if (CommonData.Instance.ItemSellTable.Data.ContainsKey(ScrollPanelItem[i].ButtonCard.InfoID))
                {
                    if (CommonData.Instance.ItemSellTable.Data[(ScrollPanelItem[i].ButtonCard.InfoID)].Type == 2)
                    {
                        ScrollPanelItem[i].collider.enabled = false;
                        DisableBtn_ColorCollider(ScrollPanelItem[i].uiButton);
                    }
                    else if (ScrollPanelItem[i].ButtonCard.Valuable)
                    {
                        ScrollPanelItem[i].collider.enabled = false;
                        DisableBtn_ColorCollider(ScrollPanelItem[i].uiButton);
                    }
                }
                else
                {
                    ScrollPanelItem[i].collider.enabled = false;
                    DisableBtn_ColorCollider(ScrollPanelItem[i].uiButton);
                }
            }
            // The count starts at "0/12" but the label stays hidden in the sell view.
            SelectCardCount.text = "0/12";
            SelectCardCount.gameObject.SetActive(false);
            WeaponSellTip.gameObject.SetActive(true);
        }
        else if (IsBreakMode)
        {
            // Break view: each tile takes clicks again, then in-use or Valuable tiles lose their
            // click handler and get a grey rank icon. OK breaks, Cancel returns, the two one-click
            // buttons are wired, and BreakBtn is greyed with its clicks removed.
            ScrollPanelItem.ForEach(X =>
            {
                X.EnableStater(false);
                X.collider.enabled = true;
                if (X.IsUsing || X.ButtonCard.Valuable)
                {
                    X.uiButton.onClick.Clear();
                    DisableBtn(X.uiButton);
                    X.rankIcon.GetComponent<UISprite>().color = Color.gray;
                }
            });
            BackPackInfoView.SetActive(false);
            SellBreakView.SetActive(true);
            TotalCoin.SetActive(true);
            RightBtn.gameObject.SetActive(false);
            CoinLabel.text = "0";
            UseBtnLabel.text = CommonData.Instance.TranslatedString(5040277);/*"取消"*/
            //改標題相關內容
            TitleLabel.text = CommonData.Instance.TranslatedString(5040283);/*"分解英雄"*/
            WeaponSellTip.text = CommonData.Instance.TranslatedString(5040287);/*"當前沒有選擇可分解的英雄。"*/
            OkBtnLabel.text = CommonData.Instance.TranslatedString(5040276);
            CancelBtnLabel.text = CommonData.Instance.TranslatedString(5040277);/*"取消"*/

            UseBtn.onClick.Clear();
            OkBtn.onClick.Clear();
            CancelBtn.onClick.Clear();
            DisableBtn_AllColor(BreakBtn);
            UseBtn.gameObject.SetActive(false);
            EnableBtn(OkBtn, BreakItemEnter);//點確定
            MainUIGeneral.AddCourseButton(OkBtn.gameObject, "weapon", "OkBtn");
            EnableBtn(CancelBtn, fromBreakModeBack);
            MainUIGeneral.AddCourseButton(CancelBtn.gameObject, "weapon", "CancelBtn");
            EnableBtn(BreakBtn_white, OneClickBreakBtn_white);//點白色分解
            MainUIGeneral.AddCourseButton(BreakBtn_white.gameObject, "weaponPage", "BreakBtn_white");
            EnableBtn(BreakBtn_green, OneClickBreakBtn_green);//點綠色分解
            MainUIGeneral.AddCourseButton(BreakBtn_green.gameObject, "weaponPage", "BreakBtn_green");
            OkBtn.gameObject.SetActive(true);
            CancelBtn.gameObject.SetActive(true);
            BreakBtn_white.gameObject.SetActive(true);
            BreakBtn_green.gameObject.SetActive(true);
            LockBtn.gameObject.SetActive(false);
        }
        else if (IsEquipmentMode)
        {
            // Equip view: the grid is rebuilt from Surpass, UseBtn becomes cancel, RightBtn stays
            // disabled until a receiver is clicked, the break button is greyed with its collider
            // off and both level locks are hidden.
            SetRightView();
            UseBtnLabel.text = CommonData.Instance.TranslatedString(5040277);/*"取消"*/
            UseBtn.onClick.Clear();
            if (OnSelectCardButton != null) OnSelectCardButton.EnableStater(true);
            EnableBtn(UseBtn, CancelCurrentModeBtn);
            UseBtnLabel.color = UseBtn.defaultColor;
            RightBtnLabel.text = CommonData.Instance.TranslatedString(5040219);
            DisableBtn(RightBtn);
            RightBtnLabel.color = RightBtn.defaultColor;
            DisableBtn_ColorCollider(BreakBtn);
            NewHandLock_Equip.SetActive(false);
            NewHandLock_Enhance.SetActive(false);
        }
        else
        {
            // Normal view: when reset is set the old tiles are destroyed and the album, grid and
            // left panel rebuilt. Then the mode buttons are cleared and hidden, the break button
            // restored, and SetLeftView wires the normal buttons again.
            if (OnSelectCardButton != null) OnSelectCardButton.EnableStater(true);
            if (reset == true)
            {
                for (int i = 0; i < ObjList.Count; i++)
                {
                    UnityEngine.Object.Destroy(ObjList[i]);
                }
                ObjList.Clear();
                GetCardData();
                SetRightView();
                SetLeftView();
                _scrollPanel.ObjGride.repositionNow = true;
                _scrollPanel.ReSetScrollViewControlView();
                reset = false;
            }
            RightBtn.gameObject.SetActive(true);
            UseBtn.onClick.Clear();
            OkBtn.onClick.Clear();
            CancelBtn.onClick.Clear();
            BreakBtn_white.onClick.Clear();
            BreakBtn_green.onClick.Clear();
            EnableBtn_ColorCollider(BreakBtn);
            UseBtn.gameObject.SetActive(true);
            OkBtn.gameObject.SetActive(false);
            CancelBtn.gameObject.SetActive(false);
            BreakBtn_white.gameObject.SetActive(false);
            BreakBtn_green.gameObject.SetActive(false);
            LockBtn.gameObject.SetActive(true);
            SetLeftView();
        }
    }


    /// <summary>
    /// 初始動畫設定
    /// </summary>
    private void ChangePageInit()
    {
        // Tab switch and refresh after an equip reply. ScrollPanelItem is emptied first, so
        // CancelCurrentMode's per-tile loop has nothing to do here, and the labels are blanked
        // when the new list is empty. An open mode is cancelled, its coroutine redrawing the left
        // side a frame later; otherwise SetLeftView runs at once. The grid is then rebuilt for the
        // new list.
        OnSelectCardButton = null;
        OnSelectCard = null;
        ScrollPanelItem.Clear();
        if (GetDataList().Count <= 0)
        {
            TitleLabel.text = string.Empty;
            ItemTipBoxLabel.text = string.Empty;
            ItemValue1Label.text = string.Empty;
            ItemValue2Label.text = string.Empty;
            ItemValue3Label.text = string.Empty;
            ItemValue4Label.text = string.Empty;
        }
        if (IsSellMode)
        {
            CancelCurrentMode();
        }
        else if (IsBreakMode)
        {
            CancelCurrentMode();
        }
        else if (IsEquipmentMode)
        {
            CancelCurrentMode();
        }
        else
        {
            SetLeftView();
        }
        SetRightView();
    }

    /// <summary>
    /// 取消目前狀態的按鈕
    /// </summary>
    private void CancelCurrentModeBtn()
    {
        // Debounced wrapper so UseBtn can cancel equip mode.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CancelCurrentMode();
        }

    }
    /// <summary>
    /// 分解按鈕後的取消按鈕
    /// </summary>
    private void fromBreakModeBack()
    {
        // Cancel for both the sell and break views. It replays the slide-in, locks BreakBtn for 15
        // frames, gives CardButtonClick and a white rank icon back to tiles the break view had
        // disabled (in use or Valuable), clears markers and remove buttons, then cancels the mode.
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStepForSendMessage();
            RightWindow.transform.localPosition = new Vector3(550, 0, 0);
            TweenPosition.Begin(RightWindow, 0.2f, Vector3.zero);
            RightViewPoint.transform.localPosition = new Vector3(-800, -60, -5);
            TweenPosition.Begin(RightViewPoint, 0.2f, new Vector3(-200, -60, -5));
            BreakBtn.collider.enabled = false;
            CDaemon.CallAfterFrames(15, () =>
            {
                BreakBtn.collider.enabled = true;
            });
            ScrollPanelItem.ForEach(X =>
            {
                if (X.IsUsing || X.ButtonCard.Valuable)
                {
                    EnableBtn(X.uiButton, CardButtonClick);
                    X.rankIcon.GetComponent<UISprite>().color = Color.white;
                }
                X.EnableStater(false);
                X.gameObject.GetComponent<BreakIncrease>().BreakDecrease.SetActive(false);
            });
            CancelCurrentMode();
        }
    }

    /// <summary>
    /// END目前模式
    /// </summary>
    private void CancelCurrentMode()
    {
        // Leaves whatever mode is set and returns to the normal view. Leaving break mode clears
        // both toggles and destroys the material tiles and the selection; leaving equip mode sets
        // reset so the normal view reloads the gear grid in place of the Surpass list, and
        // destroys the take-off tile.
        if (IsSellMode)
        {
            IsSellMode = false;
            TotalSellCoin = 0;
        }
        if (IsBreakMode)
        {
            IsBreakMode = false;
            isBreak_white = false;
            isBreak_green = false;
            BreakBtn_white.GetComponent<UIToggle>().value = isBreak_white;
            BreakBtn_green.GetComponent<UIToggle>().value = isBreak_green;
            oneBreakCount = 0;
            for (int i = 0; i < LeftInitObject.Count; i++)
            {
                if (LeftInitObject[i].gameObject != null)
                {
                    UnityEngine.Object.DestroyImmediate(LeftInitObject[i].gameObject);
                }
            }
            BreakInitList.Clear();
            LeftInitObject.Clear();
            BreakList.Clear();
        }
        if (IsEquipmentMode)
        {
            IsEquipmentMode = false;
            reset = true;
            OnSelectCard = null;
            // Unity's bool test on an object is false both for null and for a destroyed button.
            if (ReleaseWeaponButton)
            {
                UnityEngine.Object.DestroyImmediate(ReleaseWeaponButton.gameObject);
            }
            UseBtnLabel.color = UseBtn.defaultColor;
        }
        // Each tracked tile takes clicks again with normal colours; the view applied next may grey
        // some of them again.
        for (int i = 0; i < ScrollPanelItem.Count; i++)
        {
            if (ScrollPanelItem[i] != null)
            {
                ScrollPanelItem[i].collider.enabled = true;
                EnableBtn_OnlyColor(ScrollPanelItem[i].uiButton);
            }
        }
        isSelectFull = false;
        IEChangViewMode();
    }


    /// <summary>
    /// 等待ＵＩ離開
    /// </summary>
    private void OnLeave()
    {
        // CleanUp runs here, after the slide-out, rather than at the button press.
        CleanUp();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    /// <summary>
    /// 抹除指定物件陣列
    /// </summary>
    /// <param name="data"></param>
    private void DestoryObj(List<CardButton> data)
    {
        // Destroys each tile's GameObject, which Unity defers to the end of the frame, and empties
        // the list at once.
        foreach (CardButton obj in data)
        {
            UnityEngine.Object.Destroy(obj.gameObject);
        }
        data.Clear();
    }

    /// <summary>
    /// 抹除指定物件陣列
    /// </summary>
    /// <param name="data"></param>
    private void DestoryObj(IList data)
    {
        // Each element is cast to GameObject before being destroyed, then the list is emptied.
        foreach (object obj in data)
        {
            UnityEngine.Object.Destroy(obj as GameObject);
        }
        data.Clear();
    }

    /// <summary>
    /// 清除陣列
    /// </summary>
    /// <param name="Listobj"></param>
    private void ClearList(IList Listobj)
    {
        // Only the contents are cleared; setting the parameter to null does not change the
        // caller's field, which still refers to the same, now empty, list.
        Listobj.Clear();
        Listobj = null;
    }

    /// <summary>
    /// 賦予城靈名字顏色
    /// </summary>
    /// <param name="SurpassName">城靈名字</param>
    /// <param name="Quality">品質顏色</param>
    /// <returns></returns>
    private string setSurpassNameColor(string SurpassName, int Quality)
    {
        // Wraps the name in an NGUI colour tag chosen by quality and closes it with [-]; Quality
        // must be 0 to 5, or the array index throws.
        string[] color = { "[ffffff]", "[00e600]", "[0096ff]", "[d200ff]", "[fAff00]", "[ffb400]" };
        return color[Quality] + SurpassName + "[-]";
    }
    #endregion
}
