// Stands in for the game server's gacha and shop routes: draws, the silver packs, the peddler and VIP shop, the rare (limited) shop, store products, receipts and promo codes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Player
	{
		// gacha id -> unix time from which its single draw is free again
		public readonly Dictionary<int, long> GachaFreeAt = new Dictionary<int, long>();
		// rare shop item -> how many this player bought
		public readonly Dictionary<int, int> RareBought = new Dictionary<int, int>();
		public readonly HashSet<string> RedeemedCodes = new HashSet<string>();
		// lucky roulette coins (the score of the slots won), spent in the roulette shop
		public int RouletteCoin;
		// peddler (1) and VIP shop (2) items bought: shop * 100 + item id % 100 -> count
		public readonly Dictionary<int, int> FreeShopBought = new Dictionary<int, int>();
		// peddler (1) and VIP shop (2): the group of Table/FreeShop on sale, the paid refreshes since the last free
		// one, and the unix time of the next free refresh (0: due at once)
		public readonly Dictionary<int, int> FreeShopGroup = new Dictionary<int, int>();
		public readonly Dictionary<int, int> FreeShopResets = new Dictionary<int, int>();
		public readonly Dictionary<int, long> FreeShopDeadline = new Dictionary<int, long>();
		// the time-limited shop: its offers (index -> Table/FreeShop id), the indexes bought, the unix times it opened,
		// closes and turns next, and the paid turns
		public readonly Dictionary<int, int> TimeShopOffers = new Dictionary<int, int>();
		public readonly HashSet<int> TimeShopBought = new HashSet<int>();
		public long TimeShopOpen, TimeShopClose, TimeShopTurn;
		public int TimeShopTurns;
	}

	// The lucky roulette event: 12 slots, each [slot, type, card id, amount, score]; card 889997 is the bonus pool
	// slot (wins half the pool in gold), 889998 silver. Spins cost gold.
	public sealed class RouletteEvent
	{
		public int Id = 1;
		public int OneTimeCost = 100;
		public int TenTimeCost = 900;
		public int BonusPool;
		public readonly List<int[]> Slots = new List<int[]>();
		public DateTimeOffset Start = DateTimeOffset.Now.AddDays(-1);
		public DateTimeOffset End = DateTimeOffset.Now.AddDays(7);
		public string LastWinner = "";
		public int LastWinnerGold;
	}

	// One offer of the rare (limited) shop. Currency 2 is silver, any other gold.
	public sealed class RareOffer
	{
		public int Id;
		public int Group = 1;
		public int Type;
		public int CardId;
		public int NameId;
		public int Currency = 1;
		public int Amount = 1;
		public int FakePrice;
		public int Price;
		public int Stock;
		public DateTimeOffset Start = DateTimeOffset.MinValue;
		public DateTimeOffset End = DateTimeOffset.MaxValue;
	}

	public sealed partial class Server
	{
		// gacha ids as the client sends them (BuyGachaMsg "gachatype")
		const int FriendGacha = 0, GeneralGacha = 1, EquipmentGacha = 2, SilverGacha = 6;
		// a free single draw comes back after this long
		const int FreeDrawSeconds = 24 * 3600;
		// PurchaseMoneyResult
		const int MoneyOk = 0, MoneyNotEnough = 1, MoneyError = -1;
		// rare shop results: 0 bought; the client treats the others as failures
		const int RareOk = 0, RareNotEnough = 1, RareSoldOut = 2, RareNoOffer = 3;

		readonly Random m_Random = new Random();
		List<KeyValuePair<int, int>> m_CardTypes;

		// silver packs bought with gold (store/itemListPurchaseMoney): product, silver, gold price
		static readonly object[][] s_SilverPacks =
		{
			new object[] { "silver_10000", 10000, 10 },
			new object[] { "silver_55000", 55000, 50 },
			new object[] { "silver_120000", 120000, 100 },
		};
		// gold products of the app store (store/itemlist): product, gold, price, PaymentKind (2 Google)
		static readonly object[][] s_GoldProducts =
		{
			new object[] { "gold_60", 60, 30, 2 },
			new object[] { "gold_300", 300, 150, 2 },
			new object[] { "gold_980", 980, 450, 2 },
		};
		// the monthly passes among them: product, gold, price, PaymentKind, then the property's daily payoff and days, and
		// the count and Table/CardData id of its reward (0 none: the payoff is gold; else the payoff is of the reward,
		// here Iron ore, an item the rank-ups use)
		static readonly object[][] s_Passes =
		{
			new object[] { "month_card", 300, 250, 2, 100, 30, 0, 0 },
			new object[] { "month_card_hero", 600, 500, 2, 10, 30, 5, 296001 },
		};

		// The rare shop's offers; by default one: the first general card of Table/CardData for 100 gold, 5 in stock.
		public readonly List<RareOffer> RareOffers = new List<RareOffer>();
		bool m_RareDefaults;
		// Promo codes this server knows: code -> gold it sends by mail. None by default.
		public readonly Dictionary<string, int> PromoCodes = new Dictionary<string, int>();
		// The running lucky roulette; none by default. With no slots set, its 12 slots are the first generals of
		// Table/CardData, one each, scoring 1 to 12.
		public RouletteEvent Roulette;
		// The first-purchase offer (player/getSettings FirstBuyGoldCount): offered while a player's topped-up gold is
		// below it. None by default (0).
		public int FirstBuyGoldCount;

		// ---- gacha ----

		// Table/CardData: (card id, CardType) for every row; column 0 is the id, column 3 the type.
		List<KeyValuePair<int, int>> CardTypes()
		{
			if (m_CardTypes != null)
				return m_CardTypes;
			m_CardTypes = new List<KeyValuePair<int, int>>();
			string file = !string.IsNullOrEmpty(m_TablesFolder) && Directory.Exists(m_TablesFolder) ? Directory.GetFiles(m_TablesFolder, "CardData.*").FirstOrDefault() : null;
			if (file == null)
				return m_CardTypes;
			foreach (string line in File.ReadAllLines(file))
			{
				string[] cols = line.Split(',');
				int id, type;
				if (cols.Length > 3 && int.TryParse(cols[0], out id) && int.TryParse(cols[3], out type))
					m_CardTypes.Add(new KeyValuePair<int, int>(id, type));
			}
			return m_CardTypes;
		}

		// The cards a kind of draw gives: equipment draws give equipment cards (type 1), the others the generals (type 0)
		// that start a rank-up path (a Table/Composite row): the heroes' first ranks, not the other generals of the tables
		// (the tutorial's, the atlas's base and preview cards, a top rank), whose pages lack their rows.
		List<int> GachaPool(int gachaId)
		{
			int type = gachaId == EquipmentGacha ? 1 : 0;
			List<int> pool = CardTypes().Where(c => c.Value == type && (type == 1 || CardTable(ref m_CompositeRows, "Composite").ContainsKey(c.Key))).Select(c => c.Key).ToList();
			if (pool.Count == 0)
				pool = CardTypes().Where(c => c.Value == 0 || c.Value == 1).Select(c => c.Key).ToList();
			return pool;
		}

		// GameSetting GachaSetting: the entry whose GachaID is the id; its Fees map draw count -> price.
		JsonObject GachaSetting(int gachaId)
		{
			JsonNode setting;
			if (!m_GameSetting.TryGetValue("GachaSetting", out setting) || !(setting is JsonArray))
				return null;
			foreach (JsonNode entry in (JsonArray)setting)
			{
				JsonObject o = entry as JsonObject;
				if (o != null && o["GachaID"] != null && (int)o["GachaID"].GetValue<double>() == gachaId)
					return o;
			}
			return null;
		}

		[Route("card/get_soul_box")]
		JsonNode GetSoulBox(JsonObject data, Player player, Session session)
		{
			// four featured generals of the general draw, until the end of the day
			JsonArray box = new JsonArray(GachaPool(GeneralGacha).Take(4).Select(id => (JsonNode)id).ToArray());
			DateTimeOffset end = DateTimeOffset.Now.Date.AddDays(1);
			return new JsonObject { ["soulBox"] = box, ["expired"] = new DateTimeOffset(end.DateTime, DateTimeOffset.Now.Offset).ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture) };
		}

		// gachatype, num, free -> charge, cardlist, equipCards, packs, cooldown. A single draw is free when the
		// kind's cooldown has passed; otherwise the fee is paid in friendship (0), silver (6) or gold.
		[Route("card/getGacha")]
		JsonNode GetGacha(JsonObject data, Player player, Session session)
		{
			int gachaId = (int)Long(data, "gachatype");
			int num = (int)Long(data, "num");
			bool free = Text(data, "free").ToLowerInvariant() == "true";
			JsonObject setting = GachaSetting(gachaId);
			JsonObject fees = setting != null ? setting["Fees"] as JsonObject : null;
			JsonNode feeNode = fees != null ? fees[num.ToString(CultureInfo.InvariantCulture)] : null;
			if (feeNode == null)
				return Error(1, "no such draw");
			int price = (int)feeNode.GetValue<double>();

			long freeAt;
			player.GachaFreeAt.TryGetValue(gachaId, out freeAt);
			int charge = price;
			if (free)
			{
				if (num != 1 || Now() < freeAt)
					return Error(1, "no free draw yet");
				charge = 0;
				freeAt = Now() + FreeDrawSeconds;
				player.GachaFreeAt[gachaId] = freeAt;
			}
			else
			{
				int wallet = gachaId == FriendGacha ? player.Friendship : gachaId == SilverGacha ? player.Silver : player.Gold;
				if (wallet < charge)
					return Error(1, "not enough coin");
				if (gachaId == FriendGacha)
					player.Friendship -= charge;
				else if (gachaId == SilverGacha)
					player.Silver -= charge;
				else
					player.Gold -= charge;
			}

			List<int> pool = GachaPool(gachaId);
			if (pool.Count == 0)
				return Error(1, "no cards to draw");
			JsonArray cards = new JsonArray(), equips = new JsonArray();
			for (int i = 0; i < num; i++)
			{
				int infoId = pool[m_Random.Next(pool.Count)];
				AddCard(player, infoId);
				JsonObject card = CardKeyed(player.Cards.Last());
				bool equip = CardTypes().Any(c => c.Key == infoId && c.Value == 1);
				(equip ? equips : cards).Add(card);
			}
			string cooldown = freeAt > 0 ? DateTimeOffset.FromUnixTimeSeconds(freeAt).ToLocalTime().ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture) : "";
			return new JsonObject { ["charge"] = charge, ["cardlist"] = cards, ["equipCards"] = equips, ["packs"] = new JsonArray(), ["cooldown"] = cooldown };
		}

		// A card of the player (the compact array) in the keyed form MsgHelper.SerializeCard/DeserializeCard read.
		static JsonObject CardKeyed(JsonArray c)
		{
			JsonObject o = new JsonObject
			{
				["id"] = c[1].DeepClone(), ["infoID"] = c[2].DeepClone(), ["level"] = c[3].DeepClone(), ["experience"] = c[4].DeepClone(),
				["valuable"] = c[9].DeepClone(), ["newGot"] = c[10].DeepClone(), ["gotTime"] = c[13].DeepClone(),
				["surpassTimes"] = c[14].DeepClone(), ["fragment"] = c[15].DeepClone(), ["amount"] = c[16].DeepClone(),
				["ownerId"] = c[23].DeepClone(), ["wakeup"] = c[50].DeepClone(),
				["friendSkill"] = new JsonArray(), ["equipEnchantValue"] = new JsonArray(), ["totemSkillValue"] = new JsonArray(),
			};
			for (int i = 0; i < 4; i++)
				o["skillLevel" + (i + 1)] = c[5 + i].DeepClone();
			// what it wears: equipment 17-19, totems 20-22 and 24-26
			for (int i = 0; i < 3; i++)
			{
				o["equipment" + (i + 1)] = c[17 + i].DeepClone();
				o["totem" + (i + 1)] = c[20 + i].DeepClone();
				o["totem" + (i + 4)] = c[24 + i].DeepClone();
			}
			return o;
		}

		// ---- silver packs ----

		[Route("store/itemListPurchaseMoney")]
		JsonNode SilverPackList(JsonObject data, Player player, Session session)
		{
			JsonArray list = new JsonArray();
			foreach (object[] p in s_SilverPacks)
				list.Add(new JsonObject { ["ProductID"] = (string)p[0], ["number"] = (int)p[1], ["price"] = (int)p[2], ["icon"] = "" });
			return new JsonObject { ["list"] = list };
		}

		[Route("store/purchaseMoney")]
		JsonNode BuySilverPack(JsonObject data, Player player, Session session)
		{
			string productId = Text(data, "productId");
			object[] pack = s_SilverPacks.FirstOrDefault(p => (string)p[0] == productId);
			if (pack == null)
				return new JsonObject { ["result"] = MoneyError, ["productId"] = productId };
			int silver = (int)pack[1], price = (int)pack[2];
			if (player.Gold < price)
				return new JsonObject { ["result"] = MoneyNotEnough, ["productId"] = productId };
			player.Gold -= price;
			player.Silver += silver;
			return new JsonObject { ["result"] = MoneyOk, ["productId"] = productId, ["type"] = 0, ["number"] = silver, ["price"] = price };
		}

		// ---- app store gold ----

		[Route("store/itemlist")]
		JsonNode GoldProductList(JsonObject data, Player player, Session session)
		{
			JsonArray list = new JsonArray();
			foreach (object[] p in s_GoldProducts)
			{
				list.Add(new JsonObject
				{
					["ProductID"] = (string)p[0], ["number"] = (int)p[1], ["price"] = (int)p[2], ["type"] = (int)p[3], ["icon"] = "", ["property"] = new JsonObject(),
				});
			}
			foreach (object[] p in s_Passes)
			{
				JsonObject property = new JsonObject { ["daily"] = (int)p[4], ["days"] = (int)p[5] };
				if ((int)p[6] > 0)
					property["reward"] = new JsonObject { ["id"] = (int)p[7], ["num"] = (int)p[6] };
				list.Add(new JsonObject { ["ProductID"] = (string)p[0], ["number"] = (int)p[1], ["price"] = (int)p[2], ["type"] = (int)p[3], ["icon"] = "", ["property"] = property });
			}
			foreach (JsonObject p in GiftPackProducts())
				list.Add(p);
			return new JsonObject { ["list"] = list };
		}

		// A receipt is checked with the store that issued it; this server reaches no store, so no receipt is
		// verified and no gold is granted: the answer is ErrorCode.Fail (5), which the client reads as a final
		// refusal (the cached order is dropped).
		const int ReceiptFail = 5;

		[Route("store/verify")]
		JsonNode VerifyReceipt(JsonObject data, Player player, Session session)
		{
			JsonObject o = Error(ReceiptFail, "receipt not verified");
			o["success"] = false;
			o["number"] = 0;
			o["productID"] = "";
			return o;
		}

		// The order of a top-up, event gift pack or growth fund paid at another store: not verified either, so no
		// gold, package or fund; status 2 is VerifyFeedbackMsg.Result.Failed.
		[Route("store/verifyFeedback")]
		JsonNode VerifyStoreOrder(JsonObject data, Player player, Session session)
		{
			JsonObject o = Error(ReceiptFail, "order not verified");
			o["status"] = 2;
			o["number"] = 0;
			o["goldcoins"] = 0;
			o["growth_fund"] = 0;
			o["packageItem"] = new JsonArray();
			return o;
		}

		// ---- rare shop ----

		List<RareOffer> Offers()
		{
			if (!m_RareDefaults)
			{
				m_RareDefaults = true;
				int first = CardTypes().Where(c => c.Value == 0).Select(c => c.Key).FirstOrDefault();
				if (first != 0 && RareOffers.Count == 0)
					RareOffers.Add(new RareOffer { Id = 1, CardId = first, NameId = first, FakePrice = 200, Price = 100, Stock = 5 });
			}
			return RareOffers;
		}

		static string TimeText(DateTimeOffset t)
		{
			return t == DateTimeOffset.MinValue || t == DateTimeOffset.MaxValue ? "" : t.ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture);
		}

		// canbuy is what this player may still buy of the offer
		JsonArray RareList(Player player)
		{
			JsonArray list = new JsonArray();
			foreach (RareOffer o in Offers())
			{
				if (DateTimeOffset.Now >= o.End)
					continue;
				int bought;
				player.RareBought.TryGetValue(o.Id, out bought);
				list.Add(new JsonObject
				{
					["sid"] = o.Id, ["type"] = o.Type, ["iid"] = o.CardId, ["nid"] = o.NameId, ["ct"] = o.Currency, ["num"] = o.Amount,
					["fp"] = o.FakePrice, ["rp"] = o.Price, ["max"] = o.Stock, ["canbuy"] = Math.Max(0, o.Stock - bought), ["gid"] = o.Group,
					["stime"] = TimeText(o.Start), ["etime"] = TimeText(o.End),
				});
			}
			return list;
		}

		[Route("store/limitedShoplist")]
		JsonNode RareShopList(JsonObject data, Player player, Session session)
		{
			return new JsonObject { ["result"] = RareOk, ["msg"] = "", ["list"] = RareList(player) };
		}

		[Route("store/limitedShopbuy")]
		JsonNode RareShopBuy(JsonObject data, Player player, Session session)
		{
			int group = (int)Long(data, "group"), item = (int)Long(data, "item");
			RareOffer o = Offers().Find(x => x.Id == item && x.Group == group);
			if (o == null || DateTimeOffset.Now < o.Start || DateTimeOffset.Now >= o.End)
				return new JsonObject { ["result"] = RareNoOffer, ["msg"] = "no such offer" };
			int bought;
			player.RareBought.TryGetValue(o.Id, out bought);
			if (bought >= o.Stock)
				return new JsonObject { ["result"] = RareSoldOut, ["msg"] = "sold out" };
			if ((o.Currency == 2 ? player.Silver : player.Gold) < o.Price)
				return new JsonObject { ["result"] = RareNotEnough, ["msg"] = "not enough coin" };
			if (o.Currency == 2)
				player.Silver -= o.Price;
			else
				player.Gold -= o.Price;
			player.RareBought[o.Id] = bought + 1;
			AddCard(player, o.CardId);
			JsonArray card = player.Cards.Last();
			card[16] = o.Amount;
			return new JsonObject
			{
				["result"] = RareOk, ["msg"] = "", ["nowGold"] = player.Gold, ["nowSilver"] = player.Silver, ["card"] = CardKeyed(card), ["list"] = RareList(player),
			};
		}

		// ---- peddler and VIP shop (store/purchase with shop 1 or 2, routed from Home.cs) ----

		const int FreedomShopKind = 1, VipShopKind = 2;

		// A Table/FreeShop row (id, type, probability, group, item, name, amount, money, price, version): each item
		// sells once; Money 1 is paid in gold, 2 in silver. The reply names the cost and the cards got.
		JsonObject FreeShopPurchase(int shop, int id, Player player)
		{
			string[] row = HomeRow("FreeShop", id);
			if (row == null)
				return Failed("not sold");
			int key = shop * 100 + id % 100, bought;
			player.FreeShopBought.TryGetValue(key, out bought);
			if (bought > 0)
				return Failed("sold out");
			int money = Cell(row, 7), price = Cell(row, 8);
			if (money != 1 && money != 2)
				return Failed("not sold");
			if ((money == 1 ? player.Gold : player.Silver) < price)
				return Failed(money == 1 ? "not enough gold" : "not enough silver");
			if (money == 1)
				player.Gold -= price;
			else
				player.Silver -= price;
			player.FreeShopBought[key] = bought + 1;
			JsonArray cards = new JsonArray();
			for (int i = 0; i < Math.Max(1, Cell(row, 6)); i++)
			{
				AddCard(player, Cell(row, 4));
				cards.Add(CardKeyed(player.Cards.Last()));
			}
			JsonObject reply = new JsonObject { ["result"] = true, ["msg"] = "", ["purchaseCount"] = bought + 1, ["cards"] = cards };
			reply[money == 1 ? "gold" : "silver"] = price;
			return reply;
		}

		// ---- refreshing the peddler and VIP shop (store/purchaseProduct) ----

		// ProductType: Revive 4 (a lost fight's revive, Levels.cs), ResetShop 6 (peddler), ResetShop_Vip 7 (VIP shop); the other products are not sold here
		const int ReviveProduct = 4, ResetShopProduct = 6, ResetVipShopProduct = 7;
		// PurchaseProductResult
		const int ProductOk = 0, ProductNotEnough = 1, ProductError = -1;
		// a free refresh comes every this long (chosen)
		const int FreeShopRefreshSeconds = 3 * 3600;

		// Once the free refresh is due the stock turns to the next group for nothing and the paid count starts over;
		// before that a refresh costs MoreNum 100011 at the paid count + 1 in gold. Either way the items sell again.
		[Route("store/purchaseProduct")]
		JsonNode PurchaseProduct(JsonObject data, Player player, Session session)
		{
			int type = (int)Long(data, "type");
			if (type == ReviveProduct)
				return Revive(player, type);
			if (type != ResetShopProduct && type != ResetVipShopProduct)
				return new JsonObject { ["result"] = ProductError, ["type"] = type, ["price"] = 0, ["msg"] = "not sold" };
			int shop = type == ResetShopProduct ? FreedomShopKind : VipShopKind;
			int resets, group;
			long deadline;
			player.FreeShopResets.TryGetValue(shop, out resets);
			player.FreeShopGroup.TryGetValue(shop, out group);
			player.FreeShopDeadline.TryGetValue(shop, out deadline);
			int price = 0;
			if (Now() >= deadline)
			{
				resets = 0;
				deadline = Now() + FreeShopRefreshSeconds;
			}
			else
			{
				string[] prices = HomeRow("MoreNum", 100011);
				price = prices == null ? 0 : Cell(prices, Math.Min(resets + 1, prices.Length - 1));
				if (prices == null || player.Gold < price)
					return new JsonObject { ["result"] = ProductNotEnough, ["type"] = type, ["price"] = 0, ["msg"] = "not enough gold" };
				resets++;
			}
			// the groups of Table/FreeShop in turn
			List<int> groups = HomeTable("FreeShop").Select(r => Cell(r, 3)).Distinct().OrderBy(g => g).ToList();
			int next = groups.FirstOrDefault(g => g > group);
			group = next != 0 ? next : groups.FirstOrDefault();
			player.Gold -= price;
			player.FreeShopResets[shop] = resets;
			player.FreeShopGroup[shop] = group;
			player.FreeShopDeadline[shop] = deadline;
			foreach (int key in player.FreeShopBought.Keys.Where(k => k / 100 == shop).ToList())
				player.FreeShopBought.Remove(key);
			JsonObject feedback = new JsonObject
			{
				["groupId"] = group, ["resetCount"] = resets,
				["deadline"] = DateTimeOffset.FromUnixTimeSeconds(deadline).ToString("o", CultureInfo.InvariantCulture),
			};
			return new JsonObject { ["result"] = ProductOk, ["type"] = type, ["price"] = price, ["feedback"] = feedback, ["msg"] = "" };
		}

		// PlayerAttr.Kind.freedomShop: -1 / 99 the groups, 0 / 100 the paid refreshes with the next free one, and
		// 1-98 / 101-198 the items bought, of the peddler / VIP shop
		// PlayerAttr.Kind.TimeShop
		const int AttrFreedomShop = 2, AttrTimeShop = 33, AttrPvpShop = 10;

		static void AddShopAttrs(Player p, JsonObject attr)
		{
			JsonObject shop = new JsonObject();
			foreach (int kind in new[] { FreedomShopKind, VipShopKind })
			{
				int block = (kind - 1) * 100, group, resets;
				long deadline;
				p.FreeShopGroup.TryGetValue(kind, out group);
				p.FreeShopResets.TryGetValue(kind, out resets);
				p.FreeShopDeadline.TryGetValue(kind, out deadline);
				shop[(block - 1).ToString(CultureInfo.InvariantCulture)] = new JsonArray(group);
				shop[block.ToString(CultureInfo.InvariantCulture)] = new JsonArray(resets, UnixText(deadline));
			}
			foreach (KeyValuePair<int, int> b in p.FreeShopBought)
				shop[((b.Key / 100 - 1) * 100 + b.Key % 100).ToString(CultureInfo.InvariantCulture)] = new JsonArray(b.Value);
			attr[AttrFreedomShop.ToString(CultureInfo.InvariantCulture)] = shop;

			// the time-limited shop's times from the player's first login: -2 opened, -1 closes, 0 the paid turns with
			// the next turn
			if (p.TimeShopTurn == 0)
			{
				p.TimeShopOpen = Now();
				p.TimeShopClose = p.TimeShopOpen + TimeShopOpenSeconds;
				p.TimeShopTurn = p.TimeShopOpen + TimeShopTurnSeconds;
			}
			attr[AttrTimeShop.ToString(CultureInfo.InvariantCulture)] = new JsonObject
			{
				["-2"] = new JsonArray(0, UnixText(p.TimeShopOpen)), ["-1"] = new JsonArray(0, UnixText(p.TimeShopClose)),
				["0"] = new JsonArray(p.TimeShopTurns, UnixText(p.TimeShopTurn)),
			};

			// the PvP-type shops (PvpShopType 1-5), 1000 slots each: -1 the stock's group (Table/PVPShop; 1, as pvp/reset_shop
			// gives), 0 the paid restocks with the day's end (the stock turns then, as pvp/reset_shop says)
			JsonObject pvpShop = new JsonObject();
			long dayEnd = new DateTimeOffset(DateTime.Now.Date.AddDays(1)).ToUnixTimeSeconds();
			for (int type = 1; type <= 5; type++)
			{
				int resets;
				p.PvpShopResets.TryGetValue(type, out resets);
				pvpShop[(type * 1000 - 1).ToString(CultureInfo.InvariantCulture)] = new JsonArray(1);
				pvpShop[(type * 1000).ToString(CultureInfo.InvariantCulture)] = new JsonArray(resets, UnixText(dayEnd));
			}
			attr[AttrPvpShop.ToString(CultureInfo.InvariantCulture)] = pvpShop;
		}

		// ---- the time-limited shop (store/timeShoplist, store/timeShopbuy) ----

		// it stays open this long from its turn, and turns every this long (chosen)
		const int TimeShopOpenSeconds = 2 * 3600, TimeShopTurnSeconds = 3600;
		// store/timeShopbuy results: 0 bought; the client treats the others as failures
		const int TimeOk = 0, TimeNotEnough = 1, TimeSoldOut = 2, TimeClosed = 3;

		// The stock is the rows of Table/FreeShop of the next group in turn (id, type, probability, group, item, name,
		// amount, money, price, version), one an index from 1, made at the first look. It turns when its time is up, or
		// at once for gold (a manual turn costs MoreNum 200006 at the paid turns + 1).
		[Route("store/timeShoplist")]
		JsonNode TimeShopList(JsonObject data, Player player, Session session)
		{
			bool manual = data.ContainsKey("manual") && data["manual"] != null && data["manual"].GetValueKind() == System.Text.Json.JsonValueKind.True;
			long now = Now();
			if (manual)
			{
				string[] prices = HomeRow("MoreNum", 200006);
				int price = prices == null ? 0 : Cell(prices, Math.Min(player.TimeShopTurns + 1, prices.Length - 1));
				if (prices == null || player.Gold < price)
					return new JsonObject { ["result"] = TimeNotEnough, ["msg"] = "not enough gold" };
				player.Gold -= price;
				player.TimeShopTurns++;
			}
			bool turn = manual || now >= player.TimeShopTurn;
			if (turn || player.TimeShopOffers.Count == 0)
			{
				List<string[]> rows = HomeTable("FreeShop");
				List<int> groups = rows.Select(r => Cell(r, 3)).Distinct().OrderBy(g => g).ToList();
				int current = player.TimeShopOffers.Count > 0 ? Cell(HomeRow("FreeShop", player.TimeShopOffers.Values.First()), 3) : 0;
				int next = groups.FirstOrDefault(g => g > current);
				int group = next != 0 ? next : groups.FirstOrDefault();
				player.TimeShopOffers.Clear();
				player.TimeShopBought.Clear();
				int index = 1;
				foreach (string[] row in rows.Where(r => Cell(r, 3) == group))
					player.TimeShopOffers[index++] = Cell(row, 0);
				if (turn)
				{
					player.TimeShopOpen = now;
					player.TimeShopClose = now + TimeShopOpenSeconds;
					player.TimeShopTurn = now + TimeShopTurnSeconds;
				}
			}
			JsonObject list = new JsonObject();
			foreach (KeyValuePair<int, int> offer in player.TimeShopOffers)
			{
				string[] row = HomeRow("FreeShop", offer.Value);
				list[offer.Key.ToString(CultureInfo.InvariantCulture)] = new JsonObject
				{
					["shopId"] = offer.Value, ["type"] = Cell(row, 1), ["itemId"] = Cell(row, 4), ["itemNameId"] = Cell(row, 5),
					["currencyType"] = Cell(row, 7), ["itemAmount"] = Cell(row, 6), ["realPrice"] = Cell(row, 8),
				};
			}
			return new JsonObject
			{
				["result"] = 0, ["msg"] = "", ["optime"] = UnixText(player.TimeShopOpen), ["cltime"] = UnixText(player.TimeShopClose),
				["rstime"] = UnixText(player.TimeShopTurn), ["nowGold"] = player.Gold, ["times"] = player.TimeShopTurns, ["list"] = list,
			};
		}

		[Route("store/timeShopbuy")]
		JsonNode TimeShopBuy(JsonObject data, Player player, Session session)
		{
			int index = (int)Long(data, "index"), shopId = (int)Long(data, "shopid");
			int offered;
			if (!player.TimeShopOffers.TryGetValue(index, out offered) || offered != shopId || Now() >= player.TimeShopClose)
				return new JsonObject { ["result"] = TimeClosed, ["msg"] = "not on sale" };
			if (player.TimeShopBought.Contains(index))
				return new JsonObject { ["result"] = TimeSoldOut, ["msg"] = "sold out" };
			string[] row = HomeRow("FreeShop", shopId);
			int money = Cell(row, 7), price = Cell(row, 8);
			if ((money == 2 ? player.Silver : player.Gold) < price)
				return new JsonObject { ["result"] = TimeNotEnough, ["msg"] = "not enough coin" };
			if (money == 2)
				player.Silver -= price;
			else
				player.Gold -= price;
			player.TimeShopBought.Add(index);
			AddCard(player, Cell(row, 4));
			JsonArray card = player.Cards.Last();
			card[16] = Math.Max(1, Cell(row, 6));
			return new JsonObject { ["result"] = TimeOk, ["msg"] = "", ["nowGold"] = player.Gold, ["nowSilver"] = player.Silver, ["card"] = CardKeyed(card) };
		}

		// ---- promo codes ----

		// PromoCodeRedeemKind in "message": 0 OK (the reward goes out by mail), 1 already redeemed; 5 unknown code
		[Route("promo/redeemReward")]
		JsonNode RedeemPromoCode(JsonObject data, Player player, Session session)
		{
			string code = Text(data, "promotecode").Trim();
			int gold;
			if (!PromoCodes.TryGetValue(code, out gold))
				return new JsonObject { ["message"] = 5 };
			if (!player.RedeemedCodes.Add(code))
				return new JsonObject { ["message"] = 1 };
			Post(player, "Promo code", code, 4, 0, gold, null, true);
			return new JsonObject { ["message"] = 0 };
		}

		// ---- lucky roulette ----

		const int RouletteGold = 889997, RouletteSilver = 889998;

		RouletteEvent RunningRoulette()
		{
			RouletteEvent r = Roulette;
			if (r == null || DateTimeOffset.Now < r.Start || DateTimeOffset.Now >= r.End)
				return null;
			if (r.Slots.Count == 0)
			{
				List<int> generals = GachaPool(GeneralGacha);
				for (int i = 0; i < 12 && generals.Count > 0; i++)
					r.Slots.Add(new[] { i, 0, generals[i % generals.Count], 1, i + 1 });
			}
			return r.Slots.Count == 12 ? r : null;
		}

		[Route("activity/get_luckyroulette_data")]
		JsonNode RouletteData(JsonObject data, Player player, Session session)
		{
			RouletteEvent r = RunningRoulette();
			if (r == null)
				return new JsonObject { ["result"] = false, ["msg"] = "no event" };
			JsonArray slots = new JsonArray(r.Slots.Select(x => (JsonNode)new JsonArray(x.Select(v => (JsonNode)v).ToArray())).ToArray());
			JsonObject ev = new JsonObject
			{
				["ID"] = r.Id, ["OneTimeCost"] = r.OneTimeCost, ["TenTimeCost"] = r.TenTimeCost, ["BonusPool"] = r.BonusPool,
				["LeaderboardRewardID"] = 0, ["lastetimewinner"] = HexUtf8(r.LastWinner), ["lastetimewinnergetmonney"] = r.LastWinnerGold,
				["StartTime"] = TimeText(r.Start), ["EndTime"] = TimeText(r.End), ["Reward"] = slots,
			};
			return new JsonObject { ["result"] = true, ["msg"] = "", ["luckyroulette_event"] = ev, ["roulette_coin"] = player.RouletteCoin };
		}

		// activityid, randomcount (1 or 10): the spins are paid in gold, each lands on a random slot whose prize
		// (a card, silver, or half the bonus pool) and score go to the player.
		[Route("activity/get_luckyroulette_reward")]
		JsonNode RouletteSpin(JsonObject data, Player player, Session session)
		{
			RouletteEvent r = RunningRoulette();
			int count = (int)Long(data, "randomcount");
			if (r == null || Long(data, "activityid") != r.Id || (count != 1 && count != 10))
				return new JsonObject { ["result"] = false, ["msg"] = "no event" };
			int cost = count == 1 ? r.OneTimeCost : r.TenTimeCost;
			if (player.Gold < cost)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough gold" };
			player.Gold -= cost;
			JsonArray rewards = new JsonArray();
			bool winner = false;
			for (int i = 0; i < count; i++)
			{
				int[] slot = r.Slots[m_Random.Next(r.Slots.Count)];
				int cardId = slot[2], amount = slot[3];
				player.RouletteCoin += slot[4];
				if (cardId == RouletteGold || cardId == RouletteSilver)
				{
					if (cardId == RouletteGold)
					{
						amount = r.BonusPool / 2;
						r.BonusPool -= amount;
						player.Gold += amount;
						r.LastWinner = player.Name;
						r.LastWinnerGold = amount;
						winner = true;
					}
					else
						player.Silver += amount;
					JsonObject coin = CardKeyed(new JsonArray(Enumerable.Range(0, 51).Select(n => (JsonNode)0).ToArray()));
					coin["id"] = "";
					coin["infoID"] = cardId;
					coin["amount"] = amount;
					rewards.Add(coin);
					continue;
				}
				AddCard(player, cardId);
				JsonArray card = player.Cards.Last();
				card[16] = amount;
				rewards.Add(CardKeyed(card));
			}
			return new JsonObject
			{
				["result"] = true, ["msg"] = "", ["reward"] = rewards, ["reward_card_equip"] = new JsonArray(), ["winner"] = winner, ["bonuspool"] = r.BonusPool,
			};
		}

		[Route("activity/get_luckyrouletteCoin")]
		JsonNode RouletteCoin(JsonObject data, Player player, Session session)
		{
			return new JsonObject { ["result"] = true, ["msg"] = "", ["roulettecoin"] = player.RouletteCoin };
		}

		// The roulette's exchange: a Table/FreeShop row of group 3001 (id, ..., card 4, amount 6, price 8) for the coins the
		// spins scored.
		const int RouletteShopGroup = 3001;

		[Route("activity/purchase_luckyrouletteShop")]
		JsonNode RouletteShopBuy(JsonObject data, Player player, Session session)
		{
			RouletteEvent r = RunningRoulette();
			string[] row = HomeRow("FreeShop", (int)Long(data, "shopItem_id"));
			if (r == null || Long(data, "activity_id") != r.Id || row == null || Cell(row, 3) != RouletteShopGroup)
				return new JsonObject { ["result"] = false, ["msg"] = "no such item", ["roulettecoin"] = player.RouletteCoin };
			int price = Cell(row, 8);
			if (player.RouletteCoin < price)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough coins", ["roulettecoin"] = player.RouletteCoin };
			player.RouletteCoin -= price;
			AddCard(player, Cell(row, 4));
			JsonArray card = player.Cards.Last();
			card[16] = Math.Max(1, Cell(row, 6));
			return new JsonObject { ["result"] = true, ["msg"] = "", ["roulettecoin"] = player.RouletteCoin, ["cards"] = new JsonArray(CardKeyed(card)) };
		}
	}
}
