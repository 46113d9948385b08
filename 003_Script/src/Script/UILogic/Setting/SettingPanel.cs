/*
 * Level editor settings panel for saving, quitting, screenshot thumbnails, background selection
 * and the help link, plus switches for jump, bloom, block markers and grid. Listeners are attached
 * once in OnInited, which also subscribes to LevelManager's save event so that a save finding no
 * small thumbnail on disk takes a screenshot. Hotkeys in OnKeyDown reach the same actions, and
 * they flip the switches so their change handlers run. A screenshot hides editor-only visuals,
 * builds ground, may shift the camera, writes two JPG sizes to disk and then restores the scene.
 * Quitting asks for confirmation only when the level has unsaved edits.
 */
using Script.Events;
using Script.GameEditor.EditorAction;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Manager.Net;
using Script.Manager.Object;
using Script.Manager.Storage;
using Script.Module;
using Script.Module.Resource;
using Script.Module.Stage;
using Script.Module.Storage;
using Script.Module.Storage.UserStorage;
using Script.Module.System;
using Script.UILogic.Common;
using Script.UILogic.Component;
using System.IO;
using System.Reflection;
using Script.Config;
using Script.Manager.Config;
using UnityEngine;
using UnityEngine.UI;
using UgcCore.EventCore;
using UgcCore.ObjectCore.Logic;
using UgcCore.TimerCore;
using UgcCore.Utils;
using UnityEngine.SceneManagement;
using UnityEngine.UI.Extensions;
using UnityStandardAssets.ImageEffects;
using ConfigData = Script.Config.ConfigData;
using LevelLoader = Script.Manager.Level.LevelLoader;

namespace Script.UILogic.Setting
{
    public class SettingPanel : CommonPanel
    {
        [AssetReference] public Button CloseBtn;
        [AssetReference] public Button QuitBtn;
        [AssetReference] public Button SaveBtn;
        [AssetReference] public Button LevelShot;
        [AssetReference] public Button ChangeBackgroundBtn;
        [AssetReference] public Toggle JumpToggle;
        [AssetReference] public Toggle BloomToggle;
        [AssetReference] public Toggle SignToggle;
        [AssetReference] public Toggle GridToggle;
        [AssetReference] public Button helpLinkBtn;

        [AssetReference] public GameObject LevelThumb;

        [AssetReference] public Image LevelThumbImage;

        private SettingUserData _currentSettingUserData;

        protected override void OnInited()
        {
            base.OnInited();
            CloseBtn.onClick.AddListener(Hide);
            CloseBtn.onClick.AddListener(PlayCloseSound);
            QuitBtn.onClick.AddListener(OnQuitClick);
            SaveBtn.onClick.AddListener(OnSaveClick);
            LevelShot.onClick.AddListener(OnLevelShot);
            ChangeBackgroundBtn.onClick.AddListener(OnChangeBackground);
            JumpToggle.onValueChanged.AddListener(OnJumpToggleChange);
            BloomToggle.onValueChanged.AddListener(OnBloomChanged);
            SignToggle.onValueChanged.AddListener(OnSignToggleChange);
            GridToggle.onValueChanged.AddListener(OnGridToggleChange);
            LevelThumb.SetActive(false);
            helpLinkBtn.onClick.AddListener(OnHelpLink);
            // This panel subscribes once and never unsubscribes, so OnLevelSave runs on every
            // level save.
            LevelManager.GetInstance().LevelSaveEvent += OnLevelSave;
        }

        private void OnLevelSave()
        {
            // Built with the same arguments as in OnSaveImage, so both refer to the same image
            // paths.
            LevelSourceHandler sourceHandler =
                new LevelSourceHandler(LevelLoader.LevelType.Local, "");
            // A thumbnail is generated only when none exists yet, so a screenshot taken earlier is
            // not overwritten on save.
            if (!File.Exists(sourceHandler.GetImagePath("level_thumb_s")))
            {
                OnLevelShot();
            }
        }

        private void OnHelpLink()
        {
            // No link is opened when the configured help URL is null or empty.
            if (!string.IsNullOrEmpty(GameConfigData.GetHelpUrl()))
            {
                Application.OpenURL(GameConfigData.GetHelpUrl());
            }
        }

