/*
 * Loads RankBattleShop rows through the OnEntryUpdate callback into a dictionary by ID and a list
 * of IDs in load order; GetRankBattleShopData returns null for an unknown ID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class RankBattleShopTable : GUtTable
	{
		#region Property
		private Dictionary<int, RankBattleShop> m_Data = new Dictionary<int, RankBattleShop>();
		public Dictionary<int, RankBattleShop> Data {get { return m_Data; } set { m_Data = value; }}

        private List<int> GetData = new List<int>();
        public List<int> RankBattleShopData { get { return GetData; } set { GetData = value; } }

        #endregion

        public RankBattleShopTable(string fileName) : base(fileName)
		{
			OnEntryUpdate =_ParseData;
		}

		private bool _ParseData(string[] row)
        {
            try
            {
                RankBattleShop newData = new RankBattleShop();
                newData.Serialize(row);
                // A repeated ID overwrites the stored entry yet is added to the list again; a row
                // that throws, for example from GetVersion, is logged and skipped, and true is
                // returned either way.
                m_Data[newData.ID] = newData;
                GetData.Add(newData.ID);
            }
            catch
            {
                Debug.LogError("FreeShopTable Error " + string.Join(",", row));
            }
            return true;
        }

		public RankBattleShop GetRankBattleShopData(int infoID)
		{
			return m_Data.ContainsKey(infoID) ? m_Data[infoID] : null;
		}

	}
}
