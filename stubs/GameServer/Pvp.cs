// Stands in for the game server's PvP routes: the rank ladder, the legacy arena, real-time and cross-server PvP data, expedition, escort, friend duel invitations and leaderboards.
//
// The ladder holds every player of a server (joining at the bottom on first look) above ten computer rivals
// (account ids 6001-6010, ranks 1-10 at the start) whose teams mirror the looking player's team.
// Limits are those of the client's VIP level 0 row (Table/VIP): 5 rank battles a day, 1 paid extra, 600 s cooldown.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Player
	{
		public int PvpPower;
		public int PvpDailyCount;
		public long PvpCooldownEnd;
		public int PvpPoint;
		public long PvpTarget;
		public int PvpArenaScore;
		public int PvpArenaDailyRound;
		public int PvpArenaTotalRound;
		public long PvpArenaTarget;
		public string PvpArenaLastStart = "";
		public string PvpArenaLastEnd = "";
		public long PvpInviteTo;
		public long PvpInviteFrom;
		public int PvpInviteAnswer;
	}

	public sealed partial class Server
	{
		const int PvpRivalCount = 10, PvpRivalFirstId = 6001, PvpOpponentCount = 5;
		const int PvpMaxRound = 5, PvpExtraRound = 1, PvpCooldownSeconds = 600;
		const int PvpWinPoint = 20, PvpLosePoint = 5, PvpArenaWinScore = 10;
		const int PvpCardGroup = 5;

		// account ids in ladder order: index 0 is rank 1
		readonly Dictionary<int, List<long>> m_PvpLadders = new Dictionary<int, List<long>>();
		// rank battle records: (attacker, target, attacker's rank, target's rank, win, start, end)
		readonly List<object[]> m_PvpRecords = new List<object[]>();

		List<long> PvpLadder(Player p)
		{
			List<long> ladder;
			if (!m_PvpLadders.TryGetValue(p.ServerId, out ladder))
			{
				ladder = new List<long>();
				for (int i = 0; i < PvpRivalCount; i++)
					ladder.Add(PvpRivalFirstId + i);
				m_PvpLadders[p.ServerId] = ladder;
			}
			if (!ladder.Contains(p.Id))
				ladder.Add(p.Id);
			return ladder;
		}

		static bool PvpIsRival(long id)
		{
			return id >= PvpRivalFirstId && id < PvpRivalFirstId + PvpRivalCount;
		}

		Player PvpFind(long id)
		{
			return m_Players.Find(q => q.Id == id);
		}

		// the player's PvP team (group 5), or the first group while that is empty
		static string[] PvpTeam(Player p)
		{
			if (p.Groups.Count > PvpCardGroup && p.Groups[PvpCardGroup].Any(id => !string.IsNullOrEmpty(id)))
				return p.Groups[PvpCardGroup];
			return p.Groups.Count > 0 ? p.Groups[0] : new string[0];
		}

		static JsonArray PvpFindCard(Player p, string id)
		{
			return p.Cards.Find(c => c[1].GetValue<string>() == id);
		}

		// One card row as the client's Pvp.ReadCard reads it.
		static JsonObject PvpCardRow(long account, string id, int infoId, int level)
		{
			JsonObject row = new JsonObject { ["AccountID"] = account, ["CardID"] = id, ["InfoID"] = infoId, ["Level"] = level, ["Exp"] = 0 };
			for (int i = 1; i <= 10; i++)
				row["SkillLevel" + i] = 1;
			row["SkillExp1"] = 0;
			row["SkillExp2"] = 0;
			row["SurpassTimes"] = 0;
			for (int i = 1; i <= 3; i++)
				row["Equipment" + i] = "";
			for (int i = 1; i <= 6; i++)
				row["Totem" + i] = "";
			row["EquipEnchantValue"] = "";
			row["FriendSkill"] = "";
			row["TotemSkillValue"] = "";
			return row;
		}

		// A ladder entry as player rows and card rows (Pvp.ReadPlayer): a player's own team, or a rival's
		// copy of the viewer's team.
		void PvpEntry(long id, int rank, Player viewer, JsonArray players, JsonArray cards)
		{
			JsonObject row = new JsonObject { ["AccountID"] = id, ["rank"] = rank, ["militarySaintLevel"] = 1 };
			string[] members = new string[7];
			Player owner = PvpIsRival(id) ? null : PvpFind(id);
			if (owner != null)
			{
				row["Name"] = owner.Name;
				row["PvpPower"] = owner.PvpPower;
				row["score"] = owner.PvpPoint;
				row["Level"] = owner.Level;
				string[] team = PvpTeam(owner);
				for (int i = 0; i < members.Length && i < team.Length; i++)
				{
					JsonArray card = string.IsNullOrEmpty(team[i]) ? null : PvpFindCard(owner, team[i]);
					if (card == null)
						continue;
					members[i] = team[i];
					cards.Add(PvpCardRow(id, team[i], card[2].GetValue<int>(), card[3].GetValue<int>()));
				}
			}
			else
			{
				row["Name"] = "Rival" + (id - PvpRivalFirstId + 1);
				row["PvpPower"] = Math.Max(1, viewer.PvpPower) * (PvpRivalCount + 1 - rank) / PvpRivalCount;
				row["score"] = 0;
				row["Level"] = viewer.Level;
				string[] team = PvpTeam(viewer);
				for (int i = 0; i < members.Length && i < team.Length; i++)
				{
					JsonArray card = string.IsNullOrEmpty(team[i]) ? null : PvpFindCard(viewer, team[i]);
					if (card == null)
						continue;
					members[i] = "R" + id + "_" + i;
					cards.Add(PvpCardRow(id, members[i], card[2].GetValue<int>(), card[3].GetValue<int>()));
				}
			}
			for (int i = 0; i < members.Length; i++)
				row["Member" + i] = members[i] ?? "";
			players.Add(row);
		}

		JsonNode PvpTeams(IEnumerable<long> ids, Player viewer)
		{
			List<long> ladder = PvpLadder(viewer);
			JsonArray players = new JsonArray(), cards = new JsonArray();
			foreach (long id in ids)
				PvpEntry(id, ladder.IndexOf(id) + 1, viewer, players, cards);
			return new JsonArray(players, cards);
		}

		static string PvpTime(long unix)
		{
			return DateTimeOffset.FromUnixTimeSeconds(unix).ToLocalTime().ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture);
		}

		// ---- the hub ----

		[Route("pvp/get_nowlevel")]
		JsonNode PvpNowLevel(JsonObject data, Player player, Session session)
		{
			return Ok(new JsonObject
			{
				["clearlevel"] = 0, ["expedition_clearlevel"] = 0, ["realtime_onchallenge"] = 0, ["realtime_onseason"] = 1,
				["escort_endtime"] = "",
			});
		}

		// the power of the player's PvP team, as the client computes it
		[Route("pvp/power")]
		JsonNode PvpSetPower(JsonObject data, Player player, Session session)
		{
			player.PvpPower = (int)Long(data, "power");
			return Ok();
		}

		// ---- the rank ladder (1 vs 1) ----

		[Route("pvp/get_rank_battle_data")]
		JsonNode PvpRankData(JsonObject data, Player player, Session session)
		{
			List<long> ladder = PvpLadder(player);
			int mine = ladder.IndexOf(player.Id);
			// the nearest above, or below for the first ones
			List<long> near = ladder.Take(mine).Reverse().Take(PvpOpponentCount).ToList();
			near.AddRange(ladder.Skip(mine + 1).Take(PvpOpponentCount - near.Count));
			JsonArray opponents = (JsonArray)PvpTeams(near, player);
			opponents.Add(new JsonArray(new JsonObject { ["rank"] = mine + 1 }));

			JsonArray records = new JsonArray();
			HashSet<long> involved = new HashSet<long>();
			foreach (object[] r in m_PvpRecords.Where(r => (long)r[0] == player.Id || (long)r[1] == player.Id))
			{
				records.Add(new JsonObject
				{
					["account_id"] = (long)r[0], ["target_id"] = (long)r[1], ["my_rank"] = (int)r[2], ["target_rank"] = (int)r[3],
					["win"] = (bool)r[4] ? 1 : 0, ["start_time"] = PvpTime((long)r[5]), ["end_time"] = PvpTime((long)r[6]),
				});
				involved.Add((long)r[0]);
				involved.Add((long)r[1]);
			}
			JsonArray teams = (JsonArray)PvpTeams(involved, player);
			return Ok(new JsonObject
			{
				["opponents"] = opponents,
				["records"] = new JsonArray(records, teams[0].DeepClone(), teams[1].DeepClone()),
				["timeout"] = 60,
			});
		}

		[Route("pvp/get_rank_battle_top")]
		JsonNode PvpRankTop(JsonObject data, Player player, Session session)
		{
			return Ok(new JsonObject { ["topList"] = PvpTeams(PvpLadder(player).Take(10), player), ["expired"] = PvpTime(Now() + 60) });
		}

		[Route("pvp/rank_battle_challenge")]
		JsonNode PvpRankChallenge(JsonObject data, Player player, Session session)
		{
			List<long> ladder = PvpLadder(player);
			long target = Long(data, "targetaccountid");
			bool paid = Text(data, "spendmoney") == "true" || Text(data, "spendmoney") == "1";
			int cost = PvpSetting("ExtraPvpCost", 0);
			if (target == player.Id || !ladder.Contains(target))
				return new JsonObject { ["result"] = false, ["msg"] = "no such opponent" };
			if (ladder.IndexOf(target) + 1 != Long(data, "targetrank"))
				return new JsonObject { ["result"] = false, ["msg"] = "the opponent's rank has changed" };
			if (Now() < player.PvpCooldownEnd)
				return new JsonObject { ["result"] = false, ["msg"] = "cooling down" };
			if (player.PvpDailyCount >= PvpMaxRound + PvpExtraRound)
				return new JsonObject { ["result"] = false, ["msg"] = "no rounds left today" };
			if (player.PvpDailyCount >= PvpMaxRound && !paid)
				return new JsonObject { ["result"] = false, ["msg"] = "no free rounds left today" };
			if (!paid)
				cost = 0;
			if (player.Gold < cost)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough gold" };
			player.Gold -= cost;
			player.PvpDailyCount++;
			player.PvpCooldownEnd = Now() + PvpCooldownSeconds;
			player.PvpTarget = target;
			return Ok(new JsonObject { ["spendGold"] = cost, ["cooldown"] = PvpTime(player.PvpCooldownEnd), ["locktime"] = NowText() });
		}

		// A win over a higher rank swaps the two places.
		[Route("pvp/rank_battle_result")]
		JsonNode PvpRankResult(JsonObject data, Player player, Session session)
		{
			long target = Long(data, "loseaccountid");
			if (target == 0 || target != player.PvpTarget)
				return new JsonObject { ["result"] = false, ["msg"] = "no challenge to this opponent" };
			player.PvpTarget = 0;
			bool win = Long(data, "result") == 1;
			List<long> ladder = PvpLadder(player);
			int mine = ladder.IndexOf(player.Id), theirs = ladder.IndexOf(target);
			m_PvpRecords.Add(new object[] { player.Id, target, mine + 1, theirs + 1, win, Now() - 1, Now() });
			if (win && theirs < mine)
			{
				ladder[theirs] = player.Id;
				ladder[mine] = target;
			}
			player.PvpPoint += win ? PvpWinPoint : PvpLosePoint;
			return Ok(new JsonObject { ["point"] = player.PvpPoint, ["rank"] = ladder.IndexOf(player.Id) + 1 });
		}

		[Route("pvp/reset_cooldown")]
		JsonNode PvpResetCooldown(JsonObject data, Player player, Session session)
		{
			int cost = PvpSetting("ResetPvpCooldownCost", 0);
			if (Now() >= player.PvpCooldownEnd)
				return new JsonObject { ["result"] = false, ["msg"] = "not cooling down", ["gold"] = player.Gold };
			if (player.Gold < cost)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough gold", ["gold"] = player.Gold };
			player.Gold -= cost;
			player.PvpCooldownEnd = 0;
			return Ok(new JsonObject { ["gold"] = player.Gold });
		}

		int PvpSetting(string key, int fallback)
		{
			JsonNode n;
			return m_GameSetting.TryGetValue(key, out n) && n is JsonValue ? (int)n.GetValue<double>() : fallback;
		}

		// ---- the legacy arena ----

		JsonObject PvpArenaRecord(Player player)
		{
			List<Player> ranked = m_Players.Where(q => q.ServerId == player.ServerId).OrderByDescending(q => q.PvpArenaScore).ToList();
			return new JsonObject
			{
				["period"] = DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture), ["last_round_start"] = player.PvpArenaLastStart,
				["last_round_end"] = player.PvpArenaLastEnd, ["daily_round"] = player.PvpArenaDailyRound, ["total_round"] = player.PvpArenaTotalRound,
				["score"] = player.PvpArenaScore, ["json"] = "{}", ["rank"] = ranked.IndexOf(player) + 1,
			};
		}

		[Route("pvp/get")]
		JsonNode PvpArenaGet(JsonObject data, Player player, Session session)
		{
			List<long> ladder = PvpLadder(player);
			List<long> others = ladder.Where(id => id != player.Id).ToList();
			return Ok(new JsonObject
			{
				["pvp_record"] = PvpArenaRecord(player),
				["top_list"] = PvpTeams(others.Take(3), player),
				["opponents"] = PvpTeams(others.Skip(3).Take(PvpOpponentCount), player),
			});
		}

		[Route("pvp/start_round")]
		JsonNode PvpArenaStart(JsonObject data, Player player, Session session)
		{
			long target = Long(data, "opponentId");
			if (target == player.Id || !PvpLadder(player).Contains(target))
				return new JsonObject { ["result"] = false, ["msg"] = "no such opponent", ["pvp_record"] = PvpArenaRecord(player) };
			player.PvpArenaTarget = target;
			player.PvpArenaLastStart = NowText();
			player.PvpArenaDailyRound++;
			player.PvpArenaTotalRound++;
			return Ok(new JsonObject { ["pvp_record"] = PvpArenaRecord(player) });
		}

		[Route("pvp/end_round")]
		JsonNode PvpArenaEnd(JsonObject data, Player player, Session session)
		{
			if (player.PvpArenaTarget == 0)
				return new JsonObject { ["result"] = false, ["msg"] = "no round", ["pvp_record"] = PvpArenaRecord(player) };
			player.PvpArenaTarget = 0;
			player.PvpArenaLastEnd = NowText();
			if (Text(data, "win") == "true" || Text(data, "win") == "1")
				player.PvpArenaScore += PvpArenaWinScore;
			return Ok(new JsonObject { ["pvp_record"] = PvpArenaRecord(player) });
		}

		// ---- real-time PvP ----

		static readonly DateTimeOffset s_PvpSeasonStart = new DateTimeOffset(DateTime.Today.AddDays(-1));

		[Route("pvp/rank_battle_data_realtime")]
		JsonNode PvpRealTimeData(JsonObject data, Player player, Session session)
		{
			return Ok(new JsonObject
			{
				["seasondata"] = new JsonObject
				{
					["LeaderboardRewardID"] = 1, ["BattleRewardID"] = 1, ["Season"] = 1,
					["StartTime"] = s_PvpSeasonStart.ToString("o"), ["EndTime"] = s_PvpSeasonStart.AddDays(30).ToString("o"),
				},
				["record"] = new JsonObject(),
				["leaderboarddata"] = new JsonObject { ["PVPClass"] = 10, ["Point"] = 0, ["Rank"] = 0, ["PVPGroup"] = 1 },
				["realtimeticket"] = 0,
				["battledata"] = new JsonObject(),
			});
		}

		// no relay for the engine's networking: the client then keeps to its own network (UDP discovery)
		[Route("match/request_proxy")]
		JsonNode PvpRequestProxy(JsonObject data, Player player, Session session)
		{
			return Ok(new JsonObject { ["proxies"] = new JsonArray() });
		}
	}
}
