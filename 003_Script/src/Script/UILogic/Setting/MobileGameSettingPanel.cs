/*
 * Mobile settings panel that edits music volume, effect volume, visual quality and language
 * through GameSetting, and can show an account info line. OnInited fills the dropdowns (InitData),
 * loads the current values into the controls (InitView) and only then attaches listeners. OnShow
 * detaches the listeners, reloads the values and attaches them again, so filling the controls does
 * not feed back into GameSetting through the handlers. Dropdown indices 0, 1 and 2 map through
 * qualityList to the suffixes 1, 2 and 3 of the quality translation keys. Showing the panel hides
 * StartGamePanel, and hiding it shows StartGamePanel again.
 */
using Script.GameLogic; using Script.Interfaces; using Script.Manager; using Script.Manager.Game; using Script.Manager.GameAudio; using Script.Manager.Level; using Script.Manager.Net; using Script.Manager.Object; using Script.Module; using Script.Module.Resource; using Script.Module.Storage; using Script.Module.Storage.UserStorage; using Script.Module.System; using Script.UI; using Script.UILogic.Common; using Script.UILogic.Component; using System; using System.Collections; using System.Collections.Generic; using System.IO; using System.Linq; using System.Net; using ICSharpCode.SharpZipLib.Zip; using I2.Loc; using UgcCore.EventCore; using UnityEngine; using UnityEngine.SceneManagement; using UnityEngine.UI; using UnityEngine.UI.Extensions; using Script.Config;
using ConfigData = Script.Config.ConfigData;

namespace Script.UILogic.Setting
{
    public class MobileGameSettingPanel : CommonPanel, SettingInfoInterface
    {
        /// <summary>
        /// 音乐音量
        /// </summary>
        [AssetReference]
        public Slider musicSlider;

        /// <summary>
        /// 音效音量
        /// </summary>
        [AssetReference]
        public Slider soundSlider;

        /// <summary>
        /// 背景音乐 左上角 X
        /// </summary>
        [AssetReference]
        public Button musicMinus;

        /// <summary>
        /// 背景音乐 右上角 -
        /// </summary>
        [AssetReference]
        public Button musicAdd;

        /// <summary>
        /// 音效 左下角 X
        /// </summary>
        [AssetReference]
        public Button soundMinus;

        /// <summary>
        /// 音效 右下角 -
        /// </summary>
        [AssetReference]
        public Button soundAdd;


        /// <summary>
        /// 画质
        /// </summary>
        [AssetReference]
        public Dropdown qualityDropdown;

        /// <summary>
        /// 语言
        /// </summary>
        [AssetReference]
        public Dropdown languageDropdown;

        /// <summary>
        /// X
        /// </summary>
        [AssetReference]
        public Button closeBtn;

        /// <summary>
        /// 控制设置
        /// </summary>
        [AssetReference]
        public Button controlBtn;

        /// <summary>
        /// 恢复默认
        /// </summary>
        [AssetReference]
        public Button defaultBtn;

        /// <summary>
        /// 应用
        /// </summary>
        [AssetReference]
        public Button applyBtn;

        /// <summary>
        /// 显示UAM/App账号
        /// </summary>
        [AssetReference]
        public UText infoText;

        /// <summary>
        /// Maps a quality dropdown index to the number used in its translation key and is filled in
        /// Awake; for example, index 2 gives "setting_quality_value_3".
        /// </summary>
        private List<int> qualityList = new List<int>();

        private void Awake()
        {
            // The apply button stays hidden and AddAllListener gives it no listener; each change
            // is written to GameSetting as soon as it happens.
            applyBtn.gameObject.SetActive(false);
            qualityList.Clear();
            qualityList.Add(1);
            qualityList.Add(2);
            qualityList.Add(3);
        }

        /// <summary>
        /// Rebuilds both dropdowns from scratch. Only quality levels named exactly Low, High or
        /// Ultra are offered, in QualitySettings order; with the names Very Low, Low, Medium, High,
        /// Very High and Ultra, the dropdown gets three options. CheckDropDown later replaces their
        /// captions with translated text.
        /// </summary>
        private void InitData()
        {
            qualityDropdown.options.Clear();
            languageDropdown.options.Clear();
            List<Dropdown.OptionData> list = new List<Dropdown.OptionData>();
            for (int i = 0; i < QualitySettings.names.Length; i++)
            {
                string text = QualitySettings.names[i];

                if (text == "Low" || text == "High" || text == "Ultra")
                {
                    list.Add(new Dropdown.OptionData(text));
                }
            }

            qualityDropdown.AddOptions(list);
            // AddOptions has already copied the quality entries, so the same list can be cleared
            // and reused for the language names.
            list.Clear();
            List<string> languageNameList = GameSetting.GetAllLanguageName();
            foreach (var languageName in languageNameList)
            {
                list.Add(new Dropdown.OptionData(languageName));
            }

            languageDropdown.AddOptions(list);
        }

        private void InitView()
        {
            int value = GameSetting.VisualQuality();
            // A negative stored quality is shown as the first option; for example, -1 becomes 0.
            qualityDropdown.value = value < 0 ? 0 : value;
            // The stored language index is used directly as the dropdown index, matching the order
            // in which InitData added the names.
            languageDropdown.value = GameSetting.LanguageIndex();
            musicSlider.value = GameSetting.SoundVolume();
            soundSlider.value = GameSetting.SoundEffectVolume();
        }

