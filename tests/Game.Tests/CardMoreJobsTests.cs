// More jobs of section 2.C: VIP-EXP items and gift bags of the item backpack, the military saint title, masteries,
// bodyguards (shields) and viewing another player's card, from their pages' buttons (wearing a bodyguard: through
// the game's own MessageHandler calls, which no page of this code makes).
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

public class CardMoreJobsTests : CardSteps
{
	// VIP gem 292002 (100 VIP exp), gift bag 292003 (Present: rewards 2001 = 500 silver + 2 ores, 2002 = 10 gold),
	// speed mastery points 840231, mastery ball 10000100 (level 1: 3 points 100 silver, level 2: 5 points 200 silver)
	const int Blade = 200101, Sword = 300101, VipGem = 292002, GiftBag = 292003, Ore = 296001, StaminaGem = 292001, SpeedPoints = 840231, Ball = 10000100;
	// bodyguard 292005 (star 1: level 1 needs 100 exp, each level-1 shield fed gives 50, 2 silver an exp), unload ticket 889996
	const int Shield = 292005, UnloadTicket = 889996;
	public CardMoreJobsTests(CardWorld fixture) : base(fixture)
	{
	}

	[Fact]
	public void AVipGemAddsItsVipExpAndIsUsedUp()
	{
		Give(VipGem, 2);
		int held = Held(VipGem);
		long exp = Self.accumulatedVipExp;
		OpenItemBackpack();
		PressListed(VipGem);
		World.Click("UseBtn");
		Assert.True(World.RunUntil(() => Self.accumulatedVipExp == exp + 100), "no VIP exp was added");
		Assert.Contains("card/get_vipexp", World.Requests);
		Assert.Equal((held - 1).ToString(), ListedButtons().First(b => b.ButtonCard.InfoID == VipGem)._cardAmount.text);
		ReloadAlbum();
		Assert.Equal(held - 1, Held(VipGem));
	}

	[Fact]
	public void OpeningGiftBagsGivesTheirRewardsTimesTheAmount()
	{
		string bag = Give(GiftBag, 3);
		long silver = Self.SilverCoin, gold = Self.GoldCoin;
		int ores = Held(Ore);
		OpenItemBackpack();
		PressListed(GiftBag);
		// more than one bag: the player picks how many to open
		World.Click("UseBtn");
		// below one: a tip, above the picker (depth 49)
		World.Click("MinusBtn");
		Assert.True(World.RunUntil(() => Object.FindObjectsOfType<AllTip>().Any(t => t.InfoLabel.text == CommonData.Instance.TranslatedString(5090022) && t.InfoLabel.text == "The count cannot go below 1." && t.GetComponent<UIPanel>().depth == 50)), "no tip of the count");
		World.Click("PlusBtn");
		World.Click("MsgOkButton");
		Assert.True(World.RunUntil(() => Self.SilverCoin == silver + 1000), "the bags gave no silver");
		Assert.Contains("card/getGiftBagList", World.Requests);
		Assert.Equal(gold + 20, Self.GoldCoin);
		Assert.Equal(ores + 4, Held(Ore));
		Assert.Equal(1, Self.CardAlbum[bag].Amount);
		// the list of what they gave
		Assert.True(World.RunUntil(() => GameObject.Find("GiftBagList(Clone)") != null), "the rewards were not listed");
	}

	[Fact]
	public void TheMilitarySaintTitleRisesOnlyWithEnoughPower()
	{
		int level = Self.MilitarySaintLevel;
		AtMainPage();
		World.Click("OnContingentPage");
		World.Click("MilitarySaintBtn");
		// Table/MilitarySaintLevel: level 1 needs no power to rise
		World.Click("OkBtn");
		Assert.True(World.RunUntil(() => Self.MilitarySaintLevel == level + 1), "the title did not rise");
		Assert.Contains("player/checkSaintLevelUp", World.Requests);
		Assert.Equal(2, World.Server.PlayerNamed("Carder").SaintLevel);

		// level 2 needs 1000 power, more than the heroes on the list have: the page sends nothing
		int sent = World.Requests.Count(r => r == "player/checkSaintLevelUp");
		World.Click("OkBtn");
		World.RunFor(1f);
		Assert.Equal(sent, World.Requests.Count(r => r == "player/checkSaintLevelUp"));
		Assert.Equal(level + 1, Self.MilitarySaintLevel);
	}

