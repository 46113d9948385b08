/*
 * Carries a speed level under one of two names chosen by the caller, one for a speed change and
 * one for a speed level change.
 */
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class SpeedChangeEvent : CommonEvent
    {
        public const string SPEEDCHANGE = "speed_change";
        public const string SPEEDLEVELCHANGE = "speed_level_change";
        public SpeedLevel speedLevel;
        public SpeedChangeEvent(string eventName, SpeedLevel level) : base(eventName)
        {
            speedLevel = level;
        }

    }
}
