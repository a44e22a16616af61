using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

// Jobs of gacha, shops and purchases, for one logged-in player ("Shopper").
public class ShopJobsTests : IClassFixture<ShopJobsTests.World>
{
	public sealed class World : IDisposable
	{
		public readonly GameWorld Game;
		public World()
		{
			// the app store sets up once an app start (the table loading's end): this world's start is a new one
			AppStoreManager.Instance.Initialized = false;
			Game = GameWorld.Start();
			// a lucky roulette runs (the server stand-in runs none by default)
			Game.Server.Roulette = new GameServer.RouletteEvent();
			// a first-purchase offer runs below 60 gold topped up (none by default)
			Game.Server.FirstBuyGoldCount = 60;
			Game.LoginNewPlayer("Shopper");
		}
		public void Dispose() { Game.Dispose(); }
	}

	readonly GameWorld w;
	public ShopJobsTests(World world) { w = world.Game; }

	static MessageHandler Handler { get { return GameApp.Instance.MsgHandler; } }
	static PlayerData Self { get { return GameApp.Instance.SelfData; } }
	GameServer.Player Me { get { return w.Server.PlayerNamed("Shopper"); } }

	// the player's gold on both sides, as a login would have read it
	void GiveGold(int gold)
	{
		Me.Gold = gold;
		Self.GoldCoin = gold;
	}

	// the home screen's summon button, then the equipment draw's board
	GachaProcessPage OpenEquipmentDraw()
	{
		Home();
		w.Click("OnGachaPage");
		w.Click("EquipmentGachaBtn");
		Assert.True(w.RunUntil(() => w.TopPage is GachaProcessPage && GameObject.Find("DrawOneBtn") != null), "the draw page did not show");
		return (GachaProcessPage)w.TopPage;
	}

	// back on the home screen, as its home button leaves a page
	void Home()
	{
		Home(w);
	}

	internal static void Home(GameWorld w)
	{
		if (w.TopPage is MainPage)
			return;
		w.PageManager.PopPagesTo(0);
		w.PageManager.PushPage("MainPage");
		Assert.True(w.RunUntil(() => w.TopPage is MainPage && GameObject.Find("OnGachaPage") != null), "the home screen did not show");
	}

	int Count(string route) { return w.Requests.Count(r => r == route); }

	// ---- job 42: gacha ----

	[Fact]
	public void GachaFreeDrawThenPaidTenDrawThenRefusedWithoutGold()
	{
		GachaProcessPage page = OpenEquipmentDraw();
		int cards = Self.CardAlbum.Count, serverCards = Me.Cards.Count;
		GiveGold(0);

		// the first single draw is free: one card, nothing charged, the cooldown starts
		Assert.Equal("0", page.priceOneLabel.text);
		w.Click("DrawOneBtn");
		Assert.True(w.RunUntil(() => GameObject.Find("ReceiveCardDialog(Clone)/Grid") != null && GameObject.Find("ReceiveCardDialog(Clone)/Grid").transform.childCount == 1), "the dialog listed no card");
		Assert.Equal(cards + 1, Self.CardAlbum.Count);
		Assert.Equal(serverCards + 1, Me.Cards.Count);
		Assert.Equal(0, Self.GoldCoin);
		Assert.True(PlayerData.Instance.gachaCooldown[GachaType.Equipment] > TimeSpan.Zero);
		Assert.Equal("300", page.priceOneLabel.text);
		Assert.Equal("2800", page.priceTenLabel.text);

		// the ten draw costs its fee on both sides
		GiveGold(3000);
		w.RunFor(0.6f);
		w.Click("DrawTenBtn");
		Assert.True(w.RunUntil(() => Self.GoldCoin == 200), "the ten draw was not paid");
		Assert.Equal(serverCards + 11, Me.Cards.Count);
		Assert.Equal(200, Me.Gold);

		// 200 gold is short of a single draw: refused before anything is sent
		int sent = Count("card/getGacha");
		w.RunFor(0.6f);
		w.Click("DrawOneBtn");
		Assert.True(w.RunUntil(() => GameObject.Find("MsgOkButton") != null), "no refusal shown");
		w.RunFor(0.3f);
		Assert.Equal(sent, Count("card/getGacha"));
		Assert.Equal(serverCards + 11, Me.Cards.Count);
		w.Click("MsgOkButton");
		w.PageManager.PopPagesTo(0);
	}

