/*
 * Runs the card-group editing screens: Start builds the group menu for the globally current group,
 * and the menu's click callbacks record which group, slot and screen the player is editing.
 * Opening the selection page lists the current group's cards, and each card's enabled state comes
 * from GetCardEnableList. Picking a card opens its sample info page. Confirming writes the card ID
 * into the recorded slot, or an empty ID on removal, and sends the new ID list through MsgHandler.
 * The selector then leaves, and the menu is rebuilt with the saved screen type. The private fields
 * hold this selection state between callbacks, so a slot click must come before selection or
 * removal.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class CardMenuManager : MonoBehaviour
{

    #region 私有变量
    GameObject _currentMenu;

    GameObject _currentSSCardPage;

    GameObject _currentCardSampleInfo;

    GameObject _currentCardInfoPage;

    CardSelector _groupSelector;

    /// <summary>
    /// Group being edited, copied from the menu on each slot click and used when writing and
    /// resending the group.
    /// </summary>
    int _groupIndex;

    Card _cardSelectInList;

    CardMenu.InfoScreenType _screenType;

    /// <summary>
    /// Slot being edited inside the group; it decides the selector title and which member's cost is
    /// left out of the budget.
    /// </summary>
    int _groupMemberIndex;

    /// <summary>
    /// Whether the selector shows a remove button; it is false only for the main member slot.
    /// </summary>
    bool hasRemoveBtn;

    bool isGeneralCard = true;

    /// <summary>
    /// Both titles are translated when the field initializers run, which is when the component is
    /// constructed.
    /// </summary>
    string ssPageGeneratTitleStr = CommonData.Instance.TranslatedString(5000151);
    string ssPageEquiTitleStr = CommonData.Instance.TranslatedString(5000154);

    #endregion

    #region 成员变量

    public GameObject cardMenuPref;

    public GameObject ssCardPagePref;

    public GameObject cardSampleInfoPref;

    public GameObject cardInfoPagePref;

    public delegate void MenuBtnDelegate();

    public List<MenuBtnDelegate> MenuBtnFunction; 

    #endregion

    #region 便利字段

    private List<List<string>> GroupIDList
    {
        get { return GameApp.Instance.SelfData.CardGroupList; }
    }

    private List<Card> CardList
    {
        get { return MainUIGeneral.GetCardAlbumList(); }
    }

    private int MaxLeadingValue
    {
        get { return GameApp.Instance.SelfData.MaxLeadingValue; }
    }

    private List<List<Card>> GroupCards
    {
        get { return MainUIGeneral.GetGroupCardList(); }
    }

    public GameObject CurrentMenu
    {
        get { return _currentMenu; }
    }

    public int CurrentGroupGlobal
    {
        get { return GameApp.Instance.SelfData.CurrentGroupID; }
        set { GameApp.Instance.SelfData.CurrentGroupID = value; }
    }

    public int CurrentGroup
    {
        get { return CurrentGroupGlobal; }
    }

    public List<int> InsertGroup 
    {
        // A new single-entry list on each read, so the selection page only ever gathers cards from
        // the current group.
        get { return new List<int>() { CurrentGroup }; }
    }

    public int MaxGenealCard
    {
        get { return 3; }
    }

    #endregion

    void Start()
    {
        ShowCardMenu(CurrentGroupGlobal);
    }

    #region 页面显示

    void ShowCardMenu(int group)
    {
        // The menu is only built while no menu object is held, so repeated calls do not stack
        // duplicate menus.
        if(_currentMenu == null)
        {
            GameObject cardMenuObj = NGUITools.AddChild(this.gameObject, cardMenuPref);
            CardMenu cm = cardMenuObj.GetComponent<CardMenu>();
            cm.btnClickCallBack = MenuBtnFunction;
            cm.OnMainGroupMemberClick = OnMainGroupMemberSelect;
            cm.OnNonMainGroupMemberClick = OnNonmainGroupMemberSelect;
            cm.OnEquipmentClickFunction = OnEquipmentSelect;
            cm.OnShowSelectCardPage = OnShowSSCardPage;
            cm.OnResetBtnFunction = OnResetBtnClick;
            cm.OnGroupChange = OnGroupChange;
            cm.ShowCardMenuPage(group);

            _currentMenu = cardMenuObj;
        }
    }

    /// <summary>
    /// Same as the overload above, but it reopens the menu on the screen type saved when the slot
    /// was clicked.
    /// </summary>
    void ShowCardMenu(int group, CardMenu.InfoScreenType type)
    {
        if (_currentMenu == null)
        {
            GameObject cardMenuObj = NGUITools.AddChild(this.gameObject, cardMenuPref);
            CardMenu cm = cardMenuObj.GetComponent<CardMenu>();
            cm.btnClickCallBack = MenuBtnFunction;
            cm.OnMainGroupMemberClick = OnMainGroupMemberSelect;
            cm.OnNonMainGroupMemberClick = OnNonmainGroupMemberSelect;
            cm.OnEquipmentClickFunction = OnEquipmentSelect;
            cm.OnShowSelectCardPage = OnShowSSCardPage;
            cm.OnResetBtnFunction = OnResetBtnClick;
            cm.OnGroupChange = OnGroupChange;
            cm.ShowCardMenuPage(group, type);

            _currentMenu = cardMenuObj;
        }
    }

    void ShowCardSampleInfoPage(Card card)
    {
        if(_currentCardSampleInfo == null)
        {
            GameObject cardSampleInfoPage = NGUITools.AddChild(this.gameObject, cardSampleInfoPref);
            cardSampleInfoPage.transform.localPosition = new Vector3(0, 0, -3);
            CardSampleInfoPage csip = cardSampleInfoPage.GetComponent<CardSampleInfoPage>();
            csip.OnOKFunction = OnChangeGroupCardConfirm;
            csip.OnCancelFunction = OnCardSelectCancel;
            csip.ShowCardSamplePage(card, string.Empty);

            _currentCardSampleInfo = cardSampleInfoPage;
        }
    }

    void ShowSSCardPage(bool hasRemoveBtn, List<int> insertGroup)
    {
        // Only one selector is kept at a time; a second open request while one exists does
        // nothing.
        if(_groupSelector == null)
        {
            List<Card> allCards = new List<Card>();

            foreach (var i in insertGroup)
            {

                // Null entries are empty slots and are skipped, so cardsInUsing holds only real
                // cards.
                for (int j = 0; j < GroupCards[i].Count; j++)
                {
                    if (GroupCards[i][j] != null)
                    {
                        allCards.Add(GroupCards[i][j]);
                    }
                }
            }

            CardSelector.SingleProperties p = new CardSelector.SingleProperties();
            // Slots below MaxGenealCard (3) get the general title, and later slots get the
            // equipment title; for example, slot 2 gives the general title and slot 3 the
            // equipment title.
            p.titleStr = _groupMemberIndex < MaxGenealCard ? ssPageGeneratTitleStr : ssPageEquiTitleStr;
            p.cardsInUsing = allCards;
            p.OnBackFN = LeaveSSCardPage;
            p.hasRemove = hasRemoveBtn;
            p.OnCardRemove = OnRemoveGroupCard;
            p.OnCardSelect = OnCardSelect;
            p.GetEnableListFN = GetCardEnableList;

            _groupSelector = CardSelector.Show(this.gameObject, Vector3.zero, p, false, false);
        }
    }

    #endregion

    #region 本地方法

    #region 逻辑处理

    /// <summary>
    /// Builds a map from card ID to its enabled state, and the first entry added for an ID wins.
    /// IDs already in the current group are disabled. Album cards whose type differs from the
    /// selected type are disabled next. Each remaining card is then Normal if its cost fits the
    /// spare leading value, and Disabled if it does not.
    /// </summary>
    Dictionary<string, CardEnable> GetCardEnableList(List<Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList)
    {
        Dictionary<string, CardEnable> newCardList = new Dictionary<string, CardEnable>();

        for (int i = 0; i < GroupIDList[CurrentGroup].Count; i++)
        {
            if (GroupIDList[CurrentGroup][i] != string.Empty)
            {
                newCardList.Add(GroupIDList[CurrentGroup][i], CardEnable.Disable);
            }
        }

        // General slots select type 0 and equipment slots type 1, and cards of the other type are
        // disabled below.
        CardType selectType = isGeneralCard ? 0 : (CardType)1;

        List<Card> album = CardList;

        CardEnable cardType = CardEnable.Disable;

        for (int i = 0; i < album.Count; i++)
        {
            if (album[i].Info.Type != selectType && !newCardList.ContainsKey(album[i].ID))
            {
                newCardList.Add(album[i].ID, cardType);
            }

        }

        int currentMaxLeading = MaxLeadingValue;

        int maxConsume = 0;
        List<Card> groupCards = GroupCards[CurrentGroup];

        for (int i = 0; i < groupCards.Count; i++)
        {
            if (groupCards[i] != null)
            {
                // The slot being replaced is left out, so its current card's cost is freed for the
                // new choice.
                if (i != _groupMemberIndex)
                {
                    maxConsume += groupCards[i].Info.Cost;
                }
            }

        }

        // Example: with MaxLeadingValue 20 and the other members costing 6 and 5, the spare value
        // is 9; a cost-9 card is Normal and a cost-10 card is Disabled.
        int canUseLeadingValue = currentMaxLeading - maxConsume;

        for (int i = 0; i < album.Count; i++)
        {
			if (album[i].Info.Cost > canUseLeadingValue)
			{
				cardType = CardEnable.Disable;
			}
			else 
			{
				cardType = CardEnable.Normal;
			}

            // Cards disabled by group membership or type keep that state even when their cost
            // fits.
            if (!newCardList.ContainsKey(album[i].ID))
            {
                newCardList.Add(album[i].ID, cardType);
            }

        }

        return newCardList;
    }

    #endregion

    #region 菜单事件

    void OnMainGroupMemberSelect(CardMenu cardMenu)
    {
        _groupIndex = cardMenu.CurrentGroup;
        _groupMemberIndex = cardMenu.GroupMemberIndex;
        hasRemoveBtn = false;
        isGeneralCard = true;
        _screenType = cardMenu.CurrentScreen;
    }

    void OnNonmainGroupMemberSelect(CardMenu cardMenu)
    {
        _groupIndex = cardMenu.CurrentGroup;
        _groupMemberIndex = cardMenu.GroupMemberIndex;
        hasRemoveBtn = true;
        isGeneralCard = true;
        _screenType = cardMenu.CurrentScreen;
    }

    void OnEquipmentSelect(CardMenu cardMenu)
    {
        _groupIndex = cardMenu.CurrentGroup;
        hasRemoveBtn = true;
        isGeneralCard = false;
        _screenType = cardMenu.CurrentScreen;
        _groupMemberIndex = cardMenu.GroupMemberIndex;
    }

    void OnEquipmentSelect(int groupIndex, Card cardSelect, CardMenu.InfoScreenType type)
    {
        _groupIndex = groupIndex;
        hasRemoveBtn = true;
        isGeneralCard = false;
        _screenType = type;
        // This overload has no menu to read a slot from, so it targets slot MaxGenealCard (3), the
        // first slot after the general ones.
        _groupMemberIndex = MaxGenealCard;
    }

    void OnShowSSCardPage(UIPageAnimation uiPageAnim)
    {
        ShowSSCardPage(hasRemoveBtn, InsertGroup);
    }

    /// <summary>
    /// Without a selector there is no leave animation to wait for, so the menu is rebuilt at once.
    /// </summary>
    void LeaveSSCardPage(CardSelector selector)
    {
        if(selector != null)
        {
            selector.LeaveFunction(OnSelectCardPageBack);
        }
        else
        {
            OnSelectCardPageBack(null);
        }
    }

    #endregion

    #region 选牌页事件

    void OnSelectCardPageBack(UIPageAnimation uiPageAnim)
    {
        ShowCardMenu(_groupIndex, _screenType);
    }

    void OnCardSelect(Card cardBtnOnSelect, UILabel bottomLeft, UILabel bottomRight)
    {
        if(cardBtnOnSelect == null)
        {
            return;
        }

        _cardSelectInList = cardBtnOnSelect;

        ShowCardSampleInfoPage(_cardSelectInList);
    }

    void OnRemoveGroupCard(CardSelector selector)
    {
        // Clearing the selection makes the slot write below store an empty ID, which removes the
        // card.
        _cardSelectInList = null;
        // 卸下卡牌逻辑
        List<string> groupedIDs = ChangeGroupMember(isGeneralCard);
        SendChangeGroupMemberMsg(_groupIndex, groupedIDs);
        LeaveSSCardPage(selector);
    }

    #endregion

    #region 卡牌详细页事件

    void OnChangeGroupCardConfirm(UIPageAnimation uiPageAnim)
    {
        // 换卡逻辑
        List<string> groupedIDs = ChangeGroupMember(isGeneralCard);
        SendChangeGroupMemberMsg(_groupIndex, groupedIDs);

        // Leaving the selector is animated first, and OnSSCardPageLeave rebuilds the menu once it
        // finishes.
        if (_groupSelector != null)
        {
            _groupSelector.LeaveFunction(OnSSCardPageLeave);
        }
        else
        {
            ShowCardMenu(_groupIndex);
        }
        
    }

    void OnCardSelectCancel(UIPageAnimation uiPageAnim)
    {
        _cardSelectInList = null;
    }

    void OnCardInfoPageBack(UIPageAnimation uiPageAnim)
    {
    }

    #endregion

    #region 编成菜单点击事件

    void OnSSCardPageLeave(UIPageAnimation uiPageAnim)
    {
        ShowCardMenu(_groupIndex, _screenType);
    }

    void OnResetBtnClick(CardMenu cardMenu)
    {
        ResetGroup(cardMenu.CurrentGroup);
        cardMenu.UpdateTeamGroupInfo(cardMenu.CurrentGroup);
        cardMenu.ShowGroupEquipment();
    }

    void OnGroupChange(CardMenu cardMenu)
    {
        CurrentGroupGlobal = cardMenu.CurrentGroup;
    }

    #endregion

    #region  改变编成逻辑

    /// <summary>
    /// Finds the slot by the old card's ID, or the first empty slot when groupCard is null, and
    /// puts the new ID or an empty ID there. If no slot matches, the copied list is sent unchanged.
    /// </summary>
    void SendChangeGroupMemberMsg(int groupIndex, Card groupCard, Card changeCard)
    {
        List<string> groupedIDs = new List<string>();
        groupedIDs.AddRange(GroupIDList[groupIndex]);

        int indexCardInGroup = groupCard != null ? groupedIDs.IndexOf(groupCard.ID) : groupedIDs.IndexOf(string.Empty);

        if (indexCardInGroup != -1)
        {
            groupedIDs[indexCardInGroup] = changeCard != null ? changeCard.ID : string.Empty;
        }

        GameApp.Instance.MsgHandler.FormCardGroup(groupIndex, groupedIDs);
    }

    void SendChangeGroupMemberMsg(int groupIndex, int memberIndex, Card changeCard)
    {
        List<string> groupedIDs = new List<string>();
        groupedIDs.AddRange(GroupIDList[groupIndex]);

        int indexCardInGroup = memberIndex;

        if (indexCardInGroup != -1)
        {
            groupedIDs[indexCardInGroup] = changeCard != null ? changeCard.ID : string.Empty;
        }

        GameApp.Instance.MsgHandler.FormCardGroup(groupIndex, groupedIDs);
    }

    void SendChangeGroupMemberMsg(int groupIndex, List<string> groupIDs)
    {
        GameApp.Instance.MsgHandler.FormCardGroup(groupIndex, groupIDs);
    }

    List<string> ChangeGroupMember(bool isGeneral)
    {
        List<string> groupedIDs = ChangeGeneralGroupMember(_groupIndex, _groupMemberIndex, _cardSelectInList);
        return groupedIDs;
    }

    /// <summary>
    /// Copies the first seven IDs (the stored list needs at least seven), sets the slot, and stores
    /// the copy as the group's list. The stored list is then returned, so with memberIndex -1 the
    /// original list comes back untouched.
    /// </summary>
    List<string> ChangeGeneralGroupMember(int groupIndex, int memberIndex, Card changeCard)
    {
        List<string> groupedIDs = new List<string>();
        groupedIDs.AddRange(GroupIDList[groupIndex].GetRange(0, 7));

        int indexCardInGroup = memberIndex;

        if (indexCardInGroup != -1)
        {
            groupedIDs[indexCardInGroup] = changeCard != null ? changeCard.ID : string.Empty;
            GroupIDList[groupIndex] = groupedIDs;
        }               
        
        return GroupIDList[groupIndex];
    }

    /// <summary>
    /// Empties every slot except index 0, which keeps the first member. The server message is sent
    /// before the list is stored back.
    /// </summary>
    void ResetGroup(int groupIndex)
    {
        List<string> groupIDs = GroupIDList[groupIndex];

        for (int i = 1; i < groupIDs.Count; i++)
        {
            groupIDs[i] = string.Empty;
        }

        GameApp.Instance.MsgHandler.FormCardGroup(groupIndex, groupIDs);

        GroupIDList[groupIndex] = groupIDs;
    }

    #endregion

    #endregion

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
