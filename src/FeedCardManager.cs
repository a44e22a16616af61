using Game;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Drives the feed flow: picking the target card, picking up to six fodder cards, sending the feed
/// request, playing the animation and showing the result page, then returning to the feed page.
/// </summary>
public class FeedCardManager : MonoBehaviour 
{
    /// <summary>
    /// Field initializers run when the component is created, so CommonData.Instance must already be
    /// loaded by then.
    /// </summary>
    private string incressTitleStr = CommonData.Instance.TranslatedString(5000142);
    /// <summary>
    /// Index 0 prefixes the fee label and index 1 prefixes the experience label on the multi-select
    /// page.
    /// </summary>
    private string[] msPageBottomLabel = new string[] { CommonData.Instance.TranslatedString(5000176), CommonData.Instance.TranslatedString(5000177) };

    /// <summary>
    /// The increase card.
    /// </summary>
    private Card _incressCard;
    public Card IncreaseCard
    {
        get
        {
            return _incressCard;
        }

        set
        {
            _incressCard = value;
        }
    }

    /// <summary>
    /// The feed card.
    /// </summary>
    private List<Card> _feedCard;
    public List<Card> FeedCard
    {
        get
        {
            return _feedCard;
        }

        set
        {
            _feedCard = value;
        }
    }

    /// <summary>
    /// The type of the feed card.
    /// </summary>
    public CardSelector.FeedCardType feedCardType = CardSelector.FeedCardType.LevelUp;

    private FeedCardPage __FeedCardPage;
    /// <summary>
    /// Setting the page also hooks its auto-feed callback, so FeedCard is replaced by the page's
    /// own list whenever it auto-fills.
    /// </summary>
    private FeedCardPage _FeedCardPage
    {
        get
        {
            return __FeedCardPage;
        }
        set
        {
            __FeedCardPage = value;

            if(__FeedCardPage != null)
            {
                // The lambda reads __FeedCardPage when it runs, not when it is created, so it
                // relies on the field not being cleared before auto-feed fires.
                __FeedCardPage.OnAutoFeedCard = () => { FeedCard = __FeedCardPage.FeedCards; };
            }
        }
    }

    /// <summary>
    /// The select card.
    /// </summary>
    private Card _cardSelect;
    private Card CardSelect
    {
        get
        {
            return _cardSelect;
        }

        set
        {
            _cardSelect = value;
        }
    }

    private int _feedCardIndex;
    /// <summary>
    /// The fodder slot being edited; -1 after Start means no slot has been chosen yet.
    /// </summary>
    private int FeedCardIndex
    {
        get
        {
            return _feedCardIndex;
        }

        set
        {
            _feedCardIndex = value;
        }
    }

    /// <summary>
    /// Egain values.
    /// </summary>
    private int basicExpGain;
    private int basicSkExpGain;
    private float expRatio;
    private int skillLevelGain;

    /// <summary>
    /// Fixed number of fodder slots; FeedCard is padded with nulls up to this count.
    /// </summary>
    private int MaxFeedCardCount
    {
        get
        {
            return 6;
        }
    }

    private List<Card> CardList
    {
        get
        {
            return MainUIGeneral.GetCardAlbumList();
        }
    }

    private List<List<Card>> CardGroup
    {
        get
        {
            return MainUIGeneral.GetGroupCardList();
        }
    }

    private List<List<string>> CardGroupIDs
    {
        get
        {
            return GameApp.Instance.SelfData.CardGroupList;
        }
    }

    private int MaxGroupCount
    {
        get
        {
            return Common.MaxCardGroupNum;
        }
    }

    private List<int> _insertGroup;
    /// <summary>
    /// Built lazily as every group index 0..MaxGroupCount-1, so the selectors always mark cards
    /// from all groups as in use.
    /// </summary>
    private List<int> InsertGroup
    {
        get
        {
            if(_insertGroup==null)
            {
                _insertGroup = new List<int>();
                for(int i=0;i<MaxGroupCount;i++)
                {
                    _insertGroup.Add(i);
                }
            }

            return _insertGroup;
        }
    }

    public GameObject feedCardPagePref;
    public GameObject feedCardPagePref_1;
    public GameObject cardSampleInfoPref;
    public GameObject FeedCardAniPref;

