/// <summary>
/// Fills m_ID from the first column, with default(int) as fallback, and m_FilterStr from the
/// second.
/// </summary>
public class NameFilterEntry : GUtEntry
{
	public int m_ID;
	public string m_FilterStr;
	
	public override void Serialize(string[] sRow)
	{
		int index = -1;
		
		m_ID = _ToInt32(sRow,++index,default(int));
		m_FilterStr = sRow[++index];
	}
}
