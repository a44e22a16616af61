/*
 * Holds one shop row with a raw time string, draw probability, group, item, amount, target and
 * price, plus a version list. Serialize reads eleven columns in a fixed order, and GetVersion
 * turns the last one into integers. Version picks one of them by
 * OpenVersionManager.Instance.version_pvpShop. RankBattleShopTable builds one per row and stores
 * it by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
	public sealed class RankBattleShop : GUtEntry
	{
        #region Members

	    public int m_ID;
	    public int m_Type;
	    /// <summary>
	    /// Kept as the raw column text; nothing here parses it.
	    /// </summary>
	    public string m_Time;
	    public int m_Probabilit;
	    public int m_Group;
	    public int m_ItemID;
	    public int m_ItemName;
	    public int m_Amount;
	    public int m_Target;
	    public int m_Price;
	    /// <summary>
	    /// Filled from column 10 by GetVersion and indexed by Version, which needs it to hold at
	    /// least one value.
	    /// </summary>
	    public List<int> m_Version;
    #endregion

        public RankBattleShop()
		{
            m_ID =  m_Type = m_Probabilit = m_Group = m_ItemID = m_ItemName = m_Amount = m_Target = m_Price = 0;
            m_Time = string.Empty;
            m_Version = new List<int>();
        }

        /// <summary>
        /// Splits on ';' and converts each piece with Convert.ToInt32: "2;4" gives [2, 4], while an
        /// empty or non-numeric piece throws and is caught by RankBattleShopTable._ParseData.
        /// </summary>
        public List<int> GetVersion(string s)
        {
            List<string> s_list = new List<string>();
            List<int> re_list = new List<int>();
            s_list = s.Split(';').ToList();
            for (var i = 0; i < s_list.Count; i++)
            {
                re_list.Add(Convert.ToInt32(s_list[i]));
            }

            return re_list;
        }

        #region Property

        /// <summary>ID</summary>
        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        /// <summary>活动类型</summary>
        public int Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public string MyTime
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        /// <summary>抽取概率</summary>
        public int Probabilit
        {
            get { return m_Probabilit; }
            set { m_Probabilit = value; }
        }

        /// <summary>商品分组</summary>
        public int Group
        {
            get { return m_Group; }
            set { m_Group = value; }
        }

        /// <summary>商品ID</summary>
        public int ItemID
        {
            get { return m_ItemID; }
            set { m_ItemID = value; }
        }

        /// <summary>道具名字</summary>
        public int ItemName
        {
            get { return m_ItemName; }
            set { m_ItemName = value; }
        }

        /// <summary>数量</summary>
        public int Amount
        {
            get { return m_Amount; }
            set { m_Amount = value; }
        }

        public int Target
        {
            get { return m_Target; }
            set { m_Target = value; }
        }

        /// <summary>购买价格</summary>
        public int Price
        {
            get { return m_Price; }
            set { m_Price = value; }
        }

        /// <summary>需要活动版本</summary>
        public int Version
        {
            get 
            { 
                // Settings past the end clamp to the last value: with m_Version [2, 4],
                // version_pvpShop 0 gives 2 and version_pvpShop 3 gives 4.
                if(OpenVersionManager.Instance.version_pvpShop >= m_Version.Count)
                { return m_Version[m_Version.Count - 1]; }
                else
                { return m_Version[OpenVersionManager.Instance.version_pvpShop]; }
            }
        }

        #endregion

		#region Methods (public)

		public override void Serialize(string[] row)
		{
			// Starts at -1 so the first ++index reads column 0; the layout is ID, Type, Time,
			// Probabilit, Group, ItemID, ItemName, Amount, Target, Price, then the version list.
			int index = -1;

            m_ID = _ToInt32(row, ++index, 0);
            m_Type = _ToInt32(row, ++index, 0);
            // Time and the version list are read with row[++index] directly, so a short row throws
            // at whichever of these raw reads falls past the end.
            m_Time = row[++index];
            m_Probabilit = _ToInt32(row, ++index, 0);
            m_Group = _ToInt32(row, ++index, 0);
            m_ItemID = _ToInt32(row, ++index, 0);
            m_ItemName = _ToInt32(row, ++index, 0);
            m_Amount = _ToInt32(row, ++index, 0);
            m_Target = _ToInt32(row, ++index, 0);
            m_Price = _ToInt32(row, ++index, 0);
            m_Version = GetVersion(row[++index]);
        }

        /// <summary>
        /// Returns the parsed int, or defVal when text doesn't parse.
        /// </summary>
        private int ReadInt32(string text, int defVal)
        {
            int result;
            return int.TryParse(text, out result) ? result : defVal;
        }

        /// <summary>
        /// Calling this reads Version, so it needs OpenVersionManager.Instance and a filled
        /// m_Version.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[PvpShop: ID={0}, Type={1}, Probabilit={2}, Group={3}, ItemID={4}, ItemName={5}, Amount={6}, Target={7}, Price={8}, Version={9}]", 
                ID, Type, Probabilit, Group, ItemID, ItemName,Amount, Target, Price, Version);
        }


		#endregion
	}
}
