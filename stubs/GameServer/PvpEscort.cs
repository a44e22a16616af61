// Stands in for the game server's escort records and blessing: the attacks on a player's cart (the cart's battle
// record), the day's blessings of a server (bought with gold, each raising the silver of an attack on a cart)
// and their blessers' record.
//
// Chosen: a blessing is the day's purchase Table/MoreNum 300001 (PurchaseType.CARGOD, the first free), limited by
// the VIP row's CarGod column; the blessings count for every player of the server until the day ends, the last
// blesser is shown; each blessing gives its buyer GameSetting CarGodPresent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Player
	{
		// the attacks on the cart out (cleared when a cart goes out)
		public List<PvpEscortAttack> PvpEscortAttacks = new List<PvpEscortAttack>();
	}

	// one attack on a cart: the attacker, his lead card, the damage of the cart's hit points, the silver he took
	public sealed class PvpEscortAttack
	{
		public long Attacker;
		public string Name = "";
		public string CardId = "";
		public int InfoId, CardLevel, Power, Damage, MaxHp, Silver;
		public long Time;
	}

	public sealed partial class Server
	{
		// PurchaseType.CARGOD: the daily purchase's key and its Table/MoreNum row; the VIP row's CarGod column
		const int PvpBlessingKey = 300001, PvpBlessingVipColumn = 42;

		// a server's blessings of the day: blesser -> (count, last time), the last blesser
		sealed class PvpBlessings
		{
			public DateTime Day;
			public Dictionary<long, int> Counts = new Dictionary<long, int>();
			public Dictionary<long, long> Times = new Dictionary<long, long>();
			public long Last;
			public int Total;
		}

		readonly Dictionary<int, PvpBlessings> m_PvpBlessings = new Dictionary<int, PvpBlessings>();

		PvpBlessings PvpBlessingsOf(int serverId)
		{
			PvpBlessings b;
			if (!m_PvpBlessings.TryGetValue(serverId, out b) || b.Day != DateTime.Now.Date)
				m_PvpBlessings[serverId] = b = new PvpBlessings { Day = DateTime.Now.Date };
			return b;
		}

		// the attacker's silver as the attack's result (ItemListBattleResult) shows it: GameSetting CarRewardHP's quadratic
		// in the damage's percent of the cart's hit points (at least 0.1), times CarRewardType of the cart, CarRewardRK's
		// quadratic in the levels the cart's owner is above the attacker, and 1 + CarGodBonus a blessing of the day (up to
		// CarGodLimit)
		int PvpEscortAttackSilver(Player attacker, Player target, int damage)
		{
			float x = target.PvpEscortMaxHp == 0 ? 0 : (float)damage / target.PvpEscortMaxHp * 100;
			x = x > 0.1f ? x : 0.1f;
			int num = (int)((float)PvpSettingRate("CarRewardHP", 0) * x * x + (float)PvpSettingRate("CarRewardHP", 1) * x + (float)PvpSettingRate("CarRewardHP", 2));
			float type = (float)PvpSettingRate("CarRewardType", target.PvpEscortCar);
			float gap = target.Level - attacker.Level;
			float level = gap > 0 ? (float)PvpSettingRate("CarRewardRK", 0) * gap * gap + (float)PvpSettingRate("CarRewardRK", 1) * gap + (float)PvpSettingRate("CarRewardRK", 2) : 1;
			JsonNode bonus, limit;
			float each = m_GameSetting.TryGetValue("CarGodBonus", out bonus) ? bonus.GetValue<float>() : 0;
			int most = m_GameSetting.TryGetValue("CarGodLimit", out limit) ? PvpInt(limit) : 0;
			float blessing = 1 + Math.Min(PvpBlessingsOf(attacker.ServerId).Total, most) * each;
			return (int)Math.Round(num * type * level * blessing, MidpointRounding.AwayFromZero);
		}

		// the lead card of a player's first team
		static JsonArray PvpLeadCard(Player p)
		{
			string id = p.Groups.Count > 0 && p.Groups[0].Length > 0 ? p.Groups[0][0] : "";
			return PvpFindCard(p, id ?? "") ?? (p.Cards.Count > 0 ? p.Cards[0] : null);
		}

		// the last blesser as get_escort_data and set_escort_buff give him (buffuser); none: an empty object
		JsonObject PvpBlessingUser(int serverId)
		{
			Player last = PvpFind(PvpBlessingsOf(serverId).Last);
			JsonArray lead = last == null ? null : PvpLeadCard(last);
			if (lead == null)
				return new JsonObject();
			Guild guild = GuildOf(last);
			return new JsonObject { ["accountid"] = last.Id, ["leader"] = CardJson(lead), ["name"] = HexUtf8(last.Name), ["guildname"] = HexUtf8(guild == null ? "" : guild.Name) };
		}

		// the escort's blessing: the day's purchase (the first free), within the VIP row's daily count
		[Route("pvp/set_escort_buff")]
		JsonNode PvpEscortBuff(JsonObject data, Player player, Session session)
		{
			int count = DailyPurchaseCount(player, PvpBlessingKey);
			string[] vip = VipRow(player);
			if (count >= (vip == null ? 0 : Cell(vip, PvpBlessingVipColumn)))
				return Failed("no blessings left today");
			string[] prices = HomeRow("MoreNum", PvpBlessingKey);
			int price = prices == null ? 0 : Cell(prices, Math.Min(count + 1, prices.Length - 1));
			if (player.Gold < price)
				return Failed("not enough gold");
			player.Gold -= price;
			player.DailyPurchases[PvpBlessingKey] = count + 1;

			PvpBlessings b = PvpBlessingsOf(player.ServerId);
			int mine;
			b.Counts.TryGetValue(player.Id, out mine);
			b.Counts[player.Id] = mine + 1;
			b.Times[player.Id] = Now();
			b.Last = player.Id;
			b.Total++;
			JsonNode present;
			if (m_GameSetting.TryGetValue("CarGodPresent", out present) && present is JsonArray)
				foreach (JsonNode reward in (JsonArray)present)
					GiveCard(player.Id, PvpInt(reward[0]), PvpInt(reward[1]));
			return Ok(new JsonObject { ["usecount"] = b.Total, ["buffuser"] = PvpBlessingUser(player.ServerId) });
		}

		// the day's blessers: their lead cards, names and power (playernamecard), their blessings and last time
		[Route("pvp/get_escort_buff_record")]
		JsonNode PvpEscortBuffRecord(JsonObject data, Player player, Session session)
		{
			PvpBlessings b = PvpBlessingsOf(player.ServerId);
			JsonArray cards = new JsonArray(), counts = new JsonArray();
			foreach (KeyValuePair<long, int> c in b.Counts)
			{
				Player p = PvpFind(c.Key);
				JsonArray lead = p == null ? null : PvpLeadCard(p);
				if (lead == null)
					continue;
				cards.Add(new JsonObject
				{
					["AccountID"] = p.Id, ["InfoID"] = PvpInt(lead[2]), ["CardLevel"] = PvpInt(lead[3]), ["CardID"] = lead[1].GetValue<string>(),
					["SurpassTimes"] = CardInt(lead, 14), ["Name"] = p.Name, ["power"] = p.PvpPower,
				});
				counts.Add(new JsonObject { ["AccountID"] = p.Id, ["UpdateTime"] = PvpEscortTime(b.Times[c.Key]), ["BuffCount"] = c.Value });
			}
			return Ok(new JsonObject { ["playernamecard"] = cards, ["playerusebuffcount"] = counts });
		}

		static string PvpEscortTime(long unix)
		{
			return DateTimeOffset.FromUnixTimeSeconds(unix).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		// an attack's end on a cart (get_escort_challenge_reward): written into the cart's record
		void PvpEscortRecordAttack(Player attacker, Player target, string leadId, int damage, int silver)
		{
			JsonArray lead = PvpFindCard(attacker, leadId ?? "") ?? PvpLeadCard(attacker);
			target.PvpEscortAttacks.Add(new PvpEscortAttack
			{
				Attacker = attacker.Id, Name = attacker.Name, CardId = lead == null ? "" : lead[1].GetValue<string>(), InfoId = lead == null ? 0 : PvpInt(lead[2]),
				CardLevel = lead == null ? 0 : PvpInt(lead[3]), Power = attacker.PvpPower, Damage = damage, MaxHp = target.PvpEscortMaxHp, Silver = silver, Time = Now(),
			});
		}

		// targetid: the attacks on that player's cart (record), with each attacker's lead card (leader), newest first
		[Route("pvp/get_escort_challenge_record")]
		JsonNode PvpEscortChallengeRecord(JsonObject data, Player player, Session session)
		{
			Player target = PvpFind(Long(data, "targetid")) ?? player;
			JsonArray records = new JsonArray(), leaders = new JsonArray();
			foreach (PvpEscortAttack a in Enumerable.Reverse(target.PvpEscortAttacks))
			{
				records.Add(new JsonObject
				{
					["AccountID"] = a.Attacker, ["Name"] = a.Name, ["Damage"] = a.Damage, ["MaxHP"] = a.MaxHp, ["BattleTime"] = PvpEscortTime(a.Time),
					["power"] = a.Power, ["TargetGetCoin"] = a.Silver,
				});
				leaders.Add(new JsonObject { ["AccountID"] = a.Attacker, ["InfoID"] = a.InfoId, ["Level"] = a.CardLevel, ["CardID"] = a.CardId, ["SurpassTimes"] = 0 });
			}
			return Ok(new JsonObject { ["record"] = records, ["leader"] = leaders });
		}
	}
}
