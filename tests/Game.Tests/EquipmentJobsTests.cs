// Jobs of section 2.D (equipment: wear, enhance, enchant, refine, surpass), from the pages' buttons, for one
// logged-in player ("Forge"); the gems (job 41) are in GemJobsTests below.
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

	// weapon 300101 (an EquipEnhance row of its own id), enchant item 300901, star-up material 300902
	const int Sword = 300101, EnchantItem = 300901, StarStone = 300902;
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
		return Give(World, Player, infoId, amount);
	}

	internal static string Give(GameWorld world, GameServer.Player player, int infoId, int amount)
	{
		string id = world.Server.GrantCard(player, infoId, amount);
		foreach (string old in GameApp.Instance.SelfData.CardAlbum.Keys.ToList())
			GameApp.Instance.SelfData.RemoveCard(old);
		bool done = false;
		GameApp.Instance.MsgHandler.GetCardAlbum(msg => done = true);
		Assert.True(world.RunUntil(() => done), "the album did not arrive");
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

	// the only sword of the backpack (first in its list), worn by the hero: the hero's weapon comes off, the other
	// swords and the given materials go
	string WornSword(params int[] materials)
	{
		if (!string.IsNullOrEmpty(Self.CardAlbum[Hero].EquipmentList[0]) && Self.CardAlbum[Hero].EquipmentList[0] != "0")
			Equip(Hero, 1, string.Empty);
		Player.Cards.RemoveAll(c => (int)c[2] / 100 == 3001 || materials.Contains((int)c[2]));
		string sword = Give(Sword);
		Equip(Hero, 1, sword);
		return sword;
	}

	WebMsg Equip(string target, int slot, string equipment)
	{
		WebMsg reply = null;
		GameApp.Instance.MsgHandler.Listener.OnEquipCard = msg => reply = msg;
		GameApp.Instance.MsgHandler.EquipCard(target, slot, equipment);
		Assert.True(World.RunUntil(() => reply != null), "no equip reply");
		return reply;
	}

	// ---- 36: wear, replace and take off, from the equipment backpack's right button ----

	// a tile of the backpack's list (the pieces, or the heroes while choosing a wearer), pressed as a user taps it
	void ClickTile(string cardId)
	{
		CardButton tile = null;
		Assert.True(World.RunUntil(() => (tile = UnityEngine.Object.FindObjectsOfType<CardButton>().FirstOrDefault(b => b.ButtonCard != null
			&& b.ButtonCard.ID == cardId && b.transform.parent != null && b.transform.parent.name == "Grid")) != null), "no tile of " + cardId);
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		tile.gameObject.SendMessage("OnClick");
	}

	const string RightBtn = "BackpackContents_v2(Clone)/LeftViewPoint/RightBtn";

	[Fact]
	public void EquipReplaceAndTakeOffFromTheBackpacksButtons()
	{
		string hero = Hero;
		string first = WornSword();
		Equip(hero, 1, string.Empty);
		string second = Give(Sword);
		World.PageManager.PopPagesTo(0);
		World.PageManager.PushPage("WeaponBackpackPage");

		// equip: the free sword, "equip", the hero, "equip"
		ClickTile(first);
		World.Click(RightBtn);
		ClickTile(hero);
		World.Click(RightBtn);
		Assert.True(World.RunUntil(() => Self.CardAlbum[hero].EquipmentList[0] == first), "the sword was not put on");
		Assert.Equal(hero, Self.CardAlbum[first].OwnerID);

		// replace: the other sword on the same hero asks first, and its OK swaps them
		ClickTile(second);
		World.Click(RightBtn);
		ClickTile(hero);
		World.Click(RightBtn);
		World.Click("ChangeWeaponOkBtn");
		Assert.True(World.RunUntil(() => Self.CardAlbum[hero].EquipmentList[0] == second), "the sword was not replaced");
		Assert.True(string.IsNullOrEmpty(Self.CardAlbum[first].OwnerID) || Self.CardAlbum[first].OwnerID == "0");

		// take off: the worn sword, "take off" at the top of the heroes, then the right button
		ClickTile(second);
		World.Click(RightBtn);
		World.Click("TakeOffBtn(Clone)");
		World.Click(RightBtn);
		Assert.True(World.RunUntil(() => string.IsNullOrEmpty(Self.CardAlbum[hero].EquipmentList[0]) || Self.CardAlbum[hero].EquipmentList[0] == "0"), "the sword stayed on");
		World.PageManager.PopPagesTo(0);
	}

	// ---- 37: enhance, from the equipment backpack (opened by the quest page's "go" of gotoPage 6) ----

	// the backpack with the sword chosen, then its enhance button: the equipment page's enhance window
	void OpenEnhance()
	{
		World.PageManager.PopPagesTo(0);
		World.PageManager.PushPage("MainPage");
		Assert.True(World.RunUntil(() => World.TopPage is MainPage));
		World.PageManager.PushPage("WeaponBackpackPage");
		World.Click("WeaponBackpackPagePanel/BackpackContents_v2(Clone)/RightWindow/ItemPanel/Grid/BackPackCardButton(Clone)");
		World.Click("UseBtn");
		Assert.True(World.RunUntil(() => World.TopPage is StrengthenPage && UnityEngine.GameObject.Find("OnOnceBtn") != null), "the enhance window did not show");
	}

	string EnhanceLevel { get { return UnityEngine.GameObject.Find("StrengthenContents(Clone)/MaxLabel").GetComponent<UILabel>().text; } }

	[Fact]
	public void EnhanceOnceAndToTheLimitForSilverThenRefusedAtThePlayersLevel()
	{
		// worn by a hero, as the page reports the hero's power after each rise
		string sword = WornSword();
		SetLevel(3);
		SetSilver(1000);
		OpenEnhance();
		Assert.Equal("100", UnityEngine.GameObject.Find("StrengthenContents(Clone)/Price").GetComponent<UILabel>().text);

		// once: level 1 -> 2 for 100 silver
		World.Click("OnOnceBtn");
		Assert.True(World.RunUntil(() => Self.CardAlbum[sword].Level == 2), "the sword did not rise");
		Assert.Equal(900, Self.SilverCoin);
		Assert.Equal(900, Player.Silver);

		// to the limit: 2 -> 3 for 200, the player's level and the sword's top level (CardData 3, where its refine comes)
		World.RunFor(2.5f);
		World.Click("OnFiveBtn");
		Assert.True(World.RunUntil(() => Self.CardAlbum[sword].Level == 3), "the sword did not rise to the limit");
		Assert.Equal(700, Player.Silver);
		Assert.True(World.RunUntil(() => UnityEngine.GameObject.Find("Ok_Btn") != null), "the refine window did not show");

		// at the player's level the page refuses and sends nothing
		World.RunFor(2.5f);
		int sent = World.Requests.Count(r => r == "card/equip_enhance");
		World.Click("OnOnceBtn");
		World.RunFor(0.5f);
		Assert.Equal(sent, World.Requests.Count(r => r == "card/equip_enhance"));
		Assert.Equal(3, Self.CardAlbum[sword].Level);
		World.PageManager.PopPagesTo(0);
	}

	// ---- 38: enchant, the equipment page's enchant tab (GameSetting EquipEnhanceLV 15; EquipEnhanceMoney: one 300901
	// and 500 silver), then keep the roll ----

	// the worn sword's equipment page at level 15: tabs enhance and enchant; the enchant tab pressed
	void OpenEnchant()
	{
		SetLevel(15);
		OpenEnhance();
		UIGeneralTopTitle title = UnityEngine.GameObject.Find("StrengthenPagePanel").GetComponentInChildren<UIGeneralTopTitle>();
		Assert.True(World.RunUntil(() => title.AllBtns.transform.childCount == 2), "no enchant tab");
		World.RunFor(0.7f);
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		title.AllBtns.transform.GetChild(1).gameObject.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => UnityEngine.GameObject.Find("Enchanting(Clone)/EnchantingBtn") != null), "the enchant tab did not show");
	}

	[Fact]
	public void EnchantFromTheTabTakesItemAndSilverAndKeepsTheRoll()
	{
		string sword = WornSword(EnchantItem);
		string item = Give(EnchantItem, 2);
		SetSilver(1000);
		OpenEnchant();

		World.Click("Enchanting(Clone)/EnchantingBtn");
		Assert.True(World.RunUntil(() => Player.PendingEnchants.ContainsKey(sword) && Self.SilverCoin == 500), "no roll came");
		Assert.Equal(500, Player.Silver);
		Assert.Equal(1, Self.CardAlbum[item].Amount);
		int[] roll = Player.PendingEnchants[sword];
		int[] maxes = { 100, 50, 50, 50 };
		for (int i = 0; i < 4; i++)
			Assert.InRange(roll[i], 0, maxes[i]);
		Assert.Equal(roll[0] > 0 ? "+" + roll[0] : roll[0].ToString(), UnityEngine.GameObject.Find("Enchanting(Clone)/EnchantingHp").GetComponent<UILabel>().text);

		// a roll not kept: the next enchant asks first (its tick shown), and its OK rolls again
		World.Click("Enchanting(Clone)/EnchantingBtn");
		Assert.True(World.RunUntil(() => UnityEngine.GameObject.Find("TipCheckBox") != null), "no box asks about the roll");
		World.Click("MsgOkButton");
		Assert.True(World.RunUntil(() => Self.SilverCoin == 0), "no second roll came");
		roll = Player.PendingEnchants[sword];

		World.Click("Enchanting(Clone)/ReserveBtn");
		Assert.True(World.RunUntil(() => Self.CardAlbum[sword].EquipEnchantValue.Take(4).SequenceEqual(roll)), "the roll was not kept");
		World.PageManager.PopPagesTo(0);
	}

	[Fact]
	public void EnchantWithoutTheItemOrTheSilverIsRefusedOnThePage()
	{
		WornSword(EnchantItem);
		SetSilver(1000);
		OpenEnchant();
		int sent = World.Requests.Count(r => r == "card/equip_enchant");
		World.Click("Enchanting(Clone)/EnchantingBtn");
		Assert.True(World.RunUntil(() => UnityEngine.GameObject.Find("MsgCancelButton") != null), "no box says the item is missing");
		World.Click("MsgCancelButton");

		// the item, but 400 silver of the 500
		Give(EnchantItem, 1);
		SetSilver(400);
		OpenEnchant();
		World.Click("Enchanting(Clone)/EnchantingBtn");
		Assert.True(World.RunUntil(() => UnityEngine.GameObject.Find("MsgOkButton") != null), "no box says the silver is short");
		World.RunFor(0.5f);
		Assert.Equal(sent, World.Requests.Count(r => r == "card/equip_enchant"));
		Assert.Equal(400, Player.Silver);
		World.PageManager.PopPagesTo(0);
	}

	// ---- 39: refine (Table/Composite: sword 300101 -> 300102 for 5000 silver, two 296001 and one 296002), in the
	// equipment page under the enhance window once the sword reaches GameSetting EquipRefineLVlimit (level 3) ----

	[Fact]
	public void RefineRanksTheSwordUpForItsMaterialsAndSilverFromThePage()
	{
		string sword = WornSword(296001, 296002);
		Give(296001, 2);
		Give(296002, 1);
		Player.Cards.First(c => (string)c[1] == sword)[3] = 3;
		Give(296001, 0);
		SetLevel(4);

		// 4000 silver is short of the 5000: the page says so and sends nothing
		SetSilver(4000);
		OpenEnhance();
		Assert.True(World.RunUntil(() => UnityEngine.GameObject.Find("Ok_Btn") != null), "the refine window did not show");
		int sent = World.Requests.Count(r => r == "card/rankupCard");
		World.Click("Ok_Btn");
		World.RunFor(0.5f);
		Assert.Equal(sent, World.Requests.Count(r => r == "card/rankupCard"));

		// with 6000 the sword becomes 300102 and the materials are used
		SetSilver(6000);
		OpenEnhance();
		Assert.True(World.RunUntil(() => UnityEngine.GameObject.Find("Ok_Btn") != null), "the refine window did not show");
		World.Click("Ok_Btn");
		Assert.True(World.RunUntil(() => Self.CardAlbum[sword].InfoID == 300102), "the sword did not rank up");
		Assert.Equal(1000, Player.Silver);
		Assert.DoesNotContain(Self.CardAlbum.Values, c => c.InfoID == 296001 || c.InfoID == 296002);
		World.PageManager.PopPagesTo(0);
	}

	// ---- 40: star up, the equipment page's star tab (Table/EquipSurpass of the wearer's star, ESurpassMaterial: two
	// 300902 and 1000 silver) ----

	[Fact]
	public void StarUpFromTheStarTabTakesTheMaterialsAndSilverThenNoFurtherStar()
	{
		string sword = WornSword(StarStone);
		Give(StarStone, 2);
		// GameSetting EquipEnhanceLV 15 and EquipSurpassRankLimit 20 open the enchant and star tabs; stars count up
		// to the settings' wake-up star limit (player/getSettings WakeupLimit)
		SetLevel(20);
		Self.WakeupStarLimit = 6;
		SetSilver(1500);
		OpenEnhance();
		UIGeneralTopTitle title = UnityEngine.GameObject.Find("StrengthenPagePanel").GetComponentInChildren<UIGeneralTopTitle>();
		Assert.True(World.RunUntil(() => title.AllBtns.transform.childCount == 3), "no star tab");
		World.RunFor(0.7f);
		title.AllBtns.transform.GetChild(2).gameObject.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => UnityEngine.GameObject.Find("SurpassUpStar(Clone)/Ok_Btn") != null), "the star tab did not show");
		World.Click("SurpassUpStar(Clone)/Ok_Btn");
		Assert.True(World.RunUntil(() => Self.CardAlbum[sword].SurpassTimes == 1), "no star came");
		Assert.Equal(500, Player.Silver);
		Assert.Null(Self.FindCardByInfoID(StarStone));

		// the stones are used up: the next star is refused and nothing is sent
		World.RunFor(2.5f);
		int sent = World.Requests.Count(r => r == "card/equip_surpass");
		if (UnityEngine.GameObject.Find("SurpassUpStar(Clone)/Ok_Btn") != null)
			World.Click("SurpassUpStar(Clone)/Ok_Btn");
		World.RunFor(0.5f);
		Assert.Equal(sent, World.Requests.Count(r => r == "card/equip_surpass"));
		Assert.Equal(1, Self.CardAlbum[sword].SurpassTimes);
		World.PageManager.PopPagesTo(0);
	}
}

