/*
 * Stores gift-package rows keyed by Quest_ID; an update with an existing id replaces the older
 * entry, and the indexer returns null for unknown ids. Rows arrive either as string arrays or as
 * object lists, and the lists are converted element by element to strings; both forms feed the
 * same column parser in GiftPackageEntry. The parser needs at least 39 columns in a fixed order
 * that differs from the order the properties are declared in. Any columns after the 39th are
 * collected into IAP_Name.
 */
using System.Collections.Generic;
using System;

/*Quest表
 */
public class GiftPackageEvent
{
	public Dictionary<Int32, GiftPackageEntry> dict = new Dictionary<int, GiftPackageEntry>();

	public GiftPackageEntry this[int eventid]
	{
		// Checks the key first, so an unknown id gives null rather than KeyNotFoundException.
		get { return dict.ContainsKey(eventid) ? dict[eventid] : null; }
	}

	public GiftPackageEvent()
	{
	}

	public void ClearData()
	{
		dict.Clear();
	}

	public void UpdateTable(List<object> val)
	{
		GiftPackageEntry entry = new GiftPackageEntry(val);
		// Assigning through the indexer replaces an existing entry with the same id, where Add
		// would throw.
		dict[entry.Quest_ID] = entry;
	}

	//字符串转换
	public void UpdateTable(string[] val)
	{
		GiftPackageEntry entry = new GiftPackageEntry(val);
		dict[entry.Quest_ID] = entry;
	}

	public class GiftPackageEntry
	{
		public GiftPackageEntry(List<object> val)
		{
			// rowcount is already 39 here because field initialisers run before the constructor
			// body.
			Assert.Test(val.Count >= rowcount, "Quest table error");
			string[] results = new string[val.Count];
			for(int i = 0; i < val.Count; i++)
			{
				// Elements that are not strings become null, and int.Parse then throws
				// ArgumentNullException if that column is numeric.
				results[i] = val[i] as string;
			}
			SerializeFromServer(results);
		}

		public GiftPackageEntry(string[] val)
		{
			Assert.Test(val.Length >= rowcount, "Quest table error");
			SerializeFromServer(val);
		}

		public int Quest_ID { get; private set; }
		public int Quest_Type { get; private set; }
		public int Present_Time { get; private set; }
		public int Limit_Buying { get; private set; }
		public string Quest_Icon { get; private set; }
		public int Reward_Type1 { get; private set; }
		public int Reward_ID1 { get; private set; }
		public int Reward_Count1 { get; private set; }
		public int Reward_Type2 { get; private set; }
		public int Reward_ID2 { get; private set; }
		public int Reward_Count2 { get; private set; }
		public int Reward_Type3 { get; private set; }
		public int Reward_ID3 { get; private set; }
		public int Reward_Count3 { get; private set; }
		public int Reward_Type4 { get; private set; }
		public int Reward_ID4 { get; private set; }
		public int Reward_Count4 { get; private set; }
		public int Reward_Type5 { get; private set; }
		public int Reward_ID5 { get; private set; }
		public int Reward_Count5 { get; private set; }
		public int Reward_Type6 { get; private set; }
		public int Reward_ID6 { get; private set; }
		public int Reward_Count6 { get; private set; }
		public int Front_VIP { get; private set; }
		public int Highest_LV { get; private set; }
		public int Lowest_LV { get; private set; }
		public int VIP_EXP { get; private set; }
		public int Target_Type { get; private set; }
		public int Target_A { get; private set; }
		public int Target_B { get; private set; }
		public int Tip { get; private set; }
		public int FlagID { get; private set; }
		public int PackageID { get; private set; }
		public string Cycle { get; private set; }
		public DateTimeOffset StartTime { get; private set; }
		public DateTimeOffset EndTime { get; private set; }
		public int OpenType { get; private set; }
		public int Discount { get; private set; }
		public string Url { get; private set; }
		public List<string> IAP_Name { get; private set; }

		/// <summary>
		/// The minimum column count: indices 0 to 38 are read into named properties, and the rest
		/// go to IAP_Name.
		/// </summary>
		private int rowcount = 39;

