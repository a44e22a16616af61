// Stands in for the game server's social routes: contacts (friends, invitations, gifts), mail with attachments and guilds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Player
	{
		public int Friendship;
		public int Ticket;
		public readonly List<long> Friends = new List<long>();
		// players who asked this one to be friends, oldest first
		public readonly List<long> Inviters = new List<long>();
		// friend -> day (days since 1970) a gift was last sent to that friend
		public readonly Dictionary<long, long> GiftSent = new Dictionary<long, long>();
		// friends whose gift waits to be collected
		public readonly HashSet<long> GiftWaiting = new HashSet<long>();
		public long GiftDay;
		public int GiftsReceived;
		public readonly List<Mail> Mails = new List<Mail>();
		public long GuildId;
		public int GuildJob;
		public long GuildLockTime;
		public int GuildPoint;
		// guild donations made on DonateDay (days since 1970)
		public long DonateDay;
		public int DonateCount;
		// invite-code rewards recorded as taken (login/updatePlayerRewardRecord), in order
		public readonly List<int> InviteRewards = new List<int>();
		// when the player last entered the game (player/getPlayer), as the guild's member lists show it
		public long LoginTime;
	}

	public sealed class Mail
	{
		public int Index;
		public long SenderId;
		public string Sender = "";
		public string Title = "";
		public string Text = "";
		public long SendTime;
		public long ReadTime;
		// AttachmentKind: 0 none, 1 card, 2 friendship, 3 silver, 4 gold, 5 ticket
		public int Kind;
		public int ItemId;
		public int Amount;
		public bool Got;
	}

	public sealed class Guild
	{
		public long Id;
		public string Name;
		public string FlagUp, FlagMid, FlagDown;
		public long Master;
		public int Level = 1;
		public long Exp, Money, Point, ActivityPoint;
		public long CreateTime;
		public int LvRestriction;
		public int NewAddRestriction;
		public string PublicMessage = "", PrivateMessage = "";
		public readonly List<long> Members = new List<long>();
		public readonly List<long> Applicants = new List<long>();
		// donation item id (the client's Guild_donate row) -> experience donated into it
		public readonly Dictionary<int, long> DonateExp = new Dictionary<int, long>();
		// the guild's gifts to share out (a card id -> how many are left), as its raids win them (AddGuildGift)
		public readonly Dictionary<int, int> Gifts = new Dictionary<int, int>();
		// member -> the gift asked for and when (one a member)
		public readonly Dictionary<long, KeyValuePair<int, long>> GiftApplications = new Dictionary<long, KeyValuePair<int, long>>();
	}

	public sealed partial class Server
	{
		// contact kinds of the client's pack (ContactType) and the outcome codes it reads (InviteResult, ReplyResult)
		const int ContactFriend = 1, ContactInviter = 2, ContactStranger = 3;
		const int InviteOk = 0, InviteIsFriend = 1, InviterTooMany = 2, InviteeTooMany = 3, InviteFailed = -1;
		const int ReplyOk = 0, ReplyInviterTooMany = 1, ReplyInviteeTooMany = 2, ReplyFailed = -1;
		// friend slots of a new player (level table row 1) and the VIP row's column of friend gifts one may collect a day (FriendGift)
		const int FriendLimit = 30, GiftVipColumn = 28;
		// the day's friend gifts taken, as the client keeps them: attribute kind dailyGlegCount, type 1000000 (PlayerData.GetReceivedFriendGiftCount)
		const int AttrDailyGlegCount = 11, FriendGiftAttrType = 1000000;
		const int SuggestCount = 10;
		// guild: members at most, jobs (GuildJob), the wait after leaving, the creation price when GameSetting has none
		const int GuildSize = 30, JobMaster = 1, JobVice = 2, JobMember = 3, GuildLeaveWait = 24 * 3600, GuildPrice = 200;
		// a mail with no sending player comes from the system: the client's Table/SystemMail row 7001 (minus the sender id),
		// whose empty title and formats keep the mail's own title and text
		const int SystemSender = -7001, MailTextId = 5001400;
		// the guild errors the client tells apart (GuildError) and how new members may join (GuildNewAddType)
		const int ErrNoGold = 2, ErrInformation = 3, ErrNoPower = 5, ErrLevelLock = 6, ErrNoGuild = 9, ErrFullMember = 12, ErrNoGift = 13, ErrNoMoreGift = 14,
			ErrActivityTimeLock = 18, ErrTargetHasGuild = 19;
		const int NotOpen = 2;
		// vice presidents a guild may have (GuildMessageContent offers a third no more)
		const int ViceLimit = 2;
		// days a master is away before a member may take the guild over (UIMessageBox.ShowGuildInteraction offers it then)
		const int MasterAwayDays = 3;

		readonly List<Guild> m_Guilds = new List<Guild>();
		long m_NextGuildId = 1;

		// ---- set-up for tests: another player on the same server, mail into a player's inbox ----

		public Player AddPlayer(string name, int serverId = 1)
		{
			Player p = new Player { Id = m_NextPlayerId++, AccountId = m_NextAccountId++, ServerId = serverId, Name = name, Stamina = StartStamina, StaminaTime = Now() };
			m_Players.Add(p);
			return p;
		}

		public Player PlayerNamed(string name)
		{
			return m_Players.Find(p => p.Name == name);
		}

		// gift: a present of the game (sender 0: the mail page's gift tab), else a letter of a player or the system
		public Mail Post(Player to, string title, string text, int kind = 0, int itemId = 0, int amount = 0, Player from = null, bool gift = false)
		{
			Mail m = new Mail
			{
				Index = to.Mails.Count == 0 ? 1 : to.Mails.Max(x => x.Index) + 1, SenderId = gift ? 0 : from != null ? from.Id : SystemSender,
				Sender = from != null ? from.Name : "", Title = title, Text = text, SendTime = Now(), Kind = kind, ItemId = itemId, Amount = amount,
			};
			to.Mails.Add(m);
			return m;
		}

		public Guild AddGuild(Player master, string name, int newAddRestriction = 0)
		{
			Guild g = new Guild { Id = m_NextGuildId++, Name = name, Master = master.Id, FlagUp = "", FlagMid = "", FlagDown = "", NewAddRestriction = newAddRestriction, CreateTime = Now() };
			m_Guilds.Add(g);
			Join(g, master, JobMaster);
			return g;
		}

		public void JoinGuild(Guild g, Player p)
		{
			Join(g, p, JobMember);
		}

		// the player leaves the guild, which closes when no one is left in it
		public void DropFromGuild(Player p)
		{
			Guild g = GuildOf(p);
			if (g == null)
				return;
			g.Members.Remove(p.Id);
			if (g.Members.Count == 0)
				m_Guilds.Remove(g);
			else if (g.Master == p.Id)
				g.Master = g.Members[0];
			p.GuildId = 0;
			p.GuildJob = 0;
		}

		public Guild GuildNamed(string name)
		{
			return m_Guilds.Find(g => g.Name == name);
		}

		Player PlayerById(long id)
		{
			return m_Players.Find(p => p.Id == id);
		}

		static long Today()
		{
			return Now() / 86400;
		}

		// ---- contacts ----

		// today's state of the gift between p and a friend, as the friends list shows it (ContactGiftState):
		// 1 a gift to collect, 2 one may be sent, 3 sent today
		static int GiftState(Player p, long friend)
		{
			if (p.GiftWaiting.Contains(friend))
				return 1;
			long day;
			return p.GiftSent.TryGetValue(friend, out day) && day == Today() ? 3 : 2;
		}

		JsonObject ContactJson(Player self, Player c, int type)
		{
			JsonObject card = new JsonObject();
			if (c.Cards.Count > 0)
			{
				JsonArray leader = c.Cards[0];
				// the client takes a card id only in the form of a GUID
				card["id"] = new Guid((int)c.Id, 0, 0, new byte[8]).ToString();
				card["infoID"] = leader[2].DeepClone();
				card["level"] = leader[3].DeepClone();
				// the equipment it wears (a friend's card details show it, contact/getsurpassequipment)
				for (int i = 0; i < 3; i++)
					card["equipment" + (i + 1)] = leader[17 + i].DeepClone();
				// the client reads the card's friend skills as a list (MsgHelper.SerializeCard)
				card["friendSkill"] = new JsonArray();
			}
			return new JsonObject
			{
				["ContactID"] = c.Id, ["ContactLevel"] = c.Level, ["ContactSaintLevel"] = 1, ["ContactName"] = HexUtf8(c.Name),
				["IsNew"] = false, ["AliveTime"] = Now(), ["LastHireTime"] = 0, ["LastValueGotTime"] = 0, ["ContactType"] = type,
				["ContactGiftState"] = type == ContactFriend ? GiftState(self, c.Id) : 0, ["CardInfo"] = card, ["EquipCards"] = "",
			};
		}

		JsonObject Pack(Player self, params KeyValuePair<int, IEnumerable<long>>[] lists)
		{
			JsonArray pack = new JsonArray();
			foreach (KeyValuePair<int, IEnumerable<long>> l in lists)
			{
				JsonArray list = new JsonArray();
				foreach (long id in l.Value)
				{
					Player c = PlayerById(id);
					if (c != null)
						list.Add(ContactJson(self, c, l.Key));
				}
				pack.Add(new JsonObject { ["TypeID"] = l.Key, ["List"] = list });
			}
			return new JsonObject { ["TypeCount"] = lists.Length, ["PackData"] = pack };
		}

		// the newest players first
		IEnumerable<long> Strangers(Player self)
		{
			return m_Players.Where(p => p.ServerId == self.ServerId && p != self && !self.Friends.Contains(p.Id)).Select(p => p.Id).Reverse().Take(SuggestCount);
		}

		[Route("contact/contactList")]
		JsonNode ContactList(JsonObject data, Player player, Session session)
		{
			return Pack(player, new KeyValuePair<int, IEnumerable<long>>(ContactFriend, player.Friends), new KeyValuePair<int, IEnumerable<long>>(ContactInviter, player.Inviters));
		}

		[Route("contact/suggestHelperList")]
		JsonNode SuggestHelpers(JsonObject data, Player player, Session session)
		{
			return Pack(player, new KeyValuePair<int, IEnumerable<long>>(ContactStranger, Strangers(player)));
		}

		[Route("contact/helperList")]
		JsonNode Helpers(JsonObject data, Player player, Session session)
		{
			return Pack(player, new KeyValuePair<int, IEnumerable<long>>(ContactFriend, player.Friends), new KeyValuePair<int, IEnumerable<long>>(ContactStranger, Strangers(player)));
		}

		// by player id or name (GetContactInfoType.NameOrId)
		[Route("contact/getInfo")]
		JsonNode ContactInfo(JsonObject data, Player player, Session session)
		{
			string param = Text(data, "param");
			long id;
			Player c = m_Players.Find(p => p.ServerId == player.ServerId && p != player
				&& (p.Name == param || (long.TryParse(param, NumberStyles.Integer, CultureInfo.InvariantCulture, out id) && p.Id == id)));
			if (c == null)
				return new JsonObject { ["found"] = false };
			return new JsonObject { ["found"] = true, ["contactinfo"] = ContactJson(player, c, player.Friends.Contains(c.Id) ? ContactFriend : ContactStranger) };
		}

		[Route("contact/invite")]
		JsonNode Invite(JsonObject data, Player player, Session session)
		{
			Player invitee = PlayerById(Long(data, "invitee"));
			if (invitee == null || invitee == player || invitee.ServerId != player.ServerId)
				return new JsonObject { ["result"] = InviteFailed };
			if (player.Friends.Contains(invitee.Id))
				return new JsonObject { ["result"] = InviteIsFriend };
			if (player.Friends.Count >= FriendLimit)
				return new JsonObject { ["result"] = InviterTooMany };
			if (invitee.Friends.Count >= FriendLimit)
				return new JsonObject { ["result"] = InviteeTooMany };
			if (!invitee.Inviters.Contains(player.Id))
				invitee.Inviters.Add(player.Id);
			return new JsonObject { ["result"] = InviteOk };
		}

		[Route("contact/reply")]
		JsonNode Reply(JsonObject data, Player player, Session session)
		{
			long inviterId = Long(data, "inviter");
			bool accept = Text(data, "accept") == "true" || Long(data, "accept") == 1;
			Player inviter = PlayerById(inviterId);
			int result = ReplyOk;
			if (inviter == null || !player.Inviters.Contains(inviterId))
				result = ReplyFailed;
			else if (accept && inviter.Friends.Count >= FriendLimit)
				result = ReplyInviterTooMany;
			else if (accept && player.Friends.Count >= FriendLimit)
				result = ReplyInviteeTooMany;
			if (result != ReplyFailed)
				player.Inviters.Remove(inviterId);
			if (result == ReplyOk && accept)
			{
				player.Friends.Add(inviterId);
				inviter.Friends.Add(player.Id);
				inviter.Inviters.Remove(player.Id);
			}
			return new JsonObject { ["result"] = result, ["inviter"] = inviterId, ["accept"] = accept };
		}

		[Route("contact/remove")]
		JsonNode RemoveContact(JsonObject data, Player player, Session session)
		{
			long id = Long(data, "contactid");
			bool removed = player.Friends.Remove(id);
			Player other = PlayerById(id);
			if (other != null)
				other.Friends.Remove(player.Id);
			return new JsonObject { ["contactid"] = id.ToString(CultureInfo.InvariantCulture), ["success"] = removed };
		}

		[Route("contact/sendGift")]
		JsonNode SendGift(JsonObject data, Player player, Session session)
		{
			long id = Long(data, "ContactId");
			Player friend = PlayerById(id);
			if (friend == null || !player.Friends.Contains(id))
				return Error(0, "not a friend");
			if (GiftState(player, id) != 2)
				return Error(0, "sent today");
			player.GiftSent[id] = Today();
			friend.GiftWaiting.Add(player.Id);
			return Ok();
		}

		// one friend's gift (Type 0) or all of them (Type 1): each gives GameSetting FriendgiftCount's friendship, up to the VIP row's day limit
		[Route("contact/recvGift")]
		JsonNode RecvGift(JsonObject data, Player player, Session session)
		{
			if (player.GiftDay != Today())
			{
				player.GiftDay = Today();
				player.GiftsReceived = 0;
			}
			bool all = Long(data, "Type") == 1;
			List<long> from = all ? player.GiftWaiting.Where(player.Friends.Contains).ToList() : new List<long> { Long(data, "ContactId") };
			if (!all && !player.GiftWaiting.Contains(from[0]))
				return Error(0, "no gift");
			string[] vip = VipRow(player);
			int giftLimit = vip == null ? 0 : Cell(vip, GiftVipColumn);
			if (!all && player.GiftsReceived >= giftLimit)
				return Error(0, "limit");
			JsonArray received = new JsonArray(), sent = new JsonArray();
			foreach (long id in from)
			{
				if (player.GiftsReceived >= giftLimit)
					break;
				player.GiftWaiting.Remove(id);
				player.GiftsReceived++;
				player.Friendship += Setting("FriendgiftCount");
				received.Add(id);
			}
			JsonObject detail = PlayerJson(player);
			detail["ticket"] = player.Ticket;
			return Ok(new JsonObject { ["detail"] = detail, ["totalReceivedCount"] = player.GiftsReceived, ["received"] = received, ["sent"] = sent });
		}

		// ---- Facebook invitations: no player here has signed in to Facebook, so none has an inviter or invited friends ----

		[Route("player/getFBInviter")]
		[Route("player/getFBInviteFriendState")]
		JsonNode FacebookInviters(JsonObject data, Player player, Session session)
		{
			return new JsonObject { ["result"] = "OK", ["inviter"] = new JsonArray(), ["cards"] = new JsonArray() };
		}

		[Route("player/getFBMainInviter")]
		JsonNode FacebookMainInviter(JsonObject data, Player player, Session session)
		{
			return new JsonObject { ["result"] = "NoInviter" };
		}

		[Route("player/callFBFriend")]
		[Route("player/setFBRespondingInvitations")]
		[Route("player/getFBFriendInviteReward")]
		JsonNode FacebookNotSignedIn(JsonObject data, Player player, Session session)
		{
			return new JsonObject { ["result"] = "NotSignedIn", ["resultNum"] = 0 };
		}

		// ---- mail ----

		// the client reads the title and text of a gift or a player's letter as a table string with its values (Mail.UpdateText):
		// UIContent row 5001400 ("<$t>", chosen) with the mail's own text; a system letter's stand as they are
		static string MailText(Mail m, string text)
		{
			if (m.SenderId < 0)
				return text;
			return new JsonObject { ["uicontent"] = MailTextId, ["value1"] = HexUtf8(text) }.ToJsonString();
		}

		JsonObject MailJson(Mail m, Player owner)
		{
			return new JsonObject
			{
				["index"] = m.Index, ["senderid"] = m.SenderId, ["sender"] = HexUtf8(m.Sender), ["receiver"] = HexUtf8(owner.Name),
				["title"] = HexUtf8(MailText(m, m.Title)), ["context"] = HexUtf8(MailText(m, m.Text)), ["timeSend"] = m.SendTime, ["timeRead"] = m.ReadTime,
				["isattachmentgot"] = m.Got, ["attachmenttype"] = m.Kind, ["attachmentid"] = m.ItemId, ["attachment"] = m.Amount,
			};
		}

		[Route("mail/inbox")]
		JsonNode Inbox(JsonObject data, Player player, Session session)
		{
			return new JsonObject { ["maillist"] = new JsonArray(player.Mails.Select(m => (JsonNode)MailJson(m, player)).ToArray()) };
		}

		[Route("mail/read")]
		JsonNode ReadMail(JsonObject data, Player player, Session session)
		{
			Mail m = player.Mails.Find(x => x.Index == Long(data, "index"));
			if (m == null)
				return Error(1, "no such mail");
			if (m.ReadTime == 0)
				m.ReadTime = Now();
			return new JsonObject { ["index"] = m.Index, ["time"] = m.ReadTime };
		}

		// hands over the mail's attachment once: AttachmentResult 0 OK, 1 otherwise
		JsonObject TakeAttachment(Player player, int index)
		{
			Mail m = player.Mails.Find(x => x.Index == index);
			JsonObject reply = new JsonObject { ["index"] = index, ["card"] = new JsonArray() };
			if (m == null || m.Got || m.Kind == 0)
			{
				reply["result"] = 1;
				return reply;
			}
			switch (m.Kind)
			{
				case 1:
					for (int i = 0; i < Math.Max(1, m.Amount); i++)
					{
						AddCard(player, m.ItemId);
						JsonArray c = player.Cards[player.Cards.Count - 1];
						((JsonArray)reply["card"]).Add(new JsonObject { ["id"] = c[1].DeepClone(), ["infoID"] = m.ItemId, ["level"] = 1 });
					}
					break;
				case 2: player.Friendship += m.Amount; break;
				case 3: player.Silver += m.Amount; break;
				case 4: player.Gold += m.Amount; break;
				case 5: player.Ticket += m.Amount; break;
			}
			m.Got = true;
			if (m.ReadTime == 0)
				m.ReadTime = Now();
			reply["result"] = 0;
			reply["readtime"] = m.ReadTime;
			return reply;
		}

		[Route("mail/attachment")]
		JsonNode Attachment(JsonObject data, Player player, Session session)
		{
			return TakeAttachment(player, (int)Long(data, "index"));
		}

		// "index" = mail indexes joined by commas; the reply is one attachment reply a mail
		[Route("mail/getallattach")]
		JsonNode AllAttachments(JsonObject data, Player player, Session session)
		{
			JsonArray replies = new JsonArray();
			foreach (string part in Text(data, "index").Split(','))
			{
				int index;
				if (int.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
					replies.Add(TakeAttachment(player, index));
			}
			return replies;
		}

		[Route("mail/delete")]
		JsonNode DeleteMail(JsonObject data, Player player, Session session)
		{
			JsonArray indexes = data["index"] as JsonArray ?? new JsonArray();
			JsonArray deleted = new JsonArray();
			foreach (JsonNode n in indexes)
			{
				int index = (int)n.GetValue<double>();
				if (player.Mails.RemoveAll(m => m.Index == index) > 0)
					deleted.Add(index);
			}
			return new JsonObject { ["index"] = deleted, ["result"] = deleted.Count > 0 };
		}

		[Route("mail/sendMail")]
		JsonNode SendMail(JsonObject data, Player player, Session session)
		{
			Player to = PlayerById(Long(data, "receiverID"));
			if (to == null)
				return Error(1, "no such player");
			Post(to, "", Text(data, "content"), 0, 0, 0, player);
			return Ok();
		}

		// ---- guilds ----

		Guild GuildOf(Player p)
		{
			return p.GuildId == 0 ? null : m_Guilds.Find(g => g.Id == p.GuildId);
		}

		JsonObject GuildJson(Guild g)
		{
			Player master = PlayerById(g.Master);
			return new JsonObject
			{
				["ID"] = g.Id, ["Name"] = HexUtf8(g.Name), ["Master"] = g.Master, ["MasterName"] = HexUtf8(master != null ? master.Name : ""),
				["FlagUp"] = g.FlagUp, ["FlagMid"] = g.FlagMid, ["FlagDown"] = g.FlagDown, ["PublicMessage"] = HexUtf8(g.PublicMessage),
				["PrivateMessage"] = HexUtf8(g.PrivateMessage), ["LvRestriction"] = g.LvRestriction, ["NewAddRestriction"] = g.NewAddRestriction,
				["MemberQuantity"] = g.Members.Count, ["GuildLevel"] = g.Level, ["GuildExp"] = g.Exp, ["GuildMoney"] = g.Money, ["GuildPoint"] = g.Point,
				["GuildActivityPoint"] = g.ActivityPoint, ["CreateTime"] = g.CreateTime,
				["GuildMembers"] = new JsonArray(g.Members.Select(id => (JsonNode)id).ToArray()),
				["VicePresident"] = new JsonArray(g.Members.Where(id => { Player m = PlayerById(id); return m != null && m.GuildJob == JobVice; }).Select(id => (JsonNode)id).ToArray()),
			};
		}

		// the player's guild as player/getPlayer sends it: PlayerData.DeserializeGuildFromJson takes the names as they are
		JsonObject PlayerGuildJson(Guild g)
		{
			JsonObject j = GuildJson(g);
			Player master = PlayerById(g.Master);
			j["Name"] = g.Name;
			j["MasterName"] = master != null ? master.Name : "";
			return j;
		}

		// a member as the guild's lists show it (Guild.cs reads these keys)
		JsonObject GuildMemberJson(Player p)
		{
			return new JsonObject
			{
				["accountid"] = p.Id, ["playername"] = HexUtf8(p.Name), ["job"] = p.GuildJob, ["logintime"] = p.LoginTime, ["point"] = p.GuildPoint,
				["activitypoint"] = p.GuildActivityPoint, ["level"] = p.Level, ["pvppower"] = 0, ["cardleader"] = CardLeaderJson(p),
			};
		}

		// the first card of the player's first team as the guild lists show it (Guild.GetGuildMemberCard)
		static JsonObject CardLeaderJson(Player p)
		{
			string id = p.Groups.Count > 0 ? p.Groups[0][0] : "";
			JsonArray card = p.Cards.Find(c => (string)c[1] == id) ?? (p.Cards.Count > 0 ? p.Cards[0] : null);
			if (card == null)
				return null;
			JsonObject leader = new JsonObject { ["id"] = card[1].DeepClone(), ["infoID"] = card[2].DeepClone(), ["level"] = card[3].DeepClone(), ["fragment"] = 0 };
			foreach (string slot in new[] { "equipment1", "equipment2", "equipment3", "totem1", "totem2", "totem3", "totem4", "totem5", "totem6" })
				leader[slot] = "";
			leader["totemSkillID"] = 0;
			leader["totemSkillLv"] = 0;
			leader["surpassTimes"] = 0;
			return leader;
		}

		// the player's own member record (PlayerData.DeserializeGuildMemberFromJson)
		JsonObject SelfMemberJson(Player p)
		{
			JsonObject m = MemberJson(p);
			Guild g = GuildOf(p);
			m["GuildName"] = g != null ? HexUtf8(g.Name) : "";
			m["Job"] = p.GuildJob;
			m["Point"] = p.GuildPoint;
			m["LockerGuildActivityTime"] = p.GuildLockTime;
			return m;
		}

		static JsonObject GuildReply(bool result, int error = 0)
		{
			return new JsonObject { ["result"] = result, ["error"] = error };
		}

		// the master and the vice presidents run the guild's members and notices
		static bool Manages(Player p)
		{
			return p.GuildJob == JobMaster || p.GuildJob == JobVice;
		}

		void Join(Guild g, Player p, int job)
		{
			g.Members.Add(p.Id);
			p.GuildId = g.Id;
			p.GuildJob = job;
			foreach (Guild other in m_Guilds)
				other.Applicants.Remove(p.Id);
		}

		[Route("guild/ishaveguild")]
		JsonNode HasGuild(JsonObject data, Player player, Session session)
		{
			// result too answers "in a guild": the leaderboards, shops and GuildMainPage read it so
			return new JsonObject { ["result"] = GuildOf(player) != null, ["ishaveguild"] = GuildOf(player) != null, ["locktime"] = player.GuildLockTime };
		}

		// result true: the name is taken
		[Route("guild/contentguildname")]
		JsonNode GuildNameTaken(JsonObject data, Player player, Session session)
		{
			string name = Text(data, "guildname");
			return new JsonObject { ["result"] = m_Guilds.Exists(g => g.Name == name) };
		}

		[Route("guild/newguild")]
		JsonNode NewGuild(JsonObject data, Player player, Session session)
		{
			string name = Text(data, "guildname");
			JsonNode setting;
			int price = m_GameSetting.TryGetValue("GenerateGuild", out setting) ? (int)setting.GetValue<double>() : GuildPrice;
			if (GuildOf(player) != null)
				return GuildReply(false, ErrTargetHasGuild);
			if (string.IsNullOrEmpty(name) || m_Guilds.Exists(g => g.Name == name))
				return GuildReply(false, ErrInformation);
			if (player.Gold < price)
				return GuildReply(false, ErrNoGold);
			player.Gold -= price;
			Guild guild = new Guild
			{
				Id = m_NextGuildId++, Name = name, Master = player.Id, CreateTime = Now(),
				FlagUp = Text(data, "flagup"), FlagMid = Text(data, "flagmid"), FlagDown = Text(data, "flagdown"),
			};
			m_Guilds.Add(guild);
			Join(guild, player, JobMaster);
			JsonObject reply = GuildReply(true);
			reply["guild"] = GuildJson(guild);
			reply["goldcoin"] = player.Gold;
			return reply;
		}

		// guilds the player may join: not full, level allowed
		[Route("guild/getproposeguild")]
		JsonNode ProposeGuilds(JsonObject data, Player player, Session session)
		{
			JsonObject reply = GuildReply(true);
			reply["guildlist"] = new JsonArray(m_Guilds.Where(g => g.Members.Count < GuildSize && g.LvRestriction <= player.Level)
				.Select(g => (JsonNode)GuildJson(g)).ToArray());
			return reply;
		}

		[Route("guild/searchguild")]
		JsonNode SearchGuild(JsonObject data, Player player, Session session)
		{
			string name = Text(data, "guildname");
			Guild g = m_Guilds.Find(x => x.Name == name);
			if (g == null)
				return GuildReply(false, 1);
			JsonObject reply = GuildReply(true);
			reply["guild"] = GuildJson(g);
			return reply;
		}

		// asks to join a guild; one whose NewAddRestriction is 0 takes the player at once
		[Route("guild/applicationmember")]
		JsonNode ApplyToGuild(JsonObject data, Player player, Session session)
		{
			Guild g = m_Guilds.Find(x => x.Id == Long(data, "targetid"));
			if (g == null || GuildOf(player) != null)
				return GuildReply(false, ErrInformation);
			if (player.GuildLockTime > Now())
				return GuildReply(false, ErrActivityTimeLock);
			if (g.Members.Count >= GuildSize)
				return GuildReply(false, ErrFullMember);
			if (player.Level < g.LvRestriction || g.NewAddRestriction == NotOpen)
				return GuildReply(false, ErrLevelLock);
			if (g.NewAddRestriction == 0)
				Join(g, player, JobMember);
			else if (!g.Applicants.Contains(player.Id))
				g.Applicants.Add(player.Id);
			return GuildReply(true);
		}

		[Route("guild/setflage")]
		JsonNode SetFlag(JsonObject data, Player player, Session session)
		{
			Guild g = GuildOf(player);
			if (g == null || g.Master != player.Id)
				return GuildReply(false, 1);
			g.FlagUp = Text(data, "flagup");
			g.FlagMid = Text(data, "flagmid");
			g.FlagDown = Text(data, "flagdown");
			return GuildReply(true);
		}

		[Route("guild/getguilddatainfo")]
		JsonNode GuildInfo(JsonObject data, Player player, Session session)
		{
			Guild g = GuildOf(player);
			if (g == null)
				return GuildReply(false, 9);
			JsonObject reply = GuildReply(true);
			reply["guild"] = GuildJson(g);
			reply["guildlog"] = new JsonArray();
			return reply;
		}

		[Route("guild/getmemberall")]
		JsonNode GuildMembers(JsonObject data, Player player, Session session)
		{
			Guild g = GuildOf(player);
			if (g == null)
				return GuildReply(false, 9);
			JsonObject reply = GuildReply(true);
			reply["memberall"] = new JsonArray(g.Members.Select(id => (JsonNode)GuildMemberJson(PlayerById(id))).ToArray());
			return reply;
		}

		[Route("guild/getapplicationmember")]
		JsonNode GuildApplicants(JsonObject data, Player player, Session session)
		{
			Guild g = GuildOf(player);
			if (g == null)
				return GuildReply(false, 9);
			JsonObject reply = GuildReply(true);
			reply["applicationmemberlist"] = new JsonArray(g.Applicants.Select(id => (JsonNode)GuildMemberJson(PlayerById(id))).ToArray());
			reply["member"] = SelfMemberJson(player);
			return reply;
		}

		[Route("guild/agreeapplicationmember")]
		JsonNode AgreeApplicant(JsonObject data, Player player, Session session)
		{
			Guild g = GuildOf(player);
			long id = Long(data, "targetid");
			Player applicant = PlayerById(id);
			if (g == null || !Manages(player) || applicant == null || !g.Applicants.Contains(id))
				return GuildReply(false, 1);
			g.Applicants.Remove(id);
			if (Long(data, "agree") == 1)
			{
				if (GuildOf(applicant) != null)
					return GuildReply(false, ErrTargetHasGuild);
				if (g.Members.Count >= GuildSize)
					return GuildReply(false, ErrFullMember);
				Join(g, applicant, JobMember);
			}
			return GuildReply(true);
		}

		[Route("guild/setpublicmessage")]
		JsonNode SetPublicMessage(JsonObject data, Player player, Session session)
		{
			Guild g = GuildOf(player);
			if (g == null || !Manages(player))
				return GuildReply(false, 1);
			g.PublicMessage = Text(data, "message");
			return GuildReply(true);
		}

		[Route("guild/setprivatemessage")]
		JsonNode SetPrivateMessage(JsonObject data, Player player, Session session)
		{
			Guild g = GuildOf(player);
			if (g == null || !Manages(player))
				return GuildReply(false, 1);
			g.PrivateMessage = Text(data, "message");
			return GuildReply(true);
		}

		[Route("guild/delmember")]
		JsonNode RemoveMember(JsonObject data, Player player, Session session)
		{
			Guild g = GuildOf(player);
			Player target = PlayerById(Long(data, "target"));
			if (g == null || !Manages(player) || target == null || target == player || target.GuildId != g.Id
				|| (player.GuildJob == JobVice && target.GuildJob != JobMember))
				return GuildReply(false, 1);
			g.Members.Remove(target.Id);
			target.GuildId = 0;
			target.GuildJob = 0;
			return GuildReply(true);
		}

		// ---- guild jobs and joining rules ----

		[Route("guild/getjob")]
		JsonNode GetJob(JsonObject data, Player player, Session session)
		{
			Guild g = GuildOf(player);
			if (g == null)
				return GuildReply(false, ErrNoGuild);
			JsonObject reply = GuildReply(true);
			reply["job"] = player.GuildJob;
			return reply;
		}

		// the master names a vice president (2), takes one back (3) or hands the guild over (1: the target becomes master,
		// the master a vice president)
		[Route("guild/setjob")]
		JsonNode SetJob(JsonObject data, Player player, Session session)
		{
			Guild g = GuildOf(player);
			Player target = PlayerById(Long(data, "target"));
			int job = (int)Long(data, "job");
			if (g == null)
				return GuildReply(false, ErrNoGuild);
			if (g.Master != player.Id || target == null || target == player || target.GuildId != g.Id || job < JobMaster || job > JobMember)
				return GuildReply(false, ErrNoPower);
			if (job == JobVice && target.GuildJob != JobVice && g.Members.Count(id => PlayerById(id).GuildJob == JobVice) >= ViceLimit)
				return GuildReply(false, ErrNoPower);
			if (job == JobMaster)
			{
				g.Master = target.Id;
				player.GuildJob = JobVice;
			}
			target.GuildJob = job;
			return GuildReply(true);
		}

		// a member takes over the guild of a master away for MasterAwayDays or more; the master becomes a member
		[Route("guild/applicationmaster")]
		JsonNode ApplyForMaster(JsonObject data, Player player, Session session)
		{
			Guild g = GuildOf(player);
			if (g == null)
				return GuildReply(false, ErrNoGuild);
			Player master = PlayerById(g.Master);
			if (master == player || (master != null && master.GuildId == g.Id && Now() - master.LoginTime < MasterAwayDays * 86400L))
				return GuildReply(false, ErrNoPower);
			if (master != null && master.GuildId == g.Id)
				master.GuildJob = JobMember;
			g.Master = player.Id;
			player.GuildJob = JobMaster;
			return GuildReply(true);
		}

		// the master or a vice president sets the level a new member needs and how one joins (GuildNewAddType)
		[Route("guild/setnewaddrestriction")]
		JsonNode SetNewAddRestriction(JsonObject data, Player player, Session session)
		{
			Guild g = GuildOf(player);
			int type = (int)Long(data, "newaddrestriction");
			if (g == null)
				return GuildReply(false, ErrNoGuild);
			if (player.GuildJob != JobMaster && player.GuildJob != JobVice)
				return GuildReply(false, ErrNoPower);
			if (type < 0 || type > NotOpen)
				return GuildReply(false, ErrInformation);
			g.LvRestriction = (int)Long(data, "lvrestriction");
			g.NewAddRestriction = type;
			return GuildReply(true);
		}

		// ---- guild gifts: members ask for one of the guild's gifts, the master hands them out ----

		public void AddGuildGift(Guild g, int giftId, int count)
		{
			int left;
			g.Gifts.TryGetValue(giftId, out left);
			g.Gifts[giftId] = left + count;
		}

		// "applicationgiftlist": the gifts left; "applicationmemberlist": who asked for which
		[Route("guild/getapplicationgift")]
		JsonNode GuildGifts(JsonObject data, Player player, Session session)
		{
			Guild g = GuildOf(player);
			if (g == null)
				return GuildReply(false, ErrNoGuild);
			JsonObject reply = GuildReply(true);
			reply["applicationgiftlist"] = new JsonArray(g.Gifts.Where(e => e.Value > 0)
				.Select(e => (JsonNode)new JsonObject { ["Giftid"] = e.Key, ["Quantity"] = e.Value }).ToArray());
			reply["applicationmemberlist"] = new JsonArray(g.GiftApplications.Select(e => (JsonNode)new JsonObject
			{
				["Giftid"] = e.Value.Key, ["ApplicationMember"] = e.Key, ["ApplicationTime"] = e.Value.Value.ToString(CultureInfo.InvariantCulture) + ".0",
			}).ToArray());
			return reply;
		}

		// asks for one of the gifts the guild's raids give (the reward tab lists them before any is won); asking again for
		// the same one takes the request back
		[Route("guild/applicationgift")]
		JsonNode ApplyForGift(JsonObject data, Player player, Session session)
		{
			Guild g = GuildOf(player);
			int giftId = (int)Long(data, "giftid");
			if (g == null)
				return GuildReply(false, ErrNoGuild);
			KeyValuePair<int, long> asked;
			if (g.GiftApplications.TryGetValue(player.Id, out asked) && asked.Key == giftId)
			{
				g.GiftApplications.Remove(player.Id);
				return GuildReply(true);
			}
			if (giftId <= 0)
				return GuildReply(false, ErrNoGift);
			g.GiftApplications[player.Id] = new KeyValuePair<int, long>(giftId, Now());
			return GuildReply(true);
		}

		// the members who asked for the gift, with when they asked
		[Route("guild/getapplicationgiftinfo")]
		JsonNode GiftApplicants(JsonObject data, Player player, Session session)
		{
			Guild g = GuildOf(player);
			int giftId = (int)Long(data, "giftid");
			if (g == null)
				return GuildReply(false, ErrNoGuild);
			JsonObject reply = GuildReply(true);
			reply["applicationgiftinfo"] = new JsonArray(g.GiftApplications.Where(e => e.Value.Key == giftId && PlayerById(e.Key) != null)
				.Select(e => (JsonNode)new JsonObject
				{
					["member"] = GuildMemberJson(PlayerById(e.Key)), ["applicationtime"] = e.Value.Value.ToString(CultureInfo.InvariantCulture) + ".0",
				}).ToArray());
			return reply;
		}

		// the master gives one of the gift to a member who asked for it: the member gets the card
		[Route("guild/passguildgift")]
		JsonNode PassGift(JsonObject data, Player player, Session session)
		{
			Guild g = GuildOf(player);
			int giftId = (int)Long(data, "giftid");
			Player target = PlayerById(Long(data, "targetid"));
			KeyValuePair<int, long> asked;
			int left;
			if (g == null)
				return GuildReply(false, ErrNoGuild);
			if (g.Master != player.Id)
				return GuildReply(false, ErrNoPower);
			if (!g.Gifts.TryGetValue(giftId, out left) || left <= 0)
				return GuildReply(false, ErrNoMoreGift);
			if (target == null || target.GuildId != g.Id || !g.GiftApplications.TryGetValue(target.Id, out asked) || asked.Key != giftId)
				return GuildReply(false, ErrInformation);
			g.Gifts[giftId] = left - 1;
			g.GiftApplications.Remove(target.Id);
			AddCard(target, giftId);
			return GuildReply(true);
		}

		// ---- guild donations ----

		// GameSetting rows the client shows and deducts the same way: times a day, and per kind [exp, guild points, price]
		int Setting(string key, int index = -1)
		{
			JsonNode n;
			if (!m_GameSetting.TryGetValue(key, out n))
				return 0;
			return (int)(index < 0 ? n : n[index]).GetValue<double>();
		}

		static readonly string[] DonateKinds = { null, "GuildSilverDonate", "GuildGoldDonate", "GuildRichDonate" };

		int DonationsToday(Player p)
		{
			if (p.DonateDay != Today())
			{
				p.DonateDay = Today();
				p.DonateCount = 0;
			}
			return p.DonateCount;
		}

		// "donatelist": item id -> guild experience in it; "donatetime" key 0: the player's donations today
		[Route("guild/donatelist")]
		JsonNode DonateList(JsonObject data, Player player, Session session)
		{
			Guild g = GuildOf(player);
			if (g == null)
				return GuildReply(false, 9);
			JsonObject list = new JsonObject();
			foreach (KeyValuePair<int, long> e in g.DonateExp)
				list[e.Key.ToString(CultureInfo.InvariantCulture)] = e.Value;
			JsonObject reply = GuildReply(true);
			reply["donatelist"] = list;
			reply["donatetime"] = new JsonObject { ["0"] = DonationsToday(player) };
			return reply;
		}

		// donatetype 1 silver, 2 gold, 3 rich (gold): takes the price, gives the item its experience and the player guild points
		[Route("guild/donateguildmoney")]
		JsonNode Donate(JsonObject data, Player player, Session session)
		{
			Guild g = GuildOf(player);
			int type = (int)Long(data, "donatetype");
			if (g == null || type < 1 || type >= DonateKinds.Length)
				return GuildReply(false, 1);
			if (DonationsToday(player) >= Setting("GuildDonateTimes"))
				return GuildReply(false, 2);
			string kind = DonateKinds[type];
			int price = Setting(kind, 2);
			if ((type == 1 ? player.Silver : player.Gold) < price)
				return GuildReply(false, 3);
			if (type == 1)
				player.Silver -= price;
			else
				player.Gold -= price;
			int id = (int)Long(data, "donateid");
			long exp;
			g.DonateExp.TryGetValue(id, out exp);
			g.DonateExp[id] = exp + Setting(kind, 0);
			g.Exp += Setting(kind, 0);
			player.GuildPoint += Setting(kind, 1);
			// the points gained count for the member's and the guild's activity points (the guild's up to GameSetting
			// GuildActivityAllLimit), which open the guild's raids
			player.GuildActivityPoint += Setting(kind, 1);
			g.ActivityPoint = Math.Max(g.ActivityPoint, Math.Min(g.ActivityPoint + Setting(kind, 1), Setting("GuildActivityAllLimit")));
			player.DonateCount++;
			return GuildReply(true);
		}

		// a master leaves only a guild with no one else in it (which then closes); leaving locks joining for a day
		[Route("guild/leaveguild")]
		JsonNode LeaveGuild(JsonObject data, Player player, Session session)
		{
			Guild g = GuildOf(player);
			JsonObject reply;
			if (g == null || (g.Master == player.Id && g.Members.Count > 1))
			{
				reply = GuildReply(false, 1);
			}
			else
			{
				g.Members.Remove(player.Id);
				if (g.Members.Count == 0)
					m_Guilds.Remove(g);
				player.GuildId = 0;
				player.GuildJob = 0;
				player.GuildLockTime = Now() + GuildLeaveWait;
				reply = GuildReply(true);
			}
			reply["selfmember"] = SelfMemberJson(player);
			return reply;
		}

		// ---- invite-code rewards (the portal's record and the game's gold) ----

		// GetCoin: the gold of the reward row the player took; UID: the player's own id
		[Route("player/get_invite_reward")]
		JsonNode InviteReward(JsonObject data, Player player, Session session)
		{
			int gold = (int)Long(data, "GetCoin");
			if (Long(data, "UID") != player.Id || gold < 0)
				return new JsonObject { ["result"] = false, ["msg"] = "not this player" };
			player.Gold += gold;
			return Ok(new JsonObject { ["goldCoin"] = player.Gold });
		}

		// CodeToUpdate: the player's own invite code; IPRRIndex: the reward row taken, recorded once
		[Route("login/updatePlayerRewardRecord")]
		JsonNode InviteRewardRecord(JsonObject data, Player player, Session session)
		{
			Account account;
			int index = (int)Long(data, "IPRRIndex");
			if (!m_AccountsById.TryGetValue(session.AccountId, out account) || account.InviteCode != Text(data, "CodeToUpdate"))
				return new JsonObject { ["result"] = false, ["msg"] = "no such code" };
			if (player.InviteRewards.Contains(index))
				return new JsonObject { ["result"] = false, ["msg"] = "already recorded" };
			player.InviteRewards.Add(index);
			return Ok();
		}

		// the record as login/getInviteCode gives it (InvitePlayerRewardRecord): "3,5,"
		public string InviteRewardRecord(Player player)
		{
			return string.Concat(player.InviteRewards.Select(i => i.ToString(CultureInfo.InvariantCulture) + ","));
		}
	}
}
