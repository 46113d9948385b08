/*
 * Keeps one multicast delegate per event name and invokes it when an event with that name is
 * dispatched. Adding ignores null and already-registered listeners. Removing drops the name once
 * no listener is left, so dispatching a name with no listeners just returns.
 */
using System;
using System.Collections.Generic;

namespace UgcCore.EventCore
{
    public abstract class EventDispatcher
    {
        private readonly Dictionary<string, Action<CoreEvent>> _eventLists = new Dictionary<string, Action<CoreEvent>>();

        public virtual void AddEventListener(string eventName, Action<CoreEvent> listener)
        {
            if (listener == null) return;

            if (_eventLists.TryGetValue(eventName, out var oldList))
            {
                // Delegates compare equal by target and method, so the same method on the same
                // object is not added twice.
                var invocationList = oldList.GetInvocationList();

                if (Array.IndexOf(invocationList, listener) > -1)
                {
                    return;
                }
            }
            else
            {
                // A null placeholder lets the += below create the delegate for a new name.
                _eventLists.Add(eventName, null);
            }

            _eventLists[eventName] += listener;
        }

        public virtual void RemoveListener(string eventName, Action<CoreEvent> listener)
        {
            if (!_eventLists.TryGetValue(eventName, out var oldList)) return;

            var oldDelegateArray = _eventLists[eventName].GetInvocationList();

            if (Array.IndexOf(oldDelegateArray, listener) < 0)
            {
                return;
            }

            _eventLists[eventName] -= listener;

            if (_eventLists[eventName] == null || _eventLists[eventName].GetInvocationList().Length == 0)
            {
                _eventLists.Remove(eventName);
            }
        }

        public virtual void DispatchEvent(CoreEvent @event)
        {
            if (!_eventLists.TryGetValue(@event.GetEventName(), out var list)) return;
            // Listeners run in the order added; an exception from one stops the rest.
            list(@event);
        }
    }
}
