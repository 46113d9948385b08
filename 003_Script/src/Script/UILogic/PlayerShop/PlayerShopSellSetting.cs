/*
 * Drives the form for listing a set of stored group blocks in the player shop: name, description,
 * price, currency and lock, plus the chosen group list held in _data. The chosen list is edited in
 * one of two places. The side library view's toggles add and remove entries, while the add-library
 * picker's confirmation replaces the list outright. After each change, the first entry's thumbnail
 * becomes the preview. On OK the form is checked, the group list is serialized to JSON and
 * gzip-compressed, and the distinct thumbnail images are bundled as JSON. Both go out in one
 * upload request together with the text fields. A successful reply becomes a PlayerShopItemData
 * built from the values captured at send time, and it is raised through StackSuccessfulEvent.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.GZip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Manager.Net;
using Script.Manager.Storage;
using Script.Manager.Storage.UserStorage;
using Script.Module.Account;
using Script.Module.Currency;
using Script.Module.Resource;
using Script.UILogic.Component;
using Script.Config;
using UnityEngine;
using UnityEngine.UI;
using UgcCore.DataCore;
using UgcCore.Utils;
using System.IO;
using System.Text;
using Script.Module.KeywordFilter;
using ConfigData = Script.Config.ConfigData;

namespace Script.UILogic.PlayerShop
{
    public class PlayerShopSellSetting : MonoBehaviour
    {
        public InputField NameText;
        public InputField PriceText;
        public InputField DescText;
        public Toggle CoinToggle;
        public Toggle DiamondToggle;
        public Button OkBtn;
        public Button CancelBtn;
        public Button CloseBtn;
        public Image Thumb;
        public Button NoneImage;
        public Toggle lockToggle;
        public PlayerShopSellLib AddLibView;
        public PlayerShopLibView SellLib;
        public GameObject tipView;
        public Text priceTips; 
        public event Action<PlayerShopItemData> StackSuccessfulEvent;
        private List<GroupBlockUserDataItem> _data = new List<GroupBlockUserDataItem>();
        /// <summary>
        /// Snapshot of the form taken in UploadItem. OnUploadComplete builds the listing from it,
        /// so the listing reflects what was sent even if the form changes while the request is
        /// pending.
        /// </summary>
        private string _sentName, _sentDesc, _sentPrice, _sentThumb;
        private bool _sentCoin;

        void Awake()
        {
            OkBtn.onClick.AddListener(UploadItem);
            CancelBtn.onClick.AddListener(OnClose);
            CloseBtn.onClick.AddListener(OnClose);
            // Both the name and the description reject characters that AccountUtil marks as
            // forbidden. They do this by returning the null character, which InputField treats as
            // dropping the keystroke.
            NameText.onValidateInput += OnValidateName;
            DescText.onValidateInput += OnValidateName;
            
            NoneImage.onClick.AddListener(UpdataSelected);
            CoinToggle.onValueChanged.AddListener(OnCoinType);
            DiamondToggle.onValueChanged.AddListener(OnDiamondType);
            NameText.onValueChanged.AddListener(OnNameChanged);
            DescText.onValueChanged.AddListener(OnDescChanged);

            // SellLib reports toggle changes, and its add button opens AddLibView. Both panels
            // start hidden.
            SellLib.LibItemSelectEvent += OnSelectNewItem;
            SellLib.OnAddAction = OnShowAddLib;
            SellLib.Hide();
            AddLibView.ConfirmEvent += OnAddConfirmEvent;
            AddLibView.Hide();
        }

        private void OnDescChanged(string txt)
        {
            // Each edit is passed through the restricted-word filter, with "*" as the replacement,
            // and written back into the field.
            DescText.text = RestrictWordFilterModule.Filter(txt, "*");
        }

        private void OnNameChanged(string txt)
        {
            NameText.text = RestrictWordFilterModule.Filter(txt, "*");
        }

        /// <summary>
        /// Only the checked state updates the tip. Turning a toggle off leaves the previous text in
        /// place until the other currency is chosen.
        /// </summary>
        private void OnDiamondType(bool arg0)
        {
            if (arg0)
            {
                priceTips.text = "以钻石出售将收取20%的手续费，提升制作者等级最终将免除手续费";
            }
        }

        private void OnCoinType(bool arg0)
        {
            if (arg0)
            {
                priceTips.text = "以金币出售后将以6.25:1的比例自动转化为制作者经验";
            }
        }

        private void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLOSEWINDOW);
            Hide();
        }

        private void OnDisable()
        {
            // Disabling the panel resets the preview to the placeholder image and clears the whole
            // form.
            Thumb.sprite = NoneImage.GetComponent<Image>().sprite;
            Clear();
        }

        char OnValidateName(string text, int charindex, char addedchar)
        {
            if (AccountUtil.IsForbiddenChar(addedchar))
            {
                return '\0';
            }

            return addedchar;
        }

        private void OnShowAddLib()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            AddLibView.Show(_data);
        }

        /// <summary>
        /// A confirmation from the picker replaces the selection with exactly what was checked
        /// there. It then refreshes the preview and reopens the side library with the new list.
        /// </summary>
        private void OnAddConfirmEvent(List<GroupBlockUserDataItem> sel)
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            _data.Clear();
            _data.AddRange(sel);
            UpdateIcon();
            UpdataSelected();
        }

        /// <summary>
        /// Shows the first selected entry's thumbnail as the listing preview, or the placeholder
        /// button when nothing is chosen. The add button is hidden once 20 entries are selected,
        /// matching the picker's limit.
        /// </summary>
        private void UpdateIcon()
        {
            if (_data.Count > 0)
            {
                var imgPath = LocalStorageManager.GetInstance().GetUserImagePath(_data[0].Thumb);
                Thumb.sprite = Module.Resource.ResourceModule.CreateUISprite(imgPath, Thumb.rectTransform.rect);
                NoneImage.gameObject.SetActive(false);
                Thumb.gameObject.SetActive(true);
            }
            else
            {
                NoneImage.gameObject.SetActive(true);
                Thumb.gameObject.SetActive(false);
            }
            
            SellLib.AddItemBtn.gameObject.SetActive(_data.Count < 20);
        }

        private void OnSelectNewItem(GroupBlockUserDataItem data, bool selected)
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            if (selected)
            {
                // Ignores a repeat selection of the same object, so _data holds no duplicate
                // references.
                if (!_data.Contains(data))
                {
                    _data.Add(data);
                }
            }
            else
            {
                _data.Remove(data);
            }
            UpdateIcon();
        }

        private void UpdataSelected()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            SellLib.AddItemBtn.gameObject.SetActive(_data.Count < 20);
            SellLib.Show(_data);
        }

        private void Clear()
        {
            DescText.text = "";
            NameText.text = "";
            PriceText.text = "";
            CoinToggle.isOn = true;
            // Called directly so the coin tip is shown even when the toggle was already on,
            // because setting isOn to its current value raises no change event.
            OnCoinType(true);
            lockToggle.isOn = true;
            DiamondToggle.isOn = false;
            NoneImage.gameObject.SetActive(true);
            Thumb.gameObject.SetActive(false);
            tipView.gameObject.SetActive(false);
            _data.Clear();
            SellLib.AddItemBtn.gameObject.SetActive(_data.Count < 20);
            UpdateIcon();
        }

        public void Show()
        {
            // Clear runs before activation. The panel then opens with the side library showing an
            // empty selection.
            Clear();    
            gameObject.SetActive(true);
            UpdataSelected();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            SellLib.Hide();
        }

        private byte[] GetCompressBytes(byte[] bytes)
        {
            // Compresses the whole buffer with gzip. Closing the gzip stream flushes its trailer
            // into the memory stream, so ToArray has to come after Close.
            MemoryStream ms = new MemoryStream();
            GZipOutputStream gzip = new GZipOutputStream(ms);
            gzip.Write(bytes, 0, bytes.Length);
            gzip.Close();
            byte[] compressBytes = ms.ToArray();
            return compressBytes;
        }

        private void UploadItem()
        {
            if (!Check()) return;
            
            var description = DescText.text.Trim();
            var resourceName = NameText.text.Trim();
            var priceText = PriceText.text.Trim();
            // An empty price field is sent as "0". Text that does not parse as an integer skips
            // the negative check and is sent as typed.
            var price = string.IsNullOrEmpty(priceText) ? "0" : priceText;
            if (int.TryParse(price, out var num))
            {
                if (num < 0)
                {
                    Alert.Show("价格不能为负数！");
                    return;   
                }
            }
            // Currency code: "2" for coin, "1" for diamond, and "0" if neither toggle is on.
            var priceType = CoinToggle.isOn ? "2" : (DiamondToggle.isOn ? "1" : "0");
            var groupDataJson = JsonConvert.SerializeObject(_data);
            byte[] byteArr = Encoding.UTF8.GetBytes(groupDataJson);
            byteArr = GetCompressBytes(byteArr);
            var group_data = new UTuple<string, byte[]>("group_data", byteArr);
            var textureList = new List<UTuple<string, byte[]>>();
            // Each distinct Thumb is read only once, and a missing file is still listed with an
            // empty byte array. For example, three entries with thumbs a, a and b yield two image
            // records.
            for (int i = 0; i < _data.Count; i++)
            {
                var blockData = _data[i];
                if (!textureList.Exists(e=>e.Item1 == blockData.Thumb))
                {
                    var imgPath = LocalStorageManager.GetInstance().GetUserImagePath(blockData.Thumb);
                    byte[] bytes = new byte[0];
                    if(File.Exists(imgPath)) 
                    {
                        bytes=File.ReadAllBytes(imgPath);    
                    }
                    var data = new UTuple<string, byte[]>(blockData.Thumb, bytes);
                    textureList.Add(data);
                }
            }
            // The image list is JSON but, unlike the group data, is not compressed.
            var iconJson = JsonConvert.SerializeObject(textureList);
            byte[] iconBytes = Encoding.UTF8.GetBytes(iconJson);
            var icon_data = new UTuple<string, byte[]>("icon_data", iconBytes);
            var fileDict = new Dictionary<string, UTuple<string, byte[]>>
            {
                { "file_resource_asset", group_data },
                { "file_resource_image_l", icon_data }
            };
            Dictionary<string, string> fields = new Dictionary<string, string>
            {
                { "price", price }, 
                { "playerShopLock", lockToggle.isOn.ToString() },
                { "priceType", priceType }, 
                { "description", description },
                { "resourceName", resourceName },
                {
                    "version", ""
                } 
            };
            // The name and price are stored trimmed, while _sentDesc keeps the untrimmed
            // description text.
            _sentName = resourceName;
            _sentDesc = DescText.text;
            _sentPrice = priceText;
            _sentCoin = CoinToggle.isOn;
            _sentThumb = _data[0].Thumb;
            var uploader = NetManager.GetInstance().SendUploadRequest("res/addPlayerShopResource", fileDict, fields);
            uploader.UploadCompleteEvent += OnUploadComplete;
            uploader.UploadErrorEvent += OnUploadError;
        }

        private void OnUploadError(string obj)
        {
            Alert.ShowWithKey("player_shop_upload_failed");
        }

        private void OnUploadComplete(byte[] obj)
        {
            var backMessage = JsonConvert.DeserializeObject(Encoding.UTF8.GetString(obj)) as JToken;
            
            // Any errCode other than "0" shows an error. A numeric code is mapped through NetError
            // with a fallback key, and a non-numeric one shows the limit message.
            if(backMessage["errCode"].ToString() != "0")
            {
                if(int.TryParse(backMessage["errCode"].ToString(), out var num))
                {
                    Alert.ShowWithKey(NetError.GetErrorMessageKey(num, "system_exception"));
                }
                else
                {
                    Alert.ShowWithKey("player_shop_stack_has_reached_limit");
                }
                return;
            }
            
            PlayerShopItemData data = new PlayerShopItemData();
            data.Id = backMessage["resId"].ToObject<long>();
            // The local listing is rebuilt from the form fields as they were when the upload was
            // sent.
            data.Name = _sentName;
            data.BuyType = _sentCoin ? CurrencyType.Coin : CurrencyType.Diamond;
            data.Desc = _sentDesc;
            data.Author = GameManager.GetInstance().GetModule<AccountModule>().GetNickName();
            data.Price = string.IsNullOrEmpty(_sentPrice) ? 0 : int.Parse(_sentPrice);
            var realPath = LocalStorageManager.GetInstance().GetUserImagePath(_sentThumb);
            // The thumbnail is copied into the image cache under a fixed suffix only if no cached
            // copy exists yet. An existing cached copy is kept as is.
            string ThumbCachePath = GameConfigData.GetImageCacheFolerPath(_sentThumb + ".playershopthumb");
            if (!File.Exists(ThumbCachePath))
            {
                File.Copy(realPath, ThumbCachePath);
            }
            data.Thumb = _sentThumb;
            StackSuccessfulEvent?.Invoke(data);
            Hide(); 
        }

        /// <summary>
        /// Requires at least one selected group and a non-blank name. Either failure shows an alert
        /// and stops the upload before anything is sent.
        /// </summary>
        private bool Check()
        {
            if (_data == null || _data.Count == 0)
            {
                Alert.ShowWithKey("player_shop_need_select_lib", AlertShowType.OK_Cancel);
                return false;
            }
            if (string.IsNullOrEmpty(NameText.text.Trim()))
            {
                Alert.ShowWithKey("player_shop_no_item_name", AlertShowType.OK_Cancel);
                return false;
            }
            return true;
        }
    }
}
