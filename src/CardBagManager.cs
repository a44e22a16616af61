/*
 * Opens a card selector that lists the cards from every card group, then sends the chosen card to
 * the card detail page. Start finds the UICardBag instance, takes its page manager and shows the
 * selector, and the null check on _cardSelector keeps a second one from opening. Lock toggles
 * collect in two index-aligned lists, which go out in one LockCard request before the feed or
 * rank-up page opens. The lock reply handler then leaves the selector and pushes the target page.
 * Leaving the selector by its back action calls CancelDestroy on it and then runs
 * OnPageLeaveFunction.
 */
using Game;
using System.Collections.Generic;
using UnityEngine;

public class CardBagManager : MonoBehaviour
{
    public delegate void CallBackDelegate();
    /// <summary>
    /// Optional hook that OnPageLeave runs after the selector leaves. If it is null, nothing extra
    /// happens.
    /// </summary>
    public CallBackDelegate OnPageLeaveFunction = null;
    
    /// <summary>
    /// Set by OnCardSelect and read by the info, feed and rank-up flows. It is cleared after the
    /// info page displays it, after rank-up, and on cancel.
    /// </summary>
    private Card m_selectedCard;

    private GameObject _CurrentSCSelect = null;
    private GameObject _currentCardSampleInfo;
    private GameObject _CurrentCardInfoPage = null;

    private UICardBag uiCardBag;
    private UIPageManager manager;

    private CardSelector _cardSelector = null;

    private GameObject panel;
    private CardSampleInfoPage cardSampleInfoPage = null;
    private GameObject InfoPage;

    public GameObject scSelectPref;

    private List<int> _insertGroup = null;

    private List<int> leastRankUpCard = null;
    private List<int> NeedCardList = null;

    private List<int> leastRankUpTearCard = null;
    private List<int> NeedCardTearList = null;

    //上锁控件的数据信息
    public List<string> m_CardIDList = new List<string>();
    /// <summary>
    /// Entry i here is the Valuable state of the card whose ID is at index i in m_CardIDList, so
    /// both lists must always change together.
    /// </summary>
    public List<bool> m_CardValueList = new List<bool>();

    private List<int> NoUsingCardList = new List<int>();

    List<List<Card>> CardGroup
    {
        // Fetched again on every access, so each read sees the current groups.
        get { return MainUIGeneral.GetGroupCardList(); }
    }

    private int MaxGroupCount
    {
        get { return Common.MaxCardGroupNum; }
    }

    private List<int> InsertGroup
    {
        get
        {
            // Filled only once with the indices 0 to MaxGroupCount-1. For example, a
            // MaxCardGroupNum of 3 gives [0, 1, 2], and later changes to that value are not picked
            // up.
            if (_insertGroup == null)
            {
                _insertGroup = new List<int>();
                for (int i = 0; i < MaxGroupCount; i++)
                {
                    _insertGroup.Add(i);
                }
            }
            return _insertGroup;
        }
    }

    void Start()
    {
        // Needs an active object with this exact name that carries UICardBag. The page manager is
        // read from it before the selector opens.
        uiCardBag = GameObject.Find("UICardBag(Clone)").GetComponent<UICardBag>();
        manager = uiCardBag.mainPageManager;
        StartCardBag();
    }

    public void ShowSCSelectPage()
    {
        if (_cardSelector == null)
        {
            List<Card> cardsInGroup = new List<Card>();
            foreach (int gindex in InsertGroup)
            {
                // Group slots can hold null for empty positions, so only real cards reach
                // cardsInUsing.
                for (int i = 0; i < CardGroup[gindex].Count; i++)
                {
                    if (CardGroup[gindex][i] != null)
                    {
                        cardsInGroup.Add(CardGroup[gindex][i]);
                    }
                }
            }


            CardSelector.SingleProperties scp = new CardSelector.SingleProperties();
            scp.titleStr = string.Empty;
            scp.cardsInUsing = cardsInGroup;
            scp.OnBackFN = LeaveSSPage;

            scp.hasRemove = false;

            scp.OnCardSelect = OnCardSelect;
            scp.GetEnableListFN = GetCardEnableList;

            _cardSelector = CardSelector.Show(gameObject, Vector3.zero, scp, false, true);
            _cardSelector.manager = manager;
        }
    }

