/*
 * Builds and runs a settings panel for music and effect volume, resolution, window mode, vsync,
 * frame rate, quality and language, and stores each change through GameSetting. Awake narrows the
 * configured resolutions to those the screen reports. OnInited fills the dropdowns and loads the
 * saved values once, and OnShow reloads the values each time the panel opens. Handlers are
 * detached around code that sets control values, because assigning a Dropdown, Slider or Toggle
 * value fires its change event. Resolution and window-mode changes are stored at once, and an
 * alert either keeps them or restores the previous choice.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using Newtonsoft.Json;
using Script.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Manager.Game;
using Script.UI;
using Script.UILogic.Common;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Setting
{
    public class GameSettingPanel : CommonPanel, SettingInfoInterface
    {
        public Slider musicSlider;
        public Slider soundSlider;
        public Button musicMinus;
        public Button musicAdd;
        public Button soundMinus;
        public Button soundAdd;
        public Dropdown resolutionDropdown;
        public Dropdown windowsModeDropdown;
        public Toggle synToggle;
        public Dropdown frameDropdown;
        public Dropdown qualityDropdown;
        public Dropdown languageDropdown;
        public Button closeBtn;
        public Button controlBtn;
        public Button defaultBtn;
        public Button applyBtn;
        /// <summary>
        /// Maps a configured resolution index to its width and height, and holds only the indices
        /// the screen supports. The keys are added in ascending index order, and their order gives
        /// the dropdown position of each entry.
        /// </summary>
        Dictionary<int, Vector2> resolutionDic = new Dictionary<int, Vector2>();
        /// <summary>
        /// Option labels for the resolution dropdown, built in the same order as resolutionDic's
        /// keys, so dropdown position n stands for the n-th key.
        /// </summary>
        List<string> deviceSupportResolutionList = new List<string>();
        private bool IsInit = false;
        /// <summary>
        /// Dropdown positions of the last confirmed resolution and window mode, which the recovery
        /// methods restore when a change is not confirmed.
        /// </summary>
        private int lastResolutionIndex;
        private int lastWindowModelIndex;

        void Awake()
        {
            // The apply button stays hidden, because each control stores its value as soon as it
            // changes.
            applyBtn.gameObject.SetActive(false);
            if (IsInit == false)
            {
                IsInit = true;
                for (int i = 0; i < GameSetting.GetResolutionList().Count; i++)
                {
                    // Each configured entry is expected as "width*height", such as "1920*1080";
                    // int.Parse throws on any other form.
                    string[] str = GameSetting.GetResolutionList()[i].Split('*');
                    int width = int.Parse(str[0]);
                    int height = int.Parse(str[1]);
                    foreach (var r in Screen.resolutions)
                    {
                        if (r.width == width && r.height == height)
                        {
                            // Screen.resolutions can list the same size once for each refresh
                            // rate, so this guard keeps one entry per configured index.
                            if (!resolutionDic.ContainsKey(i))
                            {
                                resolutionDic.Add(i, new Vector2(width, height));
                            }
                        }
                    }
                }

                // This walks every configured index in order, so an index that was skipped does
                // not stop a later supported one from being listed.
                for (int i = 0; i < GameSetting.GetResolutionList().Count; i++)
                {
                    if (resolutionDic.ContainsKey(i))
                        deviceSupportResolutionList.Add($"{resolutionDic[i].x}*{resolutionDic[i].y}");
                }
            }
        }

        public Common.UText infoText;
        public void SetInfoKey(string text)
        {
            infoText.gameObject.SetActive(true);
            infoText.SetTerm(text);
        }

        public void SetInfo(string text)
        {
            infoText.gameObject.SetActive(true);
            infoText.text = text;
        }

        public void CloseInfo()
        {
            if (infoText)
                infoText.gameObject.SetActive(false);
        }

        /// <summary>
        /// 设置一下设备支持的分辨率
        /// </summary>
        /// <returns></returns>
        List<string> GetDeviceSupportResolution()
        {
            // Returns the list built in Awake, which is empty when no configured size matches the
            // screen.
            return deviceSupportResolutionList;
        }

        void InitData()
        {
            // Clearing first keeps the options from being appended twice if this runs again.
            resolutionDropdown.options.Clear();
            qualityDropdown.options.Clear();
            windowsModeDropdown.options.Clear();
            frameDropdown.options.Clear();
            languageDropdown.options.Clear();

            //画质类型
            List<Dropdown.OptionData> temp = new List<Dropdown.OptionData>();
            foreach (var str in QualitySettings.names)
            {
                temp.Add(new Dropdown.OptionData(str));
            }

            qualityDropdown.AddOptions(temp);

            //设置分辨率
            temp.Clear();
            foreach (var str in GetDeviceSupportResolution())
            {
                temp.Add(new Dropdown.OptionData(str));
            }

            resolutionDropdown.AddOptions(temp);
            //设置帧率
            temp.Clear();
            foreach (var frame in GameSetting.GetFrameRateList())
            {
                // A frame-rate entry of -1 is labelled as unlimited, and every other entry is
                // shown as its number.
                temp.Add(new Dropdown.OptionData(frame != -1 ? frame.ToString() : "NO LIMIT"));
            }

            frameDropdown.AddOptions(temp);

            //窗口模式
            temp.Clear();
            // Position 0 is fullscreen and position 1 is windowed. InitView, WindowsMode and
            // RecoveryWindowModeChange all rely on this order.
            foreach (var str in new[] {"FULLSCREEN", "WINDOWED"})
            {
                temp.Add(new Dropdown.OptionData(str));
            }

            windowsModeDropdown.AddOptions(temp);
            temp.Clear();
            // Language names are listed in GameSetting order, so Language passes the dropdown
            // position straight to SetLanguage.
            foreach (var name in GameSetting.GetAllLanguageName())
            {
                temp.Add(new Dropdown.OptionData(name));
            }

            languageDropdown.AddOptions(temp);
        }

        /// <summary>
        /// 初始化设置面板
        /// </summary>
        void InitView()
        {
            // Converts the saved configuration index to a dropdown position by finding it among
            // the supported keys. With keys 0 and 2, a saved index of 2 becomes position 1. A
            // saved index that is not supported makes IndexOf return -1.
            resolutionDropdown.value = new List<int>(resolutionDic.Keys).IndexOf(GameSetting.ResolutionIndex());
            // The loaded position becomes the confirmed baseline that a declined change falls back
            // to.
            lastResolutionIndex = resolutionDropdown.value;

            windowsModeDropdown.value = GameSetting.IsWindowMode() ? 1 : 0;
            lastWindowModelIndex = windowsModeDropdown.value;

            synToggle.isOn = GameSetting.IsVSync();
            if (synToggle.isOn == false)
            {
                // The child named "off" under the toggle's first child is shown only while vsync
                // is off. OnSys keeps the same rule.
                synToggle.transform.GetChild(0).Find("off").gameObject.SetActive(true);
            }
            else
            {
                synToggle.transform.GetChild(0).Find("off").gameObject.SetActive(false);
            }

            //从玩家数据里面取出以下设置
            qualityDropdown.value = GameSetting.VisualQuality();
            languageDropdown.value = GameSetting.LanguageIndex();
            frameDropdown.value = GameSetting.FrameRateIndex();
            musicSlider.value = GameSetting.SoundVolume();
            soundSlider.value = GameSetting.SoundEffectVolume();
            // The frame-rate choice is locked while vsync is on, matching OnSys.
            frameDropdown.interactable = !GameSetting.IsVSync();
        }

        /// <summary>
        /// 这只是一个初始化数据机构，做完还是需要关掉的
        /// </summary>
        protected override void OnInited()
        {
            base.OnInited();
            closeBtn.onClick.AddListener(OnClose);
            InitData();
            InitView();
            // Listeners are added only after InitView, so loading the saved values does not fire
            // the handlers, for example by opening the resolution alert.
            AddAllListener();
            CloseInfo();
        }

        void CheckDropDown()
        {
            // Captions are written directly because editing the option text alone does not refresh
            // the caption already shown. Keys are built from the index, so window position 1 reads
            // "setting_window_value_1".
            windowsModeDropdown.captionText.text =
                LocalizationManager.GetTranslation("setting_window_value_" + windowsModeDropdown.value);
            for (int i = 0; i < windowsModeDropdown.options.Count; i++)
            {
                windowsModeDropdown.options[i].text = LocalizationManager.GetTranslation("setting_window_value_" + i);
            }

            // The last frame option is relabelled with the no-limit translation, and the caption
            // is replaced only when that option is selected.
            if (frameDropdown.value == frameDropdown.options.Count - 1)
            {
                frameDropdown.captionText.text = LocalizationManager.GetTranslation("setting_frame_value_no_limit");
            }

            frameDropdown.options[frameDropdown.options.Count - 1].text =
                LocalizationManager.GetTranslation("setting_frame_value_no_limit");

            qualityDropdown.captionText.text = LocalizationManager.GetTranslation("setting_quality_value_" + qualityDropdown.value);
            for (int i = 0; i < qualityDropdown.options.Count; i++)
            {
                qualityDropdown.options[i].text = LocalizationManager.GetTranslation("setting_quality_value_" + i);
            }
        }

        void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLOSEWINDOW);
            // OnHide brings the start panel back after the panel is hidden.
            Hide();
        }

        /// <summary>
        /// 改变分辨率
        /// </summary>
        /// <param name="index"></param>
        void ResolutionChange(int index)
        {
            // Converts the dropdown position to a configuration index: with keys 0 and 2, position
            // 1 stores index 2. The index is stored before the alert opens. The alert's first
            // callback keeps it, and its second and third callbacks both restore the previous one.
            GameSetting.SetResolutionIndex(new List<int>(resolutionDic.Keys)[index]);
            AlertSetting.GetInstance().ShowWithKey("setting_resolution_ask", ConfirmChangeResolution,
                RecoveryResolutionChange, RecoveryResolutionChange, 15);
        }

        void ConfirmChangeResolution()
        {
            // Only a confirmed choice becomes the baseline for later rollbacks.
            lastResolutionIndex = resolutionDropdown.value;
        }

        void RecoveryResolutionChange()
        {
            // Listeners are removed while the dropdown is reset. Otherwise the value change would
            // call ResolutionChange again and open another alert.
            RemoveAllListener();
            resolutionDropdown.value = lastResolutionIndex;
            // Stores the baseline index again, so GameSetting matches the restored dropdown.
            GameSetting.SetResolutionIndex(new List<int>(resolutionDic.Keys)[lastResolutionIndex]);
            AddAllListener();
        }

        /// <summary>
        /// 音效效果改变
        /// </summary>
        /// <param name="value"></param>
        void SoundEffectVolumeChange(float value)
        {
            GameSetting.SetSoundEffect(value);
        }

        /// <summary>
        /// 音乐改变
        /// </summary>
        /// <param name="value"></param>
        void SoundVolumeChange(float value)
        {
            GameSetting.SetSoundVolume(value);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Removing the listeners before InitView keeps the reloaded values from firing
            // handlers. Removing them before adding also keeps each handler registered only once
            // across repeated shows.
            RemoveAllListener();
            InitView();
            AddAllListener();
            // The start panel is hidden while this panel is shown, and OnHide shows it again.
            _panelController.HidePanel<StartGamePanel>();
            CloseInfo();
            CheckDropDown();
        }

        protected override void OnHide()
        {
            base.OnHide();
            _panelController.ShowPanel<StartGamePanel>();
        }

        /// <summary>
        /// Buttons drop every listener, while the dropdowns, sliders and toggle remove only this
        /// panel's handlers by delegate. closeBtn is left attached because OnInited adds its
        /// listener once.
        /// </summary>
        void RemoveAllListener()
        {
            musicAdd.onClick.RemoveAllListeners();
            musicMinus.onClick.RemoveAllListeners();
            soundAdd.onClick.RemoveAllListeners();
            soundMinus.onClick.RemoveAllListeners();
            resolutionDropdown.onValueChanged.RemoveListener(ResolutionChange);
            windowsModeDropdown.onValueChanged.RemoveListener(WindowsMode);
            musicSlider.onValueChanged.RemoveListener(SoundVolumeChange);
            soundSlider.onValueChanged.RemoveListener(SoundEffectVolumeChange);
            synToggle.onValueChanged.RemoveListener(OnSys);
            frameDropdown.onValueChanged.RemoveListener(Frame);
            qualityDropdown.onValueChanged.RemoveListener(Quality);
            languageDropdown.onValueChanged.RemoveListener(Language);
            controlBtn.onClick.RemoveAllListeners();
            defaultBtn.onClick.RemoveAllListeners();
            applyBtn.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// 窗口模式选择
        /// </summary>
        /// <param name="value"></param>
        void WindowsMode(int value)
        {
            // Dropdown position 1 means windowed. This follows the same confirm-or-restore flow as
            // ResolutionChange.
            GameSetting.SetWindowMode(value == 1);
            AlertSetting.GetInstance().ShowWithKey("setting_window_mode_ask", ConfirmChangeWindowMode,
                RecoveryWindowModeChange, RecoveryWindowModeChange, 15);
        }

        void ConfirmChangeWindowMode()
        {
            lastWindowModelIndex = windowsModeDropdown.value;
        }

        void RecoveryWindowModeChange()
        {
            // Listeners are off while the dropdown is reset, so WindowsMode does not run again and
            // open another alert.
            RemoveAllListener();
            windowsModeDropdown.value = lastWindowModelIndex;
            GameSetting.SetWindowMode(lastWindowModelIndex == 1);
            AddAllListener();
        }

        void OnDefault()
        {
            // ResetToDefault runs only from the alert's first callback; the other two callbacks
            // are null.
            AlertSetting.GetInstance().ShowWithKey("setting_confirm_info", ResetToDefault, null, null, 15);
        }

        void ResetToDefault()
        {
            GameSetting.ResetToDefault();
            // Reloads every control from the restored settings.
            InitView();
        }

        void OnControl()
        {
            _panelController.ShowPanel<KeySettingPanel>();
        }

        void AddAllListener()
        {
            musicAdd.onClick.AddListener(OnMusicAdd);
            musicMinus.onClick.AddListener(OnMusicMinus);
            soundAdd.onClick.AddListener(OnSoundAdd);
            soundMinus.onClick.AddListener(OnSoundMinus);
            resolutionDropdown.onValueChanged.AddListener(ResolutionChange);
            windowsModeDropdown.onValueChanged.AddListener(WindowsMode);
            musicSlider.onValueChanged.AddListener(SoundVolumeChange);
            soundSlider.onValueChanged.AddListener(SoundEffectVolumeChange);
            synToggle.onValueChanged.AddListener(OnSys);
            frameDropdown.onValueChanged.AddListener(Frame);
            qualityDropdown.onValueChanged.AddListener(Quality);
            languageDropdown.onValueChanged.AddListener(Language);
            controlBtn.onClick.AddListener(OnControl);
            defaultBtn.onClick.AddListener(OnDefault);
        }

        void OnSoundMinus()
        {
            // Each press moves the slider by 0.1, and the slider clamps the value to its range.
            // The explicit call stores the value even when clamping leaves it unchanged and no
            // change event fires.
            soundSlider.value -= 0.1f;
            SoundEffectVolumeChange(soundSlider.value);
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
        }

        void OnSoundAdd()
        {
            soundSlider.value += 0.1f;
            SoundEffectVolumeChange(soundSlider.value);
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
        }

        /// <summary>
        /// The music buttons follow the same pattern as the effect buttons, through
        /// SoundVolumeChange.
        /// </summary>
        void OnMusicMinus()
        {
            musicSlider.value -= 0.1f;
            SoundVolumeChange(musicSlider.value);
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
        }

        void OnMusicAdd()
        {
            musicSlider.value += 0.1f;
            SoundVolumeChange(musicSlider.value);
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
        }

        void Language(int index)
        {
            GameSetting.SetLanguage(index);
            // Relabels the localized dropdown texts in the newly chosen language.
            CheckDropDown();
        }

        void Quality(int value)
        {
            GameSetting.SetVisualQuality(value);
            qualityDropdown.value = value;
        }

        void Frame(int value)
        {
            GameSetting.SetFrameRateIndex(value);
            frameDropdown.value = value;
        }

        /// <summary>
        /// 垂直同步
        /// </summary>
        /// <param name="isSync"></param>
        void OnSys(bool isSync)
        {
            // Stores the vsync flag, locks the frame dropdown while vsync is on, and shows the
            // "off" marker only while it is off, as InitView does.
            GameSetting.SetVsync(isSync);
            frameDropdown.interactable = !isSync;
            if (isSync == false)
            {
                synToggle.transform.GetChild(0).Find("off").gameObject.SetActive(true);
                return;
            }

            synToggle.transform.GetChild(0).Find("off").gameObject.SetActive(false);
        }
    }
}
