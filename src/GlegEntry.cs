/*
 * Parses one row of at least ten columns into a read-only entry and serialises it back to JSON in
 * ToString.
 */
using System;
using System.Collections.Generic;

public class GlegEntry
{
	public GlegEntry(string[] val)
	{
		Assert.Test(val.Length >= 10, "Gleg table error");

		int col = -1;
		id = int.Parse(val[++col]);
		title = int.Parse(val[++col]);
		content = int.Parse(val[++col]);
		// Numbers outside the enum are cast as-is.
		condition = (Gleg.Condition)int.Parse(val[++col]);
		// date is preset to MinValue and replaced only when column 4 parses, so a blank or "None"
		// date keeps MinValue.
		DateTimeOffset date = this.date = DateTimeOffset.MinValue;
		if (DateTimeOffset.TryParse(val[++col], out date)) { this.date = date; }
		// Only the time of day is kept; e.g. "08:30" gives 08:30:00, and any date part is dropped.
		startTime = DateTime.Parse(val[++col]).TimeOfDay;
		endTime = DateTime.Parse(val[++col]).TimeOfDay;
		type = (Gleg.Type)int.Parse(val[++col]);
		cardId = int.Parse(val[++col]);
		amount = int.Parse(val[++col]);
	}

	public int id { get; private set; }
	public int title { get; private set; }
	public int content { get; private set; }
	public Gleg.Condition condition { get; private set; }
	public DateTimeOffset date { get; private set; }
	public TimeSpan startTime { get; private set; }
	public TimeSpan endTime { get; private set; }
	public Gleg.Type type { get; private set; }
	public int cardId { get; private set; }
	public int amount { get; private set; }

	public override string ToString()
	{
		return MiniJSON.Json.Serialize(new Dictionary<string, object> {
			{ "id", id },
			{ "title", title },
			{ "content", content },
			{ "condition", condition },
			{ "date", date },
			{ "startTime", startTime },
			{ "endTime", endTime },
			{ "type", type },
			{ "cardId", cardId },
			{ "amount", amount },
		});
	}
}
