/*
 * Loads a table that maps an ID to a weapon, armor and accessory ID. The table registers
 * _ParseData as its row callback. Each row becomes an EquipSurpass stored under its ID column, and
 * GetEquipSurpassData looks rows up by that ID.
 */
using System.Collections.Generic;
using System.Linq;

using GLib;

namespace Game
{
	/// <summary>
	/// 초월 가능한 아이템들 
	/// </summary>
	public sealed class EquipSurpass : GUtEntry
	{
		public int	m_ID;
		public int 	m_WeaponID;
		public int 	m_ArmorID;
		public int 	m_AccessoriesID;
		
		public EquipSurpass()
		{
			m_ID =  m_WeaponID = m_ArmorID = m_AccessoriesID = 0;
		}

		public int ID
		{
			get{return m_ID;}
			set{m_ID = value;}
		}

		public int WeaponID
		{
			get{return m_WeaponID;}
			set{m_WeaponID = value;}				
		}

		public int ArmorID
		{
			get{return m_ArmorID;}
			set{m_ArmorID = value;}				
		}

		public int AccessoriesID
		{
			get{return m_AccessoriesID;}
			set{m_AccessoriesID = value;}				
		}

		/// <summary>
		/// Columns: 0 is ID, 1 is weapon, 2 is armor and 3 is accessories.
		/// </summary>
		public override void Serialize(string[] row)
		{
			int i = -1;
			m_ID = _ToInt32(row,++i,0);
			m_WeaponID = _ToInt32(row,++i,0);
			m_ArmorID = _ToInt32(row,++i,0);
			m_AccessoriesID = _ToInt32(row,++i,0);
		}

		int ReadInt32(string text, int defVal)
		{
			int dest;				    
			return int.TryParse(text,  out dest)? dest : defVal;
		}		

		public override string ToString ()
		{
			return string.Format ("[EquipSurpass: ID={0}, WeaponID={1}, ArmorID={2}, AccessoriesID={3}]", ID, WeaponID, ArmorID, AccessoriesID);
		}
	}
	
	
	public class EquipSurpassTable : GUtTable
	{
		private Dictionary<int, EquipSurpass> m_Data = new Dictionary<int, EquipSurpass>();
		
		public EquipSurpassTable(string fileName) : base(fileName)
		{
			OnEntryUpdate = new FnUpdateEntry(_ParseData);
		}

		private bool _ParseData(string[] row)
		{	               
			try
			{				
				EquipSurpass tmp = new EquipSurpass();
				tmp.Serialize(row);
				// Indexer assignment means a later row with the same ID replaces an earlier one.
				m_Data[tmp.ID] = tmp;
			}
			catch
			{
				// A row that throws while parsing is logged with its cells joined by commas. True
				// is still returned, so loading goes on.
				Debug.LogError("EquipSurpassTable Error " + string.Join(",",row) );
			}
			return true;
		}
		
		public EquipSurpass GetEquipSurpassData(int infoID)
		{	
			// Unknown IDs give null.
			return m_Data.ContainsKey(infoID)? m_Data[infoID] : null;
		}
		public Dictionary<int, EquipSurpass> Data
		{
			get{return m_Data;}
			set{m_Data = value;}
		}	
	}
}
