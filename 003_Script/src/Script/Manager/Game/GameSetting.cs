/*
 * Holds user settings persisted in PlayerPrefs. Each value falls back to the config asset that
 * Init loads from Resources at "Data/game_setting_data". Init must run before any getter, because
 * every default comes from that asset. Each setter stores its value, applies it to Unity or
 * AudioManager, and raises GameSettingChangedEvent with the option's name. Language is the
 * exception: it lives only in the I2 Localization manager.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using Script.Manager.Config.ConfigData;
using Script.Manager.GameAudio;
using UnityEngine;

namespace Script.Manager.Game
{
    public static class GameSetting
    {
        private static GameSettingConfigData _defaultSettingData;
        private static int frameRate;

        public static event Action<String> GameSettingChangedEvent;

        public static void Init()
        {
            _defaultSettingData = Resources.Load<GameSettingConfigData>("Data/game_setting_data");
            InitWithSetting();
        }

        private static void InitWithSetting()
        {
            // Frame rate is forced to 60 here. At startup only sound, effect volume, quality and
            // language are reapplied from stored values.
            Application.targetFrameRate = 60;
            // Re-setting the stored value applies it to the audio system and fires the change
            // event. It also writes the value back clamped.
            SetSoundVolume(SoundVolume());
            SetSoundEffect(SoundEffectVolume());
            SetVisualQuality(VisualQuality());
            // Reselects the current localization language, or the first language in the list when
            // the current one is not in the list.
            SetLanguage(LanguageIndex());
        }

        public static List<int> GetFrameRateList() { return _defaultSettingData.FrameRateList; }

        public static List<string> GetResolutionList() { return _defaultSettingData.ResolutionList; }


        /// <summary>
        /// The "FrameRate" key stores an index into the frame-rate list, not a rate.
        /// </summary>
        public static int FrameRateIndex() { return PlayerPrefs.GetInt("FrameRate", _defaultSettingData.GetFrameRate()); }

        public static void SetFrameRateIndex(int index)
        {
        }


        private static void DispatchEvent(string optionName) { GameSettingChangedEvent?.Invoke(optionName); }


        /// <summary>
        /// Booleans are stored as ints: 1 means true and any other stored value means false.
        /// </summary>
        public static bool IsVSync() { return PlayerPrefs.GetInt("VSync", _defaultSettingData.IsVSync ? 1 : 0) == 1; }


        public static void SetVsync(bool value)
        {
            var intValue = value ? 1 : 0;
            PlayerPrefs.SetInt("VSync", intValue);
            // The same 0/1 value maps directly onto Unity's vSyncCount: 1 syncs to every vertical
            // blank, 0 disables sync.
            QualitySettings.vSyncCount = intValue;
            DispatchEvent("VSync");
        }


        public static bool IsWindowMode() { return PlayerPrefs.GetInt("WindowMode", _defaultSettingData.IsWindowMode ? 1 : 0) == 1; }


        public static void SetWindowMode(bool value)
        {
            PlayerPrefs.SetInt("WindowMode", value ? 1 : 0);
            // Window mode on means fullScreen off.
            Screen.fullScreen = !value;
            DispatchEvent("WindowMode");
        }


        public static float SoundVolume() { return PlayerPrefs.GetFloat("SoundVolume", _defaultSettingData.SoundVolume); }


        public static void SetSoundVolume(float volume)
        {
            // Keeps volume in the range 0..1. For example, 1.4 is stored as 1 and -0.2 as 0.
            volume = Mathf.Clamp(volume, 0, 1);
            PlayerPrefs.SetFloat("SoundVolume", volume);
            AudioManager.GetInstance().SetSoundVolume(volume);
            DispatchEvent("SoundVolume");
        }

        public static float SoundEffectVolume() { return PlayerPrefs.GetFloat("SoundEffectVolume", _defaultSettingData.SoundEffectVolume); }

        public static void SetSoundEffect(float volume)
        {
            volume = Mathf.Clamp(volume, 0, 1);
            PlayerPrefs.SetFloat("SoundEffectVolume", volume);
            AudioManager.GetInstance().SetSoundEffectVolume(volume);
            DispatchEvent("SoundEffectVolume");
        }

        public static int ResolutionIndex() { return PlayerPrefs.GetInt("Resolution", _defaultSettingData.ResolutionIndex); }

        public static void SetResolutionIndex(int index) { SetResolution(index); }

        private static void SetResolution(int index)
        {
            var resolution = _defaultSettingData.GetResolution(index);
            PlayerPrefs.SetInt("Resolution", index);
            // The configured size is truncated to ints. Full screen follows the stored window-mode
            // flag, not the current screen state.
            Screen.SetResolution((int)resolution.x, (int)resolution.y, !IsWindowMode());
            DispatchEvent("Resolution");
        }

        public static int VisualQuality() { return PlayerPrefs.GetInt("VisualQuality", _defaultSettingData.QualityIndex); }

        public static void SetVisualQuality(int qualityIndex)
        {
            PlayerPrefs.SetInt("VisualQuality", qualityIndex);
            // The index is passed to Unity as-is, so it must be a valid quality level of the
            // project.
            QualitySettings.SetQualityLevel(qualityIndex);
            DispatchEvent("VisualQuality");
        }


        public static List<string> GetAllLanguageName() { return LocalizationManager.GetAllLanguages(true); }

        /// <summary>
        /// Indexes the same list that GetAllLanguageName and LanguageIndex use, so the three stay
        /// consistent.
        /// </summary>
        public static void SetLanguage(int index) { SetLanguage(LocalizationManager.GetAllLanguages(true)[index]); }

        private static void SetLanguage(string languageName)
        {
            // A name the localization manager does not recognize leaves the current language
            // unchanged, without an error.
            if (LocalizationManager.HasLanguage(languageName, true, true, true)) LocalizationManager.CurrentLanguage = languageName;
        }

        public static int LanguageIndex()
        {
            var allLanguages = LocalizationManager.GetAllLanguages(true);
            if (!allLanguages.Contains(LocalizationManager.CurrentLanguage)) return 0;

            return allLanguages.IndexOf(LocalizationManager.CurrentLanguage);
        }


        /// <summary>
        /// Restores only the two volumes and visual quality. Frame rate, VSync, window mode,
        /// resolution and language keep their stored values.
        /// </summary>
        public static void ResetToDefault()
        {
            SetSoundVolume(_defaultSettingData.SoundVolume);
            SetSoundEffect(_defaultSettingData.SoundEffectVolume);
            SetVisualQuality(_defaultSettingData.QualityIndex);
        }
    }
}
