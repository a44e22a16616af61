/// <summary>
/// Holds one row of the friend-skill table: the skill ID, a main card ID and three friend card IDs,
/// two gain type/value pairs and two tip values. Serialize reads the row's columns in that field
/// order starting at index 0, and each value falls back to 0 through _ToInt32.
/// </summary>
public class FriendSkillTableEntry: GUtEntry
{
	public int m_FriendSkillID;
	public int m_MainCardID;
	public int m_FriendCardID0;
	public int m_FriendCardID1;
	public int m_FriendCardID2;
	public int m_GainType0;
	public int m_GainValue0;
	public int m_GainType1;
	public int m_GainValue1;
	public int m_Tip;
	public int m_DetailTip;
	
	public override void Serialize( string[] row)
	{
		int Val = -1;
		
		m_FriendSkillID = _ToInt32( row, ++Val, 0 );
		m_MainCardID    = _ToInt32( row, ++Val, 0 );
		m_FriendCardID0 = _ToInt32( row, ++Val, 0 );
		m_FriendCardID1 = _ToInt32( row, ++Val, 0 );
		m_FriendCardID2 = _ToInt32( row, ++Val, 0 );
		m_GainType0     = _ToInt32( row, ++Val, 0 );
		m_GainValue0    = _ToInt32( row, ++Val, 0 );
		m_GainType1     = _ToInt32( row, ++Val, 0 );
		m_GainValue1    = _ToInt32( row, ++Val, 0 );
		m_Tip           = _ToInt32( row, ++Val, 0 );
		m_DetailTip     = _ToInt32( row, ++Val, 0 );
	}
	
	private int ReadInt32( string text, int defVal ){
		int value ;
		return int.TryParse( text, out value ) ? value : defVal ;
	}
}
