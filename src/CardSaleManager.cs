/*
 * Runs a card-selling screen. On Start it registers the sell-card reply handler and scans the
 * album. If any non-valuable card has usage 900006, it skips manual picking and opens an auto-sale
 * confirm page with per-type counts. Otherwise it shows a multi-select CardSelector. The manual
 * path goes from the selector, through an optional high-star warning box, to a confirm page, then
 * a SellCard message. The reply clears the selection, refreshes user info and returns to the
 * selector. Each page switch runs its next step as a leave callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Game;
using System;
public class CardSaleManager : MonoBehaviour {

    /// <summary>
    /// Index order matters: entries 0 to 3 pair with CardSale_W, _G, _B and _P, with AutoCardTotle
    /// positions, and with the default cards built in AutoShowCardSaleConfirm.
    /// </summary>
    private int[] SaleCardID = new int[] { 880140, 880141, 880142, 880143 };

    private List<Card> cardSelect = null;
    private List<Card> AutoCardSelect = null;
    /// <summary>
    /// Holds the four counters in W, G, B, P order; it is filled in Start only when auto-sale is
    /// triggered.
    /// </summary>
    private List<int> AutoCardTotle = null;
	private bool IsAutoSale = false;
    private int CardSale_W = 0;
    private int CardSale_G = 0;
    private int CardSale_B = 0;
    private int CardSale_P = 0;
    /// <summary>
    /// Caps the selection in GetCardEnableList and is the denominator of the count label, for
    /// example "3/10".
    /// </summary>
    private int MaxSelect { get { return 10; } }
    /// <summary>
    /// Any selected card with Star of 3 or more triggers the warning box before confirmation.
    /// </summary>
    private int HightRank { get { return 3; } }

    private List<Card> CardList { get { return MainUIGeneral.GetCardAlbumList(); } }
    private List<List<string>> CardGroupList { get { return GameApp.Instance.SelfData.CardGroupList; } }
    public List<List<Card>> CardGroup { get { return MainUIGeneral.GetGroupCardList(); } }

    /// <summary>
    /// Index 0 prefixes the price total and index 1 prefixes the count label in OnCardSelect. Both
    /// are fetched when the component is constructed, so CommonData must already be usable then.
    /// </summary>
    private readonly string[] msPageBottomLabel = new string[] { CommonData.Instance.TranslatedString(5000232),CommonData.Instance.TranslatedString(5000233)};

    private readonly string msPageTitleStr = CommonData.Instance.TranslatedString(5040036);
    private GameObject _currentSaleCardConfirm = null;
    private GameObject _currentUIMsgBox = null;

    private CardSelector _cardSelector = null;

    public GameObject saleCardConfirmPref;
	public GameObject AutosaleCardConfirmPref;
    public GameObject uiMsgBoxPref;

    //OnPageLeave
    public UIPageDelegate OnCardSalePageLeave;
    public delegate void UIPageDelegate();

    private UILoadingBox uiLoadingBox;

    /// <summary>
    /// Builds a new list of every group index on each access, so every group's cards are passed as
    /// in use. For example, 3 groups give [0, 1, 2].
    /// </summary>
    private List<int> GroupInsert
    {
        get
        {
            List<int> list = new List<int>();
            for (int i = 0; i < CardGroupList.Count; i++)
            {
                list.Add(i);
            }
            return list;
        }
    }
    

    void Start()
    {
        // Assigning with = replaces whatever OnSellCard handler was set before.
        GameApp.Instance.MsgHandler.Listener.OnSellCard = new MsgListener.Callback(OnSaleCardOK);
        
        cardSelect = new List<Card>();
        AutoCardSelect = new List<Card>();
        AutoCardTotle = new List<int>();
        foreach (Card card in CardList)
        {
            // A matching card whose InfoID is not in SaleCardID is still added to AutoCardSelect
            // and sold, but it adds to no counter.
            if (!card.Valuable && card.Info.Usage == 900006)
            {
				IsAutoSale = true;
                AutoCardSelect.Add(card);
                if (card.InfoID == SaleCardID[0])
                {
                    CardSale_W++;
                }
                else if (card.InfoID == SaleCardID[1])
                {
                    CardSale_G++;
                }
                else if (card.InfoID == SaleCardID[2])
                {
                    CardSale_B++;
                }
                else if (card.InfoID == SaleCardID[3])
                {
                    CardSale_P++;
                }
            }
        }
		if(IsAutoSale)
		{
			AutoCardTotle.Add(CardSale_W);
			AutoCardTotle.Add(CardSale_G);
			AutoCardTotle.Add(CardSale_B);
			AutoCardTotle.Add(CardSale_P);
            // _cardSelector is still null at this point, so LeaveMSPage calls
            // OnAutoEnterConfirmPage at once with a null animation.
            LeaveMSPage(new UIPageEventHandler(OnAutoEnterConfirmPage));
		}
		else
			ShowMSCardPage(cardSelect, GroupInsert);
    }

    private void ShowMSCardPage(List<Card> cardSelect, List<int> groupInsert)
    {
        // If a selector already exists the call does nothing, so a later return to this page keeps
        // the existing selector.
        if (_cardSelector == null)
        {
            List<Card> list = new List<Card>();
            foreach (var i in groupInsert)
            {
                for (int j = 0; j < CardGroup[i].Count; j++)
                {
                    // Null slots in a group are skipped, so only real cards are marked as in use.
                    if (CardGroup[i][j] != null)
                    {
                        list.Add(CardGroup[i][j]);
                    }
                }
            }
            CardSelector.MultiProperties properties = new CardSelector.MultiProperties();
            properties.titleStr = msPageTitleStr;
            properties.OnBackFN = new CardSelector.CardSelectorEvent(OnMSCardPageBack);
            properties.cardsOnSelect = cardSelect;
            properties.cardsInUsing = list;
            properties.OnCardSelect = new CardSelector.MultiCardSelect(OnCardSelect);
            properties.OnCardSelectOK = new CardSelector.CardSelectOK(OnCardSelectOK);
            properties.GetEnableListFN = new CardSelector.CardEnableEvent(GetCardEnableList);
            properties.isLongPress = true;

            _cardSelector = CardSelector.Show(this.gameObject, Vector3.zero, properties, false, false, false, false, false);
        }
    }

    private void ShowHRWarningMsgBox()
    {
        if (_currentUIMsgBox == null)
        {
            UIMessageBoxInfo uiMsgInfo = new UIMessageBoxInfo();
            uiMsgInfo.title = CommonData.Instance.TranslatedString(5000031);
            string text = CommonData.Instance.TranslatedString(5000235);
            uiMsgInfo.infomation = text;
            uiMsgInfo.chechInfo = string.Empty;
            uiMsgInfo.warningInfo = string.Empty;
            uiMsgInfo.okString = CommonData.Instance.TranslatedString(5000014);
            uiMsgInfo.cancelBtnstring = CommonData.Instance.TranslatedString(5000023);

            GameObject uiMsgBoxObj = NGUITools.AddChild(gameObject, uiMsgBoxPref);
            uiMsgBoxObj.transform.localPosition = new Vector3(0, -20, -80);
            UIMessageBox uiMsgBox = uiMsgBoxObj.GetComponent<UIMessageBox>();
            uiMsgBox.ShowDoubleBtnMesageBox(uiMsgInfo, OnUIMsgBoxOK, OnUIMsgBoxCancel, null);
            _currentUIMsgBox = uiMsgBoxObj;
        }
    }

    private void ShowCardSaleConfirm(List<Card> cards)
    {
        if (_currentSaleCardConfirm == null)
        {
            GameObject saleCardConfirm = NGUITools.AddChild(gameObject, saleCardConfirmPref);
            saleCardConfirm.transform.localPosition = new Vector3(0, 0, -3);
            SaleCardConfirm saleComp = saleCardConfirm.GetComponent<SaleCardConfirm>();
            saleComp.OnConfirmFunction = OnConfirmOK;
            saleComp.OnCancelFunction = OnConfirmCancel;
            saleComp.OnBackFunction = OnConfirmCancel;
            saleComp.ShowSaleCardConfirm(cardSelect);

            _currentSaleCardConfirm = saleCardConfirm;
        }
    }
    /// <summary>
    /// Builds one default card per SaleCardID so the confirm page can pair each of them, by index,
    /// with its count in totle.
    /// </summary>
    private void AutoShowCardSaleConfirm(List<Card> cards,List<int> totle)
    {
        List<Card> CardSale = new List<Card>();
        for (int i = 0; i < SaleCardID.Length; i++)
        {
            CardSale.Add(MainUIGeneral.GenerateDefaultCard(SaleCardID[i], false));
        }
        if (_currentSaleCardConfirm == null)
        {
            GameObject saleCardConfirm = NGUITools.AddChild(gameObject, AutosaleCardConfirmPref);

            saleCardConfirm.transform.localPosition = new Vector3(0, 0, -3);
            AutoSaleCardConfirm saleComp = saleCardConfirm.GetComponent<AutoSaleCardConfirm>();
            saleComp.OnConfirmFunction = OnAutoConfirmOK;
            saleComp.OnCancelFunction = OnConfirmCancel;
            saleComp.OnBackFunction = OnConfirmCancel;
            saleComp.ShowSaleCardConfirm(CardSale, cards, totle);

            _currentSaleCardConfirm = saleCardConfirm;
        }
    }

    /// <summary>
    /// Runs fn after the selector's leave transition. With no selector, fn is called immediately
    /// with null, so every callback passed here must tolerate a null animation.
    /// </summary>
    private void LeaveMSPage(UIPageEventHandler fn)
    {
        if (_cardSelector != null)
        {
            _cardSelector.LeaveFunction(fn);
        }
        else
        {
            if (fn != null)
            {
                fn(null);
            }
        }
    }

    private void LeaveCardConfirmPage(UIPageEventHandler fn)
    {
        if (_currentSaleCardConfirm != null)
        {
            (_currentSaleCardConfirm.GetComponent<UIPageControl>()).LeaveFunction(fn);
        }
        else
        {
            if (fn != null)
            {
                fn(null);
            }
        }
    }

    /// <summary>
    /// Returns only Disable entries; a card left out of the result keeps its default state. A card
    /// is disabled when it is in any group's ID list, or is Valuable, or the selection is full and
    /// the card is not in it. For example, with 10 chosen, every unchosen card is disabled, while
    /// chosen ones stay toggleable.
    /// </summary>
    private Dictionary<string, CardEnable> GetCardEnableList(List<Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList)
    {
        Dictionary<string, CardEnable> temp = new Dictionary<string, CardEnable>();
        List<Card> cardsDisable = CardList.FindAll(card =>
        {
            if ((cardOnSelect.Count >= MaxSelect) && (cardOnSelect.Contains(card) == false))
            {
                return true;
            }
            for (int i = 0; i < CardGroupList.Count; i++)
            {
                if (CardGroupList[i].Contains(card.ID))
                {
                    return true;
                }
            }
            if (card.Valuable)
            {
                return true;
            }
            return false;
        });

        foreach (var card in cardsDisable)
        {
            temp[card.ID] = CardEnable.Disable;
        }
        return temp;
    }

    private void ShowCurrentMSPage(UIPageAnimation uiPageAnim)
    {
        ShowMSCardPage(cardSelect, GroupInsert);
    }

    /// <summary>
    /// Sends the cards' IDs in list order; the reply arrives in OnSaleCardOK through the handler
    /// set in Start.
    /// </summary>
    private void SaleCardMsgSend(List<Card> cards)
    {
        List<string> cardIDS = new List<string>();
        for (int i = 0; i < cards.Count; i++)
        {
            cardIDS.Add(cards[i].ID);
        }
        GameApp.Instance.MsgHandler.SellCard(cardIDS);
    }

    private void UpdateUserInfo()
    {
        Main.Instance.RefreshUserInfo();
    }

    private void OnMSCardPageBack(CardSelector cardSelector)
    {
        LeaveMSPage(new UIPageEventHandler(OnLeaveCardSalePage));
    }

    /// <summary>
    /// Sums SalePrice, scales it by the activity bonus and truncates through the int cast. For
    /// example, prices 100 and 55 with bonus 1.5 give 232.5, shown as 232, and the right label
    /// reads "2/10".
    /// </summary>
    private void OnCardSelect(List<Card> cards, UILabel bottomLeft, UILabel bottomRight)
    {
        int sum = 0;
        foreach (Card card in cards)
        {
            sum += card.SalePrice;
        }
        sum = (int)(sum * GameApp.Instance.ActivityData.CardPriceBonus);
        StringBuilder sb = new StringBuilder();
        sb.Append(cards.Count.ToString());
        sb.Append("/");
        sb.Append(MaxSelect.ToString());
       
        if (bottomLeft != null)
        {
            bottomLeft.text = msPageBottomLabel[0] + sum.ToString();
        }
        if (bottomRight != null)
        {
            bottomRight.text = msPageBottomLabel[1] + sb.ToString();
        }
    }

    /// <summary>
    /// Adopts the selector's list as the current selection. An empty list does nothing, and the
    /// first card at or above HightRank diverts to the warning box.
    /// </summary>
    private void OnCardSelectOK(List<Card> cards, CardSelector cardSelector)
    {
        cardSelect = cards;
        if (cardSelect.Count > 0)
        {
            bool showMsg = false;
            for (int i = 0; i < cardSelect.Count; i++)
            {
                if (cardSelect[i].Star >= HightRank)
                {
                    showMsg = true;
                    break;
                }
            }
            if (showMsg)
            {
                ShowHRWarningMsgBox();
            }
            else
            {
                LeaveMSPage(new UIPageEventHandler(OnEnterConfirmPage));
            }
        }
    }

    /// <summary>
    /// Calls CancelDestroy on the selector before notifying the owner. This callback is only
    /// reached from the selector's back action, so _cardSelector is set.
    /// </summary>
    private void OnLeaveCardSalePage(UIPageAnimation uiPageAnim)
    {
        _cardSelector.CancelDestroy();
        if (OnCardSalePageLeave != null)
        {
            OnCardSalePageLeave();
        }
    }

    /// <summary>
    /// Runs after the selector has left, so the confirm page opens in its place.
    /// </summary>
    private void OnEnterConfirmPage(UIPageAnimation uiPageAnim)
    {
        ShowCardSaleConfirm(cardSelect);
    }
    private void OnAutoEnterConfirmPage(UIPageAnimation uiPageAnim)
    {
        AutoShowCardSaleConfirm(AutoCardSelect,AutoCardTotle);
    }

    private void OnEnterMSCardPage()
    {
        ShowMSCardPage(cardSelect, GroupInsert);
    }
    
    /// <summary>
    /// Disables the confirm buttons before sending so a second tap cannot send the same sale again
    /// while the reply is pending.
    /// </summary>
    private void OnConfirmOK()
    {
        if (_currentSaleCardConfirm != null && _currentSaleCardConfirm.GetComponent<SaleCardConfirm>() != null)
        {
            _currentSaleCardConfirm.GetComponent<SaleCardConfirm>().EnableAllBtnState(false);
        }
        SaleCardMsgSend(cardSelect);
    }
    /// <summary>
    /// Sells every collected auto-sale card, including any that were not counted by type.
    /// </summary>
    private void OnAutoConfirmOK()
    {
        if (_currentSaleCardConfirm != null && _currentSaleCardConfirm.GetComponent<SaleCardConfirm>() != null)
        {
            _currentSaleCardConfirm.GetComponent<SaleCardConfirm>().EnableAllBtnState(false);
        }
        SaleCardMsgSend(AutoCardSelect);
    }

    /// <summary>
    /// Closes only the box; the selection stays intact and the selector stays open.
    /// </summary>
    private void OnUIMsgBoxCancel()
    {
        if (_currentUIMsgBox != null && _currentUIMsgBox.GetComponent<UIMessageBox>() != null)
        {
            _currentUIMsgBox.GetComponent<UIMessageBox>().LeaveFunction(null);
        }
    }

    /// <summary>
    /// Returns to the selector after the confirm page leaves; the earlier selection is kept.
    /// </summary>
    private void OnConfirmCancel()
    {
        LeaveCardConfirmPage(new UIPageEventHandler(ShowCurrentMSPage));
    }

    /// <summary>
    /// Closes the box, then continues as if no high-star card had been selected.
    /// </summary>
    private void OnUIMsgBoxOK()
    {
        if (_currentUIMsgBox != null && _currentUIMsgBox.GetComponent<UIMessageBox>() != null)
        {
            _currentUIMsgBox.GetComponent<UIMessageBox>().LeaveFunction(null);
        }
        LeaveMSPage(new UIPageEventHandler(OnEnterConfirmPage));
    }

    /// <summary>
    /// Clears the selection before the selector is shown again. After an auto sale _cardSelector is
    /// still null, so ShowCurrentMSPage builds a new selector.
    /// </summary>
    private void OnSaleCardOK(WebMsg msg)
    {
        cardSelect.Clear();
        UpdateUserInfo();
        LeaveCardConfirmPage(new UIPageEventHandler(ShowCurrentMSPage));
    }

    private void OnDisableCardSelect(GameObject item)
    {

    }

    private void OnCardInfoPageBack(UIPageAnimation uiPageAnim)
    {

    }

    /// <summary>
    /// Called by Unity when the component is destroyed; it passes this component to
    /// MRelease.ClearAllObjectPoint.
    /// </summary>
    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    public void OnAndroidBackClick()
    {

    }
}
