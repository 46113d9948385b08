/*
 * One row of the clothes shop. It shows an item's localized name, thumbnail and coin price, and
 * tracks two separate states. Selection lives in isSelect: a background click toggles it and
 * reports the new value through BgClickEvent, and the content can also change it with ChangeBg and
 * Reset. Ownership lives in the shared item data, through SetIsHasData and GetIsHas. The buy
 * button only raises BuyEvent with the item data.
 */
using System;
using System.Collections.Generic;
using Script.Interfaces;
using Script.Module.Resource;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Shop
{
    public class ShopClothesItem : MonoBehaviour
    {
        public Text NameLabel;
        public Image Pic;
        public Text CurrencyPrice;
        private IShopItemData _itemData;
        public Button BuyBtn;
        public Button BgBtn;

        public Image OwnBgImg;
        public Image SelectImg;
        private bool isSelect;

        public event Action<IShopItemData> BuyEvent;
        public event Action<IShopItemData,bool> BgClickEvent;
        public void SetData(IShopItemData shopItemData)
        {
            BuyBtn.onClick.AddListener(OnBuyClick);
            BgBtn.onClick.AddListener(OnBgClick);
            _itemData = shopItemData;
            UpdateView();
        }

        public void OnBgClick()
        {
            // The toggle comes first, so the event carries the state after the click.
            isSelect = !isSelect;
            SelectImg.gameObject.SetActive(isSelect);
            BgClickEvent.Invoke(_itemData,isSelect);
        }

        public void ChangeBg()
        {
            // Toggles without raising BgClickEvent, so the content can change a selection without
            // coming back into its own click handler.
            isSelect = !isSelect;
            SelectImg.gameObject.SetActive(isSelect);
        }
        public void Reset()
        {
            isSelect = false;
            SelectImg.gameObject.SetActive(isSelect);
        }
        private void OnBuyClick()
        {
            BuyEvent?.Invoke(_itemData);
        }

        private void OnDestroy()
        {
            // Clearing the events on destroy drops this row's subscribers along with it.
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
            // The sprite is built to fit Pic's current rect.
            Pic.sprite = ResourceModule.CreateUISprite(_itemData.ThumbPath, Pic.rectTransform.rect);
            CurrencyPrice.text = _itemData.CoinPrice.ToString();
        }

        /// <summary>
        /// A linear scan that returns true on the first match; an empty list gives false.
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
            // This writes to the data object the content also holds, so the ownership flag is
            // shared rather than kept per row.
            _itemData.isHas = isHas;
        }

        public bool GetIsHas()
        {
            return _itemData.isHas;
        }

        public bool GetSelectState()
        {
            return isSelect;
        }

    }
}
