/*
 * A toggle that switches finger movement of the stage. Changing it plays a sound and dispatches a
 * "move_stage" FingerMoveStageEvent with the new state. Entering the MoveStage game state turns it
 * on, and any other state turns it off. In Edit state it is shown only while the stored
 * double-finger setting is off, and this is checked again on "setting_changed".
 */
using Script.Events;
using Script.Manager.Game.State;
using Script.Manager.GameAudio;
using Script.Manager.Storage;
using Script.Module.Storage.UserStorage;
using UgcComponent;
using UgcCore.EventCore;

namespace Script.UILogic.MainUILogic
{
    public class MoveOperationBtn : MainUI
    {
        private UToggle _btn;
        
        protected override void OnInited()
        {
            base.OnInited();
            _uiEventCenter.AddEventListener("setting_changed", OnSettingChanged);
            _btn = GetComponent<UToggle>();
            _btn.onValueChanged.AddListener(OnValueChanged);
            _gameManager.GameStateChangedEvent += OnStateChanged;
        }

        private void OnStateChanged(GameStateDefine obj)
        {
            _btn.IsOn = obj == GameStateDefine.MoveStage;
        }


        private void OnValueChanged(bool isOn)
        {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.EDIT);
            FingerMoveStageEvent fingerMoveStageEvent = new FingerMoveStageEvent("move_stage", isOn);
            _uiEventCenter.DispatchEvent(fingerMoveStageEvent);
        }

        private void OnSettingChanged(CoreEvent obj)
        {
            Check();
        }

        /// <summary>
        /// Overrides the base hook, so in Edit state visibility comes from the setting rather than
        /// always being shown.
        /// </summary>
        protected override void OnEditState()
        {
            Check();
        }

        private void Check()
        {
            // Outside Edit state a setting change does nothing; the next OnEditState applies it.
            if (_gameManager.GetCurrentState() != GameStateDefine.Edit)
            {
                return;
            }
            SettingUserData settingUserData = LocalStorageManager.GetInstance().GetUserData<SettingUserData>("setting_user_data");
            base.Visible = !settingUserData.DoubleFingerIsOn;
        }
    }
}
