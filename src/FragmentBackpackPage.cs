/*
 * Runs a backpack page that lists owned cards, filtered by usage code into three tabs, and lets
 * the player synthesize, sell or break them down. Show builds the UI from a prefab,
 * MergewidgetCollector binds widgets by index, GetCardData splits the card album into three lists,
 * and SetLeftView and SetRightView fill the detail pane and the scroll list. Selection state
 * (OnSelectCard, OnSelectCardButton) and the mode flags IsSellMode and IsBreakMode are shared by
 * nearly every handler. Entering sell or break mode and cancelling both go through the
 * ChangViewMode coroutine, and server replies come back through OnSoldCardWithAmount and
 * OnSellCardWithAmount, which patch or rebuild the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game;
public class FragmentBackpackPage : UIPageManager.UIPage
{
    #region --UI variable
    private UIPageManager manager;

    private WidgetsCollector widgetCollector;

    private GameObject panel;

    private GameObject content;

    private GameObject aniTop;

    private GameObject RightViewPoint;
    private GameObject LeftViewPoint;
    private GameObject CardBtnPoint;
    private GameObject ItemView;
    private GameObject EquipView;

    private UIButton UseBtn;
    private UIButton LeftBtn;
    private UIButton MidBtn;
    private UIButton RightBtn;
    private UIButton OkBtn;
    private UIButton CancelBtn;
    private UIButton BreakBtn;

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

    private GameObject BackPackInfoView;

    private GameObject SellBreakView;
    private UIGrid SelectCardButtonList;
    private UILabel SelectCardCount;
    private UILabel WeaponSellTip;
    private GameObject TotalCoin;
    private UILabel CoinLabel;

    private ScrollPanel _scrollPanel;
    private CardButton CardBtn;

    private GameObject RightWindow;

    private GameObject NoDataLabel;
    #endregion --UI variable

    #region --Data variable
    /// <summary>
    /// Selected tab: GetDataList maps 0 to CardListShow_Equipment, 1 to CardListShow_Consumables
    /// and 2 to CardListShow_Evolution; any other value yields a fresh empty list.
    /// </summary>
    private int m_iCamp_Fragment;
    /// <summary>
    /// The highlighted scroll item for OnSelectCard. It can be null while OnSelectCard is set, for
    /// example after SetLeftView picks the first card through SetCardButton(Card), which sets no
    /// button.
    /// </summary>
    private CardButton OnSelectCardButton;
    /// <summary>
    /// The card whose details the left pane shows and whose entry synthesis, sell and break
    /// handlers act on.
    /// </summary>
    private Card OnSelectCard;
    /// <summary>
    /// CardButton of each scroll item filled by InputData(int). Clearing it drops references only,
    /// because the objects themselves are held in ObjList.
    /// </summary>
    private List<CardButton> ScrollPanelItem = new List<CardButton>();
    /// <summary>
    /// GameObjects returned by the scroll panel's backpackinit. InputData(int) indexes into it with
    /// the same index it uses for GetDataList, so both must stay in the same order.
    /// </summary>
    private List<GameObject> ObjList = new List<GameObject>();
    private List<Card> CardListShow_Equipment = new List<Card>();
    private List<Card> CardListShow_Consumables = new List<Card>();
    private List<Card> CardListShow_Evolution = new List<Card>();
    /// <summary>
    /// Clone buttons in the selection tray during sell mode; SellItemEnter sends one entry per
    /// clone.
    /// </summary>
    private List<CardButton> SellList = new List<CardButton>();
    /// <summary>
    /// Cloned cards chosen for breaking, each carrying the chosen quantity as its Amount;
    /// AfterChooseCount replaces the entry for the selected InfoID on every change.
    /// </summary>
    private List<Card> BreakList = new List<Card>();

    /// <summary>
    /// When both flags are false, ChangViewMode restores the normal synthesis view.
    /// </summary>
    private bool IsSellMode;
    private bool IsBreakMode;
    /// <summary>
    /// Coin total shown in CoinLabel: adjusted per clone in sell mode and recomputed from zero on
    /// each change in break mode.
    /// </summary>
    private int TotalSellCoin;
    /// <summary>
    /// Reward preview totals built by BreakInitInput, one Card per reward InfoID with the summed
    /// amount; entries are zeroed, not removed, when the preview is recomputed.
    /// </summary>
    private List<Card> BreakInitList = new List<Card>();
    /// <summary>
    /// Reward preview buttons created by BreakInitObj; destroyed and rebuilt on every quantity
    /// change and on cancel.
    /// </summary>
    private List<CardButton> LeftInitObject = new List<CardButton>();
    /// <summary>
    /// Maps each BreakList card to the reward cards listed for it in ItemSellTable.
    /// </summary>
    private Dictionary<Card, List<Card>> BreakInit = new Dictionary<Card, List<Card>>();
    /// <summary>
    /// Long-press inputs read by Update. They are public and this class only reads them, so
    /// hold-to-repeat in break mode depends on other components setting them.
    /// </summary>
    public bool BtnPressed;
    public bool isIncrease;
    public bool isDecrease;
    /// <summary>
    /// PressTime counts seconds since the last repeat step and TotalPressTime since the hold began;
    /// both go back to 0 whenever BtnPressed is false.
    /// </summary>
    private float PressTime;
    private int chooseCount;
    public CardButton onPressCardBtn;
    /// <summary>
    /// Set before CancelCurrentMode when the inventory changed on the server; the next normal-mode
    /// pass of ChangViewMode destroys and rebuilds the whole list and clears it again.
    /// </summary>
    private bool reset;
    /// <summary>
    /// True once 12 break entries are chosen and the unchosen items were disabled; cleared when the
    /// count falls back to 11 or on cancel.
    /// </summary>
    private bool isSelectFull;
    /// <summary>
    /// Quantity used for a new sell clone or break entry: in sell mode it is taken from MsgBox when
    /// one is set, in break mode from the button's chooseCount.
    /// </summary>
    private int OnChooseQuantity;
    private float TotalPressTime;
    #endregion

    #region --Obj variable
    private UIMessageBox MsgBox;
    #endregion --Obj variable

    #region --Instantiate
    public FragmentBackpackPage() { }
    public override string Name { get { return "FragmentBackpackPage"; } }
    #endregion --Instantiate

    #region --Virtual (override)
    /// <summary>
    /// Destroys the whole page hierarchy at once, so a later Show finds panel null and rebuilds
    /// everything, including widget bindings and data.
    /// </summary>
    public override void Hide()
    {
        DestroyImmediate(panel);
        panel = null;
    }

    /// <summary>
    /// Reads the component from panel, so it is usable only after Show has created panel; Show
    /// relies on this right after creating it to set the depth.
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

    #region --Main
    /// <summary>
    /// Reuses an existing panel by reactivating it, which leaves lists and views as they were;
    /// otherwise it builds everything. The build order matters: widgets are bound before any view
    /// uses them, and SetaniTop resets the tab to 0 before SetLeftView and SetRightView read
    /// GetDataList.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.topFrame.PushTopObj();
        if (panel != null)
        {
            panel.SetActive(true);
        }
        else
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "BackpackPagePanel";
            panel.AddComponent<UIPanel>();

            PagePanel.depth = 15;
            content = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/BackpackContents_v2") as GameObject);
#region --blur
            GameObject blurObj = NGUITools.AddChild(content);
            blurObj.AddComponent<BlurObj>();
#endregion 
                // The content gets its own UIPanel at the same depth as the page panel.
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
    /// Hides content without destroying it and forgets the selection, so UnFakeHiding later starts
    /// with the first card of the current tab.
    /// </summary>
    private void FakeHiding()
    {
        OnSelectCard = null;
        OnSelectCardButton = null;
        content.SetActive(false);
    }
    /// <summary>
    /// Rebuilds the three lists from the album before redrawing, so counts changed while hidden are
    /// picked up.
    /// </summary>
    private void UnFakeHiding()
    {
        content.SetActive(true);
        GetCardData();
        SetRightView();
        SetLeftView();       
    }

    /// <summary>
    /// Called before leaving the page: drops selection and modes, empties the data lists, and
    /// destroys the scroll items and sell tray clones. ScrollPanelItem is only cleared because its
    /// buttons live on the same objects destroyed through ObjList.
    /// </summary>
    private void CleanUp()
    {
        OnSelectCard = null;
        OnSelectCardButton = null;

        IsSellMode = false;
        IsBreakMode = false;

        ClearList(BreakInitList);
        ClearList(LeftInitObject);
        ClearList(BreakList);

        ClearList(CardListShow_Consumables);
        ClearList(CardListShow_Evolution);
        ClearList(CardListShow_Equipment);
        ClearList(ScrollPanelItem);

        DestoryObj(ObjList);
        DestoryObj(SellList);
    }


    /// <summary>
    /// Re-reads the card album and sorts owned cards (Amount above 0) into the three tab lists by
    /// usage code; null cards and cards matching no code are skipped. Equipment matches the usage
    /// divided by 100 and floored, e.g. usage 901205 gives 9012.05, floored to 9012, which is in
    /// the list; the other two lists match the whole usage value.
    /// </summary>
    private void GetCardData()
    {
        List<Card> CardList = MainUIGeneral.GetCardAlbumList();
        List<int> EquipmentList = new List<int> { 9011, 9012, 9013 };
        List<int> ValuablesList = new List<int> { 900007 };
        List<int> EvolutionList = new List<int> { 900009 };

        ClearList(CardListShow_Equipment);
        ClearList(CardListShow_Consumables);
        ClearList(CardListShow_Evolution);

        foreach (Card card in CardList)
        {
            if (card != null)
            {
                if (card.Amount > 0)
                {
                    if (EquipmentList.Contains(Mathf.FloorToInt(card.Info.Usage / 100f)))
                    {
                        CardListShow_Equipment.Add(card);
                    }
                    else if (ValuablesList.Contains(card.Info.Usage))
                    {
                        CardListShow_Consumables.Add(card);
                    }
                    else if (EvolutionList.Contains(card.Info.Usage))
                    {
                        CardListShow_Evolution.Add(card);
                    }
                }
            }
        }
        // The sorted list returned by SortCards is what gets stored, so the fields may point to
        // new list objects after each call and older references to them go stale.
        CardListShow_Equipment = CardSorting.SortCards(CardListShow_Equipment, SortType.Camp);
        CardListShow_Consumables = CardSorting.SortCards(CardListShow_Consumables, SortType.Camp);
        CardListShow_Evolution = CardSorting.SortCards(CardListShow_Evolution, SortType.Camp);
    }
    private void MergewidgetCollector()
    {
        // Every widget comes from the prefab's WidgetsCollector by fixed index, so these indices
        // must follow the order of that collection. The ternary guards only against a missing
        // collector; a wrong index or a non-GameObject entry gives null, and the following
        // GetComponent call then throws.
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

        UseBtnLabel = widgetCollector ? (widgetCollector.collects[9] as GameObject).GetComponent<UILabel>() : null;
        LeftBtnLabel = widgetCollector ? (widgetCollector.collects[10] as GameObject).GetComponent<UILabel>() : null;
        MidBtnLabel = widgetCollector ? (widgetCollector.collects[11] as GameObject).GetComponent<UILabel>() : null;
        RightBtnLabel = widgetCollector ? (widgetCollector.collects[12] as GameObject).GetComponent<UILabel>() : null;
        OkBtnLabel = widgetCollector ? (widgetCollector.collects[13] as GameObject).GetComponent<UILabel>() : null;
        CancelBtnLabel = widgetCollector ? (widgetCollector.collects[14] as GameObject).GetComponent<UILabel>() : null;
        TitleLabel = widgetCollector ? (widgetCollector.collects[17] as GameObject).GetComponent<UILabel>() : null;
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

        // The left-pane card button is a separate instance of the same prefab the scroll list
        // uses, placed under CardBtnPoint.
        CardBtn = NGUITools.AddChild(CardBtnPoint, Resources.Load("UILocal/Prefabs/BackPackCardButton") as GameObject).GetComponent<CardButton>();

        RightBtnLabel.text = CommonData.Instance.TranslatedString(5000145);
        MidBtnLabel.text = CommonData.Instance.TranslatedString(5000145);
    }

    /// <summary>
    /// Builds the title bar with three tabs. The name, sprite and callback arrays are matched by
    /// position, so tab 0 runs ShowGeneral, tab 1 ShowEquipment and tab 2 ShowNormalItem; the bar's
    /// two navigation actions are BackBtnClick and GotoMainPage.
    /// </summary>
    private void SetaniTop()
    {
        m_iCamp_Fragment = 0;
        UIGeneralTopTitle top = null;
        string[] btnName = { CommonData.Instance.TranslatedString(5040231), CommonData.Instance.TranslatedString(5040232), CommonData.Instance.TranslatedString(5040233) };
        string[] spriteBtnName = { "battlepage", "elitepage", "battlepage2" };
        List<EventDelegate.Callback> Btncb = new List<EventDelegate.Callback> { ShowGeneral, ShowEquipment, ShowNormalItem };
        top = UIGeneralTopTitle.ShowTop(content, CommonData.Instance.TranslatedString(5040203), BackBtnClick, GotoMainPage, btnName, spriteBtnName, Btncb, 3);
        top.gameObject.name = "Ani_Top";
        aniTop = top.gameObject;
    }

    /// <summary>
    /// Leaves for the main page without the click lock: clears state first, slides the title bar,
    /// top frame, right window, scroll area and break button off screen over 0.2 s, then switches
    /// page after 0.22 s so the tweens finish first.
    /// </summary>
    private void GotoMainPage()
    {
        CleanUp();
        CourseManager.Instance.NextStepForSendMessage();

        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024, 0, 0));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
        // Target x is half the screen width minus 905; on a 1280-wide screen that is 640 - 905 =
        // -265.
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + (Main.Instance.GetGameeScreenSize().x / 2 - 888 - 17), Main.Instance.GetGameeScreenSize().y / 2 + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2 + 120, 0));

        TweenPosition.Begin(RightWindow, 0.2f, new Vector3(550, 0, 0));
        TweenPosition.Begin(RightViewPoint, 0.2f, new Vector3(-800, -60, -5));
        TweenPosition.Begin(BreakBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2 + 120, Main.Instance.GetGameeScreenSize().y / 2, 0));

        // Invoke looks the method up by its name string, so renaming LeaveToMainPage breaks this
        // call without a compile error.
        Invoke("LeaveToMainPage", 0.22f);
    }

    /// <summary>
    /// Pops every page above index 0 and then pushes MainPage.
    /// </summary>
    private void LeaveToMainPage()
    {
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    /// <summary>
    /// Fills the left pane for OnSelectCard, which must be non-null and have entries keyed by its
    /// InfoID in ItemSynthesisTable and CardAppearanceTable. The left card button is filled without
    /// a click handler.
    /// </summary>
    private void SetLeftViewInfo()
    {
        InputData(CardBtn.gameObject, OnSelectCard, false);
        SynCountLabel.gameObject.SetActive(true);
		SynCountLabel.text = string.Format(MainUIGeneral.FormatString(5000209), CommonData.Instance.ItemSynthesisTable.Data[OnSelectCard.InfoID].FragmentAmount);
		ItemTipBoxLabel.text = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[OnSelectCard.InfoID].Introduction);
        TitleLabel.text = OnSelectCard.Info.Name;
        CardBtnLabel.text = string.Format(MainUIGeneral.FormatString(5000208), OnSelectCard.Amount.ToString());//持有數量
    }

    /// <summary>
    /// Redraws the left pane for the current tab. An empty tab hides the pane, shows the no-data
    /// text and returns before any button is wired. Otherwise it keeps the current selection if
    /// there is one or selects the first card of the tab, wires MergeFragment to the Use button and
    /// enables the break button.
    /// </summary>
    private void SetLeftView()
    {
        EquipView.SetActive(false);

        if (GetDataList().Count <= 0)
        {
            LeftViewPoint.SetActive(false);
            NoDataLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5040279);
            return;
        }
        NoDataLabel.GetComponent<UILabel>().text = string.Empty;
        LeftViewPoint.SetActive(true);
        UseBtn.gameObject.SetActive(true);
        BreakBtn.gameObject.SetActive(true);
        EventDelegate.Add(UseBtn.onClick, MergeFragment);

        if (GetDataList().Count > 0)
        {
            if (OnSelectCard != null)
            {
                SetCardButton(OnSelectCard);
                SynCountLabel.gameObject.SetActive(true);
                SynCountLabel.text = string.Format(MainUIGeneral.FormatString(5000209), CommonData.Instance.ItemSynthesisTable.Data[OnSelectCard.InfoID].FragmentAmount);
            }
            else
            {
                // SetCardButton(Card) sets OnSelectCard, so the amount label below reads the newly
                // selected first card.
                SetCardButton(GetDataList()[0]);
                SynCountLabel.gameObject.SetActive(true);
                SynCountLabel.text = string.Format(MainUIGeneral.FormatString(5000209), CommonData.Instance.ItemSynthesisTable.Data[GetDataList()[0].InfoID].FragmentAmount);
            }
            EnableBreakCardBtn();
            CardBtnLabel.text = string.Format(MainUIGeneral.FormatString(5000208), OnSelectCard.Amount.ToString());//持有數量
            UseBtnLabel.text = CommonData.Instance.TranslatedString(5040243);
        }
        else
        {
            DisableLeftCardBtn();
            DisableBreakCardBtn();
            CardBtnLabel.text = string.Empty;
            TitleLabel.text = string.Empty; ;
            ItemTipBoxLabel.text = string.Empty; ;
            CardBtn.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Rebuilds the scroll list for the current tab. Item filling is handed to the scroll panel
    /// through the InputData callback, positioning waits one frame, and the slide-in tweens run on
    /// the second frame, after SetRightItemPosition.
    /// </summary>
    private void SetRightView()
    {
        if (ScrollPanelItem.Count > 0)
        {
            // Only references are dropped here; the old item objects are not destroyed by this
            // method.
            ScrollPanelItem.Clear();
        }
        //直接創建cardBtn，控件內容與下層cardBtn重複(解除對其他聲明的依賴)
        GameObject objBackpack = Resources.Load("UILocal/Prefabs/BackPackCardButton") as GameObject;
        // The InputData overload that takes an index reads ObjList, so it needs ObjList to already
        // hold the objects returned by this call when it runs.
        ObjList = _scrollPanel.backpackinit(GetDataList().Count, objBackpack, UIScrollView.Movement.Vertical, UIWidget.Pivot.Top, true, InputData);
        CDaemon.CallAfterFrames(1, SetRightItemPosition);
        CDaemon.CallAfterFrames(2,
        delegate ()
        {
            // Each tween is preceded by a snap to its start position, so every entry slides in
            // from the same offsets: the window from x 550 to 0 and the scroll area from -800 to
            // -200.
            RightWindow.transform.localPosition = new Vector3(550, 0, 0);
            TweenPosition.Begin(RightWindow, 0.2f, new Vector3(0, 0, 0));
            RightViewPoint.transform.localPosition = new Vector3(-800, -60, -5);
            TweenPosition.Begin(RightViewPoint, 0.2f, new Vector3(-200, -60, -5));
            // The break button starts 120 units past half the screen width and slides to half the
            // width; on a 1280-wide screen that is x 760 to 640.
            BreakBtn.gameObject.transform.localPosition = new Vector3(Main.Instance.GetGameeScreenSize().x / 2 + 120, Main.Instance.GetGameeScreenSize().y / 2, 0);
            TweenPosition.Begin(BreakBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, Main.Instance.GetGameeScreenSize().y / 2, 0));

            return;
        });
    }

    /// <summary>
    /// Moves the item container by (-200, 180) and sets the clip offset to the opposite values
    /// (200, -180).
    /// </summary>
    private void SetRightItemPosition()
    {
        _scrollPanel.ObjParent.transform.localPosition = new Vector3(-200, 180, -5);
        _scrollPanel.Panel.clipOffset = new Vector2(200, -180);
    }

    /// <summary>
    /// Fills a card button for display with the amount, surpass point, star and level hidden. With
    /// isbtn true it also highlights the button when it shows OnSelectCard and wires
    /// CardButtonClick; the direct calls here pass false, for the left pane and the reward
    /// previews.
    /// </summary>
    private void InputData(GameObject item, Card Data, bool isbtn = false)
    {
        if (item.activeSelf == false) { item.SetActive(true); }
        CardButton cardBtn = item.GetComponent<CardButton>();
        CardButton.Property property = new CardButton.Property();
        // Main.Instance.isLongPress is a global flag, and both overloads set it on every fill.
        Main.Instance.isLongPress = true;
        property.card = Data;
        property.enableState = CardEnable.Normal;
        property.isUsing = false;
        property.sortType = SortType.Camp;
        property.isLockShow = false;
        property.isAmountShow = false;
        cardBtn.ShowCardButton(property, false);
        cardBtn.EnableSurpassPoint(false);
        cardBtn.starIcon.SetActive(false);
        cardBtn.cardLV.enabled = false;
        cardBtn.cardLVBackGround.enabled = false;
        if (isbtn)
        {
            if (OnSelectCard != null && OnSelectCard == Data)
            {
                cardBtn.EnableStater(true);
                OnSelectCardButton = cardBtn;
            }
            EventDelegate.Add(cardBtn.uiButton.onClick, CardButtonClick);
        }
    }
    /// <summary>
    /// Per-item fill for the scroll list at position index of both ObjList and GetDataList. It
    /// links the item's BreakIncrease and BreakDecrease components back to this page, wires the
    /// decrease button to Decrease and the item click to CardButtonClick, shrinks the item to 0.8
    /// scale, records it in ScrollPanelItem and highlights it if it shows OnSelectCard.
    /// </summary>
    private void InputData(int index)
    {
        CardButton cardBtn = ObjList[index].GetComponent<CardButton>();
		BreakIncrease breakIncrease=ObjList[index].GetComponent<BreakIncrease>();
		breakIncrease.parent=this.gameObject;
		breakIncrease.pageType=3;
		BreakDecrease breakDecrease=breakIncrease.BreakDecrease.GetComponent<BreakDecrease>();
		breakDecrease.parent=this.gameObject;
		breakDecrease.pageType=3;
		UIButton uIButton=breakDecrease.gameObject.GetComponent<UIButton>();
		EventDelegate.Add(uIButton.onClick,Decrease);
        ObjList[index].gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

        ScrollPanelItem.Add(cardBtn);

        CardButton.Property property = new CardButton.Property();
        Main.Instance.isLongPress = true;
        property.card = GetDataList()[index];
        property.enableState = CardEnable.Normal;
        property.isUsing = false;
        property.sortType = SortType.Camp;
        property.isLockShow = false;
        property.isAmountShow = true;
        cardBtn.ShowCardButton(property, false);
        cardBtn.EnableSurpassPoint(false);
        cardBtn.starIcon.SetActive(false);
        cardBtn.cardLV.enabled = false;
        cardBtn.cardLVBackGround.enabled = false;
        EventDelegate.Add(cardBtn.uiButton.onClick, CardButtonClick);
        if (OnSelectCard != null&&OnSelectCard == GetDataList()[index])
        {
            cardBtn.EnableStater(true);
            OnSelectCardButton = cardBtn;
        }
    }
    #endregion

    #region --Prepage
    /// <summary>
    /// Each tab handler records the click, highlights its tab, sets m_iCamp_Fragment and calls
    /// ChangePageInit to redraw both panes; this one selects tab 0.
    /// </summary>
    private void ShowGeneral()
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.FragmentPage, UIButtonRecordTable.buttonName.enterFrag_EquipPage, false);
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(0);
        m_iCamp_Fragment = 0;
        ChangePageInit();
    }

    /// <summary>
    /// Selects tab 1, which GetDataList maps to CardListShow_Consumables.
    /// </summary>
    private void ShowEquipment()
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.FragmentPage, UIButtonRecordTable.buttonName.enterFrag_ConsumPage, false);
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(1);
        m_iCamp_Fragment = 1;
        ChangePageInit();
    }

    /// <summary>
    /// Selects tab 2, which GetDataList maps to CardListShow_Evolution.
    /// </summary>
    private void ShowNormalItem()
    {
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.FragmentPage, UIButtonRecordTable.buttonName.enterFrag_EvoluPage, false);
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(2);
        m_iCamp_Fragment = 2;
        ChangePageInit();
    }
    #endregion

    #region -- 合成邏輯 --
    /// <summary>
    /// Synthesizes the selected card. It runs only while SelfData.IsClickBtn is false and sets that
    /// flag before Main.BtnClickCD. With fewer owned than the table's FragmentAmount, e.g. 7 owned
    /// of 10 needed, it only shows a tip. Otherwise it previews the resulting item (ItemID with the
    /// table's Amount) in a confirm dialog; on confirm FragmentSummon is sent, and a successful
    /// reply refreshes the counts through OnSellCardWithAmount.
    /// </summary>
    private void MergeFragment()
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            ItemSynthesis item_synthesis = CommonData.Instance.ItemSynthesisTable.Data[OnSelectCard.Info.ID];
            if (OnSelectCard.Amount < item_synthesis.FragmentAmount)
            {
                AllTip MsgRewardView = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
                MsgRewardView.ShowTip(CommonData.Instance.TranslatedString(5040253));
            }
            else
            {
                Card CardCost = MainUIGeneral.GenerateDefaultCard(item_synthesis.ItemID);
                CardCost.Amount = item_synthesis.Amount;
                UIMessageBox.Show(panel.transform.parent.gameObject,
                CommonData.Instance.TranslatedString(5040251),
                CommonData.Instance.TranslatedString(5040252),
                CommonData.Instance.TranslatedString(5000014),
                delegate ()
                {
                    MessageHandler.FragmentSummon(OnSelectCard.Info.ID, delegate (bool ok, string msg, Card card)
                    {
                        if (ok)
                        {
                            // OnSellCardWithAmount never reads its message argument, so null is
                            // passed.
                            OnSellCardWithAmount(null);
                        }
                    });
                },
                CommonData.Instance.TranslatedString(5000023),
                delegate ()
                {
                    return;
                },
                new List<Card> { CardCost });
            }
        }
    }
    #endregion

    #region -- 賣出邏輯 --
    /// <summary>
    /// Enters sell mode under the click lock; the view switch happens one frame later inside
    /// ChangViewMode.
    /// </summary>
    private void SellItem()
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            IsSellMode = true;
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            IEChangViewMode();
        }
    }
    /// <summary>
    /// Sends every card in the sell tray in one SellCard request, with IDs and amounts in parallel
    /// lists. Fragment cards send their InfoID as a string and other cards their own ID, and the
    /// fragment flag is true when any fragment is included. If any card has no ItemSellTable entry,
    /// a message box is shown and nothing is sent.
    /// </summary>
    private void SellItemEnter()
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();


            if (SellList.Count <= 0) { return; }
            List<Card> Data = new List<Card>();
            List<string> cardID = new List<string>();
            List<int> cardAmount = new List<int>();
            int sellCoin = 0;
            bool isContainsS = false;
            bool fragment = false;
            for (int i = 0; i < SellList.Count; i++)
            {
                Data.Add(SellList[i].ButtonCard);
                if(Data[i].Info.Type == CardType.Fragment)
                {
                    cardID.Add(Data[i].InfoID.ToString());
                    fragment = true;
                }
                else
                {
                    cardID.Add(Data[i].ID);
                }
                cardAmount.Add(Data[i].Amount);
                if (Data[i].Star >= 3)
                {
                    isContainsS = true;
                }
                if (CommonData.Instance.ItemSellTable.Data.ContainsKey(Data[i].Info.ID))
                {
                    ItemSell ItemSell = CommonData.Instance.ItemSellTable.Data[Data[i].Info.ID];
                }
                else
                {
                    UIMessageBox.Show(PagePanel, "Tip", "Not this Item", "Yes",
                     delegate ()
                     {
                         return;
                     });
                    return;
                }
            }
            // The listener is set before the request goes out so the reply reaches
            // OnSoldCardWithAmount.
            Game.GameApp.Instance.MsgHandler.Listener.OnSoldCardWithAmount = new MsgListener.Callback(OnSoldCardWithAmount);
            Game.GameApp.Instance.MsgHandler.SellCard(cardID, cardAmount, false, fragment);
        }
    }
    /// <summary>
    /// Refreshes the selected item after synthesis; OnSelectCard needs a matching scroll item. If
    /// its card object is no longer in the album, a full rebuild is triggered through reset and
    /// CancelCurrentMode. Otherwise fragment counts are re-read from SelfData.fragment. When the
    /// count falls below the synthesis requirement, the item and the Use button are greyed, and
    /// CardButtonClick is added back because DisableRightBtn clears the item's click handlers.
    /// </summary>
    private void OnSellCardWithAmount(WebMsg msg)
    {
        CardButton target = ScrollPanelItem.Find((CardButton p) => {
            if (p == null)
                return false;
            return p.ButtonCard.Info.ID == OnSelectCard.Info.ID;
        });
        if (!Game.GameApp.Instance.SelfData.CardAlbum.ContainsValue(target.ButtonCard))
        {
            reset = true;
            CancelCurrentMode();
            // repositionNow makes the NGUI grid lay out its children again on its next update.
            _scrollPanel.ObjGride.repositionNow = true;
            _scrollPanel.ReSetScrollViewControlView();
            return;
        }
        if (target.ButtonCard.Info.Type == CardType.Fragment)
        {
            target.ButtonCard.Amount = Game.GameApp.Instance.SelfData.fragment[target.ButtonCard.Info.ID];
        }
        if (target.ButtonCard.Amount < CommonData.Instance.ItemSynthesisTable.Data[target.ButtonCard.InfoID].FragmentAmount)
        {
            DisableRightBtn(target.uiButton);
            DisableLeftCardBtn();
            EventDelegate.Add(target.uiButton.onClick, CardButtonClick);
        }
        CardBtnLabel.text = string.Format(MainUIGeneral.FormatString(5000208), target.ButtonCard.Amount.ToString());//持有數量
        target.CardAmountText = target.ButtonCard.Amount.ToString();
        // Restores full opacity of every item's amount label.
        ScrollPanelItem.ForEach(delegate (CardButton X)
        {
            if (X != null)
            {
                X._cardAmount.alpha = 1;
            }
        });
    }
	/// <summary>
	/// Handles the reply to both SellItemEnter and BreakItemEnter. It sets reset and calls
	/// CancelCurrentMode first; the coroutine started there yields one frame, so the updates below
	/// apply to the current objects and the full rebuild comes on the next frame. Fragments read
	/// their new count from SelfData.fragment and are removed from ObjList, ScrollPanelItem and the
	/// tab list, then destroyed, when it is 0 or below. Other cards are removed the same way when
	/// their card object left the album and their Amount is at most 0.
	/// </summary>
	private void OnSoldCardWithAmount(WebMsg msg)
    {
		CardButton target = ScrollPanelItem.Find((CardButton p) => {
            if (p == null)
                return false;
            return p.ButtonCard.Info.ID == OnSelectCard.Info.ID;
        });
        reset = true;
		CancelCurrentMode();
        if(target.ButtonCard.Info.Type == CardType.Fragment)
        {
            if (Game.GameApp.Instance.SelfData.fragment[target.ButtonCard.Info.ID] > 0 )
            {
                target.ButtonCard.Amount = Game.GameApp.Instance.SelfData.fragment[target.ButtonCard.Info.ID];
                CardBtnLabel.text = string.Format(MainUIGeneral.FormatString(5000208), target.ButtonCard.Amount.ToString());//持有數量
                target.CardAmountText = target.ButtonCard.Amount.ToString();
                ScrollPanelItem.ForEach(delegate (CardButton X)
                {
                    if(X!=null)
                    {
                        X._cardAmount.alpha =1;
                    }
                });
            }
            else
            {
                target.ButtonCard.Amount = Game.GameApp.Instance.SelfData.fragment[target.ButtonCard.Info.ID];
                if (target.ButtonCard.Amount <= 0)
                {
                    ObjList.Remove(target.gameObject);
                    ScrollPanelItem.Remove(target);
                    // GetDataList returns the live tab list, so this also removes the card from
                    // the stored data.
                    GetDataList().Remove(target.ButtonCard);
                    DestroyImmediate(target.gameObject);
                }
                SetLeftView();
                _scrollPanel.ObjGride.repositionNow = true;
                _scrollPanel.ReSetScrollViewControlView();
            }
            return;
        }
        else
        {
            if (!Game.GameApp.Instance.SelfData.CardAlbum.ContainsValue(target.ButtonCard))
            {
                if (target.ButtonCard.Amount <= 0)
                {
                    ObjList.Remove(target.gameObject);
                    ScrollPanelItem.Remove(target);
                    GetDataList().Remove(target.ButtonCard);
                    DestroyImmediate(target.gameObject);
                }
                SetLeftView();
                _scrollPanel.ObjGride.repositionNow = true;
                _scrollPanel.ReSetScrollViewControlView();
                return;
            }
            CardBtnLabel.text = string.Format(MainUIGeneral.FormatString(5000208), target.ButtonCard.Amount.ToString());//持有數量
            target.CardAmountText = target.ButtonCard.Amount.ToString();
            ScrollPanelItem.ForEach(delegate (CardButton X)
            {
                if (X != null)
                {
                    X._cardAmount.alpha = 1;
                }
            });
        }
	}

    /// <summary>
    /// Item click. In break mode it clears the old highlight and steps the chosen count through
    /// Increase, which acts on onPressCardBtn (set from outside this class) rather than on the
    /// clicked button. Otherwise it moves the highlight to the clicked item and redraws the left
    /// pane for it.
    /// </summary>
    private void CardButtonClick()
    {
        CardButton cardBtn = UIButton.current.gameObject.GetComponent<CardButton>();
        OnSelectCard = cardBtn.ButtonCard;
        ItemSynthesis item_synthesis = CommonData.Instance.ItemSynthesisTable.Data[OnSelectCard.Info.ID];
        if (IsBreakMode)
        {
            if (OnSelectCardButton != null)
            {
                OnSelectCardButton.stater.SetActive(false);
            }
            Increase();
            return;
        }
        if (OnSelectCardButton != null)
        {
            OnSelectCardButton.EnableStater(false);
        }
        OnSelectCardButton = cardBtn;
        SetCardButton(OnSelectCardButton);
        SetLeftViewInfo();
        OnSelectCardButton.EnableStater(true);
        OnSelectCardButton.stater.SetActive(true);
    }

    /// <summary>
    /// Applies a quantity change to the current mode. In sell mode a click toggles: the first click
    /// for a card ID adds a 0.7-scale clone to the tray carrying OnChooseQuantity and adds Coin
    /// times that quantity to the total, e.g. 50 × 3 = 150. The next click for the same ID removes
    /// the clone and subtracts Coin times the clone's amount. In break mode the whole preview is
    /// recomputed from BreakList on each call.
    /// </summary>
    private void AfterChooseCount(CardButton cardButton)
    {
        if (IsSellMode)
        {
            CardButton sellcardButton = SellList.Find((CardButton p) => {
                return p.ButtonCard.ID == cardButton.ButtonCard.ID;
            });
            if (SellList.Count > 12)
            {
                return;
            }
            if (sellcardButton == null)
            {
                if (!Game.GameApp.Instance.SelfData.IsClickBtn)
                {
                    Game.GameApp.Instance.SelfData.IsClickBtn = true;
                    Main.Instance.BtnClickCD();
                }
                GameObject addObj = NGUITools.AddChild(SelectCardButtonList.gameObject, cardButton.gameObject);
                addObj.transform.localScale = addObj.transform.localScale * 0.7f;
                sellcardButton = addObj.GetComponent<CardButton>();
                int cache = cardButton.ButtonCard.Amount;
                sellcardButton.ButtonCard = cardButton.ButtonCard.Clone();
				if(MsgBox!=null)
				{
					OnChooseQuantity = MsgBox.GetItemQuantity;
				}
                sellcardButton.ButtonCard.Amount = OnChooseQuantity;
                // The source card's Amount is saved before cloning and written back afterwards, so
                // the scroll item keeps its owned count.
                cardButton.ButtonCard.Amount = cache;
                sellcardButton.uiButton.onClick.Clear();
                EventDelegate.Add(sellcardButton.uiButton.onClick, InSellCardButtonBoxClick);
                SellList.Add(sellcardButton);
                SelectCardButtonList.repositionNow = true;
                cardButton.EnableStater(true);
                cardButton._cardAmount.text = OnChooseQuantity.ToString() + "/" + cardButton.ButtonCard.Amount;
                sellcardButton._cardAmount.text = OnChooseQuantity.ToString();
                TotalSellCoin += CommonData.Instance.ItemSellTable.Data[OnSelectCard.InfoID].Coin * OnChooseQuantity;
                CoinLabel.text = TotalSellCoin.ToString();
                SelectCardCount.text = SellList.Count.ToString() + "/12";
                if (WeaponSellTip.gameObject.activeSelf)
                {
                    WeaponSellTip.gameObject.SetActive(false);
                }
            }
            else
            {
                cardButton._cardAmount.text = cardButton.ButtonCard.Amount.ToString();
                TotalSellCoin -= CommonData.Instance.ItemSellTable.Data[OnSelectCard.InfoID].Coin * sellcardButton.ButtonCard.Amount;
                DestroyImmediate(sellcardButton.gameObject);
                SellList.Remove(sellcardButton);
                CoinLabel.text = TotalSellCoin.ToString();
                SelectCardButtonList.repositionNow = true;
                cardButton.EnableStater(false);
                SelectCardCount.text = SellList.Count.ToString() + "/12";
                if (SellList.Count <= 0)
                {
                    WeaponSellTip.gameObject.SetActive(true);
                }
            }
        }
        else if (IsBreakMode)
        {
            if (BreakList.Count > 12)
            {
                return;
            }

            if (!Game.GameApp.Instance.SelfData.IsClickBtn)
            {
                Game.GameApp.Instance.SelfData.IsClickBtn = true;
                Main.Instance.BtnClickCD();
            }
            // Break mode first zeroes every reward total and destroys the preview buttons, then
            // replaces the selected card's BreakList entry with a clone holding the new count,
            // leaving it out when the count is 0.
            for (int i = 0; i < BreakInitList.Count; i++)
            {
                if (BreakInitList[i] != null)
                {
                    BreakInitList[i].Amount = 0;
                }

            }
            for (int i = 0; i < LeftInitObject.Count; i++)
            {
                if (LeftInitObject.Count > 0 && LeftInitObject[i] != null)
                {
                    DestroyImmediate(LeftInitObject[i].gameObject);
                }
            }
            LeftInitObject.Clear();
            for (int i = 0; i < BreakList.Count; i++)
            {
                if (BreakList[i].InfoID == OnSelectCard.InfoID)
                {
                    BreakList.Remove(BreakList[i]);
                }
            }
            Card card = OnSelectCard.Clone();
			OnChooseQuantity = cardButton.chooseCount;
            card.Amount = OnChooseQuantity;
            if (card.Amount > 0)
                BreakList.Add(card);

            // Totals are rebuilt from zero over all BreakList entries. Each non-zero reward slot
            // adds its table amount times the chosen count through BreakInitInput, e.g. a slot
            // amount of 2 with 4 chosen adds 8, and coins add Coin times the chosen count.
            TotalSellCoin = 0;
            foreach (Card data in BreakList)
            {
                if (!BreakInit.ContainsKey(data))
                {
                    BreakInit[data] = new List<Card>();
                }
                List<Card> cacheList = new List<Card>();
                if (CommonData.Instance.ItemSellTable.Data[data.InfoID].ItemName1 != 0)
                {
                    Card card1 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[data.InfoID].ItemName1);
                    card1.Amount = CommonData.Instance.ItemSellTable.Data[data.InfoID].Amount1;
                    cacheList.Add(card1);
                }
                if (CommonData.Instance.ItemSellTable.Data[data.InfoID].ItemName2 != 0)
                {
                    Card card2 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[data.InfoID].ItemName2);
                    card2.Amount = CommonData.Instance.ItemSellTable.Data[data.InfoID].Amount2;
                    cacheList.Add(card2);
                }
                if (CommonData.Instance.ItemSellTable.Data[data.InfoID].ItemName3 != 0)
                {
                    Card card3 = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[data.InfoID].ItemName3);
                    card3.Amount = CommonData.Instance.ItemSellTable.Data[data.InfoID].Amount3;
                    cacheList.Add(card3);
                }
                BreakInit[data] = cacheList;
                if (CommonData.Instance.ItemSellTable.Data[data.InfoID].ItemName1 != 0)
                {
                    BreakInitInput(cacheList[0].InfoID, cacheList[0].Amount * data.Amount);
                }
                if (CommonData.Instance.ItemSellTable.Data[data.InfoID].ItemName2 != 0)
                {
                    BreakInitInput(cacheList[1].InfoID, cacheList[1].Amount * data.Amount);
                }
                if (CommonData.Instance.ItemSellTable.Data[data.InfoID].ItemName3 != 0)
                {
                    BreakInitInput(cacheList[2].InfoID, cacheList[2].Amount * data.Amount);
                }
                TotalSellCoin += CommonData.Instance.ItemSellTable.Data[data.InfoID].Coin * data.Amount;
            }
            CoinLabel.text = TotalSellCoin.ToString();
            // Only rewards with a positive total get a preview button; zeroed leftovers from
            // earlier choices stay in the list without one.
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
            // With nothing chosen the label shows the owned amount, otherwise chosen over owned,
            // e.g. "3/10".
            if (OnChooseQuantity < 1)
            {
                cardButton._cardAmount.text = cardButton.ButtonCard.Amount.ToString();
            }
            else
            {
                cardButton._cardAmount.text = OnChooseQuantity.ToString() + "/" + cardButton.ButtonCard.Amount;
            }
            SelectCardCount.text = SellList.Count.ToString() + "/12";
            if (WeaponSellTip.gameObject.activeSelf)
            {
                WeaponSellTip.gameObject.SetActive(false);
            }
            if (BreakList.Count <= 0)
            {
                WeaponSellTip.gameObject.SetActive(true);
            }
			// At 12 entries every unchosen item loses its collider and is greyed, and the tip
			// appears once; falling back to 11 re-enables them. Items with a positive chooseCount
			// are skipped in both passes, so they stay clickable.
			if(BreakList.Count>=12&&!isSelectFull)
			{
				isSelectFull=true;
				AllTip MsgRewardView = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
                MsgRewardView.ShowTip(CommonData.Instance.TranslatedString(5040246));
				for(int i=0;i<ScrollPanelItem.Count;i++)
				{
					if(ScrollPanelItem[i].chooseCount>0)
					{
						continue;
					}
					ScrollPanelItem[i].uiButton.collider.enabled=false;
					DisableBtn_OnlyColor(ScrollPanelItem[i].uiButton);
				}
			}
			else if(BreakList.Count==11&&isSelectFull)
			{
				isSelectFull=false;
				for(int i=0;i<ScrollPanelItem.Count;i++)
				{
					if(ScrollPanelItem[i].chooseCount>0)
					{
						continue;
					}
					ScrollPanelItem[i].uiButton.collider.enabled=true;
					EnableBtn_OnlyColor(ScrollPanelItem[i].uiButton);
				}
			}
        }
    }

    /// <summary>
    /// Clicking a clone in the sell tray removes it and clears the highlight on the scroll item
    /// with the same card ID.
    /// </summary>
    private void InSellCardButtonBoxClick()
    {
        CardButton clickbtn = UIButton.current.gameObject.GetComponent<CardButton>();
        CardButton cardBtn = ScrollPanelItem.Find((CardButton p) => {
            return p.ButtonCard.ID == clickbtn.ButtonCard.ID;
        });
        DestroyImmediate(clickbtn.gameObject);
        SellList.Remove(clickbtn);
        SelectCardButtonList.repositionNow = true;
        cardBtn.EnableStater(false);
        SelectCardCount.text = SellList.Count.ToString() + "/12";
        if (SellList.Count <= 0)
        {
            WeaponSellTip.gameObject.SetActive(true);
        }
    }
    #endregion

    #region -- 分解邏輯 --
    /// <summary>
    /// Enters break mode under the click lock, snapping the right window and list to their
    /// offscreen start positions and tweening them in before the coroutine switches the view.
    /// </summary>
    private void BreakItem()
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            CourseManager.Instance.NextStepForSendMessage();
            RightWindow.transform.localPosition = new Vector3(550, 0, 0);
            TweenPosition.Begin(RightWindow, 0.2f, new Vector3(0, 0, 0));
            RightViewPoint.transform.localPosition = new Vector3(-800, -60, -5);
            TweenPosition.Begin(RightViewPoint, 0.2f, new Vector3(-200, -60, -5));
            IsBreakMode = true;
           Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            IEChangViewMode();
        }
    }
    /// <summary>
    /// Builds the request the same way as SellItemEnter but over BreakList, whose entries already
    /// carry the chosen counts; breaking goes through the same SellCard call and the same reply
    /// handler.
    /// </summary>
    private void BreakItemEnter()
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStepForSendMessage();
            if (BreakList.Count <= 0) { return; }
            List<Card> Data = new List<Card>();
            List<string> cardID = new List<string>();
            List<int> cardAmount = new List<int>();
            int sellCoin = 0;
            bool isContainsS = false;
            bool fragment = false;
            for (int i = 0; i < BreakList.Count; i++)
            {
                Data.Add(BreakList[i]);
                if (Data[i].Info.Type == CardType.Fragment)
                {
                    cardID.Add(Data[i].InfoID.ToString());
                    fragment = true;
                }
                else
                {
                    cardID.Add(Data[i].ID);
                }
                cardAmount.Add(Data[i].Amount);
                if (Data[i].Star >= 3)
                {
                    isContainsS = true;
                }
                if (CommonData.Instance.ItemSellTable.Data.ContainsKey(Data[i].Info.ID))
                {
                    ItemSell ItemSell = CommonData.Instance.ItemSellTable.Data[Data[i].Info.ID];
                }
                else
                {
                    UIMessageBox.Show(PagePanel, "Tip", "Not this Item", "Yes",
                     delegate ()
                     {
                         return;
                     });
                    return;
                }
            }
            Game.GameApp.Instance.MsgHandler.Listener.OnSoldCardWithAmount = new MsgListener.Callback(OnSoldCardWithAmount);
            Game.GameApp.Instance.MsgHandler.SellCard(cardID, cardAmount, false, fragment);
        }
    }
    #endregion

    #region -- 處理函數 --
    /// <summary>
    /// Both overloads select a card, style the Use button by whether Amount reaches FragmentAmount,
    /// and redraw the left pane. The styling only swaps sprite and label colours, so the click
    /// handler stays and MergeFragment repeats the amount check itself.
    /// </summary>
    private void SetCardButton(CardButton CardBtn)
    {
        OnSelectCard = CardBtn.ButtonCard;
        ItemSynthesis item_synthesis = CommonData.Instance.ItemSynthesisTable.Data[OnSelectCard.Info.ID];
        if (OnSelectCard.Amount < item_synthesis.FragmentAmount)
        {
            DisableLeftCardBtn();
        }
        else
        {
            EnableLeftCardBtn();
        }
        SetLeftViewInfo();
    }
    /// <summary>
    /// Card overload, used when no scroll item is involved; OnSelectCardButton is left unchanged.
    /// </summary>
    private void SetCardButton(Card CardBtn)
    {
        OnSelectCard = CardBtn;
        ItemSynthesis item_synthesis = CommonData.Instance.ItemSynthesisTable.Data[OnSelectCard.Info.ID];
        if (OnSelectCard.Amount < item_synthesis.FragmentAmount)
        {
            DisableLeftCardBtn();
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
    /// Greys the break button and drops all its click handlers; EnableBreakCardBtn adds BreakItem
    /// back and registers the button through MainUIGeneral.AddCourseButton.
    /// </summary>
    private void DisableBreakCardBtn()
    {
        BreakBtn.defaultColor = Color.gray;
        BreakBtn.pressed = Color.gray;
        BreakBtn.onClick.Clear();
    }
    private void EnableBreakCardBtn()
    {
        BreakBtn.defaultColor = Color.white;
        EventDelegate.Add(BreakBtn.onClick, BreakItem);
        MainUIGeneral.AddCourseButton(BreakBtn.gameObject, "fragmentPage", "BreakBtn");
    }

    /// <summary>
    /// DisableBtn and DisableRightBtn grey the normal, hover and pressed colours and clear onClick;
    /// their Enable counterparts set white and add one callback without clearing, so callers clear
    /// first where a single handler is wanted.
    /// </summary>
    private void DisableBtn(UIButton UIBtn)
    {
        UIBtn.defaultColor = Color.gray;
        UIBtn.hover = Color.gray;
        UIBtn.pressed = Color.gray;
        UIBtn.onClick.Clear();
    }
    private void EnableBtn(UIButton UIBtn, EventDelegate.Callback ev)
    {
        UIBtn.defaultColor = Color.white;
        UIBtn.hover = Color.white;
        EventDelegate.Add(UIBtn.onClick, ev);
    }

    /// <summary>
    /// Changes only the look of the Use button (sprite and label colours); its onClick is
    /// untouched.
    /// </summary>
    private void DisableLeftCardBtn()
    {
        UseBtn.normalSprite = "kf_n1_p015_3";
        UseBtnLabel.color = Color.gray;
        UseBtnLabel.effectColor = new Color(0.15f, 0.15f, 0.15f);
    }
    private void EnableLeftCardBtn()
    {
        UseBtn.normalSprite = "kf_n1_p014";
        UseBtnLabel.color = Color.white;
        UseBtnLabel.effectColor = new Color(0.4f, 0.15f, 0);
    }
    /// <summary>
    /// Sets the grey colours and reads them back; if either did not stick, it retries on the next
    /// frame. EnableUseBtn does the same for white.
    /// </summary>
    private void DisableUseBtn()
    {
        UseBtn.defaultColor = Color.gray;
        UseBtn.hover = Color.gray;
        UseBtnLabel.color = Color.gray;
        if (UseBtn.defaultColor != Color.gray || UseBtn.hover != Color.gray)
        {
            CDaemon.CallAfterOneFrame(DisableUseBtn);
        }
    }
    private void EnableUseBtn()
    {
        UseBtn.defaultColor = Color.white;
        UseBtn.hover = Color.white;
        UseBtnLabel.color = Color.white;
        if (UseBtn.defaultColor != Color.white || UseBtn.hover != Color.white)
        {
            CDaemon.CallAfterOneFrame(EnableUseBtn);
        }
    }
    private void DisableRightBtn(UIButton UIBtn)
    {
        UIBtn.defaultColor = Color.gray;
        UIBtn.hover = Color.gray;
        UIBtn.pressed = Color.gray;
        UIBtn.onClick.Clear();
    }
    private void EnableRightBtn(UIButton UIBtn, EventDelegate.Callback ev)
    {
        UIBtn.defaultColor = Color.white;
        UIBtn.hover = Color.white;
        UIBtn.pressed = Color.white;
        EventDelegate.Add(UIBtn.onClick, ev);
    }

    #region substitution
    /// <summary>
    /// The _AllColor variants also set disabledColor and change handlers; the _OnlyColor variants
    /// change colours only, so a greyed item stays clickable unless its collider is turned off as
    /// well.
    /// </summary>
    private void DisableBtn_AllColor(UIButton UIBtn)
    {
        UIBtn.defaultColor = Color.gray;
        UIBtn.pressed = Color.gray;
        UIBtn.hover = Color.gray;
        UIBtn.disabledColor = Color.gray;
        UIBtn.onClick.Clear();
    }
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
    #endregion

    /// <summary>
    /// Adds amount to the BreakInitList entry with the same InfoID, or appends a new default card
    /// for that ID. Example: from {A:8}, (A, 4) gives {A:12}, and then (B, 2) appends {B:2}.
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
                BreakInitList[i].Amount = BreakInitList[i].Amount + amount;
                return;
            }
        }
        BreakInitList.Add(card);
        BreakInitList[BreakInitList.Count - 1].Amount = amount;
    }
    /// <summary>
    /// Creates a non-interactive 0.7-scale reward preview in the tray and tracks it in
    /// LeftInitObject so it can be destroyed later.
    /// </summary>
    private void BreakInitObj(Card card)
    {
        CardButton cardBtn = NGUITools.AddChild(SelectCardButtonList.gameObject, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
        cardBtn.gameObject.transform.localScale = cardBtn.gameObject.transform.localScale * 0.7f;
        cardBtn.collider.enabled = false;
        InputData(cardBtn.gameObject, card);
        LeftInitObject.Add(cardBtn);
        cardBtn._cardAmount.text = card.Amount.ToString();
        cardBtn._cardAmount.gameObject.SetActive(true);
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
    /// Same exit animation as GotoMainPage, but under the click lock and with a sound; OnLeave runs
    /// after 0.3 s and does the cleanup there.
    /// </summary>
    private void BackBtnClick()
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024, 0, 0));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120, -5));
            TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + (Main.Instance.GetGameeScreenSize().x / 2 - 888 - 17), Main.Instance.GetGameeScreenSize().y / 2 + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));
            TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2 + 120, 0));

            TweenPosition.Begin(RightWindow, 0.2f, new Vector3(550, 0, 0));
            TweenPosition.Begin(RightViewPoint, 0.2f, new Vector3(-800, -60, -5));
            TweenPosition.Begin(BreakBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2 + 120, Main.Instance.GetGameeScreenSize().y / 2, 0));

            Invoke("OnLeave", 0.3f);
        }
    }

    /// <summary>
    /// Opens the QA info prefab as a child of content, pushed to z = -600.
    /// </summary>
    private void OnQAInfoBtn()
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            GameObject QAInfoView = NGUITools.AddChild(content, (Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject));
            QAInfoView.GetComponent<PageQAInfo>().ShowInfo(507005);
            QAInfoView.transform.localPosition = Vector3.back * 600;
        }
    }

    /// <summary>
    /// Repeats Increase or Decrease while a card is held in break mode, faster the longer it is
    /// held: every 0.8 s for the first 2 s, every 0.35 s up to 6 s, then every 0.1 s. PressTime
    /// resets only on a step, so time carried across a threshold counts toward the shorter
    /// interval; a last step at about 1.6 s leaves PressTime near 0.4 as the hold passes 2 s, so
    /// the next step fires at once. Releasing resets both timers and the page-level chooseCount.
    /// </summary>
    private void Update()
	{
        if (IsBreakMode)
		{
            if (BtnPressed == true)
			{
                PressTime = PressTime + Time.deltaTime;
                TotalPressTime = TotalPressTime + Time.deltaTime;
            }
			else
			{
                PressTime = 0;
				chooseCount=0;
				TotalPressTime=0;
            }

			if(TotalPressTime>6f)
			{
	            if (PressTime > 0.1f)
				{
                    if (isIncrease == true)
                    {
                        Increase();
                    }
					else if(isDecrease == true)
					{	
                        Decrease();
                    }
                    PressTime = 0;
                }
			}
			else if(TotalPressTime>2f)
			{
				if(PressTime > 0.35f)
				{
					if (isIncrease == true)
                    {
                        Increase();
                    }
					else if(isDecrease == true)
					{	
                        Decrease();
                    }
                    PressTime = 0;
				}
			}
			else
			{
                if (PressTime > 0.8f)
				{
                    if (isIncrease == true)
                    {
                        Increase();
                    }
					else if(isDecrease == true)
					{	
                        Decrease();
                    }
                    PressTime = 0;
                }
			}
        }
	}

	/// <summary>
	/// Raises the held button's chosen count by one, capped at the card's Amount (3 owned and 3
	/// chosen does nothing), then recomputes the mode state and floats a "+coin" label; the
	/// decrease control is shown once the count is positive.
	/// </summary>
	private void Increase()
	{
         OnSelectCard = onPressCardBtn.ButtonCard;
            if (onPressCardBtn.chooseCount < OnSelectCard.Amount)
            {
                onPressCardBtn.chooseCount++;
                AfterChooseCount(onPressCardBtn);
                GameObject coinObj = NGUITools.AddChild(TotalCoin, Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);	
                coinObj.GetComponent<JumpUpLabel>().Label.text = "+" + CommonData.Instance.ItemSellTable.Data[onPressCardBtn.ButtonCard.InfoID].Coin;
            }
            if (onPressCardBtn.chooseCount > 0)
            {
                onPressCardBtn.gameObject.GetComponent<BreakIncrease>().BreakDecrease.SetActive(true);
            }
	}

	/// <summary>
	/// Mirror of Increase: lowers the count no further than 0, floats a red "-coin" label, and
	/// hides the decrease control once the count is 0.
	/// </summary>
	private void Decrease()
	{
        OnSelectCard = onPressCardBtn.ButtonCard;
            if (onPressCardBtn.chooseCount > 0)
            {
                onPressCardBtn.chooseCount--;
                AfterChooseCount(onPressCardBtn);
                GameObject coinObj = NGUITools.AddChild(TotalCoin, Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
                coinObj.GetComponent<JumpUpLabel>().Label.color = Color.red;
                coinObj.GetComponent<JumpUpLabel>().Label.text = "-" + CommonData.Instance.ItemSellTable.Data[onPressCardBtn.ButtonCard.InfoID].Coin;
            }
            if (onPressCardBtn.chooseCount < 1)
            {
                onPressCardBtn.gameObject.GetComponent<BreakIncrease>().BreakDecrease.SetActive(false);
            }
	}
    #endregion

    #region --Tools
    /// <summary>
    /// Returns the live list of the selected tab, so removals made through it change the stored
    /// data; an out-of-range tab gets a new empty list on each call.
    /// </summary>
    private List<Card> GetDataList()
    {
        if (m_iCamp_Fragment == 0) { return CardListShow_Equipment; }
        if (m_iCamp_Fragment == 1) { return CardListShow_Consumables; }
        if (m_iCamp_Fragment == 2) { return CardListShow_Evolution; }
        return new List<Card>();
    }

    /// <summary>
    /// Starts the coroutine by its name string, which must stay equal to ChangViewMode.
    /// </summary>
    private void IEChangViewMode()
    {
        StartCoroutine("ChangViewMode");
    }
    /// <summary>
    /// Switches the view to match the mode flags. It first destroys the sell tray clones and
    /// empties BreakList, then waits one frame before touching the layout. Sell and break mode both
    /// hide the detail pane, show the tray and coin total, hide Use, and wire Ok and Cancel; in-use
    /// items lose their click handler. With neither flag set it restores the normal view, and when
    /// reset is set it first destroys and rebuilds the list from fresh album data.
    /// </summary>
    IEnumerator ChangViewMode()
    {
        DestoryObj(SellList);
        BreakList.Clear();
        yield return null;

        if (IsSellMode)
        {
            ScrollPanelItem.ForEach(delegate (CardButton X)
            {
                X.EnableStater(false);
                if (X.IsUsing == true)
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
            OkBtn.onClick.Clear();
            CancelBtn.onClick.Clear();
            UseBtn.gameObject.SetActive(false);
            EnableBtn(OkBtn, SellItemEnter);
            EnableBtn(CancelBtn, CancelCurrentMode);
            OkBtn.gameObject.SetActive(true);
            CancelBtn.gameObject.SetActive(true);

            // In sell mode only items present in ItemSellTable with a Type other than 2 stay
            // clickable; the rest lose their collider and are greyed.
            for (int i = 0; i < ScrollPanelItem.Count; i++)
            {
                if (CommonData.Instance.ItemSellTable.Data.ContainsKey(ScrollPanelItem[i].ButtonCard.InfoID))
                {
                    if (CommonData.Instance.ItemSellTable.Data[ScrollPanelItem[i].ButtonCard.InfoID].Type == 2)
                    {
                        ScrollPanelItem[i].collider.enabled = false;
                        DisableBtn_OnlyColor(ScrollPanelItem[i].uiButton);
                    }
                    else
                    {
                        EnableBtn_OnlyColor(ScrollPanelItem[i].uiButton);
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
            ScrollPanelItem.ForEach(delegate (CardButton X)
            {
                X.EnableStater(false);
                if (X.IsUsing == true)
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
            OkBtn.gameObject.SetActive(true);
            CancelBtn.gameObject.SetActive(true);
            // Turns on each scroll item's BreakIncrease component for break mode.
            for (int i = 0; i < ScrollPanelItem.Count; i++)
            {
                BreakIncrease breakIncrease = ScrollPanelItem[i].gameObject.GetComponent<BreakIncrease>();
                breakIncrease.enabled = true;
            }
        }
        else
        {
            // Normal view: in-use items get their click back, and every item's chosen count and
            // decrease control are reset.
            ScrollPanelItem.ForEach(delegate (CardButton X)
            {
                if (X.IsUsing == true)
                {
                    EnableBtn(X.uiButton, CardButtonClick);
                }
                X.EnableStater(false);
				X.chooseCount=0;
				X.gameObject.GetComponent<BreakIncrease>().BreakDecrease.SetActive(false);
            });
            if (OnSelectCardButton != null)
            {
                OnSelectCardButton.EnableStater(true);
            }
            if (reset)
            {
                for (int i = 0; i < ObjList.Count; i++)
                {
                    Destroy(ObjList[i]);

                }
                OnSelectCard = null;
                OnSelectCardButton = null;
                ObjList.Clear();
                GetCardData();
                SetRightView();
                _scrollPanel.ObjGride.repositionNow = true;
                _scrollPanel.ReSetScrollViewControlView();
                reset = false;
            }
            // UseBtn.onClick is cleared a few lines below; when the tab is not empty, SetLeftView
            // at the end adds MergeFragment back and also re-adds BreakItem to the break button
            // after its handlers are cleared here.
            EventDelegate.Add(UseBtn.onClick, MergeFragment);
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
            SetLeftView();
        }
    }


    /// <summary>
    /// Tab change: drops the selection and item references, then either leaves the active mode,
    /// whose coroutine redraws the left pane, or redraws the left pane directly; the list is
    /// rebuilt for the new tab in both cases.
    /// </summary>
    private void ChangePageInit()
    {
        OnSelectCardButton = null;
        OnSelectCard = null;
        ScrollPanelItem.Clear();
        TitleLabel.text = string.Empty;
        ItemTipBoxLabel.text = string.Empty;
        if (IsSellMode)
        {
            CancelCurrentMode();
        }
        else if (IsBreakMode)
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
    /// Leaves sell or break mode: slides the panes in, resets that mode's state, restores every
    /// item's owned-amount label and collider, and clears the full flag. It then runs
    /// ChangViewMode, which finds both flags cleared and restores the normal view.
    /// </summary>
    private void CancelCurrentMode()
    {
        CourseManager.Instance.NextStepForSendMessage();
        RightWindow.transform.localPosition = new Vector3(550, 0, 0);
        TweenPosition.Begin(RightWindow, 0.2f, new Vector3(0, 0, 0));
        RightViewPoint.transform.localPosition = new Vector3(-800, -60, -5);
        TweenPosition.Begin(RightViewPoint, 0.2f, new Vector3(-200, -60, -5));
        if (IsSellMode)
        {
            IsSellMode = false;
            TotalSellCoin = 0;
        }
        if (IsBreakMode)
        {
            for (int i = 0; i < LeftInitObject.Count; i++)
            {
                if (LeftInitObject[i].gameObject != null)
                {
                    DestroyImmediate(LeftInitObject[i].gameObject);
                }
            }
            BreakInitList.Clear();
            LeftInitObject.Clear();
            BreakList.Clear();
            IsBreakMode = false;
        }
        for (int i = 0; i < ScrollPanelItem.Count; i++)
        {
            ScrollPanelItem[i]._cardAmount.text = ScrollPanelItem[i].ButtonCard.Amount.ToString();
			ScrollPanelItem[i].collider.enabled=true;
        }
		isSelectFull=false;
        IEChangViewMode();

    }
    /// <summary>
    /// Runs after BackBtnClick's tweens: clears state and switches to MainPage in the same way as
    /// LeaveToMainPage.
    /// </summary>
    private void OnLeave()
    {
        CleanUp();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }
    /// <summary>
    /// Destroys each button's GameObject and empties the list; Unity's Destroy takes effect at the
    /// end of the frame.
    /// </summary>
    private void DestoryObj(List<CardButton> data)
    {
        foreach (CardButton obj in data)
        {
            Destroy(obj.gameObject);
        }
        data.Clear();
    }
    /// <summary>
    /// This IList overload is the one chosen for ObjList; entries that are not GameObjects are cast
    /// to null.
    /// </summary>
    private void DestoryObj(IList data)
    {
        foreach (var obj in data)
        {
            Destroy(obj as GameObject);
        }
        data.Clear();
    }
    /// <summary>
    /// Empties the list object the caller passed in.
    /// </summary>
    private void ClearList(IList Listobj)
    {
        Listobj.Clear();
        Listobj = null;
    }
    #endregion
}
