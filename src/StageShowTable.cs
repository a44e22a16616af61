/*
 * Groups rows by integer key. Each StageShowEntry holds a list of StageShowMsgInfo, and Serialize
 * appends one message per row instead of overwriting. Because _MakeEntry returns the existing
 * entry for a repeated key, rows sharing a key can collect in one entry.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 单个入场演出条目，包括了多项子信息
/// </summary>
public class StageShowEntry: GUtEntry
{
    public class StageShowMsgInfo
    {
        public int m_iStageShowID;
        public float m_fTime;
        public int m_iModelID;
        public int m_iAction;
        public string m_sPara;
        public int m_iNextState;
        public int m_iNextStateID;
    };

    public List<StageShowMsgInfo> m_liStageShowMsgs = new List<StageShowMsgInfo>();

    public StageShowEntry() { }

    public override void Serialize(string[] sRow)
    {
        // Starting at -1 lets each ++i read columns 0 to 6 in order, so a row needs at least seven
        // columns; index 4 is kept as raw text.
        int i = -1;
        StageShowMsgInfo info = new StageShowMsgInfo();

        info.m_iStageShowID = _ToInt32(sRow, ++i);
        info.m_fTime = _ToFloat(sRow, ++i);
        info.m_iModelID = _ToInt32(sRow, ++i);
        info.m_iAction = _ToInt32(sRow, ++i);
        info.m_sPara = sRow[++i];
        info.m_iNextState = _ToInt32(sRow, ++i);
        info.m_iNextStateID = _ToInt32(sRow, ++i);

        m_liStageShowMsgs.Add(info);
    }
};

public class StageShowTable : GUtTable
{
    private Dictionary<int, StageShowEntry> m_mapEntry = new Dictionary<int,StageShowEntry>();

    public StageShowTable(string fn)
        : base(fn) { }

    protected override GUtEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
        {
            return m_mapEntry[iKey];
        }

        StageShowEntry e = new StageShowEntry();
        m_mapEntry.Add(iKey, e);

        return e;
    }

    public Dictionary<int, StageShowEntry> Data
    {
        get { return m_mapEntry; }
    }
}