	[Fact]
	public void MasteriesCostPointsAndSilverAndAResetGivesThePointsBackForGold()
	{
		string points = Give(SpeedPoints, 10);
		World.Server.GiveSilver(PlayerId, 300);
		World.Server.GiveGold(PlayerId, 50);
		Self.SilverCoin += 300;
		Self.GoldCoin += 50;
		long silver = Self.SilverCoin, gold = Self.GoldCoin;
		AtMainPage();
		// the masteries button is in the strengthen button's drawer
		World.Click("OnStrengthen");
		World.Click("OnMasteriesPage");
		Assert.True(World.RunUntil(() => GameObject.Find("MasteriesABall(Clone)") != null), "the masteries board did not show its balls");
		World.Click("MasteriesABall(Clone)");
		// too little silver for level 1: a box says so, and nothing is sent
		int sent = World.Requests.Count(r => r == "player/masteriesLevelUp");
		World.Server.PlayerNamed("Carder").Silver = 50;
		Self.SilverCoin = 50;
		World.Click("UpgradeBtn");
		Assert.True(World.RunUntil(() => GameObject.Find("MsgCancelButton") != null), "no box of too little silver");
		World.Click("MsgCancelButton");
		World.RunFor(1f);
		Assert.Equal(sent, World.Requests.Count(r => r == "player/masteriesLevelUp"));
		World.Server.PlayerNamed("Carder").Silver = (int)silver;
		Self.SilverCoin = silver;
		for (int level = 1; level <= 2; level++)
		{
			World.Click("UpgradeBtn");
			Assert.True(World.RunUntil(() => Self.getMasteriesLevel(Ball) == level), "the ball did not rise to level " + level);
		}
		Assert.Equal(2, Self.CardAlbum[points].Amount);
		Assert.Equal(silver - 300, Self.SilverCoin);
		// the ball has no level 3: the pop-up hides its upgrade button
		Assert.True(World.RunUntil(() => GameObject.Find("UpgradeBtn") == null), "the upgrade stayed offered");

		World.Click("ResetBtn");
		World.Click("MsgOkButton");
		Assert.True(World.RunUntil(() => Self.getMasteriesLevel(Ball) == 0), "the masteries were not reset");
		Assert.Equal(gold - 50, Self.GoldCoin);
		Assert.Equal(10, Held(SpeedPoints));
	}

	[Fact]
	public void AnotherPlayersCardFoundByTheFriendSearchShowsTheEquipmentItWears()
	{
		// the other player's first card is the one its contact shows
		GameServer.Player other = World.Server.AddPlayer("Lender");
		string hero = World.Server.GiveCard(other.Id, Blade, 1, 7);
		string sword = World.Server.GiveCard(other.Id, Sword, 1, 3);
		other.Cards.Find(c => (string)c[1] == hero)[17] = sword;
		AtMainPage();
		World.Click("OnFriendsPage");
		Assert.True(World.RunUntil(() => GameObject.Find("FriendSearchBtn") != null), "the friends page did not show");
		World.Click("FriendSearchBtn");
		StartupTests.SetInput(World, "FriendSearchInput", "Lender");
		World.Click("FriendSearchGoBtn");
		FriendsPageAddItem row = null;
		Assert.True(World.RunUntil(() => (row = Object.FindObjectsOfType<FriendsPageAddItem>().FirstOrDefault(r => r.titleName.text == "Lender")) != null
			&& row.GetComponentInChildren<CardButton>() != null), "the search did not show the player's card");
		// a tap on the card: its details, with what it wears asked of the server
		row.GetComponentInChildren<CardButton>().SendMessage("OnClick");
		Assert.True(World.RunUntil(() => World.TopPage is UICardInfoPage && GameObject.Find("Equipments/Weapon1") != null
			&& GameObject.Find("Equipments/Weapon1").GetComponent<CardButton>().ButtonCard != null), "the card's details did not show");
		Assert.Contains("contact/getsurpassequipment", World.Requests);
		Card shown = GameObject.Find("Equipments/Weapon1").GetComponent<CardButton>().ButtonCard;
		Assert.Equal(Sword, shown.InfoID);
		Assert.Equal(3, shown.Level);
		Assert.Equal(CommonData.Instance.FindCardInfo(Blade).Name, GameObject.Find("InfoWindow/Name").GetComponent<UILabel>().text);
		Assert.StartsWith("7/", GameObject.Find("InfoWindow/Level").GetComponent<UILabel>().text);
		// not the player's own: no buttons to change it
		Assert.False(GameObject.Find("CardInfoPageGeneral_1(Clone)").GetComponent<CardInfoPage>().Buttons.activeSelf);
	}

