// Stands in for the game server's top-up reward events (store/gatPrepaidEvent, store/getPrepaidRecord): an event's six
// thresholds of gold topped up and the rewards of each, and each player's gold topped up in it. The rewards of a
// threshold come by mail as the gold passes it. Also the paid offers' activities: the growth fund and the IAP gift
// bag (activity/get's rows of types 14 and 15); and the event gift packs (activity/get_giftevent_data,
// activity/buy_giftevent_iap): packs of rewards sold through the app store, offered to each player for some hours.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Player
	{
		// top-up event id -> gold topped up in it
		public readonly Dictionary<string, int> PrepaidGold = new Dictionary<string, int>();
		// gift pack id -> [packs left to buy, unix time the offer ends]
		public readonly Dictionary<int, long[]> GiftPacks = new Dictionary<int, long[]>();
	}

	// An event gift pack, as a row of the client's GiftPackageEvent (columns 0-38, then its app store products): offered
	// to each player once (Target_Type 0: no condition) for Hours; OpenType 0: on the home screen's button only, 1: also
	// shown by itself as the home screen opens.
	public sealed class GiftPackEvent
	{
		public int QuestId = 1, PackageId = 1, Limit = 1, Hours = 72, Tip, VipExp, Discount = 50, Price = 90, OpenType;
		public string Icon = "";
		// [type, id, count] x up to 6 (type 5: a card; with id 0 the type alone names it: 2 gold, 3 silver, as the chosen
		// UIContent 5013011, 5013010 say)
		public int[] Rewards = new int[18];
		public string[] Products = new string[0];

		// The chosen pack the host's server runs (GAME_SERVER_PAID_OFFERS=1): hero 200101, 100 gold and 50000 silver,
		// twice in 72 hours, product giftpack_1 for 90.
		public static GiftPackEvent Chosen()
		{
			return new GiftPackEvent { QuestId = 9101, PackageId = 91, Limit = 2, Tip = 5013101, VipExp = 90, Rewards = new[] { 5, 200101, 1, 2, 0, 100, 3, 0, 50000, 0, 0, 0, 0, 0, 0, 0, 0, 0 }, Products = new[] { "giftpack_1" } };
		}
	}

	// A top-up event: six thresholds of gold, each with its rewards (AttachmentKind, id, amount: as a mail's).
	public sealed class PrepaidEvent
	{
		public string Id = "1";
		public DateTimeOffset Start = DateTimeOffset.Now.AddDays(-1);
		public DateTimeOffset End = DateTimeOffset.Now.AddDays(30);
		public int[] Thresholds = new int[6];
		// [threshold index 1-6, kind, id, amount]
		public readonly List<int[]> Rewards = new List<int[]>();

		// The chosen event the host's server runs (GAME_SERVER_PREPAID_EVENT=1): 100 ... 3000 gold; silver, a hero,
		// gold, friendship points, a hero, gold.
		public static PrepaidEvent Chosen()
		{
			PrepaidEvent e = new PrepaidEvent { Thresholds = new[] { 100, 300, 600, 1000, 2000, 3000 } };
			e.Rewards.Add(new[] { 1, 3, 0, 10000 });
			e.Rewards.Add(new[] { 2, 1, 200101, 1 });
			e.Rewards.Add(new[] { 3, 4, 0, 50 });
			e.Rewards.Add(new[] { 4, 2, 0, 500 });
			e.Rewards.Add(new[] { 5, 1, 200102, 1 });
			e.Rewards.Add(new[] { 6, 4, 0, 300 });
			return e;
		}
	}

	public sealed partial class Server
	{
		// The top-up events; none by default.
		public readonly List<PrepaidEvent> PrepaidEvents = new List<PrepaidEvent>();

		// The paid offers run (the host's GAME_SERVER_PAID_OFFERS=1, or a test's own call); none by default. Their
		// activities, as Table/Activity's rows (chosen): the growth fund (type 14: its quests 3401-3403, Table/Quest) and
		// the IAP gift bag (type 15: quest 3411), all day every day.
		public bool PaidOffers;
		static readonly string[] PaidOfferActivities =
		{
			"4101,14,,,0,24,,3401;3402;3403,100,,,,\"{\"\"icon\"\":\"\"\"\",\"\"title\"\":\"\"Growth fund\"\",\"\"text\"\":\"\"Gold as you grow\"\",\"\"taget\"\":\"\"\"\",\"\"days\"\":\"\"\"\"}\"",
			"4102,15,,,0,24,,3411,100,,,,\"{\"\"icon\"\":\"\"\"\",\"\"title\"\":\"\"Gift bag\"\",\"\"text\"\":\"\"A bag of gifts\"\",\"\"taget\"\":\"\"\"\",\"\"days\"\":\"\"\"\"}\"",
		};

		// The event gift packs; none by default.
		public readonly List<GiftPackEvent> GiftPackEvents = new List<GiftPackEvent>();

		// activity/get's rows besides the table's
		IEnumerable<string> PaidOfferRows()
		{
			return PaidOffers ? PaidOfferActivities : Enumerable.Empty<string>();
		}

		// Gold topped up by a player in the running events: the billing stand-in takes no payment, so only a test's
		// own call gives any. Each threshold passed sends its rewards by mail.
		public void TopUp(Player player, int gold)
		{
			foreach (PrepaidEvent e in PrepaidEvents.Where(x => x.Start <= DateTimeOffset.Now && DateTimeOffset.Now < x.End))
			{
				int before;
				player.PrepaidGold.TryGetValue(e.Id, out before);
				player.PrepaidGold[e.Id] = before + gold;
				for (int i = 0; i < e.Thresholds.Length; i++)
				{
					if (before < e.Thresholds[i] && before + gold >= e.Thresholds[i])
					{
						foreach (int[] r in e.Rewards.Where(x => x[0] == i + 1))
							Post(player, "Top-up reward", "Topped up " + e.Thresholds[i] + " gold", r[1], r[2], r[3], null, true);
					}
				}
			}
		}

		// the events as the client reads them (GetPrepaidEventsMsg)
		[Route("store/gatPrepaidEvent")]
		JsonNode PrepaidEventList(JsonObject data, Player player, Session session)
		{
			JsonArray list = new JsonArray();
			foreach (PrepaidEvent e in PrepaidEvents)
			{
				JsonObject o = new JsonObject
				{
					["eventID"] = e.Id,
					["start_time"] = e.Start.ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture),
					["end_time"] = e.End.ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture),
				};
				for (int i = 0; i < 6; i++)
					o["threshold" + (i + 1)] = e.Thresholds[i];
				o["rewards"] = new JsonArray(e.Rewards.Select(r => (JsonNode)new JsonObject
				{
					["BelongThresholdIndex"] = r[0], ["SenderID"] = SystemSender, ["ReceiverID"] = player.Id, ["Title"] = "Top-up reward",
					["Context"] = "", ["AttachmentType"] = r[1], ["AttachmentID"] = r[2], ["AttachmentAmount"] = r[3],
				}).ToArray());
				list.Add(o);
			}
			return list;
		}

		// the player's gold topped up in each event and the rewards of the thresholds passed (1: sent)
		[Route("store/getPrepaidRecord")]
		JsonNode PrepaidRecords(JsonObject data, Player player, Session session)
		{
			JsonArray list = new JsonArray();
			foreach (PrepaidEvent e in PrepaidEvents)
			{
				int gold;
				player.PrepaidGold.TryGetValue(e.Id, out gold);
				JsonObject o = new JsonObject { ["eventID"] = e.Id, ["goldPrepaid"] = gold };
				for (int i = 0; i < 6; i++)
					o["giftRecord" + (i + 1)] = gold >= e.Thresholds[i] ? 1 : 0;
				list.Add(o);
			}
			return list;
		}
	
		// The packs on offer to a player from the first login after they start: the pack's stock for its hours.
		void OfferGiftPacks(Player player)
		{
			foreach (GiftPackEvent e in GiftPackEvents.Where(x => !player.GiftPacks.ContainsKey(x.PackageId)))
				player.GiftPacks[e.PackageId] = new long[] { e.Limit, Now() + e.Hours * 3600L };
		}

		// player attr GiftPackage (PlayerAttr.Kind 44): package id -> [packs left, the offer's end]
		static void AddGiftPackAttrs(Player player, JsonObject attr)
		{
			JsonObject packs = new JsonObject();
			foreach (KeyValuePair<int, long[]> p in player.GiftPacks)
				packs[p.Key.ToString(CultureInfo.InvariantCulture)] = new JsonArray(p.Value[0], UnixText(p.Value[1]));
			attr["44"] = packs;
		}

		// the gift packs' rows
		[Route("activity/get_giftevent_data")]
		JsonNode GiftPackList(JsonObject data, Player player, Session session)
		{
			JsonArray rows = new JsonArray();
			foreach (GiftPackEvent e in GiftPackEvents)
			{
				List<object> cells = new List<object> { e.QuestId, 0, e.Hours, e.Limit, e.Icon, 0, 0, 0, 0, 0, 0, e.Tip, 0, e.PackageId, "", "None", "None", e.OpenType };
				cells.AddRange(e.Rewards.Cast<object>());
				cells.AddRange(new object[] { e.VipExp, e.Discount, "" });
				cells.AddRange(e.Products);
				rows.Add(new JsonArray(cells.Select(c => (JsonNode)Convert.ToString(c, CultureInfo.InvariantCulture)).ToArray()));
			}
			return Ok(new JsonObject { ["giftevent"] = rows });
		}

		// An order of a pack on offer: its token and products for the app store, where the payment is made; the
		// billing stand-in takes none, so nothing is granted here (the pack comes only with a verified receipt).
		[Route("activity/buy_giftevent_iap")]
		JsonNode BuyGiftPack(JsonObject data, Player player, Session session)
		{
			int questId = (int)Long(data, "questid");
			GiftPackEvent e = GiftPackEvents.Find(x => x.QuestId == questId);
			long[] offer;
			if (e == null || !player.GiftPacks.TryGetValue(e.PackageId, out offer) || offer[0] <= 0 || offer[1] <= Now())
				return new JsonObject { ["result"] = false, ["orderindex"] = 0, ["token"] = "", ["IAP"] = new JsonArray() };
			return new JsonObject
			{
				["result"] = true, ["orderindex"] = 0, ["token"] = Guid.NewGuid().ToString("N"),
				["IAP"] = new JsonArray(e.Products.Select(x => (JsonNode)x).ToArray()),
			};
		}

		// the app store products of the packs on offer, hidden from the gold store's list
		IEnumerable<JsonObject> GiftPackProducts()
		{
			return GiftPackEvents.SelectMany(e => e.Products.Select(x => new JsonObject
			{
				["ProductID"] = x, ["number"] = 0, ["price"] = e.Price, ["type"] = 2, ["icon"] = "", ["property"] = new JsonObject { ["hide"] = 1 },
			}));
		}
	}
}
