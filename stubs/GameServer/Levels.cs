// Stands in for the game server's stages: entering and leaving a level (with its drops and rewards), sweeping cleared levels.
//
// Reads the client's Table/Level, Table/Round, Table/Drop and Table/PlayerLevelData from the tables folder, by column
// position as the client does (Game/LevelInfo.cs, Game/DropData.cs, Game/PlayerLevelDataTable.cs).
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
		// level id -> { status (0 played, 1 cleared), best star count }
		public Dictionary<int, int[]> LevelRecords = new Dictionary<int, int[]>();
		// passes of each level today
		public Dictionary<int, int> LevelPasses = new Dictionary<int, int>();
		// the level entered and not yet left (0: none) and its drops, by DropRoundType (chest, mob, random mob):
		// each drop is { card info id, level, round id }
		public int InLevel;
		public List<int[]>[] InLevelDrops;
		// revives bought in the level entered
		public int InLevelRevives;
		// level group -> challenges bought today
		public Dictionary<int, int> ChallengesBought = new Dictionary<int, int>();
		// star rewards (Table/Starsreward ids) taken
		public HashSet<int> StarRewards = new HashSet<int>();
	}

	public sealed partial class Server
	{
		const int LevelRefused = 4, KingGroup = 6;
		const int LevelForeRequired = 1, AttrStarReward = 19;
		// columns of Table/Level, Table/Round and Table/Drop
		const int LevelStamina = 2, LevelOpenType = 3, LevelExp = 9, LevelMoney = 10, LevelTotalDropMoney = 13;
		const int RoundChestDrop = 3, RoundChestDropNum = 4, RoundDrop = 5, RoundDropNum = 6;
		const int DropColCard = 1, DropColLevel = 2, DropColRate = 3, DropColMust = 5, DropColChances = 1000;

		Dictionary<int, string[]> m_LevelRows;
		Dictionary<int, string[]> m_RoundRows;
		Dictionary<int, string[]> m_DropRows;
		Dictionary<int, string[]> m_LevelGroupRows;
		Dictionary<int, string[]> m_MoreNumRows;
		Dictionary<int, string[]> m_StarRewardRows;
		List<int> m_RequiredExp;
		List<string[]> m_PlayerLevelRows;
		readonly Random m_LevelRandom = new Random();

		// ---- routes ----

		[Route("level/enterLevel")]
		JsonNode EnterLevel(JsonObject data, Player player, Session session)
		{
			int levelId = (int)Long(data, "levelID");
			string[] level = LevelRow(levelId);
			if (level == null)
				return Error(LevelRefused, "no such level");
			// a level that needs the one before it opens when that one is cleared
			int seq = levelId % 100;
			if (LevelInt(level, LevelOpenType) == LevelForeRequired && seq > 1 && !LevelCleared(player, levelId - 1))
				return Error(LevelRefused, "level not open");
			int cost = LevelInt(level, LevelStamina);
			if (player.Stamina < cost)
				return Error(LevelRefused, "not enough stamina");
			player.Stamina -= cost;
			player.StaminaTime = Now();
			int groupId = (int)Long(data, "cardGroupID");
			if (groupId >= 0 && groupId < player.Groups.Count)
				player.CardGroupId = groupId;

			player.InLevel = levelId;
			LegendEntered(player, levelId);
			player.InLevelDrops = RollLevelDrops(levelId);
			player.InLevelRevives = 0;
			JsonObject instance = LevelInstanceJson(levelId, player.InLevelDrops);
			instance["pvpType"] = Long(data, "pvpType");
			JsonObject reply = new JsonObject
			{
				["stamina"] = player.Stamina, ["updatetime"] = player.StaminaTime, ["cardGroupID"] = player.CardGroupId,
				["instance"] = instance,
			};
			// the helper chosen on the stage page fights with the leader card of their team
			Player helper = PlayerById(Long(data, "helperID"));
			if (helper != null && helper != player && helper.Cards.Count > 0)
			{
				JsonObject contact = ContactJson(player, helper, player.Friends.Contains(helper.Id) ? ContactFriend : ContactStranger);
				instance["helperID"] = helper.Id;
				instance["helpCard"] = contact["CardInfo"].DeepClone();
				reply["helper"] = contact;
			}
			return reply;
		}

		// a revive in the level entered (store/purchaseProduct, ProductType Revive): the n-th costs GameSetting ReviveFee's
		// MoreNum row at column n (at most 10), as the client's revive box shows it
		JsonNode Revive(Player player, int type)
		{
			string[] prices = player.InLevel == 0 ? null : HomeRow("MoreNum", SettingList("ReviveFee", 1));
			if (prices == null)
				return new JsonObject { ["result"] = ProductError, ["type"] = type, ["price"] = 0, ["msg"] = "no level entered" };
			int price = Cell(prices, Math.Min(Math.Min(player.InLevelRevives + 1, 10), prices.Length - 1));
			if (player.Gold < price)
				return new JsonObject { ["result"] = ProductNotEnough, ["type"] = type, ["price"] = 0, ["msg"] = "not enough gold" };
			player.Gold -= price;
			player.InLevelRevives++;
			return new JsonObject { ["result"] = ProductOk, ["type"] = type, ["price"] = price, ["msg"] = "" };
		}

		[Route("level/leaveLevel")]
		JsonNode LeaveLevel(JsonObject data, Player player, Session session)
		{
			int levelId = player.InLevel;
			string[] level = LevelRow(levelId);
			if (level == null)
				return new JsonObject { ["result"] = false, ["msg"] = "no level entered" };
			bool completed = Text(data, "completed") == "true";
			List<int[]>[] drops = player.InLevelDrops;
			player.InLevel = 0;
			player.InLevelDrops = null;

			int[] record;
			if (!player.LevelRecords.TryGetValue(levelId, out record))
				player.LevelRecords[levelId] = record = new int[2];
			JsonArray cards = new JsonArray();
			if (completed)
			{
				record[0] = 1;
				record[1] = Math.Max(record[1], Math.Max(0, Math.Min(3, (int)Long(data, "starCount"))));
				int passes;
				player.LevelPasses.TryGetValue(levelId, out passes);
				player.LevelPasses[levelId] = passes + 1;

				// the money of the level and what was picked up, up to the level's limit
				int dropMoney = Math.Max(0, (int)Long(data, "dropMoney"));
				int limit = LevelInt(level, LevelTotalDropMoney);
				if (limit > 0)
					dropMoney = Math.Min(dropMoney, limit);
				player.Silver += LevelInt(level, LevelMoney) + dropMoney;
				GainLevelExp(player, LevelInt(level, LevelExp));

				// the drops picked up: the client lists the indices of the mob drops, chest drops and random mob drops
				JsonArray picked = data["dropList"] as JsonArray;
				int[] kinds = { 1, 0, 2 };
				for (int k = 0; picked != null && k < picked.Count && k < kinds.Length; k++)
				{
					JsonArray indices = picked[k] as JsonArray;
					if (indices == null || drops == null)
						continue;
					List<int[]> list = drops[kinds[k]];
					foreach (int index in indices.Select(n => (int)n.GetValue<double>()).Distinct())
						if (index >= 0 && index < list.Count)
						{
							// the full card the client reads here (MsgHelper.SerializeCard): with its totem, enchantments and friend skills
							string id = AddDropCard(player, list[index][0], list[index][1]);
							JsonArray c = player.Cards.First(card => card[1].GetValue<string>() == id);
							JsonObject o = LevelCardJson(player, id);
							o["totemSkillValue"] = c[33].DeepClone();
							o["equipEnchantValue"] = c[31].DeepClone();
							o["friendSkill"] = c[35].DeepClone();
							cards.Add(o);
						}
				}
			}
			int passCount;
			player.LevelPasses.TryGetValue(levelId, out passCount);
			return new JsonObject
			{
				["result"] = true, ["levelID"] = levelId, ["status"] = record[0], ["starCount"] = record[1], ["passCount"] = passCount,
				["stamina"] = player.Stamina, ["updatetime"] = player.StaminaTime, ["cardList"] = cards, ["detail"] = LevelDetailJson(player),
				["levelGroupCards"] = new JsonArray(),
			};
		}

		[Route("level/wipe_out")]
		JsonNode WipeOut(JsonObject data, Player player, Session session)
		{
			int levelId = (int)Long(data, "LevelId");
			int times = (int)Long(data, "Times");
			bool spendMoney = Text(data, "SpendMoney") == "true";
			string[] level = LevelRow(levelId);
			if (level == null || times <= 0)
				return new JsonObject { ["result"] = false, ["msg"] = "no such level" };
			int[] record;
			// a sweep needs the level cleared with three stars
			if (!player.LevelRecords.TryGetValue(levelId, out record) || record[0] < 1 || record[1] < 3)
				return new JsonObject { ["result"] = false, ["msg"] = "level not cleared with three stars" };
			int cost = LevelInt(level, LevelStamina) * times;
			if (player.Stamina < cost)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough stamina" };
			// one sweep ticket a run, or the gold of GameSetting WipeoutCost a run
			int gold = 0;
			if (spendMoney)
			{
				JsonNode price;
				gold = (m_GameSetting.TryGetValue("WipeoutCost", out price) ? (int)price.GetValue<double>() : 0) * times;
				if (player.Gold < gold)
					return new JsonObject { ["result"] = false, ["msg"] = "not enough gold" };
			}
			else if (player.Ticket < times)
			{
				return new JsonObject { ["result"] = false, ["msg"] = "not enough tickets" };
			}
			player.Stamina -= cost;
			player.StaminaTime = Now();
			if (spendMoney)
				player.Gold -= gold;
			else
				player.Ticket -= times;

			// each run: the level's money and exp and one roll of its drops
			JsonArray rewards = new JsonArray();
			List<int[]>[] drops = null;
			for (int run = 0; run < times; run++)
			{
				drops = RollLevelDrops(levelId);
				JsonArray cards = new JsonArray();
				foreach (List<int[]> list in drops)
					foreach (int[] drop in list)
						cards.Add(LevelCardJson(player, AddDropCard(player, drop[0], drop[1])));
				rewards.Add(cards);
				player.Silver += LevelInt(level, LevelMoney);
				GainLevelExp(player, LevelInt(level, LevelExp));
			}
			int passes;
			player.LevelPasses.TryGetValue(levelId, out passes);
			player.LevelPasses[levelId] = passes + times;
			return Ok(new JsonObject
			{
				["instance"] = LevelInstanceJson(levelId, drops), ["detail"] = LevelDetailJson(player), ["passCount"] = passes + times,
				// the sweep's closing list (WipeOutObj shows the last list as its end): no extra reward here
				["reward"] = rewards, ["extraReward"] = new JsonArray(new JsonArray()),
			});
		}

		// More challenges of a level group for the day: the gold price is Table/MoreNum row 100013 (King groups: 800001)
		// at the count bought so far plus one, as the client charges it.
		[Route("level/buylevelchallengecount")]
		JsonNode BuyLevelChallengeCount(JsonObject data, Player player, Session session)
		{
			LoadLevelTables();
			int groupId = (int)Long(data, "groupid");
			string[] group;
			if (!m_LevelGroupRows.TryGetValue(groupId, out group))
				return Error(LevelRefused, "no such level group");
			string[] prices;
			if (!m_MoreNumRows.TryGetValue(LevelInt(group, 3) == KingGroup ? 800001 : 100013, out prices))
				return Error(LevelRefused, "no price");
			int bought;
			player.ChallengesBought.TryGetValue(groupId, out bought);
			int price = LevelInt(prices, Math.Min(bought + 2, prices.Length - 1));
			if (player.Gold < price)
				return Error(LevelRefused, "not enough gold");
			player.Gold -= price;
			player.ChallengesBought[groupId] = bought + 1;
			return new JsonObject { ["result"] = true };
		}

		// A chapter's star chest: its stars (the best of each level of the group) reach the row's count, taken once.
		// Gifts as the client shows them (TreasureMessage.RewardData): 0, 1 gold, 2 silver, 3 friendship, above 10 a card.
		[Route("player/get_star_reward")]
		JsonNode GetStarReward(JsonObject data, Player player, Session session)
		{
			LoadLevelTables();
			int id = (int)Long(data, "id");
			string[] reward;
			if (!m_StarRewardRows.TryGetValue(id, out reward))
				return Error(LevelRefused, "no such star reward");
			if (player.StarRewards.Contains(id))
				return Error(LevelRefused, "star reward taken");
			int group = LevelInt(reward, 1);
			int stars = player.LevelRecords.Where(r => r.Key / 100 == group && m_LevelRows.ContainsKey(r.Key)).Sum(r => r.Value[1]);
			if (stars < LevelInt(reward, 3))
				return Error(LevelRefused, "not enough stars");
			player.StarRewards.Add(id);
			JsonArray cards = new JsonArray();
			for (int gift = 4; gift + 1 < reward.Length && gift <= 8; gift += 2)
			{
				int kind = LevelInt(reward, gift), amount = LevelInt(reward, gift + 1);
				if (kind > 10)
					for (int n = 0; n < amount; n++)
						cards.Add(LevelCardJson(player, AddDropCard(player, kind, 1)));
				else if (kind <= 1)
					player.Gold += amount;
				else if (kind == 2)
					player.Silver += amount;
				else if (kind == 3)
					player.Friendship += amount;
			}
			return Ok(new JsonObject { ["detail"] = LevelDetailJson(player), ["cards"] = cards });
		}

		// The star rewards taken, as the player's attr starReward (PlayerAttr.Kind 19): id -> [1].
		static void AddLevelAttrs(Player p, JsonObject attr)
		{
			JsonObject taken = new JsonObject();
			foreach (int id in p.StarRewards)
				taken[id.ToString(CultureInfo.InvariantCulture)] = new JsonArray(1);
			attr[AttrStarReward.ToString(CultureInfo.InvariantCulture)] = taken;
			AddLegendAttrs(p, attr);
		}

		// ---- the level's state ----

		// The player's level records as player/getlevelRecords lists them.
		static JsonArray LevelRecordsJson(Player player)
		{
			JsonArray records = new JsonArray();
			foreach (KeyValuePair<int, int[]> r in player.LevelRecords.OrderBy(r => r.Key))
				records.Add(new JsonObject { ["id"] = r.Key, ["status"] = r.Value[0], ["starCount"] = r.Value[1] });
			return records;
		}

		static bool LevelCleared(Player player, int levelId)
		{
			int[] record;
			return player.LevelRecords.TryGetValue(levelId, out record) && record[0] > 0;
		}

		// The drops of one run: per round, its chest drop and mob drop groups (Table/Drop: one card a group,
		// always when mustDrop, else at dropRate out of 1000), as many times as the round says.
		List<int[]>[] RollLevelDrops(int levelId)
		{
			LoadLevelTables();
			List<int[]>[] drops = { new List<int[]>(), new List<int[]>(), new List<int[]>() };
			foreach (KeyValuePair<int, string[]> round in m_RoundRows.Where(r => r.Key / 100 == levelId).OrderBy(r => r.Key))
			{
				RollDrop(drops[0], round.Key, LevelInt(round.Value, RoundChestDrop), LevelInt(round.Value, RoundChestDropNum));
				RollDrop(drops[1], round.Key, LevelInt(round.Value, RoundDrop), LevelInt(round.Value, RoundDropNum));
			}
			return drops;
		}

		void RollDrop(List<int[]> into, int roundId, int dropId, int count)
		{
			string[] drop;
			if (dropId <= 0 || !m_DropRows.TryGetValue(dropId, out drop))
				return;
			for (int i = 0; i < count; i++)
				if (LevelInt(drop, DropColMust) == 1 || m_LevelRandom.Next(DropColChances) < LevelInt(drop, DropColRate))
					into.Add(new[] { LevelInt(drop, DropColCard), Math.Max(1, LevelInt(drop, DropColLevel)), roundId });
		}

		static JsonObject LevelInstanceJson(int levelId, List<int[]>[] drops)
		{
			JsonArray dropList = new JsonArray();
			foreach (List<int[]> list in drops ?? new List<int[]>[0])
				dropList.Add(new JsonArray(list.Select(d => (JsonNode)new JsonArray(d[0], d[1], d[2])).ToArray()));
			return new JsonObject
			{
				["levelID"] = levelId, ["dropList"] = dropList, ["helperID"] = 0, ["expRatio"] = 1, ["coinRatio"] = 1,
				["randomMobID"] = 0, ["pvpType"] = 0, ["levelDropList"] = new JsonArray(),
				// no helper: a card the client reads as none
				["helpCard"] = new JsonObject { ["id"] = "" },
			};
		}

		// Exp is kept within the level: Table/PlayerLevelData row n holds the exp from level n to n + 1, and the stamina
		// reaching level n gives (lvUpStaminaRecovery, its eighth column).
		void GainLevelExp(Player player, int exp)
		{
			LoadLevelTables();
			player.Exp += exp;
			while (player.Level < m_RequiredExp.Count - 1 && m_RequiredExp[player.Level] > 0 && player.Exp >= m_RequiredExp[player.Level])
			{
				player.Exp -= m_RequiredExp[player.Level];
				player.Level++;
				player.Stamina += LevelInt(m_PlayerLevelRows[player.Level], 7);
			}
		}

		JsonObject LevelDetailJson(Player player)
		{
			JsonObject detail = PlayerJson(player);
			detail["ticket"] = player.Ticket;
			return detail;
		}

		// A card of the player (compact form) in the keyed form the client reads (MsgHelper.SerializeCard).
		static JsonObject LevelCardJson(Player player, string id)
		{
			JsonArray c = player.Cards.First(card => card[1].GetValue<string>() == id);
			JsonObject o = new JsonObject
			{
				["id"] = id, ["infoID"] = c[2].DeepClone(), ["level"] = c[3].DeepClone(), ["experience"] = c[4].DeepClone(),
				["valuable"] = c[9].DeepClone(), ["newGot"] = c[10].DeepClone(), ["gotTime"] = c[13].DeepClone(),
				["surpassTimes"] = c[14].DeepClone(), ["wakeup"] = c[50].DeepClone(), ["ownerId"] = c[23].DeepClone(), ["amount"] = 1,
			};
			for (int i = 1; i <= 10; i++)
				o["skillLevel" + i] = i <= 4 ? c[4 + i].DeepClone() : 0;
			return o;
		}

		// A dropped card, with an id of the form the client takes (CardTable.CreateCard: GUID length).
		static string AddDropCard(Player player, int infoId, int level)
		{
			AddCard(player, infoId);
			string id = Guid.NewGuid().ToString();
			player.Cards[player.Cards.Count - 1][1] = id;
			player.Cards[player.Cards.Count - 1][3] = level;
			return id;
		}

		// ---- tables ----

		string[] LevelRow(int levelId)
		{
			LoadLevelTables();
			string[] row;
			return m_LevelRows.TryGetValue(levelId, out row) ? row : null;
		}

		void LoadLevelTables()
		{
			if (m_LevelRows != null)
				return;
			m_LevelRows = ReadLevelTable("Level");
			m_RoundRows = ReadLevelTable("Round");
			m_DropRows = ReadLevelTable("Drop");
			m_LevelGroupRows = ReadLevelTable("LevelGroup");
			m_MoreNumRows = ReadLevelTable("MoreNum");
			m_StarRewardRows = ReadLevelTable("Starsreward");
			m_RequiredExp = new List<int>();
			m_PlayerLevelRows = ReadLevelRows("PlayerLevelData").ToList();
			foreach (string[] row in m_PlayerLevelRows)
				m_RequiredExp.Add(LevelInt(row, 0));
		}

		// rows keyed by their first column (the first row of a key is kept, as the client's tables do)
		Dictionary<int, string[]> ReadLevelTable(string name)
		{
			Dictionary<int, string[]> rows = new Dictionary<int, string[]>();
			foreach (string[] row in ReadLevelRows(name))
			{
				int key;
				if (int.TryParse(row[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out key) && !rows.ContainsKey(key))
					rows[key] = row;
			}
			return rows;
		}

		IEnumerable<string[]> ReadLevelRows(string name)
		{
			string file = string.IsNullOrEmpty(m_TablesFolder) || !Directory.Exists(m_TablesFolder) ? null
				: Directory.GetFiles(m_TablesFolder, name + ".*").FirstOrDefault();
			if (file == null)
				return new string[0][];
			return File.ReadAllLines(file).Where(l => l.Trim().Length > 0).Select(l => l.Split(',').Select(c => c.Trim().Trim('"')).ToArray());
		}

		static int LevelInt(string[] row, int column)
		{
			float f;
			return column < row.Length && float.TryParse(row[column], NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? (int)f : 0;
		}
	}
}
