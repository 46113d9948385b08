/*
 * Loads an asset from a Resources folder asynchronously on the given coroutine executor. It then
 * returns either the asset itself or a renamed, instantiated copy, and always ends by invoking the
 * callback.
 */
using System;
using System.Collections;
using UgcCore.Interfaces;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UgcCore.Loader
{
    public class ResourcesLoader:ILoader
    {
        private object _object;
        private readonly ICoroutineExecutor _coroutine;
        private readonly Action<ILoader> _callback;
        /// <summary>
        /// When true, the loaded asset is cloned and cast to GameObject, so this mode only suits
        /// prefab assets; GameResources passes false.
        /// </summary>
        private readonly bool _instantiate;
        
        public ResourcesLoader(string resPath,ICoroutineExecutor coroutineExecutor,bool instantiate = true,Action<ILoader> callback = null,params object[] loadParams)
        {
            SourcePath = resPath;
            _coroutine = coroutineExecutor;
            _instantiate = instantiate;
            _callback = callback;
            LoaderParams = loadParams;
        }

        public string SourcePath { get; }
        public string ErrorMessage { get; private set; }
        public object GetLoadedResource()
        {
            return _object;
        }
        public object[] LoaderParams { get; private set; }
    
        /// <summary>
        /// 异步加载，数据通过CallBack返回
        /// </summary>
        public void Load()
        {
            _coroutine.StartCoroutine(AsyncLoad());
        }

        private IEnumerator AsyncLoad()
        {
            var loadAsync = Resources.LoadAsync(SourcePath);
            yield return loadAsync;
            if (loadAsync.isDone && loadAsync.asset != null)
            {
                if (!_instantiate)
                {
                    _object = loadAsync.asset;
                }
                else
                {
                    // Instantiate names the clone after its source with a Clone suffix, so the
                    // name is reset to the asset's own name to keep lookups by name matching.
                    _object = Object.Instantiate(loadAsync.asset);
                    ((GameObject) _object).name = loadAsync.asset.name;
                }
            }
            else
            {
                // The callback still runs on failure, with a null resource.
                ErrorMessage = "can not load resources from path:" + SourcePath;
            }
            _callback?.Invoke(this);
        }
    }
}