// Job 41 of section 2.D (gems and totems), from the pages' buttons, for a player of its own ("Jeweler"): the team page's
// heroes open their details (and so the gem window) only in a world where no other page has made their models first.
public class GemJobsTests : IClassFixture<GemJobsTests.Jeweler>
{
	public sealed class Jeweler : IDisposable
	{
		public readonly GameWorld Game = GameWorld.Start();
		public Jeweler() { Game.LoginNewPlayer("Jeweler"); }
		public void Dispose() { Game.Dispose(); }
	}

	readonly Jeweler m_Fixture;
	GameWorld World { get { return m_Fixture.Game; } }
	PlayerData Self { get { return GameApp.Instance.SelfData; } }
	GameServer.Player Player { get { return World.Server.PlayerNamed("Jeweler"); } }

	public GemJobsTests(Jeweler fixture)
	{
		m_Fixture = fixture;
		GameApp.Instance.MsgHandler.HandleErrorByCallback = false;
	}

	// test set-up as the equipment tests'
	string Give(int infoId, int amount = 1)
	{
		return EquipmentJobsTests.Give(World, Player, infoId, amount);
	}

	void SetSilver(int silver)
	{
		Player.Silver = silver;
		Self.SilverCoin = silver;
	}

	string Hero { get { return Self.CardAlbum.Values.First(c => c.Info.Type == CardType.General).ID; } }

