// Stands in for the game server's tutorial course: the lessons a player has completed (player/complete_lesson),
// which the player's attributes hand back at each login (PlayerAttr kind lesson).
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Player
	{
		// Table/Lesson ids completed
		public HashSet<int> Lessons = new HashSet<int>();
	}

	public sealed partial class Server
	{
		// PlayerAttr.Kind.lesson
		const int AttrLesson = 12;

		// "lessons": the lesson ids as JSON text (CourseManager: the lessons of the course's group)
		[Route("player/complete_lesson")]
		JsonNode CompleteLesson(JsonObject data, Player player, Session session)
		{
			JsonArray ids = JsonNode.Parse(Text(data, "lessons")) as JsonArray;
			if (ids == null || ids.Count == 0)
				return new JsonObject { ["result"] = false, ["msg"] = "no lessons" };
			foreach (JsonNode id in ids)
				player.Lessons.Add((int)id.GetValue<double>());
			return Ok();
		}

		static void AddLessonAttrs(Player p, JsonObject attr)
		{
			JsonObject done = new JsonObject();
			foreach (int id in p.Lessons)
				done[id.ToString(CultureInfo.InvariantCulture)] = new JsonArray(1);
			attr[AttrLesson.ToString(CultureInfo.InvariantCulture)] = done;
		}
	}
}
