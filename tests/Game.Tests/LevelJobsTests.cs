// Jobs of section 2.F (PvE stages): entering a level, the battle scene, leaving it with a result, sweeping.
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

public sealed class LevelWorld : IDisposable
{
	public readonly GameWorld World = GameWorld.Start();

	public LevelWorld()
	{
		World.LoginNewPlayer("Stager");
	}

	public GameServer.Player Player { get { return World.Server.PlayerNamed("Stager"); } }

	public void Dispose()
	{
		World.Dispose();
	}
}

public class LevelJobsTests : IClassFixture<LevelWorld>
{
	const int Group = 50, First = 5001, Second = 5002, DropCard = 200101, Stamina = 6, RaidGroup = 7001, KingGroup = 8001;
	readonly LevelWorld m_Fixture;
	GameWorld World { get { return m_Fixture.World; } }

	public LevelJobsTests(LevelWorld fixture)
	{
		m_Fixture = fixture;
	}

	int Count(string route)
	{
		return World.Requests.Count(r => r == route);
	}

	// Out to the start page and in again: the client loads the player's state (levels, stars) anew.
	void Relogin()
	{
		GameApp.Instance.BackToLogin();
		Assert.True(World.RunUntil(() => World.TopPage is StartPage && GameObject.Find("StartPagePanelContents") != null, 20f), "not back at the start");
		World.Type("sendmsg StartPagePanelContents OnBtnClicked");
		World.Click("EnterBtn");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "MainPage" && World.TopPage is MainPage, 30f), "the game did not show again");
	}

	// The home screen's battle button: the story chapter's map with its stage icons.
	List<BattlePageItem> OpenStageMap()
	{
		World.Click("OnBattleRoundPage");
		Assert.True(World.RunUntil(() => World.TopPage is BattleRoundPage && UnityEngine.Object.FindObjectsOfType<BattlePageItem>().Length >= 2), "the stage map did not show");
		return UnityEngine.Object.FindObjectsOfType<BattlePageItem>().OrderBy(i => i.Level.m_ID).ToList();
	}

	// The give-up of the battle in progress, until its result is reported and the MainPage is back.
	void GiveUp()
	{
		int left = Count("level/leaveLevel");
		// the pause menu's give-up and its check (HUDLevelOption, HUDOptionDialog, HUDRecheckQuitGame)
		Assert.True(World.RunUntil(() => TELRIRELFightingState.Instance != null && TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Playing, 20f), "the fight did not start");
		World.Click("HUD_LevelOption");
		World.Click("GiveUpBtn");
		World.Click("OKBtn");
		Assert.True(World.RunUntil(() => Count("level/leaveLevel") > left && PlayerData.Instance.LevelInstance == null, 20f), "the result was not reported");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "MainPage" && Main.Instance != null), "not back in the MainPage");
	}

	[Fact]
	public void TheStageMapShowsEachStageWithItsStarsAndLocksAndItsChestGivesTheStarReward()
	{
		GameServer.Player player = m_Fixture.Player;
		player.LevelRecords.Clear();
		player.LevelRecords[First] = new[] { 1, 3 };
		player.StarRewards.Clear();
		Relogin();
		long gold = PlayerData.Instance.GoldCoin;
		List<BattlePageItem> stages = OpenStageMap();
		Assert.Equal(new[] { First, Second }, stages.Select(i => i.Level.m_ID));
		// the first stage cleared with three stars; the second open (its forerunner cleared), no star yet
		Assert.All(stages[0].Stars, star => Assert.Equal("kf_k01_p15a", star.GetComponent<UISprite>().spriteName));
		Assert.All(stages[1].Stars, star => Assert.NotEqual("kf_k01_p15a", star.GetComponent<UISprite>().spriteName));
		Assert.True(stages[1].button.GetComponent<BoxCollider>().enabled);
		WidgetsCollector map = World.TopPage.PagePanel.GetComponentInChildren<WidgetsCollector>();
		Assert.Equal("3", ((GameObject)map.collects[9]).GetComponent<UILabel>().text);

		// the chests: the first (two stars) is taken, the second (four) is out of reach
		World.Click("AllTreasure");
		Assert.True(World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<TreasureMessage>().Length == 3), "the chests did not show");
		TreasureMessage[] chests = UnityEngine.Object.FindObjectsOfType<TreasureMessage>().OrderBy(c => c.transform.localPosition.y * -1).ToArray();
		Assert.False(chests[1].OkButton.activeSelf);
		World.RunFor(0.5f);
		chests[0].OkButton.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => PlayerData.Instance.IsStarRewarded(501)), "the star reward was not taken");
		Assert.Equal(gold + 10, PlayerData.Instance.GoldCoin);
		Assert.Equal(gold + 10, player.Gold);
		Assert.Contains(501, player.StarRewards);
	}

	// A stage icon of the map pressed: its stage page (RaidsPage).
	void OpenStage(BattlePageItem stage)
	{
		EngineLoop.RunFrames(2);
		World.RunUntil(() => !GameApp.Instance.SelfData.IsClickBtn, 2f);
		stage.button.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => World.TopPage is RaidsPage), "the stage page did not show");
		World.RunFor(0.5f);
	}

	[Fact]
	public void AStageShowsItsHelpersAndItsStartEntersTheLevelWithTheHelperChosenAndLoadsTheBattle()
	{
		GameServer.Player helper = World.Server.PlayerNamed("Helper54") ?? World.Server.AddPlayer("Helper54");
		if (helper.Cards.Count == 0)
			World.Server.GiveCard(helper.Id, DropCard);
		m_Fixture.Player.Stamina = 30;
		int stamina = 30;
		OpenStageWith(0);
		Assert.Equal(First, Main.Instance.CurrentLevel.Info.m_ID);
		// the helpers offered (contact/helperList): the other player's leader card; pressing it makes them the helper
		WidgetsCollector widgets = World.TopPage.PagePanel.GetComponentInChildren<WidgetsCollector>();
		Assert.True(World.RunUntil(() => ((GameObject)widgets.collects[21]).GetComponentsInChildren<CardButton>().Length > 0), "no helper offered");
		// the helper's card, by the id the server gives a contact's leader card
		string helperCard = new Guid((int)helper.Id, 0, 0, new byte[8]).ToString();
		CardButton offered = ((GameObject)widgets.collects[21]).GetComponentsInChildren<CardButton>().Single(b => b.ButtonCard.ID == helperCard);
		offered.gameObject.SendMessage("OnClick");
		Assert.Equal(helper.Id.ToString(), Main.Instance.HelperInfo.ID);

		World.Click("Button_Image");
		// a team of fewer than three asks first
		if (World.RunUntil(() => GameObject.Find("MsgOkButton") != null, 2f))
			World.Click("MsgOkButton");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "FightingPage", 20f), "the battle scene did not load");
		Assert.Equal(First.ToString(), Sent("level/enterLevel")["levelID"].ToString());
		Assert.Equal(helper.Id.ToString(), Sent("level/enterLevel")["helperID"].ToString().Trim('"'));
		Assert.Equal(stamina - Stamina, PlayerData.Instance.Stamina);
		Instance level = (Instance)CrossSceneDataModel.Instance.objectTable["BattleInstance"];
		Assert.Equal(First, level.m_InfoID);
		Assert.Equal(helper.Id.ToString(), level.m_HelperID);
		// the first round's drop, as the battle drops it from its mobs
		Assert.Contains(level.MobDropList, d => d.m_CardID == DropCard && d.m_RoundID == 500101);
		Assert.True(World.RunUntil(() => TELRIRELMainController.Instance != null, 20f));
		World.RunFor(1f);
		GiveUp();
	}

	[Fact]
	public void TheMapsChapterChoiceListsTheChaptersAndOpensTheOneChosen()
	{
		Relogin();
		OpenStageMap();
		World.Click("ChangeLevelBtn");
		Assert.True(World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<LevelOptions>().Length > 0), "the chapter choice did not show");
		LevelOptions chapter = UnityEngine.Object.FindObjectsOfType<LevelOptions>().Single();
		Assert.Equal(Group, chapter.LevelGroup.Info.m_ID);
		World.RunFor(0.1f);
		World.RunUntil(() => !GameApp.Instance.SelfData.IsClickBtn, 2f);
		chapter.gameObject.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelSelect>() == null), "the chapter choice did not close");
		Assert.True(World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<BattlePageItem>().Length == 2), "the chapter's map did not show");
		Assert.Equal(Group, Main.Instance.CurrentLevelGroup.Info.m_ID);
	}

	// The last request of a route, as the server got it.
	System.Text.Json.Nodes.JsonObject Sent(string route)
	{
		lock (World.Server.Received)
			return World.Server.Received.Last(r => r.Key == route).Value;
	}

	[Fact]
	public void GivingUpABattleReportsItAsNotCompletedAndGainsNothing()
	{
		GameServer.Player player = m_Fixture.Player;
		player.Stamina = 30;
		int silver = player.Silver, cards = player.Cards.Count, passes = player.LevelPasses.TryGetValue(First, out passes) ? passes : 0;
		// the first stage's start, then the pause menu's give-up
		OpenStageWith(0);
		World.Click("Button_Image");
		if (World.RunUntil(() => GameObject.Find("MsgOkButton") != null, 2f))
			World.Click("MsgOkButton");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "FightingPage", 20f), "the battle scene did not load");
		GiveUp();
		Assert.Equal("false", Sent("level/leaveLevel")["completed"].ToJsonString());
		// the stamina stays spent; no money, card or pass is gained
		Assert.Equal(24, PlayerData.Instance.Stamina);
		Assert.Equal(silver, player.Silver);
		Assert.Equal(silver, PlayerData.Instance.SilverCoin);
		Assert.Equal(cards, player.Cards.Count);
		Assert.Equal(passes, player.LevelPasses.TryGetValue(First, out passes) ? passes : 0);
	}

	// The records of the chapter's stages as the server keeps them (given the client by a new login), then the stage page of one.
	void OpenStageWith(int stage, params int[][] records)
	{
		GameServer.Player player = m_Fixture.Player;
		player.LevelRecords.Clear();
		for (int i = 0; i < records.Length; i++)
			if (records[i] != null)
				player.LevelRecords[First + i] = records[i];
		Relogin();
		OpenStage(OpenStageMap()[stage]);
	}

	// The dialog the stage page shows, pressed OK.
	void PressOk()
	{
		UIMessageBox box = null;
		Assert.True(World.RunUntil(() => (box = UnityEngine.Object.FindObjectsOfType<UIMessageBox>().LastOrDefault()) != null), "no dialog");
		World.RunFor(0.1f);
		World.RunUntil(() => !GameApp.Instance.SelfData.IsClickBtn, 2f);
		box.okButton.SendMessage("OnClick");
	}

	[Fact]
	public void SweepingAThreeStarStageFromItsPageSpendsGoldAndStaminaAndShowsItsDrops()
	{
		GameServer.Player player = m_Fixture.Player;
		player.Gold = 25;
		player.Stamina = 20;
		OpenStageWith(0, new[] { 1, 3 });
		int cards = PlayerData.Instance.CardAlbum.Count;
		int silver = player.Silver;
		int sweeps = Count("level/wipe_out");
		// no sweep ticket: one run for the gold of GameSetting WipeoutCost (10), asked first
		World.Click("Button_1");
		PressOk();
		Assert.True(World.RunUntil(() => World.TopPage is WipeOutPage && UnityEngine.Object.FindObjectsOfType<WipeOutScrollPanel>().Length > 0), "the sweep result did not show");
		Assert.Equal(sweeps + 1, Count("level/wipe_out"));
		Assert.Equal("1", Sent("level/wipe_out")["Times"].ToString());
		Assert.Equal(cards + 1, PlayerData.Instance.CardAlbum.Count);
		Assert.Contains(PlayerData.Instance.CardAlbum.Values, c => c.InfoID == DropCard);
		// the level costs 6 stamina and gives 100 silver a run
		Assert.Equal(15, PlayerData.Instance.GoldCoin);
		Assert.Equal(14, PlayerData.Instance.Stamina);
		Assert.Equal(silver + 100, PlayerData.Instance.SilverCoin);
		Assert.True(World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<WipeOutScrollPanel>().Any(r => r.moneyvalue.text == "100")), "the run's silver is not shown");
	}

	[Fact]
	public void ASweepIsRefusedOnTheStagePageWithoutThreeStarsOrGoldForEveryRun()
	{
		GameServer.Player player = m_Fixture.Player;
		player.Stamina = 80;
		player.Gold = 15;
		int sweeps = Count("level/wipe_out");
		// cleared with two stars: the page says so and sends nothing
		OpenStageWith(1, new[] { 1, 3 }, new[] { 1, 2 });
		World.Click("Button_1");
		PressOk();
		// three stars, but gold for one run only: ten runs are asked, then refused for want of gold
		OpenStageWith(1, new[] { 1, 3 }, new[] { 1, 3 });
		World.Click("Button_10");
		PressOk();
		PressOk();
		World.RunFor(0.5f);
		Assert.Equal(sweeps, Count("level/wipe_out"));
		Assert.Equal(15, player.Gold);
		Assert.Equal(80, player.Stamina);
	}

	// The event stage 600101 (the stage map's event tab, Table/Activity 6001) cleared with three stars and swept for
	// gold, once and then ten times: the ten runs are cut to the day's challenges its group has left.
	[Fact]
	public void AGoldMultiSweepOfAnEventStageRunsOnlyTheChallengesItsGroupHasLeft()
	{
		const int EventGroup = 6001;
		GameServer.Player player = m_Fixture.Player;
		player.Gold = 100;
		player.Stamina = 60;
		player.Ticket = 0;
		player.LevelRecords[EventGroup * 100 + 1] = new[] { 1, 3 };
		player.LevelPasses.Clear();
		Relogin();
		World.Click("OnBattleRoundPage");
		Assert.True(World.RunUntil(() => World.TopPage is BattleRoundPage && GameObject.Find("AllBtns") != null && GameObject.Find("AllBtns").transform.childCount > 3), "the stage map did not show");
		World.RunFor(0.5f);
		World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		GameObject.Find("AllBtns").transform.GetChild(2).gameObject.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<BattlePageItem>().Any(i => i.LevelGroup != null && i.LevelGroup.Info.m_ID == EventGroup)), "the event did not show");
		World.RunFor(0.5f);
		World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		World.Click("EventButton");
		Assert.True(World.RunUntil(() => World.TopPage is LevelInfoPage), "the event's stages did not show");
		World.Click("LevelInfoStage0");
		Assert.True(World.RunUntil(() => World.TopPage is RaidsPage), "the stage page did not show");
		World.RunFor(0.5f);
		int sweeps = Count("level/wipe_out");
		World.Click("Button_1");
		PressOk();
		WipeOutObj result = null;
		Assert.True(World.RunUntil(() => (result = UnityEngine.Object.FindObjectOfType<WipeOutObj>()) != null && result.backBtnCollider.enabled), "the sweep result did not show");
		Assert.Equal(1, PlayerData.Instance.dailyActivityPassCount[EventGroup]);
		World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		result.backBtn.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => World.TopPage is RaidsPage), "the stage page did not come back");
		World.Click("Button_10");
		PressOk();
		Assert.True(World.RunUntil(() => Count("level/wipe_out") == sweeps + 2), "the ten runs were not sent");
		// the VIP row's challenges of an event group a day, one of them swept already
		Assert.Equal((CommonData.Instance.VipTable[PlayerData.Instance.vipLevel].maxActivityRound - 1).ToString(), Sent("level/wipe_out")["Times"].ToString());
	}

	// The guild page's raid tab (tab 3 of its title bar), with the player the master of a guild with activity points.
	GameServer.Guild OpenRaidTab(long activityPoints, Action<GameServer.Guild> prepare = null)
	{
		GameServer.Player player = m_Fixture.Player;
		GameServer.Guild guild = World.Server.GuildNamed("Raid60") ?? World.Server.AddGuild(player, "Raid60");
		guild.ActivityPoint = activityPoints;
		World.Server.RaidOf(guild.Id).Open.Clear();
		World.Server.RaidOf(guild.Id).Levels.Clear();
		player.GuildChallenges.Clear();
		if (prepare != null)
			prepare(guild);
		Relogin();
		// as at a new start of the game, the guild page opens on its first tab (it keeps its last tab in a static)
		GuildMainPage.m_iCamp = -1;
		World.Click("OnGuildPage");
		Assert.True(World.RunUntil(() => World.TopPage is GuildMainPage && GameObject.Find("AllBtns") != null && GameObject.Find("AllBtns").transform.childCount > 3), "the guild page did not show");
		World.RunFor(0.1f);
		World.RunUntil(() => !GameApp.Instance.SelfData.IsClickBtn, 2f);
		GameObject.Find("AllBtns").transform.GetChild(3).gameObject.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<GuildChallengeItem>().Length == 1), "the raid tab did not show its raid");
		return guild;
	}

	[Fact]
	public void TheMasterOpensAGuildRaidWithTheActivityPointsOfADonationAndWinsItsFirstLevelAndTheGuildsGift()
	{
		GameServer.Player player = m_Fixture.Player;
		player.Stamina = 30;
		// gold for a rich donation (GameSetting GuildRichDonate: 40 points for 150 gold), none made today
		player.Gold = 150;
		player.DonateCount = 0;
		GameServer.Guild guild = OpenRaidTab(60);
		// the raid group not open: its unlock needs 100 points (Guild_Instance_Limite_Reward); with 60 it is refused
		int opens = Count("guild/startlevelgroup");
		World.Click("ChallengeUnlockBtn");
		PressOk();
		World.RunFor(0.5f);
		Assert.Equal(opens, Count("guild/startlevelgroup"));
		// the donate tab: a rich donation brings the guild its 40 points
		World.RunUntil(() => !GameApp.Instance.SelfData.IsClickBtn, 2f);
		GameObject.Find("AllBtns").transform.GetChild(2).gameObject.SendMessage("OnClick");
		World.Click("DonateBtn");
		Assert.True(World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<GuildDonateExpItem>().Length == 3), "the donations did not show");
		World.RunUntil(() => !GameApp.Instance.SelfData.IsClickBtn, 2f);
		UnityEngine.Object.FindObjectsOfType<GuildDonateExpItem>().Single(i => i.choiceItemType == GuildDonateExpItem.choiceType.GuildRichDonate).btn.SendMessage("OnClick");
		PressOk();
		Assert.True(World.RunUntil(() => guild.ActivityPoint == 100), "the donation brought no points");
		Assert.Equal(40, player.GuildActivityPoint);
		// back on the raid tab (its points read anew), the unlock, asked first
		World.RunUntil(() => !GameApp.Instance.SelfData.IsClickBtn, 2f);
		GameObject.Find("AllBtns").transform.GetChild(3).gameObject.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => GameApp.Instance.SelfData.GuildData.ActivityPoint == 100 && GameObject.Find("ChallengeUnlockBtn") != null), "the raid tab did not show the points");
		World.RunFor(0.5f);
		World.Click("ChallengeUnlockBtn");
		PressOk();
		Assert.True(World.RunUntil(() => World.Server.RaidOf(guild.Id).Open.ContainsKey(RaidGroup) && GameObject.Find("ChallengeBtn") != null), "the raid did not open");
		Assert.Equal(0, guild.ActivityPoint);
		Assert.Equal(0, GameApp.Instance.SelfData.GuildData.ActivityPoint);

		// into the raid's map: its first level open, the second locked behind it
		World.Click("ChallengeBtn");
		Assert.True(World.RunUntil(() => World.TopPage is BattleRoundPage && UnityEngine.Object.FindObjectsOfType<BattlePageItem>().Length == 2), "the raid map did not show");
		List<BattlePageItem> stages = UnityEngine.Object.FindObjectsOfType<BattlePageItem>().OrderBy(i => i.Level.m_ID).ToList();
		Assert.True(stages[0].button.GetComponent<BoxCollider>().enabled);
		Assert.False(stages[1].button.GetComponent<BoxCollider>().enabled);
		OpenStage(stages[0]);
		World.Click("Button_Image");
		if (World.RunUntil(() => GameObject.Find("MsgOkButton") != null, 2f))
			World.Click("MsgOkButton");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "FightingPage", 20f), "the battle scene did not load");
		Assert.Equal((RaidGroup * 100 + 1).ToString(), Sent("level/enterguildlevel")["levelID"].ToString());
		Assert.Equal(1, player.GuildChallenges[RaidGroup]);
		Assert.Equal(24, player.Stamina);
		Assert.Equal(player.Id, World.Server.RaidOf(guild.Id).Levels[RaidGroup * 100 + 1].Locker);
		// fought to the boss's end: the raid's result page (GuildFightingFinish) with the drop the guild won
		Assert.True(World.RunUntil(() =>
		{
			if (TELRIRELFightingState.Instance != null && TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Playing)
				World.Type("sendmsg Btn1_NormalAttack OnClick");
			World.RunFor(0.2f);
			return GameObject.Find("GuildFightingFinish(Clone)/Panel/GuildReward/Grid") is GameObject grid && grid.transform.childCount == 1;
		}, 60f), "the raid's result did not show the guild's reward");
		World.Click("MapBtn");
		// its reply handled: the level's instance dropped and the raid map the battle leaves to (Main.LeaveFighting) shown
		Assert.True(World.RunUntil(() => Count("level/leaveguildlevel") > 0 && World.TopPage is BattleRoundPage && PlayerData.Instance.LevelInstance == null, 20f), "the raid battle did not end");
		Assert.Equal("true", Sent("level/leaveguildlevel")["completed"].ToJsonString());
		Assert.Equal(0, World.Server.RaidOf(guild.Id).Levels[RaidGroup * 100 + 1].Locker);
		Assert.Equal(1, World.Server.RaidOf(guild.Id).Levels[RaidGroup * 100 + 1].StartCount);
		Assert.True(World.Server.RaidOf(guild.Id).Levels[RaidGroup * 100 + 1].Damage[player.Id] > 0);
		// the boss's drop is the guild's gift, for the master to give out (job 76)
		Assert.Equal(1, guild.Gifts[DropCard]);
	}

	[Fact]
	public void ARaidWhoseBossesAreAllBeatenIsResetByTheMasterForItsPoints()
	{
		GameServer.Guild guild = OpenRaidTab(80, g =>
		{
			GameServer.GuildRaid raid = World.Server.RaidOf(g.Id);
			raid.Open[RaidGroup] = 1;
			for (int n = 1; n <= 2; n++)
				raid.Levels[RaidGroup * 100 + n] = new GameServer.GuildRaidLevel { LevelId = RaidGroup * 100 + n, GroupId = RaidGroup, StartCount = 1 };
		});
		// both levels beaten: the raid shows 100% and its button resets it (Guild_Instance_Limite_Reward: 50 points), asked first
		Assert.Equal("100 / 100", UnityEngine.Object.FindObjectOfType<GuildChallengeItem>().transform.Find("UsePanel/ProcessBar/Process").GetComponent<UILabel>().text);
		World.Click("ChallengeBtn");
		PressOk();
		Assert.True(World.RunUntil(() => World.Server.RaidOf(guild.Id).Levels.Values.All(l => l.StartCount == 0) && Count("guild/resetlevelgroup") > 0), "the raid was not reset");
		Assert.Equal(30, guild.ActivityPoint);
		Assert.True(World.RunUntil(() => GameApp.Instance.SelfData.GuildData.ActivityPoint == 30), "the guild's points shown were not lowered");
	}

	[Fact]
	public void ARaidLevelIsNotEnteredOnceTheDaysChallengesAreUsed()
	{
		GameServer.Player player = m_Fixture.Player;
		player.Stamina = 30;
		OpenRaidTab(0, g =>
		{
			GameServer.GuildRaid raid = World.Server.RaidOf(g.Id);
			raid.Open[RaidGroup] = 1;
			// its boss (monster 5001) at full hp, as the fight reads it
			raid.Levels[RaidGroup * 100 + 1] = new GameServer.GuildRaidLevel { LevelId = RaidGroup * 100 + 1, GroupId = RaidGroup, TargetHp = new System.Text.Json.Nodes.JsonArray(new System.Text.Json.Nodes.JsonArray(300)) };
			// GameSetting GuildStagePlayturns: two a day, all fought; none bought, gold for one (Table/MoreNum 100014: 20)
			player.GuildChallenges[RaidGroup] = 2;
			player.GuildChallengesBought = 0;
			player.Gold = 20;
		});
		World.Click("ChallengeBtn");
		Assert.True(World.RunUntil(() => World.TopPage is BattleRoundPage && UnityEngine.Object.FindObjectsOfType<BattlePageItem>().Length == 2), "the raid map did not show");
		OpenStage(UnityEngine.Object.FindObjectsOfType<BattlePageItem>().OrderBy(i => i.Level.m_ID).First());
		int entered = Count("level/enterguildlevel");
		World.Click("Button_Image");
		Assert.True(World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<AllTip>().Any(t => t.InfoLabel.text == CommonData.Instance.TranslatedString(5061087))), "no word of the challenges used");
		World.RunFor(0.5f);
		Assert.Equal(entered, Count("level/enterguildlevel"));
		Assert.Equal("MainPage", Application.loadedLevelName);
		Assert.Equal(30, player.Stamina);
		// back on the map, its buy button buys one (the VIP row's GuildTimes: 1), asked first: the third fight is let through
		World.Click("LeftBtn");
		Assert.True(World.RunUntil(() => World.TopPage is BattleRoundPage && UnityEngine.Object.FindObjectsOfType<BattlePageItem>().Length == 2), "the raid map did not show again");
		World.Click("GuildAddRetryButton");
		PressOk();
		Assert.True(World.RunUntil(() => player.GuildChallengesBought == 1), "no try was bought");
		Assert.Equal(0, player.Gold);
		OpenStage(UnityEngine.Object.FindObjectsOfType<BattlePageItem>().OrderBy(i => i.Level.m_ID).First());
		World.Click("Button_Image");
		if (World.RunUntil(() => GameObject.Find("MsgOkButton") != null, 2f))
			World.Click("MsgOkButton");
		Assert.True(World.RunUntil(() => TELRIRELFightingState.Instance != null && TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Playing, 20f), "the third fight was not let through");
		Assert.Equal(entered + 1, Count("level/enterguildlevel"));
		// given up, back on the raid map
		int left = Count("level/leaveguildlevel");
		World.Click("HUD_LevelOption");
		World.Click("GiveUpBtn");
		World.Click("OKBtn");
		Assert.True(World.RunUntil(() => Count("level/leaveguildlevel") > left && World.TopPage is BattleRoundPage && PlayerData.Instance.LevelInstance == null, 20f), "the fight did not end");
	}

	[Fact]
	public void TheRaidMapsDamageChartRanksTheMembersByTheirDamageOnTheRaid()
	{
		GameServer.Player ally = World.Server.PlayerNamed("Ally60") ?? World.Server.AddPlayer("Ally60");
		if (ally.Cards.Count == 0)
			World.Server.GiveCard(ally.Id, DropCard);
		GameServer.Guild guild = OpenRaidTab(0, g =>
		{
			if (!g.Members.Contains(ally.Id))
				g.Members.Add(ally.Id);
			ally.GuildId = g.Id;
			GameServer.GuildRaid raid = World.Server.RaidOf(g.Id);
			raid.Open[RaidGroup] = 1;
			for (int n = 1; n <= 2; n++)
				raid.Levels[RaidGroup * 100 + n] = new GameServer.GuildRaidLevel { LevelId = RaidGroup * 100 + n, GroupId = RaidGroup };
			// the ally hit both levels, the player one
			raid.Levels[RaidGroup * 100 + 1].Damage[ally.Id] = 300;
			raid.Levels[RaidGroup * 100 + 2].Damage[ally.Id] = 200;
			raid.Levels[RaidGroup * 100 + 1].Damage[m_Fixture.Player.Id] = 400;
		});
		World.Click("ChallengeBtn");
		Assert.True(World.RunUntil(() => World.TopPage is BattleRoundPage && GameObject.Find("DamageChartButton") != null), "the raid map did not show");
		World.Click("DamageChartButton");
		Assert.True(World.RunUntil(() => World.TopPage is DamageChartPage && UnityEngine.Object.FindObjectsOfType<DamageChartSlot>().Length == 2), "the damage chart did not show");
		DamageChartSlot[] rows = UnityEngine.Object.FindObjectsOfType<DamageChartSlot>().OrderBy(r => r.name).ToArray();
		Assert.Equal(new[] { "Ally60", "Stager" }, rows.Select(r => r.m_Name.text));
		Assert.Equal(new[] { "500", "400" }, rows.Select(r => r.m_DamageAmount.text));
		// Table/Guild_Dmg_Rank: rank 1 gives 100, ranks 2-3 give 60; the player's own badge is the second
		Assert.Equal(new[] { "100", "60" }, rows.Select(r => r.m_RewardAmount.text));
		Assert.True(GameObject.Find("DamageChartPanel(Clone)/Rank2") != null);
		// its back: the raid map again, the model camera the chart turned off on again
		World.Click("DamageChartBackBtn");
		Assert.True(World.RunUntil(() => World.TopPage is BattleRoundPage), "the raid map did not come back");
		Assert.True(Main.Instance.topFrame.modelCamera.enabled, "the model camera stayed off");
	}

	[Fact]
	public void TheRaidMapsRewardsListTheCardsItsLevelsGive()
	{
		OpenRaidTab(0, g =>
		{
			GameServer.GuildRaid raid = World.Server.RaidOf(g.Id);
			raid.Open[RaidGroup] = 1;
			for (int n = 1; n <= 2; n++)
				raid.Levels[RaidGroup * 100 + n] = new GameServer.GuildRaidLevel { LevelId = RaidGroup * 100 + n, GroupId = RaidGroup };
			g.GiftApplications.Clear();
		});
		World.Click("ChallengeBtn");
		Assert.True(World.RunUntil(() => World.TopPage is BattleRoundPage && GameObject.Find("GuildRewardButton") != null), "the raid map did not show");
		World.Click("GuildRewardButton");
		// the card of the raid's rounds (Table/Round's monsters' drop, Table/Drop 5001), not yet asked for
		GuildRewardSlot slot = null;
		Assert.True(World.RunUntil(() => World.TopPage is GuildRewardPage && (slot = UnityEngine.Object.FindObjectOfType<GuildRewardSlot>()) != null), "the raid's rewards did not show");
		Assert.Equal(DropCard, slot.ItemID);
		Assert.True(slot.m_NotApplyButton.activeSelf);
	}

	[Fact]
	public void ARunningTimeLimitedBossOpensFromTheHomeScreenWithItsStageDetails()
	{
		m_Fixture.Player.Stamina = 30;
		// no boss event running: the home screen has no boss button
		List<GameServer.KingEvent> events = new List<GameServer.KingEvent>(World.Server.KingEvents);
		World.Server.KingEvents.Clear();
		// as at a new start of the game, no event list kept from before
		King.KingDataList = string.Empty;
		Relogin();
		World.RunFor(0.5f);
		Assert.Null(GameObject.Find("009"));
		// the boss's event runs today: its button (named by its place in the top grid) opens the boss choice
		World.Server.KingEvents.AddRange(events);
		Relogin();
		World.Click("009");
		// the button is set up (its caption, its click) once the reply of activity/get_kingbefall_data fills the page
		Assert.True(World.RunUntil(() => World.TopPage is SpecialTimeBossChoicePage && GameObject.Find("STBChallengeBtn/Label") != null
			&& GameObject.Find("STBChallengeBtn/Label").GetComponent<UILabel>().text == CommonData.Instance.TranslatedString(5120509)), "the boss choice did not show");
		World.Click("STBChallengeBtn");
		Assert.True(World.RunUntil(() => World.TopPage is SpecialTimeBossMainPage && GameObject.Find("STBFightBtn") != null), "the boss page did not show");
		Assert.Equal(KingGroup, SpecialTimeBossChoicePage.ShowLevelGroup);
		Assert.Equal(KingGroup * 100 + 1, SpecialTimeBossChoicePage.choiceLevel);
		// its suggested hero (Table/KingSetting) and its difficulty (Table/Level)
		Assert.True(World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<WuItem>().Length == 1), "the suggested hero did not show");
		Assert.Equal(DropCard, UnityEngine.Object.FindObjectsOfType<WuItem>()[0].id);
		Assert.Equal(CommonData.Instance.LevelTable.Data[KingGroup * 100 + 1].m_Difficulty.ToString(), GameObject.Find("SpecialTimeBossMainContent(Clone)/Power").GetComponent<UILabel>().text);

		// its challenge: the boss's team page, with the level's stamina cost
		World.Click("STBFightBtn");
		Assert.True(World.RunUntil(() => World.TopPage is STBContingentPage && GameObject.Find("STBStartBtn") != null), "the boss's team page did not show");
		Assert.Equal("6", GameObject.Find("STBContingentPageContent(Clone)/MinaValue").GetComponent<UILabel>().text);
		// its start: the team (the boss's card group, filled with the player's heroes) goes into the boss's level
		World.RunFor(0.5f);
		World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 2f);
		World.Click("STBStartBtn");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "FightingPage", 20f), "the boss battle did not load");
		Assert.Equal((KingGroup * 100 + 1).ToString(), Sent("level/enterLevel")["levelID"].ToString());
		Assert.Equal(Pvp.MoneyGroupId.ToString(), Sent("level/enterLevel")["cardGroupID"].ToString());
		Assert.NotEqual("", m_Fixture.Player.Groups[Pvp.MoneyGroupId][0]);
		Assert.True(World.RunUntil(() => TELRIRELMainController.Instance != null, 20f));
		World.RunFor(1f);
		TELRIRELMainController.Instance.SetGiveUpState(true);
		TELRIRELMainController.Instance.QuitFighting(false);
		// back on the boss's page
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "MainPage" && World.TopPage is SpecialTimeBossMainPage, 20f), "the boss battle did not end");
		World.RunFor(1f);
	}
}
