// The PvP jobs (jobs.md 2.G): the hub, the rank ladder, the legacy arena, real-time PvP and the other modes' data,
// through the game's own pages and models against the server stand-in.
using System;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

// A world with one new player, shared by a class's tests (IClassFixture).
public abstract class PvpWorld : IDisposable
{
	public readonly GameWorld World;
	readonly string m_Name;

	protected PvpWorld(string name)
	{
		m_Name = name;
		World = GameWorld.Start();
		World.LoginNewPlayer(name);
	}

	public GameServer.Player Me { get { return World.Server.PlayerNamed(m_Name); } }

	public void Dispose()
	{
		World.Dispose();
	}
}

public sealed class PvpJobsWorld : PvpWorld
{
	public PvpJobsWorld() : base("pvptester") { }
}

// A world of the test's own, with one new player, for a test that leaves for a battle: the next world begins without
// what the battle leaves in the game's statics.
public abstract class PvpBattleWorldTests : IDisposable
{
	protected readonly GameWorld m_World;

	protected PvpBattleWorldTests(string name, Action<GameWorld> beforeLogin = null)
	{
		m_World = GameWorld.Start();
		if (beforeLogin != null)
			beforeLogin(m_World);
		m_World.LoginNewPlayer(name);
	}

	public virtual void Dispose()
	{
		m_World.Dispose();
		PvpBattleEntryTests.ForgetBattle();
	}
}

public sealed class PvpJobsTests : IClassFixture<PvpJobsWorld>
{
	readonly GameWorld m_World;

	public PvpJobsTests(PvpJobsWorld fixture)
	{
		m_World = fixture.World;
	}