	// ---- job 43: gold through the app store ----

	// The top bar's gold button opens the gold store with the server's products (store/itemlist), listed through
	// the Google billing stand-in, the monthly passes first; a product pressed is not paid there: the store says so
	// and grants nothing.
	[Fact]
	public void GoldStoreListsProductsAndAPurchaseStaysUnpaid()
	{
		GiveGold(10);
		Home();
		int verified = w.Requests.Count(r => r == "store/verify" || r == "store/verifyFeedback");
		w.Click("GoldBuy");
		Assert.True(w.RunUntil(() => w.TopPage is StoreCoinSelectPage && GameObject.Find("GoldItem_4/BuyBtn") != null), "the gold store did not list its products");
		Assert.Contains("store/itemlist", w.Requests);
		Assert.Null(GameObject.Find("MsgOkButton"));
		Assert.Equal(new[] { "month_card_hero", "month_card", "gold_980", "gold_300", "gold_60" }, Enumerable.Range(0, 5).Select(i => GameObject.Find("GoldItem_" + i).GetComponent<StoreCoinSelectItem>().ProductInfo.ID));
		// the pass with a reward: 5 Iron ore now and 10 a day for 30 days, counted in the reward
		Assert.Equal("Month card: Iron ore", GameObject.Find("GoldItem_0/NoGoldTitle").GetComponent<UILabel>().text);
		Assert.Equal("305 Iron ore in all", GameObject.Find("GoldItem_0/ActivityInfo").GetComponent<UILabel>().text);

		w.Click("GoldItem_4/BuyBtn");
		Assert.True(w.RunUntil(() => GameObject.Find("MsgOkButton") != null), "the store did not answer the purchase");
		Assert.Equal(CommonData.Instance.TranslatedString(5000615), GameObject.Find("UIMessageBox(Clone)").GetComponent<UIMessageBox>().infomationLabel.GetComponent<UILabel>().text);
		w.Click("MsgOkButton");
		w.RunFor(0.3f);
		Assert.Equal(verified, w.Requests.Count(r => r == "store/verify" || r == "store/verifyFeedback"));
		Assert.Equal(10, Me.Gold);
		Assert.Equal(10, Self.GoldCoin);
		w.PageManager.PopPagesTo(0);
	}

	// ---- job 50: silver packs for gold ----

	[Fact]
	public void SilverPackBoughtWithGoldAndRefusedWhenShort()
	{
		GetItemListPurchaseMoneyMsg list = null;
		Handler.Listener.OnGetItemListPurchaseMoney = m => list = m as GetItemListPurchaseMoneyMsg;
		Handler.GetItemListPurchaseMoney();
		Assert.True(w.RunUntil(() => list != null), "no silver packs");
		AppStore.Product pack = list.m_ProductList.First(p => p.ID == "silver_55000");

		GiveGold(60);
		int silver = Me.Silver;
		PurchaseMoneyMsg bought = null;
		Handler.Listener.OnPurchaseMoney = m => bought = m as PurchaseMoneyMsg;
		Handler.PurchaseMoney(pack.ID);
		Assert.True(w.RunUntil(() => bought != null));
		Assert.Equal(PurchaseMoneyResult.OK, bought.m_Result);
		Assert.Equal(50, bought.m_Price);
		Assert.Equal(10, Me.Gold);

		// 10 gold left: the same pack is refused and nothing changes
		bought = null;
		Handler.PurchaseMoney(pack.ID);
		Assert.True(w.RunUntil(() => bought != null));
		Assert.Equal(PurchaseMoneyResult.NotEnoughtCoin, bought.m_Result);
		Assert.Equal(10, Me.Gold);
		Assert.Equal(silver + 55000, Me.Silver);
	}

	// ---- job 48: the rare shop (its home-screen button from VIP 6, 8000 gold paid in, once Main's hourly check
	// found offers) ----

