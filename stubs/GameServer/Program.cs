// Stands in for the game's server: answers the client's routes on 127.0.0.1 from accounts and players kept in memory.
//
// Start: GameServer [port] [tables folder]   (or env GAME_SERVER_PORT, GAME_SERVER_TABLES; port 8080 by default)
// The tables folder is the client's Table folder: createPlayer reads the starting cards from its GameSetting.
// Wire (as the client's web service writes it): POST <route>, form-urlencoded, "data" = the request as a JSON
// object, "guid"; GET sends its fields in the query. The session rides on the cookie "sid". Every reply is JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			int port = string.IsNullOrEmpty(portText) ? 8080 : int.Parse(portText, CultureInfo.InvariantCulture);
			string tables = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAME_SERVER_TABLES");

			Server server = new Server(tables);
			// GAME_SERVER_FIGHTING_RECORD=1: the setting FightingRecord on (rank battles recorded for replay)
			server.FightingRecord = Environment.GetEnvironmentVariable("GAME_SERVER_FIGHTING_RECORD") == "1";
			// GAME_SERVER_PREPAID_EVENT=1: a top-up reward event runs (PrepaidEvent.Chosen)
			if (Environment.GetEnvironmentVariable("GAME_SERVER_PREPAID_EVENT") == "1")
				server.PrepaidEvents.Add(PrepaidEvent.Chosen());
			// GAME_SERVER_PAID_OFFERS=1: the growth fund, the IAP gift bag and a gift pack run
			server.PaidOffers = Environment.GetEnvironmentVariable("GAME_SERVER_PAID_OFFERS") == "1";
			if (server.PaidOffers)
				server.GiftPackEvents.Add(GiftPackEvent.Chosen());
			// GAME_SERVER_ANNOUNCEMENTS=<file>: bulletins ("<language>,<kind>,<message>" a line) running for 30 days from the start
			string announcements = Environment.GetEnvironmentVariable("GAME_SERVER_ANNOUNCEMENTS");
			if (!string.IsNullOrEmpty(announcements))
				server.AddAnnouncements(File.ReadAllLines(announcements));
			// GAME_SERVER_ROULETTE=1: a lucky roulette runs (RouletteEvent's defaults)
			if (Environment.GetEnvironmentVariable("GAME_SERVER_ROULETTE") == "1")
				server.Roulette = new RouletteEvent();
			// GAME_SERVER_PROMO_CODES=CODE:gold,...: the promo codes and the gold each sends by mail
			string codes = Environment.GetEnvironmentVariable("GAME_SERVER_PROMO_CODES");
			if (!string.IsNullOrEmpty(codes))
				foreach (string code in codes.Split(','))
					server.PromoCodes[code.Split(':')[0]] = int.Parse(code.Split(':')[1], CultureInfo.InvariantCulture);
			// GAME_SERVER_FIRST_BUY_GOLD=<gold>: the first-purchase offer's FirstBuyGoldCount
			string firstBuy = Environment.GetEnvironmentVariable("GAME_SERVER_FIRST_BUY_GOLD");
			if (!string.IsNullOrEmpty(firstBuy))
				server.FirstBuyGoldCount = int.Parse(firstBuy, CultureInfo.InvariantCulture);
			HttpListener listener = Listen(port);
			Console.WriteLine("game server stand-in on http://127.0.0.1:" + port + "/" + (server.HasTables ? " (tables: " + tables + ")" : ""));
			Console.CancelKeyPress += (s, e) => listener.Stop();
			Serve(listener, server);
		}

		public static HttpListener Listen(int port)
		{
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			return listener;
		}

		// Answers one request after another until the listener stops.
		public static void Serve(HttpListener listener, Server server)
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = listener.GetContext();
				}
				catch (HttpListenerException)
				{
					break;
				}
				try
				{
					server.Handle(ctx);
				}
				catch (Exception e) when (e is HttpListenerException || e is InvalidOperationException || e is IOException)
				{
					// the client went away before its reply was written
				}
			}
		}
	}

	public sealed class Account
	{
		public long Id;
		public int Kind;
		public string Username;
		public string Password;
		public string InviteCode;
		// a banned account: its logins are refused with "freezed"
		public bool Frozen;
	}

	public sealed partial class Player
	{
		public long Id;
		public long AccountId;
		public int ServerId;
		public string Name;
		public int Type;
		public int Level = 1;
		public int Exp;
		public int Stamina;
		public long StaminaTime;
		public int Silver;
		public int Gold;
		public int CardGroupId;
		public long OnlineTotal;
		public int RenameTimes;
		public List<JsonArray> Cards = new List<JsonArray>();
		public List<string[]> Groups = new List<string[]>();
	}

	public sealed class Session
	{
		public string Id;
		public long AccountId;
		public int ServerId;
		public long OnlineStart;
	}

	// Marks a method of Server that answers a route: JsonNode Method(JsonObject data, Player player, Session session).
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class RouteAttribute : Attribute
	{
		public readonly string Route;
		public RouteAttribute(string route) { Route = route; }
	}

	public sealed partial class Server
	{
		const int Success = 0, ClientTooOld = 2, SessionError = 3;
		const int GameServerLogin = 10000;
		const int GroupCount = 10, GroupSize = 7, NameLimit = 14;
		const int StartStamina = 30;
		static readonly JsonSerializerOptions s_Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		readonly Dictionary<string, Account> m_Accounts = new Dictionary<string, Account>();
		readonly Dictionary<long, Account> m_AccountsById = new Dictionary<long, Account>();
		readonly List<Player> m_Players = new List<Player>();
		readonly Dictionary<string, Session> m_Sessions = new Dictionary<string, Session>();
		// one-use codes from login/select_server: code -> (account, server)
		readonly Dictionary<string, KeyValuePair<long, int>> m_Codes = new Dictionary<string, KeyValuePair<long, int>>();
		readonly Dictionary<string, JsonNode> m_GameSetting = new Dictionary<string, JsonNode>();
		readonly List<int> m_RenamePrices = new List<int>();
		// the game servers the portal lists; each is listed as New (status 0)
		readonly int[] m_ServerIds = { 1 };
		long m_NextAccountId = 10001;
		long m_NextPlayerId = 100001;

		// the routes answered by methods marked [Route], in the other files of this folder
		static readonly Dictionary<string, System.Reflection.MethodInfo> s_Routes = typeof(Server)
			.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
			.Where(m => m.GetCustomAttributes(typeof(RouteAttribute), false).Length > 0)
			.SelectMany(m => m.GetCustomAttributes(typeof(RouteAttribute), false).Select(a => new KeyValuePair<string, System.Reflection.MethodInfo>(((RouteAttribute)a).Route, m)))
			.ToDictionary(p => p.Key, p => p.Value);

		public bool HasTables { get { return m_GameSetting.Count > 0; } }

		// the portal's state: under maintenance (status/publicInfo says so, with the time it ends), or
		// accepting only a newer client (logins answer errorcode 2)
		public bool Maintain;
		public string MaintainTime = "";
		public bool NewVersionRequired;

		// every request received, in order: route and data
		public readonly List<KeyValuePair<string, JsonObject>> Received = new List<KeyValuePair<string, JsonObject>>();

		// the client's Table folder (other files of this folder read their tables from it)
		readonly string m_TablesFolder;

		public Server(string tables)
		{
			m_TablesFolder = tables;
			if (!string.IsNullOrEmpty(tables))
				LoadGameSetting(tables);
		}

		// Table/GameSetting: one "Key",<JSON value> a line; and the rename prices (Table/MoreNum row 200201).
		void LoadGameSetting(string folder)
		{
			string moreNum = Directory.Exists(folder) ? Directory.GetFiles(folder, "MoreNum.*").FirstOrDefault() : null;
			if (moreNum != null)
				foreach (string raw in File.ReadAllLines(moreNum))
					if (raw.StartsWith("200201,"))
						m_RenamePrices.AddRange(raw.Trim().Split(',').Select(v => int.Parse(v, CultureInfo.InvariantCulture)));
			string file = Directory.Exists(folder) ? Directory.GetFiles(folder, "GameSetting.*").FirstOrDefault() : null;
			if (file == null)
				return;
			foreach (string raw in File.ReadAllLines(file))
			{
				int comma = raw.IndexOf(',');
				if (comma <= 0)
					continue;
				string key = raw.Substring(0, comma).Trim().Trim('"');
				try
				{
					m_GameSetting[key] = JsonNode.Parse(raw.Substring(comma + 1));
				}
				catch (Exception)
				{
				}
			}
		}

		// ---- the exchange ----

		public void Handle(HttpListenerContext ctx)
		{
			string route = ctx.Request.Url.AbsolutePath.Trim('/');
			// the game server's routes come under game/ (the url of login/select_server), the portal's at the root
			bool game = route.StartsWith("game/");
			if (game)
				route = route.Substring("game/".Length);
			JsonObject data = ReadRequest(ctx.Request);
			lock (Received)
				Received.Add(new KeyValuePair<string, JsonObject>(route, data));
			Session session = null;
			Cookie cookie = ctx.Request.Cookies["sid"];
			if (cookie != null)
				m_Sessions.TryGetValue(cookie.Value, out session);
			string baseUrl = "http://" + ctx.Request.Url.Authority + "/";

			JsonNode reply;
			try
			{
				reply = Answer(route, data, ref session, baseUrl, game);
			}
			catch (Exception e)
			{
				Console.WriteLine("error in " + route + ": " + e);
				reply = new JsonObject { ["errorcode"] = 1, ["result"] = false, ["msg"] = e.Message };
			}
			JsonObject obj = reply as JsonObject;
			if (obj != null && !obj.ContainsKey("errorcode"))
				obj["errorcode"] = Success;

			if (session != null && (cookie == null || cookie.Value != session.Id))
				ctx.Response.AppendHeader("Set-Cookie", "sid=" + session.Id + "; Path=/");
			string text = reply.ToJsonString(s_Plain);
			byte[] body = Encoding.UTF8.GetBytes(text);
			ctx.Response.ContentType = "application/json; charset=utf-8";
			ctx.Response.ContentLength64 = body.Length;
			ctx.Response.OutputStream.Write(body, 0, body.Length);
			ctx.Response.Close();
			Console.WriteLine(ctx.Request.HttpMethod + " " + route + " " + data.ToJsonString(s_Plain) + " -> " + (text.Length > 300 ? text.Substring(0, 300) + "..." : text));
		}

		static JsonObject ReadRequest(HttpListenerRequest request)
		{
			System.Collections.Specialized.NameValueCollection form = request.QueryString;
			if (request.HasEntityBody)
			{
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
					form = HttpUtility.ParseQueryString(reader.ReadToEnd());
			}
			string json = form["data"];
			if (json != null)
			{
				try
				{
					return JsonNode.Parse(json) as JsonObject ?? new JsonObject();
				}
				catch (Exception)
				{
					return new JsonObject();
				}
			}
			JsonObject fields = new JsonObject();
			foreach (string key in form.AllKeys)
				if (key != null)
					fields[key] = form[key];
			return fields;
		}

		JsonNode Answer(string route, JsonObject data, ref Session session, string baseUrl, bool game)
		{
			Player player = session != null ? FindPlayer(session.AccountId, session.ServerId) : null;
			switch (route)
			{
				case "status/publicInfo":
					// empty: the client keeps the URLs of its config
					return new JsonObject
					{
						["maintain"] = Maintain, ["maintain_time"] = Maintain ? MaintainTime : "", ["maintain_url"] = "", ["new_bundle_name"] = "",
						["appraise_url"] = "", ["asset_url"] = "", ["game_url"] = "", ["portal_url"] = "",
					};
				case "login/login":
					return Login(data, ref session);
				case "login/select_server":
					return SelectServer(data, session, baseUrl);
				case "login/getInviteCode":
					return GetInviteCode(data, session);
				case "login/checkInviteCode":
					return CheckInviteCode(data, session);
				case "login/logout":
					if (session != null)
					{
						if (player != null)
							player.OnlineTotal += Now() - session.OnlineStart;
						m_Sessions.Remove(session.Id);
						session = null;
					}
					return Ok();
				case "player/sync_time":
					return Ok(new JsonObject { ["now"] = NowText() });
				case "player/validateName":
				{
					if (session == null)
						return Error(SessionError, "no session");
					string bad;
					string error = CheckName(Text(data, "name"), session.ServerId, null, out bad);
					return new JsonObject { ["result"] = error == null, ["error1"] = error ?? "", ["error2"] = bad ?? "" };
				}
				case "player/createPlayer":
					return CreatePlayer(data, session, player);
				case "player/rename":
					return player == null ? Error(SessionError, "no player") : Rename(data, player);
				case "player/getPlayer":
					if (session == null)
						return Error(SessionError, "no session");
					if (player == null)
						return new JsonObject { ["exists"] = false, ["param"] = session.AccountId };
					player.LoginTime = Now();
					OfferGiftPacks(player);
					return new JsonObject { ["exists"] = true, ["param"] = PlayerJson(player), ["guild"] = GuildOf(player) != null ? PlayerGuildJson(GuildOf(player)) : new JsonArray(), ["member"] = MemberJson(player) };
			}

			// the rest needs a player
			if (route.StartsWith("player/") || route.StartsWith("card/") || route.StartsWith("mail/") || route.StartsWith("store/")
				|| route.StartsWith("activity/") || route.StartsWith("promo/"))
			{
				if (player == null)
					return Error(SessionError, "no player");
			}
			switch (route)
			{
				case "player/getCardAlbum":
				{
					JsonArray keys = new JsonArray(), list = new JsonArray();
					foreach (JsonArray card in player.Cards)
					{
						keys.Add(card[1].GetValue<string>());
						list.Add(card.DeepClone());
					}
					return new JsonObject { ["total"] = player.Cards.Count, ["card_keys"] = keys, ["cardlist"] = list };
				}
				case "player/getCardGroup":
				{
					JsonArray groups = new JsonArray();
					foreach (string[] group in player.Groups)
						groups.Add(new JsonArray(group.Select(id => (JsonNode)id).ToArray()));
					return new JsonObject { ["cardGrouplist"] = groups };
				}
				case "player/getlevelRecords":
					return new JsonObject { ["records"] = LevelRecordsJson(player) };
				case "player/getInstance":
					// no level entered and not finished
					return new JsonObject { ["instance"] = null };
				case "card/newbieGachaRecord":
					return new JsonObject { ["record"] = false, ["record_10"] = false };
				case "promo/getActivityReward":
					return new JsonObject { ["maillist"] = new JsonArray() };
				case "bulletin/getBulletins":
					return Bulletins(data, game);
				case "store/getEvents":
				case "store/getEventRecord":
					// these replies are bare lists; none are running
					return new JsonArray();
				case "player/getSettings":
					// WakeupLimit: star limit, quality and level a wake-up needs (values chosen); CrossServerPvp: the
					// cross-server PvP button is offered (from level 41); FirstBuyGoldCount: the first-purchase offer's gold
					// (none unless set), its daily pop-up off (a chosen flag)
					return Ok(new JsonObject { ["Flags"] = new JsonArray("DailyShowFirstBuyGoldOff"), ["FirstBuyGoldCount"] = FirstBuyGoldCount, ["OfficialWebsite"] = "", ["NightNotification"] = new JsonArray(), ["FBFeedContent"] = "", ["WakeupLimit"] = new JsonArray(6, 0, 1), ["CrossServerPvp"] = true, ["FightingRecord"] = FightingRecord });
				case "player/get_payoff":
					return new JsonObject { ["result"] = false, ["msg"] = "nothing to claim" };
				case "player/getOpenVersion":
					return Ok(new JsonObject { ["freeshop"] = 0, ["pvpshop"] = 0, ["collect"] = 0, ["gacha"] = 0, ["levelgroup"] = 0 });
				case "player/syncOnlineTimes":
				{
					long start = Long(data, "start");
					long total = player.OnlineTotal + Now() - session.OnlineStart;
					return new JsonObject { ["start"] = start, ["total"] = total };
				}
			}
			System.Reflection.MethodInfo answer;
			if (s_Routes.TryGetValue(route, out answer))
				return player == null ? Error(SessionError, "no player") : (JsonNode)answer.Invoke(this, new object[] { data, player, session });
			Console.WriteLine("unknown route: " + route);
			return Ok();
		}

		// ---- login ----

		JsonNode Login(JsonObject data, ref Session session)
		{
			if (NewVersionRequired)
				return Error(ClientTooOld, "new version required");
			int kind = (int)Long(data, "kind");
			if (kind == GameServerLogin)
			{
				// the code from login/select_server, in the username field
				string code = Text(data, "username");
				KeyValuePair<long, int> grant;
				if (!m_Codes.TryGetValue(code, out grant) || grant.Key != Long(data, "account_id"))
					return new JsonObject { ["result"] = false, ["msg"] = "invalid code" };
				m_Codes.Remove(code);
				session = NewSession(grant.Key, grant.Value);
				return new JsonObject { ["result"] = true, ["msg"] = "", ["now"] = NowText() };
			}

			string username = Text(data, "username");
			string password = Text(data, "password");
			if (string.IsNullOrEmpty(username))
				return new JsonObject { ["result"] = false, ["msg"] = "no username" };
			string key = kind + ":" + username;
			Account account;
			if (!m_Accounts.TryGetValue(key, out account))
			{
				account = new Account { Id = m_NextAccountId++, Kind = kind, Username = username, Password = password };
				account.InviteCode = "I" + account.Id.ToString(CultureInfo.InvariantCulture);
				m_Accounts[key] = account;
				m_AccountsById[account.Id] = account;
			}
			else if (account.Password != password)
			{
				return new JsonObject { ["result"] = false, ["msg"] = "wrong password" };
			}
			if (account.Frozen)
				return new JsonObject { ["result"] = false, ["msg"] = "freezed" };
			// a session on the first server until one is chosen
			session = NewSession(account.Id, m_ServerIds[0]);
			JsonArray servers = new JsonArray();
			foreach (int id in m_ServerIds)
			{
				servers.Add(new JsonObject
				{
					["server_id"] = id,
					["group"] = 1,
					// the name is JSON text keyed by language
					["name"] = new JsonObject { ["TW"] = "伺服器" + id, ["CN"] = "服务器" + id, ["EN"] = "Server " + id }.ToJsonString(s_Plain),
					["url"] = "",
					["status"] = 0,
					["option"] = "",
				});
			}
			return new JsonObject
			{
				["result"] = true, ["msg"] = "", ["account_id"] = account.Id, ["server_list"] = servers, ["now"] = NowText(),
				["MyInviteCode"] = account.InviteCode, ["bind_id1"] = "",
			};
		}

		JsonNode SelectServer(JsonObject data, Session session, string baseUrl)
		{
			if (session == null)
				return Error(SessionError, "no session");
			int serverId = (int)Long(data, "server_id");
			if (Array.IndexOf(m_ServerIds, serverId) < 0)
				return new JsonObject { ["result"] = false, ["msg"] = "no such server" };
			string code = Guid.NewGuid().ToString("N");
			m_Codes[code] = new KeyValuePair<long, int>(session.AccountId, serverId);
			return new JsonObject { ["result"] = true, ["msg"] = "", ["url"] = baseUrl + "game/", ["code"] = code };
		}

		Session NewSession(long accountId, int serverId)
		{
			Session s = new Session { Id = Guid.NewGuid().ToString("N"), AccountId = accountId, ServerId = serverId, OnlineStart = Now() };
			m_Sessions[s.Id] = s;
			return s;
		}

		public Account FindAccount(long accountId)
		{
			Account a;
			return m_AccountsById.TryGetValue(accountId, out a) ? a : null;
		}

		// ---- players ----

		Player FindPlayer(long accountId, int serverId)
		{
			return m_Players.Find(p => p.AccountId == accountId && p.ServerId == serverId);
		}

		// The name rules of the client's name input: letters and digits only; A-Z and letters past
		// code 255 weigh 2, the others 1; 1 to 14 in all; one player a name on a server.
		string CheckName(string name, int serverId, Player self, out string bad)
		{
			bad = null;
			name = name ?? "";
			StringBuilder invalid = new StringBuilder();
			int weight = 0;
			for (int i = 0; i < name.Length; i++)
			{
				if (!char.IsLetterOrDigit(name, i))
				{
					invalid.Append(name[i]);
					continue;
				}
				weight += (name[i] >= 'A' && name[i] <= 'Z') || name[i] >= 255 ? 2 : 1;
			}
			if (invalid.Length > 0)
			{
				bad = invalid.ToString();
				return "invalid characters";
			}
			if (name.Length == 0 || weight > NameLimit)
			{
				bad = "1~" + NameLimit;
				return "invalid length";
			}
			if (m_Players.Exists(p => p.ServerId == serverId && p != self && p.Name == name))
			{
				bad = name;
				return "player exist";
			}
			return null;
		}

		JsonNode CreatePlayer(JsonObject data, Session session, Player existing)
		{
			if (session == null)
				return Error(SessionError, "no session");
			if (existing != null)
				return new JsonObject { ["error1"] = "", ["error2"] = "" };
			string name = Text(data, "name");
			string bad;
			string error = CheckName(name, session.ServerId, null, out bad);
			if (error != null)
			{
				// the client decodes error2 as hex UTF-8
				return new JsonObject { ["result"] = false, ["error1"] = error, ["error2"] = HexUtf8(bad) };
			}
			Player p = new Player
			{
				// the player's id is its account's: the client keys its saved course step by the login's account id and
				// reads it back by the player's
				Id = session.AccountId, AccountId = session.AccountId, ServerId = session.ServerId, Name = name,
				Type = (int)Long(data, "type"), Stamina = StartStamina, StaminaTime = Now(),
			};
			for (int i = 0; i < GroupCount; i++)
				p.Groups.Add(Enumerable.Repeat("", GroupSize).ToArray());
			// the starting team: GameSetting <initType>.card[type]
			List<int> team = StartingCards(Text(data, "initType"), p.Type);
			for (int i = 0; i < team.Count && i < GroupSize; i++)
				p.Groups[0][i] = AddCard(p, team[i]);
			m_Players.Add(p);
			return new JsonObject { ["result"] = true, ["error1"] = "", ["error2"] = "" };
		}

		// The first rename is free; the n-th after it costs MoreNum row 200201 at n + 1 in gold.
		JsonNode Rename(JsonObject data, Player p)
		{
			string name = Text(data, "name");
			string bad;
			string error = CheckName(name, p.ServerId, p, out bad);
			if (error != null)
				return new JsonObject { ["error1"] = error, ["error2"] = HexUtf8(bad), ["newname"] = "" };
			int price = p.RenameTimes > 0 ? RenamePrice(p.RenameTimes + 1) : 0;
			if (p.Gold < price)
				return new JsonObject { ["error1"] = "golds not enough", ["error2"] = "", ["newname"] = "" };
			p.Gold -= price;
			p.Name = name;
			p.RenameTimes++;
			return new JsonObject { ["error1"] = "", ["error2"] = "", ["newname"] = HexUtf8(name), ["goldCoin"] = p.Gold, ["times"] = p.RenameTimes };
		}

		// as the client reads it: MoreNum[times] is the row's column at that place (column 0 is the id), the last past the end
		int RenamePrice(int times)
		{
			return m_RenamePrices.Count == 0 ? 0 : m_RenamePrices[Math.Min(times, m_RenamePrices.Count - 1)];
		}

		List<int> StartingCards(string initType, int type)
		{
			List<int> ids = new List<int>();
			JsonNode setting;
			if (string.IsNullOrEmpty(initType) || !m_GameSetting.TryGetValue(initType, out setting) || !(setting is JsonObject))
				return ids;
			JsonArray teams = setting["card"] as JsonArray;
			if (teams == null || teams.Count == 0)
				return ids;
			JsonArray team = teams[Math.Max(0, Math.Min(type, teams.Count - 1))] as JsonArray;
			if (team != null)
				foreach (JsonNode id in team)
					ids.Add((int)id.GetValue<double>());
			return ids;
		}

		// A card in the compact form the client reads by position (MsgHelper.SerializeCardCompact);
		// the client keeps only cards whose id has the length of a GUID.
		static string AddCard(Player p, int infoId)
		{
			string id = Guid.NewGuid().ToString();
			JsonNode[] c = new JsonNode[51];
			for (int i = 0; i < c.Length; i++)
				c[i] = 0;
			c[1] = id;
			c[2] = infoId;
			c[3] = 1;
			for (int i = 5; i <= 8; i++)
				c[i] = 1;
			c[9] = false;
			c[10] = true;
			c[13] = Now();
			c[16] = 1;
			// 23: the card that wears this one (Card.OwnerID), none yet
			for (int i = 17; i <= 26; i++)
				c[i] = "";
			c[31] = new JsonArray();
			c[33] = new JsonArray();
			c[35] = new JsonArray();
			for (int i = 42; i <= 49; i++)
				c[i] = "";
			p.Cards.Add(new JsonArray(c));
			return id;
		}

		JsonObject PlayerJson(Player p)
		{
			JsonObject attr = new JsonObject();
			AddHomeAttrs(p, attr);
			AddCardAttrs(p, attr);
			AddShopAttrs(p, attr);
			AddRewardAttrs(p, attr);
			AddLevelAttrs(p, attr);
			AddLessonAttrs(p, attr);
			AddPvpAttrs(p, attr);
			AddGiftPackAttrs(p, attr);
			if (p.GiftDay == Today())
				attr[AttrDailyGlegCount.ToString()] = new JsonObject { [FriendGiftAttrType.ToString()] = new JsonArray(p.GiftsReceived) };
			return new JsonObject
			{
				["account"] = p.Id, ["name"] = HexUtf8(p.Name), ["level"] = p.Level, ["exp"] = p.Exp,
				["stamina"] = p.Stamina, ["staminaLastUpdateTime"] = p.StaminaTime, ["militarySaintLevel"] = p.SaintLevel,
				["maxFriend"] = 10, ["maxCard"] = 10, ["silverCoin"] = p.Silver, ["goldCoin"] = p.Gold,
				["friendshipValue"] = p.Friendship, ["elementType"] = p.Type, ["promotionTime"] = 0, ["cardGroupID"] = p.CardGroupId,
				["onlineGiftReceiveTime"] = p.GiftTime, ["onlineGiftStep"] = p.GiftIndex, ["onlineGiftStep_Vip"] = p.GiftVipIndex, ["onlineGift_Treasure"] = p.GiftTreasure,
				["accumulatedGold"] = 0, ["ticket"] = 0, ["honor"] = 0, ["fbid"] = "", ["inviteid"] = 0, ["invitefbid"] = "",
				["accumulatedVipExp"] = 0, ["attr"] = attr,
			};
		}

		// the player as a guild member: in no guild
		static JsonObject MemberJson(Player p)
		{
			return new JsonObject
			{
				["AccountID"] = p.Id, ["MemberName"] = HexUtf8(p.Name), ["GuildName"] = "", ["Job"] = 0, ["JobPower"] = 0,
				["Level"] = p.Level, ["CardLeader"] = new JsonObject(), ["ActivityPoint"] = 0, ["Point"] = 0,
				["LockerGuildActivityTime"] = 0, ["Message"] = "", ["LoginTime"] = Now(),
			};
		}

		// ---- helpers ----

		static JsonObject Ok(JsonObject fields = null)
		{
			JsonObject o = fields ?? new JsonObject();
			o["result"] = true;
			if (!o.ContainsKey("msg"))
				o["msg"] = "";
			return o;
		}

		static JsonObject Error(int code, string msg)
		{
			return new JsonObject { ["errorcode"] = code, ["result"] = false, ["msg"] = msg };
		}

		static string Text(JsonObject data, string key)
		{
			JsonNode n = data[key];
			if (n == null)
				return "";
			JsonValue v = n as JsonValue;
			string s;
			return v != null && v.TryGetValue(out s) ? s : n.ToJsonString();
		}

		static long Long(JsonObject data, string key)
		{
			long l;
			long.TryParse(Text(data, key), NumberStyles.Float, CultureInfo.InvariantCulture, out l);
			return l;
		}

		static string HexUtf8(string text)
		{
			return Convert.ToHexString(Encoding.UTF8.GetBytes(text ?? "")).ToLowerInvariant();
		}

		static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		static string NowText()
		{
			return DateTimeOffset.Now.ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture);
		}
	}
}
