/*
 * Loads a table of character sets keyed by an integer id. The base table calls _MakeEntry for each
 * key, and Serialize then fills the entry from the row's columns.
 */
namespace Game
{
	using System.Collections.Generic;

	public class CharacterSetEntry : GUtEntry
	{	// One entry occopy one row in data

		public int m_ID;
		public List<int> CharacterType = new List<int>();



		public override void Serialize(string[] sRow)
		{
			m_ID = _ToInt32(sRow, 0);
			
			// Every column of the row, parsed with _ToInt32, is appended to the list in order.
			for(int i = 0 ;i < sRow.Length; i++)
			{
			  
				CharacterType.Add(_ToInt32(sRow, i));
			}
			
		  
			
			
						
						
		}
	}
	
	public class CharacterSetTable : GUtTable
	{	// Main object
		Dictionary<int, CharacterSetEntry> m_Data;
		
		public CharacterSetTable(string fn): base(fn)
		{
			m_Data = new Dictionary<int, CharacterSetEntry>();
		}		
	
		protected override GUtEntry _MakeEntry(int iKey)
		{
			// A duplicate key returns null, and the first entry stays in m_Data.
			if (m_Data.ContainsKey(iKey))
				return null;
			CharacterSetEntry charSetEntry = new CharacterSetEntry();
			m_Data.Add(iKey, charSetEntry);
			return charSetEntry;
		}
			
		public Dictionary<int, CharacterSetEntry> Data
		{
			get{ return m_Data; }
		}

	};
}
