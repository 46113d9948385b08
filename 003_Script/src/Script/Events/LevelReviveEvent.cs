/*
 * Data-free event always raised under the ReviveEvent name, since its constructor takes no name.
 */
using UgcCore.EventCore.EventImplements;
using UnityEngine;

namespace Script.Events
{
    public class LevelReviveEvent : CommonEvent
    {
        public const string ReviveEvent = "revive_event";

        public LevelReviveEvent() : base(ReviveEvent)
        {
            
        }
    }
}
