/*
 * Shows and hides the music editing view in response to the "start_edit_music" UI event, hiding
 * the PC source list while it is open and restoring it on close, confirm or a repeated start
 * event. The actual editing is delegated to a MusicTrack: Init on open, SaveInfo on confirm, and
 * StopPlay on close, confirm, level leave and when the audio controller opens. Reflash, OnReset
 * and ConfirmMusic are thin public pass-throughs so other UI, such as list items, can drive the
 * track.
 */
using PhysicsProject.Scripts;
using Script.Config;
using Script.Events;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.UILogic.Common;
using Script.UILogic.MainUILogic;
using Script.UILogic.MusicEdit;
using Script.UILogic.MusicSelect;
using Script.UILogic.SourceList.PC;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;
using UgcCore.Enums;
using ConfigData = Script.Config.ConfigData;

namespace Script.UILogic.MusicEdit
{
    public class MusicEditPanel:MainUI
    {
        public MusicTrack MusicMain;
        public Button Confirm;

        public Button MusicControlBtn;

        public Button ChoiceMusicBtn;
        public Button closeBtn;
        public Button areaCloseBtn;
        /// <summary>
        /// Listeners are added once here and the panel starts hidden until a start event arrives.
        /// </summary>
        protected override void OnInited()
        {
            base.OnInited();
            Visible = false;
            Confirm.onClick.AddListener(OnConfirm);
            _uiEventCenter.AddEventListener("start_edit_music", OnStartEdit);
            MusicControlBtn.onClick.AddListener(OnMusicControl);
            ChoiceMusicBtn.onClick.AddListener(OnChoiceMusicClick);
            _uiEventCenter.AddEventListener("level_leave",ConfirmQuitEditLevel);
            closeBtn.onClick.AddListener(OnClose);
            areaCloseBtn.onClick.AddListener(OnClose);
        }

        /// <summary>
        /// Shared by both close buttons; the start handle is reset to the saved start time, and the
        /// end handle keeps its dragged position.
        /// </summary>
        void OnClose()
        {
            Visible = false;
            UIEventDispatcher.GetInstance().GetMainUI<PCSourceListPanel>().Visible = true;
            MusicMain.RestStartBarPostion();
            MusicMain.StopPlay();
        }

        public void Reflash(AudioSavedInfo _audioSavedInfo)
        {
            MusicMain.Reflash(_audioSavedInfo);
        }

        public void OnReset()
        {
            MusicMain.OnReset();
        }
        public void ConfirmMusic()
        {
            MusicMain.OnConfirmMusic();
        }
        /// <summary>
        /// Runs on "level_leave"; deactivating the object also triggers OnDisable, which clears
        /// Visible.
        /// </summary>
        void ConfirmQuitEditLevel(CoreEvent obj)
        {
            MusicMain.StopPlay();
            gameObject.SetActive(false);
        }

        private void OnChoiceMusicClick()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.EDIT);
            _panelController.ShowPanel<MusicSelectPanel>();
        }

        /// <summary>
        /// Behaves as a toggle: a start event while already visible closes the panel without
        /// resetting the start handle, otherwise it opens and reloads the track from the current
        /// level's saved audio.
        /// </summary>
        void OnStartEdit(CoreEvent obj)
        {
            if(Visible)
            {
                gameObject.SetActive(false);
                MusicMain.StopPlay();
                UIEventDispatcher.GetInstance().GetMainUI<PCSourceListPanel>().Visible = true;
                return;
            }
            Visible = true;
            MusicMain.Init();
            UIEventDispatcher.GetInstance().GetMainUI<PCSourceListPanel>().Visible = false;
        }

        void OnDisable()
        {
            Visible = false;
        }

        /// <summary>
        /// SaveInfo runs before "confirm_edit_music" is dispatched, so listeners read the confirmed
        /// start and end times.
        /// </summary>
        void OnConfirm()
        {
            UIEventDispatcher.GetInstance().GetMainUI<PCSourceListPanel>().Visible = true;
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.EDIT);
            MusicMain.SaveInfo();
            MusicMain.StopPlay();
            Visible = false;
            _uiEventCenter.DispatchEvent(new MusicEditEvent("confirm_edit_music"));
        }

        /// <summary>
        /// Opens the audio controller panel through a UI event and deactivates this panel instead
        /// of only clearing Visible.
        /// </summary>
        void OnMusicControl()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.EDIT);
            UIEventDispatcher.GetInstance().Dispatch(new UICoreEvent(typeof(PCAudioControllerPanel), "open"));
            MusicMain.StopPlay();
            gameObject.SetActive(false);
        }
        protected override void OnEditState()
        {
            Visible = false;
        }
    }
}
