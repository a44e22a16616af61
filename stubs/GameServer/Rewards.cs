// Stands in for the game server's further reward routes: the sign-in treasure chests (player/get_OnlineGiftTreasure),
// the running activities (activity/get), and the quest state the client reads from the player's attributes, with the
// rules read from the client's tables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Player
	{
		// sign-in treasure chests taken, in order (OnlineGift_BOX slots 1..5 of the cycle)
		public int GiftTreasure;
		// the days on which the player's data was loaded (signed in); quest id -> its Quest.Type, of those rewarded
		public HashSet<DateTime> SeenDays = new HashSet<DateTime>();
		public Dictionary<int, int> QuestKinds = new Dictionary<int, int>();
		// quest id -> the day its reward was taken (a daily quest counts as taken on that day only)
		public Dictionary<int, DateTime> QuestRewardDays = new Dictionary<int, DateTime>();
		// quest targets the client reports (player/update_quest_target): Quest.Target -> the best value
		public Dictionary<int, int> ReportedTargets = new Dictionary<int, int>();
	}

	public sealed partial class Server
	{
		// PlayerData.PlayerAttr.Kind numbers: quests rewarded by Quest.Type (1 daily, 2 achievement, 3 activity daily,
		// 4-6 activity achievement, growth fund, gift bag), the quest targets' progress, and the system-unlock rewards
		// taken and items bought (id * 100 + 1, id * 100 + 2 + item)
		const int AttrSystemUnlock = 34;
		const int AttrDailyQuest = 13, AttrAchievement = 14, AttrDailyQuestTarget = 15, AttrQuestTarget = 16, AttrActivityDailyQuest = 25, AttrActivityAchievement = 26;
		const int AttrActivityQuestTarget = 28;

		// The player attributes this file keeps, in the client's form: kind -> type -> [value]. The player's data is
		// loaded at sign-in, so the day counts as signed in. Targets (Quest.TargetId = target * 1000000): 3 player level,
		// 11 equipment owned, 29 days signed in (today: 1), 31 seconds online in past sessions.
		void AddRewardAttrs(Player p, JsonObject attr)
		{
			p.SeenDays.Add(DateTime.Now.Date);
			JsonObject targets = new JsonObject
			{
				["3000000"] = new JsonArray(p.Level), ["11000000"] = new JsonArray(p.Cards.Count(c => EqInfoType(c) == EqEquipment)),
				["29000000"] = new JsonArray(p.SeenDays.Count), ["31000000"] = new JsonArray(p.OnlineTotal),
			};
			foreach (KeyValuePair<int, int> t in p.ReportedTargets)
				targets[(t.Key * 1000000).ToString()] = new JsonArray(t.Value);
			attr[AttrQuestTarget.ToString()] = targets;
			attr[AttrDailyQuestTarget.ToString()] = new JsonObject { ["3000000"] = new JsonArray(p.Level), ["29000000"] = new JsonArray(1) };
			attr[AttrActivityQuestTarget.ToString()] = new JsonObject { ["3000000"] = new JsonArray(p.Level), ["29000000"] = new JsonArray(p.SeenDays.Count) };
			JsonObject unlocks = new JsonObject();
			foreach (int id in p.UnlockRewards)
				unlocks[(id * 100 + 1).ToString()] = new JsonArray(1);
			foreach (int key in p.UnlockItems)
				unlocks[key.ToString()] = new JsonArray(1);
			attr[AttrSystemUnlock.ToString()] = unlocks;
			foreach (KeyValuePair<int, int> q in p.QuestKinds)
			{
				if ((q.Value == 1 || q.Value == 3) && p.QuestRewardDays[q.Key] != DateTime.Now.Date)
					continue;
				int kind = q.Value == 1 ? AttrDailyQuest : q.Value == 2 ? AttrAchievement : q.Value == 3 ? AttrActivityDailyQuest : AttrActivityAchievement;
				JsonObject rewarded = attr[kind.ToString()] as JsonObject;
				if (rewarded == null)
					attr[kind.ToString()] = rewarded = new JsonObject();
				rewarded[q.Key.ToString()] = new JsonArray(2);
			}
		}

		// ---- sign-in treasure chests (Table/OnlineGift_BOX: id, three times type/id/amount, day) ----

		// id: 100000 + cycle * 100 + slot; a chest is taken in slot order once the sign-in days reach its day.
		// Reward types as RwGrantRow grants them.
		[Route("player/get_OnlineGiftTreasure")]
		JsonNode RwGiftTreasure(JsonObject data, Player player, Session session)
		{
			int id = (int)Long(data, "id");
			string[] box = EqRow("OnlineGift_BOX", id);
			if (box == null || id % 10 != player.GiftTreasure + 1)
				return new JsonObject { ["result"] = false, ["msg"] = "not the next chest" };
			if (player.GiftIndex + 1 < EqInt(box, 10))
				return new JsonObject { ["result"] = false, ["msg"] = "its day is not reached" };
			player.GiftTreasure++;
			JsonArray cards = RwGrantRow(player, box, 1, 3);
			return new JsonObject { ["result"] = true, ["treasureIndex"] = player.GiftTreasure, ["detail"] = PlayerJson(player), ["cards"] = cards };
		}

		// The client reports a target it measures itself (PlayerData.CheckPower: Quest.Target.Power, the team's power)
		// as Item1 (the target) and Item2 (the value); the best value is kept.
		[Route("player/update_quest_target")]
		JsonNode RwQuestTarget(JsonObject data, Player player, Session session)
		{
			int target = (int)Long(data, "Item1"), value = (int)Long(data, "Item2");
			int best;
			if (target <= 0)
				return new JsonObject { ["result"] = false, ["msg"] = "no such target" };
			if (!player.ReportedTargets.TryGetValue(target, out best) || value > best)
				player.ReportedTargets[target] = value;
			return Ok();
		}

		// ---- activities (Table/Activity, the rows as ActivityInfo reads them: id, type, start, end, hours, week days,
		// parameters, bonus, ..., the shown text as JSON in a quoted cell) ----

		// All activities of the table; the client tells which are running from their times.
		[Route("activity/get")]
		JsonNode RwActivities(JsonObject data, Player player, Session session)
		{
			JsonArray rows = new JsonArray(), ids = new JsonArray(), times = new JsonArray();
			string file = string.IsNullOrEmpty(m_TablesFolder) ? null : Path.Combine(m_TablesFolder, "Activity.txt");
			if (file != null && File.Exists(file))
			{
				foreach (string line in File.ReadAllLines(file).Concat(PaidOfferRows()))
				{
					List<string> cells = RwCells(line);
					int id;
					if (cells.Count < 2 || !int.TryParse(cells[0], out id))
						continue;
					rows.Add(new JsonArray(cells.Select(c => (JsonNode)c).ToArray()));
					ids.Add(id);
					times.Add(0L);
				}
			}
			return Ok(new JsonObject { ["data"] = rows, ["times"] = times, ["ids"] = ids, ["quests"] = new JsonArray() });
		}

		// A table line's cells: a cell in double quotes may hold commas, "" in it is one quote.
		static List<string> RwCells(string line)
		{
			List<string> cells = new List<string>();
			System.Text.StringBuilder cell = new System.Text.StringBuilder();
			bool quoted = false;
			for (int i = 0; i < line.Length; i++)
			{
				char c = line[i];
				if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"')
				{
					cell.Append('"');
					i++;
				}
				else if (c == '"')
					quoted = !quoted;
				else if (c == ',' && !quoted)
				{
					cells.Add(cell.ToString());
					cell.Clear();
				}
				else
					cell.Append(c);
			}
			cells.Add(cell.ToString());
			return cells;
		}
	}
}
