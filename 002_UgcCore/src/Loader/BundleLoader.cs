/*
 * Loads one asset from a local AssetBundle folder. It reads the folder's manifest bundle, opens
 * every dependency bundle plus the bundle named after the folder, loads the asset of that same
 * name and caches it by path in a static dictionary. The callback runs synchronously once per
 * Load, on success or on any failure, before the bundles are released. The manifest bundle is
 * unloaded at once together with its objects. The other bundles are unloaded with
 * unloadAllLoadedObjects false at the end of the frame, through the application's coroutine
 * executor, so the returned asset stays usable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UgcCore.GameApplicationCore;
using UgcCore.Interfaces;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UgcCore.Loader
{
    public class BundleLoader:ILoader
    {
        /// <summary>
        /// 加载地址
        /// </summary>
        public string SourcePath { get; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage { get; private set; }
     
        private readonly string _rootPath;
        private readonly string _bundleName;
        private readonly Action<ILoader> _callback;
        private object _loadedObject;
        private readonly List<AssetBundle> _assetBundle;
        private AssetBundle _mainBundle;
        
        /// <summary>
        /// 普通本地包资源加载器
        /// </summary>
        /// <param name="path">本地资源路径</param>
        /// <param name="callback">上层回调</param>
        /// <param name="loadParams">上层带下来的其他参数</param>
        public BundleLoader(string path,Action<ILoader> callback,params object[] loadParams)
        {
            // For example, path pkg/hero gives the bundle name hero and the manifest file
            // pkg/hero/root; the dependencies and the hero bundle are read from pkg/hero, and the
            // asset named hero is loaded from it.
            SourcePath = path;
            _bundleName = Path.GetFileName(SourcePath);
            _rootPath = Path.Combine(SourcePath, "root");
            _callback = callback;
            _assetBundle = new List<AssetBundle>();
            LoaderParams = loadParams;
        }
        
        public void Load()
        {
            if (!File.Exists(_rootPath))
            {
                ErrorMessage = "load package does not exist:" + _rootPath; 
                DispatchEvent();
                return;
            }

            // The file check runs before the cache lookup, so a cached path whose folder has since
            // disappeared reports an error instead of returning the cached object.
            if (_cacheList.TryGetValue(SourcePath,out var loadObject))
            {
                _loadedObject = loadObject;
                DispatchEvent();
                return;
            }
            _mainBundle = AssetBundle.LoadFromFile(_rootPath);
            if (_mainBundle == null)
            {
                ErrorMessage = "load package is null:" + SourcePath;
                DispatchEvent();
                return;
            }
            var mainAsset = (AssetBundleManifest) _mainBundle.LoadAsset("AssetBundleManifest");
            if (mainAsset == null)
            {
                ErrorMessage = "load package manifest is null:" + SourcePath;
                DispatchEvent();
                return;
            }
            var dependencies = mainAsset.GetAllDependencies(_bundleName);
            var bundles = new AssetBundle[dependencies.Length];
            for (var i = 0; i < dependencies.Length; i++)
            {
                bundles[i] = AssetBundle.LoadFromFile(System.IO.Path.Combine(SourcePath, dependencies[i]));
                // A dependency that fails to open is stored as null, and UnLoad skips null
                // entries.
                _assetBundle.Add(bundles[i]);
            }
            var assetBundle = AssetBundle.LoadFromFile(System.IO.Path.Combine(SourcePath,_bundleName));
            // The bundle is added before the null check so that the release pass also covers the
            // dependencies already opened on this path; a null entry here is skipped in UnLoad.
            _assetBundle.Add(assetBundle);
            if (assetBundle == null)
            {
                ErrorMessage = "load package is null:" + Path.Combine(SourcePath, _bundleName);
                DispatchEvent();
                _mainBundle.Unload(true);
                GameApplication.CurrentApplication.GetCoroutineExecutor().StartCoroutine(DelayUnload());
                return;
            }
            _loadedObject = assetBundle.LoadAsset(_bundleName);
            if (!_cacheList.ContainsKey(SourcePath))
                _cacheList.Add(SourcePath,_loadedObject);
            DispatchEvent();
            _mainBundle.Unload(true);
            GameApplication.CurrentApplication.GetCoroutineExecutor().StartCoroutine(DelayUnload());
        }


        private IEnumerator DelayUnload()
        {
            yield return new WaitForEndOfFrame();
            UnLoad();
        }

        private void DispatchEvent()
        {
            _callback?.Invoke(this);
        }
        
        private void UnLoad(bool unloadAllLoadedObjects = false)
        {
            foreach (var bundle in _assetBundle)
            {
                if (bundle != null)
                    bundle.Unload(unloadAllLoadedObjects);
            }
        }
        
        public object GetLoadedResource()
        {
            return _loadedObject;
        }
        public object[] LoaderParams { get; }

        /// <summary>
        /// Static cache keyed by SourcePath and shared by every BundleLoader instance; the shown
        /// code only ever adds to it, and the first object stored for a path is kept.
        /// </summary>
        private static readonly Dictionary<string,object> _cacheList = new Dictionary<string, object>();
    }
}
