/*
 * Pause toggle that is visible only in play state. A click, or the system pause hotkey, asks
 * LevelManager to pause or resume depending on _isPause. _isPause changes only through the level's
 * pause and resume events, so the button follows the level's actual state. Entering edit,
 * edit-play or play state resets the flag to not paused.
 */
using Script.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Module.System;
using Script.UILogic.MainUILogic;
using UnityEngine.UI;

namespace Script.UI.MainUILogic
{
    public class PlayPauseBtn : MainUI
    {
        /// <summary>
        /// Mirror of the level's pause state. It is written by OnLevelPause and OnLevelResume and
        /// cleared on every state switch handled below.
        /// </summary>
        bool _isPause;

        protected override void OnInited()
        {
            base.OnInited();
            // Starts hidden; OnPlayState is what shows it.
            Visible = false;
            GetComponent<Button>().onClick.AddListener(OnClick);
            LevelManager.GetInstance().LevelResumeEvent += OnLevelResume;
            LevelManager.GetInstance().LevelPauseEvent += OnLevelPause;
        }

        public override bool OnKeyDown(string key)
        {
            if(HotKeyModule.IsSystemKeyByAction(HotKeyActionDefine.PauseGame,key))
            {
                SetPause();
            }
            // Returns false whether or not the key was the pause key.
            return false;
        }

        void OnLevelPause()
        {
            _isPause = true;
        }

        void OnLevelResume()
        {
            _isPause = false;
        }

        void OnClick()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.PAUSE);
            SetPause();
        }

        void SetPause()
        {
            // This only requests the change; _isPause flips later, when LevelManager raises its
            // pause or resume event.
            if (!_isPause)
            {
                LevelManager.GetInstance().PauseLevel();
            }
            else
            {
                LevelManager.GetInstance().ResumeLevel();
            }
        }

        protected override void OnEditPlayState()
        {
            Visible = false;
            _isPause = false;
        }

        protected override void OnEditState()
        {
            Visible = false;
            _isPause = false;
        }

        protected override void OnPlayState()
        {
            Visible = true;
            _isPause = false;
        }
    }
}
