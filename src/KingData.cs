/*
 * Stores per-account strings in PlayerPrefs and runs the timed boss event logic.
 * FindShowLevelGroupData fills the shared static levelGroupList, and CheckCanOpenTimeUseMsgData
 * must run after it: it matches that list against KingData entries built from server JSON to find
 * which groups are open now. Each KingData converts its GMT time strings when it is built.
 * SetDiffTime later uses its end time, plus the checkCycle flag set during matching, to write
 * countdown text on a label. GetStatusContent builds a boss description from the KingTable
 * settings and tip tables.
 */
using UnityEngine;
using Game;
using System;
using System.Collections.Generic;
using KingTable;

public class King
{
    /// <summary>
    /// Stored under a PlayerPrefs key prefixed with the account ID, so each account keeps its own
    /// value. The getter returns an empty string when nothing has been saved.
    /// </summary>
    public static string KingTime
    {
        get
        {
            string accountID = string.Format("{0}_GetKingTime", GameApp.Instance.SelfData.AccountID);
            string timeStr = PlayerPrefs.GetString(accountID, string.Empty);
            return timeStr;
        }
        set
        {
            string accountID = string.Format("{0}_GetKingTime", GameApp.Instance.SelfData.AccountID);
            PlayerPrefs.SetString(accountID, value);
        }
    }

	public static string KingDataList
	{
		get
		{
			string accountID = string.Format("{0}_KingDataList", GameApp.Instance.SelfData.AccountID);
			string JsonStr = PlayerPrefs.GetString(accountID, string.Empty);
			return JsonStr;
		}
		set
		{
			string accountID = string.Format("{0}_KingDataList", GameApp.Instance.SelfData.AccountID);
			PlayerPrefs.SetString(accountID, value);
		}
	}

	public static List<int> levelGroupList = new List<int>();
	
	/// <summary>
	/// Rebuilds levelGroupList from scratch with every level group key whose integer division by
	/// 1000 is 8, in table order.
	/// </summary>
	public static void FindShowLevelGroupData()
	{
		levelGroupList.Clear();
		
		foreach (var item in CommonData.Instance.LevelGroupTable.Data)
		{
			// For example, 8012 / 1000 is 8 and is kept, while 9001 / 1000 is 9 and 800 / 1000 is
			// 0, so only keys 8000 to 8999 pass.
			int modNumber =  item.Key /1000;
			if(modNumber == 8)
				levelGroupList.Add(item.Key);
		}
	}

    /// <summary>
    /// Maps Monday to 1 through Sunday to 7, the numbering that KingData cycle lists use. The
    /// default case leaves 0.
    /// </summary>
    public static int GetDayOfWeekMatchIntForMsgData(DateTime checkTime)
    {
        int intForMsg = 0;
        switch (checkTime.DayOfWeek.ToString())
        {
            case "Monday":
                intForMsg = 1;
                break;
            case "Tuesday":
                intForMsg = 2;
                break;
            case "Wednesday":
                intForMsg = 3;
                break;
            case "Thursday":
                intForMsg = 4;
                break;
            case "Friday":
                intForMsg = 5;
                break;
            case "Saturday":
                intForMsg = 6;
                break;
            case "Sunday":
                intForMsg = 7;
                break;
            default:
                break;
        }
        return intForMsg;
    }

