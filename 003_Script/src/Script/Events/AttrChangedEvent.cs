/*
 * Carries an account attribute change as the attribute plus its value before and after, so
 * listeners can compare the two.
 */
using Script.Module.Account;
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class AttrChangedEvent : CommonEvent
    {
        public const string AttrEvent = "account_attr_changed_event";
        public AttrType attr;
        public int oldValue;
        public int curValue;
        public AttrChangedEvent(string eventName, AttrType attr, int oldValue, int curValue) : base(eventName)
        {
            this.attr = attr;
            this.oldValue = oldValue;
            this.curValue = curValue;
        }

        
        /// <summary>
        /// Always uses AttrEvent as the name; an attribute going from 5 to 8 passes oldValue 5 and
        /// curValue 8.
        /// </summary>
        public AttrChangedEvent(AttrType attr, int oldValue, int curValue) : base(AttrEvent)
        {
            this.attr = attr;
            this.oldValue = oldValue;
            this.curValue = curValue;
        }
    }
}
