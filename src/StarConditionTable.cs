/*
 * Maps a base ID to ten star skill IDs read from columns 1–10, and GetStarSkillID picks one of
 * them by star index.
 */
using System.Collections.Generic;
using GLib;

public class StarSkill : GUtEntry
{
    public int m_ID;
    public List<int> m_starSkill;

    public StarSkill()
    {
        m_ID = 0;
        m_starSkill = new List<int>();
    }

    public int ID { get { return m_ID; } }
    public List<int> GetStarSkill { get { return m_starSkill; } }

    public override void Serialize(string[] row)
    {
        int i = -1;
        m_ID = _ToInt32(row, ++i);
        
        // Ten values are appended, so list index 0 holds column 1 and index 9 holds column 10.
        m_starSkill.Add(_ToInt32(row, ++i));
        m_starSkill.Add(_ToInt32(row, ++i));
        m_starSkill.Add(_ToInt32(row, ++i));
        m_starSkill.Add(_ToInt32(row, ++i));
        m_starSkill.Add(_ToInt32(row, ++i));
        m_starSkill.Add(_ToInt32(row, ++i));
        m_starSkill.Add(_ToInt32(row, ++i));
        m_starSkill.Add(_ToInt32(row, ++i));
        m_starSkill.Add(_ToInt32(row, ++i));
        m_starSkill.Add(_ToInt32(row, ++i));
    }

    private int ReadInt32(string text, int defVal)
    {
        int r;
        return int.TryParse(text, out r) ? r : defVal;
    }
}

public class StarSkillTable : GUtTable
{
    private Dictionary<int, StarSkill> m_Data = new Dictionary<int, StarSkill>();

    public StarSkillTable(string fn) : base(fn)
    {
    }

    protected override GUtEntry _MakeEntry(int iKey)
    {
        // Repeated keys get null and the first entry is kept.
        if (m_Data.ContainsKey(iKey)) return null;
        StarSkill pEntry = new StarSkill();
        m_Data.Add(iKey, pEntry);
        return pEntry;
    }

    public Dictionary<int, StarSkill> Data
    {
        get
        {
            return m_Data;
        }
    }
    /// <summary>
    /// Returns 0 for an unknown base ID. Otherwise star indexes the list directly and must be 0–9;
    /// for example, star 2 returns the value from column 3.
    /// </summary>
    public int GetStarSkillID(int baseID, int star)
    {
        if (!m_Data.ContainsKey(baseID))
        {
            return 0;
        }
        return m_Data[baseID].GetStarSkill[star];
    }
}
