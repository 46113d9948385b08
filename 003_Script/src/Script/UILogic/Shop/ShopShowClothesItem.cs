/*
 * Displays one clothes thumbnail and raises ConfirmEvent with its data when ConfrimBtn is clicked.
 * OnDestroy clears the subscribers.
 */
using System;
using Script.Interfaces;
using Script.Module.Resource;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Shop
{
    public class ShopShowClothesItem : MonoBehaviour
    {
        private IShopItemData _itemData;
        public event Action<IShopItemData> ConfirmEvent;
        public Button ConfrimBtn;
        public Image Pic;
        
        public void SetData(IShopItemData shopItemData)
        {
            _itemData = shopItemData;
            ConfrimBtn.onClick.AddListener(OnItemClick);
            _itemData = shopItemData;
            
            UpdateView();
        }

        private void OnItemClick()
        {
            ConfirmEvent?.Invoke(_itemData);
        }

        private void OnDestroy()
        {
            ConfirmEvent = null;
        }

        public IShopItemData GetItemData()
        {
            return _itemData;
        }

        private void UpdateView()
        {
            Pic.sprite = ResourceModule.CreateUISprite(_itemData.ThumbPath, Pic.rectTransform.rect);
            // Resizes the image to the sprite's native pixel size, so the thumbnail's size comes
            // from the asset rather than from the template.
            Pic.SetNativeSize();
        }
    }
}
