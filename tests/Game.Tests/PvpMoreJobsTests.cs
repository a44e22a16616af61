// More PvP jobs (jobs.md 2.G): the PvP shop's reset, the bounty challenge (job 63), real-time (66) and cross-server
// PvP (67), from their pages where the views are in, else through the game's own models as their pages call them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Game;
using UnityEngine;
using Xunit;

public sealed class PvpMoreWorld : PvpWorld
{
	public PvpMoreWorld() : base("pvpmore") { }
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
}

public sealed class PvpBountyFightTests : PvpBattleWorldTests
{
	public PvpBountyFightTests() : base("bountyfighter") { }

	// The bounty challenge from the hub, open at level 20: its stages listed; a stage's fight refused while the
	// bounty team (group 7) is not set; the team set on its page (BCContingentPage), then refused for the stake.
	[Fact]
	public void Bounty_opens_from_the_hub_and_refuses_a_stage_without_a_team()
	{
		PvpBattleEntryTests.LogInAgain(m_World, "bountyfighter", me => me.Level = 20);
		PvpBattleEntryTests.PressMode(m_World, 2);
		Assert.True(m_World.RunUntil(() => m_World.TopPage is BountyChallengePage && UnityEngine.Object.FindObjectsOfType<BountyItem>().Length > 0), "the bounty challenge did not show its stages");
		Assert.True(m_World.RunUntil(() => m_World.Requests.Contains("pvp/get_rank_battle_money_surpass_data")), "the bounty data was not asked for");
		m_World.Click("BountyFightBtn");
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIMessageBox>() != null), "no message about the team");
		Assert.DoesNotContain("pvp/rank_battle_money_select_target", m_World.Requests);
		m_World.Click("MsgOkButton");

		// the team button: the bounty team page (BCContingentPage), its auto-fill, and back (the team saved)
		Assert.True(m_World.RunUntil(() => !PlayerData.Instance.IsClickBtn && UnityEngine.Object.FindObjectOfType<UIMessageBox>() == null, 5f), "the message stayed");
		m_World.Click("EditPvpBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is BCContingentPage && GameObject.Find("AutoBtn") != null), "the bounty team page did not show");
		Assert.True(m_World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 5f));
		m_World.Click("AutoBtn");
		Assert.True(m_World.RunUntil(() => PlayerData.Instance.CardGroupList[Pvp.MoneyGroupId][0] != string.Empty), "the team was not filled");
		Assert.True(m_World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 5f));
		m_World.Click("LeftBtn");
		GameServer.Player me = m_World.Server.PlayerNamed("bountyfighter");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is BountyChallengePage && me.Groups[Pvp.MoneyGroupId][0] != ""), "the team was not saved");
		Assert.True(m_World.RunUntil(() => GameObject.Find("BountyFightBtn") != null && !PlayerData.Instance.IsClickBtn), "the bounty page did not come back");
		// the team is set: the stage is refused for its stake now (no bounty coins yet)
		m_World.Click("BountyFightBtn");
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIMessageBox>() != null
			&& UnityEngine.Object.FindObjectOfType<UIMessageBox>().infomationLabel.GetComponent<UILabel>().text == CommonData.Instance.TranslatedString(5001713)), "no message about the stake");
		Assert.DoesNotContain("pvp/rank_battle_money_select_target", m_World.Requests);
	}

	// A bounty stage's fight from its button, with the team set and the coins for the stake: the choice of rival
	// (BountyChallengeChoiceMBox) lists the stage's three rivals, a row's fight button stakes the stage's bet
	// (Table/BountyRule) and enters the battle scene; the heroes fight a round each, both sides changing fighters,
	// to the result (three rounds), whose leave button sends it: a win pays back twice the bet and passes the stage.
	[Fact]
	public void Bounty_fight_chooses_a_rival_stakes_the_bet_and_is_fought_to_its_result()
	{
		PvpBattleEntryTests.LogInAgain(m_World, "bountyfighter", p =>
		{
			p.Level = 20;
			p.PvpBountyCoin = 300;
			p.Groups[Pvp.MoneyGroupId] = p.Groups[0].ToArray();
		});
		GameServer.Player me = m_World.Server.PlayerNamed("bountyfighter");
		int bet = CommonData.Instance.BountyRuleDataTable.Data[1].BountyBet;
		PvpBattleEntryTests.PressMode(m_World, 2);
		BountyItem stage = null;
		Assert.True(m_World.RunUntil(() => m_World.TopPage is BountyChallengePage
			&& (stage = UnityEngine.Object.FindObjectsOfType<BountyItem>().FirstOrDefault(i => i.stageLevel == 1)) != null && !PlayerData.Instance.IsClickBtn), "the bounty challenge did not show its first stage");
		stage.transform.Find("BountyFightBtn").gameObject.SendMessage("OnClick");

		BountyChallengeChoiceItem[] rivals = null;
		Assert.True(m_World.RunUntil(() => (rivals = UnityEngine.Object.FindObjectsOfType<BountyChallengeChoiceItem>()).Length == 3 && rivals[0].Btn.activeInHierarchy), "the choice of rival did not list the stage's rivals");
		Assert.Contains("pvp/rank_battle_money_select_target", m_World.Requests);
		// each row shows its rival's strongest card under that card's own id
		foreach (BountyChallengeChoiceItem r in rivals)
		{
			Card shown = r.CardBtn.GetComponent<CardButton>().ButtonCard;
			Assert.Equal(shown.InfoID, PvpRankBattle.DicBCMember.Values.SelectMany(l => l).First(d => d != null && d.CardID == shown.ID).InfoID);
		}
		long target = PvpRankBattle.BCMemberList[1].AccountID;
		BountyChallengeChoiceItem row = rivals.First(r => r.transform.Find("Name").GetComponent<UILabel>().text == PvpRankBattle.BCMemberList[1].Name);
		Assert.True(m_World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 5f));
		row.Btn.SendMessage("OnClick");
		Assert.True(m_World.RunUntil(() => me.PvpBountyCoin == 300 - bet, 10f), "the stake was not taken");
		Assert.True(m_World.RunUntil(() => Application.loadedLevelName == "FightingPage", 10f), "the battle scene did not load");
		Assert.Equal(target, PvpRankBattle.opponent.accountId);

		Assert.True(m_World.RunUntil(() => GameObject.Find("PVPFinish_EN(Clone)/LeaveButton") != null
			|| GameObject.Find("PVPLose_EN(Clone)/LeaveButton") != null, 300f), "the bounty fight showed no result to leave");
		int[] score = TELRIRELMainController.Instance._PvpScore;
		Assert.Equal(3, score[0] + score[1]);
		bool won = GameObject.Find("PVPFinish_EN(Clone)") != null;
		Assert.Equal(won, score[0] < score[1]);
		// the result's coins count up to twice the bet on a win, minus the bet on a loss
		UILabel coins = GameObject.Find((won ? "PVPFinish_EN(Clone)" : "PVPLose_EN(Clone)") + "/MoneyLabel").GetComponent<UILabel>();
		string counted = won ? (2 * bet).ToString("N0") : "-" + bet.ToString("N0");
		Assert.True(m_World.RunUntil(() => coins.text == counted, 10f), "the coins counted to " + coins.text);
		m_World.Click((won ? "PVPFinish_EN(Clone)" : "PVPLose_EN(Clone)") + "/LeaveButton");
		Assert.True(m_World.RunUntil(() => m_World.Requests.Contains("pvp/rank_battle_result_money"), 60f), "the fight's result was not sent");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is BountyChallengePage, 60f), "the bounty page did not come back");
		Assert.Equal(won ? 300 + bet : 300 - bet, me.PvpBountyCoin);
		Assert.Equal(won ? 1 : 0, me.PvpBountyPassed);
	}
}