    private GameObject _currentFeedCardPage;
    private GameObject _currentCardSampleInfo;
    private GameObject _currentFeedCardAni;
    private CardSelector _cardSelector;
    private UIMultipleLabel multiLabel;

    // Callback
    public delegate void CallBackDelegate();
    public CallBackDelegate OnBackFn;
    public CallBackDelegate OnEnterStoreFn;
    public CallBackDelegate OnEnterGoldStoreFn;

    private void Start()
    {
        // Replaces any earlier OnFeedCard listener; only the most recently started manager
        // receives feed replies.
        GameApp.Instance.MsgHandler.Listener.OnFeedCard = OnFeedCardMsgRecive;

        if (FeedCard == null)
        {
            InitializeFeedCardList();
        }

        _cardSelect = null;
        // Resetting the selection here keeps a stale pick from an earlier session from being
        // applied.
        _feedCardIndex = -1;

        // With no target yet the screen opens on target selection; otherwise it goes straight to
        // the feed page.
        if (IncreaseCard == null)
        {
            ShowIncressSSCardPage(false, InsertGroup);
        }
        else
        {
            ShowFeedCardPage(IncreaseCard, FeedCard);
        } 
    }

    /// <summary>
    /// Initializes the feed card list.
    /// </summary>
    private void InitializeFeedCardList()
    {
        // Holds exactly MaxFeedCardCount entries; an empty slot is null, not a removed entry.
        FeedCard = new List<Card>();
        for(int i=0;i< MaxFeedCardCount; i++)
        {
            FeedCard.Add(null);
        }
    }

    /// <summary>
    /// Shows the incress card sample info page.
    /// </summary>
    /// <param name="card">Card.</param>
    private void ShowIncressCardSampleInfoPage(Card card)
    {
        // Only one sample-info popup is kept at a time; a second request is ignored while one is
        // open.
        if (_currentCardSampleInfo == null)
        {
            GameObject cardSample = NGUITools.AddChild(gameObject, cardSampleInfoPref);
            cardSample.transform.localPosition = new Vector3(0, 0, -3);
            CardSampleInfoPage page = cardSample.GetComponent<CardSampleInfoPage>();

            page.OnOKFunction = OnIncressCardConfirm;
            page.OnCancelFunction = OnCardSelectCancel;
            page.ShowCardSamplePage(card, string.Empty);

            _currentCardSampleInfo = cardSample;
        }
    }

    /// <summary>
    /// Shows the feed card sample info page.
    /// </summary>
    /// <param name="card">Card.</param>
    private void ShowFeedCardSampleInfoPage(Card card)
    {
        if (_currentCardSampleInfo == null)
        {
            GameObject cardSample = NGUITools.AddChild(gameObject, cardSampleInfoPref);
            cardSample.transform.localPosition = new Vector3(0, 0, -3);
            CardSampleInfoPage page = cardSample.GetComponent<CardSampleInfoPage>();

            page.OnOKFunction = OnFeedCardConfirm;
            page.OnCancelFunction = OnCardSelectCancel;
            page.ShowCardSamplePage(card, string.Empty);

            _currentCardSampleInfo = cardSample;
        }
    }

    /// <summary>
    /// Shows the incress SS card page.
    /// </summary>
    /// <param name="hasRemoveBtn">If set to <c>true</c> has remove button.</param>
    /// <param name="insertGroup">Insert group.</param>
    private void ShowIncressSSCardPage(bool hasRemoveBtn, List<int> insertGroup)
    {
        // Does nothing while a selector exists, so each selector must be left and cleared before
        // another can open.
        if (_cardSelector == null)
        {
            // Add all groups cards to updateCardList
            List<Card> updateCardList = new List<Card>();
            foreach (var groupIndex in insertGroup)
            {
                // Group slots can be null; only filled slots are marked as in use.
                for (int i = 0; i < CardGroup[groupIndex].Count; ++i)
                {
                    if (CardGroup[groupIndex][i] != null)
                    {
                        updateCardList.Add(CardGroup[groupIndex][i]);
                    }
                }
            }

            CardSelector.SingleProperties properties = new CardSelector.SingleProperties();
            properties.titleStr = incressTitleStr;
            properties.cardsInUsing = updateCardList;
            properties.OnBackFN = OnLeaveIncressSSCardPage;
            properties.hasRemove = hasRemoveBtn;
            properties.OnCardSelect = OnIncressCardSelect;
            properties.GetEnableListFN = GetIncressCardBagEnableList;

            _cardSelector = CardSelector.Show(gameObject, Vector3.zero, properties, false, true);
        }
    }

