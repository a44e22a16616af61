/*
 * Loads ShopTalk rows keyed by group ID and picks talk lines from them. A group ID must satisfy id
 * / 100000 == shopType and id / 100 == talkType, so its last two digits number the lines of one
 * talk. GetRandomTalk starts a random talk or, on later calls, steps to the next line, carrying
 * progress in its ref arguments; GetFixedTalk takes a matching group directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopTalkTable : GUtTable
{
    #region Property
    private Dictionary<int, ShopTalk> m_Data = new Dictionary<int, ShopTalk>();
	public Dictionary<int, ShopTalk> Data 
	{
	    get { return m_Data; }
	    set { m_Data = value; }
	}
	
	private List<int> shopTypeList = new List<int>();
    public List<int> ShopTypeList
    {
        get { return shopTypeList; }
    }

    #endregion

	public ShopTalkTable(string fileName) : base(fileName)
	{
		OnEntryUpdate =_ParseData;
	}

	private bool _ParseData(string[] row)
	{
	    try
	    {
	        ShopTalk newData = new ShopTalk();
	        newData.Serialize(row);
	        m_Data[newData.GroupID] = newData;

	        shopTypeList.Add(newData.GroupID);
	    }
	    catch
	    {
	        Debug.LogError("ShopTalkTable Error " + string.Join(",", row));
	    }
	    return true;
	}

    /// <summary>
    /// Scratch list of matching group IDs, cleared at each fresh pick.
    /// </summary>
    private List<int> TalkSelectList = new List<int>();
    public void GetRandomTalk(int shopType, int talkType, ref int talkID, ref int groupID, ref int talkOrder)
	{
    	int orderNew = 0;
		int order = 0;
		if (talkOrder < 1)
		{
			TalkSelectList.Clear();
			for (int i = 0; i < ShopTypeList.Count; i++)
			{
				if (ShopTypeList[i] / 100000 == shopType && ShopTypeList[i] / 100 == talkType)
				{
					TalkSelectList.Add(ShopTypeList[i]);
				}
			}
			// With no match the ref values are left as passed.
			if (TalkSelectList.Count == 0)
			{
				return;
			}
			if (TalkSelectList.Count > 0)
			{
				// Random.Range with int bounds excludes the maximum, so order runs from 1 to
				// Count.
				order = UnityEngine.Random.Range(1, TalkSelectList.Count + 1);
				orderNew = order;
			}
			talkOrder = CommonData.Instance.ShopTalkTable.Data[TalkSelectList[orderNew - 1]].Order;
			for (int i = 0; i < TalkSelectList.Count; i++)
			{
				if (orderNew == TalkSelectList.Count - 1)
				{
					break;
				}
				if (orderNew < TalkSelectList.Count && CommonData.Instance.ShopTalkTable.Data[TalkSelectList[orderNew + 1]].Order - CommonData.Instance.ShopTalkTable.Data[TalkSelectList[orderNew]].Order > 0)
				{
					orderNew = orderNew + 1;
					talkOrder = talkOrder + 1;
				}
			}
			groupID = TalkSelectList[orderNew - talkOrder];
			talkID = CommonData.Instance.ShopTalkTable.Data[groupID].ID;
			talkOrder = talkOrder - 1;
		}
		else
		{
			if (groupID / 100 != talkType)
			{
				return;
			}
			// Lines of one talk need consecutive group IDs, since the next one is found by adding
			// 1.
			groupID = groupID + 1;
			talkID = CommonData.Instance.ShopTalkTable.Data[groupID].ID;
			talkOrder = talkOrder - 1;
		}
	}

	public void GetFixedTalk(int shopType, int talkType, ref int talkID, ref int groupID)
	{
		for (int i = 0; i < ShopTypeList.Count; i++)
		{
			if (ShopTypeList[i] / 100000 == shopType && ShopTypeList[i] / 100 == talkType)
			{
				// There is no break, so the last matching group in load order wins; with no match
				// the ref values stay as passed.
				groupID = ShopTypeList[i];
				talkID = CommonData.Instance.ShopTalkTable.Data[ShopTypeList[i]].ID;
			}
		}
		return;
	}
}
