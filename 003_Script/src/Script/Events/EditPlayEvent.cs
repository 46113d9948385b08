/*
 * Editor run event; IsRun defaults to false and the constructor leaves it alone, so callers assign
 * it afterwards.
 */
using UgcCore.EventCore;

namespace Script.Events
{
    public class EditPlayEvent : CoreEvent
    {
        public const string EditPlay = "EditorRun";

        public bool IsRun = false;
        
        public EditPlayEvent(string eventName) : base(eventName)
        {
        }
    }
}
