/*
 * Carries a level-up record of its type and its old and new level numbers, under a name for
 * showing or hiding it; the record is stored as passed.
 */
using Script.Manager.Level.LevelLoader;
using UgcCore.EventCore.EventImplements;
using UnityEngine;

namespace Script.Events
{
    public class LevelUpData
    {
        public LevelUpType Type;
        public int         OldLevel;
        public int         NewLevel;
    }
    
    public class LevelUpEvent : CommonEvent
    {
        public const  string Show = "LevelUpEvent.Show";
        public const  string Hide = "LevelUpEvent.Hide";
        
        public LevelUpData Data;

        public LevelUpEvent(string eventName, LevelUpData data) : base(eventName)
        {
            Data = data;
        }
    }
}
