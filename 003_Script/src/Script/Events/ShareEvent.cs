/*
 * Carries share data, an int type plus a ShareData object, under a name for showing, hiding or
 * rewarding a share; the wrapper is stored as passed.
 */
using UgcCore.EventCore.EventImplements;
using UnityEngine;

namespace Script.Events
{
    public class ShareEventData
    {
        public int Type;
        public ShareData ShareData;
    }
    
    public class ShareEvent : CommonEvent
    {
        public const string ShowEvent = "ShareEvent.ShowEvent";
        public const string HideEvent = "ShareEvent.HideEvent";
        public const string RewardEvent = "ShareEvent.RewardEvent";
        
        public ShareEventData Data;
        
        public ShareEvent(string eventName, ShareEventData data) : base(eventName)
        {
            Data = data;
        }
    }
}
