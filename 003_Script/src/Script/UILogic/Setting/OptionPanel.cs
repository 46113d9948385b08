/*
 * In-game options panel for music volume, effect volume and the auto-jump switch, with a button
 * that opens the control editor. Listeners are attached in OnInited. OnShow reloads the saved
 * settings record, then detaches the slider and toggle listeners, sets their values and attaches
 * the listeners again, so filling the controls doesn't write back through the handlers. Volume
 * changes go to GameSetting, while the auto-jump switch updates the player and is saved under
 * "setting_user_data". Closing returns to PlayPauseOptionPanel.
 */
using Script.Config;
using Script.Events;
using Script.Manager.GameAudio;
using Script.Manager.Game;
using Script.UI;
using Script.UILogic.Common;
using UnityEngine.UI;
using Script.Module.Storage;
using Script.Manager.Storage;
using Script.Module.Storage.UserStorage;
using Script.UILogic.Component;
using ConfigData = Script.Config.ConfigData;

namespace Script.UILogic.Setting
{
    public class OptionPanel : CommonPanel
    {
        /// <summary>
        /// 音乐音量
        /// </summary>
        [AssetReference] public Slider musicSlider;

        /// <summary>
        /// 音效音量
        /// </summary>
        [AssetReference] public Slider soundSlider;

        /// <summary>
        /// 背景音乐 左上角 X
        /// </summary>
        [AssetReference] public Button musicMinus;

        /// <summary>
        /// 背景音乐 右上角 -
        /// </summary>
        [AssetReference] public Button musicAdd;

        /// <summary>
        /// 音效 左下角 X
        /// </summary>
        [AssetReference] public Button soundMinus;

        /// <summary>
        /// 音效 右下角 -
        /// </summary>
        [AssetReference] public Button soundAdd;

        [AssetReference] public Button closeBtn;
        
        [AssetReference] public Toggle autoJumpToggle;

        [AssetReference] public Button controlEditBtn;
        /// <summary>
        /// Settings record loaded in each OnShow. OnAutoJumpToggle changes and saves it, so it must
        /// be loaded before the toggle can fire.
        /// </summary>
        private SettingUserData _currentSettingUserData;

        protected override void OnInited()
        {
            base.OnInited();
            musicAdd.onClick.AddListener(OnMusicAdd);
            musicMinus.onClick.AddListener(OnMusicMinus);
            soundAdd.onClick.AddListener(OnSoundAdd);
            soundMinus.onClick.AddListener(OnSoundMinus);
            musicSlider.onValueChanged.AddListener(SoundVolumeChange);
            soundSlider.onValueChanged.AddListener(SoundEffectVolumeChange);
            closeBtn.onClick.AddListener(OnClose);
            autoJumpToggle.onValueChanged.AddListener(OnAutoJumpToggle);
            controlEditBtn.onClick.AddListener(OnControlEdit);
        }

        private void OnControlEdit()
        {
            _panelController.ShowPanel<AttackModePanelController>();
        }

        private void OnAutoJumpToggle(bool arg0)
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.SWITCH);
            // Applies the switch to the current player at once, then stores the same value in the
            // settings record and saves it.
            _gameManager.GetManager<Manager.Object.ObjectManager>().GetPlayer()
                .ShouldProcessHoverJump = arg0;
            _currentSettingUserData.JumpsIsOn = arg0;
            LocalStorageManager.GetInstance().SaveUserData("setting_user_data",
                _currentSettingUserData);
            _uiEventCenter.DispatchEvent(new SettingEvent("setting_changed"));
        }

        private void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLOSEWINDOW);
            // The pause options panel is shown before this one hides, which returns the player to
            // it.
            _panelController.ShowPanel<PlayPauseOptionPanel>();
            Hide();
        }

        protected override void OnKeyClose()
        {
            // The close key takes the same path as the close button, including the sound and the
            // return to PlayPauseOptionPanel.
            OnClose();
        }

        private void OnSoundMinus()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            // Steps by 0.1. The slider clamps the result to its range, and the clamped value is
            // then applied.
            soundSlider.value -= 0.1f;
            SoundEffectVolumeChange(soundSlider.value);
        }

        protected override void OnShow()
        {
            base.OnShow();
            _currentSettingUserData = LocalStorageManager.GetInstance().GetUserData<SettingUserData>("setting_user_data");
            // RemoveAllListeners also drops the listeners added in OnInited. They are attached
            // again right after, so each control ends up with one listener.
            musicSlider.onValueChanged.RemoveAllListeners();
            soundSlider.onValueChanged.RemoveAllListeners();
            musicSlider.value = GameSetting.SoundVolume();
            soundSlider.value = GameSetting.SoundEffectVolume();
            musicSlider.onValueChanged.AddListener(SoundVolumeChange);
            soundSlider.onValueChanged.AddListener(SoundEffectVolumeChange);
            autoJumpToggle.onValueChanged.RemoveAllListeners();
            // Set while the toggle has no listener, so showing the panel neither plays the switch
            // sound nor saves the record.
            autoJumpToggle.isOn = _currentSettingUserData.JumpsIsOn;
            autoJumpToggle.onValueChanged.AddListener(OnAutoJumpToggle);
        }


        private void OnSoundAdd()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            soundSlider.value += 0.1f;
            SoundEffectVolumeChange(soundSlider.value);
        }

        private void OnMusicMinus()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            musicSlider.value -= 0.1f;
            SoundVolumeChange(musicSlider.value);
        }

        private void OnMusicAdd()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            musicSlider.value += 0.1f;
            SoundVolumeChange(musicSlider.value);
        }


        private void SoundEffectVolumeChange(float value)
        {
            GameSetting.SetSoundEffect(value);
        }

        private void SoundVolumeChange(float value)
        {
            GameSetting.SetSoundVolume(value);
        }
    }
}
