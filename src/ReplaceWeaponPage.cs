/*
 * Lets the player choose a backpack card or gem for one equipment or gem slot of a selected card,
 * then sends the equip request and closes. Show builds the panel from a prefab, wires widgets
 * through MergewidgetCollector and buckets the player's cards with GetCardData. PassShowData must
 * come after Show, since it needs the widgets and buckets. It sets EquipIndex and PageType,
 * preselects an item and builds the left detail view, top bar and right scroll grid. Click
 * handlers change OnSelectCard and rebind MidBtn. Equipping goes through MsgHandler.EquipCard,
 * whose response handler shows a tip and pops the page 0.5 s later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;

/// <summary>
/// A page object that UIPageManager pushes and pops; it is looked up by the string returned from
/// Name.
/// </summary>
public class ReplaceWeaponPage : UIPageManager.UIPage
{
    UIPageManager manager;

    /// <summary>
    /// A component on the content prefab whose collects array holds the page's widgets;
    /// MergewidgetCollector reads it by fixed index.
    /// </summary>
    WidgetsCollector widgetCollector;

    GameObject panel, content;
    GameObject aniTop;
    GameObject RightViewPoint, LeftViewPoint, BackPackInfoView, SellWeaponView, WeaponCardBtnPoint, SurpassCardBtnPoint, NewHandLock, BlackBoard;

    UIButton LeftBtn, MidBtn, RightBtn;
    UILabel LeftBtnLabel, MidBtnLabel, RightBtnLabel, ItemTipBoxLabel, ItemValue1Label, ItemValue2Label, ItemValue3Label, ItemValue4Label, TitleLabel, SelectCardCount, NoItemTipLabel;
    UIGrid SelectCardButtonList;

    ScrollPanel _scrollPanel;

    CardButton WeaponCardBtn, SurpassCardBtn;
    TreasureBtn GemCardBtn;

    /// <summary>
    /// Cells created by the scroll grid callbacks are added to these lists, and CleanUp empties
    /// them.
    /// </summary>
    List<CardButton> ScrollPanelItem = new List<CardButton>();
    List<TreasureBtn> ScrollPanelGem = new List<TreasureBtn>();

    /// <summary>
    /// Holds the GameObjects returned by _scrollPanel.backpackinit; InputData(int) and InputGemData
    /// read cell i at the same position as item i in the data list.
    /// </summary>
    List<GameObject> ObjList = new List<GameObject>();

    /// <summary>
    /// GetCardData fills these buckets: Surpass takes cards whose Info.Type is 0, and the other
    /// four are chosen by Usage / 100.
    /// </summary>
    List<Card> Surpass = new List<Card>();
    List<Card> Weapon = new List<Card>();
    List<Card> Armor = new List<Card>();
    List<Card> Accessories = new List<Card>();
    List<Card> Marking = new List<Card>();
    List<CardButton> SellList = new List<CardButton>();

    /// <summary>
    /// SelectSurpassCard is the card whose slot is being edited; EquipCard is the item already in
    /// that slot, or null when the slot is empty.
    /// </summary>
    private Card SelectSurpassCard, EquipCard;
    /// <summary>
    /// The current choice; null means "take off", and in that case WearWeapon sends an empty ID.
    /// </summary>
    private Card OnSelectCard;
    private CardButton OnSelectCardButton;

    private TreasureBtn OnSelectTreasureButton;

    /// <summary>
    /// A 1-based slot index; values up to EquipmentList.Length address EquipmentList and larger
    /// values continue into TotemList.
    /// </summary>
    int EquipIndex;

    bool IsSellMode;
    bool HaveNoEquip;
    bool firstCome = true;

    private UIButton ReleaseWeaponButton;

    /// <summary>
    /// Equals 9000 + min(EquipIndex, 4) and selects the list, the title and the gem or card code
    /// paths.
    /// </summary>
    int PageType;

    /// <summary>
    /// IntensifyItem sets this when it leaves for another page; Show reads it to rebuild this page
    /// for the same slot.
    /// </summary>
    bool toStrengthenPage = false;

    /// <summary>
    /// A 1-based gem slot number (EquipIndex - 3); the gem code reads TotemList[_gemIndex - 1].
    /// </summary>
    int _gemIndex;
    /// <summary>
    /// The InfoID of the gem already in the slot; it is the key into ItemSellTable for the replace
    /// confirmation text.
    /// </summary>
    int _DestroyGemInfoID;

    /// <summary>
    /// The ID of the card that holds the chosen item. ShowWorringBox looks it up in CardAlbum, so
    /// it must be a valid key whenever MidBtn is bound to ShowWorringBox; it is cleared after each
    /// equip response.
    /// </summary>
    private string OwnerID = string.Empty;

    public override string Name
    {
        get
        {
            return "ReplaceWeaponPage";
        }
    }

    /// <summary>
    /// Destroys the panel at once and empties the lists, so the next Show rebuilds everything from
    /// the prefab.
    /// </summary>
    public override void Hide()
    {
        DestroyImmediate(panel);
        panel = null;
        CleanUp();
    }

    public override UIPanel PagePanel
    {
        // Reads the panel created in Show, so it is valid only while panel is set.
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    public override void Show(UIPageManager.UIPage p)
    {
        // A page that is already built is only reactivated; no data is reloaded and no view is
        // rebuilt.
        if (panel != null)
        {
            panel.SetActive(true);
            return;
        }

        // The page panel is created as a child of the calling page's panel.
        panel = NGUITools.AddChild(p.PagePanel.gameObject);
        panel.name = "ReplaceWeaponPagePanel";
        panel.AddComponent<UIPanel>();

        PagePanel.depth = 15;

        IsSellMode = false;

        content = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/ReplaceWeaponContents") as GameObject);
        NGUITools.AddChild(content).AddComponent<BlurObj>();
        // The content gets its own UIPanel at the same depth (15) as the page panel.
        content.AddComponent<UIPanel>().depth = this.PagePanel.depth;

        widgetCollector = content.GetComponent<WidgetsCollector>();

        // This must run first, because every view field used below is assigned here.
        MergewidgetCollector();

        // Slide-in: the left view starts at x = 800 and the right view at x = -800, and each
        // tweens to x = 260 and x = -210 over 0.2 s.
        LeftViewPoint.transform.localPosition = new Vector3(800f, -65f, -5f);
        TweenPosition.Begin(LeftViewPoint, 0.2f, new Vector3(260f, -65f, -5f));

        RightViewPoint.transform.localPosition = new Vector3(-800f, -65f, -5f);
        TweenPosition.Begin(RightViewPoint, 0.2f, new Vector3(-210f, -65f, -5f));

        LeftViewPoint.SetActive(true);
        BackPackInfoView.SetActive(true);

        // The buckets are loaded before any selection is made, because PassShowData and the views
        // read them.
        GetCardData();
        // When coming back from the strengthen or treasure page, the same slot is rebuilt.
        // EquipIndex - 1 is passed because PassShowData adds 1 back: for example, EquipIndex 5 is
        // passed as 4 and becomes 5 again.
        if (SelectSurpassCard != null && toStrengthenPage)
        {
            toStrengthenPage = false;
            PassShowData(SelectSurpassCard, EquipIndex - 1);
        }
    }

    /// <summary>
    /// The entry point after Show: _EquipIndex is 0-based, and the method picks the initial
    /// selection and builds every view for that slot.
    /// </summary>
    public void PassShowData(Card SupassCard, int _EquipIndex)
    {
        SelectSurpassCard = SupassCard;
        this.EquipIndex = _EquipIndex + 1;

        // Example: _EquipIndex 0 gives EquipIndex 1 and PageType 9001, while _EquipIndex 6 gives
        // EquipIndex 7, which is clamped to 4, so PageType is 9004; every slot past the third
        // shares the gem page type.
        this.PageType = 9000 + (EquipIndex > 4 ? 4 : EquipIndex);

        this.NoItemTipLabel.text = CommonData.Instance.TranslatedString(5040218);

        // Does the same lookup as GetSurpassEquipmentID. With an EquipmentList of length 3,
        // EquipIndex 2 reads EquipmentList[1] and EquipIndex 5 reads TotemList[5 - 3 - 1] =
        // TotemList[1].
        string ID = EquipIndex <= SelectSurpassCard.EquipmentList.Length ? SelectSurpassCard.EquipmentList[EquipIndex - 1] :
                                                            SelectSurpassCard.TotemList[EquipIndex - SelectSurpassCard.EquipmentList.Length - 1];

        // Both "0" and an empty string mark an empty slot.
        if (ID != "0" && ID != string.Empty)
        {
            // For an occupied slot the item already in it is preselected, and its ID must exist in
            // CardAlbum.
            Card thatCard = Game.GameApp.Instance.SelfData.CardAlbum[ID];
            EquipCard = thatCard;

            SetCardButton(EquipCard);

            // The take-off button is added only for EquipIndex 1 to 3, never for gem slots.
            if (EquipIndex < 4)
                SetReleaseButton();

            // The item belongs to SelectSurpassCard, so MidBtn goes through the warning box, which
            // names that owner.
            OwnerID = SelectSurpassCard.ID;
            EnableBtn(this.MidBtn, ShowWorringBox);
            this.MidBtnLabel.color = MidBtn.defaultColor;
        }
        else
        {
            // For an empty slot, the first entry of the sorted bucket is preselected. If another
            // card owns it, MidBtn shows the warning; otherwise it equips at once. If the bucket
            // is empty, nothing is selected and MidBtn keeps its earlier binding.
            switch (PageType)
            {
                case 9001:
                    if (Weapon.Count > 0)
                    {
                        SetCardButton(Weapon[0]);
                        if (Weapon[0].OwnerID != string.Empty && Weapon[0].OwnerID != "0")
                        {
                            OwnerID = Weapon[0].OwnerID;
                            this.EnableBtn(this.MidBtn, ShowWorringBox);
                            this.MidBtnLabel.color = MidBtn.defaultColor;
                        }
                        else
                        {
                            this.EnableBtn(this.MidBtn, WearWeapon);
                            this.MidBtnLabel.color = MidBtn.defaultColor;
                        }
                    }
                    break;
                case 9002:
                    if (Armor.Count > 0)
                    {
                        SetCardButton(Armor[0]);
                        if (Armor[0].OwnerID != string.Empty && Armor[0].OwnerID != "0")
                        {
                            OwnerID = Armor[0].OwnerID;
                            this.EnableBtn(this.MidBtn, ShowWorringBox);
                            this.MidBtnLabel.color = MidBtn.defaultColor;
                        }
                        else
                        {
                            this.EnableBtn(this.MidBtn, WearWeapon);
                            this.MidBtnLabel.color = MidBtn.defaultColor;
                        }
                    }
                    break;
                case 9003:
                    if (Accessories.Count > 0)
                    {
                        SetCardButton(Accessories[0]);
                        if (Accessories[0].OwnerID != string.Empty && Accessories[0].OwnerID != "0")
                        {
                            OwnerID = Accessories[0].OwnerID;
                            this.EnableBtn(this.MidBtn, ShowWorringBox);
                            this.MidBtnLabel.color = MidBtn.defaultColor;
                        }
                        else
                        {
                            this.EnableBtn(this.MidBtn, WearWeapon);
                            this.MidBtnLabel.color = MidBtn.defaultColor;
                        }
                    }
                    break;
                // GetGemDataList returns only unowned gems for 9004, so the first candidate can be
                // equipped directly without the owner warning.
                case 9004:
                    if (GetGemDataList(EquipIndex - 3).Count > 0)
                    {
                        SetCardButton(GetGemDataList(EquipIndex - 3)[0]);
                        this.EnableBtn(this.MidBtn, WearWeapon);
                            this.MidBtnLabel.color = MidBtn.defaultColor;
                    }
                    break;
                default:
                    break;
            }
        }

        // Once the selection is made, the owner card, the top bar, the left details and the right
        // grid are filled; gem slots use the gem variants with index EquipIndex - 3.
        SetLeftViewSurpassInfo();

        SetaniTop();

        if (EquipIndex < 4)
            SetLeftView();
        else
            SetLeftGemViewInfo();

        if (EquipIndex < 4)
            SetRightView();
        else
            SetGemRightView(this.EquipIndex - 3);
    }

    /// <summary>
    /// Hides the content by setting its alpha to 0 while keeping its objects alive.
    /// </summary>
    void FakeHiding()
    {
        content.GetComponent<UIPanel>().alpha = 0f;
    }

    /// <summary>
    /// Restores visibility and reloads the buckets before rebuilding both views, so the views show
    /// fresh data.
    /// </summary>
    void UnFakeHiding()
    {
        content.GetComponent<UIPanel>().alpha = 1f;
        GetCardData();
        SetRightView();
        SetLeftView();
    }

    /// <summary>
    /// Drops the selection references, empties the buckets and cell lists, and destroys the grid
    /// cells in ObjList.
    /// </summary>
    void CleanUp()
    {
        OnSelectCardButton = null;
        OnSelectCard = null;
        EquipCard = null;

        ClearList(Weapon);
        ClearList(Armor);
        ClearList(Accessories);
        ClearList(Marking);

        ClearList(ScrollPanelItem);
        ClearList(ScrollPanelGem);
        DestoryObj(ObjList);
    }

    /// <summary>
    /// Buckets every album card into Surpass or one of the four item lists.
    /// </summary>
    void GetCardData()
    {
        List<Card> cards = MainUIGeneral.GetCardAlbumList();
        List<int> weaponUsage = new List<int>() { 9001 };
        List<int> armorUsage = new List<int>() { 9002 };
        List<int> accessoriesUsage = new List<int>() { 9003 };
        List<int> markingUsage = new List<int>() { 9004 };

        // The buckets are emptied first so that repeated calls do not add duplicates.
        ClearList(Weapon);
        ClearList(Armor);
        ClearList(Accessories);
        ClearList(Marking);

        foreach (Card card in cards)
        {
            if (card == null)
                continue;

            // Type 0 is tested first, so such cards go to Surpass whatever their Usage. For other
            // cards, Usage is divided by 100 and floored: Usage 900105 gives 9001, which goes to
            // Weapon. A card that matches none of the four codes is left out.
            if (card.Info.Type == 0)
                Surpass.Add(card);
            else if (weaponUsage.Contains(Mathf.FloorToInt(card.Info.Usage / 100f)))
                Weapon.Add(card);
            else if (armorUsage.Contains(Mathf.FloorToInt(card.Info.Usage / 100f)))
                Armor.Add(card);
            else if (accessoriesUsage.Contains(Mathf.FloorToInt(card.Info.Usage / 100f)))
                Accessories.Add(card);
            else if (markingUsage.Contains(Mathf.FloorToInt(card.Info.Usage / 100f)))
                Marking.Add(card);
        }

        // SortCards returns a list that replaces the bucket, and its first element is what
        // PassShowData preselects.
        Weapon = CardSorting.SortCards(Weapon, SortType.Rank);
        Armor = CardSorting.SortCards(Armor, SortType.Rank);
        Accessories = CardSorting.SortCards(Accessories, SortType.Rank);
        Marking = CardSorting.SortCards(Marking, SortType.Rank);
    }

    /// <summary>
    /// Binds view fields to fixed positions in widgetCollector.collects (index 0 and 12 to 34), so
    /// the indices must match the prefab's order. Then the three slot buttons are created.
    /// </summary>
    void MergewidgetCollector()
    {
        RightViewPoint = widgetCollector ? widgetCollector.collects[0] as GameObject : null;
        _scrollPanel = widgetCollector ? (widgetCollector.collects[12] as GameObject).GetComponent<ScrollPanel>() : null;
        LeftViewPoint = widgetCollector ? widgetCollector.collects[13] as GameObject : null;
        WeaponCardBtnPoint = widgetCollector ? widgetCollector.collects[14] as GameObject : null;
        SurpassCardBtnPoint = widgetCollector ? widgetCollector.collects[15] as GameObject : null;
        ItemValue1Label = widgetCollector ? (widgetCollector.collects[16] as GameObject).GetComponent<UILabel>() : null;
        ItemValue2Label = widgetCollector ? (widgetCollector.collects[17] as GameObject).GetComponent<UILabel>() : null;
        ItemValue3Label = widgetCollector ? (widgetCollector.collects[18] as GameObject).GetComponent<UILabel>() : null;
        ItemValue4Label = widgetCollector ? (widgetCollector.collects[19] as GameObject).GetComponent<UILabel>() : null;
        ItemTipBoxLabel = widgetCollector ? (widgetCollector.collects[20] as GameObject).GetComponent<UILabel>() : null;
        LeftBtn = widgetCollector ? (widgetCollector.collects[21] as GameObject).GetComponent<UIButton>() : null;
        MidBtn = widgetCollector ? (widgetCollector.collects[22] as GameObject).GetComponent<UIButton>() : null;
        RightBtn = widgetCollector ? (widgetCollector.collects[23] as GameObject).GetComponent<UIButton>() : null;
        LeftBtnLabel = widgetCollector ? (widgetCollector.collects[24] as GameObject).GetComponent<UILabel>() : null;
        MidBtnLabel = widgetCollector ? (widgetCollector.collects[25] as GameObject).GetComponent<UILabel>() : null;
        RightBtnLabel = widgetCollector ? (widgetCollector.collects[26] as GameObject).GetComponent<UILabel>() : null;
        TitleLabel = widgetCollector ? (widgetCollector.collects[27] as GameObject).GetComponent<UILabel>() : null;
        BackPackInfoView = widgetCollector ? widgetCollector.collects[28] as GameObject : null;
        SellWeaponView = widgetCollector ? widgetCollector.collects[29] as GameObject : null;
        SelectCardButtonList = widgetCollector ? (widgetCollector.collects[30] as GameObject).GetComponent<UIGrid>() : null;
        SelectCardCount = widgetCollector ? (widgetCollector.collects[31] as GameObject).GetComponent<UILabel>() : null;
        NoItemTipLabel = widgetCollector ? (widgetCollector.collects[32] as GameObject).GetComponent<UILabel>() : null;
        NewHandLock = widgetCollector ? widgetCollector.collects[33] as GameObject : null;
        BlackBoard = widgetCollector ? widgetCollector.collects[34] as GameObject : null;

        // WeaponCardBtn and GemCardBtn share one parent point; the left view methods activate one
        // and hide the other.
        SurpassCardBtn = NGUITools.AddChild(WeaponCardBtnPoint, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
        WeaponCardBtn = NGUITools.AddChild(SurpassCardBtnPoint, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
        GemCardBtn = NGUITools.AddChild(SurpassCardBtnPoint, Resources.Load("UILocal/Prefabs/TreasureBtn") as GameObject).GetComponent<TreasureBtn>();
        GemCardBtn.transform.localScale = new Vector3(1.04f, 1.04f);
    }

    #region button click event
    /// <summary>
    /// Clears the selection, slides the top bar and both views off screen in 0.2 s, then switches
    /// pages after 0.22 s so the tweens can finish first.
    /// </summary>
    void GotoMainPage()
    {
        this.OnSelectCard = null;
        this.OnSelectCardButton = null;
        this.SelectSurpassCard = null;

        CourseManager.Instance.NextStepForSendMessage();
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024, 0f, 0f));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2f, 120, -5f));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2f, 120, -5f));

        TweenPosition.Begin(LeftViewPoint, 0.2f, new Vector3(800, 0f, 0f));
        TweenPosition.Begin(RightViewPoint, 0.2f, new Vector3(-800, -60f, -5f));
        Invoke("LeaveToMainPage", 0.22f);
    }

    void LeaveToMainPage()
    {
        // Pops every page down to index 0 and then pushes MainPage onto the stack.
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    /// <summary>
    /// Left view for a gem slot. When no gem fits, the no-data text is set and the left view is
    /// hidden; otherwise the gem button shows OnSelectCard without a click handler.
    /// </summary>
    void SetLeftGemViewInfo()
    {
        if (GetGemDataList(EquipIndex - 3).Count <= 0)
        {
            content.transform.FindChild("NoDataLabel").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5040279);
            LeftViewPoint.SetActive(false);
            return;
        }
        else
            content.transform.FindChild("NoDataLabel").GetComponent<UILabel>().text = string.Empty;

        WeaponCardBtn.gameObject.SetActive(false);
        GemCardBtn.gameObject.SetActive(true);

        InputData(GemCardBtn.gameObject, OnSelectCard, false);

        MidBtn.gameObject.SetActive(true);
        MidBtnLabel.text = CommonData.Instance.TranslatedString(5040219);

        SetLeftViewInfoTip();
    }

    /// <summary>
    /// Switches the left view to the card button and shows OnSelectCard; a null selection hides the
    /// button through InputData.
    /// </summary>
    void SetLeftViewInfo()
    {
        GemCardBtn.gameObject.SetActive(false);
        WeaponCardBtn.gameObject.SetActive(true);

        InputData(WeaponCardBtn.gameObject, OnSelectCard, false);

        SetLeftViewInfoTip();
    }

    /// <summary>
    /// Fills the title, the description and four stat labels. Each stat is the base value plus the
    /// matching EquipEnchantValue entry (0 to 3). With no selection every value is 0, which
    /// SetColorOnValue turns into a blank.
    /// </summary>
    void SetLeftViewInfoTip()
    {
        if (OnSelectCard == null)
            ItemTipBoxLabel.text = string.Empty;
        else
            ItemTipBoxLabel.text = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[OnSelectCard.InfoID].Introduction);

        TitleLabel.text = OnSelectCard != null ? OnSelectCard.Info.Name : string.Empty;
        int value = OnSelectCard != null ? OnSelectCard.HealthPoint + OnSelectCard.EquipEnchantValue[0] : 0;
        ItemValue1Label.text = SetColorOnValue(value);
        value = OnSelectCard != null ? OnSelectCard.SKillPoint + OnSelectCard.EquipEnchantValue[1] : 0;
        ItemValue2Label.text = SetColorOnValue(value);
        value = OnSelectCard != null ? OnSelectCard.AttackValue + OnSelectCard.EquipEnchantValue[2] : 0;
        ItemValue3Label.text = SetColorOnValue(value);
        value = OnSelectCard != null ? OnSelectCard.IntPoint + OnSelectCard.EquipEnchantValue[3] : 0;
        ItemValue4Label.text = SetColorOnValue(value);
    }

    /// <summary>
    /// A gem button that is already shown is kept, and otherwise the card button is shown; the
    /// owner card then fills SurpassCardBtn without a click handler.
    /// </summary>
    void SetLeftViewSurpassInfo()
    {
        if (GemCardBtn.gameObject.activeSelf)
            WeaponCardBtn.gameObject.SetActive(false);
        else
        {
            GemCardBtn.gameObject.SetActive(false);
            WeaponCardBtn.gameObject.SetActive(true);
        }

        if (SelectSurpassCard != null)
            InputData(SurpassCardBtn.gameObject, SelectSurpassCard);
    }

    /// <summary>
    /// Left view for card slots: it hides the view when the bucket is empty, and otherwise it sets
    /// the visibility, labels and stat values of the buttons for the current selection.
    /// </summary>
    void SetLeftView()
    {
        if (GetDataList().Count <= 0)
        {
            content.transform.FindChild("NoDataLabel").GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5040279);
            LeftViewPoint.SetActive(false);
            return;
        }
        else
            content.transform.FindChild("NoDataLabel").GetComponent<UILabel>().text = string.Empty;

        RightBtn.gameObject.SetActive(false);
        MidBtn.gameObject.SetActive(true);

        if (OnSelectCard == null)
            WeaponCardBtn.gameObject.SetActive(false);

        // When the selection is the item already in the slot, NewHandLock appears if the player's
        // level is below EquipUpLevel; any other selection hides LeftBtn and the lock.
        if (GetSurpassEquipmentID(SelectSurpassCard, EquipIndex) == OnSelectCard.ID)
        {
            if (CommonData.Instance.GameSettings.EquipUpLevel > Game.GameApp.Instance.SelfData.Level)
                NewHandLock.SetActive(true);
        }
        else
        {
            LeftBtn.gameObject.SetActive(false);
            NewHandLock.SetActive(false);
        }
        LeftBtnLabel.text = CommonData.Instance.TranslatedString(5040241);

        // For an occupied slot, MidBtn is rebound to ChangeEquipMode, which replaces any binding
        // PassShowData made earlier.
        if (GetSurpassEquipmentID(SelectSurpassCard, EquipIndex) != string.Empty && GetSurpassEquipmentID(SelectSurpassCard, EquipIndex) != "0")
        {
            MidBtnLabel.text = CommonData.Instance.TranslatedString(5040219);
            EnableBtn(MidBtn, ChangeEquipMode);
        }
        else
            MidBtnLabel.text = CommonData.Instance.TranslatedString(5040219);
        if (OnSelectCard == null)
        {
            DisableBtn(MidBtn);
            MidBtnLabel.color = MidBtn.defaultColor;
        }

        int value = OnSelectCard != null ? OnSelectCard.HealthPoint + OnSelectCard.EquipEnchantValue[0] : 0;
        ItemValue1Label.text = SetColorOnValue(value);
        value = OnSelectCard != null ? OnSelectCard.SKillPoint + OnSelectCard.EquipEnchantValue[1] : 0;
        ItemValue2Label.text = SetColorOnValue(value);
        value = OnSelectCard != null ? OnSelectCard.AttackValue + OnSelectCard.EquipEnchantValue[2] : 0;
        ItemValue3Label.text = SetColorOnValue(value);
        value = OnSelectCard != null ? OnSelectCard.IntPoint + OnSelectCard.EquipEnchantValue[3] : 0;
        ItemValue4Label.text = SetColorOnValue(value);
    }

    /// <summary>
    /// Adds a take-off button into the scroll view content with a label at depth 25; clicking it
    /// clears the selection through ReleaseCardButtonClick.
    /// </summary>
    void SetReleaseButton()
    {
        ReleaseWeaponButton = NGUITools.AddChild(_scrollPanel.ScrollView.gameObject, Resources.Load("UILocal/Prefabs/TakeOffBtn") as GameObject).GetComponent<UIButton>();

        UILabel label = NGUITools.AddChild(ReleaseWeaponButton.gameObject, Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject).GetComponent<UILabel>();
        label.text = CommonData.Instance.TranslatedString(5040215);
        label.depth = 25;
        label.gameObject.transform.localPosition = new Vector3(0f, -5f);

        EventDelegate.Add(ReleaseWeaponButton.onClick, ReleaseCardButtonClick);
    }

    void SetRightView()
    {
        // Builds one cell per bucket entry in a vertical grid pinned to the top. The method group
        // resolves to the InputData(int) overload, which fills each cell by index.
        ObjList = _scrollPanel.backpackinit(GetDataList().Count, Resources.Load("UILocal/Prefabs/CardButton") as GameObject, UIScrollView.Movement.Vertical, UIWidget.Pivot.Top, true, InputData);
    }

    void SetGemRightView(int index)
    {
        // _gemIndex is stored before the grid is built because InputGemData reads it for every
        // cell.
        _gemIndex = index;
        ObjList = _scrollPanel.backpackinit(GetGemDataList(index).Count, Resources.Load("UILocal/Prefabs/TreasureBtn") as GameObject, UIScrollView.Movement.Vertical, UIWidget.Pivot.Top, true, InputGemData);
    }

    /// <summary>
    /// Fills a single slot button. A null card hides the item, and a card whose Usage / 100 is 9004
    /// is drawn as a TreasureBtn.
    /// </summary>
    void InputData(GameObject item, Card Data, bool isbtn = false)
    {
        // The item is reactivated first, so that a slot hidden by an earlier null call shows
        // again.
        if(!item.activeSelf)
            item.SetActive(true);

        if (Data == null)
        {
            item.SetActive(false);
            return;
        }

        if (Data.Info.Usage / 100 == 9004)
        {
            TreasureBtn _item = item.GetComponent<TreasureBtn>();
            _item.SetCardInfo(Data, false);
        }
        else
        {
            CardButton _item = item.GetComponent<CardButton>();
            CardButton.Property property = new CardButton.Property();
            Main.Instance.isLongPress = true;
            property.card = Data;
            // The in-use mark appears only for an owned card and only when isbtn is true, so the
            // left preview never shows it.
            if (Data.OwnerID == string.Empty || Data.OwnerID == "0")
            {
                property.isUsing = false;
            }
            else
            {
                property.isUsing = isbtn ? true : false;
            }
            property.isLockShow = false;
            property.isAmountShow = false;
            property.enableState = CardEnable.Normal;
            property.sortType = SortType.Rank;
            _item.ShowCardButton(property, false);
            _item.EnableSurpassPoint(false);

            // Only clickable buttons get the click handler, and a button whose card is the current
            // selection has its highlight restored.
            if (isbtn)
            {
                if (this.OnSelectCard != null && this.OnSelectCard == Data)
                {
                    _item.EnableStater(true);
                    this.OnSelectCardButton = _item;
                }
                EventDelegate.Add(_item.uiButton.onClick, CardButtonClick);
            }
        }
    }

    /// <summary>
    /// A grid callback for cell index: it reads GetDataList()[index], shrinks the cell to 0.8 and
    /// marks it in use whenever some card owns it.
    /// </summary>
    void InputData(int index)
    {
        CardButton _item = ObjList[index].GetComponent<CardButton>();
        ObjList[index].gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        ScrollPanelItem.Add(_item);
        CardButton.Property property = new CardButton.Property();
        Main.Instance.isLongPress = true;
        property.card = GetDataList()[index];
        property.enableState = CardEnable.Normal;
        if (property.card.OwnerID == string.Empty || property.card.OwnerID == "0")
            property.isUsing = false;
        else
            property.isUsing = true;
        property.sortType = SortType.Rank;
        property.isLockShow = false;
        property.isAmountShow = false;
        _item.ShowCardButton(property, false);
        _item.EnableSurpassPoint(false);

        EventDelegate.Add(_item.uiButton.onClick, CardButtonClick);

        // Restores the highlight when the grid is rebuilt while a card is selected, and keeps
        // OnSelectCardButton pointing at the new cell.
        if (this.OnSelectCard != null && this.OnSelectCard == GetDataList()[index])
        {
            _item.EnableStater(true);
            this.OnSelectCardButton = _item;
        }

        // Only the first cell gets a CourseButton keyed "ReplaceWeapon" / "Item1".
        if (index == 0)
        {
            ObjList[index].AddComponent<CourseButton>().catagory = "ReplaceWeapon";
            ObjList[index].GetComponent<CourseButton>().number = "Item1";
        }
    }

    /// <summary>
    /// A gem grid callback: it reads the candidates for _gemIndex and shows the tick on the cell
    /// whose gem is already selected.
    /// </summary>
    void InputGemData(int index)
    {
        TreasureBtn _item = ObjList[index].GetComponent<TreasureBtn>();
        ObjList[index].gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        ScrollPanelGem.Add(_item);

        _item.SetCardInfo(GetGemDataList(_gemIndex)[index], false);

        EventDelegate.Add(_item.Btn.onClick, GemButtonClick);

        if (this.OnSelectCard != null && this.OnSelectCard == GetGemDataList(_gemIndex)[index])
        {
            _item.TickIcon.SetActive(true);
            this.OnSelectTreasureButton = _item;
        }
    }

    /// <summary>
    /// Passed as the only tab callback to the top bar, and it does nothing.
    /// </summary>
    void ShowPage1() { }

    /// <summary>
    /// Disables both LeftBtn and MidBtn and records the owner of a selection that is already owned.
    /// MidBtn then has no handler until a click rebinds it.
    /// </summary>
    void ChangeEquipMode()
    {
        DisableBtn(LeftBtn);
        LeftBtnLabel.color = LeftBtn.defaultColor;
        if (OnSelectCard.OwnerID != string.Empty && OnSelectCard.OwnerID != "0")
            OwnerID = OnSelectCard.OwnerID;

        MidBtnLabel.text = CommonData.Instance.TranslatedString(5040219);

        DisableBtn(MidBtn);
        MidBtnLabel.color = MidBtn.defaultColor;
    }

    /// <summary>
    /// Shows a confirmation that replaces &lt;$t&gt; with the current owner's name. Confirming
    /// calls WearWeapon_noclickcd, and cancelling runs ac, which does nothing.
    /// </summary>
    void ShowWorringBox()
    {
        System.Action ac = delegate ()
            {
                return;
            };

        string currentOwner = Game.GameApp.Instance.SelfData.CardAlbum[OwnerID].Info.Name;
        UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5040261),
                          CommonData.Instance.TranslatedString(5130007).Replace("<$t>", currentOwner),
                          CommonData.Instance.TranslatedString(5000014),
                          delegate ()
                          {
                              WearWeapon_noclickcd();
                          },
                          CommonData.Instance.TranslatedString(5000023), ac);
    }

    /// <summary>
    /// Builds the top bar under content: titles and unnamedArgs each hold a single entry picked
    /// from PageType, and any unknown type gives "Error". Back runs BackBtnClick and the second
    /// callback runs GotoMainPage. The bar is stored in aniTop for later tweens.
    /// </summary>
    void SetaniTop()
    {
        UIGeneralTopTitle _title = null;
        string[] titles = new string[] {
            PageType == 9001 ? CommonData.Instance.TranslatedString(5040211) :
            PageType == 9002 ? CommonData.Instance.TranslatedString(5040212) :
            PageType == 9003 ? CommonData.Instance.TranslatedString(5040213) :
            PageType == 9004 ? CommonData.Instance.TranslatedString(5040214) :"Error"
        };
        string[] unnamedArgs = new string[] {
            PageType == 9001 ? "Weapon" :
            PageType == 9002 ? "Armor" :
            PageType == 9003 ? "Accessories" :
            PageType == 9004 ? "Marking" :"Error"
        };
        List<EventDelegate.Callback> _items = new List<EventDelegate.Callback>()
        {
            ShowPage1,
        };

        _title = UIGeneralTopTitle.ShowTop(content,
            PageType == 9001 ? CommonData.Instance.TranslatedString(5040211) :
            PageType == 9002 ? CommonData.Instance.TranslatedString(5040212) :
            PageType == 9003 ? CommonData.Instance.TranslatedString(5040213) :
            PageType == 9004 ? CommonData.Instance.TranslatedString(5040214) :"Error",
            BackBtnClick, GotoMainPage, titles, unnamedArgs, _items, 1, PageType, false);

        _title.gameObject.name = "Ani_Top";

        this.aniTop = _title.gameObject;
    }

    /// <summary>
    /// Guarded by the IsClickBtn flag. Below EquipUpLevel it only shows a message. Otherwise it
    /// opens the treasure page for gems or the strengthen page for other items, passing the
    /// selection.
    /// </summary>
    void IntensifyItem()
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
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

            if (PageType == 9004)
            {
                UIPageManager.UIPage page = Main.Instance.PageManager.PushPage("TreasurePage");
                page.GetComponent<TreasurePage>().selectCardID = OnSelectCard.ID;
            }
            else
            {
                UIPageManager.UIPage page = Main.Instance.PageManager.PushPage("StrengthenPage");
                page.GetComponent<StrengthenPage>().DataCard = OnSelectCard;
            }
            // Tears down this page's content and top bar, and clears panel so the next Show builds
            // a new one. toStrengthenPage then makes Show call PassShowData again.
            CleanUp();
            panel = null;
            Destroy(content);
            Destroy(aniTop);

            toStrengthenPage = true;
        }
    }

    /// <summary>
    /// Guarded by the IsClickBtn flag. A card slot sends the equip request at once; a gem slot asks
    /// for confirmation first if a gem is already in place.
    /// </summary>
    void WearWeapon()
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStepForSendMessage();

            if (PageType != 9004)
            {
                // The = assignment replaces the single response handler, so OnEquipCard handles
                // the reply. The ID is empty when nothing is selected, which is how the take-off
                // path reaches the request.
                Game.GameApp.Instance.MsgHandler.Listener.OnEquipCard = OnEquipCard;
                Game.GameApp.Instance.MsgHandler.EquipCard(SelectSurpassCard.ID, EquipIndex, OnSelectCard != null ? OnSelectCard.ID : string.Empty);
            }
            else
            {
                // The existing gem's InfoID is the key into ItemSellTable, and the dialog shows
                // ItemName1 "x" Amount1 in place of <$t>. OK runs ChangeGem, and cancel does
                // nothing.
                if (SelectSurpassCard.TotemList[_gemIndex - 1] != "0" && SelectSurpassCard.TotemList[_gemIndex - 1] != string.Empty)
                {
                    _DestroyGemInfoID = Game.GameApp.Instance.SelfData.CardAlbum[SelectSurpassCard.TotemList[_gemIndex - 1]].InfoID;
                    Card _temp = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[_DestroyGemInfoID].ItemName1, false);

                    UIMessageBoxInfo info = new UIMessageBoxInfo();
                    info.title = CommonData.Instance.TranslatedString(5000031);
                    info.infomation = CommonData.Instance.TranslatedString(5063507).Replace("<$t>", _temp.Info.Name + "x" + CommonData.Instance.ItemSellTable.Data[_DestroyGemInfoID].Amount1);
                    info.okString = CommonData.Instance.TranslatedString(5000014);
                    info.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);
                    UIMessageBox.Show(info, PagePanel, ChangeGem, null);
                }
                else
                    ChangeGem();
            }
        }
    }

    /// <summary>
    /// The same request flow as WearWeapon, minus the IsClickBtn gate, the cooldown and the course
    /// step; the warning box's confirm button calls this.
    /// </summary>
    void WearWeapon_noclickcd()
    {
        if (PageType != 9004)
        {
            Game.GameApp.Instance.MsgHandler.Listener.OnEquipCard = OnEquipCard;
            Game.GameApp.Instance.MsgHandler.EquipCard(SelectSurpassCard.ID, EquipIndex, OnSelectCard != null ? OnSelectCard.ID : string.Empty);
        }
        else
        {
            if (SelectSurpassCard.TotemList[_gemIndex - 1] != "0" && SelectSurpassCard.TotemList[_gemIndex - 1] != string.Empty)
            {
                _DestroyGemInfoID = Game.GameApp.Instance.SelfData.CardAlbum[SelectSurpassCard.TotemList[_gemIndex - 1]].InfoID;
                Card _temp = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.ItemSellTable.Data[_DestroyGemInfoID].ItemName1, false);

                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = CommonData.Instance.TranslatedString(5063507).Replace("<$t>", _temp.Info.Name + "x" + CommonData.Instance.ItemSellTable.Data[_DestroyGemInfoID].Amount1);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                info.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);
                UIMessageBox.Show(info, PagePanel, ChangeGem, null);
            }
            else
                ChangeGem();
        }
    }

    /// <summary>
    /// Sets OnEquipGem as the response handler, then sends the request for the gem slot.
    /// </summary>
    void ChangeGem()
    {
        Game.GameApp.Instance.MsgHandler.Listener.OnEquipCard = OnEquipGem;
        Game.GameApp.Instance.MsgHandler.EquipCard(SelectSurpassCard.ID, EquipIndex, OnSelectCard != null ? OnSelectCard.ID : string.Empty);
    }

    /// <summary>
    /// Handles the gem reply: it slides the top bar buttons to x = 1024, clears OwnerID, plays the
    /// agree sound and pops the page after 0.5 s.
    /// </summary>
    void OnEquipGem(WebMsg msg)
    {
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(1024, 0f, 0f));
        Invoke("OnLeave", 0.5f);
        OwnerID = string.Empty;

        GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
    }

    void ShowGetDestroyGemReward()
    { }

    /// <summary>
    /// Handles the card reply. A null selection shows the take-off text with the owner's name in
    /// place of &lt;$t&gt;. Otherwise &lt;$t&gt; is the owner and &lt;$s&gt; the item, each colored
    /// by quality. The tip is wrapped in [ffff00]…[-], and the page pops after 0.5 s.
    /// </summary>
    void OnEquipCard(WebMsg msg)
    {
        if (OnSelectCard == null)
        {
            string _infoTemp = CommonData.Instance.TranslatedString(5040216).Replace("<$t>", setSurpassNameColor(SelectSurpassCard.Info.Name, SelectSurpassCard.Info.Quality));
            _infoTemp = "[ffff00]" + _infoTemp + "[-]";

            AllTip _TIP = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
            _TIP.InfoLabel.color = Color.white;
            _TIP.ShowTip(_infoTemp);
            Invoke("OnLeave", 0.5f);
        }
        else
        {
            string _infoTemp = CommonData.Instance.TranslatedString(5130008).Replace("<$t>", setSurpassNameColor(SelectSurpassCard.Info.Name, SelectSurpassCard.Info.Quality));
            _infoTemp = "[ffff00]" + _infoTemp.Replace("<$s>", setSurpassNameColor(OnSelectCard.Info.Name, OnSelectCard.Info.Quality)) + "[-]";

            AllTip _TIP = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
            _TIP.InfoLabel.color = Color.white;
            _TIP.ShowTip(_infoTemp);

            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(1024, 0f, 0f));
            Invoke("OnLeave", 0.5f);
        }

        OwnerID = string.Empty;

        GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
    }

    /// <summary>
    /// UIButton.current is the button that raised this click. The highlight moves from the previous
    /// button to this one, and the left view is refreshed with its card.
    /// </summary>
    void CardButtonClick()
    {
        if (OnSelectCardButton != null)
            OnSelectCardButton.EnableStater(false);
        CourseManager.Instance.NextStepForSendMessage();

        CardButton _cardBtn = UIButton.current.gameObject.GetComponent<CardButton>();
        OnSelectCardButton = _cardBtn;
        OnSelectCardButton.EnableStater(true);

        this.OnSelectCard = _cardBtn.ButtonCard;
        NoItemTipLabel.text = string.Empty;

        SetLeftViewInfo();

        // Picking the item already in the slot disables MidBtn. Otherwise an item owned elsewhere
        // routes through the warning, and an unowned one equips directly.
        if (OnSelectCard.Equals(EquipCard))
        {
            DisableBtn(MidBtn);
            MidBtnLabel.color = MidBtn.defaultColor;
        }
        else
        {
            MidBtnLabel.text = CommonData.Instance.TranslatedString(5040219);
            if (OnSelectCard.OwnerID != string.Empty && OnSelectCard.OwnerID != "0")
            {
                OwnerID = OnSelectCard.OwnerID;
                EnableBtn(MidBtn, ShowWorringBox);
                MidBtnLabel.color = MidBtn.defaultColor;
            }
            else
            {
                EnableBtn(MidBtn, WearWeapon);
                MidBtnLabel.color = MidBtn.defaultColor;
            }
        }
    }

    /// <summary>
    /// The gem version of CardButtonClick: it moves the tick and refreshes the gem view. The
    /// candidates are always unowned, so there is no owner warning.
    /// </summary>
    void GemButtonClick()
    {
        if (OnSelectTreasureButton != null)
            OnSelectTreasureButton.TickIcon.SetActive(false);
        CourseManager.Instance.NextStepForSendMessage();

        TreasureBtn _gemBtn = UIButton.current.gameObject.GetComponent<TreasureBtn>();
        this.OnSelectTreasureButton = _gemBtn;

        this.OnSelectTreasureButton.TickIcon.SetActive(true);
        this.OnSelectCard = _gemBtn.m_card;
        NoItemTipLabel.text = string.Empty;

        SetLeftGemViewInfo();

        if (this.OnSelectCard.Equals(EquipCard))
        {
            DisableBtn(MidBtn);
            MidBtnLabel.color = MidBtn.defaultColor;
        }
        else
        {
            EnableBtn(MidBtn, WearWeapon);
            MidBtnLabel.color = MidBtn.defaultColor;
        }
    }

    /// <summary>
    /// Selects "nothing": the card preview hides and the take-off texts appear. MidBtn sends
    /// EquipCard with an empty ID, and LeftBtn is disabled.
    /// </summary>
    void ReleaseCardButtonClick()
    {
        if (this.OnSelectCardButton != null)
            this.OnSelectCardButton.EnableStater(false);

        this.OnSelectCard = null;
        SetLeftViewInfo();
        NoItemTipLabel.text = CommonData.Instance.TranslatedString(5040215);
        TitleLabel.text = CommonData.Instance.TranslatedString(5040220);
        ItemTipBoxLabel.text = CommonData.Instance.TranslatedString(5040224);

        EnableBtn(MidBtn, WearWeapon);
        MidBtnLabel.color = MidBtn.defaultColor;

        DisableBtn(LeftBtn);
        LeftBtnLabel.color = LeftBtn.defaultColor;
    }

    /// <summary>
    /// Moves the highlight to an existing button and makes its card the selection.
    /// </summary>
    void SetCardButton(CardButton CardBtn)
    {
        if (this.OnSelectCardButton != null)
            this.OnSelectCardButton.EnableStater(false);

        this.OnSelectCardButton = CardBtn;
        this.OnSelectCard = CardBtn.ButtonCard;

        SetLeftViewInfo();

        OnSelectCardButton.EnableStater(true);
    }

    /// <summary>
    /// Selects a card with no grid button; Usage / 100 = 9004 picks the gem left view, and anything
    /// else picks the card view.
    /// </summary>
    void SetCardButton(Card CardBtn)
    {
        this.OnSelectCard = CardBtn;

        if (CardBtn.Info.Usage / 100 == 9004)
            SetLeftGemViewInfo();
        else
            SetLeftViewInfo();
    }

    /// <summary>
    /// Guarded by the IsClickBtn flag. It slides the top bar and both views off screen over 0.2 s,
    /// then calls OnLeave after 0.5 s.
    /// </summary>
    void BackBtnClick()
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024, 0f, 0f));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2f, 120, -5f));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2f, 120, -5f));

            TweenPosition.Begin(LeftViewPoint, 0.2f, new Vector3(800, -65f, 0f));
            TweenPosition.Begin(RightViewPoint, 0.2f, new Vector3(-800, -65f, -5f));
            Invoke("OnLeave", 0.5f);
        }
    }

    /// <summary>
    /// Guarded by the IsClickBtn flag. It opens the help box for entry 507001 under content at z =
    /// -600.
    /// </summary>
    void OnQAInfoBtn()
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            GameObject _qaBox = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            _qaBox.GetComponent<PageQAInfo>().ShowInfo(507001, false);
            _qaBox.transform.localPosition = Vector3.back * 600;
        }
    }

    #endregion

    #region value methods
    /// <summary>
    /// Returns "0" unchanged and wraps any other value in [00ff00] tags.
    /// </summary>
    string SetValueColor(string str)
    {
        if (str == "0")
            return str;
        else
            return "[00ff00]" + str + "[00ff00]";
    }

    /// <summary>
    /// Maps the 1-based EquipIndex across both lists. With an EquipmentList of length 3, index 3
    /// gives EquipmentList[2] and index 4 gives TotemList[0].
    /// </summary>
    string GetSurpassEquipmentID(Card _Surpass, int EquipIndex)
    {
        return EquipIndex <= _Surpass.EquipmentList.Length ? _Surpass.EquipmentList[EquipIndex - 1] :
                                                            _Surpass.TotemList[EquipIndex - _Surpass.EquipmentList.Length - 1];
    }

    /// <summary>
    /// Sets white colors and clears onClick before adding the callback, so after this call the
    /// button runs only that handler.
    /// </summary>
    void EnableBtn(UIButton btn, EventDelegate.Callback callback)
    {
        btn.defaultColor = Color.white;
        btn.hover = Color.white;
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, callback);
    }

    /// <summary>
    /// Turns the button gray and removes every handler, so clicks do nothing until EnableBtn runs.
    /// </summary>
    void DisableBtn(UIButton btn)
    {
        btn.defaultColor = Color.gray;
        btn.hover = Color.gray;
        btn.pressed = Color.gray;
        btn.onClick.Clear();
    }

    /// <summary>
    /// Returns the live bucket for PageType; an unknown type gets a new empty list.
    /// </summary>
    List<Card> GetDataList()
    {
        if (PageType == 9001)
            return Weapon;
        if (PageType == 9002)
            return Armor;
        if (PageType == 9003)
            return Accessories;
        if (PageType == 9004)
            return Marking;
        else
            return new List<Card>();
    }

    /// <summary>
    /// For 9001 to 9003 the index is ignored and the bucket comes back. For 9004 a new list of
    /// unowned gems is built for gem slot index (1 to 6); any other index gives an empty list.
    /// </summary>
    List<Card> GetGemDataList(int index)
    {
        if (PageType == 9001)
            return Weapon;
        if (PageType == 9002)
            return Armor;
        if (PageType == 9003)
            return Accessories;
        if (PageType == 9004)
        {
            List<Card> GemList = new List<Card>();
            foreach (Card gem in Marking)
            {
                switch (index)
                {
                    case 1:
                        // A gem fits when InfoID / 100 equals the GemN field of the GemTable row
                        // at SelectSurpassCard.InfoID / 100; for example, InfoID 123405 fits if
                        // Gem1 is 1234.
                        if (gem.InfoID / 100 == CommonData.Instance.GemTable.Data[SelectSurpassCard.InfoID / 100].Gem1)
                        {
                            if (gem.OwnerID == string.Empty || gem.OwnerID == "0")
                                GemList.Add(gem);
                        }
                        break;
                    case 2:
                        if (gem.InfoID / 100 == CommonData.Instance.GemTable.Data[SelectSurpassCard.InfoID / 100].Gem2)
                        {
                            if (gem.OwnerID == string.Empty || gem.OwnerID == "0")
                                GemList.Add(gem);
                        }
                        break;
                    case 3:
                        if (gem.InfoID / 100 == CommonData.Instance.GemTable.Data[SelectSurpassCard.InfoID / 100].Gem3)
                        {
                            if (gem.OwnerID == string.Empty || gem.OwnerID == "0")
                                GemList.Add(gem);
                        }
                        break;
                    case 4:
                        if (gem.InfoID / 100 == CommonData.Instance.GemTable.Data[SelectSurpassCard.InfoID / 100].Gem4)
                        {
                            if (gem.OwnerID == string.Empty || gem.OwnerID == "0")
                                GemList.Add(gem);
                        }
                        break;
                    case 5:
                        // In slots 5 and 6, a GemN value of 0 accepts any unowned gem.
                        if (CommonData.Instance.GemTable.Data[SelectSurpassCard.InfoID / 100].Gem5 == 0)
                        {
                            if (gem.OwnerID == string.Empty || gem.OwnerID == "0")
                                GemList.Add(gem);
                        }
                        else if (gem.InfoID / 100 == CommonData.Instance.GemTable.Data[SelectSurpassCard.InfoID / 100].Gem5)
                        {
                            if (gem.OwnerID == string.Empty || gem.OwnerID == "0")
                                GemList.Add(gem);
                        }
                        break;
                    case 6:
                        if (CommonData.Instance.GemTable.Data[SelectSurpassCard.InfoID / 100].Gem6 == 0)
                        {
                            if (gem.OwnerID == string.Empty || gem.OwnerID == "0")
                                GemList.Add(gem);
                        }
                        else if (gem.InfoID / 100 == CommonData.Instance.GemTable.Data[SelectSurpassCard.InfoID / 100].Gem6)
                        {
                            if (gem.OwnerID == string.Empty || gem.OwnerID == "0")
                                GemList.Add(gem);
                        }
                        break;
                }
            }
            return GemList;
        }
        else
            return new List<Card>();
    }

    /// <summary>
    /// Examples: 12 gives "[00ff00] +12[-]", -3 gives "[ff0000] -3[-]", and 0 gives "[ff0000] [-]",
    /// which shows as blank.
    /// </summary>
    string SetColorOnValue(int value)
    {
        return (value > 0 ? "[00ff00] +" : "[ff0000] ")
            + (value != 0 ? value.ToString() : string.Empty)
            + "[-]";
    }
    #endregion

    #region -- function method --
    void IEChangViewMode()
    {
        StartCoroutine("ChangViewMode");
    }

    /// <summary>
    /// Resets the owner card and the return flag, then pops this page from the manager.
    /// </summary>
    void OnLeave()
    {
        SelectSurpassCard = null;
        toStrengthenPage = false;
        manager.PopPage();
    }

    // Release Memonry
    void DestoryObj(List<CardButton> data)
    {
        // Destroys each button's GameObject and then empties the list.
        foreach (CardButton obj in data)
            Destroy(obj.gameObject);
        data.Clear();
    }
    /// <summary>
    /// CleanUp passes ObjList here, because a List&lt;GameObject&gt; does not match the
    /// List&lt;CardButton&gt; overload. Each element is cast to GameObject.
    /// </summary>
    void DestoryObj(IList data)
    {
        foreach (GameObject obj in data)
            Destroy(obj);
        data.Clear();
    }
    /// <summary>
    /// Empties the list in place; callers keep their reference to the same list object, which is
    /// now empty.
    /// </summary>
    void ClearList(IList Listobj)
    {
        Listobj.Clear();
        Listobj = null;
    }

    #endregion

    /// <summary>
    /// Quality indexes the six NGUI color tags, so only values 0 to 5 are valid; "[-]" closes the
    /// color after the name.
    /// </summary>
    string setSurpassNameColor(string SurpassName, int Quality)
    {
        string[] NameColor = { "[ffffff]", "[00e600]", "[0096ff]", "[d200ff]", "[fAff00]", "[ffb400]" };
        return NameColor[Quality] + SurpassName + "[-]";
    }
}
