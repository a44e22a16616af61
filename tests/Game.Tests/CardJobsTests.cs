// Jobs of section 2.C (cards and team): lock, feed, EXP potions, rank up, fragments (summon, surpass, soul crystals),
// wake up, skills, sale and teams, sent through the game's own MessageHandler calls that the pages' buttons make.
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

public sealed class CardWorld : IDisposable
{
	public readonly GameWorld World = GameWorld.Start();

	public CardWorld()
	{
		World.LoginNewPlayer("Carder");
	}

	public void Dispose()
	{
		World.Dispose();
	}
}

// the steps the card tests share: the fixture's world, cards given by the server, the item backpack's list
public abstract class CardSteps : IClassFixture<CardWorld>
{
	protected readonly CardWorld m_Fixture;
	protected GameWorld World { get { return m_Fixture.World; } }
	protected PlayerData Self { get { return GameApp.Instance.SelfData; } }
	protected long PlayerId { get { return long.Parse(Self.AccountID); } }

	protected CardSteps(CardWorld fixture)
	{
		m_Fixture = fixture;
	}

	// test set-up: the server gives a card, and the client reads its album afresh as it does at login
	protected string Give(int infoId, int amount = 1, int level = 1)
	{
		string id = World.Server.GiveCard(PlayerId, infoId, amount, level);
		ReloadAlbum();
		return id;
	}

	protected void ReloadAlbum()
	{
		foreach (string old in Self.CardAlbum.Keys.ToList())
			Self.RemoveCard(old);
		bool done = false;
		GameApp.Instance.MsgHandler.GetCardAlbum(msg => done = true);
		Assert.True(World.RunUntil(() => done), "the album did not arrive");
	}

	// back to the MainPage, ready for a click
	protected void AtMainPage()
	{
		if (!(World.TopPage is MainPage))
		{
			World.PageManager.PopPagesTo(0);
			World.PageManager.PushPage("MainPage");
		}
		Assert.True(World.RunUntil(() => !PlayerData.Instance.IsClickBtn, 5f), "a click is still pending");
	}

	protected void OpenItemBackpack()
	{
		AtMainPage();
		World.Click("OnItemBackpackPage");
		Assert.True(World.RunUntil(() => ListedButtons().Length > 0), "the item backpack did not list its items");
	}

	protected CardButton[] ListedButtons()
	{
		GameObject list = GameObject.Find("ItemPanel");
		return list == null ? new CardButton[0] : list.GetComponentsInChildren<CardButton>();
	}

	// a tap on the listed card of this kind
	protected void PressListed(int infoId)
	{
		Assert.True(World.RunUntil(() => ListedButtons().Any(b => b.ButtonCard != null && b.ButtonCard.InfoID == infoId)), infoId + " is not listed");
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		ListedButtons().First(b => b.ButtonCard.InfoID == infoId).SendMessage("OnClick");
	}

	// items stack in one card of their kind, shared by the tests of this class: how many the client holds
	protected int Held(int infoId)
	{
		return Self.CardAlbum.Values.Where(c => c.InfoID == infoId).Sum(c => c.Amount);
	}
}

public class CardJobsTests : CardSteps
{
	// heroes 20xx01 (rank 1) and 20xx02, their souls 2901xx, materials 296001-296003, EXP potion 810110, soul crystal 810000
	const int Blade = 200101, Spear = 200201, Archer = 200301, Axe = 200401, Monk = 200501, Sword = 300101, Ranker = 201101, RankerRank2 = 201102, RankerRank3 = 201103, Seventh = 200701, Ninth = 200901, NinthSoul = 290109, Eighth = 200801, EighthSoul = 290108, Sixth = 200601, SixthRank2 = 200602, ArcherSoul = 290103;
	const int Ore = 296001, Jade = 296002, Scroll = 296003, EnchantStone = 300901, Potion = 810110, Crystal = 810000, StaminaGem = 292001;
	public CardJobsTests(CardWorld fixture) : base(fixture)
	{
	}

	void GiveSilver(int silver)
	{
		World.Server.GiveSilver(PlayerId, silver);
		Self.SilverCoin += silver;
	}

	// the fragments the client reads from the player's attributes at login
	void GiveFragments(int fragmentId, int count)
	{
		World.Server.GiveFragments(PlayerId, fragmentId, count);
		Self.fragment[fragmentId] += count;
	}

