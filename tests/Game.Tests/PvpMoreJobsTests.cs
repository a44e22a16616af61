// More PvP jobs (jobs.md 2.G): the PvP shop's reset, cross-server PvP (job 67) and the bounty challenge's fight (job 63),
// through the game's own models and message handler as their pages call them.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Game;
using UnityEngine;
using Xunit;

public sealed class PvpMoreWorld : IDisposable
{
	public readonly GameWorld World;

	public PvpMoreWorld()
	{
		World = GameWorld.Start();
		World.LoginNewPlayer("pvpmore");
	}

	public GameServer.Player Me { get { return World.Server.PlayerNamed("pvpmore"); } }

	public void Dispose()
	{
		World.Dispose();
	}
}

public sealed class PvpMoreJobsTests : IClassFixture<PvpMoreWorld>
{
	readonly PvpMoreWorld m_S;
	readonly GameWorld m_World;

	public PvpMoreJobsTests(PvpMoreWorld fixture)
	{
		m_S = fixture;
		m_World = fixture.World;
	}

	// The ladder shop's reset button, as PvpStorePage sends it: the price of Table/MoreNum row 200001, bought counters cleared.
	[Fact]
	public void Pvp_shop_reset_takes_the_price_and_counts_the_reset()
	{
		m_S.Me.Gold = 15;
		m_S.Me.PvpShopBought[6001] = 1;
		int price = CommonData.Instance.MoreNumTable.GetMoreNumData(200001)[1];
		bool done = false, ok = false;
		Pvp.ResetShop(Pvp.PvpShopType.RankBattle, true, (result, msg) => { done = true; ok = result; });
		Assert.True(m_World.RunUntil(() => done), "no reply to pvp/reset_shop");
		Assert.True(ok);
		Assert.Equal(1, PlayerData.Instance.pvpShop.ResetCount(Pvp.PvpShopType.RankBattle));
		Assert.Equal(15 - price, PlayerData.Instance.GoldCoin);
		Assert.False(m_S.Me.PvpShopBought.ContainsKey(6001));

		// the next reset costs more than is left
		done = false;
		Pvp.ResetShop(Pvp.PvpShopType.RankBattle, true, (result, msg) => { done = true; ok = result; });
		Assert.True(m_World.RunUntil(() => done));
		Assert.False(ok);
		Assert.Equal(1, PlayerData.Instance.pvpShop.ResetCount(Pvp.PvpShopType.RankBattle));
		Assert.Equal(15 - price, m_S.Me.Gold);
	}

	// Cross-server PvP as CrossPvpPage drives it: the team saved, a search that finds nobody, then a rival found,
	// the fight's result on the leaderboard, the daily limit and a bought extra fight.
	[Fact]
	public void Cross_pvp_saves_the_team_finds_a_rival_and_ranks_the_result()
	{
		MessageHandler handler = GameApp.Instance.MsgHandler;
		string[] mine = PlayerData.Instance.CardAlbum.Keys.Take(2).ToArray();
		WebMsg reply = null;
		handler.Listener.OnCrossPvpSaveGroup = m => reply = m;
		handler.cross_pvp_save_group(mine.Take(1).ToList(), mine.Skip(1).ToList(), 1234);
		Assert.True(m_World.RunUntil(() => reply != null), "no reply to crossserver/pvp_save_group");
		Assert.True(((cross_pvp_save_group)reply)._result);
		Assert.Equal(mine.Take(1), m_S.Me.CrossForward);

		// nobody else has a team yet
		reply = null;
		handler.Listener.OnCrossPvpChallenge = m => reply = m;
		handler.cross_pvp_challenge(-1);
		Assert.True(m_World.RunUntil(() => reply != null), "no reply to crossserver/pvp_challenge");
		Assert.True(((cross_pvp_challenge)reply).search_no_target);

		GameServer.Player rival = m_World.Server.AddPlayer("Cross67", 2);
		JsonArray card = (JsonArray)JsonNode.Parse(m_S.Me.Cards[0].ToJsonString());
		rival.Cards.Add(card);
		rival.CrossForward = new[] { card[1].GetValue<string>() };
		reply = null;
		handler.cross_pvp_challenge(-1);
		Assert.True(m_World.RunUntil(() => reply != null));
		cross_pvp_challenge found = (cross_pvp_challenge)reply;
		Assert.False(found.search_no_target);
		PvpRankBattle.SetCrossServerPvpEnemy(found._target_data, found._target_battle_group, found._target_cards);
		Assert.Equal("Cross67", PvpRankBattle.opponent.name);
		Assert.Equal(card[1].GetValue<string>(), PvpRankBattle.opponent.cards[0].ID);

		// a win (sent as 0) raises the score
		reply = null;
		handler.Listener.OnCrossPvpResult = m => reply = m;
		handler.cross_pvp_result(0);
		Assert.True(m_World.RunUntil(() => reply != null), "no reply to crossserver/pvp_result");
		cross_pvp_result result = (cross_pvp_result)reply;
		Assert.Equal(1, result.daily_count);
		Assert.Equal(20, result._self_leaderboard.GetField("score").l);
		Assert.Equal(1, result._self_leaderboard.GetField("rank").l);

		reply = null;
		handler.Listener.OnCrossPvpLeaderboard = m => reply = m;
		handler.cross_pvp_get_leaderboard_data();
		Assert.True(m_World.RunUntil(() => reply != null), "no reply to crossserver/pvp_get_leaderboard_data");
		cross_pvp_get_leaderboard_data board = (cross_pvp_get_leaderboard_data)reply;
		PvpRankBattle.SetCrossPvpLeaderboard(board._self_data, board._leaderboard_data);
		Assert.Equal(20, PvpRankBattle.RBcrossPvpSelfData.Point);
		Assert.Equal("Cross67", PvpRankBattle.RBCrossPvpDic[2].Single().Name);

		// the second fight of the day, given up; a third needs a bought one
		reply = null;
		handler.Listener.OnCrossPvpChallenge = m => reply = m;
		handler.cross_pvp_challenge(-1);
		Assert.True(m_World.RunUntil(() => reply != null));
		handler.Listener.OnCrossPvpGiveUp = m => { };
		handler.cross_pvp_give_up();
		Assert.True(m_World.RunUntil(() => m_S.Me.CrossLosses == 1), "no give-up");
		Assert.Equal(15, m_S.Me.CrossScore);
		reply = null;
		handler.cross_pvp_challenge(-1);
		Assert.True(m_World.RunUntil(() => reply != null));
		Assert.False(((cross_pvp_challenge)reply)._result);

		m_S.Me.Gold = 10;
		reply = null;
		handler.Listener.OnCrossPvpBuyCount = m => reply = m;
		handler.cross_pvp_buy_count();
		Assert.True(m_World.RunUntil(() => reply != null), "no reply to crossserver/pvp_buy_count");
		Assert.Equal(1, ((cross_pvp_buy_count)reply)._buy_count);
		Assert.Equal(0, m_S.Me.Gold);
		reply = null;
		handler.Listener.OnCrossPvpChallenge = m => reply = m;
		handler.cross_pvp_challenge(-1);
		Assert.True(m_World.RunUntil(() => reply != null));
		Assert.True(((cross_pvp_challenge)reply)._result);
	}
}

