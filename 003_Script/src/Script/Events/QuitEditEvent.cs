/*
 * Carries an optional callback under a quit or confirm-quit name; QuitAction stays null when
 * omitted, so whoever invokes it has to check first.
 */
using System;
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class QuitEditEvent : CommonEvent
    {
        public const  string QuitLevel = "quit_level";
        public const  string ConfirmQuitEditLevel = "confirm_quit_edit_level";
        public Action QuitAction;

        public QuitEditEvent(string eventName, Action quitAction = null) : base(eventName)
        {
            QuitAction = quitAction;
        }
    }
}
