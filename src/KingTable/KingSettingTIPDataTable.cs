/*
 * Loads the tip file through GUtTable, keying each KingSettingTIPData by series number. King looks
 * up HeroTip text here by tip and skill ID.
 */
namespace KingTable{
	using System;
	using System.Collections.Generic;

	public class KingSettingTIPDataTable : GUtTable {

		Dictionary<int, KingSettingTIPData> m_Data = new Dictionary<int, KingSettingTIPData>();

		public KingSettingTIPDataTable(string fileName) : base(fileName){
			OnEntryUpdate = new FnUpdateEntry(_ParseData);
		}

		bool _ParseData(string[] row){
			try{
				KingSettingTIPData e = new KingSettingTIPData();
				e.Serialize(row);
				// Duplicate series numbers overwrite earlier rows, and rows that throw are
				// skipped.
				m_Data[e.Hero_series] = e;
			}
			catch(Exception){
			}

			return true;
		}

		public Dictionary<int, KingSettingTIPData> Data{
			get{
				return m_Data;
			}
			set{
				m_Data = value;
			}
		}

	}
}