	[Fact]
	public void ABodyguardIsFedWithOtherBodyguardsInTheItemBackpack()
	{
		string shield = Give(Shield), food1 = Give(Shield), food2 = Give(Shield);
		World.Server.GiveSilver(PlayerId, 200);
		Self.SilverCoin += 200;
		long silver = Self.SilverCoin;
		AtMainPage();
		World.Click("OnItemBackpackPage");
		// the bodyguard tab, then the bodyguard to feed
		Assert.True(World.RunUntil(() => GameObject.Find("Ani_Top") != null && !Self.IsClickBtn), "the item backpack did not show");
		GameObject.Find("Ani_Top").GetComponent<UIGeneralTopTitle>().BtnObj[4].SendMessage("OnClick");
		Assert.True(World.RunUntil(() => GameObject.Find("BagSelectShieldInfoBox(Clone)") != null), "the bodyguard box did not show");
		World.RunUntil(() => ListedButtons().Any(b => b.ButtonCard != null && b.ButtonCard.ID == shield));
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		ListedButtons().First(b => b.ButtonCard.ID == shield).SendMessage("OnClick");
		World.Click("UpBtn");
		Assert.True(World.RunUntil(() => GameObject.Find("ShieldInfoBox(Clone)") != null), "the feeding box did not show");
		// nothing picked: a tip, nothing sent
		World.Click("BuyBtn");
		World.RunFor(0.5f);
		Assert.DoesNotContain("card/upShield", World.Requests);
		// the two other bodyguards of the grid (each level 1 gives 50 exp, 2 silver an exp)
		foreach (CardButton food in GameObject.Find("ShieldInfoBox(Clone)").GetComponentsInChildren<CardButton>().Where(b => b.ButtonCard != null && (b.ButtonCard.ID == food1 || b.ButtonCard.ID == food2)).ToList())
			food.SendMessage("OnClick");
		World.Click("BuyBtn");
		Assert.True(World.RunUntil(() => Self.CardAlbum[shield].Level == 2), "the bodyguard did not rise a level");
		Assert.Contains("card/upShield", World.Requests);
		Assert.Equal(silver - 200, Self.SilverCoin);
		Assert.False(Self.CardAlbum.ContainsKey(food1) || Self.CardAlbum.ContainsKey(food2));
	}

	[Fact]
	public void ABodyguardIsWornAndTakenOffWithATicket()
	{
		string hero = Give(Blade), shield = Give(Shield), food1 = Give(Shield), food2 = Give(Shield);
		SetGeneralShield set = null;
		MessageHandler.Instance.Listener.OnSetGeneralShield = m => set = m as SetGeneralShield;
		MessageHandler.Instance.SetGeneralShield(hero, shield, 0);
		Assert.True(World.RunUntil(() => set != null), "no reply");
		Assert.True(set._result);
		Assert.Equal(shield, Self.CardAlbum[hero].ShieldList[0]);
		Assert.Equal(hero, Self.CardAlbum[shield].OwnerID);

		// the slot is taken
		set = null;
		MessageHandler.Instance.SetGeneralShield(hero, food1, 0);
		Assert.True(World.RunUntil(() => set != null), "no reply");
		Assert.False(set._result);
		Assert.Equal(shield, Self.CardAlbum[hero].ShieldList[0]);

		// taking it off needs a ticket
		UnloadGeneralShield unload = null;
		MessageHandler.Instance.Listener.OnUnloadGeneralShield = m => unload = m as UnloadGeneralShield;
		MessageHandler.Instance.UnloadGeneralShield(hero, shield, 0);
		Assert.True(World.RunUntil(() => unload != null), "no reply");
		Assert.False(unload._result);
		Give(UnloadTicket);
		unload = null;
		MessageHandler.Instance.UnloadGeneralShield(hero, shield, 0);
		Assert.True(World.RunUntil(() => unload != null), "no reply");
		Assert.True(unload._result);
		Assert.Equal("", Self.CardAlbum[hero].ShieldList[0]);
		Assert.Equal(0, Self.UnShieldTicket);
		ReloadAlbum();
		Assert.Equal(0, Held(UnloadTicket));
		Assert.Equal("", Self.CardAlbum[shield].OwnerID);
	}
}
