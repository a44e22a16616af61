/*
 * Runs the bounty challenge screen, a PvP page on which the player fields the first three cards of
 * the Pvp.MoneyGroupId card group, picks a stage whose cost is paid from pvpPoint[3], picks an
 * opponent and starts a round through PvpRankBattle. Show calls OpenPage, which sets the Pvp rule,
 * loads stage costs and builds the UI through SetupUIWidgets. It then fetches member states if
 * none are cached and continues in CallBackFromState, which sorts candidate cards, fills the group
 * once per account and draws the card buttons. A stage click goes GoBattle → ShowChoiceContent →
 * OnChoiceClicked → RunBattle, and PvpRunBattle sends the request three seconds later. The
 * doAction, doBuyCoin and doInfo flags and the shared SelfData.IsClickBtn gate keep these flows
 * from re-entering, and group edits collected in Main.Instance.GroupChangeIDs are sent when the
 * page hides, the app pauses or it quits.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Game;

/// <summary>
/// A UIPageManager page that also implements the caller interfaces of PvpMessagePage and
/// PvpSelectPage. Its UI is built from prefabs at runtime rather than placed in the scene, so most
/// widget references are null until SetupUIWidgets has run.
/// </summary>
public class BountyChallengePage : UIPageManager.UIPage , PvpMessagePage.Caller, PvpSelectPage.PvpSelectPageCaller
{
    /// <summary>
    /// SetupAnimations registers element 0 under "enter" and element 1 under "leave", so the array
    /// needs at least two clips if that method runs.
    /// </summary>
    public AnimationClip[] contentsAni;
    private UILabel equiTitle;
    /// <summary>
    /// Passed to AppStoreManager.ShowConnectingDialog both when RunBattle opens the connecting
    /// dialog and when the PvpRunBattle callback closes it, so the two calls refer to the same
    /// dialog.
    /// </summary>
    public static string MsgId = "BountyChallengePage";
    private string title;
    private string announcements;
    private string nextPage;
    private UIWidget.Pivot pivot;
    private TopFrame topframe;
    /// <summary>
    /// Can stay null. Update and CheckBattle check the list for null before iterating, and they
    /// skip null entries inside it.
    /// </summary>
    private List<GameObject> opponentItems;
    
    
    /// <summary>
    /// Field initialisers run when the component is created, so CommonData.Instance must already be
    /// loaded at that point for these translated strings to resolve.
    /// </summary>
    private readonly string backBtnStr = CommonData.Instance.TranslatedString(5000011);
    private string[] titleNames = new string[] { CommonData.Instance.TranslatedString(5001701), CommonData.Instance.TranslatedString(5001702), CommonData.Instance.TranslatedString(5001703)};

    private GameObject Integral;
    public int TeamCount;

    /// <summary>
    /// Stored by Show and copied into topPage by OpenPage. topPage's panel is the parent used to
    /// rebuild the widgets after the card selector closes.
    /// </summary>
    UIPageManager.UIPage targetPage;
    private bool doBattle = false;
    /// <summary>
    /// Set while a cooldown reset request is in flight, so that a second tap on ResetTime does not
    /// send another request before the callback clears it.
    /// </summary>
    private bool isResetingTime = false;

    public List<GameObject> TeamList = new List<GameObject>();

    /// <summary>
    /// Static, so other code can read it without a reference to the page. RunShowRefreshBtn sets it
    /// to true once the refresh button is shown again.
    /// </summary>
    public static bool canDoAction = false;
    /// <summary>
    /// Set by SetWuCard: true when the money group holds at least one card, and false when the page
    /// falls back to showing suggested cards.
    /// </summary>
    public static bool canBattle = false;

    public static bool BountyChallengeIsPass = false;

    /// <summary>
    /// GoBattle overwrites this with the CourseButton number of the stage button that was clicked.
    /// MakeItem_1 numbers those buttons "prePaidGiftBtn_{i}", so the initial value matches the
    /// first stage.
    /// </summary>
    public static string CBNumber = "prePaidGiftBtn_0";

    /// <summary>
    /// Set by OnChoiceClicked from the opponent entry the player chose. It is static so that it can
    /// still be read after the page has been torn down.
    /// </summary>
    public static int BattlePower = 0;

    /// <summary>
    /// Root object that holds all of this page's UI. SetupUIWidgets creates it under the page's
    /// parent only when it is null, and Hide destroys it.
    /// </summary>
    GameObject panel;
    /// <summary>
    /// Instance of the BountyPageContent prefab. SetupUIWidgets returns at once while this is
    /// non-null, so FakeHiding destroys it and clears the reference to allow a rebuild when the
    /// page comes back.
    /// </summary>
    GameObject contents;
    WidgetsCollector widgets;
    UIPageManager manager;
    CardSelector cardselector;

    UIPageManager.UIPage topPage;
    CardSampleInfoPage cardSampleInfoPage;

    /// <summary>
    /// WidgetsCollector on contents. Every widget accessor below reads collects at a fixed index,
    /// so these indices must match the prefab's order.
    /// </summary>
    WidgetsCollector widgetCollector;

    /// <summary>
    /// The three card buttons, created on demand by SetWuCard and reused across its calls until
    /// FakeHiding destroys them.
    /// </summary>
    GameObject OneWu;
    GameObject TwoWu;
    GameObject ThreeWu;

    /// <summary>
    /// Candidate cards from GetSurpassSelectorList, sorted by PowerGeneralSort. It is the source
    /// for both the automatic group fill and the fallback display.
    /// </summary>
    private List<Game.Card> albumCardList = new List<Game.Card>();
    /// <summary>
    /// Compacted copy of the money group that holds only its non-null cards, in slot order.
    /// </summary>
    private List<Game.Card> showCardList = new List<Game.Card>();

    /// <summary>
    /// Static copy of the top frame's local position. SetupAniTop and SetAniTopStatus refresh it
    /// from Main.Instance.topFrame.topObj.
    /// </summary>
    public static Vector3 ReSetTopObjPos = new Vector3(-102, 355, 727);
    /// <summary>
    /// Recomputed by RefreshChallenge as the daily bounty allowance minus the bounty challenges
    /// already used today.
    /// </summary>
    private int canChallengeCounts;
    /// <summary>
    /// Course category passed to AddCourseButton by the three-string SetupBtn overload and by
    /// SetupNewBtn.
    /// </summary>
    string catagory = "CardGroup";
    float smooth = 2.0F;
    float smoothIN = 2.25F;
    
    Type pageType = Type.BattlePage;

    public override string Name { get { return "BountyChallengePage"; } }
    public string Title { get { return title; } }
    public string Contents { get { return announcements; } }
    public UIWidget.Pivot Pivot { get { return pivot;} }

    public GameObject CardButtonPref;

    /// <summary>
    /// Rebuilt on each call to GetGeneralList and handed to the card info page as its browsable
    /// list.
    /// </summary>
    private List<Game.Card> GeneralList;
    /// <summary>
    /// Keeps its default of 0 in this class, so GetGeneralList sorts by level every time.
    /// </summary>
    private int sortType;
    /// <summary>
    /// Parsed from the clicked card button's id in WuClick, then matched against InfoID by
    /// FindSelfCardInCardAlbum.
    /// </summary>
    public int TargetInfoId;
    /// <summary>
    /// Guards AddCoinUseGold against a second purchase dialog. Every exit path of that flow clears
    /// it, as does a successful AfterBuyCoins.
    /// </summary>
    private bool doBuyCoin = false;
    /// <summary>
    /// Price of the coin purchase in progress, recorded by BuyCoins before the request is sent.
    /// </summary>
    private int nowBuyCoinValue;
 
    private static int HasBuyCounts = 1; //已經購買次數

    public bool openLevelGroup = true;

    /// <summary>
    /// Entry point when the page is pushed. The UI is built first so that the state callback, which
    /// may run at once or after a server reply, always finds CardPanel and the label widgets in
    /// place.
    /// </summary>
    public override void Show(UIPageManager.UIPage p)
    {
        targetPage = p;
        OpenPage();
        // An empty member state dictionary means no data has been fetched yet, so it is requested
        // and the page continues in the callback. Otherwise the cached states are reused right
        // away.
        if (PvpRankBattle.DicMemberState.Count == 0)
        {
            PvpRankBattle.GetMoneyChallengeState(CallBackFromState);
        }
        else
        {
            CallBackFromState();
        }
        Main.Instance.topFrame.PushTopObj();

        // Clears the shared click gate so the first tap on this page is accepted, even if the
        // previous page left it set.
        GameApp.Instance.SelfData.IsClickBtn = false;
        // Requested at most once per account: GetPlayOff sets the PlayerPrefs flag to 1 once the
        // reply arrives.
        if (OneTimeCheckGetReward == 0)
        {
            GameApp.Instance.MsgHandler.GetPayoff(GetPlayOff);
        }
    }

    /// <summary>
    /// Runs after member states are available. It sorts by power before SetPowerPvpCard so that the
    /// automatic fill takes the strongest eligible cards.
    /// </summary>
    private void CallBackFromState()
    {

        albumCardList = GetSurpassSelectorList();
        albumCardList.Sort((Game.Card x, Game.Card y) => PowerGeneralSort(x, y));
        // The automatic group fill happens once per account, because SetPowerPvpCard sets this
        // PlayerPrefs flag to 1.
        if (DoSetBountyChallengeOneTimePvp == 0)
        {
            SetPowerPvpCard();
        }
        SetWuCard();

    }

    /// <summary>
    /// Prepares shared PvP state and builds the UI. It resets the three action guards so that a
    /// flag left set on an earlier visit cannot block input now.
    /// </summary>
    void OpenPage()
    {
        Pvp.rule = Pvp.PvpRule.MoneyMoney;
        Pvp.active = true;

        doInfo = false;
        doBuyCoin = false;
        doAction = false;

        // Hides the top frame's goods bar and buy button while the page is up. Hide and FakeHiding
        // turn them back on.
        Main.Instance.topFrame.goodsBar.gameObject.SetActive(false);
        Main.Instance.topFrame.goodsBuy.SetActive(false);

        topPage = targetPage;

        StaterManager.Instance.SetTypeStaterValue(StaterManager.Type.MainPage);
        SetupUIWidgets(topPage.PagePanel.gameObject);

        // Overwrites the default costs with each stage's BountyBet, so index i of totlemoney lines
        // up with stage item i in MakeItem_1. With two stage levels only totlemoney[0] and [1]
        // change, and the rest keep their defaults.
        stageLevelList = CommonData.Instance.BountyRuleDataTable.StageLevelList;
        for (int i = 0; i < stageLevelList.Count; i++)
        {
            totlemoney[i] = CommonData.Instance.BountyRuleDataTable.Data[stageLevelList[i]].BountyBet;
        }
    }

    /// <summary>
    /// Per-account flag stored under AccountID + "_OneTimeCheckGetReward". The getter writes 0 the
    /// first time the key is missing, so a new account reads 0.
    /// </summary>
    public static int OneTimeCheckGetReward
    {
        get
        {
            if (!PlayerPrefs.HasKey(GameApp.Instance.SelfData.AccountID + "_OneTimeCheckGetReward"))
            {
                PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "_OneTimeCheckGetReward", 0);
            }
            return PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "_OneTimeCheckGetReward");
        }
        set
        {
            PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "_OneTimeCheckGetReward", value);
        }
    }
    /// <summary>
    /// Reply handler for GetPayoff. It marks the payoff as fetched for this account and refreshes
    /// the top frame so any changed values are shown.
    /// </summary>
    private void GetPlayOff(WebMsg msg)
    {
        OneTimeCheckGetReward = 1;
        this.topframe.Refresh();
    }

    /// <summary>
    /// Per-account PlayerPrefs flag that defaults to 0. GoBattle sets it to 1 every time a stage
    /// button is pressed.
    /// </summary>
    public static int PvpUseBountyChallenge
    {
        get
        {
            if (!PlayerPrefs.HasKey(GameApp.Instance.SelfData.AccountID + "_PvpUseBountyChallenge"))
            {
                PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "_PvpUseBountyChallenge", 0);
            }
            return PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "_PvpUseBountyChallenge");
        }
        set
        {
            PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "_PvpUseBountyChallenge", value);
        }
    }

    /// <summary>
    /// Per-account PlayerPrefs flag that defaults to 0. Once it is 1, CallBackFromState no longer
    /// overwrites the money group with an automatic pick.
    /// </summary>
    public static int DoSetBountyChallengeOneTimePvp
    {
        get
        {
            if (!PlayerPrefs.HasKey(GameApp.Instance.SelfData.AccountID + "_DoSetBountyChallengeOneTimePvp"))
            {
                PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "_DoSetBountyChallengeOneTimePvp", 0);
            }
            return PlayerPrefs.GetInt(GameApp.Instance.SelfData.AccountID + "_DoSetBountyChallengeOneTimePvp");
        }
        set
        {
            PlayerPrefs.SetInt(GameApp.Instance.SelfData.AccountID + "_DoSetBountyChallengeOneTimePvp", value);
        }
    }
    /// <summary>
    /// Clears slots 0–2 of the money group, then fills them in order with the first cards from the
    /// sorted albumCardList that either have no member state or have State 0. Example: if the top
    /// card has state 1 and the next three have no state, cards 2, 3 and 4 fill the slots. With
    /// fewer than three eligible cards the remaining slots stay empty. The group is sent to the
    /// server and the one-time flag is set.
    /// </summary>
    private void SetPowerPvpCard()
    {
        int count = 0;
        GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][0] = string.Empty;
        GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][1] = string.Empty;
        GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][2] = string.Empty;
        foreach (Game.Card card in albumCardList)
        {
            //是否為被悔挑戰角色
            if (PvpRankBattle.DicMemberState.ContainsKey(card.ID))
            {
                //為可以出來選擇角色
                if (PvpRankBattle.DicMemberState[card.ID].State == 0)
                {
                    GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][count] = card.ID;
                    count++;
                }
            }
            else
            {
                GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][count] = card.ID;
                count++;
            }

            // Stops after the third card so that count never goes past slot 2.
            if (count >= 3)
            {
                break;
            }
        }
        GameApp.Instance.MsgHandler.FormCardGroup(Pvp.MoneyGroupId, GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId]);
        DoSetBountyChallengeOneTimePvp = 1;
    }

    /// <summary>
    /// Comparison for List.Sort that orders by FightingFormula.CardPower descending, then by level,
    /// quality and star, all descending. Example: powers 500 (x) and 800 (y) give 800 - 500 = 300
    /// &gt; 0, so x sorts after y.
    /// </summary>
    int PowerGeneralSort(Game.Card x, Game.Card y)
    {
        int cardXCharacterPower = FightingFormula.CardPower(x, 1);
        int cardYCharacterPower = FightingFormula.CardPower(y, 1);

        if (cardXCharacterPower == cardYCharacterPower)
        {
            if (x.Level == y.Level)
            {
                if (x.Info.Quality == y.Info.Quality)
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
                    return y.Info.Quality - x.Info.Quality;
                }
            }
            else
            {//大到小
                return y.Level - x.Level;
            }
        }
        else
        {
            return cardYCharacterPower - cardXCharacterPower;
        }
    }
    /// <summary>
    /// Turns on the model camera and turns off the info model camera, clears TeamList, disables the
    /// top frame's mail and config buttons, and hides pvpRankInfo and BattleConfirm. Those two
    /// fields are assigned only by SetupBasicWidget.
    /// </summary>
    public void Set3DModel(UIPageManager.UIPage p)
    {
        if (p.PagePanel.gameObject != null)
        {
            Main.Instance.topFrame.modelCamera.enabled = true;
            Main.Instance.topFrame.infomodelcamera.enabled = false;
            TeamList.Clear();
        }
        topframe.SetMailButtonEnable(false);
        topframe.SetConfigButtonEnable(false);
        pvpRankInfo.SetActive(false);
        BattleConfirm.SetActive(false);
    }

    /// <summary>
    /// Full teardown when the page is removed. The panel is destroyed immediately rather than at
    /// end of frame, references are cleared, and any pending group edits are flushed to the server.
    /// </summary>
    public override void Hide()
    {
        Main.Instance.topFrame.goodsBar.gameObject.SetActive(true);
        Main.Instance.topFrame.goodsBuy.SetActive(true);
        resetTime = 0;

        GameObject.DestroyImmediate(panel);
        CleanUp();
        FormCardGroupToServer();
    }
    /// <summary>
    /// Reads the UIPanel that SetupUIWidgets added to panel, so it is only usable after the widgets
    /// have been built.
    /// </summary>
    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }
    
    public PvpSelectPage.Type PageToShow { get; private set; }

    /// <summary>
    /// UIButton.current refers to the button being dispatched only during an NGUI onClick call, so
    /// this handler must be called from that event.
    /// </summary>
    private void OnBtnClick()
    {
        GameObject target_btn = UIButton.current.gameObject;
        OnBtnClicked(target_btn);
    }

    /// <summary>
    /// Handles buttons wired by the three-string SetupBtn through a UIButtonMessage. The shared
    /// IsClickBtn gate plus BtnClickCD stops double taps across pages, and the tutorial is advanced
    /// for the clicked button before the action runs.
    /// </summary>
    public void OnBtnClicked(GameObject src)
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());

            // Team edit: slides the top buttons away, then PlayAnimation invokes OnLeaveCompleted
            // after 0.25 s, which pushes the team page.
            if (src == EditPvpBtn)
            {
                Pvp.rule = Pvp.PvpRule.MoneyMoney;
                Pvp.active = true;
                LeavePage();
                PlayAnimation("leave", "OnLeaveCompleted");
            }

            else if (src == RewardBtn)
            {
                // FakeHiding removes this page's content before the next page is pushed over it,
                // while the panel stays so the page can rebuild when it returns.
                FakeHiding();
                manager.PushPage("MoneyMoneyPVPShopPage");
            }

            else if (src == RecordBtn)
            {
                FakeHiding();
                manager.PushPage("BountyChallengeRecordPage");
            }
        }
    }

    /// <summary>
    /// Waits wt seconds, flies the opponent items in, then shows the refresh button and time label
    /// and hides BattleConfirm, but only when SetupBasicWidget has assigned RefreshBtn.
    /// </summary>
    private IEnumerator RunPvpInItem(float wt)
    {
        yield return new WaitForSeconds(wt);
        RefreshPvpFlyInItem();
        if (RefreshBtn != null)
        {
            RefreshBtn.SetActive(true);
            BattleConfirm.SetActive(false);
            timeValue.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Reopens input for the opponent list after the fly-in has had time to start.
    /// </summary>
    private IEnumerator RunShowRefreshBtn(float wt)
    {
        yield return new WaitForSeconds(wt);
        canDoAction = true;
        RefreshBtn.SetActive(true);
    }

    /// <summary>
    /// Slides each opponent item to x = 500 with a staggered duration of 0.05 + i × 0.2 s. For
    /// example, item 2 takes 0.45 s.
    /// </summary>
    private void PvpFlyOutTime()
    {
        for(int i=0;i<opponentItems.Count;i++)
        {
            TweenPosition.Begin(opponentItems[i], 0.05f + i * 0.2f, new Vector3(500, opponentItems[i].transform.localPosition.y, -5));
        }
    }

    /// <summary>
    /// Mirror of PvpFlyOutTime that moves items back to x = 0 with the same stagger, skipping
    /// destroyed entries, and re-enables actions 0.25 s later.
    /// </summary>
    private void RefreshPvpFlyInItem()
    {
        for (int i = 0; i < opponentItems.Count; i++)
        {
            if (opponentItems[i] != null)
            {
                TweenPosition.Begin(opponentItems[i], 0.05f + i * 0.2f, new Vector3(0, opponentItems[i].transform.localPosition.y, -5));
            }
        } 
        StartCoroutine(RunShowRefreshBtn(0.25f));
    }

    /// <summary>
    /// Slides the top buttons out first, and 0.2 s later opens the store by method name through
    /// Invoke.
    /// </summary>
    private void BuyCoin()
    {
        LeavePage();
        Invoke("GotoStoreCoinPage", 0.2f);
    }

    private void GotoStoreCoinPage()
    {
        FakeHiding();
        manager.PushPage("StoreCoinSelectPage");
    }

    /// <summary>
    /// Spends gold to clear the RankBattle cooldown. If gold is below the ResetPvpCooldownCost
    /// setting, it offers the gold purchase window instead. A failed reset shows a message and
    /// leaves the cooldown unchanged.
    /// </summary>
    private void ResetTime()
    {
        if (GameApp.Instance.SelfData.GoldCoin < GameSettings.Instance.Get("ResetPvpCooldownCost").n)
        {
            Window.Vip.ShowBuyGold(PagePanel, BuyCoin);
        }
        else if (!isResetingTime)
        {
            isResetingTime = true;
            Pvp.ResetCooldown(Pvp.PvpType.RankBattle, (bool ok, string msg) =>
            {
                isResetingTime = false;
                if (ok)
                {
                    topframe.Refresh();
                }
                else 
                {
                    UIMessageBox.Show(panel.GetComponent<UIPanel>(), 5000031, 5001121, 5000014);
                }
            });
        }
    }

    /// <summary>
    /// Called by name from PlayAnimation. The push is deferred one frame, so the objects passed to
    /// Destroy in FakeHiding are gone before BCContingentPage is built.
    /// </summary>
    public void OnLeaveCompleted()
    {
        FakeHiding();
        CDaemon.CallAfterOneFrame(() =>
        {
            CardButton.ShowBlood = false;
            UIPageManager.UIPage page = manager.PushPage("BCContingentPage");
        });
    }

    public void OnLeaveCompleted4()
    {
        FakeHiding();
        manager.PushPage("PvpMessagePage");
    }

    /// <summary>
    /// Opens the card selector for the slot in _groupMemberIndex. Every non-null card of every card
    /// group is passed as in use, and removal is offered for every slot except 0. The properties
    /// link back to this page's remove, select, back and enable-list handlers.
    /// </summary>
    public void OnLeaveCompleted2()
    {
        FakeHiding();

        bool hasRemove = !(_groupMemberIndex == 0) ;

        List<Game.Card> cardList = new List<Game.Card>();
        for (int i = 0; i < MaxGroupCount; i++)
        {
            for (int j = 0; j < CardGroups[i].Count; j++)
            {
                if (CardGroups[i][j] != null)
                {
                    cardList.Add(CardGroups[i][j]);
                }
            }
        }

        CardSelector.SingleProperties properties = new CardSelector.SingleProperties()
            {
                titleStr = _groupMemberIndex < MaxGeneralCard ? CommonData.Instance.TranslatedString(5000141) : CommonData.Instance.TranslatedString(5000141),
                cardsInUsing = cardList,
                OnBackFN = LeaveSSCardPage,
                hasRemove = hasRemove,
                OnCardRemove = OnRemoveGroupCard,
                OnCardSelect = OnCardSelect,
                GetEnableListFN = GetCardEnableList,
            };
        
        cardselector = CardSelector.Show(panel, Vector3.zero, properties, false, false);
    }

    /// <summary>
    /// Adds a CardSampleInfoPage in front of the page at z = -3. OK goes to
    /// OnChangeGroupCardConfirm, which commits _cardSelectInList; cancel clears it.
    /// </summary>
    void ShowCardSampleInfoPage(Game.Card card)
    {
        GameObject target = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/CardSampleInfoPage") as GameObject);
        target.transform.localPosition = new Vector3(0, 0, -3);
        cardSampleInfoPage = target.GetComponent<CardSampleInfoPage>();
        cardSampleInfoPage.OnOKFunction = OnChangeGroupCardConfirm;
        cardSampleInfoPage.OnCancelFunction = OnCardSelectCancel;
        cardSampleInfoPage.ShowCardSamplePage(card);
    }

	/// <summary>
	/// Clears the contents reference only; the object itself is destroyed by the caller.
	/// </summary>
	void CleanPart()
    {
        contents = null;
    }

	void CleanUp()
    {
        CleanPart();
        panel = null;
    }

	/// <summary>
	/// Hides the page without popping it: restores the goods bar, destroys the three card buttons
	/// and contents, and keeps panel. Because contents becomes null, the next SetupUIWidgets call
	/// rebuilds the UI.
	/// </summary>
	void FakeHiding()
    {
        Main.Instance.topFrame.goodsBar.gameObject.SetActive(true);
        Main.Instance.topFrame.goodsBuy.SetActive(true);
        resetTime = 0;

        GameObject.Destroy(OneWu);
        GameObject.Destroy(TwoWu);
        GameObject.Destroy(ThreeWu);
        GameObject.Destroy(contents);
        CleanPart();
    }

    /// <summary>
    /// Routes the button to OnBtnNotOpen, which opens the rules panel. Clearing onClick first stops
    /// repeated setup from stacking handlers.
    /// </summary>
    void SetupBtn(GameObject button, string courseNumber)
    {
        UIButton btn = button.GetComponent<UIButton>();
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, OnBtnNotOpen);
        MainUIGeneral.AddCourseButton(button, "BountyChallengePage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Same as the overload above, but with the caller's callback. ShowChoiceContent uses it to
    /// send the close button to CloseChoice.
    /// </summary>
    void SetupBtn(GameObject button, string courseNumber, EventDelegate.Callback cb)
    {
        UIButton btn = button.GetComponent<UIButton>();
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, cb);
        MainUIGeneral.AddCourseButton(button, "BountyChallengePage", courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    void OnBtnNotOpen()
    {
        OnQAInfoBtn();
    }

    /// <summary>
    /// Each accessor returns null while widgetCollector is missing or destroyed, through Unity's
    /// object-to-bool conversion, and otherwise takes a fixed slot of collects. Indices 17–19 are
    /// not read here.
    /// </summary>
    private GameObject BattleDraggblePanel
    {
        get { return widgetCollector ? widgetCollector.collects[0] as GameObject : null; }
    }

    private GameObject BattleGrid
    {
        get { return widgetCollector ? widgetCollector.collects[1] as GameObject : null; }
    }

    private GameObject BattleScrollBar
    {
        get { return widgetCollector ? widgetCollector.collects[2] as GameObject : null; }
    }

    private GameObject BattleScrollBarObj
    {
        get { return widgetCollector ? widgetCollector.collects[3] as GameObject : null; }
    }

    private GameObject EditPvpBtn
    {
        get { return widgetCollector ? widgetCollector.collects[4] as GameObject : null; }
    }

    /// <summary>
    /// The UILabel accessors call GetComponent on the slot, so an empty slot throws rather than
    /// returning null.
    /// </summary>
    private UILabel Combat
    {
        get { return widgetCollector ? (widgetCollector.collects[5] as GameObject).GetComponent<UILabel>() : null; }
    }

    private UILabel CoinValue
    {
        get { return widgetCollector ? (widgetCollector.collects[6] as GameObject).GetComponent<UILabel>() : null; }
    }

    private GameObject AddCoinBtn
    {
        get { return widgetCollector ? widgetCollector.collects[7] as GameObject : null; }
    }

    private GameObject InfoBtn
    {
        get { return widgetCollector ? widgetCollector.collects[8] as GameObject : null; }
    }
    private GameObject RewardBtn
    {
        get { return widgetCollector ? widgetCollector.collects[9] as GameObject : null; }
    }

    private GameObject ComboPos
    {
        get { return widgetCollector ? widgetCollector.collects[10] as GameObject : null; }
    }

    private GameObject ChallengePos
    {
        get { return widgetCollector ? widgetCollector.collects[11] as GameObject : null; }
    }

    private UILabel ChallengeValue
    {
        get { return widgetCollector ? (widgetCollector.collects[12] as GameObject).GetComponent<UILabel>() : null; }
    }

    private GameObject RecordBtn
    {
        get { return widgetCollector ? widgetCollector.collects[13] as GameObject : null; }
    }

    private GameObject QAInfoBtn
    {
        get { return widgetCollector ? widgetCollector.collects[14] as GameObject : null; }
    }
    
    private UILabel CombatInfo
    {
        get { return widgetCollector ? (widgetCollector.collects[15] as GameObject).GetComponent<UILabel>() : null; }
    }

    private UILabel CombatNumber
    {
        get { return widgetCollector ? (widgetCollector.collects[16] as GameObject).GetComponent<UILabel>() : null; }
    }

    private GameObject CardPanel
    {
        get { return widgetCollector ? widgetCollector.collects[20] as GameObject : null; }
    }

    private UILabel EditGroupInfo
    {
        get { return widgetCollector ? (widgetCollector.collects[21] as GameObject).GetComponent<UILabel>() : null; }
    }

    /// <summary>
    /// Draws the three card buttons at x = 255, 360 and 465. If the money group has cards, they are
    /// shown as members and canBattle is set to true. Otherwise the top three candidates from
    /// albumCardList are shown as unselected suggestions and canBattle is set to false. Both paths
    /// end by writing the group's combat power.
    /// </summary>
    private void SetWuCard()
    {
        List<Game.Card> usingCardList = GameApp.Instance.SelfData.CardGroupDataList[Pvp.MoneyGroupId];

        showCardList.Clear();
        // Only non-null slots are copied, so the list is compacted. Example: slot 0 empty and
        // slots 1–2 filled gives two cards, and OneWu shows slot 1's card.
        if (usingCardList[0] != null)
        {
            showCardList.Add(usingCardList[0]);
        }
        if (usingCardList[1] != null)
        {
            showCardList.Add(usingCardList[1]);
        }
        if (usingCardList[2] != null)
        {
            showCardList.Add(usingCardList[2]);
        }

        if (showCardList.Count != 0)
        {
            if (showCardList.Count >= 1)
            {
                if (CardButtonPref != null && showCardList[0] != null)
                {
                    // The button is created only once and then reused; its card is refreshed every
                    // time.
                    if (OneWu == null)
                    {
                        GameObject cardObj = NGUITools.AddChild(CardPanel, CardButtonPref);
                        cardObj.name = "OneWu";
                        cardObj.transform.localPosition = new Vector3(255, 0, 0);
                        OneWu = cardObj;
                    }
                    CardButton cbtn = OneWu.GetComponent<CardButton>();
                    cbtn.parent = base.gameObject;
                    cbtn.ShowGuildMemberCardButton(showCardList[0], base.gameObject, "WuClick", true);
                    OneWu.SetActive(true);
                }
            }
            if (showCardList.Count >= 2)
            {
                if (CardButtonPref != null && showCardList[1] != null)
                {
                    if (TwoWu == null)
                    {
                        GameObject cardObj = NGUITools.AddChild(CardPanel, CardButtonPref);
                        cardObj.name = "TwoWu";
                        cardObj.transform.localPosition = new Vector3(360, 0, 0);
                        TwoWu = cardObj;
                    }
                    CardButton cbtn = TwoWu.GetComponent<CardButton>();
                    cbtn.parent = base.gameObject;
                    cbtn.ShowGuildMemberCardButton(showCardList[1], base.gameObject, "WuClick", true);
                    TwoWu.SetActive(true);
                }
            }
            if (showCardList.Count >= 3)
            {
                if (CardButtonPref != null && showCardList[2] != null)
                {
                    if (ThreeWu == null)
                    {
                        GameObject cardObj = NGUITools.AddChild(CardPanel, CardButtonPref);
                        cardObj.name = "ThreeWu";
                        cardObj.transform.localPosition = new Vector3(465, 0, 0);
                        ThreeWu = cardObj;
                    }
                    CardButton cbtn = ThreeWu.GetComponent<CardButton>();
                    cbtn.parent = base.gameObject;
                    cbtn.ShowGuildMemberCardButton(showCardList[2], base.gameObject, "WuClick", true);
                    ThreeWu.SetActive(true);
                }
            }
            canBattle = true;
        }
        else
        {
            canBattle = false;
            // Indexes albumCardList[0..2] directly, so this path expects at least three candidate
            // cards.
            for (int i = 0; i < 3; i++)
            {
                if (CardButtonPref != null && albumCardList[i] != null)
                {
                    if (i == 0)
                    {
                        if (OneWu == null)
                        {
                            GameObject cardObj = NGUITools.AddChild(CardPanel, CardButtonPref);
                            cardObj.name = "OneWu";
                            cardObj.transform.localPosition = new Vector3(255, 0, 0);
                            OneWu = cardObj;
                        }
                        CardButton cbtn = OneWu.GetComponent<CardButton>();
                        cbtn.parent = base.gameObject;
                        CardButton.Property property = new CardButton.Property();
                        property.card = albumCardList[i];
                        property.enableState = CardEnable.Normal;
                        property.isUsing = false;
                        property.sortType = SortType.Rank;
                        property.isLockShow = false;
                        cbtn.ShowDeadCardButton(property, base.gameObject, "WuClick", false);
                        cbtn.EnableSurpassPoint(false);
                        // Stores the InfoID as text, because WuClick reads it back with int.Parse.
                        cbtn.id = albumCardList[i].InfoID.ToString();
                        OneWu.SetActive(true);
                    }
                    else if (i == 1)
                    {
                        if (TwoWu == null)
                        {
                            GameObject cardObj = NGUITools.AddChild(CardPanel, CardButtonPref);
                            cardObj.name = "TwoWu";
                            cardObj.transform.localPosition = new Vector3(360, 0, 0);
                            TwoWu = cardObj;
                        }
                        CardButton cbtn = TwoWu.GetComponent<CardButton>();
                        cbtn.parent = base.gameObject;
                        CardButton.Property property = new CardButton.Property();
                        property.card = albumCardList[i];
                        property.enableState = CardEnable.Normal;
                        property.isUsing = false;
                        property.sortType = SortType.Rank;
                        property.isLockShow = false;
                        cbtn.ShowDeadCardButton(property, base.gameObject, "WuClick", false);
                        cbtn.EnableSurpassPoint(false);
                        cbtn.id = albumCardList[i].InfoID.ToString();
                        TwoWu.SetActive(true);
                    }
                    else if (i == 2)
                    {
                        if (ThreeWu == null)
                        {
                            GameObject cardObj = NGUITools.AddChild(CardPanel, CardButtonPref);
                            cardObj.name = "ThreeWu";
                            cardObj.transform.localPosition = new Vector3(465, 0, 0);
                            ThreeWu = cardObj;
                        }
                        CardButton cbtn = ThreeWu.GetComponent<CardButton>();
                        cbtn.parent = base.gameObject;
                        CardButton.Property property = new CardButton.Property();
                        property.card = albumCardList[i];
                        property.enableState = CardEnable.Normal;
                        property.isUsing = false;
                        property.sortType = SortType.Rank;
                        property.isLockShow = false;
                        cbtn.ShowDeadCardButton(property, base.gameObject, "WuClick", false);
                        cbtn.EnableSurpassPoint(false);
                        cbtn.id = albumCardList[i].InfoID.ToString();
                        ThreeWu.SetActive(true);
                    }
                }
            }
        }
        CombatInfo.text = CommonData.Instance.TranslatedString(5000251);
        // Power of the whole money group, taken from the shared card data rather than from the
        // buttons drawn above.
        CombatNumber.text = FightingFormula.CardGroupPower(Pvp.MoneyGroupId).ToString();
    }

    /// <summary>
    /// For each summon info id in the surpass table, takes the first owned card whose InfoID
    /// rounded down to a multiple of 100 matches it. For example, InfoID 123456 matches 123400. If
    /// no owned card matches, it builds a default card from that entry's FragmentID. The results
    /// follow table order.
    /// </summary>
    List<Game.Card> GetSurpassSelectorList()
    {
        List<Game.Card> results = new List<Game.Card>();

        List<Game.Card> allCardList = new List<Game.Card>();
        allCardList.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);

        ReadOnlyCollection<int> SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;
        for (int i = 0; i < SurpassCardList.Count; i++)
        {
            Game.Card selfCard = GameApp.Instance.SelfData.CardAlbum.Values.FirstOrDefault(item => SurpassCardList[i] == (item.InfoID / 100) * 100);
            selfCard = selfCard ?? MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[i]).FragmentID, false);

            if (selfCard != null)
                {
                results.Add(selfCard);
            }
        }
        return results;
    }

    /// <summary>
    /// Candidates minus any card of Fragment type, sorted by LevelGeneralSort while sortType is 0.
    /// The result is also kept in GeneralList.
    /// </summary>
    public List<Game.Card> GetGeneralList()
    {
        GeneralList = new List<Game.Card>();

        List<Game.Card> cardList = GetSurpassSelectorList();
        foreach (Game.Card card in cardList)
        {
            if (card.Info.Type != Game.CardType.Fragment)
            {
                GeneralList.Add(card);
            }
        }

        if (sortType == 0)
        {
            GeneralList.Sort((Game.Card x, Game.Card y) => LevelGeneralSort(x, y));
        }
        return GeneralList;
    }
    /// <summary>
    /// Comparison that orders by level, then quality, then star, all descending. Example: levels 30
    /// (x) and 45 (y) give 45 - 30 = 15, so x comes after y.
    /// </summary>
    int LevelGeneralSort(Game.Card x, Game.Card y)
    {
        if (x.Level == y.Level)
        {
            if (x.Info.Quality == y.Info.Quality)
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
                return y.Info.Quality - x.Info.Quality;
            }
        }
        else
        {//大到小
            return y.Level - x.Level;
        }
    }

    /// <summary>
    /// Linear search for the first card whose InfoID equals TargetInfoId. It returns null when none
    /// matches.
    /// </summary>
    Game.Card FindSelfCardInCardAlbum(List<Game.Card> cList)
    {
        Game.Card selfCard = null;
        foreach (var card in cList)
        {
            if (card.InfoID == TargetInfoId)
            {
                selfCard = card;
                break;
            }
        }
        return selfCard;
    }

    /// <summary>
    /// Target of the "WuClick" message that SetWuCard registers on each card button. It opens the
    /// card info page for the clicked card and lets the player browse the general list.
    /// </summary>
    void WuClick(GameObject src)
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            TargetInfoId = int.Parse(src.GetComponent<CardButton>().id);
            FakeHiding();
            // FakeHiding runs first so this page's content is torn down before the info page is
            // pushed over it.
            UICardInfoPage page = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;

            List<Game.Card> cardList = GetGeneralList();
            page.SetCardList(cardList);
            page.DisplayCardInfo(FindSelfCardInCardAlbum(cardList), true, true, null);
        }
    }

    /// <summary>
    /// Builds the whole page UI. It does nothing while contents already exists or a card selector
    /// is open, so calling it again has no effect until FakeHiding or the selector's back callback
    /// clears that state.
    /// </summary>
    void SetupUIWidgets(GameObject parent)
    {
        if (contents != null) return;
        if (cardselector != null) return;

        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "BountyChallengePagePanel";
            panel.AddComponent<UIPanel>();
        }

        // If a day has passed and no tutorial is running, DayPassPage is pushed over this page.
        if (DayPassPage.DayPast && !CourseManager.IsTraining)
       {
            manager.PushPage("DayPassPage");
       }

        contents = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/BountyPageContent") as GameObject);
        contents.transform.localPosition = Vector3.zero;

        widgetCollector = contents.GetComponent<WidgetsCollector>();
        // Sizes the stage list's clip region to the full screen in UI units, using
        // GetGameeScreenSize.
        BattleDraggblePanel.GetComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, GetGameeScreenSize().x, GetGameeScreenSize().y);

        SetupAniTop();
        SetupBtnWidget();
        SetupInfo();

        //Setup Battle
        Mode = 0;
        // Deferred one frame so the freshly added content has been set up before the stage items
        // are built into it.
        CDaemon.CallAfterOneFrame(() =>
        {
            SetupItems_1();
        });

        List<Game.Card> usingCardList = GameApp.Instance.SelfData.CardGroupDataList[Pvp.MoneyGroupId];

        RefreshChallenge();


        // SetupBtnWidget has already cleared this button's onClick and added OnBtnClick, so adding
        // here means a click runs both OnBtnClick and AddCoinUseGold.
        UIButton btn = AddCoinBtn.GetComponent<UIButton>();
        EventDelegate.Add(btn.onClick, AddCoinUseGold);

      

    }


    private void SetupInfo()
    {
        //佈告圖示
        EditGroupInfo.text = CommonData.Instance.TranslatedString(5001718);
    }
    /// <summary>
    /// Remaining challenges are DailyBounty(1) minus dailyPvpCount[3]; for example 5 - 2 shows 3.
    /// The coin label shows pvpPoint[3], or "0" when that value is zero or negative.
    /// </summary>
    private void RefreshChallenge()
    {
        canChallengeCounts = CommonData.Instance.GameSettings.DailyBounty(1) - GameApp.Instance.SelfData.dailyPvpCount[3];
        ChallengeValue.text = CommonData.Instance.TranslatedString(5001707) + canChallengeCounts;

        if (GameApp.Instance.SelfData.pvpPoint[3] > 0)
        {
            CoinValue.text = GameApp.Instance.SelfData.pvpPoint[3].ToString();
        }
        else
        {
            CoinValue.text = "0";
        }
    }

    /// <summary>
    /// Coin purchase flow for shop item 20006. Below the VIP daily cap, the price is read from
    /// MoreNumTable row 200004 at column purchases + 1 while purchases are under 10, and at column
    /// 10 after that. Example: 3 purchases read column 4, and 12 read column 10. With enough gold a
    /// confirm box calls BuyCoins; otherwise the gold shop window opens. Every path except the
    /// confirm clears doBuyCoin and doAction.
    /// </summary>
    private void AddCoinUseGold()
    {
        if (!doBuyCoin)
        {
            doBuyCoin = true;

            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            if (GameApp.Instance.SelfData.dailyPurchaseCount[20006] < CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxBountyCoinPurchase)
            {
                // Usage text shown in the dialog as purchases/cap, for example "3/5".
                string s = GameApp.Instance.SelfData.dailyPurchaseCount[20006] + "/" + CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxBountyCoinPurchase;

                if (GameApp.Instance.SelfData.dailyPurchaseCount[20006] < 10)
                {
                    if (GameApp.Instance.SelfData.GoldCoin >= CommonData.Instance.MoreNumTable.Data[200004][GameApp.Instance.SelfData.dailyPurchaseCount[20006] + 1])
                    {
                        UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), string.Format(MainUIGeneral.FormatString(5001708), CommonData.Instance.MoreNumTable.Data[200004][GameApp.Instance.SelfData.dailyPurchaseCount[20006] + 1], CommonData.Instance.NormalShopTable.Data[20006].Amount, s), CommonData.Instance.TranslatedString(5000660), () =>
                        {
                            BuyCoins(CommonData.Instance.MoreNumTable.Data[200004][GameApp.Instance.SelfData.dailyPurchaseCount[20006] + 1]);
                        }, CommonData.Instance.TranslatedString(5000661), () =>
                        {
                            doBuyCoin = false;
                            doAction = false;
                        });
                    }
                    else
                    {
                        Window.Vip.ShowBuyGold(PagePanel, BuyGoldCoin);
                        doBuyCoin = false;
                            doAction = false;
                    }
                }
                else
                {
                    if (GameApp.Instance.SelfData.GoldCoin >= CommonData.Instance.MoreNumTable.Data[200004][10])
                    {
                        UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), string.Format(MainUIGeneral.FormatString(5001708), CommonData.Instance.MoreNumTable.Data[200004][10], CommonData.Instance.NormalShopTable.Data[20006].Amount, s), CommonData.Instance.TranslatedString(5000660), () =>
                        {
                            BuyCoins(CommonData.Instance.MoreNumTable.Data[200004][10]);
                        }, CommonData.Instance.TranslatedString(5000661), () =>
                        {
                            doBuyCoin = false;
                            doAction = false;
                        });
                    }
                    else
                    {
                        Window.Vip.ShowBuyGold(PagePanel, BuyGoldCoin);
                        doBuyCoin = false;
                        doAction = false;
                    }
                }
            }
            else
            {
                UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5070042), string.Empty, CommonData.Instance.TranslatedString(5000660), null);
                doBuyCoin = false;
                doAction = false;
            }
        }
    }

    /// <summary>
    /// Slides the page out and, after 0.35 s, OnLeaveCompleted3 hides it and pushes the coin store.
    /// </summary>
    public void BuyGoldCoin()
    {
        StartCoroutine(DelayTweenPos());
        Invoke("OnLeaveCompleted3", 0.35f);
    }

    /// <summary>
    /// Starts the top button slide and shrinks contents to zero scale. The wait that follows does
    /// not hold back the caller.
    /// </summary>
    private IEnumerator DelayTweenPos()
    {
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(1024, 0, 0));
        TweenScale.Begin(contents, 0.1f, Vector3.zero);
        yield return new WaitForSeconds(0.1f);
    }

    public void OnLeaveCompleted3()
    {
        FakeHiding();
        manager.PushPage("StoreCoinSelectPage");
    }

    /// <summary>
    /// Remembers the price, then asks the server to buy one of shop item 20006; AfterBuyCoins
    /// handles the reply.
    /// </summary>
    private void BuyCoins(int coin)
    {
        nowBuyCoinValue = coin;
        GameApp.Instance.MsgHandler.Purchase(Shop.Normal, 20006, AfterBuyCoins);
    }

    /// <summary>
    /// The flags are cleared and the labels refreshed only when result is true.
    /// </summary>
    private void AfterBuyCoins(bool result, CJsonValue json, List<Card> cardList)
    {
        if (result)
        {
            doBuyCoin = false;
            doAction = false;
            topframe.Refresh();
            RefreshChallenge();
        }
    }
    #region 關卡
    /// <summary>
    /// Reads and writes battleMode at modeIndex, so battleMode must be assigned and long enough
    /// before SetupUIWidgets sets it.
    /// </summary>
    int Mode
    {
        get { return battleMode[modeIndex]; }
        set { battleMode[modeIndex] = value; }
    }
    private object[] BattleData;
    GameObject itemPrefab;
    public int[] battleMode;
    /// <summary>
    /// Never assigned in this class, so it stays 0 and Mode always uses battleMode[0].
    /// </summary>
    private int modeIndex;
    private UITexture targetTexture;
    /// <summary>
    /// Stage button pressed in GoBattle. ShowChoiceContent, RunBattle and PvpRunBattle read the
    /// BountyItem on its parent for the stage level and cost.
    /// </summary>
    private GameObject targetBtn;
    /// <summary>
    /// Main guard for the battle flow. GoBattle sets it, and it is cleared on every rejection, by
    /// CloseChoice, by the purchase cancel paths and right after PvpRunBattle sends the request.
    /// </summary>
    private bool doAction;
    private GameObject choiceContent;
    private GameObject choiceClose;
    private UILabel choiceTitle;
    private GameObject choiceItemPref;
    private GameObject choiceScrollView;
    private GameObject choiceScrollBar;
    private GameObject choiceScrollPanel;
    /// <summary>
    /// Collector of the opponent choice box. Slots 0–5 are its close button, title, item prefab,
    /// grid, scroll bar and panel.
    /// </summary>
    private WidgetsCollector choiceCollector;
    /// <summary>
    /// Opponent chosen in OnChoiceClicked and sent to StartRoundMoney by PvpRunBattle.
    /// </summary>
    private int choiceTargetId;
    private List<GameObject> choiceList = new List<GameObject>();
    /// <summary>
    /// Default stage costs. The array reference is readonly but its elements are not, and OpenPage
    /// overwrites them from the rule table.
    /// </summary>
    private readonly int[] totlemoney = new int[] { 0, 1000, 2500, 5000, 10000, 25000, 50000, 100000, 200000, 250000 };
    private readonly string[] textureName = new string[]{"kf_n1_t012","kf_n1_t012","kf_n1_t013","kf_n1_t014","kf_n1_t012","kf_n1_t013","kf_n1_t014",
                                                   "kf_n1_t012","kf_n1_t013","kf_n1_t014"};
    /// <summary>
    /// Coin texture per stage, loaded from Texture/UI by MakeItem_1 using the stage index.
    /// </summary>
    private readonly string[] GoldTextureName = new string[] {"kf_n1_pt005","kf_n1_pt004","kf_n1_pt005","kf_n1_pt006","kf_n1_pt007","kf_n1_pt008",
                                                              "kf_n1_pt009","kf_n1_pt0010","kf_n1_pt0011","kf_n1_pt0012" };
    private List<GameObject> BattleItemPrefab = new List<GameObject>();
    private List<int> stageLevelList = new List<int>();
    private List<int> BuyCostGoldList = new List<int>();



    //leader Card
    public Game.Card[] TeamCards = new Game.Card[3];


    /// <summary>
    /// Builds the horizontal stage list: one item per stage level, 270 units apart. GoBattle is
    /// added to the prefab's button before ScrollPanel.init creates the items from it.
    /// </summary>
    void SetupItems_1()
    {
        BattleItemPrefab.Clear();
        BattleData = null;
        itemPrefab = Resources.Load("UILocal/Prefabs/BattlePageItemLong_Bounty") as GameObject;
        UIButton btn = itemPrefab.GetComponent<BountyItem>().button.GetComponent<UIButton>();
        EventDelegate.Add(btn.onClick, GoBattle);
        if (BattleGrid != null)
        {
            // Matches the 270-unit offsets that MakeItem_1 applies to the draggable panel.
            BattleGrid.GetComponent<UIGrid>().cellWidth = 270f;
        }
        BattleItemPrefab = BattleScrollBarObj.GetComponent<ScrollPanel>().init(stageLevelList.Count, itemPrefab, UIScrollView.Movement.Horizontal, true, false);
        MakeItem_1();
    }

    /// <summary>
    /// True when the money group's slot holds a card id, meaning it is neither null, empty nor
    /// "-1".
    /// </summary>
    private bool CheckPvpCharacter(int index)
    {
        bool hasCharacter = false;
        string cardId = GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][index];
        if (cardId != null)
        {
            if (cardId == string.Empty || cardId == "-1")
            {
                hasCharacter = false;
            }
            else
            {
                hasCharacter = true;
            }
        }
        else
        {
            hasCharacter = false;
        }
        return hasCharacter;
    }

    /// <summary>
    /// Runs the pre-battle checks in order and shows a distinct message for each failure: all three
    /// slots filled, every card able to fight, stage unlocked, and enough bounty points to pay the
    /// stage cost. Each rejection clears doAction. On success the opponent choice box opens and
    /// doAction stays set until it is closed or the battle is sent.
    /// </summary>
    void GoBattle()
    {
        if (!doAction)
        {

            //判斷角色卡牌
            doAction = true;

            // Set before any check, so even a rejected attempt marks the feature as used for this
            // account.
            BountyChallengePage.PvpUseBountyChallenge = 1;

            bool isNuLL = CheckPvpCharacter(0);
            bool isNuLL2 = CheckPvpCharacter(1);
            bool isNuLL3 = CheckPvpCharacter(2);

       
            if (isNuLL && isNuLL2 && isNuLL3)
            {
                CBNumber = UIButton.current.gameObject.GetComponent<CourseButton>().number;
                // The clicked button's parent carries the BountyItem, which holds the stage's lock
                // state, cost, stage level and textures.
                BountyItem Item = UIButton.current.gameObject.transform.parent.gameObject.GetComponent<BountyItem>();

                isNuLL = PvpRankBattle.CheckCanFight(GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][0]);
                isNuLL2 = PvpRankBattle.CheckCanFight(GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][1]);
                isNuLL3 = PvpRankBattle.CheckCanFight(GameApp.Instance.SelfData.CardGroupList[Pvp.MoneyGroupId][2]);

                if (isNuLL && isNuLL2 && isNuLL3)
                {
                    if (Item.IsLock)
                    {
                        UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001714), string.Empty, CommonData.Instance.TranslatedString(5000660), null);
                        doAction = false;
                    }
                    else
                    {
                        targetBtn = UIButton.current.gameObject;
                        int value = targetBtn.transform.parent.gameObject.GetComponent<BountyItem>().Cost;
                        // Example: a cost of 2500 with 3000 points proceeds; with 2000 points the
                        // not-enough message is shown.
                        if (GameApp.Instance.SelfData.pvpPoint[3] >= value)
                        {
                            targetTexture = UIButton.current.gameObject.transform.parent.gameObject.GetComponent<BountyItem>().GoldTexture;
                            ShowChoiceContent();
                        }
                        else
                        {
                            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001713), string.Empty, CommonData.Instance.TranslatedString(5000660), null);
                            doAction = false;
                        }
                    }
                }
                else
                {
                    UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001716), string.Empty, CommonData.Instance.TranslatedString(5000660), null);
                    doAction = false;
                }
            }
            else
            {
                UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001710), string.Empty, CommonData.Instance.TranslatedString(5000660), null);
                doAction = false;
            }            
        }
    }

    /// <summary>
    /// Builds the opponent choice box under panel. The opponent list is fetched again when nothing
    /// is cached or the cached list belongs to another stage level; otherwise the cached list is
    /// drawn at once.
    /// </summary>
    private void ShowChoiceContent()
    {
        choiceContent = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/BountyChallengeChoiceMBox") as GameObject);
        choiceContent.transform.localPosition = Vector3.zero;
        choiceCollector = choiceContent.GetComponent<WidgetsCollector>();
        choiceClose = choiceCollector.collects[0] as GameObject;
        choiceTitle = (choiceCollector.collects[1] as GameObject).GetComponent<UILabel>();
        choiceItemPref = choiceCollector.collects[2] as GameObject;
        choiceScrollView = choiceCollector.collects[3] as GameObject;
        choiceScrollBar = choiceCollector.collects[4] as GameObject;
        choiceScrollPanel = choiceCollector.collects[5] as GameObject;

        choiceTitle.text = CommonData.Instance.TranslatedString(5001717);
        SetupBtn(choiceClose, "choiceClose", CloseChoice);

        int stageLevel = targetBtn.transform.parent.gameObject.GetComponent<BountyItem>().stageLevel;

        if (PvpRankBattle.DicBCMember.Count == 0)
        {
            PvpRankBattle.GetMoneyChallengeList(stageLevel, CallBackFromGetMoneyChallengeList);
        }
        else
        {
            //但是關卡不同要重更新
            if (stageLevel != PvpRankBattle.GetMoneyChallengeListStageLevel)
            {
                PvpRankBattle.GetMoneyChallengeList(stageLevel, CallBackFromGetMoneyChallengeList);
            }
            else
            {
                MakeChoiceItemList();
            }
        }
    }

    private void CallBackFromGetMoneyChallengeList()
    {
        MakeChoiceItemList();
    }

    /// <summary>
    /// Destroys the previous entries, then adds one item per member in PvpRankBattle.BCMemberList.
    /// Each item's detail comes from DicBCMember under the same AccountID, so every listed member
    /// must have a dictionary entry. The scroll view is reset after 0.25 s.
    /// </summary>
    private void MakeChoiceItemList()
    {
        foreach (GameObject item in choiceList)
        {
            if (item != null)
            {
                GameObject.Destroy(item);
            }
        }
        choiceList.Clear();

        foreach (Pvp.BCNewMember member in PvpRankBattle.BCMemberList)
        {
            GameObject item = NGUITools.AddChild(choiceScrollView, choiceItemPref);
            BountyChallengeChoiceItem chooseItem = item.GetComponent<BountyChallengeChoiceItem>();
            // The item gets this page's object as its parent, since OnChoiceClicked is public
            // here.
            chooseItem.parent = this.gameObject;
            var Bc = PvpRankBattle.DicBCMember[member.AccountID];
            chooseItem.SetData(member, Bc);
            choiceList.Add(item);
        }

        StartCoroutine(RunSetScrollValue(0.25f, choiceScrollView, choiceScrollBar, choiceScrollPanel));
    }

    /// <summary>
    /// Called when an opponent is picked: records the target and its power, closes the choice box
    /// and goes straight to StartBattle.
    /// </summary>
    public void OnChoiceClicked(int taretId, int power)
    {
        choiceTargetId = taretId;
        BattlePower = power;
        if (choiceContent != null)
        {
            GameObject.Destroy(choiceContent);
        }
        StartBattle();
    }

    /// <summary>
    /// On a failed check, shows the message and rebuilds the opponent list when the player taps OK.
    /// </summary>
    private void CheckChoiceBattle(bool ok, string opponent = "opponent")
    {
        if (!ok)
        {
            UIMessageBoxInfo uiMessageInfo = new UIMessageBoxInfo();
            uiMessageInfo.title = CommonData.Instance.TranslatedString(5000031);
            uiMessageInfo.infomation = MainUIGeneral.FormatString(5000265);
            uiMessageInfo.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(uiMessageInfo, panel, RunReSetRefreshItem);
        }
    }

    void RunReSetRefreshItem()
    {
        MakeChoiceItemList();
    }

    /// <summary>
    /// Asks the grid to reposition, sets the scroll bar near its start, waits wt seconds, sets it
    /// again and then activates targetUI, so the panel appears after the layout pass.
    /// </summary>
    private IEnumerator RunSetScrollValue(float wt,GameObject scrollView,GameObject scrollBar,GameObject targetUI)
    {
        scrollView.GetComponent<UIGrid>().repositionNow = true;
        scrollBar.GetComponent<UIScrollBar>().value = 0.002f;
        yield return new WaitForSeconds(wt);
        scrollBar.GetComponent<UIScrollBar>().value = 0.001f;
        targetUI.SetActive(true);
    }

    /// <summary>
    /// Closing the box without choosing releases the battle guard so another stage can be tapped.
    /// </summary>
    public void CloseChoice()
    {
        GameObject.Destroy(choiceContent);
        doAction = false;
    }

    /// <summary>
    /// Fills each stage item from index-aligned data: cost from totlemoney, stage level from
    /// stageLevelList and texture from GoldTextureName. An item is unlocked when its index is at or
    /// below unResetPvpValue[3]; with a value of 2, items 0–2 open and later ones lock. The panel
    /// is shifted by -270 with a matching clip offset of 270, and the grid is repositioned one
    /// frame later.
    /// </summary>
    void MakeItem_1()
    {
        for (int i = 0; i < BattleItemPrefab.Count; i++)
        {
            BattleItemPrefab[i].transform.localPosition = new Vector3(BattleItemPrefab[i].transform.localPosition.x, BattleItemPrefab[i].transform.localPosition.y, -10.0f);
            BountyItem BI = BattleItemPrefab[i].GetComponent<BountyItem>();
            BI.tiltleName.gameObject.SetActive(false);
            BI.numberLabel.text = CommonData.Instance.TranslatedString(5001704);
            BI.mainSprite.enabled = false;

            // Only a stage that costs 0 shows the main sprite.
            if (totlemoney[i] == 0)
            {
                BI.mainSprite.enabled = true;
                BI.mainSprite.atlas = CommonData.Instance.AtlasLanguage("Name");
                BI.mainSprite.spriteName = "kf_n1_t012";
            }
            // "N0" adds group separators without decimals, for example 25000 → "25,000" under an
            // English culture.
            BI.money.text = totlemoney[i].ToString("N0");
            BI.Cost = totlemoney[i];
            BI.stageLevel = stageLevelList[i];
            BI.GoldTexture.mainTexture = Resources.Load("Texture/UI/" + GoldTextureName[i]) as Texture;
            BI.BGTexture.mainTexture = Resources.Load("Texture/UI/kf_n1_p014") as Texture;
            // Gives each stage button the course number "prePaidGiftBtn_i", which GoBattle copies
            // into CBNumber.
            MainUIGeneral.AddCourseButton(BI.button, "battlepage", string.Format("prePaidGiftBtn_{0}", i));
            MainUIGeneral.AddDoubleClickPreventer(BI.button);
            //不重置前可挑戰關卡
            if (i <= GameApp.Instance.SelfData.unResetPvpValue[3])
            {
                BI.IsLock = false;
            }
            else
            {
                BI.IsLock = true;
            }

            BI.ChangeUIForLock();
        }
        BattleDraggblePanel.transform.localPosition = new Vector3(-270f, 0, 0);
        BattleDraggblePanel.GetComponent<UIPanel>().clipOffset = new Vector2(270, 36);
        CDaemon.CallAfterFrames(1, () =>
        {
            BattleDraggblePanel.GetComponent<UIGrid>().repositionNow = true;
        });
    }

    private LevelGroup levelGroupSelected
    {
        get { return Main.Instance.CurrentLevelGroup; }
        set { Main.Instance.CurrentLevelGroup = value; }
    }

    /// <summary>
    /// Handler for BattlePageItem buttons. It checks whether the level group may be entered and
    /// either explains why not or slides out and invokes OnLeaveCompleted after 0.35 s. The
    /// tutorial step is advanced before the click gate is tested.
    /// </summary>
    public void OnBtnClicked_1()
    {
        GameObject target_btn = UIButton.current.gameObject;
        CourseManager.Instance.NextStepForSendMessage();
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameApp.Instance.SelfData.LevelType = target_btn.transform.parent.GetComponent<BattlePageItem>().LevelGroup.Info.Type;

            LevelGroupInfo levelGroupInfo = target_btn.transform.parent.GetComponent<BattlePageItem>().LevelGroup.Info;
            EnterLevelResult result;
            PlayerData.Instance.EnterLevelGroupCheck(levelGroupInfo, out result);
            if (result != EnterLevelResult.OK)
            {
                UIMessageBoxInfo uiMessageInfo = new UIMessageBoxInfo();
                uiMessageInfo.title = CommonData.Instance.TranslatedString(5000031);
                uiMessageInfo.infomation = CommonData.Instance.TranslatedString(5020102);

                // Chooses the refusal text. No previous group info leaves the default text.
                // Previous info with GroupOpenID 0 gives a formatted text naming that group and
                // its last level. Any other GroupOpenID uses the text under that id.
                LevelGroupInfo prevLevelInfo = CommonData.Instance.LevelGroupTable.GetInfo(levelGroupInfo.m_ConditionValue);
                if (prevLevelInfo == null || prevLevelInfo.m_GroupOpenID == 0)
                {
                    if (prevLevelInfo != null)
                    {
                        uiMessageInfo.infomation = string.Format(MainUIGeneral.FormatString(5000383), prevLevelInfo.TypeName, CommonData.Text(5000302 + prevLevelInfo.m_Camp), prevLevelInfo.Name, prevLevelInfo.m_Levels.Last().Name);
                    }
                }
                else
                {
                    uiMessageInfo.infomation = CommonData.Instance.TranslatedString(prevLevelInfo.m_GroupOpenID);
                }
                uiMessageInfo.okString = CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(uiMessageInfo, panel.gameObject.GetComponent<UIPanel>(), new System.Action[] { null });
            }
            else
            {
                TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(1024, 0, 0));
                levelGroupSelected = target_btn.transform.parent.GetComponent<BattlePageItem>().LevelGroup;
                Invoke("OnLeaveCompleted", 0.35f);
            }
        }
    }
    #endregion


    /// <summary>
    /// Converts the screen size to UI units, using the root's fixed active height. Example:
    /// activeHeight 640 on a 2000×1280 screen gives scale 0.5, so the result is 1000×640.
    /// Mathf.Ceil rounds partial units up.
    /// </summary>
    public Vector2 GetGameeScreenSize()
    {
        UIRoot Root = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
        float scale = (float)Root.activeHeight / Screen.height;
        Vector2 gameScreen = new Vector2();
        gameScreen.x = Mathf.Ceil(Screen.width * scale);
        gameScreen.y = Mathf.Ceil(Screen.height * scale);
        return gameScreen;
    }


    /// <summary>
    /// Slides RightWindow to x = 200 in 0.2 s. The curve reaches full travel at 0.9 and settles at
    /// 0.99 at the end. RightWindow is assigned only by SetupBasicWidget.
    /// </summary>
    private IEnumerator WindowTweenPos()
    {
        TweenPosition.Begin(RightWindow, 0.2f, new Vector3(200, 0, 0));
        TweenPosition rightwindow = RightWindow.GetComponent<TweenPosition>();
        rightwindow.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, -1f, 1f), new Keyframe(0.9f, 1f), new Keyframe(1f, 0.99f, -1f, 1f));
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Slides the top title's buttons off to x = 1024 and turns off the model camera. Callers
    /// follow this with a delayed Invoke, so the tween can play before the page hides.
    /// </summary>
    private void LeavePage()
    {
        TweenPosition.Begin(aniTop.GetComponent<UIGeneralTopTitle>().AllBtns, 0.2f, new Vector3(1024, 0, 0));
        Main.Instance.topFrame.modelCamera.enabled = false;
    }

    /// <summary>
    /// Adds the Animation component and its two clips only when contents has none yet, so repeated
    /// calls do not add clips again.
    /// </summary>
    private void SetupAnimations()
    {
        if (contents.animation == null)
        {
            contents.AddComponent<Animation>();
            contents.animation.AddClip(contentsAni[0], "enter");
            contents.animation.AddClip(contentsAni[1], "leave");
        }
    }

    /// <summary>
    /// Schedules the named callback through Invoke after 0.25 s. A null callback schedules nothing.
    /// </summary>
    private void PlayAnimation(string clipName, string callback)
    {
        if (callback != null)
        {
            Invoke(callback, 0.25F);
        }
    }

    /// <summary>
    /// Slot index of the leading member; OnMainGroupMemberSelect edits this slot.
    /// </summary>
    private int MainMemberIndex { get { return 0; } }
    private int MaxGroupCount { get { return Game.Common.MaxCardGroupNum; } }
    /// <summary>
    /// Slots below this index take General cards and the rest take Equipment, as GetCardEnableList
    /// shows. It also drives the selector title choice.
    /// </summary>
    private int MaxGeneralCard { get { return 3; } }
    /// <summary>
    /// Number of ids ChangeGroupMember copies from a group, so every group id list must hold at
    /// least seven entries.
    /// </summary>
    private int MaxCardGroupMemberNum { get { return 7; } }
    private float GroupTweenDuration { get { return 0.25f; } }
    private int MaxLeadingValue { get { return GameApp.Instance.SelfData.MaxLeadingValue; } }
    public List<List<Game.Card>> CardGroups { get { return GameApp.Instance.SelfData.CardGroupDataList; } }
    private List<Game.Card> CardList { get { return MainUIGeneral.GetCardAlbumList(); } }
    private List<List<string>> GroupIDList { get { return GameApp.Instance.SelfData.CardGroupList; } }
    public int CurrentGroup
    {
        get { return GameApp.Instance.SelfData.CurrentGroupID; }
        set { GameApp.Instance.SelfData.CurrentGroupID = value; }
    }
    public int GroupMemberIndex
    {
        get { return _groupMemberIndex; }
        set { _groupMemberIndex = value; }
    }

    void Start()
    {
    }

    /// <summary>
    /// Slot being edited in the card selector. It decides removal, the allowed card type and which
    /// slot ChangeGroupMember writes.
    /// </summary>
    private int _groupMemberIndex;
    private BattleGroupSelector battleGroupSelector;
    private UIMultipleLabel multiLabel;

    private GameObject basicUI;
    private GameObject LeftWindow;
    private GameObject RightWindow;

    private List<GameObject> EquiBtns;

    private UILabel MyRank;
    private UILabel VIT;
    private UILabel STR;
    private UILabel SKILL;
    private UILabel INT;
    private UISprite Rank1;
    private UISprite Rank2;
    private UISprite Rank3;
    private UISprite Rank4;
    private UISprite Rank5;
    private UILabel integralLabel;
    private UILabel integralValue;
    private UILabel timeValue;
    private UILabel cdtimeLabel;
    private UILabel cdtimeValue;
    private GameObject Reset;
    private GameObject RefreshBtn;
    private GameObject RankTexture;
    private GameObject CDTimeObj;
    private UILabel resetLabel;
    private UIImageButton editGroupBtn;
    private UIImageButton Redeem;
    private UIImageButton Record;
    private UIImageButton Ranking;
    private GameObject mainSkill;
    private int resetTime = 0;
    private Game.Card _cardSelectInList;

    private GameObject ReSetBtn;
    private GameObject BattleBtn;
    private GameObject pvpRankInfo;
    private UILabel pvpCombat;
    private GameObject pvpRankTexture;
    private UISprite pvpRank1;
    private UISprite pvpRank2;
    private UISprite pvpRank3;
    private UISprite pvpRank4;
    private UISprite pvpRank5;
    private GameObject BattleConfirm;
    private UILabel BattleValue;
    private UISprite ResetBtnSprite;
    private GameObject comboPos;
    private GameObject pvpComboPos;
    private UILabel rankLabel;
    private UILabel pvpRankLabel;
    private UILabel pvpBattleLabel;
    private UILabel pvpBattleNumber;
    private UILabel BattleLabel;
    private UILabel BattleNumber;
    private UISprite rankBGSprite;
    private GameObject ButtomWindow;
    private GameObject pvpItemPos;
    private int m_iCamp;
    private GameObject aniTop;
    /// <summary>
    /// Adds the PvpQualifying prefab 80 units below its default position and keeps its collector in
    /// widgets for SetupBasicWidget.
    /// </summary>
    void SetupBasicUI(GameObject parent)
    {
        var basic = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/PvpQualifying") as GameObject);
        basic.transform.localPosition += Vector3.down * 80;

        widgets = basic.GetComponent<WidgetsCollector>();

        basicUI = basic;
    }

    /// <summary>
    /// Maps the PvpQualifying collector slots to fields by fixed index. SetupBasicUI must run
    /// first, and Update, RunPvpInItem and SetAniTopStatus depend on these fields.
    /// </summary>
    void SetupBasicWidget()
    {
        editGroupBtn = (widgets.collects[4] as GameObject).GetComponent<UIImageButton>();
        Redeem = (widgets.collects[5] as GameObject).GetComponent<UIImageButton>();
        Record = (widgets.collects[6] as GameObject).GetComponent<UIImageButton>();
        Ranking = (widgets.collects[7] as GameObject).GetComponent<UIImageButton>();

        MyRank = (widgets.collects[8] as GameObject).GetComponent<UILabel>();
        mainSkill = widgets.collects[9] as GameObject;
        VIT = (widgets.collects[11] as GameObject).GetComponent<UILabel>();
        STR = (widgets.collects[12] as GameObject).GetComponent<UILabel>();
        SKILL = (widgets.collects[13] as GameObject).GetComponent<UILabel>();
        INT = (widgets.collects[14] as GameObject).GetComponent<UILabel>();
        Rank1 = (widgets.collects[15] as GameObject).GetComponent<UISprite>();
        Rank2 = (widgets.collects[16] as GameObject).GetComponent<UISprite>();
        Rank3 = (widgets.collects[17] as GameObject).GetComponent<UISprite>();
        Rank4 = (widgets.collects[18] as GameObject).GetComponent<UISprite>();
        Rank5 = (widgets.collects[19] as GameObject).GetComponent<UISprite>();
        RankTexture = widgets.collects[20] as GameObject;
        integralLabel = (widgets.collects[21] as GameObject).GetComponent<UILabel>();
        integralValue = (widgets.collects[22] as GameObject).GetComponent<UILabel>();
        timeValue = (widgets.collects[24] as GameObject).GetComponent<UILabel>();
        cdtimeLabel = (widgets.collects[25] as GameObject).GetComponent<UILabel>();
        cdtimeValue = (widgets.collects[26] as GameObject).GetComponent<UILabel>();
        Reset = widgets.collects[27] as GameObject;
        RefreshBtn = widgets.collects[28] as GameObject;
        CDTimeObj = widgets.collects[29] as GameObject;
        resetLabel = (widgets.collects[30] as GameObject).GetComponent<UILabel>();
        Integral = widgets.collects[32] as GameObject;
        ReSetBtn = widgets.collects[33] as GameObject;
        BattleBtn = widgets.collects[34] as GameObject;

        pvpRankInfo = widgets.collects[35] as GameObject;
        pvpCombat = (widgets.collects[36] as GameObject).GetComponent<UILabel>();
        pvpRankTexture = widgets.collects[37] as GameObject;
        pvpRank1 = (widgets.collects[38] as GameObject).GetComponent<UISprite>();
        pvpRank2 = (widgets.collects[39] as GameObject).GetComponent<UISprite>();
        pvpRank3 = (widgets.collects[40] as GameObject).GetComponent<UISprite>();
        pvpRank4 = (widgets.collects[41] as GameObject).GetComponent<UISprite>();
        pvpRank5 = (widgets.collects[42] as GameObject).GetComponent<UISprite>();
        BattleConfirm = widgets.collects[43] as GameObject;
        BattleValue = (widgets.collects[44] as GameObject).GetComponent<UILabel>();
        ResetBtnSprite = (widgets.collects[45] as GameObject).GetComponent<UISprite>();
        comboPos = widgets.collects[46] as GameObject;
        pvpComboPos = widgets.collects[47] as GameObject;
        rankLabel = (widgets.collects[48] as GameObject).GetComponent<UILabel>();
        pvpRankLabel = (widgets.collects[49] as GameObject).GetComponent<UILabel>();
        pvpBattleLabel = (widgets.collects[50] as GameObject).GetComponent<UILabel>();
        pvpBattleNumber = (widgets.collects[51] as GameObject).GetComponent<UILabel>();
        BattleLabel = (widgets.collects[52] as GameObject).GetComponent<UILabel>();
        BattleNumber = (widgets.collects[53] as GameObject).GetComponent<UILabel>();
        rankBGSprite = (widgets.collects[54] as GameObject).GetComponent<UISprite>();
        ButtomWindow = widgets.collects[55] as GameObject;
        pvpItemPos = widgets.collects[56] as GameObject;

        RightWindow = widgets.collects[57] as GameObject;
    }

    /// <summary>
    /// The string arguments select the label-and-message overload for EditPvpBtn, RewardBtn and
    /// RecordBtn, which go to OnBtnClicked. QAInfoBtn uses the two-argument form, so it opens the
    /// rules.
    /// </summary>
    void SetupBtnWidget()
    {
        SetupBtn(EditPvpBtn, CommonData.Instance.TranslatedString(5000141), "TeamCompiled");

        SetupNewBtn(AddCoinBtn, CommonData.Instance.TranslatedString(5000243), "AddCoin");
        SetupInfoBtn(InfoBtn, CommonData.Instance.TranslatedString(5000243), "Info");
        SetupBtn(RewardBtn, CommonData.Instance.TranslatedString(5000246), "Reward");
        SetupBtn(RecordBtn, CommonData.Instance.TranslatedString(5000245), "Record");
        SetupBtn(QAInfoBtn, "QAInfoBtn");
    }

    /// <summary>
    /// Advances the tutorial, pops every page above index 0 and pushes MainPage.
    /// </summary>
    void GotoMainPage()
    {
        CourseManager.Instance.NextStepForSendMessage();
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

    /// <summary>
    /// Saves the top frame position, then builds the page title bar on contents with OnBackPage as
    /// the back action and GotoMainPage as the home action.
    /// </summary>
    void SetupAniTop()
    {
        ReSetTopObjPos = Main.Instance.topFrame.topObj.transform.localPosition;

        UIGeneralTopTitle Ani_Top = null;
        Ani_Top = UIGeneralTopTitle.ShowTop(contents, CommonData.Instance.TranslatedString(5001700), OnBackPage, GotoMainPage, null, null, null, 0, m_iCamp, true);
        Ani_Top.gameObject.name = "Ani_Top";
        aniTop = Ani_Top.gameObject;
    }

    /// <summary>
    /// Hides the team group widgets and several rank-battle labels and moves their layer. It needs
    /// battleGroupSelector and the SetupBasicWidget fields to be assigned before it runs.
    /// </summary>
    void SetAniTopStatus()
    {
  
        UIButton LeftBtn = aniTop.GetComponent<UIGeneralTopTitle>().LeftBtn;
        LeftBtn.gameObject.transform.localPosition = new Vector3(-554f, 0, -700f);
        ReSetTopObjPos = Main.Instance.topFrame.topObj.transform.localPosition;
        SetupInfoBtn(InfoBtn, CommonData.Instance.TranslatedString(5000249), "LeftBtn");

        battleGroupSelector.aniGroup.transform.parent.localPosition = new Vector3(130, -422, -10);
        List<UITeamGroup> TeamGroups = battleGroupSelector.TeamGroups;

        

        foreach (UITeamGroup group in TeamGroups)
        {
            group.captainTitle.SetActive(false);
            group.memberTitle.SetActive(false);
            group.captainBG.SetActive(false);
            group.memberBG.SetActive(false);
            group.gameObject.SetActive(false);
        }

        Integral.SetActive(true);
        ReSetBtn.SetActive(false);
        BattleBtn.SetActive(false);
        pvpComboPos.SetActive(false);
        pvpBattleLabel.gameObject.SetActive(false);
        pvpBattleNumber.gameObject.SetActive(false);
        BattleLabel.gameObject.SetActive(false);
        BattleNumber.gameObject.SetActive(true);
        pvpRankLabel.gameObject.SetActive(false);
        RankTexture.SetActive(false);
        pvpRankTexture.SetActive(false);
        ButtomWindow.layer = LayerMask.NameToLayer("PCName");
        editGroupBtn.gameObject.layer = LayerMask.NameToLayer("PCName");
    }

    public void SetIntegralStatus(bool show)
    {
        if (show)
        {
            Integral.SetActive(true);
        }
        else
        {
            Integral.SetActive(false);
        }
    }

    /// <summary>
    /// Back button: marks PvP inactive and, after 0.4 s, pops the page through LeavePageToMain.
    /// </summary>
    void OnBackPage()
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
            Pvp.active = false;
            Invoke("LeavePageToMain", 0.4f);
        }
    }
    #region 排名戰資訊
    /// <summary>
    /// Guards the rules panel so that it opens only once; BackFromRule and OpenPage clear it.
    /// </summary>
    private bool doInfo = false;
    private bool showBattle;
    private GameObject targetPvp;
    /// <summary>
    /// Hides the stage-related widgets and opens the rules panel after 0.15 s.
    /// </summary>
    void OnQAInfoBtn()
    {
        if (!doInfo)
        {
            doInfo = true;

            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            ComboPos.SetActive(false);
            ChallengePos.SetActive(false);
            EditPvpBtn.SetActive(false);
            OnBtnReward(false);
        }
    }

    void OnBtnBackPage(bool isLeft)
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (isLeft)
            {
                LeavePage();
                Invoke("LeavePageToMain", 0.4f);
            }
        }
    }

    /// <summary>
    /// Hides, pops this page and, when the top remaining sprite page's name equals that string,
    /// pushes FightingPage.
    /// </summary>
    void LeavePageToMain()
    {
        FakeHiding();
        manager.PopPage();
        if (manager.spritePage[manager.spritePage.Count - 1].ToString() == "TopFrame(Clone) (TopFrame)")
        {
            manager.PushPage("FightingPage");
        }
    }

    /// <summary>
    /// Target of the "OnBtnReward" message sent by info buttons wired through SetupInfoBtn. Unlike
    /// OnQAInfoBtn it does not check doInfo.
    /// </summary>
    public void OnBtnReward()
    {
        ComboPos.SetActive(false);
        ChallengePos.SetActive(false);
        EditPvpBtn.SetActive(false);
        OnBtnReward(false);
    }
    void OnBtnReward(bool isRight)
    {
        if (!isRight)
        {
            //0.15秒後顯示
            StartCoroutine(RunShowRule(0.15f));
        }
    }

    /// <summary>
    /// Adds the rules panel under contents at z = -600, scales it from 0.01 to 1 over 0.2 s, gives
    /// it this object as parent and enables its collider.
    /// </summary>
    IEnumerator RunShowRule(float wt)
    {
        yield return new WaitForSeconds(wt);
        BountyChallengeRule rewardRules = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/BountyChallengeRules") as GameObject).GetComponent<BountyChallengeRule>();
        rewardRules.gameObject.transform.localPosition = new Vector3(0, 20, -600);
        rewardRules.gameObject.transform.localScale = Vector3.one * 0.01f;
        TweenScale.Begin(rewardRules.gameObject, 0.2f, Vector3.one);
        rewardRules.parent = this.gameObject;
        //可以點選
        rewardRules.gameObject.GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// Brings the challenge widgets and team edit button back after the rules close. ComboPos stays
    /// hidden.
    /// </summary>
    public void BackFromRule()
    {
        ComboPos.SetActive(false);
        ChallengePos.SetActive(true);
        EditPvpBtn.SetActive(true);
        doInfo = false;
    }

    /// <summary>
    /// Puts opponent items off to the right at x = 500 with y = 60 − 90·i (60, −30, −120, …) and a
    /// scale of 0.9, then flies them in.
    /// </summary>
    private void LayoutItems()
    {
        for(int i=0;i<opponentItems.Count;i++)
        {
            opponentItems[i].transform.localPosition = new Vector3(500, 60 - 90 * i, -5);
            opponentItems[i].transform.localScale = Vector3.one * 0.9f;
        }
        RefreshPvpFlyInItem();
    }

    public void OnCardBtnClick(GameObject src)
    {
    }

    #endregion
    #region Ranking
    /// <summary>
    /// Writes rank as digit sprites with the most significant digit first, and disables the sprites
    /// it does not need. Example: 4321 gives 4, 3, 2, 1 with sprite 5 disabled. Ranks above 99999
    /// show 99999.
    /// </summary>
    private void RankTextureDigits(int rank, UISprite RankSprite1, UISprite RankSprite2, UISprite RankSprite3, UISprite RankSprite4, UISprite RankSprite5)
    {
        if (rank > 99999)
        {
            RankSprite1.spriteName = "9";
            RankSprite5.spriteName = "9";
            RankSprite4.spriteName = "9";
            RankSprite3.spriteName = "9";
            RankSprite2.spriteName = "9";
        }
        else if (rank < 10)
        {
            RankSprite1.spriteName = (rank % 10).ToString();
            RankSprite2.enabled = false;
            RankSprite3.enabled = false;
            RankSprite4.enabled = false;
            RankSprite5.enabled = false;
        }
        else if (rank < 100)
        {
            RankSprite1.spriteName = (rank / 10).ToString();
            RankSprite2.spriteName = (rank % 10).ToString();
            RankSprite3.enabled = false;
            RankSprite4.enabled = false;
            RankSprite5.enabled = false;
        }
        else if (rank < 1000)
        {
            RankSprite1.spriteName = (rank / 100).ToString();
            RankSprite2.spriteName = ((rank % 100) / 10).ToString();
            RankSprite3.spriteName = (rank % 10).ToString();
            RankSprite4.enabled = false;
            RankSprite5.enabled = false;
        }
        else if (rank < 10000)
        {
            RankSprite1.spriteName = (rank / 1000).ToString();
            RankSprite2.spriteName = ((rank % 1000) / 100).ToString();
            // Tens digit: 4321 % 1000 = 321, then % 100 = 21, then / 10 = 2.
            RankSprite3.spriteName = (((rank % 1000) % 100) / 10).ToString();
            RankSprite4.spriteName = (rank % 10).ToString();
            RankSprite5.enabled = false;
        }


        else if (rank < 100000)
        {
            RankSprite1.spriteName = (rank / 10000).ToString();
            RankSprite2.spriteName = ((rank % 10000) / 1000).ToString();
            RankSprite3.spriteName = ((((rank % 10000) % 1000) / 100)).ToString();
            RankSprite4.spriteName = ((((rank % 10000) % 1000) % 100) / 10).ToString();
            RankSprite5.spriteName = (rank % 10).ToString();
        }
    }

    /// <summary>
    /// Same digit layout as the overload above, applied to Pvp.rank and the Rank1–Rank5 fields set
    /// by SetupBasicWidget.
    /// </summary>
    private void RankTextureDigits()
    {
        if (Pvp.rank > 99999)
        {
            Rank1.spriteName = "9";
            Rank5.spriteName = "9";
            Rank4.spriteName = "9";
            Rank3.spriteName = "9";
            Rank2.spriteName = "9";
        }
        else if (Pvp.rank < 10)
        {
            Rank1.spriteName = (Pvp.rank % 10).ToString();
            Rank2.enabled = false;
            Rank3.enabled = false;
            Rank4.enabled = false;
            if (Rank5 != null)
            {
                Rank5.enabled = false;
            }
        }
        else if (Pvp.rank < 100)
        {
            Rank1.spriteName = (Pvp.rank / 10).ToString();
            Rank2.spriteName = (Pvp.rank % 10).ToString();
            Rank3.enabled = false;
            Rank4.enabled = false;
            Rank5.enabled = false;
        }
        else if (Pvp.rank < 1000)
        {
            Rank1.spriteName = (Pvp.rank / 100).ToString();
            Rank2.spriteName = ((Pvp.rank % 100) / 10).ToString();
            Rank3.spriteName = (Pvp.rank % 10).ToString();
            Rank4.enabled = false;
            Rank5.enabled = false;
        }
        else if (Pvp.rank < 10000)
        {
            Rank1.spriteName = (Pvp.rank / 1000).ToString();
            Rank2.spriteName = ((Pvp.rank % 1000) / 100).ToString();
            Rank3.spriteName = (((Pvp.rank % 1000) % 100) / 10).ToString();
            Rank4.spriteName = (Pvp.rank % 10).ToString();
            Rank5.enabled = false;
        }


        else if (Pvp.rank < 100000)
        {
            Rank1.spriteName = (Pvp.rank / 10000).ToString();
            Rank2.spriteName = ((Pvp.rank % 10000) / 1000).ToString();
            Rank3.spriteName = ((((Pvp.rank % 10000) % 1000) / 100)).ToString();
            Rank4.spriteName = ((((Pvp.rank % 10000) % 1000) % 100) / 10).ToString();
            Rank5.spriteName = (Pvp.rank % 10).ToString();
        }
    }
    #endregion

    /// <summary>
    /// Writes the points label and the remaining rounds as remaining/max. For example a max of 10
    /// with 4 played shows 6/10; none left shows 0/max. It also shows the VIP cooldown and hides
    /// the reset button.
    /// </summary>
    private void RankBattleInfo()
    {
        integralLabel.text = CommonData.Instance.TranslatedString(5000272);
        integralValue.text = PlayerData.Instance.pvpPoint[1].ToString();

        if (CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxPvpRound - GameApp.Instance.SelfData.dailyPvpCount[3] > 0)
        {
            timeValue.text = CommonData.Instance.TranslatedString(5000242) + " " + (CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxPvpRound - GameApp.Instance.SelfData.dailyPvpCount[3]) + "/" + CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxPvpRound;
        }
        else
        {
            timeValue.text = CommonData.Instance.TranslatedString(5000242) + "0" + "/" + CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxPvpRound;
        }

        cdtimeValue.text = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].pvpCooldown.ToString();
        Reset.SetActive(false);
    }

    /// <summary>
    /// Runs every frame once SetupBasicWidget has assigned cdtimeValue. While the RankBattle
    /// cooldown is running it shows the timer and reset cost and hides each opponent's button; once
    /// it ends it hides the timer and shows them again.
    /// </summary>
    void Update()
    {
        //check pvp cold time
        if (cdtimeValue != null)
        {
            // The int cast drops fractions, so 0.7 s left already counts as expired.
            if ((int)PlayerData.Instance.pvpCooldown[Pvp.PvpType.RankBattle].TotalSeconds > 0)
            {
                if (!doBattle)
                {
                    CDTimeObj.SetActive(true);
                    if (RefreshBtn.activeSelf && RefreshBtn.GetComponent<UIImageButton>() != null)
                    {
                        RefreshBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000248);
                    }
                    cdtimeLabel.enabled = true;
                    cdtimeValue.enabled = true;
                    cdtimeLabel.text = CommonData.Instance.TranslatedString(5000268);
                    cdtimeValue.text = Main.Instance.RankBattleTime;
                    resetLabel.text = GameSettings.Instance.Get("ResetPvpCooldownCost").n.ToString();
                    timeValue.enabled = false;
                    // The reset button appears only once the cooldown text is non-empty.
                    if (cdtimeValue.text.Length > 0)
                    {
                        Reset.SetActive(true);
                    }
                }
                if (opponentItems != null)
                {
                    foreach (GameObject item in opponentItems)
                    {
                        if (item != null)
                        {
                            PvpItems tempItem = item.GetComponent<PvpItems>();
                            tempItem.Button.gameObject.SetActive(false);
                        }
                    }
                }
            }
            else if ((int)PlayerData.Instance.pvpCooldown[Pvp.PvpType.RankBattle].TotalSeconds <= 0)
            {
                if (RefreshBtn.activeSelf && RefreshBtn.GetComponent<UIImageButton>() != null)
                {
                    RefreshBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000247);
                }
                cdtimeLabel.enabled = false;
                cdtimeValue.enabled = false;
                CDTimeObj.SetActive(false);
                Reset.SetActive(false);
                timeValue.enabled = true;
                if (opponentItems != null)
                {
                    foreach (GameObject item in opponentItems)
                    {
                        if (item != null)
                        {
                            PvpItems tempItem = item.GetComponent<PvpItems>();
                            tempItem.Button.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    private enum Type
    {
        BattlePage,
        ElitePage,
        ActivityPage,
    }

    /// <summary>
    /// Runs only when GoBattle recorded a stage button; false marks the round as not spending extra
    /// money.
    /// </summary>
    void StartBattle()
    {
        if (targetBtn != null)
        {
            RunBattle(false);
        }
    }

    /// <summary>
    /// Offers to buy challenge resets while the used count is below the VIP cap. The price is taken
    /// from MoreNumTable row 200003 at column used + 1 for fewer than 10 uses, and at column 10
    /// after that. For example, 0 uses reads column 1.
    /// </summary>
    private void CheckBuyCounts()
    {
        //還有次數
        if (GameApp.Instance.SelfData.ResetPvpCount[3] < CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxBountyResetCount)
        {
            //顯示購買次數
            string showCounts = GameApp.Instance.SelfData.ResetPvpCount[3] + "/" + CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel].maxBountyResetCount;

            if (GameApp.Instance.SelfData.ResetPvpCount[3] < 10)
            {
                UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), string.Format(MainUIGeneral.FormatString(5001709), CommonData.Instance.MoreNumTable.Data[200003][GameApp.Instance.SelfData.ResetPvpCount[3] + 1], showCounts), CommonData.Instance.TranslatedString(5000660), () =>
                {
                    // The same table price is passed both as the amount to deduct and as the gold
                    // required.
                    BuyCounts(CommonData.Instance.MoreNumTable.Data[200003][GameApp.Instance.SelfData.ResetPvpCount[3] + 1], CommonData.Instance.MoreNumTable.Data[200003][GameApp.Instance.SelfData.ResetPvpCount[3] + 1]);
                }, CommonData.Instance.TranslatedString(5000661), () =>
                {
                    doAction = false;
                });
            }
            else
            {
                UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), string.Format(MainUIGeneral.FormatString(5001709), CommonData.Instance.MoreNumTable.Data[200003][10], showCounts), CommonData.Instance.TranslatedString(5000660), () =>
                {
                    BuyCounts(CommonData.Instance.MoreNumTable.Data[200003][10], CommonData.Instance.MoreNumTable.Data[200003][10]);
                }, CommonData.Instance.TranslatedString(5000661), () =>
                {
                    doAction = false;
                });
            }
        }
        else
        {
            UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5070041), string.Empty, CommonData.Instance.TranslatedString(5000660), null);
            doBuyCoin = false;
            doAction = false;
        }
    }
    private int getCoin = 0;

    /// <summary>
    /// Sends the reset request only when gold covers needGold; otherwise it opens the gold purchase
    /// window and clears the guards.
    /// </summary>
    private void BuyCounts(int coin, long needGold)
    {
        if (GameApp.Instance.SelfData.GoldCoin >= needGold)
        {
            getCoin = coin;
            PvpRankBattle.ReSetChallengeCounts(AfterBuyCounts);
        }
        else
        {
            Window.Vip.ShowBuyGold(PagePanel, BuyGoldCoin);
            doBuyCoin = false;
                            doAction = false;
        }
    }

    /// <summary>
    /// Applies the result locally, without waiting for fresh server data. Example: 500 gold with
    /// getCoin 100 leaves 400, and the reset count goes up by one before the labels refresh.
    /// </summary>
    private void AfterBuyCounts()
    {
        GameApp.Instance.SelfData.GoldCoin = GameApp.Instance.SelfData.GoldCoin - getCoin;
        //重置次數累加
        GameApp.Instance.SelfData.ResetPvpCount[3]++;
        topframe.Refresh();
        RefreshChallenge();
        doAction = false;
    }

    /// <summary>
    /// Charges the stage cost from pvpPoint[3] at once and updates the label before the server
    /// call. Example: 3000 − 2500 leaves 500. It also spawns the coin effect on the stage item,
    /// shows the connecting dialog and sends the battle 3 s later.
    /// </summary>
    void RunBattle(bool spend)
    {
        spendMoney = spend;
        sfxObj = NGUITools.AddChild(targetBtn.transform.parent.gameObject, Resources.Load("UILocal/SFX/coin_gamble") as GameObject);
        AppStoreManager.Instance.ShowConnectingDialog(true, MsgId);
        GameAudioManager.PlaySound("Sound/UI/UI_Cash_3");
        int value = targetBtn.transform.parent.gameObject.GetComponent<BountyItem>().Cost;
        PvpRankBattle.SpendMondy = value;
        GameApp.Instance.SelfData.pvpPoint[3] = GameApp.Instance.SelfData.pvpPoint[3] - value;
        CoinValue.text = GameApp.Instance.SelfData.pvpPoint[3].ToString();
        Invoke("PvpRunBattle", 3f);
    }

    private GameObject sfxObj;
    bool spendMoney = false;
    /// <summary>
    /// Removes the coin effect, sets the stage level and leave type, and starts the money round
    /// against choiceTargetId. The callback swaps the connecting dialog for a loading box. doAction
    /// is cleared as soon as the request is sent, not when the reply comes.
    /// </summary>
    void PvpRunBattle()
    {
        GameObject.Destroy(sfxObj);
        int value = targetBtn.transform.parent.gameObject.GetComponent<BountyItem>().stageLevel;
        PvpRankBattle.StageLevel = value;
        Pvp.LeaveType = 1;
        PvpRankBattle.StartRoundMoney(value, choiceTargetId, null, () =>
        {
            AppStoreManager.Instance.ShowConnectingDialog(false, MsgId);
            loadingBox = UILoadingBox.Show(panel, new Vector3(0, 0, -800), 0.5f);
        });
        doAction = false;
    }
    /// <summary>
    /// Static so DestoryBox can remove the loading box after this page has been torn down.
    /// </summary>
    public static UILoadingBox loadingBox;

    /// <summary>
    /// Destroys the loading box if it exists and always clears the reference, so calling it twice
    /// is harmless.
    /// </summary>
    public static void DestoryBox()
    {
        if (loadingBox != null)
        {
            GameObject.Destroy(loadingBox.gameObject);
        }
        loadingBox = null;
    }

    public void ShowCardStateErrorMsg()
    {
        UIMessageBox.Show(PagePanel, CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001716), string.Empty, CommonData.Instance.TranslatedString(5000660), null);
    }

    public void ShowErrorMsg()
    {
        UIMessageBoxInfo uiMessageInfo = new UIMessageBoxInfo();
        uiMessageInfo.title = CommonData.Instance.TranslatedString(5000031);
        uiMessageInfo.infomation = MainUIGeneral.FormatString(5120012);
        uiMessageInfo.okString = CommonData.Instance.TranslatedString(5000014);
        System.Action[] OnOkFuncs = new System.Action[1];
        OnOkFuncs[0] = null;
        UIMessageBox.Show(uiMessageInfo, panel, OnOkFuncs);
    }

    /// <summary>
    /// On failure, shows the message, destroys every opponent item and resets PvpRankBattle's
    /// state; a success does nothing here.
    /// </summary>
    private void CheckBattle(bool ok, string opponent = "opponent")
    {
        if (!ok)
        {
            UIMessageBoxInfo uiMessageInfo = new UIMessageBoxInfo();
            uiMessageInfo.title = CommonData.Instance.TranslatedString(5000031);
            uiMessageInfo.infomation = MainUIGeneral.FormatString(5000265);
            uiMessageInfo.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(uiMessageInfo, panel, new System.Action[] { null });
            if (opponentItems != null)
            {
                for (int i = 0; i < opponentItems.Count; i ++)
                {
                    GameObject.Destroy(opponentItems[i]);
                }
            }
            PvpRankBattle.Reset();
        }
    }

    /// <summary>
    /// Places the prepaid gift button at a fixed offset, with a click message to
    /// OnPrepaidGiftClick, tutorial tracking, sound and a double-click blocker.
    /// </summary>
    private void SetupPrepaidGiftButton(GameObject parent)
    {
        var button = PrepaidGiftButton.Show(parent, new Vector3(-431f, 155, 0), "");
        MainUIGeneral.AddUIButtonMessage(button.gameObject, base.gameObject, "OnPrepaidGiftClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(button.gameObject, "cardgrouppage", "prePaidGiftBtn");
        MainUIGeneral.AddUIButtonSoundPlayer(button.gameObject, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button.gameObject);
    }

    /// <summary>
    /// Advances the tutorial, slides out, and invokes "OnLeaveCompleted_PrepaidGift" by name after
    /// 0.25 s.
    /// </summary>
    void OnPrepaidGiftClick(GameObject src)
    {
        CourseManager.Instance.NextStep(src.GetComponent<CourseButton>());
        LeavePage();
        PlayAnimation("leave", "OnLeaveCompleted_PrepaidGift");
    }

    /// <summary>
    /// Sets the label only on an active button that has a UIImageButton. Clicks reach OnBtnClicked
    /// through a UIButtonMessage, so the handler receives the button object.
    /// </summary>
    void SetupBtn(GameObject button, string text, string courseNumber)
    {
        if (button.activeSelf && button.GetComponent<UIImageButton>() != null)
        {
            var button_label = button.GetComponentInChildren<UILabel>();
            if (button_label != null)
            {
                button_label.text = text;
            }
        }
        MainUIGeneral.AddCourseButton(button, catagory, courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, base.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);

        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Sets up an active button to call OnBtnClick and sets its child label. An inactive button
    /// gets only tutorial, sound and double-click setup.
    /// </summary>
    void SetupNewBtn(GameObject button, string text, string courseNumber)
    {
        if (button.activeSelf)
        {
            if (button.GetComponent<UIButton>() != null)
            {
                UIButton btn = button.GetComponent<UIButton>();
                btn.onClick.Clear();
                EventDelegate.Add(btn.onClick, OnBtnClick);
            }

            if (button.GetComponentInChildren<UILabel>() != null)
            {
                button.GetComponentInChildren<UILabel>().text = text;
            }
        }

        MainUIGeneral.AddCourseButton(button, catagory, courseNumber);

        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Sends clicks as the "OnBtnReward" message. The label is set only when a UIImageButton is
    /// present, and the child UILabel is assumed to exist.
    /// </summary>
    void SetupInfoBtn(GameObject button, string text, string courseNumber)
    {
        if (button.GetComponent<UIImageButton>() != null)
        {
            button.GetComponentInChildren<UILabel>().text = text;
        }

        MainUIGeneral.AddUIButtonMessage(button, base.gameObject, "OnBtnReward", UIButtonMessage.Trigger.OnClick);

        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// Refreshes the team selector for the PvP group, shows the leader's skill and makes the money
    /// group current.
    /// </summary>
    public void UpdateTeamGroupInfo(int index)
    {
        battleGroupSelector.PvpGroupMember();
        UpdateMainGeneralSkillInfo(Pvp.MoneyGroupId);
        CurrentGroup = Pvp.MoneyGroupId;
    }

    /// <summary>
    /// Shows the skill of the group's first card in the SkillInfoBar, when mainSkill has one.
    /// </summary>
    private void UpdateMainGeneralSkillInfo(int groupIndex)
    {
        List<Game.Card> cardList = CardGroups[groupIndex];
        if (mainSkill != null && mainSkill.GetComponent<SkillInfoBar>() != null)
        {
            mainSkill.GetComponent<SkillInfoBar>().ShowSkillInfomation(cardList[0], 0);
        }
    }

    /// <summary>
    /// Records the tapped card's ID, or "none" for an empty slot, sets the edit slot to the leader
    /// and opens UIEditGroup. The two handlers below do the same for slots 1 and 2.
    /// </summary>
    private void OnMainGroupMemberSelect(GameObject item)
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (item.GetComponent<CardButton>().ButtonCard != null)
                Main.Instance.SelectEditCardID = item.GetComponent<CardButton>().ButtonCard.ID;
            else
                Main.Instance.SelectEditCardID = "none";
            CourseManager.Instance.NextStep(item.GetComponent<CourseButton>());
            GroupMemberIndex = MainMemberIndex;
            manager.PushPage("UIEditGroup");
            FakeHiding();
        }
    }

    private void OnSecoundGroupMemberSelect(GameObject item)
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (item.GetComponent<CardButton>().ButtonCard != null)
                Main.Instance.SelectEditCardID = item.GetComponent<CardButton>().ButtonCard.ID;
            else
                Main.Instance.SelectEditCardID = "none";
            CourseManager.Instance.NextStep(item.GetComponent<CourseButton>());
            GroupMemberIndex = 1;
            manager.PushPage("UIEditGroup");
            FakeHiding();
        }
    }

    private void OnThirdGroupMemberSelect(GameObject item)
    {
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (item.GetComponent<CardButton>().ButtonCard != null)
                Main.Instance.SelectEditCardID = item.GetComponent<CardButton>().ButtonCard.ID;
            else
                Main.Instance.SelectEditCardID = "none";
            CourseManager.Instance.NextStep(item.GetComponent<CourseButton>());
            GroupMemberIndex = 2;
            manager.PushPage("UIEditGroup");
            FakeHiding();
        }
    }

    /// <summary>
    /// Empties every slot after the first, sends the group and selects the money group in the
    /// selector. Slot 0 is kept.
    /// </summary>
    private void ResetGroup(int groupIndex)
    {
        List<string> groupIds = GroupIDList[groupIndex];
        for (int i = 1; i < groupIds.Count; i++)
        {
            groupIds[i] = string.Empty;
        }
        GameApp.Instance.MsgHandler.FormCardGroup(groupIndex, groupIds);
        GroupIDList[groupIndex] = groupIds;
        battleGroupSelector.CurrentGroup = Pvp.MoneyGroupId;
    }

    /// <summary>
    /// Returns only the cards to disable: those already in the money group, of the wrong type for
    /// the edited slot, or costing more than the leading value left over. Example: max 30 with the
    /// other members costing 12 + 10 leaves 8, so a card costing 9 is disabled and one costing 8 is
    /// not.
    /// </summary>
    private Dictionary<string, CardEnable> GetCardEnableList(List<Game.Card> cardOnSelect, Dictionary<string, CardEnable> enableCardList)
    {
        Dictionary<string, CardEnable> resultList = new Dictionary<string, CardEnable>();
        CardType type = (CardType)((_groupMemberIndex < MaxGeneralCard) ? (int)CardType.General : (int)CardType.Equipment);
        int maxLeading = MaxLeadingValue;
        int cost = 0;

        List<Game.Card> cardGroup = CardGroups[Pvp.MoneyGroupId];
        for (int i = 0; i < cardGroup.Count; i++)
        {
            if (cardGroup[i] != null && i != _groupMemberIndex)
            {
                cost += cardGroup[i].Info.Cost;
            }
        }
        int leftLeading = maxLeading - cost;
        List<Game.Card> disabledCardList = CardList.FindAll(card => cardGroup.Contains(card) || card.Info.Type != type || card.Info.Cost > leftLeading);
        foreach (var card in disabledCardList)
        {
            resultList[card.ID] = CardEnable.Disable;
        }
        return resultList;
    }

    /// <summary>
    /// Closes the selector with an animation when there is one, then rebuilds the page widgets
    /// either way and clears the selector reference.
    /// </summary>
    private void LeaveSSCardPage(CardSelector selector)
    {
        if (selector != null)
        {
            selector.LeaveFunction(OnSelectCardPageBack);
        }
        else
        {
            OnSelectCardPageBack(null);
        }
        cardselector = null;
    }

    private void OnSelectCardPageBack(UIPageAnimation uiPageAnim)
    {
        SetupUIWidgets(topPage.PagePanel.gameObject);
    }

    /// <summary>
    /// Clears the edited slot before closing the selector, so the page rebuilds with the slot
    /// empty.
    /// </summary>
    private void OnRemoveGroupCard(CardSelector selector)
    {
        ChangeMemberProcess(string.Empty);
        if (selector != null)
        {
            selector.LeaveFunction(OnSelectCardPageBack);
        }
        else
        {
            OnSelectCardPageBack(null);
        }
        cardselector = null;
    }

    /// <summary>
    /// A null selection is ignored. Otherwise the card is kept for the confirm step and its detail
    /// page is shown.
    /// </summary>
    private void OnCardSelect(Game.Card cardBtnOnSelect, UILabel bottomLeft, UILabel bottomRight)
    {
        if (cardBtnOnSelect == null)
        {
            return;
        }
        _cardSelectInList = cardBtnOnSelect;
        ShowCardSampleInfoPage(_cardSelectInList);
    }

    /// <summary>
    /// Writes the slot and marks the money group as changed only once, so FormCardGroupToServer
    /// later sends it in one batch.
    /// </summary>
    private void ChangeMemberProcess(string cardID)
    {
        ChangeGroupMember(Pvp.MoneyGroupId, _groupMemberIndex, cardID);
        if (!Main.Instance.GroupChangeIDs.Contains(Pvp.MoneyGroupId))
        {
            Main.Instance.GroupChangeIDs.Add(Pvp.MoneyGroupId);
        }
    }

    /// <summary>
    /// Commits the card kept by OnCardSelect to the edited slot, then closes the selector and drops
    /// both references.
    /// </summary>
    private void OnChangeGroupCardConfirm(UIPageAnimation uiPageAnim)
    {
        ChangeMemberProcess(_cardSelectInList.ID);
        if (cardselector != null)
        {
            cardselector.LeaveFunction(OnSelectCardPageBack);
        }
        cardselector = null;
        cardSampleInfoPage = null;
    }

    private void OnCardSelectCancel(UIPageAnimation uiPageAnim)
    {
        cardSampleInfoPage = null;
        _cardSelectInList = null;
    }

    private void SendChangeGroupMemberMsg(int groupIndex, List<string> groupIDs)
    {
        GameApp.Instance.MsgHandler.FormCardGroup(groupIndex, groupIDs);
    }

    /// <summary>
    /// Copies the first seven ids, replaces the one at switchIndex and stores the copy back as the
    /// group's list. A switchIndex of -1 leaves the group unchanged. Fewer than seven ids makes
    /// GetRange throw.
    /// </summary>
    private List<string> ChangeGroupMember(int groupIndex, int switchIndex, string cardID)
    {
        List<string> tempCardList = new List<string>();
        tempCardList.AddRange(GroupIDList[groupIndex].GetRange(0, MaxCardGroupMemberNum));
        int index = switchIndex;
        if (index != -1)
        {
            tempCardList[index] = cardID;
            GroupIDList[groupIndex] = tempCardList;
        }
        return GroupIDList[groupIndex];
    }

    /// <summary>
    /// Sends every group listed in GroupChangeIDs in a single FormCardGroup call, with
    /// _FormCardGroup as the reply listener, then clears the list so the same edits are not sent
    /// twice.
    /// </summary>
    void FormCardGroupToServer()
    {
        if (Main.Instance != null && Main.Instance.GroupChangeIDs.Count != 0)
        {
            Dictionary<int, List<string>> GroupChangeList = new Dictionary<int, List<string>>();
            foreach(int index in Main.Instance.GroupChangeIDs)
            {
                GroupChangeList[index] = GameApp.Instance.SelfData.CardGroupList[index];
            }
            GameApp.Instance.MsgHandler.Listener.OnFormCardGroup = _FormCardGroup;
            GameApp.Instance.MsgHandler.FormCardGroup(5,GroupChangeList);
            Main.Instance.GroupChangeIDs.Clear();
        }
    }

    /// <summary>
    /// On a reply without an error during a tutorial, advances the tutorial to its next step.
    /// </summary>
    private void _FormCardGroup(WebMsg msg)
    {
        FormCardGroupMsg fmsg = msg as FormCardGroupMsg;
        if (fmsg.ErrorCode == ErrorCode.None)
        {
            if (CourseManager.IsTraining)
            {
                CourseManager.Instance.NextStepForSendMessage();
            }
        }
    }

    /// <summary>
    /// Caches the top frame early, because GetPlayOff, ResetTime and the purchase callbacks refresh
    /// it.
    /// </summary>
    void Awake()
    {
        topframe = Main.Instance.topFrame;
    }

    /// <summary>
    /// Drops references held by the page, then passes this object to MRelease.ClearAllObjectPoint.
    /// </summary>
    void OnDestroy()
    {
        battleGroupSelector = null;
        if (EquiBtns != null)
        {
            EquiBtns.Clear();
        }
        EquiBtns = null;
        editGroupBtn = null;
        Redeem = null;
        Record = null;
        Ranking = null;
        mainSkill = null;
        _cardSelectInList = null;
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Flushes pending group edits when the app is paused, except during a tutorial.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!CourseManager.IsTraining)
        {
            FormCardGroupToServer();
        }
    }

    /// <summary>
    /// Same flush as on pause, run at quit outside a tutorial.
    /// </summary>
    void OnApplicationQuit()
    {
        if (!CourseManager.IsTraining)
        {
            FormCardGroupToServer();
        }
    }

    /// <summary>
    /// Orders players by rank ascending; rank 3 against rank 7 gives −4, so the better rank comes
    /// first.
    /// </summary>
    private class UpgradeOpponentsCompare : IComparer<Pvp.Player>
    {
        public int Compare(Pvp.Player x, Pvp.Player y)
        {
            int x_val = x.rank;
            int y_val = y.rank;
            return x_val - y_val;
        }
    }
}
