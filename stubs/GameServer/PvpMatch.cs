// Stands in for the game server's match routes, the master server of real-time play: hosts register, refresh their
// player count, leave, and are listed by game type, all from a registry kept in memory; and the end of a friend
// duel's invitation.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Server
	{
		// registered hosts by guid: what match/registerHost sent
		readonly Dictionary<string, JsonObject> m_MatchHosts = new Dictionary<string, JsonObject>();

		[Route("match/registerHost")]
		JsonNode MatchRegister(JsonObject data, Player player, Session session)
		{
			string guid = Text(data, "guid");
			if (guid.Length == 0)
				return new JsonObject { ["result"] = false, ["msg"] = "no guid" };
			lock (m_MatchHosts)
				m_MatchHosts[guid] = (JsonObject)data.DeepClone();
			return Ok();
		}

		// a host not registered (any more) is told so, and registers again
		[Route("match/updateHost")]
		JsonNode MatchUpdate(JsonObject data, Player player, Session session)
		{
			lock (m_MatchHosts)
			{
				JsonObject host;
				if (!m_MatchHosts.TryGetValue(Text(data, "guid"), out host))
					return new JsonObject { ["result"] = false, ["msg"] = "not registered" };
				host["connectedPlayers"] = Long(data, "connectedPlayers");
			}
			return Ok();
		}

		[Route("match/unregisterHost")]
		JsonNode MatchUnregister(JsonObject data, Player player, Session session)
		{
			lock (m_MatchHosts)
				m_MatchHosts.Remove(Text(data, "guid"));
			return Ok();
		}

		// the hosts of that game type, each as the client reads it: type, name, comment, NAT, players, limit,
		// ip, port, guid, password
		[Route("match/requestHostList")]
		JsonNode MatchHostList(JsonObject data, Player player, Session session)
		{
			string type = Text(data, "gameTypeName");
			JsonArray list = new JsonArray();
			lock (m_MatchHosts)
				foreach (JsonObject h in m_MatchHosts.Values.Where(h => Text(h, "gameType") == type))
					list.Add(new JsonArray(Text(h, "gameType"), Text(h, "gameName"), Text(h, "comment"), Text(h, "useNat") == "true",
						Long(h, "connectedPlayers"), Long(h, "playerLimit"), Text(h, "internalIp"), Long(h, "internalPort"), Text(h, "guid"),
						Text(h, "passwordProtected") == "true"));
			return list;
		}

		// the duel the invitation led to has started: neither side is inviting or invited any more
		[Route("pvpInvite/end_invite_battle")]
		JsonNode PvpInviteEnd(JsonObject data, Player player, Session session)
		{
			foreach (Player p in m_Players.Where(p => p.PvpInviteTo == player.Id || p.PvpInviteFrom == player.Id))
			{
				p.PvpInviteTo = p.PvpInviteTo == player.Id ? 0 : p.PvpInviteTo;
				p.PvpInviteFrom = p.PvpInviteFrom == player.Id ? 0 : p.PvpInviteFrom;
			}
			player.PvpInviteTo = 0;
			player.PvpInviteFrom = 0;
			return Ok(new JsonObject { ["exception"] = "" });
		}
	}
}
