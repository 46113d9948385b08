/*
 * Signals that a process finished under one fixed name, carrying a level-up flag and an untyped
 * data object receivers must cast.
 */
using UgcCore.EventCore.EventImplements;
using UnityEngine;

namespace Script.Events
{
    public class ProcessCompleteEvent : CommonEvent
    {
        public const string EventName = "ProcessCompleteEvent.EventName";
        public bool IsLevelUp;
        public object Data;

        public ProcessCompleteEvent(bool isLevelUp, object data) : base(EventName)
        {
            IsLevelUp = isLevelUp;
            Data = data;
        }
    }
}
