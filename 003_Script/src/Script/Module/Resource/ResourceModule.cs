/*
 * Static access point for sprites, the default font and on-disk cache files. The static
 * constructor runs on first use: it loads the font, ensures the temp and cache folders exist,
 * hooks the level edit and play quit events, and fetches the producer level config, so
 * LevelManager and GameManager must be ready by then. Sprites from Resources and from image files
 * are kept in path-keyed dictionaries of weak references and rebuilt when the target is gone.
 * Audio and image bytes are saved to and read from cache folders whose paths come from
 * GameConfigData.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using UgcCore.Utils;
using UnityEngine;
using UnityEngine.UI;
using Script.Module.Currency;
using Script.Manager.Game;
using Script.Manager.Level;

namespace Script.Module.Resource
{
    public class ResourceModule : GameModuleBase
    {
        private const string THUMB_ROOT = "thumbs";
        private const string CURRECY_ROOT = "thumbs/currency";
        private const string REWARD_ROOT = "thumbs/reward";
        
        static DataConfigManager configManager;
        
        /// <summary>
        /// Read once in the static constructor; SetProducerHeadIconByLevel depends on it being
        /// present.
        /// </summary>
        private static ProducerLevelConfigData producerLevelData;
        
        /// <summary>
        /// Keyed by Resources path. Weak references let a sprite be collected, after which
        /// GetSprite reloads it into the same entry.
        /// </summary>
        private static Dictionary<string,WeakReference<Sprite>> sprites = new Dictionary<string,WeakReference<Sprite>>();

        /// <summary>
        /// The UI, level and adventure sprite caches are separate dictionaries keyed by file path.
        /// An entry stays after its sprite is gone and is refilled on the next request.
        /// </summary>
        private static Dictionary<string, WeakReference<Sprite>> uiImageCache =
            new Dictionary<string, WeakReference<Sprite>>();

        private static Dictionary<string, WeakReference<Sprite>> levelImageCache =
            new Dictionary<string, WeakReference<Sprite>>();

        private static Dictionary<string, WeakReference<Sprite>> adventureImageCache =
            new Dictionary<string, WeakReference<Sprite>>();

        /// <summary>
        /// Loaded from Resources at Font/REGULAR; this stays null if that asset is missing.
        /// </summary>
        public static Font DefaultFont;

        static ResourceModule()
        {
            DefaultFont = Resources.Load<Font>("Font/REGULAR");
            CreateDefaultFolder();
            // Edit and play exits both go to the same handler, so leaving a level in either mode
            // runs the level cache cleanup.
            LevelManager.GetInstance().LevelEditQuitEvent += OnLevelQuit;
            LevelManager.GetInstance().LevelPlayQuitEvent += OnLevelQuit;
            configManager = GameManager.GetInstance().GetManager<DataConfigManager>();
            producerLevelData = configManager.GetConfigData<ProducerLevelConfigData>("producerLevel_data"); 
            
        }

        private static void OnLevelQuit()
        {
            ClearLevelImageCache();
        }

        private static void CreateDefaultFolder()
        {
            CheckAndCreate(GameConfigData.GetTempFolderPath(""));
            //cache
            CheckAndCreate(GameConfigData.GetAudioCacheFolderPath(""));
            CheckAndCreate(GameConfigData.GetImageCacheFolerPath(""));
        }

        private static void CheckAndCreate(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Looks up the builder rank for a producer level and loads the image named after that rank
        /// under the Producer folder; for example, rank 3 gives Producer/3 under the image root.
        /// The sprite is sized with the image's current rect, and a missing file sets the sprite to
        /// null.
        /// </summary>
        public static void SetProducerHeadIconByLevel(int level, ref Image img)
        {
            int headLevel = producerLevelData.GetItemDataByLevel(level).BuilderRank;
            var tex = GameConfigData.GetImageRootPath(Path.Combine("Producer", headLevel + ""));
            img.sprite = CreateUISprite(tex, img.rectTransform.rect);
        }

        
        #region Icon

        /// <summary>
        /// Only Diamond and Coin map to a file under thumbs/currency; any other currency type
        /// returns null without touching Resources.
        /// </summary>
        public static Sprite GetCurrencyIcon(CurrencyType currencyType)
        {
            string resName = "";
            switch (currencyType)
            {
                case CurrencyType.Diamond:
                    resName = "diamond";
                    break;
                case CurrencyType.Coin:
                    resName = "coin";
                    break;
            }

            if (string.IsNullOrEmpty(resName))
            {
                return null;
            }

            return GetSprite(Path.Combine(CURRECY_ROOT,resName));
        }
        
        /// <summary>
        /// Only the enabled and disabled reward states map to thumbs/reward entries; any other
        /// value returns null.
        /// </summary>
        public static Sprite GetRewardIcon(RewardType rewardType)
        {
            string resName = "";
            switch (rewardType)
            {
                case RewardType.RewardEnable:
                    resName = "rewardEnable";
                    break;
                case RewardType.RewardDisable:
                    resName = "rewardDisable";
                    break;
            }

            if (string.IsNullOrEmpty(resName))
            {
                return null;
            }

            return GetSprite(Path.Combine(REWARD_ROOT, resName));
        }

        /// <summary>
        /// The first call for a path loads the sprite and stores a weak reference, even if the load
        /// returned null. Later calls return the cached sprite while it is alive, and Unity's null
        /// check also treats a destroyed sprite as gone. Otherwise the sprite is loaded again and
        /// the existing entry is retargeted, so there is one entry per path. A first load that
        /// returns null is attempted a second time in the same call.
        /// </summary>
        public static Sprite GetSprite(string path)
        {
            Sprite sprite = null;
            if (!sprites.ContainsKey(path))
            {
                sprite = Resources.Load<Sprite>(path);
                sprites.Add(path, new WeakReference<Sprite>(sprite));
            }

            if (sprites[path].TryGetTarget(out sprite) && sprite != null)
            {
                return sprite;
            }

            sprite = Resources.Load<Sprite>(path);
            sprites[path].SetTarget(sprite);
            return sprite;
        }

        #endregion

        #region cache
        /// <summary>
        /// Checks existence only; the name is resolved inside the cache folder by GameConfigData.
        /// </summary>
        public static bool IsAudioInCache(string fileFullName)
        {
            return File.Exists(GameConfigData.GetAudioCacheFolderPath(fileFullName));
        }

        public static bool IsImageInCache(string fileFullName)
        {
            return File.Exists(GameConfigData.GetImageCacheFolerPath(fileFullName));
        }

        /// <summary>
        /// Appends the extension first, then cuts the name to 99 characters, so the cut can fall
        /// inside the extension. For example, a 97-character name plus .mp3 becomes 99 characters
        /// ending in ".m". Any existing file is deleted first, and any I/O exception is reported as
        /// false rather than thrown.
        /// </summary>
        public static bool SaveAudioToCache(byte[] data, string fileName, string extension = null)
        {
            if (data == null) return false;
            if (!Directory.Exists(GameConfigData.GetAudioCacheFolderPath("")))
            {
                Directory.CreateDirectory(GameConfigData.GetAudioCacheFolderPath(""));
            }
            
            if(!string.IsNullOrEmpty(extension))
            {
                fileName += extension;
            }

            if (fileName.Length > 99)
            {
                fileName = fileName.Substring(0, 99);
            }

            string path = GameConfigData.GetAudioCacheFolderPath(fileName);
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                File.WriteAllBytes(path, data);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike the audio version, this does not shorten the name. It returns false for null data
        /// or for any exception while replacing the file.
        /// </summary>
        public static bool SaveImageToCache(byte[] data, string fileName, string extension = null)
        {
            if (data == null) return false;
            if (!Directory.Exists(GameConfigData.GetImageCacheFolerPath("")))
            {
                Directory.CreateDirectory(GameConfigData.GetImageCacheFolerPath(""));
            }

            if(!string.IsNullOrEmpty(extension))
            {
                fileName += extension;
            }
            
            string path = GameConfigData.GetImageCacheFolerPath(fileName);
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                File.WriteAllBytes(path, data);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when the file is absent, so a caller can tell a miss apart from an empty
        /// file, which yields an empty array.
        /// </summary>
        public static byte[] GetAudioFromCache(string fileFullName)
        {
            string path = GameConfigData.GetAudioCacheFolderPath(fileFullName);
            if (!File.Exists(path)) return null;
            return File.ReadAllBytes(path);
        }

        public static byte[] GetImageFromCache(string fileFullName)
        {
            string path = GameConfigData.GetImageCacheFolerPath(fileFullName);
            if (!File.Exists(path)) return null;
            return File.ReadAllBytes(path);
        }

        /// <summary>
        /// Only builds the path; the file may not exist.
        /// </summary>
        public static string GetImagePathFromCache(string fileFullName)
        {
            return GameConfigData.GetImageCacheFolerPath(fileFullName);
        }
        #endregion
              
        /// <summary>
        /// Uses a unit rect at the origin when the caller has no target size.
        /// </summary>
        public static Sprite CreateUISprite(string path)
        {
            return CreateUISprite(path, new Rect(0, 0, 1, 1));
        }

        /// <summary>
        /// Dropping the entry makes the next CreateUISprite for this path build a new sprite, even
        /// if the old one is still alive.
        /// </summary>
        public static void ClearUIPath(string path)
        {
            if (uiImageCache.ContainsKey(path))
            {
                uiImageCache.Remove(path);
            }
        }
        /// <summary>
        /// Works the same way as CreateUISprite but uses its own cache. A missing file returns null
        /// without touching the cache.
        /// </summary>
        public static Sprite CreateAdventureUISprite(string path, Rect rect)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            if (!adventureImageCache.ContainsKey(path))
            {
                var temp = ImageUtil.CreateSprite(path, rect);
                adventureImageCache.Add(path, new WeakReference<Sprite>(temp));
                return temp;
            }

            Sprite sprite;
            if (adventureImageCache[path].TryGetTarget(out sprite) && sprite != null)
            {
                return sprite;
            }

            var img = ImageUtil.CreateSprite(path, rect);
            adventureImageCache[path].SetTarget(img);
            return img;
        }

        /// <summary>
        /// The rect is used only when a sprite is built. If a path was first built with a 100x100
        /// rect and is later requested at 50x50, the first sprite is returned while it lives.
        /// </summary>
        public static Sprite CreateUISprite(string path, Rect rect)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            if (!uiImageCache.ContainsKey(path))
            {
                var temp = ImageUtil.CreateSprite(path, rect);
                uiImageCache.Add(path, new WeakReference<Sprite>(temp));
                return temp;
            }

            Sprite sprite;
            if (uiImageCache[path].TryGetTarget(out sprite) && sprite != null)
            {
                return sprite;
            }

            var img = ImageUtil.CreateSprite(path, rect);
            uiImageCache[path].SetTarget(img);
            return img;
        }

        /// <summary>
        /// Asks Unity to unload unreferenced assets and leaves the dictionary as is; any entry
        /// whose target is gone is rebuilt on the next request.
        /// </summary>
        public static void ClearUIImageCache()
        {
            Resources.UnloadUnusedAssets();
        }

        public static Sprite CreateLevelSprite(string path, Rect rect)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            if (!levelImageCache.ContainsKey(path))
            {
                var temp = ImageUtil.CreateSprite(path, rect);
                levelImageCache.Add(path, new WeakReference<Sprite>(temp));
                return temp;
            }

            Sprite sprite;
            if (levelImageCache[path].TryGetTarget(out sprite) && sprite != null)
            {
                return sprite;
            }

            var img = ImageUtil.CreateSprite(path, rect);
            levelImageCache[path].SetTarget(img);
            return img;
        }

        /// <summary>
        /// Runs on every level quit through OnLevelQuit and performs the same global unload as
        /// ClearUIImageCache.
        /// </summary>
        public static void ClearLevelImageCache()
        {
            Resources.UnloadUnusedAssets();
        }
    }
}
