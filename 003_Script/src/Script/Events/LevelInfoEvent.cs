/*
 * Requests level info for a remote list item under the fixed InfoEvent name; the optional
 * CheckPlay value stays null when the caller omits it.
 */
using Script.UILogic.RemoteLevel;
using UgcCore.EventCore.EventImplements;
using UnityEngine;

namespace Script.Events
{
    public class LevelInfoEvent : CommonEvent
    {
        public const  string InfoEvent = "LevelInfoEvent.InfoEvent";
        public RemoteLevelListItemBase Item;
        public CheckPlayLevel          CheckPlay;

        public LevelInfoEvent(RemoteLevelListItemBase item, CheckPlayLevel checkPlay = null) : base(InfoEvent)
        {
            Item = item;
            CheckPlay = checkPlay;
        }
    }
}
