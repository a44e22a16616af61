// The PvP jobs beside the hub and the ladder (jobs.md 2.G): battle replays, worship, the bounty challenge's
// resets, the PvP shop and friend duel invitations, through the game's own models and pages.
using System;
using System.Linq;
using Game;
using Game.FightingRecord;
using UnityEngine;
using Xunit;

public sealed class PvpModesWorld : PvpWorld
{
	public PvpModesWorld() : base("pvpmodes") { }
}

public sealed class PvpModesJobsTests : IClassFixture<PvpModesWorld>
{
	readonly PvpModesWorld m_S;
	readonly GameWorld m_World;

	public PvpModesJobsTests(PvpModesWorld fixture)
	{
		m_S = fixture;
		m_World = fixture.World;
		Assert.True(m_World.RunUntil(() => m_World.TopPage is MainPage && !PlayerData.Instance.IsClickBtn, 5f), "not at the MainPage");
	}

	int Sent(string route)
	{
		return m_World.Requests.Count(r => r == route);
	}

	// More bounty challenges for gold, as BountyChallengePage's reset sends it: priced by Table/MoreNum row 200003.
	[Fact]
	public void Bounty_reset_takes_the_price_and_clears_the_days_challenges()
	{
		m_S.Me.Gold = 30;
		int price = CommonData.Instance.MoreNumTable.Data[200003][m_S.Me.PvpBountyResets + 1];
		PlayerData.Instance.dailyPvpCount[(int)ServerPointType.MoneyMoney] = 3;
		bool done = false;
		PvpRankBattle.ReSetChallengeCounts(() => done = true);
		Assert.True(m_World.RunUntil(() => done), "no reply to pvp/reset_battle_challenge_money");
		Assert.Equal(0, PlayerData.Instance.dailyPvpCount[(int)ServerPointType.MoneyMoney]);
		Assert.Equal(30 - price, m_S.Me.Gold);

		// the next reset costs more than is left: refused, nothing changes
		int sent = Sent("pvp/reset_battle_challenge_money");
		PlayerData.Instance.dailyPvpCount[(int)ServerPointType.MoneyMoney] = 3;
		done = false;
		PvpRankBattle.ReSetChallengeCounts(() => done = true);
		Assert.True(m_World.RunUntil(() => Sent("pvp/reset_battle_challenge_money") > sent));
		m_World.RunFor(0.5f);
		Assert.False(done);
		Assert.Equal(3, PlayerData.Instance.dailyPvpCount[(int)ServerPointType.MoneyMoney]);
		Assert.Equal(30 - price, m_S.Me.Gold);
	}

	// A card of the ladder's shop (Table/PVPShop) bought with ladder points, as PvpStorePage's buy button sends it.
	[Fact]
	public void Pvp_shop_sells_a_card_for_ladder_points()
	{
		m_S.Me.PvpPoint = 45;
		bool done = false, ok = false;
		string message = null;
		Pvp.Buy(Pvp.PvpShopType.RankBattle, 6001, (result, msg) => { done = true; ok = result; message = msg; });
		Assert.True(m_World.RunUntil(() => done), "no reply to pvp/buy");
		Assert.True(ok, message);
		Assert.Equal(15, PlayerData.Instance.pvpPoint[(int)ServerPointType.OneByOne]);
		string bought = m_S.Me.Cards.Last()[1].GetValue<string>();
		Assert.True(PlayerData.Instance.CardAlbum.ContainsKey(bought));
		Assert.Equal(200101, PlayerData.Instance.CardAlbum[bought].InfoID);

		// 15 points are not enough for a second one
		done = false;
		Pvp.Buy(Pvp.PvpShopType.RankBattle, 6001, (result, msg) => { done = true; ok = result; message = msg; });
		Assert.True(m_World.RunUntil(() => done));
		Assert.False(ok);
		Assert.Equal("not enough points", message);
		Assert.Equal(15, m_S.Me.PvpPoint);
	}

