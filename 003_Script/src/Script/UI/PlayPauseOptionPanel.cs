/*
 * Pause menu for a running level. It opens itself on LevelManager's pause event with the level's
 * name as title and closes on the level quit event. Its buttons continue, replay, open the options
 * panel or quit, and the continue hotkey acts like the Continue button.
 */
using I2.Loc;
using Script.Config;
using Script.Config.ConfigData;
using Script.Manager.Config;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Manager.Object;
using Script.Module.System;
using Script.UILogic.Common;
using Script.UILogic.MainUILogic;
using Script.UILogic.Setting;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LevelLoader = Script.Manager.Level.LevelLoader;

namespace Script.UI
{
    //游戏暂停界面
    public class PlayPauseOptionPanel : CommonPanel
    {
        public Button ContinueBtn;
        public Button ReplayBtn;
        public Button OptionBtn;
        public Button QuitBtn;
        public Text txtName;

        protected override void OnInited()
        {
            base.OnInited();
            ContinueBtn.onClick.AddListener(OnContinue);
            ReplayBtn.onClick.AddListener(OnReplay);
            OptionBtn.onClick.AddListener(OnOption);
            QuitBtn.onClick.AddListener(OnQuit);

            LevelManager.GetInstance().LevelPauseEvent += OnPauseLevel;
            LevelManager.GetInstance().LevelPlayQuitEvent += OnQuitLevel;
        }

        private void OnQuitLevel()
        {
            Hide();
        }
        private void OnPauseLevel()
        {
            // Internal levels show a localized name: a config LevelName "Forest" is looked up as
            // key "adventure_level_forest"; other levels show their stored Name as is.
            if (LevelManager.GetInstance().CurrentLevelType == LevelLoader.LevelType.Internal)
            {
                txtName.text = LocalizationManager.GetTranslation("adventure_level_" + DataConfigManager.GetInstance().GetAdventureLevelConfigData().GetDataByLevelId(LevelManager.GetInstance().GetCurrentLevelInfo().Id).LevelName.ToLower());
            }
            else
            {
                txtName.text = LevelManager.GetInstance().GetCurrentLevelInfo().Name;
            }            
            Show();
        }

        private void OnQuit()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            // The level is resumed before it is quit, as OnReplay does before replaying, so both
            // run on an unpaused level.
            LevelManager.GetInstance().ResumeLevel();
            LevelManager.GetInstance().QuitLevel();
            Hide();
        }

        private void OnOption()
        {
            // Opening options replaces this menu instead of stacking on top of it.
            _panelController.ShowPanel<OptionPanel>();
            Hide();
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
        }

        private void OnReplay()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            LevelManager.GetInstance().ResumeLevel();
            LevelManager.GetInstance().ReplayLevel();
            Hide();
        }

        private void OnContinue()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);

            // The panel hides first; a dead player then resumes the level at once, otherwise
            // resuming is handed to ReadyUI's ResumeShow.
            Hide();
            if (ObjectManager.GetInstance().GetPlayer().IsDead)
            {
                LevelManager.GetInstance().ResumeLevel();
            }                
            else
                UIEventDispatcher.GetInstance().GetMainUI<ReadyUI>().ResumeShow();
        }

        public override bool OnKeyDown(string keyString)
        {
            // Only the ContinueGame hotkey is handled; the method returns false for every key,
            // handled or not.
            if (HotKeyModule.IsSystemKeyByAction(HotKeyActionDefine.ContinueGame, keyString))
            {
                OnContinue();
            }
            return false;
        }
    }
}
