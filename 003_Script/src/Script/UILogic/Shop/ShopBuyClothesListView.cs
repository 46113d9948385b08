/*
 * Shows the clothes the player picked but does not own, one row per item, built from the data
 * passed to SetData. Each row is a clone of a hidden template row, placed under Content and
 * tracked in _itemList so that Clean can destroy it before the next build. Confirm collects the
 * data of every row still listed and hands it to CoinListView. A row that raises CloseEvent is
 * dropped from the list, and the panel hides once no rows remain. Cancel and Close both only hide
 * the panel.
 */
using System.Collections.Generic;
using Script.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Shop
{
    public class ShopBuyClothesListView : MonoBehaviour
    {
        public ShopBuyClothesListItem roleItemRenderer;
        private List<IShopItemData> _dataList;

        public LayoutGroup Content;
        public Button CancleBtn;
        public Button ConfirmBtn;
        public Button CloseBtn;
        public ShopBuyClothesCoinListView CoinListView;
        private List<ShopBuyClothesListItem> _itemList = new List<ShopBuyClothesListItem>(); 

        private void Awake()
        {
            // The template row stays hidden; only the clones made in CreateView are switched on.
            roleItemRenderer.gameObject.SetActive(false);
            CancleBtn.onClick.AddListener(OnCancle);
            ConfirmBtn.onClick.AddListener(OnConfirm);
            CloseBtn.onClick.AddListener(OnClose);
        }

        private void OnCancle()
        {
            gameObject.SetActive(false);
        }

        private void OnConfirm()
        {
            // Rows removed through OnItemDestroy are no longer in _itemList, so only the items
            // still listed reach CoinListView.
            List<IShopItemData> itemDatas = new List<IShopItemData>();
            foreach (var itemList in _itemList)
            {
                if (itemList != null)
                {
                    itemDatas.Add(itemList.GetItemData());
                }
            }
            CoinListView.SetData(itemDatas);
        }

        public void OnClose()
        {
            gameObject.SetActive(false);
        }

        public void SetData(List<IShopItemData> dataList)
        {
            // The list is kept by reference, and the rows are rebuilt before the panel is switched
            // on.
            _dataList = dataList;
            CreateView();
            gameObject.SetActive(true);
        }

        private void CreateView()
        {
            // Clearing first makes a repeated SetData call replace the rows instead of adding to
            // them.
            Clean();
            foreach (var shopItemData in _dataList)
            {
                var shopItem = Instantiate(roleItemRenderer);
                shopItem.gameObject.SetActive(true);
                // Passing false keeps the clone's local layout values, so the LayoutGroup can
                // place it.
                shopItem.transform.SetParent(Content.transform, false);
                shopItem.SetData(shopItemData);
                shopItem.BuyEvent += OnShopItemClick;
                shopItem.CloseEvent += OnItemDestroy;
                _itemList.Add(shopItem);
            }
        }

        private void OnShopItemClick(IShopItemData obj)
        {
        }
        
        // 点击衣服时如果服装栏为空的情况下执行关闭
        private void OnItemDestroy(IShopItemData obj)
        {
            foreach (var shopItem in _itemList)
            {
                // Matches by ItemId, so if two rows share an id, only the first one found is
                // removed.
                if (obj.ItemId == shopItem.GetItemData().ItemId)
                {
                    // The break right after Remove stops the foreach before it moves on, because
                    // moving an enumerator forward after its list has changed throws
                    // InvalidOperationException.
                    _itemList.Remove(shopItem);
                    if (_itemList.Count == 0 || _itemList == null)
                    {
                        gameObject.SetActive(false);
                    }
                    break;
                }
            }
        }

        private void Clean()
        {
            if (_itemList == null)
            {
                return;
            }
            foreach (var shopItem in _itemList)
            {
                if (shopItem != null)
                {
                    // DestroyImmediate removes the old rows at once, before new clones are
                    // parented in the same call.
                    DestroyImmediate(shopItem.gameObject);
                }
            }
            _itemList.Clear();
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }
    }
}
