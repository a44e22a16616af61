/*
 * Loads rows of a per-level stat table into MilitarySaint entries and keeps them in a dictionary
 * keyed by level. MilitarySaintTable registers _ParseData as its OnEntryUpdate callback. Each row
 * passed there becomes a new MilitarySaint, is filled by Serialize, and is stored under its
 * m_Level.
 */
using Game;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    public sealed class MilitarySaint : GUtEntry
    {

		public int m_Level;
		public int m_CompatExp;
		public int m_Hp;
		public int m_Sp;
		public int m_Str;
		public int m_Int;

        public MilitarySaint()
        {
			m_Level = m_CompatExp = m_Hp = m_Sp = m_Str = m_Int = 0;
        }

        public int Level { get { return m_Level; } set { m_Level = value; } }
        public int CompatExp { get { return m_CompatExp; } set { m_CompatExp = value; } }
        public int Hp { get { return m_Hp; } set { m_Hp = value; } }
        public int Sp { get { return m_Sp; } set { m_Sp = value; } }
        public int Str { get { return m_Str; } set { m_Str = value; } }
        public int Int { get { return m_Int; } set { m_Int = value; } }

        /// <summary>
        /// Reads six columns in fixed order: level, CompatExp, Hp, Sp, Str and Int. Each goes
        /// through the inherited _ToInt32 with 0 as the third argument, and the pre-increment from
        /// -1 makes the first read use column 0.
        /// </summary>
        public override void Serialize(string[] row)
        {
            int index = -1;

			m_Level = _ToInt32(row, ++index, 0);
			m_CompatExp = _ToInt32(row, ++index, 0);
			m_Hp = _ToInt32(row, ++index, 0);
			m_Sp = _ToInt32(row, ++index, 0);
			m_Str = _ToInt32(row, ++index, 0);
			m_Int = _ToInt32(row, ++index, 0);
        }

        private int ReadInt32(string text, int defVal)
        {
            int result;
            return int.TryParse(text, out result) ? result : defVal;
        }
    }

    public class MilitarySaintTable : GUtTable
    {
		private Dictionary<int,MilitarySaint> m_Data = new Dictionary<int, MilitarySaint>();
        public MilitarySaintTable(string fileName)
            : base(fileName)
		{
            OnEntryUpdate = _ParseData;
        }
        private bool _ParseData(string[] row){
			try {
				MilitarySaint entry = new MilitarySaint();
				entry.Serialize(row);
				// A later row with the same level replaces the earlier one. Any exception is
				// logged with the row's cells joined by commas, and true is returned either way.
				m_Data[entry.m_Level]=entry;
			}catch{
				Debug.LogError("MilitarySaintTable Error "
				               +string.Join(",", row));
			}
			return true;
        }

		public MilitarySaint GetMilitarySaintData(int infoID)
		{
			// Returns null when no row has that level.
			return m_Data.ContainsKey(infoID) ? m_Data[infoID] : null;
		}
		public Dictionary<int,MilitarySaint> Data{
			get{ return m_Data; }
			set{ m_Data = value; }
		}
    }
}
