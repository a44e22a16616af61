/*
 * Holds one shop item's data: type, item, amount, currency, a shown price and a discounted price,
 * stock and current purchase count, a group and a start and end time. It is a plain data holder
 * whose values are set through its properties or public fields.
 */
using System;
using UnityEngine;

namespace Game
{
	public sealed class RareShop : GUtEntry
	{
        #region Members

	    public int m_ID;
	    public int m_Type;

	    public int m_ItemID;
	    public int m_ItemName;
	    public int m_Amount;
	    public int m_Money;
	    public int m_FakePrice;
	    public int m_RealPrice;
	    public int m_SetNum;
	    public int m_CurrentNum;

        public int m_GroupID;

        /// <summary>
        /// The constructor doesn't set this, so it and m_EndTime hold default(DateTimeOffset) until
        /// assigned through StartTime and EndTime.
        /// </summary>
        public DateTimeOffset m_StartTime;
        public DateTimeOffset m_EndTime;
        #endregion

        public RareShop()
		{
		    // Sets all eleven int fields to 0 in one chained assignment.
		    m_ID = m_Type = m_ItemID = m_ItemName = m_Amount = m_Money = m_FakePrice = m_RealPrice = m_SetNum = m_CurrentNum = m_GroupID = 0;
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

        /// <summary>伪价格</summary>
        public int FakePrice
        {
            get { return m_FakePrice; }
            set { m_FakePrice = value; }
        }

        /// <summary>折扣价</summary>
        public int RealPrice
        {
            get { return m_RealPrice; }
            set { m_RealPrice = value; }
        }

        /// <summary>库存</summary>
        public int SetNum
        {
            get { return m_SetNum; }
            set { m_SetNum = value; }
        }

        /// <summary>当前购买数</summary>
        public int CurrentNum
        {
            // Like every setter here, this stores the value as given; nothing in this class ties
            // CurrentNum to SetNum.
            get { return m_CurrentNum; }
            set { m_CurrentNum = value; }
        }

        public int GroupID
        {
            get { return m_GroupID; }
            set { m_GroupID = value; }
        }

        public DateTimeOffset StartTime
        {
            get { return m_StartTime; }
            set { m_StartTime = value; }
        }

        public DateTimeOffset EndTime
        {
            get { return m_EndTime; }
            set { m_EndTime = value; }
        }

		#endregion
	}
}