public sealed class PvpBountyFightTests : IDisposable
{
	readonly GameWorld m_World;

	public PvpBountyFightTests()
	{
		m_World = GameWorld.Start();
		m_World.LoginNewPlayer("bountyfighter");
	}

	public void Dispose()
	{
		m_World.Dispose();
	}

	// The bounty challenge from the hub, open at level 20: its stages listed; a stage's fight refused while the
	// bounty team (group 7) is not set.
	[Fact]
	public void Bounty_opens_from_the_hub_and_refuses_a_stage_without_a_team()
	{
		PvpBattleEntryTests.LogInAgain(m_World, "bountyfighter", me => me.Level = 20);
		PvpBattleEntryTests.PressMode(m_World, 2);
		Assert.True(m_World.RunUntil(() => m_World.TopPage is BountyChallengePage && UnityEngine.Object.FindObjectsOfType<BountyItem>().Length > 0), "the bounty challenge did not show its stages");
		Assert.Contains("pvp/get_rank_battle_money_surpass_data", m_World.Requests);
		m_World.Click("BountyFightBtn");
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIMessageBox>() != null), "no message about the team");
		Assert.DoesNotContain("pvp/rank_battle_money_select_target", m_World.Requests);
	}

	// A bounty stage as BountyChallengePage runs it: its rivals listed, the stage's bet (Table/BountyRule) staked on
	// a fight that enters the battle scene, and a win paying back twice the bet and passing the stage.
	[Fact]
	public void Bounty_fight_stakes_the_bet_and_a_win_passes_the_stage()
	{
		GameServer.Player me = m_World.Server.PlayerNamed("bountyfighter");
		me.PvpBountyCoin = 300;
		int bet = CommonData.Instance.BountyRuleDataTable.Data[1].BountyBet;
		bool done = false, ok = false;
		PvpRankBattle.GetMoneyChallengeList(1, () => done = true);
		Assert.True(m_World.RunUntil(() => done), "no reply to pvp/rank_battle_money_select_target");
		Assert.Equal(3, PvpRankBattle.BCMemberList.Count);
		long target = PvpRankBattle.BCMemberList[0].AccountID;

		// the third stage's bet is more than the coins
		done = false;
		PvpRankBattle.StartRoundMoney(3, (int)target, (result, msg) => { done = true; ok = result; });
		Assert.True(m_World.RunUntil(() => done));
		Assert.False(ok);
		Assert.Equal(300, me.PvpBountyCoin);

		PvpRankBattle.GetMoneyChallengeList(1, () => done = true);
		done = false;
		Assert.True(m_World.RunUntil(() => done));
		Pvp.rule = Pvp.PvpRule.MoneyMoney;
		PvpRankBattle.StageLevel = 1;
		done = false;
		PvpRankBattle.StartRoundMoney(1, (int)target, (result, msg) => { done = true; ok = result; }, () => { });
		Assert.True(m_World.RunUntil(() => done), "no reply to pvp/rank_battle_challenge_money");
		Assert.True(ok);
		Assert.Equal(300 - bet, me.PvpBountyCoin);
		Assert.Equal(target, PvpRankBattle.opponent.accountId);
		Assert.True(m_World.RunUntil(() => Application.loadedLevelName == "FightingPage", 10f), "the battle scene did not load");

		done = false;
		PvpRankBattle.EndRound(true, (result, msg) => { done = true; ok = result; });
		Assert.True(m_World.RunUntil(() => done), "no reply to pvp/rank_battle_result_money");
		Assert.True(ok);
		Assert.Equal(300 + bet, PlayerData.Instance.pvpPoint[(int)ServerPointType.MoneyMoney]);
		Assert.Equal(1, PlayerData.Instance.unResetPvpValue[(int)ServerPointType.MoneyMoney]);
	}
}
