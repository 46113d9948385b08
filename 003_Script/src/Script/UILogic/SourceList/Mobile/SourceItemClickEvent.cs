/*
 * Carries the clicked SourceItem and its selection state through the core event system, named by
 * the SourceItemClick constant rather than by the empty string passed to the base constructor.
 */
using UgcCore.EventCore;

namespace Script.UILogic.SourceList.Mobile
{
    public class SourceItemClickEvent : CoreEvent
    {
        public const string SourceItemClick = "SourceItemClickEvent";

        public SourceItem SelectSourceItem;
        public bool IsSelected;

        public SourceItemClickEvent(SourceItem selectSourceItem, bool isSelected) : base("")
        {
            SelectSourceItem = selectSourceItem;
            IsSelected = isSelected;
        }

        public override string GetEventName()
        {
            return SourceItemClick;
        }
    }
}
