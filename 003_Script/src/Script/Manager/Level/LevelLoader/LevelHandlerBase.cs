/*
 * Loads one level for play. LoadLevel fills the cached stage, player and info data for the id,
 * then creates the level's objects in batches of at most AsyncLoadCount per frame through a
 * coroutine. Only after every object exists does it start loading the level's audio.
 * LevelObjectLoadEvent is raised for each batch and LevelObjectLoadProgressEvent after it, and
 * LevelObjectLoadedEvent follows once objects finish. AudioLoadedEvent and then LevelLoadedEvent
 * are raised when AudioManager reports the audio loaded. HasLoaded turns true when the last batch
 * is created and is reset by Clear.
 */
using System;
using System.Collections;
using Script.Manager.Config;
using Script.Manager.GameAudio;
using Script.Manager.Object;
using Script.Manager.Storage;
using Script.Module.Resource;
using UnityEngine;
using UnityEngine.Networking;

namespace Script.Manager.Level.LevelLoader
{
    public abstract class LevelHandlerBase:LevelFileHandler
    {
        /// <summary>
        /// 关卡内容数据缓存
        /// </summary>
        protected LevelStageData _stageData;
        /// <summary>
        /// 玩家数据数据缓存
        /// </summary>
        protected LevelPlayerData _playerData;
        /// <summary>
        /// 关卡除过stagedata,playerdata的信息
        /// </summary>
        protected LevelInfo _info;
        /// <summary>
        /// 关卡id
        /// </summary>
        public string LevelId { get; protected set; }
        /// <summary>
        /// 是否已加载完
        /// </summary>
        public bool HasLoaded { get; private set; }
        /// <summary>
        /// 异步加载数量
        /// </summary>
        protected const int AsyncLoadCount = 300;
        /// <summary>
        /// 音频加载完成事件
        /// </summary>
        public event Action AudioLoadedEvent;
        /// <summary>
        /// 加载物体事件
        /// </summary>
        public event Action LevelObjectLoadEvent;
        /// <summary>
        /// 加载物体进度
        /// </summary>
        public event Action<float> LevelObjectLoadProgressEvent;
        /// <summary>
        /// 加载物体完成事件
        /// </summary>
        public event Action LevelObjectLoadedEvent;
        /// <summary>
        /// 关卡加载完成事件
        /// </summary>
        public event Action LevelLoadedEvent;
        /// <summary>
        /// 开始加载时间
        /// </summary>
        private float _startLoadTime;
        /// <summary>
        /// Index of the next object in ObjectDataList to create; carried across batches and reset
        /// to zero after the last batch.
        /// </summary>
        private int _loadedObjectCount;

        public LevelStageData GetLevelStageData()
        {
            return _stageData;
        }

        public LevelInfo GetLevelInfo()
        {
            return _info;
        }

        public LevelPlayerData GetLevelPlayerData()
        {
            return _playerData;
        }
        
        public LevelCustomBlock GetCustomBlockData()
        {
            return GetCustomBlockData(LevelId);
        }

        /// <summary>
        /// 加载一个关卡
        /// </summary>
        public void LoadLevel(string id)
        {
            // Data must be loaded first, since object creation reads _stageData.
            LoadLevelData(id);
            LoadLevelObject(id);
        }

        /// <summary>
        /// 加载关卡中的音频
        /// </summary>
        protected virtual void LoadLevelAudio()
        {
            //缓存文件路径
            var fileName = _info.AudioSavedInfoData.GetMd5FullName();
            var type = _info.AudioSavedInfoData.AudioFileType;
            var cachePath = GameConfigData.GetAudioCacheFolderPath();
            if (type == AudioFileInfoType.Internal)
            {
                var packge = GameConfigData.GetAudioPackgeRootPath();
            }
            else
            {
                // For user audio stored locally as mp3, the cache is checked for a .wav with the
                // same base name. For example, x.mp3 is converted into the audio cache folder only
                // when x.wav is not cached yet.
                bool fileIsMp3 = fileName.EndsWith(".mp3");
                if (LocalStorageManager.GetInstance().IsAudioExist(fileName))
                {
                    var filePath = LocalStorageManager.GetInstance().GetUserAudioPath("");
                    if (fileIsMp3&&!ResourceModule.IsAudioInCache(System.IO.Path.GetFileNameWithoutExtension(fileName)+".wav"))
                    {
                        var audioPath = LocalStorageManager.GetInstance().GetUserAudioPath(fileName);
                        AudioManager.GetInstance().ConvertMp3ToWav(audioPath, GameConfigData.GetAudioCacheFolderPath());
                    }
                }
            }
            // Subscribed before LoadAudio is called so the completion callback cannot be missed;
            // OnAudioLoadedComplete removes the handler again.
            AudioManager.GetInstance().AudioLoadedEvent+=OnAudioLoadedComplete;
            AudioManager.GetInstance().LoadAudio(_info.AudioSavedInfoData);
        }

