/*
 * Activity kinds; Count, 3, equals the number of members before it.
 */
namespace Script.Events
{
    /// <summary>
    /// 活动类型
    /// </summary>
    public enum ActivityType
    {
        None = 0,
        Login = 1,
        Mystical = 2,
        Count = 3,
    }
}
