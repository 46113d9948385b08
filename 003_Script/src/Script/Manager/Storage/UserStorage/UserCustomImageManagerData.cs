/*
 * Tracks which custom images each level uses with a two-way count index: levelDic maps a level to
 * per-resource counts and resourceDic maps a resource to per-level counts, and each add or delete
 * changes both sides by the same amount. Deleting or copying a level adjusts the counts, then
 * SaveAndDeleteselessResources drops images that are neither in the resource bar nor used by any
 * level and saves both stores. CopyImagesToLevel copies a level's images into that level's own
 * image folder.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Script.Manager.Level;
using UnityEngine.Assertions;
using UnityEngine.Serialization;

namespace Script.Manager.Storage.UserStorage
{
    public class UserCustomImageManagerData : UserStorageData
    {
        [JsonProperty] private Dictionary<int, CustomImageMapLevelData> resourceDic = new Dictionary<int, CustomImageMapLevelData>();
        [JsonProperty] private Dictionary<string, LevelMapCustomImageData> levelDic = new Dictionary<string, LevelMapCustomImageData>();

        public LevelMapCustomImageData GetLevelData(string level)
        {
            if (levelDic.ContainsKey(level))
            {
                return levelDic[level];
            }

            return null;
        }

        public CustomImageMapLevelData GetResourceData(int id)
        {
            if (resourceDic.ContainsKey(id))
            {
                return resourceDic[id];
            }
            return null;
        }

        /// <summary>
        /// Adding level "L1", resource 5 with count 2 twice leaves both levelDic["L1"][5] and
        /// resourceDic[5]["L1"] at 4.
        /// </summary>
        public void AddLevelResource(string levelID, int resourceID, int count = 1)
        {
            if (!levelDic.ContainsKey(levelID))
            {
                LevelMapCustomImageData data = new LevelMapCustomImageData();
                data.levelID = levelID;
                data.resourceCountDic = new Dictionary<int, int>();
                data.resourceCountDic.Add(resourceID, count);
                levelDic.Add(data.levelID, data);
            }
            else
            {
                if (levelDic[levelID].resourceCountDic.ContainsKey(resourceID))
                {
                    levelDic[levelID].resourceCountDic[resourceID] += count;
                }
                else
                {
                    levelDic[levelID].resourceCountDic.Add(resourceID, count);
                }
                
            }

            if (!resourceDic.ContainsKey(resourceID))
            {
                CustomImageMapLevelData data = new CustomImageMapLevelData();
                data.soucreId = resourceID;
                data.levelCountDic.Add(levelID, count);
                resourceDic.Add(data.soucreId, data);
            }
            else
            {
                if (!resourceDic[resourceID].levelCountDic.ContainsKey(levelID))
                {
                    resourceDic[resourceID].levelCountDic.Add(levelID, count);
                }
                else
                {
                    resourceDic[resourceID].levelCountDic[levelID] += count;
                }
            }
        }

        /// <summary>
        /// Each side is checked on its own, so a missing entry on one side does not stop the other
        /// side from being reduced.
        /// </summary>
        public void DeleteLevelResource(string levelID, int resourceID, int count = 1)
        {
            if (resourceDic.ContainsKey(resourceID) && resourceDic[resourceID].levelCountDic.ContainsKey(levelID))
            {
                resourceDic[resourceID].levelCountDic[levelID] -= count;
                // At zero or below the pair is removed, and a resource or level left with no pairs
                // is dropped too: a count of 4 minus 4 removes the entry.
                if (resourceDic[resourceID].levelCountDic[levelID] <= 0)
                {
                    resourceDic[resourceID].levelCountDic.Remove(levelID);
                    if (resourceDic[resourceID].levelCountDic.Count == 0)
                    {
                        resourceDic.Remove(resourceID);
                    }
                }
            }
            if (levelDic.ContainsKey(levelID) && levelDic[levelID].resourceCountDic.ContainsKey(resourceID))
            {
                levelDic[levelID].resourceCountDic[resourceID] -= count;
                if (levelDic[levelID].resourceCountDic[resourceID] <= 0)
                {
                    levelDic[levelID].resourceCountDic.Remove(resourceID);
                    if (levelDic[levelID].resourceCountDic.Count == 0)
                    {
                        levelDic.Remove(levelID);
                    }
                }
            }
            
        }

        public void DeleteLevel(string levelID)
        {
            if (levelDic.ContainsKey(levelID))
            {
                var data = levelDic[levelID];
                // Keys are copied with ToList because DeleteLevelResource removes entries from
                // this same dictionary while the loop runs; deleting each full count clears the
                // level.
                foreach (var sourceID in data.resourceCountDic.Keys.ToList())
                {
                    DeleteLevelResource(levelID, sourceID, data.resourceCountDic[sourceID]);
                }
                // This covers a level whose resource map was empty, which the loop would not
                // remove.
                levelDic.Remove(levelID);
                SaveAndDeleteselessResources();
            }
        }

        public void CopyLevel(string levelID, string newLevelID)
        {
            if (levelDic.ContainsKey(levelID))
            {
                var data = levelDic[levelID];
                // Each resource is added to the new level with the source level's full count,
                // raising the resourceDic totals so shared images stay referenced.
                foreach (var sourceID in data.resourceCountDic.Keys)
                {
                    AddLevelResource(newLevelID, sourceID, data.resourceCountDic[sourceID]);
                }
                SaveAndDeleteselessResources();
            }
        }

        /// <summary>
        /// Runs after level changes, so images removed from the resource bar survive only while
        /// some level still counts them.
        /// </summary>
        public void SaveAndDeleteselessResources()
        {
            var data = LocalStorageManager.GetInstance().GetUserData<UserCustomImageData>("custom_image_data");
            var ids = data.GetDataIDs();
            // GetDatas returns a new list via ToList, so Delete calls inside the loop do not
            // disturb the iteration.
            foreach (var item in data.GetDatas())
            {
                if (!ids.Contains(item.id) && !resourceDic.ContainsKey(item.id))
                {
                    // Delete saves custom_image_data itself; the saves below then store both
                    // objects, including this manager under "custom_image_level_manager_data".
                    data.Delete(item);
                }
            }
            LocalStorageManager.GetInstance().SaveUserData("custom_image_data", data);
            LocalStorageManager.GetInstance().SaveUserData("custom_image_level_manager_data", this);
        }

        public void CopyImagesToLevel(string levelId)
        {
            if (!levelDic.ContainsKey(levelId))
            {
                return;
            }
            var list = levelDic[levelId].resourceCountDic.Keys.ToList();
            if (list == null)
            {
                return;
            }
            var userCustomImageData = LocalStorageManager.GetInstance().GetUserData<UserCustomImageData>("custom_image_data");
            // Images are copied into an "image/" folder inside the level directory, each named by
            // its item's stored hash.
            var dirPath = LevelManager.GetInstance().GetLocalLevelHandler().GetLevelDirectoryPath(levelId);
            if (!System.IO.Directory.Exists(System.IO.Path.Combine(dirPath, "image/")))
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(dirPath, "image/"));
            }
            foreach (var id in list)
            {
                var item = userCustomImageData.GetData(id);
                // Files already present are skipped, so repeated calls copy only new images; if
                // the stored file is missing, Path returns the default image and that image is
                // copied instead.
                if (!System.IO.File.Exists(System.IO.Path.Combine(dirPath, "image/" + item.path)))
                {
                    System.IO.File.Copy(userCustomImageData.GetData(id).Path, System.IO.Path.Combine(dirPath, "image/" + item.path));
                }
            }
        }
        
    }
    /// <summary>
    /// Records one resource's usage as a map from level id to how many times the resource is
    /// counted in that level.
    /// </summary>
    [System.Serializable]
    public class CustomImageMapLevelData
    {
        public int soucreId;
        public Dictionary<string, int> levelCountDic = new Dictionary<string, int>();
    }
    /// <summary>
    /// Records one level's usage as a map from resource id to its count, the mirror of
    /// CustomImageMapLevelData.
    /// </summary>
    [System.Serializable]
    public class LevelMapCustomImageData
    {
        public string levelID;
        public Dictionary<int, int> resourceCountDic = new Dictionary<int, int>();
    }
}
