/*
 * A separate EventDispatcher type for editor events that adds no behaviour.
 */
using UgcCore.EventCore;

namespace Script.GameEditor.Operation.State
{
    public class GameEditEventCenter : EventDispatcher
    {
    }
}
