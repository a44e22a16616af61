/*
 * Loads ItemShop rows through the OnEntryUpdate callback into a dictionary by ID; GetItemShopData
 * returns null for an unknown ID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class ItemShopTable : GUtTable
	{
		#region Property
		private Dictionary<int, ItemShop> m_Data = new Dictionary<int, ItemShop>();
		public Dictionary<int, ItemShop> Data {get { return m_Data; } set { m_Data = value; }}

        #endregion

		public ItemShopTable(string fileName) : base(fileName)
		{
			OnEntryUpdate =_ParseData;
		}

		private bool _ParseData(string[] row)
		{
		    try
		    {
		        ItemShop newData = new ItemShop();
                newData.Serialize(row);
                // A repeated ID replaces the earlier entry; a row that throws is only logged, and
                // true is returned in both cases.
                m_Data[newData.ID] = newData;
            }
            catch
            {
                Debug.LogError("NormalShopTable Error " + string.Join(",", row));
            }
		    return true;
		}

		public ItemShop GetItemShopData(int infoID)
		{
			return m_Data.ContainsKey(infoID) ? m_Data[infoID] : null;
		}


	}
}