	// back to the MainPage, ready for a click
	void AtMainPage()
	{
		if (!(m_World.TopPage is MainPage))
		{
			m_World.PageManager.PopPagesTo(0);
			m_World.PageManager.PushPage("MainPage");
		}
		Assert.True(m_World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 5f), "a click is still pending");
	}

	FightingPage OpenHub()
	{
		AtMainPage();
		m_World.TopPage.SendMessage("OnFightingPage");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is FightingPage && GameObject.Find("FightingPagePanelContents") != null
			&& GameObject.Find("FightingPagePanelContents").GetComponentsInChildren<PvpButton>().Length > 0), "the PvP hub did not show its modes");
		return (FightingPage)m_World.TopPage;
	}

	[Fact]
	public void Hub_lists_the_modes_after_asking_the_server_for_the_pvp_state()
	{
		OpenHub();
		Assert.Contains("pvp/get_nowlevel", m_World.Requests);
		PvpButton[] buttons = GameObject.Find("FightingPagePanelContents").GetComponentsInChildren<PvpButton>();
		// the six modes of GameSetting PvpFightSort
		Assert.Equal(6, buttons.Length);
		// the rank ladder shows the VIP level's daily rounds: all 5 left
		Assert.Contains("5", buttons[0].LimitTime.text);
		// the bounty challenge opens at level 20
		Assert.True(buttons[2].Lock.activeSelf);
		Assert.False(buttons[0].Lock.activeSelf);
	}

	[Fact]
	public void Hub_keeps_a_mode_locked_below_its_open_level()
	{
		OpenHub();
		Assert.True(m_World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 5f));
		GameObject bounty = GameObject.Find("FightingPagePanelContents").GetComponentsInChildren<PvpButton>()[2].gameObject;
		bounty.SendMessage("OnClick");
		Assert.True(m_World.RunUntil(() => GameObject.Find("MsgOkButton") != null), "no message about the open level");
		Assert.IsType<FightingPage>(m_World.TopPage);
		Assert.DoesNotContain("pvp/get_rank_battle_money_surpass_data", m_World.Requests);
		GameObject.Find("MsgOkButton").SendMessage("OnClick");
		m_World.RunFor(0.5f);
		// the refusal leaves the click lock set, as the game does, until a page's Show clears it
		PlayerData.Instance.IsClickBtn = false;
	}

	// the ladder from the hub's first mode: the player's rank, the nearest rivals above as PvpItems
	PvpRankBattlePage OpenLadder()
	{
		OpenHub();
		Assert.True(m_World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 5f));
		GameObject.Find("FightingPagePanelContents").GetComponentsInChildren<PvpButton>()[0].gameObject.SendMessage("OnClick");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is PvpRankBattlePage && UnityEngine.Object.FindObjectsOfType<PvpItems>().Length == 4), "the ladder did not list its rivals");
		return (PvpRankBattlePage)m_World.TopPage;
	}

	[Fact]
	public void Rank_ladder_lists_the_nearest_rivals_and_fills_the_team_of_a_first_visit()
	{
		OpenLadder();
		Assert.Contains("pvp/get_rank_battle_data", m_World.Requests);
		// a new player joins the ladder below the ten rivals; four of the five above are shown
		Assert.Equal(11, PvpRankBattle.rank);
		Assert.All(UnityEngine.Object.FindObjectsOfType<PvpItems>(), i => Assert.InRange(i.BattlePlayer.rank, 6, 10));
		// the empty PvP team (group 5) is filled with the player's best cards
		Assert.True(m_World.RunUntil(() => m_World.Server.PlayerNamed("pvptester").Groups[5].Count(id => id != "") == 3), "the PvP team was not set");
	}

	[Fact]
	public void Arena_reads_the_players_record_the_top_and_the_opponents()
	{
		AtMainPage();
		bool done = false, ok = false;
		PvpArena.GetData((result, msg) => { done = true; ok = result; });
		Assert.True(m_World.RunUntil(() => done), "no reply to pvp/get");
		Assert.True(ok);
		Assert.Equal(3, PvpArena.topList.Count);
		Assert.Equal(0, PvpArena.dailyRound);
	}

	// the hub's mode of that place in GameSetting PvpFightSort, pressed
	void PressMode(int index)
	{
		OpenHub();
		Assert.True(m_World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 5f));
		GameObject.Find("FightingPagePanelContents").GetComponentsInChildren<PvpButton>()[index].gameObject.SendMessage("OnClick");
	}

	// the expedition from the hub: the tower's first floor engaged; the day's refreshes (none at VIP 0) used up
	[Fact]
	public void Expedition_opens_at_the_first_of_eighteen_floors_and_refuses_a_refresh_without_one_left()
	{
		PressMode(1);
		Assert.True(m_World.RunUntil(() => m_World.TopPage is ExpeditionPage && m_World.Requests.Contains("pvp/get_expedition_battle_state")), "the expedition did not show");
		PvpExpedition tower = UnityEngine.Object.FindObjectOfType<PvpExpedition>();
		Assert.EndsWith("1/18", tower.Floor.GetComponent<UILabel>().text);
		Assert.True(tower.FloorCardButtonParent[0].transform.parent.Find("Engaged").gameObject.activeSelf);
		m_World.Click("RefreshBtn");
		Assert.True(m_World.RunUntil(() => GameObject.Find("MsgOkButton") != null), "no message about the refreshes");
		Assert.DoesNotContain("pvp/reset_expedition_battle", m_World.Requests);
		m_World.Click("MsgOkButton");
	}

	// escort from the hub: the player's cart is not out; the send-out button, open in the sign-up hours
	[Fact]
	public void Escort_opens_with_the_players_cart_not_yet_sent()
	{
		PressMode(5);
		Assert.True(m_World.RunUntil(() => m_World.TopPage is EscortPage && GameObject.Find("ProtectionSelectBtn") != null), "escort did not show");
		Assert.Contains("pvp/get_escort_data", m_World.Requests);
		Assert.False(UnityEngine.Object.FindObjectOfType<EscortPanelContents>().SelfCarState.activeSelf);
		// carts are sent out in the sign-up hours of GameSetting CarApplyPeriod only: outside them the send-out button
		// is off; in them it offers the five carts, and a first roll for a better one is free
		EscortPanelContents road = UnityEngine.Object.FindObjectOfType<EscortPanelContents>();
		Assert.True(m_World.RunUntil(() => road.ProtectionSelectBtn.onClick.Count > 0), "the send-out button was not wired");
		System.Collections.Generic.List<string> signUp = GameSettings.Instance.CarApplyPeriod(0);
		TimeSpan now = ServerTime.Now.DateTime.TimeOfDay;
		bool open = now >= TimeSpan.Parse(signUp[0]) && now <= TimeSpan.Parse(signUp[1]);
		Assert.Equal(open, road.ProtectionSelectBtn.isEnabled);
		if (!open)
			return;
		m_World.Click("ProtectionSelectBtn");
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<SelectEscortItem>().Length == 5), "the carts were not offered");
		m_World.Click("EscortSelectBtn");
		Assert.True(m_World.RunUntil(() => ((EscortPage)m_World.TopPage).randomCount == 1), "no roll");
		Assert.Equal(1, m_World.Server.PlayerNamed("pvptester").PvpEscortRolls);
	}

	// the leaderboards from the home screen's button: the players by team power, this one first
	[Fact]
	public void Leaderboards_open_on_the_team_power_board_with_the_player_ranked()
	{
		AtMainPage();
		m_World.Click("OnRankingBoardHomePage");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is RankingBoardHomePage && UnityEngine.Object.FindObjectsOfType<RankingBoardRankItem>().Length > 0), "the leaderboards did not show");
		Assert.Contains("pvp/get_player_leaderboard_data", m_World.Requests);
		RankingBoardRankItem first = UnityEngine.Object.FindObjectsOfType<RankingBoardRankItem>().First();
		Assert.Equal("pvptester", first.guildMemberName.text);
	}

	// a tab of the leaderboards' title bar, by its place: personal, PvP, challenge, activity, cross-server (a guild's
	// member has the guild tab third)
	void PressTab(int index)
	{
		Assert.True(m_World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 5f), "a click is still pending");
		UnityEngine.Object.FindObjectsOfType<UIGeneralTopTitle>().First(t => t.BtnObj != null && t.BtnObj.Count == 5).BtnObj[index].SendMessage("OnClick");
	}

	// Job 70 from the leaderboards' tabs: the PvP tab's top ten (RankTopPage's list), worshipped by a row's button once
	// a day, then the ladder's board by wins; the lucky roulette's board is refused while no roulette runs.
	[Fact]
	public void Leaderboard_tabs_show_the_ladders_top_with_worship_and_its_board()
	{
		GameServer.Player me = m_World.Server.PlayerNamed("pvptester");
		AtMainPage();
		m_World.Click("OnRankingBoardHomePage");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is RankingBoardHomePage && UnityEngine.Object.FindObjectsOfType<UIGeneralTopTitle>().Any(t => t.BtnObj != null && t.BtnObj.Count == 5)), "the leaderboards did not show their tabs");
		// each tab is labelled with the board it opens: personal, PvP, challenge (boss hunt), activity (team)
		UIGeneralTopTitle tabs = UnityEngine.Object.FindObjectsOfType<UIGeneralTopTitle>().First(t => t.BtnObj != null && t.BtnObj.Count == 5);
		Assert.Equal(new[] { 5066020, 5066036, 5120609, 5066021 }.Select(id => CommonData.Instance.TranslatedString(id)), tabs.BtnObj.Take(4).Select(b => b.GetComponentInChildren<UILabel>().text));

		PressTab(1);
		RankingBoardRankItem top = null;
		Assert.True(m_World.RunUntil(() => (top = UnityEngine.Object.FindObjectsOfType<RankingBoardRankItem>().FirstOrDefault(i => i.purchase.activeInHierarchy && i.BattlePlayer != null && i.BattlePlayer.rank == 1)) != null), "the top ten offered no worship");
		int point = me.PvpPoint;
		top.purchase.SendMessage("OnClick");
		Assert.True(m_World.RunUntil(() => me.PvpPoint > point && GameObject.Find("MsgOkButton") != null), "the worship was not counted");
		Assert.Equal(point + CommonData.Instance.WorshipPointTable.Data[1].GetPoint, me.PvpPoint);
		Assert.False(top.purchase.activeSelf);
		m_World.Click("MsgOkButton");

		UnityEngine.Object.FindObjectsOfType<RankingBoardFunItem>().First(f => f.btnCallBack != null && f.btnName.text == CommonData.Instance.TranslatedString(5066075)).btn.SendMessage("OnClick");
		Assert.True(m_World.RunUntil(() => m_World.Requests.Contains("pvp/get_pvp_leaderboard_data") && RBMyData.persionOneByOneData != null
			&& UnityEngine.Object.FindObjectsOfType<RankingBoardRankItem>().Any(i => i.guildMemberName.text == "Rival1")), "the ladder's board did not show");

		PressTab(3);
		Assert.True(m_World.RunUntil(() => m_World.Requests.Contains("pvp/get_activity_leaderboard_data")), "the activity board was not asked for");
		// the page opens on its last tab: the team power board again for the next visit
		PressTab(0);
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<RankingBoardRankItem>().Any(i => i.guildMemberName.text == "pvptester")), "the team power board did not show again");
	}
}

