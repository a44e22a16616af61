/*
 * Groups card IDs by group ID from two-column rows, appending each row's card ID to its group's
 * list.
 */
using System.Collections.Generic;

namespace Game{
	// 传说系列组合TABLE
	public class SurpassGroupTable : GUtTable {
		

		/// <summary>
		/// key:group id, value: card ids
		/// </summary>
		private Dictionary<int, List<int>> m_Data = new Dictionary<int, List<int>>();
		
		public SurpassGroupTable(string fileName) 
			: base(fileName) 
		{
			OnEntryUpdate = new FnUpdateEntry(_ParseData);
		}
		
		private bool _ParseData(string[] row) 
		{
			// This method has no try block, so a row with fewer than two columns throws instead of
			// being logged.
			int i = -1;
			var groupId = ReadInt32(row[++i], 0);
			var cardId = ReadInt32(row[++i], 0);
			
			// Rows whose group ID reads as 0 are dropped.
			if(groupId != 0)
			{
				// Card IDs are kept in file order, and duplicate IDs are kept as well.
				var cardIds = (m_Data.ContainsKey(groupId)) ? m_Data[groupId] : new List<int>();
				cardIds.Add(cardId);
				m_Data[groupId] = cardIds;
			}
			return true;
		}

	
		public Dictionary<int, List<int>> Data {
			get { return m_Data; }
			set { m_Data = value; }
		}
	}
}
