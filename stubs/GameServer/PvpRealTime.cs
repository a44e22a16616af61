// Stands in for the game server's real-time ranked PvP routes: the season's rounds (up to 6 wins or 3 losses a
// round, one ticket a round), the opponent the server hands out (another player of the server with a team, else a
// ladder rival), results, giving up, the round's reward (Table/BigPVP_Reward), bought tickets (Table/MoreNum row
// 200005), the season's leaderboard and the players a player may not meet again.
//
// Chosen values: a win gives 20 season points and a loss takes 10 (not below 0); the class is 10 minus a step for
// each 100 points (1 at best); limits are those of the client's VIP level 0 row: 3 tickets a day, 1 bought.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Player
	{
		// the real-time round: its wins and losses, open (1), given up (0) or none (-1); the season's points,
		// today's tickets used and bought, the opponent of the fight under way and the fights fought
		public int RtWins, RtLosses, RtOnChallenge = -1, RtPoint, RtTickets, RtBought;
		public long RtTarget;
		public string RtTargetName = "";
		public List<object[]> RtRecords = new List<object[]>();
	}

	public sealed partial class Server
	{
		const int RtMaxWin = 6, RtMaxLose = 3, RtWinPoint = 20, RtLosePoint = 10, RtTicketsDaily = 3, RtTicketsBuyable = 1;
		const int RtBattleRewardGroup = 1, RtLeaderboardRewardGroup = 2;

		static int RtClass(int point)
		{
			return Math.Max(1, 10 - point / 100);
		}

		// the player's place among the server's players with season points (0 without points)
		int RtRank(Player p)
		{
			if (p.RtPoint <= 0)
				return 0;
			return m_Players.Count(q => q.ServerId == p.ServerId && q.RtPoint > p.RtPoint) + 1;
		}

		JsonObject RtLeaderRow(Player p)
		{
			return new JsonObject
			{
				["AccountID"] = p.Id, ["Name"] = p.Name, ["Power"] = p.PvpPower, ["Point"] = p.RtPoint, ["Rank"] = RtRank(p),
				["PVPClass"] = RtClass(p.RtPoint), ["PVPGroup"] = 1,
			};
		}

		// the fights as an object keyed by their order (the client walks its values)
		JsonObject RtRecordRows(Player p)
		{
			JsonObject rows = new JsonObject();
			for (int i = 0; i < p.RtRecords.Count; i++)
			{
				object[] r = p.RtRecords[i];
				rows[i.ToString()] = new JsonObject { ["Account"] = HexUtf8((string)r[0]), ["Target"] = HexUtf8((string)r[1]), ["Win"] = (int)r[2] };
			}
			return rows;
		}

		[Route("pvp/rank_battle_data_realtime")]
		JsonNode RtData(JsonObject data, Player player, Session session)
		{
			JsonObject battle = new JsonObject();
			if (player.RtOnChallenge != -1)
				battle = new JsonObject
				{
					["WinCount"] = player.RtWins, ["LoseCount"] = player.RtLosses, ["Onchallenge"] = player.RtOnChallenge,
					["Message"] = new JsonObject { ["Season"] = 1, ["BattleRewardID"] = RtBattleRewardGroup },
				};
			JsonObject leader = RtLeaderRow(player);
			return Ok(new JsonObject
			{
				["seasondata"] = new JsonObject
				{
					["LeaderboardRewardID"] = RtLeaderboardRewardGroup, ["BattleRewardID"] = RtBattleRewardGroup, ["Season"] = 1,
					["StartTime"] = s_PvpSeasonStart.ToString("o"), ["EndTime"] = s_PvpSeasonStart.AddDays(30).ToString("o"),
				},
				["record"] = RtRecordRows(player),
				["leaderboarddata"] = new JsonObject { ["PVPClass"] = leader["PVPClass"].DeepClone(), ["Point"] = player.RtPoint, ["Rank"] = leader["Rank"].DeepClone(), ["PVPGroup"] = 1 },
				["realtimeticket"] = player.RtTickets,
				["battledata"] = battle,
			});
		}

		[Route("pvp/rank_battle_record_realtime")]
		JsonNode RtRecord(JsonObject data, Player player, Session session)
		{
			return Ok(new JsonObject { ["record"] = RtRecordRows(player) });
		}

		// A fight of the round: a new round takes a ticket. The opponent is another player of the server with a
		// team of three, else the ladder's first rival (a copy of the player's own team).
		[Route("pvp/rank_battle_challenge_realtime")]
		JsonNode RtChallenge(JsonObject data, Player player, Session session)
		{
			if (player.RtOnChallenge != 1)
			{
				if (player.RtTickets >= RtTicketsDaily + player.RtBought)
					return new JsonObject { ["result"] = false, ["msg"] = "no tickets left today" };
				player.RtTickets++;
				player.RtOnChallenge = 1;
				player.RtWins = player.RtLosses = 0;
			}
			Player opponent = m_Players.Where(q => q != player && q.ServerId == player.ServerId
				&& PvpTeam(q).Count(id => !string.IsNullOrEmpty(id) && PvpFindCard(q, id) != null) >= 3)
				.OrderBy(q => Math.Abs(q.RtPoint - player.RtPoint)).FirstOrDefault();
			long target = opponent != null ? opponent.Id : PvpRivalFirstId;
			JsonArray players = new JsonArray(), cards = new JsonArray();
			JsonObject row = PvpEntry(target, 0, player, players, cards);
			player.RtTarget = target;
			player.RtTargetName = row["Name"].GetValue<string>();
			JsonObject leader = RtLeaderRow(player);
			return Ok(new JsonObject
			{
				["target"] = new JsonObject
				{
					["AccountID"] = target, ["Name"] = player.RtTargetName, ["Point"] = opponent != null ? opponent.RtPoint : 0,
					["Rank"] = opponent != null ? RtRank(opponent) : 0, ["PVPClass"] = RtClass(opponent != null ? opponent.RtPoint : 0), ["militarySaintLevel"] = 1,
				},
				["records"] = cards,
				["leaderboarddata"] = new JsonObject { ["PVPClass"] = leader["PVPClass"].DeepClone(), ["Point"] = player.RtPoint, ["Rank"] = leader["Rank"].DeepClone() },
				["contactInfo"] = "",
			});
		}

		// the opponent met (found on the network or the server's own): no helper comes along
		[Route("pvp/rank_battle_challenge_realtime_player_vs_player")]
		JsonNode RtChallengePlayer(JsonObject data, Player player, Session session)
		{
			long id = Long(data, "opponent_id");
			Player opponent = PvpFind(id);
			if (opponent != null)
			{
				player.RtTarget = id;
				player.RtTargetName = opponent.Name;
			}
			return Ok(new JsonObject { ["contactInfo"] = "" });
		}

		[Route("pvp/rank_battle_result_realtime")]
		JsonNode RtResult(JsonObject data, Player player, Session session)
		{
			if (player.RtOnChallenge != 1)
				return new JsonObject { ["result"] = false, ["msg"] = "no round under way", ["win"] = 0 };
			int win = Long(data, "win") == 1 ? 1 : 0;
			if (win == 1)
			{
				player.RtWins++;
				player.RtPoint += RtWinPoint;
			}
			else
			{
				player.RtLosses++;
				player.RtPoint = Math.Max(0, player.RtPoint - RtLosePoint);
			}
			player.RtRecords.Add(new object[] { player.Name, player.RtTargetName, win });
			player.RtTarget = 0;
			return Ok(new JsonObject { ["win"] = win });
		}

		// giving up ends the round where it stands: its reward can then be taken
		[Route("pvp/rank_battle_giveup_realtime")]
		JsonNode RtGiveUp(JsonObject data, Player player, Session session)
		{
			if (player.RtOnChallenge != 1)
				return new JsonObject { ["result"] = false, ["msg"] = "no round under way" };
			player.RtOnChallenge = 0;
			return Ok();
		}

		// the finished round's reward: the Table/BigPVP_Reward row of its wins; the round is then closed
		[Route("pvp/rank_battle_getreward_realtime")]
		JsonNode RtGetReward(JsonObject data, Player player, Session session)
		{
			bool finished = player.RtOnChallenge == 0 || player.RtWins >= RtMaxWin || player.RtLosses >= RtMaxLose;
			if (player.RtOnChallenge == -1 || !finished)
				return new JsonObject { ["result"] = false, ["msg"] = "the round is not over" };
			string[] row = CardTableRows("BigPVP_Reward").FirstOrDefault(r => r.Length > 13 && r[0] == RtBattleRewardGroup.ToString() && r[2] == player.RtWins.ToString());
			Func<int, int> col = i => row != null && row.Length > i && int.TryParse(row[i], out int v) ? v : 0;
			int silver = col(6), gold = col(7), realtimeCoin = col(13);
			player.Silver += silver;
			player.Gold += gold;
			player.RtWins = player.RtLosses = 0;
			player.RtOnChallenge = -1;
			return Ok(new JsonObject
			{
				["reward"] = new JsonObject
				{
					["rewardgold"] = gold, ["rewardcoin"] = silver, ["pvppoint"] = 0, ["experditionpoint"] = 0, ["money"] = 0,
					["realtimecoin"] = realtimeCoin, ["realtimepoint"] = player.RtPoint, ["rewarditem"] = new JsonArray(),
				},
				["rewardid"] = RtBattleRewardGroup, ["selfclass"] = RtClass(player.RtPoint),
			});
		}

		// one more ticket for gold, at the price the client read from Table/MoreNum row 200005
		[Route("pvp/rank_battle_buytick_realtime")]
		JsonNode RtBuyTicket(JsonObject data, Player player, Session session)
		{
			int price = (int)Long(data, "spendmoney");
			if (player.RtBought >= RtTicketsBuyable)
				return new JsonObject { ["result"] = false, ["msg"] = "no more tickets to buy today", ["gold"] = player.Gold };
			if (price <= 0 || player.Gold < price)
				return new JsonObject { ["result"] = false, ["msg"] = "not enough gold", ["gold"] = player.Gold };
			player.Gold -= price;
			player.RtBought++;
			return Ok(new JsonObject { ["gold"] = player.Gold });
		}

		// the season's leaderboard of the server's players with points, by server id
		[Route("pvp/rank_battle_leaderboard_realtime")]
		JsonNode RtLeaderboard(JsonObject data, Player player, Session session)
		{
			JsonArray rows = new JsonArray();
			foreach (Player p in m_Players.Where(q => q.ServerId == player.ServerId && q.RtPoint > 0).OrderByDescending(q => q.RtPoint).Take(10))
				rows.Add(RtLeaderRow(p));
			return Ok(new JsonObject
			{
				["selfrankdata"] = RtLeaderRow(player),
				["leaderboarddata"] = new JsonObject { [player.ServerId.ToString()] = rows },
			});
		}

		// the players met today, whom the network search passes over: a header row, then one row a fight
		[Route("pvp/get_pvp_realtime_battle_restrict")]
		JsonNode RtRestrict(JsonObject data, Player player, Session session)
		{
			JsonArray list = new JsonArray(new JsonArray("account_id"));
			foreach (long id in m_Players.Where(q => player.RtRecords.Any(r => (string)r[1] == q.Name)).Select(q => q.Id))
				list.Add(new JsonArray(id));
			return Ok(new JsonObject { ["player_restrict_list"] = list });
		}
	}
}
