/*
 * DONOT CHANGE THIS CODE
 * 
 */
using System;

/// <summary>
/// Row entry with an ID, six gem values and six skill values, all 0 until Serialize fills them.
/// </summary>
public class Gem : GUtEntry
{
	public int m_ID;
	public int m_Gem1;
	public int m_Gem2;
	public int m_Gem3;
	public int m_Gem4;
	public int m_Gem5;
	public int m_Gem6;
	public int m_Skill1;
	public int m_Skill2;
	public int m_Skill3;
	public int m_Skill4;
	public int m_Skill5;
	public int m_Skill6;

	public Gem()
	{
		m_ID = 0;
		m_Gem1 = 0;
		m_Gem2 = 0;
		m_Gem3 = 0;
		m_Gem4 = 0;
		m_Gem5 = 0;
		m_Gem6 = 0;
		m_Skill1 = 0;
		m_Skill2 = 0;
		m_Skill3 = 0;
		m_Skill4 = 0;
		m_Skill5 = 0;
		m_Skill6 = 0;
	}

	#region PUBLIC
	public int ID { get { return m_ID; } }
	public int Gem1 { get { return m_Gem1; } }
	public int Gem2 { get { return m_Gem2; } }
	public int Gem3 { get { return m_Gem3; } }
	public int Gem4 { get { return m_Gem4; } }
	public int Gem5 { get { return m_Gem5; } }
	public int Gem6 { get { return m_Gem6; } }
	public int Skill1 { get { return m_Skill1; } }
	public int Skill2 { get { return m_Skill2; } }
	public int Skill3 { get { return m_Skill3; } }
	public int Skill4 { get { return m_Skill4; } }
	public int Skill5 { get { return m_Skill5; } }
	public int Skill6 { get { return m_Skill6; } }
	#endregion
	public override void Serialize(string[] row)
	{
		// Starts at -1 so each pre-increment reads the next column: 0 is ID, 1 to 6 are Gem1 to
		// Gem6, 7 to 12 are Skill1 to Skill6, and every read passes 0 as the default.
		int iCol = -1;
		m_ID = _ToInt32(row, ++iCol, 0);
		m_Gem1 = _ToInt32(row, ++iCol, 0);
		m_Gem2 = _ToInt32(row, ++iCol, 0);
		m_Gem3 = _ToInt32(row, ++iCol, 0);
		m_Gem4 = _ToInt32(row, ++iCol, 0);
		m_Gem5 = _ToInt32(row, ++iCol, 0);
		m_Gem6 = _ToInt32(row, ++iCol, 0);
		m_Skill1 = _ToInt32(row, ++iCol, 0);
		m_Skill2 = _ToInt32(row, ++iCol, 0);
		m_Skill3 = _ToInt32(row, ++iCol, 0);
		m_Skill4 = _ToInt32(row, ++iCol, 0);
		m_Skill5 = _ToInt32(row, ++iCol, 0);
		m_Skill6 = _ToInt32(row, ++iCol, 0);
	}

	#region PRIVATE
	/// <summary>
	/// Parses text as an Int32 and falls back to defVal when parsing fails; e.g. "12" gives 12,
	/// while "abc" or null gives defVal.
	/// </summary>
	private Int32 ReadInt32(String text, Int32 defVal)
	{
		Int32 rval = 0;
		return Int32.TryParse(text, out rval) ? rval : defVal;
	}
	#endregion
};