    /// <summary>
    /// Shows the feed SS card page.
    /// </summary>
    /// <param name="hasRemoveBtn">If set to <c>true</c> has remove button.</param>
    /// <param name="insertGroup">Insert group.</param>
    private void ShowFeedSSCardPage(bool hasRemoveBtn, List<int> insertGroup)
    {
        if (_cardSelector == null)
        {
            // Add all groups cards to updateCardList
            List<Card> updateCardList = new List<Card>();
            foreach (var groupIndex in insertGroup)
            {
                for (int i = 0; i < CardGroup[groupIndex].Count; ++i)
                {
                    if (CardGroup[groupIndex][i] != null)
                    {
                        updateCardList.Add(CardGroup[groupIndex][i]);
                    }
                }
            }

            CardSelector.SingleProperties properties = new CardSelector.SingleProperties();
            properties.titleStr = string.Empty;
            properties.cardsInUsing = updateCardList;
            properties.OnBackFN = LeaveSSCardPage;
            properties.hasRemove = hasRemoveBtn;
            properties.OnCardSelect = OnFeedCardSelect;
            properties.GetEnableListFN = GetFeedCardBagEnableList;

            // The flags differ from the target selector, but their meaning lies in CardSelector.
            _cardSelector = CardSelector.Show(gameObject, Vector3.zero, properties, false, false);
        }
    }

    /// <summary>
    /// Shows the MS card page.
    /// </summary>
    /// <param name="cardSelect">Card select.</param>
    /// <param name="groupInsert">Group insert.</param>
    private void ShowMSCardPage(List<Card> cardSelect, List<int> groupInsert)
    {
        if (_cardSelector == null)
        {
            // Add all groups cards to updateCardList
            List<Card> updateCardList = new List<Card>();
            foreach (var groupIndex in groupInsert)
            {
                for (int i = 0; i < CardGroup[groupIndex].Count; ++i)
                {
                    if (CardGroup[groupIndex][i] != null)
                    {
                        updateCardList.Add(CardGroup[groupIndex][i]);
                    }
                }
            }

            CardSelector.MultiProperties properties = new CardSelector.MultiProperties();
            properties.titleStr = string.Empty;
            properties.skillCompareCard = IncreaseCard;
            properties.OnBackFN = OnMSCardPageBack;
            properties.cardsOnSelect = cardSelect;
            properties.cardsInUsing = updateCardList;
            properties.OnCardSelect = OnCardSelect;
            properties.OnCardSelectOK = OnCardSelectOK;
            properties.GetEnableListFN = GetFeedCardMSBagEnableList;
            properties.feedCardType = feedCardType;

            // Any other card type leaves NumberTab at its default.
            if (IncreaseCard.Info.Type == CardType.General)
            {
                properties.NumberTab = 1;
            }
            else if (IncreaseCard.Info.Type == CardType.Equipment)
            {
                properties.NumberTab = 0;
            }

            _cardSelector = CardSelector.Show(gameObject, Vector3.zero, properties, false, false, false, true, true);
        }
    }

    /// <summary>
    /// Shows the feed card page.
    /// </summary>
    /// <param name="incressCard">Incress card.</param>
    /// <param name="feedCard">Feed card.</param>
    private void ShowFeedCardPage(Card incressCard, List<Card> feedCard)
    {
        if (_currentFeedCardPage == null)
        {
            GameObject feedPage;
            // Soldier targets use the first prefab; every other type uses feedCardPagePref_1.
            if (incressCard.Info.Type == CardType.General)
            {
                feedPage = NGUITools.AddChild(gameObject, feedCardPagePref);
            }
            else
            {
                feedPage = NGUITools.AddChild(gameObject, feedCardPagePref_1);
            }
            // Adds to the prefab's position rather than replacing it, so each reopen lands 22
            // units lower than the prefab's own offset.
            feedPage.transform.localPosition += Vector3.down * 22f;

            FeedCardPage page = feedPage.GetComponent<FeedCardPage>();
            page.OnIncressCardFN = OnFCPIncressFN;
            page.OnFeedCardFN = OnFCPFeedFN;
            page.OnAddFeedCardFN = OnFCPAddFeedFN;
            page.OnStartFeedFN = OnStartFeedFn;
            page.OnBackFN = OnFeedCardPageBack;
            page.OnEnterStoreFN = EnterStoreBuyMoney;
            page.OnEnterGoldStoreFN = EnterStoreBuyGold;
            page.ShowFeedCardPage(incressCard, feedCard);
            // Set after ShowFeedCardPage, so the page's first display still sees its earlier
            // feedCardType.
            page.feedCardType = feedCardType;

            _currentFeedCardPage = feedPage;

            _FeedCardPage = page;
        }
    }

