/*
 * Loads rows into LevelSetInfo entries grouped by key: the base table asks _MakeEntry for a new
 * entry per key, which is appended to that key's list. Each entry then parses its row as ID,
 * column number and a semicolon-separated list of integers.
 */
using System.Collections.Generic;
using System;


namespace Game
{
	public class LevelSetInfo : GUtEntry
	{
		public int m_ID;
		public int m_ColumnNumber;
		public List<int> LevelType = new List<int>();

		public override void Serialize(string[] sRow)
		{
			char[] splitCh = new char[]{';'};
			int iIndex = -1;
			m_ID = _ToInt32 (sRow, ++iIndex, 0);
			m_ColumnNumber = _ToInt32(sRow, ++iIndex, 0);
			string str = sRow[++iIndex];
			string[] tempAry = str.Split(splitCh);
			for(int i = 0; i<tempAry.Length; i++)
			{
				int val = 0;
				// A part that does not parse is stored as 0, so "3;x;5" yields 3, 0, 5.
				int.TryParse(tempAry[i],out val);
				LevelType.Add(val);
			}				  
		}
	}
	
	public class LevelSetTable : GUtTable
	{
		public Dictionary<int, List<LevelSetInfo>> m_mapEntry = new Dictionary<int,List<LevelSetInfo>>();

		public LevelSetTable(string fn) : base(fn)
		{
		}
		protected override GUtEntry _MakeEntry(int iKey)
		{
			LevelSetInfo entry = new LevelSetInfo();
			if (!m_mapEntry.ContainsKey(iKey))
			{
				m_mapEntry[iKey] = new List<LevelSetInfo>();
			}
			m_mapEntry[iKey].Add(entry);
			return entry;
		}

		public Dictionary<int, List<LevelSetInfo>> Data
		{
			get {return m_mapEntry;}
		}
	}
}
