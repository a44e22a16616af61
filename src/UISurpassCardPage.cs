/*
 * Drives a page that raises an owned card's star level with fragments and silver, or summons a new
 * card from fragments when the card taken from Main.Instance.CardForJump has ID "-1". Show and
 * BackShow read that card and call SetupMainContents, which loads a SurpassContent prefab and
 * fills card stats, fragment counts and the action button. The setup methods write the shared
 * fields haveOrNot, NeedFragment, HaveFragment and moneyQuantity, and ChangeBtnLabel and
 * OnBtnClicked read them, so data setup has to run before the label refresh. The button sends a
 * surpass or summon request through MessageHandler; on success the content is destroyed, a
 * CardTextureDisplay animation plays, and its finish handler reloads the card and either rebuilds
 * the page or leaves it. A silver shortfall opens a coin purchase flow that checks gold, the daily
 * purchase count and VIP level before buying.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game;

// 卡牌介面
public class UISurpassCardPage : UIPageManager.UIPage
{
    /// <summary>
    /// Delegate type shared by the three parameterless hooks below, which other pages can attach
    /// to.
    /// </summary>
    public delegate void CallBackDelegate();

    /// <summary>
    /// SetupAnimations registers index 0 as the "enter" clip and index 1 as the "leave" clip on the
    /// content object.
    /// </summary>
    public AnimationClip[] contentsAni;	// 主畫面動畫

    /// <summary>
    /// Called in OnAnimationFinish after the surpass animation is clicked away, before the card
    /// info page is refreshed. The summon path does not call it.
    /// </summary>
    public CallBackDelegate OnShowInfoPage; // 轉生結果得出來的時候
    /// <summary>
    /// Called inside the FragmentSurpass success callback, after the surpass animation has been set
    /// up.
    /// </summary>
    public CallBackDelegate OnHideInfoPage; // 轉生結果離開的時候
    /// <summary>
    /// Called only when the card has reached StarLimit and the page is being left; below the limit
    /// CheckTotalPower runs instead.
    /// </summary>
    public CallBackDelegate OnCheckTotalPower; // 轉生後可能戰鬥力有變化時

    /// <summary>
    /// Baseline written in Show and again at the end of CheckTotalPower. While it is 0,
    /// CheckTotalPower skips the power-gain tip.
    /// </summary>
    private int totalPower = 0; // 轉生前的戰鬥力

    /// <summary>
    /// Looked up by name in Start. Its cardInfoPage prefab is handed to DropGuidePage, and its info
    /// camera is enabled after a surpass.
    /// </summary>
    private UICardInfoPage CUICardInfoPage = null;

    private GameObject InfoPage = null;

    /// <summary>
    /// Created once in Show under the page's own panel and given a UIPanel component. PagePanel
    /// returns that component, so message boxes and PagePanel calls depend on Show having run. Hide
    /// destroys it and CleanUp nulls it.
    /// </summary>
    UnityEngine.GameObject panel = null;					// 此處為UI伸縮框
    /// <summary>
    /// Parent of everything SetupMainContents builds. A non-null value is the guard that stops a
    /// second build, so the paths that destroy it also drop the reference through CleanPart, or
    /// rely on Unity treating destroyed objects as null.
    /// </summary>
    public GameObject contents = null;						// 此處為畫面主體			

    /// <summary>
    /// Title bar created by SetupAniTop.
    /// </summary>
    private UIGeneralTopTitle topTitle = null;

    /// <summary>
    /// Set by Initialize; used for pushing, popping and looking up pages.
    /// </summary>
    public UIPageManager manager = null;

    //性能卡详情
    private CardSampleInfoPage _cardSampleInfo = null;
    //转生介面
    private SurpassContent _surpassContent = null;

    /// <summary>
    /// Cached from Main.Instance.topFrame in Show. Its OnRefresh callback points at this page until
    /// Hide, FakeHiding or OnDestroy clears it.
    /// </summary>
    private TopFrame topframe = null;

    private Card MyCard = null;
    /// <summary>
    /// Card being worked on. ID "-1" selects summon mode. It is replaced by the server's card after
    /// a summon, reloaded from SelfData after each animation, and set to null on several exit
    /// paths.
    /// </summary>
    public Card surpassCard = null;

    /// <summary>
    /// Kept in a field so LoadAssetFinish can read the loaded asset from the same model that ran
    /// the task.
    /// </summary>
    private ABAssetModel assetModel;

    /// <summary>
    /// True when surpassCard.ID is not "-1", meaning an owned card is surpassed; false in summon
    /// mode. Written by SetupSurpassCardData and ChangeBtnLabel; read by SetupMaterialCardData,
    /// SetupAniTop and OnBtnClicked.
    /// </summary>
    private bool haveOrNot = false; // 是否转生
    private bool chipQuantity = false; // 碎片是否足夠
    /// <summary>
    /// SetupMaterialCardData sets this true when silver is below the cost. UpdateButtonStatus sets
    /// it true when silver covers the cost, and OnRefresh resets it to false. ChangeBtnLabel picks
    /// the button text from it.
    /// </summary>
    private bool moneyQuantity = false; // 錢是否夠

    /// <summary>
    /// In surpass mode this comes from GameSettings.SurpassFragment(Star + 1); in summon mode from
    /// SummonFragment of the template card's star. It is forced to 999 once the card is at
    /// StarLimit.
    /// </summary>
    private int NeedFragment = 0; // 需要的碎片數量
    /// <summary>
    /// Player's count for the FragmentID of the card's SurpassData row, read from
    /// SelfData.fragment.
    /// </summary>
    private int HaveFragment = 0; // 擁有的碎片數量

    /// <summary>
    /// Effect instance created by LoadAssetFinish and removed by DestroySkillUpSFX 1.5 seconds
    /// later.
    /// </summary>
    private GameObject skillUpSFX = null;

    private GameObject aniTop;

    /// <summary>
    /// Sprite names written to the main button's normal and pressed sprites. The green one is set
    /// by UpdateButtonStatus; the red one is set when fragments or silver fall short.
    /// </summary>
    private string GREENBUTTONSPRITENAME = "kf_n1_p013";
    private string REDBUTTONSPRITENAME = "kf_n1_p015";

    //杀手需求碎片
    private List<int> leastRankUpCard = new List<int>();
    //需要的碎片
    private List<int> NeedCardList = new List<int>();
    //没有使用的卡片
    private List<int> NoUsingCardList = new List<int>();
    //4个值的说明
    private int[] propertyStrIDs = new int[] { 5000122, 5000124, 5000123, 5000125 };

    public override string Name
    {
        get
        {
            return "UISurpassCardPage";
        }
    }

    /// <summary>
    /// Hooks the top frame's currency refresh and turns off its model camera. The panel is created
    /// before SetupMainContents because contents is parented to it. If a day rollover is pending
    /// outside training, DayPassPage is pushed after the content so it sits on top.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        topframe = Main.Instance.topFrame;
        topframe.OnRefresh = new TopFrame.RefreshCurrency(OnRefresh);
        topframe.modelCamera.enabled = false;

        if (panel == null)
        {
            // NGUITools.AddChild creates an empty GameObject under the manager-supplied panel; the
            // UIPanel added next makes it its own draw group.
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = "CardSurpassPanel";
            panel.AddComponent<UIPanel>();
        }

        surpassCard = Main.Instance.CardForJump;

        if (surpassCard != null)
        {
            SetupMainContents();
            // The power baseline is taken once per Show. In summon mode it is the power of the
            // jump card as given.
            totalPower = FightingFormula.CardPower(surpassCard, GameApp.Instance.SelfData.MilitarySaintLevel);
        }

        if (DayPassPage.DayPast && !CourseManager.IsTraining)
        {
            manager.PushPage("DayPassPage");
        }
    }

    /// <summary>
    /// Runs when a page above this one closes. SetupMainContents returns early if the old contents
    /// still exist, so a rebuild only happens after FakeHiding or a leave path has dropped them.
    /// </summary>
    public override void BackShow(UIPageManager.UIPage topPage)
    {
        topframe.modelCamera.enabled = false;

        surpassCard = Main.Instance.CardForJump;

        if (surpassCard != null)
        {
            // 設定轉生介面
            SetupMainContents();
        }
    }

    /// <summary>
    /// Destroying the panel also destroys contents and every child built under it; CleanUp then
    /// drops the stale references.
    /// </summary>
    public override void Hide()
    {
        topframe.OnRefresh = null;
        GameObject.Destroy(panel);

        CleanUp();
    }

    public override UIPanel PagePanel
    {
        // Depends on panel having been created by Show.
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    private int MaxFeedCardCount
    {
        get { return 6; }
    }

    /// <summary>
    /// Resolves the info page once; StartSurpass, LeaveComplete_MainToMaterial and OnDropGuideClick
    /// read this reference later.
    /// </summary>
    private void Start()
    {
        CUICardInfoPage = manager.GetPage("UICardInfoPage") as UICardInfoPage;
    }

    //查有没有卡片是最少素材
    private void CheckRankUpCard()
    {
        // Fills leastRankUpCard from the album. Each BookForRank card either expands its
        // ExtraMaterialTable entry or is added as its own InfoID. The list is appended to and not
        // cleared here, so repeated calls accumulate entries.
        foreach (Card card in MainUIGeneral.GetCardAlbumList())
        {
            if(card.Info.Usage == UsageType.BookForRank)
            {
                if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(card.InfoID) == true)
                {
                    // m_NeedCardList is read as (id, count) pairs at indices 0–1, 2–3 … 10–11. For
                    // example, [101, 2, 205, 1, 0, 0, …] adds 101, 101, 205. A pair whose id is 0
                    // adds nothing.
                    List<int> NowMaterials = CommonData.Instance.ExtraMaterialTable.Data[card.InfoID].m_NeedCardList;

                    for (int i = 0; i < NowMaterials.Count; i++)
                    {
                        // Only even indices 0 to 10 match a branch, so odd indices and anything
                        // past index 11 add nothing.
                        if (i == 0 && NowMaterials[0] != 0)
                        {
                            for (int j = 0; j < NowMaterials[1]; j++)
                            {
                                leastRankUpCard.Add(NowMaterials[0]);
                            }
                        }
                        else if (i == 2 && NowMaterials[2] != 0)
                        {
                            for (int j = 0; j < NowMaterials[3]; j++)
                            {
                                leastRankUpCard.Add(NowMaterials[2]);
                            }
                        }
                        else if (i == 4 && NowMaterials[4] != 0)
                        {
                            for (int j = 0; j < NowMaterials[5]; j++)
                            {
                                leastRankUpCard.Add(NowMaterials[4]);
                            }
                        }
                        else if (i == 6 && NowMaterials[6] != 0)
                        {
                            for (int j = 0; j < NowMaterials[7]; j++)
                            {
                                leastRankUpCard.Add(NowMaterials[6]);
                            }
                        }
                        else if (i == 8 && NowMaterials[8] != 0)
                        {
                            for (int j = 0; j < NowMaterials[9]; j++)
                            {
                                leastRankUpCard.Add(NowMaterials[8]);
                            }
                        }
                        else if (i == 10 && NowMaterials[10] != 0)
                        {
                            for (int j = 0; j < NowMaterials[11]; j++)
                            {
                                leastRankUpCard.Add(NowMaterials[10]);
                            }
                        }
                    }
                }
                else
                {
                    // A rank book with no extra-material entry counts once, as itself.
                    leastRankUpCard.Add(card.InfoID);
                }
            }
        }
    }

    // 建立性能卡詳情
    private void SetupCardSampleInfo(Card card, UIPageEventHandler onOK, UIPageEventHandler onFeed, UIPageEventHandler onRank, UIPageEventHandler onCancel)
    {
        // Returns early while a sample info instance exists, so the pool building and the match
        // below run once per instance; CleanPart clears the reference.
        if (_cardSampleInfo != null)
        {
            return;
        }

        // Builds the pool of rank-up materials available from the album, which the matching step
        // below consumes.
        CheckRankUpCard();

        // Sample info is parented to panel, not contents, so destroying contents leaves it in
        // place.
        _cardSampleInfo = CardSampleInfoPage.Show(panel, new Vector3(0.0f, -35.0f, -50.0f));
        _cardSampleInfo.OnOKFunction = onOK;
        _cardSampleInfo.OnFeedCardFunction = onFeed;
        _cardSampleInfo.OnRankUpFunction = onRank;
        _cardSampleInfo.OnCancelFunction = onCancel;

        // Setup sample data
        _cardSampleInfo.ShowCardSamplePage(card, string.Empty);

        bool CanRankUp = false;

        // The rank-up icon is only set when a first rankup row exists and the card is at its max
        // level; otherwise the icon keeps whatever state the sample page gave it.
        RankupData NowCardNeedCards = CommonData.Instance.RankupDataTable.GetFirstRankupData(card.InfoID);

        if (NowCardNeedCards != null && card.Level >= card.Info.MaxLevel)
        {
            for (int i = 0; i < NowCardNeedCards.m_Materials.Count; i++)
            {
                if(NowCardNeedCards.m_Materials[i] != 0)
                {
                    if (CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(NowCardNeedCards.m_Materials[i]) == true)
                    {
                        // Same pair expansion as CheckRankUpCard, writing into NeedCardList; a
                        // material with no extra entry is added directly as one needed ID.
                        List<int> NowMaterials = CommonData.Instance.ExtraMaterialTable.Data[NowCardNeedCards.m_Materials[i]].m_NeedCardList;

                        for (int c = 0; c < NowMaterials.Count; c++)
                        {
                            if (c == 0 && NowMaterials[0] != 0)
                            {
                                for (int j = 0; j < NowMaterials[1]; j++)
                                {
                                    NeedCardList.Add(NowMaterials[0]);
                                }
                            }
                            else if (c == 2 && NowMaterials[2] != 0)
                            {
                                for (int j = 0; j < NowMaterials[3]; j++)
                                {
                                    NeedCardList.Add(NowMaterials[2]);
                                }
                            }
                            else if (c == 4 && NowMaterials[4] != 0)
                            {
                                for (int j = 0; j < NowMaterials[5]; j++)
                                {
                                    NeedCardList.Add(NowMaterials[4]);
                                }
                            }
                            else if (c == 6 && NowMaterials[6] != 0)
                            {
                                for (int j = 0; j < NowMaterials[7]; j++)
                                {
                                    NeedCardList.Add(NowMaterials[6]);
                                }
                            }
                            else if (c == 8 && NowMaterials[8] != 0)
                            {
                                for (int j = 0; j < NowMaterials[9]; j++)
                                {
                                    NeedCardList.Add(NowMaterials[8]);
                                }
                            }
                            else if (c == 10 && NowMaterials[10] != 0)
                            {
                                for (int j = 0; j < NowMaterials[11]; j++)
                                {
                                    NeedCardList.Add(NowMaterials[10]);
                                }
                            }
                        }
                    }
                    else
                    {
                        NeedCardList.Add(NowCardNeedCards.m_Materials[i]);
                    }
                }
            }

            // Each needed ID must find and remove one equal ID from the pool, and the first miss
            // stops the search. Example: need [101, 101] with pool [101, 205] matches the first
            // 101 and removes it, then the second finds only 205 and sets the flag false. If
            // NeedCardList is empty the flag stays false.
            for (int j = 0; j < NeedCardList.Count; j++)
            {
                foreach(int card_ID in leastRankUpCard)
                {
                    if(card_ID == NeedCardList[j])
                    {
                        leastRankUpCard.Remove(card_ID);
                        CanRankUp = true;
                        break;
                    }

                    CanRankUp = false;
                }

                if (CanRankUp == false)
                {
                    break;
                }
            }

            if (CanRankUp == true)
            {
                _cardSampleInfo.rankUpIcon.enabled = true;
            }
            else
            {
                _cardSampleInfo.rankUpIcon.enabled = false;
            }
        }
    }

    // 建立動畫
    private void SetupAnimations()
    {
        // The Animation component is added only once, when clips are provided and the content
        // object has none yet.
        if (contentsAni != null &&
            contentsAni.Length > 0 &&
            _surpassContent.gameObject.animation == null)
        {
            _surpassContent.gameObject.AddComponent<UnityEngine.Animation>();

            _surpassContent.gameObject.animation.AddClip(contentsAni[0], "enter");
            _surpassContent.gameObject.animation.AddClip(contentsAni[1], "leave");
        }
    }

    // 離開轉生介面到選卡介面
    private void OnCardSelectorLeave(UIPageAnimation page)
    {
        // Rebuilds the page on return from the card selector; this does nothing while contents
        // still exist.
        SetupMainContents();
    }

    /// <summary>
    /// Clears the page stack down to index 0 and then opens MainPage.
    /// </summary>
    private void LeaveComplete_MainSelector()
    {
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    private void LeaveComplete_MoneyBuy()
    {
        // Drops the current content before the store opens, so BackShow rebuilds it with updated
        // silver.
        FakeHiding();

        // 切換介面開始跳轉至購買金錢的商店
        manager.PushPage("StoreMoneySelectPage");
    }

    // 離開轉生介面
    private void LeaveComplete_MainContents()
    {
        // contents is not set to null here. After DestroyImmediate, Unity's overloaded equality
        // makes it compare equal to null, so SetupMainContents' guard will still allow a rebuild.
        surpassCard = null;

        if (contents != null)
        {
            GameObject.DestroyImmediate(contents);
        }

        manager.PopPage();
    }

    // 離開轉生介面到碎片導覽
    private void LeaveComplete_MainToMaterial(GameObject go)
    {
        // Gives the drop guide a template card for the fragment ID, the current card, the info
        // prefab and the content object, then drops surpassCard.
        UIPageManager.UIPage sp = manager.PushPage("DropGuidePage");
        sp.GetComponent<DropGuidePage>().cardShowInfo = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.Info.ID).FragmentID);
        sp.GetComponent<DropGuidePage>().NowCard = surpassCard;
        sp.GetComponent<DropGuidePage>().PopPagePrefabs = CUICardInfoPage.cardInfoPage;
        sp.GetComponent<DropGuidePage>().CardInfoObj = contents;

        surpassCard = null;
    }

    // 播放轉生動畫
    private void PlayAnimation(string clipName, string callback)
    {
        // Calls the named method on this component by name after 0.25 seconds, so the callback
        // string has to match a method declared here. A null callback does nothing.
        if (callback != null)
        {
            Invoke(callback, 0.25f);
        }
    }

    // 離開
    private void CleanUp()
    {
        // Only references are cleared; the objects themselves are destroyed by the caller first
        // (Hide destroys panel).
        panel = null;

        CleanPart();

        surpassCard = null;
    }

    /// <summary>
    /// Resets the references so the next SetupMainContents and SetupCardSampleInfo build new
    /// objects. It does not destroy anything.
    /// </summary>
    private void CleanPart()
    {
        contents = null;
        _cardSampleInfo = null;
        _surpassContent = null;
    }

    /// <summary>
    /// Used before pushing another page from here. Content is destroyed but the panel is kept, so
    /// BackShow can rebuild inside it. The refresh hook is removed while the page is hidden.
    /// </summary>
    public void FakeHiding()
    {
        topframe.OnRefresh = null;
        if (contents != null)
            GameObject.Destroy(contents);

        CleanPart();
    }

    #region 畫面刷新
    /// <summary>
    /// Runs when the top frame refreshes currency. It hides the silver warning, re-enables the
    /// image button if there is one, resets moneyQuantity, and re-picks the label.
    /// </summary>
    private void OnRefresh(TopFrame page)
    {
        if (_surpassContent != null)
        {
            _surpassContent.waringMoney.enabled = false;

            if (_surpassContent.button.GetComponent<UIImageButton>() != null)
            {
                _surpassContent.button.GetComponent<UIImageButton>().isEnabled = true;
            }

            moneyQuantity = false;
            ChangeBtnLabel();
        }
    }

    // 離開轉生介面到購買花錢的選取介面
    private void EnterStoreMoneyPage()
    {
        // After the 0.25 second delay in PlayAnimation, LeaveComplete_MoneyBuy hides the content
        // and opens the store.
        PlayAnimation("leave", "LeaveComplete_MoneyBuy");
    }
    #endregion

    #region 主體轉生功能控制
    // 設定轉生介面
    private void SetupMainContents()
    {
        // Guard against building twice; BackShow and OnCardSelectorLeave both rely on it.
        if (contents != null)
            return;

        if (contents == null)
        {
            // New container at the panel's origin; SetupCoreContents instantiates the prefab under
            // it.
            contents = NGUITools.AddChild(panel);
            contents.name = "SurpassPageContents";
            contents.transform.localPosition = new Vector3();
        }

        // Core content must exist before the enter step.
        SetupCoreContents();

        PlayAnimation("enter", null);
    }

        //左右窗口出现,上方标题栏没改
    private void Window()
    {
        // Both windows start off-screen at x = ±740 and tween to x = ±5 in 0.2 seconds. The curve
        // reaches 1 at time 0.9 and ends at 0.99.
        _surpassContent.leftWindow.transform.localPosition = new Vector3(-740f,-28f,0);
        _surpassContent.rightWindow.transform.localPosition = new Vector3(740, -28f, 0);

        TweenPosition.Begin(_surpassContent.leftWindow, 0.2f, new Vector3(5,-28,0));
        // TweenPosition.Begin puts the tween component on the window, so GetComponent returns the
        // tween that was just started and its curve can be replaced.
        TweenPosition MainTween = _surpassContent.leftWindow.GetComponent<TweenPosition>();
        MainTween.animationCurve = new AnimationCurve(new Keyframe(0, 0, -1, 1), new Keyframe(0.9f, 1), new Keyframe(1, 0.99f,-1,1));


        TweenPosition.Begin(_surpassContent.rightWindow, 0.2f, new Vector3(-5, -28, 0));
        TweenPosition MainTween2 = _surpassContent.rightWindow.GetComponent<TweenPosition>();
        MainTween2.animationCurve = new AnimationCurve(new Keyframe(0, 0, -1, 1), new Keyframe(0.9f, 1), new Keyframe(1, 0.99f, -1, 1));
    }

    private void SetupAniTop()
    {
        // The title text ID depends on haveOrNot; the back label, the callback and the title
        // sprite are the same in both modes.
        if (haveOrNot)
        {
            topTitle = UIGeneralTopTitle.ShowTopTitle(_surpassContent.gameObject, CommonData.Instance.TranslatedString(5020013), null, null, CommonData.Instance.TranslatedString(5000011), OnTopLeftBtnClick, "kf_title_p26");
            topTitle.name = "TitleWindows";

            aniTop = topTitle.gameObject;
        }
        else
        {
            topTitle = UIGeneralTopTitle.ShowTopTitle(_surpassContent.gameObject, CommonData.Instance.TranslatedString(5020012), null, null, CommonData.Instance.TranslatedString(5000011), OnTopLeftBtnClick, "kf_title_p26");
            topTitle.name = "TitleWindows";

            aniTop = topTitle.gameObject;
        }
    }

    private void SetupCoreContents()
    {
        // Prefab 2 is for an owned card and prefab 3 for summon mode. After loading, the order
        // matters: SetupMaterialCardData sets NeedFragment, HaveFragment and moneyQuantity, and
        // ChangeBtnLabel reads them, so the label step has to stay after the data steps.
        if (surpassCard.ID != "-1")
            _surpassContent = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/SurpassContent2") as GameObject).GetComponent<SurpassContent>();
        else
            _surpassContent = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/SurpassContent3") as GameObject).GetComponent<SurpassContent>();

        // 更新關閉鈕的個別功能
        _surpassContent.Initialize(4);

        // 設定關閉鈕
        _surpassContent.SetCloseBtnCallBack(OnCloseClicked);

        // 填進轉生卡的資料
        SetupSurpassCardData(surpassCard);

        // 填進提昇卡的資料
        SetupMaterialCardData(surpassCard);

        // 建立卡片的ButtonAdd
        AddBarCardButton(surpassCard);

        // 設定轉生按鈕的字
        ChangeBtnLabel();

        // 設定關閉鈕
        SetupCloseBtn(_surpassContent.DropGuideBtn);
    }

    /// <summary>
    /// Decides the button label in this order: star limit, then too few fragments, then
    /// moneyQuantity crossed with haveOrNot. Example: Star below the limit with HaveFragment 3 and
    /// NeedFragment 5 gives text 5020035 with a red label outline. Every branch sets the money text
    /// to white.
    /// </summary>
    private void ChangeBtnLabel()
    {
        if (surpassCard.ID != "-1")
        {
            haveOrNot = true;
        }
        else
        {
            haveOrNot = false;
        }

        // At the limit SetupMaterialCardData has already hidden the button, so this only changes
        // its hidden label.
        if (surpassCard.Star >= CommonData.Instance.GameSettings.StarLimit)
        {
            SetupBtn(_surpassContent.button, 5020034, "Start");
            _surpassContent.money.color = Color.white;
        }
        else if (HaveFragment < NeedFragment)
        {
            SetupBtn(_surpassContent.button, 5020035, "Start");
            _surpassContent.money.color = Color.white;

            _surpassContent.button.GetComponentInChildren<UILabel>().effectColor = Color.red;
        }
        else if (moneyQuantity == false && haveOrNot == true)
        {
            SetupBtn(_surpassContent.button, 5020013, "Start");
            _surpassContent.money.color = Color.white;
        }
        else if (moneyQuantity == false && haveOrNot == false)
        {
            SetupBtn(_surpassContent.button, 5020012, "Start");
            _surpassContent.money.color = Color.white;
        }
        else if (moneyQuantity == true && haveOrNot == true)
        {
            // With no tutorial step, SetupBtn passes null to AddCourseButton.
            SetupBtn(_surpassContent.button, 5000179);
            _surpassContent.money.color = Color.white;

            _surpassContent.button.GetComponentInChildren<UILabel>().effectColor = Color.red;
        }
        else if (moneyQuantity == true && haveOrNot == false)
        {
            SetupBtn(_surpassContent.button, 5000179);
            _surpassContent.money.color = Color.white;

            _surpassContent.button.GetComponentInChildren<UILabel>().effectColor = Color.red;
        }
    }

    // 填進轉生卡的資料
    private void SetupSurpassCardData(Card card)
    {
        // Fills the left panel in one of two modes chosen by the "-1" ID and sets haveOrNot to
        // match.
        if (card.ID != "-1")
        {
            haveOrNot = true;

            if (card != null)
            {
                _surpassContent.mainName.text = MainUIGeneral.FormatString(5020001);

                Color[] QualityColor =
                {
                    new Color(1f, 1f, 1f),
                    new Color(0f, 230f/255f, 0f),
                    new Color(0f, 150/255f, 1f),
                    new Color(210/255f, 0f, 1f),
                    new Color(250/255f, 1f, 0f),
                    new Color(255/255f, 180/255f, 0f)
                };

                _surpassContent.mainCB.ShowNonLabelButton(card);

                _surpassContent.mainSkillInfo.skillName.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5020016);

                // 星等資訊
                _surpassContent.mainRankBar.ShowRankBar(card.Star, 22);

                // 主卡轉生前與轉生後的資料
                Card tmpCard = card.Clone();
                // The clone is given one more surpass so its stat getters return the values after
                // the surpass, while the real card stays unchanged.
                tmpCard.SurpassTimes++;

                // Stat order HP, attack, skill, int matches propertyStrIDs, so index i of curr,
                // next and the format IDs describe the same stat.
                int[] curr = new int[] { 
                    card.HealthPoint, card.AttackValue, card.SKillPoint, card.IntPoint 
                };

                int[] next = new int[] {
                    tmpCard.HealthPoint, tmpCard.AttackValue, tmpCard.SKillPoint, tmpCard.IntPoint
                };

                List<Card> equipCardList = new List<Card>();
                for (int i = 0; i < card.EquipmentList.Length; ++i)
                {
                    if (card.EquipmentList[i] != string.Empty ||
                        card.EquipmentList[i] != "0")
                    {
                        equipCardList.Add(MainUIGeneral.GetCardbyID(card.EquipmentList[i]));
                    }
                }

                // 持有卡片的最大等級提升
                CardDataUpgrade cardDataUpgrade = new CardDataUpgrade();
                cardDataUpgrade.Add(MainUIGeneral.CaculateGroupCardUpgrade_1(card, equipCardList, null));

                int[] appendMax = new int[] {
                    cardDataUpgrade.m_HealthPoint, cardDataUpgrade.m_AttackValue, cardDataUpgrade.m_SkillPoint, cardDataUpgrade.m_IntValue
                };

                // Loops over propertys.Length while curr, next and propertyStrIDs have four
                // entries, so the prefab's propertys and append arrays have to stay four long.
                for (int i = 0; i < _surpassContent.propertys.Length; ++i)
                {
                    _surpassContent.propertys[i].text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]), curr[i]);
                    _surpassContent.append[i].text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]), next[i]);
                }


                // 轉生資料
                SurpassData surpassData = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID);

                // 轉生點資料
                for (int i = 0; i < 8; i++)
                {
                    // The first Star slots get the camp's point type and the rest are empty; the
                    // flag marks slot 7, the last of eight. Example: Star 3 fills slots 0–2 and
                    // leaves 3–7 empty.
                    if (i < card.Star)
                    {
                        _surpassContent.mainPoint[i].Setup(SurpassPoint.GetType(card.Info.Camp), i == 7);
                    }
                    else
                    {
                        _surpassContent.mainPoint[i].Setup(SurpassPoint.Type.Empty, i == 7);
                    }
                }

                // 需求
                _surpassContent.money.text = (surpassData.m_Cost * (card.Star + 1)).ToString();
            }
            else
            {
                _surpassContent.mainName.text = "???";

                _surpassContent.mainCB.ShowNonLabelButton(card);

                _surpassContent.mainRankBar.ShowRankBar(0, 20);

                for (int i = 0; i < _surpassContent.propertys.Length; ++i)
                {
                    _surpassContent.propertys[i].text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]), "????");
                }

                for (int i = 0; i < 4; i++)
                {
                    _surpassContent.mainPoint[i].Setup(SurpassPoint.Type.Empty, i == 3);
                }

                _surpassContent.moneyML.Contents = new string[2] { CommonData.Instance.TranslatedString(5000176), "?????" };
            }
        }
        else
        {
            // Summon mode shows the template card's name in its quality colour and its current
            // stats only.
            haveOrNot = false;

            if (card != null)
            {
                _surpassContent.mainName.text = MainUIGeneral.FormatString(card.Info.Name);

                Color[] QualityColor =
                {
                    new Color(1f, 1f, 1f),
                    new Color(0f, 230f/255f, 0f),
                    new Color(0f, 150/255f, 1f),
                    new Color(210/255f, 0f, 1f),
                    new Color(250/255f, 1f, 0f),
                    new Color(255/255f, 180/255f, 0f)
                };

                // Quality indexes the six-entry array, so values 0–5 are the only ones that work
                // here.
                _surpassContent.mainName.color = QualityColor[card.Info.Quality];
                _surpassContent.mainName.effectColor = Color.black;

                _surpassContent.mainCB.ShowNonLabelButton(card);

                _surpassContent.mainSkillInfo.skillName.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5020015);

                // 星等資訊
                _surpassContent.mainRankBar.ShowRankBar(card.Star, 22);

                // 主卡轉生前與轉生後的資料

                int[] next = new int[] {
                    card.HealthPoint, card.AttackValue, card.SKillPoint, card.IntPoint
                };

                List<Card> equipCardList = new List<Card>();
                for (int i = 0; i < card.EquipmentList.Length; ++i)
                {
                    if (card.EquipmentList[i] != string.Empty ||
                        card.EquipmentList[i] != "0")
                    {
                        equipCardList.Add(MainUIGeneral.GetCardbyID(card.EquipmentList[i]));
                    }
                }

                // 持有卡片的最大等級提升
                CardDataUpgrade cardDataUpgrade = new CardDataUpgrade();
                cardDataUpgrade.Add(MainUIGeneral.CaculateGroupCardUpgrade_1(card, equipCardList, null));

                int[] appendMax = new int[] {
                    cardDataUpgrade.m_HealthPoint, cardDataUpgrade.m_AttackValue, cardDataUpgrade.m_SkillPoint, cardDataUpgrade.m_IntValue
                };

                // Summon mode has no after-surpass value, so the append labels are blanked.
                for (int i = 0; i < _surpassContent.propertys.Length; ++i)
                {
                    _surpassContent.propertys[i].text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]), next[i]);
                    _surpassContent.append[i].text = string.Empty;
                }

                // 轉生資料
                SurpassData surpassData = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID);

                // 轉生點資料
                for (int i = 0; i < 8; i++)
                {
                    // Same slot filling as surpass mode. The silver cost below is m_Cost × Star,
                    // without the +1 used for surpass.
                    if (i < card.Star)
                    {
                        _surpassContent.mainPoint[i].Setup(SurpassPoint.GetType(card.Info.Camp), i == 7);
                    }
                    else
                    {
                        _surpassContent.mainPoint[i].Setup(SurpassPoint.Type.Empty, i == 7);
                    }
                }

                // 需求
                _surpassContent.money.text = (surpassData.m_Cost * (card.Star)).ToString();
            }
            else
            {
                _surpassContent.mainName.text = "???";

                _surpassContent.mainCB.ShowNonLabelButton(card);

                _surpassContent.mainRankBar.ShowRankBar(0, 20);

                for (int i = 0; i < _surpassContent.propertys.Length; ++i)
                {
                    _surpassContent.propertys[i].text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]), "????");
                }

                for (int i = 0; i < 4; i++)
                {
                    _surpassContent.mainPoint[i].Setup(SurpassPoint.Type.Empty, i == 3);
                }

                _surpassContent.moneyML.Contents = new string[2] { CommonData.Instance.TranslatedString(5000176), "?????" };
            }
        }
    }

    // 填進提昇卡的資料
    private void SetupMaterialCardData(Card card)
    {
        // Surpass mode: the material button shows the card itself and the counts target the next
        // star.
        if (haveOrNot == true)
        {
            SurpassData surpassData = CommonData.Instance.SurpassDataTable.GetSurpassData(card.InfoID);

            _surpassContent.matCB.ShowNonLabelButton(card, 1);

            NeedFragment = CommonData.Instance.GameSettings.SurpassFragment(card.Star + 1);
            HaveFragment = GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(card.Info.ID).FragmentID];

            if (card.Star >= CommonData.Instance.GameSettings.StarLimit)
            {
                // At the star limit the need is pinned to 999 and the label shows MAX instead of a
                // number.
                NeedFragment = 999;
                _surpassContent.matLVValue.text = MainUIGeneral.FormatString(5020036) + string.Format("{0}/{1}", HaveFragment, "MAX");
            }
            else
            {
                _surpassContent.matLVValue.text = MainUIGeneral.FormatString(5020036) + string.Format("{0}/{1}", HaveFragment, NeedFragment);

                // Bar width uses integer maths with the multiply first. Example: MaxWidth 200,
                // Have 3, Need 5 gives 600 / 5 = 120. Zero fragments hide the bar, and meeting the
                // need shows the full width.
                if (HaveFragment == 0)
                {
                    _surpassContent.MatBar.enabled = false;
                }
                else if (HaveFragment >= NeedFragment)
                {
                    _surpassContent.MatBar.width = _surpassContent.MatBarMaxWidth;
                }
                else
                {
                    _surpassContent.MatBar.width = _surpassContent.MatBarMaxWidth * HaveFragment / NeedFragment;
                }
            }

            // At the limit the action button is hidden, so no further surpass can be started from
            // it.
            if (card.Star >= CommonData.Instance.GameSettings.StarLimit)
            {
                _surpassContent.waring.text = MainUIGeneral.FormatString(5020011);
                _surpassContent.button.SetActive(false);
            }
            else if (HaveFragment < NeedFragment)
            {
                _surpassContent.waring.text = MainUIGeneral.FormatString(5020017);
                // Too few fragments turn the button red and relabel it.
                _surpassContent.button.GetComponent<UIButton>().normalSprite = REDBUTTONSPRITENAME;
                _surpassContent.button.GetComponent<UIButton>().pressedSprite = REDBUTTONSPRITENAME;
                _surpassContent.button.transform.FindChild("Label").GetComponent<UILabel>().text = MainUIGeneral.FormatString(5020024);
            }
            else
            {
                _surpassContent.waring.enabled = false;
            }

            // Cost is m_Cost × (Star + 1). Example: m_Cost 1000 at Star 2 needs 3000 silver; with
            // less, the button turns red and moneyQuantity becomes true.
            if (GameApp.Instance.SelfData.SilverCoin < surpassData.m_Cost * (card.Star + 1))
            {
                // 銀幣不足
                _surpassContent.waringMoney.text = MainUIGeneral.FormatString(5020018);
                _surpassContent.button.GetComponent<UIButton>().normalSprite = REDBUTTONSPRITENAME;
                _surpassContent.button.GetComponent<UIButton>().pressedSprite = REDBUTTONSPRITENAME;
                _surpassContent.button.transform.FindChild("Label").GetComponent<UILabel>().text = MainUIGeneral.FormatString(5000179);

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
            // Summon mode works from a template card built from Info.ID; its star sets both the
            // fragment need and the silver cost.
            Card surpassCard = new Card();
            surpassCard = MainUIGeneral.GenerateDefaultCard(card.Info.ID);

            SurpassData surpassData = CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.InfoID);

            // The material button shows a template card for the fragment ID, not the card being
            // summoned.
            _surpassContent.matCB.ShowNonLabelButton(MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(card.Info.ID).FragmentID), string.Empty);

            NeedFragment = CommonData.Instance.GameSettings.SummonFragment(MainUIGeneral.GenerateDefaultCard(card.Info.ID).Star);
            HaveFragment = GameApp.Instance.SelfData.fragment[CommonData.Instance.SurpassDataTable.GetSurpassData(card.Info.ID).FragmentID];

            _surpassContent.matLVValue.text = string.Format("{0}/{1}", HaveFragment, NeedFragment);

            if (HaveFragment < NeedFragment)
            {
                _surpassContent.waring.text = MainUIGeneral.FormatString(5020032);
                _surpassContent.button.GetComponent<UIButton>().normalSprite = REDBUTTONSPRITENAME;
                _surpassContent.button.GetComponent<UIButton>().pressedSprite = REDBUTTONSPRITENAME;
                _surpassContent.button.transform.FindChild("Label").GetComponent<UILabel>().text = MainUIGeneral.FormatString(5020024);
            }
            else
            {
                _surpassContent.waring.enabled = false;
            }

            // Summon cost is m_Cost × template Star. Example: 1000 × 3 = 3000.
            if (GameApp.Instance.SelfData.SilverCoin < surpassData.m_Cost * surpassCard.Star)
            {
                // 銀幣不足
                _surpassContent.waringMoney.text = MainUIGeneral.FormatString(5020037);
                _surpassContent.button.GetComponent<UIButton>().normalSprite = REDBUTTONSPRITENAME;
                _surpassContent.button.GetComponent<UIButton>().pressedSprite = REDBUTTONSPRITENAME;
                _surpassContent.button.transform.FindChild("Label").GetComponent<UILabel>().text = MainUIGeneral.FormatString(5000179);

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

    private void AddBarCardButton(Card card)
    {
    }

    /// <summary>
    /// Label text is only set when the object is not a CardButton and has a UILabel child. Then the
    /// tutorial hook, a click message to OnBtnClicked, a sound and a double-click preventer are
    /// attached.
    /// </summary>
    private void SetupBtn(GameObject button, int textID, string courseStep = null)
    {
        if (button.GetComponent<CardButton>() == null && button.GetComponentInChildren<UILabel>() != null)
        {
            button.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(textID);
        }

        MainUIGeneral.AddCourseButton(button, "surpassPage", courseStep);
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Wires the prefab's DropGuideBtn to OnDropGuideClick with the same sound and double-click
    /// handling as the main button.
    /// </summary>
    private void SetupCloseBtn(GameObject button)
    {
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnDropGuideClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Pushes through Main.Instance.PageManager rather than the stored manager, then hands over the
    /// same data as LeaveComplete_MainToMaterial.
    /// </summary>
    public void OnDropGuideClick()
    {
        UIPageManager.UIPage sp = Main.Instance.PageManager.PushPage("DropGuidePage");
        sp.GetComponent<DropGuidePage>().cardShowInfo = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.InfoID).FragmentID);
        sp.GetComponent<DropGuidePage>().NowCard = surpassCard;
        sp.GetComponent<DropGuidePage>().PopPagePrefabs = CUICardInfoPage.cardInfoPage;
        sp.GetComponent<DropGuidePage>().CardInfoObj = contents;

	    // 清除資料
	    surpassCard = null;
    }
    /// <summary>
    /// The shared IsClickBtn flag plus BtnClickCD stop a second click from starting another leave
    /// during the cooldown; the page pops after 0.25 seconds.
    /// </summary>
    private void OnTopLeftBtnClick(bool isLeft)
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            PlayAnimation("leave", "LeaveComplete_MainContents");
        }
    }

    /// <summary>
    /// Leaves immediately, without PlayAnimation's delay.
    /// </summary>
    private void OnCloseClicked()
    {
        LeaveComplete_MainContents();
    }
    #endregion

    #region 判斷是否轉生與碎片
    // UIButtonMessage對應的完成事件
    private void OnBtnClicked(GameObject go)
    {
        // Same shared click gate as the title button. Only the main action button is handled:
        // surpass when haveOrNot is true, summon otherwise.
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            if (go == _surpassContent.button)
            {
                CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
                
                if (haveOrNot == true) // 卡片已經有轉生
                {
                    if (HaveFragment < NeedFragment) // 需求碎片不夠
                    {
                        // A tip prefab is spawned at WaringPos and destroyed after 2 seconds
                        // through CDaemon.DelayCall, so nothing is sent to the server.
                        GameObject NotEnoughSoul = NGUITools.AddChild(_surpassContent.WaringPos, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
                        NotEnoughSoul.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5020017));

                        CDaemon.DelayCall(2.0f, () => {
                            GameObject.Destroy(NotEnoughSoul);
                        });
                    }
                    else // 開始轉生
                    {
                        StartSurpass();
                    }
                }
                else // 卡片尚未轉生
                {
                    CreateCardInfo();
                }
            }
        }
    }

    IEnumerator Delet()
    {
        yield return new WaitForSeconds(0.2f);
    }

    // 開始轉生
    private void StartSurpass()
    {
        // Before any request is sent, a card at the star limit gets a message box and the page
        // leaves, and a silver shortfall offers a purchase and returns.
        SurpassData surpassData = CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.InfoID);

        if (surpassCard.Star >= CommonData.Instance.GameSettings.StarLimit)
        {
            UIMessageBox.Show(PagePanel, 5020010, 5020011, 5000014);
            PlayAnimation("leave", "LeaveComplete_MainContents");
            return;
        }

        if (GameApp.Instance.SelfData.SilverCoin < (surpassData.Cost * (surpassCard.Star + 1)))
        {
            UIMessageBox.Show(PagePanel, 5020008, 5020009, 5000608, EnterStoreBuyMoneyPage, 5000661, null);
            return;
        }

        // On success the content is destroyed and the surpass animation starts; RefreshUserInfo
        // runs whether the request succeeded or not.
        MessageHandler.FragmentSurpass(surpassCard, (bool ok, string msg) => {
            if (ok)
            {
                MessageHandler handler = GameApp.Instance.MsgHandler;
                handler.sendResponse(true);
                // After this destroy, _surpassContent compares equal to null, so OnAnimationFinish
                // takes the SetupCoreContents branch and rebuilds.
                GameObject.Destroy(_surpassContent.gameObject);

                // 更新所有戶面
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Surpass);
                StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.RankUp);

                // 打開豎立卡牌模型的功能
    			CUICardInfoPage.GetCardInfoPage.EnableIdolInfoCamera(true);

                // 轉生動畫
                SetupAnimation(surpassCard, MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.Info.ID).FragmentID));

                CourseManager.Instance.NextStepForSendMessage();

                if (OnHideInfoPage != null)
                {
                    OnHideInfoPage();
                }
            }

            Main.Instance.RefreshUserInfo();
        });

        // Plays right after the request call returns, not inside the response callback.
        GameAudioManager.PlayMultiSound("Sound/UI/UI_Cash_3");
    }

    // 信件通知跳轉至購買幣的介面
	public void EnterStoreBuyMoneyPage()
	{
		// Builds the coin offer from the shop row set in GameSettings. The gold price is the
		// MoreNumTable entry at DailyBuy + 1; for example, 2 purchases today reads index 3, and
		// the text shows "2/" plus the VIP daily maximum.
		NormalShop normalShopData = CommonData.Instance.NormalShopTable.GetNormalShopData(CommonData.Instance.GameSettings.MainpageBuyCoin);
        int DailyBuy = PlayerData.Instance.dailyPurchaseCount[normalShopData.ID];
        int DailyBuyMax = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase;
        int coins = normalShopData.Amount;
		int cost = 0;

		if(CommonData.Instance.MoreNumTable.GetMoreNumData(normalShopData.Price) != null)
		{
			cost = CommonData.Instance.MoreNumTable.GetMoreNumData(normalShopData.Price)[DailyBuy + 1];
		}

        string message = string.Format(MainUIGeneral.FormatString(8000028), cost, coins, DailyBuy  + "/" + DailyBuyMax);
        UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), message, CommonData.Instance.TranslatedString(5000660), () => {
            CheckBuy(normalShopData.ID);
        }, CommonData.Instance.TranslatedString(5000661), () => { });
	}

    /// <summary>
    /// Checks the gold price first, then the VIP daily cap, and only then sends the purchase. The
    /// result arrives in the CheckBuy overload below.
    /// </summary>
    private void CheckBuy(int id)
    {
        NormalShop normalShopData = CommonData.Instance.NormalShopTable.GetNormalShopData(id);
        int DailyBuy = PlayerData.Instance.dailyPurchaseCount[normalShopData.ID];

        if (GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.GetMoreNumData(normalShopData.Price)[DailyBuy + 1])
        {
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), () => {
                FakeHiding();
                manager.PushPage("StoreCoinSelectPage");
            }, CommonData.Instance.TranslatedString(5000661), () => { });
        }
        else if (DailyBuy >= CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxCoinPurchase)
        {
            // Reads the next VIP row to decide between offering a VIP upgrade and a plain notice
            // when no higher level exists.
            VipEntry nextVipLevelData = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];

            if (nextVipLevelData != null)
            {
                UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), MainUIGeneral.FormatString(8000029), CommonData.Instance.TranslatedString(8000023), () => {
                    FakeHiding();
                    topframe.GotoPage(10);
                }, CommonData.Instance.TranslatedString(5000661), () => { });
            }
            else if (nextVipLevelData == null)
            {
                UIMessageBoxInfo leavedPageData = new UIMessageBoxInfo();
                leavedPageData.title = CommonData.Instance.TranslatedString(5000031);
                leavedPageData.infomation = CommonData.Instance.TranslatedString(5000686);
                leavedPageData.okString = CommonData.Instance.TranslatedString(5000014);

                UIMessageBox.Show(leavedPageData, PagePanel, (Action)null);
            }
        }
        else
        {
            MessageHandler handler = GameApp.Instance.MsgHandler;
            // The method group resolves to the (bool, CJsonValue, List<Card>) overload of
            // CheckBuy.
            handler.Purchase(Shop.Normal, normalShopData.ID, CheckBuy);
        }
    }

    /// <summary>
    /// The top frame and button state are refreshed before the success check. On success the card
    /// data, material counts and label are re-run so silver-dependent text updates.
    /// </summary>
    private void CheckBuy(bool ok, CJsonValue json, List<Card> cards)
    {
        topframe.Refresh();
        UpdateButtonStatus(surpassCard);

        if (ok == true)
        {
            UIMessageBoxInfo leavedPageData = new UIMessageBoxInfo();
            leavedPageData.title = CommonData.Instance.TranslatedString(5000031);
            leavedPageData.infomation = MainUIGeneral.FormatString(5001120);
            leavedPageData.okString = CommonData.Instance.TranslatedString(5000014);

            UIMessageBox.Show(leavedPageData, PagePanel, (Action)null);

            SetupSurpassCardData(surpassCard);
            SetupMaterialCardData(surpassCard);
            ChangeBtnLabel();
        }
        else if (ok == false)
        {
            UIMessageBoxInfo leavedPageData = new UIMessageBoxInfo();
            leavedPageData.title = CommonData.Instance.TranslatedString(5000031);
            leavedPageData.infomation = MainUIGeneral.FormatString(5001121);
            leavedPageData.okString = CommonData.Instance.TranslatedString(5000014);

            UIMessageBox.Show(leavedPageData, PagePanel, (Action)null);
        }
    }

    /// <summary>
    /// Only acts when silver now covers m_Cost × (Star + 1): the button turns green and is
    /// relabelled. When silver is still short nothing changes.
    /// </summary>
    private void UpdateButtonStatus(Card card)
    {
        SurpassData surpassData = CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.InfoID);
        if (GameApp.Instance.SelfData.SilverCoin >= surpassData.m_Cost * (card.Star + 1))
        {
            _surpassContent.waringMoney.text = MainUIGeneral.FormatString(5020018);
            _surpassContent.button.GetComponent<UIButton>().normalSprite = GREENBUTTONSPRITENAME;
            _surpassContent.button.GetComponent<UIButton>().pressedSprite = GREENBUTTONSPRITENAME;
            _surpassContent.button.transform.FindChild("Label").GetComponent<UILabel>().text = MainUIGeneral.FormatString(5020001);
            _surpassContent.button.transform.FindChild("Label").GetComponent<UILabel>().effectColor = new Color(0f, 0.396f, 0.133f);
            moneyQuantity = true;
        }
    }
    
    // 生成卡片資訊 (生成新卡時)
    private void CreateCardInfo()
    {
        // Summon costs m_Cost × Star silver. The request carries only the fragment ID, and the
        // server returns the new card.
        SurpassData surpassData = CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.InfoID);

        if (GameApp.Instance.SelfData.SilverCoin < (surpassData.Cost * surpassCard.Star))
        {
            UIMessageBox.Show(PagePanel, 5020008, 5020037, 5000608, EnterStoreBuyMoneyPage, 5000661, null);
            return;
        }

        MessageHandler.FragmentSummon(CommonData.Instance.SurpassDataTable.GetSurpassData(surpassCard.Info.ID).FragmentID, (bool ok, string msg, Card card) => {
            if (ok)
            {
                CourseManager.Instance.NextStepForSendMessage();
                GameObject.Destroy(_surpassContent.gameObject);

                // 播放Summon動畫
                SetupAnimation_1(card);

                // The new card is stored after the animation is created; OnAnimationFinish_1 runs
                // later, on a screen click, and reloads it by this ID.
                surpassCard = card;
            }

            // User info and both status counters are refreshed whether the summon succeeded or
            // not.
            Main.Instance.RefreshUserInfo();

            // 更新所有戶面
            StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.Surpass);
            StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.RankUp);
        });
    }

    private void OnSurpassCard(WebMsg msg)
    {
        // Advances the tutorial only when the reply has error code 0.
        if (msg.ErrorCode == 0)
        {
            CourseManager.Instance.NextStepForSendMessage();
        }
    }
    #endregion

    #region 動畫設定
    // 設定轉生動畫
    private void SetupAnimation(Card surpass, Card material)
    {
        // Shows the surpassed card with its fragment card in front of the content at z = -49; a
        // screen click calls OnAnimationFinish.
        CardTextureDisplay.Properties properties = new CardTextureDisplay.Properties();
        properties.card = new Card[2] { surpass, material };
        properties.OnScreenClick = OnAnimationFinish;
        properties.type = CardTextureDisplay.DisplayType.Surpass;
        
        CardTextureDisplay.Show(contents, new Vector3(0, 0, -49), properties);
    }

    // 設定招喚卡動畫
    private void SetupAnimation_1(Card surpass)
    {
        CardTextureDisplay.Properties properties = new CardTextureDisplay.Properties();
        properties.card = new Card[1] { surpass };
        properties.OnScreenClick = OnAnimationFinish_1;
        properties.type = CardTextureDisplay.DisplayType.MultiGacha;

        CardTextureDisplay.Show(contents, new Vector3(0, 0, -49), properties);
    }

    // 轉生動畫播放完畢
    private void OnAnimationFinish(UIPageAnimation page)
    {
        // Reloads the card by ID from SelfData so the following steps use the post-surpass copy.
        string showID = surpassCard.ID;

        surpassCard = GameApp.Instance.SelfData.FindCard(showID);

        if (OnShowInfoPage != null)
        {
            OnShowInfoPage();
        }

        UICardInfoPage GetCardInfoPage = manager.GetPage("UICardInfoPage") as UICardInfoPage;
        GetCardInfoPage.RenewCardInfo(surpassCard);
        GetCardInfoPage.RefereshCardInfo();

        // Below the limit the page is rebuilt if needed, refreshed, and the power gain checked. At
        // the limit the page leaves and OnCheckTotalPower fires.
        if ((surpassCard.Star >= CommonData.Instance.GameSettings.StarLimit) == false)
        {
            if (_surpassContent == null)
            {
                SetupCoreContents();
            }

            SetupSurpassCardData(surpassCard);
            SetupMaterialCardData(surpassCard);
            ChangeBtnLabel();

            topframe.infomodelcamera.enabled = false;

            CheckTotalPower();
        }
        else
        {
            LeaveComplete_MainContents();

            if (OnCheckTotalPower != null)
                OnCheckTotalPower();
        }
    }

    // 招喚卡動畫播完畢
    private void OnAnimationFinish_1(UIPageAnimation page)
    {
        // Same reload and rebuild as OnAnimationFinish, but without the info page refresh, the
        // camera change or the power check.
        string showID = surpassCard.ID;

        surpassCard = GameApp.Instance.SelfData.FindCard(showID);
		
        if ((surpassCard.Star >= CommonData.Instance.GameSettings.StarLimit) == false)
        {
            if (_surpassContent == null)
            {
                SetupCoreContents();
            }

            SetupSurpassCardData(surpassCard);
            SetupMaterialCardData(surpassCard);
            ChangeBtnLabel();
        }
        else
        {
            LeaveComplete_MainContents();
        }
    }

    // 設定技能願畫以及音效
    private void SetupSkillUpSFX()
    {
        // The loading box key "SurpassLoading" has to match the one LoadAssetFinish removes.
        Main.Instance.ShowUILoadingBox("SurpassLoading");

        // 建立下載項目清單
        List<string> urlArray = new List<string>();
        urlArray.Add("UILocal/SFX/ui_skill_up");

        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadComplete = this.LoadAssetFinish;

        // 執行下載Asset
        assetModel = new ABAssetModel();
        assetModel.InceptTask(urlArray, listener, false);
    }

    // 完成Asset下載流程後執行 參數(0)
    private void LoadAssetFinish(int index)
    {
        Main.Instance.RemoveUILoadingBox("SurpassLoading");

        // The effect is parented under contents, so destroying contents also removes it.
        skillUpSFX = NGUITools.AddChild(contents, assetModel.GetAsset("UILocal/SFX/ui_skill_up") as GameObject);
        // The timer is started by name, so DestroySkillUpSFX must keep this name.
        Invoke("DestroySkillUpSFX", 1.5f);
    }
    #endregion

    #region 刪除物件
    /// <summary>
    /// Clears the top frame hook when the component is destroyed; this uses the topframe cached in
    /// Show.
    /// </summary>
    void OnDestroy()
    {
        topframe.OnRefresh = null;
    }

    // 刪除技能升級特效
    private void DestroySkillUpSFX()
    {
        // The Destroy call is skipped when there is no effect, but the field is reset either way.
        if (skillUpSFX != null)
        {
            GameObject.Destroy(skillUpSFX);
        }

        skillUpSFX = null;
    }
    #endregion

    #region 檢查戰鬥力
    /// <summary>
    /// Shows a tip for a power increase, then moves the baseline. Example: baseline 1200 and new
    /// power 1350 shows +150, and 1350 becomes the baseline for the next surpass. A drop or no
    /// change shows no tip.
    /// </summary>
    private void CheckTotalPower()
    {
        if (totalPower != 0)
        {
            int powerAdd = FightingFormula.CardPower(surpassCard, GameApp.Instance.SelfData.MilitarySaintLevel) - totalPower;
            if (powerAdd > 0)
            {
                AddPowerTip.Show(_surpassContent.gameObject, surpassCard.Info.ShortName, powerAdd, totalPower);
            }
        }

        totalPower = FightingFormula.CardPower(surpassCard, GameApp.Instance.SelfData.MilitarySaintLevel);
    }
    #endregion
}
