/*
 * Loads the king settings file through GUtTable, turning each row passed to _ParseData into a
 * KingSettingData keyed by levelId.
 */
namespace KingTable{
	using System;
	using System.Collections.Generic;

	public class KingSettingDataTable : GUtTable {

		Dictionary<int, KingSettingData> m_Data = new Dictionary<int, KingSettingData>();

		public KingSettingDataTable(string fileName) : base(fileName){
			OnEntryUpdate = new FnUpdateEntry(_ParseData);
		}

		bool _ParseData(string[] row){
			try{
				KingSettingData e = new KingSettingData();
				e.Serialize(row);
				// A later row with the same levelId replaces the earlier one, and rows that throw
				// are skipped.
				m_Data[e.levelId] = e;
			}
			catch(Exception){
			}

			return true;
		}

		public Dictionary<int, KingSettingData> Data{
			get{
				return m_Data;
			}
			set{
				m_Data = value;
			}
		}

	}
}
