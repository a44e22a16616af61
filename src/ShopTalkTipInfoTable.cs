/*
 * Loads ShopTalkTip rows through the OnEntryUpdate callback into a dictionary keyed by TalkID and
 * a list of talk IDs in load order.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopTalkTipInfoTable : GUtTable
{
	#region Property

	private Dictionary<int, ShopTalkTip> m_Data = new Dictionary<int, ShopTalkTip>();
	public Dictionary<int, ShopTalkTip> Data
	{
	    get { return m_Data; }
	    set { m_Data = value; }
	}
	
	private List<int> talkIDList = new List<int>();
	public List<int> TalkIDList
	{
	    get { return talkIDList; }
	}


	#endregion

    public ShopTalkTipInfoTable(string fileName) : base(fileName)
	{
		OnEntryUpdate =_ParseData;
	}

	private bool _ParseData(string[] row)
	{
	    try
	    {
	        ShopTalkTip newData = new ShopTalkTip();
	        newData.Serialize(row);
	        // A repeated TalkID replaces the stored tip yet is appended to the list again; a
	        // failing row is logged and skipped, and true is returned regardless.
	        m_Data[newData.TalkID] = newData;

	        talkIDList.Add(newData.TalkID);
	    }
	    catch
        {
            Debug.LogError("ShopTalkTipInfoTable Error " + string.Join(",", row));
	    }
	    return true;
	}
}
