using System;
using System.Collections.Generic;
using System.Globalization;

namespace Game
{
	/// <summary>
	/// One activity, read from a row of Table/Activity or of the server's "activity/get" list
	/// (the same columns):
	/// 0 ID, 1 ActivityType, 2 start time, 3 end time ("None" leaves it unset), 4 start hour,
	/// 5 end hour (hours of the day, for cycle-day activities), 6 cycle days (';'-separated
	/// weekdays, 0 Sunday to 6 Saturday; empty for a fixed period), 7 parameters (';'-separated,
	/// meaning depends on the type: level group IDs, quest IDs, gacha type and ID, card IDs...),
	/// 8 bonus factor in percent, 9 bonus level group types, 10 bonus level group IDs, 11 bonus
	/// item usages (each ';'-separated), 12 display info as JSON
	/// {"icon","title","text","taget","days"} (optional).
	/// </summary>
	public class ActivityInfo : GUtEntry
	{
		public class AccessoryInfo
		{
			public string icon = string.Empty;
			public string title = string.Empty;
			public string text = string.Empty;
			public string taget = string.Empty;
			public string days = string.Empty;
		}

		public int m_ID;
		public ActivityType m_Type;
		public DateTimeOffset m_StartTime;
		public DateTimeOffset m_EndTime;
		public TimeSpan m_StartHour;
		public TimeSpan m_EndHour;
		/// <summary>
		/// Indexed by (int)DayOfWeek.
		/// </summary>
		public bool[] m_CycleDay = new bool[7];
		public int[] m_Parameters = new int[0];
		public AccessoryInfo m_AccessoryInfo;

		private int m_BonusFactor = 100;
		private List<int> m_BonusLevelTypes = new List<int>();
		private List<int> m_BonusLevelGroups = new List<int>();
		private List<int> m_BonusItemUsages = new List<int>();

		/// <summary>
		/// In percent: 150 is one and a half times.
		/// </summary>
		public int BonusFactor
		{
			get { return m_BonusFactor; }
		}

		/// <summary>
		/// Repeats on the flagged weekdays instead of running over one fixed period.
		/// </summary>
		public bool IsCycleDay
		{
			get { return Array.IndexOf(m_CycleDay, true) >= 0; }
		}

		public bool IsEveryDay
		{
			get { return Array.IndexOf(m_CycleDay, false) < 0; }
		}

		/// <summary>
		/// A cycle day runs from midnight to midnight.
		/// </summary>
		public bool IsWholeDay
		{
			get { return m_StartHour <= TimeSpan.Zero && m_EndHour.TotalHours >= 24; }
		}

		public bool IsLevelGroup(int levelGroupID)
		{
			return m_Type == ActivityType.LevelGroup && Array.IndexOf(m_Parameters, levelGroupID) >= 0;
		}

		public bool IsBonusLevelGroup(int levelGroupID)
		{
			return m_BonusLevelGroups.Contains(levelGroupID);
		}

		public bool IsBonusLevelType(int levelType)
		{
			return m_BonusLevelTypes.Contains(levelType);
		}

		/// <summary>
		/// A listed usage matches itself and, when it has four digits or fewer, every usage of its
		/// family (usage / 100), e.g. 9011 covers 901100 to 901199.
		/// </summary>
		public bool IsBonusItemUsage(int itemUsage)
		{
			return m_BonusItemUsages.Contains(itemUsage) || m_BonusItemUsages.Contains(itemUsage / 100);
		}

		public override void Serialize(string[] row)
		{
			SerializeFromServer(row);
		}

		public void SerializeFromServer(string[] val)
		{
			int col = -1;
			m_ID = _ToInt32(val, ++col, 0);									//index:0	活动ID
			m_Type = (ActivityType)_ToInt32(val, ++col, 0);					//index:1	活动类型
			m_StartTime = _ToTime(val, ++col, DateTimeOffset.MinValue);		//index:2	开始时间
			m_EndTime = _ToTime(val, ++col, DateTimeOffset.MaxValue);		//index:3	结束时间
			m_StartHour = TimeSpan.FromHours(_ToFloat(val, ++col, 0f));		//index:4	每日开始时
			m_EndHour = TimeSpan.FromHours(_ToFloat(val, ++col, 24f));		//index:5	每日结束时

			m_CycleDay = new bool[7];										//index:6	循环星期
			foreach (int day in _ToList(val, ++col))
			{
				if (day >= 0 && day < m_CycleDay.Length)
					m_CycleDay[day] = true;
			}

			m_Parameters = _ToList(val, ++col).ToArray();					//index:7	参数
			m_BonusFactor = _ToInt32(val, ++col, 100);						//index:8	加成(%)
			m_BonusLevelTypes = _ToList(val, ++col);						//index:9	加成关卡类型
			m_BonusLevelGroups = _ToList(val, ++col);						//index:10	加成关卡组
			m_BonusItemUsages = _ToList(val, ++col);						//index:11	加成物品用途

			m_AccessoryInfo = null;											//index:12	显示信息
			++col;
			if (val.Length > col && !string.IsNullOrEmpty(val[col]) && val[col].TrimStart().StartsWith("{"))
			{
				CJsonValue json = CJsonValue.Parse(val[col]);
				m_AccessoryInfo = new AccessoryInfo();
				m_AccessoryInfo.icon = json.Get<string>("icon") ?? string.Empty;
				m_AccessoryInfo.title = json.Get<string>("title") ?? string.Empty;
				m_AccessoryInfo.text = json.Get<string>("text") ?? string.Empty;
				m_AccessoryInfo.taget = json.Get<string>("taget") ?? string.Empty;
				m_AccessoryInfo.days = json.Get<string>("days") ?? string.Empty;
			}
		}

		private static DateTimeOffset _ToTime(string[] val, int col, DateTimeOffset defVal)
		{
			DateTimeOffset time;
			if (val.Length > col && !string.IsNullOrEmpty(val[col]) && val[col] != "None"
				&& DateTimeOffset.TryParse(val[col], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out time))
			{
				return time;
			}
			return defVal;
		}

		/// <summary>
		/// "1;2;3" gives [1, 2, 3]; parts that are not whole numbers are left out.
		/// </summary>
		private static List<int> _ToList(string[] val, int col)
		{
			List<int> list = new List<int>();
			if (val.Length <= col || string.IsNullOrEmpty(val[col]))
				return list;

			foreach (string part in val[col].Split(';'))
			{
				int v;
				if (int.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
					list.Add(v);
			}
			return list;
		}
	}
}
