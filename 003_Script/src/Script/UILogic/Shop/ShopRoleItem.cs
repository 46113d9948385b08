/*
 * Displays one shop entry: its translated name, its thumbnail sprite and its coin price. It raises
 * BuyEvent or BgClickEvent with its data when the buy button or the background is clicked. SetOwn
 * and SetNotOwn swap the buy button for the owned background and back.
 */
using System;
using System.Collections.Generic;
using Script.Interfaces;
using Script.Module.Resource;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Shop
{
    public class ShopRoleItem : MonoBehaviour
    {
        public Text NameLabel;
        public Image Pic;
        public Image CurrencyIcon;
        public Text CurrencyPrice;
        private IShopItemData _itemData;
        public Button BuyBtn;
        public Button BgBtn;
        public Image OwnBgImg;
        
        public event Action<IShopItemData> BuyEvent;
        public event Action<IShopItemData> BgClickEvent;
        
        /// <summary>
        /// Expected to be called once per row, as ShopRoleContent does, since each call adds
        /// another pair of click listeners.
        /// </summary>
        public void SetData(IShopItemData shopItemData)
        {
            BuyBtn.onClick.AddListener(OnItemClick);
            BgBtn.onClick.AddListener(OnBgClick);
            _itemData = shopItemData;
            
            UpdateView();
        }

        private void OnBgClick()
        {
            BgClickEvent?.Invoke(_itemData);
        }

        private void OnItemClick()
        {
            BuyEvent?.Invoke(_itemData);
        }

        /// <summary>
        /// Clearing both events drops the handlers ShopRoleContent attached, so the destroyed row
        /// holds no references to them.
        /// </summary>
        private void OnDestroy()
        {
            BuyEvent = null;
            BgClickEvent = null;
        }

        public IShopItemData GetItemData()
        {
            return _itemData;
        }

        private void UpdateView()
        {
            NameLabel.text = I2.Loc.LocalizationManager.GetTranslation(_itemData.Name);
            Pic.sprite = ResourceModule.CreateUISprite(_itemData.ThumbPath, Pic.rectTransform.rect);
            // Only CoinPrice is shown, whatever the diamond or RMB prices are.
            CurrencyPrice.text = _itemData.CoinPrice.ToString();
        }

        /// <summary>
        /// Returns true on the first id equal to this row's ItemId; an empty list gives false.
        /// </summary>
        public bool CheckIsHas(List<int> idList)
        {
            foreach (var id in idList)
            {
                if (id == _itemData.ItemId)
                {
                    return true;
                }
            }
            
            return false;
        }

        public void SetOwn()
        {
            BuyBtn.gameObject.SetActive(false);
            OwnBgImg.gameObject.SetActive(true);
        }

        public void SetNotOwn()
        {
            BuyBtn.gameObject.SetActive(true);
            OwnBgImg.gameObject.SetActive(false);
        }

        public void SetIsHasData(bool isHas)
        {
            _itemData.isHas = isHas;
        }
    }
}
