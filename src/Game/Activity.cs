/*
 * Wraps an ActivityInfo and answers timing questions against ServerTime.Now in two modes.
 * Cycle-day activities run on weekdays flagged in m_CycleDay, indexed by DayOfWeek with Sunday as
 * 0, either between a start and end hour or for the whole day. Fixed activities are bounded by
 * absolute start and end times. The remaining members forward to the info.
 */
using System;
namespace Game {
public class Activity {
    private ActivityInfo m_Info;

    public Activity(ActivityInfo info) {
        m_Info = info;
    }

    public ActivityInfo Info {
        get {
            return m_Info;
        }
    }

    private bool[] CycleDay {
        get {
            return m_Info.m_CycleDay;
        }
    }

    public enum StatusKind {
        WaitForRelease, // 准备上架
        Available, // 可用
        Closed  // 终止
    }

    // 活动的结束时间
    public DateTimeOffset EndTime {
        get {
            if (IsCycleDay) {
                DateTimeOffset now = ServerTime.Now;
                if (IsWholeDay) {
                    DateTimeOffset time = now.Date + TimeSpan.FromDays(1);
                    for (int i=1 ; i < CycleDay.Length ; ++i){
                        now = now.AddDays(1);
                        if (CycleDay[(int)(now.DayOfWeek)]){
                           time = time.AddDays(1);
                        }else{
                            break;
                        }
                    }
                    return time;    
                }else{
                    return now.Date + Info.m_EndHour;
                }
            }
            return Info.m_EndTime;
        }
    }

    // 活动的下次开启时间（只有在间歇活动才有意义）
    public DateTimeOffset NextStartTime {
        get {
            if(IsCycleDay){
                DateTimeOffset now = ServerTime.Now;
                // Today's start hour while it is still to come on a flagged day; otherwise walks
                // forward from today to the next flagged weekday, at midnight for whole-day
                // activities and at the start hour otherwise.
                DateTimeOffset neTime = now.Date + (IsWholeDay ? TimeSpan.Zero : Info.m_StartHour);
                // If a start hour later today is still ahead on a flagged day, today's start is
                // returned. Otherwise the loop walks to the next flagged weekday; when no weekday
                // is flagged, the result is seven days ahead.
                if (CycleDay[(int)(now.DayOfWeek)] && now.Hour < Info.m_StartHour.TotalHours){
                    return neTime;
                }
                for (int i=1 ; i <= CycleDay.Length ; ++i){
                    now = now.AddDays(1);
                    neTime = neTime.AddDays(1);
                    if (CycleDay[(int)(now.DayOfWeek)]){
                        break;
                    }
                }
                return neTime;  
            }
            return Info.m_StartTime;
        }
    }

    /// <summary>
    /// Hour checks compare the whole hour of now against the configured hours. A flagged day is
    /// waiting before the start hour, closed from the end hour on and available in between;
    /// unflagged days are closed.
    /// </summary>
    public StatusKind CheckStatus {
        get {
            DateTimeOffset now = ServerTime.Now;
            if (IsCycleDay) {
                if (m_Info.m_CycleDay[(int)now.DayOfWeek]) {
                    if (now.Hour < m_Info.m_StartHour.TotalHours)
                        return StatusKind.WaitForRelease;
                    if (now.Hour >= m_Info.m_EndHour.TotalHours)
                        return StatusKind.Closed;
                    return StatusKind.Available;
                }
                return StatusKind.Closed;
            } else {
                if (m_Info.m_StartTime > now)
                    return StatusKind.WaitForRelease;
                if (now >= m_Info.m_EndTime)
                    return StatusKind.Closed;
                return StatusKind.Available;
            }
        }
    }

    /// <summary>
    /// For fixed activities, this compares the start's calendar date with today's, field by field.
    /// </summary>
    public bool IsStartToday {
        get {
            DateTimeOffset now = ServerTime.Now;
            return IsCycleDay ? m_Info.m_CycleDay[(int)now.DayOfWeek] : (m_Info.m_StartTime.Year == now.Year && m_Info.m_StartTime.Month == now.Month && m_Info.m_StartTime.Day == now.Day);
        }
    }

    /// <summary>
    /// This uses the same rule that CheckStatus uses for Available.
    /// </summary>
    public bool IsAvailable {
        get {
            DateTimeOffset now = ServerTime.Now;
            if (IsCycleDay)
                return m_Info.m_CycleDay[(int)now.DayOfWeek] && now.Hour >= m_Info.m_StartHour.TotalHours && now.Hour < m_Info.m_EndHour.TotalHours;
            return now >= m_Info.m_StartTime && now < m_Info.m_EndTime;
        }
    }

    public bool IsLevelGroup(int levelGroupID) {
        return m_Info.IsLevelGroup(levelGroupID);
    }

    public bool IsBonusLevelGroup(int levelGroupID) {
        return m_Info.IsBonusLevelGroup(levelGroupID);
    }

    public bool IsBonusLevelType(int levelType) {
        return m_Info.IsBonusLevelType(levelType);
    }

    public bool IsBonusItemUsage(int itemUsage) {
        return m_Info.IsBonusItemUsage(itemUsage);
    }

    public int BonusFactor {
        get {
            return m_Info.BonusFactor;
        }
    }

    public bool IsCycleDay {
        get {
            return m_Info.IsCycleDay;
        }
    }

    public bool IsEveryDay {
        get {
            return m_Info.IsEveryDay;
        }
    }

    public bool IsWholeDay {
        get {
            return m_Info.IsWholeDay;
        }
    }

    public ActivityType Type {
        get {
            return m_Info.m_Type;
        }
    }

    /// <summary>
    /// GachaType and GachaID read parameter slots 0 and 1.
    /// </summary>
    public GachaType GachaType {
        get {
            return (GachaType)m_Info.m_Parameters[0];
        }
    }

    public int GachaID {
        get {
            return m_Info.m_Parameters[1];
        }
    }
}
}
