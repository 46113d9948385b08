/*
 * Decoration that shows editable text through a TextMesh in its content. On load it applies the
 * saved text, color and size. When the saved text is empty, it shows the localized default and
 * writes it back into the block data, so later edits start from it. A handle icon is shown only in
 * the edit state, drawn above the text on a layer kept out of the preview camera, and its renderer
 * follows the user's sign setting.
 */
using DG.Tweening;
using Script.Interfaces;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.Manager.Game.State;
using Script.Manager.Object.ObjectData;
using Script.Manager.Storage;
using Script.Module.Storage.UserStorage;
using Script.UI;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class TextBlock : Decoration, IRestorable, IPanelEditableObject
    {
        private TextMesh _textMesh;
        private TextBlockData _blockData;
        private GameObject _handleIcon;

        public TextBlock(Script.Manager.Object.ObjectData.TextBlockData objectData)
            : base(objectData) {
            _blockData = objectData;
        }
        
        protected override void ContentUpdated() {
            base.ContentUpdated();

            _textMesh = _content.GetComponentInChildren<TextMesh>();
            MeshRenderer textMeshRenderer = _textMesh.GetComponent<MeshRenderer>();
            // Setting this on the shared material affects every renderer that uses it. The value
            // 3999 keeps the text drawn just before the handle icon at 4000.
            textMeshRenderer.sharedMaterial.renderQueue = 3999;

            if (!string.IsNullOrEmpty(_blockData.BlockText)) {
                InitText();
            } else {
                _textMesh.text = I2.Loc.LocalizationManager.GetTranslation("text_block");
                _blockData.BlockText = _textMesh.text;
                _blockData.FontSize = _textMesh.fontSize;
                _blockData.TextColor = _textMesh.color;
            }

            // The content must contain a child named handle_icon.
            _handleIcon = _content.transform.Find("handle_icon").gameObject;

            // Outside the edit state the handle is hidden and the remaining setup is skipped.
            if (GameManager.GetInstance().GetCurrentState() != GameStateDefine.Edit) {
                _handleIcon.SetActive(false);
                return;
            }

            MeshRenderer handleIconRenderer = _handleIcon.GetComponent<MeshRenderer>();
            // The material property gives this renderer its own material copy, so the queue change
            // stays local to this handle.
            handleIconRenderer.material.renderQueue = 4000;

            _handleIcon.SetActive(true);
            handleIconRenderer.enabled = LocalStorageManager.GetInstance().GetUserData<SettingUserData>("setting_user_data").isSignToggleOn;
            _handleIcon.layer = LayerMask.NameToLayer("HideInPreviewCamera");
        }
        public override int GetLayerIndex()
        {
            return -1;
        }

        private void InitText()
        {
            _textMesh.text = _blockData.BlockText;
            _textMesh.color = _blockData.TextColor;
            _textMesh.fontSize = _blockData.FontSize;
        }
        
        public void RestoreToEdit()
        {

        }
        public void RestoreToPlay()
        {

        }
        /// <summary>
        /// Returns the same data object the text reads from, so panel edits land in it directly and
        /// EditComplete re-applies them.
        /// </summary>
        public IPanelEditableData GetEditData()
        {
            return _blockData;
        }
        public void EditComplete(IPanelEditableData panelEditableData)
        {
            InitText();
        }
    }
}