	[Fact]
	public void RareShopOpensFromItsButtonAndSellsItsStockThenRefuses()
	{
		GiveGold(1000);
		Self.accumulatedGold = 8000;
		Main.Instance.isOpen_rareShop = true;
		int cards = Self.CardAlbum.Count;
		try
		{
			w.PageManager.PopPagesTo(0);
			w.PageManager.PushPage("MainPage");
			w.Click("PrepaidRareShopButton");
			Assert.True(w.RunUntil(() => w.TopPage is RareShopPage && GameObject.Find("RareBuyBtn") != null), "no rare shop row");
			GameServer.RareOffer offer = w.Server.RareOffers[0];
			Assert.Equal(offer.Stock + "/" + offer.Stock, GameObject.Find("Stock").GetComponent<UILabel>().text);

			w.Click("RareBuyBtn");
			Assert.True(w.RunUntil(() => Self.CardAlbum.Count == cards + 1), "the card did not come");
			Assert.Equal(1000 - offer.Price, Self.GoldCoin);
			Assert.Equal(1000 - offer.Price, Me.Gold);
			Assert.True(w.RunUntil(() => GameObject.Find("Stock").GetComponent<UILabel>().text == (offer.Stock - 1) + "/" + offer.Stock));

			// the stock runs out on the server: a further buy is refused and nothing is taken
			offer.Stock = 1;
			int sent = Count("store/limitedShopbuy");
			w.Click("RareBuyBtn");
			Assert.True(w.RunUntil(() => Count("store/limitedShopbuy") == sent + 1));
			Assert.True(w.RunUntil(() => GameObject.Find("MsgOkButton") != null), "no refusal shown");
			w.Click("MsgOkButton");
			Assert.Equal(1000 - offer.Price, Me.Gold);
			Assert.Equal(cards + 1, Self.CardAlbum.Count);

			// its back button: the home screen again
			w.Click("RareShopPage(Clone)/BackBtn");
			Assert.True(w.RunUntil(() => w.TopPage is MainPage && GameObject.Find("OnGachaPage") != null), "the home screen did not come back");
		}
		finally
		{
			Self.accumulatedGold = 0;
			Home();
		}
	}

	// ---- job 47: the peddler (Table/FreeShop 4001: card 200101 for 50 gold; 4002: card 200102 for 3000 silver) ----

	// the home screen's shop button opens the peddler with its rows
	void OpenPeddler()
	{
		Home();
		w.Click("OnPeddlerPage");
		Assert.True(w.RunUntil(() => w.TopPage is PeddlerPage && GameObject.Find("peddlerItem_1") != null), "the peddler did not show its rows");
	}

	[Fact]
	public void PeddlerSellsEachRowOnceAndRefusesWhenSoldOutOrShort()
	{
		GiveGold(80);
		Me.Silver = 100;
		Self.SilverCoin = 100;
		int cards = Self.CardAlbum.Count;
		OpenPeddler();
		Assert.Equal("50", GameObject.Find("peddlerItem_0/Price").GetComponent<UILabel>().text);
		Assert.Equal("3000", GameObject.Find("peddlerItem_1/Price").GetComponent<UILabel>().text);

		// the gold row: bought, the card comes, the row shows sold out
		w.Click("peddlerItem_0/BuyBtn");
		w.Click("MsgOkButton");
		Assert.True(w.RunUntil(() => Self.CardAlbum.Count == cards + 1), "the card did not come");
		Assert.Equal(30, Self.GoldCoin);
		Assert.Equal(30, Me.Gold);
		Assert.True(w.RunUntil(() => GameObject.Find("peddlerItem_0/Activity").activeSelf), "the row is not marked sold out");
		Assert.Equal(0, GameObject.Find("peddlerItem_0/BuyBtn").GetComponent<UIButton>().onClick.Count);

		// 100 silver is short of the silver row: the page says so and sends nothing
		int sent = Count("store/purchase");
		w.Click("peddlerItem_1/BuyBtn");
		w.Click("MsgOkButton");
		Assert.True(w.RunUntil(() => GameObject.Find("MsgOkButton") != null), "no refusal shown");
		w.RunFor(0.3f);
		Assert.Equal(sent, Count("store/purchase"));
		Assert.Equal(100, Me.Silver);
		Assert.Equal(cards + 1, Self.CardAlbum.Count);
		w.PageManager.PopPagesTo(0);
	}

