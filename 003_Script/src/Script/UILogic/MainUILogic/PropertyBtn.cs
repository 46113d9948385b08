/*
 * A button that opens the property edit panel for the object currently selected for panel editing.
 * Each "panel_edit_object_selected" event stores the selection and shows the button only while
 * something is selected; entering Edit state hides it. A click or the PropertyEdit hotkey looks up
 * the object's source id in "edit_source_list_data" and opens the edit panel for that entry's
 * type.
 */
using Script.Events.GameEditEvent;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Module.System;
using UgcCore.EventCore;
using UnityEngine.UI;

namespace Script.UILogic.MainUILogic
{
    public class PropertyBtn: MainUI
    {
        private IPanelEditableObject _currentEdit;

        protected override void OnInited()
        {
            base.OnInited();
            // Starts hidden until an object is selected.
            Visible = false;
            GetComponent<Button>().onClick.AddListener(OnClick);
            _uiEventCenter.AddEventListener("panel_edit_object_selected", OnPanelEditSelect);
        }

        protected override void OnEditState()
        {
            Visible = false;
        }

        private void OnPanelEditSelect(CoreEvent obj)
        {
            EditObjectPanelEvent editObjectPanelEvent = obj as EditObjectPanelEvent;
            _currentEdit = editObjectPanelEvent.PanelObject;
            Visible = _currentEdit != null;
        }

        public override bool OnKeyDown(string key)
        {
            base.OnKeyDown(key);
            if (HotKeyModule.IsEditorKeyByAction(HotKeyActionDefine.PropertyEdit, key))
            {
                OnClick();
            }
            return true;
        }

        private void OnClick()
        {
            // The hotkey can fire while the button is hidden, so nothing happens when there is no
            // selection.
            if (_currentEdit == null)
            {
                return;
            }

            EditSourceItemData editSourceItemData = DataConfigManager.GetInstance().GetConfigData<EditSourceListData>("edit_source_list_data").GetEditSourceItemData(_currentEdit.GetSrcId());
            // A source id with no config entry opens nothing.
            if (editSourceItemData == null)
            {
                return;
            }
            _gameManager.GetModule<Module.UI.UIModule>().ShowEditPanel(editSourceItemData.Type, _currentEdit);
        }
    }
}
