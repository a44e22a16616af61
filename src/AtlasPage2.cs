/*
 * Builds a card collection page and switches it between six tabs. On the first Show it gathers
 * collection-table entries and the player's album cards. It files them into per-camp lists and
 * into dictionaries keyed by series, then fills a scroll view with card buttons for the active
 * tab. The field m_iCamp is the shared state: it picks the tab, the layout, the dictionary that is
 * drawn, and the list a clicked card passes to UICardInfoPage. SetupCardSelector must run before
 * any layout, because CheckCardInUse reads the cardInUse and DicQuality data it fills. Header
 * buttons slide the header off-screen and then pop pages after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game;

public class AtlasPage2 : UIPageManager.UIPage
{
    public AnimationClip[] contentsAni;
    private GameObject basicUI;
    /// <summary>
    /// Collector on the loaded contents prefab. SetupBasicWidget reads its collects array by fixed
    /// slot numbers.
    /// </summary>
    private WidgetsCollector widgets;
    private GameObject scrollViewPanel;
    private GameObject scrollBar;
    private GameObject BGContent;
    private UILabel showNumber;

    //Tab button
    private UIButton allTab;
    private UIButton attackTab;
    private UIButton defendTab;
    private UIButton speedTab;
    private UIButton weaponTab;

    public GameObject typePanelPref;
    public GameObject cardBtnPref;
    public GameObject cardObjPref;

    /// <summary>
    /// Holder inside the most recently created section prefab. Card buttons are parented to it, so
    /// it is reassigned for each section.
    /// </summary>
    private GameObject typeScrollViewPanel;
    /// <summary>
    /// Section objects from the last layout. Each tab handler destroys all of them before it builds
    /// the next layout.
    /// </summary>
    private List<GameObject> typeItemList = new List<GameObject>();
    private float center = 92f;
    private List<float> moveList = new List<float>();
    /// <summary>
    /// Running vertical offset for stacked sections in SetupTypePanelItem. It starts at 0 and drops
    /// by each section's height plus 30.
    /// </summary>
    private float itemMove;
    /// <summary>
    /// Display copies of collection cards, split by the camp of their base card. AllList holds
    /// every copy and NewList holds those flagged Version_new == 1; these lists are what
    /// UICardInfoPage receives.
    /// </summary>
    List<Card> speedList = new List<Card>();
    List<Card> attackList = new List<Card>();
    List<Card> defendList = new List<Card>();
    List<Card> weaponList = new List<Card>();
    List<Card> AllList = new List<Card>();
    List<Card> NewList = new List<Card>();
    /// <summary>
    /// The same cards regrouped by Version_series, built by getDicData. The values hold default
    /// cards made from each base ID, not the display copies.
    /// </summary>
    Dictionary<int, List<Card>> DicAll = new Dictionary<int, List<Card>>();
    Dictionary<int, List<Card>> DicSpeed = new Dictionary<int, List<Card>>();
    Dictionary<int, List<Card>> DicAttack = new Dictionary<int, List<Card>>();
    Dictionary<int, List<Card>> DicDefend = new Dictionary<int, List<Card>>();
    Dictionary<int, List<Card>> DicWeapon = new Dictionary<int, List<Card>>();
    Dictionary<int, List<Card>> DicNew = new Dictionary<int, List<Card>>();
    /// <summary>
    /// Owned General cards whose base ID appears in DicQuality, at most one per card name. A button
    /// counts as collected when its base ID matches one of these.
    /// </summary>
    List<Card> cardInUse = new List<Card>();
    /// <summary>
    /// A default card for every collection-table ID whose Version_series is above 0.
    /// </summary>
    List<Card> getCollCard = new List<Card>();
    /// <summary>
    /// Maps a base ID (card ID with its last two digits zeroed) to the first table card ID found
    /// with that base.
    /// </summary>
    Dictionary<int, int> DicQuality = new Dictionary<int, int>();
    /// <summary>
    /// Collected buttons and total buttons for the current layout, shown in the count label.
    /// </summary>
    private int findCount;
    private int DicSum;
    private bool showCardInfoPage;
    /// <summary>
    /// Scroll position saved on card click or set by a tab handler. The layout coroutines apply it
    /// after their delay.
    /// </summary>
    public float scrollBarValue = 0f;
    private GameObject InfoPage;
    private GameObject panel;
    private GameObject contents;
    private UIGeneralTopTitle topTitle;
    public UIPageManager manager;
    /// <summary>
    /// Tab index: 0 New, 1 All, 2 Attack, 3 Defend, 4 Speed, 5 Weapon. This follows the order used
    /// in SetupAniTop and the tab handlers.
    /// </summary>
    public int m_iCamp;
    private List<Card> cardList = new List<Card>();
    

    public override string Name
    {
        get { return "AtlasPage2"; }
    }


    /// <summary>
    /// Content is rebuilt only when basicUI is missing. After Hide destroys panel, Unity's null
    /// check reports both panel and its child basicUI as null, so the next Show creates everything
    /// again. Otherwise it only re-enables the views hidden by a card click.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        Main.Instance.topFrame.PushTopObj();
        if (panel == null)
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "AtlasPanel";
            panel.AddComponent<UIPanel>();
            panel.AddComponent<TabPanel>();
            panel.GetComponent<TabPanel>().parent = this.gameObject;
        }

        // An external default camp forces tab 1. showCardClick later reads that default and resets
        // it.
        if (CharacterSkillDemo.instance.defaultCamp != -1)
        {
            m_iCamp = 1;
        }

        SetupAniTop();

        if (basicUI == null)
        {
            // Data is prepared before layout because CheckCardInUse reads cardInUse and
            // DicQuality.
            SetupSurpassCardSelector();
            SetupBasicUI(panel);
            SetupBasicWidget();
            ResetTabStatus();
            // Only tab 1 uses the stacked per-series layout; every other value, unknown ones
            // included, uses the single grid. Each case marks one tab button with the sprite name
            // that ResetTabStatus does not use.
            switch (m_iCamp)
            {
                case 0:
                    SetupTypePanelItemUseGrid(DicNew);
                    allTab.normalSprite = "kf_n1_p031";
                    break;
                case 1:
                    SetupTypePanelItem(DicAll);
                    attackTab.normalSprite = "kf_n1_p031";
                    break;
                case 2:
                    SetupTypePanelItemUseGrid(DicAttack);
                    defendTab.normalSprite = "kf_n1_p031";
                    break;
                case 3:
                    SetupTypePanelItemUseGrid(DicDefend);
                    speedTab.normalSprite = "kf_n1_p031";
                    break;
                case 4:
                    SetupTypePanelItemUseGrid(DicSpeed);
                    weaponTab.normalSprite = "kf_n1_p031";
                    break;
                case 5:
                    SetupTypePanelItemUseGrid(DicWeapon);
                    weaponTab.normalSprite = "kf_n1_p031";
                    break;
                default:
                    SetupTypePanelItemUseGrid(DicNew);
                    allTab.normalSprite = "kf_n1_p031";
                    break;
            }
            
            

            
        }

        // Undoes the hiding done when a card was clicked.
        if (!scrollViewPanel.activeSelf)
            scrollViewPanel.SetActive(true);
        BGContent.SetActive(true);
    }

    /// <summary>
    /// Destroys the whole hierarchy, contents and header included, so the next Show rebuilds from
    /// data.
    /// </summary>
    public override void Hide()
    {
        Destroy(panel);
    }

    private void SetupSurpassCardSelector()
    {
        SetupCardSelector();
    }

    private void SetupBasicUI(GameObject parent)
    {

        // Instantiates the contents prefab under parent and keeps it as basicUI, the object the
        // tab handlers destroy and recreate.
        GameObject contents = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/AtlasPanelContents") as GameObject);
        contents.name = "AtlasPanelContents";
        widgets = contents.GetComponent<WidgetsCollector>();
        basicUI = contents;

    }

    private void SetupBasicWidget()
    {

        // Binds fields to fixed slots of the collects array: 0 scroll panel, 1 scroll bar, 2 count
        // label, 3 to 7 tab buttons, 13 background. When this runs after a rebuild, the click
        // delegates attach to the new buttons.
        scrollViewPanel = widgets.collects[0] as GameObject;
        scrollBar = widgets.collects[1] as GameObject;
        showNumber = (widgets.collects[2] as GameObject).GetComponent<UILabel>();
        allTab = (widgets.collects[3] as GameObject).GetComponent<UIButton>();
        attackTab = (widgets.collects[4] as GameObject).GetComponent<UIButton>();
        defendTab = (widgets.collects[5] as GameObject).GetComponent<UIButton>();
        speedTab = (widgets.collects[6] as GameObject).GetComponent<UIButton>();
        weaponTab = (widgets.collects[7] as GameObject).GetComponent<UIButton>();

        BGContent = widgets.collects[13] as GameObject;

        EventDelegate.Add(allTab.onClick, OnAll);
        EventDelegate.Add(attackTab.onClick, OnAttack);
        EventDelegate.Add(defendTab.onClick, OnDefend);
        EventDelegate.Add(speedTab.onClick, OnSpeed);
        EventDelegate.Add(weaponTab.onClick, OnWeapon);


    }
    /// <summary>
    /// Lays out one section per series key, stacked downward, each with a title and a grid of six
    /// cards per row. For example, with m_iCamp 1 and 8 cards there are 8/6+1 = 2 rows. That gives
    /// a height of 46+139*2+15*2 = 354 and a collider center y of -55, and the next section starts
    /// 384 lower.
    /// </summary>
    private void SetupTypePanelItem(Dictionary<int, List<Card>> getDic)
    {

        // Counters restart so the label reflects this layout only.
        typeItemList.Clear();
        itemMove = 0;
        findCount = 0;
        DicSum = 0;

        foreach (KeyValuePair<int, List<Card>> pair in getDic)
        {
            GameObject newTypePanelItem = NGUITools.AddChild(scrollViewPanel, typePanelPref);
            typeScrollViewPanel = newTypePanelItem.GetComponent<WidgetsCollector>().collects[0] as GameObject;
            UILabel TitleText = (newTypePanelItem.GetComponent<WidgetsCollector>().collects[1] as GameObject).GetComponent<UILabel>();
            foreach (Card itemCard in pair.Value)
            {
                // Null entries get no button and are not added to DicSum, but they still count
                // toward the row count below.
                if (itemCard != null)
                {
                    
                    GameObject newCardBtn = NGUITools.AddChild(typeScrollViewPanel, cardBtnPref);
                    
                    GameObject cardObj = NGUITools.AddChild(newCardBtn, cardObjPref);
                    cardObj.GetComponent<BoxCollider>().enabled = false;
                    newCardBtn.GetComponent<AtlasItem>().CardBtn = cardObj;
                    CheckCardInUse(itemCard, cardObj, newCardBtn);
                    newCardBtn.AddComponent<UIDragScrollView>();
                    DicSum++;
                }
            }
            float getColl = 0;
            // Ceiling division by six columns. Integer division happens before the float
            // assignment, so 12 cards give 2 rows, 13 give 3, and an empty list gives 0.
            if (pair.Value.Count % 6 == 0)
            {
                getColl = pair.Value.Count / 6;
            }
            else
            {
                getColl = pair.Value.Count / 6 + 1;
            }
            float getBtnSize = 0;
            float getBgSize = 0;
            if (m_iCamp == 1)
            {
                // The title comes from the tip table when the key is below its Count; otherwise
                // the key number itself is shown.
                if (pair.Key < CommonData.Instance.CollectionTIPDataTable.Data.Count)
                {
                    TitleText.text = CommonData.Instance.CollectionTIPDataTable.Data[pair.Key].HeroTip;
                }
                else
                {
                    TitleText.text = pair.Key.ToString();
                }
                TitleText.gameObject.SetActive(true);
                getBtnSize = 46 + 139 * getColl + 15 * getColl;
                getBgSize = 0 + -55 * (getColl - 1);
            }
            else
            {
                TitleText.gameObject.SetActive(false);
                // Without a title there is one gap fewer than rows, so a single row is exactly 139
                // high.
                getBtnSize = 139 * getColl + 15 * (getColl - 1f);
                getBgSize = 0 + -55 * (getColl - 1);

            }
           
            typeScrollViewPanel.transform.localPosition = new Vector3(0, -25, 0);

            // The collider spans the screen width so dragging anywhere on the section scrolls the
            // view.
            newTypePanelItem.GetComponent<BoxCollider>().size = new Vector3(Main.Instance.topFrame.GetGameeScreenSize().x, getBtnSize + 25, 1);
            newTypePanelItem.GetComponent<BoxCollider>().center = new Vector3(0, getBgSize - 10, 1);
            newTypePanelItem.AddComponent<UIDragScrollView>();
            typeItemList.Add(newTypePanelItem);
            moveList.Add(itemMove);
            newTypePanelItem.transform.localPosition = new Vector3(0, itemMove, 0);
            // The 30 leaves a gap between sections.
            itemMove = itemMove - getBtnSize - 30;
        }
        // Delayed so the new children are in place before the scroll bar is set; see
        // RunSetScrollBar.
        StartCoroutine(RunSetScrollBar(0.25f));
        // Shows collected over total buttons, both counted during this build.
        showNumber.text = CommonData.Instance.CollectionTIPDataTable.Data[10003].HeroTip + ": " + findCount + "/" + DicSum;
    }

    /// <summary>
    /// Puts every card of every series into one section, keeping dictionary order but dropping the
    /// grouping. Rows are ceil(DicSum/6); for example, 13 cards give 3 rows. That is a height of
    /// 139*3+15*2 = 447 without a title, or 46+154*3 = 508 on tab 0, and the collider center sits
    /// 45 lower per row.
    /// </summary>
    private void SetupTypePanelItemUseGrid(Dictionary<int, List<Card>> getDic)
    {

        typeItemList.Clear();
        findCount = 0;
        DicSum = 0;

        GameObject newTypePanelItem = NGUITools.AddChild(scrollViewPanel, typePanelPref);
        typeScrollViewPanel = newTypePanelItem.GetComponent<WidgetsCollector>().collects[0] as GameObject;
        UILabel TitleText = (newTypePanelItem.GetComponent<WidgetsCollector>().collects[1] as GameObject).GetComponent<UILabel>();
        GameObject changeGroupPage = (newTypePanelItem.GetComponent<WidgetsCollector>().collects[2] as GameObject);

        foreach (KeyValuePair<int, List<Card>> pair in getDic)
        {
            foreach (Card itemCard in pair.Value)
            {
                if (itemCard != null)
                {
                    // Unlike the stacked layout, every button goes into the single holder created
                    // above.
                    GameObject newCardBtn = NGUITools.AddChild(typeScrollViewPanel, cardBtnPref);
                    GameObject cardObj = NGUITools.AddChild(newCardBtn, cardObjPref);
                    cardObj.GetComponent<BoxCollider>().enabled = false;
                    newCardBtn.GetComponent<AtlasItem>().CardBtn = cardObj;
                    CheckCardInUse(itemCard, cardObj, newCardBtn);
                    newCardBtn.AddComponent<UIDragScrollView>();
                    scrollBar.GetComponent<UIScrollBar>().value = 0.01f;
                    DicSum++;
                }
            }
        }
        float getColl = 0;
        if (DicSum % 6 == 0)
        {
            getColl = DicSum / 6;
        }
        else
        {
            getColl = DicSum / 6 + 1;
        }
        float getBtnSize = 0;
        if (m_iCamp == 0)
        {
            // Tab 0 shows the title object with empty text, which still adds the 46 extra height.
            TitleText.text = string.Empty;
            TitleText.gameObject.SetActive(true);
            getBtnSize = 46 + 139 * getColl + 15 * getColl;
        }
        else
        {
            TitleText.gameObject.SetActive(false);
            getBtnSize = 139 * getColl + 15 * (getColl - 1f);
        }
        float getBgSize = center + getBtnSize / 2f;
        float getMoveSize = 0;
        if (m_iCamp == 0)
        {
            getMoveSize = getBgSize - getBtnSize - 20;
        }
        else
        {
            getMoveSize = getBgSize - getBtnSize - 20 - 35;
        }

        newTypePanelItem.GetComponent<BoxCollider>().size = new Vector3(Main.Instance.topFrame.GetGameeScreenSize().x, getBtnSize, 1);
        newTypePanelItem.GetComponent<BoxCollider>().center = new Vector3(0, -45 * getColl, 1);
        newTypePanelItem.AddComponent<UIDragScrollView>();
        typeItemList.Add(newTypePanelItem);
        newTypePanelItem.transform.localPosition = new Vector3(0, 0, 0);
        showNumber.text = CommonData.Instance.CollectionTIPDataTable.Data[10003].HeroTip + ": " + findCount + "/" + DicSum;
        typeScrollViewPanel.transform.localPosition = new Vector3(0, 0, 0);
        scrollBar.GetComponent<UIScrollBar>().value = 0.01f;
        // The value is captured now, and the coroutine applies it 0.25 s later, after the layout
        // has settled.
        StartCoroutine(RunSetScrollBarValue(0.25f, scrollBarValue));
        // Slot 2 of the section prefab is blanked.
        changeGroupPage.GetComponent<UISprite>().spriteName = string.Empty;
    }
    /// <summary>
    /// Reached through UIButtonMessage by name, as wired in CheckCardInUse. src is the button that
    /// carries AtlasItem.
    /// </summary>
    private void OnCardBtnClick(GameObject src)
    {
        showCardInfoPage = true;
        GameObject btn = src.GetComponent<AtlasItem>().CardBtn;
        
        // QualityBtnCard is assigned only for uncollected buttons in CheckCardInUse, so collected
        // ones usually take the else path.
        Card clickedCard = btn.GetComponent<CardButton>().QualityBtnCard;
        Card itemCard = btn.GetComponent<CardButton>().ButtonCard;
        // Saved so that a later layout coroutine can restore the position.
        scrollBarValue = scrollBar.GetComponent<UIScrollBar>().value;
        BGContent.SetActive(false);
        // The header is destroyed here; Show recreates it through SetupAniTop.
        Destroy(aniTop);
        scrollViewPanel.SetActive(false);
        UICardInfoPage getCardStatus = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
        // The info page receives the current tab's list so it can page through it.
        switch (m_iCamp)
        {
            case 0:
                getCardStatus.SetCardList(NewList);
                break;
            case 1:
                getCardStatus.SetCardList(AllList);
                break;
            case 2:
                getCardStatus.SetCardList(attackList);
                break;
            case 3:
                getCardStatus.SetCardList(defendList);
                break;
            case 4:
                getCardStatus.SetCardList(speedList);
                break;
            case 5:
                getCardStatus.SetCardList(weaponList);
                break;
            default:
                getCardStatus.SetCardList(NewList);
                break;

        }
        if (clickedCard != null)
            getCardStatus.AtlasCardInfo(clickedCard, false, true);
        else
        {
            Card showQualityCard = null;

            // Base ID: the last two digits are zeroed, so 123456 becomes 123400. When DicQuality
            // has no entry for it, no card is passed to AtlasCardInfo.
            int ss = itemCard.InfoID / 100 * 100;
            if (DicQuality.ContainsKey(ss))
            {
                int getCardID = 0;
                if (DicQuality.TryGetValue(ss, out getCardID))
                {
                    showQualityCard = MainUIGeneral.GenerateDefaultCard(getCardID);
                    int showQualityStar = CommonData.Instance.CollectionDataTable.Data[getCardID].STAR;
                    int showQualityLevel = CommonData.Instance.CollectionDataTable.Data[getCardID].LV;
                    // Uses the same forced surpass count and table level as CheckCardInUse, so the
                    // info page matches the button.
                    showQualityCard.SurpassTimes = GameApp.Instance.SelfData.WakeupStarLimit + 10;
                    showQualityCard.Level = showQualityLevel;
                    getCardStatus.AtlasCardInfo(showQualityCard, false, true);
                }

            }
        }
    }
    /// <summary>
    /// Public entry that opens the info page for a given card. The list it passes comes from the
    /// external default camp, which becomes m_iCamp before being reset.
    /// </summary>
    public void showCardClick(Card defaultCard)
    {
        showCardInfoPage = true;
        scrollBarValue = scrollBar.GetComponent<UIScrollBar>().value;
        BGContent.SetActive(false);
        Destroy(aniTop);
        scrollViewPanel.SetActive(false);
        UICardInfoPage getCardStatus = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
        // The camp is read before ResetDefaultCamp clears it.
        m_iCamp = CharacterSkillDemo.instance.defaultCamp;
        CharacterSkillDemo.instance.ResetDefaultCamp();
        switch (m_iCamp)
        {
            case 0:
                getCardStatus.SetCardList(NewList);
                break;
            case 1:
                getCardStatus.SetCardList(AllList);
                break;
            case 2:
                getCardStatus.SetCardList(attackList);
                break;
            case 3:
                getCardStatus.SetCardList(defendList);
                break;
            case 4:
                getCardStatus.SetCardList(speedList);
                break;
            case 5:
                getCardStatus.SetCardList(weaponList);
                break;
            default:
                getCardStatus.SetCardList(NewList);
                break;

        }
        getCardStatus.AtlasCardInfo(defaultCard, false, true);
    }
    /// <summary>
    /// Decides how one button looks and whether it counts as collected. A card is collected when
    /// any cardInUse entry shares its base ID, compared through default cards generated for both.
    /// Collected buttons show the card lit, hide the need bar and add to findCount. The others keep
    /// the card on QualityBtnCard, show it unlit and show a need bar.
    /// </summary>
    private void CheckCardInUse(Card itemCard, GameObject cardObj, GameObject btn)
    {
        bool IsInUseCard = false;
        int setqq = 0;
        foreach (Card inUseCard in cardInUse)
        {

            setqq = inUseCard.InfoID / 100 * 100;
            Card inUseCardDe = MainUIGeneral.GenerateDefaultCard(setqq);
            int qq = itemCard.InfoID / 100 * 100;
            Card itemCardDe = MainUIGeneral.GenerateDefaultCard(qq);
            if (inUseCardDe.InfoID == itemCardDe.InfoID)
            {
                IsInUseCard = true;
                break;
            }
        }
        // Both branches route clicks to OnCardBtnClick on this object.
        if (IsInUseCard == true)
        {
            findCount++;

            Card showQualityCard = null;
            // Cards from the dictionaries already carry base IDs, so this finds the representative
            // table card when one exists. Otherwise the card itself is shown.
            if (DicQuality.ContainsKey(itemCard.InfoID))
            {
                int getCardID = 0;
                if (DicQuality.TryGetValue(itemCard.InfoID, out getCardID))
                {
                    showQualityCard = MainUIGeneral.GenerateDefaultCard(getCardID);
                    int showQualityStar = CommonData.Instance.CollectionDataTable.Data[getCardID].STAR;
                    int showQualityLevel = CommonData.Instance.CollectionDataTable.Data[getCardID].LV;
                    // Surpass count is set ten above the player's wakeup limit, and the level
                    // comes from the table.
                    showQualityCard.SurpassTimes = GameApp.Instance.SelfData.WakeupStarLimit + 10;
                    showQualityCard.Level = showQualityLevel;

                }

            }
            else
            {
                showQualityCard = itemCard;
            }

            cardObj.GetComponent<CardButton>().ShowAtlasCardButton(showQualityCard, true);
            btn.AddComponent<UIButtonMessage>();
            btn.GetComponent<UIButtonMessage>().target = this.gameObject;
            btn.GetComponent<UIButtonMessage>().functionName = "OnCardBtnClick";
            btn.GetComponent<AtlasItem>().HideNeedBar();
        }
        else
        {
            Card showQualityCard = null;
            if (DicQuality.ContainsKey(itemCard.InfoID))
            {
                int getCardID = 0;
                if (DicQuality.TryGetValue(itemCard.InfoID, out getCardID))
                {
                    showQualityCard = MainUIGeneral.GenerateDefaultCard(getCardID);
                    int showQualityStar = CommonData.Instance.CollectionDataTable.Data[getCardID].STAR;
                    int showQualityLevel = CommonData.Instance.CollectionDataTable.Data[getCardID].LV;
                    showQualityCard.SurpassTimes = GameApp.Instance.SelfData.WakeupStarLimit + 10;
                    showQualityCard.Level = showQualityLevel;

                }

            }
            else
            {
                showQualityCard = itemCard;
            }
            cardObj.GetComponent<CardButton>().QualityBtnCard = showQualityCard;
            cardObj.GetComponent<CardButton>().ShowAtlasCardButton(showQualityCard, false);
            btn.AddComponent<UIButtonMessage>();
            btn.GetComponent<UIButtonMessage>().target = this.gameObject;
            btn.GetComponent<UIButtonMessage>().functionName = "OnCardBtnClick";
            // The need bar shows a default card of the fragment that the surpass table lists for
            // this card's InfoID.
            Card addCard = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(itemCard.InfoID).FragmentID);
            btn.GetComponent<AtlasItem>().ShowNeedBar(addCard);
        }
    }

    IEnumerator RunSetScrollBar(float wt)
    {
        // After wt seconds the bar snaps to the top; one frame later LastCardClicked applies
        // scrollBarValue, which OnAll sets to 0.002 before layout.
        yield return new WaitForSeconds(wt);
        scrollBar.GetComponent<UIScrollBar>().value = 0.0f;
        CDaemon.CallAfterFrames(1, delegate
        {
            LastCardClicked();
        });
    }
    IEnumerator RunSetScrollBarValue(float wt, float value)
    {
        // Applies the value captured when the coroutine started, not scrollBarValue at wake time.
        yield return new WaitForSeconds(wt);
        scrollBar.GetComponent<UIScrollBar>().value = value;
    }
    private void LastCardClicked()
    {
        scrollBar.GetComponent<UIScrollBar>().value = scrollBarValue;
    }

    private void SetupCardBtnItem(GameObject parent, int size)
    {

        // Adds size empty card buttons under parent, each able to drag the scroll view.
        for (int i = 0; i < size; i++)
        {

            GameObject newBtn = NGUITools.AddChild(parent, cardBtnPref);
            newBtn.AddComponent<UIDragScrollView>();

        }

    }

    public override UIPanel PagePanel
    {
        // Reads from panel, which is created in Show.
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        // Keeps the manager that LeavePage and OnLeave use to pop pages.
        this.manager = manager;
    }

    private List<Card> CardList
    {
        get
        {
            return MainUIGeneral.GetCardAlbumList();
        }
    }
    // Use this for initialization
    void Start()
    {

    }

    //get surpass card, get 卡片 duplicate remove and filter
    private void SetupCardSelector()
    {
        // Builds the shared lookup data in two passes. First, each table ID with Version_series
        // above 0 becomes a default card in getCollCard, and DicQuality maps its base ID to the
        // first such ID. Second, each candidate from GetSurpassSelectorList whose base ID is in
        // DicQuality and whose type is General goes into cardInUse, unless a kept card already has
        // that name. ProcessCardData then sorts and groups the cards.
        cardInUse.Clear();
        List<Card> allCardTemp = GetSurpassSelectorList();
        List<int> dataTableCard = CommonData.Instance.CollectionDataTable.CardIDList;
        getCollCard.Clear();
        DicQuality.Clear();
        foreach (int cardID in dataTableCard)
        {
            // For example, 123456 gives base 123400.
            int cardInfoID = cardID / 100 * 100;
            if (CommonData.Instance.CollectionDataTable.Data[cardID].Version_series > 0)
            {
                if (!DicQuality.ContainsKey(cardInfoID))
                {
                    // The first ID wins; later IDs of the same base are only added to getCollCard.
                    DicQuality.Add(cardInfoID, cardID);
                }
                Card getCard = MainUIGeneral.GenerateDefaultCard(cardID);
                Card getCardDefault = MainUIGeneral.GenerateDefaultCard(cardInfoID);
                if (getCard != null)
                {
                    getCollCard.Add(getCard);
                }

            }
        }

        foreach (Card item in allCardTemp)
        {
            int cardInfoID = item.InfoID / 100 * 100;
            if (DicQuality.ContainsKey(cardInfoID))
            {
                Card theCard = MainUIGeneral.GenerateDefaultCard(cardInfoID);
                if (item.Info.Type == CardType.General)
                {
                    if ((cardInUse != null) && (cardInUse.Count > 0))
                    {
                        bool IsNameSame = false;
                        foreach (Card card in cardInUse)
                        {
                            // Compares the base card's name with the names of cards already kept,
                            // so owned variants of one base are counted once.
                            if (theCard.Info.Name == card.Info.Name)
                            {
                                IsNameSame = true;
                                break;
                            }
                        }
                        if (IsNameSame == false)
                        {
                            cardInUse.Add(item);

                        }
                    }
                    else
                    {
                        cardInUse.Add(item);
                    }

                }
            }

        }
        ProcessCardData();

    }

    private void ProcessCardData()
    {
        // Makes a display copy of each getCollCard entry with level 99 and the forced surpass
        // count. It files the copy by its base card's camp, with armor going into weaponList and
        // other camps only into AllList. Every copy goes into AllList and flagged ones into
        // NewList, then all six dictionaries are rebuilt from those lists.
        speedList.Clear();
        attackList.Clear();
        defendList.Clear();
        weaponList.Clear();
        NewList.Clear();
        AllList.Clear();
        foreach (Card oneCard in getCollCard)
        {
            int getHighQCardID = oneCard.InfoID / 100 * 100;
            Card oneCardDe = MainUIGeneral.GenerateDefaultCard(getHighQCardID);
            Card TheCard = MainUIGeneral.GenerateDefaultCard(oneCard.InfoID);
            TheCard.SurpassTimes = GameApp.Instance.SelfData.WakeupStarLimit + 10;
            TheCard.Level = 99;
            if (oneCardDe.Info.Camp == (int)CardCamp.CC_SPEED)
            {
                speedList.Add(TheCard);
            }
            else if (oneCardDe.Info.Camp == (int)CardCamp.CC_ATTACK)
            {
                attackList.Add(TheCard);
             
            }
            else if (oneCardDe.Info.Camp == (int)CardCamp.CC_DEFEND)
            {
                defendList.Add(TheCard);
            }
            else if (oneCardDe.Info.Camp == (int)CardCamp.CC_ARMOR)
            {
                weaponList.Add(TheCard);
            }
            AllList.Add(TheCard);
            if (CommonData.Instance.CollectionDataTable.Data[oneCard.Info.ID].Version_new == 1)
            {
                NewList.Add(TheCard);
            }
            
        }
        DicAll.Clear();
        DicSpeed.Clear();
        DicAttack.Clear();
        DicDefend.Clear();
        DicWeapon.Clear();
        DicNew.Clear();
        getDicData(AllList, DicAll);
        getDicData(speedList, DicSpeed);
        getDicData(attackList, DicAttack);
        getDicData(defendList, DicDefend);
        getDicData(weaponList, DicWeapon);
        getDicData(NewList, DicNew);

    }
    private void CheckAddDicData(Dictionary<int, List<Card>> setDic, int cardGroup, List<Card> tempList)
    {
        // Moves the pending run into setDic under cardGroup, appending when the key exists so a
        // series split across the list still ends up in one entry. With series order 2,2,3,2, key
        // 2 holds three cards and key 3 holds one. The stored list is a copy, so clearing tempList
        // at the end leaves it intact.
        List<Card> CardTemp = new List<Card>();
        foreach (Card card in tempList)
        {
            CardTemp.Add(card);
        }
        if (!setDic.ContainsKey(cardGroup))
        {
            setDic.Add(cardGroup, CardTemp);
        }
        else
        {
            List<Card> getTempList = new List<Card>();
            if (setDic.TryGetValue(cardGroup, out getTempList))
            {
                List<Card> gettt = new List<Card>();
                foreach (Card card in getTempList)
                {
                    gettt.Add(card);
                }
                foreach (Card card in CardTemp)
                {
                    gettt.Add(card);
                }
                setDic.Remove(cardGroup);
                setDic.Add(cardGroup, gettt);
            }
        }
        tempList.Clear();
    }
    private void getDicData(List<Card> getList, Dictionary<int, List<Card>> setDic)
    {
        // Walks getList in order, collecting runs of equal Version_series and flushing each run
        // when the series changes. cardGroup starts at 1, so an empty list, or one whose first
        // series is not 1, first flushes an empty run. That leaves key 1 with an empty list if it
        // had no entry. Cards with series 0 or below are skipped.
        int cardGroup = 1;
        List<Card> tempList = new List<Card>();
        List<Card> CardTemp = new List<Card>();
        for (int i = 0; i < getList.Count; i++)
        {
            Card card = getList[i];
            int getCardID = card.InfoID / 100 * 100;
            Card TheCardDe = MainUIGeneral.GenerateDefaultCard(getCardID);
            if (CommonData.Instance.CollectionDataTable.Data[card.InfoID].Version_series > 0)
            {
                if (cardGroup != CommonData.Instance.CollectionDataTable.Data[card.InfoID].Version_series)
                {
                    CheckAddDicData(setDic, cardGroup, tempList);
                    cardGroup = CommonData.Instance.CollectionDataTable.Data[card.InfoID].Version_series;
                    // The new run starts with the card that changed the series.
                    tempList.Add(TheCardDe);
                }
                else
                {
                    tempList.Add(TheCardDe);
                }
            }
        }
        CheckAddDicData(setDic, cardGroup, tempList);
    }
    /// <summary>
    /// Resets tab and scroll state so the next layout starts on tab 0 at the top, unless an
    /// external default camp is set.
    /// </summary>
    public void FakeHiding()
    {
        scrollBarValue = 0;
        m_iCamp = 0;
        if (contents != null)
            Destroy(contents);
    }
    private List<Card> GetSurpassSelectorList()
    {
        //先把所有卡拿出來
        List<Card> resultList = new List<Card>();
        List<Card> colleList = new List<Card>();
        colleList.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);
        // For each summon base ID, takes the first album card with that base, falling back to a
        // default card of the surpass fragment. Null results are dropped, so there is at most one
        // card per summon ID.
        var SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;
        for (int i = 0; i < SurpassCardList.Count; ++i)
        {
            Card card = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(item => SurpassCardList[i] == (item.InfoID / 100 * 100));
            card = card ?? (MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[i]).FragmentID));
            if (card != null)
            {
                resultList.Add(card);
            }
        }
        return resultList;

    }
    #region For "Contents_728"
    GameObject aniTop;
    /// <summary>
    /// Creates the header with six tabs in m_iCamp order, so passing m_iCamp marks the matching
    /// tab. Its back and home buttons lead to OnBackPage and GotoMainPage.
    /// </summary>
    private void SetupAniTop()
    {
        UIGeneralTopTitle uigtt = null;
        string[] str = { CommonData.Instance.TranslatedString(5066430), CommonData.Instance.CollectionTIPDataTable.Data[10004].HeroTip, CommonData.Instance.CollectionTIPDataTable.Data[10005].HeroTip, CommonData.Instance.CollectionTIPDataTable.Data[10006].HeroTip, CommonData.Instance.CollectionTIPDataTable.Data[10007].HeroTip, CommonData.Instance.CollectionTIPDataTable.Data[10008].HeroTip };
        string[] name = { "NewTab", "AllTab", "AttackTab", "DefendTab", "SpeedTab", "WeaponTab" };
        List<EventDelegate.Callback> cb = new List<EventDelegate.Callback>() { OnNew, OnAll, OnAttack, OnDefend, OnSpeed, OnWeapon, };
        uigtt = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.CollectionTIPDataTable.Data[10001].HeroTip, OnBackPage, GotoMainPage, str, name, cb, 6, m_iCamp);
        uigtt.name = "Ani_Top";
        aniTop = uigtt.gameObject;
    }
    private void GotoMainPage()
    {

        // Slides the header buttons and top frame off-screen over 0.2 s; LeavePage is invoked at
        // 0.22 s, just after the tweens end.
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2f, 120, -5));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2f, 120, -5));
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + (Main.Instance.GetGameeScreenSize().x / 2f - 888) - 17, ((Main.Instance.GetGameeScreenSize().y / 2f) + 115), Main.Instance.topFrame.topObj.transform.localPosition.z));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, (Main.Instance.GetGameeScreenSize().y / 2f + 120), 0f));
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024, 0, 0));
        Invoke("LeavePage", .22f);
    }
    private void LeavePage()
    {
        // Resets state, advances the course step, empties the page stack and opens MainPage.
        FakeHiding();
        CourseManager.Instance.NextStepForSendMessage();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }
    private void ResetTabStatus()
    {
        // Gives all five tab buttons the normal sprite; callers then mark the active one.
        allTab.normalSprite = "kf_n1_p030";
        attackTab.normalSprite = "kf_n1_p030";
        defendTab.normalSprite = "kf_n1_p030";
        speedTab.normalSprite = "kf_n1_p030";
        weaponTab.normalSprite = "kf_n1_p030";
    }
    private void OnAll()
    {
        // if already selected
        if (m_iCamp == 1) {
            return;
        }
        // reset the other tabs first
        ResetTabStatus();
        allTab.normalSprite = "kf_n1_p031";
        foreach (GameObject oneItem in typeItemList)
        {
            Destroy(oneItem);
        }
        m_iCamp = 1;
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(1);
        // RunSetScrollBar restores this value one frame after snapping to zero.
        scrollBarValue = 0.002f;
        scrollBar.GetComponent<UIScrollBar>().value = 0.002f;
        SetupTypePanelItem(DicAll);
    }
    //---------------
    // AttackTab - Click
    //---------------
    private void OnAttack()
    {
        // if already selected
        if (m_iCamp == 2) {
            return;
        }
        // Destroying basicUI takes its widgets along, so the prefab is reloaded and rebound before
        // the sprites and scroll bar are set. Unity defers Destroy to the end of the frame, so the
        // old and new contents coexist until then.
        foreach (GameObject oneItem in typeItemList)
        {
            Destroy(oneItem);
        }
        Destroy(basicUI);

        m_iCamp = 2;
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(2);
        SetupBasicUI(panel);
        SetupBasicWidget();
        ResetTabStatus();
        attackTab.normalSprite = "kf_n1_p031";
        scrollBarValue = 0.002f;
        scrollBar.GetComponent<UIScrollBar>().value = 0.002f;
        SetupTypePanelItemUseGrid(DicAttack);
    }

    //---------------
    // DefendTab - Click
    //---------------
    private void OnDefend()
    {
        // if already selected
        if (m_iCamp == 3) {
            return;
        }
        foreach (GameObject oneItem in typeItemList)
        {
            Destroy(oneItem);
        }
        // Same teardown and rebuild as OnAttack, with the 0.02 scroll start.
        Destroy(basicUI);

        m_iCamp = 3;
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(3);
        SetupBasicUI(panel);
        SetupBasicWidget();
        ResetTabStatus();
        defendTab.normalSprite = "kf_n1_p031";
        scrollBarValue = 0.02f;
        scrollBar.GetComponent<UIScrollBar>().value = 0.02f;
        SetupTypePanelItemUseGrid(DicDefend);
    }

    //---------------
    // SpeedTab - Click
    //---------------
    private void OnSpeed()
    {
        // if already selected
        if (m_iCamp == 4) {
            return;
        }
        foreach (GameObject oneItem in typeItemList)
        {
            Destroy(oneItem);
        }
        // Same teardown and rebuild as OnAttack, with the 0.02 scroll start.
        Destroy(basicUI);

        m_iCamp = 4;
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(4);
        SetupBasicUI(panel);
        SetupBasicWidget();
        ResetTabStatus();
        speedTab.normalSprite = "kf_n1_p031";
        scrollBarValue = 0.02f;
        scrollBar.GetComponent<UIScrollBar>().value = 0.02f;
        SetupTypePanelItemUseGrid(DicSpeed);
    }

    //---------------
    // WeaponTab - Click
    //---------------
    private void OnWeapon()
    {
        // if already selected
        if (m_iCamp == 5) {
            return;
        }
        foreach (GameObject oneItem in typeItemList)
        {
            Destroy(oneItem);
        }
        // Same teardown and rebuild as OnAttack, with the 0.02 scroll start.
        Destroy(basicUI);

        m_iCamp = 5;
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(5);
        SetupBasicUI(panel);
        SetupBasicWidget();
        ResetTabStatus();
        weaponTab.normalSprite = "kf_n1_p031";
        scrollBarValue = 0.02f;
        scrollBar.GetComponent<UIScrollBar>().value = 0.02f;
        SetupTypePanelItemUseGrid(DicWeapon);
    }
    //---------------
    // NewTab - Click
    //---------------
    private void OnNew()
    {
        // if already selected
        if (m_iCamp == 0) {
            return;
        }
        foreach (GameObject oneItem in typeItemList)
        {
            Destroy(oneItem);
        }
        // Same teardown and rebuild as OnAttack, starting at scroll value 0.
        Destroy(basicUI);

        m_iCamp = 0;
        aniTop.GetComponent<UIGeneralTopTitle>().OnTopBtnClick(0);
        SetupBasicUI(panel);
        SetupBasicWidget();
        ResetTabStatus();
        attackTab.normalSprite = "kf_n1_p031";
        scrollBarValue = 0f;
        scrollBar.GetComponent<UIScrollBar>().value = 0f;
        SetupTypePanelItemUseGrid(DicNew);



    }
    private void OnBackPage()
    {
        // IsClickBtn blocks repeated presses while BtnClickCD runs. The first press plays the
        // sound, slides the header away as GotoMainPage does, and pops this page after 0.5 s.
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);

            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2f, 120, -5));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2f, 120, -5));
            TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + (Main.Instance.GetGameeScreenSize().x / 2f - 888) - 17, ((Main.Instance.GetGameeScreenSize().y / 2f) + 115), Main.Instance.topFrame.topObj.transform.localPosition.z));
            TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, (Main.Instance.GetGameeScreenSize().y / 2f + 120), 0f));
            TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(-1024, 0, 0));
            Invoke("OnLeave", 0.5f);
        }
    }
    private void OnLeave()
    {
        // Resets state before popping so a later Show starts on the default tab.
        FakeHiding();
        manager.PopPage();
    }
    #endregion
}
