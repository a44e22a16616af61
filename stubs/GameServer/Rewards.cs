// Stands in for the game server's further reward routes: the sign-in treasure chests (player/get_OnlineGiftTreasure),
// and the quest state the client reads from the player's attributes, with the rules read from the client's tables.
using System;
using System.Collections.Generic;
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
	}

	public sealed partial class Server
	{
		// PlayerData.PlayerAttr.Kind numbers: quests rewarded by Quest.Type (1 daily, 2 achievement, 3 activity daily,
		// 4-6 activity achievement, growth fund, gift bag), the quest targets' progress, and the system-unlock rewards
		// taken and items bought (id * 100 + 1, id * 100 + 2 + item)
		const int AttrSystemUnlock = 34;
		const int AttrDailyQuest = 13, AttrAchievement = 14, AttrDailyQuestTarget = 15, AttrQuestTarget = 16, AttrActivityDailyQuest = 25, AttrActivityAchievement = 26;

		// The player attributes this file keeps, in the client's form: kind -> type -> [value]. The player's data is
		// loaded at sign-in, so the day counts as signed in. Targets (Quest.TargetId = target * 1000000): 3 player level,
		// 29 days signed in (today: 1), 31 seconds online in past sessions.
		static void AddRewardAttrs(Player p, JsonObject attr)
		{
			p.SeenDays.Add(DateTime.Now.Date);
			attr[AttrQuestTarget.ToString()] = new JsonObject
			{
				["3000000"] = new JsonArray(p.Level), ["29000000"] = new JsonArray(p.SeenDays.Count), ["31000000"] = new JsonArray(p.OnlineTotal),
			};
			attr[AttrDailyQuestTarget.ToString()] = new JsonObject { ["3000000"] = new JsonArray(p.Level), ["29000000"] = new JsonArray(1) };
			JsonObject unlocks = new JsonObject();
			foreach (int id in p.UnlockRewards)
				unlocks[(id * 100 + 1).ToString()] = new JsonArray(1);
			foreach (int key in p.UnlockItems)
				unlocks[key.ToString()] = new JsonArray(1);
			attr[AttrSystemUnlock.ToString()] = unlocks;
			foreach (KeyValuePair<int, int> q in p.QuestKinds)
			{
				int kind = q.Value == 1 ? AttrDailyQuest : q.Value == 2 ? AttrAchievement : q.Value == 3 ? AttrActivityDailyQuest : AttrActivityAchievement;
				JsonObject rewarded = attr[kind.ToString()] as JsonObject;
				if (rewarded == null)
					attr[kind.ToString()] = rewarded = new JsonObject();
				rewarded[q.Key.ToString()] = new JsonArray(2);
			}
		}

		// ---- sign-in treasure chests (Table/OnlineGift_BOX: id, three times type/id/amount, day) ----

		// id: 100000 + cycle * 100 + slot; a chest is taken in slot order once the sign-in days reach its day.
		// Reward types: 1 silver, 2 gold, 3 exp, 5 card.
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
			JsonArray cards = new JsonArray();
			for (int i = 0; i < 3; i++)
			{
				int kind = EqInt(box, 1 + 3 * i), card = EqInt(box, 2 + 3 * i), amount = EqInt(box, 3 + 3 * i);
				if (kind == 1)
					player.Silver += amount;
				else if (kind == 2)
					player.Gold += amount;
				else if (kind == 3)
					player.Exp += amount;
				else if (kind == 5)
					cards.Add(EqNamedCard(EqCardById(player, GrantCard(player, card, amount))));
			}
			return new JsonObject { ["result"] = true, ["treasureIndex"] = player.GiftTreasure, ["detail"] = PlayerJson(player), ["cards"] = cards };
		}
	}
}
