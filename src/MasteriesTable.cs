/*
 * Stores Masteries rows by key, together with the grid sizes used to show them. totalColumn is
 * fixed at 5, while totalRow and itemSeries are filled in by Masteries.Serialize as rows load.
 * _MakeEntry returns null for a key already present.
 */
using GLib;
using System.Collections.Generic;

public class MasteriesTable:GUtTable
{
    public int totalRow;//tableRender在行数
    private Dictionary<int, Masteries>	m_Data = new Dictionary<int, Masteries>();
    public int totalColumn = 5;//tableRender在列数
    public List<int> itemSeries = new List<int>();
    public MasteriesTable(string fn):base(fn){}
    protected override GUtEntry _MakeEntry( int iKey )
    {
        if (m_Data.ContainsKey(iKey))
        {
            return null;
        }

        Masteries tt = new Masteries();
        m_Data.Add(iKey, tt);
        return tt;
    }
    public Dictionary<int, Masteries> Data
    {
        get { return m_Data; }
    }  
}