	// A friend's invitation to a live duel, as the TopFrame's poll finds it when the MainPage scene loads at login (the
	// friend list, loaded with the account's data, names the friend); the player declines.
	[Fact]
	public void Friend_duel_invitation_at_login_shows_and_a_refusal_answers_the_friend()
	{
		GameServer.Player duo = m_World.Server.AddPlayer("Duo68");
		// Duo68, a friend, invites (what his client's send_invitation leaves on the server)
		PvpBattleEntryTests.LogInAgain(m_World, "pvpmodes", me => {
			duo.Friends.Add(me.Id);
			me.Friends.Add(duo.Id);
			me.PvpInviteFrom = duo.Id;
			duo.PvpInviteTo = me.Id;
			duo.PvpInviteAnswer = 1;
		}, () => Application.loadedLevelName == "MainPage" && GameObject.Find("MsgCancelButton") != null);
		Assert.Contains("pvpInvite/ask_invitation", m_World.Requests);
		Assert.Contains("Duo68", GameObject.Find("MsgCancelButton").transform.parent.Find("Info").GetComponent<UILabel>().text);

		m_World.Click("MsgCancelButton");
		Assert.True(m_World.RunUntil(() => duo.PvpInviteAnswer == 2), "the refusal did not reach the server");
		Assert.Equal(0, m_S.Me.PvpInviteFrom);
		Assert.True(m_World.RunUntil(() => !Pvp.IsGetFriendBattle));
	}
}

// A friend's duel (job 68) leaves for the battle, so it has a world of its own.
public sealed class PvpFriendDuelTests : PvpBattleWorldTests
{
	public PvpFriendDuelTests() : base("dueller") { }

	// The inviter's side: the hub's duel mode opens the friends page on its duel tab; a friend online is invited, and
	// once he accepts the game is hosted on this machine and the battle starts.
	[Fact]
	public void Friend_duel_invitation_accepted_hosts_the_game_and_enters_the_battle()
	{
		GameServer.Player me = m_World.Server.PlayerNamed("dueller");
		GameServer.Player duo = m_World.Server.AddPlayer("Duo68c");
		duo.Friends.Add(me.Id);
		me.Friends.Add(duo.Id);
		PvpBattleEntryTests.PressMode(m_World, 4);
		Assert.True(m_World.RunUntil(() => m_World.TopPage is FriendsPage && GameObject.Find("DuelInviteBtn") != null), "the duel tab did not list the friend");
		m_World.Click("DuelInviteBtn");
		// the server marks the friend invited, then the inviter waiting: the acceptance below must come after both
		Assert.True(m_World.RunUntil(() => duo.PvpInviteFrom == me.Id && me.PvpInviteAnswer == 1), "the invitation did not reach the server");
		// what the friend's acceptance leaves on the server (pvpInvite/invited_response)
		duo.PvpInviteFrom = 0;
		me.PvpInviteAnswer = 0;
		Assert.True(m_World.RunUntil(() => Network.isServer && Application.loadedLevelName == "FightingPage", 20f), "the duel was not hosted");
		Assert.Contains("pvpInvite/end_invite_battle", m_World.Requests);
		// the game is left: its host stops advertising on the network
		PvpController.Instance.orgLoadedLevel = -1;
		Network.Disconnect();
		m_World.RunFor(0.5f);
	}
}

// Job 62's replays: with the server's setting FightingRecord on, a ladder fight is recorded as it is fought and goes up
// with its result (LZMA + Base64); the ladder's record list plays it back in the battle scene.
public sealed class PvpReplayTests : PvpBattleWorldTests
{
	public PvpReplayTests() : base("pvprecorder", w => w.Server.FightingRecord = true) { }

	public override void Dispose()
	{
		FightingRecordController.Instance.ResetModeState();
		base.Dispose();
	}

