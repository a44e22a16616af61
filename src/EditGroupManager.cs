/*
 * Drives the card-selection page used to edit one card group. Start picks either the current group
 * or, when CardButton.ShowBlood is set, the expedition group at expeditionIdx, blanks cards that
 * are no longer usable there, and opens a CardSelector with callbacks back into this component.
 * While the player picks, GetCardEnableList disables cards over the general, equipment or
 * leading-cost limits, and OnCardSelect shows the running cost. OnCardSelectOK checks the choice,
 * writes the ids into CardGroupsID through ChangeGroupMember, and leaves the page, which ends in
 * LeaveEditGroupFinish and the OnEditGroupLeaveFinish callback.
 */
using Game;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class EditGroupManager : MonoBehaviour

{

    public delegate void CallBackDelegate();
    private List<Card> cardSelect;
    private GameObject _currentMSCardPage;
    private CardSelector _MSCardSelector;
    public GameObject thisCardObj;
    private string msPageTitleStr = CommonData.Instance.TranslatedString(5000141);
    private int _currentGroup;
    public int typeChange;
    public int GroupTab;
    /// <summary>
    /// Index of the group in CardGroup and CardGroupsID that is edited instead of CurrentGroup
    /// while CardButton.ShowBlood is set.
    /// </summary>
    private int expeditionIdx = 6;
    public CallBackDelegate OnEditGroupLeaveFinish;
    public CallBackDelegate OnBackToTopPage;
    /// <summary>
    /// Total slots in a group: MaxGeneral general slots (0..2) followed by MaxEquipment equipment
    /// slots (3..6), so 3 + 4 = 7.
    /// </summary>
    public int MaxSelect
    {
        get { return 7; }
    }

    public List<Card> CardList { get { return MainUIGeneral.GetCardAlbumList(); } }

    public List<List<string>> CardGroupsID { get { return GameApp.Instance.SelfData.CardGroupList; } }

    public List<List<Card>> CardGroup { get { return MainUIGeneral.GetGroupCardList(); } }

    public int CurrentGroup
    {
        get { return _currentGroup; }
        set { _currentGroup = value; }
    }
    public int MainGeneralIndex
    {
        get { return 0; }
    }
    public int MaxGeneral
    {
        get { return 3; }
    }
    public int MaxEquipment
    {
        get { return 4; }
    }



    ////////////////////////////////////////////////////////////////////////////////////////////////
    // 获取所有的组id
    public List<int> InsertGroup
    {
        // Yields every group index from 0 to CardGroupsID.Count - 1, for example [0, 1, 2] for
        // three groups, or an empty list when there are none.
        get
        {
            List<int> resultInsertGroup = new List<int>();
            for (int i = 0; i < CardGroupsID.Count; i++)
            {
                resultInsertGroup.Add(i);
            }
            return resultInsertGroup;
        }
    }
    ////////////////////////////////////////////////////////////////////////////////////////////////

    //返回带有觉醒卡的列表
    public List<Card> GetSurpassSelectorList()
    {
        List<Card> cardShow = new List<Card>();
        List<Card> actualCard = new List<Card>();
        //把卡牌相册的卡放进actualCard
        actualCard.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);
        //检查已拥有的觉醒卡，将拥有的放进cardShow,没有拥有的判断碎片，有的加进来，没有的不显示
        ReadOnlyCollection<int> SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;
        for (int i = 0; i < SurpassCardList.Count; i++)
        {
            // Matches an owned card whose InfoID rounded down to a multiple of ten equals the
            // listed id, so InfoID 1234 becomes 1230 and matches id 1230.
            Card cardTemp = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(item => { return SurpassCardList[i]==item.InfoID/10*10; });
            // If no owned card matches, a default card is built from the entry's fragment id; it
            // is shown only if that call returns non-null.
            cardTemp = cardTemp ?? MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[i]).FragmentID,false);
            if (cardTemp != null)
            {
                cardShow.Add(cardTemp);
            }
        }
        return cardShow;
    }
    void Awake()
    {
    }

    void Start()
    {
        List<Card> cards = new List<Card>();
        // In expedition mode, slots 0..2 are dropped when their expedition state is 0 or less, and
        // slots 3..6 when their state has reached the durability for the card's quality; cards
        // with no expedition entry are kept.
        if (CardButton.ShowBlood)
        {
            cards = CardGroup[expeditionIdx];
            for (int i = 0; i < 3; i++)
            {
                if (cards[i] != null && PvpRankBattle.ExpeditionStates().ContainsKey(cards[i].ID) && PvpRankBattle.ExpeditionStates()[cards[i].ID].State <= 0)
                {
                    cards[i] = null;
                }
            }
            for (int i = 3; i < 7; i++)
            {
                if (cards[i] != null && PvpRankBattle.ExpeditionStates().ContainsKey(cards[i].ID) && PvpRankBattle.ExpeditionStates()[cards[i].ID].State >= CommonData.Instance.GameSettings.EquipDurable(cards[i].Info.Quality))
                {
                    cards[i] = null;
                }
            }
        }
        else
        {
            cards = CardGroup[CurrentGroup];
        }
        
        // The selector works on this copy, and GetCardEnableList reads the same field to compute
        // the remaining leading value.
        cardSelect = new List<Card>();
        for (int i = 0; i < cards.Count; i++)
        {
            cardSelect.Add(cards[i]);
        }
        ShowMSCardPage(cardSelect, GetSurpassSelectorList(), InsertGroup);
    }

    void ShowMSCardPage(List<Card> cardSelect, List<Card> cardShow, List<int> groupInsert)
    {
        // Builds the selector only once; LeaveEditGroupFinish clears _MSCardSelector so a later
        // call can build it again.
        if (_MSCardSelector == null)
        {
            List<Card> cardInUsed = new List<Card>();
            // Every non-null card in every group counts as in use, except the card whose ID equals
            // Main.Instance.SelectEditCardID.
            foreach (int groupid in groupInsert)
            {
                for (int i = 0; i < CardGroup[groupid].Count; i++)
                {
                    if (CardGroup[groupid][i] != null && CardGroup[groupid][i].ID != Main.Instance.SelectEditCardID)
                    {
                        cardInUsed.Add(CardGroup[groupid][i]);
                    }
                }
            }

            CardSelector.MultiProperties mSelectorProperties = new CardSelector.MultiProperties();
            if (CardButton.ShowBlood)
            {
                mSelectorProperties.titleStr = CommonData.Instance.TranslatedString(5070009);
            }
            else
            {
                mSelectorProperties.titleStr = msPageTitleStr;
            }
            mSelectorProperties.OnBackFN = OnMSCardPageBack;
            mSelectorProperties.cardsOnSelect = cardSelect;
            mSelectorProperties.cardsInUsing = cardInUsed;
            mSelectorProperties.OnCardSelect = OnCardSelect;
            mSelectorProperties.OnCardSelectOK = OnCardSelectOK;
            mSelectorProperties.GetEnableListFN = GetCardEnableList;
            mSelectorProperties.cardListShow = cardShow;
            mSelectorProperties.GroupTab = Main.Instance.GroupTab;
            // Main.Instance.GroupTab is passed to the selector and then reset to 0, so a stored
            // tab applies to one opening only.
            Main.Instance.GroupTab = 0;
            //界面重用时主页和选牌界面关系错误问题
            if (CurrentGroup != Pvp.cardGroupId)
            {
                _MSCardSelector = CardSelector.Show(gameObject, Vector3.zero, mSelectorProperties, false, true, false, false, false);
            }
            else
            {
                _MSCardSelector = CardSelector.Show(gameObject, Vector3.zero, mSelectorProperties, false, true, true, false, false);
            }
        }
    }

    void ShowNoMainGereralChoose()
    {
        UIMessageBoxInfo info = new UIMessageBoxInfo();
        info.title = string.Empty;
        info.infomation = CommonData.Instance.TranslatedString(5000163);
        info.okString = CommonData.Instance.TranslatedString(5000014);
        info.infoPivot = UIWidget.Pivot.Center;
        // Shown when the confirmed selection is empty or holds no general card.
        UIMessageBox.Show(info, GetComponent<UIPanel>(), new Action[1]);
    }

    void ShowEditGroupTip(List<Card> cards)
    {
        // Confirmation used only in expedition mode when the selection has blank slots; the
        // confirm action commits the group and leaves the page, and the cancel action does
        // nothing, so the page stays open.
        UIMessageBox.Show(GetComponent<UIPanel>(),CommonData.Instance.TranslatedString(5070013), CommonData.Instance.TranslatedString(5070014), CommonData.Instance.TranslatedString(5000660), () => {
            _MSCardSelector.OnEditExpeditionCardPageLeave();
            ChangeGroupMember(CardButton.ShowBlood?expeditionIdx:CurrentGroup, cards);
            if (!Main.Instance.GroupChangeIDs.Contains(CurrentGroup))
            {
                Main.Instance.GroupChangeIDs.Add(CurrentGroup);
            }
            LeaveMSPage();
        }, CommonData.Instance.TranslatedString(5000661), () => {
        });
    }

    void LeaveMSPage()
    {
        // With a selector open, its leave routine is given LeaveEditGroupFinish as the callback;
        // otherwise the finish step runs right away with no page animation.
        if (_MSCardSelector != null)
        {
            _MSCardSelector.LeaveFunction(LeaveEditGroupFinish);
        }
        else
        {
            LeaveEditGroupFinish(null);
        }
        
    }

    //获取允许放置的卡片列表
    Dictionary<string, CardEnable> GetCardEnableList(List<Card> cardsSelect, Dictionary<string, CardEnable> enableCardList)
    {
        // Only cards to disable are added; a card missing from the result has no entry set here.
        Dictionary<string, CardEnable> enableCardLists = new Dictionary<string, CardEnable>();

        //布阵界面，若主将的数量已经达到MaxGeneral则只能剩余的卡牌选择副将
        int generalCount = 0;
        int equipCount = 0;
        if (cardsSelect != null)
        {
            //首先获取已装备的卡牌
            for (int i = 0; i < cardsSelect.Count; i++)
            {
                if (cardsSelect[i] != null)
                {
                    if (cardsSelect[i].Info.Type == CardType.General)
                    {
                        generalCount++;
                    }
                    if (cardsSelect[i].Info.Type == CardType.Equipment)
                    {
                        equipCount++;
                    }
                }
            }
        }
        // Remaining leading value is the player's MaxLeadingValue minus the cost of each non-null
        // card in the cardSelect field, for example 50 - (12 + 8) = 30.
        int currentLeading = GameApp.Instance.SelfData.MaxLeadingValue;
        //首先获取已装备的卡牌
        if (cardsSelect != null)
        {
            for (int i = 0; i < cardSelect.Count; i++)
            {
                if (cardSelect[i] != null)
                {
                    currentLeading -= cardSelect[i].Info.Cost;
                }
            }
        }
        
        // Cards already selected are never disabled; otherwise a general is disabled once 3
        // generals are chosen, equipment once 4 are chosen, and any card whose cost is above the
        // remaining leading value, such as cost 31 against 30.
        List<Card> disableCards = CardList.FindAll((Card card) =>
        {
            if (cardSelect.Contains(card)) return false;
            if (card.Info.Type == CardType.General && generalCount >= MaxGeneral) return true;
            if (card.Info.Type == CardType.Equipment && equipCount >= MaxEquipment) return true;
            if (card.Info.Cost > currentLeading) return true;
            return false;
        });
        foreach (Card card in disableCards)
        {
            enableCardLists[card.ID] = CardEnable.Disable;
        }
        return enableCardLists;
    }

    List<string> ChangeGroupMember(int groupIndex, List<Card> cardSelect)
    {
        List<string> group = new List<string>();
        // Works on a copy of the stored id list and writes it back at the end; the list needs at
        // least MaxSelect entries or the slot writes below throw.
        group.AddRange(CardGroupsID[groupIndex]);
        bool hasGeneral = true;
        bool hasEquipment = true;
        for (int i = 0; i < cardSelect.Count; i++)
        {
            if (cardSelect[i] != null)
            {
                if (cardSelect[i].Info.Type == CardType.General)
                {
                    hasGeneral = true;
                }
                if (cardSelect[i].Info.Type == CardType.Equipment)
                {
                    hasEquipment = true;
                }
            }
        }
        // Both flags start as true, so slots 0..2 and 3..6 are all reset to empty before the
        // selection is written in.
        if (hasGeneral)
        {
            for (int i = 0; i < MaxGeneral; i++)
            {
                group[i] = string.Empty;
            }
        }
        if (hasEquipment)
        {
            for (int i = MaxGeneral; i < MaxSelect; i++)
            {
                group[i] = string.Empty;
            }
        }
        // General ids fill from slot 0 and equipment ids from slot MaxGeneral; a null entry
        // advances the pointer for its own range, so [general a, null, general b, equipment c]
        // gives slot 0 = a, slot 2 = b, slot 3 = c.
        int cindex = 0;
        int eindex = MaxGeneral;
        for (int i = 0; i < cardSelect.Count; i++)
        {
            if (cardSelect[i] != null)
            {
                if (cardSelect[i].Info.Type == CardType.General)
                {
                    group[cindex] = cardSelect[i].ID;
                    cindex++;
                }
                if (cardSelect[i].Info.Type == CardType.Equipment)
                {
                    group[eindex] = cardSelect[i].ID;
                    eindex++;
                }
            }
            else
            {
                if (i < MaxGeneral)
                {
                    cindex++;
                }
                else
                {
                    eindex++;
                }
            }
        }
        CardGroupsID[groupIndex] = group;
        return CardGroupsID[groupIndex];
    }

    void SendChangeGroupMemberMsg(int groupIndex, List<string> groupIDs)
    {
        // Sends the group index and its id list through the message handler's FormCardGroup call.
        GameApp.Instance.MsgHandler.FormCardGroup(groupIndex, groupIDs);
    }

    void OnMSCardPageBack(CardSelector cs)
    {
        LeaveMSPage();
    }


    void OnCardSelect(List<Card> cards, UILabel leftLabel, UILabel rightLabel)
    {
        // Shows the summed cost of the non-null selected cards against MaxLeadingValue, for
        // example "20/50"; rightLabel is not changed.
        string leftStr = MainUIGeneral.FormatString(5000217);
        int max = GameApp.Instance.SelfData.MaxLeadingValue;
        int now = 0;
        foreach (Card c in cards)
        {
            if (c != null)
            {
                now += c.Info.Cost;
            }
        }
        string leftCost = now.ToString() + "/" + max.ToString();
        leftLabel.text = string.Format(leftStr, leftCost);

    }

    void OnCardSelectOK(List<Card> cards, CardSelector cs)
    {
        // Rules checked in order: the selection must be non-empty and must contain at least one
        // general card, or the no-general message is shown and nothing is saved.
        if (cards.Count <= 0)
        {
            ShowNoMainGereralChoose();
            return;
		}

		bool oneAttackTeam = false;
		bool noBlank = true;
		for (int i = 0; i < cards.Count; ++i)
		{
			if (null != cards[i])
			{
				if (CardType.General == cards[i].Info.Type)
				{
					oneAttackTeam = true;
					// The loop stops at the first general, so blanks after it are found only by
					// the second scan below.
					break;
				}
			}
			else
			{
				noBlank = false;
			}
		}
		if (false == oneAttackTeam)
		{
			ShowNoMainGereralChoose();
			return;
		}

		for (int i = 0; i < cards.Count; ++i)
        {
            if ((null == cards[i]))
            {
                noBlank = false;
            }
        }
        // Blank slots need confirmation only in expedition mode; in normal mode a selection with
        // blanks is saved at once.
        if (!noBlank && CardButton.ShowBlood)
        {
            ShowEditGroupTip(cards);
        }
        else
        {
            ChangeGroupMember(CardButton.ShowBlood?expeditionIdx:CurrentGroup, cards);
            // CurrentGroup is added to GroupChangeIDs once; the Contains check avoids duplicates.
            if (!Main.Instance.GroupChangeIDs.Contains(CurrentGroup))
            {
                Main.Instance.GroupChangeIDs.Add(CurrentGroup);
            }
            LeaveMSPage();
        }
    }

    void OnDisableCardSelect(GameObject item)
    {
    }

    void LeaveEditGroupFinish(UIPageAnimation uiPageAnim)
    {
        // CancelDestroy is called on the selector before the reference is cleared, and
        // OnEditGroupLeaveFinish runs last, only if a handler is set.
        if (_MSCardSelector != null)
        {
            _MSCardSelector.CancelDestroy();
        }
        _MSCardSelector = null;
        if (OnEditGroupLeaveFinish != null)
        {
            OnEditGroupLeaveFinish();
        }
    }

    void OnCardInfoPageBack(UIPageAnimation uiPageAnim)
    {
    }

    void OnDestroy()
    {
        // Passes this component to MRelease.ClearAllObjectPoint when the object is destroyed.
        MRelease.ClearAllObjectPoint(this);
    }

    public void OnAndroidBackClick()
    {
    }
}
