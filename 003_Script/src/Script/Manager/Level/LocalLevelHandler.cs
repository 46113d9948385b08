/*
 * Keeps the player's editable local levels in a per-account "local" folder, one subfolder per
 * level id. On login it makes sure that folder exists and rebuilds an in-memory map from folder
 * name to LevelInfo; lookup, rename and name checks consult only this map, so they work only after
 * login. CreateLevel copies a template folder and makes the new level current, and the Save
 * methods write info, stage, player and edit data as JSON while updating the current-level fields
 * inherited from LevelHandlerBase. GetLevelBytes zips a level folder in memory, with entry names
 * relative to that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Script.Manager.Config;
using Script.Manager.Level.LevelLoader;
using Script.Module.Account;
using UgcCore.Utils;

namespace Script.Manager.Level
{
    public class LocalLevelHandler : LevelHandlerBase
    {
        private const string DIRECTIONARY = "local";
        public const string LEVEL_EDIT_FILE_NAME = "edit.ule";
        private const string TEMP_FILE_NAME = "~data.tmp";

        /// <summary>
        /// Loaded entries are keyed by folder name and added ones by LevelInfo.Id. CreateLevel
        /// names the folder after the Id, so both keys agree for levels made here.
        /// </summary>
        private Dictionary<string, LevelInfo> _levelInfoDictionary;
        /// <summary>
        /// Holds the edit data of the current level, set by LoadLevelData and SaveLevelEditData.
        /// </summary>
        public LevelEditData _levelEditData;

        protected override void OnLoginSuccess()
        {
            base.OnLoginSuccess();
            // Replaces the root the base set: for the account id "42" the root becomes
            // GetLevelFilePath of "42" combined with "local".
            _levelDirectoryRootPath = GameConfigData.GetLevelFilePath(Path.Combine(_gameManager.GetModule<AccountModule>().GetId(), DIRECTIONARY));
            // The folder is created here because CreateLevelFileList lists its subfolders, and
            // listing a missing directory throws.
            if (!Directory.Exists(_levelDirectoryRootPath))
            {
                Directory.CreateDirectory(_levelDirectoryRootPath);
            }

            CreateLevelFileList();
        }

        private void CreateLevelFileList()
        {
            // The map is rebuilt from scratch on each login, so entries from an earlier account do
            // not carry over.
            _levelInfoDictionary = new Dictionary<string, LevelInfo>();
            var directory = new DirectoryInfo(_levelDirectoryRootPath).GetDirectories();
            foreach (var directoryInfo in directory)
            {
                var infoPath = Path.Combine(directoryInfo.FullName, LEVEL_INFO_FILE_NAME);
                // Folders with no info file, with JSON that fails to parse, or with JSON that
                // yields null are left out of the map but stay on disk.
                if (File.Exists(infoPath))
                {
                    var levelInfo = File.ReadAllText(infoPath);
                    try
                    {
                        var levelInfoData = JsonConvert.DeserializeObject<LevelInfo>(levelInfo);
                        if (levelInfoData != null)
                        {
                            _levelInfoDictionary.Add(directoryInfo.Name, levelInfoData);
                        }
                    }
                    catch (Exception e)
                    {
                        // ignored
                    }
                }
            }
        }

        public override void DeleteLevel(string levelId)
        {
            base.DeleteLevel(levelId);
            // The base call removes the folder, and dropping the map entry keeps lists and name
            // checks from still reporting the level.
            if (_levelInfoDictionary.ContainsKey(levelId))
            {
                _levelInfoDictionary.Remove(levelId);
            }
        }

        /// <summary>
        /// 创建关卡
        /// </summary>
        public bool CreateLevel(LevelInfo levelInfo,bool createNew = true)
        {
            if (levelInfo == null)
            {
                return false;
            }

            // The current level is set before any disk work, so it points at the new level even
            // when the copy below fails.
            _info = levelInfo;
            LevelId = levelInfo.Id;
            var targetDir = GetLevelDirectoryPath(levelInfo.Id);
            // When createNew is false, an existing folder is reused as is. Otherwise it is deleted
            // with all its contents and rebuilt from the template, and a failed delete returns
            // false.
            if (IsLevelDirectoryExist(levelInfo.Id))
            {
                if (!createNew) return true;
                try
                {
                    Directory.Delete(targetDir, true);
                }
                catch (Exception e)
                {
                    return false;
                }
            }

            try
            {
                SystemUtil.CopyDirectory(GameConfigData.GetLevelTempletePath(),targetDir);
                // AddLevelInfo writes info.uli into the freshly copied folder, overwriting any
                // info file the template carried.
                AddLevelInfo(levelInfo);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// 添加新关卡信息
        /// </summary>
        public void AddLevelInfo(LevelInfo levelInfo)
        {
            if (levelInfo == null)
            {
                return;
            }

            // An existing entry is removed first because Dictionary.Add throws on a duplicate key.
            var targetInfo = GetLevelInfo(levelInfo.Id);
            if (targetInfo != null)
            {
                _levelInfoDictionary.Remove(targetInfo.Id);
            }

            _levelInfoDictionary.Add(levelInfo.Id, levelInfo);
            SaveLevelInfo(levelInfo);
        }

        public override LevelInfo GetLevelInfo(string id)
        {
            // Looks only at the in-memory map and never at disk, so an unknown id gives null.
            _levelInfoDictionary.TryGetValue(id, out var levelInfo);
            return levelInfo;
        }

        public Dictionary<string, LevelInfo> GetAllLevelInfo()
        {
            // Returns the live map, so any change a caller makes alters the cache directly.
            return _levelInfoDictionary;
        }

        public List<string> GetLevelFileList()
        {
            var fileList = new List<string>();
            foreach (var levelInfo in _levelInfoDictionary.Values)
            {
                fileList.Add(levelInfo.Name);
            }

            return fileList;
        }

        /// <summary>
        /// 重命名
        /// </summary>
        public bool Rename(string levelId, string levelName)
        {
            // The trimmed name is stored, and HasLevelFileName also trims before comparing. The
            // cached object is changed in place and then saved.
            levelName = levelName.Trim();
            var targetInfo = GetLevelInfo(levelId);
            if (targetInfo == null)
            {
                return false;
            }

            targetInfo.Name = levelName;
            return SaveLevelInfo(targetInfo);
        }

        public void Save()
        {
            // Info is saved under its own Id while the other three parts use LevelId; CreateLevel
            // sets both from the same LevelInfo.
            SaveLevelInfo(_info);
            SaveLevelStageData(LevelId, _stageData);
            SaveLevelPlayerData(LevelId, _playerData);
            SaveLevelEditData(LevelId, _levelEditData);
        }

        public bool SaveLevelInfo(LevelInfo levelInfo)
        {
            // Unlike SaveLevelFile, this does not check that the folder exists. A missing folder
            // makes the write throw, which SaveLevelStringData turns into false after the map has
            // already been updated.
            var targetInfo = GetLevelInfo(levelInfo.Id);
            if (targetInfo != null)
            {
                _levelInfoDictionary.Remove(targetInfo.Id);
            }

            _levelInfoDictionary.Add(levelInfo.Id, levelInfo);
            return SaveLevelStringData(GetLevelFile(levelInfo.Id, LEVEL_INFO_FILE_NAME), levelInfo);
        }

        public bool SaveLevelStageData(string localId, LevelStageData levelStageData)
        {
            // The field is updated before writing, so the in-memory copy changes even if the write
            // fails.
            _stageData = levelStageData;
            return SaveLevelStringData(GetLevelFile(localId, LEVEL_STAGE_FILE_NAME), levelStageData);
        }

        public bool SaveLevelEditData(string localId, LevelEditData levelEditData)
        {
            _levelEditData = levelEditData;
            // LastEditTime is stamped just before serializing, so the file records when it was
            // saved.
            _levelEditData.LastEditTime = TimeUtil.GetTimeStamp();
            return SaveLevelStringData(GetLevelFile(localId, LEVEL_EDIT_FILE_NAME), levelEditData);
        }

        public bool SaveLevelPlayerData(string localId, LevelPlayerData levelPlayerData)
        {
            _playerData = levelPlayerData;
            return SaveLevelStringData(GetLevelFile(localId, LEVEL_PLAYER_FILE_NAME), levelPlayerData);
        }

        private bool SaveLevelStringData(string path, object levelStageData)
        {
            if (levelStageData == null)
            {
                return false;
            }

            try
            {
                var levelStageDataJson = JsonConvert.SerializeObject(levelStageData);
                File.WriteAllText(path, levelStageDataJson);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public LevelEditData GetLevelEditData(string levelId)
        {
            // Reads edit.ule from disk, whereas the overload below returns the cached copy without
            // touching disk.
            return GetLevelDataFromFileName<LevelEditData>(levelId, LEVEL_EDIT_FILE_NAME);
        }

        public LevelEditData GetLevelEditData()
        {
            return _levelEditData;
        }

        public byte[] GetLevelBytes(string levelInfoId)
        {
            // Null means the level folder does not exist.
            if (IsLevelDirectoryExist(levelInfoId))
            {
                return CompressLevelDirectory(levelInfoId);
            }

            return null;
        }

        private byte[] CompressLevelDirectory(string id)
        {
            var outputStream = new MemoryStream();
            
            var zipStream = new ZipOutputStream(outputStream);
            // SharpZipLib levels run from 0, which only stores, to 9, which compresses most; 6 is
            // a middle setting.
            zipStream.SetLevel(6);
            Compress(GetLevelDirectoryPath(id),GetLevelDirectoryPath(id),zipStream);
            // Finish writes the zip's central directory. Close also closes the MemoryStream, but
            // ToArray still returns its contents after closing.
            zipStream.Finish();
            zipStream.Close();
           
            return outputStream.ToArray();
        }

        private void Compress(string root, string source, ZipOutputStream zipStream)
        {
            foreach (var fileName in Directory.GetFiles(source))
            {
                // Strips the root and its separator: the root "L/abc" and the file
                // "L/abc/sub/data.uld" give the entry "sub/data.uld", using the platform's
                // separator.
                var file = fileName.Substring(root.Length + 1);
                using (var fs = File.OpenRead(fileName))
                {
                    var buffer = new byte[4096];
                    var entry = new ZipEntry(file){DateTime = DateTime.Now};
                    zipStream.PutNextEntry(entry);
                    int inputByteCount;
                    // The loop ends when Read returns 0, and that last zero-length write adds
                    // nothing.
                    do
                    {
                        inputByteCount = fs.Read(buffer, 0, buffer.Length);
                        zipStream.Write(buffer, 0, inputByteCount);
                    } while (inputByteCount > 0);
                }
            }

            foreach (var directory in Directory.GetDirectories(source))
            {
                // The trailing slash marks a directory entry, so empty subfolders also survive.
                // Each such entry precedes the files inside it, which
                // RemoteLevelHandler.Decompress needs because it creates no parent folders for
                // files.
                var entry = new ZipEntry(directory.Substring(root.Length + 1) + "/"){DateTime = DateTime.Now};
                zipStream.PutNextEntry(entry);
                Compress(root,directory, zipStream);
            }
        }

        public LevelStageData GetTempLevelData(string levelId)
        {
            return default;
        }

        public void DeleteTemp(string levelId)
        {
            
        }

        public bool HasLevelFileName(string levelName)
        {
            foreach (var levelInfo in _levelInfoDictionary.Values)
            {
                // The comparison is exact and case-sensitive against the trimmed input.
                if (levelInfo.Name.Equals(levelName.Trim()))
                {
                    return true;
                }
            }

            return false;
        }
        
        public override void LoadLevelData(string id)
        {
            base.LoadLevelData(id);
            // The base loads the shared parts, then the edit data is read from edit.ule; it is
            // null if that file is missing.
            _levelEditData = GetLevelEditData(id);
        }
        
        public void SaveCustomBlockData(LevelCustomBlock data)
        {
            // This goes through SaveLevelFile, so nothing is written unless the folder for LevelId
            // already exists.
            SaveLevelFile(LEVEL_CUSTOM_BLOCK,LevelId,data);
        }
    }
}
