/*
 * DONOT CHANGE THIS CODE
 * 
 */
using System;
using System.Collections.Generic;

public class GemTable : GUtTable
{
	private Dictionary<Int32, Gem> m_Data = new Dictionary<Int32, Gem>();
	public GemTable(string fn) : base(fn) { }

	/// <summary>
	/// Returns null when the key already has an entry, keeping the first one; otherwise it creates
	/// a Gem, stores it under the key and returns it to be filled.
	/// </summary>
	override protected GUtEntry _MakeEntry(Int32 iKey)
	{
		if (m_Data.ContainsKey(iKey)) { return null; }
		Gem goEntry = new Gem();
		m_Data.Add(iKey, goEntry);
		return goEntry;
	}

	public Dictionary<Int32, Gem> Data { get { return m_Data; } }
};