    /// <summary>
    /// Shows the feed card animation.
    /// </summary>
    /// <returns>The feed card animation.</returns>
    private GameObject ShowFeedCardAnimation()
    {
        // The animation object is created once and reused for every later feed.
        if (_currentFeedCardAni == null)
        {
            GameObject CardAni = NGUITools.AddChild(gameObject, FeedCardAniPref);

            _currentFeedCardAni = CardAni;
        }
        return _currentFeedCardAni;
    }

    /// <summary>
    /// Leaves the current SS card page.
    /// </summary>
    /// <param name="fn">Fn.</param>
    private void LeaveCurrentSSCardPage(UIPageEventHandler fn)
    {
        if (_cardSelector != null)
        {
            _cardSelector.LeaveFunction(fn);
        }
    }

    /// <summary>
    /// Shows the current feed card page.
    /// </summary>
    /// <param name="uiPageAnim">User interface page animation.</param>
    private void ShowCurrentFeedCardPage(UIPageAnimation uiPageAnim)
    {
        ShowFeedCardPage(IncreaseCard, FeedCard);
    }

    /// <summary>
    /// Leaves the MS page.
    /// </summary>
    /// <param name="fn">Fn.</param>
    private void LeaveMSPage(UIPageEventHandler fn)
    {
        if (_cardSelector != null)
        {
            _cardSelector.LeaveFunction(fn);
        }
    }

    /// <summary>
    /// Shows the incress SS page.
    /// </summary>
    /// <param name="uiPageAnim">User interface page animation.</param>
    private void ShowIncressSSPage(UIPageAnimation uiPageAnim)
    {
        ShowIncressSSCardPage(false, InsertGroup);
    }

    /// <summary>
    /// Shows the feed SS page.
    /// </summary>
    /// <param name="uiPageAnim">User interface page animation.</param>
    private void ShowFeedSSPage(UIPageAnimation uiPageAnim)
    {
        ShowFeedSSCardPage(true, InsertGroup);
    }

    /// <summary>
    /// Shows the feed MS page.
    /// </summary>
    /// <param name="uiPageAnim">User interface page animation.</param>
    private void ShowFeedMSPage(UIPageAnimation uiPageAnim)
    {
        // The multi-select page takes only the filled slots, with the nulls removed, e.g.
        // [A,null,B,null,null,null] becomes [A,B].
        List<Card> msCards = new List<Card>();
        for (int i = 0; i < FeedCard.Count; ++i)
        {
            if(FeedCard[i]!=null)
            {
                msCards.Add(FeedCard[i]);
            }            
        }

        ShowMSCardPage(msCards, InsertGroup);
    }

    /// <summary>
    /// Gets the incress card bag enable list.
    /// </summary>
    /// <returns>The incress card bag enable list.</returns>
    /// <param name="cardInSelect">Card in select.</param>
    /// <param name="enableCardList">Enable card list.</param>
    private Dictionary<string, CardEnable> GetIncressCardBagEnableList(List<Card> cardInSelect, Dictionary<string, CardEnable> enableCardList)
    {
        Dictionary<string, CardEnable> tempCardList = new Dictionary<string, CardEnable>();

        // A null enableCardList means build the list here; a non-null one is returned unchanged.
        if (enableCardList == null)
        {
            // Only cards at max level with both skills at max are disabled, since feeding them
            // would gain nothing.
            List<Card> disableCardList = CardList.FindAll((Card card) => { return card.IsMaxLevel && card.IsSkillMaxLevel(0) && card.IsSkillMaxLevel(1); });
            foreach (Card card in disableCardList)
            {
                tempCardList[card.ID] = CardEnable.Disable;
            }
        }
        else
        {
            tempCardList = enableCardList;
        }

        return tempCardList;
    }

