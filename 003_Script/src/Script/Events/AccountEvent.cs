/*
 * Defines an account event type named by one of two constants, for registering or binding an
 * account.
 */
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class AccountEvent : CommonEvent
    {
        public const string RegisterEvent = "account_register_event";
        public const string BindEvent = "account_bind_event"; 

        public AccountEvent(string eventName) : base(eventName)
        {
        }
    }
}
