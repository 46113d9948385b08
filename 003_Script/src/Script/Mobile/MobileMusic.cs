/*
 * Lets C# drive native music playback through a Java object obtained from MobileUtils, forwarding
 * each call by method name. Seconds are converted to whole milliseconds on the way in and
 * milliseconds back to seconds on the way out. The component pauses native playback when the app
 * is paused, resumes it only if it had been playing, and stops it on quit. LoadedComplete and
 * PlayComplete turn incoming calls into the two C# events.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UgcCore.Enums;
using UnityEngine;

namespace Script.Mobile
{
    public class MobileMusic : MonoBehaviour
    {
        public event Action<string> AudioLoadedCompleteEvent;
        public event Action<string> AudioCompleteEvent;

        private AndroidJavaClass jc;
        private AndroidJavaObject m_activity;
        /// <summary>
        /// Set once Init has fetched the Java object. Awake, SetVolume and SetLooping all call
        /// Init, so those two setters also work if called before Awake.
        /// </summary>
        private bool             bInit;
        /// <summary>
        /// Records whether music was playing at pause time, so resuming restarts only playback that
        /// was running.
        /// </summary>
        bool                     lastIsPlaying;

        void Awake()
        {
            Init();
        }

        void Init()
        {
            if (bInit)
                return;
            m_activity = MobileUtils.AndroidJavaObject;
            bInit = true;
        }

        /// <summary>
        /// The playing state is read before pausing; on resume it decides whether to restart.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                lastIsPlaying = IsPlaying();
                if (lastIsPlaying) PauseMusic();
            }
            else if (lastIsPlaying)
            {
                Replay();
            }
        }

        void OnApplicationQuit()
        {
            StopMusic();
        }

        public void LoadedComplete(string path)
        {
            if (null != AudioLoadedCompleteEvent)
            {
                AudioLoadedCompleteEvent(path);
            }
        }

        public void PlayComplete(string path)
        {
            if (null != AudioCompleteEvent)
            {
                AudioCompleteEvent(path);
            }
        }

        /**
         * 是否正在播放
         */

        public bool IsPlaying()
        {
            return m_activity.Call<bool>("IsPlaying");
        }

        public void SetEndTime(float _endTime)
        {
            // Seconds are truncated to whole milliseconds: 2.75 s is sent as 2750, and 0.0005 s as
            // 0.
            m_activity.Call("SetEndTime", (int)(_endTime * 1000));
        }

        /**
         * 获得所有音乐
         */

        public List<AudioDetailInfo> GetAllMusic()
        {
            // The native reply is a JSON array of strings, each itself a JSON object, so every
            // element is deserialized a second time into AudioDetailInfo.
            var allMusic = m_activity.Call<string>("GetAllMusic");
            List<string> ss = JsonConvert.DeserializeObject<List<string>>(allMusic);
            List<AudioDetailInfo> list = new List<AudioDetailInfo>();
            foreach (string s in ss)
            {
                list.Add(JsonConvert.DeserializeObject<AudioDetailInfo>(s));
            }

            return list;
        }

        /**
         * 加载音乐
         */

        public void LoadMuisc(string _path)
        {
            m_activity.Call("LoadMuisc", _path);
        }

        /**
         * 播放音乐（设置播放点）
         */

        public void PlayMusicByPath(string _path, float _startTime, float _endTime)
        {
            m_activity.Call("PlayMusicByPath", _path, (int)(_startTime * 1000), (int)(_endTime * 1000));
        }

        public float GetCurrentPosition()
        {
            // Native positions are integer milliseconds; dividing by 1000f keeps the fraction, so
            // 1234 becomes 1.234 seconds.
            return m_activity.Call<int>("CurrentMusicPosition") / 1000f;
        }


        public float GetCurrentMusicLength()
        {
            return m_activity.Call<int>("GetCurrentMusicLength") / 1000f; // 使用秒数
        }

        public void PlayCurrentMusic(float _startTime, float _endTime, bool _isLoop)
        {
            // Same millisecond conversion. The overload below leaves out the loop flag and calls
            // the two-argument native method.
            m_activity.Call("PlayCurrentMusic", (int)(_startTime * 1000), (int)(_endTime * 1000), _isLoop);
        }

        public void PlayCurrentMusic(float _startTime, float _endTime)
        {
            m_activity.Call("PlayCurrentMusic", (int)(_startTime * 1000), (int)(_endTime * 1000));
        }

        /**
         * 播放音乐
         */

        public void PlayMusicByPath(string _path, bool _isLoop)
        {
            m_activity.Call("PlayMusicByPath", _path, _isLoop);
        }

        public void PlayMusicByPath(string path)
        {
            m_activity.Call("PlayMusicByPath", path);
        }

        public void StopMusic()
        {
            m_activity.Call("StopMusic");
        }

        /**
         * 暂停音乐
         */

        public void PauseMusic()
        {
            m_activity.Call("PauseMusic");
        }

        //继续播放音乐
        public void Replay()
        {
            m_activity.Call("Restart");
        }

        /**
         * 获得所有音乐（限制长度）
         */

        public List<AudioDetailInfo> GetAllMusic(float limtMin, float limtMax)
        {
            // The limits are sent as strings, and the reply is decoded in the same two levels as
            // above.
            var ss = JsonConvert.DeserializeObject<List<string>>(m_activity.Call<string>("GetAllMusic", limtMin.ToString(), limtMax.ToString()));

            List<AudioDetailInfo> list = new List<AudioDetailInfo>();
            foreach (string s in ss)
            {
                list.Add(JsonConvert.DeserializeObject<AudioDetailInfo>(s));
            }

            return list;
        }

        /// <summary>
        /// 获取当前媒体流
        /// path 音频文件真实路径
        /// </summary>
        public string GetMusicStream(string path)
        {
            return m_activity.Call<string>("GetMusicStream", path);
        }


        public string GetMusicMD5(string path)
        {
            // Uses CallStatic, so this reaches a static Java method on the object's class rather
            // than the instance.
            return m_activity.CallStatic<string>("GetFileMD5", path);
        }

        /// <summary>
        /// 获取原生媒体流
        /// </summary>
        public byte[] GetSamples()
        {
            return m_activity.Call<byte[]>("getSamples");
        }


        public int GetSampleRate()
        {
            return m_activity.Call<int>("GetSampleRate");
        }

        /// <summary>
        /// 音频的峰值
        /// </summary>
        public int GetPeak()
        {
            return m_activity.Call<int>("GetPeak");
        }

        /// <summary>
        /// 音频的均方根
        /// </summary>
        public int GetRms()
        {
            return m_activity.Call<int>("GetRms");
        }


        /// <summary>
        /// 音频的最大音量
        /// </summary>
        public int GetMaxVolume()
        {
            return m_activity.Call<int>("GetMaxVolume");
        }

        /// <summary>
        /// 音频的实时音量
        /// </summary>
        public int GetCurrentVolume()
        {
            return m_activity.Call<int>("GetCurrentVolume");
        }

        public void SetVolume(float volume)
        {
            Init();
            // The single value is passed as both of the native method's arguments.
            m_activity.Call("SetVolume", volume,volume);
        }

        public void SetLooping(bool isLoop)
        {
            Init();
            m_activity.Call("SetLooping",isLoop);
        }
    }
}
