/*
 * Parses reward rows into RewardEntry objects and groups them by key, so one key can own several
 * rows.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Plain holder for one row's reward columns.
/// </summary>
public class RewardInfo
{
    public int m_RewardType_1;
    public int m_RewardType_2;
    public int m_RewardCount;
    public int m_Percent_1;
    public int m_Percent_2;
    public int m_count;

    public RewardInfo()
    {
    }
}

public class RewardEntry : GUtEntry
{
    public int m_RewardID;
    public RewardInfo info;

    public RewardEntry()
        : base()
    {
    }

    /// <summary>
    /// Builds a fresh RewardInfo, then reads seven cells, ID first, in column order with 0 as the
    /// fallback argument.
    /// </summary>
    public override void Serialize(string[] sRow)
    {
        info = new RewardInfo();

        int COLUMN_BASE = -1;

        m_RewardID = _ToInt32(sRow, ++COLUMN_BASE, 0);	    //!< 1 ID

        info.m_RewardType_1 = _ToInt32(sRow, ++COLUMN_BASE, 0);	    //!< 2 奖励类型1
        info.m_RewardType_2 = _ToInt32(sRow, ++COLUMN_BASE, 0);	    //!< 3奖励类型2
        info.m_RewardCount = _ToInt32(sRow, ++COLUMN_BASE, 0);	//!< 4奖励次数
        info.m_Percent_1 = _ToInt32(sRow, ++COLUMN_BASE, 0);	    //!< 5 奖励类型1概率
        info.m_Percent_2 = _ToInt32(sRow, ++COLUMN_BASE, 0);	    //!<6奖励类型2概率

        info.m_count = _ToInt32(sRow, ++ COLUMN_BASE, 0);
    }

}

public class RewardTable : GUtTable
{
    public Dictionary<Int32, List<RewardEntry>> m_mapEntry = new Dictionary<int, List<RewardEntry>>();

    public RewardTable(string fn) : base(fn)
    {
    }

    /// <summary>
    /// Appends each new entry to a per-key list instead of keeping one entry per key; the first row
    /// for a key creates the list, and the new node is returned for the caller to fill.
    /// </summary>
    protected override GUtEntry _MakeEntry(Int32 iKey)
    {
        RewardEntry pNode = new RewardEntry();
        if (!m_mapEntry.ContainsKey(iKey))
        {
            m_mapEntry[iKey] = new List<RewardEntry>();
        }
        m_mapEntry[iKey].Add(pNode);
        return pNode;
    }

    public Dictionary<Int32, List<RewardEntry>> Data
    {
        get { return m_mapEntry; }
    } // Data
}
