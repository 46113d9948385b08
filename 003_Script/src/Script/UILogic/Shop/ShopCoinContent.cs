/*
 * Builds the coin pack list. A hidden template ShopCoinItem is cloned once per entry into Content,
 * and each clone's BuyEvent is passed on as ShopItemClickEvent. Each SetData call destroys the
 * earlier clones before building new ones, so the list always matches the latest data.
 */
using System;
using System.Collections.Generic;
using Script.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Shop
{
    public class ShopCoinContent : MonoBehaviour
    {
        public ShopCoinItem roleItemRenderer;
        private List<IShopItemData> _dataList;

        public LayoutGroup Content;
        public event Action<IShopItemData> ShopItemClickEvent;

        private List<ShopCoinItem> _itemList = new List<ShopCoinItem>();

        private void Awake()
        {
            roleItemRenderer.gameObject.SetActive(false);
        }

        public void SetData(List<IShopItemData> dataList)
        {
            _dataList = dataList;
            CreateView();
        }

        private void CreateView()
        {
            Clean();
            foreach (var shopItemData in _dataList)
            {
                var shopItem = Instantiate(roleItemRenderer);
                shopItem.gameObject.SetActive(true);
                shopItem.transform.SetParent(Content.transform, false);
                shopItem.SetData(shopItemData);
                shopItem.BuyEvent += OnShopItemClick;
                _itemList.Add(shopItem);
            }
        }

        private void OnShopItemClick(IShopItemData obj)
        {
            // The null-conditional call means a click is ignored when nothing is subscribed.
            ShopItemClickEvent?.Invoke(obj);
        }

        private void Clean()
        {
            if (_itemList == null)
            {
                return;
            }
            foreach (var shopItem in _itemList)
            {
                DestroyImmediate(shopItem.gameObject);
            }
            _itemList.Clear();
        }
    }
}
