// The PvP jobs beside the hub and the ladder (jobs.md 2.G): battle replays, worship, the bounty challenge's
// resets, the PvP shop and friend duel invitations, through the game's own models and pages.
using System;
using System.Linq;
using Game;
using Game.FightingRecord;
using UnityEngine;
using Xunit;

public sealed class PvpModesWorld : IDisposable
{
	public readonly GameWorld World;

	public PvpModesWorld()
	{
		World = GameWorld.Start();
		World.LoginNewPlayer("pvpmodes");
	}

	public GameServer.Player Me { get { return World.Server.PlayerNamed("pvpmodes"); } }

	public void Dispose()
	{
		World.Dispose();
	}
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

	// A ladder fight recorded by the battle's recorder goes up with the result (LZMA + Base64) and comes back
	// through the replay request, frame by frame.
	[Fact]
	public void Replay_uploaded_with_the_ladder_result_comes_back_frame_by_frame()
	{
		bool done = false, ok = false;
		PvpRankBattle.GetData((result, msg) => done = true);
		Assert.True(m_World.RunUntil(() => done), "no reply to pvp/get_rank_battle_data");
		Pvp.Player rival = PvpRankBattle.AllOpponents.Cast<Pvp.Player>().OrderBy(o => o.rank).Last();
		string lockTime = null;
		GameApp.Instance.MsgHandler.Send("pvp/rank_battle_challenge", new { targetaccountid = rival.accountId, targetrank = rival.rank, spendmoney = false },
			json => lockTime = new CJsonValue(json).Get<string>("locktime"));
		Assert.True(m_World.RunUntil(() => lockTime != null), "no reply to pvp/rank_battle_challenge");

		// what the battle records: one action and one sample of each side
		FightingRecordController recorder = FightingRecordController.Instance;
		long me = PlayerData.Instance.Account;
		recorder.SetCurrentRecordKey(PvpRankBattle.OneByOneId, (int)Pvp.PvpRule.OneByOne, 1, me, rival.accountId, lockTime);
		recorder.SetRecordStartFrame();
		recorder.RecordKeyframeAction(true, Time.frameCount, new Vector3(1, 0, 2), Vector3.forward, GamePadAction.DoAttack, 90, 40, 0);
		recorder.RecordKeyframeData(true, Time.frameCount, new Vector3(1, 0, 2), Vector3.forward, 3, 90, 40, 0, 60);
		recorder.RecordKeyframeAction(false, Time.frameCount, new Vector3(-1, 0, -2), Vector3.back, GamePadAction.DoDodge, 70, 10, 0);
		recorder.RecordKeyframeData(false, Time.frameCount, new Vector3(-1, 0, -2), Vector3.back, 2, 70, 10, 0, 60);

		recorder.CallSaveRecord(rival.accountId, 1, 2, 3, rival.rank, (result, msg) => { done = true; ok = result; });
		done = false;
		Assert.True(m_World.RunUntil(() => done), "no reply to pvp/rank_battle_result");
		Assert.True(ok);
		Assert.NotEqual("", m_World.Server.Received.Last(r => r.Key == "pvp/rank_battle_result").Value["frame_all"].ToString());

		GetFightingRecord replay = null;
		MessageHandler.Instance.getFightingRecord(new RoundKey(PvpRankBattle.OneByOneId, (int)Pvp.PvpRule.OneByOne, 1, me, rival.accountId, lockTime), msg => replay = msg);
		Assert.True(m_World.RunUntil(() => replay != null), "no reply to record/get_fighting_record_frames");
		Assert.True(replay.m_Result);
		Assert.Equal(GamePadAction.DoAttack, replay.m_frame_action.Single().action);
		Assert.Equal(new Vector3(1, 0, 2), replay.m_frame_action.Single().position);
		Assert.Equal(90, replay.m_frame_data.Single().hp);
		Assert.Equal(GamePadAction.DoDodge, replay.m_frame_opp_action.Single().action);
		Assert.Equal(70, replay.m_frame_opp_data.Single().hp);

		// another round has no recording
		replay = null;
		MessageHandler.Instance.getFightingRecord(new RoundKey(PvpRankBattle.OneByOneId, (int)Pvp.PvpRule.OneByOne, 2, me, rival.accountId, lockTime), msg => replay = msg);
		Assert.True(m_World.RunUntil(() => replay != null));
		Assert.False(replay.m_Result);
		Assert.Empty(replay.m_frame_action);
	}

