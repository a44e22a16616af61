using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

// Jobs of top-up rewards and paid offers, for one logged-in player ("Topper") while a top-up event runs.
public class ShopMoreJobsTests : IClassFixture<ShopMoreJobsTests.World>
{
	public sealed class World : IDisposable
	{
		public readonly GameWorld Game;
		public World()
		{
			// the app store sets up once an app start (the table loading's end): this world's start is a new one
			AppStoreManager.Instance.Initialized = false;
			Game = GameWorld.Start();
			// a top-up event runs (the server stand-in runs none by default): 100 ... 3000 gold
			Game.Server.PrepaidEvents.Add(GameServer.PrepaidEvent.Chosen());
			// the growth fund and the IAP gift bag run (none by default)
			Game.Server.PaidOffers = true;
			// a gift pack is on offer (none by default): hero 200101, 100 gold, 50000 silver, twice, for 90
			Game.Server.GiftPackEvents.Add(GameServer.GiftPackEvent.Chosen());
			// the README's other settings of jobs 44, 45 and 51, whose buttons share the top row: the first-purchase offer
			// (while below 1000 topped-up gold, as the top-up test's 350 stays), a roulette, a promo code
			Game.Server.FirstBuyGoldCount = 1000;
			Game.Server.Roulette = new GameServer.RouletteEvent();
			Game.Server.PromoCodes["GIFT"] = 100;
			Game.LoginNewPlayer("Topper");
		}
		public void Dispose() { Game.Dispose(); }
	}

	readonly GameWorld w;
	public ShopMoreJobsTests(World world) { w = world.Game; }

	GameServer.Player Me { get { return w.Server.PlayerNamed("Topper"); } }

	void Home() { ShopJobsTests.Home(w); }

	// the home screen's top row (laid out, its scrolling set up, a frame after the home screen shows) holds every
	// button on and within its clip, the one asked for among them
	void ClickTopRow(string name)
	{
		Home();
		ScrollPanel row = null;
		GameObject button = null;
		Assert.True(w.RunUntil(() =>
		{
			GameObject grid = GameObject.Find("TopBtnGrid(Clone)");
			row = grid == null ? null : grid.GetComponent<ScrollPanel>();
			button = row == null ? null : row.ScrollObjChild.Find(o => o != null && o.name == name);
			return button != null && row.Panel.onClipMove != null && !row.ObjGride.enabled && !GameApp.Instance.SelfData.IsClickBtn;
		}), "no " + name + " in the top row");
		Vector4 clip = row.Panel.finalClipRegion;
		foreach (Transform b in row.ObjGride.transform)
		{
			Assert.True(b.gameObject.activeSelf, b.name + " is off");
			Assert.InRange(b.localPosition.x, clip.x - clip.z / 2, clip.x + clip.z / 2);
		}
		button.SendMessage("OnClick");
	}

	StoreGiftPageContents OpenTopUpRewards()
	{
		Home();
		w.Click("PrepaidGiftButton");
		Assert.True(w.RunUntil(() => w.TopPage is StoreGiftPage && GameObject.Find("StoreGiftPageContents(Clone)/return") != null), "the top-up rewards did not show " + w.TopPage + " " + GameObject.Find("StoreGiftPageContents(Clone)"));
		return GameObject.Find("StoreGiftPageContents(Clone)").GetComponent<StoreGiftPageContents>();
	}

	static string Label(string path) { return GameObject.Find("StoreGiftPageContents(Clone)/" + path).GetComponent<UILabel>().text; }

	// ---- job 45: the top-up rewards (GameServer.PrepaidEvent.Chosen: 100 gold silver 10000, 300 hero 200101, 600 gold
	// 50, ...) ----