	// ---- 41: gems (CardData 400101, usage 900400: quality 1, top level 5; Composite to 400102 for 2000 silver; material
	// 400901, 100 exp; GameSetting GemUpMoney 10 silver an exp, GemScore, ResonanceScore 30 first, GemResonanceMoney) ----

	const int Gem = 400101, GemMaterial = 400901;

	// a gem of the given level on the hero's first socket (server state), or unworn; the album read afresh
	string GemOnHero(int level, bool worn = true)
	{
		// the album in the server's order first, so that Hero names the same card throughout
		Give(GemMaterial, 0);
		string gem = World.Server.GrantCard(Player, Gem);
		System.Text.Json.Nodes.JsonArray c = Player.Cards.First(x => (string)x[1] == gem);
		c[3] = level;
		if (worn)
		{
			System.Text.Json.Nodes.JsonArray hero = Player.Cards.First(x => (string)x[1] == Hero);
			hero[20] = gem;
			c[23] = Hero;
		}
		Give(GemMaterial, 0);
		return gem;
	}

	// the gem page from the home screen, the hero's tile dragged onto the page's Main
	void OpenGems()
	{
		World.PageManager.PopPagesTo(0);
		World.PageManager.PushPage("MainPage");
		Assert.True(World.RunUntil(() => World.TopPage is MainPage));
		World.Click("OnStrengthen");
		World.Click("OnNewGemPage");
		GemGroupCardButton tile = null;
		Assert.True(World.RunUntil(() => (tile = UnityEngine.Object.FindObjectsOfType<GemGroupCardButton>().FirstOrDefault(b => b.showCard != null && b.showCard.ID == Hero)) != null), "no hero on the strip");
		World.RunFor(0.5f);
		tile.gameObject.SendMessage("OnPress", true);
		UICamera.currentTouch.totalDelta = new UnityEngine.Vector2(0f, 80f);
		UICamera.hoveredObject = UnityEngine.GameObject.Find("NewGemPageContent(Clone)/Window_Top/Main");
		tile.gameObject.SendMessage("OnDragStart");
		tile.gameObject.SendMessage("OnDragEnd");
		UICamera.hoveredObject = null;
		Assert.True(World.RunUntil(() => UnityEngine.GameObject.Find("Window_Top/Gem1") != null), "the hero's gems did not show");
	}