    /// <summary>
    /// Gets the feed card bag enable list.
    /// </summary>
    /// <returns>The feed card bag enable list.</returns>
    /// <param name="cardOnSelect">Card on select.</param>
    /// <param name="enableCardList">Enable card list.</param>
    private Dictionary<string, CardEnable> GetFeedCardBagEnableList(List<Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList)
    {
        Dictionary<string, CardEnable> tempCardList = new Dictionary<string, CardEnable>();

        if (enableCardList == null)
        {
            // The target can never be its own fodder.
            tempCardList.Add(IncreaseCard.ID, CardEnable.Disable);
            List<Card> disableCardList = CardList.FindAll((Card card) => 
                {
                    for (int i = 0; i < CardGroupIDs.Count; i++)
                    {
                        if (CardGroupIDs[i].Contains(card.ID))
                        {
                            return true;
                        }
                    }

                    if(FeedCard.Contains(card))
                    {
                        return true;
                    }

                    // m_FedType 0 means the card can feed any type; otherwise m_FedType-1 must
                    // equal the target's CardType value.
                    if (card.Info.m_FedType != 0 && (card.Info.m_FedType - 1) != (int)IncreaseCard.Info.Type)
                    {
                        return true;
                    }

                    return false; 
                }
            );

            foreach (Card card in disableCardList)
            {
                tempCardList[card.ID] = CardEnable.Disable;
            }


        }
        else
        {
            tempCardList = enableCardList;
        }

        return tempCardList;
    }

    /// <summary>
    /// Gets the feed card MS bag enable list.
    /// </summary>
    /// <returns>The feed card MS bag enable list.</returns>
    /// <param name="cardOnSelect">Card on select.</param>
    /// <param name="enableCardList">Enable card list.</param>
    private Dictionary<string, CardEnable> GetFeedCardMSBagEnableList(List<Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList)
    {
        Dictionary<string, CardEnable> tempCardList = new Dictionary<string, CardEnable>();

        tempCardList.Add(IncreaseCard.ID, CardEnable.Disable);
        List<Card> disableCardList = CardList.FindAll((Card card) =>
            {
                // Once six cards are picked, every unpicked card is disabled, while picked ones
                // stay enabled so they can be deselected.
                if (cardOnSelect.Count>=MaxFeedCardCount && !cardOnSelect.Contains(card))
                {
                    return true;
                }

                for (int i = 0; i < CardGroupIDs.Count; i++)
                {
                    if (CardGroupIDs[i].Contains(card.ID))
                    {
                        return true;
                    }
                }

                // Unlike the single-slot list, valuable cards are blocked here but cards already
                // in FeedCard are not, since they belong to the current selection.
                if(card.Valuable)
                {
                    return true;
                }

                if(card.Info.m_FedType != 0 && (card.Info.m_FedType - 1) != (int)IncreaseCard.Info.Type)
                {
                    return true;
                }

                return false;
            }
        );

        foreach (Card card in disableCardList)
        {
            tempCardList[card.ID] = CardEnable.Disable;
        }

        return tempCardList;
    }