	// The home screen's gift button shows the event's six thresholds and their rewards; nothing topped up, none is
	// taken and the receive button does not show; the gold store's button leads to the store, where a purchase stays
	// unpaid. Gold topped up (a test's own call) sends the rewards of the thresholds passed by mail; the page shows them
	// taken and counts to the next threshold.
	[Fact]
	public void TopUpRewardsShowTheirThresholdsAndTheRewardsTakenOnlyAfterATopUp()
	{
		OpenTopUpRewards();
		Assert.Equal(new[] { "100", "300", "600", "1000", "2000", "3000" }, Enumerable.Range(0, 6).Select(i => Label("Refill" + i)));
		Assert.Equal(string.Format(MainUIGeneral.FormatString(5001254), 100), Label("Countdown"));
		List<GameObject> boxes = UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.name == "amount").Select(l => l.transform.parent.gameObject).ToList();
		Assert.Equal(6, boxes.Count);
		Assert.Contains(boxes, b => b.transform.Find("amount").GetComponent<UILabel>().text == "x10000");
		CardButton hero = UnityEngine.Object.FindObjectsOfType<CardButton>().Single(c => c.transform.parent != null && c.transform.parent.Find("amount") != null && c.ButtonCard.Info.ID == 200101);
		Assert.False(hero.stater != null && hero.stater.activeSelf);
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<UISprite>(), s => s.name == "CheckMark" && s.enabled);
		Assert.Null(GameObject.Find("receive"));

		// the gold store: a purchase stays unpaid
		w.Click("button_store");
		Assert.True(w.RunUntil(() => w.TopPage is StoreCoinSelectPage && GameObject.Find("GoldItem_2/BuyBtn") != null), "the gold store did not open");
		w.Click("GoldItem_2/BuyBtn");
		Assert.True(w.RunUntil(() => GameObject.Find("MsgOkButton") != null), "the store did not answer the purchase");
		w.Click("MsgOkButton");
		Assert.Empty(Me.PrepaidGold.Where(p => p.Value > 0));
		Assert.Empty(Me.Mails);

		// 350 gold topped up: the rewards of 100 and 300 come by mail, shown taken after the next login
		w.Server.TopUp(Me, 350);
		Assert.Equal(new[] { 3, 1 }, Me.Mails.Select(m => m.Kind));
		Assert.Equal(200101, Me.Mails[1].ItemId);
		Home();
		PvpBattleEntryTests.LogInAgain(w, "Topper", me => { });
		OpenTopUpRewards();
		Assert.True(w.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UISprite>().Count(s => s.name == "CheckMark" && s.enabled) == 1), "the silver was not shown taken");
		hero = UnityEngine.Object.FindObjectsOfType<CardButton>().Single(c => c.transform.parent != null && c.transform.parent.Find("amount") != null && c.ButtonCard.Info.ID == 200101);
		Assert.True(hero.stater.activeSelf);
		Assert.Equal(string.Format(MainUIGeneral.FormatString(5001254), 250), Label("Countdown"));

		// return: the home screen
		w.Click("StoreGiftPageContents(Clone)/return");
		Assert.True(w.RunUntil(() => w.TopPage is MainPage), "the page did not go back home");
	}

	// ---- job 45: the growth fund (activity 4101 of the server's paid offers: quests 3401-3403; GameSetting GrowthFund1-5)
	// and the IAP gift bag (activity 4102: quest 3411; GameSetting OneYuan10: hero 200101, 100 gold, 50000 silver) ----

	// The top row's growth fund button shows the fund's activity and, its first quest (buying the fund) not done, the
	// offer with GameSetting's figures; its button leads to the gold store, where a purchase stays unpaid.
	[Fact]
	public void GrowthFundShowsItsOfferAndLeadsToTheGoldStore()
	{
		ClickTopRow("002");
		Assert.True(w.RunUntil(() => w.TopPage is GrowthFundPage && GameObject.Find("GrowthFundBuyGoldBtn") != null), "the growth fund did not show its offer");
		Assert.Equal("Growth fund", UnityEngine.Object.FindObjectOfType<ComplexActivityItem>().itemName.text);
		Assert.Equal("Buy the fund for 1000 gold", GameObject.Find("ComplexActivityContent(Clone)/Countdown").GetComponent<UILabel>().text);
		Assert.Equal(new[] { "500", "1000", "2000" }, new[] { 6, 7, 8 }.Select(i => GameObject.Find("GrowthFundContent(Clone)/Info" + i).GetComponent<UILabel>().text));
		Assert.Equal("The fund costs 1000 gold", GameObject.Find("GrowthFundContent(Clone)/Info0").GetComponent<UILabel>().text);

		w.Click("GrowthFundBuyGoldBtn");
		Assert.True(w.RunUntil(() => w.TopPage is StoreCoinSelectPage && GameObject.Find("GoldItem_0/BuyBtn") != null), "the gold store did not open");
		Home();
	}

	// The top row's gift bag button shows the bag's three rewards (a hero, gold, silver) while it is not bought; its
	// close button goes home.
	[Fact]
	public void GiftBagShowsItsRewardsAndClosesHome()
	{
		ClickTopRow("IAPGiftBagBtn");
		Assert.True(w.RunUntil(() => w.TopPage is IAPGiftBagPage && GameObject.Find("GiftBagBuyGoldBtn") != null), "the gift bag did not show its offer");
		IAPGiftBagContent bag = UnityEngine.Object.FindObjectOfType<IAPGiftBagContent>();
		Assert.True(w.RunUntil(() => bag.Item[0].IconPos.GetComponentInChildren<CardButton>() != null), "the bag's hero did not show");
		Assert.Equal(200101, bag.Item[0].IconPos.GetComponentInChildren<CardButton>().ButtonCard.Info.ID);
		Assert.Equal("x100", bag.Item[1].InfoLabel.text);
		Assert.Equal("kf_n1_p005", bag.Item[2].coinSprite.spriteName);
		Assert.Equal("x50000", bag.Item[2].InfoLabel.text);

		w.Click("ActivityCloseBtn");
		Assert.True(w.RunUntil(() => w.TopPage is MainPage), "the gift bag did not close home");
	}

	// ---- selling equipment (Table/ItemSell 300101: 300 silver, as the server's sale price of CardData at level 1) ----

	// In the equipment backpack's break mode a sword (with its ItemSell row) can be chosen, and "sell" sells it: the
	// sword goes and the silver comes.
	[Fact]
	public void EquipmentBackpackBreaksASwordForItsSilver()
	{
		string sword = EquipmentJobsTests.Give(w, Me, 300101, 1);
		Home();
		int silver = Me.Silver;
		w.PageManager.PushPage("WeaponBackpackPage");
		CardButton tile = null;
		Assert.True(w.RunUntil(() => (tile = UnityEngine.Object.FindObjectsOfType<CardButton>().FirstOrDefault(b => b.ButtonCard != null && b.ButtonCard.ID == sword
			&& b.transform.parent != null && b.transform.parent.name == "Grid")) != null), "the backpack did not show the sword");
		// the break button takes taps once it has slid in
		Assert.True(w.RunUntil(() => GameObject.Find("BackpackContents_v2(Clone)/BreakBtn").GetComponent<UIButton>().collider.enabled), "the break button did not come in");
		w.Click("BackpackContents_v2(Clone)/BreakBtn");
		Assert.True(w.RunUntil(() => GameObject.Find("SellBreakView/OkBtn") != null), "the break mode did not show");
		Assert.True(w.RunUntil(() => !GameApp.Instance.SelfData.IsClickBtn, 5f));
		tile.gameObject.SendMessage("OnClick");
		Assert.True(w.RunUntil(() => GameObject.Find("SellBreakView/TotalCoin/CoinLabel").GetComponent<UILabel>().text == "300"), "the sword's price did not show");
		w.Click("SellBreakView/OkBtn");
		Assert.True(w.RunUntil(() => !GameApp.Instance.SelfData.CardAlbum.ContainsKey(sword)), "the sword was not sold");
		Assert.Equal(silver + 300, Me.Silver);
		Home();
	}

	// ---- job 44: the event gift packs (GameServer.GiftPackEvent.Chosen: pack 9101, package 91, 2 to buy, app store
	// product giftpack_1 for 90) ----

	// With the README's settings of jobs 44, 45 and 51 all on, the top row's first-purchase button shows its offer and
	// its gift packs button lists the pack on offer with its rewards, the packs left and its price from the app store's
	// product; buying it orders it (activity/buy_giftevent_iap) and the billing stand-in takes no payment: refused,
	// nothing granted; the back button goes home.
	[Fact]
	public void GiftPacksListThePackAndABuyStaysUnpaid()
	{
		ClickTopRow("003");
		Assert.True(w.RunUntil(() => GameObject.Find("FirstBuyCloseBtn") != null), "the first-purchase offer did not show");
		w.Click("FirstBuyCloseBtn");
		Assert.True(w.RunUntil(() => w.TopPage is MainPage && GameObject.Find("FirstBuyGold(Clone)") == null), "the offer did not close home");

		ClickTopRow("011");
		Assert.True(w.RunUntil(() => w.TopPage is EventGiftListPage && GameObject.Find("9101") != null), "the gift packs did not show");
		EventGiftListItem pack = UnityEngine.Object.FindObjectOfType<EventGiftListItem>();
		Assert.Equal("Starter pack", pack.GiftName.text);
		Assert.Equal("Left to buy: 2", pack.BuyLimit.text);
		Assert.EndsWith("90", pack.GiftPrice.text);
		List<EventGiftItem> rewards = pack.Grid.GetComponentsInChildren<EventGiftItem>().ToList();
		Assert.Equal(3, rewards.Count);
		Assert.Equal(200101, rewards[0].MatBtn.m_card.InfoID);
		Assert.Equal("Gold * 100", rewards[1].Amount.text);
		Assert.Equal("Silver * 50000", rewards[2].Amount.text);

		int cards = Me.Cards.Count, gold = Me.Gold;
		w.Click("9101");
		Assert.True(w.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIMessageBox>().Any(b => b.infomationLabel.GetComponent<UILabel>().text == CommonData.Instance.TranslatedString(5000615))), "the purchase was not refused");
		Assert.Contains("activity/buy_giftevent_iap", w.Requests);
		Assert.DoesNotContain("store/verify", w.Requests);
		Assert.Equal(new long[] { 2 }, new[] { Me.GiftPacks[91][0] });
		Assert.Equal(cards, Me.Cards.Count);
		Assert.Equal(gold, Me.Gold);
		w.Click("MsgOkButton");

		w.Click("EventGiftBackBtn");
		Assert.True(w.RunUntil(() => w.TopPage is MainPage), "the gift packs did not close home");
	}
}

