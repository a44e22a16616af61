/*
 * Holds one synthesis row: how many fragments are needed, and which item results and in what
 * amount. Serialize reads the four fields from columns 0 to 3 in declaration order.
 */
using UnityEngine;

public class ItemSynthesis : GUtEntry
{
	public int m_ID;
	public int m_FragmentAmount;	///< 需要碎片數量
	public int m_ItemID;	///< 獲得道具編號
	public int m_Amount;	///< 數量

	public ItemSynthesis ()
	{
		this.m_ID = this.m_FragmentAmount = this.m_ItemID = this.m_Amount = 0;
	}

	public int ID{
		set{ m_ID = value; }
		get{ return m_ID; }
	}

	public int FragmentAmount{
		set{ m_FragmentAmount = value; }
		get{ return m_FragmentAmount; }
	}
	
	public int ItemID{
		set{ m_ItemID = value; }
		get{ return m_ItemID; }
	}
	
	public int Amount{
		set{m_Amount = value;}
		get{return m_Amount;}
	}

	public override void Serialize(string[] row)
	{
		int a = -1;
		
		m_ID	  	 	 = _ToInt32(row, ++a);
		m_FragmentAmount = _ToInt32(row, ++a);
		m_ItemID 	 = _ToInt32(row, ++a);
		m_Amount 		 = _ToInt32(row, ++a);

	}
	
	/// <summary>
	/// Falls back to defVal whenever int.TryParse fails, including on null text.
	/// </summary>
	private int ReadInt32(string text, int defVal)
	{
		int out_val;

		return int.TryParse (text, out out_val) ? out_val : defVal;
	}

	/// <summary>
	/// Formats all four fields into one line.
	/// </summary>
	public override string ToString ()
	{
		return string.Format ("[FreeShop: ID={0}, FragmentAmount={1}, ItemID={2}, Amount={3}", this.ID, this.FragmentAmount, this.ItemID, this.Amount);
	}
}
