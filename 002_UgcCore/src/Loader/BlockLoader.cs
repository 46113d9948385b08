/*
 * Loads a named asset from a shared block bundle synchronously and reports the outcome through the
 * callback.
 */
using System;
using UnityEngine;
using System.IO;
using UgcCore.GameApplicationCore;
using UgcCore.Interfaces;
using Object = UnityEngine.Object;

namespace UgcCore.Loader
{
    public class BlockLoader:ILoader
    {
        public string SourcePath { get; }
        public string ErrorMessage { get; private set; }
     
        private readonly string _rootPath;
        private readonly Action<ILoader> _callback;
        private object _loadedObject;

        /// <summary>
        /// This field is static, so the first successful Load opens rootPath/block_root once and
        /// every later loader reuses it, whatever rootPath that loader was given.
        /// </summary>
        private static AssetBundle _mainBundle;

        public BlockLoader(string rootPath,string sourcePath, Action<ILoader> callback = null, params object[] loadParams)
        {
            SourcePath = sourcePath;
            _rootPath = rootPath;
            _callback = callback;
            LoaderParams = loadParams;
        }
        
        public void Load()
        {
            if (_mainBundle == null)
            {
                _mainBundle = AssetBundle.LoadFromFile(Path.Combine(_rootPath, "block_root"));
                if (_mainBundle == null)
                {
                    // The callback still runs on failure; callers must check ErrorMessage and will
                    // get a null resource.
                    ErrorMessage = "load package is null:" + SourcePath;
                    DispatchEvent();
                    return;
                }
            }
            // SourcePath is used as the asset name inside the bundle; no error message is set if
            // the lookup returns nothing.
            _loadedObject = _mainBundle.LoadAsset(SourcePath);
            DispatchEvent();
        }

        private void DispatchEvent()
        {
            _callback?.Invoke(this);
        }

        public object GetLoadedResource()
        {
            return _loadedObject;
        }

        public object[] LoaderParams { get; }
    }
}
