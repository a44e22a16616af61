/*
 * Keeps MaterialSynthetic rows in a dictionary by table key. _MakeEntry creates and registers a
 * new empty row for each new key, and returns null for a key that is already present.
 */
using GLib;
using System.Collections.Generic;

public class MaterialSyntheticTable : GUtTable
{
    private Dictionary<int, MaterialSynthetic> m_Data = new Dictionary<int, MaterialSynthetic>();
    public MaterialSyntheticTable(string fn) : base(fn)
    {
    }
    protected override GUtEntry _MakeEntry(int iKey)
    {
        if (m_Data.ContainsKey(iKey))
        {
            return null;
        }

        MaterialSynthetic tt = new MaterialSynthetic();
        m_Data.Add(iKey, tt);
        return tt;
    }
    public Dictionary<int, MaterialSynthetic> Data
    {
        get { return m_Data; }
    }
}
