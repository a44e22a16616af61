/*
 * WorshipPoint holds one table row of four integer columns. WorshipPointTable creates one entry
 * per key through _MakeEntry and keeps it in Data. A repeated key makes _MakeEntry return null, so
 * the first row for that key is kept.
 */
using System.Collections.Generic;
using Game;

public class WorshipPoint : GUtEntry
{
    private int rankings;//本周排名
    private int worshipCoin;//获得膜拜次数奖励金币
    private int coinLimit;//每天领取的金币上限
    private int getPoint;//每次领取的打赏点数
    public WorshipPoint()
    {
        rankings = 0;
        worshipCoin = 0;
        coinLimit = 0;
        getPoint = 0;
    }

    public int Rankings
    {
        get { return rankings;}
    }

    public int WorshipCoin
    {
        get { return worshipCoin; }
    }

    public int CoinLimit
    {
        get { return coinLimit; }
    }

    public int GetPoint
    {
        get { return getPoint; }
    }

    public override void Serialize(string[] row)
    {
        // Columns are read by position 0 to 3 in field order, and each defaults to 0 if it cannot
        // be read.
        int i = -1;
        rankings = _ToInt32(row, ++i, 0);
        worshipCoin = _ToInt32(row, ++i, 0);
        coinLimit = _ToInt32(row, ++i, 0);
        getPoint = _ToInt32(row, ++i, 0);
    }

    private int ReadInt32(string text, int defVal)
    {
        int v;
        return int.TryParse(text, out v) ? v : defVal;
    }
}

public class WorshipPointTable : GUtTable
{
    private Dictionary<int, WorshipPoint> m_Data = new Dictionary<int, WorshipPoint>();

    public WorshipPointTable(string fn)
        : base(fn)
    {
    }

    protected override GUtEntry _MakeEntry(int iKey)
    {
        // A duplicate key returns null so the existing entry is not overwritten.
        if (m_Data.ContainsKey(iKey))
            return null;

        WorshipPoint val = new WorshipPoint();
        m_Data.Add(iKey, val);
        return val;
    }

    public Dictionary<int, WorshipPoint> Data
    {
        get { return m_Data; }
    }
}
