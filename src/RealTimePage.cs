/*
 * Drives the real-time ranked PvP lobby page. Show builds the panel and title bar, then asks the
 * server for battle data; OnGetData stores the round and season state and calls SetContents, which
 * instantiates the contents prefab, wires its buttons and fills its labels. A round is tracked by
 * winCount, loseCount and Onchallenge. Giving up or finishing a round leads through
 * showGetRewardType to the reward request (OnGetSelfReward), and then OnGetSelfRewardFinish either
 * resets the page for a new round or, once the season has ended, reloads the data. A
 * self-rescheduling coroutine shows recent battle results, and FakeHiding tears everything down so
 * the next Show rebuilds it from scratch.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using Game;

public class RealTimePage : UIPageManager.UIPage
{					
	/// <summary>
	/// CharName1, CharName2 and BattleResult are parallel queues: index i describes one battle.
	/// ShowBattelResult consumes them from the front, and OnGetData or OnGetRecord refill them.
	/// </summary>
	private List<string> CharName1 = new List<string>();
	private List<string> CharName2 = new List<string>();
	private List<int> BattleResult = new List<int>();

    /// <summary>
    /// A round ends at 6 wins or 3 losses (see IsRoundFinish). MaxLoseValue also caps the number of
    /// lose markers shown, and there are three of them.
    /// </summary>
    private int MaxWinValue = 6;
    private int MaxLoseValue = 3;
	/// <summary>
	/// Rank class used to pick the rank texture and label; OnGetData sets it to 10 when the player
	/// has no points.
	/// </summary>
	private int SelfRank = 1;

	private GameObject contents;
	private GameObject anitop;			
	private UIPageManager manager;	
	private RealTimePageContents contentsScr;
	/// <summary>
	/// True when the server returned battle data for a round; only then are the give-up and
	/// get-reward buttons wired.
	/// </summary>
	private bool bHaveBattleData;
	private bool bHaveSeasonData;
	private int winCount;
	private int loseCount;
	/// <summary>
	/// Round state: -1 means no round in progress (set when the server sends no battle data and
	/// after a reward is taken); 0 means the round was closed (see showGetRewardType); GetEnemyData
	/// lets a value of 1 start a battle without a free ticket.
	/// </summary>
	private int Onchallenge;
	/// <summary>
	/// selfRewardID selects the per-round reward row and rewardID the season reward row, both in
	/// BigPvpRewardTable.
	/// </summary>
	private int selfRewardID;
    private int rewardID;

	private int WinPoint;
	private int group;
	/// <summary>
	/// Frame toggle for Update: the countdown label is refreshed only on every second frame, not
	/// once per second.
	/// </summary>
	public float EndTimeCountDown;
	private DateTimeOffset EndRealTimeTime;
	private bool IsTimeEnd;
	private bool IsGetSelfReward;

	/// <summary>
	/// 0 after the back button and 1 after the home button; PlayFadeOutTweenFinish reads it to
	/// choose the next page.
	/// </summary>
	private int backTag;
	/// <summary>
	/// Battle result lines currently displayed; ShowBattelResult keeps at most 8.
	/// </summary>
	private List<string> ResultInfo;
	/// <summary>
	/// The last reward popup opened, kept so FakeHiding can destroy it.
	/// </summary>
	private GameObject RewardBox;
    private bool IsRoundFinish
    {
        get
        {
            // Examples: 6 wins, or 2 wins and 3 losses, counts as finished; 1 win, 0 losses and
            // Onchallenge 0 also counts, but 0 wins and 0 losses with Onchallenge 0 does not.
            return (winCount >= MaxWinValue) || (loseCount >= MaxLoseValue) || ((winCount != 0 || loseCount != 0) && Onchallenge == 0);
        }
    }
    private bool IsInRound
    {
        get
        {
            // True once any battle has been played, or when Onchallenge is anything but -1.
            return winCount != 0 || loseCount != 0 || Onchallenge != -1;
        }
    }

    public GameObject panel;	
	// Page Name.
	public override string Name
	{
		// Used to name the created panel and contents objects.
		get { return "RealTimePage"; }
	}


    
    public override void Show(UIPageManager.UIPage p)
    {
        // Entering the lobby clears the global PvP mode flags, so no earlier match setting carries
        // over.
        Pvp.type = Pvp.PvpType.None;
        Pvp.IsUsingWifi = false;
        TELRIRELMainController.pvp = false;
        Pvp.active = false;

        // The top frame is set up on every Show, even when the early return below skips rebuilding
        // the contents.
        Main.Instance.topFrame.PushTopObj();
        SetTopFrameIcon(true);

		GameApp.Instance.SelfData.IsClickBtn = false;

		// FakeHiding destroys contents, so a non-null value here means the page is still built and
		// nothing is rebuilt or re-requested.
		if (contents != null)
			return;

		if (panel == null)	// if not ready we make it.
		{
			panel = NGUITools.AddChild( p.PagePanel.gameObject);
			panel.name = this.Name + "Panel";
			panel.AddComponent<UIPanel>().depth = 0;
		}

		//-- add contents
		contents = NGUITools.AddChild( panel );
		contents.name = this.Name + "Contents";

		contents.transform.localPosition = Vector3.zero;

		// The title bar is rebuilt on every full Show because FakeHiding destroys it.
		SetupAniTop();
        
        // The listener is assigned before the request is sent, so the reply reaches OnGetData; the
        // assignment replaces any previous handler in that slot.
        Game.GameApp.Instance.MsgHandler.Listener.Onrank_battle_data_realtime = OnGetData;
        Game.GameApp.Instance.MsgHandler.rank_battle_data_realtime();

        // When a day change is pending, DayPassPage is pushed on top of this page unless a
        // training course is running.
        if (DayPassPage.DayPast)
        {
			if (!CourseManager.IsTraining)
            	manager.PushPage("DayPassPage");
        }
    }

	/// <summary>
	/// It will be called when page is out.
	/// </summary>
	public override void Hide()
	{
		this.FakeHiding();
	}

	// Virtual properties
	public override UIPanel PagePanel
	{
		// Message boxes use this panel as their parent, so it is only valid after Show has created
		// panel.
		get { return panel.GetComponent<UIPanel>(); }
	}

	/// <summary>
	/// Keeps the manager that later page pushes and pops go through.
	/// </summary>
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}

	private void SetupAniTop()
	{		
		// Destroying the old title first keeps a single title bar on the panel.
		if (anitop != null)
			GameObject.DestroyImmediate(anitop);

		// The title's back and home callbacks both start the fade-out, and only the value of
		// backTag differs between them.
		UIGeneralTopTitle ObjTop = UIGeneralTopTitle.ShowTop(panel, CommonData.Instance.TranslatedString(5120047), delegate
		{
			OnBackClicked();
		},
		delegate
		{
			OnHomeClick();
		});

		anitop = ObjTop.gameObject;
    }

    void OnQAInfoBtn()
    {
        PageQAInfo QAInfoObj = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject).GetComponent<PageQAInfo>();
		string ResultString = string.Empty;
		// Builds the help text from up to 16 consecutive string ids starting at 8531001, skipping
		// empty ones. The newline condition holds for every i from 0 to 15, so each line added
		// ends with a newline.
		for(int i = 0; i < 16; ++i) {
			if(CommonData.Instance.TranslatedString(8531001 + i) != string.Empty) {
				ResultString += CommonData.Instance.TranslatedString(8531001 + i) + ((i > 0 || i != 15) ? "\n" : string.Empty);
			}
		}
		QAInfoObj.GetComponent<PageQAInfo>().ShowInfo(8531000, ResultString);        
		// Pushed toward the camera so it draws in front of the page contents.
		QAInfoObj.transform.localPosition = Vector3.back * 600f ;
    }

    void OnGetData(WebMsg msg)
    {
		Game.rank_battle_data_realtime m = msg as Game.rank_battle_data_realtime;

		// The queues are rebuilt here, so battle records from an earlier load are dropped.
		CharName1 = new List<string>();
		CharName2 = new List<string>();
		BattleResult = new List<int>();

		selfRewardID = m._battleRewardID;
		group = m._group;
		// Without battle data the round state resets to "no round": 0 wins, 0 losses, Onchallenge
		// -1.
		if(m._battledata.keys.Count > 0)
		{
			winCount = m.WinCount;
			loseCount = m.LoseCount;
			Onchallenge = m.Onchallenge;
            bHaveBattleData = true;
		}
		else
		{
			winCount = 0;
			loseCount = 0;
			Onchallenge = -1;
            bHaveBattleData = false;
		}

		// Season data fills the result queues, points, end time, rank and ticket count; without
		// it, SetContents shows the "no season" layout.
		if(m._seasondata.keys.Count > 0)
		{
			rewardID = m._leaderboardRewardID;
			for(int i = 0; i < m._playerA.Count; ++i)
			{
				CharName1.Add(m._playerA[i]);
				CharName2.Add(m._playerB[i]);
				BattleResult.Add(m._Win[i]);
			}
            WinPoint = m._point;
			EndRealTimeTime = m._endTime;
            // With 0 points the rank is forced to 10; otherwise the server's class is used.
            SelfRank = WinPoint == 0 ? 10 : m._selfclass;

			// The server's ticket value is stored as the used count. Remaining tickets are always
			// computed as VipTable[vip].BPVPTicket minus this value, for example 5 - 2 = 3.
			GameApp.Instance.SelfData.dailyPvpCount[(int)Pvp.PvpRule.RealTime] = m._ticket;
			bHaveSeasonData = true;
		}
		else
		{
			bHaveSeasonData = false;
		}
		SetContents();	        
    }

	void Update()
	{
		// Alternates between 0 and 1 each frame, so the branch below runs every second frame.
		if(EndTimeCountDown < 1.0f)
		{
			EndTimeCountDown = EndTimeCountDown + 1.0f;
		}
		else
		{
			EndTimeCountDown = 0f;
			// Runs only while season data is shown and the season has not yet been seen to end.
			if(bHaveSeasonData && contentsScr != null && !IsTimeEnd)
			{
				// TotalDays is fractional, so any positive remaining time passes this test. For 1
				// day, 2 h, 5 min and 9 s the label reads "1", the day suffix, then "2:5:9", with
				// no zero padding.
				if((EndRealTimeTime - ServerTime.Now).TotalDays > 0)
				{
					contentsScr.TimeLabel.text = string.Empty;
					if(EndRealTimeTime.Subtract(ServerTime.Now).Days > 0)
						contentsScr.TimeLabel.text += EndRealTimeTime.Subtract(ServerTime.Now).Days + CommonData.Instance.TranslatedString(5120211);
					contentsScr.TimeLabel.text += EndRealTimeTime.Subtract(ServerTime.Now).Hours + ":" + EndRealTimeTime.Subtract(ServerTime.Now).Minutes + ":" + EndRealTimeTime.Subtract(ServerTime.Now).Seconds;
				}
				else
				{
					// IsTimeEnd stops this dialog from reopening. Its only button closes the round
					// through OnGiveUpBtnClick.
					IsTimeEnd = true;
					UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111),
						MainUIGeneral.FormatString(5120115),
						MainUIGeneral.FormatString(5000014), OnGiveUpBtnClick);         
				}
			}
		}
	}
		
    void SetContents()
    {
        SetTopFrameIcon(true);
		// The prefab is instantiated and its static labels and help button wired only on the first
		// build. After a season-end reload (IsGetSelfReward) the existing contentsScr is reused.
		if(!IsGetSelfReward)
		{
			// The new prefab instance is nested under the previous contents object, and the field
			// now points to that instance.
			contents = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/RealTimePageContents") as GameObject);
			contentsScr = contents.GetComponent<RealTimePageContents>();

			contentsScr.WinCount.text = MainUIGeneral.FormatString(8503001);
			contentsScr.WinWordSprie.atlas = CommonData.Instance.AtlasLanguage("Name");
			contentsScr.GiveUpLabel.text = MainUIGeneral.FormatString(5063516);
	        EventDelegate.Add(contentsScr.QAInfo.onClick, OnQAInfoBtn);
		}
	
		contentsScr.BattleTime.text = string.Empty;
		ResultInfo = new List<string>();

		// Handlers are added only on the first build so a reload does not attach them twice; with
		// no reward id the button is disabled instead.
		if(!IsGetSelfReward && selfRewardID != 0)
        	EventDelegate.Add(contentsScr.RewardInfoBtn.onClick, ShowRewardInfo);
        if(selfRewardID == 0)
            contentsScr.RewardInfoBtn.isEnabled = false;
		if(bHaveBattleData && !IsGetSelfReward)
		{
			EventDelegate.Add(contentsScr.GetRewardBtn.onClick, OnGetSelfRewardClick);
			EventDelegate.Add(contentsScr.GiveUpBtn.onClick, CheckGiveUpBtnClick);
		}
		// With no battles played there is nothing to give up, so the button is hidden here and
		// disabled below.
		if(winCount == 0 && loseCount == 0)
            contentsScr.GiveUpBtn.gameObject.SetActive(false);
        contentsScr.WinNum[0].spriteName = "kf_n1_t022_" + winCount;
        // Box texture index is 7 - winCount, except that 0 wins uses 6: 0 or 1 win shows pvp_box06
        // and 6 wins shows pvp_box01.
        contentsScr.RewardBox.mainTexture = Resources.Load("Texture/UI/pvp_box0" + (winCount == 0 ? "6" : (7 - winCount).ToString())) as Texture2D;
		// Clamping to 3 keeps the loop below within the three LoseCount markers; the finished
		// check still sees 3.
		loseCount = loseCount > MaxLoseValue ? MaxLoseValue : loseCount;

		if (winCount == 0 && loseCount == 0)
			contentsScr.GiveUpBtn.isEnabled = false;

		// All three markers get the same text and start hidden, and then one marker is shown per
		// loss.
		contentsScr.LoseCount[0].SetActive(false);
		contentsScr.LoseCount[1].SetActive(false);
		contentsScr.LoseCount[2].SetActive(false);
		contentsScr.LoseCount[0].GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(8503002);
		contentsScr.LoseCount[1].GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(8503002);
		contentsScr.LoseCount[2].GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(8503002);
		for(int i = 0; i < loseCount; ++i)
		{
			contentsScr.LoseCount[i].SetActive(true);
		}

		// A finished round goes straight to the reward layout, which hides the start and give-up
		// buttons.
		if(IsRoundFinish)
		{
			showGetRewardType();
		}

		if(bHaveSeasonData)
		{
			if(!IsGetSelfReward)
			{
				EventDelegate.Add(contentsScr.StartBtn.onClick, GetEnemyData);
				EventDelegate.Add(contentsScr.SeasonRewardInfoBtn.onClick, ShowSeasonRewardInfo);
			}
			// Single-digit ranks are zero-padded: rank 3 loads pvp_rank03 and rank 10 loads
			// pvp_rank10.
			contentsScr.SelfRankText.mainTexture = Resources.Load("Texture/UI/pvp_rank" + (SelfRank < 10 ? "0" : string.Empty) + SelfRank) as Texture2D;
			contentsScr.WinPoint.text = CommonData.Instance.TranslatedString(5120113) + WinPoint;
			contentsScr.EndTimeTitle.text = CommonData.Instance.TranslatedString(5120114);
			// Rank label ids are consecutive, so rank 3 uses 5120203.
			contentsScr.SelfRankLabel.text = CommonData.Instance.TranslatedString(5120200 + SelfRank);
			if((EndRealTimeTime - ServerTime.Now).TotalDays > 0)
			{
				contentsScr.TimeLabel.text = string.Empty;
				if(EndRealTimeTime.Subtract(ServerTime.Now).Days > 0)
					contentsScr.TimeLabel.text += EndRealTimeTime.Subtract(ServerTime.Now).Days + CommonData.Instance.TranslatedString(5120211);
                contentsScr.TimeLabel.text += EndRealTimeTime.Subtract(ServerTime.Now).Hours + ":" + EndRealTimeTime.Subtract(ServerTime.Now).Minutes + ":" + EndRealTimeTime.Subtract(ServerTime.Now).Seconds;
			}else //remain_days <= 0
			{
				 contentsScr.TimeLabel.text = "00:00:00";
			}

			contentsScr.ResultLabel.text = string.Empty;
			// Starts the result feed with no delay; the coroutine reschedules itself until
			// FakeHiding stops all coroutines.
			StartCoroutine(ShowBattelResult(0.0f));

			// Inside a round the label offers to continue; otherwise it shows the remaining free
			// tickets, and the start label depends on whether any ticket is left.
			if (IsInRound)
			{
				contentsScr.BattleTime.text = MainUIGeneral.FormatString(5120110);
				contentsScr.StartBattleLabel.text = MainUIGeneral.FormatString(5120101);
			}
			else
			{
				contentsScr.BattleTime.text = CommonData.Instance.TranslatedString(5120107).Replace("<$t>", (CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].BPVPTicket - GameApp.Instance.SelfData.dailyPvpCount[(int)Pvp.PvpRule.RealTime]).ToString());
				contentsScr.StartBattleLabel.text = (CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].BPVPTicket - GameApp.Instance.SelfData.dailyPvpCount[(int)Pvp.PvpRule.RealTime]) > 0 ? MainUIGeneral.FormatString(5120005) : MainUIGeneral.FormatString(5120106);
			}
		}
		else
		{
			contentsScr.ResultLabel.text = string.Empty;
			contentsScr.StartBtn.gameObject.SetActive(false);
			contentsScr.SeasonRewardInfoBtn.isEnabled = false;
			contentsScr.SelfRankText.mainTexture =Resources.Load("Texture/UI/pvp_rank10") as Texture2D;
			contentsScr.WinPoint.text = CommonData.Instance.TranslatedString(5120113) + "0";
			contentsScr.EndTimeTitle.text = CommonData.Instance.TranslatedString(5120115);
			contentsScr.TimeLabel.text = string.Empty;
			contentsScr.SelfRankLabel.text = string.Empty;
		}

		contentsScr.ShopLabel.text = CommonData.Instance.TranslatedString(5000246);
		contentsScr.GetRewardLabel.text = CommonData.Instance.TranslatedString(5067091);
		contentsScr.ShowRankBtnLabel.text = CommonData.Instance.TranslatedString(5120002);
		EventDelegate.Add(contentsScr.ShowRankBtn.onClick, ShowRealTimeRankPage);
		EventDelegate.Add(contentsScr.Shop.onClick, ShowShopPage);

        // The WifiPVP setting defaults to true when it is not stored; when it is off, the button
        // and its label are hidden.
        if (GameApp.Instance.SelfData.DBGameSettings.Get<bool>("WifiPVP", true))
        {
			if(!IsGetSelfReward)
            	EventDelegate.Add(contentsScr.WIFIBtn.onClick, ShowWifiGame);
            contentsScr.WIFILabel.text = CommonData.Instance.TranslatedString(5120119);
        }
        else
        {
            contentsScr.WIFIBtn.gameObject.SetActive(false);
            contentsScr.WIFILabel.gameObject.SetActive(false);
        }
    }

    void GetEnemyData()
    {
        // A battle can start when a free ticket is left or Onchallenge is 1; otherwise the player
        // is offered a ticket purchase.
        if(((CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].BPVPTicket - GameApp.Instance.SelfData.dailyPvpCount[(int)Pvp.PvpRule.RealTime]) > 0 || Onchallenge == 1))
			PvpRankBattle.GetRealTimeEnemyCard(ShowRealTimeSelectRolePage);
        else
        {
			// The price is taken from the entry after the current purchase count: with 0 purchases
			// so far, m_data[1] is used. The remaining count is shown as remaining/limit, for
			// example 2/3.
			int CurrentPvpBuyTicketValue = CommonData.Instance.MoreNumTable.Data[(int)MoreNumConstant.PVP_RANK_BATTLE_BUY_TICKET].m_data[Game.GameApp.Instance.SelfData.buyPvpchallenge[(int)Pvp.PvpRule.RealTime] + 1];
			int SurPlusBuyCount = CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].BPVPTicketBuy - Game.GameApp.Instance.SelfData.buyPvpchallenge[(int)Pvp.PvpRule.RealTime];
            UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111),
                string.Format(MainUIGeneral.FormatString(5120108), CurrentPvpBuyTicketValue.ToString(), SurPlusBuyCount.ToString() + "/" + CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].BPVPTicketBuy.ToString()),
                MainUIGeneral.FormatString(5000014), ShowBuyTicket,
                MainUIGeneral.FormatString(5000023), null);
        }
    }

    void ShowBuyTicket()
    {
        // Both values are recomputed because the purchase count may have changed since the prompt
        // was built.
        int SurPlusBuyCount = CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].BPVPTicketBuy - Game.GameApp.Instance.SelfData.buyPvpchallenge[(int)Pvp.PvpRule.RealTime];
       	int CurrentPvpBuyTicketValue = CommonData.Instance.MoreNumTable.Data[(int)MoreNumConstant.PVP_RANK_BATTLE_BUY_TICKET].m_data[Game.GameApp.Instance.SelfData.buyPvpchallenge[(int)Pvp.PvpRule.RealTime] + 1];

        // A purchase needs both remaining buys and enough gold coins. The no-buys message takes
        // priority, and a shortage of gold instead offers to open the coin store.
        if (SurPlusBuyCount > 0 && Game.GameApp.Instance.SelfData.GoldCoin >= CurrentPvpBuyTicketValue)
        {
            Game.GameApp.Instance.MsgHandler.Listener.Onrank_battle_buytick_realtime = onBuyTicket;
            Game.GameApp.Instance.MsgHandler.rank_battle_buytick_realtime(CurrentPvpBuyTicketValue);
        }
        else if(SurPlusBuyCount <= 0)
        {
            UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111),
                MainUIGeneral.FormatString(5120008),
                MainUIGeneral.FormatString(5000014), null);
			
        }else
        {
            UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111),
                MainUIGeneral.FormatString(5000726),
                MainUIGeneral.FormatString(5000014), BuyGold,
                MainUIGeneral.FormatString(5000023), null);
        }
    }
    void BuyGold()
    {
		// Returns to the root page before opening the coin store.
		manager.PopPagesTo(0);
		Main.Instance.PageManager.PushPage("StoreCoinSelectPage");
    }

    void onBuyTicket(WebMsg msg)
    {
        // A bought ticket is applied by lowering the used count, so the remaining-ticket formula
        // grows by one; the purchase count is raised for the next price lookup.
        Game.GameApp.Instance.SelfData.dailyPvpCount[(int)Pvp.PvpRule.RealTime]--;
        Game.GameApp.Instance.SelfData.buyPvpchallenge[(int)Pvp.PvpRule.RealTime]++;

        // Resets the round area to a fresh-round layout: 0 wins, give-up shown but disabled, start
        // enabled, reward button hidden.
        contentsScr.WinNum[0].spriteName = "kf_n1_t022_0";
        contentsScr.GiveUpBtn.gameObject.SetActive(true);
        contentsScr.GiveUpBtn.isEnabled = false;
        contentsScr.StartBtn.isEnabled = true;
        contentsScr.StartBtn.gameObject.SetActive(true);
        contentsScr.BattleTime.gameObject.SetActive(true);
        contentsScr.GetRewardBtn.gameObject.SetActive(false);
        contentsScr.BattleTime.text = CommonData.Instance.TranslatedString(5120107).Replace("<$t>", (CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].BPVPTicket - GameApp.Instance.SelfData.dailyPvpCount[(int)Pvp.PvpRule.RealTime]).ToString());
		contentsScr.StartBattleLabel.text = MainUIGeneral.FormatString(5120005);
		SetTopFrameIcon(true);
    }

	void ShowRealTimeSelectRolePage(int enemySelfRank)
	{
		// The lobby is torn down before the scene change.
		FakeHiding();

		// A ticket is only consumed locally when starting a new round; continuing a round
		// (Onchallenge not -1) does not use one.
		if(Onchallenge == -1)
		{
			GameApp.Instance.SelfData.dailyPvpCount[(int)Pvp.PvpRule.RealTime]++;
		}

        // The ranks and group travel to RealTimeScene through the shared int table, keyed by these
        // names.
        CrossSceneDataModel.Instance.intTable["RealTimeSelfRank"] = SelfRank;
		CrossSceneDataModel.Instance.intTable["RealTimeEnemySelfRank"] = enemySelfRank;
		CrossSceneDataModel.Instance.intTable["RealTimeGroup"] = group;

		Application.LoadLevel("RealTimeScene");
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.RealTimePage, UIButtonRecordTable.buttonName.enterRealTimeSelectRolePage);
	}



	//離開後的要恢復initail狀態
	public void FakeHiding()
	{
        SetTopFrameIcon(false);
		// Resetting these flags lets the next Show run the countdown and the first-build setup in
		// SetContents again.
		EndTimeCountDown = 0;
		IsTimeEnd = false;
		IsGetSelfReward = false;
		// Stops the result feed coroutine, which would otherwise keep writing to destroyed
		// contents.
		StopAllCoroutines();

		GameObject.Destroy(contents);
		GameObject.Destroy(anitop);
		GameObject.Destroy(RewardBox);
	}

	void PlayFadeOut()
	{
		// Slides the title buttons out horizontally to half the screen width and moves the top
		// frame up off screen, over 0.2 s.
		TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));
		TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2, 120f, -5f));

		TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0f + (Main.Instance.GetGameeScreenSize().x / 2 - 888) - 17f,
			Main.Instance.GetGameeScreenSize().y / 2 + 115f, Main.Instance.topFrame.topObj.transform.localPosition.z));
		TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0f, Main.Instance.GetGameeScreenSize().y / 2 + 120f, 0f));

		contentsScr.PlayFadeOut();
		// The 0.3 s delay lets the 0.2 s tweens finish before the page changes; the callback is
		// looked up by its method name.
		Invoke("PlayFadeOutTweenFinish", 0.3f);
	}

	void OnBackClicked()
	{
		PlayFadeOut();
		// backTag is set right after the fade starts; it is read 0.3 s later by
		// PlayFadeOutTweenFinish.
		backTag = 0;
	}

	void OnHomeClick()
	{
		PlayFadeOut();
		backTag = 1;
	}

	void PlayFadeOutTweenFinish()
	{
        GameObject.DestroyImmediate(anitop);
		// Both exits pop to the root page and then push FightingPage (backTag 0) or MainPage
		// (backTag 1).
		manager.PopPagesTo(0);
		if(backTag == 0)
			manager.PushPage("FightingPage");
		else
			manager.PushPage("MainPage");
	}

	IEnumerator ShowBattelResult(float waitingTime)
	{
		// The first call waits 0 s; later calls wait 10 to 14 s, because Random.Range with int
		// arguments excludes its maximum.
		yield return new WaitForSeconds(waitingTime);

		contentsScr.ResultLabel.text = string.Empty;
		// With the queue empty, this tick only asks for more records (OnGetRecord appends them);
		// the next tick starts using them.
		if(CharName1.Count <= 0)
		{
			Game.GameApp.Instance.MsgHandler.Listener.Onrank_battle_record_realtime = OnGetRecord;
            Game.GameApp.Instance.MsgHandler.rank_battle_record_realtime();
		}
		else
		{
			// Only battles whose result is 1 produce a line; each tick removes exactly one queued
			// battle either way.
			if(BattleResult[0] == 1)
			{
				ResultInfo.Add(CommonData.Instance.TranslatedString(5120009).Replace("<$t>", CharName1[0]).Replace("<St>",CharName2[0]));
			}
			CharName1.RemoveAt(0);
			CharName2.RemoveAt(0);
			BattleResult.RemoveAt(0);
		}

		// At most one line is added per tick, so dropping the oldest line when the count reaches 9
		// keeps the list at 8.
		if(ResultInfo.Count > 8)
		{
			ResultInfo.RemoveAt(0);
		}
		for(int i = 0; i < ResultInfo.Count; ++i)
		{
			contents.GetComponent<RealTimePageContents>().ResultLabel.text += ResultInfo[i] + "\n";
		}

		// Each run schedules the next one, so the feed repeats until coroutines are stopped.
		StartCoroutine(ShowBattelResult(UnityEngine.Random.Range(10, 15)));
	}

    void SetTopFrameIcon(bool IsEnter)
    {
        // The goods countdown in the top frame runs only while this page is not active.
        Main.Instance.topFrame.SetGoodsTimeCountDown(!IsEnter);
        if (IsEnter)
        {
            // On entry the goods bar shows PvP points (pvpPoint index 5) with the PvP icon and
            // hides the buy button; on exit the icon and the buy button come back.
            Main.Instance.topFrame.goodsBuy.SetActive(false);
            Main.Instance.topFrame.goodsBar.GetComponent<TopFrameItem>().Icon.spriteName = "kf_n1_p095";
            Main.Instance.topFrame.goodsBar.GetComponent<TopFrameItem>().Value.text = Game.GameApp.Instance.SelfData.pvpPoint[5].ToString();
        }
        else
        {
            Main.Instance.topFrame.goodsBuy.SetActive(true);
            Main.Instance.topFrame.goodsBar.GetComponent<TopFrameItem>().Icon.spriteName = "kf_n1_p004";
        }

    }
    void OnGetRecord(WebMsg msg)
    {
		Game.rank_battle_record_realtime m = msg as Game.rank_battle_record_realtime;

		// Appends records to the parallel queues that ShowBattelResult drains.
		for(int i = 0; i < m._playerA.Count; ++i)
		{
			CharName1.Add(m._playerA[i]);
			CharName2.Add(m._playerB[i]);
			BattleResult.Add(m._Win[i]);
		}
    }

    void CheckGiveUpBtnClick()
    {
        // Confirmation step; only the OK button proceeds to the server request.
        UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111),
            CommonData.Instance.TranslatedString(5120111),
            MainUIGeneral.FormatString(5000014), OnGiveUpBtnClick,
            MainUIGeneral.FormatString(5000023), null);
    }
	//Call this to give up reward
	void OnGiveUpBtnClick()
	{
		Game.GameApp.Instance.MsgHandler.Listener.Onrank_battle_giveup_realtime = OnGiveUpFinish;
        // Also reached from the season-end dialog in Update.
        Game.GameApp.Instance.MsgHandler.rank_battle_giveup_realtime();
	}
	//after giveup call this
	void OnGiveUpFinish(WebMsg msg)
	{
		Game.rank_battle_giveup_realtime m = msg as Game.rank_battle_giveup_realtime;
		// The layout changes only when the server confirms the give-up.
		if(m._result) 
		{
			showGetRewardType();
		}
	}

	void showGetRewardType()
	{
		contentsScr.GiveUpBtn.gameObject.SetActive(false);
		contentsScr.StartBtn.isEnabled = false;
		contentsScr.StartBtn.gameObject.SetActive(false);
		contentsScr.BattleTime.gameObject.SetActive(false);
		// Onchallenge is set to 0 before the finished check, so any round with at least one battle
		// counts as finished and shows the reward button; a round with no battles does not.
		Onchallenge = 0;
		if(IsRoundFinish)
		{
			contentsScr.GetRewardBtn.gameObject.SetActive(true);
		}
	}

	void OnGetSelfRewardClick()
	{
		Game.GameApp.Instance.MsgHandler.Listener.Onrank_battle_getreward_realtime = OnGetSelfReward;
        Game.GameApp.Instance.MsgHandler.rank_battle_getreward_realtime();
	}
	void OnGetSelfReward(WebMsg msg)
	{
		Game.rank_battle_getreward_realtime m = msg as Game.rank_battle_getreward_realtime;

		DragRewardBox DragRewardBoxScr = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/DragRewardBox") as GameObject).GetComponent<DragRewardBox>();
        // The reward entry is picked by winCount within the row the server returns, so that row
        // needs an entry for each win count from 0 to 6.
        DragRewardBoxScr.SetRewardInfo(CommonData.Instance.BigPvpRewardTable.Data[m._rewardid][winCount].info, panel, 0, OnGetSelfRewardFinish);
		RewardBox = DragRewardBoxScr.gameObject;

        // The points gained are added locally, and the rank comes from the reply, so the labels
        // update without a reload.
        WinPoint += m._Realtimepoint;
        SelfRank = m._selfclass;
		contentsScr.SelfRankText.mainTexture = Resources.Load("Texture/UI/pvp_rank" + (SelfRank < 10 ? "0" : string.Empty) + SelfRank) as Texture2D;
		contentsScr.SelfRankLabel.text = CommonData.Instance.TranslatedString(5120200 + SelfRank);
        contentsScr.WinPoint.text = CommonData.Instance.TranslatedString(5120113) + WinPoint;
		// Marks that no round is in progress, so the next battle start consumes a ticket again.
		Onchallenge = -1;
		SetTopFrameIcon(true);
	}

	void OnGetSelfRewardFinish()
	{
		// While the season still has time left, the round area resets for a new round; after it
		// ends, the page reloads its data.
		if((EndRealTimeTime - ServerTime.Now).TotalDays > 0)
		{
			contentsScr.LoseCount[0].gameObject.SetActive(false);
			contentsScr.LoseCount[1].gameObject.SetActive(false);
			contentsScr.LoseCount[2].gameObject.SetActive(false);
			contentsScr.WinNum[0].spriteName = "kf_n1_t022_0";
			contentsScr.GiveUpBtn.gameObject.SetActive(true);
	        contentsScr.GiveUpBtn.isEnabled = false;
	        contentsScr.StartBtn.isEnabled = true;
	        contentsScr.StartBtn.gameObject.SetActive(true);
	        contentsScr.BattleTime.gameObject.SetActive(true);
	        contentsScr.GetRewardBtn.gameObject.SetActive(false);
	        contentsScr.BattleTime.text = CommonData.Instance.TranslatedString(5120107).Replace("<$t>", (CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].BPVPTicket - GameApp.Instance.SelfData.dailyPvpCount[(int)Pvp.PvpRule.RealTime]).ToString());
			contentsScr.StartBattleLabel.text = (CommonData.Instance.VipTable[Game.GameApp.Instance.SelfData.vipLevel].BPVPTicket - GameApp.Instance.SelfData.dailyPvpCount[(int)Pvp.PvpRule.RealTime]) > 0 ? MainUIGeneral.FormatString(5120005) : MainUIGeneral.FormatString(5120106);
		}
		else
		{
			contentsScr.GetRewardBtn.gameObject.SetActive(false);
			// IsGetSelfReward makes the SetContents call that follows the reload reuse the
			// existing contents and skip re-wiring handlers.
			IsGetSelfReward = true;

			Game.GameApp.Instance.MsgHandler.Listener.Onrank_battle_data_realtime = OnGetData;
			Game.GameApp.Instance.MsgHandler.rank_battle_data_realtime();
		}
	}

    void ShowRewardInfo()
	{		
		RankRewardBox DragRewardBoxScr = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/RankRewardBox") as GameObject).GetComponent<RankRewardBox>();
		DragRewardBoxScr.Title.text = MainUIGeneral.FormatString(5120103);
		// Lists every entry of the round reward row in table order, in item mode 0.
		for(int i = 0; i < CommonData.Instance.BigPvpRewardTable.Data[selfRewardID].Count; ++i)
		{
			RankRewardItem ItemObj  = NGUITools.AddChild(DragRewardBoxScr.ItemGrid, Resources.Load("UILocal/Prefabs/RankRewardItem") as GameObject).GetComponent<RankRewardItem>();
            ItemObj.SetItemInfo(CommonData.Instance.BigPvpRewardTable.Data[selfRewardID][i].info, panel, 0);
		}
		RewardBox = DragRewardBoxScr.gameObject;
	}

    void ShowSeasonRewardInfo()
    {
		RankRewardBox DragRewardBoxScr = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/RankRewardBox") as GameObject).GetComponent<RankRewardBox>();
		DragRewardBoxScr.Title.text = MainUIGeneral.FormatString(5120118);
		// Season rewards are listed from the last table entry to the first, using the season item
		// prefab in mode 1.
		for(int i = CommonData.Instance.BigPvpRewardTable.Data[rewardID].Count - 1; i >= 0; --i)
		{
			RankRewardItem ItemObj  = NGUITools.AddChild(DragRewardBoxScr.ItemGrid, Resources.Load("UILocal/Prefabs/SeasonRewardItem") as GameObject).GetComponent<RankRewardItem>();
			ItemObj.SetItemInfo(CommonData.Instance.BigPvpRewardTable.Data[rewardID][i].info, panel, 1);
		}
        // The taller cells need a Reposition so the grid lays out with the new spacing.
        DragRewardBoxScr.ItemGrid.GetComponent<UIGrid>().cellHeight = 150;
        DragRewardBoxScr.ItemGrid.GetComponent<UIGrid>().Reposition();
		RewardBox = DragRewardBoxScr.gameObject;
    }

	void ShowRealTimeRankPage()
	{		
		// The title is destroyed immediately, unlike the delayed Destroy in FakeHiding, before the
		// stack is popped to the root.
		GameObject.DestroyImmediate(anitop);
		manager.PopPagesTo(0);
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.RealTimePage, UIButtonRecordTable.buttonName.enterRankingBoardHomePage);
		// The ranking page reads PageType to know it was opened from the real-time lobby.
		RankingBoardHomePage.PageType = RankingBoardHomePage.FromType.RealTime;
		manager.PushPage("RankingBoardHomePage");
	}

    void ShowWifiGame()
    {
        // On confirm, JoinGame is called with a callback that calls CreateGame, and the loading
        // box is shown; the button record is sent as soon as the dialog opens, whichever button is
        // then chosen.
        UIMessageBox.Show(PagePanel,
                        CommonData.Instance.TranslatedString(5120311),
                        CommonData.Instance.TranslatedString(5120312),
                        CommonData.Instance.TranslatedString(5120313),
                        () =>
                        {
                            CDaemon<RealTimePvp>.Instance.JoinGame(true, false, null, () =>
                            {
                                CDaemon<RealTimePvp>.Instance.CreateGame(true, false, null);
                            });

                            Main.Instance.ShowUILoadingBox("EnterWifiGame");
                        },
                        CommonData.Instance.TranslatedString(5120314),
                        null);
        UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.RealTimePage, UIButtonRecordTable.buttonName.enterWifiGame);
    }

    void ShowShopPage()
	{		
		// Tears the lobby down and pushes the shop on top without popping the stack.
		FakeHiding();
		manager.PushPage("RealTimeShopPage");
        Debug.Log("ShowShopPage");
	}
}
