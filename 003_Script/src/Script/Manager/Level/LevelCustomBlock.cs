/*
 * Keeps a level's user-added voice, photo and album items in three dictionaries, so the level's
 * custom files can be listed and removed. Callers can ask whether any item exists or take all
 * items as one flat list. RemoveItemBySrcId deletes the item's file from the local level folder
 * through LevelSourceHandler and then drops the entry. CustomBlockSaveItem pairs an item's id with
 * the name of its stored file.
 */
using System;
using System.Collections.Generic;
using Script.Module.GameReward;
using Script.Module.Stage.StageBackground;
using UnityEngine;
using Script.Interfaces;
using Object = System.Object;

namespace Script.Manager.Level
{
    /// <summary>
    /// 关卡的自定义数据(用户数据)小块,相册,图片,语音
    /// </summary>
    [Serializable]
    public class LevelCustomBlock
    {
        /// <summary>
        /// Each dictionary is keyed by the item's SrcId. RemoveItemBySrcId searches them in the
        /// order voice, photo, album.
        /// </summary>
        public Dictionary<int, CustomBlockSaveItem> VoiceBlock = new Dictionary<int, CustomBlockSaveItem>();
        public Dictionary<int, CustomBlockSaveItem> PhotoBlock = new Dictionary<int, CustomBlockSaveItem>();
        public Dictionary<int, CustomBlockSaveItem> AlbumBlock = new Dictionary<int, CustomBlockSaveItem>();

        public bool HasUserData()
        {
            return VoiceBlock.Count > 0 || PhotoBlock.Count > 0 || AlbumBlock.Count > 0;
        }

        public List<CustomBlockSaveItem> GetAllCustomList()
        {
            // The result lists voice items first, then photo items, then album items, each block
            // in its dictionary's enumeration order. It is a new list, so adding to it or removing
            // from it leaves the blocks unchanged.
            List<CustomBlockSaveItem> allImageList = new List<CustomBlockSaveItem>(VoiceBlock.Values);
            allImageList.AddRange(PhotoBlock.Values);
            allImageList.AddRange(AlbumBlock.Values);
            return allImageList;
        }

        /// <summary>
        /// Only the first block that holds the id is changed, so an id stored in two blocks loses
        /// just one entry per call, and an unknown id does nothing. The handler gets an empty level
        /// id, so it resolves the current level's folder. Voice files go through DeleteAudio; photo
        /// and album files go through DeleteImage.
        /// </summary>
        public void RemoveItemBySrcId(int itemDataSrcId)
        {
            if (VoiceBlock.ContainsKey(itemDataSrcId))
            {
                LevelSourceHandler sourceHandler = new LevelSourceHandler(LevelLoader.LevelType.Local,"");
                sourceHandler.DeleteAudio(VoiceBlock[itemDataSrcId].FileName);
                VoiceBlock.Remove(itemDataSrcId);
            }else if (PhotoBlock.ContainsKey(itemDataSrcId))
            {
                LevelSourceHandler sourceHandler = new LevelSourceHandler(LevelLoader.LevelType.Local,"");
                sourceHandler.DeleteImage(PhotoBlock[itemDataSrcId].FileName);
                PhotoBlock.Remove(itemDataSrcId);
            }else if (AlbumBlock.ContainsKey(itemDataSrcId))
            {
                LevelSourceHandler sourceHandler = new LevelSourceHandler(LevelLoader.LevelType.Local,"");
                sourceHandler.DeleteImage(AlbumBlock[itemDataSrcId].FileName);
                AlbumBlock.Remove(itemDataSrcId);
            }
        }
    }

    /// <summary>
    /// 单个自定义数据的信息,用于关卡的保存
    /// </summary>
    [Serializable]
    public class CustomBlockSaveItem
    {
        public int SrcId; //该自定义数据的唯一索引
        public string FileName; //该自定义数据保存在本地关卡目录中的文件名
    }
}
