/*
 * Checks the UI event center's listener bookkeeping in a single run. It covers listeners kept per
 * event name, a listener added twice, removal matched by delegate, and adding to a name again
 * after its last listener went. Each listener appends to one trace string, so the single final
 * assertion records which listeners ran, in what order, and for which dispatch.
 */
using System;
using UgcCore.EventCore;
using UgcCore.EventCore.EventImplements;
using UgcCore.UICore;
using Xunit;

namespace Game.Tests
{
    public class EventTests
    {
        [Fact]
        public void ListenersRunOnceEachInOrderForTheirNameUntilRemoved()
        {
            var dispatcher = new UIEventCenter();
            string seen = "";
            Action<CoreEvent> a = e => seen += "a" + ((UIAddedEvent)e).Id + " ";
            Action<CoreEvent> b = e => seen += "b ";
            // Removing from a name that has no listeners yet must do nothing and must not throw.
            dispatcher.RemoveListener(UIAddedEvent.UIAdded, a);
            dispatcher.AddEventListener(UIAddedEvent.UIAdded, a);
            dispatcher.AddEventListener(UIAddedEvent.UIAdded, b);
            // Adding a a second time still gives one "a7" for the first dispatch, so duplicates
            // run once.
            dispatcher.AddEventListener(UIAddedEvent.UIAdded, a);
            // This name is never dispatched, so "list" must never appear in the trace.
            dispatcher.AddEventListener(UIListAddedEvent.UIListAdded, e => seen += "list ");

            dispatcher.DispatchEvent(new UIAddedEvent(7));
            // A fresh lambda is a different delegate, so nothing is removed and b still runs for
            // event 8.
            dispatcher.RemoveListener(UIAddedEvent.UIAdded, e => { });
            dispatcher.RemoveListener(UIAddedEvent.UIAdded, a);
            dispatcher.DispatchEvent(new UIAddedEvent(8));
            // Removing the last listener drops the name; adding it again must work.
            dispatcher.RemoveListener(UIAddedEvent.UIAdded, b);
            dispatcher.DispatchEvent(new UIAddedEvent(9));
            dispatcher.AddEventListener(UIAddedEvent.UIAdded, a);
            dispatcher.DispatchEvent(new UIAddedEvent(10));

            Assert.Equal("a7 b b a10 ", seen);
        }
    }
}