    /// <summary>
    /// Sends the feed card message.
    /// </summary>
    private void SendFeedCardMsg(bool isGoldFeed)
    {
        List<string> feedCardIDs = new List<string>();
        List<Card> feedCards = new List<Card>();
        // Reset on every send so a second feed does not add to the first one's totals.
        basicExpGain = 0;
        basicSkExpGain = 0;
        for (int i = 0; i < FeedCard.Count; i++)
        {
            if(FeedCard[i]!=null)
            {
                feedCardIDs.Add(FeedCard[i].ID);
                feedCards.Add(FeedCard[i]);
            }            
        }
        basicExpGain += Card.CalculateFeedExp(IncreaseCard, feedCards);
        // Event bonus is applied as a multiplier and rounded, e.g. 1000 exp with bonus 1.5 gives
        // 1500.
        basicExpGain = Convert.ToInt32(basicExpGain * (float)GameApp.Instance.ActivityData.CardExpBonus);
        // Only element 1 of the skill-exp result is used.
        basicSkExpGain += Card.CalculateFeedSkExp(IncreaseCard, feedCards)[1];
        // The VIP ratio is in thousandths, e.g. 1200 gives a factor of 1.2; with bonus 1 and base
        // 100 the result is 120.
        basicSkExpGain = Convert.ToInt32(basicSkExpGain * (float)GameApp.Instance.ActivityData.SkillupBonus * (CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].sillUpRatio / 1000f));
        GameApp.Instance.MsgHandler.FeedCard(IncreaseCard.ID, feedCardIDs, isGoldFeed);
    }

    /// <summary>
    /// Plays the feed card animation once the feed page has left.
    /// </summary>
    /// <param name="page">Page.</param>
    private void FeedFinishWork(UIPageAnimation page)
    {
        // Order matters: the animation reads target, fodder list, then exp ratio by position.
        ArrayList ani = new ArrayList();
        ani.Add(IncreaseCard);
        ani.Add(FeedCard);
        ani.Add(expRatio);

        GameObject CardAni =  ShowFeedCardAnimation();
        CardAni.GetComponent<CardPageAnimation>().ExcuteAnimation(OnAnimationFinish, ani);
    }

    /// <summary>
    /// Clears the feed card.
    /// </summary>
    /// <param name="feedcard">Feedcard.</param>
    private void ClearFeedCard(List<Card> feedcard)
    {
        // Nulls every slot and pads to six entries, so a list left shorter by the multi-select is
        // restored.
        for(int i = 0; i < MaxFeedCardCount; ++i)
        {
            if (i < feedcard.Count)
            {
                feedcard[i] = null;
            }
            else 
            {
                feedcard.Add(null);
            }
        }
    }

    /// <summary>
    /// Clears the data.
    /// </summary>
    private void ClearData()
    {
        Main.Instance.RefreshUserInfo();
        ClearFeedCard(FeedCard);
        // The target is fetched again by ID so it reflects the level and exp after the feed.
        string id = IncreaseCard.ID;
        IncreaseCard = GameApp.Instance.SelfData.FindCard(id);
    }

    /// <summary>
    /// Enters the store buy money.
    /// </summary>
    /// <param name="page">Page.</param>
    private void EnterStoreBuyMoney(FeedCardPage page)
    {
        if (OnEnterStoreFn != null)
        {
            OnEnterStoreFn();
        }
    }

    /// <summary>
    /// Enters the store buy gold.
    /// </summary>
    /// <param name="page">Page.</param>
    private void EnterStoreBuyGold(FeedCardPage page)
    {
        if (OnEnterGoldStoreFn != null)
        {
            OnEnterGoldStoreFn();
        }
    }

    /// <summary>
    /// Raised when the card select cancel.
    /// </summary>
    /// <param name="uiPageAnim">User interface page animation.</param>
    private void OnCardSelectCancel(UIPageAnimation uiPageAnim)
    {
        CardSelect = null;
    }

    /// <summary>
    /// Sets the given card as the incress card and shows the feed card page.
    /// </summary>
    /// <param name="card">Card.</param>
    public void SurpassToFeedCard(Card card)
    {
        IncreaseCard = card;

        // If is the first time, InitializeFeedCardList.
        if (FeedCard == null)
        {
            InitializeFeedCardList();
        }

        ClearFeedCard(FeedCard);

        LeaveCurrentSSCardPage(ShowCurrentFeedCardPage);
    }

    /// <summary>
    /// Raised when the incress card confirm.
    /// </summary>
    /// <param name="uiPageAnim">User interface page animation.</param>
    private void OnIncressCardConfirm(UIPageAnimation uiPageAnim)
    {
        IncreaseCard = CardSelect;

        ClearFeedCard(FeedCard);

        LeaveCurrentSSCardPage(ShowCurrentFeedCardPage);
    }

    /// <summary>
    /// Raised when the feed card confirm.
    /// </summary>
    /// <param name="uiPageAnim">User interface page animation.</param>
    private void OnFeedCardConfirm(UIPageAnimation uiPageAnim)
    {
        // Needs FeedCardIndex set by OnFCPFeedFN beforehand; at -1 this would throw.
        FeedCard[FeedCardIndex] = CardSelect;
        LeaveCurrentSSCardPage(ShowCurrentFeedCardPage);
    }

    /// <summary>
    /// Leaves the SS card page.
    /// </summary>
    /// <param name="selector">Selector.</param>
    private void LeaveSSCardPage(CardSelector selector)
    {
        LeaveCurrentSSCardPage(ShowCurrentFeedCardPage);
    }

    /// <summary>
    /// Raises the leave incress SS card page event.
    /// </summary>
    /// <param name="selector">Selector.</param>
    private void OnLeaveIncressSSCardPage(CardSelector selector)
    {
        LeaveCurrentSSCardPage(OnLeaveFeedCardPage);
    }

    /// <summary>
    /// Raises the incress card select event.
    /// </summary>
    /// <param name="card">Card.</param>
    /// <param name="bottomLabel">Bottom label.</param>
    /// <param name="bottomRight">Bottom right.</param>
    private void OnIncressCardSelect(Card card, UILabel bottomLabel, UILabel bottomRight)
    {
        if (card != null)
        {
            CardSelect = card;
            ShowIncressCardSampleInfoPage(CardSelect);
        }
    }

    /// <summary>
    /// Raises the feed card select event.
    /// </summary>
    /// <param name="card">Card.</param>
    /// <param name="bottomLeft">Bottom left.</param>
    /// <param name="bottomRight">Bottom right.</param>
    private void OnFeedCardSelect(Card card, UILabel bottomLeft, UILabel bottomRight)
    {
        // The selector's remove button arrives as a card with removeCardID; it empties the current
        // slot.
        if (card != null && card.ID == CardButton.removeCardID)
        {
            FeedCard[FeedCardIndex] = null;
            LeaveCurrentSSCardPage(ShowCurrentFeedCardPage);
        }
        else if (card != null)
        {
            CardSelect = card;
            ShowFeedCardSampleInfoPage(CardSelect);
        }
    }

    /// <summary>
    /// Raised when the card information page back.
    /// </summary>
    /// <param name="uiPageAnim">User interface page animation.</param>
    private void OnCardInfoPageBack(UIPageAnimation uiPageAnim)
    {
    }

    /// <summary>
    /// Raised when the MS card page back.
    /// </summary>
    /// <param name="selector">Selector.</param>
    private void OnMSCardPageBack(CardSelector selector)
    {
        LeaveMSPage(ShowCurrentFeedCardPage);
    }

    /// <summary>
    /// Raised when the cards on the multi select page change.
    /// </summary>
    /// <param name="cards">Cards.</param>
    /// <param name="bottomLeft">Bottom left.</param>
    /// <param name="bottomRight">Bottom right.</param>
    private void OnCardSelect(List<Card> cards, UILabel bottomLeft, UILabel bottomRight)
    {
        int feeFeeValue = Card.CalculateFeedFee(IncreaseCard, cards);
        int feeExpValue = Card.CalculateFeedExp(IncreaseCard, cards);

        feeFeeValue = Convert.ToInt32(feeFeeValue * (float)GameApp.Instance.ActivityData.FeedFeeBonus);
        feeExpValue = Convert.ToInt32(feeExpValue * (float)GameApp.Instance.ActivityData.CardExpBonus);

        if (bottomLeft != null)
        {
            bottomLeft.text = msPageBottomLabel[0] + feeFeeValue.ToString();
        }

        if (bottomRight != null)
        {
            bottomRight.text = msPageBottomLabel[1] + feeExpValue.ToString();
        }
    }

    /// <summary>
    /// Raised when the card select OK.
    /// </summary>
    /// <param name="cards">Cards.</param>
    /// <param name="selector">Selector.</param>
    private void OnCardSelectOK(List<Card> cards, CardSelector selector)
    {
        // Takes over the selector's list and pads it back to six slots.
        FeedCard = cards;

        // If more than six cards came back the list is kept as-is and the selector stays open.
        if(FeedCard.Count <= MaxFeedCardCount)
        {
            for (int i = FeedCard.Count; i < MaxFeedCardCount; i++)
            {
                FeedCard.Add(null);
            }
            LeaveMSPage(ShowCurrentFeedCardPage);
        } 
    }

    /// <summary>
    /// Raises the disable card select event.
    /// </summary>
    /// <param name="item">Item.</param>
    private void OnDisableCardSelect(GameObject item)
    {
    }

    /// <summary>
    /// Raises the FCP incress FN event.
    /// </summary>
    /// <param name="fcp">Fcp.</param>
    private void OnFCPIncressFN(FeedCardPage fcp)
    {
        if (fcp != null)
        {
            fcp.LeaveFunction(ShowIncressSSPage);
        }
        else
        {
            ShowIncressSSPage(null);
        }
    }

    /// <summary>
    /// Raises the FCP feed FN event.
    /// </summary>
    /// <param name="fcp">Fcp.</param>
    private void OnFCPFeedFN(FeedCardPage fcp)
    {
        if (fcp != null)
        {
            FeedCardIndex = fcp.FeedCardIndex;
            fcp.LeaveFunction(ShowFeedSSPage);
        }
        else
        {
            ShowFeedSSPage(null);
        }
    }

    /// <summary>
    /// Raises the FCP add feed FN event.
    /// </summary>
    /// <param name="fcp">Fcp.</param>
    private void OnFCPAddFeedFN(FeedCardPage fcp)
    {
        if (fcp != null)
        {
            fcp.LeaveFunction(ShowFeedMSPage);
        }
        else
        {
            ShowFeedMSPage(null);
        }
    }

    /// <summary>
    /// Raises the start feed function event.
    /// </summary>
    /// <param name="fcp">Fcp.</param>
    private void OnStartFeedFn(FeedCardPage fcp)
    {
        // The page is remembered so the reply handler can close it once the server answers.
        _FeedCardPage = fcp;
        SendFeedCardMsg(fcp.IsGoldFeed);
    }

    /// <summary>
    /// Raises the feed card message recive event.
    /// </summary>
    /// <param name="msg">Message.</param>
    private void OnFeedCardMsgRecive(WebMsg msg)
    {
        // Only a successful reply advances the course step, closes the page and reads the result;
        // an error reply gives the page back with the cards as they were chosen.
        if (msg.ErrorCode == ErrorCode.None)
        {
            CourseManager.Instance.NextStepForSendMessage();
        }
        else
        {
            _FeedCardPage.ShowFeedCardPage(IncreaseCard, FeedCard);
            return;
        }

        _FeedCardPage.GetComponent<UIPageControl>().LeaveFunction(FeedFinishWork);
        _FeedCardPage = null;

        // Assumes every reply on this listener is a FeedCardMsg.
        FeedCardMsg feedCardMsg = (FeedCardMsg)msg;

        expRatio = feedCardMsg.m_ExpRatio;
        // IncreaseCard still holds the state from before the feed here; ClearData refreshes it
        // only after the result page.
        skillLevelGain = feedCardMsg.m_TargetCard.GetSkillLevel(1) - IncreaseCard.GetSkillLevel(1);
        Main.Instance.RefreshUserInfo();
    }

    /// <summary>
    /// Raises the animation finish event.
    /// </summary>
    /// <param name="cpa">Cpa.</param>
    private void OnAnimationFinish(CardPageAnimation cpa)
    {
        Main.Instance.HideBottomButtons(false);

        // Both branches show the same result page.
        if (IncreaseCard.Info.Type == CardType.General)
        {
            FeedCaculatePage.Show_1(gameObject, new Vector3(0, 0, -2), IncreaseCard, basicExpGain, expRatio, skillLevelGain,basicSkExpGain, OnCountExpFinish);
        }
        else
        {
            FeedCaculatePage.Show_1(gameObject, new Vector3(0, 0, -2), IncreaseCard, basicExpGain, expRatio, skillLevelGain,basicSkExpGain, OnCountExpFinish);
        }
    }

    /// <summary>
    /// Raises the feed card page back event.
    /// </summary>
    /// <param name="fcp">Fcp.</param>
    private void OnFeedCardPageBack(FeedCardPage fcp)
    {
        fcp.LeaveFunction(OnLeaveFeedCardPage);
    }

    /// <summary>
    /// Raises the leave feed card page event.
    /// </summary>
    /// <param name="uiPageAnim">User interface page animation.</param>
    private void OnLeaveFeedCardPage(UIPageAnimation uiPageAnim)
    {
        if (_cardSelector != null)
        {
            // The selector is cancelled and cleared so a later Show call can open a new one.
            _cardSelector.CancelDestroy();
            _cardSelector = null;
        }

        if (OnBackFn != null)
        {
            OnBackFn();
        }
    }

    /// <summary>
    /// Raises the count exp finish event.
    /// </summary>
    private void OnCountExpFinish()
    {
        // Must run before the page is shown again so it displays the refreshed target and empty
        // slots.
        ClearData();
        Invoke("ReleaseAsset", 0.3f);
        ShowFeedCardPage(IncreaseCard, FeedCard);
    }

    /// <summary>
    /// Releases the asset.
    /// </summary>
    private void ReleaseAsset()
    {
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
