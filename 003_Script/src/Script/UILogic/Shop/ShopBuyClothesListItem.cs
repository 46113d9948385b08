/*
 * Shows one entry in the clothes buy list, with its thumbnail and coin price. It raises BuyEvent
 * when bought and CloseEvent when removed, and removing it destroys the entry.
 */
using System;
using Script.Config.ConfigData;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Module.Resource;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Shop
{
    public class ShopBuyClothesListItem : MonoBehaviour
    {
        public Image Pic;
        public Text CurrencyPrice;
        private IShopItemData _itemData;

        public event Action<IShopItemData> BuyEvent;
        public event Action<IShopItemData> CloseEvent;
        public Button BuyBtn;
        public Button CloseBtn;

        /// <summary>
        /// The listeners are added in Awake, once per instance, so SetData can be called again
        /// safely.
        /// </summary>
        private void Awake()
        {
            BuyBtn.onClick.AddListener(OnItemClick);
            CloseBtn.onClick.AddListener(OnClose);
        }

        /// <summary>
        /// CloseEvent is raised before Destroy, so listeners can still read this entry's data.
        /// </summary>
        private void OnClose()
        {
            CloseEvent?.Invoke(_itemData);
            Destroy(gameObject);
        }

        public void SetData(IShopItemData shopItemData)
        {
            _itemData = shopItemData;

            UpdateView();
        }

        private void OnItemClick()
        {
            BuyEvent?.Invoke(_itemData);
        }

        /// <summary>
        /// Only BuyEvent is cleared here; CloseEvent subscribers are not removed.
        /// </summary>
        private void OnDestroy()
        {
            BuyEvent = null;
        }

        public IShopItemData GetItemData()
        {
            return _itemData;
        }

        private void UpdateView()
        {
            Pic.sprite = ResourceModule.CreateUISprite(_itemData.ThumbPath,
                Pic.rectTransform.rect);

            CurrencyPrice.text = _itemData.CoinPrice.ToString();
        }
    }
}
