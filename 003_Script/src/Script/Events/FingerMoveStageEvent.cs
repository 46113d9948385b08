/*
 * Carries a started flag for a stage move gesture; the caller passes the name, and MoveStage is
 * the defined constant.
 */
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class FingerMoveStageEvent : CommonEvent
    {
        public const string MoveStage = "move_stage";
        public bool IsStarted;
        
        public FingerMoveStageEvent(string eventName, bool isStarted) : base(eventName)
        {
            IsStarted = isStarted;
        }
    }
}
