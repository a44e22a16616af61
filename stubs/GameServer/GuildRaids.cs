// Stands in for the game server's guild raids (guild instances): the guild's raid groups opened and reset with its
// activity points, each level's boss hp kept between the members' fights, their damage list, the challenges a day.
//
// The raid groups are the client's Table/LevelGroup rows of type 4 (levels groupId * 100 + n); their unlock and reset
// prices are Table/Guild_Instance_Limite_Reward (group, limit time, finish reward, unlock point, reset point).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Player
	{
		// raid level group -> challenges fought today; challenges bought today (guild/guildleveltimecharged)
		public Dictionary<int, int> GuildChallenges = new Dictionary<int, int>();
		public int GuildChallengesBought;
		// the raid level entered and not yet left (0: none)
		public int InGuildLevel;
		// the activity points the member brought the guild (guild/donateguildmoney)
		public long GuildActivityPoint;
	}

	public sealed class GuildRaid
	{
		// raid level group -> the time it was opened
		public readonly Dictionary<int, long> Open = new Dictionary<int, long>();
		public readonly Dictionary<int, GuildRaidLevel> Levels = new Dictionary<int, GuildRaidLevel>();
	}

	public sealed class GuildRaidLevel
	{
		public int LevelId, GroupId;
		// 1 once the boss is beaten
		public int StartCount;
		public long Locker, LockTime;
		public string Message = "";
		// the bosses' hp left, a list a round
		public JsonArray TargetHp = new JsonArray();
		// account id -> damage dealt
		public readonly Dictionary<long, long> Damage = new Dictionary<long, long>();
	}

	public sealed partial class Server
	{
		const int RaidGroupType = 4, RaidLimitUnlock = 3, RaidLimitReset = 4, RoundBoss = 8, RoundBossCount = 9, MonsterHealth = 6;
		// the client's GuildError numbers: no guild, not the master or vice, gold short, points short, group not open, group open
		// already, level beaten, level in use, no challenges left
		const int RaidNoGuild = 9, RaidNotAllowed = 5, RaidNoGold = 2, RaidNoActivityPoint = 16, RaidClosed = 7, RaidOpen = 15,
			RaidLevelClear = 8, RaidLevelBusy = 6, RaidNoChallenge = 4;
		// a member who entered a level holds it this long
		const int RaidLockSeconds = 600;
		// Table/MoreNum's row of the bought challenges' prices; Table/VIP's GuildTimes column
		const int RaidChallengePrice = 100014, VipGuildTimes = 31;

		readonly Dictionary<long, GuildRaid> m_GuildRaids = new Dictionary<long, GuildRaid>();
		Dictionary<int, string[]> m_RaidPrices;
		Dictionary<int, string[]> m_MonsterRows;

		public GuildRaid RaidOf(long guildId)
		{
			GuildRaid raid;
			if (!m_GuildRaids.TryGetValue(guildId, out raid))
				m_GuildRaids[guildId] = raid = new GuildRaid();
			return raid;
		}

		[Route("guild/getlevelgroupdata")]
		JsonNode GetLevelGroupData(JsonObject data, Player player, Session session)
		{
			Guild guild = GuildOf(player);
			if (guild == null)
				return GuildReply(false, RaidNoGuild);
			GuildRaid raid = RaidOf(guild.Id);
			JsonArray groups = new JsonArray();
			foreach (int groupId in RaidGroups())
			{
				long opened;
				bool open = raid.Open.TryGetValue(groupId, out opened);
				int challenges;
				player.GuildChallenges.TryGetValue(groupId, out challenges);
				JsonArray levels = new JsonArray();
				foreach (GuildRaidLevel l in raid.Levels.Values.Where(l => l.GroupId == groupId).OrderBy(l => l.LevelId))
					levels.Add(new JsonObject
					{
						["Message"] = l.Message, ["StartCount"] = l.StartCount, ["LevelID"] = l.LevelId, ["Locker"] = l.Locker,
						["LockTime"] = l.LockTime, ["TargetHP"] = l.TargetHp.DeepClone(), ["GroupID"] = l.GroupId,
					});
				groups.Add(new JsonObject
				{
					["groupid"] = groupId, ["opentime"] = open ? opened : null,
					["challengetime"] = new JsonObject { [groupId.ToString()] = challenges }, ["leveldata"] = levels,
				});
			}
			JsonObject reply = GuildReply(true);
			reply["leveldata"] = groups;
			reply["guildactivitypoint"] = guild.ActivityPoint;
			return reply;
		}

		// The master or vice opens a raid group with the guild's activity points (Guild.ActivityPoint).
		[Route("guild/startlevelgroup")]
		JsonNode StartLevelGroup(JsonObject data, Player player, Session session)
		{
			return OpenRaidGroup(player, (int)Long(data, "groupid"), false);
		}

		// A group whose levels are all beaten starts over, for the reset price.
		[Route("guild/resetlevelgroup")]
		JsonNode ResetLevelGroup(JsonObject data, Player player, Session session)
		{
			return OpenRaidGroup(player, (int)Long(data, "groupid"), true);
		}

		JsonObject OpenRaidGroup(Player player, int groupId, bool reset)
		{
			Guild guild = GuildOf(player);
			if (guild == null)
				return GuildReply(false, RaidNoGuild);
			if (!Manages(player))
				return GuildReply(false, RaidNotAllowed);
			string[] price = RaidPrice(groupId);
			GuildRaid raid = RaidOf(guild.Id);
			if (price == null || raid.Open.ContainsKey(groupId) != reset)
				return GuildReply(false, reset ? RaidClosed : RaidOpen);
			List<GuildRaidLevel> levels = raid.Levels.Values.Where(l => l.GroupId == groupId).ToList();
			if (reset && levels.Any(l => l.StartCount == 0))
				return GuildReply(false, RaidClosed);
			int cost = LevelInt(price, reset ? RaidLimitReset : RaidLimitUnlock);
			if (guild.ActivityPoint < cost)
				return GuildReply(false, RaidNoActivityPoint);
			guild.ActivityPoint -= cost;
			raid.Open[groupId] = Now();
			foreach (GuildRaidLevel l in levels)
				raid.Levels.Remove(l.LevelId);
			for (int n = 1; LevelRow(groupId * 100 + n) != null; n++)
				raid.Levels[groupId * 100 + n] = new GuildRaidLevel { LevelId = groupId * 100 + n, GroupId = groupId, TargetHp = RaidBossHp(groupId * 100 + n) };
			return GuildReply(true);
		}

		// More raid challenges for the day, as the client prices them (BattleRoundPage.GuildAddRetryButtonClick): the VIP row's
		// GuildTimes at most, each for Table/MoreNum row 100014 at the count bought so far plus one (its last column past it).
		[Route("guild/guildleveltimecharged")]
		JsonNode GuildLevelTimeCharged(JsonObject data, Player player, Session session)
		{
			if (GuildOf(player) == null)
				return GuildReply(false, RaidNoGuild);
			string[] vip = VipRow(player), prices = HomeRow("MoreNum", RaidChallengePrice);
			if (vip == null || prices == null || player.GuildChallengesBought >= Cell(vip, VipGuildTimes))
				return GuildReply(false, RaidNoChallenge);
			int money = Cell(prices, Math.Min(player.GuildChallengesBought + 1, prices.Length - 1));
			if (player.Gold < money)
				return GuildReply(false, RaidNoGold);
			player.Gold -= money;
			player.GuildChallengesBought++;
			return GuildReply(true);
		}

		[Route("level/enterguildlevel")]
		JsonNode EnterGuildLevel(JsonObject data, Player player, Session session)
		{
			int levelId = (int)Long(data, "levelID");
			Guild guild = GuildOf(player);
			if (guild == null)
				return GuildReply(false, RaidNoGuild);
			GuildRaid raid = RaidOf(guild.Id);
			GuildRaidLevel level;
			if (!raid.Levels.TryGetValue(levelId, out level) || !raid.Open.ContainsKey(level.GroupId))
				return GuildReply(false, RaidClosed);
			// one member at a time in a level, and none once its boss is beaten
			if (level.StartCount > 0)
				return GuildReply(false, RaidLevelClear);
			if (level.Locker != 0 && level.Locker != player.Id && Now() - level.LockTime < RaidLockSeconds)
				return GuildReply(false, RaidLevelBusy);
			int challenges;
			player.GuildChallenges.TryGetValue(level.GroupId, out challenges);
			if (challenges >= RaidChallengesADay(player))
				return GuildReply(false, RaidNoChallenge);
			int cost = LevelInt(LevelRow(levelId), LevelStamina);
			if (player.Stamina < cost)
				return Error(LevelRefused, "not enough stamina");
			player.Stamina -= cost;
			player.StaminaTime = Now();
			player.GuildChallenges[level.GroupId] = challenges + 1;
			int groupId = (int)Long(data, "cardGroupID");
			if (groupId >= 0 && groupId < player.Groups.Count)
				player.CardGroupId = groupId;
			level.Locker = player.Id;
			level.LockTime = Now();
			player.InGuildLevel = levelId;
			player.InLevelDrops = RollLevelDrops(levelId);
			JsonObject instance = LevelInstanceJson(levelId, player.InLevelDrops);
			instance["pvpType"] = Long(data, "pvpType");
			return new JsonObject
			{
				["result"] = true, ["stamina"] = player.Stamina, ["updatetime"] = player.StaminaTime, ["cardGroupID"] = player.CardGroupId,
				["instance"] = instance, ["enemyhp"] = level.TargetHp.ToJsonString(),
			};
		}

		// The fight's end: the damage counts for the member, the mobs keep the hp left; a beaten boss clears the level and
		// the drops picked up go to the guild.
		[Route("level/leaveguildlevel")]
		JsonNode LeaveGuildLevel(JsonObject data, Player player, Session session)
		{
			int levelId = player.InGuildLevel;
			Guild guild = GuildOf(player);
			GuildRaidLevel level = null;
			if (guild == null || levelId == 0 || !RaidOf(guild.Id).Levels.TryGetValue(levelId, out level))
				return new JsonObject { ["result"] = false };
			List<int[]>[] drops = player.InLevelDrops;
			player.InGuildLevel = 0;
			player.InLevelDrops = null;
			level.Locker = 0;
			long damage;
			level.Damage.TryGetValue(player.Id, out damage);
			level.Damage[player.Id] = damage + Math.Max(0, Long(data, "totalDamage"));
			if (data["enemyhp"] is JsonArray hp)
				level.TargetHp = (JsonArray)hp.DeepClone();
			bool completed = Text(data, "completed") == "true";
			if (completed)
				level.StartCount = 1;
			JsonArray cards = new JsonArray();
			int coin = 0;
			if (completed)
			{
				string[] row = LevelRow(levelId);
				coin = LevelInt(row, LevelMoney);
				player.Silver += coin;
				GainLevelExp(player, LevelInt(row, LevelExp));
				// the drops picked up (the indices of the mob drops, chest drops and random mob drops, as level/leaveLevel reads
				// them) are the guild's: gifts its master gives out (the result page lists them as the guild's reward)
				JsonArray picked = data["dropList"] as JsonArray;
				int[] kinds = { 1, 0, 2 };
				for (int k = 0; picked != null && drops != null && k < picked.Count && k < kinds.Length; k++)
					if (picked[k] is JsonArray indices)
						foreach (int index in indices.Select(n => (int)n.GetValue<double>()).Distinct())
							if (index >= 0 && index < drops[kinds[k]].Count)
								AddGuildGift(guild, drops[kinds[k]][index][0], 1);
			}
			return new JsonObject
			{
				["result"] = true, ["levelID"] = levelId, ["status"] = level.StartCount, ["starCount"] = completed ? 3 : 0, ["passCount"] = level.StartCount,
				["cardList"] = cards, ["detail"] = LevelDetailJson(player), ["addCoin"] = coin, ["levelGroupCards"] = new JsonArray(),
			};
		}

		// The members' damage on a raid group (the client sends the group as "levelid"), summed over its levels: account id
		// -> damage, and each such member's level, name and leader card (DamageChartPanel reads them as text keys).
		[Route("guild/getguildleveldamagelist")]
		JsonNode GetGuildLevelDamageList(JsonObject data, Player player, Session session)
		{
			Guild guild = GuildOf(player);
			if (guild == null)
				return GuildReply(false, RaidNoGuild);
			int groupId = (int)Long(data, "levelid");
			JsonObject damage = new JsonObject(), members = new JsonObject();
			foreach (IGrouping<long, KeyValuePair<long, long>> d in RaidOf(guild.Id).Levels.Values.Where(l => l.GroupId == groupId)
				.SelectMany(l => l.Damage).GroupBy(d => d.Key))
			{
				Player who = PlayerById(d.Key);
				if (who == null)
					continue;
				string key = d.Key.ToString(CultureInfo.InvariantCulture);
				damage[key] = d.Sum(x => x.Value).ToString(CultureInfo.InvariantCulture);
				JsonObject member = GuildMemberJson(who);
				member["cardleader"] = who.Cards.Count > 0 ? RaidLeaderJson(who) : new JsonObject();
				members[key] = member;
			}
			JsonObject reply = GuildReply(true);
			reply["damagelist"] = damage;
			reply["member"] = members;
			return reply;
		}

		// The leader of the member's first team in the keyed form, with the fields DamageChartPanel.JsObjToCard reads.
		static JsonObject RaidLeaderJson(Player p)
		{
			string id = p.Groups.Count > 0 ? p.Groups[0][0] : "";
			JsonObject card = LevelCardJson(p, p.Cards.Exists(c => (string)c[1] == id) ? id : (string)p.Cards[0][1]);
			card["skillExp1"] = 0;
			card["skillExp2"] = 0;
			return card;
		}

		// A level's boss counted as beaten (the master's word).
		[Route("guild/setguildlevelclear")]
		JsonNode SetGuildLevelClear(JsonObject data, Player player, Session session)
		{
			Guild guild = GuildOf(player);
			GuildRaidLevel level;
			if (guild == null || !RaidOf(guild.Id).Levels.TryGetValue((int)Long(data, "levelid"), out level))
				return GuildReply(false, RaidClosed);
			if (!Manages(player))
				return GuildReply(false, RaidNotAllowed);
			level.StartCount = 1;
			return GuildReply(true);
		}

		// A level's bosses at full hp, a list a round: the round's boss (Table/Round mission parameter 1, its hp Table/MonsterTable
		// column 6) as many times as mission parameter 2 says.
		JsonArray RaidBossHp(int levelId)
		{
			if (m_MonsterRows == null)
				m_MonsterRows = ReadLevelTable("MonsterTable");
			JsonArray rounds = new JsonArray();
			foreach (KeyValuePair<int, string[]> round in m_RoundRows.Where(r => r.Key / 100 == levelId).OrderBy(r => r.Key))
			{
				string[] boss;
				int hp = m_MonsterRows.TryGetValue(LevelInt(round.Value, RoundBoss), out boss) ? LevelInt(boss, MonsterHealth) : 0;
				rounds.Add(new JsonArray(Enumerable.Repeat(hp, LevelInt(round.Value, RoundBossCount)).Select(h => (JsonNode)h).ToArray()));
			}
			return rounds;
		}

		// GameSetting GuildStagePlayturns a day and those bought
		int RaidChallengesADay(Player player)
		{
			JsonNode turns;
			return (m_GameSetting.TryGetValue("GuildStagePlayturns", out turns) ? (int)turns.GetValue<double>() : 0) + player.GuildChallengesBought;
		}

		IEnumerable<int> RaidGroups()
		{
			LoadLevelTables();
			return m_LevelGroupRows.Where(g => LevelInt(g.Value, 3) == RaidGroupType).Select(g => g.Key).OrderBy(k => k);
		}

		string[] RaidPrice(int groupId)
		{
			LoadLevelTables();
			if (m_RaidPrices == null)
				m_RaidPrices = ReadLevelTable("Guild_Instance_Limite_Reward");
			string[] row;
			return m_LevelGroupRows.ContainsKey(groupId) && m_RaidPrices.TryGetValue(groupId, out row) ? row : null;
		}
	}
}
