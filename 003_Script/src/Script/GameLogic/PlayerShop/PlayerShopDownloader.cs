/*
 * Downloads a player shop item, adds it to the user's local shop data and copies its thumbnails
 * out of the image cache. Download rejects a call while a request is running or when the item is
 * already stored, then sends a GET request. DownloadCallback gunzips the response, deserializes
 * the block groups, stores the thumbnails, saves the user data and announces completion through
 * the UI event center.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using Newtonsoft.Json;
using Script.Events;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Manager.Storage;
using Script.Manager.Storage.UserStorage;
using Script.Net;
using Script.UILogic.Common;
using Script.UILogic.Component;
using UnityEngine.Networking;

namespace Script.GameLogic.PlayerShop
{
    public class PlayerShopDownloader
    {
        public event Action DownloadCompleteEvent;
        private void DispatchEvent()
        {
            GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter()
                .DispatchEvent(new PlayerShopEvent("player_shop_download_complete"));
        }

        private long _id;
        private string _imageName;

        private PlayerShopUserData _userData;

        /// <summary>
        /// Set when a request is sent and cleared at the start of the callback. While it is set,
        /// further Download calls are ignored, so only one request runs at a time.
        /// </summary>
        private bool _isLoading = false;

        private bool locked;
        public void Download(long id ,string thumb, bool locked)
        {
            if (_isLoading)
            {
                return;
            }
            
            _userData =
                LocalStorageManager.GetInstance().GetUserData<PlayerShopUserData>("player_shop_data");

            if (_userData.HasItem(id))
            {
                PromptText.ShowWithKey("player_shop_has_downloaded", PromptTextPosition.Up);
                return;
            }

            // The lock flag, id and thumbnail name are stored because the callback receives only
            // the web request.
            this.locked = locked;
            _isLoading = true;
            _id = id;
            _imageName = thumb;

            Dictionary<string, string> param = new Dictionary<string, string> {{"resourceId", id.ToString()}};

            NetManager.GetInstance().SendGetRequest("/res/download", param, DownloadCallback);
        }
        public void Download(PlayerShopServerData itemData)
        {
            // A playerShopLock value of 1 means locked; any other value is passed as unlocked.
            Download(itemData.id, itemData.imageLarge,itemData.playerShopLock == 1);
        }

        private void DownloadCallback(UnityWebRequest request)
        {
            // Cleared before the error check, so a failed request still allows a retry.
            _isLoading = false;

            if (request.isNetworkError || request.isHttpError)
            {
                Alert.ShowWithKey("net_connect_error", AlertShowType.Return);
                return;
            }
            if (request.isDone)
            {
                byte[] bytes = request.downloadHandler.data;
                
                // The response body is gzip data; it is inflated before UTF-8 decoding into a list
                // of block groups.
                bytes = GetDecompressBytes(bytes);

                List<PlayerShopBlockGroupsData> groups =
                    JsonConvert.DeserializeObject<List<PlayerShopBlockGroupsData>>(Encoding.UTF8.GetString(bytes));

                PlayerShopUserDataItem item = new PlayerShopUserDataItem
                {
                    Id = _id,
                    Groups = groups,
                    Thumb = _imageName + ".ult",
                    playerShopLock = locked
                };
                
                StoreThumb(item);
                
                _userData.AddItem(item);
                
                LocalStorageManager.GetInstance().SaveUserData("player_shop_data", _userData);
                
                PromptText.ShowWithKey("player_shop_downloaded", PromptTextPosition.Up);
                
                DispatchEvent();
            }
        }

        private byte[] GetDecompressBytes(byte[] bytes)
        {
            GZipInputStream gZipInputStream = new GZipInputStream(new MemoryStream(bytes));

            MemoryStream tempMemory = new MemoryStream(50000);

            int count = 0;
            byte[] tempBytes = new byte[50000];
            // Reads chunks of up to 50000 bytes until Read returns 0 and appends each chunk to a
            // growable stream.
            while ((count = gZipInputStream.Read(tempBytes, 0, tempBytes.Length)) != 0)
            {
                tempMemory.Write(tempBytes, 0, count);
            }

            return tempMemory.ToArray();
        }

        private void StoreThumb(PlayerShopUserDataItem item)
        {
            // The main thumbnail comes from the first group's cached image, or from the item's own
            // name when there are no groups. It is saved under the item's name plus ".ult".
            string firstThumb = item.Groups.Count > 0 ? item.Groups[0].Thumb : _imageName + ".ult";

            // Both names must pass IsRelativeFileName before either is joined to a folder. An
            // existing destination file is left as it is.
            if (IsRelativeFileName(firstThumb) && IsRelativeFileName(_imageName + ".ult"))
            {
                string path = GameConfigData.GetImageCacheFolerPath(firstThumb);

                string savedPath = LocalStorageManager.GetInstance().GetUserImagePath(_imageName + ".ult");

                if (File.Exists(path) && !File.Exists(savedPath))
                {
                    File.Copy(path, savedPath);
                }
            }
            
            foreach (var group in item.Groups)
            {
                if (!IsRelativeFileName(group.Thumb))
                {
                    continue;
                }

                // Group thumbnails sit in the cache with a ".playershopthumb" suffix and are saved
                // to the user image folder under the bare group name.
                string path = GameConfigData.GetImageCacheFolerPath(group.Thumb + ".playershopthumb");
                string savedPath;
                savedPath = LocalStorageManager.GetInstance().GetUserImagePath(group.Thumb);
                
                if (File.Exists(path) && !File.Exists(savedPath))
                {
                    File.Copy(path, savedPath);
                }
            }
        }

        /// <summary>
        /// Rejects null or empty names, invalid path characters, rooted paths and any ".." segment,
        /// splitting on both kinds of slash. "a/b.ult" passes, while "a/../b" and "/b" fail.
        /// </summary>
        private static bool IsRelativeFileName(string name)
        {
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || Path.IsPathRooted(name))
            {
                return false;
            }

            foreach (var segment in name.Split('/', '\\'))
            {
                if (segment == "..")
                {
                    return false;
                }
            }

            return true;
        }
    }
}
