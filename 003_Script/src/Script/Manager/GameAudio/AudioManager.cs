/*
 * Plays all game audio through one shared instance. Short effects are read from files by WWW
 * coroutines and cached by absolute path. UI effects use one dedicated source, the looping main UI
 * track has its own source, and block and player effects share a clip cache and a round-robin pool
 * of sources built at application init. Music goes through an IAudioPlay player: files are found
 * by searching three file stores in a fixed order, and a newly loaded track starts from the
 * player's load notification, using a play window stored when it was requested. Volumes and an
 * effects-off flag are shared by both paths, and the user store exists only after login.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json;
using Script.Config.ConfigData;
using Script.Mobile;
using UgcCore.AudioCore;
using UgcCore.Enums;
using UgcCore.Interfaces;
using UgcCore.Utils;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.Storage;
using Script.Module.Account;
using UnityEngine;
using UnityEngine.Networking;
using File = System.IO.File;

namespace Script.Manager.GameAudio
{
    /// <summary>
    /// Held as one static instance behind a private constructor, so every caller shares the same
    /// caches, pool, volumes and current-track state.
    /// </summary>
    public class AudioManager : ManagerBase
    {
        public event Action<string> AudioLoadedEvent;
        public event Action<string> AudioCompleteEvent;

        /// <summary>
        /// Created at application init, and every music call forwards to it, so those calls need
        /// init to have run. Its AudioLoaded notification drives deferred playback.
        /// </summary>
        private IAudioPlay _audio;

        // UI 音效和 方块的音效是分开的
        private AudioSource mainUIAudio;
        /// <summary>
        /// Absolute path of the clip now held by mainUIAudio. It is set only after a load succeeds,
        /// and PlayMainUIAudio compares against it to choose between replaying and reloading.
        /// </summary>
        private string mainUIAudioPath;
        /// <summary>
        /// The single source for UI effects, so starting a new UI effect replaces and restarts
        /// whatever it was playing.
        /// </summary>
        private AudioSource uiAudioEffect;
        /// <summary>
        /// Loaded UI clips keyed by absolute path. Entries are added only on a successful load, so
        /// a file that failed is tried again on the next request.
        /// </summary>
        private Dictionary<string, AudioClip> uiClipDic        = new Dictionary<string, AudioClip>();
        /// <summary>
        /// SetBlockVolume applies the block volume to each non-null entry, and ClearBlockEffect
        /// empties the list together with blockClipDic.
        /// </summary>
        private List<AudioSource>             blockAudioEffectList = new List<AudioSource>();
        /// <summary>
        /// Clip cache shared by block and player effects, keyed by absolute path, so a file reached
        /// through either entry point is loaded once.
        /// </summary>
        private Dictionary<string, AudioClip> blockClipDic     = new Dictionary<string, AudioClip>();

        // 数据表音效资源的配置表
        private bool IsCloseBlock;
        /// <summary>
        /// Maps UI, block and player events to relative file paths. When a lookup finds no entry,
        /// the event-based effect methods return without doing anything.
        /// </summary>
        private AudioConfigData audioConfigData;

        /// <summary>
        /// Volume for the looping main UI track and, through SetSoundVolume, for the music player.
        /// </summary>
        private float uiMainVolume = 1f;
        /// <summary>
        /// uiVolume and blockVolume are both reset from the sound effect setting by GetSoundVolume
        /// and SetSoundEffectVolume, but they can differ after SetUIAudioVolume or SetBlockVolume.
        /// </summary>
        private float uiVolume     = 1f;
        private float blockVolume  = 1f;

        /// <summary>
        /// Round-robin pool: a sound takes the front source and puts it straight back at the end.
        /// When every source is busy, the next sound cuts off the one that was started longest ago.
        /// </summary>
        private Queue<AudioSource> audioSourcesQueue  = new Queue<AudioSource>();
        /// <summary>
        /// Used only by the init loop, so changing it after init does not resize the queue.
        /// </summary>
        private ushort             audioNumMax        = 8;

        /// <summary>
        /// The three file stores are searched in the order select, local, remote, and they match
        /// the Internal, Custom and Remote file types.
        /// </summary>
        private RemoteAudioFileManager _selectMusicFileManager;
        /// <summary>
        /// Created only when a login succeeds. Custom lookups, saves and deletes, and the second
        /// step of every cross-store search, therefore need a login first.
        /// </summary>
        private RemoteAudioFileManager _localMusicFileManager;
        private RemoteAudioFileManager _remoteMusicFileManager;
        /// <summary>
        /// Key of the track last requested. A repeat request for the same key replays the loaded
        /// audio instead of loading it again, and StopPlay empties it.
        /// </summary>
        private string                 _currentAudio;
        /// <summary>
        /// _startTime, _endTime and _isLoop keep the last request's play window, so
        /// OnPlayImmediately can apply it when the load notification arrives.
        /// </summary>
        private float                  _startTime;
        private float                  _endTime;
        private bool                   _isLoop;
        private bool _isPlayingBeforeSuspend;

        private AudioManager()
        {
        }

        private static readonly AudioManager _instance = new AudioManager();

        public static AudioManager GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Builds what the rest of the class relies on: the two non-user stores, the music player
        /// at the stored volume, the effect config and the source pool. The load handler is
        /// attached here once and stays attached.
        /// </summary>
        protected override void OnGameApplicationInited()
        {
            base.OnGameApplicationInited();
            _selectMusicFileManager = new RemoteAudioFileManager(GameConfigData.GetAudioPackgeRootPath(""));
            _remoteMusicFileManager = new RemoteAudioFileManager(GameConfigData.GetAudioCacheFolderPath(""));
            _audio = new AndroidAudio();
            _audio.SetVolume(GameSetting.SoundVolume());
            audioConfigData = DataConfigManager.GetInstance().GetAudioConfigData();
            _audio.AudioLoaded += OnAudioLoaded;

            uiMainVolume = GameSetting.SoundVolume();
            // Called for its side effect: it copies the effect setting into uiVolume and
            // blockVolume before IsCloseBlock is derived from blockVolume.
            GetSoundVolume();

            // A zero effect volume switches block and player effects off, so their files are not
            // even loaded until SetBlockVolume raises the volume.
            if (blockVolume == 0)
                IsCloseBlock = true;
            else
                IsCloseBlock = false;

            GameObject audioObj = new GameObject("audio"); //初始化一个池子节点
            // Counts down from audioNumMax, so exactly that many sources are added to the one
            // object, each starting at the effect volume setting.
            for (ushort i = audioNumMax; i > 0; i--)
            {
                var          source = audioObj.AddComponent<AudioSource>();
                source.volume = GameSetting.SoundEffectVolume();
                audioSourcesQueue.Enqueue(source);
            }
        }

        protected override void OnGameModuleInited()
        {
            base.OnGameModuleInited();
            // The user store depends on the logged-in account's folder, so it is built on login
            // rather than at application init.
            GetModule<AccountModule>().LoginSuccessedEvent += OnLoginSuccess;
        }

        private void OnLoginSuccess()
        {
            // A new store replaces the old one on every successful login.
            _localMusicFileManager = new RemoteAudioFileManager(LocalStorageManager.GetInstance().GetUserAudioPath(""));
        }

        /// <summary>
        /// Despite the name, it writes: uiVolume and blockVolume are both reset to the stored
        /// effect setting, discarding separate values set earlier. IsCloseBlock is left unchanged.
        /// </summary>
        public float GetSoundVolume()
        {
            uiVolume = blockVolume = GameSetting.SoundEffectVolume();
            return uiVolume;
        }

        /// <summary>
        /// Picks the store for the type and returns its list. A type outside the three known values
        /// gives null, and a Custom request needs a prior login.
        /// </summary>
        public List<AudioSavedInfo> GetAudioInfo(AudioFileInfoType type)
        {
            if (type == AudioFileInfoType.Internal)
            {
                return _selectMusicFileManager.GetAudioInfoList();
            }
            else if (type == AudioFileInfoType.Custom)
            {
                return _localMusicFileManager.GetAudioInfoList();
            }
            else if (type == AudioFileInfoType.Remote)
            {
                return _remoteMusicFileManager.GetAudioInfoList();
            }

            return null;
        }

        /// <summary>
        /// Same dispatch as the list version, looking up one entry by a key string such as the one
        /// built by GetKey.
        /// </summary>
        public AudioSavedInfo GetAudioInfo(AudioFileInfoType type, string key)
        {
            if (type == AudioFileInfoType.Internal)
            {
                return _selectMusicFileManager.GetAudioInfo(key);
            }
            else if (type == AudioFileInfoType.Custom)
            {
                return _localMusicFileManager.GetAudioInfo(key);
            }
            else if (type == AudioFileInfoType.Remote)
            {
                return _remoteMusicFileManager.GetAudioInfo(key);
            }

            return null;
        }
        
        /// <summary>
        /// Same dispatch again, looking up by resource id.
        /// </summary>
        public AudioSavedInfo GetAudioInfo(AudioFileInfoType type, long resId)
        {
            if (type == AudioFileInfoType.Internal)
            {
                return _selectMusicFileManager.GetAudioInfo(resId);
            }
            else if (type == AudioFileInfoType.Custom)
            {
                return _localMusicFileManager.GetAudioInfo(resId);
            }
            else if (type == AudioFileInfoType.Remote)
            {
                return _remoteMusicFileManager.GetAudioInfo(resId);
            }

            return null;
        }

        public RemoteAudioFileManager GetAudioFileManager(AudioFileInfoType type)
        {
            if (type == AudioFileInfoType.Internal)
            {
                return _selectMusicFileManager;
            }
            else if (type == AudioFileInfoType.Custom)
            {
                return _localMusicFileManager;
            }
            else if (type == AudioFileInfoType.Remote)
            {
                return _remoteMusicFileManager;
            }

            return null;
        }

        /// <summary>
        /// Drops the cached block and player clips so the next play reloads them from disk. Pool
        /// sources keep the clip they last played.
        /// </summary>
        public void ClearBlockEffect()
        {
            blockAudioEffectList.Clear();
            blockClipDic.Clear();
        }

        /// <summary>
        /// Sets both effect volumes and pushes them to the UI source, the listed block sources and
        /// every pool source. A zero value also switches block effects off.
        /// </summary>
        public void SetSoundEffectVolume(float volume)
        {
            uiVolume    = volume;
            blockVolume = volume;
            SetUIAudioVolume(volume);
            SetBlockVolume(volume);
        }

        /// <summary>
        /// Only the UI effect source changes; the pool used by block and player effects keeps its
        /// volume.
        /// </summary>
        public void SetUIAudioVolume(float volume)
        {
            uiVolume = volume;
            if (uiAudioEffect)
                uiAudioEffect.volume = uiVolume;
        }

        /// <summary>
        /// Music volume. The player may not exist yet, which is why the call is null-conditional.
        /// </summary>
        public void SetSoundVolume(float volume)
        {
            uiMainVolume = volume;
            if (mainUIAudio != null && mainUIAudio)
                mainUIAudio.volume = uiMainVolume;
            _audio?.SetVolume(volume);
        }

        public void SetBlockVolume(float volume)
        {
            blockVolume  = volume;
            // Comparing against float.Epsilon means only an exact zero counts as off. Any positive
            // value switches block and player effects back on.
            IsCloseBlock = Mathf.Abs(volume) < float.Epsilon;
            foreach (AudioSource o in blockAudioEffectList)
            {
                if (o != null)
                    o.volume = blockVolume;
            }

            // Rotates the queue exactly Count times, so each source is visited once and the
            // round-robin order is the same afterwards.
            for (int i = 0; i < audioSourcesQueue.Count; i++)
            {
                var source = audioSourcesQueue.Dequeue();
                source.volume = volume;
                audioSourcesQueue.Enqueue(source);
            }
        }

        public float GetBlockVolume()
        {
            return blockVolume;
        }

        private bool CheckFilePathExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Prepares the looping main UI track without playing it, creating the source at the main
        /// volume on first use. It returns quietly when the event has no config entry or the file
        /// is missing.
        /// </summary>
        public void LoadMainUIAudio(UIAudioEvent audioEvent)
        {
            var data = audioConfigData.GetUI(audioEvent);
            if (data == null)
                return;
            var url = Path.Combine(GameConfigData.GetAudioEffectRootPath("uiSound/"), data.Path);
            if (!CheckFilePathExists(url))
                return;
            if (!string.IsNullOrEmpty(url))
            {
                if (mainUIAudio == null)
                {
                    GameObject obj = new GameObject("mainUIAudio");
                    mainUIAudio        = obj.AddComponent<AudioSource>();
                    mainUIAudio.volume = uiMainVolume;
                    mainUIAudio.loop   = true;
                }

                // The clip is assigned only when the coroutine finishes, so a Play made straight
                // after finds the previous clip or none.
                _gameManager.GetApplication().GetCoroutineExecutor().StartCoroutine(LoadMainUIAudio(url, false));
            }
        }

        /// <summary>
        /// A clip already loaded from the same path replays at once; otherwise a load starts and
        /// plays when it completes.
        /// </summary>
        public void PlayMainUIAudio(UIAudioEvent audioEvent)
        {
            var data = audioConfigData.GetUI(audioEvent);
            if (data == null)
                return;
            var url = Path.Combine(GameConfigData.GetAudioEffectRootPath("uiSound"), data.Path);
            if (!CheckFilePathExists(url))
                return;
            // On first use, or when the source holds another event's clip, the clip for this event
            // is loaded and the load coroutine starts playback itself.
            if (mainUIAudio == null)
            {
                GameObject obj = new GameObject("mainUIAudio");
                mainUIAudio        = obj.AddComponent<AudioSource>();
                mainUIAudio.volume = uiMainVolume;
                mainUIAudio.loop   = true;
                _gameManager.GetApplication().GetCoroutineExecutor().StartCoroutine(LoadMainUIAudio(url, true));
                return;
            }

            // Full paths are compared, so two events configured with the same file share one
            // loaded clip.
            if (mainUIAudioPath != url)
                _gameManager.GetApplication().GetCoroutineExecutor().StartCoroutine(LoadMainUIAudio(url, true));
            else
                mainUIAudio.Play();
        }

        public void StopMainUIAudio()
        {
            if (mainUIAudio != null)
                mainUIAudio.Stop();
        }

        /// <summary>
        /// On success, swaps the clip into mainUIAudio and records its path. On error, logs a
        /// warning and leaves the previous clip and path in place.
        /// </summary>
        private IEnumerator LoadMainUIAudio(string path, bool isPlay = false)
        {
            var www = new WWW("file:///" + path);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                AudioClip clip = www.GetAudioClip(false);
                mainUIAudio.clip = clip;
                mainUIAudioPath = path;
                if (isPlay)
                    mainUIAudio.Play();
            }
            else
            {
                Debug.LogWarning("Audio Effect No Find -> " + path);
            }
        }

        /// <summary>
        /// Preloads a block clip into the cache without playing it and skips paths already cached.
        /// It loads even while block effects are switched off.
        /// </summary>
        public void LoadBlockEffect(int id, BlockAudioEvent audioEvent)
        {
            var data = audioConfigData.GetBlockEvent(id, audioEvent);

            if (data == null)
                return;

            var    url  = Path.Combine(GameConfigData.GetAudioEffectRootPath("blockSound"), data.Path);
            if (blockClipDic.ContainsKey(url))
                return;
            _gameManager.GetApplication().GetCoroutineExecutor().StartCoroutine(LoadAudioBlockEffect(url, false));
        }

        /// <summary>
        /// Player effects use the same checks, clip cache and source pool as block effects, only
        /// from the playerSound folder. The same IsCloseBlock flag silences them.
        /// </summary>
        public void PlayPlayerEffect(int id, PlayerAudioEvent audioEvent)
        {
            var data = audioConfigData.GetPlayer(id, audioEvent);
            if (data == null)
            {
                return;
            }

            var url  = Path.Combine(GameConfigData.GetAudioEffectRootPath("playerSound"), data.Path);
            if (!CheckFilePathExists(url))
                return;
            if (IsCloseBlock)
                return;
            if (blockClipDic.ContainsKey(url))
            {
                PlaySound(blockClipDic[url]);
            }
            else
            {
                _gameManager.GetApplication().GetCoroutineExecutor().StartCoroutine(LoadAudioBlockEffect(url, true));
            }
        }

        public void PlayBlockEffect(int id, BlockAudioEvent audioEvent)
        {
            var data = audioConfigData.GetBlockEvent(id, audioEvent);

            if (data == null)
                return;
            PlayBlockSound(data.Path);
        }

        /// <summary>
        /// Plays a block file by its path relative to the blockSound folder, without needing a
        /// config entry.
        /// </summary>
        public void PlayBlockSound(string relativePath)
        {
            var url = Path.Combine(GameConfigData.GetAudioEffectRootPath("blockSound"), relativePath);
            PlaySound(url);
        }

        /// <summary>
        /// Returns early if the file is missing or effects are off. A cached clip plays at once;
        /// otherwise the load coroutine caches the clip and then plays it.
        /// </summary>
        private void PlaySound(string absolutePath)
        {
            if (!CheckFilePathExists(absolutePath))
                return;
            if (IsCloseBlock)
                return;
            if (blockClipDic.ContainsKey(absolutePath))
            {
                PlaySound(blockClipDic[absolutePath]);
            }
            else
            {
                _gameManager.GetApplication().GetCoroutineExecutor()
                            .StartCoroutine(LoadAudioBlockEffect(absolutePath, true));
            }
        }

        /// <summary>
        /// The front source is requeued at once, so it stays in the rotation while it plays, and
        /// assigning a new clip stops what that source was playing. This overload does not check
        /// IsCloseBlock.
        /// </summary>
        public void PlaySound(AudioClip clip)
        {
            if (clip == null)
            {
                Debug.LogWarning("clip is Null");
                return;
            }

            var source = audioSourcesQueue.Dequeue();
            source.clip = clip;
            source.Play();
            audioSourcesQueue.Enqueue(source);
        }

        public void PlayUIAudioEffect(UIAudioEvent uIAudioEvent)
        {
            var data = audioConfigData.GetUI(uIAudioEvent);

            if (data == null)
                return;

            var url = Path.Combine(GameConfigData.GetAudioEffectRootPath("uiSound"), data.Path);
            if (!CheckFilePathExists(url))
                return;
            // Created on first use at the current uiVolume.
            if (uiAudioEffect == null)
            {
                uiAudioEffect        = new GameObject("uiAudioEffect").AddComponent<AudioSource>();
                uiAudioEffect.volume = uiVolume;
                uiAudioEffect.playOnAwake = false;
            }

            // A cached clip plays at once on the single UI source; an uncached one plays when its
            // load finishes.
            if (uiClipDic.ContainsKey(url))
            {
                uiAudioEffect.clip = uiClipDic[url];
                uiAudioEffect.Play();
            }
            else
            {
                _gameManager.GetApplication().GetCoroutineExecutor()
                            .StartCoroutine(LoadAudioEffectAndPlay(uiAudioEffect, url));
            }
        }

        /// <summary>
        /// The clip is cached only on success. The ContainsKey check matters because each request
        /// for an uncached path starts its own load, and Dictionary.Add would throw on the second.
        /// With isPlay set, both loads still play.
        /// </summary>
        private IEnumerator LoadAudioBlockEffect(string path, bool isPlay = false)
        {
            var www = new WWW("file:///" + path);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                AudioClip clip = www.GetAudioClip(false);

                if (!blockClipDic.ContainsKey(path))
                    blockClipDic.Add(path, clip);

                if (isPlay)
                    PlaySound(clip);
            }
        }

        /// <summary>
        /// Same duplicate-tolerant caching for UI clips, with playback on the source passed in.
        /// </summary>
        private IEnumerator LoadAudioEffectAndPlay(AudioSource source, string path)
        {
            var www = new WWW("file:///" + path);
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                AudioClip clip = www.GetAudioClip(false);
                if (!uiClipDic.ContainsKey(path))
                    uiClipDic.Add(path, clip);
                source.clip = clip;
                source.Play();
            }
        }
        
        /// <summary>
        /// Name-based form of the public overload below. It does the same window bookkeeping,
        /// repeat check and deferred start, using the name both as the lookup key and as
        /// _currentAudio.
        /// </summary>
        private void PlayAudio(string name, float startTime = 0, float endTime = 0, bool isLoop = false)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            _startTime = startTime;
            _endTime = endTime;
            _isLoop = isLoop;
            // Same track as the one loaded: replay it with the new window instead of reloading.
            if (name.Equals(this._currentAudio))
            {
                PlayCurrentAudio(startTime, endTime);
                return;
            }
            LoadAudio(name);
            // One-shot handler: OnPlayImmediately removes itself when the load notification
            // arrives, then starts playback with the stored window.
            _audio.AudioLoaded += OnPlayImmediately;
            this._currentAudio = name;
        }

        /// <summary>
        /// Stores the requested window and loop flag, then either replays the current track or
        /// loads the new one and plays it once loaded. Example: PlayAudio(info, 10, 30, true) for a
        /// new key stores 10, 30 and true and starts the load; OnPlayImmediately later calls
        /// PlayLoadedAudio(10, 30, true).
        /// </summary>
        public void PlayAudio(AudioSavedInfo audioInfo, float startTime = 0, float endTime = 0, bool isLoop = false)
        {
            if (audioInfo == null)
            {
                return;
            }

            _startTime = startTime;
            _endTime = endTime;
            _isLoop = isLoop;
            if (audioInfo.GetKey().Equals(_currentAudio))
            {
                PlayCurrentAudio(startTime, endTime);
                return;
            }
            LoadAudio(audioInfo);
            _audio.AudioLoaded += OnPlayImmediately;
            // Set before the load finishes; OnPlayImmediately later overwrites it with the name
            // the notification carries.
            this._currentAudio = audioInfo.GetKey();
        }

        /// <summary>
        /// Uses the loop flag from the last PlayAudio or three-argument PlayCurrentAudio. A
        /// two-argument call binds here rather than to the overload with optional parameters,
        /// because C# prefers the candidate that needs no defaults filled in.
        /// </summary>
        public void PlayCurrentAudio(float startTime, float endTime)
        {
            _audio.PlayLoadedAudio(startTime, endTime, _isLoop);
        }

        /// <summary>
        /// Only the stored end changes. It takes effect when a pending load completes and
        /// OnPlayImmediately uses the stored window.
        /// </summary>
        public void SetCurrentEndTime(float endTime)
        {
            _endTime = endTime;
        }

        private void OnPlayImmediately(string name)
        {
            _audio.AudioLoaded    -= OnPlayImmediately;
            _currentAudio         =  name;
            PlayCurrentAudio(_startTime, _endTime);
        }

        /// <summary>
        /// Attached once at init, so every finished load stops the current music and is passed on
        /// through AudioLoadedEvent, whether or not a play request is waiting.
        /// </summary>
        private void OnAudioLoaded(string name)
        {
            _audio.Stop();
            AudioLoadedEvent?.Invoke(name);
        }

        /// <summary>
        /// Works out which folder and stored file name hold the track, then asks the player to load
        /// it. The search order is: an Internal entry found by song name; then the key in the
        /// select, local and remote stores; otherwise the file name is rebuilt from the key in the
        /// cache folder.
        /// </summary>
        public void LoadAudio(AudioSavedInfo audioInfo)
        {
            if (audioInfo == null)
            {
                return;
            }
            string path = _selectMusicFileManager.GetPath();
            string savedName = audioInfo.GetMd5FullName();
            string key = audioInfo.GetKey();
            AudioSavedInfo foundInfo = null;
            // For Custom and Remote the switch only presets path. foundInfo stays null, so the key
            // search below picks the folder.
            switch (audioInfo.AudioFileType)
            {
                case AudioFileInfoType.Internal:
                    path = _selectMusicFileManager.GetPath();
                    AudioSavedInfo tempAudioInfo = _selectMusicFileManager.GetAudioInfoBySongName(audioInfo.Name);
                    if (tempAudioInfo != null)
                    {
                        foundInfo = tempAudioInfo;
                    }
                    break;
                case AudioFileInfoType.Custom:
                    path = _localMusicFileManager.GetPath();
                    break;
                case AudioFileInfoType.Remote:
                {
                    path = _remoteMusicFileManager.GetPath();
                    break;
                }
            }

            // Stops at the first store that knows the key. The local store is tried second, so
            // this step needs a prior login.
            if (foundInfo == null)
            {
                foundInfo = _selectMusicFileManager.GetAudioInfo(audioInfo.GetKey());
                if (foundInfo != null)
                {
                    path = _selectMusicFileManager.GetPath();
                }
                else
                {
                    foundInfo = _localMusicFileManager.GetAudioInfo(audioInfo.GetKey());
                    if (foundInfo != null)
                    {
                        path = _localMusicFileManager.GetPath();
                    }
                    else
                    {
                        foundInfo = _remoteMusicFileManager.GetAudioInfo(audioInfo.GetKey());
                        if (foundInfo != null)
                        {
                            path = _remoteMusicFileManager.GetPath();
                        }
                    }
                }
            }

            // Stored files are named by hash plus the original extension, as GetMd5FullName builds
            // it.
            if (foundInfo != null)
            {
                savedName = foundInfo.GetMd5FullName();
                bool isMP3 = foundInfo.Name.EndsWith(".mp3");
            }
            else
            {
                // Fallback that expects the key in GetKey's shape: name, underscore, then a
                // 32-character hash. Example: a 38-character key made of a.mp3, an underscore and
                // the hash gives md5 as the last 32 characters, name as the first 5 (a.mp3) and
                // extension .mp3, so the hash plus .mp3 is loaded from the cache folder. A key
                // shorter than 33 characters makes Substring throw ArgumentOutOfRangeException.
                var md5 = key.Substring(key.Length - 32, 32);
                var name = key.Substring(0, key.Length - 33); //32 + 1(_)
                var isMP3 = name.EndsWith(".mp3");
                var ex = Path.GetExtension(name);
                savedName = md5 + ex;
                path = GameConfigData.GetAudioCacheFolderPath("");
            }

            LoadAudioByFileName(savedName, path);
        }

        /// <summary>
        /// Same resolution without the song-name step: the name is tried as a key in the select,
        /// local and remote stores, then rebuilt into a hash file name for the cache folder.
        /// </summary>
        public void LoadAudio(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            //AudioFileInfoType.Internal
            AudioSavedInfo audioInfo = _selectMusicFileManager.GetAudioInfo(name);
            string path = _selectMusicFileManager.GetPath();
            if (audioInfo == null)
            {//AudioFileInfoType.Custom
                audioInfo = _localMusicFileManager.GetAudioInfo(name);
                if (audioInfo != null)
                {
                    path = _localMusicFileManager.GetPath();
                }
            }

            if (audioInfo == null)
            {//AudioFileInfoType.Remote
                audioInfo = _remoteMusicFileManager.GetAudioInfo(name);
                if (audioInfo != null)
                {
                    path = _remoteMusicFileManager.GetPath();
                }
            }
            
            string savedName = null;
            if (audioInfo != null)
            {
                savedName = audioInfo.GetMd5FullName();
                bool isMP3 = audioInfo.Name.EndsWith(".mp3");
            }
            else
            {
                // Same key-shape expectation as the fallback in the overload above.
                var md5 = name.Substring(name.Length - 32, 32);
                var audioName = name.Substring(0, name.Length - 33); //32 + 1(_)
                var isMP3 = audioName.EndsWith(".mp3");
                var ex = Path.GetExtension(audioName);
                savedName = md5 + ex;
                path = GameConfigData.GetAudioCacheFolderPath("");
            }

            LoadAudioByFileName(savedName, path);
        }

        /// <summary>
        /// An empty file name still raises AudioLoadedEvent, with an empty string, so listeners
        /// hear back. A pending OnPlayImmediately stays attached, because the player itself loads
        /// nothing.
        /// </summary>
        private void LoadAudioByFileName(string fileName, string path)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                AudioLoadedEvent?.Invoke("");
                return;
            }
            _audio.LoadAudio(fileName, path);
        }


        public void Pause()
        {
            _audio.Pause();
        }

        public void Replay()
        {
            _audio.Replay();
        }

        /// <summary>
        /// Clears the stored window and the current key, so the next PlayAudio loads again even for
        /// the same track.
        /// </summary>
        public void StopPlay()
        {
            _startTime = 0;
            _endTime = 0;
            _currentAudio = "";
            _audio.Stop();
        }

        /// <summary>
        /// Returns false until the player is created at init.
        /// </summary>
        public bool IsPlaying()
        {
            return _audio != null && _audio.IsPlaying();
        }

        public float GetLoadedAudioLength()
        {
            return _audio.GetLoadedAudioLength();
        }

        /// <summary>
        /// Also records loop, so later two-argument replays keep it.
        /// </summary>
        public void PlayCurrentAudio(float time, float endTime = 0, bool loop = false)
        {
            _isLoop = loop;
            _audio.PlayLoadedAudio(time, endTime, loop);
        }

        public float GetCurrentAudioTime()
        {
            return _audio.GetPlayedTime();
        }

        /// <summary>
        /// Writes into the store that matches the info's file type. An unknown type returns false
        /// without writing.
        /// </summary>
        public bool SaveAudio(AudioSavedInfo info, byte[] data)
        {
            if (info.AudioFileType == AudioFileInfoType.Custom)
            {
                return _localMusicFileManager.SaveAudio(info, data);
            }
            if (info.AudioFileType == AudioFileInfoType.Internal)
            {
                return _selectMusicFileManager.SaveAudio(info, data);
            }

            if (info.AudioFileType == AudioFileInfoType.Remote)
            {
                return _remoteMusicFileManager.SaveAudio(info, data);
            }

            return false;
        }

        /// <summary>
        /// Deletion only touches the user store.
        /// </summary>
        public bool DeleteAudio(string key)
        {
            return _localMusicFileManager.DeleteAudio(key);
        }

        /// <summary>
        /// Tries the select, local and remote stores in that order and returns the first non-null
        /// result, or null if none has the file.
        /// </summary>
        public byte[] GetAudioBytes(string path, AudioFileInfoType type)
        {
            byte[] bytes = _selectMusicFileManager.GetAudioBytes(path);
            if (bytes == null)
            {
                bytes = _localMusicFileManager.GetAudioBytes(path);
            }

            if (bytes == null)
            {
                bytes = _remoteMusicFileManager.GetAudioBytes(path);
            }

            return bytes;
        }

        public bool HasAudioFile(string path)
        {
            var hasFile = _selectMusicFileManager.HasAudioFile(path);
            if (!hasFile)
            {
                hasFile = _localMusicFileManager.HasAudioFile(path);
            }

            if (!hasFile)
            {
                hasFile = _remoteMusicFileManager.HasAudioFile(path);
            }
            return hasFile;
        }

        public float GetRms()
        {
            return _audio.GetRms(2048);
        }

        /// <summary>
        /// Decodes the MP3 at input into a 16-bit PCM WAV of the same name in the output folder,
        /// or beside the MP3 when no folder is given.
        /// </summary>
        public void ConvertMp3ToWav(string input, string output = "")
        {
            // With no output folder, the WAV goes next to the MP3: input a/b/song.mp3 gives
            // a/b/song.wav.
            string folder = string.IsNullOrEmpty(output) ? Path.GetDirectoryName(input) : output;
            string wavPath = Path.Combine(folder, Path.GetFileNameWithoutExtension(input) + ".wav");
            try
            {
                using (var mp3 = new NLayer.MpegFile(input))
                using (var writer = new BinaryWriter(File.Create(wavPath)))
                {
                    // PCM is buffered in memory first because the header written below needs the
                    // total data length.
                    var pcm = new MemoryStream();
                    var samples = new float[4096];
                    int read;
                    while ((read = mp3.ReadSamples(samples, 0, samples.Length)) > 0)
                    {
                        for (int i = 0; i < read; i++)
                        {
                            // Each float sample is clamped to [-1, 1] and scaled to 16 bits. The
                            // cast truncates toward zero, so 0.5 becomes 16383 and -1 becomes
                            // -32767. Bytes go low then high, the little-endian order WAV uses.
                            short value = (short) (Mathf.Clamp(samples[i], -1f, 1f) * short.MaxValue);
                            pcm.WriteByte((byte) value);
                            pcm.WriteByte((byte) (value >> 8));
                        }
                    }

                    // Writes the canonical 44-byte header. The RIFF size is 36 plus the data
                    // length, because after that field come WAVE (4 bytes), the fmt chunk (24
                    // bytes) and the data chunk header (8 bytes), then the samples.
                    int channels = mp3.Channels, rate = mp3.SampleRate;
                    writer.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
                    writer.Write((int) (36 + pcm.Length));
                    writer.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
                    // A fmt size of 16 and a format tag of 1 mean plain PCM. Byte rate is rate ×
                    // channels × 2, so 44100 Hz stereo gives 176400, and block align is channels ×
                    // 2, here 4.
                    writer.Write(16);
                    writer.Write((short) 1);
                    writer.Write((short) channels);
                    writer.Write(rate);
                    writer.Write(rate * channels * 2);
                    writer.Write((short) (channels * 2));
                    writer.Write((short) 16);
                    writer.Write(System.Text.Encoding.ASCII.GetBytes("data"));
                    writer.Write((int) pcm.Length);
                    pcm.WriteTo(writer.BaseStream);
                }
            }
            catch (Exception e)
            {
                // The using blocks have already closed the file when this runs, so the partial WAV
                // can be deleted.
                Debug.LogWarning("Mp3 to wav failed -> " + input + ": " + e.Message);
                if (File.Exists(wavPath)) File.Delete(wavPath);
            }
        }

        public void SetLooping(bool isLoop)
        {
            _audio.SetLooping(isLoop);
        }

        public void GetOutputData(float[] sample, int channel)
        {
            _audio.GetOutputData(sample, channel);
        }
        
        /// <summary>
        /// Returns null before the player exists, and an empty array when the player has no audio
        /// info. Otherwise the samples go through AudioProcessor together with their frequency and
        /// channel count.
        /// </summary>
        public float[] GetAudioData()
        {
            if (_audio == null) return null;
            var audioInfo = _audio.GetAudioInfo(0);
            if (audioInfo == null)
                return new float[0];
            return AudioProcessor.instance
                                 .PreProcessRawData(audioInfo.Data, audioInfo.Frequency,
                                                    audioInfo.Channels).ToArray();
        }
    }
}
