/*
 * Holds the resource locations and the id-keyed resource tables that GameResources reads when it
 * initialises. Its helpers join a relative path onto either the remote address or the package
 * root.
 */
using System.Collections.Generic;
using System.IO;

namespace UgcCore.ResourcesCore
{
    public class GameResourceConfig
    {
        /// <summary>
        /// 资源的远程地址
        /// </summary>
        public string ResourceRemoteAddress { get; set; }
        /// <summary>
        /// 可读写的资源根目录,比如屏幕截图保存和本地存储
        /// </summary>
        public string StorageRootPath { get; set; }
        /// <summary>
        /// 包资源的根目录
        /// </summary>
        public string PackageRootPath { get; set; }
        
        public string ImageRootPath { get; set; }
        
        public string AudioRootPath { get; set; }
        /// <summary>
        /// ui资源数据
        /// </summary>
        public Dictionary<int,UIResourceItemData> UiResourceData { get; set; }
        
        /// <summary>
        /// object 资源数据
        /// </summary>
        public Dictionary<int,ObjectResourceItemData> ObjectResourceData { get; set; }

        /// <summary>
        /// Uses Path.Combine, so the platform directory separator is inserted and a rooted path
        /// argument replaces the base.
        /// </summary>
        public string GetRemotePath(string path)
        {
            return Path.Combine( ResourceRemoteAddress,path);
        }

        public string GetPackagePath(string path)
        {
            return Path.Combine(PackageRootPath, path);
        }
    }
}
