using System;
using System.IO;
using Script.Manager.Config;
using UgcCore.Interfaces;
using UnityEngine;

namespace Script.Module.Loading
{
    public class LocalLoader : LoadingLoader
    {
        public event Action LoadLocalComplete;
        
        public LocalLoader(ICoroutineExecutor coroutineExecutor) 
            : base(coroutineExecutor)
        {
        }

        public void Load()
        {
            string path = Path.Combine(Application.streamingAssetsPath, GetSourceFileName());
            Load(path);
        }

        protected override void LoadPackageComplete(byte[] data)
        {
            base.LoadPackageComplete(data);
            try
            {
                var fileName = GetSourceFileName();
                File.WriteAllBytes(GetTempPackPath(fileName),data);
                UnPack(GetTempPackPath(fileName),Application.persistentDataPath);
                File.Delete(GetTempPackPath(fileName));
            }
            catch (Exception)
            {
            }

            LoadLocalComplete?.Invoke();
        }

        string GetTempPackPath(string fileName)
        {
            return Path.Combine(GameConfigData.GetTempFolderPath(""), fileName);
        }

        string GetSourceFileName()
        {
            string platformStr = "pc";
#if UNITY_EDITOR
            platformStr = "pc";
#elif UNITY_ANDROID
            platformStr = "android";
#endif
            return $"parkour_game_{platformStr}.zip";
        }
    }
}
