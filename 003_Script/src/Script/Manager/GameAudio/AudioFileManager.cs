/*
 * Keeps a folder of audio files stored under hash-based file names, plus a JSON index,
 * audio_info.info, that maps each audio name to its AudioSavedInfo. The constructor creates the
 * folder and the index file if they are missing, then loads the index into _audioInfo. SaveAudio
 * and DeleteAudio change that dictionary and then rewrite the whole index. Several names can point
 * at one stored file, so a file is written only when it is absent and deleted only when no
 * remaining entry still uses it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UgcCore.Enums;

namespace Script.Manager.GameAudio
{
    public class AudioFileManager
    {
        public const string AudioInfoFileName = "audio_info.info";
        private readonly string _audioInfoFilePath;
        
        /// <summary>
        /// In-memory index keyed by AudioSavedInfo.Name; it is what SaveAudioInfo writes back to
        /// disk.
        /// </summary>
        private Dictionary<string, AudioSavedInfo> _audioInfo;
        private string _path;

        public AudioFileManager(string path)
        {
            _path = path;
            if (!Directory.Exists(_path))
            {
                Directory.CreateDirectory(_path);
            }
            _audioInfoFilePath = Path.Combine(_path, AudioInfoFileName);
            // Must run after _audioInfoFilePath is set, since it creates and reads that file.
            CheckAudioInfoFile();
        }

        public string GetPath()
        {
            return _path;
        }

        private void CheckAudioInfoFile()
        {
            if (!File.Exists(_audioInfoFilePath))
            {
                // An empty index file is created so the read below has a file to open; Close
                // releases the stream File.Create returns.
                File.Create(_audioInfoFilePath).Close();
            }

            try
            {
                if (_audioInfo ==null)
                {
                    _audioInfo = new Dictionary<string, AudioSavedInfo>();
                }
                // Entries are re-keyed by each value's Name rather than by the key stored in the
                // file. Any exception from reading, parsing or Add is swallowed, so loading keeps
                // whatever entries were added before it, possibly none.
                foreach (var pair in JsonConvert.DeserializeObject<Dictionary<string,AudioSavedInfo>>(File.ReadAllText(_audioInfoFilePath)))
                {
                    _audioInfo.Add(pair.Value.Name,pair.Value);
                }
            }
            catch (Exception e)
            {
            }
        }

        public bool SaveAudio(AudioSavedInfo fileInfo, byte[] data)
        {
            if (fileInfo == null)
            {
                return false;
            }

            if (data.Length == 0)
            {
                return false;
            }
            var dataPath = Path.Combine(_path, fileInfo.GetMd5FullName());
            try
            {
                // The data file is named by its hash, so identical content saved under another
                // name reuses the existing file instead of rewriting it.
                if (!File.Exists(dataPath))
                {
                    File.WriteAllBytes(dataPath,data);
                    
                }
                // A name already in the index is rejected; the existing entry is not replaced.
                if (HasAudioByName(fileInfo.Name))
                {
                    return false;
                }

                _audioInfo.Add(fileInfo.Name,fileInfo);
                // The index is persisted right after each successful add.
                SaveAudioInfo();
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool DeleteAudio(string name)
        {
            
            if (!HasAudioByName(name))
            {
                return false;
            }
            var path = _audioInfo[name].GetMd5FullName();
            _audioInfo.Remove(name);
            bool removeFile = true;
            // Scans the remaining entries for the same hash file name. For example, if names A and
            // B share one file, deleting A keeps the file and deleting B afterwards removes it.
            foreach (var info in _audioInfo.Values)
            {
                if (info.GetMd5FullName() == path)
                {
                    removeFile = false;
                }
            }
            
            
            try
            {
                if (removeFile)
                {
                    File.Delete(Path.Combine(_path, path));
                }
                SaveAudioInfo();
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public bool HasAudioByName(string fileName)
        {
            // Lookup uses the name as given, like Add, the indexer and TryGetValue.
            return _audioInfo.ContainsKey(fileName);
        }
        
        public List<AudioSavedInfo> GetAudioInfoList()
        {
            // Returns a new list, so callers can change it without touching the index.
            return _audioInfo!=null?new List<AudioSavedInfo>(_audioInfo.Values):new List<AudioSavedInfo>();
        }

        public void SaveAudioInfo()
        {
            // Rewrites the whole index each time; code that changes _audioInfo must call this to
            // keep the file in step.
            File.WriteAllText(_audioInfoFilePath, JsonConvert.SerializeObject(_audioInfo));
        }

        public string GetAudioFileNameByAudioName(string fileName)
        {
            // Three outcomes: null for a null or empty name, an empty string for a name not in the
            // index, otherwise the stored hash file name.
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
                
            }
            _audioInfo.TryGetValue(fileName, out var info);
            if (info != null)
            {
                return info.GetMd5FullName();
            }
            return "";
        }
        
        
        public List<string> GetAudioFileNameByMd5(string md5, string extension = "")
        {
            var name = md5 + extension;
            List<string> list = new List<string>();
            foreach (var pair in _audioInfo)
            {
                // Compares each entry's Md5 against md5 plus extension, so md5 "ab" with extension
                // ".wav" matches only an Md5 of "ab.wav". Every name sharing that value is
                // returned, or an empty list.
                if (pair.Value.Md5.Equals(name))
                {
                    list.Add(pair.Value.Name);
                }
            }
            return list;
        }

        /// <summary>
        /// 获取音频数据
        /// 返回空则表示删除了该文件或因某些原因无法访问
        /// </summary>
        public byte[] GetAudioBytes(string fileName)
        {
            // fileName is a file name inside the folder, such as the hash name from
            // GetAudioFileNameByAudioName, not an audio name from the index.
            var path = Path.Combine(_path, fileName);
            if (File.Exists(path))
            {
                return File.ReadAllBytes(path);
            }

            return null;
        }

        public AudioSavedInfo GetAudioInfo(string orginalFileName)
        {
            // Returns null when the name is not in the index.
            if (HasAudioByName(orginalFileName))
            {
                return _audioInfo[orginalFileName];
            }

            return null;
        }
    }
}
