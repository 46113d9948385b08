/*
 * Tracks which single selected object can be edited through a panel and tells the UI about it.
 * Each change of that object is broadcast as "panel_edit_object_selected" carrying the object, or
 * null when nothing qualifies. Selection changes, removals and entering any operation state other
 * than Select all update it. Text and boss editing use a one-shot request/complete pair of UI
 * events. The completion data goes back to the current object's EditComplete.
 */
using UgcCore.ObjectCore.Logic;
using Script.Manager.Game;
using UgcCore.DataCore;
using UgcCore.EventCore;
using Script.Interfaces;
using Script.Manager.Object.ObjectLogic;
using Script.Manager.Object.ObjectData;
using UgcCore.UICore;
using Script.Events;
using Script.Events.GameEditEvent;
using Script.GameEditor.Operation.State;

namespace Script.Manager.Object.ObjectCategory
{
    public class PanelEditableBlockCategory : ObjectCategoryBase
    {
        private UIEventCenter _uiEventCenter;
        private IPanelEditableObject _currentObject;

        public PanelEditableBlockCategory()
        {
            _uiEventCenter = GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter();
            this._objectManager.CreateObjectEvent += this.OnCreateObject;
            this._objectManager.ObjectRemovedEvent += this.OnRemoveObject;
            // Leaving select mode for any other state clears the panel target, so the panel cannot
            // point at an object the user is no longer selecting.
            GameStateEdit.AddEditEvent("enter_state", OnEnterState);
        }

        private void OnEnterState(CoreEvent obj)
        {
            OperationStateEvent operationStateEvent = obj as OperationStateEvent;
            if (operationStateEvent.State == OperationStateDefine.Select)
                return;

            _currentObject = null;
            DispatchEvent();
        }

        /// <summary>
        /// The event is dispatched even when the removed object was not the current one, so the UI
        /// re-reads the same value.
        /// </summary>
        private void OnRemoveObject(EditObject obj)
        {
            if (_currentObject == obj)
            {
                _currentObject = null;
            }

            DispatchEvent();
        }
        
        private void DispatchEvent()
        {
            _uiEventCenter.DispatchEvent(new EditObjectPanelEvent("panel_edit_object_selected", _currentObject));
        }

        private void OnCreateObject(EditObject obj)
        {
            if (obj is IPanelEditableObject)
            {
                obj.SelectedEvent += this.OnSelected;
            }
        }

        /// <summary>
        /// The checks run in order: outside Select state there is no target; selecting while more
        /// than one object is selected gives no target, because a panel edits one object;
        /// deselecting the current object clears it. Otherwise the object becomes the target, or
        /// null if it does not implement IPanelEditableObject.
        /// </summary>
        private void OnSelected(bool isSelect, EditObject editObject)
        {
            if (GameStateEdit.CurrentState != OperationStateDefine.Select)
            {
                _currentObject = null;
            }
            else if (Script.GameEditor.EditorAction.EditAction.GetSelectObjects().Count > 1 & isSelect)
            {
                _currentObject = null;
            }
            else if (_currentObject == editObject && !isSelect)
            {
                _currentObject = null;
            }
            else
            {
                _currentObject = editObject as IPanelEditableObject;
            }

            DispatchEvent();
        }

        /// <summary>
        /// Only TextBlock and BossBlock open an editor. The completion listener is registered
        /// before the request is dispatched, so a completion raised during that dispatch is still
        /// received.
        /// </summary>
        private void OnEditObject(IPanelEditableObject obj, IPanelEditableData data)
        {
            _currentObject = obj;
            if (obj is TextBlock)
            {
                _uiEventCenter.AddEventListener("text_block_edit_complete", OnEditComplete);
                _uiEventCenter.DispatchEvent(new TextBlockEditEvent("text_block_edit", data as TextBlockData));
            }
            else if (obj is BossBlock)
            {
                _uiEventCenter.AddEventListener("boss_edit_complete", OnBossEditComplete);
                _uiEventCenter.DispatchEvent(new BossEditEvent("boss_edit", data as BossBlockData));
            }
        }

        /// <summary>
        /// Removes itself first so each edit request gets exactly one completion. The data is then
        /// applied to whichever object is current at that moment.
        /// </summary>
        private void OnBossEditComplete(CoreEvent obj)
        {
            this._uiEventCenter.RemoveListener("boss_edit_complete", OnBossEditComplete);
            this._currentObject.EditComplete((obj as BossEditEvent).Data);
        }

        private void OnEditComplete(CoreEvent obj)
        {
            this._uiEventCenter.RemoveListener("text_block_edit_complete", OnEditComplete);
            this._currentObject.EditComplete((obj as TextBlockEditEvent).Data);
        }
    }
}
