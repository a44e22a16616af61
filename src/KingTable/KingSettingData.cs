/*
 * Represents one row of the king settings table. Serialize assigns the string columns to fields by
 * position, and KingSettingDataTable files each entry by levelId. The four skill IDs, four floats
 * and six suggestions are also copied, in column order, into SkillList, DoubleList and
 * SuggestList. King.GetStatusContent reads the skill, double and tip fields.
 */
namespace KingTable{
	using System.Collections.Generic;

	#region Class KingSettingData

	public sealed class KingSettingData : GUtEntry {
		public int modelName;				
		public int levelId;				
		public int skill1;				
		public int skill2;				
		public int skill3;				
		public int skill4;				
		public float double1;				
		public float double2;				
		public float double3;				
		public float double4;				
		public int Suggest1;				
		public int Suggest2;				
		public int Suggest3;				
		public int Suggest4;				
		public int Suggest5;				
		public int Suggest6;				
		public string head;				
		public int name;				
		public int tip;
	    public List<int> SuggestList = new List<int>();

        public List<int> SkillList = new List<int>();

        public List<float> DoubleList = new List<float>();

		public KingSettingData(){
		}
		
		/// <summary>
		/// Nineteen columns are read in a fixed order through ++idx, so moving one assignment
		/// shifts every later field.
		/// </summary>
		public override void Serialize(string[] row){
			int idx = -1;


			modelName = _ToInt32(row, ++idx, 0);

			levelId = _ToInt32(row, ++idx, 0);

			skill1 = _ToInt32(row, ++idx, 0);

			skill2 = _ToInt32(row, ++idx, 0);

			skill3 = _ToInt32(row, ++idx, 0);

			skill4 = _ToInt32(row, ++idx, 0);
            {
                // The lists are only appended to, so calling Serialize twice on one instance
                // doubles their contents.
                SkillList.Add(skill1);
                SkillList.Add(skill2);
                SkillList.Add(skill3);
                SkillList.Add(skill4);
            }

			double1 = _ToFloat(row, ++idx, 0f);

			double2 = _ToFloat(row, ++idx, 0f);

			double3 = _ToFloat(row, ++idx, 0f);

			double4 = _ToFloat(row, ++idx, 0f);
            {
                DoubleList.Add(double1);
                DoubleList.Add(double2);
                DoubleList.Add(double3);
                DoubleList.Add(double4);
            }

			Suggest1 = _ToInt32(row, ++idx, 0);

			Suggest2 = _ToInt32(row, ++idx, 0);

			Suggest3 = _ToInt32(row, ++idx, 0);

			Suggest4 = _ToInt32(row, ++idx, 0);

			Suggest5 = _ToInt32(row, ++idx, 0);

			Suggest6 = _ToInt32(row, ++idx, 0);
            {
                SuggestList.Add(Suggest1);
                SuggestList.Add(Suggest2);
                SuggestList.Add(Suggest3);
                SuggestList.Add(Suggest4);
                SuggestList.Add(Suggest5);
                SuggestList.Add(Suggest6);
            }

			// Read straight from the row without a converter, so a row lacking this column throws;
			// the table's parser catches that.
			head = row[++idx];


			name = _ToInt32(row, ++idx, 0);

			tip = _ToInt32(row, ++idx, 0);

		}
	}//End of class
	#endregion

}//End of namespace