	[Fact]
	public void GemEnhanceAndResonanceFromTheGemPage()
	{
		string gem = GemOnHero(3);
		Player.Cards.First(x => (string)x[1] == Hero)[27] = 0;
		Give(GemMaterial, 4);
		SetSilver(10000);
		OpenGems();

		// enhance: the socket, four materials fed (400 exp: level 3 takes 300, Table/CardLevelData), 4000 silver
		World.Click("Window_Top/Gem1");
		Assert.True(World.RunUntil(() => UnityEngine.GameObject.Find("GemUpgrade(Clone)/Content/BagScrollView/0") != null), "no material in the enhance window");
		for (int i = 0; i < 4; i++)
			World.Click("GemUpgrade(Clone)/Content/BagScrollView/0");
		World.Click("NormalButtonGroup/GemEnhanceBtn");
		Assert.True(World.RunUntil(() => Self.CardAlbum[gem].Level == 4), "the gem did not rise");
		Assert.Equal(6000, Player.Silver);
		Assert.Equal(6000, Self.SilverCoin);
		Assert.Null(Self.FindCardByInfoID(GemMaterial));
		World.Click("GemCloseBtn");

		// resonance: level 4 of quality 1 scores 30, resonance level 1 (1500 silver); the hero's first skill is kept at once
		World.Click("ChangeResonanceButton");
		Assert.True(World.RunUntil(() => Self.CardAlbum[Hero].TotemSkillID != 0 && Player.Silver == 4500), "no resonance");
		Assert.InRange(Self.CardAlbum[Hero].TotemSkillID, 1, 6);
		Assert.Equal(1, Self.CardAlbum[Hero].TotemSkillLv);

		// again: the roll waits in the choice window until kept
		World.RunUntil(() => UnityEngine.GameObject.Find("Resonance/Name") != null);
		World.RunFor(3f);
		World.Click("ChangeResonanceButton");
		Assert.True(World.RunUntil(() => UnityEngine.GameObject.Find("GemResonanceWindow(Clone)/Content/ApplyButton") != null), "no choice window");
		int[] roll = Player.PendingResonances[Hero];
		World.Click("GemResonanceWindow(Clone)/Content/ApplyButton");
		Assert.True(World.RunUntil(() => !Player.PendingResonances.ContainsKey(Hero)), "the roll was not kept");
		Assert.Equal(roll[0], (int)Player.Cards.First(x => (string)x[1] == Hero)[27]);
		Assert.Equal(3000, Player.Silver);
		World.PageManager.PopPagesTo(0);
	}

