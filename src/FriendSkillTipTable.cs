/*
 * Loads rows of (tip ID, tip text) and keeps the entries in a dictionary under their row keys;
 * Data exposes that map for lookups such as a skill entry's m_Tip.
 */
using System.Collections.Generic;
using Game;

public class FriendSkillTipTableEntry : GUtEntry
{
    // ID, Tip
    public int m_TipID;
    public string m_Tip = string.Empty;

    public FriendSkillTipTableEntry()
    {
    }

    public override void Serialize(string[] row)
    {
        // Starting at -1 with pre-increment reads column 0 as the ID and column 1 as the text.
        int index = -1;

        m_TipID = _ToInt32(row, ++index);
        m_Tip = row[++index];
    }

    private int ReadInt32(string text, int defVal)
    {
        int retVal;
        // Falls back to defVal when the text is not a whole number.
        return int.TryParse(text, out retVal) ? retVal : defVal;
    }
}

public class FriendSkillTipTable : GUtTable
{
    private Dictionary<int, FriendSkillTipTableEntry> m_FriendSkillTipMap = new Dictionary<int, FriendSkillTipTableEntry>();

    public FriendSkillTipTable(string fileName)
        : base(fileName)
    {
    }

    protected override GUtEntry _MakeEntry(int key)
    {
        FriendSkillTipTableEntry foo = new FriendSkillTipTableEntry();
        m_FriendSkillTipMap.Add(key, foo);

        return foo;
    }
    public Dictionary<int, FriendSkillTipTableEntry> Data
    {
        get { return m_FriendSkillTipMap; }
    }
}