// Challenges leave for the battle scene, so they have a world of their own.
public sealed class PvpBattleEntryTests : PvpBattleWorldTests
{
	public PvpBattleEntryTests() : base("pvpfighter") { }

	// What a PvP battle leaves in the game's statics (the battle under way, a duel's flags, the scenes' shared data):
	// the next app start (the next world) begins without them.
	public static void ForgetBattle()
	{
		Pvp.active = false;
		Pvp.type = Pvp.PvpType.None;
		Pvp.IsFriendConnectBattle = Pvp.IsAskFriendBattle = Pvp.IsGetFriendBattle = false;
		FightingFinish.LeaveBattleStageID = 0;
		CrossSceneDataModel.Instance.Clear();
	}

	// The player changed on the server (the PvP team set, a level reached, ...), then out and in again, until shown()
	// holds (by default, the MainPage).
	public static void LogInAgain(GameWorld world, string name, Action<GameServer.Player> change, Func<bool> shown = null)
	{
		change(world.Server.PlayerNamed(name));
		GameApp.Instance.BackToLogin();
		Assert.True(world.RunUntil(() => world.TopPage is StartPage && GameObject.Find("StartPagePanelContents") != null, 20f));
		world.Type("sendmsg StartPagePanelContents OnBtnClicked");
		world.Click("EnterBtn");
		Assert.True(world.RunUntil(shown ?? (() => Application.loadedLevelName == "MainPage" && world.TopPage is MainPage), 30f), "not back in the game");
	}

