// Stands in for the game server's home-screen services: chat, marquee, bulletins, free stamina ("milk"), the top
// bar's silver/stamina purchases with gold, promotion rewards and issue reports.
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
		// free stamina: drinks in stock and when the next one is due (unix seconds; 0 = long due)
		public int MilkStock;
		public long MilkDeadline;
		// normal-shop purchases of the day: item id -> count, and the day they count for
		public Dictionary<int, int> DailyPurchases = new Dictionary<int, int>();
		public DateTime PurchaseDay;
		// promotion rewards claimed (activity ids)
		public HashSet<string> PromoClaimed = new HashSet<string>();
	}

	public sealed partial class Server
	{
		// ids of the client's PlayerAttr.Kind
		const int AttrDailyPurchaseCount = 3, AttrMilk = 37, MilkAttrType = 10;
		// MilkMax: the free-stamina drinks in stock at most, the count the client's window and home button cap it at
		// (MilkMessage.ShowData, MilkItem.ShowData: two drink icons)
		const int MilkMax = 2, StaminaMax = 32767, NormalShopKind = 0, ChatWorld = 0, ChatGuild = 1;
		const int LogicalError = 4;
		const int ChatKeep = 100;

		readonly List<JsonObject> m_Chats = new List<JsonObject>();
		long m_ChatSerial;
		readonly List<JsonObject> m_Marquees = new List<JsonObject>();
		long m_MarqueeSerial;
		readonly List<JsonObject> m_IssueReports = new List<JsonObject>();
		readonly List<KeyValuePair<string, JsonObject>> m_Bulletins = new List<KeyValuePair<string, JsonObject>>();
		readonly Dictionary<string, List<string[]>> m_HomeTables = new Dictionary<string, List<string[]>>();

		// A player by name (for a test to set up what it needs, e.g. gold bought elsewhere).
		public Player FindPlayerNamed(string name)
		{
			return m_Players.Find(p => p.Name == name);
		}

		// The player attributes this file keeps, in the client's form: kind -> type -> [value, deadline].
		static void AddHomeAttrs(Player p, JsonObject attr)
		{
			JsonObject milk = new JsonObject();
			milk[MilkAttrType.ToString(CultureInfo.InvariantCulture)] = new JsonArray(p.MilkStock, UnixText(p.MilkDeadline));
			attr[AttrMilk.ToString(CultureInfo.InvariantCulture)] = milk;
			if (p.PurchaseDay == DateTime.Now.Date && p.DailyPurchases.Count > 0)
			{
				JsonObject counts = new JsonObject();
				foreach (KeyValuePair<int, int> c in p.DailyPurchases)
					counts[c.Key.ToString(CultureInfo.InvariantCulture)] = new JsonArray(c.Value);
				attr[AttrDailyPurchaseCount.ToString(CultureInfo.InvariantCulture)] = counts;
			}
		}

		// ---- chat: one list of lines, world (channel type 0) and guild (1) ----

		[Route("chat/getSid")]
		JsonNode ChatSid(JsonObject data, Player player, Session session)
		{
			return new JsonObject { ["msg"] = "", ["sid"] = m_ChatSerial.ToString(CultureInfo.InvariantCulture) };
		}

		[Route("chat/getDialog")]
		JsonNode ChatDialog(JsonObject data, Player player, Session session)
		{
			return new JsonObject { ["msg"] = "", ["list"] = ChatsAfter(player, Long(data, "sid")) };
		}

		[Route("chat/addDialog")]
		JsonNode ChatAdd(JsonObject data, Player player, Session session)
		{
			int type = (int)Long(data, "type");
			string content = Text(data, "content").Trim();
			if (type != ChatWorld && type != ChatGuild)
				return new JsonObject { ["result"] = false, ["msg"] = "no such channel" };
			// guild lines go to the player's guild
			if (type == ChatGuild && player.GuildId == 0)
				return new JsonObject { ["result"] = false, ["msg"] = "no guild" };
			if (content.Length == 0)
				return new JsonObject { ["result"] = false, ["msg"] = "empty" };
			Say(player, type, content);
			return new JsonObject { ["result"] = true, ["msg"] = "", ["list"] = ChatsAfter(player, Long(data, "sid")) };
		}

		// A chat line of a player (also for a test: a line of another player) in channel type 0 (world) or 1 (guild).
		public void Say(Player player, int type, string content)
		{
			lock (m_Chats)
			{
				m_Chats.Add(new JsonObject
				{
					["SerialID"] = ++m_ChatSerial, ["ChannelType"] = type, ["ChannelID"] = type == ChatGuild ? player.GuildId : 0, ["AccountID"] = player.Id,
					["Sentence"] = content, ["Name"] = player.Name, ["Level"] = player.Level,
				});
				if (m_Chats.Count > ChatKeep)
					m_Chats.RemoveAt(0);
			}
		}

		// the world lines and the lines of the player's guild after a serial number
		JsonArray ChatsAfter(Player player, long serial)
		{
			JsonArray list = new JsonArray();
			lock (m_Chats)
				foreach (JsonObject line in m_Chats)
					if ((long)line["SerialID"] > serial
						&& ((int)line["ChannelType"] == ChatWorld || (long)line["ChannelID"] == player.GuildId))
						list.Add(line.DeepClone());
			return list;
		}

		// ---- marquee: news of players' deeds, newest id last ----

		// Puts a line on every player's marquee: type is the client's Marquee.marqueeType, value its figure
		// (a card id, a rank...).
		public void AddMarquee(Player player, int type, int value)
		{
			m_Marquees.Add(new JsonObject
			{
				["ID"] = ++m_MarqueeSerial, ["Time"] = Now(), ["AccountID"] = player.Id, ["Name"] = player.Name,
				["Guild"] = "", ["Type"] = type, ["Value"] = value,
			});
		}

		[Route("marquee/getMarqueeId")]
		JsonNode MarqueeId(JsonObject data, Player player, Session session)
		{
			return new JsonObject { ["msg"] = "", ["id"] = m_MarqueeSerial.ToString(CultureInfo.InvariantCulture) };
		}

		[Route("marquee/getMarquee")]
		JsonNode MarqueeLines(JsonObject data, Player player, Session session)
		{
			long after = Long(data, "id");
			JsonArray list = new JsonArray();
			foreach (JsonObject line in m_Marquees)
				if ((long)line["ID"] > after)
					list.Add(line.DeepClone());
			return new JsonObject { ["msg"] = "", ["id"] = m_MarqueeSerial.ToString(CultureInfo.InvariantCulture), ["list"] = list };
		}

		// ---- bulletins: per language; the client shows those whose time has come and not passed ----

		// Puts up a bulletin in a language (the client's CommonData lang: TW, CN, EN); kind is the client's
		// Bulletin.Kind, start and end unix seconds; url its link (none by default).
		public void AddBulletin(string language, int kind, string message, long start, long end, string url = "")
		{
			lock (m_Bulletins)
				m_Bulletins.Add(new KeyValuePair<string, JsonObject>(language, new JsonObject
				{
					["message"] = message, ["url"] = url, ["pic"] = "", ["button_text"] = "", ["kind"] = kind,
					["StartTime"] = start, ["EndTime"] = end,
				}));
		}

		// The bulletins of the host's announcements file, running from now for 30 days: "<language>,<kind>,<message>" a
		// line (kind the client's Bulletin.Kind: 0 common, 6 marquee: it runs along the top bar, 8 the home screen's pop-up).
		public void AddAnnouncements(IEnumerable<string> lines)
		{
			long now = Now();
			foreach (string line in lines)
			{
				string[] cols = line.Split(',');
				if (cols.Length > 2)
					AddBulletin(cols[0], int.Parse(cols[1], CultureInfo.InvariantCulture), string.Join(",", cols.Skip(2)), now - 60, now + 30 * 24 * 3600L);
			}
		}

		// A bare list of the bulletins of the language. The client shows the game server's and the portal's on one
		// board: the game server answers the board's (kind 0, shown on entering), the portal the others (the marquee,
		// the pop-ups; it is asked before sign-in too).
		JsonNode Bulletins(JsonObject data, bool game)
		{
			string language = Text(data, "language");
			JsonArray list = new JsonArray();
			lock (m_Bulletins)
				foreach (KeyValuePair<string, JsonObject> b in m_Bulletins)
					if (b.Key == language && ((int)b.Value["kind"] == 0) == game)
						list.Add(b.Value.DeepClone());
			return list;
		}

		// ---- free stamina: a drink every NewMilkTime hours, at most two in stock ----

		[Route("player/get_milk")]
		JsonNode GetMilk(JsonObject data, Player player, Session session)
		{
			int hours = SettingInt("NewMilkTime", 1);
			int stamina = SettingInt("NewMilkStamina", 0);
			long deadline;
			int stock = MilkNow(player, hours, out deadline);
			if (stock <= 0)
				return Error(LogicalError, "no milk");
			if (player.Stamina + stamina > StaminaMax)
				return Error(LogicalError, "stamina full");
			// a full stock starts the clock for the next drink now
			if (stock >= MilkMax)
				deadline = Now() + hours * 3600L;
			player.MilkStock = stock - 1;
			player.MilkDeadline = deadline;
			player.Stamina += stamina;
			return new JsonObject { ["result"] = true, ["value"] = player.MilkStock, ["stamina"] = player.Stamina, ["deadline"] = UnixText(deadline) };
		}

		// The stock as the client counts it: when the deadline has passed, one drink plus the hours
		// overdue divided by NewMilkTime, up to two; below two the next one is due a period after the deadline.
		static int MilkNow(Player p, int hours, out long deadline)
		{
			long now = Now();
			deadline = p.MilkDeadline;
			if (now < deadline)
				return p.MilkStock;
			long overdue = now - deadline;
			long stock = p.MilkStock + 1 + overdue / 3600 / hours;
			if (stock >= MilkMax)
				return MilkMax;
			deadline += hours * 3600L;
			return (int)stock;
		}

		// ---- the top bar: silver and stamina for gold (normal shop) ----

		// a day's purchases of an item (Table/MoreNum prices the n-th at its column n); the count starts again each day
		static int DailyPurchaseCount(Player player, int key)
		{
			if (player.PurchaseDay != DateTime.Now.Date)
			{
				player.PurchaseDay = DateTime.Now.Date;
				player.DailyPurchases.Clear();
			}
			int count;
			player.DailyPurchases.TryGetValue(key, out count);
			return count;
		}

		[Route("store/purchase")]
		JsonNode Purchase(JsonObject data, Player player, Session session)
		{
			int shop = (int)Long(data, "shop");
			int id = (int)Long(data, "itemid");
			int num = data.ContainsKey("num") ? (int)Long(data, "num") : 1;
			if (shop == FreedomShopKind || shop == VipShopKind)
				return FreeShopPurchase(shop, id, player);
			int coinId = SettingInt("MainpageBuyCoin", -1), staminaId = SettingInt("MainpageBuyStamina", -1);
			string[] item = HomeRow("NormalShop", id);
			if (shop != NormalShopKind || item == null || (id != coinId && id != staminaId && id != PvpBountyCoinShopId))
				return Failed("not sold");
			int amount = Cell(item, 6), priceId = Cell(item, 8);
			string[] vip = VipRow(player);
			int max = vip == null ? 0 : Cell(vip, id == coinId ? 6 : id == staminaId ? 5 : PvpBountyCoinVipColumn);

			int count = DailyPurchaseCount(player, id);
			if (num < 1 || count + num > max)
				return Failed("daily limit");
			string[] prices = HomeRow("MoreNum", priceId);
			if (prices == null)
				return Failed("no price");
			int cost = 0;
			for (int i = 0; i < num; i++)
				cost += Cell(prices, Math.Min(count + 1 + i, prices.Length - 1));
			if (player.Gold < cost)
				return Failed("not enough gold");
			if (id == staminaId && player.Stamina + amount * num > StaminaMax)
				return Failed("stamina full");

			player.Gold -= cost;
			player.DailyPurchases[id] = count + num;
			JsonObject reply = Ok(new JsonObject { ["gold"] = cost, ["purchaseCount"] = count + num });
			JsonArray silverList = new JsonArray();
			if (id == coinId)
			{
				player.Silver += amount * num;
				reply["addSilver"] = amount * num;
				for (int i = 0; i < num; i++)
					silverList.Add(amount);
			}
			else if (id == PvpBountyCoinShopId)
			{
				player.PvpBountyCoin += amount * num;
				reply["addMoneyBattleCoins"] = amount * num;
			}
			else
			{
				player.Stamina += amount * num;
				reply["stamina"] = player.Stamina;
			}
			reply["purchaseSliverList"] = silverList;
			return reply;
		}

		static JsonObject Failed(string msg)
		{
			return new JsonObject { ["result"] = false, ["msg"] = msg };
		}

		// The VIP row of the player: the highest level whose accumulated gold the player has reached.
		string[] VipRow(Player p)
		{
			return HomeTable("VIP").Where(r => Cell(r, 1) <= 0).OrderBy(r => Cell(r, 0)).LastOrDefault();
		}

		// ---- settings page: promotion rewards, issue reports ----

		// Rewards for liking the fan page / rating the app: 0 = given (by mail: the client fetches its inbox then),
		// 1 = already claimed. The reward, 20 gold, is chosen.
		const int PromoGold = 20, MailGold = 4;

		[Route("promo/getPromoReward")]
		JsonNode PromoReward(JsonObject data, Player player, Session session)
		{
			string activity = Text(data, "activityID");
			if (activity.Length == 0)
				return new JsonObject { ["result"] = 3 };
			if (!player.PromoClaimed.Add(activity))
				return new JsonObject { ["result"] = 1 };
			Post(player, "Thank you", "A reward for your support.", MailGold, 0, PromoGold, null, true);
			return new JsonObject { ["result"] = 0 };
		}

		// Keeps the report; the client opens url?data to let the player write it.
		[Route("login/reportIssue")]
		JsonNode ReportIssue(JsonObject data, Player player, Session session)
		{
			JsonObject report = (JsonObject)data.DeepClone();
			report["player"] = player.Id;
			report["time"] = Now();
			m_IssueReports.Add(report);
			return Ok(new JsonObject { ["url"] = "http://127.0.0.1/issue", ["data"] = "report=" + m_IssueReports.Count.ToString(CultureInfo.InvariantCulture) });
		}

		public int IssueReportCount { get { return m_IssueReports.Count; } }

		// ---- tables and settings ----

		int SettingInt(string key, int fallback)
		{
			JsonNode n;
			if (!m_GameSetting.TryGetValue(key, out n) || !(n is JsonValue))
				return fallback;
			double d;
			return n.AsValue().TryGetValue(out d) ? (int)d : fallback;
		}

		// A table of the client's Table folder, rows split at commas (first column the key).
		List<string[]> HomeTable(string name)
		{
			List<string[]> rows;
			if (m_HomeTables.TryGetValue(name, out rows))
				return rows;
			rows = new List<string[]>();
			string file = string.IsNullOrEmpty(m_TablesFolder) ? null : Path.Combine(m_TablesFolder, name + ".txt");
			if (file != null && File.Exists(file))
				foreach (string line in File.ReadAllLines(file))
					if (line.Trim().Length > 0)
						rows.Add(line.Split(',').Select(c => c.Trim()).ToArray());
			m_HomeTables[name] = rows;
			return rows;
		}

		string[] HomeRow(string name, int key)
		{
			return HomeTable(name).LastOrDefault(r => Cell(r, 0) == key);
		}

		static int Cell(string[] row, int i)
		{
			int v;
			return i < row.Length && int.TryParse(row[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
		}

		static string UnixText(long seconds)
		{
			return DateTimeOffset.FromUnixTimeSeconds(seconds).ToLocalTime().ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture);
		}
	}
}