        public override bool OnKeyDown(string keyString)
        {
            // Each recognised hotkey returns false after it is handled; any other key falls
            // through to the base class.
            if (HotKeyModule.IsSystemKeyByAction(HotKeyActionDefine.ScreenRefLine, keyString))
            {
                // Flipping isOn fires onValueChanged, so the hotkey runs OnGridToggleChange just
                // as a click would.
                GridToggle.isOn = !GridToggle.isOn;
                return false;
            }

            if (HotKeyModule.IsSystemKeyByAction(HotKeyActionDefine.LevelShotLarge, keyString))
            {
                OnLevelShot();
                return false;
            }

            if (HotKeyModule.IsSystemKeyByAction(HotKeyActionDefine.BlockOriginalPosition, keyString))
            {
                SignToggle.isOn = !SignToggle.isOn;
                return false;
            }

            if (HotKeyModule.IsSystemKeyByAction(HotKeyActionDefine.SaveLevel, keyString))
            {
                OnSaveClick();
                return false;
            }

            if (HotKeyModule.IsSystemKeyByAction(HotKeyActionDefine.QuitEditLevel, keyString))
            {
                OnQuitClick();
                return false;
            }

            return base.OnKeyDown(keyString);
        }

        /// <summary>
        /// Takes the level screenshots. Editor-only visuals are hidden and ground is built before
        /// the capture, then everything is restored afterwards, ending with the camera back at its
        /// saved position. Returns the larger image.
        /// </summary>
        private byte[] OnSaveImage()
        {
            ObjectManager.GetInstance().GetEditStartPoint().Visible = false;
            _gameApplication.AppStage.SuspendGizmosVisible();
            LevelStageData levelStageData = LevelManager.GetInstance().GetLocalLevelHandler().GetLevelStageData();
            // The ground starts 20 units left of the camera view's x.
            _gameApplication.AppStage
                .GetContainer<Module.Stage.StageGround.GroundContainer>().BuildGround(
                    levelStageData.GroundSrcId, _gameApplication.AppCamera.GetViewBounds().x - 20f, 100);
            _gameManager.GetModule<StageModule>().HandleVisible(false);
            Rect cameraBounds = _gameApplication.AppCamera.GetViewBounds();
            Vector3 pos = _gameApplication.AppCamera.GetPosition();
            // If the view reaches below y = 0, the camera is raised by that amount so the shot
            // starts at 0; for example, yMin = -3 moves it up 3 units.
            if (cameraBounds.yMin < 0)
                _gameApplication.AppCamera.MoveTo(pos - Vector3.up * cameraBounds.yMin);
            // With k = 4, the images are 1668x720 and 1520x640 pixels.
            uint k = 4;
            byte[] levelShotBig = ShotImage(417 * k, 180 * k);
            byte[] levelShotSmall = ShotImage(380 * k, 160 * k);
            LevelSourceHandler sourceHandler =
                new LevelSourceHandler(LevelLoader.LevelType.Local, "");
            // The larger image is written as level_thumb_s and the smaller as level_thumb_l.
            // ResourceModule.ClearUIPath is called on both paths before they are written.
            ResourceModule.ClearUIPath(sourceHandler.GetImagePath("level_thumb_s"));
            ResourceModule.ClearUIPath(sourceHandler.GetImagePath("level_thumb_l"));
            sourceHandler.SaveImage(levelShotBig, "level_thumb_s");
            sourceHandler.SaveImage(levelShotSmall, "level_thumb_l");
            _gameApplication.AppStage.GetContainer<Module.Stage.StageGround.GroundContainer>().ClearGround();
            _gameApplication.AppStage.ResumeGizmosVisible();
            ObjectManager.GetInstance().GetEditStartPoint().Visible = true;
            _gameManager.GetModule<StageModule>().HandleVisible(true);
            _gameApplication.AppCamera.MoveTo(pos);
            return levelShotBig;
        }

