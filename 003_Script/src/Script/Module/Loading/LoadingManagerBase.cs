/*
 * Declares the abstract loading manager, which parses the game version when constructed and raises
 * a completion event for its subclasses. It also declares plain data classes that describe a
 * resource version, its file list, and each file's name, path, size and MD5.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Script.Version;
using UnityEngine.Networking;

namespace Script.Module.Loading
{
    public abstract class LoadingManagerBase
    {
        public event Action LoadCompleteEvent;
        
        /// <summary>
        /// Every subclass construction calls GameVersion.ParseVersion before the subclass's own
        /// constructor body runs.
        /// </summary>
        protected LoadingManagerBase()
        {
            GameVersion.ParseVersion();
        }
        
        public abstract void Load();

        /// <summary>
        /// The null-conditional invoke makes dispatch a no-op when nothing has subscribed.
        /// </summary>
        protected void DispatchLoadingCompleteEvent()
        {
            LoadCompleteEvent?.Invoke();
        }
    }

    public class LoadingSourceInfo
    {
        /// <summary>
        /// 需要拉取的资源版本号
        /// </summary>
        public string Version;
        
        /// <summary>
        /// 需要拉取的文件列表
        /// </summary>
        public Dictionary<string, UpdateFileInfo> FileList;
    }

    public class ResPackageInfo
    {
        public string Name;
            
        public long Size;
            
        public string Md5;
    }

    public class UpdateFileInfo
    {
        public string Name;
            
        public string RelativePath;
            
        public long Size;
            
        public string Md5;
    }
}
