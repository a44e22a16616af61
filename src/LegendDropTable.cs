/*
 * Keeps LegendDrop rows by integer key and builds a level's reward card list from them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LegendDropTable : GUtTable
{
	private Dictionary<int, LegendDrop> m_Data = new Dictionary<int, LegendDrop>();

	public LegendDropTable(string fn) : base (fn) {
	}

	protected override GUtEntry _MakeEntry(int iKey)
	{
		if (m_Data.ContainsKey(iKey))
		    return null;

		LegendDrop one = new LegendDrop();
		m_Data.Add(iKey, one);

		return one;
	}

	public Dictionary<int, LegendDrop> Data
	{
		get { return m_Data; }
	}

	/// <summary>
	/// 取得關卡獎勵
	/// </summary>
	/// <returns>The level reward.</returns>
	/// <param name="LevelID">關卡編號</param>
	public List<Game.Card> getLevelReward(int LevelID)
	{
		// Takes each distinct GiftID from rows for this level whose GiftID is nonzero and whose
		// GiftProbability is positive; Gold_ columns are not read. For example, rows (level 5,
		// gift 101, 30), (5, 101, 10) and (5, 102, 0) give [101].
		List<int> cardList = new List<int> ();
		List<int> idList = new List<int>(m_Data.Keys);	// 進入List迴圈
		for(int i = 0; i < idList.Count; i++)
		{
			int id = idList[i];	// 取得對應的key.
			if(m_Data[id].NameID == LevelID && m_Data[id].GiftID != 0 && m_Data[id].GiftProbability > 0 && !cardList.Contains(m_Data[id].GiftID))
			{
				cardList.Add(m_Data[id].GiftID);
			}
		}
		// One default card per kept ID, in dictionary key order; a level with no matching rows
		// returns an empty list.
		List<Game.Card> cards = new List<Game.Card> ();
		if (cardList.Count>0) {
			for(int i=0;i<cardList.Count;i++)
			{
				cards.Add(MainUIGeneral.GenerateDefaultCard(cardList[i]));
			}
		}

		return cards;
	}
}
