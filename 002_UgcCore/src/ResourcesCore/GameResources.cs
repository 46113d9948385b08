/*
 * Resolves a numeric resource id to a table entry and starts the loader that the entry's Location
 * selects, passing the caller's callback and parameters straight through. ConfigInit must run
 * before any load, because it takes the coroutine executor, the config and both tables from the
 * application config. Results arrive only through the callback. An unknown id or an unrecognised
 * Location starts no loader, so in those cases the callback is never called.
 */
using System.Collections.Generic;
using UgcCore.GameApplicationCore;
using UgcCore.Interfaces;
using UgcCore.Loader;

namespace UgcCore.ResourcesCore
{
    public class GameResources:GameApplicationManager,IResourceLoader
    {
        public GameResources(GameApplication gameApplication):base(gameApplication)
        {
        }

        protected override void ConfigInit()
        {
            base.ConfigInit();
            _coroutineExecutor = _gameApplication.GetCoroutineExecutor();
            _resourceConfig = _gameApplication.GameApplicationConfig.GameResourceConfigData;
            // Replaces the empty dictionaries created by the field initialisers with the config's
            // own tables.
            _uiResourceList = _gameApplication.GameApplicationConfig.GameResourceConfigData.UiResourceData;
            _objectResourceList = _gameApplication.GameApplicationConfig.GameResourceConfigData.ObjectResourceData;
        }

        public void LoadUISource(int id,System.Action<ILoader> callback,params object[] loadParams)
        {
            if (_uiResourceList.TryGetValue(id ,out var uiResourceItemData))
            {
                LoadByType(uiResourceItemData.Location, uiResourceItemData.Path, callback, loadParams);
            }
            else
            {
                
            }
        }

        public void LoadObjectSource(int id, System.Action<ILoader> callback, params object[] loadParams)
        {
            if (_objectResourceList.TryGetValue(id, out var objectResourceItemData))
            {
                LoadByType(objectResourceItemData.Location, objectResourceItemData.Path, callback, loadParams);
            }
            else
            {
                
            }
        }

        public void Dispose()
        {
            
        }
        
        /// <summary>
        /// Location values are 0 for Resources without instantiating, 1 for the block bundle, 2 for
        /// HTTP from the remote address and 3 for an editor prefab under Assets/res/prefab; any
        /// other value does nothing.
        /// </summary>
        private void LoadByType(int type,string path,System.Action<ILoader> callback,params object[] loadParams)
        {
            switch (type)
            {
                case 0:
                    LoadFromResource(path, callback, loadParams);
                    break;
                case 1:
                    // For example, a PackageRootPath of /data/pkg gives the root /data/pkg/block,
                    // so the shared bundle is opened from /data/pkg/block/block_root and path is
                    // used as the asset name inside it.
                    var loader = new BlockLoader(_resourceConfig.GetPackagePath("block"), path, callback, loadParams);
                    loader.Load();
                    break;
                case 2:
                    // The relative path is joined onto ResourceRemoteAddress before the request is
                    // made.
                    path = _resourceConfig.GetRemotePath( path);
                    LoadFromHttp(path, callback, loadParams);
                    break;
                case 3:
                    LoadFromLocal(path, callback, loadParams);
                    break;
            }
        }

        private void LoadFromResource(string path,System.Action<ILoader> callback,params object[] loadParams)
        {
            // Passing false returns the asset itself, so the caller must instantiate it if an
            // instance is needed.
            var loader = new ResourcesLoader(path,_coroutineExecutor,false, callback,loadParams);
            loader.Load();
        }
        
        private void LoadFromHttp(string path,System.Action<ILoader> callback,params object[] loadParams)
        {
            var loader = new HttpLoader(path,_coroutineExecutor, callback,loadParams);
            loader.Load();
        }

        private void LoadFromLocal(string path, System.Action<ILoader> callback, params object[] loadParams)
        {
            var loader = new LocalLoader(path, callback,"Assets/res/prefab",loadParams);
            loader.Load();
        }

        private ICoroutineExecutor _coroutineExecutor;
        private GameResourceConfig _resourceConfig;
        private Dictionary<int, UIResourceItemData> _uiResourceList = new Dictionary<int, UIResourceItemData>();
        private Dictionary<int, ObjectResourceItemData> _objectResourceList = new Dictionary<int, ObjectResourceItemData>();
    }
}
