/*
 * Unpacks levels received as zip bytes into per-level folders under a "remote" subfolder of the
 * account's level root, and defines the shapes of server level data. RemoteLevelInfo mirrors a
 * server level record whose commonStr and gameCommonStr fields hold nested JSON, decoded on demand
 * into RemoteLevelUserData and LevelExtraInfo. SaveRemoteLevel unpacks through Decompress, then
 * reads back the level's info file, stamps it with the download id and writes it again. Decompress
 * skips any entry whose resolved path falls outside the target folder.
 */
using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Script.Manager.Level.LevelLoader;
using UnityEngine;

namespace Script.Manager.Level
{
    /// <summary>
    /// These values are decoded from RemoteLevelInfo.gameCommonStr.
    /// </summary>
    public class LevelExtraInfo
    {
        public int SpecialRewardCount;
        public int RewardCount;
    }
    
    /// <summary>
    /// 服务器端关卡信息
    /// </summary>
    public class RemoteLevelInfo
    {
        /// <summary>
        /// Newtonsoft.Json matches these field names to JSON keys by name, so renaming a field
        /// changes which key it reads.
        /// </summary>
        public long accId;
        public string icon;
        public long id;
        public long parentId;
        public string gameName;
        public string description;
        public string creator;
        public string imageSmall;
        public string imageSmall_1;
        public string imageLarge;
        public string imageLarge_1;
        public string gameUrl;
        public string gameUrl_1;
        public int type;
        public int subType;
        public int favorite;

        /// <summary>
        /// 玩家点赞状态0无操作,1喜欢,2不喜欢
        /// </summary>
        public int voting;

        public int up;
        public int down;
        public int continueTime;
        public int userSchedule;
        public long gameNum;
        public long passNum;
        public int status;
        public string sortLabels;
        public string myLabels;
        public string musicName;
        public int difficulty;
        public int levelmode;
        public int interest;
        public string commonStr;
        public string gameCommonStr;

        public LevelExtraInfo GetCommonData()
        {
            // Null or empty text gives null, and a parse error is not caught here, unlike in
            // GetUserLevelData.
            if (!string.IsNullOrEmpty(gameCommonStr))
            {
                return JsonConvert.DeserializeObject<LevelExtraInfo>(gameCommonStr);
            }

            return null;
        }

        public RemoteLevelUserData GetUserLevelData()
        {
            // This never returns null: a null result or any exception yields a fresh object with
            // zero counts.
            try
            {
                var data = JsonConvert.DeserializeObject<RemoteLevelUserData>(commonStr);
                return data ?? new RemoteLevelUserData();
            }
            catch (Exception e)
            {
                return new RemoteLevelUserData();
            }
        }

        public void SetRemoteLevelUserData(RemoteLevelUserData userData)
        {
            // Writes the counts back as JSON text in commonStr, in the same form GetUserLevelData
            // reads.
            commonStr = JsonConvert.SerializeObject(userData);
        }
    }

    /// <summary>
    /// 服务器玩家对关卡储存的数据
    /// </summary>
    public class RemoteLevelUserData
    {
        public int GotSpecialRewardCount;
        public int GetRewardCount;
    }

    /// <inheritdoc />
    /// <summary>
    /// 远程加载的关卡存储数据
    /// </summary>
    public class RemoteLevelHandler : LevelHandlerBase
    {
        private const string REMOTE_DIRECTORY = "remote";

        protected override void OnLoginSuccess()
        {
            base.OnLoginSuccess();
            // Appends "remote" to the base root, so ".../42" becomes ".../42/remote", and
            // CheckFolder then creates it if needed.
            _levelDirectoryRootPath = Path.Combine(_levelDirectoryRootPath, REMOTE_DIRECTORY);
            CheckFolder();
        }

        private void CheckFolder()
        {
            if (!Directory.Exists(_levelDirectoryRootPath))
            {
                Directory.CreateDirectory(_levelDirectoryRootPath);
            }
        }

