/*
 * Holds one shop talk line: a group ID, a probability, an order within its talk, a talk ID, and
 * model, motion and face names. Serialize fills it from seven columns, and ShopTalkTable keys
 * entries by GroupID and reads Order and ID when picking lines.
 */
using UnityEngine;

public sealed class ShopTalk : GUtEntry
{
	private int groupID;
	private float probability;
	private int order;
	private int id;
	private string model;
	private string motion;
	private string face;
	public ShopTalk()
	{
		groupID = 0;
		probability = 0f;
		order = 0;
		id = 0;
		model = string.Empty;
		motion = string.Empty;
		face = string.Empty;
	}
	#region Property
	/// <summary>GroupID</summary>
	public int GroupID
	{
		get
		{
			return groupID;
		}
		set
		{
			groupID = value;
		}
	}
	///<summary>Probability</summary>
	public float Probability
	{
		get
		{
			return probability;
		}
		set
		{
			probability = value;
		}
	}
	/// <summary>Order</summary>
	public int Order
	{
		get
		{
			return order;
		}
		set
		{
			order = value;
		}
	}
	/// <summary>ID</summary>
	public int ID
	{
		get
		{
			return id;
		}
		set
		{
			id = value;
		}
	}
	/// <summary>Model</summary>
	public string Model
	{
		get
		{
			return model;
		}
		set
		{
			model = value;
		}
	}
	/// <summary>Motion</summary>
	public string Motion
	{
		get
		{
			return motion;
		}
		set
		{
			motion = value;
		}
	}
	/// <summary>Face</summary>
	public string Face
	{
		get
		{
			return face;
		}
		set
		{
			face = value;
		}
	}
	#endregion

	#region Methods (public)


	public override void Serialize(string[] row)
	{
		// Columns are groupID, probability, order, id, then model, motion and face as raw strings;
		// a short row throws at the first raw string read past the end.
		int index = -1;
		groupID = _ToInt32(row, ++index, 0);
		probability = _ToFloat(row, ++index, 0f);
		order = _ToInt32(row, ++index, 0);
		id = _ToInt32(row, ++index, 0);
		model = row[++index];
		motion = row[++index];
		face = row[++index];
	}
	#endregion
}
