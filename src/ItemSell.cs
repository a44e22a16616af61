/*
 * Holds one sell row: a coin amount, up to three item-and-amount pairs, and a type code, each
 * field also exposed through a matching property. Serialize fills all nine fields from the row's
 * first nine columns in declaration order.
 */
using UnityEngine;
using System;

public class ItemSell : GUtEntry
{
	public int m_ID;
	public int m_Coin;	///< 獲得銀兩
	public int m_ItemName1;	///< 獲得道具名稱
	public int m_Amount1;	///< 數量
	public int m_ItemName2;	///< 獲得道具名稱
	public int m_Amount2;	///< 數量
	public int m_ItemName3;	///< 獲得道具名稱
	public int m_Amount3;	///< 數量
	public int m_Type; 		///< 種類  0卡牌  1道具

	public ItemSell ()
	{
		// m_Type is left out of this chain and starts at the int default of 0.
		this.m_ID = this.m_Coin = this.m_ItemName1 = this.m_Amount1 = this.m_ItemName2 = this.m_Amount2 = this.m_ItemName3 = this.m_Amount3 = 0;
	}

	public int ID{
		set{ m_ID = value; }
		get{ return m_ID; }
	}

	public int Coin{
		set{ m_Coin = value; }
		get{ return m_Coin; }
	}
	
	public int ItemName1{
		set{ m_ItemName1 = value; }
		get{ return m_ItemName1; }
	}
	
	public int Amount1{
		set{m_Amount1 = value;}
		get{return m_Amount1;}
	}

	public int ItemName2{
		set{ m_ItemName2 = value; }
		get{ return m_ItemName2; }
	}
	
	public int Amount2{
		set{m_Amount2 = value;}
		get{return m_Amount2;}
	}

	public int ItemName3{
		set{ m_ItemName3 = value; }
		get{ return m_ItemName3; }
	}
	
	public int Amount3{
		set{m_Amount3 = value;}
		get{return m_Amount3;}
	}
	
	public int Type{
		set{m_Type =value;}
		get{ return m_Type;}
	}

	public override void Serialize(string[] row)
	{
		// Column 0 is ID and 1 is Coin; 2 through 7 alternate item and amount for the three pairs,
		// and 8 is Type.
		int a = -1;
		
		m_ID			= _ToInt32(row, ++a);
		m_Coin			= _ToInt32(row, ++a);
		m_ItemName1 	= _ToInt32(row, ++a);
		m_Amount1 		= _ToInt32(row, ++a);
		m_ItemName2 	= _ToInt32(row, ++a);
		m_Amount2 		= _ToInt32(row, ++a);
		m_ItemName3 	= _ToInt32(row, ++a);
		m_Amount3 		= _ToInt32(row, ++a);
		m_Type			= _ToInt32(row, ++a);
	}

	
	/// <summary>
	/// Returns defVal when text is not a valid int; for example, "abc" with defVal 5 gives 5.
	/// </summary>
	private int ReadInt32(string text, int defVal)
	{
		int out_val;

		return int.TryParse (text, out out_val) ? out_val : defVal;
	}

	/// <summary>
	/// Lists every field except Type.
	/// </summary>
	public override string ToString ()
	{
		return string.Format ("[FreeShop: ID={0}, Coin={1}, ItemName1={2}, Amount1={3}, ItemName2={4}, Amount2={5}, ItemName3={6}, Amount3={7}", this.ID, this.Coin, this.ItemName1, this.Amount1, this.ItemName2, this.Amount2, this.ItemName3, this.Amount3);
	}
}
