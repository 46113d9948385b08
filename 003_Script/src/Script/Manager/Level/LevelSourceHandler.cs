/*
 * Reads and writes a level's media files in its folder: audio as raw float files under "audio" and
 * images as raw bytes under "image". The folder comes from a level handler, either the current one
 * or one picked by LevelType. The level id falls back to the current level when it is empty. Saves
 * create a file name from IDGenerator unless an image name is given, and return the name for the
 * caller to store. Reads return null when the file is missing, and deletes skip missing files.
 */
using System.Collections.Generic;
using System.IO;
using Script.Manager.Level.LevelLoader;
using Script.Manager.Storage;
using UgcCore.Utils;

namespace Script.Manager.Level
{
    public class LevelSourceHandler
    {
        private string _folderPath;
        private string _levelId;

        public LevelSourceHandler(string levelId = "")
        {
            LevelHandlerBase levelHandler = LevelManager.GetInstance().GetLevelHandler();
            Init(levelHandler,levelId);
        }
        
        public LevelSourceHandler(LevelType type,string levelId = "")
        {
            LevelHandlerBase levelHandler = LevelManager.GetInstance().GetLevelHandlerByType(type);
            Init(levelHandler, levelId);
        }

        private void Init(LevelHandlerBase levelHandler,string levelId = "")
        {
            // A null or empty id falls back to the current level's id. The folder path is fixed
            // here, so a later level switch does not change this instance.
            _levelId = string.IsNullOrEmpty(levelId) ? LevelManager.GetInstance().GetCurrentLevelId() : levelId;
            _folderPath = levelHandler.GetLevelDirectoryPath(_levelId);
        }

        public string GetAudioDirectoryPath()
        {
            return Path.Combine(_folderPath, "audio");
        }

        public string GetImageDirectoryPath(string relativePath = "")
        {
            // An empty relativePath gives the image folder itself. Per Path.Combine, a rooted
            // relativePath replaces the folder.
            return Path.Combine(Path.Combine(_folderPath, "image"),relativePath);
        }

        /// <summary>
        /// 保存音频,保存后返回音频的名称
        /// </summary>
        public string SaveAudio(float[] data)
        {
            string audioFolder = GetAudioDirectoryPath();
            // The audio folder is created on the first save.
            if (!Directory.Exists(audioFolder))
            {
                Directory.CreateDirectory(audioFolder);
            }

            // Each new file gets a fresh generated name with the ".ula" extension. FileMode.Create
            // would overwrite a file with the same name.
            string fileName = IDGenerator.GetId() + ".ula";
            FileStream savedFile = new FileStream(Path.Combine(audioFolder, fileName), FileMode.Create);
            BinaryWriter writer = new BinaryWriter(savedFile);
            // Each float is written as 4 bytes with no header, so a clip of 1000 samples gives a
            // 4000-byte file.
            foreach (float one in data)
            {
                writer.Write(one);
            }

            writer.Flush();
            savedFile.Flush();
            writer.Close();
            savedFile.Close();
            return fileName;
        }

        public float[] GetAudio(string id)
        {
            string audioFile = Path.Combine(GetAudioDirectoryPath(), id);
            if (!File.Exists(audioFile))
            {
                return null;
            }

            FileStream file = new FileStream(audioFile, FileMode.Open);
            List<float> data = new List<float>();
            BinaryReader reader = new BinaryReader(file);
            // Only whole 4-byte floats are read, and a shorter tail is dropped. For example, a
            // 10-byte file yields 2 values.
            while (file.Length - file.Position >= sizeof(float))
            {
                data.Add(reader.ReadSingle());
            }

            reader.Close();
            file.Close();
            return data.ToArray();
        }

        /// <summary>
        /// A given file name may include subfolders, such as "a/b.ult". The folder of that path is
        /// created before writing, and the returned name stays relative to the image folder.
        /// </summary>
        public string SaveImage(byte[] data, string file = null)
        {
            string filePath = GetImageDirectoryPath();
            string fileName = string.IsNullOrEmpty(file) ? IDGenerator.GetId() + ".ult" : file;
            string dirPath = Path.GetDirectoryName(GetImageDirectoryPath(fileName));
            // No write happens when no directory can be taken from the full path; the method then
            // returns null.
            if (string.IsNullOrEmpty(dirPath))
            {
                return null;
            }

            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            File.WriteAllBytes(Path.Combine(filePath, fileName), data);
            return fileName;
        }

        public byte[] GetImage(string name)
        {
            string filePath = GetImageDirectoryPath();
            filePath = Path.Combine(filePath, name);
            if (File.Exists(filePath))
            {
                return File.ReadAllBytes(filePath);
            }

            return null;
        }

        public string GetImagePath(string name)
        {
            string filePath = GetImageDirectoryPath();
            return Path.Combine(filePath, name);
        }

        public byte[] GetCustomImage(string name)
        {
            // This checks LevelManager's current handler, not the handler this instance was built
            // with. For a local level, the image comes from the user's storage folder by name plus
            // ".ult". Otherwise it is read from this level's image folder, like GetImage, with the
            // name as given.
            if (LevelManager.GetInstance().GetLevelHandler() is LocalLevelHandler)
            {
                string path = LocalStorageManager.GetInstance().GetUserCustomImagePath(name + ".ult");
                if (File.Exists(path))
                {
                    return File.ReadAllBytes(path);
                }

                return null;
            }

            return GetImage(name);
        }

        /// <summary>
        /// A missing file is skipped without an error.
        /// </summary>
        public void DeleteImage(string name)
        {
            string filePath = GetImageDirectoryPath();
            filePath = Path.Combine(filePath, name);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// A missing file is skipped without an error.
        /// </summary>
        public void DeleteAudio(string name)
        {
            string filePath = GetAudioDirectoryPath();
            filePath = Path.Combine(filePath, name);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }
    }
}
