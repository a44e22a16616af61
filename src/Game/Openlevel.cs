/*
 * Holds one row of the open-level table: an ID, an icon name, a level, an info number and a title
 * number, which Serialize reads in that column order. The Datas list starts empty and Serialize
 * does not fill it. OpenlevelTable creates one instance per row and keys it by ID.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
    public sealed class Openlevel : GUtEntry
    {
        public int m_ID;
        public string m_IconName;
        public int m_Level;
        public int m_Info;
        public int m_Title;
        private List<int> m_datas;
        public Openlevel()
        {
            m_ID = m_Level = m_Title = 0;
            m_IconName = string.Empty;
            m_datas = new List<int>();
            
        }
        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }
        public string IconName
        {
            get { return m_IconName; }
            set { m_IconName = value; }
        }
        public int Level
        {
            get { return m_Level; }
            set { m_Level = value; }
        }
        public int Info
        {
            get { return m_Info; }
            set { m_Info = value; }
        }
       
        public int Title
        {
            get { return m_Title; }
            set { m_Title = value; }
        }

        public List<int> Datas
        {
            get { return m_datas; }
            set { m_datas = value; }
        }

        /// <summary>
        /// Columns are read strictly by position from index 0. Numeric cells go through _ToInt32
        /// with 0 passed as the default, while the icon name is taken raw, so a row shorter than
        /// two cells throws here and OpenlevelTable logs that row.
        /// </summary>
        public override void Serialize(string[] row)
        {
            int i = -1;
            m_ID = _ToInt32(row, ++i, 0);
            m_IconName  = row[++i];
            m_Level = _ToInt32(row, ++i, 0);
            m_Info = _ToInt32(row, ++i, 0);
            Title = _ToInt32(row, ++i, 0);
        }
        int ReadInt32(string text, int defVal)
        {
			int parsed;
            return int.TryParse(text, out parsed) ? parsed : defVal;
        }
    }
        
}