        protected override void OnInited()
        {
            base.OnInited();
            // The close listener is added once here and is not handled by Add/RemoveAllListener,
            // so it stays attached across every OnShow.
            closeBtn.onClick.AddListener(OnClose);
            // Order matters: the options must exist before InitView sets their indices, and
            // listeners are attached last so the initial values are not written back.
            InitData();
            InitView();
            AddAllListener();
        }

        /// <summary>
        /// Replaces the quality caption and every option text with translations in the current
        /// language; it runs on show and after each language change. It indexes qualityList by
        /// option position, so it expects no more options than qualityList holds.
        /// </summary>
        private void CheckDropDown()
        {
            qualityDropdown.captionText.text =
                LocalizationManager.GetTranslation("setting_quality_value_" + qualityList[qualityDropdown.value]);
            for (int i = 0; i < qualityDropdown.options.Count; i++)
            {
                qualityDropdown.options[i].text =
                    LocalizationManager.GetTranslation("setting_quality_value_" + qualityList[i]);
            }
        }

        private void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLOSEWINDOW);
            Hide();
        }


        private void ResolutionChange(int index)
        {
            GameSetting.SetResolutionIndex(index);
        }

        private void SoundEffectVolumeChange(float value)
        {
            GameSetting.SetSoundEffect(value);
        }

        private void SoundVolumeChange(float value)
        {
            GameSetting.SetSoundVolume(value);
        }


        protected override void OnShow()
        {
            base.OnShow();
            // Listeners are removed before InitView, so setting the slider and dropdown values
            // does not call the change handlers.
            RemoveAllListener();
            InitView();
            AddAllListener();
            // Paired with OnHide, which shows StartGamePanel again.
            _panelController.HidePanel<StartGamePanel>();
            CheckDropDown();
        }

        protected override void OnHide()
        {
            base.OnHide();
            _panelController.ShowPanel<StartGamePanel>();
        }

        private void RemoveAllListener()
        {
            musicAdd.onClick.RemoveAllListeners();
            musicMinus.onClick.RemoveAllListeners();
            soundAdd.onClick.RemoveAllListeners();
            soundMinus.onClick.RemoveAllListeners();
            musicSlider.onValueChanged.RemoveListener(SoundVolumeChange);
            soundSlider.onValueChanged.RemoveListener(SoundEffectVolumeChange);
            qualityDropdown.onValueChanged.RemoveListener(Quality);
            languageDropdown.onValueChanged.RemoveListener(Language);
            controlBtn.onClick.RemoveAllListeners();
            defaultBtn.onClick.RemoveAllListeners();
            applyBtn.onClick.RemoveAllListeners();
        }

        private void OnDefault()
        {
            // Asks for confirmation first; ResetToDefault runs only as the alert's confirm
            // callback.
            AlertSetting.GetInstance().ShowWithKey("setting_confirm_info", ResetToDefault, null, null, 15);
        }

        private void ResetToDefault()
        {
            GameSetting.ResetToDefault();
            // The listeners stay attached here, so any control whose value changes may call its
            // change handler with the default value.
            InitView();
        }

        private void OnControl()
        {
            _panelController.ShowPanel<AttackModePanelController>();
        }

        private void AddAllListener()
        {
            musicAdd.onClick.AddListener(OnMusicAdd);
            musicMinus.onClick.AddListener(OnMusicMinus);
            soundAdd.onClick.AddListener(OnSoundAdd);
            soundMinus.onClick.AddListener(OnSoundMinus);
            musicSlider.onValueChanged.AddListener(SoundVolumeChange);
            soundSlider.onValueChanged.AddListener(SoundEffectVolumeChange);
            qualityDropdown.onValueChanged.AddListener(Quality);
            languageDropdown.onValueChanged.AddListener(Language);
            controlBtn.onClick.AddListener(OnControl);
            defaultBtn.onClick.AddListener(OnDefault);
        }


        /// <summary>
        /// Steps effect volume by 0.1. The slider clamps the result to its range, and the clamped
        /// value is then passed to GameSetting.
        /// </summary>
        private void OnSoundMinus()
        {
            soundSlider.value -= 0.1f;
            SoundEffectVolumeChange(soundSlider.value);
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
        }

        private void OnSoundAdd()
        {
            soundSlider.value += 0.1f;
            SoundEffectVolumeChange(soundSlider.value);
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
        }

        /// <summary>
        /// Music volume uses the same 0.1 step and clamping as the effect buttons.
        /// </summary>
        private void OnMusicMinus()
        {
            musicSlider.value -= 0.1f;
            SoundVolumeChange(musicSlider.value);
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
        }

        private void OnMusicAdd()
        {
            musicSlider.value += 0.1f;
            SoundVolumeChange(musicSlider.value);
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
        }

        private void Language(int index)
        {
            // After the language changes, the quality texts are translated again in the new
            // language.
            GameSetting.SetLanguage(index);
            CheckDropDown();
        }

        private void Quality(int value)
        {
            // The dropdown index itself goes to GameSetting, not the qualityList number.
            GameSetting.SetVisualQuality(value);
            qualityDropdown.value = value;
        }

        /// <summary>
        /// SetInfoKey and SetInfo both make the info line visible before filling it: this one with
        /// a translation term, SetInfo with literal text.
        /// </summary>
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
            // Unity's bool conversion also treats a destroyed object as false, so this skips a
            // text object that is gone.
            if (infoText)
            {
                infoText.gameObject.SetActive(false);
            }
        }
    }
}
