/*
 * Turns a list of shop item data into ShopRoleItem rows cloned from a hidden template. Each row's
 * buy and background clicks are forwarded outward as this component's own events, and each row is
 * marked owned or not from an id list. SetData rebuilds all rows, while SetIdList only stores new
 * ids, so RefreshItem must follow it before the rows change.
 */
using System;
using System.Collections.Generic;
using Script.Interfaces;
using Script.Module.Resource;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Shop
{
    public class ShopRoleContent : MonoBehaviour
    {
        public ShopRoleItem roleItemRenderer;
        private List<ShopRoleItem> _itemList = new List<ShopRoleItem>();
        private List<IShopItemData> _dataList;
        private List<int> _itemIdList = new List<int>();

        public event Action<IShopItemData> ShopItemClickEvent; 
        public event Action<IShopItemData> ShopItemBgClickEvent;
        public LayoutGroup Content;

        private void Awake()
        {
            // The template stays inactive so only the clones appear in the layout.
            roleItemRenderer.gameObject.SetActive(false);
        }

        public void SetData(List<IShopItemData> dataList, List<int> idList)
        {
            _dataList = dataList;
            _itemIdList = idList;
            CreateView();
        }

        public void SetIdList(List<int> idList)
        {
            _itemIdList = idList;
        }

        private void CreateView()
        {
            // Old rows are destroyed immediately rather than at the end of the frame, so they
            // leave the layout before the new clones are added.
            Clean();
            foreach (var shopItem in _dataList)
            {
                var item = GameObject.Instantiate(roleItemRenderer);
                item.gameObject.SetActive(true);
                // With worldPositionStays false, each clone keeps its template-local layout under
                // Content.
                item.transform.SetParent(Content.transform, false);
                item.SetData(shopItem);
                item.BuyEvent += OnShopItemClick;
                item.BgClickEvent += OnShopBgItemClick;
                _itemList.Add(item);
            }
            RefreshItem();
        }

        private void OnShopItemClick(IShopItemData obj)
        {
            ShopItemClickEvent?.Invoke(obj);
        }

        private void OnShopBgItemClick(IShopItemData obj)
        {
            ShopItemBgClickEvent?.Invoke(obj);
        }

        private void Clean()
        {
            if (_itemList == null)
            {
                return;
            }
            
            foreach (var item in _itemList)
            {
                GameObject.DestroyImmediate(item.gameObject);
            }
            
            _itemList.Clear();
        }

        public void RefreshItem()
        {
            foreach (var item in _itemList)
            {
                // Ownership is a linear scan of the id list for each row. The result is also
                // written onto the row's data object, so handlers that later receive that data can
                // read isHas.
                if (item.CheckIsHas(_itemIdList))
                {
                    item.SetOwn();
                    item.SetIsHasData(true);
                }
                else
                {
                    item.SetNotOwn();
                    item.SetIsHasData(false);
                }
            }
        }
    }
}
