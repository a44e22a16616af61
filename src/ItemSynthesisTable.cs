/*
 * Keeps ItemSynthesis entries in m_Data by integer key. _MakeEntry registers a new entry for an
 * unseen key and returns null for a duplicate, and Data returns that same dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemSynthesisTable : GUtTable
{
	private Dictionary<int, ItemSynthesis> m_Data = new Dictionary<int, ItemSynthesis>();

	public ItemSynthesisTable(string fn) : base (fn) {
	}

	protected override GUtEntry _MakeEntry(int iKey)
	{
		if (m_Data.ContainsKey(iKey))
		    return null;

		ItemSynthesis one = new ItemSynthesis();
		m_Data.Add(iKey, one);

		return one;
	}

	public Dictionary<int, ItemSynthesis> Data
	{
		get { return m_Data; }
	}
}
