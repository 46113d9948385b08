/*
 * Shows one owned role as a toggle with its translated name and thumbnail, and raises BuyEvent
 * with its data whenever the toggle changes. GetIsOn lets the bag panel find the chosen role.
 */
using System;
using I2.Loc;
using Script.Config.ConfigData;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Module.Account;
using Script.Module.Resource;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Shop
{
    public class ShopBagItem : MonoBehaviour
    {
        private IShopItemData _itemData;
        public Text ModelName;
        public Image ModelImg;
        public Toggle BuyBtn;

        public event Action<IShopItemData> BuyEvent;

        public void SetData(IShopItemData shopItemData)
        {
            // The listener is added on every call, so SetData is expected to run once per row.
            BuyBtn.onValueChanged.AddListener(OnItemClick);
            _itemData = shopItemData;

            UpdateView();
        }

        /// <summary>
        /// Runs when the toggle is turned on and also when it is turned off; the new state is not
        /// passed on.
        /// </summary>
        private void OnItemClick(bool isClick)
        {
            BuyEvent?.Invoke(_itemData);
        }

        private void OnDestroy()
        {
            BuyEvent = null;
        }

        public IShopItemData GetItemData()
        {
            return _itemData;
        }

        public bool GetIsOn()
        {
            return BuyBtn.isOn;
        }

        private void UpdateView()
        {
            ModelName.text = LocalizationManager.GetTranslation(_itemData.Name);
            ModelImg.sprite = ResourceModule.CreateUISprite(_itemData.ThumbPath,
                ModelImg.rectTransform.rect);
        }
    }
}
