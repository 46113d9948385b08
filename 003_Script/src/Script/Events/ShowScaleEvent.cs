/*
 * Always named ShowScale, this event carries a text string set at construction.
 */
using UgcCore.EventCore;

namespace Script.Events
{
    public class ShowScaleEvent : CoreEvent
    {
        public static string ShowScale = "show_scale";
        public string Text;
        public ShowScaleEvent(string text) : base(ShowScale)
        {
            Text = text;
        }
    }
}