        protected void OnAudioLoadedComplete(string name)
        {
            // Unsubscribing here stops later AudioManager loads from re-raising this handler's
            // events, so each LoadLevelAudio call yields one completion pair.
            AudioManager.GetInstance().AudioLoadedEvent-=OnAudioLoadedComplete;
            AudioLoadedEvent?.Invoke();
            // Level loading counts as complete only once audio is loaded, and audio loading itself
            // starts after every object is created.
            LevelLoadedEvent?.Invoke();
        }

        /// <summary>
        /// 加载关卡数据
        /// </summary>
        public virtual void LoadLevelData(string id)
        {
            // Sets LevelId and replaces all three caches together for the given id.
            LevelId = id;
            _stageData = GetLevelStageData(id);
            _playerData = GetLevelPlayerData(id);
            _info = GetLevelInfo(id);
        }

        /// <summary>
        /// 加载关卡物体
        /// </summary>
        public virtual void LoadLevelObject(string id)
        {
            // Lets LoadLevelObject be called on its own; otherwise the data already cached by
            // LoadLevel is reused.
            if (_stageData == null)
            {
                LoadLevelData(id);
            }

            //开始加载时间计时
            _startLoadTime = Time.realtimeSinceStartup;
            LoadObjectAsync();
        }

        /// <summary>
        /// 清除关卡数据
        /// </summary>
        public virtual void Clear()
        {
            HasLoaded = false;
            _stageData = null;
            _info = null;
            _playerData = null;
        }

        /// <summary>
        /// 异步加载物体数据
        /// </summary>
        private void LoadObjectAsync()
        {
            // The batch size is capped at the object count, so a level with fewer than
            // AsyncLoadCount objects loads in one batch.
            var count = Mathf.Min(AsyncLoadCount, _stageData.ObjectDataList.Count);
            LevelObjectLoadEvent?.Invoke();
            // Each batch runs as its own coroutine. The coroutine calls LoadObjectAsync to start
            // the next one, so batches run one after another, a frame apart.
            _gameApplication.GetCoroutineExecutor().StartCoroutine(LoadObjectCoroutine(count));
        }

        /// <summary>
        /// 异步加载物体协程
        /// </summary>
        private  IEnumerator LoadObjectCoroutine(int count)
        {
            // Worked example: with 750 objects and a batch size of 300, the batches create indices
            // 0-299, 300-599 and 600-749, reporting progress 0.4, 0.8 and 1.0.
            int loadCount = Mathf.Min(_loadedObjectCount + count, _stageData.ObjectDataList.Count);
            for (var i = _loadedObjectCount; i < loadCount; i++)
            {
                var data = _stageData.ObjectDataList[i];
                _gameManager.GetManager<ObjectManager>().CreateObject(data.SrcId,data.ObjectData);
            }
            
            _loadedObjectCount = loadCount;
            LevelObjectLoadProgressEvent?.Invoke(_loadedObjectCount / (float)_stageData.ObjectDataList.Count);
            // Waiting for the end of the frame spreads object creation over several frames instead
            // of doing it all in one.
            yield return new WaitForEndOfFrame();
            
            if (_loadedObjectCount == _stageData.ObjectDataList.Count)
            {
                // Resetting the counter lets a later load start from the first object again. An
                // empty object list reaches this branch after one frame.
                _loadedObjectCount = 0;
                // Locations are updated once, after every object exists.
                _gameApplication.ObjectHolder.UpdateAllLocation();
                HasLoaded = true;
                LoadObjectComplete();
                yield break;
            }
            LoadObjectAsync();
        }

        private void LoadObjectComplete()
        {
            // Audio loading starts only after all objects are created.
            LoadLevelAudio();
            LevelObjectLoadedEvent?.Invoke();
        }
    }
}
