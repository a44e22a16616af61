namespace KingTable{
	#region Class KingSettingTIPData

	/// <summary>
	/// One tip row. Hero_series is the key, and Hero_tip can hold {0} for a skill value.
	/// </summary>
	public sealed class KingSettingTIPData : GUtEntry {
		public int			Hero_series;				
		public string		Hero_tip;				
			
		///<summary>
		/// Constructor
		///</summary>
		public KingSettingTIPData(){
			Hero_series = 0;
			Hero_tip = string.Empty;
		}

		public int HeroSeries {
			get { return Hero_series; }
			set { Hero_series = value; }
		}

		public string HeroTip {
			get { return Hero_tip; }
			set { Hero_tip = value; }
		}

		///<summary>
		/// Serialize this item.
		///</summary>
		public override void Serialize(string[] row){
			int idx = -1;


			Hero_series = _ToInt32(row, ++idx, 0);

			Hero_tip = row[++idx];

		}

	}//End of class
	#endregion

}//End of namespace
