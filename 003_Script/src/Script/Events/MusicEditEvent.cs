/*
 * Data-free music edit event named by one of three constants, for starting, resetting or
 * confirming an edit.
 */
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class MusicEditEvent : CommonEvent
    {
        public const string StartEditMusic = "start_edit_music";
        public const string ResetEditMusic = "reset_edit_music";
        public const string ConfirmEditMusic = "confirm_edit_music";

        public MusicEditEvent(string eventName) : base(eventName)
        {
        }

    }
}
