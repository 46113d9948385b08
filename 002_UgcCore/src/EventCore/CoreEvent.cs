/*
 * Base for named events. EventDispatcher routes each one by the string GetEventName returns, and
 * the bool conversion is only a null check.
 */
namespace UgcCore.EventCore
{
    public abstract class CoreEvent
    {
        protected readonly string _eventName;

        protected CoreEvent(string eventName)
        {
            _eventName = eventName;
        }

        public virtual string GetEventName()
        {
            return _eventName;
        }

        public static implicit operator bool(CoreEvent coreEvent)
        {
            return coreEvent != null;
        }
    }
}
