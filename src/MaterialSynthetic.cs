/*
 * Holds one material synthesis row: an ID, a cost and up to four fragment IDs, each paired with
 * the amount of that fragment. Serialize fills every field from one table row, and the properties
 * expose them read-only, while the backing fields stay public.
 */
using UnityEngine;

public class MaterialSynthetic:GUtEntry
{
    public int m_ID;
    public int m_Cost;
    public int m_Fragment1;
    public int m_FragmentAmount1;
    public int m_Fragment2;
    public int m_FragmentAmount2;
    public int m_Fragment3;
    public int m_FragmentAmount3;
    public int m_Fragment4;
    public int m_FragmentAmount4;
    public MaterialSynthetic()
    {
        m_ID = 0;
        m_Cost = 0;
        m_Fragment1 =0;
        m_FragmentAmount1 = 0;
        m_Fragment2 = 0;
        m_FragmentAmount2 = 0;
        m_Fragment3 = 0;
        m_FragmentAmount3 = 0;
        m_Fragment4 = 0;
        m_FragmentAmount4 = 0;
    }
    public int ID
    {
        get { return m_ID; }
    }
    public int Cost
    {
        get { return m_Cost; }
    }
    public int Fragment1
    {
        get { return m_Fragment1; }
    }
    public int FragmentAmount1
    {
        get { return m_FragmentAmount1; }
    }
    public int Fragment2
    {
        get { return m_Fragment2; }
    }
     public int FragmentAmount2
    {
        get { return m_FragmentAmount2; }
    }
    public int Fragment3
    {
        get { return m_Fragment3; }
    }
    public int FragmentAmount3
    {
        get { return m_FragmentAmount3; }
    }
    public int Fragment4
    {
        get { return m_Fragment4; }
    }
    public int FragmentAmount4
    {
        get { return m_FragmentAmount4; }
    }
    /// <summary>
    /// Columns are read by position, each through _ToInt32 with 0 passed as the default. Fragment
    /// slot n comes from column 2n and its amount from column 2n + 1: fragment 3 is read from
    /// column 6 and its amount from column 7, after the ID at 0 and the cost at 1.
    /// </summary>
    public override void Serialize(string[] row)
    {
        int i = -1;
        m_ID = _ToInt32(row, ++i, 0);
        m_Cost = _ToInt32(row, ++i, 0);
        m_Fragment1 = _ToInt32(row, ++i, 0);
        m_FragmentAmount1 = _ToInt32(row, ++i, 0);
        m_Fragment2 = _ToInt32(row, ++i, 0);
        m_FragmentAmount2 = _ToInt32(row, ++i, 0);
        m_Fragment3 = _ToInt32(row, ++i, 0);
        m_FragmentAmount3 = _ToInt32(row, ++i, 0);
        m_Fragment4 = _ToInt32(row, ++i, 0);
        m_FragmentAmount4 = _ToInt32(row, ++i, 0);
    }
    int ReadInt32(string text, int defVal)
    {
        int parsed;
        return int.TryParse(text, out parsed) ? parsed : defVal;
    }
}