	[Fact]
	public void ALockedPieceCannotBeRecycledAndLeavingTheBackpackSendsTheLock()
	{
		// the equipment backpack (opened by the quest page's "go", as the equipment jobs open it)
		string sword = Give(Sword);
		AtMainPage();
		World.PageManager.PushPage("WeaponBackpackPage");
		CardButton piece = null;
		Assert.True(World.RunUntil(() => (piece = GameObject.Find("WeaponBackpackPagePanel").GetComponentsInChildren<CardButton>().FirstOrDefault(b => b.ButtonCard != null && b.ButtonCard.ID == sword)) != null
			&& !Self.IsClickBtn), "the sword is not listed");
		piece.SendMessage("OnClick");
		World.RunUntil(() => !Self.IsClickBtn, 5f);
		World.Click("LockBtn");
		Assert.True(Self.CardAlbum[sword].Valuable);
		// recycling: the locked piece does not join the sale, nothing is sent
		int sales = World.Requests.Count(r => r == "card/soldCardWithAmount");
		Assert.True(World.RunUntil(() => GameObject.Find("BreakBtn").GetComponent<UIButton>().enabled && !Self.IsClickBtn), "the recycle button stayed off");
		World.Click("BreakBtn");
		World.RunUntil(() => !Self.IsClickBtn, 5f);
		piece = GameObject.Find("WeaponBackpackPagePanel").GetComponentsInChildren<CardButton>().First(b => b.ButtonCard != null && b.ButtonCard.ID == sword);
		piece.SendMessage("OnPress", true);
		piece.SendMessage("OnPress", false);
		piece.SendMessage("OnClick");
		Assert.Equal(0, piece.chooseCount);
		World.RunUntil(() => !Self.IsClickBtn, 5f);
		World.Click("OkBtn");
		World.RunFor(0.5f);
		Assert.Equal(sales, World.Requests.Count(r => r == "card/soldCardWithAmount"));
		Assert.True(Self.CardAlbum.ContainsKey(sword));
		// leaving the backpack sends the lock
		World.RunUntil(() => !Self.IsClickBtn, 5f);
		GameObject.Find("Ani_Top").GetComponent<UIGeneralTopTitle>().LeftBtn.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => World.Requests.Contains("card/lockCard") && World.TopPage is MainPage), "the lock was not sent");
		ReloadAlbum();
		Assert.True(Self.CardAlbum[sword].Valuable, "the server did not keep the lock");
	}

	[Fact]
	public void FeedingFromTheDetailsConsumesTheChosenCardsRaisesTheLevelAndTakesTheFee()
	{
		// a hero no other test uses (the team list shows one card of each kind)
		string target = Give(Seventh);
		Give(Potion);
		GiveSilver(1000);
		// a bigger potion the auto pick takes; an enchant stone (no exp) and a sword the hero wears (put on as the
		// equipment backpack does), which the picker does not offer and the auto pick leaves
		Give(Potion + 1);
		string stone = Give(EnchantStone);
		string sword = Give(Sword);
		bool worn = false;
		GameApp.Instance.MsgHandler.Listener.OnEquipCard = msg => worn = true;
		GameApp.Instance.MsgHandler.EquipCard(target, 1, sword);
		Assert.True(World.RunUntil(() => worn) && Self.CardAlbum[sword].OwnerID == target, "the sword was not put on");
		OpenDetails(target);
		World.Click("ExpButton");
		Assert.True(World.RunUntil(() => GameObject.Find("FeedStartBtn") != null && !Self.IsClickBtn), "the feeding page did not show");
		// nothing chosen to eat: a box says so, nothing is sent
		World.Click("FeedStartBtn");
		Assert.True(World.RunUntil(() => GameObject.Find("MsgOkButton") != null), "no box about the missing cards");
		Assert.DoesNotContain("card/feedCard", World.Requests);
		World.Click("MsgOkButton");

		// the add button opens the picker (the items that give exp): a potion chosen by hand, its fee and exp shown, OK
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		World.Click("AddFeedBtn");
		CardButton potion = null;
		Assert.True(World.RunUntil(() => (potion = PickerButtons().FirstOrDefault(b => b.ButtonCard != null && b.ButtonCard.InfoID == Potion)) != null && !Self.IsClickBtn), "the picker did not list the potion");
		potion.SendMessage("OnClick");
		Assert.True(potion.stater.activeSelf, "the potion was not marked chosen");
		Assert.Equal("Fee: " + Card.CalculateFeedFee(Self.CardAlbum[target], new List<Card> { potion.ButtonCard }), GameObject.Find("Ani_Bottom/LeftSmallLabel").GetComponent<UILabel>().text);
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		World.Click("Button_OK");
		FeedCardPage page = null;
		Assert.True(World.RunUntil(() => GameObject.Find("CardSelector(Clone)") == null && (page = UnityEngine.Object.FindObjectOfType<FeedCardPage>()) != null), "the feeding page did not come back");
		Assert.Contains(page.FeedCards, c => c != null && c.InfoID == Potion);
		// the auto button fills the other places with what the picker offers: the items that give exp, neither in a team,
		// nor locked, nor worn
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		World.Click("AutoFeedBtn");
		List<Card> eaten = page.FeedCards.Where(c => c != null).ToList();
		Assert.Contains(eaten, c => c.InfoID == Potion + 1);
		Assert.All(eaten, c => Assert.Equal(UsageType.LevelUp, c.Info.Usage));
		Card before = Self.CardAlbum[target].Clone();
		int exp = Card.CalculateFeedExp(before, eaten), fee = Card.CalculateFeedFee(before, eaten);
		long silver = Self.SilverCoin;
		// a refusal handed to the page (the handler set to pass errors on): the server, short of silver, refuses the
		// feed; the page stays with the cards as chosen, and starts again
		int serverSilver = World.Server.PlayerNamed("Carder").Silver;
		World.Server.PlayerNamed("Carder").Silver = 0;
		GameApp.Instance.MsgHandler.HandleErrorByCallback = true;
		int feeds = World.Requests.Count(r => r == "card/feedCard");
		try
		{
			World.Click("FeedStartBtn");
			Assert.True(World.RunUntil(() => World.Requests.Count(r => r == "card/feedCard") > feeds), "the feed was not sent");
			World.RunFor(1f);
		}
		finally
		{
			GameApp.Instance.MsgHandler.HandleErrorByCallback = false;
			World.Server.PlayerNamed("Carder").Silver = serverSilver;
		}
		Assert.Null(GameObject.Find("FeedCaculatePage_1(Clone)"));
		Assert.Equal(eaten.Count, page.FeedCards.Count(c => c != null));
		Assert.Equal(silver, Self.SilverCoin);
		World.Click("FeedStartBtn");
		Assert.True(World.RunUntil(() => eaten.All(c => !Self.CardAlbum.ContainsKey(c.ID) || Self.CardAlbum[c.ID].Amount < c.Amount)), "the eaten cards stayed");
		Assert.Contains("card/feedCard", World.Requests);
		Assert.Equal(silver - fee, Self.SilverCoin);
		Card after = Self.CardAlbum[target];
		Assert.True(after.Level > before.Level || after.Exp == before.Exp + exp, "the card gained no exp");
		Assert.Equal(target, Self.CardAlbum[sword].OwnerID);
		Assert.True(Self.CardAlbum.ContainsKey(stone), "the enchant stone was eaten");
		// the animation, then the reckoning; its back button returns to the feeding page
		Assert.True(World.RunUntil(() => GameObject.Find("FeedCaculateBackBtn") != null, 20f), "no reckoning shown");
		World.Click("FeedCaculateBackBtn");
		Assert.True(World.RunUntil(() => GameObject.Find("FeedCaculatePage_1(Clone)") == null && GameObject.Find("FeedStartBtn") != null), "the feeding page did not come back");
	}

	CardButton[] PickerButtons()
	{
		GameObject picker = GameObject.Find("CardSelector(Clone)");
		return picker == null ? new CardButton[0] : picker.GetComponentsInChildren<CardButton>();
	}

	[Fact]
	public void ExpPotionsLevelTheCardAndAreUsedUp()
	{
		string target = Give(Blade);
		string potions = Give(Potion, 5);
		int held = Held(Potion);
		// a card rises no higher than its player
		World.Server.PlayerNamed("Carder").Level = 10;
		Self.Level = 10;
		// the item backpack's use button on an EXP potion (usage 900001) opens the level-up page
		OpenItemBackpack();
		PressListed(Potion);
		World.Click("UseBtn");
		Assert.True(World.RunUntil(() => GameObject.Find(target) != null), "the level-up page did not list the card");
		World.Click(target);
		// the small potion's button (slot 0): each tap drinks one, 100 exp
		for (int i = 0; i < 3; i++)
		{
			GameObject drink = GameObject.Find("Button0");
			drink.SendMessage("OnPress", true);
			drink.SendMessage("OnPress", false);
			drink.SendMessage("OnClick");
		}
		Assert.Equal((held - 3).ToString(), GameObject.Find("Button0/Amount").GetComponent<UILabel>().text);
		// closing the page sends what was drunk
		World.Click("CloseButton");
		Assert.True(World.RunUntil(() => Self.CardAlbum[target].Level == 3), "the card did not level up");
		Assert.Contains("card/useCard", World.Requests);
		Assert.Equal(0, Self.CardAlbum[target].Exp);
		Assert.Equal(held - 3, Self.CardAlbum[potions].Amount);
	}

	[Fact]
	public void TappingAnotherCardOnTheLevelUpPageMovesTheCheckMark()
	{
		string first = Give(Blade);
		string second = Give(Spear);
		Give(Potion, 1);
		World.Server.PlayerNamed("Carder").Level = 10;
		Self.Level = 10;
		OpenItemBackpack();
		PressListed(Potion);
		World.Click("UseBtn");
		Assert.True(World.RunUntil(() => GameObject.Find(first) != null && GameObject.Find(second) != null), "the level-up page did not list the cards");
		World.Click(first);
		// a tap on the other card: press, release, click
		GameObject other = GameObject.Find(second);
		other.SendMessage("OnPress", true);
		other.SendMessage("OnPress", false);
		other.SendMessage("OnClick");
		Assert.True(other.GetComponent<UILevelUpItem>().Checked.activeSelf, "the tapped card is not checked");
		Assert.False(GameObject.Find(first).GetComponent<UILevelUpItem>().Checked.activeSelf, "the card before is still checked");
		World.Click("CloseButton");
	}

	[Fact]
	public void RankingUpFromTheDetailsTwiceTurnsTheCardIntoTheNextRanksForMaterialsAndSilver()
	{
		// a hero no other test uses (the team list shows one card of each kind), of the same quality after its rank ups (chosen rows)
		string target = Give(Ranker);
		GiveSilver(15000);
		OpenDetails(target);
		World.Click("RankUpButton");
		Assert.True(World.RunUntil(() => GameObject.Find("RankUpStartBtn") != null && !Self.IsClickBtn), "the rank-up page did not show");
		// no materials held: a tip, nothing sent
		World.Click("RankUpStartBtn");
		Assert.True(World.RunUntil(() => GameObject.Find("WaringPos/AllTipLabel(Clone)") != null), "no tip about the materials");
		Assert.DoesNotContain("card/rankupCard", World.Requests);
		World.Click("RankUpBackBtn");
		Assert.True(World.RunUntil(() => World.TopPage is UICardInfoPage && !Self.IsClickBtn), "the details did not come back");

		Give(Ore, 4);
		Give(Jade, 2);
		Give(Scroll);
		int ores = Held(Ore), jades = Held(Jade), scrolls = Held(Scroll);
		long silver = Self.SilverCoin;
		World.Click("RankUpButton");
		Assert.True(World.RunUntil(() => GameObject.Find("RankUpStartBtn") != null && !Self.IsClickBtn), "the rank-up page did not show");
		// refused by the server (its silver short): the page's buttons work again
		GameServer.Player me = World.Server.PlayerNamed("Carder");
		int kept = me.Silver;
		me.Silver = 0;
		World.Click("RankUpStartBtn");
		Assert.True(World.RunUntil(() => World.Requests.Contains("card/rankupCard") && GameObject.Find("RankUpBackBtn").GetComponent<UIImageButton>().isEnabled), "the refused rank-up left the back button off");
		me.Silver = kept;
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		World.Click("RankUpStartBtn");
		Assert.True(World.RunUntil(() => Self.CardAlbum[target].InfoID == RankerRank2), "the card did not rank up");
		Assert.Equal(silver - 5000, Self.SilverCoin);
		// the Composite row takes two ores and one jade
		Assert.Equal(ores - 2, Held(Ore));
		Assert.Equal(jades - 1, Held(Jade));
		// the card shown after the reply: its steps (the skill-up panel, the gains), then a tap closes it
		Assert.True(World.RunUntil(() => GameObject.Find("CardTextureDisplay(Clone)/NewSkillBtn") != null && !Self.IsClickBtn, 20f), "the rank-up was not shown");
		World.Click("NewSkillBtn");
		Assert.True(World.RunUntil(() => GameObject.Find("NewSkillBtn") != null && GameObject.Find("NewSkillBtn").GetComponent<UIButtonMessage>().functionName == "OnShowRankUpJumpUpLabelClick" && !Self.IsClickBtn, 10f), "no gains to show");
		World.Click("NewSkillBtn");
		Assert.True(World.RunUntil(() => GameObject.Find("CardTextureDisplay(Clone)/Screen") != null && !Self.IsClickBtn, 10f), "the shown card cannot be closed");
		World.Click("Screen");
		Assert.True(World.RunUntil(() => GameObject.Find("CardTextureDisplay(Clone)") == null && World.TopPage is UICardInfoPage, 10f), "the details did not come back");

		// the arrows away and back show the ranked card, which ranks up again by the second rank's Composite row
		foreach (string arrow in new[] { "ArrowRight", "ArrowLeft" })
		{
			World.Click(arrow);
			World.RunUntil(() => !Self.IsClickBtn, 2f);
		}
		World.Click("RankUpButton");
		Assert.True(World.RunUntil(() => GameObject.Find("RankUpStartBtn") != null && !Self.IsClickBtn), "the rank-up page did not show");
		World.Click("RankUpStartBtn");
		Assert.True(World.RunUntil(() => Self.CardAlbum[target].InfoID == RankerRank3), "the card did not rank up again");
		Assert.Equal(silver - 15000, Self.SilverCoin);
		Assert.Equal(ores - 4, Held(Ore));
		Assert.Equal(scrolls - 1, Held(Scroll));
		Assert.True(World.RunUntil(() => GameObject.Find("CardTextureDisplay(Clone)/NewSkillBtn") != null && !Self.IsClickBtn, 20f), "the second rank-up was not shown");
		foreach (string step in new[] { "OnShowSkillUpClick", "OnShowRankUpJumpUpLabelClick" })
		{
			Assert.True(World.RunUntil(() => GameObject.Find("NewSkillBtn") != null && GameObject.Find("NewSkillBtn").GetComponent<UIButtonMessage>().functionName == step && !Self.IsClickBtn, 10f), "no step " + step);
			World.Click("NewSkillBtn");
		}
		Assert.True(World.RunUntil(() => GameObject.Find("CardTextureDisplay(Clone)/Screen") != null && !Self.IsClickBtn, 10f), "the shown card cannot be closed");
		World.Click("Screen");
		// the top rank (no Composite row): no rank up
		Assert.True(World.RunUntil(() => GameObject.Find("CardTextureDisplay(Clone)") == null && World.TopPage is UICardInfoPage && GameObject.Find("RankUpButton") == null, 10f), "the rank up is still offered");
	}

	[Fact]
	public void RankingUpAStartingHeroShowsTheSkillItsNewQualityOpens()
	{
		// a starting hero no other test uses: its rank up (200602) raises its quality from 2 to 3, which opens its fourth skill (2002)
		string target = Give(Sixth);
		Give(Ore, 2);
		Give(Jade);
		GiveSilver(5000);
		OpenDetails(target);
		World.Click("RankUpButton");
		Assert.True(World.RunUntil(() => GameObject.Find("RankUpStartBtn") != null && !Self.IsClickBtn), "the rank-up page did not show");
		World.Click("RankUpStartBtn");
		Assert.True(World.RunUntil(() => Self.CardAlbum[target].InfoID == SixthRank2), "the card did not rank up");
		// the card shown: the new skill first, then the skill-up panel and the gains, then a tap closes it
		Assert.True(World.RunUntil(() => GameObject.Find("CardTextureDisplay(Clone)/NewSkillBtn") != null && !Self.IsClickBtn, 20f), "the rank-up was not shown");
		World.Click("NewSkillBtn");
		Assert.True(World.RunUntil(() => GameObject.Find("NewSkill/Slide/Name") != null), "the new skill was not shown");
		Assert.Equal("Whirlwind", GameObject.Find("NewSkill/Slide/Name").GetComponent<UILabel>().text);
		foreach (string step in new[] { "OnShowSkillUpClick", "OnShowRankUpJumpUpLabelClick" })
		{
			Assert.True(World.RunUntil(() => GameObject.Find("NewSkillBtn") != null && GameObject.Find("NewSkillBtn").GetComponent<UIButtonMessage>().functionName == step && !Self.IsClickBtn, 10f), "no step " + step);
			World.Click("NewSkillBtn");
		}
		Assert.True(World.RunUntil(() => GameObject.Find("CardTextureDisplay(Clone)/Screen") != null && !Self.IsClickBtn, 10f), "the shown card cannot be closed");
		World.Click("Screen");
		Assert.True(World.RunUntil(() => GameObject.Find("CardTextureDisplay(Clone)") == null && World.TopPage is UICardInfoPage, 10f), "the details did not come back");
	}

	// the hero into the team's third place (leaving the team page sends the team), then back on the team page a tap on its
	// name bar opens its details
	void OpenDetails(string cardId)
	{
		AtMainPage();
		World.Click("OnContingentPage");
		DragOntoPlace(cardId, 2);
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		World.Click("LeftBtn");
		Assert.True(World.RunUntil(() => World.Server.PlayerNamed("Carder").Groups[Self.CurrentGroupID][2] == cardId), "the server did not keep the team");
		AtMainPage();
		World.Click("OnContingentPage");
		ContingentPage page = null;
		Assert.True(World.RunUntil(() => (page = World.TopPage as ContingentPage) != null && page.modelload != null), "the team page did not show");
		Assert.True(World.RunUntil(() => page.modelload.NameList[2] != null && page.modelload.NameList[2].activeInHierarchy && !Self.IsClickBtn), "the hero has no name bar");
		page.modelload.NameList[2].SendMessage("OnClick");
		Assert.True(World.RunUntil(() => World.TopPage is UICardInfoPage && GameObject.Find("CardInfoPageGeneral_1(Clone)") != null), "the details did not show");
		World.RunUntil(() => !Self.IsClickBtn, 2f);
	}

	[Fact]
	public void FragmentsSummonTheirHeroForSilverOnlyWhenThereAreEnough()
	{
		// the team page's tile of the archer's fragments (the archer costs 1000 silver a star)
		GiveFragments(ArcherSoul, 10);
		World.Server.PlayerNamed("Carder").Silver = 0;
		Self.SilverCoin = 0;
		AtMainPage();
		World.Click("OnContingentPage");
		PressTile(ArcherSoul);
		// too little silver: the dialog gives way to an offer to buy silver, nothing is sent
		World.Click("Ok_Btn");
		Assert.True(World.RunUntil(() => GameObject.Find("MsgCancelButton") != null), "no offer to buy silver");
		Assert.DoesNotContain("card/fragment_summon", World.Requests);
		World.Click("MsgCancelButton");

		GiveSilver(1000);
		PressTile(ArcherSoul);
		World.Click("Ok_Btn");
		Assert.True(World.RunUntil(() => Self.fragment[ArcherSoul] == 0), "no hero was summoned");
		Assert.Contains("card/fragment_summon", World.Requests);
		Assert.Equal(0, Self.SilverCoin);
		Assert.Contains(Self.CardAlbum.Values, c => c.InfoID == Archer);
	}

	[Fact]
	public void TooFewFragmentsOpenTheirDropGuide()
	{
		// the spearman's fragments: fewer than the 10 a summon takes
		int held = Self.fragment[290102], requestsBefore = World.Requests.Count;
		AtMainPage();
		World.Click("OnContingentPage");
		PressTile(290102);
		Assert.True(World.RunUntil(() => World.TopPage is DropGuidePage && GameObject.Find("DropGuideContent(Clone)") != null), "the drop guide did not show");
		Assert.True(World.RunUntil(() => GameObject.Find("DropGuideContent(Clone)/EXPStatus").GetComponent<UILabel>().text == "(" + held + "/10)"), "the fragments held and needed are not shown: " + GameObject.Find("DropGuideContent(Clone)/EXPStatus").GetComponent<UILabel>().text);
		Assert.DoesNotContain("card/fragment_summon", World.Requests.Skip(requestsBefore));
		// leave: back to the team page
		World.Click("LeaveBtn");
		Assert.True(World.RunUntil(() => World.TopPage is ContingentPage), "the team page did not come back");
		World.Click("LeftBtn");
		Assert.True(World.RunUntil(() => World.TopPage is MainPage), "the home page did not come back");
	}

	// a hero's tile pressed, dragged and let go over a place of the team, or over nothing for a place below 0 (the engine's
	// touch names the object under it)
	TeamRoleSelector DragOntoPlace(string cardId, int place)
	{
		Assert.True(World.RunUntil(() => Tiles().Any(t => t.showCard != null && t.showCard.ID == cardId)), "the owned hero has no tile");
		GroupCardButton tile = Tiles().First(t => t.showCard.ID == cardId);
		TeamRoleSelector places = UnityEngine.Object.FindObjectOfType<TeamRoleSelector>();
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		tile.SendMessage("OnPress", true);
		tile.SendMessage("OnDragStart");
		Assert.True(places.TargetArray[place < 0 ? 0 : place].activeSelf, "the places were not shown while dragging");
		UICamera.hoveredObject = place < 0 ? null : places.TargetArray[place];
		tile.SendMessage("OnDragEnd");
		return places;
	}

	void PressTile(int infoId)
	{
		Assert.True(World.RunUntil(() => Tiles().Any(t => t.showCard != null && t.showCard.InfoID == infoId)), infoId + " has no tile");
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		Tiles().First(t => t.showCard.InfoID == infoId).SendMessage("OnClick");
	}

	GroupCardButton[] Tiles()
	{
		GameObject list = GameObject.Find("MartialScrollPanel");
		return list == null ? new GroupCardButton[0] : list.GetComponentsInChildren<GroupCardButton>();
	}

	[Fact]
	public void SurpassingFromTheDetailsSpendsSoulsAndSilverForEachStar()
	{
		// a hero no other test uses, its souls 290109; the second star takes 10 souls and 2000 silver, the third 20 and 3000
		string target = Give(Ninth);
		GiveFragments(NinthSoul, 5);
		GiveSilver(5000);
		OpenDetails(target);
		World.Click("SurpassButton");
		Assert.True(World.RunUntil(() => GameObject.Find("SurpassStartBtn") != null && !Self.IsClickBtn), "the surpass page did not show");
		// too few souls: a tip, nothing sent
		World.Click("SurpassStartBtn");
		Assert.True(World.RunUntil(() => GameObject.Find("WaringPos/AllTipLabel(Clone)") != null), "no tip about the souls");
		Assert.DoesNotContain("card/fragment_surpass", World.Requests);
		World.Click("SurpassCloseBtn");
		Assert.True(World.RunUntil(() => World.TopPage is UICardInfoPage && !Self.IsClickBtn), "the details did not come back");

		GiveFragments(NinthSoul, 10);
		long silver = Self.SilverCoin;
		World.Click("SurpassButton");
		Assert.True(World.RunUntil(() => GameObject.Find("SurpassStartBtn") != null && !Self.IsClickBtn), "the surpass page did not show");
		for (int star = 1; star <= 2; star++)
		{
			// the silver the page shows is the silver taken
			int cost = int.Parse(GameObject.Find("Right/Money").GetComponent<UILabel>().text);
			World.Click("SurpassStartBtn");
			Assert.True(World.RunUntil(() => Self.CardAlbum[target].SurpassTimes == star), "the card did not surpass");
			Assert.Equal(1000 * (star + 1), cost);
			Assert.Equal(silver -= cost, Self.SilverCoin);
			Assert.Equal(star == 1 ? 5 : 0, Self.fragment[NinthSoul]);
			GiveFragments(NinthSoul, 15);
			// the card shown after the reply: the gains, then a tap closes it and the surpass page shows the next star
			Assert.True(World.RunUntil(() => GameObject.Find("CardTextureDisplay(Clone)/NewSkillBtn") != null && !Self.IsClickBtn, 20f), "the surpass was not shown");
			World.Click("NewSkillBtn");
			Assert.True(World.RunUntil(() => GameObject.Find("CardTextureDisplay(Clone)/Screen") != null && !Self.IsClickBtn, 10f), "the shown card cannot be closed");
			World.Click("Screen");
			Assert.True(World.RunUntil(() => GameObject.Find("CardTextureDisplay(Clone)") == null && GameObject.Find("SurpassStartBtn") != null && !Self.IsClickBtn, 10f), "the surpass page did not come back");
		}
	}

	[Fact]
	public void WakingUpFromTheDetailsSpendsSoulsAScrollAndSilver()
	{
		// a hero no other test uses; its first wake-up (WakeBase 200800) takes 5 souls, a scroll and 2000 silver
		string target = Give(Eighth);
		Give(Scroll);
		int scrolls = Held(Scroll);
		GiveFragments(EighthSoul, 3);
		GiveSilver(2000);
		long silver = Self.SilverCoin;
		OpenDetails(target);
		World.Click("WakeUpButton");
		Assert.True(World.RunUntil(() => GameObject.Find("WakeUpStartBtn") != null && !Self.IsClickBtn), "the wake-up page did not show");
		Assert.Equal("[EE0000]3[EEEEEE]/5", GameObject.Find("Amounts/Amount0").GetComponent<UILabel>().text);
		// the scroll's place opens its guide (the count held), closed again
		World.Click("Material1");
		Assert.True(World.RunUntil(() => GameObject.Find("MaterialGuide(Clone)/MatNumber") != null), "the scroll's guide did not show");
		Assert.Equal(scrolls.ToString(), GameObject.Find("MaterialGuide(Clone)/MatNumber").GetComponent<UILabel>().text);
		World.Click("MaterialGuideCloseBtn");
		Assert.True(World.RunUntil(() => GameObject.Find("MaterialGuide(Clone)") == null && !Self.IsClickBtn), "the guide stayed");
		// too few souls: a tip, nothing sent
		World.Click("WakeUpStartBtn");
		Assert.True(World.RunUntil(() => GameObject.Find("TipPos/AllTipLabel(Clone)") != null), "no tip about the souls");
		Assert.DoesNotContain("card/wakeupCard", World.Requests);
		World.Click("WakeUpCloseBtn");
		Assert.True(World.RunUntil(() => World.TopPage is UICardInfoPage && !Self.IsClickBtn), "the details did not come back");

		GiveFragments(EighthSoul, 2);
		World.Click("WakeUpButton");
		Assert.True(World.RunUntil(() => GameObject.Find("WakeUpStartBtn") != null && !Self.IsClickBtn), "the wake-up page did not show");
		World.Click("WakeUpStartBtn");
		Assert.True(World.RunUntil(() => Self.CardAlbum[target].Wakeup == 1), "the card did not wake up");
		Assert.Equal(0, Self.fragment[EighthSoul]);
		Assert.Equal(scrolls - 1, Held(Scroll));
		Assert.Equal(silver - 2000, Self.SilverCoin);
		// the card shown after the reply: the gains, then a tap closes it; the page shows its first point and the next wake-up's silver
		Assert.True(World.RunUntil(() => GameObject.Find("CardTextureDisplay(Clone)/NewSkillBtn") != null && !Self.IsClickBtn, 20f), "the wake-up was not shown");
		World.Click("NewSkillBtn");
		Assert.True(World.RunUntil(() => GameObject.Find("CardTextureDisplay(Clone)/Screen") != null && !Self.IsClickBtn, 10f), "the shown card cannot be closed");
		World.Click("Screen");
		Assert.True(World.RunUntil(() => GameObject.Find("CardTextureDisplay(Clone)") == null && GameObject.Find("WakeUpStartBtn") != null, 10f), "the wake-up page did not come back");
		Assert.NotNull(GameObject.Find("Points/Point0/Point"));
		Assert.Equal("4000", GameObject.Find("WakeUpContent(Clone)/Contents/Silver").GetComponent<UILabel>().text);
	}

	[Fact]
	public void ASkillRisesOnTheDetailsSkillListForSilverAndScrolls()
	{
		// a hero no other test uses; its first skill (2001, up to level 5) at level 1 takes 100 silver and a scroll to rise
		string monk = Give(Monk);
		World.Server.PlayerNamed("Carder").Silver = 0;
		Self.SilverCoin = 0;
		// skills rise from player level 5 (GameSetting SkillOpenLevel)
		World.Server.PlayerNamed("Carder").Level = 10;
		Self.Level = 10;
		AtMainPage();
		World.Click("OnContingentPage");
		// into the team's third place, then a tap on its name bar opens its details
		DragOntoPlace(monk, 2);
		ContingentPage page = World.TopPage as ContingentPage;
		Assert.True(World.RunUntil(() => page.modelload.NameList[2] != null && page.modelload.NameList[2].activeInHierarchy && !Self.IsClickBtn), "the hero has no name bar");
		page.modelload.NameList[2].SendMessage("OnClick");
		Assert.True(World.RunUntil(() => World.TopPage is UICardInfoPage && GameObject.Find("CardInfoPageGeneral_1(Clone)") != null), "the details did not show");
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		World.Click("SkillButton");
		SkillItems first = null;
		Assert.True(World.RunUntil(() => (first = GameObject.Find("SkillGrid").GetComponentsInChildren<SkillItems>().FirstOrDefault(r => r.skillOrder == 0)) != null
			&& first.upBtn.GetComponent<UIButtonMessage>() != null), "the skills were not listed");
		// too little silver: the offer to buy some, nothing counted
		first.upBtn.SendMessage("OnClick");
		Assert.True(World.RunUntil(() => GameObject.Find("SilverCancelBtn") != null), "no offer to buy silver");
		World.Click("SilverCancelBtn");
		Assert.Equal(0, first.MessageSkill);

		GiveSilver(100);
		Give(Scroll);
		int scrolls = Held(Scroll);
		first = GameObject.Find("SkillGrid").GetComponentsInChildren<SkillItems>().First(r => r.skillOrder == 0);
		first.upBtn.SendMessage("OnClick");
		Assert.Equal(1, first.MessageSkill);
		// leaving the details sends the levels raised
		World.Click("BackBtn");
		Assert.True(World.RunUntil(() => Self.CardAlbum[monk].SkillLevelList[0] == 2), "the skill did not rise");
		Assert.Contains("card/upgrade_skill", World.Requests);
		Assert.Equal(0, Self.SilverCoin);
		ReloadAlbum();
		Assert.Equal(2, Self.CardAlbum[monk].SkillLevelList[0]);
		Assert.Equal(scrolls - 1, Held(Scroll));
	}

	[Fact]
	public void SoulCrystalsBecomeFragmentsOfTheChosenHero()
	{
		string target = Give(Spear);
		string crystals = Give(Crystal, 3);
		int held = Held(Crystal), fragments = Self.fragment[290102];
		// the item backpack's use button on a soul crystal (usage 900015) opens the soul convert page
		OpenItemBackpack();
		PressListed(Crystal);
		World.Click("UseBtn");
		Assert.True(World.RunUntil(() => GameObject.Find(target) != null), "the soul convert page did not list the hero");
		World.Click(target);
		World.Click("Button1st");
		World.Click("Button1st");
		// closing the page sends what was added
		World.Click("CloseButton");
		Assert.True(World.RunUntil(() => Self.fragment[290102] == fragments + 2), "no fragments were added");
		Assert.Contains("card/card_to_fragment", World.Requests);
		Assert.Equal(held - 2, Self.CardAlbum[crystals].Amount);
	}

	[Fact]
	public void RecyclingItemsInTheItemBackpackPaysTheirPrice()
	{
		string potions = Give(Potion, 5);
		int held = Held(Potion);
		long silver = Self.SilverCoin;
		int sales = World.Requests.Count(r => r == "card/soldCardWithAmount");
		OpenItemBackpack();
		// the recycle button (it answers once the list has loaded): each tap on an item adds one of it to the sale
		Assert.True(World.RunUntil(() => GameObject.Find("BreakBtn").GetComponent<UIButton>().enabled && !Self.IsClickBtn), "the recycle button stayed off");
		World.Click("BreakBtn");
		// nothing picked: nothing is sent
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		World.Click("OkBtn");
		World.RunFor(0.5f);
		Assert.Equal(sales, World.Requests.Count(r => r == "card/soldCardWithAmount"));
		World.RunUntil(() => !Self.IsClickBtn, 5f);
		for (int i = 0; i < 2; i++)
		{
			CardButton item = ListedButtons().First(b => b.ButtonCard.InfoID == Potion);
			item.SendMessage("OnPress", true);
			item.SendMessage("OnPress", false);
			item.SendMessage("OnClick");
		}
		Assert.Equal(2, ListedButtons().First(b => b.ButtonCard.InfoID == Potion).chooseCount);
		World.RunUntil(() => !Self.IsClickBtn, 5f);
		World.Click("OkBtn");
		// the ItemSell row pays 10 a potion
		Assert.True(World.RunUntil(() => Self.SilverCoin == silver + 20), "the potions were not sold");
		Assert.Equal(sales + 1, World.Requests.Count(r => r == "card/soldCardWithAmount"));
		Assert.Equal(held - 2, Self.CardAlbum[potions].Amount);
	}

	[Fact]
	public void AutoFillingATeamPutsTheStrongestGeneralsInItAndStoresIt()
	{
		// two strong heroes, stronger than the others held
		string a = Give(Blade, 1, 20), b = Give(Archer, 1, 20);
		AtMainPage();
		World.Click("OnContingentPage");
		Assert.True(World.RunUntil(() => GameObject.Find("GroupCardButton(Clone)") != null), "the team page did not list the cards");
		// auto-fill the team by power, then leave: the page sends the new team
		World.Click("AutoBtn");
		World.Click("LeftBtn");
		Assert.True(World.RunUntil(() => World.Requests.Contains("player/formCardGroup")), "the team was not sent");
		Assert.True(World.RunUntil(() => World.TopPage is MainPage), "the team page did not close");
		List<string> team = Self.CardGroupList[Self.CurrentGroupID];
		Assert.Contains(a, team);
		Assert.Contains(b, team);
		Assert.True(World.RunUntil(() => World.Server.PlayerNamed("Carder").Groups[Self.CurrentGroupID].Take(3).SequenceEqual(team.Take(3))), "the server kept another team");
	}

	[Fact]
	public void AHeroDraggedFromTheListOntoAPlaceJoinsTheTeam()
	{
		// a hero no other test puts in a team; the list finds it by its base id (200400)
		string axe = Give(Axe, 1, 5);
		AtMainPage();
		World.Click("OnContingentPage");
		TeamRoleSelector places = DragOntoPlace(axe, 1);
		Assert.Equal(axe, Self.CardGroupList[Self.CurrentGroupID][1]);
		Assert.False(places.TargetArray[1].activeSelf, "the places stayed shown");
		// let go over nothing: the team stays, the places go
		DragOntoPlace(axe, -1);
		Assert.Equal(axe, Self.CardGroupList[Self.CurrentGroupID][1]);
		Assert.False(places.TargetArray[1].activeSelf, "the places stayed shown after a drop over nothing");
		// leaving sends the team
		World.Click("LeftBtn");
		Assert.True(World.RunUntil(() => World.Server.PlayerNamed("Carder").Groups[Self.CurrentGroupID][1] == axe), "the server did not keep the hero in the team");
	}

	[Fact]
	public void ATeamMembersDetailsShowItsCard()
	{
		AtMainPage();
		World.Click("OnContingentPage");
		// a tap on a team member's name bar opens its details
		ContingentPage page = null;
		Assert.True(World.RunUntil(() => (page = World.TopPage as ContingentPage) != null && page.modelload != null
			&& page.modelload.NameList.Any(n => n != null && n.activeInHierarchy)), "the team has no name bars");
		World.RunUntil(() => !Self.IsClickBtn, 2f);
		page.modelload.NameList.First(n => n != null && n.activeInHierarchy).SendMessage("OnClick");
		Assert.True(World.RunUntil(() => World.TopPage is UICardInfoPage && GameObject.Find("CardInfoPageGeneral_1(Clone)") != null), "the details did not show");
		// one of the team, with its level and power
		string name = GameObject.Find("InfoWindow/Name").GetComponent<UILabel>().text;
		string level = GameObject.Find("InfoWindow/Level").GetComponent<UILabel>().text;
		string power = GameObject.Find("InfoWindow/Power").GetComponent<UILabel>().text;
		Assert.Contains(Self.CardGroupList[Self.CurrentGroupID].Where(id => id != "").Select(id => Self.CardAlbum[id]), c => c.Info.Name == name
			&& string.Format("{0}/{1}", c.Level, c.MaxLV) == level && FightingFormula.CardPower(c, Self.MilitarySaintLevel).ToString() == power);
	}

	[Fact]
	public void StaminaGemsRestoreStaminaAndAreUsedUp()
	{
		Give(StaminaGem, 2);
		Give(Potion);
		int gems = Held(StaminaGem), stamina = Self.Stamina;
		OpenItemBackpack();
		// the item backpack's use button on a stamina gem (usage 900008)
		PressListed(StaminaGem);
		World.Click("UseBtn");
		// the gem's CardData row restores 50
		Assert.True(World.RunUntil(() => Self.Stamina == stamina + 50), "the stamina was not restored");
		Assert.Contains("card/get_stamina", World.Requests);
		// the list shows the gems left
		Assert.Equal((gems - 1).ToString(), ListedButtons().First(b => b.ButtonCard.InfoID == StaminaGem)._cardAmount.text);
		ReloadAlbum();
		Assert.Equal(gems - 1, Held(StaminaGem));
	}
}
