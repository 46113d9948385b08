/*
 * Pairs an activity reward payload with a name for showing, hiding or rewarding, storing the
 * payload as passed.
 */
using UgcCore.EventCore.EventImplements;
using UnityEngine;

namespace Script.Events
{
    public class ActivityRewardData
    {
        public ActivityType Type;
        /// <summary>
        /// Untyped, so receivers need to cast it themselves.
        /// </summary>
        public object           Message;
    }
    
    public class ActivityRewardEvent : CommonEvent
    {
        public const string ShowEvent = "ActivityRewardEvent.ShowEvent";
        public const string HideEvent = "ActivityRewardEvent.HideEvent";
        public const string RewardEvent = "ActivityRewardEvent.RewardEvent";
        
        public ActivityRewardData Data;
        
        public ActivityRewardEvent(string eventName, ActivityRewardData data) : base(eventName)
        {
            Data = data;
        }
    }
}
