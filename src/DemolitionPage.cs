/*
 * Page that lets the player pick a card eligible for surpassing and then opens a confirmation for
 * it. Show creates a panel under the previous page and opens a card selector; its list puts
 * surpassable cards first, and its enable map disables the rest. Selecting a card stores it in
 * surpassCard and opens a sample info page, where OK opens DemolitionCheck for that card and
 * Cancel clears it. The selector's back action pops the page 0.25 seconds later. FakeHiding,
 * CleanPart and CleanUp reset cached objects at two levels.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Game;

/// <summary>
/// Demolition page.
/// </summary>
public class DemolitionPage : UIPageManager.UIPage
{
    public override string Name
    {
        get
        {
            return typeof(DemolitionPage).Name;
        }
    }

    public override void Show(UIPageManager.UIPage p)
    {
        // Either cached object means the page is already showing, so a second Show builds nothing.
        if (contents != null || _cardSelector != null)
            return;

        if (null == panel)
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "CardSystemPanel";
            panel.AddComponent<UIPanel>();
        }

        SetupSurpassCardSelector();
    }

    public override void Hide()
    {
        // DestroyImmediate removes the panel and its children at once; CleanUp then drops the
        // references so the next Show starts from scratch.
        DestroyImmediate(panel);

        CleanUp();
    }

    // instance variables.
    public AnimationClip[] contentsAni; // [Enter, Leave]
    GameObject panel;
    GameObject contents;
    UIGeneralTopTitle topTitle;
    UIPageManager manager;
    override public UIPanel PagePanel
    {
        get
        {
            return this.panel.GetComponent<UIPanel>();
        }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    /// <summary>
    /// Both properties fetch fresh data on every access, and the enable filters read CardGroupList
    /// inside their loops.
    /// </summary>
    List<Card> CardList
    {
        get
        {
            return MainUIGeneral.GetCardAlbumList();
        }
    }

    List<List<string>> CardGroupList
    {
        get
        {
            return GameApp.Instance.SelfData.CardGroupList;
        }
    }

    CardSelector _cardSelector;
    CardSampleInfoPage _cardSampleInfo;
    SurpassContent _surpassContent;
    Card surpassCard;
    ABAssetModel assetModel;

    void Start()
    {
        
    }

    void SetupCardSelector(string title, CardSelector.CardSelectorEvent onBack, CardSelector.CardSelect onSelect, CardSelector.CardEnableEvent enableFN, List<Card> cardListShow)
    {
        // Prevents a second selector from opening on top of an existing one.
        if (_cardSelector != null)
            return;

        // Flattens every card group into one list, skipping null slots, so the selector knows
        // which cards are in use.
        List<Card> cardsInUsing = new List<Card>();
        List<List<Game.Card>> temp = GameApp.Instance.SelfData.CardGroupDataList;
        for (int i = 0; i < temp.Count; i++)
        {
            for (int j = 0; j < temp[i].Count; j++)
            {
                if (temp[i][j] != null)
                {
                    cardsInUsing.Add(temp[i][j]);
                }
            }
        }

        CardSelector.SingleProperties stype = new CardSelector.SingleProperties();
        stype.titleStr = title;
        stype.OnBackFN = onBack;
        stype.OnCardSelect = onSelect;
        stype.cardsInUsing = cardsInUsing;
        stype.GetEnableListFN = enableFN;
        stype.cardListShow = cardListShow;

        _cardSelector = CardSelector.Show(panel, Vector3.zero, stype, false, false);
    }

    void SetupCardSampleInfo(Card card, UIPageEventHandler onOK, UIPageEventHandler onCancel)
    {
        if (_cardSampleInfo != null)
            return;

        // A z of -5 places the info page in front of the selector under the same panel.
        _cardSampleInfo = CardSampleInfoPage.Show(panel, new Vector3(0f, 0f, -5f));
        _cardSampleInfo.OnOKFunction = onOK;
        _cardSampleInfo.OnCancelFunction = onCancel;
        _cardSampleInfo.ShowCardSamplePage(card, string.Empty);
    }

    void SetupAnimations()
    {
        // When non-empty, contentsAni needs two clips. They are added only to a surpass content
        // object that has no Animation, and _surpassContent must be set.
        if (contentsAni != null && contentsAni.Length > 0)
        {
            if (_surpassContent.gameObject.animation == null)
            {
                _surpassContent.gameObject.AddComponent<Animation>();
                _surpassContent.gameObject.animation.AddClip(contentsAni[0], "enter");
                _surpassContent.gameObject.animation.AddClip(contentsAni[1], "leave");
            }
        }
    }

    void LeaveComplete_MainSelector()
    {
        manager.PopPage();
    }

    /// <summary>
    /// FakeHiding clears this page's views but keeps its panel for a later Show, then the store
    /// page is pushed.
    /// </summary>
    void LeaveComplete_MoneyBuy()
    {
        // page triggered another page => hiding this page.
        FakeHiding();
        manager.PushPage("StoreMoneySelectPage");
    }

    void LeaveComplete_MainContents()
    {
        // re-enter.
        surpassCard = null;
        
        DestroyImmediate(contents);

        SetupSurpassCardSelector();
    }

    void LeaveComplete_MainToMaterial()
    {
        DestroyImmediate(contents);
    }

    void PlayAnimation(string clipName, string callback)
    {
        // Only the callback is scheduled, by name, 0.25 seconds later; clipName has no effect
        // here.
        if (callback != null)
            Invoke(callback, 0.25f);
    }

    /// <summary>
    /// CleanUp drops everything, including the panel and surpassCard. CleanPart drops only the
    /// views, leaving both for reuse.
    /// </summary>
    void CleanUp()
    {
        panel = null;
        CleanPart();

        surpassCard = null;
    }

    void CleanPart()
    {
        contents = null;
        _cardSelector = null;
        _cardSampleInfo = null;
        _surpassContent = null;
    }

    void FakeHiding()
    {
        // Destroys the selector and contents only if they exist; the panel is left alone.
        if (_cardSelector != null)
            DestroyImmediate(_cardSelector.gameObject);

        if (contents != null)
            DestroyImmediate(contents);

        CleanPart();
    }

    void EnterStoreMoneyPage()
    {
        PlayAnimation("leave", "LeaveComplete_MoneyBuy");
    }

    void SetupSurpassCardSelector()
    {
        SetupCardSelector(string.Empty, SurpassSelectorBack, SurpassCardSelect, GetSurpassEnableList, GetSurpassSelectorList());
    }

    void SurpassSelectorBack(CardSelector selector)
    {
        // The selector runs its own leave, and the page is popped 0.25 seconds later.
        selector.LeaveFunction(null);

        this.Invoke("LeaveComplete_MainSelector", 0.25f);
    }

    void SurpassCardSelect(Card card, UILabel bottomLeft, UILabel bottomRight)
    {
        surpassCard = card;

        SetupCardSampleInfo(card, OnSurpassSelectOK, OnSurpassSelectCancel);
    }

    Dictionary<string, CardEnable> GetSurpassEnableList(List<Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList)
    {
        Dictionary<string, CardEnable> EnableCardList = new Dictionary<string, CardEnable>();

        if(enableCardList == null)
        {
            // A card is disabled when it has no surpass data, has reached MaxTimes, or has its ID
            // in any card group. Other cards get no entry in the map. A non-null incoming map is
            // returned unchanged.
            List<Card> extraCardList = CardList.FindAll(delegate(Card card)
            {
                SurpassData data = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID);

                if(data == null) {
                    return true;
                }

                if(card.SurpassTimes >= data.MaxTimes) {
                    return true;
                }

                for(int i = 0; i < CardGroupList.Count; ++i) {
                    if(CardGroupList[i].Contains(card.ID)) {
                        return true;
                    }
                }

                return false;
            });

            foreach(Card card in extraCardList)
            {
                EnableCardList[card.ID] = CardEnable.Disable;
            }
        }
        else
        {
            EnableCardList = enableCardList;
        }

        return EnableCardList;
    }

    void OnSurpassSelectOK(UIPageAnimation page)
    {
        DemolitionCheck.Show(panel, surpassCard, null, null);
    }

    void OnSurpassSelectCancel(UIPageAnimation page)
    {
        surpassCard = null;
    }

    List<Card> GetSurpassSelectorList()
    {
        List<Card> cardList = new List<Card>();
        // Partitions the album: cards with surpass data and SurpassTimes below MaxTimes go to
        // canSurpassList and are removed from cardList.
        cardList.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);

        List<Card> canSurpassList = new List<Card>();

        foreach(Card card in cardList)
        {
            SurpassData data = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID);

            if(data != null && 
                card.SurpassTimes < data.MaxTimes
            ) {
                canSurpassList.Add(card);
            }
        }

        foreach(Card card in canSurpassList) {
            cardList.Remove(card);
        }

        // Each part is sorted by level, then the surpassable part is put first. Example: album A
        // (can), B (maxed), C (can) gives the sorted pair of A and C followed by B.
        cardList = CardSorting.SortCards(cardList, SortType.LV);
        canSurpassList = CardSorting.SortCards(canSurpassList, SortType.LV);

        cardList.InsertRange(0, canSurpassList);

        return cardList;
    }

    Dictionary<string, CardEnable> GetMaterialEnableList(List<Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList)
    {
        Dictionary<string, CardEnable> EnableCardList = new Dictionary<string, CardEnable>();

        if (enableCardList == null)
        {
            // surpassCard and its surpass data must both exist here, since both are dereferenced
            // without checks.
            SurpassData data = CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.InfoID);

            List<Card> extraCardList = CardList.FindAll(delegate(Card card)
            {
                // Disabled cards are those whose InfoID is not a listed material, the surpass card
                // itself, Valuable cards, and cards in any group.
                return (data.MaterialIDs.Contains(card.InfoID) == false ||
                        card.ID == surpassCard.ID ||
                        card.Valuable == true ||
                        GameApp.Instance.SelfData.CheckIDInCardGroup(card.ID) == true
                        );
            });

            foreach (Card card in extraCardList)
            {
                EnableCardList[card.ID] = CardEnable.Disable;
            }
        }
        else
        {
            EnableCardList = enableCardList;
        }

        return EnableCardList;
    }

    List<Card> GetMaterialSelectorList()
    {
        // Stays null when no card is chosen or the chosen card has no surpass data.
        List<Card> cardList = null;

        if(surpassCard != null) {
            SurpassData data = CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.InfoID);

            if(data != null) {
                cardList = new List<Card> (GameApp.Instance.SelfData.CardAlbum.Values);

                List<Card> extraCardList = new List<Card>();


                // Material cards are moved to the front, with each part sorted by rank; the list
                // has the same shape as GetSurpassSelectorList.
                foreach(Card card in cardList) {
                    if(data.MaterialIDs.Contains(card.InfoID)) {
                        extraCardList.Add(card);
                    }
                }

                foreach(Card card in extraCardList) {
                    cardList.Remove(card);
                }

                cardList = CardSorting.SortCards(cardList, SortType.Rank);
                extraCardList = CardSorting.SortCards(extraCardList, SortType.Rank);

                cardList.InsertRange(0, extraCardList);
            }
        }

        return cardList;
    }

    void SetupBtn(GameObject button, int textID, string courseNumber)
    {
        // Card buttons keep their own label; other buttons get translated text in their first
        // child UILabel. A double-click preventer is added on top of the click message, course tag
        // and sound.
        if (button.GetComponent<CardButton>() == null)
        {
            button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(textID);
        }
        MainUIGeneral.AddCourseButton(button, "surpassPage", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    void OnTopLeftBtnClick(bool isLeft)
    {
        // Delet only starts the 0.2-second slide. The 0.25-second Invoke in PlayAnimation is what
        // runs the follow-up after it.
        StartCoroutine(Delet());
        PlayAnimation("leave", "LeaveComplete_MainContents");
    }

    void OnBtnClicked(GameObject go)
    {
        // _surpassContent must be set; only its material card button is handled.
        if(go == _surpassContent.matCB.gameObject)
        {
            StartCoroutine(Delet());
            PlayAnimation("leave", "LeaveComplete_MainToMaterial");
        }
    }

    IEnumerator Delet()
    {
        // Both windows slide to the same point, (-1186, -28), off to the left.
        TweenPosition.Begin(_surpassContent.leftWindow, 0.2f, new Vector3(-1186, -28, 0));
        TweenPosition.Begin(_surpassContent.rightWindow, 0.2f, new Vector3(-1186, -28, 0));
        yield return new WaitForSeconds(0.2f);
    }

    void SetupAnimation(Card surpass, Card material)
    {
        CardTextureDisplay.Properties p = new CardTextureDisplay.Properties();
        p.card = new Card[] { surpass, material };
        p.OnScreenClick = OnAnimationFinish;
        p.type = CardTextureDisplay.DisplayType.Surpass;
        // A z of -49 puts the display in front of contents; tapping the screen calls
        // OnAnimationFinish.
        CardTextureDisplay.Show(contents, new Vector3(0, 0, -49), p);
    }

    void OnAnimationFinish(UIPageAnimation page)
    {
        // Reloads the card by ID so surpassCard reflects the data after the surpass; surpassCard
        // must not be null here.
        string cardID = surpassCard.ID;
        surpassCard = GameApp.Instance.SelfData.FindCard(cardID);
    }
}