	[Fact]
	public void A_recorded_ladder_fight_is_listed_and_plays_back()
	{
		PvpBattleEntryTests.LogInAgain(m_World, "pvprecorder", me => me.Groups[5] = me.Groups[0].ToArray());
		PvpBattleEntryTests.PressMode(m_World, 0);
		Assert.True(m_World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<PvpItems>().Length == 4), "the ladder did not list its rivals");
		m_World.Click("ChallengeBtn");
		Assert.True(m_World.RunUntil(() => FightingRecordController.isRecordMode && FightingRecordController.recordState == RecordState.RecordIng, 60f), "the fight was not recorded");
		Assert.True(m_World.RunUntil(() => GameObject.Find("HomeIcon") != null, 240f), "no result shown");
		m_World.Click("HomeIcon");
		Assert.True(m_World.RunUntil(() => m_World.Requests.Contains("pvp/rank_battle_result"), 60f), "the battle reported no result");
		Assert.NotEqual("", m_World.Server.Received.Last(r => r.Key == "pvp/rank_battle_result").Value["frame_all"].ToString());
		// a second battle saved in the same session uploads its own record alone, not the first one's fields again
		FightingRecordController.Instance.CallSaveRecord(0, 1, 0, 0, 1, null);
		Assert.True(m_World.RunUntil(() => m_World.Requests.Count(r => r == "pvp/rank_battle_result") == 2, 30f), "the second battle reported no result");
		string saved = FightingRecordController.LZMADecompress(m_World.Server.Received.Last(r => r.Key == "pvp/rank_battle_result").Value["frame_all"].ToString());
		Assert.Equal(saved.IndexOf("\"f_rate\""), saved.LastIndexOf("\"f_rate\""));

		Assert.True(m_World.RunUntil(() => Application.loadedLevelName == "MainPage" && m_World.TopPage is MainPage && !PlayerData.Instance.IsClickBtn, 30f), "not back at the MainPage");
		PvpBattleEntryTests.PressMode(m_World, 0);
		Assert.True(m_World.RunUntil(() => m_World.TopPage is PvpRankBattlePage && UnityEngine.Object.FindObjectsOfType<PvpItems>().Length > 0), "the ladder did not show");
		m_World.Click("Record");
		Assert.True(m_World.RunUntil(() => m_World.TopPage is RecordPage && UnityEngine.Object.FindObjectOfType<RecordItem>() != null), "the fights were not listed");
		// its rounds were kept as they were recorded: no need to ask for them
		UnityEngine.Object.FindObjectOfType<RecordItem>().Button.gameObject.SendMessage("OnClick");
		Assert.True(m_World.RunUntil(() => Application.loadedLevelName == "FightingPage" && FightingRecordController.isPlayMode
			&& FightingRecordController.playState == PlayState.PlayIng, 60f), "the recording did not play");
		Assert.True(GameObject.Find("HUD_Replay").activeSelf);
		// its speed button: twice as fast (GameSetting PVPSpeed's second value), then back to 1x
		UILabel speed = GameObject.Find("HUD_Replay").GetComponent<HUDReplay>().SpeedLabel;
		m_World.Click("ReplaySpeed");
		Assert.True(m_World.RunUntil(() => Time.timeScale == 2f && speed.text == "2x", 20f), "the replay did not go twice as fast");
		m_World.Click("ReplaySpeed");
		Assert.True(m_World.RunUntil(() => Time.timeScale == 1f && speed.text == "1x", 20f), "the replay did not go back to 1x");
		// the opponent's recorded shield break breaks the opponent's shield
		FightingRecordController rc = FightingRecordController.Instance;
		GameObject opp = TELRIRELMainController.Instance.MainPVPOpponent;
		CharacterAttribute oppAttr = opp.GetComponent<CharacterAttribute>();
		for (int f = Time.frameCount - rc.playStartFrame + rc.frameOffset, i = 1; i <= 5; i++)
			rc.currentPlayRound.opponentRecordAction[f + i] = new RecordAction(f + i, opp.transform.position, opp.transform.forward, GamePadAction.OnBreakShield, oppAttr.HP, oppAttr.SP, oppAttr.DS, "[]");
		Assert.True(m_World.RunUntil(() => opp.GetComponent<CharAnimation>().ShieldState, 5f), "the opponent's shield did not break");

		// a round's record made by InitRecordData is still found once the next round's key is set
		long me = PlayerData.Instance.Account;
		FightingRecordController.Instance.SetCurrentRecordKey(1, 0, 1, me, 6001, "12:00");
		FightingRecordController.Instance.InitRecordData();
		FightingRecordController.Instance.SetCurrentRecordKey(1, 0, 2, me, 6001, "12:00");
		Assert.True(FightingRecordController.Instance.SetCurrentRecordRound(new RoundKey(1, 0, 1, me, 6001, "12:00")));
		FightingRecordController.Instance.ResetCurrentRecordRound();
	}
}
