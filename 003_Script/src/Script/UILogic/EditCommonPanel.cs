/*
 * Base class for panels that edit one selected object. Subclasses report the object types they
 * handle. Show with an object stores the object and its edit data before showing the panel. Hiding
 * hands the data back through EditComplete, so SetObjectData has to run before the panel is
 * hidden.
 */
using Script.Interfaces;
using Script.Manager.Object;
using Script.UILogic.Common;

namespace Script.UILogic
{
    public abstract class EditCommonPanel : CommonPanel, IEditObjectPanel
    {
        protected IPanelEditableObject _editObject;
        protected IPanelEditableData _editData;
        public abstract ObjectType[] GetObjectTypes();

        public virtual void SetObjectData(IPanelEditableObject objectEditable)
        {
            _editObject = objectEditable;
            // Fetched once per object. Whatever _editData holds when the panel hides is what
            // EditComplete receives.
            _editData = objectEditable.GetEditData();
        }

        public  void Show(IPanelEditableObject editObjectData)
        {
            SetObjectData(editObjectData);
            Show();
        }

        protected override void OnHide()
        {
            base.OnHide();
            // EditComplete is called on every hide, so a panel hidden before any object was set
            // has a null _editObject here.
            _editObject.EditComplete(_editData);
        }
    }
}
