/*
 * Pairs an event name, "open" unless another is given, with a Type, and exposes both through
 * virtual getters that subclasses can override.
 */
using System;
using UnityEngine;

namespace UgcCore.EventCore
{
    public class UICoreEvent
    {
        protected string currentEvent;
        public const string OPEN = "open";
        public const string CLOSE = "close";

        /// <summary>
        /// Set once in the constructor and never changed afterwards.
        /// </summary>
        protected readonly Type eventType;

        public UICoreEvent(Type type,string eventName = OPEN)
        {
            currentEvent = eventName;
            eventType = type;
        }

        public virtual string  GetCurrentEventName()
        {
            return currentEvent;
        }

        public virtual Type GetEventType()
        {
            return eventType;
        }
        
    }
}
