/*
 * Holds one tip line: a talk ID from column 0 and tip text from column 1, filled by Serialize and
 * stored by ShopTalkTipInfoTable under TalkID.
 */
using UnityEngine;

public sealed class ShopTalkTip : GUtEntry
{
	private int talkID;
	private string tip;

	public ShopTalkTip()
	{
		talkID = 0;
		tip = string.Empty;
	}
	#region Property
	/// <summary>TalkID</summary>
	public int TalkID
	{
		get
		{
			return talkID;
		}
		set
		{
			talkID = value;
		}
	}
	/// <summary>Tip</summary>
	public string Tip
	{
		get
		{
			return tip;
		}
		set
		{
			tip = value;
		}
	}
	#endregion

	#region Methods (public)


	public override void Serialize(string[] row)
	{
		int index = -1;
		talkID = _ToInt32(row, ++index, 0);
		tip = row[++index];
	}
	#endregion
}
