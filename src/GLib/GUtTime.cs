using System;

namespace GLib
{
    /// <summary>
    /// 时间工具: time stamps are whole seconds since 1970-01-01 UTC, as the server sends them.
    /// </summary>
    public static class GUtTime
    {
        private static readonly DateTime s_Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // 当前时间戳
        public static long TimeStamp
        {
            get { return (long)(DateTime.UtcNow - s_Epoch).TotalSeconds; }
        }

        public static DateTime TimeStampToLocalTime(long lTimeStamp)
        {
            return s_Epoch.AddSeconds(lTimeStamp).ToLocalTime();
        }
    }
}
