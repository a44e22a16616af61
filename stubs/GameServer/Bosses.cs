// Stands in for the game server's time-limited bosses ("king befall" events): which boss level groups run now.
//
// The bosses are the client's Table/LevelGroup rows of type 6 (levels groupId * 100 + n). Each runs in an event: a
// date window and the weekdays (1 Monday .. 7 Sunday) it also opens on. The schedule is the server's own: unless a
// caller sets KingEvents, every boss runs from the day before the server started for eight days.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed class KingEvent
	{
		public int Group;
		public DateTimeOffset Start, End;
		public int[] Days = new int[0];
	}

	public sealed partial class Server
	{
		const int KingEventDays = 8;

		List<KingEvent> m_KingEvents;

		public List<KingEvent> KingEvents
		{
			get
			{
				if (m_KingEvents == null)
				{
					LoadLevelTables();
					DateTimeOffset start = DateTimeOffset.UtcNow.Date.AddDays(-1);
					m_KingEvents = m_LevelGroupRows.Where(g => LevelInt(g.Value, 3) == KingGroup).OrderBy(g => g.Key)
						.Select(g => new KingEvent { Group = g.Key, Start = start, End = start.AddDays(KingEventDays) }).ToList();
				}
				return m_KingEvents;
			}
		}

		// The events running now (in their window or on one of their weekdays), as KingData reads them.
		[Route("activity/get_kingbefall_data")]
		JsonNode GetKingBeFallData(JsonObject data, Player player, Session session)
		{
			DateTimeOffset now = DateTimeOffset.UtcNow;
			int weekday = now.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)now.DayOfWeek;
			JsonArray running = new JsonArray();
			foreach (KingEvent e in KingEvents.Where(e => (now > e.Start && now < e.End) || e.Days.Contains(weekday)))
				running.Add(new JsonObject
				{
					["LevelID"] = e.Group, ["StartTime"] = KingTime(e.Start), ["EndTime"] = KingTime(e.End),
					["cycle"] = new JsonArray(e.Days.Select(d => (JsonNode)d.ToString(CultureInfo.InvariantCulture)).ToArray()),
				});
			if (running.Count == 0)
				return new JsonObject { ["result"] = false, ["msg"] = "no event" };
			return new JsonObject { ["result"] = true, ["kingbefall_event"] = running };
		}

		// the form KingData.GMT2Local parses: "2026-12-13 00:00:00+00:00"
		static string KingTime(DateTimeOffset t)
		{
			return t.ToString("yyyy-MM-dd HH:mm:sszzz", CultureInfo.InvariantCulture);
		}
	}
}
