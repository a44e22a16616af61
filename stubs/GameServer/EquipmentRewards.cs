// Stands in for the game server's equipment routes (equip, lock, enhance, enchant, surpass) and its reward routes
// (daily sign-in gift, quest rewards, system-unlock rewards), with the rules read from the client's tables.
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
		// card/equip_enchant rolls waiting for card/equip_enchant_reply: card id -> the four values
		public Dictionary<string, int[]> PendingEnchants = new Dictionary<string, int[]>();
		// daily sign-in gift: 0-based index of the last gift taken (-1 none), and when
		public int GiftIndex = -1;
		public long GiftTime;
		// the last day whose VIP double part is settled
		public int GiftVipIndex = -1;
		// quests whose reward was taken; system unlocks whose free reward was taken
		public HashSet<int> RewardedQuests = new HashSet<int>();
		public HashSet<int> UnlockRewards = new HashSet<int>();
		// system-unlock items bought (id * 100 + 2 + idx, as the client keys them); gleg give-aways taken: id -> when
		public HashSet<int> UnlockItems = new HashSet<int>();
		public Dictionary<int, long> GlegTaken = new Dictionary<int, long>();
		// rewarded ads watched, and when the last one was
		public int AdsWatched;
		public long AdsTime;
	}

	public sealed partial class Server
	{
		// the compact card array (MsgHelper.SerializeCardCompact): positions used here
		const int EqId = 1, EqInfo = 2, EqLevel = 3, EqValuable = 9, EqSurpass = 14, EqAmount = 16, EqSlot = 17, EqOwner = 23, EqEnchantAt = 31;
		// Table/CardData columns
		const int EqDType = 3, EqDUsage = 6, EqDRank = 7, EqDMaxLevel = 10, EqDEnchanting = 15;
		const int EqGeneral = 0, EqEquipment = 1;
		const int EqLogical = 4;

		readonly Dictionary<string, Dictionary<string, string[]>> m_EqTables = new Dictionary<string, Dictionary<string, string[]>>();
		readonly Random m_EnchantDice = new Random();

		// ---- for tests ----

		// Gives a card and returns its id: items stack into one card of their kind, each piece of equipment is a card of
		// its own (the client keeps equipment, usage 9001xx-9005xx, apart), not worn; generals through Cards.cs GiveCard.
		public string GrantCard(Player p, int infoId, int amount = 1)
		{
			string[] info = EqRow("CardData", infoId);
			int type = info != null ? EqInt(info, EqDType) : -1;
			JsonArray stack = type != EqGeneral && !CardOwnEntry(infoId) ? EqCardOfInfo(p, infoId) : null;
			if (stack != null)
			{
				stack[EqAmount] = (int)stack[EqAmount] + amount;
				return (string)stack[EqId];
			}
			if (!CardOwnEntry(infoId))
				return GiveCard(p.Id, infoId, amount);
			string id = null;
			for (int i = 0; i < amount; i++)
			{
				id = AddCard(p, infoId);
				if (type == EqEquipment)
					EqCardById(p, id)[EqOwner] = "0";
			}
			return id;
		}

		// ---- equipment ----

		[Route("card/equipCard")]
		JsonNode EqWear(JsonObject data, Player player, Session session)
		{
			JsonArray target = EqCardById(player, Text(data, "targetCardId"));
			int slot = (int)Long(data, "equipSlot");
			string equipId = Text(data, "equipCardId");
			if (target == null || EqInfoType(target) != EqGeneral || slot < 1 || slot > 9)
				return Error(EqLogical, "no such card or slot");
			// slots 4-9 are the six gem sockets (Card.SetWeapon), at their places of the card
			int at = slot <= 3 ? EqSlot + slot - 1 : new[] { 20, 21, 22, 24, 25, 26 }[slot - 4];
			JsonArray equip = null;
			if (equipId != "" && equipId != "0")
			{
				equip = EqCardById(player, equipId);
				// the slot takes its own kind: 1 weapon (usage 9001xx), 2 armour (9002xx), 3 accessory (9003xx), 4-9 gem (9004xx)
				if (equip == null || EqInfoType(equip) != EqEquipment || EqInt(EqRow("CardData", (int)equip[EqInfo]), EqDUsage) / 100 != 9000 + Math.Min(slot, 4))
					return Error(EqLogical, "not equipment for this slot");
			}
			string removed = (string)target[at];
			JsonArray previous = EqWorn(removed) ? EqCardById(player, removed) : null;
			if (previous != null)
				previous[EqOwner] = "0";
			if (equip != null)
			{
				string owner = (string)equip[EqOwner];
				JsonArray holder = EqWorn(owner) ? EqCardById(player, owner) : null;
				if (holder != null)
					holder[at] = "0";
				equip[EqOwner] = target[EqId].DeepClone();
			}
			target[at] = equip != null ? (string)equip[EqId] : "";
			// no "card": the client moves the equipment itself from the request (MessageHandler._OnEquipCard reads the
			// slot's old equipment and the equipment's old owner after adding the reply's card)
			return new JsonObject { ["reward_cards"] = new JsonArray(), ["remove_card_id"] = previous != null ? removed : "" };
		}

		// One level a step, each step costing PlayerLevelData[level] column 8 in silver; at most the card's
		// max level and below the player's level; the auto button takes up to five steps.
		[Route("card/equip_enhance")]
		JsonNode EqEnhance(JsonObject data, Player player, Session session)
		{
			JsonArray c = EqCardById(player, Text(data, "cardId"));
			if (c == null || EqInfoType(c) != EqEquipment)
				return new JsonObject { ["result"] = false, ["msg"] = "no such equipment" };
			int steps = Text(data, "isEnhanceByAuto") == "true" ? 5 : 1;
			int max = EqInt(EqRow("CardData", (int)c[EqInfo]), EqDMaxLevel);
			List<string[]> levels = EqRows("PlayerLevelData");
			JsonArray costs = new JsonArray(), states = new JsonArray();
			string refusal = null;
			for (int i = 0; i < steps; i++)
			{
				int level = (int)c[EqLevel];
				if (level >= max || level >= player.Level || level >= levels.Count)
				{
					refusal = "max level";
					break;
				}
				int cost = EqInt(levels[level], 8);
				if (player.Silver < cost)
				{
					refusal = "not enough silver";
					break;
				}
				player.Silver -= cost;
				c[EqLevel] = level + 1;
				costs.Add(cost);
				states.Add(0);
			}
			if (costs.Count == 0)
				return new JsonObject { ["result"] = false, ["msg"] = refusal };
			return Ok(new JsonObject { ["enhancedCount"] = costs.Count, ["silverCost"] = costs, ["enhancedState"] = states, ["card"] = EqNamedCard(c) });
		}

		// GameSetting EquipEnhanceMoney = [[items, silver], [items, gold]] a time, EquipEnhanceItem the item card.
		// Each time rolls every value by up to the Table/EquipEnhance plus/minus range ("min;mid;max"), kept
		// within 0..max; the roll waits for card/equip_enchant_reply.
		[Route("card/equip_enchant")]
		JsonNode EqEnchant(JsonObject data, Player player, Session session)
		{
			JsonArray c = EqCardById(player, Text(data, "cardId"));
			string[] rule = c != null && EqInfoType(c) == EqEquipment ? EqRow("EquipEnhance", EqInt(EqRow("CardData", (int)c[EqInfo]), EqDEnchanting)) : null;
			if (rule == null)
				return new JsonObject { ["result"] = false, ["msg"] = "cannot be enchanted" };
			bool gold = Text(data, "isEnchantByGold") == "true";
			int times = Math.Max(1, (int)Long(data, "enchantTimes"));
			JsonArray price = m_GameSetting.TryGetValue("EquipEnhanceMoney", out JsonNode money) ? money[gold ? 1 : 0] as JsonArray : null;
			int itemId = m_GameSetting.TryGetValue("EquipEnhanceItem", out JsonNode item) ? (int)item.GetValue<double>() : 0;
			if (price == null)
				return new JsonObject { ["result"] = false, ["msg"] = "no price" };
			int items = (int)price[0].GetValue<double>() * times, cost = (int)price[1].GetValue<double>() * times;
			JsonArray stack = EqCardOfInfo(player, itemId);
			if (stack == null || (int)stack[EqAmount] < items)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough items" };
			if ((gold ? player.Gold : player.Silver) < cost)
				return new JsonObject { ["result"] = false, ["msg"] = gold ? "not enough gold" : "not enough silver" };
			if (gold)
				player.Gold -= cost;
			else
				player.Silver -= cost;
			EqTakeItems(player, stack, items);

			int[] values = EqEnchantValues(c);
			int[] maxes = { EqInt(rule, 1), EqInt(rule, 4), EqInt(rule, 2), EqInt(rule, 3) };
			for (int t = 0; t < times; t++)
			{
				for (int i = 0; i < 4; i++)
				{
					int up = EqRangeEnd(rule[5 + i]), down = EqRangeEnd(rule[9 + i]);
					values[i] = Math.Max(0, Math.Min(maxes[i], values[i] + m_EnchantDice.Next(-down, up + 1)));
				}
			}
			player.PendingEnchants[(string)c[EqId]] = values;
			return Ok(new JsonObject { ["card"] = EqNamedCard(c), ["cost"] = cost, ["saved"] = false, ["equipEnchantPlusValue"] = new JsonArray(values.Select(v => (JsonNode)v).ToArray()) });
		}

		[Route("card/equip_enchant_reply")]
		JsonNode EqEnchantReply(JsonObject data, Player player, Session session)
		{
			JsonArray c = EqCardById(player, Text(data, "cardId"));
			int[] values;
			if (c == null || !player.PendingEnchants.TryGetValue((string)c[EqId], out values))
				return new JsonObject { ["result"] = false, ["msg"] = "nothing to keep" };
			player.PendingEnchants.Remove((string)c[EqId]);
			if (Text(data, "IsAcceptable") == "true")
				c[EqEnchantAt] = new JsonArray(values.Select(v => (JsonNode)v).ToArray());
			return Ok(new JsonObject { ["card"] = EqNamedCard(c) });
		}

		// One star up: Table/EquipSurpass row (info id / 100 * 100 + next star) names the Table/ESurpassMaterial
		// row for weapons, armour or accessories: its silver price and up to four materials with amounts.
		[Route("card/equip_surpass")]
		JsonNode EqSurpassStar(JsonObject data, Player player, Session session)
		{
			JsonArray c = EqCardById(player, Text(data, "cardId"));
			string[] info = c != null ? EqRow("CardData", (int)c[EqInfo]) : null;
			if (info == null || EqInt(info, EqDType) != EqEquipment)
				return new JsonObject { ["result"] = false, ["msg"] = "no such equipment" };
			int star = EqInt(info, EqDRank) + (int)c[EqSurpass];
			string[] step = EqRow("EquipSurpass", (int)c[EqInfo] / 100 * 100 + star + 1);
			int kind = EqInt(info, EqDUsage) / 100 - 9000;
			string[] need = step != null && kind >= 1 && kind <= 3 ? EqRow("ESurpassMaterial", EqInt(step, kind)) : null;
			if (need == null)
				return new JsonObject { ["result"] = false, ["msg"] = "max star" };
			int price = EqInt(need, 1);
			if (player.Silver < price)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough silver" };
			for (int i = 0; i < 4; i++)
			{
				int id = EqInt(need, 2 + i), amount = EqInt(need, 6 + i);
				JsonArray stack = id != 0 ? EqCardOfInfo(player, id) : null;
				if (id != 0 && (stack == null || (int)stack[EqAmount] < amount))
					return new JsonObject { ["result"] = false, ["msg"] = "not enough materials" };
			}
			for (int i = 0; i < 4; i++)
			{
				int id = EqInt(need, 2 + i);
				if (id != 0)
					EqTakeItems(player, EqCardOfInfo(player, id), EqInt(need, 6 + i));
			}
			player.Silver -= price;
			c[EqSurpass] = (int)c[EqSurpass] + 1;
			return Ok(new JsonObject { ["card"] = EqNamedCard(c), ["silverCoin"] = player.Silver });
		}

		// ---- daily sign-in gift: one Table/OnlineGift row a day, in order ----

		[Route("player/getOnlineGiftInfo")]
		JsonNode RwGiftInfo(JsonObject data, Player player, Session session)
		{
			List<string[]> gifts = EqRows("OnlineGift");
			JsonObject reply = RwGiftState(player, gifts);
			reply["canGet"] = RwCanTakeGift(player, gifts);
			reply["maxDay"] = gifts.Count;
			return reply;
		}

		[Route("player/getOnlineGift")]
		JsonNode RwTakeGift(JsonObject data, Player player, Session session)
		{
			List<string[]> gifts = EqRows("OnlineGift");
			if (!RwCanTakeGift(player, gifts))
				return Error(EqLogical, "already taken today");
			player.GiftIndex++;
			player.GiftTime = Now();
			string[] gift = gifts[player.GiftIndex];
			// a day with a VIP double level (column 4) leaves its VIP part owed to a player below that level
			if (EqInt(gift, 4) <= 0 && player.GiftVipIndex == player.GiftIndex - 1)
				player.GiftVipIndex = player.GiftIndex;
			JsonObject reply = RwGiftState(player, gifts);
			reply["newGot"] = true;
			reply["vipDouble"] = false;
			reply["gift"] = new JsonArray(RwGrant(player, EqInt(gift, 1), EqInt(gift, 2), EqInt(gift, 3)));
			return reply;
		}

		// A make-up sign-in needs make-up counts, which come with VIP levels; a new player has none.
		[Route("player/supplementOnlineGift")]
		JsonNode RwSupplementGift(JsonObject data, Player player, Session session)
		{
			List<string[]> gifts = EqRows("OnlineGift");
			JsonObject reply = RwGiftState(player, gifts);
			reply["canGet"] = RwCanTakeGift(player, gifts);
			reply["nowGolds"] = player.Gold;
			reply["attrSupplementCount"] = 0;
			// 5 nothing to make up (today's gift is still there), 4 all gifts taken, 2 no make-up count
			reply["msg"] = RwCanTakeGift(player, gifts) ? 5 : player.GiftIndex + 1 >= gifts.Count ? 4 : 2;
			return reply;
		}

		// The VIP double gift needs the VIP level the day's gift names; a new player is VIP 0.
		[Route("player/vipExtraOnlineGift")]
		JsonNode RwVipExtraGift(JsonObject data, Player player, Session session)
		{
			JsonObject reply = RwGiftState(player, EqRows("OnlineGift"));
			reply["msg"] = 2;
			return reply;
		}

		JsonObject RwGiftState(Player player, List<string[]> gifts)
		{
			JsonArray rewards = new JsonArray();
			foreach (string[] row in gifts)
				rewards.Add(new JsonArray(row.Select(cell => (JsonNode)cell).ToArray()));
			return new JsonObject
			{
				["rewards"] = rewards, ["index"] = player.GiftIndex, ["vipIndex"] = player.GiftVipIndex, ["treasureIndex"] = player.GiftTreasure, ["cycle"] = 0,
				["timestamp"] = player.GiftTime, ["period"] = "", ["showVipExtra"] = player.GiftVipIndex < player.GiftIndex,
			};
		}

		static bool RwCanTakeGift(Player player, List<string[]> gifts)
		{
			bool today = player.GiftTime != 0 && DateTimeOffset.FromUnixTimeSeconds(player.GiftTime).ToLocalTime().Date == DateTime.Now.Date;
			return !today && player.GiftIndex + 1 < gifts.Count;
		}

		// ---- quests (Table/Quest) ----

		[Route("player/get_quest_reward")]
		JsonNode RwQuestReward(JsonObject data, Player player, Session session)
		{
			int id = (int)Long(data, "Questid");
			string[] quest = EqRow("Quest", id);
			if (quest == null)
				return new JsonObject { ["result"] = false, ["msg"] = "no such quest" };
			// a daily quest (Quest.Type 1, 3 activity daily) is taken again on another day
			bool daily = EqInt(quest, 1) == 1 || EqInt(quest, 1) == 3;
			DateTime day;
			if (player.RewardedQuests.Contains(id) && (!daily || (player.QuestRewardDays.TryGetValue(id, out day) && day == DateTime.Now.Date)))
				return new JsonObject { ["result"] = false, ["msg"] = "already rewarded" };
			if (!RwQuestDone(player, quest, session))
				return new JsonObject { ["result"] = false, ["msg"] = "not complete" };
			player.RewardedQuests.Add(id);
			player.QuestKinds[id] = EqInt(quest, 1);
			player.QuestRewardDays[id] = DateTime.Now.Date;
			// Quest.Reward
			JsonArray cards = RwGrantRow(player, quest, 4, 3);
			return Ok(new JsonObject { ["detail"] = PlayerJson(player), ["cards"] = cards });
		}

		// Grants the rewards of a table row: count triples of kind, card, amount from column first on.
		// Kinds: 1 silver, 2 gold, 3 exp, 5 card (none when its card is 0). The cards granted are returned.
		JsonArray RwGrantRow(Player player, string[] row, int first, int count)
		{
			JsonArray cards = new JsonArray();
			for (int i = 0; i < count; i++)
			{
				int kind = EqInt(row, first + 3 * i), card = EqInt(row, first + 1 + 3 * i), amount = EqInt(row, first + 2 + 3 * i);
				if (kind == 1)
					player.Silver += amount;
				else if (kind == 2)
					player.Gold += amount;
				else if (kind == 3)
					player.Exp += amount;
				else if (kind == 5 && EqInt(EqRow("CardData", card), EqDType) == CardFragment)
				{
					// souls count in the player's fragments; the client adds a soul card's fragment amount
					player.CardFragments[card] = CardFragmentCount(player, card) + amount;
					AddCard(player, card);
					JsonArray soul = player.Cards[player.Cards.Count - 1];
					player.Cards.Remove(soul);
					soul[15] = amount;
					cards.Add(EqNamedCard(soul));
				}
				else if (kind == 5 && card != 0)
				{
					// a card each of its own (generals, equipment, bodyguards), else the amount added to the stack, as the client adds them
					int held = player.Cards.Count;
					JsonObject got = EqNamedCard(EqCardById(player, GrantCard(player, card, amount)));
					got["amount"] = amount;
					if (player.Cards.Count > held + 1)
						foreach (JsonArray c in player.Cards.Skip(held))
							cards.Add(EqNamedCard(c));
					else
						cards.Add(got);
				}
			}
			return cards;
		}

		// Quest.Target (column 19; its kind in column 20, the goal in column 21): 3 player level, 10 generals owned,
		// 11 equipment owned, 29 days signed in, 31 seconds online; others as the client reported them.
		bool RwQuestDone(Player player, string[] quest, Session session)
		{
			int goal = EqInt(quest, 21);
			switch (EqInt(quest, 19))
			{
				case 3:
					return player.Level >= goal;
				case 10:
					return player.Cards.Count(c => EqInfoType(c) == EqGeneral) >= goal;
				case 11:
					return player.Cards.Count(c => EqInfoType(c) == EqEquipment) >= goal;
				case 29:
					return player.SeenDays.Count >= goal;
				case 31:
					return player.OnlineTotal + Now() - session.OnlineStart >= goal;
			}
			int reported;
			return player.ReportedTargets.TryGetValue(EqInt(quest, 19), out reported) && reported >= goal;
		}

		// ---- system unlocks (Table/SystemUnlock): a free reward once the player reaches the open level ----

		[Route("activity/get_systemunlock_reward")]
		JsonNode RwSystemUnlockReward(JsonObject data, Player player, Session session)
		{
			int id = (int)Long(data, "id");
			string[] unlock = EqRow("SystemUnlock", id);
			if (unlock == null || player.Level < EqInt(unlock, 1))
				return new JsonObject { ["result"] = false, ["msg"] = "not unlocked" };
			if (!player.UnlockRewards.Add(id))
				return new JsonObject { ["result"] = false, ["msg"] = "already taken" };
			// reward kinds as SystemUnlockInfoBox reads them
			return new JsonObject { ["result"] = true, ["cards"] = RwGrantRow(player, unlock, 5, 2) };
		}

		// id, idx: the paid item idx of the unlock row (item id, name, count, money type 1 gold / 2 silver, price, discount)
		[Route("activity/buy_systemunlock_item")]
		JsonNode RwBuySystemUnlockItem(JsonObject data, Player player, Session session)
		{
			int id = (int)Long(data, "id"), idx = (int)Long(data, "idx");
			string[] unlock = EqRow("SystemUnlock", id);
			if (unlock == null || idx < 0 || idx > 1 || player.Level < EqInt(unlock, 1))
				return Error(EqLogical, "not unlocked");
			int at = 11 + 6 * idx, item = EqInt(unlock, at), count = EqInt(unlock, at + 2), money = EqInt(unlock, at + 3), price = EqInt(unlock, at + 4);
			if (item == 0 || !player.UnlockItems.Add(id * 100 + 2 + idx))
				return Error(6, "already bought");
			if ((money == 1 ? player.Gold : money == 2 ? player.Silver : 0) < price)
			{
				player.UnlockItems.Remove(id * 100 + 2 + idx);
				return Error(EqLogical, "not enough money");
			}
			if (money == 1)
				player.Gold -= price;
			else if (money == 2)
				player.Silver -= price;
			JsonArray cards = new JsonArray { EqNamedCard(EqCardById(player, GrantCard(player, item, count))) };
			return new JsonObject { ["result"] = true, ["cards"] = cards };
		}

		// ---- gleg give-aways (Table/Gleg: id, title, content, condition, date, start, end, type 1 food, card, amount) ----

		// Once a day, within the row's time of day; food gives its amount of stamina.
		[Route("player/get_gleg")]
		JsonNode RwGleg(JsonObject data, Player player, Session session)
		{
			int id = (int)Long(data, "gleg_id");
			string[] gleg = EqRow("Gleg", id);
			TimeSpan now = DateTime.Now.TimeOfDay, start, end;
			if (gleg == null || !TimeSpan.TryParse(gleg[5], CultureInfo.InvariantCulture, out start) || !TimeSpan.TryParse(gleg[6], CultureInfo.InvariantCulture, out end)
				|| now < start || now > end)
				return new JsonObject { ["result"] = false, ["msg"] = "not now" };
			long taken;
			if (player.GlegTaken.TryGetValue(id, out taken) && RwToday(taken))
				return new JsonObject { ["result"] = false, ["msg"] = "already taken" };
			player.GlegTaken[id] = Now();
			if (EqInt(gleg, 7) == 1)
			{
				player.Stamina += EqInt(gleg, 9);
				player.StaminaTime = Now();
			}
			return Ok(new JsonObject { ["stamina"] = player.Stamina });
		}

		// ---- rewarded ads: GameSetting FreeGiftSet = [kind 1 gold / 2 card, gold or card id, views a day] ----

		[Route("activity/showUnityAdsResult")]
		JsonNode RwAdsResult(JsonObject data, Player player, Session session)
		{
			double[] set = SettingNumbers("FreeGiftSet");
			int kind = (int)set[0], reward = (int)set[1], perDay = (int)set[2];
			if (!RwToday(player.AdsTime))
				player.AdsWatched = 0;
			if (player.AdsWatched >= perDay)
				return new JsonObject { ["result"] = false, ["msg"] = "no views left" };
			player.AdsWatched++;
			player.AdsTime = Now();
			JsonObject reply = Ok(new JsonObject { ["watchAdsTime"] = player.AdsWatched });
			if (kind == 1)
				player.Gold += reward;
			else if (kind == 2)
				reply["rewardCard"] = EqNamedCard(EqCardById(player, GrantCard(player, reward)));
			reply["goldCoin"] = player.Gold;
			return reply;
		}

		static bool RwToday(long time)
		{
			return time != 0 && DateTimeOffset.FromUnixTimeSeconds(time).ToLocalTime().Date == DateTime.Now.Date;
		}

		// ---- rewards: AttachmentKind 1 card, 2 friendship, 3 silver, 4 gold; as a gift pack the client adds ----

		JsonObject RwGrant(Player player, int kind, int cardId, int amount)
		{
			JsonObject pack = new JsonObject { ["GoldCoin"] = 0, ["SilverCoin"] = 0, ["FriendshipValue"] = 0, ["Card"] = new JsonArray() };
			if (kind == 1)
				((JsonArray)pack["Card"]).Add(EqNamedCard(EqCardById(player, GrantCard(player, cardId, amount))));
			else if (kind == 3)
			{
				player.Silver += amount;
				pack["SilverCoin"] = amount;
			}
			else if (kind == 4)
			{
				player.Gold += amount;
				pack["GoldCoin"] = amount;
			}
			else if (kind == 2)
				pack["FriendshipValue"] = amount;
			return pack;
		}

		// ---- cards ----

		static JsonArray EqCardById(Player p, string id)
		{
			return p.Cards.Find(c => (string)c[EqId] == id);
		}

		static JsonArray EqCardOfInfo(Player p, int infoId)
		{
			return p.Cards.Find(c => (int)c[EqInfo] == infoId);
		}

		static bool EqWorn(string id)
		{
			return !string.IsNullOrEmpty(id) && id != "0";
		}

		int EqInfoType(JsonArray c)
		{
			string[] info = EqRow("CardData", (int)c[EqInfo]);
			return info != null ? EqInt(info, EqDType) : -1;
		}

		static int[] EqEnchantValues(JsonArray c)
		{
			JsonArray v = c[EqEnchantAt] as JsonArray;
			int[] values = new int[4];
			for (int i = 0; v != null && i < v.Count && i < 4; i++)
				values[i] = (int)v[i];
			return values;
		}

		static void EqTakeItems(Player p, JsonArray stack, int amount)
		{
			int left = (int)stack[EqAmount] - amount;
			if (left <= 0)
				p.Cards.Remove(stack);
			else
				stack[EqAmount] = left;
		}

		// The card by name (MsgHelper.DeserializeCard), from the compact array.
		static JsonObject EqNamedCard(JsonArray c)
		{
			JsonObject o = new JsonObject
			{
				["id"] = c[1].DeepClone(), ["infoID"] = c[2].DeepClone(), ["level"] = c[3].DeepClone(), ["experience"] = c[4].DeepClone(),
				["valuable"] = c[9].DeepClone(), ["newGot"] = c[10].DeepClone(), ["gotTime"] = c[13].DeepClone(), ["surpassTimes"] = c[14].DeepClone(),
				["fragment"] = c[15].DeepClone(), ["amount"] = c[16].DeepClone(), ["ownerId"] = c[23].DeepClone(),
				["totemSkillID"] = c[27].DeepClone(), ["totemSkillLv"] = c[28].DeepClone(), ["equipEnchantValue"] = c[31].DeepClone(),
				["totemSkillValue"] = c[33].DeepClone(), ["friendSkill"] = c[35].DeepClone(), ["wakeup"] = c[50].DeepClone(),
			};
			int[] skillAt = { 5, 6, 7, 8, 36, 37, 38, 39, 40, 41 };
			for (int i = 0; i < skillAt.Length; i++)
				o["skillLevel" + (i + 1)] = c[skillAt[i]].DeepClone();
			o["skillExp1"] = c[11].DeepClone();
			o["skillExp2"] = c[12].DeepClone();
			for (int i = 0; i < 3; i++)
				o["equipment" + (i + 1)] = c[17 + i].DeepClone();
			int[] totemAt = { 20, 21, 22, 24, 25, 26 };
			for (int i = 0; i < totemAt.Length; i++)
				o["totem" + (i + 1)] = c[totemAt[i]].DeepClone();
			return o;
		}

		// ---- the client's tables (Table/<name>.txt in the tables folder), by first cell ----

		List<string[]> EqRows(string name)
		{
			return EqTable(name).Values.ToList();
		}

		string[] EqRow(string name, int key)
		{
			string[] row;
			return EqTable(name).TryGetValue(key.ToString(CultureInfo.InvariantCulture), out row) ? row : null;
		}

		Dictionary<string, string[]> EqTable(string name)
		{
			Dictionary<string, string[]> rows;
			if (m_EqTables.TryGetValue(name, out rows))
				return rows;
			rows = new Dictionary<string, string[]>();
			string file = string.IsNullOrEmpty(m_TablesFolder) ? null : Path.Combine(m_TablesFolder, name + ".txt");
			if (file != null && File.Exists(file))
			{
				foreach (string line in File.ReadAllLines(file))
				{
					string[] cells = line.Split(',');
					if (cells.Length > 1 && !rows.ContainsKey(cells[0]))
						rows.Add(cells[0], cells);
				}
			}
			// insertion order is kept for rows read in order (PlayerLevelData, OnlineGift)
			m_EqTables[name] = rows;
			return rows;
		}

		static int EqInt(string[] row, int column)
		{
			int value;
			return row != null && column < row.Length && int.TryParse(row[column], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		// the largest value of a "min;mid;max" range
		static int EqRangeEnd(string range)
		{
			string[] parts = (range ?? "").Split(';');
			int value;
			return int.TryParse(parts[parts.Length - 1], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}
	}
}
