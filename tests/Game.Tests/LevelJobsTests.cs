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
		// the pause menu's give-up and its check (HUDLevelOption, HUDOptionDialog, HUDRecheckQuitGame)
		Assert.True(World.RunUntil(() => TELRIRELFightingState.Instance != null && TELRIRELFightingState.Instance.flow == TELRIRELFightingState.Flow.Playing, 20f), "the fight did not start");
		World.Click("HUD_LevelOption");
		World.Click("GiveUpBtn");
		World.Click("OKBtn");
		Assert.True(World.RunUntil(() => Count("level/leaveLevel") > left && PlayerData.Instance.LevelInstance == null, 20f), "the result was not reported");
		Assert.True(World.RunUntil(() => Application.loadedLevelName == "MainPage" && Main.Instance != null), "not back in the MainPage");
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
