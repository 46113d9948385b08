/*
 * Event with a fixed name that carries the view's new right-edge value as an integer.
 */
namespace UgcCore.EventCore.EventImplements
{
    public class ViewRightEdgeChangedEvent : CommonEvent
    {
        public const string RightEdgeChanged = "right_edge_changed";

        public int Value;

        public ViewRightEdgeChangedEvent(int value) : base(RightEdgeChanged)
        {
            Value = value;
        }
    }
}
