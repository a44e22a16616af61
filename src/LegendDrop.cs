/*
 * Holds one drop row that links a level (m_NameID) and a guard to two gift slots, each with an
 * item ID, a count and a drop probability. The second slot's fields carry the Gold_ prefix.
 * Serialize fills the nine fields from the row in declaration order.
 */
using UnityEngine;

public class LegendDrop : GUtEntry
{
	public int m_ID;					///< 編號
	public int m_NameID;				///< 關卡編號
	public int m_Guard;					///< 守衛名稱
	public int m_GiftID;				///< 道具編號
	public int m_Number;				///< 數量
	public int m_GiftProbability;		///< 道具掉落機率
	public int m_Gold_GiftID;			///< 道具編號
	public int m_Gold_Number;			///< 數量
	public int m_Gold_GiftProbability;	///< 道具掉落機率
	
	public LegendDrop ()
	{
		// Zeroes every field, which matches the int default.
		this.m_ID = this.m_NameID = this.m_Guard = this.m_GiftID = this.m_Number 
					= this.m_GiftProbability = this.m_Gold_GiftID = this.m_Gold_Number
					= this.m_Gold_GiftProbability = 0;
	}
	
	public int ID{
		set{ m_ID = value; }
		get{ return m_ID; }
	}
	
	public int NameID{
		set{ m_NameID = value; }
		get{ return m_NameID; }
	}
	
	public int Guard{
		set{ m_Guard = value; }
		get{ return m_Guard; }
	}

	public int GiftID{
		set{ m_GiftID = value; }
		get{ return m_GiftID; }
	}

	public int Number{
		set{ m_Number = value; }
		get{ return m_Number; }
	}

	public int GiftProbability{
		set{ m_GiftProbability = value; }
		get{ return m_GiftProbability; }
	}
	
	public int Gold_GiftID{
		set{ m_Gold_GiftID = value; }
		get{ return m_Gold_GiftID; }
	}
	
	public int Gold_Number{
		set{ m_Gold_Number = value; }
		get{ return m_Gold_Number; }
	}

	public int Gold_GiftProbability{
		set{ m_Gold_GiftProbability = value; }
		get{ return m_Gold_GiftProbability; }
	}

	public override void Serialize(string[] row)
	{
		// Index 0 is ID, 1 is NameID and 2 is Guard; 3 to 5 hold the first gift's ID, count and
		// probability, and 6 to 8 hold the Gold_ gift's.
		int a = -1;
		
		m_ID	  	 	 = _ToInt32(row, ++a);
		m_NameID		 = _ToInt32(row, ++a);
		m_Guard 		 = _ToInt32(row, ++a);
		m_GiftID 		 = _ToInt32(row, ++a);
		m_Number 		 = _ToInt32(row, ++a);
		m_GiftProbability = _ToInt32(row, ++a);
		m_Gold_GiftID = _ToInt32(row, ++a);
		m_Gold_Number = _ToInt32(row, ++a);
		m_Gold_GiftProbability = _ToInt32(row, ++a);
		
	}
}
