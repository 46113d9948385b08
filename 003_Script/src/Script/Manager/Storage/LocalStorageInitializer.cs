/*
 * Creates or repairs the logged-in account's local data files. The constructor registers one
 * initializer per storage file name. InitLocalFile runs after LocalStorageManager creates the
 * account directory on login; it checks whether each file already exists and passes that flag to
 * the file's initializer. Most initializers write a default object only when the file is missing.
 * The adventure-level initializer always runs and merges saved progress with the configured level
 * list. The group-block initializer first tries to unpack a bundled zip archive into the user
 * directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Script.Config.ConfigData;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Storage.UserStorage;
using UgcCore.Utils;
using UnityEngine;

namespace Script.Manager.Storage
{
    public class LocalStorageInitializer
    {
        private readonly LocalStorageManager _localStorageManager;
        /// <summary>
        /// Keys are file names relative to the current user directory. Each value receives whether
        /// that file already exists when InitLocalFile runs.
        /// </summary>
        private readonly Dictionary<string,Action<bool>> _initialDictionary;

        public LocalStorageInitializer()
        {
            _localStorageManager = LocalStorageManager.GetInstance();
            _initialDictionary = new Dictionary<string, Action<bool>>();
            InitialList();
        }

        /// <summary>
        /// AddToList ignores a name that is already registered, so registering the same file twice
        /// keeps its first initializer.
        /// </summary>
        private void InitialList()
        {
            AddToList("adventure_level_user_data", InitUserAdventureData);
            AddToList("group_block_data",InitGroupBlockData);
            AddToList("favorites_data",InitFavourite);
            AddToList("custom_background_data",InitCustomBackgroundData);
            AddToList("used_one_time_data",InitUsedForOneTime);
        }

        /// <summary>
        /// An existing file is left untouched. Only a missing one gets a new, empty
        /// UsedOneTimeData.
        /// </summary>
        private void InitUsedForOneTime(bool hasExisted)
        {
            if (hasExisted)
            {
                return;
            }

            UsedOneTimeData usedOneTimeData = new UsedOneTimeData();
            _localStorageManager.SaveUserData("used_one_time_data", usedOneTimeData);
        }

        /// <summary>
        /// This only continues when the favorites file is missing, so GetUserData finds no text and
        /// returns a new FavoritesUserData. Each of its entries whose SrcId matches a configured
        /// custom page gets that page's Thumb. Saving the result then creates the file.
        /// </summary>
        private void InitFavourite(bool hasExisted)
        {
            if (hasExisted)
            {
                return;
            }

            CustomEditSourceListData customEditSourceListData =
                DataConfigManager.GetInstance().GetConfigData<CustomEditSourceListData>(
                    "edit_source_custom_page_list");
            FavoritesUserData favoritesUserData = LocalStorageManager.GetInstance()
                .GetUserData<FavoritesUserData>("favorites_data");
            foreach (EditSourcePageItemData item in favoritesUserData.datas)
            {
                // Entries with no matching custom page keep their own Thumb.
                if (customEditSourceListData.GetCustomDataBySrcId(item.SrcId) != null)
                {
                    item.Thumb = customEditSourceListData.GetCustomDataBySrcId(item.SrcId).Thumb;
                }
            }
            LocalStorageManager.GetInstance().SaveUserData("favorites_data",favoritesUserData);
        }

        /// <summary>
        /// When the file is missing there are two outcomes. If the built-in init_lib archive
        /// exists, it is unpacked into the user directory, and a default GroupBlockUserData is
        /// written only if unpacking reports failure. Without the archive, the default is written
        /// directly.
        /// </summary>
        private void InitGroupBlockData(bool hasExisted)
        {
            if (hasExisted)
            {
                return;
            }

            string initLibPath = GameConfigData.GetBuildinPath("init_lib");
            string savePath = _localStorageManager.GetUserDirectory();
            if (File.Exists(initLibPath))
            {
                // If reading the archive throws, the exception is swallowed and nothing is
                // written. The file then still counts as missing on the next login, so this path
                // runs again.
                try
                {
                    byte[] compressBytes = File.ReadAllBytes(initLibPath);
                    // Files that Decompress extracted before it failed stay on disk. Saving the
                    // default overwrites group_block_data itself.
                    if (!Decompress(compressBytes,savePath))
                    {
                        GroupBlockUserData groupBlockData = new GroupBlockUserData();
                        _localStorageManager.SaveUserData("group_block_data",groupBlockData);
                    }
                }
                catch (Exception e)
                {
                }
            }
            else
            {
                GroupBlockUserData groupBlockData = new GroupBlockUserData();
                _localStorageManager.SaveUserData("group_block_data",groupBlockData);
            }
            
        }
        /// <summary>
        /// Extracts every entry of an in-memory zip archive under targetPath using SharpZipLib,
        /// creating targetPath and any directory entries as needed. It returns true once the whole
        /// archive is read and false if any step throws.
        /// </summary>
        private bool Decompress(byte[] fileData, string targetPath)
        {
            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }
            try
            {
                using (ICSharpCode.SharpZipLib.Zip.ZipInputStream s = new
                    ICSharpCode.SharpZipLib.Zip.ZipInputStream(new MemoryStream(fileData)))
                {

                    ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;
                    // GetNextEntry moves the stream to the entry's data. The Read calls below then
                    // return only that entry's bytes, until they return 0.
                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        if (theEntry.IsDirectory)
                        {
                            string directoryName = Path.Combine(targetPath, Path.GetDirectoryName(theEntry.Name));
                            if (!Directory.Exists(directoryName))
                            {
                                Directory.CreateDirectory(directoryName);
                            }
                            continue;
                        }

                        // Entry paths keep their folders under targetPath. For example, the entry
                        // a/b.json is written to targetPath/a/b.json.
                        string directoryPath = Path.Combine(targetPath, Path.GetDirectoryName(theEntry.Name));
                        string fileName = Path.Combine(directoryPath, Path.GetFileName(theEntry.Name));
                        if (fileName != string.Empty)
                        {
                            FileStream streamWriter = File.Create(fileName);
                            // The buffer size is the smaller of 4096 and s.Length. When that is 0,
                            // Read is asked for nothing, returns 0, and the entry becomes an empty
                            // file.
                            int size = (int)Mathf.Min(4096, s.Length);
                            byte[] data = new byte[size];
                            while (true)
                            {
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }

                            streamWriter.Close();
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// A duplicate key returns early instead of letting Dictionary.Add throw.
        /// </summary>
        private void AddToList(string filePath, Action<bool> initFunction)
        {
            if (_initialDictionary.ContainsKey(filePath))
            {
                return;
            }
            _initialDictionary.Add(filePath,initFunction);
        }

        /// <summary>
        /// Paths come from the current account id, so this must run after login and after the user
        /// directory exists.
        /// </summary>
        public void InitLocalFile()
        {
            foreach (var item in _initialDictionary)
            {
                bool hasExisted = _localStorageManager.IsUserDataExisted(item.Key);
                item.Value.Invoke(hasExisted);
                
            }
            
        }

        /// <summary>
        /// When edit_source_file is missing, copies the configured source list from
        /// edit_source_page_list into a new EditSourcePageListUserData and saves it.
        /// </summary>
        private void InitUserDirectory(bool hasExisted)
        {
            if (hasExisted)
            {
                return;
            }
            
            // 自定义关卡文件目录
            EditSourcePageListUserData editSourceFileData = new EditSourcePageListUserData();
            EditSourcePageListData editSourcePageListData =
                DataConfigManager.GetInstance().GetConfigData<EditSourcePageListData>(
                    "edit_source_page_list");
            editSourceFileData.SourceList = editSourcePageListData.SourceList;
            _localStorageManager.SaveUserData("edit_source_file",editSourceFileData);
        }

        private void InitCustomBackgroundData(bool hasExisted)
        {
            // A missing file is seeded with an empty background list, so later reads get a list
            // instead of null.
            if (!hasExisted)
            {
                CustomBackgroundData initData = new CustomBackgroundData();
                initData.Datas = new List<Module.Stage.StageBackground.BackgroundInfo>();
                _localStorageManager.SaveUserData( "custom_background_data", initData);
            }
        }

        /// <summary>
        /// Runs whatever hasExisted says, and checks the file path itself. A missing file gets the
        /// configured list saved as is. Otherwise a new list is built index by index from the
        /// config. A saved entry is kept only when both its Id and LevelId match the config entry
        /// at the same index. Any mismatch, or an index past the end of the saved list, takes the
        /// config entry. Example: saved [1/10, 2/20] against config [1/10, 2/21, 3/30] keeps the
        /// first, takes the config for the second, appends the third and saves.
        /// </summary>
        private void InitUserAdventureData(bool hasExisted)
        {
            AdventureLevelConfigData jsonData =
                DataConfigManager.GetInstance().GetConfigData<AdventureLevelConfigData>(
                    "adventure_level_list_data");

            AdventureLevelListUserData initData = new AdventureLevelListUserData();
            initData.Datas = new List<AdventureLevelData>();
            bool isChanged = false;
            if (!File.Exists(Path.Combine(_localStorageManager.GetUserDirectory(),
                    "adventure_level_user_data")))
            {
                // This assigns the config's own list object to initData, not a copy.
                initData.Datas = jsonData.Datas;
                _localStorageManager.SaveUserData("adventure_level_user_data", initData);

                return;
            }
            AdventureLevelListUserData data =
                _localStorageManager.GetUserData<AdventureLevelListUserData>("adventure_level_user_data");
            if (data==null)
            {
                data = new AdventureLevelListUserData();
            }

            // A freshly constructed AdventureLevelListUserData has no list, and that is what
            // GetUserData returns for empty or unreadable text. An empty list makes every config
            // entry count as new.
            if (data.Datas == null)
            {
                data.Datas = new List<AdventureLevelData>();
            }
            for (int i = 0; i < jsonData.Datas.Count; i++)
            {
                if (i >= data.Datas.Count)
                {
                    initData.Datas.Add(jsonData.Datas[i]);
                    isChanged = true;
                    continue;
                }
                if (data.Datas[i].Id == jsonData.Datas[i].Id )
                {
                    if ( data.Datas[i].LevelId == jsonData.Datas[i].LevelId)
                    {
                        initData.Datas.Add(data.Datas[i]);
                    }
                    else
                    {
                        initData.Datas.Add(jsonData.Datas[i]);
                        isChanged = true;
                    }
                }
                else
                {
                    initData.Datas.Add(jsonData.Datas[i]);
                    isChanged = true;
                }
            }
            // The file is rewritten only when at least one config entry replaced or extended the
            // saved data.
            if (isChanged)
            {
                _localStorageManager.SaveUserData("adventure_level_user_data",initData);
            }
        }
    }
}
