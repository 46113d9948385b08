/*
 * One coin pack row. BuyBtn and BuyBgBtn both raise BuyEvent with the same item data.
 */
using System;
using Script.Interfaces;
using Script.Manager;
using Script.Module.Resource;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Shop
{
    public class ShopCoinItem : MonoBehaviour
    {
        private IShopItemData _itemData;

        
        public Text DiamondNum;
        public Text CoinNum;

        public Button BuyBtn;
        public Button BuyBgBtn;
        public event Action<IShopItemData> BuyEvent;

        public void SetData(IShopItemData shopItemData)
        {
            BuyBtn.onClick.AddListener(OnItemClick);
            BuyBgBtn.onClick.AddListener(OnItemClick);
            _itemData = shopItemData;
            UpdateView();
        }

        private void OnItemClick()
        {
            BuyEvent?.Invoke(_itemData);
        }

        private void OnDestroy()
        {
            // Clearing the event on destroy drops this row's subscribers with it.
            BuyEvent = null;
        }

        public IShopItemData GetItemData()
        {
            return _itemData;
        }

        private void UpdateView()
        {
            DiamondNum.text = _itemData.DiamondPrice.ToString(); 
            // The coin label shows the Name text, not a numeric amount.
            CoinNum.text = _itemData.Name; 
        }

    }
}
