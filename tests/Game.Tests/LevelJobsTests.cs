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
	const int Group = 50, First = 5001, Second = 5002, DropCard = 200101, Stamina = 6;
	readonly LevelWorld m_Fixture;
	GameWorld World { get { return m_Fixture.World; } }

	public LevelJobsTests(LevelWorld fixture)
	{
		m_Fixture = fixture;
	}

	// What the stage pages do before their start button (BattlePage.ShowRaidsPageForActivity, RaidsPage.enterBattle):
	// the chosen group, level and team go to Main; then RaidsPage.EnterBattleEvent calls Main.EnterBattle.
	void EnterLevel(int levelId)
	{
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "MainPage" && Main.Instance != null), "not in the MainPage");
		Main main = Main.Instance;
		main.CurrentLevelGroup = new LevelGroup { Info = CommonData.Instance.LevelGroupTable.GetInfo(Group), Status = LevelStatus.Enabled };
		main.CurrentLevel = new Level { Info = CommonData.Instance.LevelTable.FindLevelInfo(levelId), Status = LevelStatus.Enabled };
		main.CurrentGroupID = PlayerData.Instance.CurrentGroupID;
		main.CurrentGroup = PlayerData.Instance.CardGroupDataList[main.CurrentGroupID];
		main.EnterBattle();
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

	// Into the battle scene and out of it by the pause menu's give-up (HUDRecheckQuitGame.OnOKClick).
	void FightAndGiveUp(int levelId)
	{
		EnterLevel(levelId);
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "FightingPage" && TELRIRELMainController.Instance != null, 20f), "the battle scene did not load");
		World.RunFor(1f);
		GiveUp();
	}

	// The give-up of the battle in progress, until its result is reported and the MainPage is back.
	void GiveUp()
	{
		int left = Count("level/leaveLevel");
		TELRIRELMainController.Instance.SetGiveUpState(true);
		TELRIRELMainController.Instance.QuitFighting(false);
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

	[Fact]
	public void EnteringALevelTakesItsStaminaAndLoadsTheBattle()
	{
		int stamina = PlayerData.Instance.Stamina;
		EnterLevel(First);
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "FightingPage", 20f), "the battle scene did not load");
		Assert.Contains("level/enterLevel", World.Requests);
		Assert.Equal(stamina - Stamina, PlayerData.Instance.Stamina);
		Instance level = (Instance)CrossSceneDataModel.Instance.objectTable["BattleInstance"];
		Assert.Equal(First, level.m_InfoID);
		// the first round's drop, as the battle drops it from its mobs
		Assert.Contains(level.MobDropList, d => d.m_CardID == DropCard && d.m_RoundID == 500101);
		Assert.True(World.RunUntil(() => TELRIRELMainController.Instance != null, 20f));
		World.RunFor(1f);
		GiveUp();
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
		FightAndGiveUp(First);
		Assert.Equal("false", Sent("level/leaveLevel")["completed"].ToJsonString());
		// the stamina stays spent; no money, card or pass is gained
		Assert.Equal(24, PlayerData.Instance.Stamina);
		Assert.Equal(silver, player.Silver);
		Assert.Equal(silver, PlayerData.Instance.SilverCoin);
		Assert.Equal(cards, player.Cards.Count);
		Assert.Equal(passes, player.LevelPasses.TryGetValue(First, out passes) ? passes : 0);
	}

	// Main.WipeOut's request (RaidsPage's sweep buttons), with the reply handed back as WipeOutPage gets it.
	bool Sweep(int levelId, int times, out List<List<Card>> rewards)
	{
		bool? result = null;
		List<List<Card>> got = null;
		MessageHandler.Instance.WipeOut(levelId, times, true, (ok, msg, instance, list) => { result = ok; got = list; });
		Assert.True(World.RunUntil(() => result != null), "no answer to level/wipe_out");
		rewards = got;
		return result.Value;
	}

	[Fact]
	public void SweepingAThreeStarLevelSpendsGoldAndStaminaForEachRunAndGivesItsDrops()
	{
		GameServer.Player player = m_Fixture.Player;
		// cleared with three stars before, with gold and stamina for two runs
		player.LevelRecords[First] = new[] { 1, 3 };
		player.Gold = 25;
		player.Stamina = 20;
		int cards = PlayerData.Instance.CardAlbum.Count;
		int silver = player.Silver;

		List<List<Card>> rewards;
		Assert.True(Sweep(First, 2, out rewards));
		Assert.Equal(2, rewards.Count);
		Assert.All(rewards, run => Assert.Equal(DropCard, Assert.Single(run).InfoID));
		Assert.Equal(cards + 2, PlayerData.Instance.CardAlbum.Count);
		// GameSetting WipeoutCost is 10 a run; the level costs 6 stamina and gives 100 silver a run
		Assert.Equal(5, PlayerData.Instance.GoldCoin);
		Assert.Equal(8, PlayerData.Instance.Stamina);
		Assert.Equal(silver + 200, PlayerData.Instance.SilverCoin);
	}

	[Fact]
	public void ASweepIsRefusedWithoutThreeStarsOrGoldForEveryRun()
	{
		GameServer.Player player = m_Fixture.Player;
		player.Stamina = 30;
		player.Gold = 15;
		List<List<Card>> rewards;
		// never cleared
		Assert.False(Sweep(Second, 1, out rewards));
		// cleared with two stars
		player.LevelRecords[Second] = new[] { 1, 2 };
		Assert.False(Sweep(Second, 1, out rewards));
		// three stars, but gold for one run only
		player.LevelRecords[Second] = new[] { 1, 3 };
		Assert.False(Sweep(Second, 2, out rewards));
		Assert.Empty(rewards);
		Assert.Equal(15, player.Gold);
		Assert.Equal(30, player.Stamina);
		Assert.True(Sweep(Second, 1, out rewards));
		Assert.Equal(5, player.Gold);
	}
}
