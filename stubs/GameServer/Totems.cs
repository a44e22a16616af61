// Stands in for the game server's gem (totem) routes: enhance a gem with materials, resonate a hero's gems and keep or
// drop the roll, rank a gem up with a copy at its top level; the rules read from the client's tables (CardData,
// CardLevelData, Composite, Gem) and GameSetting (GemUpMoney, GemScore, ResonanceScore, GemResonanceMoney).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Player
	{
		// card/totem_resonate rolls waiting for card/totem_resonate_reply: hero card id -> skill id, skill level
		public Dictionary<string, int[]> PendingResonances = new Dictionary<string, int[]>();
	}

	public sealed partial class Server
	{
		// CardData columns: quality, top level, exp fed to equipment; a hero's gems at these places of its card
		const int TmDQuality = 8, TmDMaxLevel = 10, TmDFedExp = 40;
		static readonly int[] s_TotemAt = { 20, 21, 22, 24, 25, 26 };
		readonly Random m_ResonanceDice = new Random();

		// the gem's experience from the materials (or, for gold, to its next level) at GemUpMoney's price per point
		[Route("card/totem_enhance")]
		JsonNode TmEnhance(JsonObject data, Player player, Session session)
		{
			JsonArray gem = EqCardById(player, Text(data, "targetCardId"));
			if (gem == null)
				return new JsonObject { ["result"] = false, ["msg"] = "no such gem" };
			bool gold = Text(data, "isGold") == "true";
			double[] price = SettingNumbers("GemUpMoney");
			int exp, cost;
			List<KeyValuePair<JsonArray, int>> items = new List<KeyValuePair<JsonArray, int>>();
			List<KeyValuePair<int, int>> fragments = new List<KeyValuePair<int, int>>();
			if (gold)
			{
				exp = Math.Max(0, TmRequiredExp(gem, CardInt(gem, 3)) - CardInt(gem, 4));
				cost = exp * (int)price[1];
				if (player.Gold < cost)
					return new JsonObject { ["result"] = false, ["msg"] = "not enough gold" };
			}
			else
			{
				string[] ids = TmList(data, "cardIds"), amounts = TmList(data, "cardAmounts");
				string[] fragmentIds = TmList(data, "fragmentIds"), fragmentAmounts = TmList(data, "fragmentAmounts");
				exp = 0;
				for (int i = 0; i < ids.Length; i++)
				{
					JsonArray m = EqCardById(player, ids[i]);
					int n = i < amounts.Length ? int.Parse(amounts[i]) : 0;
					if (m == null || m == gem || n <= 0 || CardInt(m, 16) < n)
						return new JsonObject { ["result"] = false, ["msg"] = "not enough materials" };
					items.Add(new KeyValuePair<JsonArray, int>(m, n));
					exp += n * EqInt(EqRow("CardData", CardInt(m, 2)), TmDFedExp);
				}
				for (int i = 0; i < fragmentIds.Length; i++)
				{
					int id = int.Parse(fragmentIds[i]), n = i < fragmentAmounts.Length ? int.Parse(fragmentAmounts[i]) : 0;
					if (n <= 0 || CardFragmentCount(player, id) < n)
						return new JsonObject { ["result"] = false, ["msg"] = "not enough fragments" };
					fragments.Add(new KeyValuePair<int, int>(id, n));
					exp += n * EqInt(EqRow("CardData", id), TmDFedExp);
				}
				if (exp <= 0)
					return new JsonObject { ["result"] = false, ["msg"] = "nothing to feed" };
				cost = Math.Min(exp, TmExpToMax(gem)) * (int)price[0];
				if (player.Silver < cost)
					return new JsonObject { ["result"] = false, ["msg"] = "not enough silver" };
			}
			if (gold)
				player.Gold -= cost;
			else
				player.Silver -= cost;
			foreach (KeyValuePair<JsonArray, int> m in items)
				EqTakeItems(player, m.Key, m.Value);
			foreach (KeyValuePair<int, int> f in fragments)
				player.CardFragments[f.Key] -= f.Value;
			CardGainExp(gem, exp);
			return Ok(new JsonObject { ["card"] = CardJson(gem), ["cost"] = cost });
		}

		// a roll of one of the six skills of the hero's Gem row, its level up to the resonance level of the hero's gems
		// (GemScore by quality and level against ResonanceScore); the hero's first skill is kept at once
		[Route("card/totem_resonate")]
		JsonNode TmResonate(JsonObject data, Player player, Session session)
		{
			JsonArray hero = TmHero(player, Text(data, "cardId"));
			string[] row = hero != null ? EqRow("Gem", CardInt(hero, 2) / 100) : null;
			if (row == null)
				return new JsonObject { ["result"] = false, ["msg"] = "no gems for this card" };
			int level = TmResonanceLevel(player, hero);
			if (level == 0)
				return new JsonObject { ["result"] = false, ["msg"] = "the gems are too weak to resonate" };
			double[] money = SettingNumbers("GemResonanceMoney");
			int cost = (int)money[0] * level + (int)money[1];
			if (player.Silver < cost)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough silver" };
			int[] skills = Enumerable.Range(7, 6).Select(i => EqInt(row, i)).Where(s => s != 0).ToArray();
			if (skills.Length == 0)
				return new JsonObject { ["result"] = false, ["msg"] = "no resonance skills" };
			player.Silver -= cost;
			int skill = skills[m_ResonanceDice.Next(skills.Length)], skillLv = m_ResonanceDice.Next(1, level + 1);
			bool saved = CardInt(hero, 27) == 0;
			if (saved)
			{
				hero[27] = skill;
				hero[28] = skillLv;
			}
			else
				player.PendingResonances[CardId(hero)] = new[] { skill, skillLv };
			return Ok(new JsonObject { ["card"] = CardJson(hero), ["silverCost"] = cost, ["saved"] = saved, ["skillID"] = skill, ["skillLv"] = skillLv });
		}

		[Route("card/totem_resonate_reply")]
		JsonNode TmResonateReply(JsonObject data, Player player, Session session)
		{
			JsonArray hero = TmHero(player, Text(data, "cardId"));
			int[] roll;
			if (hero == null || !player.PendingResonances.TryGetValue(CardId(hero), out roll))
				return new JsonObject { ["result"] = false, ["msg"] = "no resonance to keep" };
			player.PendingResonances.Remove(CardId(hero));
			if (Text(data, "IsAcceptable") == "true")
			{
				hero[27] = roll[0];
				hero[28] = roll[1];
			}
			return Ok(new JsonObject { ["card"] = CardJson(hero) });
		}

		// two gems of one kind at their top level, the second unworn, become the next rank (Table/Composite) for its charge;
		// the new gem takes the first one's place on its wearer
		[Route("card/totem_upgrade")]
		JsonNode TmUpgrade(JsonObject data, Player player, Session session)
		{
			JsonArray gem = EqCardById(player, Text(data, "cardId1")), copy = EqCardById(player, Text(data, "cardId2"));
			string[] rank = gem != null ? EqRow("Composite", CardInt(gem, 2)) : null;
			if (rank == null || copy == null || copy == gem || CardInt(copy, 2) != CardInt(gem, 2) || EqWorn((string)copy[23]))
				return new JsonObject { ["result"] = false, ["msg"] = "no such gems" };
			int top = EqInt(EqRow("CardData", CardInt(gem, 2)), TmDMaxLevel);
			if (CardInt(gem, 3) < top || CardInt(copy, 3) < top)
				return new JsonObject { ["result"] = false, ["msg"] = "the gems are not at their top level" };
			int next = EqInt(rank, 1), charge = EqInt(rank, 2);
			if (next != (int)Long(data, "nextRankInfoID"))
				return new JsonObject { ["result"] = false, ["msg"] = "no such rank" };
			if (player.Silver < charge)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough silver" };
			player.Silver -= charge;
			string id = AddCard(player, next);
			JsonArray made = EqCardById(player, id);
			string wearer = (string)gem[23];
			made[23] = wearer;
			JsonArray owner = EqWorn(wearer) ? EqCardById(player, wearer) : null;
			foreach (int at in s_TotemAt)
			{
				if (owner != null && (string)owner[at] == CardId(gem))
					owner[at] = id;
			}
			player.Cards.Remove(gem);
			player.Cards.Remove(copy);
			return Ok(new JsonObject { ["card"] = CardJson(made), ["cost"] = charge });
		}

		// the hero of a card id, or (as the gem page sends it) of an info id
		static JsonArray TmHero(Player p, string id)
		{
			return EqCardById(p, id) ?? p.Cards.Find(c => CardInt(c, 2).ToString() == id);
		}

		int TmResonanceLevel(Player p, JsonArray hero)
		{
			JsonArray quality = m_GameSetting.TryGetValue("GemScore", out JsonNode q) ? q as JsonArray : null;
			double[] steps = SettingNumbers("ResonanceScore");
			int score = 0;
			foreach (int at in s_TotemAt)
			{
				JsonArray gem = EqWorn((string)hero[at]) ? EqCardById(p, (string)hero[at]) : null;
				if (gem == null || quality == null)
					continue;
				int value = EqInt(EqRow("CardData", CardInt(gem, 2)), TmDQuality);
				JsonArray row = quality[value < 10 ? value : value / 10] as JsonArray;
				score += (int)row[0].GetValue<double>() + CardInt(gem, 3) * (int)row[1].GetValue<double>();
			}
			int level = 0;
			while (level < 9 && level < steps.Length && score >= steps[level])
				level++;
			return level;
		}

		// Table/CardLevelData: the experience of a level, for the card's exp type
		int TmRequiredExp(JsonArray c, int level)
		{
			List<string[]> rows = CardLevelRows();
			int type = EqInt(EqRow("CardData", CardInt(c, 2)), 37);
			return level < rows.Count ? EqInt(rows[level], type) : 0;
		}

		int TmExpToMax(JsonArray c)
		{
			int top = EqInt(EqRow("CardData", CardInt(c, 2)), TmDMaxLevel), left = -CardInt(c, 4);
			for (int level = CardInt(c, 3); level < top && TmRequiredExp(c, level) != 0; level++)
				left += TmRequiredExp(c, level);
			return Math.Max(0, left);
		}

		// a list the client sends as JSON text ("[\"a\",\"b\"]", "[1,2]")
		static string[] TmList(JsonObject data, string key)
		{
			string text = Text(data, key);
			JsonArray list = string.IsNullOrEmpty(text) ? null : JsonNode.Parse(text) as JsonArray;
			return list == null ? new string[0] : list.Select(n => n.ToString()).ToArray();
		}
	}
}