        /// <summary>
        /// 保存远程关卡
        /// </summary>
        /// <param name="id"></param>
        /// <param name="data"></param>
        /// <param name="isOverrideExisting">是否覆盖</param>
        public bool SaveRemoteLevel(string id, byte[] data, bool isOverrideExisting = true)
        {
            // An existing level with override off counts as success without touching files.
            // Otherwise the archive is unpacked over the old folder, replacing same-named files
            // and leaving the others.
            if (IsLevelDirectoryExist(id) && !isOverrideExisting) return true;
            var decompressResult = Decompress(data, GetLevelDirectoryPath(id));
            // This reads info.uli from the unpacked files. If the archive had no info file, the
            // result is null and the save fails.
            var remoteLevelInfo = GetLevelInfo(id);
            if (remoteLevelInfo == null) return false;
         
            // The download id is recorded in the saved info so the local copy carries its server
            // id.
            remoteLevelInfo.RemoteId = id;
            SaveLevelFile(LEVEL_INFO_FILE_NAME, id, remoteLevelInfo);
            
            // The unpack result is returned only after the info step. If unpacking failed part way
            // but info.uli was written, the info is still updated and false is returned.
            return decompressResult;
        }

        private bool Decompress(byte[] fileData, string targetPath)
        {
            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }
            
            try
            {
                var zipStream = new ZipInputStream(new MemoryStream(fileData));
                ZipEntry entry;
                while ((entry = zipStream.GetNextEntry()) != null)
                {
                    // Backslashes become slashes so that entry names written with Windows
                    // separators split into folders correctly.
                    string filePath = entry.Name.Replace('\\', '/');
                    if (entry.IsDirectory)
                    {
                        // A directory entry "sub/" gives GetDirectoryName "sub", so the folder
                        // created is target/sub.
                        var dir = Path.Combine(targetPath, Path.GetDirectoryName(filePath));
                        // Entries that resolve outside the target, such as "../x/", are skipped
                        // silently rather than failing the unpack.
                        if (!IsInsideDirectory(targetPath, dir))
                        {
                            continue;
                        }

                        if (!Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }
                    }
                    else
                    {
                        // Example: "sub/data.uld" becomes target/sub/data.uld. Parent folders are
                        // not created here, so they must come from an earlier directory entry;
                        // otherwise File.Create throws and the whole unpack returns false.
                        string outputPath = Path.Combine(Path.Combine(targetPath,Path.GetDirectoryName(filePath)), Path.GetFileName(filePath));
                        if (!IsInsideDirectory(targetPath, outputPath))
                        {
                            continue;
                        }

                        if (!string.IsNullOrEmpty(outputPath))
                        {
                            var output = File.Create(outputPath);
                            int size = (int) Mathf.Min(4096, zipStream.Length);
                            byte[] buffer = new byte[size];
                            while (true)
                            {
                                // Copies in chunks until Read returns 0 at the end of the current
                                // entry.
                                size = zipStream.Read(buffer, 0, buffer.Length);
                                if (size > 0)
                                    output.Write(buffer, 0, size);
                                else
                                    break;
                            }

                            output.Close();
                        }
                    }
                }

                // Returns true when every entry was handled without an exception; skipped outside
                // entries do not count as a failure.
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        private static bool IsInsideDirectory(string basePath, string path)
        {
            // Both paths are made absolute and stripped of trailing separators before they are
            // compared.
            var baseFull = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Requiring a separator after the base rejects siblings: with the base "/r/abc",
            // "/r/abcd/x" is outside even though it shares the prefix. The comparison is ordinal,
            // so a case difference also counts as outside.
            return full.Equals(baseFull, StringComparison.Ordinal) ||
                   full.StartsWith(baseFull + Path.DirectorySeparatorChar, StringComparison.Ordinal);
        }
    }
}