    void LeaveSSPage(CardSelector cardSelector)
    {
		// With a selector, its leave step runs first and then calls OnPageLeave. Without one,
		// OnPageLeave runs at once with a null animation.
		if (cardSelector != null)
		{
			cardSelector.LeaveFunction(OnPageLeave);
		}
		else
		{
			OnPageLeave(null);
		}
    }

    private void StartCardBag()
    {
            ShowSCSelectPage();
    }

    private Dictionary<string, CardEnable> GetCardEnableList(List<Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList)
    {
        // Returns a new, empty dictionary whatever cards or existing enable list are passed in.
        Dictionary<string, CardEnable> required = new Dictionary<string, CardEnable>();
        return required;
    }

    private void OnCardSelect(Card card, UILabel bottomLeft, UILabel bottomRight)
    {
        m_selectedCard = card;
        // A null selection still clears m_selectedCard but opens no page.
        if (card != null)
        {
            ShowCardSampleInfoPage(card);
        }
    }

    /// <summary>
    /// 用于筛选进化材料的卡片（普通技能卡中可以进化成的最低稀有度的技能卡）
    /// </summary>
    private void CheckRankUpCard()
    {
        leastRankUpCard = new List<int>();
        leastRankUpTearCard = new List<int>();
        foreach (Card card in MainUIGeneral.GetCardAlbumList())
        {
            if (card.Info.Usage == UsageType.BookForRank|| card.Info.Usage == UsageType.RankUpCost)//技能卡或特殊卡
			{
                if(CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(card.InfoID))//如果是卡片碎片
                {
                    List<int> A_List = CommonData.Instance.ExtraMaterialTable.Data[card.InfoID].m_NeedCardList;
                    // m_NeedCardList is read as (ID, count) pairs. For [101, 2, 0, 5], 101 is
                    // added twice and the pair with ID 0 is skipped. A trailing odd element is
                    // ignored because of Count / 2.
                    for (int i = 0; i < A_List.Count / 2; i++)
                    {
                        if (A_List[i * 2] != 0)
                        {
                            for (int j = 0; j < A_List[i * 2 + 1]; j++)
                            {
                                leastRankUpTearCard.Add(A_List[i * 2]);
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

    private void ShowCardSampleInfoPage(Card card)
    {
        OnCardInfoBtnClick();
    }

    private void OnCardInfoBtnClick()
    {
        // The order matters: the step message is sent first, the info page is shown while the
        // selector still exists, and then the selector is destroyed.
        CourseManager.Instance.NextStepForSendMessage();
        ShowCardInfoPage();
        Destroy(_cardSelector.gameObject);
    }

    /// 显示卡片详细属性
    private void ShowCardInfoPage()
    {
        UICardInfoPage page = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
        // This must run before m_selectedCard is cleared below, because the page reads the card
        // here.
        page.DisplayCardInfo(m_selectedCard, true, true, null);

        //界面切换
        if (InfoPage == null)
        {
            // Created only once, placed as a sibling of this object at the origin, and given its
            // own UIPanel.
            InfoPage = NGUITools.AddChild(gameObject);
            InfoPage.name = "ShowCardInfoPage";
            InfoPage.transform.parent = gameObject.transform.parent;

            InfoPage.transform.localPosition = new Vector3(0f, 0f, 0f);
            InfoPage.AddComponent<UIPanel>();
        }

        m_selectedCard = null;
    }

    private void OnCardConfirm(UIPageAnimation uiPageAnim)
    {
        if (m_selectedCard != null)
        {
            // Toggling a card not yet listed adds its ID and new value. Toggling it again removes
            // both, so a double toggle sends nothing. The index is looked up before the ID is
            // removed, because after removal it can no longer be found.
            m_selectedCard.Valuable = (!m_selectedCard.Valuable);
            //关联Id与当前点击卡片Id
            //如果关联的Id之前已经存在则将关联集合移除
            if (m_CardIDList.Contains(m_selectedCard.ID))
            {
                m_CardValueList.RemoveAt(m_CardIDList.IndexOf(m_selectedCard.ID));
                m_CardIDList.Remove(m_selectedCard.ID);
            }
            else//关联Id
            {
                m_CardIDList.Add(m_selectedCard.ID);
                m_CardValueList.Add(m_selectedCard.Valuable);
            }

            _cardSelector.RefreashCardButtonsState();
        }
    }

    private void OnCardFeed(UIPageAnimation uiPageAnim)
    {
        // Searches the parent's children, so this can return this component or a sibling instance.
        CardBagManager cardBagManager = gameObject.transform.parent.GetComponentInChildren<CardBagManager>();
        // The listener is set before the request so the reply goes to the feed handler.
        GameApp.Instance.MsgHandler.Listener.OnLockCard = OnLockCardFeed;
        if (cardBagManager != null && cardBagManager.m_CardIDList.Count > 0 && cardBagManager.m_CardValueList.Count > 0)
        {
            GameApp.Instance.MsgHandler.LockCard(cardBagManager.m_CardIDList, cardBagManager.m_CardValueList);
            // Cleared right after sending, so the same toggles are not sent twice.
            cardBagManager.m_CardIDList.Clear();
            cardBagManager.m_CardValueList.Clear();
        }
        else
        {
            // With no pending lock changes, no request is made and the selector leaves directly.
            _cardSelector.LeaveFunction(OnCardSelectorLeaveToFeed);
        }
    }

    private void OnLockCardFeed(WebMsg msg)
    {
        // The page only advances on a reply with no error while the selector still exists.
        if (msg.ErrorCode == ErrorCode.None && _cardSelector != null)
        {
            _cardSelector.LeaveFunction(OnCardSelectorLeaveToFeed);
        }

    }
    /// 创建强化技能卡配置界面
    private void OnCardSelectorLeaveToFeed(UIPageAnimation page)
    {
        manager.PushPage("UIFeedCardPage");

        //界面的切换
        panel = uiCardBag.cardBag;
        FeedCardManager temp = panel.transform.GetComponentInChildren<FeedCardManager>();
        // If no FeedCardManager sits under the card bag, the page is pushed but no card is handed
        // over.
        if (temp != null)
        {
            temp.SurpassToFeedCard(m_selectedCard);
        }
    }

    private void OnCardRank(UIPageAnimation uiPageAnim)
    {
        CardBagManager cardBagManager = gameObject.transform.parent.GetComponentInChildren<CardBagManager>();
        GameApp.Instance.MsgHandler.Listener.OnLockCard = OnLockCardRank;
        if (cardBagManager != null && cardBagManager.m_CardIDList.Count > 0 && cardBagManager.m_CardValueList.Count > 0)
        {
            GameApp.Instance.MsgHandler.LockCard(cardBagManager.m_CardIDList, cardBagManager.m_CardValueList);
            cardBagManager.m_CardIDList.Clear();
            cardBagManager.m_CardValueList.Clear();
        }
        else
        {
            _cardSelector.LeaveFunction(OnCardSelectorLeaveToRank);
        }
    }

    private void OnLockCardRank(WebMsg msg)
    {
        _cardSelector.LeaveFunction(OnCardSelectorLeaveToRank);

    }
    /// 创建技能卡进化界面
    private void OnCardSelectorLeaveToRank(UIPageAnimation page)
    {
        manager.PushPage("UICardRankUp");

        //界面切换
        panel = NGUITools.FindInParents<UIRoot>(gameObject).gameObject;
        // Searches under the NGUI root for the rank-up manager created by the pushed page. The
        // selected card is cleared after the handoff.
        CardRankUpManager temp = panel.transform.GetComponentInChildren<CardRankUpManager>();
        temp.SurpassToRankUp(m_selectedCard);
        m_selectedCard = null;
    }

    private void OnCardSelectCancel(UIPageAnimation uiPageAnim)
    {
        m_selectedCard = null;
    }

    private void OnCardInfoPageBack(UIPageAnimation uiPageAnim)
    {
    }

    /// <summary>
    /// 退出界面
    /// </summary>
    /// <param name="uiPageAnim"></param>
    void OnPageLeave(UIPageAnimation uiPageAnim)
    {
        _cardSelector.CancelDestroy();
        if (OnPageLeaveFunction != null)
        {
            OnPageLeaveFunction();
        }
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    public void OnAndroidBackClick()
    {
        
    }
}
