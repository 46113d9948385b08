/*
 * Dispatcher shared by a canvas and its elements, carrying events such as UIAddedEvent.
 */
using UgcCore.EventCore;

namespace UgcCore.UICore
{
    public class UIEventCenter:EventDispatcher
    {
    }
}
