/*
 * A singleton that owns each account's files on disk, plus a few login values kept in PlayerPrefs.
 * When the game modules are initialized, it creates the initializer and the user-data root
 * directory, and subscribes to the account module's login event. On login it creates the account
 * directory with image and audio subfolders, then runs the initializer. Every path is built from
 * the current account id through GetUserDirectory, so each file call goes to whichever account is
 * logged in at that moment. User data is stored as JSON through Newtonsoft.Json, audio as raw
 * floats and images as raw bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Manager.Storage.UserStorage;
using Script.Module;
using Script.Module.Account;
using Script.Module.Stage;
using Script.Module.Stage.StageBackground;
using UgcCore.Utils;
using UnityEngine;

namespace Script.Manager.Storage
{
    public class LocalStorageManager : ManagerBase
    {
        /// <summary>
        /// The instance is created when the type is first used. The ManagerBase constructor
        /// therefore subscribes it to the GameManager's events at that point.
        /// </summary>
        private static readonly LocalStorageManager _instance = new LocalStorageManager();
        private LocalStorageInitializer _localStorageInitializer;
        
        public static LocalStorageManager GetInstance()
        {
            return _instance;
        }

        private LocalStorageManager()
        {
        }
        
        /// <summary>
        /// _localStorageInitializer stays null until this hook fires, and OnLoginSuccess uses it. A
        /// login completing before module initialization would therefore fail.
        /// </summary>
        protected override void OnGameModuleInited()
        {
            _localStorageInitializer = new LocalStorageInitializer();
            if (!Directory.Exists(GameConfigData.GetUserDataPath("")))
            {
                Directory.CreateDirectory(GameConfigData.GetUserDataPath(""));
            }
            GetModule<AccountModule>().LoginSuccessedEvent += OnLoginSuccess;
        }

        /// <summary>
        /// The directories are created first because the initializers check for files and write
        /// them inside these directories.
        /// </summary>
        private void OnLoginSuccess()
        {
            CreateUserDirectory();
            _localStorageInitializer.InitLocalFile();
        }
        
        private void CreateUserDirectory()
        {
            string directory = GetUserDirectory();
            if(!Directory.Exists(directory))                
                Directory.CreateDirectory(directory);
            string imageDirectory = GetUserImagePath();
            if (!Directory.Exists(imageDirectory))
            {
                Directory.CreateDirectory(imageDirectory);
            }
            string audioDirectory = GetUserAudioPath();
            if (!Directory.Exists(audioDirectory))
            {
                Directory.CreateDirectory(audioDirectory);
            }
        }

        /// <summary>
        /// The path is recomputed on every call from the AccountModule's current id and is not
        /// cached.
        /// </summary>
        public string GetUserDirectory()
        {
            return GameConfigData.GetUserDataPath(GetModule<AccountModule>().GetId());
        }

        /// <summary>
        /// A missing file returns an empty string instead of throwing.
        /// </summary>
        public string GetUserDataString(string fileName)
        {
            string fileFullPath = Path.Combine(GetUserDirectory(), fileName);
            if (!File.Exists(fileFullPath))
            {
                return "";
            }

            return File.ReadAllText(fileFullPath);
        }
        /// <summary>
        /// Never returns null. Empty text gives new T(). So does any exception from deserializing
        /// or from OnAfterDeserialize, including one caused by a null result, so a corrupt file
        /// reads as a fresh default object.
        /// </summary>
        public T GetUserData<T>(string fileName) where T : UserStorageData,new()
        {
            string text = GetUserDataString(fileName);
            if (string.IsNullOrEmpty(text))
            {
                return new T();
            }

            T result;
            try
            {
                result = JsonConvert.DeserializeObject<T>(text);
                result.OnAfterDeserialize();
            }
            catch (Exception e)
            {
                return new T();
            }

            return result;
        }

        public void DeleteUserData(string fileName)
        {
            string fileFullPath = Path.Combine(GetUserDirectory(), fileName);
            if(File.Exists(fileFullPath))
                File.Delete(fileFullPath);
        }

        /// <summary>
        /// Only the current account's directory is checked.
        /// </summary>
        public bool IsUserDataExisted(string fileName)
        {
            string fileFullPath = Path.Combine(GetUserDirectory(), fileName);
            return File.Exists(fileFullPath);
        }

        /// <summary>
        /// Deletes the named file in every subdirectory of the user-data root. File.Delete does
        /// nothing when the file itself is absent.
        /// </summary>
        public void DeleteAllUserData(string fileName)
        {
            if(!Directory.Exists(GameConfigData.GetUserDataPath("")))
                return;

            foreach (var userFile in new DirectoryInfo(GameConfigData.GetUserDataPath("")).GetDirectories())
            {
                string fileFullPath = Path.Combine(userFile.FullName, fileName);
                File.Delete(fileFullPath);
            }
        }

        /// <summary>
        /// Calls OnBeforeSerialize first so the object can prepare its fields, then overwrites the
        /// file with JSON, skipping reference loops. Any failure, such as a missing user directory,
        /// is only logged, and callers get no signal that the save failed.
        /// </summary>
        public void SaveUserData(string fileName,UnityEngine.ISerializationCallbackReceiver storageData)
        {
            try
            {
                storageData.OnBeforeSerialize();
                var jsonSetting = new JsonSerializerSettings()
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                string text = JsonConvert.SerializeObject(storageData, jsonSetting);
                File.WriteAllText(Path.Combine(GetUserDirectory(), fileName), text);
                
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Without a file name this returns the image folder itself, which CreateUserDirectory and
        /// SaveUserImage rely on.
        /// </summary>
        public string GetUserImagePath(string fileName = "")
        {
            return Path.Combine(Path.Combine(GetUserDirectory(),"image"), fileName);
        }
        /// <summary>
        /// The custom, Bullet and icon folders are nested under the image folder, and
        /// CreateUserDirectory does not create them.
        /// </summary>
        public string GetUserCustomImagePath(string fileName = "")
        {
            return Path.Combine(Path.Combine(GetUserDirectory(),"image/custom"), fileName);
        }
        
        public string GetUserCustomImageBulletPath(string fileName = "")
        {
            return Path.Combine(Path.Combine(GetUserDirectory(),"image/custom/Bullet"), fileName);
        }

        public string GetUserCustomImageIconPath(string fileName = "")
        {
            return Path.Combine(Path.Combine(GetUserDirectory(),"image/custom/icon"), fileName);
        }
        public string GetUserAudioPath(string fileName = "")
        {
            return Path.Combine(Path.Combine(GetUserDirectory(),"audio"), fileName);
        }
        
        /// <summary>
        /// Each sample is written as a 4-byte float, so 1000 samples make a 4000-byte file. A
        /// generated name ends in .ula. FileMode.CreateNew throws if the file already exists, so an
        /// assigned name that is already on disk fails instead of being overwritten.
        /// </summary>
        public string SaveAudio(float[] data,string assignedFileName = null)
        {
            string audioDirectory = GetUserAudioPath();
            if(!Directory.Exists(audioDirectory))
                Directory.CreateDirectory(audioDirectory);
            string fileName = String.IsNullOrEmpty(assignedFileName) ? IDGenerator.GetId() + ".ula" : assignedFileName;
            FileStream fileStream = new FileStream(Path.Combine(audioDirectory,fileName), FileMode.CreateNew);
            BinaryWriter binaryWriter = new BinaryWriter(fileStream);
            foreach(var item in data)
            {
                binaryWriter.Write(item);
            }
            binaryWriter.Flush();
            fileStream.Flush();
            binaryWriter.Close();
            fileStream.Close();
            return fileName;
        }
        
        /// <summary>
        /// Returns null for a missing file. Floats are read while at least four bytes remain, so
        /// trailing partial bytes are dropped; for example, a 4002-byte file yields 1000 samples.
        /// </summary>
        public float[] GetAudio(string fileName)
        {
            string filePath = Path.Combine(GetUserAudioPath(), fileName);
            if(!File.Exists(filePath))
                return null;
            FileStream fileStream = new FileStream(filePath, FileMode.Open);
            List<float> data = new List<float>();
            BinaryReader binaryReader = new BinaryReader(fileStream);
            while (fileStream.Position + sizeof(float) <= fileStream.Length)
            {
                data.Add((binaryReader.ReadSingle()));
            }
            binaryReader.Close();
            fileStream.Close();
            return data.ToArray();
        }

        public string GetLastLoginAccountId()
        {
            return PlayerPrefs.GetString("lastAccount");
        }

        public AccountLoginType GetLastLoginType()
        {
            // Returns -1 cast to AccountLoginType when no type has been stored.
            return (AccountLoginType)  PlayerPrefs.GetInt("lastType",-1);
        }
        /// <summary>
        /// Unlike SaveAudio, this overwrites an existing file of the same name. A generated name
        /// ends in .ult.
        /// </summary>
        public string SaveUserImage(byte[] data,string assignedFileName = null)
        {
            string imageDirectory = GetUserImagePath();
            if(!Directory.Exists(imageDirectory))
                Directory.CreateDirectory(imageDirectory);
            string fileName = String.IsNullOrEmpty(assignedFileName)?IDGenerator.GetId() + ".ult" : assignedFileName;
            imageDirectory = GetUserImagePath(fileName);
            File.WriteAllBytes(imageDirectory,data);
            return fileName;
        }
        
        public byte[] GetUserImage(string fileName)
        {
            string imageDirectory = GetUserImagePath();
            string filePath = Path.Combine(imageDirectory,fileName);
            if(!File.Exists(filePath))
                return null;
            return File.ReadAllBytes(filePath);
        }

        public void SetLastLoginType( AccountLoginType type)
        {
            
            PlayerPrefs.SetInt("lastType",(int)type);
        }
        #region internallyAccount
 
        /// <summary>
        /// Uses its own key, separate from lastType, so the two login types are stored
        /// independently.
        /// </summary>
        public void SetLastInternallyLoginType( AccountLoginType type)
        {
            PlayerPrefs.SetInt("lastInternallyType", (int)type);
        }
        public AccountLoginType GetLastInternallyLoginType()
        {
            return (AccountLoginType)PlayerPrefs.GetInt("lastInternallyType", -1);
        }
        #endregion
        

        /// <summary>
        /// Null or empty input keeps the previously stored value. Otherwise the value is trimmed
        /// before it is stored.
        /// </summary>
        public void SetLastLoginAccountId(string lastAccount)
        {
            if(string.IsNullOrEmpty(lastAccount))
                return;
            PlayerPrefs.SetString("lastAccount",lastAccount.Trim());
        }
        
        public string GetLastLoginPassword()
        {
            return PlayerPrefs.GetString("lastAccountPassword");
        }
        
        /// <summary>
        /// Same rule as the account id: empty input is ignored and stored values are trimmed.
        /// </summary>
        public void SetLastLoginPassword(string lastAccountPassword)
        {
            if(string.IsNullOrEmpty(lastAccountPassword))
                return;
            PlayerPrefs.SetString("lastAccountPassword",lastAccountPassword.Trim());
        }

        public void DeleteUserImage(string fileName)
        {
            string filePath = GetUserImagePath(fileName);
            if(File.Exists(filePath))
                File.Delete(filePath);
        }

        public void DeleteUserAudio(string fileName)
        {
            string filePath = GetUserAudioPath(fileName);
            if(File.Exists(filePath))
                File.Delete(filePath);
        }

        public bool IsAudioExist(string fileName)
        {
            return File.Exists(GetUserAudioPath(fileName));
        }
    }
}
