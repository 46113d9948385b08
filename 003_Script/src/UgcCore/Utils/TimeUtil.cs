using System;

namespace UgcCore.Utils
{
    /// <summary>
    /// Time stamps and the countdown and duration texts shown in the UI.
    /// </summary>
    public static class TimeUtil
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Whole seconds as "mm:ss", or "hh:mm:ss" from one hour up: 185 gives "03:05" and 3725
        /// gives "01:02:05".
        /// </summary>
        public static string GetTimeFormat(int second)
        {
            int hour = second / 3600;
            int minute = second % 3600 / 60;
            int sec = second % 60;
            if (hour > 0)
            {
                return hour.ToString("00") + ":" + minute.ToString("00") + ":" + sec.ToString("00");
            }

            return minute.ToString("00") + ":" + sec.ToString("00");
        }

        /// <summary>
        /// Whole seconds as "mm:ss" with no hour field: 185 gives "03:05" and 3725 gives "62:05".
        /// </summary>
        public static string GetMinuteTimeFormat(int second)
        {
            return (second / 60).ToString("00") + ":" + (second % 60).ToString("00");
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC, the unit LevelInfo.CreateTime is read back in.
        /// </summary>
        public static long GetTimeStamp()
        {
            return (long)(DateTime.UtcNow - UnixEpoch).TotalMilliseconds;
        }
    }
}
