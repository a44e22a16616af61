/*
 * Holds one row as an ID plus the list of its integer columns, read back through a clamped
 * indexer; MoreNumTable stores these by ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public sealed class MoreNum : GUtEntry
	{
        #region Members

        public int m_ID;
        public List<int> m_data;

        #endregion

		public MoreNum()
		{
            m_ID = 0;
            m_data = new List<int>(); 
		}

        public int this[int index]
		{
			get
            {
                // Indexes past the end return the last value: with data [5, 8, 10], this[7] gives
                // 10.
                return m_data[Math.Min(index, m_data.Count - 1)];
            }
		}

		#region Property

        /// <summary>ID</summary>
        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
		}

		public List<int> Data { set { m_data = value; } }

		#endregion


		#region Methods (public)

		public override void Serialize(string[] row)
		{
			int index = -1;
            m_ID = _ToInt32(row, ++index, 0);
            // index is 0 after the ID read, so the loop starts at column 0 and m_data[0] holds the
            // ID again; this[k] then returns column k.
            for (; index < row.Length; index++)
            {
                m_data.Add(_ToInt32(row, index, 0));
            }
        }

        private int ReadInt32(string text, int defVal)
        {
            int result;
            return int.TryParse(text, out result) ? result : defVal;
        }

        public override string ToString()
        {
            return string.Format("[NormalShop: ID={0}]", ID);
        }

		#endregion
	}
}
