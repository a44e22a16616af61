// Jobs of section 2.D (equipment: wear, enhance, enchant, refine, surpass), sent through the game's own MessageHandler
// calls that the pages' buttons make, for one logged-in player ("Forge").
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Xunit;

public class EquipmentJobsTests : IClassFixture<EquipmentJobsTests.Forge>
{
	public sealed class Forge : IDisposable
	{
		public readonly GameWorld Game = GameWorld.Start();
		public Forge() { Game.LoginNewPlayer("Forge"); }
		public void Dispose() { Game.Dispose(); }
	}

	// weapon 300101, armour 300201 (EquipEnhance rows of their own ids), enchant item 300901, star-up material 300902
	const int Sword = 300101, Mail = 300201, EnchantItem = 300901, StarStone = 300902;
	readonly Forge m_Fixture;
	GameWorld World { get { return m_Fixture.Game; } }
	PlayerData Self { get { return GameApp.Instance.SelfData; } }
	GameServer.Player Player { get { return World.Server.PlayerNamed("Forge"); } }

	public EquipmentJobsTests(Forge fixture)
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

	// ---- 36: wear and take off equipment ----

	[Fact]
	public void EquipPutsTheWeaponOnTheHeroAndTakingItOffFreesIt()
	{
		string sword = Give(Sword);
		string hero = Hero;

		Equip(hero, 1, sword);
		Assert.Contains("card/equipCard", World.Requests);
		Assert.Equal(sword, Self.CardAlbum[hero].EquipmentList[0]);
		Assert.Equal(hero, Self.CardAlbum[sword].OwnerID);

		Equip(hero, 1, string.Empty);
		Assert.True(string.IsNullOrEmpty(Self.CardAlbum[hero].EquipmentList[0]) || Self.CardAlbum[hero].EquipmentList[0] == "0");
	}

	[Fact]
	public void ArmourDoesNotGoIntoTheWeaponSlot()
	{
		string mail = Give(Mail);
		string hero = Hero;
		GameApp.Instance.MsgHandler.HandleErrorByCallback = true;

		WebMsg reply = Equip(hero, 1, mail);

		Assert.NotEqual(ErrorCode.None, reply.ErrorCode);
		Assert.NotEqual(mail, Self.CardAlbum[hero].EquipmentList[0]);
	}

	// ---- 37: enhance ----

	[Fact]
	public void EnhanceRaisesTheLevelForItsSilverUpToThePlayersLevel()
	{
		string sword = Give(Sword);
		SetLevel(3);
		SetSilver(1000);
		bool? ok = null;
		List<MessageHandler.EnhanceEquipmentResult> steps = null;

		// the auto button: level 1 -> 2 costs 100, 2 -> 3 costs 200, then the player's level stops it
		GameApp.Instance.MsgHandler.EnhanceEquipment(sword, true, (r, m, list) => { ok = r; steps = list; });
		Assert.True(World.RunUntil(() => ok != null));

		Assert.True(ok);
		Assert.Equal(2, steps.Count);
		Assert.Equal(3, Self.CardAlbum[sword].Level);
		Assert.Equal(700, Self.SilverCoin);
		Assert.Equal(700, Player.Silver);

		ok = null;
		GameApp.Instance.MsgHandler.EnhanceEquipment(sword, false, (r, m, list) => ok = r);
		Assert.True(World.RunUntil(() => ok != null));
		Assert.False(ok);
		Assert.Equal(3, Self.CardAlbum[sword].Level);
	}

	[Fact]
	public void EnhanceWithoutSilverIsRefused()
	{
		string sword = Give(Sword);
		SetLevel(3);
		SetSilver(50);
		bool? ok = null;
		GameApp.Instance.MsgHandler.EnhanceEquipment(sword, false, (r, m, list) => ok = r);
		Assert.True(World.RunUntil(() => ok != null));
		Assert.False(ok);
		Assert.Equal(1, Self.CardAlbum[sword].Level);
		Assert.Equal(50, Player.Silver);
	}

	// ---- 38: enchant, then keep or drop the roll ----

