/*
 * Base shop row that draws name, price, currency, purchase count, id and lock state from
 * PlayerShopItemData, and keeps a disk cache of thumbnails. A package file stored under Thumb +
 * .playershoplibthumb is read as a JSON list of name/bytes pairs. Each pair is written out as its
 * own .playershopthumb file, and the first pair also becomes the item's own thumbnail. SetData
 * must run before any view method, because they all read _data.
 */
using Newtonsoft.Json;
using Script.GameLogic;
using Script.Manager.Config;
using Script.Manager.Net;
using Script.Module.Resource;
using Script.UILogic.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UgcCore.DataCore;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Script.UILogic.PlayerShop
{
    public class PlayerShopItemBase : MonoBehaviour
    {
        public Image Icon;
        public Text Name;
        public Text IdText;

        protected PlayerShopItemData _data;
        public PlayerShopItemData Data => _data;

        public Image CurrencyIcon;
        public Text Price;
        public Text PurchasedText;
        public Button ItemButton;
        public GameObject locker;

        public Action<List<string>> OnLoadedIcons;

        /// <summary>
        /// Names from the last saved package, starting with the item's own Thumb. It is excluded
        /// from serialization, so it exists only at runtime.
        /// </summary>
        [NonSerialized]
        public List<string> iconsName = new List<string>();
        /// <summary>
        /// Name/bytes pairs parsed from the package file. It stays null until UpdateView or a
        /// download fills it.
        /// </summary>
        public List<UTuple<string, byte[]>> icons = null;//CacheData
        public Action<PlayerShopItemBase> OnClickItem;
        public UText AmountText;

        protected virtual void Awake()
        {
            if (ItemButton)
            {
                ItemButton.onClick.AddListener(OnClickItemBtn);
            }
        }

        protected void OnClickItemBtn()
        {
            OnClickItem?.Invoke(this);
        }

        public virtual void SetData(PlayerShopItemData data)
        {
            this._data = data;
            UpdateView();
        }

        /// <summary>
        /// A positive count shows the badge's parent with the localized count, so 3 gives NUM=3.
        /// Zero or less hides the parent. Nothing happens without an AmountText.
        /// </summary>
        protected virtual void SetAmountText(int num)
        {
            if (AmountText)
            {
                if (num > 0)
                {
                    AmountText.SetTerm("player_shop_mats_num", new string[] { "NUM", num.ToString() });
                    AmountText.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    AmountText.transform.parent.gameObject.SetActive(false);
                }
            }
        }

        public long GetId()
        {
            return _data.Id;
        }

        public virtual void OnBuy()
        {

        }

        /// <summary>
        /// Only when both the package file and the small thumbnail exist is the package parsed
        /// locally. Otherwise ResUrl is downloaded, and OnDownloadComplete rebuilds both files.
        /// </summary>
        protected virtual void UpdateView()
        {
            Name.text = _data.Name;
            CurrencyIcon.sprite = ResourceModule.GetCurrencyIcon(_data.BuyType);
            Price.text = _data.Price.ToString();
            PurchasedText.text = _data.TotalPurchased.ToString();

            if (IdText)
            {
                IdText.text = "ID: " + _data.Id.ToString();
            }

            if (locker)
            {
                locker.SetActive(_data.IsLocked);
            }

            string smallImgPath = GameConfigData.GetImageCacheFolerPath(_data.Thumb + ".playershopthumb");
            if (File.Exists(smallImgPath))
            {
                Icon.sprite = ResourceModule.CreateUISprite(smallImgPath, Icon.rectTransform.rect);
            }

            string libPath = GameConfigData.GetImageCacheFolerPath(_data.Thumb + ".playershoplibthumb");
            var data = GetPlayerShopThumbCache(_data.Thumb);
            if (File.Exists(libPath) && data != null)
            {
                string json = Encoding.UTF8.GetString(File.ReadAllBytes(libPath));
                // A package that is not a JSON list falls back to a single entry holding the small
                // thumbnail's bytes under the Thumb name.
                try
                {
                    icons = JsonConvert.DeserializeObject<List<UTuple<string, byte[]>>>(json);
                }
                catch (Exception)
                {
                    icons = new List<UTuple<string, byte[]>>();
                    icons.Add(new UTuple<string, byte[]>(_data.Thumb, data));
                }
                SetAmountText(icons == null ? 1 : icons.Count);
            }
            else
            {
                var downloader = NetManager.GetInstance().SendDownloadRequest(_data.ResUrl);
                downloader.DownloadCompleteEvent += OnDownloadComplete;
                downloader.DownloadErrorEvent += OnDownloadErrorEvent;
            }
        }

        private void OnDownloadErrorEvent(string obj)
        {
        }

        /// <summary>
        /// Rebuilds the cache from the downloaded bytes, then loads the new small thumbnail. Icon
        /// and sprite are checked because either may be missing by the time the download finishes.
        /// </summary>
        private void OnDownloadComplete(Downloader obj)
        {
            SavePlayerShopThumbCache(_data.Thumb, obj.DownloadData);
            string smallImgPath = GameConfigData.GetImageCacheFolerPath(_data.Thumb + ".playershopthumb");
            if (File.Exists(smallImgPath))
            {
                var sprite = ResourceModule.CreateUISprite(smallImgPath);
                if (Icon && sprite)
                {
                    Icon.sprite = sprite;
                }
            }
        }

        /// <summary>
        /// Null data is ignored. Otherwise the cache folder is created if needed, the raw bytes
        /// replace the package file, and iconsName is reset to the item's own name before parsing.
        /// </summary>
        private void SavePlayerShopThumbCache(string fileName, byte[] data)
        {
            if (data == null)
            {
                return;
            }

            string dir = GameConfigData.GetImageCacheFolerPath("");
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            string libPath = GameConfigData.GetImageCacheFolerPath(fileName + ".playershoplibthumb");
            if (File.Exists(libPath))
            {
                File.Delete(libPath);
            }

            File.WriteAllBytes(libPath, data);
            // The bytes are parsed as UTF-8 JSON. If they are not a list of pairs, the raw bytes
            // become one icon named after the item, so a plain image download is cached as its
            // thumbnail.
            string json = Encoding.UTF8.GetString(data);
            iconsName.Clear();
            iconsName.Add(fileName);
            try
            {
                icons = JsonConvert.DeserializeObject<List<UTuple<string, byte[]>>>(json);
            }
            catch (Exception)
            {
                icons = new List<UTuple<string, byte[]>>();
                icons.Add(new UTuple<string, byte[]>(fileName, data));
            }
            finally
            {
                if (icons != null)
                {
                    //取第一个图标
                    for (int i = 0; i < icons.Count; i++)
                    {
                        var item = icons[i];
                        if (!iconsName.Contains(item.Item1))
                        {
                            iconsName.Add(item.Item1);
                        }
                        // Each entry gets its own .playershopthumb file, but only when its name
                        // resolves inside the cache folder. A name such as ../x resolves outside
                        // it and is skipped.
                        libPath = GameConfigData.GetImageCacheFolerPath(item.Item1 + ".playershopthumb");
                        if (IsInsideImageCacheFolder(libPath))
                        {
                            if (File.Exists(libPath))
                            {
                                File.Delete(libPath);
                            }
                            File.WriteAllBytes(libPath, item.Item2);
                        }
                        // The first entry's bytes also become the item's own thumbnail under
                        // fileName, which UpdateView and OnDownloadComplete read back.
                        if (i == 0)
                        {
                            //缓存图标
                            libPath = GameConfigData.GetImageCacheFolerPath(fileName + ".playershopthumb");
                            if (File.Exists(libPath))
                            {
                                File.Delete(libPath);
                            }
                            File.WriteAllBytes(libPath, item.Item2);
                        }
                    }
                    SetAmountText(icons.Count);
                }
                OnLoadedIcons?.Invoke(iconsName);
            }
        }

        /// <summary>
        /// Compares full paths. The root gets a trailing separator so a sibling folder like cache2
        /// does not match a root of cache. An empty root resolves against the current directory,
        /// and the comparison is ordinal.
        /// </summary>
        private static bool IsInsideImageCacheFolder(string path)
        {
            string root = GameConfigData.GetImageCacheFolerPath("");
            root = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns null when the small thumbnail is absent, which makes UpdateView download.
        /// </summary>
        private byte[] GetPlayerShopThumbCache(string fileName)
        {
            string thumbPath = GameConfigData.GetImageCacheFolerPath(fileName + ".playershopthumb");
            if (!File.Exists(thumbPath))
            {
                return null;
            }
            return File.ReadAllBytes(thumbPath);
        }
    }
}
