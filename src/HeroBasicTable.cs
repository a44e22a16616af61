/*
 * Collects HeroBasicEntry rows in m_mapEntry by integer key. _MakeEntry, overriding GUtTable,
 * creates and registers one entry per new key, and Data returns that same dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroBasicTable : GUtTable
{
  	public Dictionary<int, HeroBasicEntry> m_mapEntry = new Dictionary<int, HeroBasicEntry>();
    
	public HeroBasicTable(string fn) : base (fn) {
	}

	protected override GUtEntry _MakeEntry(int iKey)
	{
        // A repeated key yields null and keeps the first entry.
        if (m_mapEntry.ContainsKey(iKey))
            return null;

		HeroBasicEntry one = new HeroBasicEntry();
		m_mapEntry.Add(iKey, one);

		return one;
	}

	public Dictionary<int, HeroBasicEntry> Data
	{
		get { return m_mapEntry; }
	}
}
