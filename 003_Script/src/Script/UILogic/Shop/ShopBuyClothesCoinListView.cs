/*
 * Confirmation step for buying clothes with coins: it lists the chosen items and sends all their
 * goods ids in one ShopRoleBuy request. Buy results come from the shop module events, which are
 * subscribed only while the view is enabled. On success it applies the server's equip list to the
 * clothes panel, saves it, closes itself and the buy list, and shows the bought items.
 */
using System.Collections.Generic;
using Script.Config.ConfigData;
using Script.Events;
using Script.Interfaces;
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Module;
using Script.Net;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Shop
{
    public class ShopBuyClothesCoinListView : MonoBehaviour
    {
        public ShopBuyClothesCoinListItem roleItemRenderer;
        private List<IShopItemData> _dataList;
        public LayoutGroup Content;

        private List<ShopBuyClothesCoinListItem> _itemList = new List<ShopBuyClothesCoinListItem>();
        public ShopClothesContent ClothesContentView;
        public Button CancleBtn;
        public Button ConfirmBtn;
        public Button CloseBtn;
        public ShopShowClothesContent ShowClothesContent;
        public ShopBuyClothesListView BuyClothesListView;
        private void Awake()
        {
            roleItemRenderer.gameObject.SetActive(false);
            CancleBtn.onClick.AddListener(OnCancle);
            ConfirmBtn.onClick.AddListener(OnConfirm);
            CloseBtn.onClick.AddListener(OnClose);
        }

        /// <summary>
        /// GameManager is checked because OnEnable and OnDisable can run when no instance exists.
        /// </summary>
        private void OnEnable()
        {
            if (GameManager.GetInstance() != null)
            {
                GameManager.GetInstance().GetModule<ShopModule>().OnBuySuccess += OnBuySuccess;
                GameManager.GetInstance().GetModule<ShopModule>().OnBuyFail += OnBuyFailed;
            }
        }

        private void OnDisable()
        {
            if (GameManager.GetInstance() != null)
            {
                GameManager.GetInstance().GetModule<ShopModule>().OnBuySuccess -= OnBuySuccess;
                GameManager.GetInstance().GetModule<ShopModule>().OnBuyFail -= OnBuyFailed;
            }
        }

        private void OnCancle()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Joins all goods ids with commas: the first id is written alone while idStr is still
        /// empty, so ids 3 and 7 become "3,7".
        /// </summary>
        private void OnConfirm()
        {
            var message = new ShopRoleBuy();
            foreach (var item in _dataList)
            {
                if (message.idStr == "")
                    message.idStr = item.GoodsId.ToString();
                else
                    message.idStr = message.idStr + "," + item.GoodsId;
            }

            NetManager.GetInstance().SendCmdRequest(message);
        }

        private void OnClose()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Rebuilds the rows before showing the view, so the list always matches the latest data.
        /// </summary>
        public void SetData(List<IShopItemData> dataList)
        {
            _dataList = dataList;
            CreateView();
            gameObject.SetActive(true);
        }

        private void CreateView()
        {
            Clean();
            foreach (var data in _dataList)
            {
                var itemRenderer = Instantiate(roleItemRenderer);
                itemRenderer.gameObject.SetActive(true);
                itemRenderer.transform.SetParent(Content.transform, false);
                itemRenderer.SetData(data);
                _itemList.Add(itemRenderer);
            }
        }

        private void Clean()
        {
            if (_itemList == null)
            {
                return;
            }

            foreach (var item in _itemList)
            {
                // Rows can already be destroyed from outside; those entries are skipped so only
                // live objects are destroyed.
                if (item != null)
                {
                    DestroyImmediate(item.gameObject);
                }
            }

            _itemList.Clear();
        }

        private void OnBuyFailed(int code, string errorMessage)
        {
            // The alert is keyed by the server message; a null message becomes an empty key.
            Alert.ShowWithKey(errorMessage ?? "", AlertShowType.Return, null, null, AlertStyle.Default);
        }

        public event System.Action<ShopRoleBuyCallbackMessage> BuyClothesListEvent;

        /// <summary>
        /// Outside listeners get the reply first. The comma-separated equips are then parsed into
        /// ids, for example "11,12" gives [11, 12], and an empty string gives an empty list.
        /// </summary>
        private void OnBuySuccess(ShopRoleBuyCallbackMessage message)
        {
            BuyClothesListEvent?.Invoke(message);

            var cacheIds = new List<int>();
            var equipsStr = message.equips;
            if (equipsStr != "")
            {
                var equipStrs = equipsStr.Split(',');
                foreach (var str in equipStrs)
                {
                    var tempId = int.Parse(str);
                    cacheIds.Add(tempId);
                }
            }

            // The ids are set before RefreshItem and OnSave, so the clothes panel redraws and
            // saves the purchased outfit.
            ClothesContentView.SetIdList(cacheIds);
            ClothesContentView.RefreshItem();

            ClothesContentView.OnSave();

            gameObject.SetActive(false);
            OnClose();
            BuyClothesListView.OnClose();
            // Called last, with the same data list that was sent to the server.
            ShowClothesContent.SetData(_dataList);
        }
    }
}
