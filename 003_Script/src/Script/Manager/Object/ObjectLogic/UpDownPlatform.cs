/*
 * Moving platform whose direction is cycled in the edit state by tapping a direction bar in its
 * content. The current index lives in the platform data. Both the loaded model and the settings
 * returned by GetConfigData are picked by that index from the platform direction config. A tap
 * advances the index, refreshes the physics settings, reloads the model and rotates the bar to
 * match.
 */
using Script.Interfaces;
using Script.Manager.Config.ConfigData;
using Script.Manager.Object.ObjectData;
using Script.GameEditor.EditTool;

namespace Script.Manager.Object.ObjectLogic
{
    public class UpDownPlatform : Script.Manager.Object.ObjectLogic.Platform
    {
        private EditMoveDirectionBar _editMoveDirectionBar;
        private Script.Manager.Object.ObjectData.UpDownPlatformData _upDownPlatformData;
        public UpDownPlatform(UpDownPlatformData objectData)
            : base(objectData)
        {
            _upDownPlatformData = objectData;
        }

        /// <summary>
        /// Ignores the srcId argument and always loads the source for the current direction index.
        /// </summary>
        protected override void LoadRealContent(int srcId = -1)
        {
            base.LoadRealContent(GetCurrentSrcId());
        }

        private int GetCurrentSrcId()
        {
            return (_objectData.ConfigData as PlatformDirectionData).GetCurrentSrc(_upDownPlatformData.DirectionIndex);
        }

        /// <summary>
        /// IncreaseIndex updates DirectionIndex by reference, so the physics refresh, the reload
        /// and the bar rotation that follow all see the new direction.
        /// </summary>
        private void OnChangeDirection()
        {
            (_objectData.ConfigData as PlatformDirectionData).IncreaseIndex(ref _upDownPlatformData.DirectionIndex);
            _physicsItemPlatform.UpdateSetting();
            ReloadContent();
            UpdateDirectionBar();
        }
        private void ReloadContent()
        {
            RemoveContent();
            // Goes through the override above, so the model for the new direction is loaded.
            LoadRealContent();
            _editMoveDirectionBar.SetEnabled(true);
        }

        private void UpdateDirectionBar()
        {
            // Index 0 gives (1+0)*180 = 180 degrees and index 1 gives 360, so consecutive indices
            // point the bar opposite ways.
            _editMoveDirectionBar.SetRotation((1 + _upDownPlatformData.DirectionIndex) * 180);
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            if (_editMoveDirectionBar)
            {
                _editMoveDirectionBar.SetEnabled(false);
            }
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            // The bar is looked up in the current content and the tap handler is attached each
            // time the edit state is entered.
            _editMoveDirectionBar = _content.GetComponentInChildren<EditMoveDirectionBar>();
            _editMoveDirectionBar.TapEvent += OnChangeDirection;
            UpdateDirectionBar();
        }

        protected override void OnLocated()
        {
            base.OnLocated();
            // While the platform is not located, the direction bar is shown again.
            if (!IsLocated)
            {
                if (_editMoveDirectionBar)
                {
                    _editMoveDirectionBar.SetEnabled(true);
                }
            }
        }

        public override void RestoreToEdit()
        {
            base.RestoreToEdit();
            _editMoveDirectionBar.SetEnabled(true);
        }

        public override T GetConfigData<T>()
        {
            // Settings come from the entry for the current direction. The as cast yields null when
            // that entry is not a T.
            var config = (_objectData.ConfigData as PlatformDirectionData).GetCurrentSetting(_upDownPlatformData.DirectionIndex);
            return config as T;
        }
    }
}
