/*
 * Holds guild banner rows keyed by integer. _MakeEntry creates and registers one entry per key,
 * and each entry fills its fields from a row of string columns through Serialize.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildBannerEntry : GUtEntry
{
    public int			m_ID;
    public string       m_TextureName;
	
	
	public override void Serialize(string[] sRow)
	{
        // Starting at -1 lets each ++iIndex read the next column, so column 0 is the ID and column
        // 1 the texture name.
        int iIndex = -1;

        m_ID            =  _ToInt32 (sRow, ++iIndex, 0);         // I1  Banner Index
        m_TextureName   =           sRow[++iIndex];         
	}
}

public class GuildBannerTable : GUtTable
{
    public Dictionary<int, GuildBannerEntry> m_mapEntry = new Dictionary<int, GuildBannerEntry>();
	
	public GuildBannerTable(string fn) : base(fn)
	{
	}

    protected override GUtEntry _MakeEntry(int iKey)
    {
        // A duplicate key returns null and leaves the first entry in place.
        if(m_mapEntry.ContainsKey(iKey))
            return null;

        GuildBannerEntry table = new GuildBannerEntry();
        m_mapEntry.Add(iKey, table);
		
		return table;
	}

    public Dictionary<int, GuildBannerEntry> Data
    {
        get
        {
            return m_mapEntry;
        }
    }
}
