// Stands in for the game server's PvP routes: the rank ladder and its replays, worship, the bounty challenge, the PvP shops, the legacy arena, real-time and cross-server PvP, expedition, escort, friend duel invitations and leaderboards.
//
// The ladder holds every player of a server (joining at the bottom on first look) above ten computer rivals
// (account ids 6001-6010, ranks 1-10 at the start) whose teams mirror the looking player's team.
// Limits are those of the client's VIP level 0 row (Table/VIP): 5 rank battles a day, 1 paid extra, 600 s cooldown.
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
		public int PvpPower;
		public int PvpDailyCount;
		public long PvpCooldownEnd;
		public int PvpPoint;
		public long PvpTarget;
		// the rank challenge's lock time (when it began), which also names its recording
		public long PvpLockTime;
		public int PvpArenaScore;
		public int PvpArenaDailyRound;
		public int PvpArenaTotalRound;
		public long PvpArenaTarget;
		public string PvpArenaLastStart = "";
		public string PvpArenaLastEnd = "";
		public long PvpInviteTo;
		public long PvpInviteFrom;
		public int PvpInviteAnswer;
		public int PvpExpeditionCleared;
		public int PvpExpeditionPoint;
		public int PvpEscortRolls;
		public int PvpEscortCar;
		// escort: the cart sent out (its guards' counts, team, power, hit points and when it arrives), the cards that
		// attacked carts today
		public bool PvpEscortOut;
		public string[] PvpEscortTeam = new string[0];
		public int[] PvpEscortGuards = new int[0];
		public int PvpEscortPower, PvpEscortHp, PvpEscortMaxHp;
		public long PvpEscortEnd;
		public List<string> PvpEscortAttackers = new List<string>();
		public long PvpEscortTarget;
		// the players worshipped today, and the worship gold received today
		public HashSet<long> PvpWorshipped = new HashSet<long>();
		public int PvpWorshipGold;
		public int PvpBountyResets;
		public int PvpBountyDaily;
		// the PvP shops' purchases: PVPShop row -> times bought
		public Dictionary<int, int> PvpShopBought = new Dictionary<int, int>();
		// the PvP shops' resets: shop type -> resets bought
		public Dictionary<int, int> PvpShopResets = new Dictionary<int, int>();
		// the bounty challenge: its coins, the stages passed, the fights won, the stage and rival being fought
		public int PvpBountyCoin;
		public int PvpBountyWins;
		public int PvpBountyPassed;
		public int PvpBountyStage;
		public long PvpBountyTarget;
		// cross-server PvP: the saved team, the season's standing, today's fights and bought fights
		public string[] CrossForward = new string[0], CrossRear = new string[0];
		public long CrossPower;
		public int CrossScore, CrossWins, CrossLosses, CrossDaily, CrossBought;
		public long CrossTarget;
	}

	public sealed partial class Server
	{
		const int PvpRivalCount = 10, PvpRivalFirstId = 6001, PvpOpponentCount = 5;
		const int PvpMaxRound = 5, PvpExtraRound = 1, PvpCooldownSeconds = 600;
		const int PvpWinPoint = 20, PvpLosePoint = 5, PvpArenaWinScore = 10;
		const int PvpCardGroup = 5;
		// the ladder's battle as the client names it (PvpRankBattle.OneByOneId), the round of a recorded fight's teams
		const int PvpLadderLevel = 999910;
		// expedition floors: computer opponents 6101-6118
		const int PvpFloorCount = 18, PvpFloorFirstId = 6101, PvpFloorSilver = 1000, PvpFloorPoint = 10;
		const int PvpEscortRollLimit = 3, PvpEscortCarTypes = 4;

		// account ids in ladder order: index 0 is rank 1
		readonly Dictionary<int, List<long>> m_PvpLadders = new Dictionary<int, List<long>>();
		// rank battle records: (attacker, target, attacker's rank, target's rank, win, start, end)
		readonly List<object[]> m_PvpRecords = new List<object[]>();
		// recorded battles as uploaded (LZMA + Base64 text), by their round key
		readonly Dictionary<string, string> m_PvpReplays = new Dictionary<string, string>();
		// the getSettings key FightingRecord: the client records its rank battles and uploads them with the result
		public bool FightingRecord;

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
			return (id >= PvpRivalFirstId && id < PvpRivalFirstId + PvpRivalCount) || (id >= PvpFloorFirstId && id < PvpFloorFirstId + PvpFloorCount);
		}

		static string PvpRivalName(long id)
		{
			return id >= PvpFloorFirstId ? "Floor" + (id - PvpFloorFirstId + 1) : "Rival" + (id - PvpRivalFirstId + 1);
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

		static int PvpInt(JsonNode n)
		{
			return (int)double.Parse(n.ToJsonString(), CultureInfo.InvariantCulture);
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
			// no enchantment: the four values at 0
			row["EquipEnchantValue"] = "[0,0,0,0]";
			row["FriendSkill"] = "";
			row["TotemSkillValue"] = "";
			return row;
		}

		// A ladder entry as player rows and card rows (Pvp.ReadPlayer): a player's own team, or a rival's
		// copy of the viewer's team (a low expedition floor's, of its first places only).
		JsonObject PvpEntry(long id, int rank, Player viewer, JsonArray players, JsonArray cards)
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
					cards.Add(PvpCardRow(id, team[i], PvpInt(card[2]), PvpInt(card[3])));
				}
			}
			else
			{
				row["Name"] = PvpRivalName(id);
				row["PvpPower"] = Math.Max(1, viewer.PvpPower) * Math.Max(1, PvpRivalCount + 1 - rank) / PvpRivalCount;
				row["score"] = 0;
				row["Level"] = viewer.Level;
				string[] team = PvpTeam(viewer);
				// an expedition floor's opponent takes as many of the team's places as the floor's number (floor 1
				// a single hero, floor 2 two), so a new player's team can beat the first floors
				int places = id >= PvpFloorFirstId ? rank : members.Length;
				for (int i = 0; i < places && i < members.Length && i < team.Length; i++)
				{
					JsonArray card = string.IsNullOrEmpty(team[i]) ? null : PvpFindCard(viewer, team[i]);
					if (card == null)
						continue;
					// the client takes only card ids of a GUID's length
					members[i] = string.Format("{0:D8}-0000-4000-8000-{1:D12}", id, i);
					cards.Add(PvpCardRow(id, members[i], PvpInt(card[2]), PvpInt(card[3])));
				}
			}
			for (int i = 0; i < members.Length; i++)
				row["Member" + i] = members[i] ?? "";
			players.Add(row);
			return row;
		}

		JsonNode PvpTeams(IEnumerable<long> ids, Player viewer)
		{
			List<long> ladder = PvpLadder(viewer);
			JsonArray players = new JsonArray(), cards = new JsonArray();
			foreach (long id in ids)
				PvpEntry(id, ladder.IndexOf(id) + 1, viewer, players, cards);
			return new JsonArray(players, cards);
		}

		// in UTC: the client keeps a record's start_time before the '+' of its zone (the replay's lock_time), which a
		// zone west of UTC ("-04:00") has not
		static string PvpTime(long unix)
		{
			return DateTimeOffset.FromUnixTimeSeconds(unix).ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture);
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
			JsonArray sections = new JsonArray(records, teams[0].DeepClone(), teams[1].DeepClone());
			if (FightingRecord)
			{
				// with the recorder on: the recorded fights' teams and their cards (FightingRecordController.ReadFightingTeam)
				JsonArray recordedTeams = new JsonArray(), recordedCards = new JsonArray();
				foreach (object[] r in m_PvpRecords.Where(r => (long)r[0] == player.Id && r[7] != null))
					PvpRecordedTeams((JsonObject)r[7], (JsonArray)r[8], recordedTeams, recordedCards);
				sections.Add(recordedTeams);
				sections.Add(recordedCards);
			}
			return Ok(new JsonObject { ["opponents"] = opponents, ["records"] = sections, ["timeout"] = 60 });
		}

		// A recorded fight's team row (the round key, both sides' names, powers and members) and its cards' rows
		// under the same key; each card row carries the names both of the client's card readers use.
		static void PvpRecordedTeams(JsonObject key, JsonArray fought, JsonArray teams, JsonArray cards)
		{
			JsonObject me = (JsonObject)fought[0][0], rival = (JsonObject)fought[0][1];
			JsonObject team = new JsonObject
			{
				["round"] = PvpLadderLevel, ["type"] = Long(key, "type"), ["Ltime"] = Text(key, "lock_time"),
				["player_id"] = Long(key, "player_id"), ["opponent_id"] = Long(key, "opponent_id"),
				["name"] = me["Name"].DeepClone(), ["pvpPower"] = me["PvpPower"].DeepClone(), ["saint"] = me["militarySaintLevel"].DeepClone(),
				["opp_name"] = rival["Name"].DeepClone(), ["opp_pvpPower"] = rival["PvpPower"].DeepClone(), ["opp_saint"] = rival["militarySaintLevel"].DeepClone(),
			};
			for (int i = 0; i < 3; i++)
			{
				team["member" + i] = me["Member" + i].DeepClone();
				team["opp_member" + i] = rival["Member" + i].DeepClone();
			}
			teams.Add(team);
			foreach (JsonObject card in fought[1].AsArray().Cast<JsonObject>())
			{
				JsonObject row = (JsonObject)card.DeepClone();
				foreach (KeyValuePair<string, JsonNode> cell in card)
					row[char.ToLowerInvariant(cell.Key[0]) + cell.Key.Substring(1)] = cell.Value == null ? null : cell.Value.DeepClone();
				row["round"] = team["round"].DeepClone();
				row["type"] = team["type"].DeepClone();
				row["Ltime"] = team["Ltime"].DeepClone();
				row["account_id"] = card["AccountID"].DeepClone();
				row["card_id"] = card["CardID"].DeepClone();
				row["info_id"] = card["InfoID"].DeepClone();
				row["friendskill"] = card["FriendSkill"].DeepClone();
				cards.Add(row);
			}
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
			player.PvpLockTime = Now();
			// the lock time as the record's start_time reads before its zone (the recording's key)
			return Ok(new JsonObject { ["spendGold"] = cost, ["cooldown"] = PvpTime(player.PvpCooldownEnd), ["locktime"] = PvpTime(player.PvpLockTime).Split('+')[0] });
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
			// both teams as they fought, kept for the recording's listing
			JsonArray fought = (JsonArray)PvpTeams(new[] { player.Id, target }, player);
			m_PvpRecords.Add(new object[] { player.Id, target, mine + 1, theirs + 1, win, player.PvpLockTime, Now(), null, fought });
			if (win && theirs < mine)
			{
				ladder[theirs] = player.Id;
				ladder[mine] = target;
			}
			player.PvpPoint += win ? PvpWinPoint : PvpLosePoint;
			// the battle's recording, when the client's recorder uploads it with the result
			string frames = Text(data, "frame_all");
			if (frames.Length > 0)
			{
				JsonObject key = PvpRoundKey(data["round_key"]);
				m_PvpReplays[PvpReplayKey(key)] = frames;
				m_PvpRecords[m_PvpRecords.Count - 1][7] = key;
			}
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

		// no relay for the engine's networking: the client then keeps to its own network (UDP discovery)
		[Route("match/request_proxy")]
		JsonNode PvpRequestProxy(JsonObject data, Player player, Session session)
		{
			return Ok(new JsonObject { ["proxies"] = new JsonArray() });
		}

		// ---- expedition: a tower of 18 floors ----

		JsonObject PvpExpeditionOpponents(Player player)
		{
			JsonArray players = new JsonArray(), cards = new JsonArray();
			for (int i = 0; i < PvpFloorCount; i++)
			{
				JsonObject row = PvpEntry(PvpFloorFirstId + i, i + 1, player, players, cards);
				row["Clear"] = i < player.PvpExpeditionCleared ? "True" : "False";
				row["CountBuyBounes"] = PvpExpeditionBonusCount(player, i + 1);
			}
			return new JsonObject { ["opponents"] = new JsonArray(players, cards), ["timeout"] = 60 };
		}

		[Route("pvp/get_expedition_battle_data")]
		JsonNode PvpExpeditionData(JsonObject data, Player player, Session session)
		{
			return Ok(PvpExpeditionOpponents(player));
		}

		// the player's cards as the expedition's battles left them (pvp/set_expedition_battle_state)
		[Route("pvp/get_expedition_battle_state")]
		JsonNode PvpExpeditionState(JsonObject data, Player player, Session session)
		{
			return Ok(new JsonObject { ["state"] = PvpExpeditionStateRows(player) });
		}

		[Route("pvp/end_expedition_battle")]
		JsonNode PvpExpeditionEnd(JsonObject data, Player player, Session session)
		{
			return Ok(new JsonObject { ["records"] = new JsonArray(), ["timeout"] = 60 });
		}

		// A reset starts the tower again (its floor bonuses can be bought again) and pays for the floors cleared.
		[Route("pvp/reset_expedition_battle")]
		JsonNode PvpExpeditionReset(JsonObject data, Player player, Session session)
		{
			int silver = player.PvpExpeditionCleared * PvpFloorSilver, point = player.PvpExpeditionCleared * PvpFloorPoint;
			player.Silver += silver;
			player.PvpExpeditionPoint += point;
			player.PvpExpeditionCleared = 0;
			player.PvpExpeditionStates.Clear();
			player.PvpExpeditionBonuses.Clear();
			JsonObject reply = PvpExpeditionOpponents(player);
			reply["silver"] = silver;
			reply["expeditionpoint"] = point;
			return Ok(reply);
		}

		// ---- escort ----

		// the player's cart (self) and the carts out on the road (enemies): none are out
		// a cart's row as EscortPanelContents (the player's) and EscortItem (the road's) read it
		JsonObject PvpEscortRow(Player p)
		{
			JsonArray lead = p.PvpEscortTeam.Length > 0 ? PvpFindCard(p, p.PvpEscortTeam[0]) : null;
			return new JsonObject
			{
				["AccountID"] = p.Id, ["Name"] = p.Name, ["GuildName"] = "", ["Plyerlevel"] = p.Level, ["OnActivity"] = p.PvpEscortOut ? 1 : 0,
				["CarRandCount"] = p.PvpEscortRolls, ["CarType"] = p.PvpEscortCar,
				["EndTime"] = p.PvpEscortOut ? DateTimeOffset.FromUnixTimeSeconds(p.PvpEscortEnd).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : "",
				["MaxHP"] = p.PvpEscortMaxHp, ["CarHP"] = p.PvpEscortHp, ["power"] = p.PvpEscortPower,
				["CardID"] = lead == null ? "" : lead[1].GetValue<string>(), ["InfoID"] = lead == null ? 0 : PvpInt(lead[2]), ["CardLevel"] = lead == null ? 0 : PvpInt(lead[3]),
				["SurpassTimes"] = 0,
			};
		}

		// the player's cart, and the road: the other players' carts out (an arrived cart waits for its reward)
		[Route("pvp/get_escort_data")]
		JsonNode PvpEscortData(JsonObject data, Player player, Session session)
		{
			JsonArray road = new JsonArray(m_Players.Where(q => q != player && q.ServerId == player.ServerId && q.PvpEscortOut && q.PvpEscortEnd > Now())
				.Select(q => (JsonNode)PvpEscortRow(q)).ToArray());
			JsonArray self = new JsonArray(PvpEscortRow(player));
			return Ok(new JsonObject { ["isfinish"] = 0, ["usecount"] = PvpBlessingsOf(player.ServerId).Total, ["escortdata"] = new JsonArray(self, road), ["buffuser"] = PvpBlessingUser(player.ServerId) });
		}

		// the cards guarding the player's cart: none can guard another
		[Route("pvp/get_escort_def_card_state")]
		JsonNode PvpEscortDefCards(JsonObject data, Player player, Session session)
		{
			return Ok(new JsonObject { ["cardstate"] = new JsonArray((player.PvpEscortOut ? player.PvpEscortTeam : new string[0]).Select(id => (JsonNode)id).ToArray()) });
		}

		// the cards that attacked a cart today: each attacks once a day
		[Route("pvp/get_escort_attack_card_state")]
		JsonNode PvpEscortAttackCards(JsonObject data, Player player, Session session)
		{
			return Ok(new JsonObject { ["cardstate"] = new JsonArray(player.PvpEscortAttackers.Select(id => (JsonNode)id).ToArray()) });
		}

		// groupID, cardlist (the escort team), power, spcountlist (the guards of Table/BodyGuard taken): the cart goes
		// out for GameSetting CarGuardTime seconds with hit points of its power (at least 1000 a cart type, chosen)
		[Route("pvp/set_escort_start")]
		JsonNode PvpEscortStart(JsonObject data, Player player, Session session)
		{
			JsonArray cards = data["cardlist"] as JsonArray;
			string[] team = cards == null ? new string[0] : cards.Select(c => c == null ? "" : c.ToString()).ToArray();
			if (player.PvpEscortOut)
				return new JsonObject { ["result"] = false, ["error"] = 1, ["msg"] = "a cart is out already" };
			if (team.Length == 0 || string.IsNullOrEmpty(team[0]) || PvpFindCard(player, team[0]) == null)
				return new JsonObject { ["result"] = false, ["error"] = 0, ["msg"] = "no lead card" };
			JsonArray guards = data["spcountlist"] as JsonArray;
			player.PvpEscortOut = true;
			player.PvpEscortTeam = team;
			player.PvpEscortGuards = guards == null ? new int[0] : guards.Select(g => PvpInt(g)).ToArray();
			player.PvpEscortPower = (int)Long(data, "power");
			player.PvpEscortMaxHp = player.PvpEscortHp = Math.Max(player.PvpEscortPower, 1000 * (player.PvpEscortCar + 1));
			player.PvpEscortEnd = Now() + PvpSetting("CarGuardTime", 600);
			player.PvpEscortAttacks.Clear();
			return Ok(new JsonObject { ["error"] = 0 });
		}

		// targetid, member0-2: a cart on the road attacked by cards that have not attacked today; the cart's team as
		// the opponent
		[Route("pvp/set_escort_challenge")]
		JsonNode PvpEscortChallenge(JsonObject data, Player player, Session session)
		{
			Player target = PvpFind(Long(data, "targetid"));
			string[] members = { Text(data, "member0"), Text(data, "member1"), Text(data, "member2") };
			if (target == null || target == player || !target.PvpEscortOut || target.PvpEscortEnd <= Now() || target.PvpEscortHp <= 0)
				return new JsonObject { ["result"] = false, ["msg"] = "no such cart on the road", ["cards"] = new JsonArray() };
			if (members.All(string.IsNullOrEmpty) || members.Any(m => m.Length > 0 && (PvpFindCard(player, m) == null || player.PvpEscortAttackers.Contains(m))))
				return new JsonObject { ["result"] = false, ["msg"] = "these cards cannot attack", ["cards"] = new JsonArray() };
			player.PvpEscortAttackers.AddRange(members.Where(m => m.Length > 0));
			player.PvpEscortTarget = target.Id;
			JsonArray cards = new JsonArray();
			JsonObject row = new JsonObject { ["SaintLevel"] = target.SaintLevel, ["Name"] = target.Name, ["power"] = target.PvpEscortPower, ["Level"] = target.Level };
			for (int i = 0; i < 3; i++)
			{
				string id = i < target.PvpEscortTeam.Length ? target.PvpEscortTeam[i] : "";
				JsonArray card = string.IsNullOrEmpty(id) ? null : PvpFindCard(target, id);
				row["Member" + i] = card == null ? "" : id;
				if (card != null)
					cards.Add(PvpCardRow(target.Id, id, PvpInt(card[2]), PvpInt(card[3])));
			}
			row["securitypersonnel"] = new JsonArray(target.PvpEscortGuards.Select(g => (JsonNode)g).ToArray());
			return Ok(new JsonObject
			{
				["cards"] = cards, ["target"] = row, ["usecount"] = PvpBlessingsOf(player.ServerId).Total, ["carhp"] = target.PvpEscortHp, ["maxcarhp"] = target.PvpEscortMaxHp, ["cartype"] = target.PvpEscortCar,
			});
		}

		// GameSetting CarMoney: the silver a cart of that type carries
		int PvpEscortMoney(int carType)
		{
			JsonNode n;
			JsonArray money = m_GameSetting.TryGetValue("CarMoney", out n) ? n as JsonArray : null;
			return money == null || money.Count == 0 ? 0 : PvpInt(money[Math.Min(carType, money.Count - 1)]);
		}

		// the cart arrived: its silver, less the share its lost hit points took (GameSetting CarHPMoneyReward[1]);
		// the player may send another
		[Route("pvp/get_escort_car_reward")]
		JsonNode PvpEscortCarReward(JsonObject data, Player player, Session session)
		{
			if (!player.PvpEscortOut || player.PvpEscortEnd > Now())
				return new JsonObject { ["result"] = false, ["msg"] = "no cart has arrived", ["reward_silvercoin"] = 0, ["reward_item"] = new JsonArray() };
			int money = PvpEscortMoney(player.PvpEscortCar);
			double lostShare = player.PvpEscortMaxHp == 0 ? 0 : (player.PvpEscortMaxHp - player.PvpEscortHp) / (double)player.PvpEscortMaxHp;
			int silver = (int)(money * (1 - lostShare * PvpSettingRate("CarHPMoneyReward", 1)));
			player.Silver += silver;
			player.PvpEscortOut = false;
			player.PvpEscortTeam = new string[0];
			player.PvpEscortRolls = 0;
			player.PvpEscortCar = 0;
			return Ok(new JsonObject { ["reward_silvercoin"] = silver, ["reward_item"] = new JsonArray() });
		}

		// the attack's end: damage (at most the cart's hit points left) taken from the cart, and the attacker's silver as
		// the result shows it (PvpEscortAttackSilver); the cart's record keeps it
		[Route("pvp/get_escort_challenge_reward")]
		JsonNode PvpEscortChallengeReward(JsonObject data, Player player, Session session)
		{
			Player target = PvpFind(Long(data, "targetid"));
			if (target == null || target.Id != player.PvpEscortTarget || !target.PvpEscortOut)
				return new JsonObject { ["result"] = false, ["msg"] = "no attack on this cart", ["reward_silvercoin"] = 0, ["reward_item"] = new JsonArray() };
			player.PvpEscortTarget = 0;
			int damage = (int)Math.Max(0, Math.Min(target.PvpEscortHp, Long(data, "damage")));
			target.PvpEscortHp -= damage;
			int silver = PvpEscortAttackSilver(player, target, damage);
			player.Silver += silver;
			PvpEscortRecordAttack(player, target, Text(data, "member0"), damage, silver);
			return Ok(new JsonObject { ["reward_silvercoin"] = silver, ["reward_item"] = new JsonArray() });
		}

		double PvpSettingRate(string key, int index)
		{
			JsonNode n;
			JsonArray rates = m_GameSetting.TryGetValue(key, out n) ? n as JsonArray : null;
			return rates == null || rates.Count <= index ? 0 : rates[index].GetValue<double>();
		}

		[Route("pvp/get_escort_randomcar")]
		JsonNode PvpEscortRandomCar(JsonObject data, Player player, Session session)
		{
			if (player.PvpEscortRolls >= PvpEscortRollLimit)
				return new JsonObject { ["result"] = false, ["msg"] = "no rolls left today", ["count"] = player.PvpEscortRolls, ["cartype"] = player.PvpEscortCar };
			string[] prices = CardTableRows("MoreNum").FirstOrDefault(r => r[0] == "200101");
			int price = player.PvpEscortRolls == 0 || prices == null ? 0 : int.Parse(prices[Math.Min(player.PvpEscortRolls, prices.Length - 1)], CultureInfo.InvariantCulture);
			if (player.Gold < price)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough gold", ["count"] = player.PvpEscortRolls, ["cartype"] = player.PvpEscortCar };
			player.Gold -= price;
			player.PvpEscortRolls++;
			player.PvpEscortCar = Math.Min(PvpEscortCarTypes - 1, player.PvpEscortCar + new Random().Next(0, 2));
			return Ok(new JsonObject { ["count"] = player.PvpEscortRolls, ["cartype"] = player.PvpEscortCar });
		}

		// ---- cross-server PvP: one season, the player's own standing ----

		[Route("crossserver/pvp_get_data")]
		JsonNode PvpCrossData(JsonObject data, Player player, Session session)
		{
			// the squads saved on the team page (crossserver/pvp_save_group), before any the PvP team
			string[] team = player.CrossForward.Length + player.CrossRear.Length > 0 ? player.CrossForward.Concat(player.CrossRear).ToArray() : PvpTeam(player);
			JsonArray forward = new JsonArray(), rear = new JsonArray();
			for (int i = 0; i < 3; i++)
			{
				forward.Add(i < team.Length ? team[i] ?? "" : "");
				rear.Add(i + 3 < team.Length ? team[i + 3] ?? "" : "");
			}
			return Ok(new JsonObject
			{
				["season_data"] = new JsonObject
				{
					["season_id"] = 1, ["start_time"] = s_PvpSeasonStart.ToString("o"), ["end_time"] = s_PvpSeasonStart.AddDays(30).ToString("o"),
					["leaderboard_reward_id"] = 1,
				},
				["player_data"] = new JsonObject
				{
					["season_id"] = 1, ["score"] = player.CrossScore, ["win_count"] = player.CrossWins, ["lose_count"] = player.CrossLosses, ["group_power"] = player.PvpPower,
					["forward_group"] = forward.ToJsonString(), ["reaguard_group"] = rear.ToJsonString(),
				},
				["rank_data"] = new JsonObject(),
			});
		}

		// ---- friend duel invitations ----

		[Route("pvpInvite/send_invitation")]
		JsonNode PvpInviteSend(JsonObject data, Player player, Session session)
		{
			Player friend = PvpFind(Long(data, "friendId"));
			if (friend == null || friend == player)
				return new JsonObject { ["result"] = -1, ["msg"] = "no such player" };
			if (friend.PvpInviteFrom != 0 && friend.PvpInviteFrom != player.Id)
				return new JsonObject { ["result"] = 1, ["msg"] = "already invited" };
			friend.PvpInviteFrom = player.Id;
			player.PvpInviteTo = friend.Id;
			player.PvpInviteAnswer = 1;
			return new JsonObject { ["result"] = 0, ["msg"] = "" };
		}

		// 1 while the friend has not answered, 0 accepted, 2 refused
		[Route("pvpInvite/wait_response")]
		JsonNode PvpInviteWait(JsonObject data, Player player, Session session)
		{
			if (player.PvpInviteTo == 0 || player.PvpInviteTo != Long(data, "friendId"))
				return new JsonObject { ["result"] = -1, ["msg"] = "no invitation", ["back_friendId"] = Text(data, "friendId") };
			// the friend asked about, which the client matches with the invitation it waits on
			return new JsonObject { ["result"] = player.PvpInviteAnswer, ["msg"] = "", ["back_friendId"] = Text(data, "friendId") };
		}

		[Route("pvpInvite/send_cancel")]
		JsonNode PvpInviteCancel(JsonObject data, Player player, Session session)
		{
			Player friend = PvpFind(player.PvpInviteTo);
			if (friend != null && friend.PvpInviteFrom == player.Id)
				friend.PvpInviteFrom = 0;
			player.PvpInviteTo = 0;
			return new JsonObject { ["result"] = 0, ["msg"] = "" };
		}

		[Route("pvpInvite/ask_invitation")]
		JsonNode PvpInviteAsk(JsonObject data, Player player, Session session)
		{
			return new JsonObject { ["result"] = player.PvpInviteFrom != 0, ["invitorId"] = player.PvpInviteFrom == 0 ? "" : player.PvpInviteFrom.ToString(CultureInfo.InvariantCulture), ["msg"] = "" };
		}

		[Route("pvpInvite/invited_response")]
		JsonNode PvpInviteAnswer(JsonObject data, Player player, Session session)
		{
			Player invitor = PvpFind(Long(data, "invitorId"));
			if (invitor == null || player.PvpInviteFrom != invitor.Id)
				return new JsonObject { ["result"] = -1, ["msg"] = "no invitation" };
			player.PvpInviteFrom = 0;
			string answer = Text(data, "backResponse");
			invitor.PvpInviteAnswer = answer == "true" || answer == "1" ? 0 : 2;
			return new JsonObject { ["result"] = 0, ["msg"] = "" };
		}

		// ---- battle replays ----

		// the round key as sent: an object, or its JSON text
		static JsonObject PvpRoundKey(JsonNode node)
		{
			if (node is JsonObject)
				return (JsonObject)node;
			try
			{
				return JsonNode.Parse(node == null ? "{}" : node.ToString()) as JsonObject ?? new JsonObject();
			}
			catch (Exception)
			{
				return new JsonObject();
			}
		}

		// a fight's recording is looked up by the fight (rule, both players, lock time): the upload's key names the
		// battle's level and last round, the listing's the ladder and the first round
		static string PvpReplayKey(JsonObject key)
		{
			return string.Join("|", Long(key, "type"), Long(key, "player_id"), Long(key, "opponent_id"), Text(key, "lock_time"));
		}

		[Route("record/get_fighting_record_frames")]
		JsonNode PvpReplayFrames(JsonObject data, Player player, Session session)
		{
			string frames;
			if (!m_PvpReplays.TryGetValue(PvpReplayKey(data), out frames))
				return new JsonObject { ["result"] = false, ["frame_all"] = "", ["gameExc"] = "no such record", ["exception"] = "" };
			return Ok(new JsonObject { ["frame_all"] = frames, ["gameExc"] = "", ["exception"] = "" });
		}

		// ---- worship: once a day per player of the top ten; Table/WorshipPoint by the target's rank gives the
		// worshipper points and the target gold (up to the day's limit) ----

		int[] PvpTableRow(string table, int id)
		{
			string file = Directory.Exists(m_TablesFolder) ? Directory.GetFiles(m_TablesFolder, table + ".*").FirstOrDefault() : null;
			if (file == null)
				return null;
			foreach (string raw in File.ReadAllLines(file))
			{
				string[] cells = raw.Trim().Split(',');
				int first;
				if (cells.Length > 1 && int.TryParse(cells[0], out first) && first == id)
					return cells.Select(c => { int v; int.TryParse(c, NumberStyles.Integer, CultureInfo.InvariantCulture, out v); return v; }).ToArray();
			}
			return null;
		}

		[Route("pvp/rank_battle_worshiper")]
		JsonNode PvpWorship(JsonObject data, Player player, Session session)
		{
			long target = Long(data, "targetid");
			int rank = PvpLadder(player).IndexOf(target) + 1;
			int[] row = rank > 0 ? PvpTableRow("WorshipPoint", rank) : null;
			if (target == player.Id || row == null)
				return new JsonObject { ["result"] = false, ["msg"] = "not in the top list" };
			if (!player.PvpWorshipped.Add(target))
				return new JsonObject { ["result"] = false, ["msg"] = "already worshipped today" };
			player.PvpPoint += row[3];
			Player owner = PvpIsRival(target) ? null : PvpFind(target);
			if (owner != null)
			{
				int gold = Math.Max(0, Math.Min(row[1], row[2] - owner.PvpWorshipGold));
				owner.PvpWorshipGold += gold;
				owner.Gold += gold;
			}
			return Ok(new JsonObject { ["point"] = player.PvpPoint });
		}

		// ---- bounty challenge ----

		// no card of the bounty list is being challenged
		[Route("pvp/get_rank_battle_money_surpass_data")]
		JsonNode PvpBountyState(JsonObject data, Player player, Session session)
		{
			return Ok(new JsonObject { ["surpass_state"] = new JsonArray() });
		}

		// the player's bounty fights: none are kept
		[Route("pvp/get_pvp_money_record")]
		JsonNode PvpBountyRecord(JsonObject data, Player player, Session session)
		{
			return Ok(new JsonObject { ["record"] = new JsonArray(new JsonArray(), new JsonArray(), new JsonArray()) });
		}

		// more challenges today, for gold: Table/MoreNum row 200003 prices the n-th reset
		[Route("pvp/reset_battle_challenge_money")]
		JsonNode PvpBountyReset(JsonObject data, Player player, Session session)
		{
			int[] prices = PvpTableRow("MoreNum", 200003);
			if (prices == null)
				return new JsonObject { ["result"] = false, ["msg"] = "no price" };
			int cost = prices[Math.Min(player.PvpBountyResets + 1, prices.Length - 1)];
			if (player.Gold < cost)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough gold" };
			player.Gold -= cost;
			player.PvpBountyResets++;
			player.PvpBountyDaily = 0;
			return new JsonObject { ["result"] = true, ["msg"] = "ok" };
		}

		// ---- the PvP shops: Table/PVPShop rows (id, type, time, probability, group, card, name, amount, target, price)
		// bought with the points of their mode ----

		// PlayerAttr.Kind.pvpPoint at login: the points of the modes by their shop type (the guild's, 4, come with the
		// player's data as GuildCoin)
		const int AttrPvpPoint = 9;

		static void AddPvpAttrs(Player p, JsonObject attr)
		{
			JsonObject points = new JsonObject();
			foreach (int type in new[] { 1, 2, 3, 5 })
				points[type.ToString(CultureInfo.InvariantCulture)] = new JsonArray(PvpShopPoints(p, type));
			attr[AttrPvpPoint.ToString(CultureInfo.InvariantCulture)] = points;
		}

		// the points a shop type (PvpShopType 1 ladder, 2 expedition, 3 bounty, 4 guild, 5 real-time) sells for
		static ref int PvpShopPoints(Player p, int type)
		{
			switch (type)
			{
				case 1: return ref p.PvpPoint;
				case 2: return ref p.PvpExpeditionPoint;
				case 3: return ref p.PvpBountyCoin;
				case 4: return ref p.GuildPoint;
				default: return ref p.RtPoint;
			}
		}

		[Route("pvp/buy")]
		JsonNode PvpShopBuy(JsonObject data, Player player, Session session)
		{
			int type = (int)Long(data, "type"), id = (int)Long(data, "id");
			int[] row = PvpTableRow("PVPShop", id);
			if (row == null || row[1] != type || type < 1 || type > 5)
				return new JsonObject { ["result"] = false, ["msg"] = "no such item" };
			ref int points = ref PvpShopPoints(player, type);
			int price = row[9];
			if (points < price)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough points" };
			points -= price;
			int bought;
			player.PvpShopBought.TryGetValue(id, out bought);
			player.PvpShopBought[id] = bought + 1;
			JsonArray cards = new JsonArray();
			for (int i = 0; i < Math.Max(1, row[7]); i++)
			{
				AddCard(player, row[5]);
				// the card as stored text reads it (CardJson reads numbers parsed from JSON)
				cards.Add(CardJson((JsonArray)JsonNode.Parse(player.Cards[player.Cards.Count - 1].ToJsonString())));
			}
			return Ok(new JsonObject { ["point"] = points, ["cards"] = cards });
		}

		// a new choice of goods for the shop's points, for gold when asked (manual): Table/MoreNum rows 200001 (the ladder's and
		// the other shops) and 200002 (expedition shop) price the n-th reset
		[Route("pvp/reset_shop")]
		JsonNode PvpShopReset(JsonObject data, Player player, Session session)
		{
			int type = (int)Long(data, "type");
			if (type < 1 || type > 5)
				return new JsonObject { ["result"] = false, ["msg"] = "no such shop" };
			int resets;
			player.PvpShopResets.TryGetValue(type, out resets);
			if (data["manual"] != null && data["manual"].ToJsonString() == "true")
			{
				int[] prices = PvpTableRow("MoreNum", type == 2 ? 200002 : 200001);
				int cost = prices == null ? 0 : prices[Math.Min(resets + 1, prices.Length - 1)];
				if (player.Gold < cost)
					return new JsonObject { ["result"] = false, ["msg"] = "not enough gold" };
				player.Gold -= cost;
				player.PvpShopResets[type] = ++resets;
			}
			foreach (int id in player.PvpShopBought.Keys.ToList())
			{
				int[] row = PvpTableRow("PVPShop", id);
				if (row != null && row[1] == type)
					player.PvpShopBought.Remove(id);
			}
			return Ok(new JsonObject
			{
				["point"] = PvpShopPoints(player, type), ["resetCount"] = resets, ["groupId"] = 1,
				["deadline"] = DateTimeOffset.Now.Date.AddDays(1).ToString("o"), ["goldcoin"] = player.Gold,
			});
		}

		// ---- bounty challenge: Table/BountyRule rows (stage, bet, ...) name the stages; three rivals a stage ----

		const int PvpBountyRivals = 3, PvpBountyDailyLimit = 5;
		// the bounty page's coins for gold (store/purchase): NormalShop row 20006, a day up to the VIP row's maxBountyCoinPurchase
		const int PvpBountyCoinShopId = 20006, PvpBountyCoinVipColumn = 26;

		// the rivals of a stage (targetaccountid is the stage)
		[Route("pvp/rank_battle_money_select_target")]
		JsonNode PvpBountyTargets(JsonObject data, Player player, Session session)
		{
			int stage = (int)Long(data, "targetaccountid");
			if (PvpTableRow("BountyRule", stage) == null)
				return new JsonObject { ["result"] = false, ["msg"] = "no such stage" };
			JsonArray records = (JsonArray)PvpTeams(Enumerable.Range(PvpRivalFirstId, PvpBountyRivals).Select(i => (long)i), player);
			foreach (JsonNode row in (JsonArray)records[0])
				row["Clear"] = stage <= player.PvpBountyPassed;
			foreach (JsonNode card in (JsonArray)records[1])
			{
				card["GotTime"] = NowText();
				card["Owner"] = card["AccountID"].ToJsonString();
			}
			return Ok(new JsonObject { ["records"] = records });
		}

		// a fight of a stage: the stage's bet is staked from the bounty coins
		[Route("pvp/rank_battle_challenge_money")]
		JsonNode PvpBountyChallenge(JsonObject data, Player player, Session session)
		{
			int stage = (int)Long(data, "targetaccountid");
			long target = Long(data, "targetid");
			int[] rule = PvpTableRow("BountyRule", stage);
			if (rule == null || target < PvpRivalFirstId || target >= PvpRivalFirstId + PvpBountyRivals)
				return new JsonObject { ["result"] = false, ["msg"] = "no such target", ["error"] = 0 };
			if (player.PvpBountyDaily >= PvpBountyDailyLimit)
				return new JsonObject { ["result"] = false, ["msg"] = "no challenges left today", ["error"] = 0 };
			if (player.PvpBountyCoin < rule[1])
				return new JsonObject { ["result"] = false, ["msg"] = "not enough coins", ["error"] = 1 };
			player.PvpBountyCoin -= rule[1];
			player.PvpBountyDaily++;
			player.PvpBountyStage = stage;
			player.PvpBountyTarget = target;
			return new JsonObject { ["result"] = true, ["msg"] = "ok" };
		}

		// the fight's end: a win pays back twice the bet and passes the stage
		[Route("pvp/rank_battle_result_money")]
		JsonNode PvpBountyResult(JsonObject data, Player player, Session session)
		{
			int stage = (int)Long(data, "level");
			int[] rule = PvpTableRow("BountyRule", stage);
			if (rule == null || stage != player.PvpBountyStage)
				return new JsonObject { ["result"] = false, ["msg"] = "no fight" };
			player.PvpBountyStage = 0;
			if (Long(data, "result") == 1)
			{
				player.PvpBountyCoin += 2 * rule[1];
				player.PvpBountyWins++;
				player.PvpBountyPassed = Math.Max(player.PvpBountyPassed, stage);
			}
			return Ok(new JsonObject { ["point"] = player.PvpBountyCoin, ["passlevel"] = player.PvpBountyPassed });
		}

		// ---- cross-server PvP: the players of every server who saved a team meet; 2 fights a day, more for gold ----

		const int PvpCrossDaily = 2, PvpCrossWinScore = 20, PvpCrossLoseScore = 5;

		static string[] PvpIds(JsonObject data, string key)
		{
			string text = Text(data, key);
			return string.IsNullOrEmpty(text) ? new string[0] : JsonNode.Parse(text).AsArray().Select(n => n.GetValue<string>()).ToArray();
		}

		[Route("crossserver/pvp_save_group")]
		JsonNode PvpCrossSaveGroup(JsonObject data, Player player, Session session)
		{
			string[] forward = PvpIds(data, "for_card_ids"), rear = PvpIds(data, "rea_card_ids");
			// an empty place comes as ""
			if (forward.Length + rear.Length == 0 || forward.Concat(rear).Any(id => id != "" && PvpFindCard(player, id) == null))
				return new JsonObject { ["result"] = false, ["msg"] = "no such card" };
			player.CrossForward = forward;
			player.CrossRear = rear;
			player.CrossPower = Long(data, "power");
			return new JsonObject { ["result"] = true, ["msg"] = "ok" };
		}

		[Route("crossserver/pvp_challenge")]
		JsonNode PvpCrossChallenge(JsonObject data, Player player, Session session)
		{
			if (player.CrossDaily >= PvpCrossDaily + player.CrossBought)
				return new JsonObject { ["result"] = false, ["msg"] = "no fights left today" };
			long power = Long(data, "update_power");
			if (power >= 0)
				player.CrossPower = power;
			// a rival whose squads are whole (the client finds each of their ids among the rival's cards)
			Player target = m_Players.Where(q => q != player && q.CrossForward.Length + q.CrossRear.Length > 0 && !q.CrossForward.Concat(q.CrossRear).Contains(""))
				.OrderBy(q => Math.Abs(q.CrossScore - player.CrossScore)).FirstOrDefault();
			if (target == null)
				return Ok(new JsonObject { ["search_no_target"] = true, ["target_data"] = new JsonObject(), ["target_battle_group"] = new JsonObject(), ["target_cards"] = new JsonArray() });
			player.CrossDaily++;
			player.CrossTarget = target.Id;
			JsonArray cards = new JsonArray();
			foreach (string id in target.CrossForward.Concat(target.CrossRear).Where(id => id != ""))
				cards.Add(PvpCrossCard(target, PvpFindCard(target, id)));
			return Ok(new JsonObject
			{
				["search_no_target"] = false,
				["target_data"] = new JsonObject { ["account_id"] = target.Id, ["name"] = target.Name, ["score"] = target.CrossScore },
				["target_battle_group"] = new JsonObject
				{
					["season_id"] = 1, ["military_saint_level"] = 1,
					["forward_group"] = new JsonArray(target.CrossForward.Select(i => (JsonNode)i).ToArray()).ToJsonString(),
					["reaguard_group"] = new JsonArray(target.CrossRear.Select(i => (JsonNode)i).ToArray()).ToJsonString(),
				},
				["target_cards"] = cards,
			});
		}

		// one card as the client's Pvp.ReadCrossPvpCard reads it
		static JsonObject PvpCrossCard(Player owner, JsonArray c)
		{
			JsonObject o = new JsonObject
			{
				["account_id"] = owner.Id, ["card_id"] = c[1].GetValue<string>(), ["info_id"] = PvpInt(c[2]), ["level"] = PvpInt(c[3]), ["exp"] = PvpInt(c[4]),
				["skillExp1"] = 0, ["skillExp2"] = 0, ["surpassTimes"] = 0, ["amount"] = 1, ["totemSkillID"] = 0, ["totemSkillLv"] = 0,
				["owner"] = owner.Id.ToString(CultureInfo.InvariantCulture), ["equipEnchantValue"] = "", ["totemSkillValue"] = "", ["friendskill"] = "",
			};
			for (int i = 1; i <= 10; i++)
				o["skillLevel" + i] = 1;
			for (int i = 1; i <= 3; i++)
				o["equipment" + i] = "";
			for (int i = 1; i <= 6; i++)
				o["totem" + i] = "";
			for (int i = 1; i <= 8; i++)
				o["shield" + i] = "";
			return o;
		}

		JsonObject PvpCrossEntry(Player q, int rank)
		{
			return new JsonObject
			{
				["server_id"] = q.ServerId, ["account_id"] = q.Id, ["name"] = q.Name, ["power"] = q.CrossPower, ["score"] = q.CrossScore,
				["rank"] = rank, ["pvp_class"] = 1, ["pvp_group"] = 1, ["win_count"] = q.CrossWins, ["lose_count"] = q.CrossLosses,
			};
		}

		List<Player> PvpCrossBoard()
		{
			return m_Players.Where(q => q.CrossForward.Length + q.CrossRear.Length > 0).OrderByDescending(q => q.CrossScore).ToList();
		}

		// win 0 is a victory (as the client sends it)
		[Route("crossserver/pvp_result")]
		JsonNode PvpCrossResult(JsonObject data, Player player, Session session)
		{
			if (player.CrossTarget == 0)
				return new JsonObject { ["result"] = false, ["msg"] = "no fight" };
			player.CrossTarget = 0;
			if (Long(data, "win") == 0)
			{
				player.CrossWins++;
				player.CrossScore += PvpCrossWinScore;
			}
			else
			{
				player.CrossLosses++;
				player.CrossScore = Math.Max(0, player.CrossScore - PvpCrossLoseScore);
			}
			return Ok(new JsonObject { ["self_leaderboard"] = PvpCrossEntry(player, PvpCrossBoard().IndexOf(player) + 1), ["daily_count"] = player.CrossDaily });
		}

		// leaving the search or the fight counts as a loss
		[Route("crossserver/pvp_give_up")]
		JsonNode PvpCrossGiveUp(JsonObject data, Player player, Session session)
		{
			if (player.CrossTarget != 0)
			{
				player.CrossTarget = 0;
				player.CrossLosses++;
				player.CrossScore = Math.Max(0, player.CrossScore - PvpCrossLoseScore);
			}
			return new JsonObject { ["result"] = true, ["msg"] = "ok" };
		}

		// one more fight today for GameSetting ResetPvpCooldownCost gold
		[Route("crossserver/pvp_buy_count")]
		JsonNode PvpCrossBuyCount(JsonObject data, Player player, Session session)
		{
			int cost = PvpSetting("ResetPvpCooldownCost", 0);
			if (player.Gold < cost)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough gold" };
			player.Gold -= cost;
			player.CrossBought++;
			return Ok(new JsonObject { ["buy_count"] = player.CrossBought });
		}

		// the season's standings, by server
		[Route("crossserver/pvp_get_leaderboard_data")]
		JsonNode PvpCrossLeaderboard(JsonObject data, Player player, Session session)
		{
			List<Player> board = PvpCrossBoard();
			JsonObject servers = new JsonObject();
			for (int i = 0; i < board.Count; i++)
			{
				string key = board[i].ServerId.ToString(CultureInfo.InvariantCulture);
				if (servers[key] == null)
					servers[key] = new JsonArray();
				servers[key].AsArray().Add(PvpCrossEntry(board[i], i + 1));
			}
			int mine = board.IndexOf(player);
			return Ok(new JsonObject { ["is_now"] = true, ["leaderboard_data"] = servers, ["self_data"] = mine < 0 ? new JsonObject() : PvpCrossEntry(player, mine + 1) });
		}

		// ---- leaderboards ----

		// the players of the server by the power of their PvP team
		[Route("pvp/get_player_leaderboard_data")]
		JsonNode PvpPowerLeaderboard(JsonObject data, Player player, Session session)
		{
			JsonArray rows = new JsonArray();
			int rank = 0;
			foreach (Player q in m_Players.Where(q => q.ServerId == player.ServerId).OrderByDescending(q => q.PvpPower))
				rows.Add(new JsonObject { ["rankId"] = ++rank, ["AccountID"] = q.Id, ["Name"] = q.Name, ["Power"] = q.PvpPower, ["GuildName"] = "" });
			return Ok(new JsonObject { ["leaderboarddata"] = rows, ["playerleader"] = new JsonArray() });
		}

		// the first card of a leaderboard row's team, as RBJsonData.ReadPlayerData reads it
		JsonObject PvpLeaderCard(long id, Player viewer)
		{
			JsonArray players = new JsonArray(), cards = new JsonArray();
			PvpEntry(id, 0, viewer, players, cards);
			JsonObject card = cards.Count > 0 ? (JsonObject)cards[0].DeepClone() : new JsonObject { ["AccountID"] = id };
			card["Owner"] = "";
			return card;
		}

		// pvp_type 8 (the client's OneByOne): the ladder's top ten and the player, with their wins as challengers; 3: the bounty's coins
		[Route("pvp/get_pvp_leaderboard_data")]
		JsonNode PvpLeaderboard(JsonObject data, Player player, Session session)
		{
			int type = (int)Long(data, "pvp_type");
			List<long> ladder = PvpLadder(player);
			List<KeyValuePair<long, int>> board;
			if (type == 8)
				board = ladder.Select((id, i) => new KeyValuePair<long, int>(id, i + 1)).Where(e => e.Value <= PvpRivalCount || e.Key == player.Id).ToList();
			else if (type == 3)
				board = m_Players.Where(q => q.ServerId == player.ServerId).OrderByDescending(q => q.PvpBountyCoin).Select((q, i) => new KeyValuePair<long, int>(q.Id, i + 1)).ToList();
			else
				return new JsonObject { ["result"] = false, ["msg"] = "no such board" };
			JsonArray rows = new JsonArray(), leaders = new JsonArray(), unused = new JsonArray();
			foreach (KeyValuePair<long, int> e in board)
			{
				JsonObject entry = PvpEntry(e.Key, e.Value, player, new JsonArray(), unused);
				Player owner = PvpIsRival(e.Key) ? null : PvpFind(e.Key);
				rows.Add(new JsonObject
				{
					["rankId"] = e.Value, ["AccountID"] = e.Key, ["Name"] = entry["Name"].DeepClone(), ["Power"] = entry["PvpPower"].DeepClone(),
					["WinCount"] = type == 3 ? (owner == null ? 0 : owner.PvpBountyWins) : m_PvpRecords.Count(r => (long)r[0] == e.Key && (bool)r[4]), ["Point"] = owner == null ? 0 : owner.PvpBountyCoin,
				});
				leaders.Add(PvpLeaderCard(e.Key, player));
			}
			return Ok(new JsonObject { ["leaderboarddata"] = rows, ["playerleader"] = leaders });
		}

		// type 0: the guilds by their members' team power; 1: by guild level
		[Route("pvp/get_guild_leaderboard_data")]
		JsonNode PvpGuildLeaderboard(JsonObject data, Player player, Session session)
		{
			bool byLevel = Long(data, "type") == 1;
			Func<Guild, long> power = g => g.Members.Sum(m => { Player q = PvpFind(m); return q == null ? 0L : q.PvpPower; });
			JsonArray rows = new JsonArray(), flags = new JsonArray();
			int rank = 0;
			foreach (Guild g in m_Guilds.OrderByDescending(g => byLevel ? g.Level : power(g)))
			{
				Player master = PvpFind(g.Master);
				rows.Add(new JsonObject
				{
					["RankId"] = ++rank, ["GuildID"] = g.Id, ["GuildName"] = g.Name, ["MasterID"] = g.Master, ["MasterName"] = master == null ? "" : master.Name,
					["TotalPower"] = power(g), ["GuildBuildLevel"] = g.Level,
				});
				flags.Add(new JsonObject { ["GuildID"] = g.Id, ["FlagUp"] = g.FlagUp ?? "", ["FlagMid"] = g.FlagMid ?? "", ["FlagDown"] = g.FlagDown ?? "" });
			}
			return Ok(new JsonObject { ["leaderboarddata"] = rows, ["guildflag"] = flags });
		}

		// the lucky roulette's board (activity_type of the client's ActivityType.Roulette): the players by the points
		// their spins won, while the roulette runs
		[Route("pvp/get_activity_leaderboard_data")]
		JsonNode PvpActivityLeaderboard(JsonObject data, Player player, Session session)
		{
			if (RunningRoulette() == null)
				return new JsonObject { ["result"] = false, ["msg"] = "no event" };
			JsonArray rows = new JsonArray(), leaders = new JsonArray();
			int rank = 0;
			foreach (Player q in m_Players.Where(q => q.ServerId == player.ServerId && q.RouletteCoin > 0).OrderByDescending(q => q.RouletteCoin))
			{
				rows.Add(new JsonObject { ["rankId"] = ++rank, ["AccountID"] = q.Id, ["Name"] = q.Name, ["Power"] = q.PvpPower, ["Point"] = q.RouletteCoin, ["GuildName"] = "" });
				leaders.Add(PvpLeaderCard(q.Id, player));
			}
			return Ok(new JsonObject { ["leaderboarddata"] = rows, ["playerleader"] = leaders });
		}
	}
}
