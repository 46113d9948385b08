/*
 * Plays the edit sound and then dispatches a MusicEditEvent named "start_edit_music" on
 * _uiEventCenter each time the Button on this GameObject is clicked.
 */
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager.GameAudio;
using Script.UILogic.MainUILogic;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UI.MainUILogic
{
    public class EditMusicBtn : MainUI
    {
        private Button _btn;
        protected override void OnInited()
        {
            base.OnInited();
            // Needs a Button component on the same GameObject.
            _btn = GetComponent<Button>();
            _btn.onClick.AddListener(OnEdit);
        }

        private void OnEdit()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.EDIT);
            _uiEventCenter.DispatchEvent(new MusicEditEvent("start_edit_music"));
        }
    }
}