// A gift pack shown by itself as the home screen opens, for another player ("Popper").
public class ShopPopupJobsTests : IClassFixture<ShopPopupJobsTests.World>
{
	public sealed class World : IDisposable
	{
		public readonly GameWorld Game;
		public World()
		{
			// the app store sets up once an app start (the table loading's end): this world's start is a new one
			AppStoreManager.Instance.Initialized = false;
			Game = GameWorld.Start();
			Game.LoginNewPlayer("Popper");
		}
		public void Dispose() { Game.Dispose(); }
	}

	readonly GameWorld w;
	public ShopPopupJobsTests(World world) { w = world.Game; }

	GameServer.Player Me { get { return w.Server.PlayerNamed("Popper"); } }

	// ---- job 44: a gift pack of OpenType 1 (GameServer.GiftPackEvent.Chosen's) ----

	// On offer, the pack shows by itself as the home screen opens after a login: its rewards and packs left; its tip
	// explains, its buy is refused by the billing stand-in (nothing granted), "not again today" is marked, and its
	// close button asks first, then goes home.
	[Fact]
	public void GiftPackShowsItselfAtTheHomeScreenAndClosesOnConfirm()
	{
		GameServer.GiftPackEvent pack = GameServer.GiftPackEvent.Chosen();
		pack.OpenType = 1;
		w.Server.GiftPackEvents.Add(pack);
		try
		{
			PvpBattleEntryTests.LogInAgain(w, "Popper", me => { }, () => w.TopPage is EventGiftListPage && GameObject.Find("EventGiftBuyBtn") != null);
			EventGiftContent shown = UnityEngine.Object.FindObjectOfType<EventGiftContent>();
			Assert.Equal("Starter pack", shown.GiftName.text);
			Assert.Equal("Left to buy: 2", shown.GiftBuyLimit.text);
			Assert.Equal(3, shown.Grid.GetComponentsInChildren<EventGiftItem>().Length);

			w.Click("EventGiftTipBtn");
			w.Click("MsgOkButton");
			int cards = Me.Cards.Count;
			w.Click("EventGiftBuyBtn");
			Assert.True(w.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIMessageBox>().Any(b => b.infomationLabel.GetComponent<UILabel>().text == CommonData.Instance.TranslatedString(5000615))), "the purchase was not refused");
			w.Click("MsgOkButton");
			Assert.Equal(cards, Me.Cards.Count);
			Assert.Equal(2, Me.GiftPacks[pack.PackageId][0]);

			w.Click("EventGiftTodayBtn");
			Assert.True(w.RunUntil(() => shown.OkorNo.enabled), "not marked for today");
			w.Click("EventGiftCloseBtn");
			Assert.True(w.RunUntil(() => GameObject.Find("MsgOkButton") != null), "the close was not asked");
			w.Click("MsgOkButton");
			Assert.True(w.RunUntil(() => w.TopPage is MainPage), "the pack did not close home");
		}
		finally
		{
			w.Server.GiftPackEvents.Clear();
		}
	}
}
