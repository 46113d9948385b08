/*
 * Manages user-imported images: image files are stored under the MD5 hash of their bytes, so
 * identical pictures share one file, while each import gets its own id and metadata item. Items
 * live in dataDic and appear in the resource bar list and optionally the favorite bar, and fileDic
 * counts how many items use each hashed file. Add and Delete keep that count, removing the image
 * and icon files from disk only when it reaches zero. Most mutating methods end by saving the
 * whole object through Save under "custom_image_data".
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using UgcCore.Utils;
using UnityEngine;

namespace Script.Manager.Storage.UserStorage
{
    public class UserCustomImageData : UserStorageData
    {
        /// <summary>
        /// Holds a reference count per stored file hash: two items imported from the same picture
        /// share one path and give a count of 2.
        /// </summary>
        [JsonProperty] private Dictionary<string, int> fileDic = new Dictionary<string, int>();
       
        [JsonProperty] private Dictionary<int, UserCustomImageDataItem> dataDic = new Dictionary<int, UserCustomImageDataItem>();
        [JsonProperty] private List<int> resourceBarList = new List<int>();
        [JsonProperty] private List<int> favoriteBarList = new List<int>();
        /// <summary>
        /// Holds the last id handed out by GetNewId; it is saved, so ids keep increasing across
        /// sessions.
        /// </summary>
        [JsonProperty] private int currentId;

        public List<UserCustomImageDataItem> GetResourceDatas()
        {
            List<UserCustomImageDataItem> resourceList = new List<UserCustomImageDataItem>();
            // Ids with no entry in dataDic yield null items in the returned list.
            foreach (var id in resourceBarList)
            {
                resourceList.Add(GetData(id));
            }
            return resourceList;
        }

        public List<UserCustomImageDataItem> GetFavoriteDatas()
        {
            List<UserCustomImageDataItem> resourceList = new List<UserCustomImageDataItem>();
            foreach (var id in favoriteBarList)
            {
                resourceList.Add(GetData(id));
            }
            return resourceList;
        }

        public List<UserCustomImageDataItem> GetDatas()
        {
            return dataDic.Values.ToList();
        }

        public List<int> GetDataIDs()
        {
            // Returns the live list, not a copy, so callers see later changes to the resource bar.
            return resourceBarList;
        }
        
        public UserCustomImageDataItem GetData(int id)
        {
            if (dataDic.ContainsKey(id))
            {
                return dataDic[id];
            }

            return null;
        }

        public void DeleteResource(int id)
        {
            // The item leaves the resource bar first; Delete then handles the file count and
            // saves.
            resourceBarList.Remove(id);
            Delete(dataDic[id]);
        }

        public void DeleteFavorite(int id)
        {
            favoriteBarList.Remove(id);
            Save();
        }

        public void AddFavorite(int id)
        {
            if (!dataDic.ContainsKey(id))
            {
                return;
            }

            if (favoriteBarList.Contains(id))
            {
                return;
            }

            favoriteBarList.Add(id);
            Save();
        }
        public void Add(UserCustomImageDataItem data)
        {
            // A repeated id is ignored, so the file count is never raised twice for one item.
            if (dataDic.ContainsKey(data.id))
            {
                return;
            }
            resourceBarList.Add(data.id);
            dataDic.Add(data.id, data);
            if (fileDic.ContainsKey(data.path))
            {
                fileDic[data.path]++;
            }
            else
            {
                fileDic.Add(data.path, 1);
            }
            Save();
        }

        /// <summary>
        /// Items unknown to dataDic, or whose path has no count, are left alone and nothing is
        /// saved.
        /// </summary>
        public void Delete(UserCustomImageDataItem data)
        {
            if (!dataDic.ContainsKey(data.id))
            {
                return;
            }
            if (!fileDic.ContainsKey(data.path))
            {
                return;
            }
            // The count drops by one per deleted item; at zero no item uses the file, so the image
            // and its icon are removed from disk and the path is forgotten.
            fileDic[data.path]--;
            if (fileDic[data.path] <= 0)
            {
                // Path falls back to a default image when the file is missing, so the stored
                // file path is built directly here.
                string imagePath = LocalStorageManager.GetInstance().GetUserCustomImagePath(data.path + ".ult");
                if (File.Exists(imagePath))
                {
                    File.Delete(imagePath);
                }

                if (File.Exists(data.IconPath))
                {
                    File.Delete(data.IconPath);
                }
                fileDic.Remove(data.path);
            }
            Save();
        }

        public string SaveImage(UnityEngine.Texture2D texture2D, string format, float coefficient)
        {
            // Divides both sides by coefficient and truncates: 1000x750 with coefficient 3 becomes
            // 333x250.
            texture2D = PhotographHander.ScaleTexture(texture2D, (int)(texture2D.width / coefficient), (int)(texture2D.height / coefficient));
            if (!Directory.Exists(LocalStorageManager.GetInstance().GetUserCustomImagePath("")))
            {
                Directory.CreateDirectory(LocalStorageManager.GetInstance().GetUserCustomImagePath(""));
            }
            // The encoded bytes go to a temp file so that the stored name can come from the MD5 of
            // the exact bytes written.
            if (format == ".png")
            {
                File.WriteAllBytes(LocalStorageManager.GetInstance().GetUserCustomImagePath("temp.ult"), texture2D.EncodeToPNG());
            }
            else if(format == ".jpg")
            {
                File.WriteAllBytes(LocalStorageManager.GetInstance().GetUserCustomImagePath("temp.ult"), texture2D.EncodeToJPG());
            }
            string hexMD5 = SystemUtil.GetMD5HashFromFile(LocalStorageManager.GetInstance().GetUserCustomImagePath("temp.ult"));
            string savePath = Path.Combine(LocalStorageManager.GetInstance().GetUserCustomImagePath(hexMD5 + ".ult"));
            // If the same content is already stored, the existing file is kept and its hash
            // returned, which is how duplicates share one path.
            if (File.Exists(savePath))
            {
                return hexMD5;
            }
            File.Move(LocalStorageManager.GetInstance().GetUserCustomImagePath("temp.ult"), savePath);
            return hexMD5;
        }
        
        /// <summary>
        /// Follows the same temp-file, hash and move steps as SaveImage, but in the icon folder,
        /// always encoding PNG and without scaling.
        /// </summary>
        public string SaveIcon(UnityEngine.Texture2D texture2D)
        {

            if (!Directory.Exists(LocalStorageManager.GetInstance().GetUserCustomImageIconPath("")))
            {
                Directory.CreateDirectory(LocalStorageManager.GetInstance().GetUserCustomImageIconPath(""));
            }

            File.WriteAllBytes(LocalStorageManager.GetInstance().GetUserCustomImageIconPath("temp.ult"), texture2D.EncodeToPNG());
            string hexMD5 = SystemUtil.GetMD5HashFromFile(LocalStorageManager.GetInstance().GetUserCustomImageIconPath("temp.ult"));
            string savePath = Path.Combine(LocalStorageManager.GetInstance().GetUserCustomImageIconPath(hexMD5 + ".ult"));
            if (File.Exists(savePath))
            {
                return hexMD5;
            }
            File.Move(LocalStorageManager.GetInstance().GetUserCustomImageIconPath("temp.ult"), savePath);
            return hexMD5;
        }

        public int GetNewId()
        {
            // Uses pre-increment, so a fresh object hands out 1 first.
            return ++currentId;
        }

        public void Save()
        {
            LocalStorageManager.GetInstance().SaveUserData("custom_image_data", this);
        }
    }

    /// <summary>
    /// Metadata for one imported image; path and iconPath hold the stored hash names without the
    /// ".ult" extension, which the properties add.
    /// </summary>
    [System.Serializable]
    public class UserCustomImageDataItem
    {
        public int id;
        public string name;
        public ModelType type;
        public int width;
        public int height;
        public string path;
        public string iconPath;
        public int originId = 0;
        public int relativeId = 0;
        public string format;
        [JsonIgnore]
        public string Path
        {
            get
            {
                string path = LocalStorageManager.GetInstance().GetUserCustomImagePath(this.path +".ult");
                if (!File.Exists(path))
                {
                    return GameConfigData.GetImageRootPath("default_photo_block");
                }
                return path;
            }
        }
        [JsonIgnore]
        public string IconPath
        {
            get
            {
                // Unlike Path, this has no fallback and may name a file that does not exist.
                return LocalStorageManager.GetInstance().GetUserCustomImageIconPath(iconPath + ".ult");
            }
        }
    }
}
