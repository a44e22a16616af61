/*
 * Loads entries keyed by id, with later rows replacing earlier ones, and answers two queries over
 * them: the entry whose daily time window holds the current server time, and the food entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

public class Gleg : GUtTable
{
	public enum Condition
	{
		Daily = 1,
		Date
	}

	public enum Type
	{
		Food = 1,
	}

	//////////////////////////////////////////

	private Dictionary<Int32, GlegEntry> dict = new Dictionary<Int32, GlegEntry>();

	public Gleg(string fileName) : base(fileName)
	{
		OnEntryUpdate = (values) =>
		{
			GlegEntry entry = new GlegEntry(values);
			dict[entry.id] = entry;
			return true;
		};
	}

	/// <summary>
	/// Builds a new list on each call, so the result does not track later loads.
	/// </summary>
	public ReadOnlyCollection<GlegEntry> list { get { return dict.Values.ToList().AsReadOnly(); } }
	public GlegEntry this[int id]
	{
		get { return dict.ContainsKey(id) ? dict[id] : null; }
	}

	public GlegEntry GetCurrentGleg()
	{
		TimeSpan now = ServerTime.Now.TimeOfDay;
		// Bounds are inclusive and the first match in dictionary order wins; condition and date
		// are not checked, and a window crossing midnight, such as 22:00 to 02:00, never matches.
		return dict.Values.FirstOrDefault(entry => now >= entry.startTime && now <= entry.endTime);
	}

	public GlegEntry[] GetFood()
	{
		return dict.Values.Where(entry => entry.type == Type.Food).ToArray();
	}

	public override string ToString()
	{
		return CJsonHelper.FormatJson(CommandLine.Flatten(dict, false), "    ", int.MaxValue);
	}
}
