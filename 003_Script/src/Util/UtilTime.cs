/*
 * Converts track lengths in milliseconds or seconds to "mm:ss" text, and parses "m:s" text back
 * into whole seconds.
 */
namespace Util
{
    public class UtilTime
    {
        /// <summary>
        /// 音乐时长转换
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string MusicLengthByMillisecond(int time)
        {
            // For example, 125500 ms gives 125 s, shown as "02:05"; minutes are not capped, so
            // 6000000 ms gives "100:00".
            return (time / 1000 / 60).ToString("00") + ":" + (time / 1000 % 60).ToString("00");
        }

        /// <summary>
        /// 转换把秒数转换为 时间string
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string MusicLengthBySecond(float time)
        {
            // The cast truncates, so 59.9999 s becomes 59999 ms and shows as "00:59".
            return MusicLengthByMillisecond((int)(time * 1000));
        }

        /// <summary>
        /// 分:秒的字符串 转化 成秒
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static int MinuteAndSecondTextConvertToSecond(string time)
        {
            // Anything other than exactly two integer parts yields 0: "1:30:00" gives 0, while
            // "2:75" is accepted and gives 195.
            string[] times = time.Split(':');
            if (times.Length != 2)
                return 0;
            int min = 0;
            if (!int.TryParse(times[0], out min))
                return 0;
            int second = 0;
            if (!int.TryParse(times[1], out second))
                return 0;

            return min * 60 + second;
        }
    }
}
