/*
 * Runs a lucky-roulette page whose frame light steps around twelve reward slots. Show builds the
 * UI from a prefab, asks the server for event data and starts a coroutine that calls
 * RouletteRolling about once per frame. OnGetLuckyRouletteData fills in costs, winner info and
 * slot rewards. The one-draw and ten-draw buttons check gold, request draws, credit the returned
 * cards locally and start the light. RouletteRolling either speeds the light up and then slows it
 * onto the won slot, or pauses on each of ten won slots in turn; ShowReward then opens the card
 * dialog. Shared flags link the button handlers, the coroutine and delayed callbacks, and
 * LeavePage nulls CRouletteContent and stops the coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoulettePage : UIPageManager.UIPage
{
    /// <summary>
    /// Root object for this page's widgets. SetupUIWidgets reuses the existing UI while this is
    /// non-null, and Hide sets it to null so the next Show builds the UI again.
    /// </summary>
    public GameObject contents;
    private UIPageManager PageManager;
    private GameObject panel;
    public GameObject anitop;
    private RouletteContent CRouletteContent;
    /// <summary>
    /// True while the light animation should advance. It is cleared during the half-second pauses
    /// of a ten-draw and after landing, and delayed callbacks set it again.
    /// </summary>
    private bool isRouletteing = false;
    /// <summary>
    /// startRouletting is the speeding-up phase and stopRouletting the slowing-down phase of a
    /// single draw. StartRoulette sets the first; StopRoulette swaps them.
    /// </summary>
    private bool startRouletting = false;
    private bool stopRouletting = false;
    /// <summary>
    /// Draw mode for the current spin. RouletteRolling uses the ten-draw path when isTurnTen is
    /// set, and MoveRoulette only checks for a landing when isTurnOne is set.
    /// </summary>
    private bool isTurnTen = false;
    private bool isTurnOne = false;
    private int MoveCount = 0;
    /// <summary>
    /// Slot index (0 to 11) that the frame light is on; RewardIndex is the slot a single draw must
    /// stop on.
    /// </summary>
    private int FrameLightIndex = 0;
    private int RewardIndex = 0;
    /// <summary>
    /// Index of the slot whose card InfoID is 889997, recorded when the slot icons are filled.
    /// </summary>
    private int bonusIndex = 0;
    /// <summary>
    /// Duration is the time since the last light step (or since the last ten-draw stop).
    /// TotalDuration is the time spent in the speeding-up phase. MoveGap is the number of seconds
    /// between steps.
    /// </summary>
    private float Duration = 0;
    private float TotalDuration = 0;
    private float MoveGap = 0;
    private int ActivityID;
    private ReceiveCardDialog ReceiveCardPrefab;
    private double OneTimeCost = 0;
    private double TenTimeCost = 0;
    private int BonusPool = 0;
    /// <summary>
    /// Won slot index for each ten-draw result, in server order; the ten-draw animation stops on
    /// these one after another.
    /// </summary>
    private List<int> RewardIndexlist = new List<int>();
    #region getRewardlist
    /// <summary>
    /// Slot rewards in server order; position i feeds RewardIcon[i] and is the slot index matched
    /// against won cards.
    /// </summary>
    private List<RouletteReward> RewardList = new List<RouletteReward>();
    private List<RouletteReward> GetRewardList = new List<RouletteReward>();
    private List<Game.Card> GetRewardCardList = new List<Game.Card>();
    #endregion
    /// <summary>
    /// Event end time parsed from the server's EndTime string; the countdown label is computed from
    /// it every frame.
    /// </summary>
    private System.DateTimeOffset m_endtime = new System.DateTimeOffset();
    private System.TimeSpan TimeLeft = System.TimeSpan.Zero;
    private string TimeLeftString = string.Empty;
    private int TimeLeftDay = 0;
    private int TimeLeftHour = 0;
    private int TimeLeftMinute = 0;
    /// <summary>
    /// One roulette slot built from a server JSON array: element 1 is Type, 2 is the card id (0
    /// falls back to card 940101), 3 is the amount, also copied onto the card, and 4 is the score
    /// added to RouletteCoin when that slot is won.
    /// </summary>
    public class RouletteReward
    {
        public Game.Card RewardCard;
        public int Type;
        public int Amount;
        public int Score;
        public RouletteReward(JSONObject data)
        {
            Type = System.Convert.ToInt32(data.list[1].ToString());
            Game.Card card;
            if (System.Convert.ToInt32(data.list[2].ToString()) == 0)
                card = MainUIGeneral.GenerateDefaultCard(940101, false);
            else
                card = MainUIGeneral.GenerateDefaultCard(System.Convert.ToInt32(data.list[2].ToString()), false);
            card.Amount = System.Convert.ToInt32(data.list[3].ToString());
            RewardCard = card;
            Amount = System.Convert.ToInt32(data.list[3].ToString());
            Score = System.Convert.ToInt32(data.list[4].ToString());
        }
    }

    public override string Name { get { return "RoulettePage"; } }

    /// <summary>
    /// Sets the shared camera and press flags, then builds widgets under the top page's panel. If
    /// that page has no panel, it uses topFrame instead. The data listener is registered before the
    /// request is sent, so the reply reaches OnGetLuckyRouletteData. The coroutine is then started
    /// by name so that it can later be stopped by name.
    /// </summary>
    public override void Show(UIPageManager.UIPage topPage)
    {
        Main.Instance.isLongPress = true;
        Main.Instance.topFrame.modelCamera.enabled = false;
        Main.Instance.topFrame.infomodelcamera.enabled = false;
        Main.Instance.topFrame.namecamera.enabled = true;
        if (topPage.PagePanel == null)
            topPage = Main.Instance.topFrame;
        
        SetupUIWidgets(topPage.PagePanel.gameObject);
        Game.GameApp.Instance.MsgHandler.Listener.Onget_luckyroulette_data = OnGetLuckyRouletteData;
        Game.GameApp.Instance.MsgHandler.GetLuckyrouletteData();
        StartCoroutine("UpDateRoulette");
    }

    /// <summary>
    /// Runs when the page becomes top again after a pushed page is popped. It slides the top frame
    /// back into place, refreshes the gold and coin labels and restarts the coroutine. Stopping it
    /// first keeps two loops from running RouletteRolling at once.
    /// </summary>
    public override void BackShow(UIPageManager.UIPage topPage)
    {
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + Main.Instance.GetGameeScreenSize().x / 2 - 888 - 17, Main.Instance.GetGameeScreenSize().y / 2 + 115, Main.Instance.topFrame.topObj.transform.localPosition.z));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2 + 120));
        RefreshGoldNumber();
        Main.Instance.topFrame.modelCamera.enabled = false;
        
        if (contents != null)
        {
            contents.SetActive(true);
            CRouletteContent.RouletteCoin.text = RouletteCoin.ToString();
        }
        StopCoroutine("UpDateRoulette");
        StartCoroutine("UpDateRoulette");
    }

    /// <summary>
    /// Only hides the content while another page is pushed over it, so the built UI and the spin
    /// state remain.
    /// </summary>
    public override void PushPageHide()
    {
        if (contents != null)
            contents.SetActive(false);
    }

    public override void Hide()
    {
        // Dropping the reference makes SetupUIWidgets rebuild everything on the next Show.
        contents = null;
    }

    public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }

    public override void Initialize(UIPageManager manager)
    {
        this.PageManager = manager;
    }

    
    /// <summary>
    /// Infinite loop that lives until StopCoroutine("UpDateRoulette") in BackShow or LeavePage.
    /// </summary>
    IEnumerator UpDateRoulette()
    {
        while (true)
        {
            RouletteRolling();
            // A zero wait resumes on a later frame, so RouletteRolling runs about once per frame
            // and Time.deltaTime is the real step.
            yield return new WaitForSeconds(0);
        }
    }

    #region RouletteAnimation
    /// <summary>
    /// Per-frame animation and countdown update, driven only by the coroutine.
    /// </summary>
    void RouletteRolling()
    {
        // Single-draw path. Each time Duration reaches MoveGap the light steps once.
        if (isRouletteing && !isTurnTen)
        {
            Duration += Time.deltaTime;
            TotalDuration += Time.deltaTime;
            // Speeding up: from 0.3 s the gap shrinks by 0.05 per step (0.3, 0.25, 0.2, 0.15, 0.1,
            // 0.05) and is then held at 0.01 s.
            if (startRouletting)
            {
                if (Duration >= MoveGap)
                {
                    MoveRoulette();
                    Duration = 0;
                    MoveGap -= 0.05f;
                    if (MoveGap <= .01f)
                    {
                        MoveGap = 0.01f;
                    }
                }
            }
            else if (stopRouletting)
            {
                // Slowing down: MoveRoulette checks for a landing before the gap grows. Starting
                // from 0.01 s the gap goes 0.06, 0.11, 0.16, 0.21, 0.26 and is then held at 0.3,
                // so the light can only land once steps are 0.3 s apart.
                if (Duration >= MoveGap)
                {
                    MoveRoulette();
                    Duration = 0;
                    TotalDuration = 0;
                    MoveGap += 0.05f;

                    if (MoveGap >= .3f)
                    {
                        MoveGap = .3f;
                    }
                }
            }

            //轉盤讀轉時間最長為4.5秒
            if (TotalDuration > 4.5f && startRouletting)
            {
                // Automatic stop if the player has not pressed Stop; the light still slows down
                // and lands as with a manual stop.
                StopRoulette();
                TotalDuration = 0;
            }
        }
        else if (isRouletteing && isTurnTen)
        {
            Duration += Time.deltaTime;
            MoveGap = 0.01f;
            if (TenRewardCount < 10)
            {
                MoveRoulette();
                if (Duration >= 0.5f && RewardIndexlist[TenRewardCount] == FrameLightIndex)
                {
                    isRouletteing = false;
                    // isRouletteing is false during this delay, so the light stays on the won slot
                    // until the callback turns it back on.
                    CDaemon.DelayCall(.5f, () =>
                    {
                        isRouletteing = true;
                        Duration = 0;
                        TenRewardCount++;
                    });
                }
            }
            // Reached on the frame after the tenth pause ends. It clears the ten-draw state and
            // opens the reward dialog one second later.
            if (TenRewardCount == 10)
            {
                isRouletteing = false;
                isTurnTen = false;
                TenRewardCount = 0;
                CDaemon.DelayCall(1f, () =>
                {
                    ShowReward();
                });
            }

        }
        // Countdown from server time. For example, 1 day, 3 hours and 5 minutes left gives "1",
        // the translated day word, a space, then "03:05". The day part is left out when under a
        // day.
        if (m_endtime.Second != 1 && CRouletteContent != null)
        {
            TimeLeftString = string.Empty;
            TimeLeft = m_endtime - ServerTime.Now;
            TimeLeftDay = TimeLeft.Days;
            TimeLeftHour = TimeLeft.Hours;
            TimeLeftMinute = TimeLeft.Minutes;
            if (TimeLeftDay > 0)
            {
                TimeLeftString = TimeLeftDay.ToString() + CommonData.Instance.TranslatedString(5120211) + " ";
            }
             TimeLeftString = TimeLeftString + TimeLeftHour.ToString().PadLeft(2, '0') + ":" + TimeLeftMinute.ToString().PadLeft(2, '0');
             CRouletteContent.TimeLeft.text = TimeLeftString;
        }
    }
    #endregion
    
    #region eventCallback
    /// <summary>
    /// Reused buffer for both the EndTime and StartTime strings.
    /// </summary>
    string dateTimeString = string.Empty;
    /// <summary>
    /// Roulette coin total: set from the server, then raised locally by each won slot's Score.
    /// </summary>
    public int RouletteCoin = 0;
    #region GetLuckyRouletteData
    /// <summary>
    /// Handles the event data reply. On success it stores costs, pool, activity id and leaderboard
    /// reward id, with 0 mapped to 101. It parses the event window into this page and SelfData, and
    /// fills the labels and slot icons. On failure it shows a message box whose text depends on
    /// whether server time is inside the stored start/end window; OK calls LeavePage.
    /// </summary>
    void OnGetLuckyRouletteData(WebMsg msg)
    {
        Game.GetLuckyRouletteDataMsg m = msg as Game.GetLuckyRouletteDataMsg;

        if (m._result)
        {
            List<JSONObject> jsoninfo = m._luckyroulette_event.GetField("Reward").list;
            OneTimeCost = m._luckyroulette_event.GetField("OneTimeCost").n;
            TenTimeCost = m._luckyroulette_event.GetField("TenTimeCost").n;
            BonusPool = (int)(m._luckyroulette_event.GetField("BonusPool")).n;
            ActivityID = (int)(m._luckyroulette_event.GetField("ID")).n;
            LeaderboardRewardID = ((int)(m._luckyroulette_event.GetField("LeaderboardRewardID")).n == 0) ? 101 : (int)(m._luckyroulette_event.GetField("LeaderboardRewardID")).n;
            int winnerbonus = (int)(m._luckyroulette_event.GetField("lastetimewinnergetmonney")).n;
            
            CRouletteContent.TimeLeftArea.SetActive(true);
            GLib.GUtJsSerializeRead js = new GLib.GUtJsSerializeRead(m._luckyroulette_event);
            string lastetimewinner = string.Empty;
            lastetimewinner = js.ReadString("lastetimewinner", string.Empty);
            // The last winner's name arrives hex-encoded UTF-8 and is decoded before display. An
            // empty result switches to the no-winner label.
            string LastWinner = GLib.GUtJsSerializeRead.HexUTF8Decode(lastetimewinner);
            js.Serialize("EndTime", ref dateTimeString);
            // If parsing fails, TryParse leaves m_endtime at its default value.
            System.DateTimeOffset.TryParse(dateTimeString, out m_endtime);
            Game.GameApp.Instance.SelfData.RouletteEndTime = m_endtime;
            
            js.Serialize("StartTime", ref dateTimeString);
            System.DateTimeOffset.TryParse(dateTimeString, out Game.GameApp.Instance.SelfData.RouletteStartTime);

            RefreshGoldNumber();
            RouletteCoin = m._roulette_coin;
            CRouletteContent.RouletteCoin.text = m._roulette_coin.ToString();
            CRouletteContent.TenTimeCost.text = TenTimeCost.ToString();
            CRouletteContent.OneTimeCost.text = OneTimeCost.ToString();
            CRouletteContent.NowBonus.text = CommonData.Instance.TranslatedString(5000611).Replace("<$t>", BonusPool.ToString());
            if (LastWinner != string.Empty)
            {
                CRouletteContent.Winner.text = LastWinner;
                CRouletteContent.Winnerbonus.text = CommonData.Instance.TranslatedString(5002613).Replace("<$t>", winnerbonus.ToString());
                CRouletteContent.WinnerLabel.gameObject.SetActive(true);
                CRouletteContent.Winner.gameObject.SetActive(true);
                CRouletteContent.Winnerbonus.gameObject.SetActive(true);
                CRouletteContent.NoWinnerYet.gameObject.SetActive(false);
            }
            else
            {
                CRouletteContent.WinnerLabel.gameObject.SetActive(false);
                CRouletteContent.Winner.gameObject.SetActive(false);
                CRouletteContent.Winnerbonus.gameObject.SetActive(false);
                CRouletteContent.NoWinnerYet.gameObject.SetActive(true);
            }
            CRouletteContent.CenterArea.SetActive(true);
            CRouletteContent.bonusInfo.SetActive(true);
            
            // Reward entries are appended to RewardList, so slot positions follow the server's
            // order.
            foreach (JSONObject obj in jsoninfo)
            {
                Debug.Log(jsoninfo.ToString());
                RewardList.Add(new RouletteReward(obj));
            }
            // Icons are filled by position, so there must be at least as many RewardList entries
            // as RewardIcon slots. The slot holding card 889997 shows "50%" in place of its
            // amount.
            for (int i = 0; i < CRouletteContent.RewardIcon.Length; i++)
            {
                CRouletteContent.RewardIcon[i].GetComponent<GemMatBtn>().SetCardInfo(RewardList[i].RewardCard);
                CRouletteContent.RewardIcon[i].SetActive(true);
                if (RewardList[i].RewardCard.InfoID == 889997)
                {
                    CRouletteContent.RewardIcon[i].GetComponent<GemMatBtn>().AmountLabel.text = "50%";
                    bonusIndex = i;
                }
            }
        }
        else
        {
            UIMessageBoxInfo messageboxInfo = new UIMessageBoxInfo();
            messageboxInfo.title = CommonData.Instance.TranslatedString(5000031);
            messageboxInfo.okString = CommonData.Instance.TranslatedString(5000014);

            if (ServerTime.Now >= Game.GameApp.Instance.SelfData.RouletteStartTime && ServerTime.Now <= Game.GameApp.Instance.SelfData.RouletteEndTime)
                messageboxInfo.infomation = CommonData.Instance.TranslatedString(5002615);
            else
                messageboxInfo.infomation = CommonData.Instance.TranslatedString(5002614);

            System.Action[] action = { LeavePage };
            UIMessageBox.Show(messageboxInfo, panel, action);
        }
    }
    #endregion
    #region back
    /// <summary>
    /// The shared IsClickBtn flag with BtnClickCD blocks repeated taps. During a spin the tap is
    /// used up but the page stays. Otherwise the content shrinks over 0.2 s, and LeavePage runs
    /// after the shrink.
    /// </summary>
    public void OnBackClicked()
    {
        
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (isRouletteing)
                return;
            CourseManager.Instance.NextStepForSendMessage();
            TweenScale.Begin(CRouletteContent.gameObject, 0.2f, new Vector3(0.01f, 0.01f, 0.01f));
            Invoke("LeavePage", .2f);
        }
    }

    /// <summary>
    /// Same exit as the back button but without the shrink animation or the spin check.
    /// </summary>
    void GotoMainPage()
    {
        CourseManager.Instance.NextStepForSendMessage();
        Invoke("LeavePage", 0.01f);
	}

    /// <summary>
    /// Starts a shrink of the whole page and makes Finished its only completion callback, so the
    /// page manager switches pages after the tween. Nulling CRouletteContent makes
    /// RefreshGoldNumber and the countdown skip their UI updates, and the coroutine is stopped.
    /// </summary>
    void LeavePage()
    {
        TweenScale.Begin(gameObject, 0.2f, Vector3.zero);
        TweenScale ts = gameObject.GetComponent<TweenScale>();
        ts.onFinished.Clear();
        EventDelegate.Add(ts.onFinished, new EventDelegate.Callback(Finished));

        CRouletteContent = null;
        FakeHiding();

        StopCoroutine("UpDateRoulette");
    }

    /// <summary>
    /// Clears the page stack, opens MainPage and destroys this page's panel.
    /// </summary>
    void Finished()
    {
        PageManager.PopPagesTo(0);
        PageManager.PushPage("MainPage");
        Destroy(panel);
        
    }

    void FakeHiding()
    {
        Destroy(contents);
    }
    #endregion
    #endregion

    #region SetupUIWidgets
    /// <summary>
    /// Builds the UI once per content lifetime. A fresh panel at depth 5 is always created under
    /// the given parent. SetupMain must run before SetupButtons, because the buttons come from the
    /// RouletteContent it loads.
    /// </summary>
    void SetupUIWidgets(GameObject parent)
    {
        if (contents != null)
            return;
        if (panel != null)
            panel = null;
        if (panel == null)
        {
            panel = NGUITools.AddChild(parent);
            panel.name = "RoulettePagePanel";
            panel.AddComponent<UIPanel>();
            panel.GetComponent<UIPanel>().depth = 5;
        }
        
        SetupMain();
        SetupButtons();
    }

    void SetupAniTop()
    {

    }

    /// <summary>
    /// Loads the RouletteContent prefab under a new contents object and scales it from 0.01 to full
    /// size over 0.2 s.
    /// </summary>
    public void SetupMain()
    {
        contents = NGUITools.AddChild(panel);
        contents.name = "RoulettePagePanelContents";
        contents.transform.localPosition = new Vector3(0, 0, 0);
        SetupAniTop();

        CRouletteContent = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/RouletteContent") as GameObject).GetComponent<RouletteContent>();
        CRouletteContent.transform.localScale = Vector3.one * .01f;

        TweenScale.Begin(CRouletteContent.gameObject, 0.2f, Vector3.one);
    }
    #endregion

    #region Button
    /// <summary>
    /// Wires every RouletteContent button. Back plays the cancel sound; all others go through
    /// SetButton with the agree sound. All reward buttons share one handler that tells them apart
    /// by GameObject name.
    /// </summary>
    void SetupButtons()
    {
        EventDelegate.Add(CRouletteContent.BackButton.onClick, OnBackClicked);
        MainUIGeneral.AddUIButtonSoundPlayer(CRouletteContent.BackButton.gameObject, MainUIGeneral.SoundCancel);
        SetButton(CRouletteContent.ExchangeButton, OnExchangeButtonClick); //收藏品兌換
        SetButton(CRouletteContent.RankingButton , OnRankingButtonClick); //排行榜
        SetButton(CRouletteContent.RankingRewardButton, OnRankingRewardButtonClick); //排行榜獎勵
        SetButton(CRouletteContent.TurnTenButton, OnTurnTenButtonClick); //十連抽
        SetButton(CRouletteContent.TurnOneButton, OnTurnOneButtonClick); //單抽
        SetButton(CRouletteContent.StopButton, OnStopButtonClick); //轉盤Stop
        SetButton(CRouletteContent.RouletteCenterButton, OnRouletteCenterClick);
        SetButton(CRouletteContent.HelpButton, OnHelpButtonClick);
        for (int i = 0; i < CRouletteContent.RewardButtons.Length; i++)
        {
            SetButton(CRouletteContent.RewardButtons[i], OnRewardButtonClick); //道具按鈕
        }
    }

    void SetButton(UIButton button, EventDelegate.Callback callBack)
    {
        EventDelegate.Add(button.onClick, callBack);
        MainUIGeneral.AddUIButtonSoundPlayer(button.gameObject, MainUIGeneral.SoundAgree);
    }

    //help button
    void OnHelpButtonClick()
    {
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameAudioManager.PlaySound(MainUIGeneral.SoundAgree);
            GameObject QAInfo = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject);
            QAInfo.transform.localScale = Vector3.one * .01f;
            TweenScale.Begin(QAInfo, 0.2f, Vector3.one);
            QAInfo.GetComponent<PageQAInfo>().ShowInfo(507025); //轉盤help
            QAInfo.transform.localPosition = new Vector3(0, 0, -1f);
        }
    }


        /// <summary>
        /// Returns the center panel to the bonus pool and last-winner view and hides the slot
        /// highlight.
        /// </summary>
        void OnRouletteCenterClick()
    {
        CRouletteContent.RewardLight.SetActive(false);
        CRouletteContent.bonusInfo.SetActive(true);
        CRouletteContent.RewardInfo.SetActive(false);
        CRouletteContent.LastWinner.SetActive(true);
        CRouletteContent.RouletteScoreInfo.SetActive(false);
    }

    /// <summary>
    /// Shows name, translated introduction and score multiplier (for example "X5") for
    /// RewardList[number], and moves the highlight to that slot's icon.
    /// </summary>
    void SetCenterInfo(int number)
    {
        CRouletteContent.bonusInfo.SetActive(false);
        CRouletteContent.RewardInfo.SetActive(true);
        CRouletteContent.RouletteScoreInfo.SetActive(true);
        CRouletteContent.RewardNameLabel.text = RewardList[number].RewardCard.Info.Name;
        CRouletteContent.RewardInfoLabel.text =CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[RewardList[number].RewardCard.InfoID].Introduction);
        CRouletteContent.RouletteScoreLabel.text = "X" + RewardList[number].Score.ToString();
        CRouletteContent.RewardLight.SetActive(true);
        CRouletteContent.RewardLight.transform.position = CRouletteContent.IconTransform[number].position;
    }
    // Reward button
    void OnRewardButtonClick()
    {
        // The button's GameObject name must be a plain integer slot index. Convert.ToInt32 throws
        // on any other name.
        int number = System.Convert.ToInt32(UIButton.current.gameObject.name);
        SetCenterInfo(number);
    }
    // Exchange button
    void OnExchangeButtonClick()
    {
        PageManager.PushPage("RouletteShopPage");
    }

    // RankingButton
    void OnRankingButtonClick()
    {
        RankingBoardHomePage.PageType = RankingBoardHomePage.FromType.Activity;
        PageManager.PushPage("RankingBoardHomePage");
    }

    //RankingRewardButton
    int LeaderboardRewardID = 0;
    /// <summary>
    /// Fills a reward box from the rank table for LeaderboardRewardID, iterating from the last
    /// entry to the first, so items are added in reverse table order. The grid is laid out at
    /// 150-unit row height.
    /// </summary>
    void OnRankingRewardButtonClick()
    {
        RankRewardBox rankingRewardBox = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/RankRewardBox") as GameObject).GetComponent<RankRewardBox>();
        rankingRewardBox.Title.text = MainUIGeneral.FormatString(5002607);
        for (int i = CommonData.Instance.RouletteRankTable.Data[LeaderboardRewardID].Count - 1; i >= 0; i--)
        {
            RankRewardItem t_Component = NGUITools.AddChild(rankingRewardBox.ItemGrid, Resources.Load("UILocal/Prefabs/RouletteRewardItem") as GameObject).GetComponent<RankRewardItem>();
            t_Component.SetItemInfo(CommonData.Instance.RouletteRankTable.Data[LeaderboardRewardID][i].info, panel, 0);
        }
        rankingRewardBox.ItemGrid.GetComponent<UIGrid>().cellHeight = 150;
        rankingRewardBox.ItemGrid.GetComponent<UIGrid>().Reposition();
    }


    //turnTen button
    int TenRewardCount = 0;
    /// <summary>
    /// Too little gold opens a box offering the coin store. Otherwise the shared reward listener is
    /// pointed at the ten-draw handler before sending, so the reply goes to the handler for the
    /// most recent request type.
    /// </summary>
    void OnTurnTenButtonClick()
    {
        if (Game.GameApp.Instance.SelfData.GoldCoin < TenTimeCost)
        {
            UIMessageBox.Show(CRouletteContent.gameObject.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), () =>
            {
                Main.Instance.PageManager.PushPage("StoreCoinSelectPage");
            }, CommonData.Instance.TranslatedString(5000661), () =>
            {
            }
            );
            return;
        }
        else
        {
            TenRewardCount = 0;
            Game.GameApp.Instance.MsgHandler.Listener.Onget_luckyroulette_reward = OnGetLuckyrouletteRewardTen;
            Game.GameApp.Instance.MsgHandler.GetLuckyrouletteReward(ActivityID, 10);
        }
    }
    //turnOne button
    void OnTurnOneButtonClick()
    {
        if (Game.GameApp.Instance.SelfData.GoldCoin < OneTimeCost)
        {
            UIMessageBox.Show(CRouletteContent.gameObject.GetComponent<UIPanel>(), CommonData.Instance.TranslatedString(5000031), CommonData.Instance.TranslatedString(5001111), CommonData.Instance.TranslatedString(8000001), () =>
              {
                  Main.Instance.PageManager.PushPage("StoreCoinSelectPage");
              }, CommonData.Instance.TranslatedString(5000661), () =>
              {
              }
              );
            return;
        }
        else
        {
            Game.GameApp.Instance.MsgHandler.Listener.Onget_luckyroulette_reward = OnGetLuckyrouletteReward;
            Game.GameApp.Instance.MsgHandler.GetLuckyrouletteReward(ActivityID, 1);
        }
    }
    /// <summary>
    /// Single-draw reply. It deducts OneTimeCost locally and maps the first reward card to a slot
    /// by InfoID within the first twelve rewards; the won card must match one, since
    /// GetRewardCardList[0] is read next. Card 889997 is added to gold, 889998 to silver, and any
    /// other card to the inventory. Equipment bonus cards are added too but are not shown in the
    /// reward dialog. The light then starts.
    /// </summary>
    void OnGetLuckyrouletteReward(WebMsg msg)
    {
        Game.GetLuckyRouletteRewardMsg m = msg as Game.GetLuckyRouletteRewardMsg;
        if (m._result)
        {
            CRouletteContent.TurnOneButton.gameObject.SetActive(false);
            CRouletteContent.StopTurnOneButton.SetActive(true);
            BonusPool = m._bonuspool;
            Game.GameApp.Instance.SelfData.GoldCoin = Game.GameApp.Instance.SelfData.GoldCoin - (long)OneTimeCost;
            RefreshGoldNumber();
            GLib.GUtJsSerializeRead js = new GLib.GUtJsSerializeRead();
            GetRewardList.Clear();
            GetRewardCardList.Clear();
            js.JsonData = m._reward[0];
            Game.Card card = Game.MsgHelper.SerializeCard(js);
            for (int i = 0; i < 12; i++)
            {
                if (RewardList[i].RewardCard.InfoID == card.InfoID)
                {
                    RewardIndex = i;
                    GetRewardCardList.Add(card);
                    RouletteCoin = RouletteCoin + RewardList[RewardIndex].Score;
                    break;
                }
            }
            if (GetRewardCardList[0].InfoID == 889997)
            {
                Game.GameApp.Instance.SelfData.GoldCoin += GetRewardCardList[0].Amount;
            }
            else if (GetRewardCardList[0].InfoID == 889998)
            {
                Game.GameApp.Instance.SelfData.SilverCoin += GetRewardCardList[0].Amount;
            }
            else
                Game.GameApp.Instance.SelfData.AddCards(GetRewardCardList);

            List<Game.Card> m_equipbonus = new List<Game.Card>();
            foreach (JSONObject equipaaa in m._reward_card_equip.list)
            {
                js.JsonData = equipaaa;
                Game.Card b = Game.MsgHelper.SerializeCard(js);
                m_equipbonus.Add(b);
            }
            Game.GameApp.Instance.SelfData.AddCards(m_equipbonus);


            isTurnOne = true;
            StartRoulette();
        }
        else
        {
            UIMessageBoxInfo messageboxInfo = new UIMessageBoxInfo();
            messageboxInfo.title = CommonData.Instance.TranslatedString(5000031);
            messageboxInfo.okString = CommonData.Instance.TranslatedString(5000014);

            if (ServerTime.Now >= Game.GameApp.Instance.SelfData.RouletteStartTime && ServerTime.Now <= Game.GameApp.Instance.SelfData.RouletteEndTime)
                messageboxInfo.infomation = CommonData.Instance.TranslatedString(5002615);
            else
                messageboxInfo.infomation = CommonData.Instance.TranslatedString(5002614);

            System.Action[] action = { LeavePage };
            UIMessageBox.Show(messageboxInfo, panel, action);
        }
    }
    /// <summary>
    /// Ten-draw reply. It deducts TenTimeCost, records each won card's slot index and score in
    /// order, and credits the first ten cards (gold, silver or inventory, with inventory cards
    /// added in one call) plus the equipment bonus before starting the light.
    /// </summary>
    void OnGetLuckyrouletteRewardTen(WebMsg msg)
    {
        Game.GetLuckyRouletteRewardMsg m = msg as Game.GetLuckyRouletteRewardMsg;

        if (m._result)
        {
            CRouletteContent.TurnTenButton.gameObject.SetActive(false);
            CRouletteContent.SkipTurnTenButton.SetActive(true);
            BonusPool = m._bonuspool;
            Game.GameApp.Instance.SelfData.GoldCoin = Game.GameApp.Instance.SelfData.GoldCoin - (long)TenTimeCost;
            RefreshGoldNumber();
            GLib.GUtJsSerializeRead js = new GLib.GUtJsSerializeRead();
            GetRewardList.Clear();
            GetRewardCardList.Clear();

            foreach (JSONObject aaa in m._reward.list)
            {
                js.JsonData = aaa;
                Game.Card card = Game.MsgHelper.SerializeCard(js);
                GetRewardCardList.Add(card);
            }
            
            RewardIndexlist.Clear();
            foreach(Game.Card card in GetRewardCardList)
            {
                for(int i=0;i<12;i++)
                {
                    if (RewardList[i].RewardCard.InfoID == card.InfoID)
                    {
                        RewardIndexlist.Add(i);
                        RouletteCoin = RouletteCoin + RewardList[i].Score;
                        break;
                    }
                }
            }

            List<Game.Card> BackPackCards = new List<Game.Card>();
            for (int cardCount = 0; cardCount < 10; cardCount++)
            {
                if (GetRewardCardList[cardCount].InfoID == 889997)
                {
                    Game.GameApp.Instance.SelfData.GoldCoin += GetRewardCardList[cardCount].Amount;
                }
                else if (GetRewardCardList[cardCount].InfoID == 889998)
                {
                    Game.GameApp.Instance.SelfData.SilverCoin += GetRewardCardList[cardCount].Amount;
                }
                else
                {
                    BackPackCards.Add(GetRewardCardList[cardCount]);
                }
            }
            Game.GameApp.Instance.SelfData.AddCards(BackPackCards);

            List<Game.Card> m_equipbonus = new List<Game.Card>();
            foreach (JSONObject equipaaa in m._reward_card_equip.list)
            {
                js.JsonData = equipaaa;
                Game.Card b = Game.MsgHelper.SerializeCard(js);
                m_equipbonus.Add(b);
            }
            Game.GameApp.Instance.SelfData.AddCards(m_equipbonus);


            isTurnTen = true;
            StartRoulette();
        }
        else
        {
            UIMessageBoxInfo messageboxInfo = new UIMessageBoxInfo();
            messageboxInfo.title = CommonData.Instance.TranslatedString(5000031);
            messageboxInfo.okString = CommonData.Instance.TranslatedString(5000014);

            if (ServerTime.Now >= Game.GameApp.Instance.SelfData.RouletteStartTime && ServerTime.Now <= Game.GameApp.Instance.SelfData.RouletteEndTime)
                messageboxInfo.infomation = CommonData.Instance.TranslatedString(5002615);
            else
                messageboxInfo.infomation = CommonData.Instance.TranslatedString(5002614);

            System.Action[] action = { LeavePage };
            UIMessageBox.Show(messageboxInfo, panel, action);
        }
    }
    //stop button
    void OnStopButtonClick()
    {
        // For a single draw this only switches to the slowing phase; for a ten-draw it skips the
        // animation and shows all rewards at once.
        StopRoulette();
    }
    #endregion

    #region RouletteAnimation
    /// <summary>
    /// Puts the light on a random slot from 0 to 10 (the upper bound of the int Random.Range is
    /// exclusive) and begins speeding up from a 0.3 s gap. The Stop button's collider is enabled at
    /// once, but its UIButton component is only enabled a second later.
    /// </summary>
    void StartRoulette()
    {
        MoveCount = 0;
        CRouletteContent.RewardLight.SetActive(false);
        FrameLightIndex = Random.Range(0, 11);
        MoveGap = 0.3f;
        isRouletteing = true;
        startRouletting = true;
        stopRouletting = false;
        CRouletteContent.FrameLight.transform.position = CRouletteContent.IconTransform[FrameLightIndex].position;
        CRouletteContent.FrameLight.SetActive(true);
        CRouletteContent.StopButton.gameObject.GetComponent<BoxCollider>().enabled = true;
 
        CDaemon.DelayCall(1f, () =>
        {
            CRouletteContent.StopButton.enabled = true;
        });
    }

    /// <summary>
    /// Also reached automatically after 4.5 s of speeding up. Disabling the Stop button component
    /// keeps further taps from restarting this.
    /// </summary>
    void StopRoulette()
    {
        startRouletting = false;
        stopRouletting = true;
        CRouletteContent.StopButton.enabled = false;
        if (isTurnTen)
        {
            isRouletteing = false;
            isTurnTen = false;
            TenRewardCount = 0;
            Duration = 0;
            ShowReward();
        }
    }

    /// <summary>
    /// Opens the card dialog for every won card and hides the page content. One second later it
    /// resets the draw buttons, turns off the Stop collider and updates the bonus pool text.
    /// </summary>
    void ShowReward()
    {
        Game.Card[] d = GetRewardCardList.ToArray();
        ReceiveCardPrefab = ReceiveCardDialog.Show(this.gameObject, panel, d, RewardOK, Game.GachaType.Roulette);
        contents.SetActive(false);

        CDaemon.DelayCall(1f, () =>
        { 
            CRouletteContent.StopButton.gameObject.GetComponent<BoxCollider>().enabled = false;
            CRouletteContent.TurnTenButton.gameObject.SetActive(true);
            CRouletteContent.TurnOneButton.gameObject.SetActive(true);
            CRouletteContent.SkipTurnTenButton.SetActive(false);
            CRouletteContent.StopTurnOneButton.SetActive(false);
            isRouletteing = false;
            CRouletteContent.NowBonus.text = CommonData.Instance.TranslatedString(5000611).Replace("<$t>", BonusPool.ToString());
            
        });
    }

    /// <summary>
    /// Called when the reward dialog is confirmed: it restores the content, destroys the dialog and
    /// refreshes gold and roulette coin labels.
    /// </summary>
    void RewardOK()
    {
        contents.SetActive(true);
        Destroy(ReceiveCardPrefab.gameObject);
        CRouletteContent.FrameLight.SetActive(false);
        RefreshGoldNumber();
        CRouletteContent.RouletteCoin.text = RouletteCoin.ToString();
    }

    /// <summary>
    /// Moves the light one slot clockwise around twelve slots; for example, 11 wraps to 0. In a
    /// single draw's slowing phase it lands once the gap has reached 0.3 s and the light is on
    /// RewardIndex. The reward is shown 1.5 s later.
    /// </summary>
    void MoveRoulette()
    {
        GameAudioManager.PlayMultiSound("Sound/UI/UI_random");
        FrameLightIndex = (FrameLightIndex + 1) % 12;
        CRouletteContent.FrameLight.transform.position = CRouletteContent.IconTransform[FrameLightIndex].position;
        MoveCount++;
        if (stopRouletting && isTurnOne)
        {
            if (MoveGap >= .3f && RewardIndex == FrameLightIndex)
            {
                isRouletteing = false;
                stopRouletting = false;
                isTurnOne = false;
                CDaemon.DelayCall(1.5f, ShowReward);
            }
            
        }
    }
    //更新Gold number
    void RefreshGoldNumber()
    {
        // CRouletteContent is null after LeavePage, so the label update is skipped then.
        if (CRouletteContent != null)
            CRouletteContent.GoldNumber.text = Game.GameApp.Instance.SelfData.GoldCoin.ToString();
    }
    #endregion

}