// Real-time ranked PvP (job 66) leaves for its own scene and then the battle, so it has a world of its own.
public sealed class PvpRealTimeTests : PvpBattleWorldTests
{
	public PvpRealTimeTests() : base("realtimer") { }

	// From the hub: the season page, then the search; no one answers on the network, so the server's opponent
	// comes as the code's fallback; the roles are picked (auto, OK) round by round up to the battle, whose end
	// reports the win to the round.
	[Fact]
	public void Real_time_match_falls_back_to_the_servers_opponent_and_reaches_the_battle()
	{
		PvpBattleEntryTests.PressMode(m_World, 3);
		Assert.True(m_World.RunUntil(() => m_World.TopPage is RealTimePage && GameObject.Find("StartBtn") != null), "the real-time page did not show");
		Assert.Contains("pvp/rank_battle_data_realtime", m_World.Requests);
		m_World.Click("StartBtn");
		Assert.True(m_World.RunUntil(() => Application.loadedLevelName == "RealTimeScene" && GameObject.Find("AutoBtn") != null, 10f), "the role choice did not show");
		Assert.True(m_World.RunUntil(() => m_World.Requests.Contains("pvp/rank_battle_challenge_realtime_player_vs_player"), 20f), "no fallback opponent");
		GameServer.Player me = m_World.Server.PlayerNamed("realtimer");
		Assert.Equal(6001, me.RtTarget);
		Assert.Equal(1, me.RtTickets);
		Assert.True(m_World.RunUntil(() =>
		{
			RealTimeSelectRolePanelContents picks = UnityEngine.Object.FindObjectOfType<RealTimeSelectRolePanelContents>();
			if (picks != null && picks.OkBtn.gameObject.activeInHierarchy && picks.OkBtn.isEnabled && !picks.Block.activeSelf)
			{
				picks.AutoBtn.SendMessage("OnClick");
				picks.OkBtn.SendMessage("OnClick");
			}
			return UnityEngine.Object.FindObjectOfType<TELRIRELMainController>() != null;
		}, 120f), "the battle did not start");

		PvpRankBattle.EndRound(true);
		Assert.True(m_World.RunUntil(() => me.RtWins == 1), "no reply to pvp/rank_battle_result_realtime");
		Assert.Equal(20, me.RtPoint);
	}
}

