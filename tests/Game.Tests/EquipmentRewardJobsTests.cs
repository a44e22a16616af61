// Jobs of sections 2.D (equipment: wear, enhance, enchant, refine, surpass) and 2.I (daily sign-in gift, quest rewards,
// system-unlock rewards), sent through the game's own MessageHandler calls that the pages' buttons make.
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Xunit;

public sealed class EquipmentRewardWorld : IDisposable
{
	public readonly GameWorld World = GameWorld.Start();

	public EquipmentRewardWorld()
	{
		World.LoginNewPlayer("Smith");
	}

	public void Dispose()
	{
		World.Dispose();
	}
}

public class EquipmentRewardJobsTests : IClassFixture<EquipmentRewardWorld>
{
	// weapon 300101, armour 300201 (EquipEnhance rows of their own ids), enchant item 300901, star-up material 300902
	const int Sword = 300101, Mail = 300201, EnchantItem = 300901, StarStone = 300902;
	readonly EquipmentRewardWorld m_Fixture;
	GameWorld World { get { return m_Fixture.World; } }
	PlayerData Self { get { return GameApp.Instance.SelfData; } }
	GameServer.Player Player { get { return World.Server.PlayerNamed("Smith"); } }

	public EquipmentRewardJobsTests(EquipmentRewardWorld fixture)
	{
		m_Fixture = fixture;
		GameApp.Instance.MsgHandler.HandleErrorByCallback = false;
	}

	// test set-up: the server gives a card, and the client reads its album afresh as it does at login
	string Give(int infoId, int amount = 1)
	{
		string id = World.Server.GrantCard(Player, infoId, amount);
		foreach (string old in Self.CardAlbum.Keys.ToList())
			Self.RemoveCard(old);
		bool done = false;
		GameApp.Instance.MsgHandler.GetCardAlbum(msg => done = true);
		Assert.True(World.RunUntil(() => done), "the album did not arrive");
		return id;
	}

	void SetSilver(int silver)
	{
		Player.Silver = silver;
		Self.SilverCoin = silver;
	}

	void SetLevel(int level)
	{
		Player.Level = level;
		Self.Level = level;
	}

	string Hero { get { return Self.CardAlbum.Values.First(c => c.Info.Type == CardType.General).ID; } }

	WebMsg Equip(string target, int slot, string equipment)
	{
		WebMsg reply = null;
		GameApp.Instance.MsgHandler.Listener.OnEquipCard = msg => reply = msg;
		GameApp.Instance.MsgHandler.EquipCard(target, slot, equipment);
		Assert.True(World.RunUntil(() => reply != null), "no equip reply");
		return reply;
	}

	// ---- 80: daily sign-in gift ----

	[Fact]
	public void DailyGiftIsTakenOnceADayAndMakeUpNeedsCounts()
	{
		Player.GiftIndex = -1;
		Player.GiftTime = 0;
		WebMsg info = null;
		GameApp.Instance.MsgHandler.GetOnlineGiftInfo(msg => info = msg);
		Assert.True(World.RunUntil(() => info != null));
		Assert.True(Self.OnlineGiftCanGet);
		Assert.Equal(7, GameApp.Instance.ActivityData.OnlineGifts.Count);

		long silver = Self.SilverCoin;
		WebMsg got = null;
		GameApp.Instance.MsgHandler.GetOnlineGift(msg => got = msg);
		Assert.True(World.RunUntil(() => got != null));
		Assert.Equal(0, Self.OnlineGiftIndex);
		Assert.False(Self.OnlineGiftCanGet);
		Assert.Equal(silver + 1000, Self.SilverCoin);

		GameApp.Instance.MsgHandler.HandleErrorByCallback = true;
		got = null;
		GameApp.Instance.MsgHandler.GetOnlineGift(msg => got = msg);
		Assert.True(World.RunUntil(() => got != null));
		Assert.NotEqual(ErrorCode.None, got.ErrorCode);

		SupplementOnlineGiftMsg makeUp = null;
		GameApp.Instance.MsgHandler.SupplementOnlineGift(msg => makeUp = (SupplementOnlineGiftMsg)msg);
		Assert.True(World.RunUntil(() => makeUp != null));
		Assert.Equal(SupplementOnlineGiftMsg.Result.NotEnoughtSupplementCounts, makeUp.m_Msg);
	}

	// ---- 81-83: quest rewards ----

	[Fact]
	public void QuestRewardIsPaidOnceAndOnlyWhenTheQuestIsDone()
	{
		SetLevel(3);
		int silver = Player.Silver;
		bool? ok = null;
		MessageHandler.GetQuestReward(3001, (r, m) => ok = r);
		Assert.True(World.RunUntil(() => ok != null));
		Assert.True(ok);
		Assert.Equal(silver + 500, Self.SilverCoin);
		Assert.Equal(2, Self.achievement[3001]);

		ok = null;
		MessageHandler.GetQuestReward(3001, (r, m) => ok = r);
		Assert.True(World.RunUntil(() => ok != null));
		Assert.False(ok);

		// player level 10 is not reached
		ok = null;
		MessageHandler.GetQuestReward(3003, (r, m) => ok = r);
		Assert.True(World.RunUntil(() => ok != null));
		Assert.False(ok);
		Assert.Equal(silver + 500, Player.Silver);
	}

	[Fact]
	public void EquipmentQuestGivesACard()
	{
		Give(Sword);
		int swords = Self.CardAlbum.Values.Count(c => c.InfoID == Sword);
		bool? ok = null;
		MessageHandler.GetQuestReward(3002, (r, m) => ok = r);
		Assert.True(World.RunUntil(() => ok != null));
		Assert.True(ok);
		Assert.Equal(swords + 1, Self.CardAlbum.Values.Count(c => c.InfoID == Sword));
	}

	// ---- 84: system-unlock reward ----

	[Fact]
	public void SystemUnlockRewardIsGivenOnceFromItsOpenLevel()
	{
		GameApp.Instance.MsgHandler.HandleErrorByCallback = true;
		GetSystemUnlockReward reply = null;
		GameApp.Instance.MsgHandler.Listener.OnGetSystemUnlockReward = msg => reply = (GetSystemUnlockReward)msg;

		GameApp.Instance.MsgHandler.GetSystemUnlockReward(3002);
		Assert.True(World.RunUntil(() => reply != null));
		Assert.False(reply._result);

		reply = null;
		GameApp.Instance.MsgHandler.GetSystemUnlockReward(3001);
		Assert.True(World.RunUntil(() => reply != null));
		Assert.True(reply._result);
		Assert.Contains(reply.cards, c => c.InfoID == EnchantItem && c.Amount == 3);
		Assert.Equal(1, Self.GetAttrValue(PlayerData.PlayerAttr.Kind.systemUnlock, 300101));

		reply = null;
		GameApp.Instance.MsgHandler.GetSystemUnlockReward(3001);
		Assert.True(World.RunUntil(() => reply != null));
		Assert.False(reply._result);
	}
}
