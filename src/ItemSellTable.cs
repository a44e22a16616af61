/*
 * Keeps ItemSell entries in m_Data by integer key. _MakeEntry creates and registers an entry for a
 * new key and returns null for one already present.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemSellTable : GUtTable
{
	private Dictionary<int, ItemSell> m_Data = new Dictionary<int, ItemSell>();

	public ItemSellTable(string fn) : base (fn) {
	}

	protected override GUtEntry _MakeEntry(int iKey)
	{
		if (m_Data.ContainsKey(iKey))
		    return null;

		ItemSell one = new ItemSell();
		m_Data.Add(iKey, one);

		return one;
	}

	public Dictionary<int, ItemSell> Data
	{
		get { return m_Data; }
	}
}