	// ---- the shop list (every shop page's list button lists ShopManager's shops) ----

	// The peddler's list button lists the shops with their names; the PvP shop's icon opens the PvP shop.
	[Fact]
	public void ShopListOpensFromAShopAndAnIconOpensAnotherShop()
	{
		OpenPeddler();
		w.Click("ShopManagerBtn");
		Assert.True(w.RunUntil(() => GameObject.Find("ShopList(Clone)/List/Grid") != null), "the shop list did not show");
		ShopListIcon[] icons = GameObject.Find("ShopList(Clone)/List/Grid").GetComponentsInChildren<ShopListIcon>();
		Assert.Equal(new[] { "Shop", "VIP shop", "PvP shop", "Expedition shop", "Bounty shop", "Real-time shop", "Guild shop", "Time-limited shop", "Rare shop", "Roulette shop" },
			icons.Select(i => i.NameLabel.text));
		EngineLoop.RunFrames(2);
		icons[2].gameObject.SendMessage("OnClick");
		Assert.True(w.RunUntil(() => w.TopPage is PvpStorePage && GameObject.Find("pvpItem_1") != null), "the PvP shop did not open");
		Home();
	}

	// ---- job 48: the VIP shop (VIP 4: 3000 gold paid in; Table/FreeShop 4002: card 200102 for 3000 silver) ----

	[Fact]
	public void VipShopOpensFromItsButtonAtVip4AndSellsForSilver()
	{
		Self.accumulatedGold = 3000;
		Me.Silver = 5000;
		Self.SilverCoin = 5000;
		int cards = Self.CardAlbum.Count;
		try
		{
			w.PageManager.PopPagesTo(0);
			w.PageManager.PushPage("MainPage");
			w.Click("PrepaidVIPShopButton");
			Assert.True(w.RunUntil(() => w.TopPage is VIPShopPage && GameObject.Find("peddlerItem_1") != null), "the VIP shop did not show its rows");
			Assert.Equal("3000", GameObject.Find("peddlerItem_1/Price").GetComponent<UILabel>().text);

			w.Click("peddlerItem_1/BuyBtn");
			w.Click("MsgOkButton");
			Assert.True(w.RunUntil(() => Self.CardAlbum.Count == cards + 1), "the card did not come");
			Assert.Equal(2000, Self.SilverCoin);
			Assert.Equal(2000, Me.Silver);
			Assert.Equal(1, Self.freedomShop[102]);
			Assert.True(w.RunUntil(() => GameObject.Find("peddlerItem_1/Activity").activeSelf), "the row is not marked sold out");
		}
		finally
		{
			Self.accumulatedGold = 0;
			Home();
		}
	}

	// ---- job 48: the time-limited shop (VIP 2: 1000 gold paid in; its stock: the rows of a Table/FreeShop group) ----

	[Fact]
	public void TimeShopOpensFromItsButtonAtVip2WithTheServersStock()
	{
		Self.accumulatedGold = 1000;
		try
		{
			// the shop's times came at login; its button shows while it is open
			Assert.True(PlayerData.Instance.timeShop.isOpen, "the time shop is not open");
			w.PageManager.PopPagesTo(0);
			w.PageManager.PushPage("MainPage");
			w.Click("PrepaidTimeShopButton");
			Assert.True(w.RunUntil(() => w.TopPage is TimeShopPage && GameObject.Find("timeShopItem_1") != null), "the time shop did not show its rows");
			for (int i = 0; i < 2; i++)
			{
				TimeShop row = GameObject.Find("timeShopItem_" + i).GetComponent<StoreIntegrateItem_Time>().TimeShop;
				Assert.Equal(Me.TimeShopOffers[row.Index], row.ID);
				Assert.Equal(row.Price.ToString(), GameObject.Find("timeShopItem_" + i + "/ShowPrice/Price").GetComponent<UILabel>().text);
			}
		}
		finally
		{
			Self.accumulatedGold = 0;
			// the countdown the shop started waits out its seconds only at the shop's VIP level: a level lowered again
			// (which play never does) would turn it into a stream of stock requests
			Main.Instance.StopCoroutine("TimeShopTimeCoolDown");
			Home();
		}
	}

