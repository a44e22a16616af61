/*
 * Loads NormalShop rows through the OnEntryUpdate callback, keeping them in a dictionary by ID and
 * their IDs in load order in ShopData; GetNormalShopData returns null for an unknown ID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class NormalShopTable : GUtTable
	{
		#region Property
		private Dictionary<int, NormalShop> m_Data = new Dictionary<int, NormalShop>();
		public Dictionary<int, NormalShop> Data {get { return m_Data; } set { m_Data = value; }}
		
		private List<int> GetData = new List<int>();
		public List<int> ShopData { get { return GetData; } set { GetData = value; } }

		#endregion
		
		public NormalShopTable(string fileName) : base(fileName)
		{
			OnEntryUpdate =_ParseData;
		}

		private bool _ParseData(string[] row)
		{
		    try
		    {
		        NormalShop newData = new NormalShop();
		        newData.Serialize(row);
		        // A repeated ID replaces the stored entry but is appended to the list again; a row
		        // that throws is logged and stored nowhere, and true is returned either way.
		        m_Data[newData.ID] = newData;
                GetData.Add(newData.ID);

            }
		    catch
		    {
		        Debug.LogError("NormalShopTable Error " + string.Join(",", row));
		    }
		    return true;
		}

		public NormalShop GetNormalShopData(int infoID)
		{
			return m_Data.ContainsKey(infoID) ? m_Data[infoID] : null;
		}
	}
}
