/*
 * Holds name-filter rows in a dictionary keyed by row key.
 */
using System.Collections.Generic;

public class NameFilterTable : GUtTable
{
	public Dictionary<int,NameFilterEntry> m_mapEntry = new Dictionary<int,NameFilterEntry>();

    public NameFilterTable(string fn)
        : base(fn)
    {
    }

	/// <summary>
	/// Creates and registers one entry per key; a repeated key returns null and the first entry
	/// stays.
	/// </summary>
	protected override GUtEntry _MakeEntry(int iKey)
    {
		if (m_mapEntry.ContainsKey(iKey))
        {
			return null;
		}
		
		NameFilterEntry entry = new NameFilterEntry();
		m_mapEntry.Add(iKey,entry);
		
		return entry;
	}
	
	public Dictionary<int,NameFilterEntry> Data
    {
		get { return m_mapEntry; }
	}
}