	[Fact]
	public void EnchantTakesItemAndSilverAndKeepsTheRollWhenAccepted()
	{
		string sword = Give(Sword);
		string item = Give(EnchantItem, 2);
		SetSilver(1000);
		bool? ok = null;
		MessageHandler.EnchantEquipmentResult roll = null;

		GameApp.Instance.MsgHandler.EnchantEquipment(sword, false, 1, (r, m, saved, result) => { ok = r; roll = result; });
		Assert.True(World.RunUntil(() => ok != null));
		Assert.True(ok);
		Assert.Equal(500, Self.SilverCoin);
		Assert.Equal(1, Self.CardAlbum[item].Amount);
		int[] maxes = { 100, 50, 50, 50 };
		for (int i = 0; i < 4; i++)
			Assert.InRange(roll.EnchantValue[i], 0, maxes[i]);

		ok = null;
		GameApp.Instance.MsgHandler.EnchantEquipReply(sword, true, (r, m) => ok = r);
		Assert.True(World.RunUntil(() => ok != null));
		Assert.True(ok);
		Assert.Equal(roll.EnchantValue.Take(4), Self.CardAlbum[sword].EquipEnchantValue.Take(4));
	}

	[Fact]
	public void EnchantWithoutTheItemIsRefusedAndADroppedRollIsNotKept()
	{
		string sword = Give(Sword);
		SetSilver(1000);
		Player.Cards.RemoveAll(c => (int)c[2] == EnchantItem);
		bool? ok = null;
		GameApp.Instance.MsgHandler.EnchantEquipment(sword, false, 1, (r, m, saved, result) => ok = r);
		Assert.True(World.RunUntil(() => ok != null));
		Assert.False(ok);
		Assert.Equal(1000, Player.Silver);

		Give(EnchantItem, 1);
		ok = null;
		GameApp.Instance.MsgHandler.EnchantEquipment(sword, false, 1, (r, m, saved, result) => ok = r);
		Assert.True(World.RunUntil(() => ok != null));
		ok = null;
		GameApp.Instance.MsgHandler.EnchantEquipReply(sword, false, (r, m) => ok = r);
		Assert.True(World.RunUntil(() => ok != null));
		Assert.All(Self.CardAlbum[sword].EquipEnchantValue, v => Assert.Equal(0, v));
	}

	// ---- 39: refine (Table/Composite: sword 300101 -> 300102 for 5000 silver, two 296001 and one 296002) ----

	[Fact]
	public void RefineRanksTheSwordUpForItsMaterialsAndSilver()
	{
		string sword = Give(Sword);
		Player.Cards.RemoveAll(c => (int)c[2] == 296001 || (int)c[2] == 296002);
		string ore = Give(296001, 2);
		string gem = Give(296002, 1);
		CardRankupMsg reply = null;
		GameApp.Instance.MsgHandler.Listener.OnCardRankup = msg => reply = (CardRankupMsg)msg;

		SetSilver(4000);
		GameApp.Instance.MsgHandler.CardRankup(sword, new List<string> { ore, gem }, 300102, false);
		Assert.True(World.RunUntil(() => reply != null));
		Assert.False(reply.m_Result);
		Assert.Equal(Sword, Self.CardAlbum[sword].InfoID);

		SetSilver(6000);
		reply = null;
		GameApp.Instance.MsgHandler.CardRankup(sword, new List<string> { ore, gem }, 300102, false);
		Assert.True(World.RunUntil(() => reply != null));
		Assert.True(reply.m_Result);
		Assert.Equal(300102, Self.CardAlbum[sword].InfoID);
		Assert.Equal(1000, Self.SilverCoin);
		Assert.Equal(1000, Player.Silver);
		Assert.False(Self.CardAlbum.ContainsKey(ore));
		Assert.False(Self.CardAlbum.ContainsKey(gem));
	}

	// ---- 40: star up ----

	[Fact]
	public void SurpassUsesTheMaterialsAndSilverOfTheTable()
	{
		string sword = Give(Sword);
		Give(StarStone, 2);
		SetSilver(1500);
		ESurpassMaterial need = CommonData.Instance.ESurpassMaterialTable.GetFirstESurpassMaterial(CommonData.Instance.EquipSurpassTable.Data[300102].WeaponID);
		bool? ok = null;

		GameApp.Instance.MsgHandler.EquipSurpass(sword, need, (r, m) => ok = r);
		Assert.True(World.RunUntil(() => ok != null));

		Assert.True(ok);
		Assert.Equal(1, Self.CardAlbum[sword].SurpassTimes);
		Assert.Equal(500, Self.SilverCoin);
		Assert.Null(Self.FindCardByInfoID(StarStone));

		// the next star has no row: refused
		ok = null;
		GameApp.Instance.MsgHandler.EquipSurpass(sword, need, (r, m) => ok = r);
		Assert.True(World.RunUntil(() => ok != null));
		Assert.False(ok);
	}
}
