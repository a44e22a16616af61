using System.Collections.Generic;

/// <summary>
/// Table/BigPVP_Reward: several rows share one reward group ID, kept in table order.
/// Columns: group ID, PvP class, rank min, rank max, lose score, text ID, silver coin, gold, exp,
/// ticket, expedition coin, money-money coin, one-by-one coin, real-time coin, guild coin, then
/// five pairs of item ID and count.
/// </summary>
public class BigPvpRewardTable : GUtTable
{
	public class Row : GUtEntry
	{
		public int m_GroupID;
		public BigPvpRewardInfo info = new BigPvpRewardInfo();

		public override void Serialize(string[] row)
		{
			int i = -1;
			m_GroupID = _ToInt32(row, ++i, 0);
			info.PvpClass = _ToInt32(row, ++i, 0);
			info.RankMin = _ToInt32(row, ++i, 0);
			info.RankMax = _ToInt32(row, ++i, 0);
			info.LoseScore = _ToInt32(row, ++i, 0);
			info.RouletteRankUID = _ToInt32(row, ++i, 0);
			info.Coin = _ToInt32(row, ++i, 0);
			info.Gold = _ToInt32(row, ++i, 0);
			info.Exp = _ToInt32(row, ++i, 0);
			info.Ticket = _ToInt32(row, ++i, 0);
			info.ExpeditionCoin = _ToInt32(row, ++i, 0);
			info.MoneyMoneyCoin = _ToInt32(row, ++i, 0);
			info.OneByOneCoin = _ToInt32(row, ++i, 0);
			info.RealTimeCoin = _ToInt32(row, ++i, 0);
			info.GuildCoin = _ToInt32(row, ++i, 0);
			for (int j = 0; j < BigPvpRewardInfo.MAX_ITEM_NUM; ++j)
			{
				info.ItemID[j] = _ToInt32(row, ++i, 0);
				info.ItemCount[j] = _ToInt32(row, ++i, 0);
			}
		}
	}

	public BigPvpRewardTable(string fn) : base(fn)
	{
	}

	protected override GUtEntry _MakeEntry(int iKey)
	{
		List<Row> rows;
		if (!m_Data.TryGetValue(iKey, out rows))
		{
			rows = new List<Row>();
			m_Data.Add(iKey, rows);
		}

		Row v = new Row();
		rows.Add(v);
		return v;
	}

	public Dictionary<int, List<Row>> Data { get { return m_Data; } }

	private Dictionary<int, List<Row>> m_Data = new Dictionary<int, List<Row>>();
}
