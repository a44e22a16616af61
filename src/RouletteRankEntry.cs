/*
 * Loads the roulette rank reward table. For each row, RouletteRankTable makes a RouletteRankEntry,
 * and its Serialize fills a new RouletteRankInfo from the row's columns. Entries are grouped in
 * lists by key, so one key can hold several rank bands. RouletteRankInfo fields that Serialize
 * does not read keep their defaults.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

using UnityEngine;

/// <summary>
/// RouletteRank 資訊
/// </summary>
public class RouletteRankInfo
{
    /// <summary>
    /// 最低名次
    /// </summary>
    public int RankMin;

    /// <summary>
    /// 最高名次
    /// </summary>
    public int RankMax;

    /// <summary>
    /// PVP 級別
    /// </summary>
    public int PvpGroup;

    /// <summary>
    /// PVP 級別名稱
    /// </summary>
    public int PvpClass = 1;

    /// <summary>
    ///  積分 UP
    /// </summary>
    public int AccumulationScore;

    /// <summary>
    ///  積分 Down
    /// </summary>
    public int LoseScore;

    /// <summary>
    ///  1 vs 1 Coin
    /// </summary>
    public int OneByOneCoin;

    /// <summary>
    ///  遠征 Coin
    /// </summary>
    public int ExpeditionCoin;

    /// <summary>
    ///  MoneyMoney Coin
    /// </summary>
    public int MoneyMoneyCoin;

    /// <summary>
    ///  Coin
    /// </summary>
    public int Coin;

    /// <summary>
    ///  Gold
    /// </summary>
    public int Gold;

    /// <summary>
    ///  ItemID
    /// </summary>
    public int[] ItemID = new int[5];

    /// <summary>
    ///  ItemCount
    /// </summary>
    public int[] ItemCount = new int[5];

    /// <summary>
    ///  即時對戰積分
    /// </summary>
    public int RealTimeCoin;

    /// <summary>
    ///  公會 Coin
    /// </summary>
    public int GuildCoin;

    /// <summary>
    ///  經驗值
    /// </summary>
    public int Exp;

    /// <summary>
    ///  票券
    /// </summary>
    public int Ticket;

    /// <summary>
    ///  您 ID
    /// </summary>
    public int RouletteRankUID;

    /// <summary>
    ///  卡片列表
    /// </summary>
    public List<Game.Card> CardList;
}

/// <summary>
/// One table row; Serialize replaces info with a new object each time it is called.
/// </summary>
public class RouletteRankEntry : GUtEntry
{
    /// <summary>
    /// RouletteRank 資訊
    /// </summary>
    public RouletteRankInfo info;

    /// <summary>
    ///  ID
    /// </summary>
    private int m_ID = -1;

    /// <summary>
    /// 序列化
    /// </summary>
    public override void Serialize([NotNull] string[] sRow)
    {
        info = new RouletteRankInfo();

        // Starting at -1 with pre-increment reads column 0 first, so the column order below must
        // match the data file exactly.
        int idx = -1;

        // Column 0 is the row ID, kept apart from info; columns 1 to 10 run from RankMin to Gold.
        m_ID = _ToInt32(sRow, ++idx);

        info.RankMin = _ToInt32(sRow, ++idx);
        info.RankMax = _ToInt32(sRow, ++idx);
        info.PvpGroup = _ToInt32(sRow, ++idx);
        info.AccumulationScore = _ToInt32(sRow, ++idx);
        info.LoseScore = _ToInt32(sRow, ++idx);
        info.OneByOneCoin = _ToInt32(sRow, ++idx);
        info.ExpeditionCoin = _ToInt32(sRow, ++idx);
        info.MoneyMoneyCoin = _ToInt32(sRow, ++idx);
        info.Coin = _ToInt32(sRow, ++idx);
        info.Gold = _ToInt32(sRow, ++idx);
        // Item ID and count alternate: columns 11 and 12 are the first pair, and so on up to
        // columns 19 and 20.
        for (int i = 0; i < 5; i++)
        {
            info.ItemID[i] = _ToInt32(sRow, ++idx);
            info.ItemCount[i] = _ToInt32(sRow, ++idx);
        }
        // PvpClass comes after the item columns (column 21), followed by RealTimeCoin (22) and
        // RouletteRankUID (23).
        info.PvpClass = _ToInt32(sRow, ++idx);
        info.RealTimeCoin = _ToInt32(sRow, ++idx);
        info.RouletteRankUID = _ToInt32(sRow, ++idx);
    }
}

/// <summary>
/// Pvp RouletteRank Table
/// </summary>
public class RouletteRankTable : GUtTable
{
    /// <summary>
    /// RouletteRank Entry 表
    /// </summary>
    public Dictionary<int, List<RouletteRankEntry>> m_mapEntry = new Dictionary<int, List<RouletteRankEntry>>();

    /// <summary>
    /// Constructor
    /// </summary>
    public RouletteRankTable([NotNull] string fn)
            : base(fn)
    {
    }

    /// <summary>
    /// Each row with an already-seen key is appended to that key's list instead of replacing it, so
    /// the list order follows the row order.
    /// </summary>
    protected override GUtEntry _MakeEntry(int iKey)
    {
        var entry = new RouletteRankEntry();

        if (!m_mapEntry.ContainsKey(iKey))
        {
            m_mapEntry[iKey] = new List<RouletteRankEntry>();
        }
        m_mapEntry[iKey].Add(entry);
        return entry;
    }

    /// <summary>
    /// RouletteRank Entry 表
    /// </summary>
    public Dictionary<int, List<RouletteRankEntry>> Data { get { return m_mapEntry; } }
}