	// ---- job 44: the first-purchase bonus (GameSetting FirstNightPresent: hero 200101, 100 gold, 50000 silver) ----

	// Below the server's FirstBuyGoldCount of topped-up gold the home screen's top row offers the first purchase: the
	// offer shows its hero and coins, and its buy button leads to the gold store, where a purchase stays unpaid.
	[Fact]
	public void FirstPurchaseOfferShowsItsBonusAndLeadsToTheGoldStore()
	{
		GiveGold(10);
		Home();
		int verified = w.Requests.Count(r => r == "store/verify" || r == "store/verifyFeedback");
		w.Click("003");
		Assert.True(w.RunUntil(() => GameObject.Find("FirstBuyGold(Clone)") != null), "the offer did not show");
		FirstBuyGold offer = GameObject.Find("FirstBuyGold(Clone)").GetComponent<FirstBuyGold>();
		// the hero strikes its skill's pose (a clip of its filter) a moment after it shows
		Assert.True(w.RunUntil(() => offer.btnMsg.target != null && offer.btnMsg.target.GetComponentInChildren<CharAnimation>().IsUsingAttackSkill()), "the offer's hero was not posed");
		Assert.Equal("X1", offer.Item[0].InfoLabel.text);
		Assert.Equal(200101, offer.Item[0].IconPos.GetComponentInChildren<CardButton>().ButtonCard.Info.ID);
		Assert.Equal("X100", offer.Item[1].InfoLabel.text);
		Assert.Equal("kf_n1_p006", offer.Item[1].coinSprite.spriteName);
		Assert.Equal("X50000", offer.Item[2].InfoLabel.text);
		Assert.Equal("kf_n1_p005", offer.Item[2].coinSprite.spriteName);
		// opened from its button, the offer has no "not again today"
		Assert.False(offer.ToDayBtn.gameObject.activeSelf);

		w.Click("FirstBuyBtn");
		Assert.True(w.RunUntil(() => w.TopPage is StoreCoinSelectPage && GameObject.Find("GoldItem_2/BuyBtn") != null), "the gold store did not open");
		Assert.Null(GameObject.Find("FirstBuyGold(Clone)"));
		w.Click("GoldItem_2/BuyBtn");
		Assert.True(w.RunUntil(() => GameObject.Find("MsgOkButton") != null), "the store did not answer the purchase");
		w.Click("MsgOkButton");
		w.RunFor(0.3f);
		Assert.Equal(verified, w.Requests.Count(r => r == "store/verify" || r == "store/verifyFeedback"));
		Assert.Equal(10, Me.Gold);
		w.PageManager.PopPagesTo(0);
	}

	// ---- job 51: the lucky roulette and its exchange (Table/FreeShop group 3001: cards 200701, 200702 for 5 and 30 coins) ----

	// the roulette runs from before the login (the World's); the home screen's top row shows a few buttons at a time:
	// dragged along, it brings the roulette's (010) into view
	void OpenRoulette()
	{
		ScrollPanel row = GameObject.Find("TopBtnGrid(Clone)").GetComponent<ScrollPanel>();
		Assert.True(w.RunUntil(() => row.ScrollObjChild.Any(o => o != null && o.name == "010")), "no roulette button");
		int place = row.ScrollObjChild.FindIndex(o => o != null && o.name == "010");
		Assert.True(w.RunUntil(() => !Self.IsClickBtn, 5f));
		row.ScrollView.MoveRelative(new Vector3(0, place * row.ObjGride.cellHeight, 0));
		GameObject.Find("010").SendMessage("OnClick");
		Assert.True(w.RunUntil(() => w.TopPage is RoulettePage && GameObject.Find("Wheel/Slot11/Icon") != null, 20f), "the roulette did not show its prizes");
	}