// Cross-server PvP (job 67) from the home screen's button, offered from level 41.
public sealed class PvpCrossServerTests : PvpBattleWorldTests
{
	public PvpCrossServerTests() : base("crosser") { }

	// The season's page with the player's standing; a battle is refused while the two squads (six cards) are not full.
	[Fact]
	public void Cross_server_page_opens_and_refuses_a_battle_without_both_squads()
	{
		PvpBattleEntryTests.LogInAgain(m_World, "crosser", me => me.Level = 41);
		OpenCrossPage(m_World);
		Assert.Contains("crossserver/pvp_get_data", m_World.Requests);
		m_World.Click("CrossBattleBtn");
		Assert.True(m_World.RunUntil(() => GameObject.Find("MsgOkButton") != null), "no message about the squads");
		Assert.DoesNotContain("crossserver/pvp_challenge", m_World.Requests);
	}

	// With both squads set (six cards) and a rival of another server with his, a battle: the rival is found, the
	// RealTimeScene's search page shows both squads and the heroes fight it by themselves to its result, which is
	// sent and shown (a win raises the score by 20).
	[Fact]
	public void Cross_server_battle_finds_a_rival_and_reaches_the_battle()
	{
		GameServer.Player rival = m_World.Server.AddPlayer("Cross67", 2);
		PvpBattleEntryTests.LogInAgain(m_World, "crosser", me =>
		{
			me.Level = 41;
			foreach (JsonArray card in me.Cards.ToList())
				me.Cards.Add(PvpCopy(card, Guid.NewGuid().ToString()));
			me.Groups[5] = me.Cards.Select(c => c[1].GetValue<string>()).Take(6).Concat(new[] { "" }).ToArray();
			foreach (JsonArray card in me.Cards)
				rival.Cards.Add(PvpCopy(card, Guid.NewGuid().ToString()));
			rival.CrossForward = rival.Cards.Take(3).Select(c => c[1].GetValue<string>()).ToArray();
			rival.CrossRear = rival.Cards.Skip(3).Take(3).Select(c => c[1].GetValue<string>()).ToArray();
		});
		OpenCrossPage(m_World);
		m_World.Click("CrossBattleBtn");
		Assert.True(m_World.RunUntil(() => Application.loadedLevelName == "RealTimeScene" && UnityEngine.Object.FindObjectOfType<CrossPvpSearchEnemyPageContent>() != null, 15f), "the search did not show");
		Assert.Equal("Cross67", PvpRankBattle.opponent.name);
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectOfType<TELRIRELMainController>() != null, 30f), "the battle did not start");

		Assert.True(m_World.RunUntil(() => GameObject.Find("CrossPvpInfo/Score") != null, 300f), "the battle showed no result");
		Assert.Contains("crossserver/pvp_result", m_World.Requests);
		GameServer.Player me = m_World.Server.PlayerNamed("crosser");
		Assert.Equal(1, me.CrossWins + me.CrossLosses);
		Assert.Equal(me.CrossWins == 1 ? "20" : "0", GameObject.Find("CrossPvpInfo/Score").GetComponent<UILabel>().text);
	}

	// the home screen's top button of the cross-server kind (MainPage SetBtnType 12), pressed once the home screen
	// has settled (its top buttons are made again as the login's replies come in)
	public static void OpenCrossPage(GameWorld world)
	{
		Assert.True(world.RunUntil(() =>
		{
			GameObject button = GameObject.Find("012");
			if (button != null && !PlayerData.Instance.IsClickBtn && !(world.TopPage is CrossPvpPage))
				button.SendMessage("OnClick");
			return world.TopPage is CrossPvpPage && GameObject.Find("CrossBattleBtn") != null;
		}, 20f), "the cross-server page did not show");
	}

	static JsonArray PvpCopy(JsonArray card, string id)
	{
		JsonArray copy = (JsonArray)JsonNode.Parse(card.ToJsonString());
		copy[1] = id;
		return copy;
	}
}