    /// <summary>
    /// Both ref arguments are replaced with fresh collections. For each group in levelGroupList,
    /// every king with that group ID is open if the server time is strictly between its start and
    /// end times, or if today's weekday number is in its cycleList. A time exactly equal to
    /// startTime or endTime fails the window test.
    /// </summary>
    public static void CheckCanOpenTimeUseMsgData(List<KingData> kingList, ref List<int> OpenTimeLevelGroupList, ref Dictionary<int, KingData> OpenTimeDic)
    {
        var timeToCheck = ServerTime.Now.DateTime;
        OpenTimeLevelGroupList = new List<int>();
        OpenTimeDic = new Dictionary<int, KingData>();

        OpenTimeLevelGroupList.Clear();
        OpenTimeDic.Clear();

        foreach (int levelGroupIDIndex in levelGroupList)
        {
            foreach (var king in kingList)
            {
                if (levelGroupIDIndex == king.levelGroupID)
                {
                    bool checkTime = false;
                    if (DateTime.Compare(timeToCheck, king.startTime) > 0 && DateTime.Compare(king.endTime, timeToCheck) > 0) //時間的區間
                        checkTime = true;

                    int day = King.GetDayOfWeekMatchIntForMsgData(timeToCheck);
                    bool checkCycle = false;
                    foreach (int weekDay in king.cycleList)
                    {
                        if (weekDay == day)
                        {
                            checkCycle = true;
                            break;
                        }
                    }
                    // A group is added to the list once per open king, so it can repeat. The
                    // dictionary keeps only the first open king, and only that king gets its flags
                    // set here.
                    if (checkTime || checkCycle)
                    {
                        OpenTimeLevelGroupList.Add(levelGroupIDIndex);
                        if (!OpenTimeDic.ContainsKey(levelGroupIDIndex))
                        {
                            king.checkOpenTime = checkTime;
                            king.checkCycle = checkCycle;

                            OpenTimeDic.Add(levelGroupIDIndex, king);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A levelID of 0 falls back to the page's current choice. The resulting ID must be a key of
    /// KingSettingDataTable.Data, or the dictionary indexer throws.
    /// </summary>
    public static string GetStatusContent(int levelID = 0)
    {
        if (levelID == 0) { levelID = SpecialTimeBossChoicePage.choiceLevel; }
        int getSkill1 = CommonData.Instance.KingSettingDataTable.Data[levelID].skill1;
        int getSkill2 = CommonData.Instance.KingSettingDataTable.Data[levelID].skill2;
        int getSkill3 = CommonData.Instance.KingSettingDataTable.Data[levelID].skill3;
        int getSkill4 = CommonData.Instance.KingSettingDataTable.Data[levelID].skill4;
        float getDouble1 = CommonData.Instance.KingSettingDataTable.Data[levelID].double1;
        float getDouble2 = CommonData.Instance.KingSettingDataTable.Data[levelID].double2;
        float getDouble3 = CommonData.Instance.KingSettingDataTable.Data[levelID].double3;
        float getDouble4 = CommonData.Instance.KingSettingDataTable.Data[levelID].double4;
        int getTip = CommonData.Instance.KingSettingDataTable.Data[levelID].tip;

        string getModelNameContent;
        if (getTip == 0) { getModelNameContent = string.Empty; }
        else { getModelNameContent = CommonData.Instance.KingSettingTIPDataTable.Data[getTip].HeroTip; }

        string strSkillInfo;
        string strSkillInfo1 = GetStrSkillInfo(levelID, getSkill1, getDouble1);
        string strSkillInfo2 = GetStrSkillInfo(levelID, getSkill2, getDouble2);
        string strSkillInfo3 = GetStrSkillInfo(levelID, getSkill3, getDouble3);
        string strSkillInfo4 = GetStrSkillInfo(levelID, getSkill4, getDouble4);

        // Non-empty parts are appended in the order tip, then skill1 to skill4, each followed by a
        // newline, and the last newline is cut off. With only a tip and skill2, the result is the
        // tip text, one newline, then the skill2 text; with no parts it stays empty.
        strSkillInfo = string.Empty;
		if (getModelNameContent != string.Empty)
		{
        	strSkillInfo = strSkillInfo + getModelNameContent + "\n";
		}
		if (strSkillInfo1 != string.Empty)
		{
        	strSkillInfo = strSkillInfo + strSkillInfo1 + "\n";
		}
		if (strSkillInfo2 != string.Empty)
		{
        	strSkillInfo = strSkillInfo + strSkillInfo2 + "\n";
		}
		if (strSkillInfo3 != string.Empty)
		{
        	strSkillInfo = strSkillInfo + strSkillInfo3 + "\n";
		}
        if (strSkillInfo4 != string.Empty)
        {
            strSkillInfo = strSkillInfo + strSkillInfo4 + "\n";
        }
        //移除最後一行
        if (strSkillInfo.Length > 0)
		    strSkillInfo = strSkillInfo.Substring(0, strSkillInfo.Length - 1);

        return strSkillInfo;
    }

	/// <summary>
	/// Returns empty for skill 0. Otherwise the skill ID selects a TIP row whose HeroTip, after
	/// MainUIGeneral.FormatString, becomes the format string, with getDouble filling {0}.
	/// </summary>
	public static string GetStrSkillInfo(int levelID, int getSkill, float getDouble)
	{
		string strOutPut = string.Empty;
        if (getSkill != 0)
        {
            strOutPut = string.Format(MainUIGeneral.FormatString(CommonData.Instance.KingSettingTIPDataTable.Data[getSkill].HeroTip), getDouble);
        }
		return strOutPut;
	}

}//End of class

public class KingData
{
	public DateTime endTime, startTime;
	public int levelGroupID;

	/// <summary>
	/// Set by King.CheckCanOpenTimeUseMsgData on the entry it keeps for each group. SetDiffTime
	/// reads checkCycle to decide whether an expired entry still counts down.
	/// </summary>
	public bool checkOpenTime, checkCycle;

	private string strEndTime = string.Empty, strStartTime = string.Empty;

    public KingData.Callback StopAction;

    public bool stop;

    #region 每一個Boss的星期陣列
    public List<int> cycleList = new List<int>();
    #endregion

    /// <summary>
    /// Times that fail to parse become DateTime.MinValue through GMT2Local. A LevelID or cycle
    /// value that is not an integer makes int.Parse throw.
    /// </summary>
    public KingData(JSONObject json)
    {
        strEndTime = json.GetField("EndTime").str;
        strStartTime = json.GetField("StartTime").str;

		endTime = KingData.GMT2Local(strEndTime);
		startTime = KingData.GMT2Local(strStartTime);
		
        levelGroupID = int.Parse(json.GetField("LevelID").ToString());

        JSONObject cycleJson = json.GetField("cycle");
        foreach (JSONObject cycleDay in cycleJson.list)
        {
            cycleList.Add(int.Parse(cycleDay.str));
        }
    }

    /// <summary>
    /// Difference is the end time minus the server's current time. With a day or more left, the
    /// label shows the days and the hours component, so 2 days 5 hours 40 minutes shows 2 and 5.
    /// With less than a day left, it shows an HH:MM:SS countdown.
    /// </summary>
    public void SetDiffTime(UILabel targetUI)
    {
        System.TimeSpan Today = new System.TimeSpan(ServerTime.Now.DateTime.Ticks);
        System.TimeSpan BossEndTimes = new System.TimeSpan(this.endTime.ToLocalTime().Ticks);

        System.TimeSpan Difference = BossEndTimes.Subtract(Today);
        int day = Difference.Days;
        int hour = Difference.Hours;

        if (Difference.TotalSeconds > 0)
        {
            if (Difference.Days >= 1)
            {
                targetUI.text = CommonData.Instance.TranslatedString(5120512)
                            + string.Format(MainUIGeneral.FormatString(5062023), day)
                            + string.Format(MainUIGeneral.FormatString(5062024), hour);
                targetUI.enabled = true;
            }
            else
            {
                GetTodayTimeFormat(Difference, targetUI, 5120512);
            }
        }
        else
        {
            //設定為只要是一個當日週期一樣可以遊戲
            if (this.checkCycle)
            {
                // After the end time has passed, an entry on today's cycle counts down instead to
                // the last second of the current server date, using a different label text.
                DateTime now = ServerTime.Now.DateTime.Date.AddDays(1).AddSeconds(-1);
                System.TimeSpan tomorrow = new System.TimeSpan(now.ToLocalTime().Ticks);
                System.TimeSpan Difference2 = tomorrow.Subtract(Today);
                GetTodayTimeFormat(Difference2, targetUI, 5120513);
            }
            else
            {
                // Neither the window nor the cycle applies: the entry is marked stopped, the label
                // is hidden, and StopAction runs if it is set.
                this.stop = true;
                targetUI.enabled = false;
                if (StopAction != null)
                {
                    StopAction();
                }
            }
        }
    }

	/// <summary>
	/// Zero-pads each component to two digits, so 2 hours 5 minutes 9 seconds shows as 02:05:09;
	/// days are dropped. A span of zero or less takes the same stop path as in SetDiffTime.
	/// </summary>
	private void GetTodayTimeFormat(System.TimeSpan today, UILabel targetUI, int infoId)
    {
        if (today.TotalSeconds > 0)
		{
            string hour = today.Hours <= 9 ? "0" + today.Hours.ToString() : today.Hours.ToString();
            string min = today.Minutes <= 9 ? "0" + today.Minutes.ToString() : today.Minutes.ToString();
            string sec = today.Seconds <= 9 ? "0" + today.Seconds.ToString() : today.Seconds.ToString();

            targetUI.text = CommonData.Instance.TranslatedString(infoId) + string.Format("{0}:{1}:{2}", hour, min, sec);
	        targetUI.enabled = true;
		}
		else
		{
			this.stop = true;
			targetUI.enabled = false;
            if (StopAction != null)
            {
                StopAction();
            }
		}
    }

	/// <summary>
	/// Any exception while parsing is swallowed, leaving DateTime.MinValue as the result.
	/// </summary>
	public static DateTime GMT2Local(string gmt)
	{
		DateTime dt = DateTime.MinValue;
		try
		{
            string strFormat = string.Empty;
            // A string containing +0 has upper-case GMT removed and is parsed with the zzz offset
            // pattern, for example a time followed by +08:00.
            if (gmt.IndexOf("+0") != -1)
            {
                gmt = gmt.Replace("GMT", string.Empty);
                strFormat = "yyyy-MM-dd HH:mm:sszzz";
            }
            // This runs after the removal above, so it only matches strings that still contain GMT
            // in some letter case, and it overrides the earlier pattern.
            if (gmt.ToUpper().IndexOf("GMT") != -1)
            {
                strFormat = "yyyy-MM-dd HH:mm:sszzz 'GMT'";
            }
            if (strFormat != string.Empty)
            {
                // AdjustToUniversal converts the offset time to UTC, and ToLocalTime then moves it
                // to the device's zone.
                dt = DateTime.ParseExact(gmt, strFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal);
                dt = dt.ToLocalTime();
            }
            else
            {
                dt = Convert.ToDateTime(gmt);
            }
		}
		catch { }

		return dt;
	}

    public delegate void Callback();

}//End of class
