// Stands in for the game server's expedition battle end (pvp/set_expedition_battle_state): the heroes' health kept
// from floor to floor, and the floor cleared when none of its opponent's fighters is left.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Player
	{
		// the expedition's heroes as the last battle left them: card id -> (info id, health, full health)
		public Dictionary<string, int[]> PvpExpeditionStates = new Dictionary<string, int[]>();
	}

	public sealed partial class Server
	{
		// the heroes' states as PvpRankBattle.ReadStates reads them
		static JsonArray PvpExpeditionStateRows(Player player)
		{
			JsonArray rows = new JsonArray();
			foreach (KeyValuePair<string, int[]> s in player.PvpExpeditionStates)
				rows.Add(new JsonObject { ["CardID"] = s.Key, ["CardInfoID"] = s.Value[0], ["State"] = s.Value[1], ["MaxState"] = s.Value[2] });
			return rows;
		}

		// The battle's end: each hero's health is kept (an empty place sent as "" is skipped); the floor fought
		// ("level") is cleared when every opponent's health is 0. The floors are paid when the tower is reset
		// (pvp/reset_expedition_battle), so the battle itself pays nothing; "level" answers the floor now engaged.
		[Route("pvp/set_expedition_battle_state")]
		JsonNode PvpExpeditionSetState(JsonObject data, Player player, Session session)
		{
			JsonArray ids = data["cardID"] as JsonArray ?? new JsonArray();
			JsonArray infoIds = data["cardInfoID"] as JsonArray ?? new JsonArray();
			JsonArray states = data["state"] as JsonArray ?? new JsonArray();
			JsonArray maxStates = data["maxState"] as JsonArray ?? new JsonArray();
			for (int i = 0; i < ids.Count && i < states.Count; i++)
			{
				string id = ids[i].GetValue<string>();
				if (id != "" && PvpFindCard(player, id) != null)
					player.PvpExpeditionStates[id] = new int[] { PvpInt(infoIds[i]), PvpInt(states[i]), PvpInt(maxStates[i]) };
			}
			bool won = true;
			foreach (JsonNode hp in data["opponentsHp"] as JsonArray ?? new JsonArray())
				if (PvpInt(hp) > 0)
					won = false;
			int level = data["level"] == null ? 0 : PvpInt(data["level"]);
			if (won && level == player.PvpExpeditionCleared + 1 && level <= PvpFloorCount)
				player.PvpExpeditionCleared = level;
			return Ok(new JsonObject { ["level"] = player.PvpExpeditionCleared + 1, ["silver"] = 0, ["expeditionpoint"] = 0 });
		}
	}
}
