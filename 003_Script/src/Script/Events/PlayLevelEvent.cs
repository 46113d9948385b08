/*
 * Carries a level's info for replaying or quitting play; the info is optional and stays null when
 * the caller omits it.
 */
using Script.Manager.Level;
using UgcCore.EventCore.EventImplements;
using UnityEngine;

namespace Script.Events
{
    public class PlayLevelEvent : CommonEvent
    {
        public const  string ReplayLevel = "replay_play_level";
        public const  string QuitLevel = "quit_play_level";
        public LevelInfo PlayLevelInfo;

        public PlayLevelEvent(string eventName, LevelInfo levelInfo = null) : base(eventName)
        {
            PlayLevelInfo = levelInfo;
        }
    }
}
