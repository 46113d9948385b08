/*
 * Reads and writes the JSON files that make up each level, one subdirectory per level id under a
 * root directory. Setup runs as a chain: the constructor subscribes to game init, init subscribes
 * to account login, and login sets the root from the account id, which subclasses then adjust or
 * replace. Every path helper builds on that root, so file access works only after login. Reads
 * return the type's default when the folder or file is missing and a fresh instance when the JSON
 * cannot be parsed, while writes report failure as false.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Script.Manager.Game;
using Script.Module.Account;
using UgcCore.GameApplicationCore;

namespace Script.Manager.Level
{
    public abstract class LevelFileHandler
    {
        /// <summary>
        /// These are fixed file names inside every level folder, and the typed getters below pass
        /// them to GetLevelDataFromFileName.
        /// </summary>
        protected const string LEVEL_INFO_FILE_NAME = "info.uli";
        protected const string LEVEL_PLAYER_FILE_NAME = "player.ulp";
        protected const string LEVEL_STAGE_FILE_NAME = "data.uld";
        public const string LEVEL_CUSTOM_BLOCK = "custom_block.ulc";

        protected string _levelDirectoryRootPath;

        protected readonly GameManager _gameManager;
        protected GameApplication _gameApplication;

        protected LevelFileHandler()
        {
            _gameManager = GameManager.GetInstance();
            // The subscription happens at construction, so game init must fire after this object
            // exists for the rest of the setup chain to run.
            _gameManager.GameInitedEvent += OnGameInited;
        }

        protected virtual void OnGameInited()
        {
            _gameApplication = _gameManager.GetApplication();
            _gameManager.GetModule<AccountModule>().LoginSuccessedEvent += OnLoginSuccess;
        }

        protected virtual void OnLoginSuccess()
        {
            _levelDirectoryRootPath = Config.GameConfigData.GetLevelFilePath(
                    _gameManager.GetModule<AccountModule>().GetId());
        }

        public string GetLevelDirectoryPath(string levelId)
        {
            // Example: a root of "levels/42" and the id "abc" give "levels/42/abc", with the id
            // used as the folder name as given.
            return Path.Combine(_levelDirectoryRootPath, levelId);
        }

        public virtual bool IsLevelDirectoryExist(string levelId)
        {
            return Directory.Exists(GetLevelDirectoryPath(levelId));
        }

        /// <summary>
        /// 保存关卡文件
        /// </summary>
        /// <returns></returns>
        protected bool SaveLevelFile(string fileName, string id, object data)
        {
            // Any missing argument or a missing level folder returns false without writing. The
            // folder is never created here, so the level must already exist on disk.
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            if (data == null)
            {
                return false;
            }

            if (!IsLevelDirectoryExist(id))
            {
                return false;
            }

            try
            {
                var levelStageDataJson = JsonConvert.SerializeObject(data);
                // WriteAllText replaces any earlier file of the same name, and a serialization or
                // IO exception is turned into false below.
                File.WriteAllText(GetLevelFile(id, fileName), levelStageDataJson);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// 删除关卡
        /// </summary>
        public virtual void DeleteLevel(string levelId)
        {
            if (IsLevelDirectoryExist(levelId))
            {
                // The delete is recursive, removing every file and subfolder; an id with no folder
                // does nothing.
                Directory.Delete(GetLevelDirectoryPath(levelId), true);
            }
        }

        protected string GetLevelFile(string id, string fileName)
        {
            return Path.Combine(GetLevelDirectoryPath(id), fileName);
        }

        public virtual LevelInfo GetLevelInfo(string levelId)
        {
            return GetLevelDataFromFileName<LevelInfo>(levelId, LEVEL_INFO_FILE_NAME);
        }

        public virtual LevelStageData GetLevelStageData(string levelId)
        {
            return GetLevelDataFromFileName<LevelStageData>(levelId, LEVEL_STAGE_FILE_NAME);
        }

        public LevelCustomBlock GetCustomBlockData(string levelId)
        {
            return GetLevelDataFromFileName<LevelCustomBlock>(levelId, LEVEL_CUSTOM_BLOCK);
        }

        public virtual LevelPlayerData GetLevelPlayerData(string levelId)
        {
            return GetLevelDataFromFileName<LevelPlayerData>(levelId, LEVEL_PLAYER_FILE_NAME);
        }

        protected T GetLevelDataFromFileName<T>(string id, string fileName) where T : new()
        {
            // For class types default is null, so callers must handle null for a missing level or
            // file.
            if (!IsLevelDirectoryExist(id))
            {
                return default;
            }

            if (!File.Exists(GetLevelFile(id, fileName)))
            {
                return default;
            }

            // The read sits outside the try, so IO errors reach the caller and only JSON errors
            // are caught.
            var levelDataJson = File.ReadAllText(GetLevelFile(id, fileName));
            try
            {
                return JsonConvert.DeserializeObject<T>(levelDataJson);
            }
            catch (Exception e)
            {
                // Unparsable JSON yields an empty new instance rather than null, so a corrupt file
                // looks like a level with blank data.
                return new T();
            }
        }
    }
}
