/*
 * Wraps a new-best result under one fixed name; NewBestData holds the level type, a level-up flag,
 * power, old and current progress and a message.
 */
using Script.Manager.Level.LevelLoader;
using UgcCore.EventCore.EventImplements;
using UnityEngine;

namespace Script.Events
{
    public class NewBestData
    {
        public LevelType Type;
        public bool      IsLevelUp;
        public int       Power;
        public int       CurrentProcess;
        public int       OldProgress;
        /// <summary>
        /// Untyped, so receivers need to cast it themselves.
        /// </summary>
        public object    Message;
    }
    
    public class LevelNewBestEvent : CommonEvent
    {
        public const string NewBestEvent = "LevelNewBestEvent.NewBestEvent";
        
        public NewBestData Data;

        public LevelNewBestEvent(NewBestData data) : base(NewBestEvent)
        {
            Data = data;
        }
    }
}
