/*
 * Two UI events. UIAddedEvent carries an id and the UIMonoBehaviour involved, defaulting to -1 and
 * null, while UIListAddedEvent carries no data. Each is always sent under its own fixed name.
 */
using UgcCore.UICore;

namespace UgcCore.EventCore.EventImplements
{
    public class UIAddedEvent : CommonEvent
    {
        public const string UIAdded = "ui_added";

        public UIMonoBehaviour UiMonoBehaviour;

        public int Id;

        public UIAddedEvent(int id = -1, UIMonoBehaviour uiMonoBehaviour = null) : base(UIAdded)
        {
            Id = id;
            UiMonoBehaviour = uiMonoBehaviour;
        }
    }

    public class UIListAddedEvent : CommonEvent
    {
        public const string UIListAdded = "ui_list_added";
        
        public UIListAddedEvent() : base(UIListAdded)
        {
        }
    }
}