// Job 65, escort, from the hub's mode 5: the player's cart sent out through the cart choice, its guards and its team
// (refused while the team has no lead), then a cart of the road attacked and the attack's result.
public sealed class PvpEscortTests : PvpBattleWorldTests
{
	readonly System.Reflection.FieldInfo m_ApplyPeriod = typeof(GameSettings).GetField("carApplyPeriod", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

	public PvpEscortTests() : base("escorter") { }

	public override void Dispose()
	{
		m_ApplyPeriod.SetValue(GameSettings.Instance, null);
		base.Dispose();
	}

	void PressWhenOn(string name)
	{
		Assert.True(m_World.RunUntil(() => GameObject.Find(name) != null && !PlayerData.Instance.IsClickBtn
			&& (GameObject.Find(name).GetComponent<UIButton>() == null || GameObject.Find(name).GetComponent<UIButton>().isEnabled)), name + " is not there to press");
		m_World.Click(name);
	}

	[Fact]
	public void A_cart_goes_out_with_its_team_and_a_cart_of_the_road_is_attacked()
	{
		// another player's cart on the road
		GameServer.Player me = m_World.Server.PlayerNamed("escorter");
		GameServer.Player carter = m_World.Server.AddPlayer("Carter");
		carter.Cards.AddRange(me.Cards.Select(c => { JsonArray copy = (JsonArray)JsonNode.Parse(c.ToJsonString()); copy[1] = Guid.NewGuid().ToString(); return copy; }));
		carter.PvpEscortTeam = carter.Cards.Take(3).Select(c => c[1].GetValue<string>()).ToArray();
		carter.PvpEscortOut = true;
		carter.PvpEscortPower = carter.PvpEscortHp = carter.PvpEscortMaxHp = 1000;
		// a count a guard of Table/BodyGuard, as a cart sent from the page has them (here none hired); the attack's battle
		// reads them (PreloadEnemy)
		carter.PvpEscortGuards = new int[CommonData.Instance.BodyGuardTable.Data.Count];
		carter.PvpEscortEnd = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 600;
		// the sign-up hours (GameSetting CarApplyPeriod) all day long, for this test
		m_ApplyPeriod.SetValue(GameSettings.Instance, new List<List<string>> { new List<string> { "00:00:00", "23:59:59" } });

		PvpBattleEntryTests.PressMode(m_World, 5);
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<EscortItem>().Any(i => i.NameLabel.text == "Carter")), "the road did not show Carter's cart");
		PressWhenOn("ProtectionSelectBtn");
		// a roll for a better cart (the first is free), then on
		PressWhenOn("EscortSelectBtn");
		PressWhenOn("EscortNextBtn");
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<EscortTool>().Length == CommonData.Instance.BodyGuardTable.Data.Count), "the guards were not offered");
		// no tokens: a guard's add button says so in a tip above the list
		PressWhenOn("AddBtn");
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<AllTip>().Any(t => t.InfoLabel.text == CommonData.Instance.TranslatedString(5068211) && t.GetComponent<UIPanel>().depth == 50)), "no tip of the tokens");
		PressWhenOn("EscortToolsOKBtn");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is ContingentPage && GameObject.Find("FinishBtn") != null), "the escort team page did not show");
		// no lead card: refused
		PressWhenOn("FinishBtn");
		Assert.True(m_World.RunUntil(() => GameObject.Find("MsgOkButton") != null), "no refusal without a lead");
		Assert.DoesNotContain("pvp/set_escort_start", m_World.Requests);
		m_World.Click("MsgOkButton");
		PressWhenOn("AutoBtn");
		PressWhenOn("FinishBtn");
		Assert.True(m_World.RunUntil(() => me.PvpEscortOut && m_World.TopPage is EscortPage && UnityEngine.Object.FindObjectOfType<EscortPanelContents>() != null
			&& UnityEngine.Object.FindObjectOfType<EscortPanelContents>().SelfCarState.activeSelf), "the cart did not go out");
		Assert.Contains(me.Cards, c => c[1].GetValue<string>() == me.PvpEscortTeam[0]);

		// the cart's time is up (GameSetting CarGuardTime, here passed on the server): back on the page, the same
		// button collects its silver (GameSetting CarMoney of its type)
		me.PvpEscortEnd = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1;
		int silver = me.Silver;
		m_World.PageManager.PopPagesTo(0);
		m_World.PageManager.PushPage("MainPage");
		PvpBattleEntryTests.PressMode(m_World, 5);
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectOfType<EscortPanelContents>() != null
			&& UnityEngine.Object.FindObjectOfType<EscortPanelContents>().ProtectionSelectBtn.onClick.Count > 0), "escort did not show again");
		PressWhenOn("ProtectionSelectBtn");
		Assert.True(m_World.RunUntil(() => !me.PvpEscortOut), "the cart's silver was not collected");
		Assert.True(me.Silver > silver);
		Assert.True(m_World.RunUntil(() => GameObject.Find("DragRewardBox(Clone)") != null || UnityEngine.Object.FindObjectOfType<DragRewardBox>() != null), "the reward was not shown");

		// Carter's cart attacked with a team of the team page
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<EscortItem>().Any(i => i.NameLabel.text == "Carter") && !PlayerData.Instance.IsClickBtn), "the road did not show Carter's cart again");
		UnityEngine.Object.FindObjectsOfType<EscortItem>().First(i => i.NameLabel.text == "Carter").Btn.SendMessage("OnClick");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is ContingentPage && GameObject.Find("FinishBtn") != null), "the attack's team page did not show");
		PressWhenOn("AutoBtn");
		PressWhenOn("FinishBtn");
		Assert.True(m_World.RunUntil(() => Application.loadedLevelName == "FightingPage", 30f), "the attack did not start");
		Assert.Equal(carter.Id, me.PvpEscortTarget);
		Assert.Equal("Carter", Pvp.opponent.name);

		// the battle's own end sends the damage; the result (ItemListBattleResult) shows the silver the server gave, and
		// its back button returns to the road
		silver = me.Silver;
		Assert.True(m_World.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELFightingState.Instance != null, 30f), "the battle did not load");
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectOfType<ItemListBattleResult>() != null, 60f), "the attack's result did not show");
		Assert.True(me.Silver > silver);
		Assert.Equal((me.Silver - silver).ToString(), UnityEngine.Object.FindObjectOfType<ItemListBattleResult>().pTotalCount.text);
		Assert.Contains(carter.PvpEscortAttacks, a => a.Attacker == me.Id);
		m_World.Click("EscortResultBackBtn");
		Assert.True(m_World.RunUntil(() => Application.loadedLevelName == "MainPage" && m_World.TopPage is EscortPage, 30f), "not back on the road");
	}
}
