/*
 * Plain named event with no payload, used as the base of the UI and view events.
 */
namespace UgcCore.EventCore.EventImplements
{
    public class CommonEvent : CoreEvent
    {
        public CommonEvent(string eventName) : base(eventName)
        {
            if (string.IsNullOrEmpty(eventName.Trim()))
            {
                
            }
        }
    }
}
