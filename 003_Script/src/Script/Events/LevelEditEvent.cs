/*
 * Data-free level edit event whose name is one of two constants, for returning or leaving.
 */
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class LevelEditEvent : CommonEvent
    {
        public const string Return = "level_return";
        public const string Leave = "level_leave";

        public LevelEditEvent(string name) : base(name)
        {
        }
    }
}
