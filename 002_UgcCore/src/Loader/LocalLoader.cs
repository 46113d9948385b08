using System;
using System.IO;
using UgcCore.Interfaces;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using Object = UnityEngine.Object;

namespace UgcCore.Loader
{
    public class LocalLoader:ILoader
    {
        private GameObject _data;
        private readonly Action<ILoader> _callback;
        public string SourcePath { get; }
        public string ErrorMessage { get; private set; }
        
        public LocalLoader(string path,Action<ILoader> callback,string rootPath = "Assets/res/prefab",params object[] loadParams)
        {
            SourcePath = Path.Combine(rootPath,path+".prefab");
            _callback = callback;
            LoaderParams = loadParams;
        }

        public object GetLoadedResource()
        {
            return _data;
        }
        public object[] LoaderParams { get; }

        public void Load()
        {
            try
            {
                #if UNITY_EDITOR
                var obj = AssetDatabase.LoadAssetAtPath<GameObject>(SourcePath);
                _data = Object.Instantiate(obj);
                _data.name = obj.name;
                #endif
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
            }
            _callback?.Invoke(this);
        }
    }
}
