/*
 * Holds game setting defaults for volume, resolution, frame rate, quality and language, and turns
 * stored indexes into concrete values. The constructor fills the defaults, and GetFrameRate and
 * GetResolution index into the lists, falling back to a default when the index is out of range.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.iOS;

namespace Script.Manager.Config.ConfigData
{
    public class GameSettingConfigData : ConfigObject
    {
        /// <summary>
        /// 音乐音量
        /// </summary>
        [Header("音乐音量")]
        public float SoundVolume;
        /// <summary>
        /// 音效音量
        /// </summary>
        [Header("音效音量")]
        public float SoundEffectVolume;
        /// <summary>
        /// 分辨率列表
        /// </summary>
        [Header("分辨率列表")]
        public List<string> ResolutionList;
        /// <summary>
        /// 默认分辨率Index
        /// </summary>
        [Header("默认分辨率Index")]
        public int ResolutionIndex;
        /// <summary>
        /// 是否窗口模式
        /// </summary>
        [Header("是否窗口模式")]
        public bool IsWindowMode;
        /// <summary>
        /// 是否垂直同步
        /// </summary>
        [Header("是否开启垂直同步")]
        public bool IsVSync;
        /// <summary>
        /// 帧频列表
        /// </summary>
        [Header("帧频列表")]
        public List<int> FrameRateList;
        /// <summary>
        /// 默认帧率
        /// </summary>
        [Header("默认帧数Index")]
        public int FrameRateIndex;
        /// <summary>
        /// 默认质量
        /// </summary>
        [Header("默认显示质量Index(0-5)")]
        public int QualityIndex;
        /// <summary>
        /// 默认语言
        /// </summary>
        [Header("默认语言")]
        public string Language;

        /// <summary>
        /// ResolutionIndex and IsWindowMode are not set here, so they start at 0 and false;
        /// FrameRateIndex 1 selects 30 from the list below.
        /// </summary>
        public GameSettingConfigData()
        {
            SoundVolume=0.5f;
            SoundEffectVolume=0.5f;
            List<string> resolutions=new List<string>();
            resolutions.Add("1280*720");
            resolutions.Add("1600*900");
            resolutions.Add("1920*1080");
            ResolutionList = resolutions;
            IsVSync = true;
            List<int> frameRates = new List<int>();
            frameRates.Add(1);
            frameRates.Add(30);
            frameRates.Add(60);
            frameRates.Add(90);
            frameRates.Add(110);
            // -1 is stored as an ordinary entry; nothing in this class treats it specially.
            frameRates.Add(-1);
            FrameRateList = frameRates;
            FrameRateIndex = 1;
            QualityIndex = 4;
            Language = "English";
        }

        public int GetFrameRate()
        {
            return GetFrameRate(FrameRateIndex);
        }
        
        /// <summary>
        /// An out-of-range index returns the first entry: with the six default entries, index 6 or
        /// -1 returns 1. An empty FrameRateList throws here.
        /// </summary>
        public int GetFrameRate(int index)
        {
            if (FrameRateList.Count > index && index >= 0)
            {
                return FrameRateList[index];
            }

            return FrameRateList[0];
        }
        
        /// <summary>
        /// Entries must read width*height, so "1600*900" gives (1600, 900), while an entry with no
        /// '*' or with non-numeric parts throws. An out-of-range index returns 1920x1080.
        /// </summary>
        public Vector2 GetResolution(int index)
        {
            Vector2 result=new Vector2(1920,1080);
            if (ResolutionList.Count <= index || index < 0)
            {
                return result;
            }

            string[] s = ResolutionList[index].Split('*');
            result.x = int.Parse(s[0]);
            result.y = int.Parse(s[1]);
            return result;
        }
    }
}
