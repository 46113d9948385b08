/*
 * Serializable description of one item shown on an edit source page, implementing
 * ISourceDisplayItemData. SrcId reads and writes the _srcId field, and IsEmpty treats any id of
 * zero or below as an empty slot. ThumbPath is skipped by Json.NET and joins the image root path
 * with thumb and Thumb through Path.Combine.
 */
using System.IO;
using Newtonsoft.Json;
using Script.Interfaces;
using Script.Manager.Level;
using UnityEngine;


namespace Script.Manager.Config.ConfigData {
    [System.Serializable]
    public class EditSourcePageItemData : ISourceDisplayItemData {
        public int PageId;
        public string PageName;
        /// <summary>
        /// 类型枚举
        /// </summary>
        public CustomType type;
        /// <summary>
        /// 资源ID
        /// </summary>
        public int _srcId;
        /// <summary>
        /// 根据类型的参数
        /// </summary>
        public object parameters;
        /// <summary>
        /// 是否需要玩家商店的锁
        /// </summary>
        public bool playerShopLock = false;
        /// <summary>
        /// 图标
        /// </summary>
        public string Thumb;
        /// <summary>
        /// 是否可以捡起
        /// </summary>
        public int PickType;
        
        public string Info;
        public string NameKey;
        public string DescriptionKey;
        public string PickKey;
        public bool Unselect;
        public int SrcId {
            get => _srcId;
            set => _srcId = value;
        }

        /// <summary>
        /// A default-constructed item with _srcId 0 counts as empty, and so does one with -1.
        /// </summary>
        public bool IsEmpty()
        {
            return SrcId <= 0;
        }

        /// <summary>
        /// 缩略图
        /// </summary>
        [JsonIgnore]
        public string ThumbPath => GameConfigData.GetImageRootPath("") + Path.Combine("thumb", Thumb);
        public LevelModeSupport levelMode = LevelModeSupport.None;
    }
}
