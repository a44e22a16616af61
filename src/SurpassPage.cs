/*
 * Drives the card surpass screen. A selector lists one entry per summonable card, using the owned
 * copy or a default card built from the entry's fragment ID. Picking an owned card opens the card
 * info page; an owned card can also be preset through OnSurpassPage so that Show opens the main
 * view directly. Picking an unowned card opens either the drop guide or the main view, depending
 * on how many fragments are held. The main view compares held fragments and silver coins with what
 * the next step needs, then sends a surpass request for an owned card or a summon request for an
 * unowned one, plays a reveal and rebuilds the view from the refreshed card. The fields
 * surpassCard, haveOrNot, NeedFragment, HaveFragment and moneyQuantity carry this state:
 * SetupSurpassCardData sets haveOrNot, SetupMaterialCardData fills the counts and the money flag,
 * and ChangeBtnLabel and OnBtnClicked read them, so the setup must run in that order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Game;

public class SurpassPage : UIPageManager.UIPage
{
    private string GREENBUTTONSPRITENAME = "kf_n1_p013";
    /// <summary>
    /// Sprite name written onto the main button's Background sprite when fragments fall short; see
    /// SetupMaterialCardData.
    /// </summary>
    private string REDBUTTONSPRITENAME = "kf_n1_p015";

    /// <summary>
    /// Used by SetupAnimations, which registers index 0 as "enter" and index 1 as "leave", so a
    /// non-empty array is expected to hold at least two clips.
    /// </summary>
    public AnimationClip[] contentsAni;

    GameObject InfoPage;
    GameObject panel;
    GameObject contents;
	UIGeneralTopTitle topTitle;

    public UIPageManager manager;

    CardSelector _cardSelector;
    CardSampleInfoPage _cardSampleInfo;
    SurpassContent _surpassContent;

    private TopFrame topframe;
    
    /// <summary>
    /// Copied into surpassCard by the selector OK, feed, skill-up and rank-up handlers before the
    /// selector leaves.
    /// </summary>
    private Card MyCard;
    /// <summary>
    /// The card the page is working on. It is cleared whenever the card is handed to another page,
    /// so a non-null value when Show runs sends the page straight to the main view.
    /// </summary>
    private Card surpassCard;

    private ABAssetModel assetModel;
    private List<int> NoUsingCardList = new List<int>();
    /// <summary>
    /// True when surpassCard has a real ID rather than "-1". It chooses the surpass path over the
    /// summon path in SetupMaterialCardData, ChangeBtnLabel and OnBtnClicked.
    /// </summary>
    private bool haveOrNot = false;
    private bool chipQuantity = false;
    /// <summary>
    /// True when silver coins are below the cost of the next step. SetupMaterialCardData sets it
    /// and OnRefresh resets it.
    /// </summary>
    private bool moneyQuantity = false;
    /// <summary>
    /// Fragments required for the next step; SurpassCardSelect or SetupMaterialCardData fills it,
    /// and ChangeBtnLabel and OnBtnClicked compare it with HaveFragment.
    /// </summary>
    private int NeedFragment = 0;
    private int HaveFragment = 0;
    /// <summary>
    /// Built by CheckRankUpCard from the album: plain card IDs here, and expanded per-copy IDs from
    /// extra material entries in the list below.
    /// </summary>
    private List<int> leastRankUpCard;
    private List<int> leastRankUpTearCard;
    /// <summary>
    /// Built by SetupCardSampleInfo from the card's first rank-up materials, split the same way as
    /// the two lists above.
    /// </summary>
    private List<int> NeedCardList;
    private List<int> NeedCardTearList;
    /// <summary>
    /// Label string IDs for the stat rows, indexed in the same order as the properties arrays built
    /// in SetupSurpassCardData.
    /// </summary>
    private int[] propertyStrIDs = new int[]
    { 5000122, 5000124, 5000123, 5000125}; //hp, at, df, int

    /// <summary>
    /// Instance of the loaded skill-up effect; it is destroyed 1.5 seconds after LoadAssetFinish
    /// creates it.
    /// </summary>
    GameObject skillUpSFX;

    /// <summary>
    /// Top title object created by SetupAniTop; Delet slides it up and then destroys it.
    /// </summary>
    GameObject aniTop ;
    public override string Name
    {
        get { return "SurpassPage"; }
    }

    public override void Show(UIPageManager.UIPage p)
    {
        // Registers OnRefresh with the shared top frame. Hide and OnDestroy clear it again so the
        // frame stops calling into this page once it is gone.
        topframe = Main.Instance.topFrame;
        topframe.OnRefresh = OnRefresh;
        topframe.infomodelcamera.enabled = true;
        topframe.modelCamera.enabled = false;

        // When the selector still exists and no sample info page is open, this unlocks the
        // selector scroll that SurpassCardSelect locks before it pushes the drop guide.
        if (_cardSelector != null)
        {
            if (_cardSampleInfo == null)
            {
                _cardSelector.touchScrollPanel.LockScroller = false;
            }
        }
        // Setup Panel
        if (panel == null)
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "CardSurpassPanel";
            panel.AddComponent<UIPanel>();
        }

        // A card preset through OnSurpassPage opens the main surpass view directly; otherwise the
        // player first picks a card in the selector.
        if (surpassCard != null)
        {
            SetupMainContents();
        }
        else
        {
            SetupSurpassCardSelector();
        }

        // The day-pass page is pushed on top of whichever view was just built, except while the
        // training course runs.
        if (DayPassPage.DayPast && !CourseManager.IsTraining)
        {
            manager.PushPage("DayPassPage");
        }
    }
    public override void Hide()
    {
        // Unhooks the top-frame callback before destroying the panel; CleanUp then drops the
        // references to children that were destroyed along with it.
        topframe.OnRefresh = null;
        Destroy(panel);
        CleanUp();
    }
    public override UIPanel PagePanel
    {
        // Valid only while the panel exists; message boxes shown from this page use it as their
        // parent.
        get { return panel.GetComponent<UIPanel>(); }
    }

    /// <summary>
    /// Opens the card info page, then destroys the selector. Unity treats a destroyed object as
    /// null, so a later SetupCardSelector call builds a fresh selector.
    /// </summary>
    void OnCardInfoBtnClick()
    {
        ShowCardInfoPage();

        if (_cardSelector != null)
        {
            Destroy(_cardSelector.gameObject);
        }
    }

    /// <summary>
    /// Pushes the info page. A fragment-type card is first converted through FragmentToCard into
    /// the card it summons. surpassCard is cleared at the end, so a later Show starts at the
    /// selector.
    /// </summary>
    void ShowCardInfoPage()
    {
        UICardInfoPage CardInfoPage = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;

        if (surpassCard.Info.Type == CardType.Fragment)
        {
            surpassCard = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(surpassCard.Info.ID));
        }

        CardInfoPage.DisplayCardInfo(surpassCard, true, true);

        // The info-page holder is created only once; it is moved up to this page's parent, placed
        // at the origin and given its own UIPanel.
        if (InfoPage == null)
        {
            InfoPage = NGUITools.AddChild(gameObject);
            InfoPage.name = "ShowCardInfoPage";
            InfoPage.transform.parent = gameObject.transform.parent;
            InfoPage.transform.localPosition = new Vector3(0f, 0f, 0f);

            InfoPage.AddComponent<UIPanel>();
        }
        surpassCard = null;
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    /// <summary>
    /// Re-read from MainUIGeneral on every access.
    /// </summary>
    List<Card> CardList
    {
        get { return MainUIGeneral.GetCardAlbumList(); }
    }
    int MaxFeedCardCount
    {
        get{ return 6; }
    }

    void Start()
    {
    }

    /// <summary>
    /// If a selector already exists, it is only told to rebuild its items and the new arguments are
    /// ignored. Otherwise every non-null card in all card groups is collected as in use and passed,
    /// with the callbacks and the shown list, to CardSelector.Show.
    /// </summary>
    void SetupCardSelector(string title, CardSelector.CardSelectorEvent onBack, CardSelector.CardSelect onSelect, CardSelector.CardEnableEvent enableFN, List<Card> cardListShow)
    {
        if (_cardSelector != null)
        {
            _cardSelector.SendMessage("SetupItems");
            return;
        }

        List<Card> cardsInUsing = new List<Card>();
        List<List<Card>> cardGroup = GameApp.Instance.SelfData.CardGroupDataList;

        for (int i = 0; i < cardGroup.Count; ++i)
            for (int j = 0; j < cardGroup[i].Count; ++j)
                if (cardGroup[i][j] != null)
                    cardsInUsing.Add(cardGroup[i][j]);

        CardSelector.SingleProperties p = new CardSelector.SingleProperties();
        p.titleStr = title;
        p.OnBackFN = onBack;
        p.OnCardSelect = onSelect;
        p.cardsInUsing = cardsInUsing;
        p.GetEnableListFN = enableFN;
        p.cardListShow = cardListShow;

        _cardSelector = CardSelector.Show(panel, Vector3.zero, p);
        Main.Instance.ChangeTopSpriteID = 1;
    }

    /// <summary>
    /// Rebuilds both lists from the album. A card whose Usage is 900004 or 900007 adds its own
    /// InfoID to leastRankUpCard. When ExtraMaterialTable has an entry for that card, the entry's
    /// need list is expanded into leastRankUpTearCard instead.
    /// </summary>
    void CheckRankUpCard()
    {
        leastRankUpCard = new List<int>();
        leastRankUpTearCard = new List<int>();
        foreach (Card card in MainUIGeneral.GetCardAlbumList())
        {
            if (card.Info.Usage == 900004 || card.Info.Usage == 900007)
            {
                if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(card.InfoID))
                {
                    List<int> id = CommonData.Instance.ExtraMaterialTable.Data[card.InfoID].m_NeedCardList;
                    // m_NeedCardList is read as (id, count) pairs, and an odd trailing element is
                    // ignored. Example: [501, 2, 0, 3, 702, 1] adds 501, 501 and 702, because a
                    // pair with id 0 is skipped.
                    for (int i = 0; i < id.Count / 2; ++i)
                    {
                        if (id[i * 2] != 0)
                        {

                            for (int j = 0; j < id[i * 2 + 1]; ++j)
                            {
                                leastRankUpTearCard.Add(id[i * 2]);
                            }

                        }
                    }
                    
                }
                else
                {
                    leastRankUpCard.Add(card.InfoID);
                }
                
            }
        }
    }

    /// <summary>
    /// Does nothing when a sample page is already open. Otherwise it shows the page and wires the
    /// callbacks. For a card at max level that has rank-up data, it checks whether the album holds
    /// every rank-up material and turns rankUpIcon on or off; below max level the icon is left as
    /// the sample page set it.
    /// </summary>
    void SetupCardSampleInfo(Card card, UIPageEventHandler onOK, UIPageEventHandler onFeed, UIPageEventHandler onRank, UIPageEventHandler onCancel, UIPageEventHandler onSkillUp)
    {
        if (_cardSampleInfo != null) return;

        // Must run before the matching below, which works on copies of the lists built here.
        CheckRankUpCard();

        _cardSampleInfo = CardSampleInfoPage.Show(panel, new Vector3(0, -35, -50));
        _cardSampleInfo.OnOKFunction = onOK;
        _cardSampleInfo.OnFeedCardFunction = onFeed;
        _cardSampleInfo.OnRankUpFunction = onRank;
        _cardSampleInfo.OnCancelFunction = onCancel;

        _cardSampleInfo.ShowCardSamplePage(card, string.Empty);

        _cardSampleInfo.OnSkillUpCardFunction = onSkillUp;

        NeedCardList = new List<int>();
        NeedCardTearList = new List<int>();
        bool Matched = false;
        RankupData data = CommonData.Instance.RankupDataTable.GetFirstRankupData(card.InfoID);
        
        if (data!=null 
            &&card.Level >= card.Info.MaxLevel)
        {
            for (int i = 0; i < data.m_Materials.Count; ++i)
            {
                
                // Zero material slots are skipped. A material with an extra-material entry is
                // expanded into per-copy IDs, as in CheckRankUpCard; any other material goes into
                // NeedCardList.
                if (data.m_Materials[i] != 0)
                {
                    if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(data.m_Materials[i]))
                    {
                        List<int> id = CommonData.Instance.ExtraMaterialTable.Data[data.m_Materials[i]].m_NeedCardList;
                        for (int j = 0; j < id.Count / 2; ++j)
                        {
                            if (id[j * 2] != 0)
                            {

                                for (int k = 0; k < id[j * 2 + 1]; ++k)
                                {
                                    NeedCardTearList.Add(id[j * 2]);
                                }

                            }
                        }
                    }
                    else
                    {
                        NeedCardList.Add(data.m_Materials[i]);
                    }

                }
            }
            // Matching works on copies, so each album card can satisfy only one requirement and
            // the page fields stay intact for the next check.
            List<int> CopyLeastRankUpCard = new List<int>();
            List<int> CopyLeastRankUpTear = new List<int>();
            CopyLeastRankUpCard.AddRange(leastRankUpCard);
            CopyLeastRankUpTear.AddRange(leastRankUpTearCard);
            bool GetNormalCard = true;
            for (int i = 0; i < NeedCardList.Count;++i)
            {
                Matched = false;
                // The loop breaks right after Remove, so the foreach never advances over the
                // changed list, which would throw.
                foreach (int cardID in CopyLeastRankUpCard)
                {
                    if (cardID == NeedCardList[i])
                    {
                        CopyLeastRankUpCard.Remove(cardID);
                        Matched = true;
                        break;
                    }
                    else
                    {
                        Matched = false;
                        
                    }
                }
                // A single missing normal material ends the search with Matched false, so the icon
                // is turned off.
                if (!Matched)
                {
                    GetNormalCard = false;
                    break;
                }
            }

            if (GetNormalCard)
            {
                // Normal cards left over after the normal requirements can also serve as extra
                // materials. Example: needs [A] and tear needs [B, B], with album normal [A, B]
                // and tear [B]. After A is taken, the pool is [B, B], so both B requirements
                // match.
                CopyLeastRankUpTear.AddRange(CopyLeastRankUpCard);
                for (int i = 0; i < NeedCardTearList.Count; ++i)
                {
                    Matched = false;
                    foreach (int cardID in CopyLeastRankUpTear)
                    {
                        if (cardID == NeedCardTearList[i])
                        {
                            CopyLeastRankUpTear.Remove(cardID);
                            Matched = true;
                            break;
                        }
                        else
                        {
                            Matched = false;
                        }
                    }
                    if (!Matched)
                    {
                        break;
                    }
                }

            }

            // Matched holds the result of the last comparison made, and any failure breaks the
            // loop, so true means every requirement was found. With no requirements at all it
            // stays false and the icon is turned off.
            if (Matched)
            {
                _cardSampleInfo.rankUpIcon.enabled = true;
            }
            else
            {
                _cardSampleInfo.rankUpIcon.enabled = false;
            }
            
        }
    }

    /// <summary>
    /// Adds an Animation component holding the enter and leave clips to the content object; an
    /// object that already has an Animation component is left as is.
    /// </summary>
    void SetupAnimations()
    {
        if (contentsAni != null && contentsAni.Length > 0 && _surpassContent.gameObject.animation == null)
        {
            _surpassContent.gameObject.AddComponent<UnityEngine.Animation>();
            _surpassContent.gameObject.animation.AddClip(contentsAni[0], "enter");
            _surpassContent.gameObject.animation.AddClip(contentsAni[1], "leave");
        }
    }

    /// <summary>
    /// Selector leave callback that opens the main surpass view for the current surpassCard.
    /// </summary>
    void OnCardSelectorLeave(UIPageAnimation page)
    {
        SetupMainContents();
    }
    /// <summary>
    /// Clears the page stack down to its first entry and then pushes MainPage.
    /// </summary>
    void LeaveComplete_MainSelector()
    {
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }
    /// <summary>
    /// Tears down this page's children and opens the silver-coin store.
    /// </summary>
    void LeaveComplete_MoneyBuy()
    {
        FakeHiding();
        manager.PushPage("StoreMoneySelectPage");
    }
    /// <summary>
    /// DestroyImmediate removes contents within the same frame, so SetupMainContents sees it as
    /// gone the next time a card is picked.
    /// </summary>
    void LeaveComplete_MainContents()
    {
        surpassCard = null;
        DestroyImmediate(contents);
        SetupSurpassCardSelector();
    }
    /// <summary>
    /// Opens the drop guide for the current card's fragment. surpassCard is read before it is
    /// cleared.
    /// </summary>
    void LeaveComplete_MainToMaterial(GameObject go)
    {
        UIPageManager.UIPage page = manager.PushPage("DropGuidePage");
        page.GetComponent<DropGuidePage>().cardShowInfo = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.Info.ID).FragmentID);
        page.GetComponent<DropGuidePage>().NowCard = surpassCard;
        surpassCard = null;
    }

    /// <summary>
    /// Schedules the named callback on this component after 0.25 seconds through Invoke; with a
    /// null callback nothing is scheduled.
    /// </summary>
    void PlayAnimation(string clipName, string callback)
    {
        if (callback != null)
        {
            Invoke(callback, 0.25f);
        }
    }

    /// <summary>
    /// Drops every reference after Hide; the objects themselves were destroyed together with the
    /// panel.
    /// </summary>
    private void CleanUp()
    {
        panel = null;
        CleanPart();
        surpassCard = null;
    }
    private void CleanPart()
    {
        contents = null;
        _cardSelector = null;
        _cardSampleInfo = null;
        _surpassContent = null;
    }
    /// <summary>
    /// Destroys the selector and the contents but keeps the panel, so a pushed page can replace the
    /// visible content. The top-frame callback is unhooked as well.
    /// </summary>
    public void FakeHiding()
    {
        topframe.OnRefresh = null;
        if (_cardSelector != null)
        {
            Destroy(_cardSelector.gameObject);
        }
        if (contents != null)
        {
            Destroy(contents);
        }
        CleanPart();
    }

    //仅仅front card cover隐藏。供store card视角观察
    public void ActiveHiding()
    {
        // Unlike FakeHiding, only deactivates the selector and the contents, keeping every object
        // and reference for later reactivation.
        if (_cardSelector != null)
        {
            _cardSelector.gameObject.SetActive(false);
        }
        if (contents != null)
        {
            contents.SetActive(false);
        }
    }
    /// <summary>
    /// Top-frame refresh hook. It clears the silver warning, re-enables the main button, restores
    /// the label colour (40, 29, 18 on a 0–255 scale), resets moneyQuantity and picks the label
    /// again, without re-checking the coin balance.
    /// </summary>
    void OnRefresh(TopFrame page)
    {
        if (_surpassContent != null)
        {
            _surpassContent.waringMoney.enabled = false;
            _surpassContent.button.GetComponent<UIImageButton>().isEnabled = true;
            _surpassContent.button.gameObject.transform.FindChild("Label").GetComponent<UILabel>().color = new Color(40f / 255f, 29f / 255f, 18f / 255f, 1f);
            moneyQuantity = false;
            ChangeBtnLabel();
        }
    }
    /// <summary>
    /// Schedules LeaveComplete_MoneyBuy 0.25 seconds later.
    /// </summary>
    private void EnterStoreMoneyPage()
    {
        PlayAnimation("leave", "LeaveComplete_MoneyBuy");
    }

    /// <summary>
    /// Builds the selector with the surpass callbacks, the surpass enable rule and one entry per
    /// summonable card from GetSurpassSelectorList.
    /// </summary>
    void SetupSurpassCardSelector()
    {
        SetupCardSelector(CommonData.Instance.TranslatedString(5020005),
                    SurpassSelectorBack, SurpassCardSelect, GetSurpassEnableList, GetSurpassSelectorList());
    }

    /// <summary>
    /// Plays the selector's leave, then returns to MainPage after 0.25 seconds.
    /// </summary>
    void SurpassSelectorBack(CardSelector selector)
    {
        selector.LeaveFunction(null);
        Invoke("LeaveComplete_MainSelector", 0.25f);
    }

    /// <summary>
    /// An owned pick is swapped for the album copy and opens the card info page. An unowned pick
    /// compares held fragments with the summon cost for the card's star. Enough fragments lead
    /// through the selector leave to the main view; too few lock the selector scroll and open the
    /// drop guide for the fragment.
    /// </summary>
    void SurpassCardSelect(Card card, UILabel bottomLeft, UILabel bottomRight)
    {
        if (card.ID != "-1") //have card
        {
            surpassCard = MainUIGeneral.GetCardbyID(card.ID);
        }
        else//no card
        {
            surpassCard = card;
        }
        
        if (surpassCard.ID != "-1")
        {
            haveOrNot = true;
            OnCardInfoBtnClick();
        }
        else
        {
           
            haveOrNot = false;
            // Example: if SummonFragment returns 30 for the default card's star and 12 fragments
            // are held, the drop guide branch below is taken.
            NeedFragment = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(card.Info.ID).Star);
            
            // Held fragments are looked up by the FragmentID in the card's surpass data.
            HaveFragment = GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(card.Info.ID).FragmentID];
           
            if (HaveFragment >= NeedFragment)
            {
                _cardSelector.LeaveFunction(new UIPageEventHandler(OnCardSelectorLeave));
            }
            else
            {
                _cardSelector.touchScrollPanel.LockScroller = true;
                UIPageManager.UIPage page = manager.PushPage("DropGuidePage");
                page.GetComponent<DropGuidePage>().cardShowInfo = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.Info.ID).FragmentID);
                page.GetComponent<DropGuidePage>().NowCard = surpassCard;
                surpassCard = null;
            }
        }
    }

    /// <summary>
    /// Same drop-guide hand-off as LeaveComplete_MainToMaterial, in the shape of a page-animation
    /// callback.
    /// </summary>
    void PushToDrop(UIPageAnimation page)
    {
        UIPageManager.UIPage dropPage = manager.PushPage("DropGuidePage");
        dropPage.GetComponent<DropGuidePage>().cardShowInfo = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.Info.ID).FragmentID);
        dropPage.GetComponent<DropGuidePage>().NowCard = surpassCard;
        surpassCard = null;
    }

    /// <summary>
    /// On the first call (enableCardList is null), cards without surpass data are disabled. A card
    /// with surpass data stays enabled, and a default card with the same InfoID is appended to the
    /// list CardList returns at that moment. Later calls return the caller's dictionary unchanged.
    /// </summary>
    Dictionary<string, CardEnable> GetSurpassEnableList(List<Card> cardOnSelect,
            Dictionary<string, CardEnable> enableCardList)
    {
        Dictionary<string, CardEnable> list = new Dictionary<string, CardEnable>();

        //first step
        if (enableCardList == null)
        {
            List<Card> disabledCardList = CardList.FindAll(card =>
            {
                SurpassData data = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID);
                if (data == null)
                {
                    return true;
                }
                CardList.Add(MainUIGeneral.GenerateDefaultCard(card.InfoID)); //add fake card;

                return false;

            }
            );
            foreach (Card disabledCard in disabledCardList)
                list[disabledCard.ID] = CardEnable.Disable;
        }
        //second step
        else
            list = enableCardList;

        return list;
    }

    /// <summary>
    /// Hands MyCard on as surpassCard and opens the main view once the selector has left.
    /// </summary>
    void OnSurpassSelectOK(UIPageAnimation page)
    {
        surpassCard = MyCard;
        _cardSelector.LeaveFunction(new UIPageEventHandler(OnCardSelectorLeave));
    }

    /// <summary>
    /// Presets the card so the next Show opens the main view instead of the selector.
    /// </summary>
    public void OnSurpassPage(Card card)
    {
        surpassCard = card;
    }

//feeding 需求
    void OnFeedCard(UIPageAnimation page)
    {
        // Feed, skill-up and rank-up follow the same steps: MyCard becomes surpassCard, and the
        // selector's leave callback opens the matching page.
        surpassCard = MyCard;
        _cardSelector.LeaveFunction(new UIPageEventHandler(OnCardSelectorLeaveToFeed));
    }

    void OnSkillUpCard(UIPageAnimation page)
    {
        surpassCard = MyCard;
        _cardSelector.LeaveFunction(new UIPageEventHandler(OnCardSelectorLeaveToSkillUpFeed));
    }

    /// <summary>
    /// Pushes the feed page, finds its FeedCardManager under this page's panel and passes the card
    /// in level-up mode. surpassCard is cleared afterwards whether or not a manager was found.
    /// </summary>
    void OnCardSelectorLeaveToFeed(UIPageAnimation page)
    {
        manager.PushPage("UIFeedCardPage");
        FeedCardManager hierarchy = panel.transform.GetComponentInChildren<FeedCardManager>();
        if (hierarchy != null)
        {
            hierarchy.feedCardType = CardSelector.FeedCardType.LevelUp;
            hierarchy.SurpassToFeedCard(surpassCard);
        }
        surpassCard = null;
    }

    /// <summary>
    /// Same hand-off as the feed page, but in skill-up mode.
    /// </summary>
    void OnCardSelectorLeaveToSkillUpFeed(UIPageAnimation page)
    {
        manager.PushPage("UIFeedCardPage");
        FeedCardManager hierarchy = panel.transform.GetComponentInChildren<FeedCardManager>();
        if (hierarchy != null)
        {
            hierarchy.feedCardType = CardSelector.FeedCardType.SkillUp;
            hierarchy.SurpassToFeedCard(surpassCard);
        }
        surpassCard = null;
    }

    void OnRankUpCard(UIPageAnimation page)
    {
        surpassCard = MyCard;
        _cardSelector.LeaveFunction(new UIPageEventHandler(OnCardSelectorLeaveToRank));
    }

    /// <summary>
    /// Unlike the feed hand-offs, expects a CardRankUpManager to exist under the panel.
    /// </summary>
    void OnCardSelectorLeaveToRank(UIPageAnimation page)
    {
        manager.PushPage("UICardRankUp");
        CardRankUpManager hierarchy = panel.transform.GetComponentInChildren<CardRankUpManager>();
        hierarchy.SurpassToRankUp(surpassCard);
        surpassCard = null;
    }

    /// <summary>
    /// Discards the chosen card.
    /// </summary>
    void OnSurpassSelectCancel(UIPageAnimation page)
    {
        surpassCard = null;
    }

    /// <summary>
    /// For each summonable InfoID, takes the first album card whose InfoID rounded down to a
    /// hundred equals it, or else a default card built from that entry's FragmentID. Example:
    /// summon ID 10200 matches an owned 10234, since 10234 / 100 * 100 is 10200 in integer math.
    /// </summary>
    List<Card> GetSurpassSelectorList()
    {
        List<Card> list = new List<Card>();
        List<Card> myList = new List<Card>();
        myList.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);
        ReadOnlyCollection<int> SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;

        for (int i = 0; i < SurpassCardList.Count; i++)
        {
            Card card = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(item => SurpassCardList[i] == item.InfoID / 100 * 100);
            card = card ?? MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[i]).FragmentID);

            if (card != null)
            {
                list.Add(card);
            }
        }



        return list;
    }

    //Sub Page
    void MaterialSelectorBack(CardSelector selector)
    {
        // Material-selector back button: the selector leaves and the main view reopens.
        selector.LeaveFunction(new UIPageEventHandler(OnCardSelectorLeave));
    }

    /// <summary>
    /// On the first call, disables every card that is not a surpass material of surpassCard, the
    /// card itself, cards marked Valuable and cards placed in any card group. Later calls pass the
    /// caller's dictionary through.
    /// </summary>
    Dictionary<string, CardEnable> GetMaterialEnableList(List<Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList)
    {
        Dictionary<string, CardEnable> list = new Dictionary<string, CardEnable>();

        //first step
        if (enableCardList == null)
        {
            SurpassData data = CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.InfoID);
            List<Card> disabledCardList = CardList.FindAll(card =>
                !data.MaterialIDs.Contains(card.InfoID) ||
                card.ID == surpassCard.ID || //exclude itself
                card.Valuable || // exclude valuable
                GameApp.Instance.SelfData.CheckIDInCardGroup(card.ID)
            );
            foreach (Card disabledCard in disabledCardList)
                list[disabledCard.ID] = CardEnable.Disable;
        }
        //second step
        else
            list = enableCardList;

        return list;
    }

    /// <summary>
    /// Returns to the main view after the material selection.
    /// </summary>
    void OnMaterialSelectOK(UIPageAnimation page)
    {
        _cardSelector.LeaveFunction(new UIPageEventHandler(OnCardSelectorLeave));
    }
    void OnMaterialSelectCancel(UIPageAnimation page)
    {
    }

    /// <summary>
    /// Returns null when there is no current card or no surpass data. Otherwise lists every album
    /// card with the card's materials first; the two parts are sorted by rank separately, so
    /// materials lead the list regardless of rank.
    /// </summary>
    List<Card> GetMaterialSelectorList()
    {
        List<Card> list = null;
        if (surpassCard != null)
        {
            SurpassData data = CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.InfoID);
            if (data != null)
            {
                list = new List<Card>(GameApp.Instance.SelfData.CardAlbum.Values);
                List<Card> sourceFragments = new List<Card>();
                foreach (Card card in list)
                {
                    if (data.MaterialIDs.Contains(card.InfoID))
                    {
                        sourceFragments.Add(card);
                    }
                }
                foreach (Card card in sourceFragments)
                {
                    list.Remove(card);
                }
                list = CardSorting.SortCards(list, SortType.Rank);

				sourceFragments = CardSorting.SortCards(sourceFragments, SortType.Rank);
                list.InsertRange(0, sourceFragments);
            }
        }

        return list;
    }

    /// <summary>
    /// Builds the contents root once under the panel; while it exists, further calls are ignored.
    /// </summary>
    void SetupMainContents()
    {
        if (contents != null) return;

        if (contents == null)
        {
            contents = NGUITools.AddChild(panel);
            contents.name = "SurpassPageContents";
            contents.transform.localPosition = new Vector3();
        }

        SetupCoreContents();

        // With a null callback this schedules nothing.
        PlayAnimation("enter", null);

    }

	/// <summary>
	/// Places the left and right windows at x = -740 and x = 740, y = -28; Delet tweens them out
	/// from these positions.
	/// </summary>
	void Window(){
		_surpassContent.leftWindow.transform.localPosition = new Vector3(-740,-28,0);
		_surpassContent.rightWindow.transform.localPosition = new Vector3(740,-28,0);
	}

	/// <summary>
	/// Owned cards get title string 5020013 and unowned cards 5020012. Both use the same left
	/// button, sprite and OnTopLeftBtnClick callback, and the title object is kept in aniTop.
	/// </summary>
	void SetupAniTop(){
		if (haveOrNot) {
			topTitle = UIGeneralTopTitle.ShowTopTitle (
				_surpassContent.gameObject,
				CommonData.Instance.TranslatedString (5020013),
				null,
				null,
				CommonData.Instance.TranslatedString (5000011),
				new UIGeneralTopTitle.BtnCallBack (OnTopLeftBtnClick),
				"kf_title_p26",
				true);
			topTitle.gameObject.name = "TitleWindows";
			aniTop = topTitle.gameObject;
		} else {
			topTitle = UIGeneralTopTitle.ShowTopTitle (
				_surpassContent.gameObject,
				CommonData.Instance.TranslatedString (5020012),
				null,
				null,
				CommonData.Instance.TranslatedString (5000011),
				new UIGeneralTopTitle.BtnCallBack (OnTopLeftBtnClick),
				"kf_title_p26",
				true);
			topTitle.gameObject.name = "TitleWindows";
			aniTop = topTitle.gameObject;
		}
	}

	/// <summary>
	/// Uses the SurpassContent2 prefab for an owned card and SurpassContent3 otherwise. The calls
	/// after Initialize depend on their order: SetupSurpassCardData sets haveOrNot,
	/// SetupMaterialCardData reads it and fills the fragment counts and money flag, and
	/// ChangeBtnLabel reads all of those.
	/// </summary>
	void SetupCoreContents(){
		if (surpassCard.ID != "-1") {
			_surpassContent = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/SurpassContent2") as GameObject).GetComponent<SurpassContent>();
		} else {
			_surpassContent = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/SurpassContent3") as GameObject).GetComponent<SurpassContent>();
		}

		_surpassContent.Initialize(4);
		SetupSurpassCardData(surpassCard);
		SetupMaterialCardData(surpassCard);
		Window ();
		SetupAniTop ();
		ChangeBtnLabel();
	}

    /// <summary>
    /// Chooses the main button text by priority: star limit reached first, then too few fragments,
    /// then coin shortage combined with ownership. Example: an owned card below the limit, with 10
    /// of 8 fragments and too few coins, has moneyQuantity true, so 5020021 is shown with no course
    /// number.
    /// </summary>
    void ChangeBtnLabel()
    {
        if (surpassCard.ID != "-1")
        {
            haveOrNot = true;
        }
        else
        {
            haveOrNot = false;
        }
        if ( surpassCard.Star  == GameApp.Instance.SelfData.WakeupStarLimit)
        {
            SetupBtn(_surpassContent.button, 5020034, "Start");
        }
        else if (HaveFragment < NeedFragment )
        {
            SetupBtn(_surpassContent.button, 5020033, "Start");
        } 
        else if (!moneyQuantity && haveOrNot)
        {
            SetupBtn(_surpassContent.button, 5020013, "Start");
        }
        else if (!moneyQuantity && !haveOrNot)
        {
            SetupBtn(_surpassContent.button, 5020012, "Start");
        }
        else if (moneyQuantity && haveOrNot)
        {
            SetupBtn(_surpassContent.button, 5020021, null);
        }
        else if (moneyQuantity && !haveOrNot)
        {
            SetupBtn(_surpassContent.button, 5020020, null);
        }
        
    }
    /// <summary>
    /// Fills the main card panel. Owned cards show a preview of stats after one more surpass, the
    /// steps left to the limit and a cost of m_Cost * (Star + 1). Unowned cards show only current
    /// stats and a cost of m_Cost * Star.
    /// </summary>
    void SetupSurpassCardData(Card card)
    {
        if (card.ID != "-1")
        {
            haveOrNot = true;
            _surpassContent.mainLV.text = MainUIGeneral.FormatString(5000173);
            _surpassContent.mainExp.text = MainUIGeneral.FormatString(5000174);
            if (card != null)
            {
				_surpassContent.mainName.text = MainUIGeneral.FormatString(card.Info.Name);
                Color[] StarSurpassColor = new Color[]{
                    new Color(1.0f,1.0f,1.0f), //Snow
                    new Color(0f/255f, 230f/255f, 0f/255f), //Green
                    new Color(0f/255f, 150f/255f, 1f), // Azure
                    new Color(210f/255f, 0f, 1f), // Purple
                    new Color(250f/255f, 1f, 0f), //Yellow
                    new Color(1f, 180/255f, 0f), //Gold
                };
                _surpassContent.mainCB.ShowNonLabelButton(card, string.Empty);
                // {0:00} pads each number to two digits, so level 5 of 40 shows as 05/40.
                _surpassContent.mainLVML.Contents = new string[] { 
                    string.Format("{0:00}/{1:00}", card.Level, card.MaxLV) 
                };
                _surpassContent.mainSkillInfo.skillName.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5020016);
                // Writes the same text once per label, so the result is a single exp value.
                foreach (UILabel label in _surpassContent.mainLVML.Labels)
                {
                    _surpassContent.mainExpValue.text = card.Exp.ToString();
                }
                _surpassContent.mainRankBar.ShowRankBar(card.Star, 22);

                // A clone with SurpassTimes raised by one gives the next-step stat values without
                // touching the real card.
                Card appendStar = card.Clone();
                appendStar.SurpassTimes++;



                int[] properties = new int[]{card.HealthPoint,card.AttackValue,card.SKillPoint,card.IntPoint};
                int[] appendAmount = new int[]{appendStar.HealthPoint,appendStar.AttackValue,appendStar.SKillPoint,appendStar.IntPoint};
                // propertys, append, propertyStrIDs and the two stat arrays are indexed together,
                // so propertys can hold at most four labels.
                for (int i = 0; i < _surpassContent.propertys.Length; i++)
                {
                    _surpassContent.propertys[i].text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]),properties[i]);
                    _surpassContent.append[i].text = string.Format("{0}", appendAmount[i]);
                }

                _surpassContent.matName.text = CommonData.Instance.TranslatedString(5020023);
                SurpassData Dsurpass = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID);

                // Steps left are WakeupStarLimit - Star; for example, limit 6 and star 4 shows 2.
                // The value is 0 when the card has no surpass data.
                _surpassContent.mainSurpassLabel.text = string.Format(MainUIGeneral.FormatString(5020002), Dsurpass != null ? GameApp.Instance.SelfData.WakeupStarLimit - card.Star : 0 );
                // Eight points: the first Star of them take the camp's type and the rest are
                // empty, with the eighth flagged as last.
                for (int i = 0; i < 8; i++)
                {
                    if (i < card.Star)
                    {
                        _surpassContent.mainPoint[i].Setup(SurpassPoint.GetType(card.Info.Camp), i == 7);
                    }
                    else
                    {
                        _surpassContent.mainPoint[i].Setup( SurpassPoint.Type.Empty, i == 7);
                    }
                }
                // Example: m_Cost 500 at star 2 shows 1500.
                _surpassContent.money.text = (Dsurpass.m_Cost * (card.Star + 1)).ToString();
            }
            else
            {
                // Question-mark placeholders; only the first four points are reset, and the fourth
                // is flagged as last.
                _surpassContent.mainName.text = "???";
                _surpassContent.mainCB.ShowNonLabelButton(card, string.Empty);
                _surpassContent.mainLVML.Contents = new string[] { 
                    string.Format("(+{0})", "??"),
                    string.Format("{0:00}/{1:00}", "??", "??") 
                };
                _surpassContent.mainExpValue.text = "??";
                _surpassContent.mainRankBar.ShowRankBar(0, 20);
                for (int i = 0; i < _surpassContent.propertys.Length; i++)
                {
                    _surpassContent.propertys[i].text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]), "????");
                }
                for (int i = 0; i < 4; i++)
                {
                    _surpassContent.mainPoint[i].Setup(SurpassPoint.Type.Empty, i == 3);
                }
                _surpassContent.moneyML.Contents = new string[]{
                    CommonData.Instance.TranslatedString(5000176),
                    "?????"
                };
            }
        }
        else
        {
            haveOrNot = false;

            _surpassContent.mainLV.text = MainUIGeneral.FormatString(5000173);
            _surpassContent.mainExp.text = MainUIGeneral.FormatString(5000174);
            if (card != null)
            {
				_surpassContent.mainName.text = MainUIGeneral.FormatString(card.Info.Name);
                Color[] StarSurpassColor = new Color[]{
                    new Color(1.0f,1.0f,1.0f), //Snow
                    new Color(0f/255f, 230f/255f, 0f/255f), //Green
                    new Color(0f/255f, 150f/255f, 1f), // Azure
                    new Color(210f/255f, 0f, 1f), // Purple
                    new Color(250f/255f, 1f, 0f), //Yellow
                    new Color(1f, 180/255f, 0f), //Gold
                };
                _surpassContent.mainCB.ShowNonLabelButton(card, string.Empty);
                _surpassContent.mainLVML.Contents = new string[] { 
                    string.Format("{0:00}/{1:00}", card.Level, card.MaxLV) 
                };
                _surpassContent.mainSkillInfo.skillName.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5020015);
                foreach (UILabel label in _surpassContent.mainLVML.Labels)
                {
                    _surpassContent.mainExpValue.text = card.Exp.ToString();
                }
                _surpassContent.mainRankBar.ShowRankBar(card.Star, 22);

                SurpassData Dsurpass = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID);

                int[] properties = new int[]{card.HealthPoint,card.AttackValue,card.SKillPoint,card.IntPoint};
                for (int i = 0; i < _surpassContent.propertys.Length; i++)
                {
                    _surpassContent.propertys[i].text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]), properties[i] );
                    _surpassContent.append[i].text = string.Empty;
                }

                _surpassContent.matName.text = CommonData.Instance.TranslatedString(5020022);
                
                _surpassContent.mainSurpassLabel.text = string.Empty;
                for (int i = 0; i < 8; i++)
                {
                    if (i < card.Star)
                    {
                        _surpassContent.mainPoint[i].Setup(SurpassPoint.GetType(card.Info.Camp), i == 7);
                    }
                    else
                    {
                        _surpassContent.mainPoint[i].Setup(SurpassPoint.Type.Empty, i == 7);
                    }
                }                
                // The summon cost uses the current star without the + 1, so m_Cost 500 at star 3
                // shows 1500.
                _surpassContent.money.text = (Dsurpass.m_Cost * (card.Star)).ToString();
            }
            else
            {
                _surpassContent.mainName.text = "???";
                _surpassContent.mainCB.ShowNonLabelButton(card, string.Empty);
                _surpassContent.mainLVML.Contents = new string[] { 
                    string.Format("(+{0})", "??"),
                    string.Format("{0:00}/{1:00}", "??", "??") 
                };
                _surpassContent.mainExpValue.text = "??";
                _surpassContent.mainRankBar.ShowRankBar(0, 20);
                for (int i = 0; i < _surpassContent.propertys.Length; i++)
                {
                    _surpassContent.propertys[i].text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]), "????");
                }
                for (int i = 0; i < 4; i++)
                {
                    _surpassContent.mainPoint[i].Setup(SurpassPoint.Type.Empty, i == 3);
                }
                _surpassContent.moneyML.Contents = new string[]{
                    CommonData.Instance.TranslatedString(5000176),
                    "?????"
                };
            }
            
        }

    }

    /// <summary>
    /// Reads haveOrNot, so SetupSurpassCardData must run first. Owned cards need
    /// SurpassFragment(Star + 1) fragments and m_Cost * (Star + 1) coins. Unowned cards need
    /// SummonFragment of the default card's star and m_Cost times that star. Short fragments turn
    /// the button red with text 5020024; short coins set moneyQuantity.
    /// </summary>
    void SetupMaterialCardData(Card card)
    {
        if (haveOrNot)
        {
            SurpassData Dsurpass = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID);
            _surpassContent.matCB.ShowNonLabelButton(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID).FragmentID), string.Empty);
            NeedFragment = CommonData.Instance.GameSettings.SurpassFragment(card.Star + 1);
            HaveFragment = GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(card.Info.ID).FragmentID];
            if (card.Star == GameApp.Instance.SelfData.WakeupStarLimit)
            {
                // At the star limit, 999 replaces the need, the count shows MAX and the button is
                // disabled.
                NeedFragment = 999;
                _surpassContent.matLVValue.text = string.Format("{0}/{1}", HaveFragment, "MAX");
            }
            else
            {
                _surpassContent.matLVValue.text = string.Format("{0}/{1}", HaveFragment, NeedFragment);
            }
            if (card.Star == GameApp.Instance.SelfData.WakeupStarLimit)
            {
                _surpassContent.waring.text = MainUIGeneral.FormatString(5020011);
                _surpassContent.button.GetComponent<UIImageButton>().isEnabled = false;
            }
            else if (HaveFragment < NeedFragment)
            {
                _surpassContent.waring.text = MainUIGeneral.FormatString(5020017);
                _surpassContent.button.transform.FindChild("Background").GetComponent<UISprite>().spriteName = REDBUTTONSPRITENAME;
                _surpassContent.button.transform.FindChild("Label").GetComponent<UILabel>().text = MainUIGeneral.FormatString(5020024);
            }
            else
            {
                _surpassContent.waring.enabled = false;
            }
            // Example: m_Cost 500 at star 2 needs 1500 silver, so a balance of 1400 sets
            // moneyQuantity and shows warning 5020018.
            if (GameApp.Instance.SelfData.SilverCoin < (Dsurpass.m_Cost * (card.Star + 1)))
            {
                _surpassContent.waringMoney.text = MainUIGeneral.FormatString(5020018);
                moneyQuantity = true;
            }
            else
            {
                _surpassContent.waringMoney.enabled = false;
                moneyQuantity = false;
            }
            if (card == null)
            {
                _surpassContent.matCB.GetComponent<CardButton>().DisplayEquiCard();
            }
        }
        else
        {
            Card newCard = new Card();
            newCard = MainUIGeneral.GenerateDefaultCard(card.Info.ID);
            SurpassData Dsurpass = CommonData.Instance.SurpassDataTable.GetSurpassData(newCard.InfoID);

            _surpassContent.matCB.ShowNonLabelButton(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(card.Info.ID).FragmentID), string.Empty);
            NeedFragment = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(card.Info.ID).Star);
            HaveFragment = GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(card.Info.ID).FragmentID];


            _surpassContent.matLVValue.text = string.Format("{0}/{1}", HaveFragment, NeedFragment);
            if (HaveFragment < NeedFragment)
            {
                _surpassContent.waring.text = MainUIGeneral.FormatString(5020032);
                _surpassContent.button.transform.FindChild("Background").GetComponent<UISprite>().spriteName = REDBUTTONSPRITENAME;
                _surpassContent.button.transform.FindChild("Label").GetComponent<UILabel>().text = MainUIGeneral.FormatString(5020024);
            }
            else
            {
                _surpassContent.waring.enabled = false;
            }
            // The unowned path charges m_Cost times the default card's star and uses warning
            // 5020037 instead.
            if (GameApp.Instance.SelfData.SilverCoin < (Dsurpass.m_Cost * (newCard.Star)))
            {
                _surpassContent.waringMoney.text = MainUIGeneral.FormatString(5020037);
                moneyQuantity = true;
            }
            else
            {
                _surpassContent.waringMoney.enabled = false;
                moneyQuantity = false;
            }
            if (card == null)
            {
                _surpassContent.matCB.GetComponent<CardButton>().DisplayEquiCard();
            }
        }
    }

    /// <summary>
    /// Label text is set only when the button has no CardButton. Each call also attaches, through
    /// MainUIGeneral, the course step, the OnBtnClicked message, the agree sound and the
    /// double-click preventer.
    /// </summary>
    void SetupBtn(GameObject button, int textID, string courseNumber)
    {
        if (button.GetComponent<CardButton>() == null)
        {
            button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(textID);
        }
        MainUIGeneral.AddCourseButton(button, "surpassPage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

	/// <summary>
	/// Sets the shared IsClickBtn flag and calls BtnClickCD before acting; while the flag is set,
	/// the click is ignored. Delet slides the windows out in 0.2 seconds, and
	/// LeaveComplete_MainContents fires at 0.25 seconds, after the tween, returning to the
	/// selector.
	/// </summary>
	void OnTopLeftBtnClick(bool isLeft){
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            StartCoroutine(Delet());
            PlayAnimation("leave", "LeaveComplete_MainContents");
        }
	}
    /// <summary>
    /// Guarded by the same IsClickBtn flag. The material button leaves for the drop guide. The main
    /// button advances the course; then an owned card goes to the drop guide when fragments are
    /// short and to StartSurpass otherwise, and an unowned card goes to the summon request in
    /// CreateCardInfo.
    /// </summary>
    void OnBtnClicked(GameObject go)
    {
            if (!GameApp.Instance.SelfData.IsClickBtn)
            {
                GameApp.Instance.SelfData.IsClickBtn = true;
                Main.Instance.BtnClickCD();
                if (go == _surpassContent.matCB.gameObject)
                {
                    FakeHiding();
                    LeaveComplete_MainToMaterial(go);
                }
                else if (go == _surpassContent.button)
                {
                    CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
                    if (haveOrNot)
                    {
                        if (HaveFragment < NeedFragment)
                        {
                            UIPageManager.UIPage page = manager.PushPage("DropGuidePage");
                            page.GetComponent<DropGuidePage>().cardShowInfo = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.InfoID).FragmentID);
                            page.GetComponent<DropGuidePage>().NowCard = surpassCard;
                            surpassCard = null;
                        }
                        else
                        {
                            StartSurpass();
                        }

                    }
                    else
                    {
                        CreateCardInfo();
                    }
                }
            } 
    }
    /// <summary>
    /// Both windows tween to x = -1186 and the title rises by 80 over 0.2 seconds; the title is
    /// destroyed once the wait ends.
    /// </summary>
    IEnumerator Delet()
    {
        TweenPosition.Begin(_surpassContent.leftWindow, 0.2f, new Vector3(-1186,-28,0));
        TweenPosition.Begin(_surpassContent.rightWindow, 0.2f, new Vector3(-1186,-28,0));
        TweenPosition.Begin(aniTop, 0.2f, new Vector3(aniTop.transform.localPosition.x, aniTop.transform.localPosition.y + 80, aniTop.transform.localPosition.z));
        yield return new WaitForSeconds(0.2f);
        Destroy(aniTop);
    }
    /// <summary>
    /// Checks the star limit, then silver coins against Cost * (Star + 1), and only then sends the
    /// surpass request. On success the content is destroyed, both stater counters are bumped and
    /// the reveal shows the card with its fragment. User info is refreshed whether or not the
    /// request succeeded, and the cash sound plays as soon as the request is sent.
    /// </summary>
    void StartSurpass()
    {
        SurpassData Dsurpass = CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.InfoID);
        if (GameApp.Instance.SelfData.WakeupStarLimit <= surpassCard.Star)
        {
            // At or over the limit, shows a message and leaves for the selector the same way the
            // top-left button does.
            UIMessageBox.Show(PagePanel, 5020010, 5020011, 5000014);
            StartCoroutine(Delet());
            PlayAnimation("leave", "LeaveComplete_MainContents");
            return;
        }
        if (GameApp.Instance.SelfData.SilverCoin < (Dsurpass.Cost * (surpassCard.Star + 1)))
        {
            // One button of this box runs EnterStoreBuyMoneyPage, which opens the coin purchase
            // dialog.
            UIMessageBox.Show(PagePanel, 5020008, 5020009, 5000608, new Action(EnterStoreBuyMoneyPage), 5000661, null);
            return;
            
        }
        
        MessageHandler.FragmentSurpass(surpassCard, (ok, msg) =>
        {
            if (ok)
            {
                Destroy(_surpassContent.gameObject);
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Surpass);
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.RankUp);
                SetupAnimation(surpassCard, MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.Info.ID).FragmentID));
                CourseManager.Instance.NextStepForSendMessage();
            }
            Main.Instance.RefreshUserInfo();
        }
        );
        GameAudioManager.PlayMultiSound("Sound/UI/UI_Cash_3");
    }

    /// <summary>
    /// The price comes from the MoreNum row for the shop price, indexed by the purchase count + 1,
    /// and stays 0 when there is no row. Example: count 2 with limit 5 shows 2/5 and the price at
    /// entry 3.
    /// </summary>
    public void EnterStoreBuyMoneyPage()
    {
        NormalShop data = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyCoin);
        int have = PlayerData.Instance.dailyPurchaseCount[data.ID];
        int limit = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase;
        int coinAmount = data.Amount;
        int price = 0;
        if (CommonData.Instance.MoreNumTable.GetMoreNumData(data.Price) != null)
        {
            price = CommonData.Instance.MoreNumTable.GetMoreNumData(data.Price)[have + 1];
        }
        UIMessageBox.Show(PagePanel,
            CommonData.Instance.TranslatedString(5000031),
            string.Format(MainUIGeneral.FormatString(8000028), price, coinAmount, have + "/" + limit),
            CommonData.Instance.TranslatedString(5000660),//confirm
            () =>
            {
                CheckBuy(data.ID);
            },
            CommonData.Instance.TranslatedString(5000661), //cancel
            () =>
            {
            }
        );
    }
    /// <summary>
    /// Checks gold against the next price first, then the purchase count against the VIP limit.
    /// Only when both pass is the purchase sent, with the other CheckBuy overload as its reply.
    /// </summary>
    void CheckBuy(int id)
    {
        NormalShop data = CommonData.Instance.NormalShopTable.GetNormalShopData(id);
        int have = PlayerData.Instance.dailyPurchaseCount[data.ID];

        if (GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(data.Price)[have + 1])
        {
            UIMessageBox.Show(PagePanel,
                   CommonData.Instance.TranslatedString(5000031),
                   CommonData.Instance.TranslatedString(5001111),
                   CommonData.Instance.TranslatedString(8000001),
                   () =>
                   {
                       FakeHiding();
                       manager.PushPage("StoreCoinSelectPage");
                   },
                   CommonData.Instance.TranslatedString(5000661),//cancel
                   () =>
                   {
                   });
        }
        else if (have >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
        {
            // If a next VIP level exists, a store link with text 8000029 is offered; without one,
            // only an info box appears.
            VipEntry nextEntry = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];

            if (nextEntry != null)
            {
                UIMessageBox.Show(PagePanel,
                     CommonData.Instance.TranslatedString(5000031),
                     MainUIGeneral.FormatString(8000029),
                     CommonData.Instance.TranslatedString(8000023),
                     () =>
                     {
                         FakeHiding();
                         manager.PushPage("StoreCoinSelectPage");

                     },
                     CommonData.Instance.TranslatedString(5000661),//cancel
                     () =>
                     {
                     });

            }
            else if (nextEntry == null)
            {
                UIMessageBoxInfo info = new UIMessageBoxInfo();
                info.title = CommonData.Instance.TranslatedString(5000031);
                info.infomation = CommonData.Instance.TranslatedString(5000686);
                info.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(info, PagePanel, (Action)null);
            }

        }
        else
        {
            MessageHandler msgHandler = GameApp.Instance.MsgHandler;
            msgHandler.Purchase(Game.Shop.Normal, data.ID, CheckBuy);
        }
    }
    /// <summary>
    /// Purchase reply: refreshes the top frame. On success it re-runs the card, material and button
    /// setup, so the coin warnings match the new balance.
    /// </summary>
    void CheckBuy(bool ok, CJsonValue json, List<Card> cards)
    {
        topframe.Refresh();
        if (ok)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = MainUIGeneral.FormatString(5001120);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(info, PagePanel, (Action)null);
            SetupSurpassCardData(surpassCard);
            SetupMaterialCardData(surpassCard);
            ChangeBtnLabel();
        }
        else if (!ok)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = MainUIGeneral.FormatString(5001121);
            info.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(info, PagePanel, (Action)null);

        }
    }
    /// <summary>
    /// Summon path for an unowned card: checks silver against Cost * Star, then sends the card's
    /// FragmentID. On success the content is destroyed, the reveal plays and surpassCard becomes
    /// the returned card. User info and both stater counters are updated whether or not the request
    /// succeeded.
    /// </summary>
    void CreateCardInfo()
    {
        SurpassData Dsurpass = CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.InfoID);
        if (GameApp.Instance.SelfData.SilverCoin < (Dsurpass.Cost * surpassCard.Star ))
        {
            UIMessageBox.Show(PagePanel, 5020008, 5020037, 5000608, new Action(EnterStoreBuyMoneyPage), 5000661, null);
            return;
            
        }

        MessageHandler.FragmentSummon(CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.Info.ID).FragmentID, (ok, msg, card) =>
        {
            if (ok)
            {
                CourseManager.Instance.NextStepForSendMessage();
                Destroy(_surpassContent.gameObject);
                SetupAnimation_1(card);
                surpassCard = card;
            }
            Main.Instance.RefreshUserInfo();
            StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Surpass);
            StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.RankUp);
        }
        );
        
        
    }

    /// <summary>
    /// Advances the course step when the message reports no error.
    /// </summary>
    void OnSurpassCard(WebMsg msg)
    {
        if (msg.ErrorCode == ErrorCode.None)
        {
            CourseManager.Instance.NextStepForSendMessage();
        }
    }

    /// <summary>
    /// The reveal is placed inside contents at z = -49 and calls OnAnimationFinish when the screen
    /// is clicked.
    /// </summary>
    void SetupAnimation(Card surpass, Card material)
    {
        CardTextureDisplay.Properties p = new CardTextureDisplay.Properties();
        p.card = new Card[] { surpass, material};
        p.OnScreenClick = OnAnimationFinish;
        p.type = CardTextureDisplay.DisplayType.Surpass;
        
        CardTextureDisplay.Show(contents, new Vector3(0f, 0f, -49f), p);
    }
    /// <summary>
    /// Single-card reveal in MultiGacha mode for a summoned card; it finishes in
    /// OnAnimationFinish_1.
    /// </summary>
    void SetupAnimation_1(Card surpass)
    {
        CardTextureDisplay.Properties p = new CardTextureDisplay.Properties();
        p.card = new Card[] { surpass };
        p.OnScreenClick = OnAnimationFinish_1;
        p.type = CardTextureDisplay.DisplayType.MultiGacha;
        CardTextureDisplay.Show(contents, new Vector3(0f, 0f, -49f), p);
    }
    /// <summary>
    /// Reloads the card by its ID so the new star is shown, and rebuilds the content the request
    /// destroyed, which Unity now reports as null. It then refreshes the card, material and button
    /// data.
    /// </summary>
    void OnAnimationFinish(UIPageAnimation page)
    {
        string oldUID = surpassCard.ID;
        surpassCard = GameApp.Instance.SelfData.FindCard(oldUID);
        if (_surpassContent == null)
        {
            SetupCoreContents();
        }
        SetupSurpassCardData(surpassCard);
        SetupMaterialCardData(surpassCard);
        ChangeBtnLabel();
    }
    /// <summary>
    /// Same rebuild after a summon. surpassCard already holds the returned card, so the lookup and
    /// the rebuilt layout use its ID.
    /// </summary>
    void OnAnimationFinish_1(UIPageAnimation page)
    {
        string oldUID = surpassCard.ID;
        surpassCard = GameApp.Instance.SelfData.FindCard(oldUID);
        if (_surpassContent == null)
        {
            SetupCoreContents();
        }
        SetupSurpassCardData(surpassCard);
        SetupMaterialCardData(surpassCard);
        ChangeBtnLabel();
    }

    /// <summary>
    /// Shows a loading box under the key "SurpassLoading" and loads the skill-up effect through
    /// ABAssetModel; LoadAssetFinish removes the box using the same key.
    /// </summary>
    void SetupSkillUpSFX()
    {
        Main.Instance.ShowUILoadingBox("SurpassLoading");

        List<string> list = new List<string>();
        list.Add("UILocal/SFX/ui_skill_up");

        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadComplete = LoadAssetFinish;
        assetModel = new ABAssetModel();
        assetModel.InceptTask(list, listener);
    }

    /// <summary>
    /// Creates the effect under contents and schedules its removal 1.5 seconds later.
    /// </summary>
    void LoadAssetFinish(int index)
    {
        Main.Instance.RemoveUILoadingBox("SurpassLoading");

        skillUpSFX = NGUITools.AddChild(contents, assetModel.GetAsset("UILocal/SFX/ui_skill_up") as GameObject);
        Invoke("DestroySkillUpSFX", 1.5f);
    }
    /// <summary>
    /// Unhooks the top-frame refresh callback when the component is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        topframe.OnRefresh = null;
    }

    /// <summary>
    /// Clears the field even when the effect was already gone.
    /// </summary>
    void DestroySkillUpSFX()
    {
        if (skillUpSFX != null)
            Destroy(skillUpSFX);

        skillUpSFX = null;
    }
}
