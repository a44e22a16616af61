/*
 * Loads FreeShop rows through the OnEntryUpdate callback, keeping them in a dictionary by ID and
 * their IDs in a list in load order; GetFreeShopData returns null for an unknown ID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class FreeShopTable : GUtTable
	{
		#region Property
		private Dictionary<int, FreeShop> m_Data = new Dictionary<int, FreeShop>();
		public Dictionary<int, FreeShop> Data {get { return m_Data; } set { m_Data = value; }}

        private List<int> GetData = new List<int>();
        public List<int> FreeShopData { get { return GetData; } set { GetData = value; } }

        #endregion

        public FreeShopTable(string fileName) : base(fileName)
		{
			OnEntryUpdate =_ParseData;
		}

		private bool _ParseData(string[] row)
        {
            try
            {
                FreeShop newData = new FreeShop();
                newData.Serialize(row);
                // A repeated ID replaces the stored entry but is appended to the list again; a row
                // that throws is logged and stored nowhere, and true is returned either way.
                m_Data[newData.ID] = newData;
                GetData.Add(newData.ID);
            }
            catch
            {
                Debug.LogError("FreeShopTable Error " + string.Join(",", row));
            }
            return true;
        }

		public FreeShop GetFreeShopData(int infoID)
		{
			return m_Data.ContainsKey(infoID) ? m_Data[infoID] : null;
		}

	}
}