	// the hub's mode of that place in GameSetting PvpFightSort, pressed from the home screen
	public static void PressMode(GameWorld world, int index)
	{
		world.Click("OnFightingPage");
		Assert.True(world.RunUntil(() => GameObject.Find("FightingPagePanelContents") != null
			&& GameObject.Find("FightingPagePanelContents").GetComponentsInChildren<PvpButton>().Length > 0), "the PvP hub did not show its modes");
		Assert.True(world.RunUntil(() => !PlayerData.Instance.IsClickBtn, 5f));
		GameObject.Find("FightingPagePanelContents").GetComponentsInChildren<PvpButton>()[index].gameObject.SendMessage("OnClick");
	}

	// the ladder's first rival challenged by its button: the battle scene loads; the battle's end reports a win
	[Fact]
	public void Rank_challenge_enters_the_battle_and_a_win_takes_the_rivals_place()
	{
		LogInAgain(m_World, "pvpfighter", me => me.Groups[5] = me.Groups[0].ToArray());
		PressMode(m_World, 0);
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<PvpItems>().Length == 4), "the ladder did not list its rivals");

		m_World.Click("ChallengeBtn");
		Assert.True(m_World.RunUntil(() => Application.loadedLevelName == "FightingPage", 10f), "the battle scene did not load");
		Assert.Equal(1, PlayerData.Instance.dailyPvpCount[(int)Pvp.PvpType.RankBattle]);
		// the cooldown of the VIP level (600 s) runs
		Assert.True(PlayerData.Instance.pvpCooldown[Pvp.PvpType.RankBattle].TotalSeconds > 500);

		// the battle's end reports the win
		bool done = false, ok = false;
		PvpRankBattle.EndRound(true, (result, msg) => { done = true; ok = result; });
		Assert.True(m_World.RunUntil(() => done), "no reply to pvp/rank_battle_result");
		Assert.True(ok);
		Assert.Equal(20, PlayerData.Instance.pvpPoint[(int)ServerPointType.OneByOne]);

		// back on the home screen, the ladder's record button lists the fight: a win
		Application.LoadLevel("MainPage");
		Assert.True(m_World.RunUntil(() => Application.loadedLevelName == "MainPage" && m_World.TopPage != null, 30f), "not back at the MainPage");
		if (!(m_World.TopPage is PvpRankBattlePage))
		{
			m_World.PageManager.PopPagesTo(0);
			m_World.PageManager.PushPage("MainPage");
			PressMode(m_World, 0);
		}
		Assert.True(m_World.RunUntil(() => m_World.TopPage is PvpRankBattlePage && UnityEngine.Object.FindObjectsOfType<PvpItems>().Length > 0), "the ladder did not show");
		m_World.Click("Record");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is RecordPage && UnityEngine.Object.FindObjectOfType<RecordItem>() != null), "the fights were not listed");
		Assert.True(UnityEngine.Object.FindObjectOfType<RecordItem>().Record.victory);
	}
}
