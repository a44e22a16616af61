// Stands in for the game server's card routes: lock, feed, EXP items, rank up, wake up, skills, fragments, stamina and VIP items, gift bags, sale and teams; the military saint title, masteries, bodyguards and another player's card equipment.
//
// Cards are the compact arrays of Player.Cards (MsgHelper.SerializeCardCompact: 1 id, 2 info id, 3 level, 4 exp,
// 5-8 skill levels, 9 locked, 10 new, 13 got time, 14 surpass times, 15 fragment, 16 amount, 50 wake-ups); replies
// carry a card in the keyed form (MsgHelper.SerializeCard). The rules read the client's tables from the tables folder:
// CardData, CardLevelData, Composite, WakeBase, CardSurpass, Skill and GameSetting.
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
		// soul fragments by fragment id (the client's attr kind 0)
		public Dictionary<int, int> CardFragments = new Dictionary<int, int>();
		public int VipExp;
		public int SaintLevel = 1;
		// mastery levels by ball id (type·10000000 + ball)
		public Dictionary<int, int> Masteries = new Dictionary<int, int>();
	}

	public sealed partial class Server
	{
		const int CardGeneral = 0, CardFragment = 2;
		// the EXP potions of api_version 1 of card/useCard, in the order of used_amount_list
		static readonly int[] s_ExpPotions = { 810113, 810112, 810111, 810110 };
		const int SoulCrystal = 810000;

		Dictionary<int, string[]> m_CardRows, m_CompositeRows, m_WakeRows, m_SurpassRows;
		Dictionary<int, List<string[]>> m_SkillRows;
		List<string[]> m_CardLevelRows;

		// ---- test set-up: what a player owns ----

		// Gives the player (by player id or account id) a card of the CardData row infoId; returns its id.
		public string GiveCard(long playerOrAccountId, int infoId, int amount = 1, int level = 1)
		{
			Player p = m_Players.Find(x => x.Id == playerOrAccountId || x.AccountId == playerOrAccountId);
			// items and equipment stack in one card of their kind, as the client keeps them, but those of usage 9001xx-9005xx
			JsonArray stack = CardCol(CardInfoRow(infoId), 3) == CardGeneral || CardOwnEntry(infoId) ? null : p.Cards.Find(x => CardInt(x, 2) == infoId);
			if (stack != null)
			{
				stack[16] = CardInt(stack, 16) + amount;
				return CardId(stack);
			}
			string id = AddCard(p, infoId);
			JsonArray c = p.Cards[p.Cards.Count - 1];
			if (id.Length != 36)
			{
				// the client keeps only cards whose id has the length of a GUID
				id = Guid.NewGuid().ToString();
				c[1] = id;
			}
			c[3] = level;
			c[16] = amount;
			return id;
		}

		public void GiveFragments(long playerOrAccountId, int fragmentId, int count)
		{
			Player p = m_Players.Find(x => x.Id == playerOrAccountId || x.AccountId == playerOrAccountId);
			p.CardFragments[fragmentId] = CardFragmentCount(p, fragmentId) + count;
		}

		public void GiveSilver(long playerOrAccountId, int silver)
		{
			m_Players.Find(x => x.Id == playerOrAccountId || x.AccountId == playerOrAccountId).Silver += silver;
		}

		public void GiveGold(long playerOrAccountId, int gold)
		{
			m_Players.Find(x => x.Id == playerOrAccountId || x.AccountId == playerOrAccountId).Gold += gold;
		}

		// ---- routes ----

		[Route("card/lockCard")]
		JsonNode LockCard(JsonObject data, Player player, Session session)
		{
			JsonArray ids = data["cardids"] as JsonArray ?? new JsonArray();
			JsonArray values = data["values"] as JsonArray ?? new JsonArray();
			for (int i = 0; i < ids.Count && i < values.Count; i++)
			{
				JsonArray c = FindCard(player, (string)ids[i]);
				if (c != null)
					c[9] = values[i].GetValueKind() == System.Text.Json.JsonValueKind.True;
			}
			return Ok();
		}

		[Route("card/feedCard")]
		JsonNode FeedCard(JsonObject data, Player player, Session session)
		{
			JsonArray target = FindCard(player, Text(data, "cardID"));
			List<JsonArray> mats = CardList(player, data["matIDs"] as JsonArray);
			if (target == null || mats == null || mats.Count == 0 || mats.Contains(target))
				return Error(1, "no such card");
			if (mats.Any(m => CardBool(m, 9)) || mats.Any(m => InGroup(player, CardId(m))) || mats.Any(m => EqWorn((string)m[23])))
				return Error(1, "locked, in a team or worn");
			string[] info = CardInfoRow(CardInt(target, 2));
			// fee: (rank·a + (quality+1)·b)·level·c for each material (GameSetting FeedCostFactor)
			double[] f = SettingNumbers("FeedCostFactor");
			int quality = CardCol(info, 8) < 10 ? CardCol(info, 8) : CardCol(info, 8) / 10;
			int fee = (int)((CardCol(info, 7) * f[0] + (quality + 1) * f[1]) * CardInt(target, 3) * f[2]) * mats.Count;
			bool gold = Text(data, "type") == "GoldCoin";
			if ((gold ? player.Gold : player.Silver) < fee)
				return Error(1, "not enough coins");
			// exp: each material's feed exp times its level, half again for the same camp
			int exp = 0;
			foreach (JsonArray m in mats)
			{
				string[] mi = CardInfoRow(CardInt(m, 2));
				double e = (CardCol(info, 3) == CardGeneral ? CardCol(mi, 39) : CardCol(mi, 40)) * CardInt(m, 3);
				exp += Convert.ToInt32(e * (CardCol(info, 4) == CardCol(mi, 4) ? 1.5 : 1));
				player.Cards.Remove(m);
			}
			if (gold)
				player.Gold -= fee;
			else
				player.Silver -= fee;
			CardGainExp(target, exp);
			return new JsonObject { ["silverFee"] = gold ? 0 : fee, ["goldFee"] = gold ? fee : 0, ["expRatio"] = 1, ["targetCard"] = CardJson(target) };
		}

		[Route("card/useCard")]
		JsonNode UseCard(JsonObject data, Player player, Session session)
		{
			JsonArray target = FindCard(player, Text(data, "card_id"));
			if (target == null)
				return Error(1, "no such card");
			if (Long(data, "api_version") == 0)
			{
				JsonArray used = FindCard(player, Text(data, "use_card_id"));
				int amount = (int)Long(data, "amount");
				if (used == null || amount <= 0 || CardInt(used, 16) < amount)
					return Error(1, "not enough items");
				CardGainExp(target, CardCol(CardInfoRow(CardInt(used, 2)), 39) * amount);
				CardSpend(player, used, amount);
				return new JsonObject { ["result"] = true, ["expRatio"] = 1, ["targetCard"] = CardJson(target) };
			}
			JsonArray list = data["used_amount_list"] as JsonArray ?? new JsonArray();
			int[] amounts = new int[s_ExpPotions.Length];
			for (int i = 0; i < amounts.Length && i < list.Count; i++)
				amounts[i] = (int)list[i].GetValue<double>();
			for (int i = 0; i < amounts.Length; i++)
			{
				JsonArray potion = player.Cards.Find(c => CardInt(c, 2) == s_ExpPotions[i]);
				if (amounts[i] < 0 || (amounts[i] > 0 && (potion == null || CardInt(potion, 16) < amounts[i])))
					return new JsonObject { ["result"] = false, ["msg"] = "not enough items" };
			}
			for (int i = 0; i < amounts.Length; i++)
			{
				if (amounts[i] == 0)
					continue;
				JsonArray potion = player.Cards.Find(c => CardInt(c, 2) == s_ExpPotions[i]);
				CardGainExp(target, CardCol(CardInfoRow(s_ExpPotions[i]), 39) * amounts[i], player.Level);
				CardSpend(player, potion, amounts[i]);
			}
			// version 1 sends the card as JSON text
			return new JsonObject
			{
				["result"] = true, ["targetCard"] = CardJson(target).ToJsonString(),
				["used_amount_list"] = new JsonArray(amounts.Select(a => (JsonNode)a).ToArray()),
			};
		}

		[Route("card/rankupCard")]
		JsonNode RankupCard(JsonObject data, Player player, Session session)
		{
			JsonArray target = FindCard(player, Text(data, "cardID"));
			List<JsonArray> mats = CardList(player, data["matIDs"] as JsonArray);
			string[] row = target == null ? null : CardTable(ref m_CompositeRows, "Composite").GetValueOrDefault(CardInt(target, 2));
			if (row == null || mats == null || CardCol(row, 1) != (int)Long(data, "nextRankInfoID"))
				return new JsonObject { ["result"] = false, ["msg"] = "cannot rank up" };
			int silver = CardCol(row, 2);
			if (player.Silver < silver || !CardHasMaterials(mats, row, 4, 10, 6))
				return new JsonObject { ["result"] = false, ["msg"] = "not enough materials" };
			CardSpendMaterials(player, mats, row, 4, 10, 6);
			player.Silver -= silver;
			target[2] = CardCol(row, 1);
			return new JsonObject
			{
				["result"] = true, ["targetCard"] = CardJson(target), ["silverFee"] = silver, ["goldFee"] = 0, ["extraCards"] = new JsonArray(),
			};
		}

		[Route("card/wakeupCard")]
		JsonNode WakeupCard(JsonObject data, Player player, Session session)
		{
			JsonArray target = FindCard(player, Text(data, "cardID"));
			List<JsonArray> mats = CardList(player, data["matIDs"] as JsonArray);
			string[] row = target == null ? null
				: CardTable(ref m_WakeRows, "WakeBase").GetValueOrDefault(CardInt(target, 2) / 100 * 100 + CardInt(target, 50));
			if (row == null || mats == null)
				return new JsonObject { ["result"] = false, ["msg"] = "cannot wake up" };
			// material 0 is the hero's soul fragment, the others are cards
			int fragmentId = CardCol(row, 4), fragments = CardCol(row, 10), silver = CardCol(row, 3);
			if (player.Silver < silver || CardFragmentCount(player, fragmentId) < fragments || !CardHasMaterials(mats, row, 5, 11, 5))
				return new JsonObject { ["result"] = false, ["msg"] = "not enough materials" };
			CardSpendMaterials(player, mats, row, 5, 11, 5);
			player.CardFragments[fragmentId] -= fragments;
			player.Silver -= silver;
			target[50] = CardInt(target, 50) + 1;
			return new JsonObject
			{
				["result"] = true, ["targetCard"] = CardJson(target), ["silverFee"] = silver, ["goldFee"] = 0, ["hadSurpass"] = false,
				["extraCards"] = new JsonArray(),
			};
		}

		[Route("card/upgrade_skill")]
		JsonNode UpgradeSkill(JsonObject data, Player player, Session session)
		{
			JsonArray target = FindCard(player, Text(data, "cardId"));
			JsonArray up = data["skillUp"] as JsonArray;
			if (target == null || up == null)
				return new JsonObject { ["result"] = false, ["msg"] = "no such card", ["silver"] = player.Silver };
			JsonObject refused = new JsonObject { ["result"] = false, ["card"] = CardJson(target), ["silver"] = player.Silver };
			string[] info = CardInfoRow(CardInt(target, 2));
			int silver = 0;
			List<KeyValuePair<int, int>> mats = new List<KeyValuePair<int, int>>();
			int[] levels = new int[4];
			for (int slot = 0; slot < 4 && slot < up.Count; slot++)
			{
				int add = (int)up[slot].GetValue<double>();
				levels[slot] = CardInt(target, 5 + slot);
				List<string[]> skill;
				if (add <= 0)
					continue;
				if (!CardSkills().TryGetValue(CardCol(info, 25 + slot), out skill))
				{
					refused["msg"] = "no skill";
					return refused;
				}
				// each level costs the silver and the materials of the level it leaves
				for (int i = 0; i < add; i++, levels[slot]++)
				{
					string[] lv = levels[slot] >= 1 && levels[slot] < skill.Count ? skill[levels[slot] - 1] : null;
					if (lv == null)
					{
						refused["msg"] = "max level";
						return refused;
					}
					silver += CardCol(lv, 28);
					mats.Add(new KeyValuePair<int, int>(CardCol(lv, 30), CardCol(lv, 31)));
					mats.Add(new KeyValuePair<int, int>(CardCol(lv, 32), CardCol(lv, 33)));
				}
			}
			Dictionary<int, int> need = mats.Where(m => m.Key != 0 && m.Value > 0).GroupBy(m => m.Key).ToDictionary(g => g.Key, g => g.Sum(m => m.Value));
			if (player.Silver < silver || need.Any(n => player.Cards.Where(c => CardInt(c, 2) == n.Key).Sum(c => CardInt(c, 16)) < n.Value))
			{
				refused["msg"] = "not enough materials";
				return refused;
			}
			foreach (KeyValuePair<int, int> n in need)
				CardSpend(player, player.Cards.Find(c => CardInt(c, 2) == n.Key), n.Value);
			player.Silver -= silver;
			for (int slot = 0; slot < 4; slot++)
				target[5 + slot] = levels[slot];
			return new JsonObject { ["result"] = true, ["msg"] = "", ["card"] = CardJson(target), ["silver"] = player.Silver };
		}

		[Route("card/fragment_summon")]
		JsonNode FragmentSummon(JsonObject data, Player player, Session session)
		{
			int fragmentId = (int)Long(data, "fragment_id");
			string[] surpass = CardTable(ref m_SurpassRows, "CardSurpass").Values.FirstOrDefault(r => CardCol(r, 1) == fragmentId);
			if (surpass == null)
				return new JsonObject { ["result"] = false, ["msg"] = "no such fragment" };
			int infoId = CardCol(surpass, 0);
			int need = SettingList("SummonFragment", CardCol(CardInfoRow(infoId), 7) - 1);
			if (CardFragmentCount(player, fragmentId) < need)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough fragments" };
			// the summon costs CardSurpass's silver (column 3) a star of the hero; the reply's silver is what was paid
			int cost = CardCol(surpass, 3) * CardCol(CardInfoRow(infoId), 7);
			if (player.Silver < cost)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough silver" };
			player.Silver -= cost;
			player.CardFragments[fragmentId] -= need;
			string id = GiveCard(player.Id, infoId);
			return new JsonObject
			{
				["result"] = true, ["msg"] = "", ["silver"] = cost, ["fragment"] = need, ["card"] = CardJson(FindCard(player, id)), ["equipCard"] = new JsonArray(),
			};
		}

		[Route("card/fragment_surpass")]
		JsonNode FragmentSurpass(JsonObject data, Player player, Session session)
		{
			JsonArray target = FindCard(player, Text(data, "cardId"));
			string[] surpass = target == null ? null : CardTable(ref m_SurpassRows, "CardSurpass").GetValueOrDefault(CardInt(target, 2));
			if (surpass == null)
				return new JsonObject { ["result"] = false, ["msg"] = "no surpass data" };
			int times = CardInt(target, 14);
			if (times >= CardCol(surpass, 2))
				return new JsonObject { ["result"] = false, ["msg"] = "max stars" };
			// the star after this surpass: rank + times + 1 (GameSetting SurpassFragment); the silver is CardSurpass's cost a star of it, as the surpass page shows
			int star = CardCol(CardInfoRow(CardInt(target, 2)), 7) + times + 1;
			int need = SettingList("SurpassFragment", star - 2);
			int silver = CardCol(surpass, 3) * star;
			int fragmentId = CardCol(surpass, 1);
			if (CardFragmentCount(player, fragmentId) < need || player.Silver < silver)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough fragments" };
			player.CardFragments[fragmentId] -= need;
			player.Silver -= silver;
			target[14] = times + 1;
			return new JsonObject { ["result"] = true, ["msg"] = "", ["silver"] = silver, ["fragment"] = need, ["card"] = CardJson(target) };
		}

		[Route("card/card_to_fragment")]
		JsonNode CardToFragment(JsonObject data, Player player, Session session)
		{
			JsonArray target = FindCard(player, Text(data, "cardId"));
			int amount = (int)Long(data, "feedAmount");
			JsonArray crystal = player.Cards.Find(c => CardInt(c, 2) == SoulCrystal);
			string[] surpass = target == null ? null : CardTable(ref m_SurpassRows, "CardSurpass").GetValueOrDefault(CardInt(target, 2));
			if (surpass == null || amount <= 0 || crystal == null || CardInt(crystal, 16) < amount)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough soul crystals" };
			// one crystal makes one fragment of the card's soul
			int fragmentId = CardCol(surpass, 1);
			player.CardFragments[fragmentId] = CardFragmentCount(player, fragmentId) + amount;
			CardSpend(player, crystal, amount);
			return new JsonObject { ["result"] = true, ["msg"] = "", ["fragmentId"] = fragmentId, ["fragmentCount"] = player.CardFragments[fragmentId] };
		}

		// a stamina gem (usage 900008): one of the item restores the stamina of its CardData column 50
		[Route("card/get_stamina")]
		JsonNode GetStaminaItem(JsonObject data, Player player, Session session)
		{
			int infoId = (int)Long(data, "id");
			JsonArray item = player.Cards.Find(c => CardInt(c, 2) == infoId);
			int stamina = CardCol(CardInfoRow(infoId), 50);
			if (item == null || stamina <= 0)
				return new JsonObject { ["result"] = false, ["msg"] = "no such item" };
			if (player.Stamina + stamina > short.MaxValue)
				return new JsonObject { ["result"] = false, ["msg"] = "stamina full" };
			CardSpend(player, item, 1);
			player.Stamina += stamina;
			return new JsonObject { ["result"] = true, ["msg"] = "", ["stamina"] = player.Stamina };
		}

		[Route("card/soldCard")]
		JsonNode SoldCard(JsonObject data, Player player, Session session)
		{
			List<JsonArray> cards = CardList(player, data["cardids"] as JsonArray);
			if (cards == null || cards.Any(c => CardBool(c, 9) || InGroup(player, CardId(c))))
				return Error(1, "locked, in a team or not owned");
			int price = 0;
			foreach (JsonArray c in cards)
			{
				// the sale price of the row times the level, for the whole stack
				price += CardCol(CardInfoRow(CardInt(c, 2)), 41) * Math.Max(1, CardInt(c, 3)) * Math.Max(1, CardInt(c, 16));
				player.Cards.Remove(c);
			}
			player.Silver += price;
			return new JsonObject { ["reward_cards"] = new JsonArray(), ["totalPrice"] = price };
		}

		[Route("card/soldCardWithAmount")]
		JsonNode SoldCardWithAmount(JsonObject data, Player player, Session session)
		{
			JsonArray ids = data["cardids"] as JsonArray ?? new JsonArray();
			JsonArray amounts = data["cardamounts"] as JsonArray ?? new JsonArray();
			bool fragments = Text(data, "isFragment") == "true";
			JsonObject refused = new JsonObject { ["result"] = false, ["totalPrice"] = 0, ["reward_cards"] = new JsonArray() };
			if (ids.Count != amounts.Count)
				return refused;
			int price = 0;
			List<Action> sales = new List<Action>();
			for (int i = 0; i < ids.Count; i++)
			{
				int amount = (int)amounts[i].GetValue<double>();
				if (amount <= 0)
					return refused;
				if (fragments)
				{
					int fragmentId = int.Parse((string)ids[i], CultureInfo.InvariantCulture);
					if (CardFragmentCount(player, fragmentId) < amount)
						return refused;
					price += CardCol(CardInfoRow(fragmentId), 41) * amount;
					sales.Add(() => player.CardFragments[fragmentId] -= amount);
					continue;
				}
				JsonArray c = FindCard(player, (string)ids[i]);
				if (c == null || CardBool(c, 9) || InGroup(player, CardId(c)) || CardInt(c, 16) < amount)
					return refused;
				price += CardCol(CardInfoRow(CardInt(c, 2)), 41) * Math.Max(1, CardInt(c, 3)) * amount;
				sales.Add(() => CardSpend(player, c, amount));
			}
			sales.ForEach(s => s());
			player.Silver += price;
			return new JsonObject { ["result"] = true, ["totalPrice"] = price, ["reward_cards"] = new JsonArray() };
		}

		[Route("player/formCardGroup")]
		JsonNode FormCardGroup(JsonObject data, Player player, Session session)
		{
			Dictionary<int, JsonArray> groups = new Dictionary<int, JsonArray>();
			if (data["groupList"] is JsonObject all)
			{
				foreach (KeyValuePair<string, JsonNode> g in all)
					groups[int.Parse(g.Key, CultureInfo.InvariantCulture)] = g.Value as JsonArray ?? new JsonArray();
			}
			else if (data["cardlist"] is JsonArray one)
			{
				groups[(int)Long(data, "groupID")] = one;
			}
			foreach (KeyValuePair<int, JsonArray> g in groups)
			{
				// every member must be the player's own general, each once, at most a team's size
				List<string> ids = g.Value.Select(n => n == null ? "" : (string)n).ToList();
				if (g.Key < 0 || g.Key >= player.Groups.Count || ids.Count > player.Groups[g.Key].Length)
					return new JsonObject { ["result"] = -1 };
				List<string> members = ids.Where(id => !string.IsNullOrEmpty(id) && id != "0").ToList();
				if (members.Distinct().Count() != members.Count
					|| members.Any(id => FindCard(player, id) == null || CardCol(CardInfoRow(CardInt(FindCard(player, id), 2)), 3) != CardGeneral))
					return new JsonObject { ["result"] = -1 };
			}
			foreach (KeyValuePair<int, JsonArray> g in groups)
			{
				string[] slots = Enumerable.Repeat("", player.Groups[g.Key].Length).ToArray();
				for (int i = 0; i < g.Value.Count; i++)
					slots[i] = g.Value[i] == null ? "" : (string)g.Value[i];
				player.Groups[g.Key] = slots;
			}
			// the player's own teams (0-4) are the current one; from PvpCardGroup on they are the modes' (ladder 5, expedition
			// 6, bounty 7, escort 8, legend 9), as the client's CurrentGroupID takes none of those
			if (Long(data, "groupID") < PvpCardGroup)
				player.CardGroupId = (int)Long(data, "groupID");
			return new JsonObject { ["result"] = 0 };
		}

		// the soul fragments as the client reads them from the player's attributes: kind 0 -> fragment id -> [count]
		static void AddCardAttrs(Player p, JsonObject attr)
		{
			JsonObject fragments = new JsonObject();
			foreach (KeyValuePair<int, int> f in p.CardFragments)
				fragments[f.Key.ToString(CultureInfo.InvariantCulture)] = new JsonArray(f.Value);
			attr["0"] = fragments;
		}

		// ---- cards ----

		static JsonArray FindCard(Player p, string id)
		{
			return string.IsNullOrEmpty(id) ? null : p.Cards.Find(c => CardId(c) == id);
		}

		// the cards of the ids, or null when one is not the player's
		static List<JsonArray> CardList(Player p, JsonArray ids)
		{
			List<JsonArray> cards = new List<JsonArray>();
			foreach (JsonNode id in ids ?? new JsonArray())
			{
				JsonArray c = FindCard(p, id == null ? null : (string)id);
				if (c == null)
					return null;
				cards.Add(c);
			}
			return cards;
		}

		static string CardId(JsonArray c)
		{
			return c[1].GetValue<string>();
		}

		static int CardInt(JsonArray c, int i)
		{
			// numbers put in here are ints or longs, those read from a request are JSON elements
			JsonValue v = c[i] as JsonValue;
			double d;
			return v != null && v.GetValueKind() == System.Text.Json.JsonValueKind.Number
				&& double.TryParse(v.ToJsonString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
		}

		static bool CardBool(JsonArray c, int i)
		{
			JsonValue v = c[i] as JsonValue;
			bool b;
			return v != null && v.TryGetValue(out b) && b;
		}

		static int CardFragmentCount(Player p, int fragmentId)
		{
			int n;
			return p.CardFragments.TryGetValue(fragmentId, out n) ? n : 0;
		}

		static bool InGroup(Player p, string id)
		{
			return p.Groups.Any(g => g.Contains(id));
		}

		// takes amount off a stack; an emptied stack leaves the album
		static void CardSpend(Player p, JsonArray c, int amount)
		{
			c[16] = CardInt(c, 16) - amount;
			if (CardInt(c, 16) <= 0)
				p.Cards.Remove(c);
		}

		// a Composite / WakeBase row lists six material info ids and then their six amounts; count of them from column first / amounts
		static bool CardHasMaterials(List<JsonArray> mats, string[] row, int first, int amounts, int count)
		{
			for (int j = 0; j < count; j++)
			{
				int info = CardCol(row, first + j), need = CardCol(row, amounts + j);
				if (info != 0 && need > 0 && mats.Where(m => CardInt(m, 2) == info).Sum(m => CardInt(m, 16)) < need)
					return false;
			}
			return true;
		}

		static void CardSpendMaterials(Player p, List<JsonArray> mats, string[] row, int first, int amounts, int count)
		{
			for (int j = 0; j < count; j++)
			{
				int info = CardCol(row, first + j), need = CardCol(row, amounts + j);
				foreach (JsonArray m in mats.Where(m => CardInt(m, 2) == info).ToList())
				{
					int take = Math.Min(need, CardInt(m, 16));
					if (take > 0)
						CardSpend(p, m, take);
					need -= take;
				}
			}
		}

		// adds exp and levels up along Table/CardLevelData (row = level, column = the card's exp type; 0 ends the list),
		// no higher than levelCap (the potions: the player's level, where the client's UILevelUpPage stops a card)
		void CardGainExp(JsonArray c, int exp, int levelCap = int.MaxValue)
		{
			string[] info = CardInfoRow(CardInt(c, 2));
			int type = CardCol(info, 37), maxLevel = CardCol(info, 10);
			int level = CardInt(c, 3);
			exp += CardInt(c, 4);
			List<string[]> rows = CardLevelRows();
			while (level < maxLevel && level < levelCap && level < rows.Count)
			{
				int need = CardCol(rows[level], type);
				if (need == 0 || exp < need)
					break;
				exp -= need;
				level++;
			}
			if (level >= maxLevel)
				exp = 0;
			c[3] = level;
			c[4] = exp;
		}

		// the keyed form the client reads with MsgHelper.SerializeCard
		static JsonObject CardJson(JsonArray c)
		{
			JsonObject o = new JsonObject
			{
				["id"] = CardId(c), ["infoID"] = CardInt(c, 2), ["level"] = CardInt(c, 3), ["experience"] = CardInt(c, 4),
				["valuable"] = CardBool(c, 9), ["newGot"] = CardBool(c, 10), ["gotTime"] = c[13].DeepClone(),
				["surpassTimes"] = CardInt(c, 14), ["wakeup"] = CardInt(c, 50), ["fragment"] = CardInt(c, 15), ["amount"] = CardInt(c, 16),
				["skillExp1"] = CardInt(c, 11), ["skillExp2"] = CardInt(c, 12), ["ownerId"] = c[23].DeepClone(),
				["totemSkillID"] = CardInt(c, 27), ["totemSkillLv"] = CardInt(c, 28),
				["totemSkillValue"] = new JsonArray(), ["equipEnchantValue"] = c[31].DeepClone(), ["friendSkill"] = c[35].DeepClone(),
			};
			for (int i = 0; i < 4; i++)
				o["skillLevel" + (i + 1)] = CardInt(c, 5 + i);
			for (int i = 4; i < 10; i++)
				o["skillLevel" + (i + 1)] = CardInt(c, 32 + i);
			for (int i = 0; i < 3; i++)
				o["equipment" + (i + 1)] = c[17 + i].DeepClone();
			for (int i = 0; i < 6; i++)
				o["totem" + (i + 1)] = c[i < 3 ? 20 + i : 21 + i].DeepClone();
			for (int i = 0; i < 8; i++)
				o["shield" + (i + 1)] = c[42 + i].DeepClone();
			return o;
		}

		// ---- tables ----

		string[] CardInfoRow(int infoId)
		{
			return CardTable(ref m_CardRows, "CardData").GetValueOrDefault(infoId) ?? new string[0];
		}

		List<string[]> CardLevelRows()
		{
			return m_CardLevelRows ?? (m_CardLevelRows = CardTableRows("CardLevelData").ToList());
		}

		// Table/Skill: rows by skill id, one a level in order
		Dictionary<int, List<string[]>> CardSkills()
		{
			if (m_SkillRows == null)
				m_SkillRows = CardTableRows("Skill").GroupBy(r => CardCol(r, 0)).ToDictionary(g => g.Key, g => g.ToList());
			return m_SkillRows;
		}

		Dictionary<int, string[]> CardTable(ref Dictionary<int, string[]> rows, string name)
		{
			if (rows == null)
			{
				rows = new Dictionary<int, string[]>();
				foreach (string[] row in CardTableRows(name))
					if (!rows.ContainsKey(CardCol(row, 0)))
						rows[CardCol(row, 0)] = row;
			}
			return rows;
		}

		IEnumerable<string[]> CardTableRows(string name)
		{
			string file = string.IsNullOrEmpty(m_TablesFolder) || !Directory.Exists(m_TablesFolder) ? null
				: Directory.GetFiles(m_TablesFolder, name + ".*").FirstOrDefault();
			if (file == null)
				return new string[0][];
			return File.ReadAllLines(file).Where(l => l.Trim().Trim(',').Length > 0).Select(l => l.Split(',').Select(x => x.Trim().Trim('"')).ToArray());
		}

		static int CardCol(string[] row, int column)
		{
			int n;
			return row != null && column < row.Length && int.TryParse(row[column], NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : 0;
		}

		// a GameSetting list of numbers
		double[] SettingNumbers(string key)
		{
			JsonNode n;
			return m_GameSetting.TryGetValue(key, out n) && n is JsonArray a ? a.Select(x => x.GetValue<double>()).ToArray() : new double[3];
		}

		int SettingList(string key, int index)
		{
			double[] list = SettingNumbers(key);
			return index >= 0 && index < list.Length ? (int)list[index] : int.MaxValue;
		}
	}

	// card/get_vipexp, card/getGiftBagList, player/checkSaintLevelUp, player/masteriesLevelUp, player/masteriesReset,
	// contact/getsurpassequipment, card/setGeneralShield, card/unloadGeneralShield, card/upShield, card/upStarShield
	public sealed partial class Server
	{
		const int MasteryPoints = 840230;   // + player type: the point items of the mastery branches

		// a bodyguard ("shield", usage 900500) goes into one of a general's eight shield slots (columns 42-49)
		[Route("card/setGeneralShield")]
		JsonNode SetGeneralShield(JsonObject data, Player player, Session session)
		{
			JsonArray general = FindCard(player, Text(data, "generalid")), shield = FindCard(player, Text(data, "shieldid"));
			int idx = (int)Long(data, "shieldidx");
			if (general == null || shield == null || CardCol(CardInfoRow(CardInt(shield, 2)), 6) != ShieldUsage || idx < 0 || idx > 7
				|| CardCol(CardInfoRow(CardInt(general, 2)), 3) != CardGeneral || ShieldWearer(player, shield) != null || (string)general[42 + idx] != "")
				return new JsonObject { ["result"] = false };
			general[42 + idx] = CardId(shield);
			shield[23] = CardId(general);
			return new JsonObject { ["result"] = true };
		}

		// taking a shield off spends one unload ticket
		[Route("card/unloadGeneralShield")]
		JsonNode UnloadGeneralShield(JsonObject data, Player player, Session session)
		{
			JsonArray general = FindCard(player, Text(data, "generalid")), shield = FindCard(player, Text(data, "shieldid"));
			int idx = (int)Long(data, "shieldidx");
			JsonArray ticket = player.Cards.Find(c => CardInt(c, 2) == UnloadTicket);
			if (general == null || shield == null || idx < 0 || idx > 7 || (string)general[42 + idx] != CardId(shield) || ticket == null)
				return new JsonObject { ["result"] = false };
			CardSpend(player, ticket, 1);
			general[42 + idx] = "";
			shield[23] = "";
			return new JsonObject { ["result"] = true };
		}

		// feeding shields to a shield: each gives the exp of its Table/BGBasicTable row (star, level), the silver is
		// exp · GameSetting BGLVupSilver, and the levels of the shield's star take their exp in turn (0 = the top)
		[Route("card/upShield")]
		JsonNode UpShield(JsonObject data, Player player, Session session)
		{
			JsonArray shield = FindCard(player, Text(data, "shieldid"));
			List<JsonArray> mats = CardList(player, data["_selectidlist"] as JsonArray);
			if (shield == null || mats == null || mats.Count == 0 || mats.Contains(shield)
				|| mats.Any(m => CardCol(CardInfoRow(CardInt(m, 2)), 6) != ShieldUsage || ShieldWearer(player, m) != null))
				return new JsonObject { ["result"] = false };
			List<string[]> rows = CardTableRows("BGBasicTable").ToList();
			int exp = mats.Sum(m => CardCol(rows.FirstOrDefault(r => CardCol(r, 0) == ShieldStar(m) && CardCol(r, 1) == CardInt(m, 3)), 7));
			int silver = exp * (int)SettingNumber("BGLVupSilver");
			if (player.Silver < silver)
				return new JsonObject { ["result"] = false };
			int level = CardInt(shield, 3), total = exp + CardInt(shield, 4);
			foreach (string[] r in rows.Where(r => CardCol(r, 0) == ShieldStar(shield)).OrderBy(r => CardCol(r, 1)))
			{
				if (CardCol(r, 1) != level)
					continue;
				if (CardCol(r, 6) == 0 || CardCol(r, 6) > total)
					break;
				total -= CardCol(r, 6);
				level++;
			}
			foreach (JsonArray m in mats)
				player.Cards.Remove(m);
			player.Silver -= silver;
			shield[3] = level;
			shield[4] = total;
			return new JsonObject { ["result"] = true, ["lv"] = level, ["exp"] = total, ["silver"] = player.Silver };
		}

		// a star for a shield: a free copy of it at the top level and of its star is used up, for GameSetting BGStarSilver[star - 1]
		[Route("card/upStarShield")]
		JsonNode UpStarShield(JsonObject data, Player player, Session session)
		{
			JsonArray shield = FindCard(player, Text(data, "shieldid")), copy = FindCard(player, Text(data, "selectid"));
			int maxLevel = CardTableRows("BGBasicTable").Select(r => CardCol(r, 1)).DefaultIfEmpty(0).Max();
			if (shield == null || copy == null || copy == shield || CardInt(copy, 2) != CardInt(shield, 2) || ShieldWearer(player, copy) != null
				|| CardInt(copy, 3) < maxLevel || ShieldStar(copy) != ShieldStar(shield))
				return new JsonObject { ["result"] = false };
			int silver = SettingList("BGStarSilver", ShieldStar(shield) - 1);
			if (player.Silver < silver)
				return new JsonObject { ["result"] = false };
			player.Cards.Remove(copy);
			player.Silver -= silver;
			shield[3] = 1;
			shield[4] = 0;
			shield[14] = CardInt(shield, 14) + 1;
			return new JsonObject { ["result"] = true, ["silver"] = player.Silver };
		}

		const int ShieldUsage = 900500, UnloadTicket = 889996;

		// the general wearing the shield, if any
		static JsonArray ShieldWearer(Player p, JsonArray shield)
		{
			return p.Cards.Find(c => Enumerable.Range(42, 8).Any(i => (c[i] as JsonValue)?.GetValueKind() == System.Text.Json.JsonValueKind.String && (string)c[i] == CardId(shield)));
		}

		// the client's Card.Star: rank plus surpasses
		int ShieldStar(JsonArray c)
		{
			return CardCol(CardInfoRow(CardInt(c, 2)), 7) + CardInt(c, 14);
		}

		double SettingNumber(string key)
		{
			JsonNode n;
			return m_GameSetting.TryGetValue(key, out n) && n is JsonValue v && v.GetValueKind() == System.Text.Json.JsonValueKind.Number ? v.GetValue<double>() : 0;
		}

		// the client keeps items of usage 9001xx-9005xx one card each (PlayerData.AddCard)
		bool CardOwnEntry(int infoId)
		{
			int usage = CardCol(CardInfoRow(infoId), 6) / 100;
			return usage >= 9001 && usage <= 9005;
		}

		// another player's card: the equipment it wears (columns 17-19), keyed by equipment id
		[Route("contact/getsurpassequipment")]
		JsonNode GetSurpassEquipment(JsonObject data, Player player, Session session)
		{
			// the ranking and records send the account id, the friends' pages the contact id (the player's id)
			long target = Long(data, "targetid");
			Player other = m_Players.Find(p => (p.AccountId == target || p.Id == target) && p.ServerId == player.ServerId);
			JsonArray card = other == null ? null : FindCard(other, Text(data, "surpassid"));
			// a contact's card goes by the id contact/getInfo gives the player's first card
			if (card == null && other != null && other.Cards.Count > 0 && Text(data, "surpassid") == new Guid((int)other.Id, 0, 0, new byte[8]).ToString())
				card = other.Cards[0];
			JsonObject equipment = new JsonObject();
			if (card == null)
				return new JsonObject { ["result"] = false, ["equipment"] = equipment };
			for (int i = 17; i <= 19; i++)
			{
				JsonArray e = FindCard(other, (card[i] as JsonValue)?.GetValueKind() == System.Text.Json.JsonValueKind.String ? (string)card[i] : null);
				if (e != null)
					equipment[CardId(e)] = CardJson(e);
			}
			return new JsonObject { ["result"] = true, ["equipment"] = equipment };
		}

		// a VIP gem (usage 900017): one of the item adds the VIP exp of its CardData column 50
		[Route("card/get_vipexp")]
		JsonNode GetVipExpItem(JsonObject data, Player player, Session session)
		{
			int infoId = (int)Long(data, "id");
			JsonArray item = player.Cards.Find(c => CardInt(c, 2) == infoId);
			int exp = CardCol(CardInfoRow(infoId), 50);
			if (item == null || exp <= 0 || CardCol(CardInfoRow(infoId), 6) != 900017)
				return new JsonObject { ["result"] = false, ["msg"] = "no such item" };
			CardSpend(player, item, 1);
			player.VipExp += exp;
			return new JsonObject { ["result"] = true, ["msg"] = "", ["exp"] = player.VipExp };
		}

		// a gift bag (Table/Present: type 1 gives the rows of reward 1, type 2 those of rewards 1-3, type 3 the chosen
		// hero of reward 1); Table/Reward rows: id, kind (1 silver, 2 gold, 3 exp, 5 card of column 2), -, amount
		[Route("card/getGiftBagList")]
		JsonNode GetGiftBagList(JsonObject data, Player player, Session session)
		{
			int bagId = (int)Long(data, "giftBagID"), amount = (int)Long(data, "amount"), hero = (int)Long(data, "heroCardID");
			JsonArray bag = FindCard(player, Text(data, "giftBagCardID"));
			string[] present = CardTableRows("Present").FirstOrDefault(r => CardCol(r, 0) == bagId);
			if (bag == null || CardInt(bag, 2) != bagId || present == null || amount <= 0 || CardInt(bag, 16) < amount)
				return GiftBagRefusal("not enough gift bags");
			int type = CardCol(present, 1);
			List<int> rewardIds = type == 2 ? new List<int> { CardCol(present, 2), CardCol(present, 3), CardCol(present, 4) } : new List<int> { CardCol(present, 2) };
			List<string[]> rows = CardTableRows("Reward").Where(r => CardCol(r, 0) != 0 && rewardIds.Contains(CardCol(r, 0))).ToList();
			if (type == 3)
			{
				rows = rows.Where(r => CardCol(r, 1) == 5 && CardCol(r, 2) == hero).ToList();
				if (rows.Count == 0)
					return GiftBagRefusal("no such hero in the bag");
			}
			CardSpend(player, bag, amount);
			int silver = 0, gold = 0, exp = 0;
			Dictionary<int, int> cards = new Dictionary<int, int>();
			foreach (string[] r in rows)
			{
				int n = CardCol(r, 3) * amount;
				switch (CardCol(r, 1))
				{
					case 1: silver += n; break;
					case 2: gold += n; break;
					case 3: exp += n; break;
					case 5: cards[CardCol(r, 2)] = cards.GetValueOrDefault(CardCol(r, 2)) + n; break;
				}
			}
			player.Silver += silver;
			player.Gold += gold;
			player.Exp += exp;
			JsonArray got = new JsonArray();
			foreach (KeyValuePair<int, int> kv in cards)
				CardGrant(player, kv.Key, kv.Value, got);
			return new JsonObject { ["result"] = true, ["cards"] = got, ["nonCards"] = GiftBagNonCards(silver, gold, exp) };
		}

		// the client reads every plain field of nonCards, also when it was refused
		static JsonObject GiftBagRefusal(string msg)
		{
			return new JsonObject { ["result"] = false, ["msg"] = msg, ["cards"] = new JsonArray(), ["nonCards"] = GiftBagNonCards(0, 0, 0) };
		}

		static JsonObject GiftBagNonCards(int silver, int gold, int exp)
		{
			return new JsonObject { ["addSilver"] = silver, ["addGold"] = gold, ["addExp"] = exp, ["addTicket"] = 0, ["addGuildPoint"] = 0 };
		}

		// cards given to the player in the keyed form: a general each, an item stack with amount = what was added (the client
		// adds an item's amount to its stack)
		void CardGrant(Player player, int infoId, int amount, JsonArray into)
		{
			bool general = CardCol(CardInfoRow(infoId), 3) == CardGeneral;
			for (int i = 0; i < (general ? amount : 1); i++)
			{
				JsonObject o = CardJson(FindCard(player, GiveCard(player.Id, infoId, general ? 1 : amount)));
				o["amount"] = general ? 1 : amount;
				into.Add(o);
			}
		}

		// the client sends the title exp of its team; Table/MilitarySaintLevel row L holds the exp that lifts level L to L + 1,
		// the last row's level is the highest
		[Route("player/checkSaintLevelUp")]
		JsonNode CheckSaintLevelUp(JsonObject data, Player player, Session session)
		{
			Dictionary<int, int> need = CardTableRows("MilitarySaintLevel").GroupBy(r => CardCol(r, 0)).ToDictionary(g => g.Key, g => CardCol(g.First(), 1));
			int exp = (int)Long(data, "saint_exp"), max = need.Count - 1, level = player.SaintLevel;
			if ((int)Long(data, "saint_level") != level || level >= max)
				return new JsonObject { ["result"] = false, ["afterLevel"] = level, ["maxLevel"] = level >= max };
			bool oneKey = data["one_key"] != null && data["one_key"].GetValueKind() == System.Text.Json.JsonValueKind.True;
			while (level < max && need.ContainsKey(level) && exp >= need[level])
			{
				level++;
				if (!oneKey)
					break;
			}
			bool up = level > player.SaintLevel;
			player.SaintLevel = level;
			return new JsonObject { ["result"] = up, ["afterLevel"] = level, ["maxLevel"] = level >= max };
		}

		// Table/Masteries row ball + level: cost in points (column 11, the item MasteryPoints + type) and silver (column 12)
		[Route("player/masteriesLevelUp")]
		JsonNode MasteriesLevelUp(JsonObject data, Player player, Session session)
		{
			int type = (int)Long(data, "playerType"), ball = (int)Long(data, "masteriesBall");
			int level = player.Masteries.GetValueOrDefault(ball) + 1;
			string[] row = CardTableRows("Masteries").FirstOrDefault(r => CardCol(r, 0) == ball + level);
			JsonArray points = player.Cards.Find(c => CardInt(c, 2) == MasteryPoints + type);
			if (row == null || ball / 10000000 != type)
				return new JsonObject { ["result"] = false, ["msg"] = "highest level" };
			int pointCost = CardCol(row, 11), silver = CardCol(row, 12);
			if (points == null || CardInt(points, 16) < pointCost || player.Silver < silver)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough points or silver" };
			string cardId = CardId(points);
			CardSpend(player, points, pointCost);
			player.Silver -= silver;
			player.Masteries[ball] = level;
			return new JsonObject
			{
				["result"] = true, ["msg"] = "", ["masteriesBall"] = ball, ["level"] = level, ["silvercoin"] = player.Silver,
				["pointCost"] = pointCost, ["cardID"] = cardId,
			};
		}

		// gives back the points spent on the balls of the type for the gold of GameSetting MasteriesReset
		[Route("player/masteriesReset")]
		JsonNode MasteriesReset(JsonObject data, Player player, Session session)
		{
			int type = (int)Long(data, "playerType");
			int price = (int)SettingNumber("MasteriesReset");
			if (player.Gold < price)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough gold" };
			List<string[]> rows = CardTableRows("Masteries").ToList();
			int refund = 0;
			foreach (KeyValuePair<int, int> kv in player.Masteries.Where(m => m.Key / 10000000 == type).ToList())
			{
				for (int lv = 1; lv <= kv.Value; lv++)
					refund += CardCol(rows.FirstOrDefault(r => CardCol(r, 0) == kv.Key + lv), 11);
				player.Masteries.Remove(kv.Key);
			}
			player.Gold -= price;
			JsonArray cards = new JsonArray();
			if (refund > 0)
				CardGrant(player, MasteryPoints + type, refund, cards);
			return new JsonObject { ["result"] = true, ["msg"] = "", ["playerType"] = type, ["goldcoin"] = player.Gold, ["cards"] = cards };
		}
	}
}