	// Worship of a player of the top ten, as RankTopPage's button sends it: the points of Table/WorshipPoint, once a day.
	[Fact]
	public void Worship_of_the_top_player_gives_the_tables_points_once_a_day()
	{
		bool done = false;
		PvpRankBattle.GetTopList((result, msg) => done = true);
		Assert.True(m_World.RunUntil(() => done), "no reply to pvp/get_rank_battle_top");
		Pvp.Player top = PvpRankBattle.topList.Cast<Pvp.Player>().First(p => p.rank == 1);
		int before = m_S.Me.PvpPoint;

		rank_battle_worshiper reply = null;
		GameApp.Instance.MsgHandler.Listener.Onrank_battle_worshiper = msg => reply = (rank_battle_worshiper)msg;
		GameApp.Instance.MsgHandler.rank_battle_worshiper(top.accountId, top.rank);
		Assert.True(m_World.RunUntil(() => reply != null), "no reply to pvp/rank_battle_worshiper");
		Assert.True(reply._result);
		Assert.Equal(before + CommonData.Instance.WorshipPointTable.Data[1].GetPoint, m_S.Me.PvpPoint);

		reply = null;
		GameApp.Instance.MsgHandler.rank_battle_worshiper(top.accountId, top.rank);
		Assert.True(m_World.RunUntil(() => reply != null));
		Assert.False(reply._result);
		Assert.Equal(before + CommonData.Instance.WorshipPointTable.Data[1].GetPoint, m_S.Me.PvpPoint);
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

	// A friend's invitation to a live duel, as the TopFrame's poll finds it; the player declines.
	[Fact]
	public void Friend_duel_invitation_shows_and_a_refusal_answers_the_friend()
	{
		GameServer.Player duo = m_World.Server.AddPlayer("Duo68");
		duo.Friends.Add(m_S.Me.Id);
		m_S.Me.Friends.Add(duo.Id);
		WebMsg contacts = null;
		GameApp.Instance.MsgHandler.GetContactList(m => contacts = m);
		Assert.True(m_World.RunUntil(() => contacts != null), "no reply to contact/contactList");
		// Duo68 invites (what his client's send_invitation leaves on the server)
		m_S.Me.PvpInviteFrom = duo.Id;
		duo.PvpInviteTo = m_S.Me.Id;
		duo.PvpInviteAnswer = 1;

		Main.Instance.topFrame.AskFriendConnectBattleCoroutineEnable(true);
		Assert.True(m_World.RunUntil(() => GameObject.Find("MsgCancelButton") != null), "the invitation was not shown");
		Assert.Contains("pvpInvite/ask_invitation", m_World.Requests);
		Assert.Contains("Duo68", GameObject.Find("MsgCancelButton").transform.parent.Find("Info").GetComponent<UILabel>().text);

		m_World.Click("MsgCancelButton");
		Assert.True(m_World.RunUntil(() => duo.PvpInviteAnswer == 2), "the refusal did not reach the server");
		Assert.Equal(0, m_S.Me.PvpInviteFrom);
		Assert.True(m_World.RunUntil(() => !Pvp.IsGetFriendBattle));
	}
}

// A friend's duel (job 68) leaves for the battle, so it has a world of its own.
public sealed class PvpFriendDuelTests : IDisposable
{
	readonly GameWorld m_World;

	public PvpFriendDuelTests()
	{
		m_World = GameWorld.Start();
		m_World.LoginNewPlayer("dueller");
	}

	public void Dispose()
	{
		m_World.Dispose();
		PvpBattleEntryTests.ForgetBattle();
	}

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
		Assert.True(m_World.RunUntil(() => duo.PvpInviteFrom == me.Id), "the invitation did not reach the server");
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
