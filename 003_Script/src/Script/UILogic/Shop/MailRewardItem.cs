/*
 * Shows one reward entry in the reward popup, with its translated item name, the count and the
 * item icon from item config. A button click passes the entry's data back to its listener through
 * ConfirmEvent.
 */
using System;
using System.IO;
using I2.Loc;
using Script.Config.ConfigData;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Module.Resource;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Shop
{
    public class MailRewardItem : MonoBehaviour
    {
        private MailRewardData _itemData;
        public Button ConfrimBtn;
        public Text NameText;
        public Image Pic;

        public event Action<MailRewardData> ConfirmEvent;

        /// <summary>
        /// Each call adds another click listener, so it is expected to run once per instance.
        /// </summary>
        public void SetData(MailRewardData shopItemData)
        {
            _itemData = shopItemData;
            ConfrimBtn.onClick.AddListener(OnItemClick);

            UpdateView();
        }

        private void OnItemClick()
        {
            ConfirmEvent?.Invoke(_itemData);
        }

        private void OnDestroy()
        {
            // Clears the subscribers so the destroyed entry no longer holds the handlers that were
            // attached to it.
            ConfirmEvent = null;
        }

        public MailRewardData GetItemData()
        {
            return _itemData;
        }

        private void UpdateView()
        {
            var itemConfigData = GameManager.GetInstance().GetManager<DataConfigManager>()
                .GetConfigData<ItemConfigData>("item_data");
            // The name and count share one text, for example "Coin  X5".
            NameText.text = LocalizationManager.GetTranslation(itemConfigData.GetItemDataById(_itemData.Id).Name) +
                            "  X" + _itemData.Num;
            var iconPath =
                GameConfigData.GetImageRootPath(Path.Combine("Item",
                    itemConfigData.GetItemDataById(_itemData.Id).IconPath));
            Pic.sprite = ResourceModule.CreateUISprite(iconPath,
                Pic.rectTransform.rect);
            // Resizes the image to the sprite's own size rather than the prefab's rect.
            Pic.SetNativeSize();
        }
    }
}
