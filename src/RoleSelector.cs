/*
 * Builds a horizontally scrolling strip of the player's summonable characters for a page panel,
 * and lets the player re-sort the strip and drag a card out of it. Add instantiates the prefab and
 * calls one Init overload. Init runs CardListInit to split cards into call-ready, level-matching,
 * general and fragment groups, SetCardListData joins them into ShowList, and ShowMartial rebuilds
 * the button objects, with InputData filling each one. Sort buttons go through OnBtnClicked to
 * SortRole, which reorders only GeneralList and rebuilds. ShowList and martialList share indices,
 * and RoleSelectorBtn reports each press and drop back through OnCardPress and
 * OnCardBtnDragFinish.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class RoleSelector : MonoBehaviour
{
    public GameObject SortBtn;
    public GameObject LevelSortBtn;
    public GameObject StarSortBtn;
    public GameObject ClassSortBtn;
    public GameObject ForceSortBtn;
    public GameObject TypeSortBtn;
    public GameObject RuleContent;
    public UILabel SortLabel;
    public GameObject MartialScrollPanel;
    public GameObject GroupCardButton;

    /// <summary>
    /// Maps each card InfoID to its position in the list from GetSurpassSelectorList.
    /// HaveGeneralSort, TypeGeneralSort and Fragmant use it as the last tie-break, so otherwise
    /// equal cards follow album order.
    /// </summary>
    public Dictionary<int, int> CardSortFragment;

    private List<Game.Card> CharacterSetList;
    private List<Game.Card> FragmentList;
    private List<Game.Card> GeneralList;
    private List<Game.Card> CallList;
    private List<Game.Card> ShowList;
    

    private List<GameObject> martialList;
    /// <summary>
    /// Holds the card from the most recent OnCardPress. OnCardBtnDragFinish reports this card, so a
    /// press must come before the drop for the right card to be sent.
    /// </summary>
    private Game.Card DragCardData;

    private GameObject UIPagePanel;

    /// <summary>
    /// Tracks whether RuleContent is slid out. Each button click tweens the panel and flips this
    /// flag.
    /// </summary>
    private bool isExpansion;

    /// <summary>
    /// Holds one caption per SortType value, in enum order, so SortRole can index it with the cast
    /// enum. Num has no entry.
    /// </summary>
    private int[] sortLabelID = new int[] {
        5000178, //LEVEL
        5000961, //STAR
        5000960, //CLASS
        5000958, //FORCE
        5000962  //TYPE
    };

    private enum SortType
    {
        Level,
        Star,
        Class,
        Force,
        Type,
        Num
    }
    /// <summary>
    /// Stays Level, the first enum value, until a sort button is clicked.
    /// </summary>
    private SortType sortType;
    // For EventBattle Only 
    public System.Action<int> InputDataCallBack;

    /// <summary>
    /// ShowList and martialList share indices: entry i of CardDataList is the card drawn on entry i
    /// of CardBtnList. ShowList is cleared and refilled in place, so a held reference stays
    /// current.
    /// </summary>
    public List<Game.Card> CardDataList
    {
        get {
            return ShowList;
        }
    }

    /// <summary>
    /// martialList is replaced by a new list on each rebuild, so a CardBtnList reference taken
    /// earlier goes stale after a re-sort.
    /// </summary>
    public List<GameObject> CardBtnList
    {
        get {
            return martialList;
        }
    }

    /// <summary>
    /// Instantiates the RoleSelector prefab under parent. InitType 0 builds the full grouped list
    /// and 1 the general-only list with callback; any other value returns the component without
    /// calling Init, so its card lists are never built.
    /// </summary>
    public static RoleSelector Add(GameObject parent, GameObject uiPagePanel, int InitType = 0, Action<int> callback = null)
    {
        //載入
        GameObject RSprefab = Resources.Load("UILocal/Prefabs/RoleSelector") as GameObject;
        RoleSelector roleSelector = NGUITools.AddChild(parent, RSprefab).GetComponent<RoleSelector>();

        if (InitType == 0)
        {
            roleSelector.Init(uiPagePanel);
        }
        else if (InitType == 1)
        {
            roleSelector.Init(uiPagePanel, callback);
        }
        return roleSelector;
    }

    /// <summary>
    /// CallList and FragmentList are sorted after CardListInit fills them and before
    /// SetCardListData copies them into ShowList. SetBtn runs on every Init; SetupBtn clears old
    /// click handlers so they don't stack.
    /// </summary>
    public void Init(GameObject uiPagePanel)
    {
        _InitType = 0;

        //UI設定
        SetupScrollPanel();
        UIPagePanel = uiPagePanel;
        //List初始化
        CardListInit();
        //卡片表資料處理完
        //順便做一次排序
        CallList.Sort(delegate (Game.Card x, Game.Card y)
        {
            return PriceWithCall(x, y);
        });
        FragmentList.Sort(delegate (Game.Card x, Game.Card y)
        {
            return Fragmant(x, y);
        });

        //顯示卡片
        SetCardListData();
        SetBtn();
    }

    /// <summary>
    /// Skips the CallList and FragmentList sorts, because in this mode SetCardListData shows only
    /// GeneralList. The callback is stored before the rebuild so InputData can report each filled
    /// card index to it.
    /// </summary>
    public void Init(GameObject uiPagePanel, Action<int> callback)
    {
        _InitType = 1;
        //UI設定
        SetupScrollPanel();
        UIPagePanel = uiPagePanel;
        InputDataCallBack = callback;
        //List初始化
        CardListInit();
        //顯示卡片
        SetCardListData();
        SetBtn();
    }

    public void SetBtn()
    {
        //按鈕設定
        SetupBtn(SortBtn, "SortBtn", 5000957);
        SetupBtn(LevelSortBtn, "LevelSortBtn", 5000178);
        SetupBtn(StarSortBtn, "StarSortBtn", 5000961);
        SetupBtn(ClassSortBtn, "ClassSortBtn", 5000960);
        SetupBtn(ForceSortBtn, "ForceSortBtn", 5000958);
        SetupBtn(TypeSortBtn, "TypeSortBtn", 5000962);
    }

    /// <summary>
    /// Shared handler for the six buttons registered in SetupBtn; UIButton.current tells which one
    /// fired. SortBtn only opens or closes the rule panel. Each of the other five sets sortType and
    /// re-sorts, and also toggles the panel.
    /// </summary>
    private void OnBtnClicked()
    {
        GameObject go = UIButton.current.gameObject;

        if (go == LevelSortBtn)
        {
            sortType = SortType.Level;
        }
        else if (go == StarSortBtn)
        {
            sortType = SortType.Star;
        }
        else if (go == ClassSortBtn)
        {
            sortType = SortType.Class;
        }
        else if (go == ForceSortBtn)
        {
            sortType = SortType.Force;
        }
        else if (go == TypeSortBtn)
        {
            sortType = SortType.Type;
        }

        if (go != SortBtn)
        {
            //卡片列表排序
            SortRole();
        }

        // Slides RuleContent over 0.2 seconds, keeping x and z: to y 0 when it is closed, or to y
        // -300 when it is open. isExpansion is then flipped to match.
        TweenPosition.Begin(RuleContent, 0.2f, new Vector3(RuleContent.transform.localPosition.x, !isExpansion ? 0 : -300, RuleContent.transform.localPosition.z));
        isExpansion = !isExpansion;

    }

    /*
        把卡片做成LIST
    */
    void CardListInit()
    {
        // Every list is recreated, so a second Init throws away the earlier groupings and sort
        // orders instead of merging with them.
        CardSortFragment = new Dictionary<int, int>();
        CharacterSetList = new List<Game.Card>();
        GeneralList = new List<Game.Card>();
        CallList = new List<Game.Card>();
        FragmentList = new List<Game.Card>();
        ShowList = new List<Game.Card>();

        martialList = new List<GameObject>();

        var cardAlbum = GetSurpassSelectorList();
        for (int i=0; i<cardAlbum.Count ; i++)
        {
            //第一部分，資料處理，設定初始排序，排序為 召喚是否、人物組合、非碎片、碎片
            var card = cardAlbum[i];

            //卡片ID，初始排序
            CardSortFragment[card.InfoID] = i;

            //非韻魂卡，進入非碎片分類
            if (card.Info.Type != Game.CardType.Fragment)
            {
                GeneralList.Add(card);
                continue;
            }

            //韻魂卡，進入碎片或召喚分類
            int call = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card.Info.ID), false).Star);
            int possessed = Game.GameApp.Instance.SelfData.fragment[card.InfoID];
            if (possessed >= call)
            {
                CallList.Add(card);
            }
            else
            {
                FragmentList.Add(card);
            }
        }

        // General cards are checked only when the current level has set requirements; otherwise
        // CharacterSetList stays empty.
        if (Main.Instance.CurrentLevel != null 
            && CommonData.Instance.LevelSetTable.Data.ContainsKey(Main.Instance.CurrentLevel.Info.m_ID))
        {
            // 從傀儡裡判斷要不要轉成搭配
            for (int i = GeneralList.Count - 1; i >= 0; i--)
            {
                int count = 0;
                // 把這張傀儡拿去跟整個關卡搭配資訊比對
                for (int j = 0; j < CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID].Count; j++)
                {
                    for (int k = 0; k < CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID][j].LevelType.Count; k++)
                    {
                        // 某一格被滿足
                        if (CommonData.Instance.CharacterSetTable.Data[GeneralList[i].InfoID / 100].CharacterType[CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID][j].m_ColumnNumber] == CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID][j].LevelType[k])
                        {
                            count++;
                        }
                    }
                }
                // A card moves when its match count reaches the number of requirement entries for
                // the level; for example, three entries need at least three matches.
                if (CommonData.Instance.LevelSetTable.Data.ContainsKey(Main.Instance.CurrentLevel.Info.m_ID) && count >= CommonData.Instance.LevelSetTable.Data[Main.Instance.CurrentLevel.Info.m_ID].Count)
                {
                    CharacterSetList.Add(GeneralList[i]);
                    GeneralList.Remove(GeneralList[i]);
                }
            }
        }

    }

    /*
        設定卡片列表顯示資料
    */
    void SetCardListData()
    {
        // ShowList is cleared in place instead of being replaced, so a reference taken from
        // CardDataList stays current.
        if (ShowList == null)
        {
            ShowList = new List<Game.Card>();
        }
        else
        {
            ShowList.Clear();
        }
        // Mode 0 shows call-ready, level-matching, general, then fragment cards, and each group
        // keeps its own sort. Mode 1 shows general cards only. Any other value leaves ShowList
        // empty and builds no buttons.
        if (_InitType == 0)
        {
            //因為已經排序完，直接加進去showlist
            ShowList.AddRange(CallList);
            ShowList.AddRange(CharacterSetList);
            ShowList.AddRange(GeneralList);
            ShowList.AddRange(FragmentList);

            //顯示卡片
            ShowMartial();
        }
        else if (_InitType == 1)
        {
            ShowList.AddRange(GeneralList);

            //顯示卡片
            ShowMartial();
        }
    }

    /*
        當選擇卡片排序，重新排序卡片
    */
    void SortRole()
    {
        // Updates the caption for the chosen sort, then reorders GeneralList only. The other three
        // lists keep their order, so the group sequence in ShowList does not change.
        SortLabel.text = CommonData.Instance.TranslatedString(sortLabelID[(int)sortType]);
        if (sortType == SortType.Level)
        {
            GeneralList.Sort(delegate (Game.Card x, Game.Card y)
            {
                return LevelGeneralSort(x, y);
            });
        }
        else if (sortType == SortType.Star)
        {
            GeneralList.Sort(delegate (Game.Card x, Game.Card y)
            {
                return StarGeneralSort(x, y);
            });
        }
        else if (sortType == SortType.Class)
        {
            GeneralList.Sort(delegate (Game.Card x, Game.Card y)
            {
                return QualityGeneralSort(x, y);
            });
        }
        else if (sortType == SortType.Force)
        {
            GeneralList.Sort(delegate (Game.Card x, Game.Card y)
            {
                return ForceGeneralSort(x, y);
            });
        }
        else if (sortType == SortType.Type)
        {
            GeneralList.Sort(delegate (Game.Card x, Game.Card y)
            {
                return TypeGeneralSort(x, y);
            });
        }

        //最後顯示卡片資料
        SetCardListData();
    }

    /*
        顯示卡片
    */
    void ShowMartial()
    {
        //先清掉上次的卡片物件
        ClearMartialObj();

        //重整卡片
        MartialScrollPanel.GetComponent<ScrollPanel>().ScrollBar.GetComponent<UIScrollBar>().value = 0;
        // Sets the clip offset to half the panel width minus 70 on x and -15 on y; for example, a
        // 1000-wide panel gives (430, -15).
        MartialScrollPanel.GetComponent<ScrollPanel>().ObjParent.GetComponent<UIPanel>().clipOffset = new Vector2((MartialScrollPanel.GetComponent<ScrollPanel>().ObjParent.GetComponent<UIPanel>().width / 2) - 70, -15);
        // Builds one GroupCardButton per ShowList entry in a horizontal, left-pivoted layout and
        // passes InputData as the per-index fill callback. The returned objects become
        // martialList, indexed like ShowList.
        martialList = MartialScrollPanel.GetComponent<ScrollPanel>().backpackinit(ShowList.Count, GroupCardButton, UIScrollView.Movement.Horizontal, UIWidget.Pivot.Left, true, InputData);
    }

    /*
        卡片輸入顯示資料
    */
    void InputData(int index)
    {
        // Skips indices that have no created object. Otherwise the index must be valid for both
        // martialList and ShowList.
        if (martialList != null && martialList[index] != null)
        {

            // The drag-scroll component lets a swipe across a card still scroll the strip.
            if (martialList[index].GetComponent<UIDragScrollView>() == null)
            {
                martialList[index].AddComponent<UIDragScrollView>();
            }

            //drag function for role selector
            if (ShowList[index].Info.Type == Game.CardType.Fragment)
            {
                if (martialList[index].GetComponent<DragRoleBtn>() != null)
                {
                    Destroy(martialList[index].GetComponent<DragRoleBtn>());
                }
            }
            else
            {
                // Reuses an existing RoleSelectorBtn or adds one, then points it at this selector
                // and this card so press and drop events come back with the right card. The
                // vertical restriction starts a drag only on vertical movement, leaving horizontal
                // swipes to scroll. cloneOnDrag drags a copy, so the original stays in the strip.
                RoleSelectorBtn roleSBtn = martialList[index].GetComponent<RoleSelectorBtn>() == null ? martialList[index].AddComponent<RoleSelectorBtn>() : martialList[index].GetComponent<RoleSelectorBtn>();
                roleSBtn.roleSelector = this;
                roleSBtn.groupCardButton = martialList[index].GetComponent<GroupCardButton>();
                roleSBtn.card = ShowList[index];
                roleSBtn.restriction = UIDragDropItem.Restriction.Vertical;
                roleSBtn.cloneOnDrag = true;
            }

            martialList[index].transform.localScale = Vector3.one * 0.9f;
            // Panel and Parent both point at the page panel. RoleSelectorBtn reparents the dragged
            // card to Parent when a drag starts.
            martialList[index].GetComponent<GroupCardButton>().Panel = UIPagePanel;
            martialList[index].GetComponent<GroupCardButton>().Parent = UIPagePanel;

            martialList[index].GetComponent<GroupCardButton>().ShowCardData(ShowList[index]);

            //自動生成的GroupCardButton直接判斷ClickCallback會執行論卡，所以增加一個判斷，並在相關event註冊前都需要做檢查
            martialList[index].GetComponent<GroupCardButton>().isGenerationByRoleSelctor = true;

            // Reports the index only after the card is fully filled, so the callback can read
            // CardDataList and CardBtnList at that index.
            if(InputDataCallBack != null) {
                InputDataCallBack(index);
            }

            MainUIGeneral.AddUIButtonSoundPlayer(martialList[index], MainUIGeneral.SoundSgear);
        }
    }

    /// <summary>
    /// Builds the album with one card per summonable character, in table order. An owned card of
    /// that character is preferred; otherwise a default card is generated from the character's
    /// fragment ID.
    /// </summary>
    List<Game.Card> GetSurpassSelectorList()
    {
        List<Game.Card> CardList = new List<Game.Card>();
        List<Game.Card> OwnCardList = new List<Game.Card>();

        OwnCardList.AddRange(Game.GameApp.Instance.SelfData.CardAlbum.Values);//將OWN卡片加入
        var SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;//只有召喚角色
        for (int i = 0; i < SurpassCardList.Count; i++)
        {
            // Matches an owned card by dropping the last two digits of its InfoID: 10123 / 100 *
            // 100 = 10100 matches the entry 10100.
            Game.Card firstCard = Game.GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(item => SurpassCardList[i] == item.InfoID / 100 * 100); //和自己角色相同者
            firstCard = firstCard ?? MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[i]).FragmentID, false);//產生角色卡片

            {
                // Drops the character when the ID 13 above it is in the collection table with
                // Version_series 0, whether or not an owned card was found.
                int ChangeCardInfoID = SurpassCardList[i] + 13;
                if (CommonData.Instance.CollectionDataTable.CardIDList.Contains(ChangeCardInfoID))
                {
                    if (CommonData.Instance.CollectionDataTable.Data[ChangeCardInfoID].Version_series == 0) //有轉職
                    {
                        firstCard = null;
                    }
                }
            }
            if (firstCard != null)
            {
                CardList.Add(firstCard);
            }

        }
        
        return CardList;
    }

    /*
        卡片事件
    */
    public delegate void CardBtnPress();
    public CardBtnPress OnCardBtnPress;
    /// <summary>
    /// Fires the press listener first, then records the card so a later drop can report it.
    /// </summary>
    public void OnCardPress(Game.Card card)
    {
        if (OnCardBtnPress != null)
        {
            OnCardBtnPress();
        }
        DragCardData = card;
    }

    public delegate void CardDragFinish(GameObject target, Game.Card cardData);
    public CardDragFinish OnCardDragFinish;
    public void OnCardBtnDrag()
    {
        Debug.Log("startderag");
    }
    /// <summary>
    /// Passes the drop target and the last pressed card to the listener, if one is set.
    /// </summary>
    public void OnCardBtnDragFinish(GameObject Target)
    {
        if (OnCardDragFinish != null)
        {
            OnCardDragFinish(Target, DragCardData);
        }
        Debug.Log("dragfinish");
    }

    /*
        清除物件上次卡片
    */
    void ClearMartialObj()
    {
        // Destroys every current card object and empties the list, so ShowMartial starts from
        // nothing.
        if (martialList.Count > 0)
        {

            for (int i = 0; i < martialList.Count; i++)
            {
                Destroy(martialList[i]);
            }
            martialList.Clear();
        }
    }

    /*
        卡片排序
    */
    //卡片價值排序
    private int PriceWithCall(Game.Card x, Game.Card y)
    {
        return x.Star - y.Star;
    }
    //already have
    private int HaveGeneralSort(Game.Card x, Game.Card y)
    {
        if (x.Info.QualityValue == y.Info.QualityValue)
        {
            if (x.Level == y.Level)
            {
                if (x.Star == y.Star)
                {
                    if (CardSortFragment[x.InfoID] == CardSortFragment[y.InfoID])
                    {
                        return 0;
                    }
                    else
                    {
                        return CardSortFragment[x.InfoID] - CardSortFragment[y.InfoID];
                    }
                }
                else
                {
                    return y.Star - x.Star;
                }
            }
            else
            {
                return y.Level - x.Level;
            }
        }
        else
        {
            return y.Info.QualityValue - x.Info.QualityValue;
        }
    }
    ////////////////////////////////////sort helper////////////////////////////////////////////////////////////
    //等級排序
    private int LevelGeneralSort(Game.Card x, Game.Card y)
    {
        if (x.Level == y.Level)
        {
            if (x.Info.QualityValue == y.Info.QualityValue)
            {
                if (x.Star == y.Star)
                {
                    return 0;
                }
                else
                {
                    return y.Star - x.Star;
                }
            }
            else
            {
                return y.Info.QualityValue - x.Info.QualityValue;
            }
        }
        else
        {
            return y.Level - x.Level;
        }
    }
    //星數排序
    private int StarGeneralSort(Game.Card x, Game.Card y)
    {
        if (x.Star == y.Star)
        {
            if (x.Info.QualityValue == y.Info.QualityValue)
            {
                if (x.Level == y.Level)
                {
                    return 0;
                }
                else
                {
                    return y.Level - x.Level;
                }
            }
            else
            {
                return y.Info.QualityValue - x.Info.QualityValue;
            }
        }
        else
        {
            return y.Star - x.Star;
        }
    }
    //品質排序
    private int QualityGeneralSort(Game.Card x, Game.Card y)
    {
        if (x.Info.QualityValue == y.Info.QualityValue)
        {
            if (x.Star == y.Star)
            {
                if (x.Level == y.Level)
                {
                    return 0;
                }
                else
                {
                    return y.Level - x.Level;
                }
            }
            else
            {
                return  y.Star - x.Star;
            }
        }
        else
        {
            return y.Info.QualityValue - x.Info.QualityValue;
        }
    }
    //戰力排序
    private int ForceGeneralSort(Game.Card x, Game.Card y)
    {
        int cardForceX = FightingFormula.CardPower(x, 1);
        int cardForceY = FightingFormula.CardPower(y, 1);
        if (cardForceX == cardForceY)
        {
            if (x.Info.QualityValue == y.Info.QualityValue)
            {
                if (x.Star == y.Star)
                {
                    if (x.Level == y.Level)
                    {
                        return 0;
                    }
                    else
                    {
                        return y.Level - x.Level;
                    }
                }
                else
                {
                    return y.Star - x.Star;
                }
            }
            else
            {
                return y.Info.QualityValue - x.Info.QualityValue;
            }
        }
        else
        {
            return cardForceY - cardForceX;
        }
    }
    //種類排序
    private int TypeGeneralSort(Game.Card x, Game.Card y)
    {
        if (x.Info.Camp == y.Info.Camp)
        {
            if (CardSortFragment[x.InfoID] == CardSortFragment[y.InfoID])
            {
                return 0;
            }
            else
            {
                return CardSortFragment[y.InfoID] - CardSortFragment[x.InfoID];
            }
        }
        else
        {
            return y.Info.Camp - x.Info.Camp;
        }
    }
    //碎片排序
    private int Fragmant(Game.Card card1, Game.Card card2)
    {
        int a = 0;
        int b = 0;

        int call1 = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card1.Info.ID), false).Star);
        int call2 = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.FragmentToCard(card2.Info.ID), false).Star);
        int possessed1 = Game.GameApp.Instance.SelfData.fragment[card1.InfoID];
        int possessed2 = Game.GameApp.Instance.SelfData.fragment[card2.InfoID];

        float p1 = 0, p2 = 0;

        // The float cast keeps the fraction; integer division would make every ratio here 0.
        p1 = (float)possessed1 / call1;
        p2 = (float)possessed2 / call2;

        if (p2 > p1)
        {
            b = 1;
        }
        else if (p2 < p1)
        {
            a = 1;
        }

        if (b - a == 0)
        {
            return CardSortFragment[card1.InfoID] - CardSortFragment[card2.InfoID];
        }

        return b - a;
    }

    /*
        設定按鈕
    */
    private void SetupBtn(GameObject button, string courseNumber, int ID)
    {
        if (button.GetComponentInChildren<UILabel>() != null)
        {
            button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(ID);
        }

        UIButton btn = button.GetComponent<UIButton>();
        btn.onClick.Clear();

        EventDelegate.Add(btn.onClick, OnBtnClicked);
        MainUIGeneral.AddCourseButton(button, "RoleSelector", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }

    /*
        設定CardSelectorUI
    */
    private void SetupScrollPanel()
    {
        MartialScrollPanel.transform.localPosition = new Vector3(75f, 75f, 0f);
        var MartialScript = MartialScrollPanel.GetComponent<ScrollPanel>();
        // Sizes the strip's clip region to the screen width in UI units, less 150, and a height of
        // 145.
        MartialScript.Panel.baseClipRegion = new Vector4(0.0f, 0.0f, GetGameeScreenSize().x - 150f, 145f);

    }

    /// <summary>
    /// Converts screen pixels to NGUI virtual units using the scale activeHeight / Screen.height,
    /// rounding up. For example, activeHeight 720 on a 2560x1440 screen gives scale 0.5 and a size
    /// of (1280, 720). It needs an object named "UI Root (2D)" in the scene.
    /// </summary>
    public Vector2 GetGameeScreenSize()
    {
        UIRoot _uiRoot = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
        float _scale = _uiRoot.activeHeight / (float)Screen.height;
        Vector2 size;

        size.x = Mathf.Ceil(Screen.width * _scale);
        size.y = Mathf.Ceil(Screen.height * _scale);

        return size;
    }
#region ### 召喚重抽／類似界面時，會決定呼叫此函式 #####

    /// <summary>
    /// 0 selects the grouped list with all four groups; 1 selects the general-only list with
    /// InputDataCallBack.
    /// </summary>
    private int _InitType = 0;
#endregion ### 召喚重抽／類似界面時，會決定呼叫此函式 #####
}
