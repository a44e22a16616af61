// Stands in for the game server's legend PvE (the LegendPVE activity's six level groups): the group chosen for the day,
// the heroes already sent into a legend level today, and the reward chests of cleared legend levels.
//
// Legend levels are those of groups 3000-3999 (the client's LegendPVEManager.isLegendGroup). The day's state goes to the
// client as the player attr dailyMiscCount (PlayerAttr.Kind 47): type 0 the chosen group (1-6), a level id the chests
// bought on it. A level's first chest is free once it is cleared, a later one costs Table/MoreNum row 100015 at the chests
// bought before (as the client reads the row: its cell 0 is the row's id); its cards are Table/LegendDrop's rows of the
// level (id, level, guard, card, count, chance of 1000, ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Player
	{
		// the day the legend state below counts for
		public DateTime LegendDay;
		// the group chosen (1-6; 0 none), the heroes sent into legend levels, level id -> chests bought
		public int LegendGroupIndex;
		public List<string> LegendUsedCards = new List<string>();
		public Dictionary<int, int> LegendChests = new Dictionary<int, int>();
	}

	public sealed partial class Server
	{
		const int AttrDailyMisc = 47, LegendGroups = 6, LegendChestPrice = 100015, LegendTeam = 9, LegendHeroes = 3;
		const int LegendDropLevel = 1, LegendDropCard = 3, LegendDropCount = 4, LegendDropRate = 5;

		static bool IsLegendLevel(int levelId)
		{
			return levelId / 100 >= 3000 && levelId / 100 < 4000;
		}

		// The legend state of today (yesterday's is dropped).
		static Player LegendToday(Player p)
		{
			if (p.LegendDay != DateTime.Now.Date)
			{
				p.LegendDay = DateTime.Now.Date;
				p.LegendGroupIndex = 0;
				p.LegendUsedCards.Clear();
				p.LegendChests.Clear();
			}
			return p;
		}

		static void AddLegendAttrs(Player p, JsonObject attr)
		{
			LegendToday(p);
			string kind = AttrDailyMisc.ToString(CultureInfo.InvariantCulture);
			JsonObject misc = attr[kind] as JsonObject ?? new JsonObject();
			misc["0"] = new JsonArray(p.LegendGroupIndex);
			foreach (KeyValuePair<int, int> c in p.LegendChests)
				misc[c.Key.ToString(CultureInfo.InvariantCulture)] = new JsonArray(c.Value);
			// the cross-server fights of the day and those bought (CrossPvpPage reads them at its start)
			misc["11"] = new JsonArray(p.CrossDaily);
			misc["12"] = new JsonArray(p.CrossBought);
			attr[kind] = misc;
		}

		// The heroes of the legend team go into a legend level: they are used for the day.
		static void LegendEntered(Player p, int levelId)
		{
			if (!IsLegendLevel(levelId) || p.Groups.Count <= LegendTeam)
				return;
			LegendToday(p);
			foreach (string id in p.Groups[LegendTeam].Take(LegendHeroes))
				if (id != "" && !p.LegendUsedCards.Contains(id))
					p.LegendUsedCards.Add(id);
		}

		// The heroes used today; the client skips the list's first entry (here their count) and reads each other
		// entry's second item.
		[Route("activity/get_legendpve_used_card")]
		JsonNode LegendUsedCards(JsonObject data, Player player, Session session)
		{
			LegendToday(player);
			JsonArray cards = new JsonArray(player.LegendUsedCards.Count);
			foreach (string id in player.LegendUsedCards)
				cards.Add(new JsonArray(LegendTeam, id));
			return Ok(new JsonObject { ["cardjs"] = cards });
		}

		[Route("activity/set_legendpve_select_group_index")]
		JsonNode LegendSelectGroup(JsonObject data, Player player, Session session)
		{
			int index = (int)Long(data, "selectindex");
			if (index < 1 || index > LegendGroups)
				return Error(LevelRefused, "no such group");
			LegendToday(player).LegendGroupIndex = index;
			return Ok();
		}

		// A cleared legend level's chest, bought with gold: its cards (Table/LegendDrop).
		[Route("activity/buy_LegendReward")]
		JsonNode LegendBuyChest(JsonObject data, Player player, Session session)
		{
			int levelId = (int)Long(data, "levelid");
			if (!IsLegendLevel(levelId) || !LevelCleared(player, levelId))
				return Error(LevelRefused, "level not cleared");
			LoadLevelTables();
			int bought;
			LegendToday(player).LegendChests.TryGetValue(levelId, out bought);
			string[] prices;
			int price = bought > 0 && m_MoreNumRows.TryGetValue(LegendChestPrice, out prices) ? LevelInt(prices, Math.Min(bought, prices.Length - 1)) : 0;
			if (player.Gold < price)
				return Error(LevelRefused, "not enough gold");
			player.Gold -= price;
			player.LegendChests[levelId] = bought + 1;
			JsonArray cards = new JsonArray();
			foreach (string[] drop in ReadLevelRows("LegendDrop").Where(r => LevelInt(r, LegendDropLevel) == levelId))
			{
				if (LevelInt(drop, LegendDropCard) == 0 || m_LevelRandom.Next(DropColChances) >= LevelInt(drop, LegendDropRate))
					continue;
				for (int n = 0; n < Math.Max(1, LevelInt(drop, LegendDropCount)); n++)
				{
					string id = AddDropCard(player, LevelInt(drop, LegendDropCard), 1);
					JsonArray c = player.Cards.First(card => card[1].GetValue<string>() == id);
					JsonObject o = LevelCardJson(player, id);
					o["totemSkillValue"] = c[33].DeepClone();
					o["equipEnchantValue"] = c[31].DeepClone();
					o["friendSkill"] = c[35].DeepClone();
					cards.Add(o);
				}
			}
			return Ok(new JsonObject { ["error"] = 0, ["cards"] = cards, ["price"] = price });
		}
	}
}
