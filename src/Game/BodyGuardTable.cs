/*
 * Loads bodyguard rows into a dictionary with one entry per key, and each entry reads nine integer
 * columns in a fixed order.
 */
using System.Collections.Generic;
using GLib;         

namespace Game
{
	public sealed class BodyGuardEntry : GUtEntry
	{	
		public int m_ID = 0;
		public int m_NameID = 0;
		public int m_ContentID = 0;
		public int m_HPUICID = 0;
		public int m_ATKUICID = 0;
		public int m_TokenType = 0;
		public int m_TokenNum = 0;
		public int m_Limit = 0;
		public int m_MonsterID = 0;
		
		public BodyGuardEntry()
		{
		}
		
		public override void Serialize(string[] row)
		{	
			int i = -1;				
			m_ID = _ToInt32(row, ++i, 0);   			
			m_NameID = _ToInt32(row, ++i, 0);   
			m_ContentID = _ToInt32(row, ++i, 0);   
			m_HPUICID = _ToInt32(row, ++i, 0);   				
			m_ATKUICID = _ToInt32(row, ++i, 0); 	
			m_TokenType = _ToInt32(row, ++i, 0); 
			m_TokenNum = _ToInt32(row, ++i, 0);
			m_Limit = _ToInt32(row, ++i, 0);
			m_MonsterID = _ToInt32(row, ++i, 0); 				
		}
	}
	
	public class BodyGuardTable : GUtTable
	{
		
		public BodyGuardTable(string fn) : base(fn) {}
	
		public Dictionary<int, BodyGuardEntry> m_mapEntry = new Dictionary<int, BodyGuardEntry>();
		
		/// <summary>
		/// For a repeated key, this returns null without touching the map, so the first row for
		/// that key is the one kept.
		/// </summary>
		protected override GUtEntry _MakeEntry(int iKey)
		{
			if (m_mapEntry.ContainsKey(iKey))
				return null;
			
			BodyGuardEntry mp = new BodyGuardEntry();
			m_mapEntry.Add(iKey, mp);
			return mp;
		}
		
		public Dictionary<int, BodyGuardEntry> Data
		{
			get
			{
				return m_mapEntry;
			}
		}
	}
}
