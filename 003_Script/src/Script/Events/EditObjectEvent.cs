/*
 * Announces the start or end of editing a core object, carrying the object itself so listeners can
 * act on it.
 */
using UgcCore.EventCore.EventImplements;
using UgcCore.ObjectCore.Logic;

namespace Script.Events
{
    public class EditObjectEvent : CommonEvent
    {
        public const string EditObject = "edit_object";
        public const string EditObjectEnd = "edit_object_end";
        public CoreObject CurrentObject;

        public EditObjectEvent(string eventName, CoreObject currentObject) : base(eventName)
        {
            CurrentObject = currentObject;
        }
    }
}
