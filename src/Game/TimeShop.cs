/*
 * Holds one shop item's data: type, item, amount, currency, price and an index, as public fields
 * with matching properties. Values are assigned from outside through the properties or fields, and
 * the constructor sets all eight to 0.
 */
using System;
using UnityEngine;

namespace Game
{
	public sealed class TimeShop : GUtEntry
	{
        #region Members

	    public int m_ID;
	    public int m_Type;
	    public int m_ItemID;
	    public int m_ItemName;
	    public int m_Amount;
	    public int m_Money;
	    public int m_Price;
	    /// <summary>
	    /// Exposed as Index; it is plain data, with no ordering or range enforced in this class.
	    /// </summary>
	    public int m_index;
        #endregion

        public TimeShop()
		{
		    m_ID = m_Type = m_ItemID = m_ItemName = m_Amount = m_Money = m_Price = m_index = 0;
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

        /// <summary>序列</summary>
        public int Index
        {
            get { return m_index; }
            set { m_index = value; }
        }
        #endregion

    }
}
