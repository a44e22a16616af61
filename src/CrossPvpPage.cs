/*
 * Shows the cross-server PvP hub page and drives its season, team, daily-count and battle flow.
 * Show resets global PvP flags, builds the panel and title bar, fills two three-slot teams with
 * nulls and asks the server for season, player and rank data. OnGetData stores that data and calls
 * SetContents, which loads the content prefab, starts the season countdown and binds eleven
 * buttons to handlers. Daily counters are read from PlayerData.dailyMiscCount slots 11, 12 and 13.
 * Battle goes through a challenge request whose reply loads RealTimeScene, while the two hide
 * paths destroy objects and null contents so the next Show rebuilds them.
 */
using Game;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrossPvpPage : UIPageManager.UIPage {

	private GameObject panel;
	private GameObject contents;
	private GameObject anitop;
	private UIPageManager manager;

	private CrossPvpPageContent contentScript;

	private bool isFirstGetData = true;
	/// <summary>
	/// Copied from PlayerData.dailyMiscCount[12] by SetDailyCount and used in the buy prompt as 3
	/// minus this value.
	/// </summary>
	public int dailyBuyCount = 0;
	/// <summary>
	/// Copied from PlayerData.dailyMiscCount[11]; OnChallenge increments that slot before each
	/// battle.
	/// </summary>
	public int dailyCount = 0;
	/// <summary>
	/// Free challenges per day; OnBattle offers a paid challenge while dailyCount is below
	/// dailyMaxCount + 3, so with 2 that covers counts 2, 3 and 4.
	/// </summary>
	public int dailyMaxCount = 2;
	/// <summary>
	/// Team power last reported by the server; a challenge sends the content's totalPower only when
	/// it differs from this, otherwise -1.
	/// </summary>
	private int powerFromServer = 0;
	private int winCount;
	private int loseCount;
	/// <summary>
	/// Percentage from 0 to 100, shown with one decimal by GetLabelArray.
	/// </summary>
	private float winRate;
	private int currentScore;
	private int currentRank;

	private DateTimeOffset seasonStartTime;
	private DateTimeOffset seasonEndTime;
	/// <summary>
	/// Set by a missing season_id, a failed challenge or reward reply, or the countdown expiring;
	/// OnBattle and OnCardGroup refuse to continue while it is true.
	/// </summary>
	private bool seasonEnd = false;
	/// <summary>
	/// Key into BigPvpRewardTable.Data used by OnRewardInfo.
	/// </summary>
	private int leaderboardRewardID;

	/// <summary>
	/// Each team holds three slots, created by SetDefaultTeam, where null means empty; OnGetData
	/// and SetTeamMember write slots by index.
	/// </summary>
	private List<Card> forwardTeam = new List<Card>();
	private List<Card> rearguardTeam = new List<Card>();

	/// <summary>
	/// One 0/1 flag per bit of dailyMiscCount[13], most significant bit first; filled by
	/// SetDailyCount.
	/// </summary>
	private int[] dailyActiveReward = new int[5];

    public override string Name
    {
        get
        {
            return "CrossPvpPage";
        }
    }

    public override void Show(UIPageManager.UIPage p)
    {
        // The global flags are reset on every Show, before the early return, so they are cleared
        // even when the page is already built.
        Pvp.type = Pvp.PvpType.None;
        Pvp.IsUsingWifi = false;
        TELRIRELMainController.pvp = false;
        Pvp.active = false;
        GameApp.Instance.SelfData.IsClickBtn = false;
        // Both hide paths null contents through CleanPart, so this return only skips a rebuild
        // when Show runs again without a hide in between.
        if (contents != null)
        {
            return;
        }
        // PushPageFakeHiding keeps the panel, so a page returning from a pushed page reuses it and
        // only rebuilds contents.
        if (panel == null)
        {
            panel = NGUITools.AddChild(p.PagePanel.gameObject);
            panel.name = Name + "Panel";
            panel.AddComponent<UIPanel>().depth = 0;
        }

        if (contents == null)
        {
            contents = NGUITools.AddChild(panel);
            contents.name = Name + "Contents";
            contents.transform.localPosition = new Vector3();
        }

        SetupAniTop();

		// The teams must hold three null slots before OnGetData writes cards into them by index.
		SetDefaultTeam();

		// The listener is set before the request so the reply reaches OnGetData.
		GameApp.Instance.MsgHandler.Listener.OnCrossPvpGetData = new MsgListener.Callback(OnGetData);
		GameApp.Instance.MsgHandler.cross_pvp_get_data();
    }

    public override void Hide()
    {
        FakeHiding();
    }

    public override UIPanel PagePanel
    {
        get { return panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    public override void PushPageHide()
    {
        // The tween takes 0.2 s and the teardown is invoked after the same delay; Invoke finds the
        // method by its name string, so renaming it breaks this.
        FadeOutTween();
        Invoke("PushPageFakeHiding", 0.2f);
    }

	/// <summary>
	/// Entering swaps the top-frame goods bar to this mode's currency, pvpPoint[5], and hides the
	/// buy button and countdown; leaving restores them but leaves the value text as it is.
	/// </summary>
	private void SetTopFrameIcon(bool IsEnter)
	{
		Main.Instance.topFrame.SetGoodsTimeCountDown(!IsEnter);
		if(IsEnter)
		{
			Main.Instance.topFrame.goodsBuy.SetActive(false);
			Main.Instance.topFrame.goodsBar.GetComponent<TopFrameItem>().Icon.spriteName = "kf_n1_p095";
			Main.Instance.topFrame.goodsBar.GetComponent<TopFrameItem>().Value.text = GameApp.Instance.SelfData.pvpPoint[5].ToString();
		}
		else
		{
			Main.Instance.topFrame.goodsBuy.SetActive(true);
			Main.Instance.topFrame.goodsBar.GetComponent<TopFrameItem>().Icon.spriteName = "kf_n1_p004";
		}
	}

    private void SetupAniTop()
    {
		Main	.Instance.topFrame.PushTopObj();
		SetTopFrameIcon(true);
        // Removes a previous title bar so a repeated setup does not stack two of them.
        if (anitop!=null)
        {
            UnityEngine.Object.DestroyImmediate(anitop);
        }
        UIGeneralTopTitle anitopScript = UIGeneralTopTitle.ShowTop(panel,
                                              CommonData.Instance.TranslatedString(5120047),
                                              OnBackClicked,
                                              OnHomeClick,
                                              null,
                                              null,
                                              null,
                                              0,
                                              0,
											  true
											  );
        anitop = anitopScript.gameObject;
    }

    private void OnBackClicked()
    {
        PlayFadeOut();
    }

    private void OnHomeClick()
    {
        PlayFadeOut();
    }

    private void PlayFadeOut()
    {
        FadeOutTween();
        // Waits 0.3 s, longer than the 0.2 s tweens, so they finish before the page stack is
        // popped.
        Invoke("PlayFadeOutTweenFinish", 0.3f);
    }

    private void FadeOutTween()
    {
        // Slides the title's left and right buttons off-screen by half the screen width, and moves
        // the top frame and its backing above the visible area.
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().LeftBtn.gameObject, 0.2f, new Vector3(-Main.Instance.GetGameeScreenSize().x / 2f, 120, -5));
        TweenPosition.Begin(anitop.GetComponent<UIGeneralTopTitle>().RightBtn.gameObject, 0.2f, new Vector3(Main.Instance.GetGameeScreenSize().x / 2f, 120, -5));
        TweenPosition.Begin(Main.Instance.topFrame.topObj, 0.2f, new Vector3(0 + (Main.Instance.GetGameeScreenSize().x / 2f - 888) - 17, Main.Instance.GetGameeScreenSize().y / 2f+115, Main.Instance.topFrame.topObj.transform.localPosition.z));
        TweenPosition.Begin(Main.Instance.topFrame.topBack, 0.2f, new Vector3(0, Main.Instance.GetGameeScreenSize().y / 2f + 120, 0));
        if (contentScript)
        {
            contentScript.PlayFadeOut();
        }
    }

    /// <summary>
    /// Back and home both end here: the title is destroyed, every page is popped down to index 0
    /// and MainPage is pushed.
    /// </summary>
    private void PlayFadeOutTweenFinish()
    {
        UnityEngine.Object.DestroyImmediate(anitop);
        manager.PopPagesTo(0);
        manager.PushPage("MainPage");
    }

	private void SetDefaultTeam()
	{
		forwardTeam.Clear();
		forwardTeam.Add(null);
		forwardTeam.Add(null);
		forwardTeam.Add(null);
		rearguardTeam.Clear();
		rearguardTeam.Add(null);
		rearguardTeam.Add(null);
		rearguardTeam.Add(null);
	}


	/// <summary>
	/// Success fills season, player and rank fields; failure shows an error box. In both cases
	/// SetContents then builds the content.
	/// </summary>
	private void OnGetData(WebMsg msg)
	{
		cross_pvp_get_data recvMsg = msg as cross_pvp_get_data;
		if (recvMsg._result)
		{
			// A reply without season_id means no season is running; the season fields and the
			// countdown are then skipped.
			if (!recvMsg._season_data.HasField("season_id"))
			{
				seasonEnd = true;
				ShowSeasonEnd();
			}
			else
			{
				seasonEnd = false;
				int seasonID = Convert.ToInt32(recvMsg._season_data.GetField("season_id").l);
				if (recvMsg._season_data.HasField("start_time"))
				{
					// end_time is read only when start_time exists. On a parse failure TryParse
					// writes DateTimeOffset.MinValue, so the countdown finds the time already past
					// and shows the season end at once.
					DateTimeOffset.TryParse(recvMsg._season_data.GetField("start_time").str, out seasonStartTime);
					DateTimeOffset.TryParse(recvMsg._season_data.GetField("end_time").str, out seasonEndTime);
				}
				this.leaderboardRewardID = Convert.ToInt32(recvMsg._season_data.GetField("leaderboard_reward_id").l);
			}

			// Player fields change only when the reply carries a season_id for the player;
			// otherwise the earlier values stay.
			if (recvMsg._player_data.HasField("season_id"))
			{
				currentScore = Convert.ToInt32(recvMsg._player_data.GetField("score").l);
				winCount = Convert.ToInt32(recvMsg._player_data.GetField("win_count").l);
				loseCount = Convert.ToInt32(recvMsg._player_data.GetField("lose_count").l);
				int totalMatches = winCount + loseCount;
				// For example 3 wins and 1 loss give 3 / 4 * 100 = 75; with no matches the rate is
				// 0 instead of 0/0, which would be NaN.
				winRate = totalMatches == 0 ? 0 : (float)winCount / totalMatches * 100;
				powerFromServer = Convert.ToInt32(recvMsg._player_data.GetField("group_power").l);
				// The group is a JSON list of card IDs; entry i is looked up with FindCard and
				// written into slot i.
				IList forward = CJsonValue.Parse(recvMsg._player_data.GetField("forward_group").str).GetList();
				for (int i = 0; i < forward.Count; ++i)
				{
					forwardTeam[i] = PlayerData.Instance.FindCard(forward[i].ToString());
				}

				IList rearguard = CJsonValue.Parse(recvMsg._player_data.GetField("reaguard_group").str).GetList();
				// Each entry is written over a slot of rearguardTeam; slots without an entry stay empty.
				for (int i = 0; i < rearguard.Count; ++i)
				{
					rearguardTeam[i] = PlayerData.Instance.FindCard(rearguard[i].ToString());
					
				}
			}

			// Without a rank field currentRank keeps its earlier value, which starts at 0.
			if (recvMsg._rank_data.HasField("rank")){
				currentRank = Convert.ToInt32(recvMsg._rank_data.GetField("rank").l);
			}
		}
		else
		{
			// The box's action runs OnBackClicked, which leaves for MainPage.
			UIMessageBox.Show(this.PagePanel, MainUIGeneral.FormatString(5002111), MainUIGeneral.FormatString(5000075), MainUIGeneral.FormatString(5000014), new Action(OnBackClicked));
		}
		SetContents();
	}

	private void OnChallenge(WebMsg msg)
	{
		cross_pvp_challenge recvMsg = msg as cross_pvp_challenge;
		if (recvMsg._result)
		{
			// With a target, the enemy data is stored, the local daily challenge count is raised
			// and the scene changes; with none, only a notice is shown.
			if (!recvMsg.search_no_target)
			{
				PvpRankBattle.SetCrossServerPvpEnemy(recvMsg._target_data, recvMsg._target_battle_group, recvMsg._target_cards);
				PlayerData.Instance.dailyMiscCount[11]++;
				GoToCrossPvpSearchEnemyScene();
			}
			else
			{
				UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111), MainUIGeneral.FormatString(5120012),MainUIGeneral.FormatString(5000014),null);
			}
		}
		else
		{
			// Any failed challenge reply is handled as the season having ended.
			seasonEnd = true;
			ShowSeasonEnd();
		}
	}

	/// <summary>
	/// Applies a daily activity reward to the local player data and lists it in a gift box. This
	/// handler is registered by OnDailyReward.
	/// </summary>
	private void OnGetDailyActiveReward(WebMsg msg)
	{
		cross_pvp_get_daily_active_reward recvMsg = msg as cross_pvp_get_daily_active_reward;
		if (recvMsg._result)
		{
			Dictionary<Quest.Reward, List<int>> rewarddict = new Dictionary<Quest.Reward, List<int>>();
			List<Card> rewardCards = new List<Card>();

			if (recvMsg._reward_data.HasField("coin"))
			{
				JSONObject coins = recvMsg._reward_data.GetField("coin");
				// The coin list is read by position: 0 silver, 1 gold, 2 to 5 added into pvpPoint
				// slots 1, 2, 3 and 5.
				PlayerData.Instance.SilverCoin += coins.list[0].l;
				if (coins.list[0].l > 0)
				{
					List<int> itemreward = new List<int>();
					itemreward.Add((int)coins.list[0].l);
					rewarddict.Add(Quest.Reward.Silver, itemreward);
				}

				PlayerData.Instance.GoldCoin += coins.list[1].l;
				if (coins.list[1].l > 0)
				{
					List<int> itemreward = new List<int>();
					itemreward.Add((int)coins.list[1].l);
					rewarddict.Add(Quest.Reward.Gold, itemreward);
				}

				PlayerData.Instance.pvpPoint[1] += (int)coins.list[2].l;
				PlayerData.Instance.pvpPoint[2] += (int)coins.list[3].l;
				PlayerData.Instance.pvpPoint[3] += (int)coins.list[4].l;
				PlayerData.Instance.pvpPoint[5] += (int)coins.list[5].l;
				// One Pvp entry carries all four amounts and appears when any of them is positive;
				// silver and gold appear only when positive.
				if (coins.list[2].l > 0 || coins.list[3].l > 0 || coins.list[4].l > 0 || coins.list[5].l > 0 )
				{
					List<int> itemreward = new List<int>();
					itemreward.Add((int)coins.list[2].l);
					itemreward.Add((int)coins.list[3].l);
					itemreward.Add((int)coins.list[4].l);
					itemreward.Add((int)coins.list[5].l);
					rewarddict.Add(Quest.Reward.Pvp, itemreward);
				}
			}

			if (recvMsg._reward_data.HasField("cards"))
			{
				JSONObject cards = recvMsg._reward_data.GetField("cards");
				for (int i = 0; i < cards.list.Count; i++)
				{
					rewardCards.Add(MsgHelper.SerializeCardCompact(cards.list[i]));
				}
			}

			// The server's bit mask of claimed rewards replaces the local one, which SetDailyCount
			// then decodes.
			PlayerData.Instance.dailyMiscCount[13] = recvMsg._active_reward;

			UIMessageBox uimessagebox = UIMessageBox.ShowGiftBagList(
				new UIMessageBoxInfo{ title = CommonData.Instance.TranslatedString(5000709),okString = CommonData.Instance.TranslatedString(506003)},
				PagePanel,
				rewarddict,
				rewardCards,
				new Action[]{
				()=>{
					// Runs when the gift box is closed, refreshing the top frame, the counters and
					// the content from the updated data.
					Main.Instance.topFrame.Refresh();
					SetTopFrameIcon(true);
					SetDailyCount();
					contentScript.RefreshContent(this);
				}
			}
			);
		}
		else
		{
			seasonEnd = true;
			ShowSeasonEnd();
		}
	}



	private void SetContents()
	{
		// A new content prefab is added on each call; contentScript then points at the newest one.
		UnityEngine.GameObject item = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/CrossPvpPageContent") as GameObject);
		contentScript = item.GetComponent<CrossPvpPageContent>();
		// Counts are refreshed before Initialize(this) so they are current when it runs.
		SetDailyCount();
		contentScript.Initialize(this);

		// The countdown runs only while a season is active.
		if (!seasonEnd)
		{
			StopCoroutine(CountDownSeasonTime());
			StartCoroutine(CountDownSeasonTime());
		}
		SetOnClickButton();
	}

	/// <summary>
	/// Decodes the claimed-reward mask into dailyActiveReward. For example 5 becomes "101", is
	/// padded to "00101" and gives flags 0,0,1,0,1.
	/// </summary>
	private void SetDailyCount()
	{
		string binaryStr = Convert.ToString(PlayerData.Instance.dailyMiscCount[13], 2);
		if (binaryStr.Length < 5)
		{
			int shortLength = binaryStr.Length;
			for (int i = 0; i < 5 - shortLength; ++i)
			{
				binaryStr = String.Format("0{0}",binaryStr);
			}
		}
		for (int i = 0; i < 5; i++)
		{
			dailyActiveReward[i] = int.Parse(binaryStr[i].ToString());
		}
		dailyCount = PlayerData.Instance.dailyMiscCount[11];
		dailyBuyCount = PlayerData.Instance.dailyMiscCount[12];
	}

	private IEnumerator CountDownSeasonTime()
	{
		while (true)
		{
			// Remaining time is measured against the local clock every second; DateTimeOffset
			// compares instants, so differing offsets do not matter.
			TimeSpan ts = seasonEndTime.Subtract(DateTimeOffset.Now);
			if (ts.TotalSeconds >= 0)
			{
				contentScript.SetCountDownLabel(ts);
				yield return new WaitForSeconds(1);
			}
			else
			{
				break;
			}
		}
		// Reached once the end time has passed: the season is marked ended and the end notice is
		// shown.
		seasonEnd = true;
		ShowSeasonEnd();
		yield return null;
	}

	private void SetOnClickButton()
	{
		if (contentScript == null)
		{
			return;
		}

		// The handlers are bound by position, so the content's GetUIButtons must return at least
		// 11 buttons in this order.
		UIButton[] buttons = contentScript.GetUIButtons();

		//clear on click
		for (int i = 0; i < buttons.Length; i++)
		{
			// Existing handlers are removed first so each button ends up with only the handler
			// added below.
			buttons[i].onClick.Clear();
		}

		//set listener
		EventDelegate.Add(buttons[0].onClick, OnRank);
		EventDelegate.Add(buttons[1].onClick, OnRewardInfo);
		EventDelegate.Add(buttons[2].onClick, OnCardGroup);
		EventDelegate.Add(buttons[3].onClick, OnExchange);
		EventDelegate.Add(buttons[4].onClick, OnExchangeInfo);
		EventDelegate.Add(buttons[5].onClick, OnBattle);
		EventDelegate.Add(buttons[6].onClick, OnDailyReward);
		// Buttons 6 to 10 all open the same daily reward list.
		EventDelegate.Add(buttons[7].onClick, OnDailyReward);
		EventDelegate.Add(buttons[8].onClick, OnDailyReward);
		EventDelegate.Add(buttons[9].onClick, OnDailyReward);
		EventDelegate.Add(buttons[10].onClick, OnDailyReward);
	}

	private void OnRank()
	{
		// The static type is set before the push so the ranking page opens for this mode.
		RankingBoardHomePage.PageType = RankingBoardHomePage.FromType.CrossPvp;
		manager.PushPage("RankingBoardHomePage");
	}

	private void OnRewardInfo()
	{
		RankRewardBox rankRewardBox = NGUITools.AddChild(this.panel, Resources.Load("UILocal/Prefabs/RankRewardBox") as GameObject).GetComponent<RankRewardBox>();
		rankRewardBox.Title.text = MainUIGeneral.FormatString(5002607);

        // Rows are added from the last entry of the reward table to the first.
        for (int i = CommonData.Instance.BigPvpRewardTable.Data[leaderboardRewardID].Count - 1; i >= 0; i--)
		{
			CrossPvpRewardItem item = NGUITools.AddChild(rankRewardBox.ItemGrid, Resources.Load("UILocal/Prefabs/CrossPvpRewardItem") as GameObject).GetComponent<CrossPvpRewardItem>();
			item.SetItemInfo(CommonData.Instance.BigPvpRewardTable.Data[leaderboardRewardID][i].info, this.panel);
		}
		rankRewardBox.ItemGrid.GetComponent<UIGrid>().cellHeight = 150; 
		rankRewardBox.ItemGrid.GetComponent<UIGrid>().Reposition();

		UIScrollView sv = rankRewardBox.ItemGrid.transform.parent.parent.GetComponent<UIScrollView>();
		sv.showScrollBars = UIScrollView.ShowCondition.OnlyIfNeeded;

		UIScrollBar sb = sv.transform.parent.GetComponentInChildren<UIScrollBar>();

		// The scrollbar value is set and the bar is forced to update at once, after the grid has
		// been repositioned.
		sb.value = 0.001f;
		sb.ForceUpdate();
	}

	private void OnCardGroup()
	{
		if (seasonEnd)
		{
			ShowSeasonEnd();
			return;
		}

		manager.PushPage("CrossPvpContingenPage");
	}

	private void OnExchange()
	{
		manager.PushPage("RealTimeShopPage");
	}

	private void OnExchangeInfo()
	{
		// PageQAInfo qaInfo to show the rule
		PageQAInfo qaInfo = NGUITools.AddChild(this.contents, Resources.Load("UILocal/Prefabs/PageQAInfo") as GameObject).GetComponent<PageQAInfo>();
		String contentsString = string.Empty;
		// Builds the rule text from up to 16 translated strings, keys 8531001 to 8531016, skipping
		// empty ones; each kept line ends with a newline.
		for(int i = 0; i <= 15; ++i)
		{
			if(CommonData.Instance.TranslatedString(8531001 + i) != string.Empty)
			{
				contentsString += (CommonData.Instance.TranslatedString(8531001 + i) + (i > 0 || i != 15 ?  "\n":string.Empty));
			}
		}
		qaInfo.GetComponent<PageQAInfo>().ShowInfo(8531000, contentsString);
		// Moves the rule panel forward along z so it sits in front of the page content.
		qaInfo.transform.localPosition = Vector3.back * 600;
	}

	private void OnBattle()
	{
		if (seasonEnd)
		{
			ShowSeasonEnd();
			return;
		}

		// All six slots must be filled; null slots are what NotNullCountInList leaves out.
		int teamNumber = NotNullCountInList(forwardTeam) + NotNullCountInList(rearguardTeam);
		if (teamNumber < 6)
		{
			UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111), MainUIGeneral.FormatString(5001710),MainUIGeneral.FormatString(5000014),null);
			return;
		}

		// With dailyMaxCount 2: counts 0 and 1 challenge directly, counts 2 to 4 offer a paid
		// challenge, and 5 or more show the daily limit message.
		if (dailyCount < dailyMaxCount)
		{
			GameApp.Instance.MsgHandler.Listener.OnCrossPvpChallenge = new MsgListener.Callback(OnChallenge);
			GameApp.Instance.MsgHandler.cross_pvp_challenge((contentScript.totalPower != powerFromServer) ? contentScript.totalPower : -1);
		}
		else if (dailyCount >= dailyMaxCount && dailyCount < (dailyMaxCount + 3))
		{
			Window.Vip.ShowVipInfoTip(PagePanel, string.Format(MainUIGeneral.FormatString(5000278),
				GameSettings.Instance.Get("ResetPvpCooldownCost").n, (3 - dailyBuyCount)),
				OnBuyCountTip);
		}
		else
		{
			UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111), MainUIGeneral.FormatString(5120516),MainUIGeneral.FormatString(5000014),null);
		}
	}

	private void OnDailyReward()
	{
		// Lists the five daily activity rewards, numbered 1 to 5, each given the challenge count
		// and the claimed flags.
		RankRewardBox rankRewardBox = NGUITools.AddChild(this.panel, Resources.Load("UILocal/Prefabs/RankRewardBox") as GameObject).GetComponent<RankRewardBox>();
		rankRewardBox.Title.text = MainUIGeneral.FormatString(5066204);

		for (int i = 1; i <6 ; i++)
		{
			QuestItem item = NGUITools.AddChild(rankRewardBox.ItemGrid, Resources.Load("UILocal/Prefabs/QuestItem") as GameObject).GetComponent<QuestItem>();
			item.GetComponent<BoxCollider>().center = Vector3.zero;
			item.gameObject.AddComponent<UIDragScrollView>();
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = new Vector3(0, 0, -1);
			item.QuestPage = this.gameObject;
			item.QuestPanel = this.panel;
			item.ShowCrossPvpDailyRewardItem(i, dailyCount, dailyActiveReward);
		}

		rankRewardBox.ItemGrid.GetComponent<UIGrid>().cellHeight = 125;
		rankRewardBox.ItemGrid.GetComponent<UIGrid>().Reposition();

		UIScrollView sv = rankRewardBox.ItemGrid.transform.parent.parent.GetComponent<UIScrollView>();
		sv.showScrollBars = UIScrollView.ShowCondition.OnlyIfNeeded;

		UIScrollBar sb = sv.transform.parent.GetComponentInChildren<UIScrollBar>();

		sb.value = 0.001f;
		sb.ForceUpdate();

		// Registering here routes a later reward-claim reply to OnGetDailyActiveReward.
		GameApp.Instance.MsgHandler.Listener.OnCrossPvpGetDailyActiveReward = new MsgListener.Callback(OnGetDailyActiveReward);
	}

	public void GoToCrossPvpSearchEnemyScene()
	{
		// If there data in CrossSceneDataModel, remove them, Prevent fails affect value of other cross server pvp
		CrossSceneDataModel.Instance.stringTable.Clear();
		// intTable is not cleared, so only the keys written here are set for this battle.
		CrossSceneDataModel.Instance.intTable["isCrossPvp"] = 1;

		CrossSceneDataModel.Instance.stringTable["playerName"] = PlayerData.Instance.Name;
		if (!CrossSceneDataModel.Instance.stringTable.ContainsKey("forward_1"))
		{
			// Reads the ID of every slot, which relies on the six-member check made in OnBattle
			// before the challenge was sent.
			CrossSceneDataModel.Instance.stringTable["forward_1"] = forwardTeam[0].ID;
			CrossSceneDataModel.Instance.stringTable["forward_2"] = forwardTeam[1].ID;
			CrossSceneDataModel.Instance.stringTable["forward_3"] = forwardTeam[2].ID;
			CrossSceneDataModel.Instance.stringTable["rearguard_1"] = rearguardTeam[0].ID;
			CrossSceneDataModel.Instance.stringTable["rearguard_2"] = rearguardTeam[1].ID;
			CrossSceneDataModel.Instance.stringTable["rearguard_3"] = rearguardTeam[2].ID;
		}
		// save before score to CrossSceneDataModel
		CrossSceneDataModel.Instance.intTable["BeforeScore"] = currentScore;
		// The scene loads only after the camera fade-out completes.
		CameraFadeInOut.Instance.FadeOut(() => Application.LoadLevel("RealTimeScene"));
	}

	private void OnBuyCountTip()
	{
		// With too little gold, the player is offered a gold purchase instead of sending the buy
		// request.
		if (GameApp.Instance.SelfData.GoldCoin < GameSettings.Instance.Get("ExtraPvpCost").n)
		{
			Window.Vip.ShowBuyGold(PagePanel, OnBuyGold);
		}
		else
		{
			GameApp.Instance.MsgHandler.Listener.OnCrossPvpBuyCount = new MsgListener.Callback(OnBuyCountBattle);
			GameApp.Instance.MsgHandler.cross_pvp_buy_count();
		}
	}

	private void OnBuyGold()
	{
		manager.PushPage("StoreCoinSelectPage");
	}

	/// <summary>
	/// A successful purchase stores the server's buy count, deducts ResetPvpCooldownCost locally
	/// and sends the challenge at once, using the same power rule as OnBattle.
	/// </summary>
	private void OnBuyCountBattle(WebMsg msg)
	{
		cross_pvp_buy_count recvMsg = msg as cross_pvp_buy_count;
		if (recvMsg._result)
		{
			PlayerData.Instance.dailyMiscCount[12] = recvMsg._buy_count;
			PlayerData.Instance.GoldCoin -= (long)GameSettings.Instance.Get("ResetPvpCooldownCost").n;
			GameApp.Instance.MsgHandler.Listener.OnCrossPvpChallenge = new MsgListener.Callback(OnChallenge);
			GameApp.Instance.MsgHandler.cross_pvp_challenge((contentScript.totalPower != powerFromServer) ? contentScript.totalPower : -1);
		}
		else
		{
			UIMessageBox.Show(this.PagePanel, MainUIGeneral.FormatString(5002111), MainUIGeneral.FormatString(5061110),MainUIGeneral.FormatString(5000014), ()=>{});
		}
	}



	/// <summary>
	/// The order matches the content's labels: wins, losses, rate, score, rank, an empty slot, then
	/// daily use. For example 66.666 becomes "66.7%", and 3 challenges with a maximum of 2 show
	/// "2/2".
	/// </summary>
	public string[] GetLabelArray()
	{
		string[] labels = new string[]{
			this.winCount.ToString(),
			this.loseCount.ToString(),
			String.Format("{0:0.0}%",this.winRate),
			this.currentScore.ToString(),
			currentRank.ToString(),
			string.Empty,
			String.Format("{0}/{1}", Mathf.Min(dailyCount,dailyMaxCount), dailyMaxCount)
		};

		return labels;
	}

	/// <summary>
	/// Returns the page's own list, so changes made by the caller change the page's team.
	/// </summary>
	public List<Card> GetForwardTeam()
	{
		return forwardTeam;
	}

	public List<Card> GetRearguardTeam()
	{
		return rearguardTeam;
	}

	public DateTimeOffset GetSeasonEndTime()
	{
		return this.seasonEndTime;
	}

	public bool IsSeasonEnd
	{
		get
		{
			return this.seasonEnd;
		}
	}

	public int GetDailyCount()
	{
		return this.dailyCount;
	}

	public int[] GetDailyActiveReward()
	{
		return this.dailyActiveReward;
	}

	/// <summary>
	/// Places a card in a slot; if the card is already on either team it swaps places with the
	/// slot's current card. A null card skips the duplicate search and clears the slot; a team
	/// other than 0 or 1 changes nothing.
	/// </summary>
	public void SetTeamMember(int team, int number, Card card)
	{
		// team 0 forward 1 rearguard
		// number 0~2

		int dupTeam = -1;
		int dupNumber = -1;
		FindDuplicatedMember(card,ref dupTeam,ref dupNumber);
		if (dupTeam == -1)
		{
			if (team == 0)
			{
				forwardTeam[number] = card;
			}
			else if (team == 1)
			{
				rearguardTeam[number] = card;
			}
		}
		else
		{
			HandleDuplicatedMember(team, number, card, dupTeam, dupNumber);
		}
	}

	/// <summary>
	/// For example, if card A is in forward slot 2 and is placed into rearguard slot 0 holding B,
	/// then rearguard slot 0 gets A and forward slot 2 gets B. Placing a card into its own slot
	/// leaves both teams unchanged.
	/// </summary>
	private void HandleDuplicatedMember(int team, int number, Card card, int dupTeam, int dupNumber)
	{
		// team 0 forward 1 rearguard
		// number 0~2

		Card tmp = team == 0 ? forwardTeam[number] : rearguardTeam[number];
		if (team == 0)
		{
			forwardTeam[number] = card;
		}
		else if (team == 1)
		{
			rearguardTeam[number] = card;
		}

		if (dupTeam == 0)
		{
			forwardTeam[dupNumber] = tmp;
		}
		if (dupTeam == 1)
		{
			rearguardTeam[dupNumber] = tmp;
		}
	}

	/// <summary>
	/// Finds the first slot holding a card with the same ID, searching forward before rearguard. If
	/// there is no match the out values keep what the caller passed, -1 in SetTeamMember.
	/// </summary>
	private void FindDuplicatedMember(Card card, ref int team, ref int number)
	{ 
		if (card == null)
		{
			return;
		}

		for (int i = 0; i < forwardTeam.Count; i++)
		{
			if (forwardTeam[i] == null)
			{
				continue;
			}
			if (forwardTeam[i].ID == card.ID)
			{
				team = 0;
				number = i;
				return;
			}
		}

		for (int i = 0; i < rearguardTeam.Count; i++)
		{
			if (rearguardTeam[i] == null)
			{
				continue;
			}
			if (rearguardTeam[i].ID == card.ID)
			{
				team = 1;
				number = i;
				return;
			}
		}
	}

	/// <summary>
	/// Full teardown when leaving the page: restores the default top-frame icon, stops the
	/// countdown and destroys the title, contents and panel.
	/// </summary>
	private void FakeHiding()
	{
		SetTopFrameIcon(false);
		StopAllCoroutines();
		Destroy(contents);
		Destroy(anitop);
		Destroy(panel);
		CleanPart();
	}

	/// <summary>
	/// Teardown when another page is pushed on top: the panel and the top-frame icon stay, so Show
	/// only rebuilds the contents and the title.
	/// </summary>
	private void PushPageFakeHiding()
	{
		StopAllCoroutines();
		Destroy(anitop);
		Destroy(contents);
		CleanPart();
	}

	/// <summary>
	/// Returns 0 for an empty list; otherwise counts the entries that are not null.
	/// </summary>
	private int NotNullCountInList<T>(List<T> list)
	{
		int count = 0 ;
		if (list.Count == 0)
		{
			return count;
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null)
			{
				count++;
			}
		}
		return count;
	}

	private void CleanPart()
	{
		// With contents null, the next Show rebuilds the page instead of returning early.
		contents = null;
	}

	public void ShowSeasonEnd()
	{
		// Confirming the notice runs OnBackClicked, which takes the player back to MainPage.
		UIMessageBox.Show(PagePanel, MainUIGeneral.FormatString(5002111), MainUIGeneral.FormatString(5120115), MainUIGeneral.FormatString(5000014), new Action(this.OnBackClicked));
	}
}
