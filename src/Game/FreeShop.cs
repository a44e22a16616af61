/*
 * Holds one row of a shop table whose entries carry a draw probability, group, item, amount,
 * currency and price, plus a list of version values. Serialize reads the row's columns in a fixed
 * order, with GetVersion turning the last column into integers. The Version property later picks
 * one of those values by OpenVersionManager.Instance.version_freeShop. FreeShopTable builds one of
 * these per row and stores it by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
	public sealed class FreeShop : GUtEntry
	{
        #region Members

        public int m_ID;
        public int m_Type;
        public int m_Probabilit;
        public int m_Group;
        public int m_ItemID;
        public int m_ItemName;
        public int m_Amount;
        public int m_Money;
        public int m_Price;
        /// <summary>
        /// Filled from the last column by GetVersion and indexed by Version, which needs it to hold
        /// at least one value.
        /// </summary>
        public List<int> m_Version;

        #endregion

        public FreeShop()
		{
            m_ID =  m_Type = m_Probabilit = m_Group = m_ItemID = m_ItemName = m_Amount = m_Money = m_Price = 0;
            m_Version = new List<int>();
        }

        /// <summary>
        /// Splits on ';' and converts each piece with Convert.ToInt32, so "1;2;3" gives [1, 2, 3];
        /// an empty or non-numeric piece throws, which FreeShopTable._ParseData catches and logs.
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

        /// <summary>货币类型</summary>
        public int Money
        {
            get { return m_Money; }
            set { m_Money = value; }
        }

        /// <summary>原价</summary>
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
                // Settings past the end fall back to the last entry: with m_Version [1, 2, 3],
                // version_freeShop 1 gives 2 and version_freeShop 5 gives 3.
                if(OpenVersionManager.Instance.version_freeShop >= m_Version.Count)
                { return m_Version[m_Version.Count - 1]; }
                else
                { return m_Version[OpenVersionManager.Instance.version_freeShop]; }
            }
        }

		#endregion

		#region Methods (public)

		public override void Serialize(string[] row)
		{
			// Starts at -1 so each ++index reads the next column, beginning at column 0; the
			// layout is ID, Type, Probabilit, Group, ItemID, ItemName, Amount, Money, Price, then
			// the version list in column 9.
			int index = -1;

            m_ID = _ToInt32(row, ++index, 0);
            m_Type = _ToInt32(row, ++index, 0);
            m_Probabilit = _ToInt32(row, ++index, 0);
            m_Group = _ToInt32(row, ++index, 0);
            m_ItemID = _ToInt32(row, ++index, 0);
            m_ItemName = _ToInt32(row, ++index, 0);
            m_Amount = _ToInt32(row, ++index, 0);
            m_Money = _ToInt32(row, ++index, 0);
            m_Price = _ToInt32(row, ++index, 0);
            // Column 9 is read raw, so a row shorter than ten columns throws
            // IndexOutOfRangeException here.
            m_Version = GetVersion(row[++index]);
        }

        /// <summary>
        /// Returns the parsed value, or defVal when text isn't a valid int.
        /// </summary>
        private int ReadInt32(string text, int defVal)
        {
            int result;
            return int.TryParse(text, out result) ? result : defVal;
        }

        /// <summary>
        /// Reading Version here depends on OpenVersionManager.Instance and on m_Version being
        /// filled.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[FreeShop: ID={0}, Type={1}, Probabilit={2}, Group={3}, ItemID={4}, ItemName={5}, Amount={6}, Money={7}, Price={8}, Version={9}]", 
                ID, Type, Probabilit, Group, ItemID, ItemName, Amount,Money, Price, Version);
        }


		#endregion
	}
}