        /// <summary>
        /// Captures and saves the thumbnails, shows the larger one in LevelThumb sized to
        /// LevelThumbImage's rect, and hides it again after 2 seconds through OnDisappear.
        /// </summary>
        private void OnLevelShot()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.SCREENSHOTS);
            LevelThumbImage.sprite =
                ImageUtil.CreateSprite(OnSaveImage(), LevelThumbImage.rectTransform.rect);
            LevelThumb.gameObject.SetActive(true);
            PromptText.ShowWithKey("setting_panel_level_snapshot_generated", 0.8f, 1.5f);
            new TimerDelay(2.0f, OnDisappear).Start();
        }

        private byte[] ShotImage(uint width, uint height)
        {
            // The rect starts at 0,0 and matches the render texture size, so ReadPixels copies the
            // whole rendered frame.
            Rect rect = new Rect(0f, 0f, width, height);
            // The render texture and the Texture2D are both destroyed in this method.
            RenderTexture renderTexture = new RenderTexture((int)rect.width, (int)rect.height, 0);
            _gameApplication.AppCamera.RenderTexture(renderTexture, false);
            // ReadPixels reads from the active render texture, so it is set just before the read
            // and reset to null right after.
            RenderTexture.active = renderTexture;
            Texture2D tex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
            tex.ReadPixels(rect, 0, 0);
            tex.Apply();
            RenderTexture.active = null;
            Destroy(renderTexture);
            byte[] bytes = tex.EncodeToJPG();
            Destroy(tex);
            return bytes;
        }

        private void OnDisappear()
        {
            LevelThumb.gameObject.SetActive(false);
        }

        private void PlayCloseSound()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.RETURN);
        }

        private void OnBloomChanged(bool arg0)
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.SWITCH);
            // Stored on the current level's info and applied at once to the main camera's Bloom
            // component.
            LevelManager.GetInstance().GetCurrentLevelInfo().IsBloomOn = arg0;
            Camera.main.GetComponent<Bloom>().enabled = arg0;
        }

        private void OnChangeBackground()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            // The background panel is opened through the UI event dispatcher rather than the panel
            // controller.
            UIEventDispatcher.GetInstance()
                .Dispatch(new UICoreEvent(typeof(BackgroundSettingPanel), "open"));
        }

        private void OnInfoPanelConfirmClick()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            _uiEventCenter.DispatchEvent(new LevelEditEvent("level_leave"));
            Hide();
        }

        /// <summary>
        /// Fills the toggles from the saved settings and the current level. The listeners stay
        /// attached, so a toggle whose value changes runs its handler.
        /// </summary>
        protected override void OnShow()
        {
            _currentSettingUserData = LocalStorageManager.GetInstance()
                .GetUserData<SettingUserData>("setting_user_data");
            JumpToggle.isOn = _currentSettingUserData.JumpsIsOn;
            BloomToggle.isOn = LevelManager.GetInstance().GetCurrentLevelInfo().IsBloomOn;
            SignToggle.isOn = _currentSettingUserData.isSignToggleOn;
            GridToggle.isOn = _currentSettingUserData.isShowGrid;
        }

        private void OnQuitClick()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLOSEWINDOW);
            // With unsaved edits, leaving waits for the OK button of an OK/Cancel alert; any other
            // close result keeps the editor open.
            if (EditAction.IsLevelModified)
            {
                Alert.ShowWithKey("setting_quit_info", AlertShowType.OK_Cancel, null, arg0 =>
                {
                    if (arg0 != AlertCloseType.OK)
                    {
                        return;
                    }

                    // In both branches, level_leave is dispatched before ConfirmQuit.
                    _uiEventCenter.DispatchEvent(new LevelEditEvent("level_leave"));
                    ConfirmQuit();
                });
            }
            else
            {
                _uiEventCenter.DispatchEvent(new LevelEditEvent("level_leave"));
                ConfirmQuit();
            }
        }

        private void ConfirmQuit()
        {
            // The panel hides before LevelManager leaves edit mode.
            Hide();
            LevelManager.GetInstance().QuitEditLevel();
        }

        private void OnSaveClick()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            // After saving, this leaves the editor through the same level_leave and ConfirmQuit
            // steps as quitting, without asking.
            LevelManager.GetInstance().SaveLevel();
            _uiEventCenter.DispatchEvent(new LevelEditEvent("level_leave"));
            ConfirmQuit();
        }

        public void OnJumpToggleChange(bool on)
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.SWITCH);
            // Reloads the stored record first so its other fields are kept; only JumpsIsOn is
            // changed before saving.
            _currentSettingUserData = LocalStorageManager.GetInstance()
                .GetUserData<SettingUserData>("setting_user_data");
            _currentSettingUserData.JumpsIsOn = on;
            LocalStorageManager.GetInstance().SaveUserData("setting_user_data",
                _currentSettingUserData);
            _uiEventCenter.DispatchEvent(new SettingEvent("setting_changed"));
        }

        public void OnSignToggleChange(bool arg0)
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.SWITCH);
            _uiEventCenter.DispatchEvent(new SettingEvent("setting_changed"));
            // Applied directly to StageModule; this handler writes nothing to local storage.
            _gameManager.GetModule<StageModule>().HandleVisible(arg0, true);
        }

        public void OnGridToggleChange(bool arg0)
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.SWITCH);
            _uiEventCenter.DispatchEvent(new SettingEvent("setting_changed"));
            _gameManager.GetModule<StageModule>().GridVisible(arg0, true);
        }
    }
}
