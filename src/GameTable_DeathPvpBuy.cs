/*
 * Loads rows of a death-match PvP purchase table into read-only entries keyed by integer. Each
 * DeathPvpBuy reads ten columns in order. DeathPvpBuyTable creates one entry per new key in
 * _MakeEntry and hands it back for filling. Data exposes the resulting map.
 */
using System.Collections.Generic;

// 데스매치 Pvp 아이템 구매 테이블 
public class DeathPvpBuy : GUtEntry
{
    public int m_ID;
	public int m_DPVPSwitch;
	public int m_MoreNumID;
	public int m_ItemID1;
	public int m_ItemAmout1;
	public int m_ItemID2;
	public int m_ItemAmout2;
	public int m_ItemID3;
	public int m_ItemAmout3;
	public int m_BuyCount;
	
	public int ID {
		get {
			return m_ID;
		}
	}
	
	public int DPVPSwitch {
		get {
			return m_DPVPSwitch;
		}
	}
	
	public int MoreNumID {
		get {
			return m_MoreNumID;
		}
	}

	public int ItemID1 {
		get {
			return m_ItemID1;
		}
	}

	public int ItemAmout1 {
		get {
			return m_ItemAmout1;
		}
	}

	public int ItemID2 {
		get {
			return m_ItemID2;
		}
	}
	
	public int ItemAmout2 {
		get {
			return m_ItemAmout2;
		}
	}
	
	public int ItemID3 {
		get {
			return m_ItemID3;
		}
	}
	
	public int ItemAmout3 {
		get {
			return m_ItemAmout3;
		}
	}
	
	public int BuyCount {
		get {
			return m_BuyCount;
		}
	}	
	
    public DeathPvpBuy()
	{
		m_ID = 0;
		m_DPVPSwitch = 0;
		m_MoreNumID = 0;
		m_ItemID1 = 0;
		m_ItemAmout1 = 0;
		m_ItemID2 = 0;
		m_ItemAmout2 = 0;
		m_ItemID3 = 0;
		m_ItemAmout3 = 0;
		m_BuyCount = 0;
    }

    /// <summary>
    /// Column layout: 0 is ID, 1 is DPVPSwitch and 2 is MoreNumID. Item ID and amount pairs follow
    /// in columns 3-4, 5-6 and 7-8, and column 9 is BuyCount.
    /// </summary>
    public override void Serialize(string[] row)
	{
	    int i = - 1;
		m_ID = _ToInt32(row,++i,0);
		m_DPVPSwitch = _ToInt32(row,++i,0);
		m_MoreNumID = _ToInt32(row,++i,0);
		m_ItemID1 = _ToInt32(row,++i,0);
		m_ItemAmout1 = _ToInt32(row,++i,0);
		m_ItemID2 = _ToInt32(row,++i,0);
		m_ItemAmout2 = _ToInt32(row,++i,0);
		m_ItemID3 = _ToInt32(row,++i,0);
		m_ItemAmout3 = _ToInt32(row,++i,0);
		m_BuyCount = _ToInt32(row,++i,0);
	}
	
    private int ReadInt32(string text, int defVal) 
	{
	    int dest;
		return int.TryParse(text, out dest) ? dest : defVal;
	}
}

public class DeathPvpBuyTable : GUtTable {
	private Dictionary<int, DeathPvpBuy> m_Data = new Dictionary<int, DeathPvpBuy>();
	
	public DeathPvpBuyTable(string fn) : base(fn) {
	}
	
	protected override GUtEntry _MakeEntry(int iKey) {
		// A key already in the map gives null instead of a new entry, so the first row registered
		// for a key is the one that stays in Data.
		if (m_Data.ContainsKey(iKey))
			return null;
		
		DeathPvpBuy data = new DeathPvpBuy();
		m_Data.Add(iKey, data);
		return data;
	}
	
	// Add Data Access 
	public Dictionary<int, DeathPvpBuy> Data {
		get {
			return m_Data;
		}
	}
}