	[Fact]
	public void RouletteSpinsForGoldAndItsShopExchangesTheCoins()
	{
		Home();
		try
		{
			OpenRoulette();
			Assert.Equal("100", GameObject.Find("TurnOneBtn/Cost").GetComponent<UILabel>().text);

			// one spin: its cost in gold, a prize
			GiveGold(150);
			int cards = Me.Cards.Count;
			w.Click("TurnOneBtn");
			Assert.True(w.RunUntil(() => Me.Gold == 50 && Self.GoldCoin == 50), "the spin was not paid");
			Assert.Equal(cards + 1, Me.Cards.Count);

			// 50 gold is short of ten spins (900): refused on the page, nothing sent
			int sent = Count("activity/get_luckyroulette_reward");
			GameObject.Find("TurnTenBtn").SendMessage("OnClick");
			Assert.True(w.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIMessageBox>().Any(b => b.infomationLabel.GetComponent<UILabel>().text == CommonData.Instance.TranslatedString(5001111))), "no refusal shown");
			Assert.Equal(sent, Count("activity/get_luckyroulette_reward"));
			w.Click("MsgCancelButton");

			// the exchange with 20 coins: the 5-coin card, then the 30-coin one refused
			Me.RouletteCoin = 20;
			w.Click("RouletteExchangeBtn");
			Assert.True(w.RunUntil(() => w.TopPage is RouletteShopPage && GameObject.Find("pvpItem_1/BuyBtn") != null
				&& GameObject.Find("PvpStoreTop(Clone)/Integration/Value").GetComponent<UILabel>().text == "20"), "the roulette shop did not show");
			Assert.Equal("5", GameObject.Find("pvpItem_0/Price").GetComponent<UILabel>().text);
			Assert.Equal("30", GameObject.Find("pvpItem_1/Price").GetComponent<UILabel>().text);
			int own = Self.CardAlbum.Count;
			w.Click("pvpItem_0/BuyBtn");
			w.Click("MsgOkButton");
			Assert.True(w.RunUntil(() => Self.CardAlbum.Count == own + 1), "the card did not come");
			Assert.Equal(15, Me.RouletteCoin);
			Assert.Contains(Self.CardAlbum.Values, c => c.InfoID == 200701);
			Assert.True(w.RunUntil(() => GameObject.Find("PvpStoreTop(Clone)/Integration/Value").GetComponent<UILabel>().text == "15"));

			sent = Count("activity/purchase_luckyrouletteShop");
			w.Click("MsgOkButton");
			w.Click("pvpItem_1/BuyBtn");
			w.Click("MsgOkButton");
			Assert.True(w.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIMessageBox>().Any(b => b.infomationLabel.GetComponent<UILabel>().text == MainUIGeneral.FormatString((int)TextForMatID.CoinNotEnough))), "no refusal shown");
			Assert.Equal(sent, Count("activity/purchase_luckyrouletteShop"));
			Assert.Equal(15, Me.RouletteCoin);
		}
		finally
		{
			Home();
		}
	}

	// Back from its exchange shop (the title bar's back button: BackShow), the wheel runs one update loop, not two: in a
	// ten-spin the light steps one slot a frame.
	[Fact]
	public void RouletteBackFromItsShopStepsTheLightOnceAFrame()
	{
		Home();
		try
		{
			OpenRoulette();
			RoulettePage page = (RoulettePage)w.TopPage;
			// opened from the roulette, not from the shop list (an earlier test's shop list leaves its flag set)
			ShopManager.Instance.fromShopManager = false;
			w.Click("RouletteExchangeBtn");
			Assert.True(w.RunUntil(() => w.TopPage is RouletteShopPage && GameObject.Find("pvpItem_1/BuyBtn") != null), "the roulette shop did not show");
			Assert.True(w.RunUntil(() => !Self.IsClickBtn, 5f));
			w.Click("Ani_Top/LeftBtn");
			Assert.True(w.RunUntil(() => w.TopPage is RoulettePage && GameObject.Find("TurnTenBtn") != null), "the roulette did not show again");

			GiveGold(900);
			System.Reflection.FieldInfo light = typeof(RoulettePage).GetField("FrameLightIndex", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			int before = (int)light.GetValue(page);
			Assert.True(w.RunUntil(() => !Self.IsClickBtn, 5f));
			GameObject.Find("TurnTenBtn").SendMessage("OnClick");
			Assert.True(w.RunUntil(() => (int)light.GetValue(page) != before, 10f), "the ten-spin did not start");
			for (int i = 0; i < 10; i++)
			{
				int at = (int)light.GetValue(page);
				EngineLoop.RunFrames(1);
				Assert.Equal((at + 1) % 12, (int)light.GetValue(page));
			}
		}
		finally
		{
			Home();
		}
	}

	// ---- job 49: the PvP currency shops (Table/PVPShop: ladder rows 6101, 6102 sell cards 200201, 200202 for 30 and 80
	// ladder points) ----

	[Fact]
	public void LadderShopOpensFromTheLadderSellsForPointsAndRefusesWhenShort()
	{
		Me.PvpPoint = 100;
		Self.pvpPoint[1] = 100;
		int cards = Self.CardAlbum.Count;
		Home();
		w.Click("OnFightingPage");
		Assert.True(w.RunUntil(() => GameObject.Find("FightingPagePanelContents") != null
			&& GameObject.Find("FightingPagePanelContents").GetComponentsInChildren<PvpButton>().Length > 0), "the PvP hub did not show its modes");
		Assert.True(w.RunUntil(() => !Self.IsClickBtn, 5f));
		GameObject.Find("FightingPagePanelContents").GetComponentsInChildren<PvpButton>()[0].gameObject.SendMessage("OnClick");
		Assert.True(w.RunUntil(() => w.TopPage is PvpRankBattlePage && UnityEngine.Object.FindObjectsOfType<PvpItems>().Length == 4), "the ladder did not show");

		// the ladder's shop button: the day's stock of its group (1, from login) with the player's points
		w.Click("Redeem");
		Assert.True(w.RunUntil(() => w.TopPage is PvpStorePage && GameObject.Find("pvpItem_1/BuyBtn") != null), "the ladder shop did not list its goods");
		Assert.Equal("30", GameObject.Find("pvpItem_0/Price").GetComponent<UILabel>().text);
		Assert.Equal("80", GameObject.Find("pvpItem_1/Price").GetComponent<UILabel>().text);
		Assert.Equal("100", GameObject.Find("PvpStoreTop(Clone)/Integration/Value").GetComponent<UILabel>().text);

		// 30 points for the first card
		w.Click("pvpItem_0/BuyBtn");
		w.Click("MsgOkButton");
		Assert.True(w.RunUntil(() => Self.CardAlbum.Count == cards + 1), "the card did not come");
		Assert.Equal(70, Me.PvpPoint);
		Assert.True(w.RunUntil(() => GameObject.Find("PvpStoreTop(Clone)/Integration/Value").GetComponent<UILabel>().text == "70"));
		Assert.Contains(Self.CardAlbum.Values, c => c.InfoID == 200201);

		// 70 points are short of the 80 the second costs: the page says so and sends nothing (the rows, refreshed after a
		// purchase, are named as the peddler's)
		int sent = Count("pvp/buy");
		w.Click("peddlerItem_1/BuyBtn");
		w.Click("MsgOkButton");
		Assert.True(w.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIMessageBox>().Any(b => b.infomationLabel.GetComponent<UILabel>().text == MainUIGeneral.FormatString(5000274))), "no refusal shown");
		w.RunFor(0.3f);
		Assert.Equal(sent, Count("pvp/buy"));
		Assert.Equal(70, Me.PvpPoint);
		Home();
	}

	// ---- job 52: promo codes (the server knows the codes a test adds: WELCOME sends 100 gold by mail) ----

	// the settings' information tab, then its promo code button
	PromoCodeRedeemedPage OpenPromoCodePage()
	{
		Home();
		w.Click("OnSystemPageNew");
		Assert.True(w.RunUntil(() => GameObject.Find("AllBtns") != null && GameObject.Find("AllBtns").transform.childCount == 4, 5f), "the settings did not show");
		EngineLoop.RunFrames(2);
		GameObject.Find("AllBtns").transform.GetChild(2).gameObject.SendMessage("OnClick");
		w.Click("PromoCodeBtn");
		Assert.True(w.RunUntil(() => w.TopPage is PromoCodeRedeemedPage && GameObject.Find("PromoCodeOkBtn") != null), "the promo code page did not show");
		return (PromoCodeRedeemedPage)w.TopPage;
	}

	// the message box showing that text, with its OK button pressed
	void Answered(int textId)
	{
		Assert.True(w.RunUntil(() => GameObject.Find("UIMessageBox(Clone)") != null
			&& GameObject.Find("UIMessageBox(Clone)").GetComponent<UIMessageBox>().infomationLabel.GetComponent<UILabel>().text == CommonData.Instance.TranslatedString(textId)), "no answer " + textId);
		w.Click("MsgOkButton");
		Assert.True(w.RunUntil(() => GameObject.Find("UIMessageBox(Clone)") == null));
		// the page's OK button takes taps again once its double-tap guard (0.3 s) is over
		Assert.True(w.RunUntil(() => GameObject.Find("PromoCodeOkBtn").GetComponent<BoxCollider>().enabled));
	}

	[Fact]
	public void PromoCodeRedeemsOnceAndRefusesAnEmptyCode()
	{
		w.Server.PromoCodes["WELCOME"] = 100;
		int mails = Me.Mails.Count;
		OpenPromoCodePage();

		// no code typed: refused on the page, nothing sent
		w.Click("PromoCodeOkBtn");
		Answered(5005009);
		Assert.DoesNotContain("promo/redeemReward", w.Requests);

		// a known code: redeemed, its gold comes by mail
		GameObject.Find("PromoCodeInput").GetComponent<UIInput>().value = "WELCOME";
		w.Click("PromoCodeOkBtn");
		Answered(5005004);
		Assert.Equal(mails + 1, Me.Mails.Count);

		// the same code again: already redeemed, no second mail
		w.Click("PromoCodeOkBtn");
		Answered(5005009);
		Assert.Equal(mails + 1, Me.Mails.Count);
		Home();
	}

	// ---- job 46: VIP levels and their gift packs (Table/VIP: level n's pack 100 + n for 100 n gold) ----

	// the VIP privileges tab's page of a level: its pack's price shown, the page at rest
	bool VipPageShows(int price)
	{
		GameObject label = GameObject.Find("VIPInfoPref(Clone)/Price");
		return label != null && label.GetComponent<UILabel>().text == price.ToString() && label.transform.parent.localPosition == Vector3.zero;
	}

	[Fact]
	public void VipButtonShowsTheLevelsAndRefusesAPackAboveTheLevelOrShortOfGold()
	{
		GiveGold(50);
		Self.accumulatedGold = 1000;
		try
		{
			// the top bar's VIP button: the gold store on its VIP tab, at the player's level (2)
			Home();
			w.Click("VIP");
			Assert.True(w.RunUntil(() => w.TopPage is StoreCoinSelectPage && GameObject.Find("VIPPrivilege") != null && VipPageShows(200)), "the VIP tab did not show level 2");

			// the next level's pack is above the player's level: refused
			w.Click("VIPPrivilege/Right_Btn");
			Assert.True(w.RunUntil(() => VipPageShows(300)), "level 3 did not show");
			w.Click("VIPInfoPref(Clone)/InfoBtn");
			Assert.True(w.RunUntil(() => GameObject.Find("BagList(Clone)/Bag/Info") != null), "the pack did not open");
			Assert.Equal(CommonData.Instance.TranslatedString(8000018) + "x40\n" + CommonData.Instance.TranslatedString(8000017) + "x20000\n", GameObject.Find("BagList(Clone)/Bag/Info").GetComponent<UILabel>().text);
			w.Click("BagOkBtn");
			Assert.True(w.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIMessageBox>().Any(b => b.infomationLabel.GetComponent<UILabel>().text == MainUIGeneral.FormatString(8000016))), "no refusal for the VIP level");
			w.Click("BagBackBtn");
			Assert.True(w.RunUntil(() => GameObject.Find("BagList(Clone)") == null));

			// the player's own level's pack costs 200 gold, more than the 50 held: refused, offering the gold store
			w.Click("VIPPrivilege/Left_Btn");
			Assert.True(w.RunUntil(() => VipPageShows(200)), "level 2 did not show again");
			w.Click("VIPInfoPref(Clone)/InfoBtn");
			w.Click("BagOkBtn");
			Assert.True(w.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIMessageBox>().Any(b => b.infomationLabel.GetComponent<UILabel>().text == MainUIGeneral.FormatString(5000624))), "no refusal for the gold");
			Assert.Equal(50, Self.GoldCoin);
			Assert.Equal(50, Me.Gold);
		}
		finally
		{
			Self.accumulatedGold = 0;
			Home();
		}
	}
}