	// the top bar's home button, pressed while the resonance effect plays, is refused: the page stays for the roll
	[Fact]
	public void HomeButtonWaitsForTheResonanceEffect()
	{
		GemOnHero(4);
		Player.Cards.First(x => (string)x[1] == Hero)[27] = 0;
		SetSilver(10000);
		OpenGems();
		World.Click("ChangeResonanceButton");
		Assert.True(World.RunUntil(() => UnityEngine.GameObject.Find("Gem_sfx_EN(Clone)") != null || UnityEngine.GameObject.Find("Gem_sfx(Clone)") != null), "no resonance effect");
		UIGeneralTopTitle top = UnityEngine.Object.FindObjectsOfType<UIGeneralTopTitle>().First(t => t.transform.parent.name == "NewGemPagePanel");
		top.RightBtn.gameObject.SendMessage("OnClick");
		World.RunFor(3f);
		Assert.True(World.TopPage is NewGemPage, "the page left during the effect: " + World.TopPage);
		// after the effect the button leaves
		top.RightBtn.gameObject.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => World.TopPage is MainPage), "the page did not leave after the effect");
	}

	// the team page, a member's name bar (its details), the first seal slot: that hero's gem window
	void OpenGemWindow()
	{
		if (!(World.TopPage is MainPage))
		{
			World.PageManager.PopPagesTo(0);
			World.PageManager.PushPage("MainPage");
		}
		Assert.True(World.RunUntil(() => World.TopPage is MainPage && !Self.IsClickBtn));
		World.Click("OnContingentPage");
		ContingentPage team = null;
		Assert.True(World.RunUntil(() => (team = World.TopPage as ContingentPage) != null && team.modelload != null
			&& team.modelload.NameList.Any(n => n != null && n.activeInHierarchy)), "the team has no name bars");
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		team.modelload.NameList.First(n => n != null && n.activeInHierarchy).SendMessage("OnClick");
		Assert.True(World.RunUntil(() => World.TopPage is UICardInfoPage && UnityEngine.GameObject.Find("SealSlot1") != null), "the details did not show");
		World.Click("SealSlot1");
		Assert.True(World.RunUntil(() => World.TopPage is GemPage && UnityEngine.GameObject.Find("GemWindow(Clone)/Content/Sockets/0") != null), "the gem window did not show");
	}

	[Fact]
	public void GemIntoASocketThenRankUpWithItsCopyRefusedWhenShortOfSilver()
	{
		// two unworn gems at their top level, the heroes' first sockets empty
		string gem = GemOnHero(5, false);
		string copy = GemOnHero(5, false);
		foreach (System.Text.Json.Nodes.JsonArray c in Player.Cards.Where(x => (int)x[2] / 100000 == 2))
			c[20] = "";
		Give(GemMaterial, 0);
		SetSilver(1000);
		OpenGemWindow();

		// the empty socket opens the replace page: a gem chosen, then "wear"
		World.Click("Sockets/0");
		Assert.True(World.RunUntil(() => World.TopPage is ReplaceWeaponPage), "the replace page did not show");
		TreasureBtn choice = null;
		Assert.True(World.RunUntil(() => (choice = UnityEngine.Object.FindObjectsOfType<TreasureBtn>().FirstOrDefault(b => b.m_card != null && b.m_card.ID == gem
			&& b.transform.parent.name == "Grid")) != null), "the gem is not listed");
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		choice.gameObject.SendMessage("OnClick");
		World.Click("ReplaceWeaponContents(Clone)/LeftViewPoint/MidBtn");
		Assert.True(World.RunUntil(() => World.TopPage is GemPage && Self.CardAlbum[gem].OwnerID != "" && Self.CardAlbum[gem].OwnerID != "0"), "the gem was not put in");
		string hero = Self.CardAlbum[gem].OwnerID;
		Assert.Equal(gem, Self.CardAlbum[hero].TotemList[0]);
		Assert.Equal(gem, (string)Player.Cards.First(x => (string)x[1] == hero)[20]);
		Assert.True(World.RunUntil(() => UnityEngine.GameObject.Find("GemInfo/UpgradeButton") != null), "the gem window did not show the gem");

		// the filled socket, the copy listed: its change button opens the replace page on the worn gem, whose confirm
		// asks first, naming the hero that wears it; cancelled, the title bar's back button goes back to the gem
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		World.Click("GemInfo/ExchangeButton");
		Assert.True(World.RunUntil(() => World.TopPage is ReplaceWeaponPage && UnityEngine.GameObject.Find("ReplaceWeaponContents(Clone)/LeftViewPoint/MidBtn") != null), "the replace page did not show");
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		World.Click("ReplaceWeaponContents(Clone)/LeftViewPoint/MidBtn");
		string ask = CommonData.Instance.TranslatedString(5130007).Replace("<$t>", Self.CardAlbum[hero].Info.Name);
		Assert.True(World.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIMessageBox>().Any(b => b.infomationLabel.GetComponent<UILabel>().text == ask)), "no box names the wearer");
		World.Click("MsgCancelButton");
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		UnityEngine.GameObject.Find("ReplaceWeaponContents(Clone)").GetComponentInChildren<UIGeneralTopTitle>().LeftBtn.gameObject.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => World.TopPage is GemPage && UnityEngine.GameObject.Find("GemInfo/UpgradeButton") != null), "the gem window did not show again");

		// upgrade: the treasure page, its rank-up tab, the copy chosen
		World.Click("GemInfo/UpgradeButton");
		UIGeneralTopTitle title = null;
		Assert.True(World.RunUntil(() => World.TopPage is TreasurePage && (title = UnityEngine.GameObject.Find("TreasurePagePanel").GetComponentInChildren<UIGeneralTopTitle>()) != null
			&& title.AllBtns.transform.childCount == 2), "the treasure page did not show");
		World.RunFor(0.7f);
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		title.AllBtns.transform.GetChild(1).gameObject.SendMessage("OnClick");
		TreasureBtn tile = null;
		Assert.True(World.RunUntil(() => (tile = UnityEngine.Object.FindObjectsOfType<TreasureBtn>().FirstOrDefault(b => b.m_card != null && b.m_card.ID == copy
			&& b.transform.parent.name == "BagScrollView")) != null), "the copy is not offered");
		tile.gameObject.SendMessage("OnClick");

		// 1000 silver of the 2000: refused on the page, nothing sent
		World.Click("RiseInRankBtn");
		Assert.True(World.RunUntil(() => UnityEngine.GameObject.Find("MsgOkButton") != null), "no box says the silver is short");
		World.Click("MsgOkButton");
		Assert.DoesNotContain("card/totem_upgrade", World.Requests);

		// with 2500: the gem and the copy become one 400102 in the gem's place
		SetSilver(2500);
		World.Click("RiseInRankBtn");
		Assert.True(World.RunUntil(() => UnityEngine.GameObject.Find("RiseInRankOkBtn") != null), "no rank-up box");
		Assert.Equal(500, Player.Silver);
		Assert.Equal(500, Self.SilverCoin);
		Assert.False(Self.CardAlbum.ContainsKey(gem) || Self.CardAlbum.ContainsKey(copy));
		Assert.Equal(400102, Self.CardAlbum[Self.CardAlbum[hero].TotemList[0]].InfoID);
		World.Click("RiseInRankOkBtn");
		World.PageManager.PopPagesTo(0);
	}
}
