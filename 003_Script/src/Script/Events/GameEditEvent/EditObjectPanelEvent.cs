/*
 * Reports that an object was selected in an edit panel, carrying the selected object through the
 * IPanelEditableObject interface.
 */
using Script.Interfaces;
using UgcCore.EventCore.EventImplements;

namespace Script.Events.GameEditEvent
{
	public class EditObjectPanelEvent : CommonEvent
	{
		public const string PanelObjectSelected = "panel_edit_object_selected";
		public IPanelEditableObject PanelObject;

		public EditObjectPanelEvent(string eventName, IPanelEditableObject editableObject) : base(eventName)
		{
			PanelObject = editableObject;
		}
	}
}
