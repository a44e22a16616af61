/*
 * Holds the feed page's slot data and its view, while FeedCardState objects decide what each click
 * does. Clicks reach the private On...Click handlers through UIButtonMessage, and most of these
 * handlers forward to the current state. The page offers public action and display methods and
 * raises the manager's delegates. ShowFeedCardPage must run each time the page opens: it copies
 * the cards into a fresh six-slot list, wires the buttons and enters the starting state. Awake
 * builds the five state objects once. The fee, the exp and the selected list are computed again
 * from the slots on every read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game;

/// <summary>
/// The feed (strengthen) page driven by FeedCardManager: the target ("incress") card, six fodder
/// slots, the fee and the exp preview. The FeedCardState states (FeedCardState.cs) decide which
/// buttons work; every button hands the page back to the manager through its delegate.
/// </summary>
public class FeedCardPage : UIPageControl
{
    #region Interface Variables
    public GameObject cardBtnPref;

    public GameObject incressCardBtn;
    public GameObject incressCardProperty;
    public UILabel incressCardName, incressCardLV, incressCardExp;
    public UISlider expBar, extraExpBar;
    public UISlider skillExpBar, extraSkillExpBar;
    public UILabel selectRemainLabel;

    /// <summary>
    /// These are the slot buttons in slot order; the index of the clicked button in this list is
    /// the slot number.
    /// </summary>
    public List<GameObject> feedCardBtns;
    public GameObject addFeedCardBtn, autoFeedCardBtn;
    public GameObject startFeedBtn, goldFeedBtn;
    public GameObject backBtn;
    public UILabel feeLabel, expGainLabel;
    #endregion

    #region Buttons Delegate
    public delegate void FeedCardPageDelegate(FeedCardPage page);
    public FeedCardPageDelegate OnIncressCardFN;
    public FeedCardPageDelegate OnFeedCardFN;
    public FeedCardPageDelegate OnAddFeedCardFN;
    public FeedCardPageDelegate OnStartFeedFN;
    public FeedCardPageDelegate OnBackFN;
    public FeedCardPageDelegate OnEnterStoreFN;
    public FeedCardPageDelegate OnEnterGoldStoreFN;
    /// <summary>
    /// Runs after the auto button has filled the slots, so the manager takes FeedCards over.
    /// </summary>
    public Action OnAutoFeedCard;
    #endregion

    /// <summary>
    /// On the non-equipment tab, LevelUp or SkillUp limits auto-picked fodder to cards of that
    /// usage, while Normal takes any usage except RankUp.
    /// </summary>
    public CardSelector.FeedCardType feedCardType = CardSelector.FeedCardType.LevelUp;

    /// <summary>
    /// ShowFeedCardPage pads the slot list up to this many entries; a longer list passed in stays
    /// longer.
    /// </summary>
    private const int MaxFeedCardCount = 6;

    private Card _incressCard;
    private List<Card> _feedCards = new List<Card>();
    /// <summary>
    /// This is -1 until a fodder slot is clicked, and it is -1 again when the clicked object is not
    /// in feedCardBtns.
    /// </summary>
    private int _feedCardIndex = -1;
    /// <summary>
    /// Set only in OnStartFeedClick, and kept through later shows until the other start button is
    /// pressed.
    /// </summary>
    private bool _isGoldFeed = false;

    /// <summary>
    /// This is the state the click handlers forward to; it stays null until ShowFeedCardPage enters
    /// one.
    /// </summary>
    private FeedCardState _currentState;
    private FeedCardState _noIncressCardState;
    private FeedCardState _hasIncressCardState;
    private FeedCardState _hasFeedCardState;
    private FeedCardState _notEnoughMoneyState;
    private FeedCardState _feedCardState;

    public Card IncressCard
    {
        get { return _incressCard; }
    }

    /// <summary>
    /// Always six slots; an empty slot is null.
    /// </summary>
    public List<Card> FeedCards
    {
        get { return _feedCards; }
    }

    /// <summary>
    /// The fodder slot last clicked.
    /// </summary>
    public int FeedCardIndex
    {
        get { return _feedCardIndex; }
    }

    /// <summary>
    /// True when the feed was started with the gold button.
    /// </summary>
    public bool IsGoldFeed
    {
        get { return _isGoldFeed; }
    }

    public FeedCardState FeedCardState
    {
        get { return _feedCardState; }
    }

    public FeedCardState NotEnoughMoneyState
    {
        get { return _notEnoughMoneyState; }
    }

    /// <summary>
    /// The fee with the event bonus, as the manager's selector shows it.
    /// </summary>
    private int FeedFee
    {
        get
        {
            if (_incressCard == null)
            {
                return 0;
            }
            // Convert.ToInt32 rounds to the nearest whole number, with ties going to even: a fee
            // of 1000 with a bonus of 0.85 gives 850, and a fee of 5 with a bonus of 0.5 gives 2.
            int fee = Card.CalculateFeedFee(_incressCard, SelectedFeedCards);
            return Convert.ToInt32(fee * (float)GameApp.Instance.ActivityData.FeedFeeBonus);
        }
    }

    private int FeedExp
    {
        get
        {
            if (_incressCard == null)
            {
                return 0;
            }
            // The exp is scaled the same way with CardExpBonus, and it is read from the slots on
            // every access, so it follows any change to the fodder at once.
            int exp = Card.CalculateFeedExp(_incressCard, SelectedFeedCards);
            return Convert.ToInt32(exp * (float)GameApp.Instance.ActivityData.CardExpBonus);
        }
    }

    private List<Card> SelectedFeedCards
    {
        // Each read builds a new list of the filled slots in slot order; changing that list does
        // not change the slots.
        get { return _feedCards.FindAll((Card c) => c != null); }
    }

    void Awake()
    {
        // The state fields are compared by reference elsewhere, so these instances must stay the
        // same for the life of the page.
        _noIncressCardState = new NoIncressCard(this);
        _hasIncressCardState = new HasIncressCard(this);
        _hasFeedCardState = new HasFeedCard(this);
        _notEnoughMoneyState = new NotEnoughMoney(this);
        _feedCardState = new FeedCard(this);
    }

    /// <summary>
    /// Shows the target and the fodder and enters the state they give: no target, target only,
    /// or target with fodder.
    /// </summary>
    public void ShowFeedCardPage(Card incressCard, List<Card> feedCards)
    {
        // ShowFeedCardPage can run before Unity calls Awake, so the states are built here when
        // they are missing.
        if (_noIncressCardState == null)
        {
            Awake();
        }
        _incressCard = incressCard;
        // The caller's list is copied, so the auto fill and other slot changes never write into
        // it.
        _feedCards = new List<Card>();
        if (feedCards != null)
        {
            _feedCards.AddRange(feedCards);
        }
        while (_feedCards.Count < MaxFeedCardCount)
        {
            _feedCards.Add(null);
        }
        SetupButtons();

        // Example: a target with slots [null, A, null, null, null, null] enters the has-fodder
        // state, while a null target enters the no-target state whatever fodder was passed.
        if (_incressCard == null)
        {
            SetCurrentState(_noIncressCardState);
        }
        else if (SelectedFeedCards.Count == 0)
        {
            SetCurrentState(_hasIncressCardState);
        }
        else
        {
            SetCurrentState(_hasFeedCardState);
        }
    }

    public void SetCurrentState(FeedCardState state)
    {
        // Only the new state's EnterStateWork runs; the state being left gets no exit step.
        _currentState = state;
        _currentState.EnterStateWork();
    }

    #region Actions asked by the states
    /// <summary>
    /// Each of these actions only raises its delegate, and it does nothing when the manager has not
    /// set that delegate.
    /// </summary>
    public void IncressCardSelect()
    {
        if (OnIncressCardFN != null)
        {
            OnIncressCardFN(this);
        }
    }

    public void FeedCardSelect()
    {
        if (OnFeedCardFN != null)
        {
            OnFeedCardFN(this);
        }
    }

    public void StartFeed()
    {
        if (OnStartFeedFN != null)
        {
            OnStartFeedFN(this);
        }
    }

    /// <summary>
    /// Silver feeds are paid in silver, gold feeds in gold; the fee is the same number.
    /// </summary>
    public bool IsPlayerMoneyEnough()
    {
        // FeedFee is computed again here, so the check uses the slots as they are at the moment of
        // the call.
        if (_isGoldFeed)
        {
            return GameApp.Instance.SelfData.GoldCoin >= FeedFee;
        }
        return GameApp.Instance.SelfData.SilverCoin >= FeedFee;
    }

    public void ShowNoFeedCardsBox()
    {
        GameAudioManager.PlaySound("Sound/UI/UI_fail");
        UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5000201), MainUIGeneral.FormatString(5000157), MainUIGeneral.FormatString(5000014), null);
    }

    public void ShowMoneyNotEnoughMsgBox()
    {
        GameAudioManager.PlaySound("Sound/UI/UI_fail");
        // Each box carries the store for the currency in use: the gold box carries
        // EnterBuyGoldPage and the silver box carries EnterBuyMoneyPage.
        if (_isGoldFeed)
        {
            UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5001083), MainUIGeneral.FormatString(5001087),
                MainUIGeneral.FormatString(5000014), EnterBuyGoldPage, MainUIGeneral.FormatString(5006007), null);
        }
        else
        {
            UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5006005), MainUIGeneral.FormatString(5006006),
                MainUIGeneral.FormatString(5000608), EnterBuyMoneyPage, MainUIGeneral.FormatString(5000661), null);
        }
    }
    #endregion

    #region Display
    public void EnableIncressCardBtn(bool enable)
    {
        SetButtonEnabled(incressCardBtn, enable);
    }

    public void EnableFeedCardBtns(bool enable)
    {
        if (feedCardBtns == null)
        {
            return;
        }
        foreach (GameObject btn in feedCardBtns)
        {
            SetButtonEnabled(btn, enable);
        }
    }

    public void EnableAddFeedCardBtns(bool enable)
    {
        SetButtonEnabled(addFeedCardBtn, enable);
        SetButtonEnabled(autoFeedCardBtn, enable);
    }

    public void EnableStartFeedBtns(bool enable)
    {
        SetButtonEnabled(startFeedBtn, enable);
        SetButtonEnabled(goldFeedBtn, enable);
    }

    public void EnableIncressCardProperty(bool enable)
    {
        if (incressCardProperty != null)
        {
            incressCardProperty.SetActive(enable);
        }
    }

    public void EnabelSelectRemaineLabel(bool enable)
    {
        if (selectRemainLabel != null)
        {
            selectRemainLabel.gameObject.SetActive(enable);
        }
    }

    public void EnableWarningMoneyColor(bool enable)
    {
        if (feeLabel != null)
        {
            feeLabel.color = enable ? Color.red : Color.white;
        }
    }

    /// <summary>
    /// The target's button, name, level, exp and bars; an empty button when card is null.
    /// </summary>
    public void UpdateIncressCardData(Card card)
    {
        CardButton cb = incressCardBtn != null ? incressCardBtn.GetComponent<CardButton>() : null;
        // With no target, the button is shown empty and the texts and bars are cleared, so nothing
        // from an earlier target stays on screen.
        if (card == null)
        {
            if (cb != null)
            {
                cb.ShowCardButton();
            }
            SetText(incressCardName, string.Empty);
            SetText(incressCardLV, string.Empty);
            SetText(incressCardExp, string.Empty);
            SetSlider(expBar, 0f);
            SetSlider(skillExpBar, 0f);
            return;
        }
        if (cb != null)
        {
            cb.ShowNonLabelButton(card, string.Empty, false, 0);
        }
        SetText(incressCardName, card.Info.Name);
        SetText(incressCardLV, string.Format("{0}/{1}", card.Level, card.MaxLV));
        SetText(incressCardExp, card.IsMaxLevel ? "MAX" : card.ExpToNextLV.ToString());
        // Fill ratio: 30 exp of 120 required gives 0.25, and a RequiredExp of 0 shows a full bar
        // instead of dividing by zero.
        SetSlider(expBar, card.RequiredExp > 0 ? (float)card.Exp / card.RequiredExp : 1f);
        // The skill bars read skill index 1, the same index that SetupExtraSkillExpBarValue
        // previews.
        int skillRequired = card.GetSkillRequiredExp(1);
        SetSlider(skillExpBar, skillRequired > 0 ? (float)card.GetSkillExp(1) / skillRequired : 1f);
    }

    /// <summary>
    /// The fodder buttons, the fee and the exp the fodder gives.
    /// </summary>
    public void UpdateFeedCardsDate(Card incressCard, List<Card> feedCards)
    {
        // Button i always shows slot i. A button without a CardButton skips its slot, and a short
        // or null list shows the remaining buttons as empty.
        for (int i = 0; feedCardBtns != null && i < feedCardBtns.Count; ++i)
        {
            CardButton cb = feedCardBtns[i] != null ? feedCardBtns[i].GetComponent<CardButton>() : null;
            if (cb == null)
            {
                continue;
            }
            Card card = feedCards != null && i < feedCards.Count ? feedCards[i] : null;
            if (card != null)
            {
                cb.ShowNonLabelButton(card, string.Empty, false, 0);
            }
            else
            {
                cb.ShowCardButton();
            }
        }
        SetText(feeLabel, FeedFee.ToString());
        SetText(expGainLabel, FeedExp.ToString());
        // Both preview bars are reset to empty here; only SetupExtraExpBarValue and
        // SetupExtraSkillExpBarValue fill them.
        SetSlider(extraExpBar, 0f);
        SetSlider(extraSkillExpBar, 0f);
    }

    /// <summary>
    /// The exp bar preview: where the target's exp ends after this feed (full when it levels).
    /// </summary>
    public void SetupExtraExpBarValue()
    {
        if (_incressCard == null)
        {
            return;
        }
        int required = _incressCard.RequiredExp;
        // Example: Exp 30 plus FeedExp 150 over 120 required gives 1.5, which is clamped to a full
        // bar, while 30 plus 30 gives 0.5.
        float value = required > 0 ? (float)(_incressCard.Exp + FeedExp) / required : 1f;
        SetSlider(extraExpBar, Mathf.Clamp01(value));
    }

    public void SetupExtraSkillExpBarValue()
    {
        if (_incressCard == null)
        {
            return;
        }
        // Only entry 1 of the returned list is used, and a list shorter than two entries counts as
        // no gain.
        List<int> skillExp = Card.CalculateFeedSkExp(_incressCard, SelectedFeedCards);
        int gain = skillExp.Count > 1 ? skillExp[1] : 0;
        int required = _incressCard.GetSkillRequiredExp(1);
        float value = required > 0 ? (float)(_incressCard.GetSkillExp(1) + gain) / required : 1f;
        SetSlider(extraSkillExpBar, Mathf.Clamp01(value));
    }
    #endregion

    #region Buttons
    /// <summary>
    /// All buttons are wired again on every show. Both start buttons share one handler, which tells
    /// them apart by the clicked object.
    /// </summary>
    private void SetupButtons()
    {
        AddButton(incressCardBtn, "OnIncressCardClick");
        for (int i = 0; feedCardBtns != null && i < feedCardBtns.Count; ++i)
        {
            AddButton(feedCardBtns[i], "OnFeedCardClick");
        }
        AddButton(addFeedCardBtn, "OnAddFeedCardClick");
        AddButton(autoFeedCardBtn, "OnAutoFeedCardClick");
        AddButton(startFeedBtn, "OnStartFeedClick");
        AddButton(goldFeedBtn, "OnStartFeedClick");
        AddButton(backBtn, "OnBackClick");
    }

    private void AddButton(GameObject button, string functionName)
    {
        if (button == null)
        {
            return;
        }
        CardButton cb = button.GetComponent<CardButton>();
        if (cb != null)
        {
            cb.dontAddCardButtonEvent = true;
        }
        // Sends OnClick to the named private method on this page and adds the agree sound to the
        // button.
        MainUIGeneral.AddUIButtonMessage(button, gameObject, functionName, UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }

    private void OnIncressCardClick(GameObject go)
    {
        if (_currentState != null)
        {
            _currentState.AddIncressCard();
        }
    }

    private void OnFeedCardClick(GameObject go)
    {
        // The slot is recorded before the state acts, so FeedCardIndex already names the clicked
        // slot during AddFeedCard.
        _feedCardIndex = feedCardBtns.IndexOf(go);
        if (_currentState != null)
        {
            _currentState.AddFeedCard();
        }
    }

    private void OnAddFeedCardClick(GameObject go)
    {
        // This click is checked here and not passed to the state: it is ignored without a target,
        // during the feeding state, or when no delegate is set.
        if (_currentState != null && _incressCard != null && _currentState != _feedCardState && OnAddFeedCardFN != null)
        {
            OnAddFeedCardFN(this);
        }
    }

    /// <summary>
    /// Fills the empty slots with the bag's cheapest fodder, the cards the hand picker (AddFeedBtn)
    /// offers un-greyed: of its tab's list (a hero's target: the items of the feedCardType's usage,
    /// the EXP potions; an equipment target: usage RankUp), not the target, not in a group, not
    /// valuable, not worn, of a type the target can eat; lowest rank and level first.
    /// </summary>
    private void OnAutoFeedCardClick(GameObject go)
    {
        if (_incressCard == null || _currentState == _feedCardState)
        {
            return;
        }
        List<Card> candidates = MainUIGeneral.GetCardAlbumList().FindAll((Card card) =>
        {
            // Cards that are already in a slot are skipped, so pressing auto a second time only
            // adds new cards to the empty slots.
            if (card == null || card.ID == _incressCard.ID || _feedCards.Contains(card) || card.Valuable || (card.OwnerID != string.Empty && card.OwnerID != "0"))
            {
                return false;
            }
            if (GameApp.Instance.SelfData.CheckIDInCardGroup(card.ID))
            {
                return false;
            }
            // The picker's tab and list, as FeedCardManager.ShowMSCardPage (NumberTab) and
            // CardSelector.GeneralInitialize build them.
            bool equipmentTab = _incressCard.Info.Type == CardType.Equipment || (_incressCard.Info.Type != CardType.General && CardSelector.LastBagPageID == 0);
            // The tab counts as equipment for an Equipment target, or for a target that is neither
            // General nor Equipment when bag page 0 was the last one shown. General cards are
            // never fodder, and RankUp cards are fodder only on the equipment tab.
            if (card.Info.Type == CardType.General || (card.Info.Usage == UsageType.RankUp) != equipmentTab)
            {
                return false;
            }
            // On the other tab, a LevelUp or SkillUp feedCardType needs the card's usage to match
            // it exactly, and Normal lets any remaining usage through.
            if (!equipmentTab && feedCardType != CardSelector.FeedCardType.Normal && card.Info.Usage != (feedCardType == CardSelector.FeedCardType.LevelUp ? UsageType.LevelUp : UsageType.SkillUp))
            {
                return false;
            }
            // An m_FedType of 0 feeds any target; any other value n feeds only a target whose Type
            // converts to n - 1.
            return card.Info.m_FedType == 0 || (card.Info.m_FedType - 1) == (int)_incressCard.Info.Type;
        });
        // Sorts by rank, then by level: (rank 1, level 5), (1, 3) and (2, 1) come out as (1, 3),
        // (1, 5), (2, 1).
        candidates.Sort((Card a, Card b) => a.Info.Rank != b.Info.Rank ? a.Info.Rank - b.Info.Rank : a.Level - b.Level);
        int next = 0;
        // Fills the empty slots in slot order and keeps the filled ones: slots [A, null, B, null,
        // null, null] with two candidates fill slots 1 and 3.
        for (int i = 0; i < _feedCards.Count && next < candidates.Count; ++i)
        {
            if (_feedCards[i] == null)
            {
                _feedCards[i] = candidates[next++];
            }
        }
        if (OnAutoFeedCard != null)
        {
            OnAutoFeedCard();
        }
        // The delegate above runs before this state change. Any fodder gives the has-fodder state
        // and no fodder gives the target-only state, and no money check is made here.
        SetCurrentState(SelectedFeedCards.Count > 0 ? _hasFeedCardState : _hasIncressCardState);
    }

    private void OnStartFeedClick(GameObject go)
    {
        if (_currentState == null || _currentState == _feedCardState)
        {
            return;
        }
        bool gold = go == goldFeedBtn;
        if (gold != _isGoldFeed)
        {
            _isGoldFeed = gold;
            // The money check depends on the currency, so the state is entered again first.
            if (_incressCard != null && SelectedFeedCards.Count > 0)
            {
                SetCurrentState(IsPlayerMoneyEnough() ? _hasFeedCardState : _notEnoughMoneyState);
            }
        }
        // StartFeedCard runs on whichever state is now current, which is the state just entered
        // when the currency changed with a target and fodder present.
        _currentState.StartFeedCard();
    }

    private void OnBackClick(GameObject go)
    {
        if (_currentState != _feedCardState && OnBackFN != null)
        {
            OnBackFN(this);
        }
    }

    private void EnterBuyMoneyPage()
    {
        if (OnEnterStoreFN != null)
        {
            OnEnterStoreFN(this);
        }
    }

    private void EnterBuyGoldPage()
    {
        if (OnEnterGoldStoreFN != null)
        {
            OnEnterGoldStoreFN(this);
        }
    }
    #endregion

    #region Helpers
    private UIPanel PagePanel
    {
        get
        {
            // Message boxes are placed on the nearest UIPanel found from this object upward.
            UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
            return panel;
        }
    }

    private static void SetButtonEnabled(GameObject button, bool enable)
    {
        if (button == null)
        {
            return;
        }
        // Turning off the collider and the UIButtonMessage stops clicks from reaching the
        // handlers; the look of the button is not changed. Null buttons are skipped here, as are
        // missing labels and sliders in the helpers below.
        Collider collider = button.GetComponent<Collider>();
        if (collider != null)
        {
            collider.enabled = enable;
        }
        UIButtonMessage msg = button.GetComponent<UIButtonMessage>();
        if (msg != null)
        {
            msg.enabled = enable;
        }
    }

    private static void SetText(UILabel label, string text)
    {
        if (label != null)
        {
            label.text = text;
        }
    }

    private static void SetSlider(UISlider slider, float value)
    {
        if (slider != null)
        {
            slider.sliderValue = value;
        }
    }
    #endregion
}