		//字符串转换
		public void SerializeFromServer(string[] val)
		{
			// Each ++col moves to the next column, so the column order below is fixed; non-numeric
			// text in a numeric column makes int.Parse throw FormatException.
			int col = -1;
			Quest_ID = int.Parse(val[++col]);                  //index:0   物品ID
			Quest_Type = int.Parse(val[++col]);                //index:1   物品类型
			Present_Time = int.Parse(val[++col]);              //index:2   显示时间（时长）
			Limit_Buying = int.Parse(val[++col]);              //index:3   限购次数
			Quest_Icon = val[++col];                           //index:4   物品图片
			Front_VIP = int.Parse(val[++col]);                 //index:5   前置VIP
			Highest_LV = int.Parse(val[++col]);                //index:6   最高等级
			Lowest_LV = int.Parse(val[++col]);                 //index:7   最低等级
			Target_Type = int.Parse(val[++col]);               //index:8   触发礼包类型
			Target_A = int.Parse(val[++col]);                  //index:9   触发礼包参数1
			Target_B = int.Parse(val[++col]);                  //index:10  触发礼包参数2
			Tip = int.Parse(val[++col]);                       //index:11  礼包提示
			FlagID = int.Parse(val[++col]);                    //index:12  标记礼包ID
			PackageID = int.Parse(val[++col]);                 //index:13  次数计数礼包ID
			Cycle = val[++col];                                //index:14  周期循环方式
			// The increment happens even when the text is "None", which keeps later columns
			// aligned; a "None" value leaves the property at its default, DateTimeOffset.MinValue.
			if (val[++col] != "None")
				StartTime = System.DateTimeOffset.Parse(val[col]);       //index:15  开始时间
			if (val[++col] != "None")
				EndTime = System.DateTimeOffset.Parse(val[col]);       //index:16  结束时间
			OpenType = int.Parse(val[++col]);                  //index:17  开启礼包方式
			Reward_Type1 = int.Parse(val[++col]);              //index:18  礼包1-1的内容类型
			Reward_ID1 = int.Parse(val[++col]);                //index:19  礼包1-1的内容ID
			Reward_Count1 = int.Parse(val[++col]);             //index:20  礼包1-1的内容数量
			Reward_Type2 = int.Parse(val[++col]);              //index:21  礼包1-2的内容类型
			Reward_ID2 = int.Parse(val[++col]);                //index:22  礼包1-2的内容ID
			Reward_Count2 = int.Parse(val[++col]);             //index:23  礼包1-2的内容数量
			Reward_Type3 = int.Parse(val[++col]);              //index:24  礼包1-3的内容类型
			Reward_ID3 = int.Parse(val[++col]);                //index:25  礼包1-3的内容ID
			Reward_Count3 = int.Parse(val[++col]);             //index:26  礼包1-3的内容数量
			Reward_Type4 = int.Parse(val[++col]);              //index:27  礼包2-1的内容类型
			Reward_ID4 = int.Parse(val[++col]);                //index:28  礼包2-1的内容ID
			Reward_Count4 = int.Parse(val[++col]);             //index:29  礼包2-1的内容数量
			Reward_Type5 = int.Parse(val[++col]);              //index:30  礼包2-2的内容类型
			Reward_ID5 = int.Parse(val[++col]);                //index:31  礼包2-2的内容ID
			Reward_Count5 = int.Parse(val[++col]);             //index:32  礼包2-2的内容数量
			Reward_Type6 = int.Parse(val[++col]);              //index:33  礼包2-3的内容类型
			Reward_ID6 = int.Parse(val[++col]);                //index:34  礼包2-3的内容ID
			Reward_Count6 = int.Parse(val[++col]);             //index:35  礼包2-3的内容数量
			VIP_EXP = int.Parse(val[++col]);                   //index:36  VIP经验
			Discount = int.Parse(val[++col]);                  //index:37  折扣
			Url = val[++col];                                  //index:38  链接

			// Everything past index 38 is an IAP name; e.g. 41 columns give val[39] and val[40],
			// and exactly 39 columns give an empty list.
			IAP_Name = new List<string>();
			col++;
			for (; col < val.Length; col++)
			{
				IAP_Name.Add(val[col]);
			}
		}
	}
}
