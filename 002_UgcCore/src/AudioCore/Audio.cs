/*
 * Plays one clip at a time through a single AudioSource on a new "Audio" GameObject, which also
 * carries the AudioListener. LoadAudio starts a coroutine that reads the file from disk. That
 * coroutine raises AudioLoaded with the file name on success or with an empty string on failure.
 * PlayLoadedAudio returns false while no clip is set, so callers play after AudioLoaded. When a
 * nonzero end time is given, CheckComplete is registered on the Timer's fixed update. Once
 * playback reaches that time, it either rewinds to the start time or stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UgcCore.GameApplicationCore;
using UgcCore.Interfaces;
using UgcCore.TimerCore;
using UnityEngine;
using UnityEngine.Networking;

namespace UgcCore.AudioCore
{
    public sealed class Audio : GameApplicationModule, IAudioPlay
    {
        public event Action<string> AudioLoaded;
        public event Action AudioPlayEndEvent;

        private AudioListener _audioListener;
        private AudioSource _bgAudioSource;
        /// <summary>
        /// Records the last requested name as soon as a load starts, so a repeat request for that
        /// name skips loading even if the earlier load failed.
        /// </summary>
        private string _currentAudioBg = "";
        private string _audioPath;
        /// <summary>
        /// Handle of the running load, kept so a newer LoadAudio can stop it before the old one
        /// assigns a clip.
        /// </summary>
        private Coroutine _loadCoroutine;
        private float _startTime = 0;
        private float _endTime = 0;

        public Audio(GameApplication application, GameApplicationModuleData data) : base(application, data)
        {
            InitModule();
        }

        protected override void InitModule()
        {
            var go = new GameObject("Audio");

            _audioListener = go.AddComponent<AudioListener>();

            _bgAudioSource = go.AddComponent<AudioSource>();
        }

        public AudioSource GetAudioSource()
        {
            return _bgAudioSource;
        }

        public bool PlayLoadedAudio(float startTime = 0.0f, float endTime = 0.0f, bool isLoop = false)
        {
            // Without a clip nothing plays and the caller gets false.
            if (!_bgAudioSource.clip)
            {
                return false;
            }

            _bgAudioSource.loop = isLoop;

            _bgAudioSource.Play();

            // Negative start times are clamped to 0, e.g. -1.5 becomes 0.
            startTime = Mathf.Max(startTime, 0.0f);

            _startTime = startTime;
            
            _endTime = endTime;

            // Removing before any add means a restart, including the loop restart from
            // CheckComplete, does not leave CheckComplete registered twice.
            Timer.RemoveFixedUpdateEvent(CheckComplete);

            // An endTime of 0 plays to the clip's own end. In that case this class never raises
            // AudioPlayEndEvent, and any looping is done by the AudioSource itself.
            if (Math.Abs(endTime) > float.Epsilon)
            {
                _endTime = endTime;

                Timer.AddFixedUpdateEvent(CheckComplete);
            }

            // Time is set after Play so playback begins at startTime rather than at 0.
            _bgAudioSource.time = startTime;

            return true;
        }

        private void CheckComplete(float time)
        {
            // Example: start 2 and end 5 with loop on, so once time reaches 5 the event fires and
            // playback restarts at 2.
            if (_bgAudioSource.time >= _endTime)
            {
                // The event fires before the rewind or stop, so handlers still see the source at
                // or past the end time.
                AudioPlayEndEvent?.Invoke();
                if (_bgAudioSource.loop)
                {
                    PlayLoadedAudio(_startTime, _endTime, true);
                }
                else
                {
                    Stop();
                }
            }
        }

        public float GetPlayedTime()
        {
            return _bgAudioSource.clip ? _bgAudioSource.time : 0;
        }

        public void Stop()
        {
            // Resetting time makes GetPlayedTime report 0 after a stop.
            _bgAudioSource.time = 0;
            _bgAudioSource.Stop();
            
            Timer.RemoveFixedUpdateEvent(CheckComplete);
        }

        public void Pause()
        {
            _bgAudioSource.Pause();
        }

        public void Replay()
        {
            // UnPause resumes from the paused position. CheckComplete stays registered while
            // paused, but time does not advance, so it cannot trigger.
            _bgAudioSource.UnPause();
        }

        public void LoadAudio(string fileName, string path = null)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                // An empty name is not an error: AudioLoaded still fires, one frame end later,
                // with the name as given.
                _gameApplication.GetCoroutineExecutor().StartCoroutine(NoAudioCoroutine(fileName));
                return;
            }

            // Same name as the last request: no reload, but the same delayed AudioLoaded callback
            // is raised.
            if (_currentAudioBg.Equals(fileName))
            {
                _gameApplication.GetCoroutineExecutor().StartCoroutine(NoAudioCoroutine(fileName));
                return;
            }

            _currentAudioBg = fileName;

            // Without an explicit path, the file is looked up under the configured audio root.
            _audioPath = string.IsNullOrEmpty(path) ? _gameApplication.GameApplicationConfig.GameResourceConfigData.AudioRootPath : path;

            if (_loadCoroutine != null)
            {
                // Only the newest load may finish, so the previous coroutine is stopped first.
                _gameApplication.GetCoroutineExecutor().StopCoroutine(_loadCoroutine);
            }

            _loadCoroutine = _gameApplication.GetCoroutineExecutor().StartCoroutine(LoadAudioCoroutine(fileName));
        }

        private IEnumerator NoAudioCoroutine(string fileName)
        {
            yield return new WaitForEndOfFrame();

            AudioLoaded?.Invoke(fileName);
        }

        public float GetLoadedAudioLength()
        {
            return _bgAudioSource.clip? _bgAudioSource.clip.length: 0;
        }

        private AudioType GetAudioType(string fileName)
        {
            string extension = Path.GetExtension(fileName);
                        
            // The comparison is case-sensitive, so ".MP3" or any other extension yields
            // AudioType.UNKNOWN.
            if (extension == ".mp3")
                return AudioType.MPEG;
            else if (extension == ".ogg")
                return AudioType.OGGVORBIS;
            else if (extension == ".wav")
                return AudioType.WAV;
            else
                return AudioType.UNKNOWN;
        }

        private IEnumerator LoadAudioCoroutine(string fileName)
        {
            var filePath = "file:///" + Path.Combine(_audioPath, fileName);

            var audioWWW = new WWW(filePath);

            yield return audioWWW;

            if (string.IsNullOrEmpty(audioWWW.error))
            {
                try
                {
                    var type = GetAudioType(fileName);
                    // The clip is loaded fully as a 2D, non-streamed clip.
                    _bgAudioSource.clip = audioWWW.GetAudioClip(false, false, type);
                }
                catch (Exception e)
                {
                    // An empty string signals failure, and the previous clip stays on the source.
                    AudioLoaded?.Invoke("");
                    yield break;
                }

                AudioLoaded?.Invoke(fileName);
            }
            else
            {
                // A request error, such as a missing file, also reports an empty string and leaves
                // the old clip in place.
                AudioLoaded?.Invoke("");
            }

            if (_loadCoroutine != null)
            {
                _gameApplication.GetCoroutineExecutor().StopCoroutine(_loadCoroutine);
            }

        }
        
        public void SetVolume(float volume)
        {
            // Out-of-range values are clamped, e.g. 1.5 becomes 1 and -0.2 becomes 0.
            _bgAudioSource.volume = Mathf.Clamp(volume, 0.0f, 1f);
        }

        public float GetVolume()
        {
            return _bgAudioSource.volume;
        }
        
        public bool IsPlaying()
        {
            return _bgAudioSource.isPlaying;
        }
        
        public float GetRms(int sampleSize = 2048)
        {
            var spectrumData = new float[sampleSize];
            // Fills the buffer with the most recent output samples of channel 0.
            _bgAudioSource.GetOutputData(spectrumData, 0);

            // 计算RMS值
            var sumSquare = 0.0f;
            foreach (var value in spectrumData)
            {
                sumSquare += value * value;
            }
            
            // Root mean square of the samples, e.g. 2048 samples all at 0.5 give sqrt(0.25) = 0.5.
            var rms = Mathf.Sqrt(sumSquare / spectrumData.Length);
            
            return rms;
        }
        
        public void SetLooping(bool isLoop)
        {
            _bgAudioSource.loop = isLoop;
        }

        public void GetOutputData(float[] sample, int channel)
        {
            _bgAudioSource.GetOutputData(sample, 0);
        }

        public AudioInfo GetAudioInfo(int channel = 0)
        {
            AudioClip audioClip = _bgAudioSource.clip;
            
            if( audioClip == null )
                return null;
            
            // Clip data is interleaved, so a 44100-sample stereo clip needs 88200 floats.
            int totalSamples = audioClip.samples * audioClip.channels;
            float[] data = new float[totalSamples];
            
            AudioInfo audioInfo = new AudioInfo();
            
            audioClip.GetData(data, 0);

            audioInfo.Data = data;
            audioInfo.Channels = audioClip.channels;
            audioInfo.Frequency = audioClip.frequency;
            
            return audioInfo;
        }
    }
}
