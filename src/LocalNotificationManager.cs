/*
 * Schedules and cancels device-local notifications for game timers: stamina, level-group
 * activities, the Gleg or new-milk reward, and the time-shop and rare-shop refreshes.
 * SetCurrentNotificationList first cancels, then pushes each type, adding the shop types only when
 * the player's VIP level and flags allow them. Each type is built into NotificationInfo entries
 * holding a key, a text and a delay in seconds from now, which are handed to
 * LocalNotificationController. Cancelling rebuilds the same entries just to recover their keys.
 * Two PlayerPrefs flags steer this: a master switch and a night-time switch.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using UnityEngine;
using Game;

public class nt
{
    /// <summary>
    /// Static shortcut that reschedules everything through SetCurrentNotificationList.
    /// </summary>
    public static void push()
    {
        LocalNotificationManager.SetCurrentNotificationList();
    }
}

public class LocalNotificationManager
{

    /// <summary>
    /// Fixed keys for the single-entry types; activity and Gleg entries use their own table ids as
    /// keys instead. Cancel matches on these keys.
    /// </summary>
    public static int StaminaNotifyKey = 1;
    public static int NewMilkNotifyKey = 3;
    public static int TimeShopNotifyKey = 4;
	public static int RareShopNotifyKey = 5;

    /// <summary>
    /// Defaults to enabled (1) when never stored. When false, PushNotificationByType drops entries
    /// that would fire in the night window.
    /// </summary>
    public static bool isSpcTimeNotifyEnable
    {
        get
        {
            return PlayerPrefs.GetInt("SpcTimeNotifyState", 1) > 0;
        }
        set
        {
            PlayerPrefs.SetInt("SpcTimeNotifyState", (value ? 1 : 0));
        }
    }

    public enum NotificationType
    {
        Statmina,
        ActBattle,
        Gleg,
        TimeShop,
        RareShop,
    }

    private class NotificationInfo
    {
        public int key;
        public string content;
        /// <summary>
        /// Delay in seconds from the moment of scheduling, not an absolute time.
        /// </summary>
        public long time;
    }

    public static bool IsPushNotifyEnable
    {
        get
        {
            // A missing key counts as enabled; once the key is stored, only 1 means enabled.
            return PlayerPrefs.HasKey("NotificationState") ? PlayerPrefs.GetInt("NotificationState") == 1 : true;
        }
        set
        {
            PlayerPrefs.SetInt("NotificationState", value ? 1 : 0);
            // Applies the switch at once: turning it on reschedules, and turning it off cancels
            // the current list.
            if (value)
            {
                SetCurrentNotificationList();
            }
            else
            {
                CancelCurrentNotificationList();
            }

        }
    }

    private static void PushNotificationByType(NotificationType type)
    {
        // Only the push path checks this switch, so cancelling still works after it is turned off.
        if (!IsPushNotifyEnable)
        {
            return;
        }

        var list = new List<NotificationInfo>();
        switch (type)
        {
            case NotificationType.Statmina:
                {
                    var info = GetStaminaNotify();
                    if (info != null)
                    {
                        list.Add(info);
                    }
                    break;
                }
            case NotificationType.ActBattle:
                {
                    list = GetActivityNotify();
                    break;
                }
            case NotificationType.Gleg:
                {
                    if (GameSettings.Instance.NewMilkType == 0)
                    {
                        list = GetGlegNotify();
                    }
                    else
                    {
                        var info = GetNewMilkNotify();
                        // Only positive delays are sent; a deadline that has already passed gives
                        // zero or less and is skipped.
                        if (info != null && info.time > 0)
                        {
                            list.Add(info);
                        }
                    }
                    break;
                }
            case NotificationType.TimeShop:
                {
                    var info = TimeShopRefreshNotify();
                    if (info != null && info.time > 0)
                    {
                        list.Add(info);
                    }
                    break;
                }
            case NotificationType.RareShop:
                {
                    var info = RareShopRefreshNotify();
                    if (info != null && info.time > 0)
                    {
                        list.Add(info);
                    }
                    break;
                }
        }  

        //開關
		DateTime dt = System.DateTime.Now;
        DateTime dt2;
        for (int i = 0; i < list.Count; i++)
        {
            // Fire time is local now plus the delay. With the night switch off, a window start of
            // 22 and an end of 8, an entry firing at 23:10 (23 > 22) or at 07:40 (7 < 8) is
            // removed. One firing at 22:30 stays, because 22 is not greater than 22.
            dt2 = dt.AddSeconds(list[i].time);
            if (isSpcTimeNotifyEnable == false)
            {
                if (dt2.Hour > Game.GameApp.Instance.SelfData.NightNotificationStartTime || dt2.Hour < Game.GameApp.Instance.SelfData.NightNotificationEndTime)
                {
                    list.RemoveAt(i);
                    // Stepping back after RemoveAt keeps the index on the element that moved into
                    // the removed slot.
                    i--;
                }
            }

        }
        foreach (var item in list)
        {
            LocalNotificationController.Send(item.key, item.content, (int)(item.time));
        }

    }
    /// <summary>
    /// Rebuilds the same entries as the push path only to get their keys.
    /// </summary>
    private static void CancelNotificationByType(NotificationType type)
    {
        var list = new List<NotificationInfo>();
        switch (type)
        {
            case NotificationType.Statmina:
                {
                    var info = GetStaminaNotify();
                    if (info != null)
                    {
                        list.Add(info);
                    }
                    break;
                }
            case NotificationType.ActBattle:
                {
                    list = GetActivityNotify();
                    break;
                }
            case NotificationType.Gleg:
                {
                    if (GameSettings.Instance.NewMilkType == 0)
                    {
                        list = GetGlegNotify();
                    }
                    else
                    {
                        var info = GetNewMilkNotify();
                        // Unlike the push path, this entry is kept whatever its delay, so the
                        // new-milk key is cancelled even when its deadline has passed.
                        if (info != null)
                        {
                            list.Add(info);
                        }
                    }
                    break;
                }
            case NotificationType.TimeShop:
                {
                    var info = TimeShopRefreshNotify();
                    if (info != null && info.time > 0)
                    {
                        list.Add(info);
                    }
                    break;
                }
            case NotificationType.RareShop:
                {
                    var info = RareShopRefreshNotify();
                    if (info != null && info.time > 0)
                    {
                        list.Add(info);
                    }
                    break;
                }
        }

        foreach (var item in list)
        {
            LocalNotificationController.Cancel(item.key);
        }

    }
    private static void CancelNotificationByKey(int key, string content)
    {
        LocalNotificationController.Cancel(key);
    }

    private static void CancelAllnotification()
    {
        LocalNotificationController.CancelAll();
    }

    public static void CancelCurrentNotificationList()
    {

        CancelNotificationByType(NotificationType.Statmina);
        CancelNotificationByType(NotificationType.ActBattle);
        CancelNotificationByType(NotificationType.Gleg);
        // These gates match the ones in SetCurrentNotificationList. When a gate is false, that
        // type is neither cancelled nor pushed by this pair of calls.
        if ((Game.GameApp.Instance.SelfData.vipLevel >= CommonData.Instance.GameSettings.TimeShop)
            && (!Game.GameApp.Instance.SelfData.Flags.Contains("MainPageTimeShopOff")))
        {
            CancelNotificationByType(NotificationType.TimeShop);
        }
        if ((Game.GameApp.Instance.SelfData.vipLevel >= CommonData.Instance.GameSettings.RareShop)
            && (!Game.GameApp.Instance.SelfData.Flags.Contains("MainPageRareShopOff")))
        {
            CancelNotificationByType(NotificationType.RareShop);
        }
    }

    public static void SetCurrentNotificationList()
    {
        // Cancels the entries the current state still produces before sending them again with
        // fresh delays.
        CancelCurrentNotificationList();

        PushNotificationByType(NotificationType.Statmina);
        PushNotificationByType(NotificationType.ActBattle);
        PushNotificationByType(NotificationType.Gleg);
        if ((Game.GameApp.Instance.SelfData.vipLevel >= CommonData.Instance.GameSettings.TimeShop)
            && (!Game.GameApp.Instance.SelfData.Flags.Contains("MainPageTimeShopOff")))
        {
            PushNotificationByType(NotificationType.TimeShop);
        }
        if ((Game.GameApp.Instance.SelfData.vipLevel >= CommonData.Instance.GameSettings.RareShop)
             && (!Game.GameApp.Instance.SelfData.Flags.Contains("MainPageRareShopOff")))
        {
            PushNotificationByType(NotificationType.RareShop);
        }
    }

    private static NotificationInfo GetStaminaNotify()
    {
        NotificationInfo info = null;

        try
        {
            // Only a positive FullStaminaTime produces an entry, and that value is used directly
            // as the delay in seconds.
            if (Game.GameApp.Instance.SelfData.FullStaminaTime > 0)
            {
                info = new NotificationInfo();
                info.key = StaminaNotifyKey;
                info.content = MainUIGeneral.FormatString(5007001);
                info.time = Game.GameApp.Instance.SelfData.FullStaminaTime;
            }
        }
        catch (UnityException e)
        {
            Debug.LogException(e);
        }
        return info;


    }
    private static List<NotificationInfo> GetActivityNotify()
    {
        var list = new List<NotificationInfo>();
        try
        {
            List<Game.Activity> acts = Game.GameApp.Instance.ActivityData.GetTypeOfActivities(Game.ActivityType.LevelGroup);
            foreach (var item in acts)
            {
                if (item.IsStartToday && item.CheckStatus == Game.Activity.StatusKind.Available)
                {
                    // The delay is the gap from server now to the activity's next start.
                    // Convert.ToInt64 rounds, so 90.6 seconds becomes 91, and no positivity filter
                    // is applied to this type.
                    var tsp = item.NextStartTime - ServerTime.Now;
                   
                    var timeinfo = new NotificationInfo();
                    timeinfo.key = item.Info.m_ID;
                    timeinfo.content = MainUIGeneral.FormatString(5007002);
                    timeinfo.time = Convert.ToInt64(tsp.TotalSeconds);
                    list.Add(timeinfo);

                }
            }
        }
        catch (UnityException e)
        {
            Debug.LogException(e);
        }
        return list;
    }
    private static List<NotificationInfo> GetGlegNotify()
    {
        TimeSpan now = ServerTime.Now.TimeOfDay;
        int uiContentId = 5007003;
        // The List constructor runs the query at once, so each food entry takes the next text id,
        // in GetFood order, starting from 5007003. The delay is a time-of-day difference, shifted
        // by a day when the start is not later than now. At 20:00, a 12:00 start gives -28800 +
        // 86400 = 57600 seconds, a 21:00 start gives 3600, and a start of exactly 20:00 gives
        // 86400.
        var list = new List<NotificationInfo>(
            from gleg in CommonData.Instance.GlegTable.GetFood()
            select new NotificationInfo
            {
                key = gleg.id,
                content = CommonData.Text(uiContentId++),
                time = (long)((gleg.startTime - now).TotalSeconds) + (gleg.startTime > now ? 0 : 86400)
            }
        );
        return list;
    }
    private static NotificationInfo GetNewMilkNotify()
    {
        NotificationInfo info = null;
        TimeSpan now = ServerTime.Now.TimeOfDay;
       
        try
        {
            // The entry is created before any branch runs. When the newbronze value is neither 0
            // nor 1, it returns with a delay of 0, which the push path skips. Only UnityException
            // is caught here; other exceptions reach the caller.
            info = new NotificationInfo();
            info.key = NewMilkNotifyKey;
            info.content = MainUIGeneral.FormatString(5007006);

            //bronze line
            if (Game.PlayerData.Instance.GetAttrValue(Game.PlayerData.PlayerAttr.Kind.Milk, (int)Game.eMilk.newbronze) == 0)
            {
                // With newbronze at 0, the target is the deadline plus NewMilkTime hours; with 1,
                // it is the deadline itself. Either way the delay is the target minus server now,
                // truncated to whole seconds.
                TimeSpan sp = Game.PlayerData.Instance.setMilk.GetDeadline((int)Game.eMilk.newbronze).AddHours(GameSettings.Instance.NewMilkTime)
                    - ServerTime.Now;
                info.time = (long)(sp.TotalSeconds);
            }
            else if (Game.PlayerData.Instance.GetAttrValue(Game.PlayerData.PlayerAttr.Kind.Milk, (int)Game.eMilk.newbronze) == 1)
            {
                TimeSpan sp = Game.PlayerData.Instance.setMilk.GetDeadline((int)Game.eMilk.newbronze) - ServerTime.Now;
                info.time = (long)(sp.TotalSeconds);
            }
        }
        catch (UnityException e)
        {
            Debug.LogException(e);
        }
        return info;
    }
    private static NotificationInfo TimeShopRefreshNotify()
    {

        NotificationInfo info = null;
        TimeSpan now = ServerTime.Now.TimeOfDay;
        try
        {
            info = new NotificationInfo();
            info.key = TimeShopNotifyKey;
            info.content = MainUIGeneral.FormatString(5007011);
            // Uses the shop's Countdown(false) remaining time, truncated to whole seconds.
            info.time = (long)Game.PlayerData.Instance.timeShop.Countdown(false).TotalSeconds;
        }
        catch (UnityException e)
        {
            Debug.LogException(e);
        }
        return info;
    }
    private static NotificationInfo RareShopRefreshNotify()
    {
        NotificationInfo info = null;

        // No entry is built unless a refresh time has been stored under the player's
        // account-specific key.
        if (PlayerPrefs.HasKey(String.Format("{0}_rareShop_RefreshTime", GameApp.Instance.SelfData.AccountID)))
        {
            TimeSpan now = ServerTime.Now.TimeOfDay;
            try
            {
                info = new NotificationInfo();
                info.key = RareShopNotifyKey;
                info.content = MainUIGeneral.FormatString(5007012);
                // Only the times of day are compared, with no next-day wrap. A 03:00 refresh
                // checked at 01:00 gives 7200 seconds, but checked at 05:00 it gives a negative
                // delay that the push path drops. If parsing fails, ss stays at its default, and
                // its zero time of day also yields a delay of zero or less.
                DateTimeOffset.TryParse(RareShopPage.rareShop_RefreshTime, out DateTimeOffset ss);
                info.time = (long)((ss.TimeOfDay - now).TotalSeconds);
            }
            catch (UnityException e)
            {
                Debug.LogException(e);
            }
        }

        return info;
    }
}
