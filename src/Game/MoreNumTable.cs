/*
 * Loads MoreNum rows through the OnEntryUpdate callback into a dictionary keyed by each row's
 * first column; GetMoreNumData returns null for an unknown ID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class MoreNumTable : GUtTable
	{
		#region Property
		private Dictionary<int, MoreNum> m_Data = new Dictionary<int, MoreNum>();
		public Dictionary<int, MoreNum> Data {get { return m_Data; } set { m_Data = value; }}

        #endregion
		
		public MoreNumTable(string fileName) : base(fileName)
		{
			OnEntryUpdate =_ParseData;
		}

		private bool _ParseData(string[] row)
        {
            try
            {
                MoreNum newData = new MoreNum();
                newData.Serialize(row);
                // A repeated ID replaces the earlier entry; a row that throws is only logged, and
                // true is returned either way.
                m_Data[newData.ID] = newData;
            }
            catch
            {
                Debug.LogError("MoreNumTable Error " + string.Join(",", row));
            }
            return true;
        }

		public MoreNum GetMoreNumData(int infoID)
		{
			return m_Data.ContainsKey(infoID) ? m_Data[infoID] : null;
		}

	}
}
