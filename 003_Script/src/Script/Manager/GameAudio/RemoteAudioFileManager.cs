/*
 * Stores audio files in one directory, with an index file holding a JSON dictionary of
 * AudioSavedInfo entries. The constructor creates the directory and loads the index. Loading
 * re-keys entries by GetKey and recomputes resource ids for Internal and Custom entries, then
 * rewrites the file. Each file is named by its entry's GetMd5FullName, so several keys can share
 * one file, and deletion removes a file only when no remaining entry names it. The index file is
 * rewritten after each successful add and remove.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UgcCore.Enums;
using UgcCore.Utils;

namespace Script.Manager.GameAudio
{
    public class RemoteAudioFileManager
    {
        public const string AudioInfoFileName = "audio_info.info";
        private readonly string _audioInfoFilePath;
        private Dictionary<string, AudioSavedInfo> _audioInfo;
        private string _path;

        public RemoteAudioFileManager(string path)
        {
            _path = path;
            if (!Directory.Exists(_path)) Directory.CreateDirectory(_path);
            _audioInfoFilePath = Path.Combine(_path, AudioInfoFileName);
            CheckAudioInfoFile();
        }


        public string GetPath() { return _path; }


        private void CheckAudioInfoFile()
        {
            // Creates an empty index file when none exists, and closes the handle at once so the
            // read below can open it.
            if (!File.Exists(_audioInfoFilePath)) File.Create(_audioInfoFilePath).Close();
            try
            {
                if (_audioInfo == null) _audioInfo = new Dictionary<string, AudioSavedInfo>();

                // Loading replaces the in-memory index rather than merging into it.
                _audioInfo.Clear();

                var json = File.ReadAllText(_audioInfoFilePath);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    var infoDic = JsonConvert.DeserializeObject<Dictionary<string, AudioSavedInfo>>(json);
                    foreach (var pair in infoDic)
                    {
                        var info = pair.Value;
                        if (info.AudioFileType == AudioFileInfoType.Internal ||
                            info.AudioFileType == AudioFileInfoType.Custom)
                            info.AudioResourceId = -(long)CRC32.GetCRC32(info.GetKey());
                        // Entries are keyed by GetKey, not by the key stored in the JSON. If two
                        // entries produce the same key, Add throws, the catch below stops the
                        // load, and later entries and the rewrite are skipped.
                        _audioInfo.Add(info.GetKey(), pair.Value);
                    }

                    // Rewrites the index so the file holds the normalized keys and recomputed ids.
                    SaveAudioInfo();
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }


        /// <summary>
        /// 存储音频数据
        /// </summary>
        public bool SaveAudio(AudioSavedInfo fileInfo, byte[] data)
        {
            if (fileInfo == null) return false;

            // Empty content is refused, so no zero-length files are written.
            if (data.Length == 0) return false;

            var fileFullName = Path.Combine(_path, fileInfo.GetMd5FullName());

            try
            {
                // An existing file with the same name is reused, not overwritten, so identical
                // content is stored once. The bytes are written before the key check below.
                if (!File.Exists(fileFullName)) File.WriteAllBytes(fileFullName, data);
                // An already indexed key returns false and leaves the index unchanged.
                if (HasAudioByName(fileInfo.GetKey())) return false;

                _audioInfo.Add(fileInfo.GetKey(), fileInfo);
                SaveAudioInfo();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// 删除指定的音频文件
        /// </summary>
        public bool DeleteAudio(string key)
        {
            if (!HasAudioByName(key)) return false;

            var fileName = _audioInfo[key].GetMd5FullName();
            // The entry leaves memory before the disk steps. If those throw, the method returns
            // false, the entry stays removed in memory, and the index file is not rewritten.
            _audioInfo.Remove(key);

            var removeFile = true;
            // Counts remaining users of the file. Example: keys A and B both use x.mp3, so
            // deleting A keeps the file and deleting B then removes it.
            foreach (var info in _audioInfo.Values)
                if (info.GetMd5FullName() == fileName)
                    removeFile = false;

            try
            {
                if (removeFile) File.Delete(Path.Combine(_path, fileName));
                SaveAudioInfo();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 是否有这个音频文件
        /// </summary>
        public bool HasAudioByName(string key) { return _audioInfo.ContainsKey(key); }


        /// <summary>
        /// 保存音频文件的信息
        /// </summary>
        public List<AudioSavedInfo> GetAudioInfoList()
        {
            // Returns a new list, so adding to or removing from it does not change the index. The
            // entries themselves are shared.
            if (_audioInfo != null) return new List<AudioSavedInfo>(_audioInfo.Values);

            return new List<AudioSavedInfo>();
        }


        /// <summary>
        /// Serializes the whole dictionary and overwrites the file each time.
        /// </summary>
        public void SaveAudioInfo() { File.WriteAllText(_audioInfoFilePath, JsonConvert.SerializeObject(_audioInfo)); }


        public string GetAudioFileNameByAudioName(string key)
        {
            _audioInfo.TryGetValue(key, out var info);
            if (info != null) return info.GetMd5FullName();
            // Returns an empty string, not null, when the key is unknown.
            return "";
        }

        public List<string> GetAudioFileNameByMd5(string md5, string extension = "")
        {
            // The stored Md5 value is compared with the extension appended. Example: md5 "abc"
            // with ".mp3" matches a stored "abc.mp3". The method returns the entries' Names, not
            // their keys.
            var innerMd5 = md5 + extension;
            var list = new List<string>();
            foreach (var item in _audioInfo)
            {
                var saveMd5 = item.Value.Md5;
                if (saveMd5.Equals(innerMd5)) list.Add(item.Value.Name);
            }

            return list;
        }

        public AudioSavedInfo GetAudioInfoBySongName(string songName)
        {
            // Linear scan that returns the first entry whose Name matches.
            foreach (var item in _audioInfo)
                if (item.Value.Name == songName)
                    return item.Value;
            return null;
        }

        /// <summary>
        /// 根据音频文件名获取byte
        /// </summary>
        public byte[] GetAudioBytes(string fileName)
        {
            // fileName is relative to the storage directory. Returns null when the file does not
            // exist.
            var fileFullName = Path.Combine(_path, fileName);
            if (File.Exists(fileFullName)) return File.ReadAllBytes(fileFullName);
            return null;
        }


        public bool HasAudioFile(string fileName) { return File.Exists(Path.Combine(_path, fileName)); }


        public AudioSavedInfo GetAudioInfo(string key)
        {
            if (HasAudioByName(key))
                return _audioInfo[key];
            return null;
        }

        public AudioSavedInfo GetAudioInfo(long resId)
        {
            // Linear scan that returns the first entry with that resource id, or null.
            foreach (var item in _audioInfo)
                if (item.Value.AudioResourceId == resId)
                    return item.Value;
            return null;
        }
    }
}
