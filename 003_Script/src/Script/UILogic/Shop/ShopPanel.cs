/*
 * Builds and runs the shop panel. It fills the role, bag, clothes and coin lists from the
 * shop_goods and item_data configs. When an entry is clicked, it opens the matching buy or preview
 * view. After a purchase reply, it writes the diamond and coin balances into CurrencyModule. The
 * coin list is built once in OnInited from config alone, while the role, bag and clothes lists
 * depend on owned-item ids and are rebuilt in OnOfficialBuySuccess whenever ShopModule raises
 * OnBagListSuccess. OnEnable and OnDisable add and remove those ShopModule handlers as a pair, so
 * they do not pile up across show and hide cycles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Script.Config.ConfigData;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Net;
using Script.Manager.Object;
using Script.Module;
using Script.Module.Currency;
using Script.Net;
using Script.UILogic.Component;
using Script.UILogic.Common;
using Script.UILogic.Shop;
using UnityEngine;
using UnityEngine.UI;
using Script.Manager.Config.ConfigData;

namespace Script.UILogic.Shop
{
    public class ShopPanel : CommonPanel
    {
        public Toggle ShopRoleToggle;
        public Toggle ShopPartToggle;
        public Toggle ShopCoinToggle;
        public Toggle ShopDiamondToggle;
        public Toggle ShopStorageToggle;
        
        public GameObject ShopRoleView;
        public GameObject ShopPartView;
        public GameObject ShopStorageView;
        public GameObject ShopCoinView;
        public GameObject ShopDiamondView;
        
        public Button CloseBtn;

        public ShopItemDetail _detailPanel;
        public ShopShowRoleView _roleView;
        public ShopBuyRoleView _buyRoleView;
        
        public ShopRoleContent ShopRoleRoot;
        public ShopBagContent ShopBagRoot;
        public ShopCoinContent ShopCoinRoot;

        public ShopBuyCoinView _buyCoinView;
        public ShopClothesContent ShopClothesRoot;
        public ShopBuyClothesView _BuyClothesView;
        public ShopBuyClothesCoinListView _buyClothesCoinListView;

        /// <summary>
        /// Wires the button, toggle and child-view events once for the object's lifetime, after
        /// hiding the detail panel. The role list's buy button and the role preview's BuyEvent both
        /// route to OnItemBuy, and both clothes buy views route to OnClothesBuy.
        /// </summary>
        private void Awake()
        {
            _detailPanel.Hide();
            CloseBtn.onClick.AddListener(OnClose);
            ShopRoleToggle.onValueChanged.AddListener(OnShopRoleValueChanged);
            ShopPartToggle.onValueChanged.AddListener(OnShopPartValueChanged);
            ShopStorageToggle.onValueChanged.AddListener(OnShopStorageValueChanged);
            ShopCoinToggle.onValueChanged.AddListener(OnShopCoinValueChanged);
            ShopDiamondToggle.onValueChanged.AddListener(OnShopDiamondValueChanged);

            ShopRoleRoot.ShopItemClickEvent += OnItemBuy;
            ShopRoleRoot.ShopItemBgClickEvent += OnItemBgClick;
            _buyRoleView.BuyRoleCallBack += OnRoleBuy;
            _roleView.BuyEvent += OnItemBuy;
            ShopCoinRoot.ShopItemClickEvent += OnCoinItemBuy;
            _buyCoinView.BuyCoinCallBack += OnCoinBuy;
            ShopClothesRoot.ShopItemClickEvent += OnClothesItemClick;
            _BuyClothesView.BuyClothesCallBack += OnClothesBuy;
            _buyClothesCoinListView.BuyClothesListEvent += OnClothesBuy;
        }

        /// <summary>
        /// Subscribes to the owned-items reply only while the panel is active. If _gameManager is
        /// null at this point, nothing is subscribed, and no list refresh reaches this panel until
        /// a later enable finds it set.
        /// </summary>
        private void OnEnable()
        {
            if (_gameManager != null)
            {
                _gameManager.GetModule<ShopModule>().OnBagListSuccess +=OnOfficialBuySuccess;
                _gameManager.GetModule<ShopModule>().OnBagListFail += OnBagListFailed;
            }

        }

        private void OnDisable()
        {
            if (_gameManager != null)
            {
                _gameManager.GetModule<ShopModule>().OnBagListSuccess -=OnOfficialBuySuccess;
                _gameManager.GetModule<ShopModule>().OnBagListFail -= OnBagListFailed;
            }
        }

        /// <summary>
        /// Each toggle's on/off state drives its view's active state directly, so a view is visible
        /// exactly while its toggle is on; the five handlers differ only in the view they touch.
        /// </summary>
        private void OnShopRoleValueChanged(bool arg0)
        {
            ShopRoleView.SetActive(arg0);
        }

        private void OnShopPartValueChanged(bool arg0)
        {
            ShopPartView.SetActive(arg0);
        }

        private void OnShopStorageValueChanged(bool arg0)
        {
            ShopStorageView.SetActive(arg0);
        }

        private void OnShopCoinValueChanged(bool arg0)
        {
            ShopCoinView.SetActive(arg0);
        }

        private void OnShopDiamondValueChanged(bool arg0)
        {
            ShopDiamondView.SetActive(arg0);
        }

        /// <summary>
        /// Calls playerClothes.RestoreClothes on the player before hiding; this step runs only when
        /// the panel is closed through CloseBtn.
        /// </summary>
        private void OnClose()
        {
            var player = ObjectManager.GetInstance().GetPlayer();
            player.playerClothes.RestoreClothes();
            
            Hide();
        }

        /// <summary>
        /// Coin goods do not depend on which items are owned, so their list is built once here
        /// rather than on every reply.
        /// </summary>
        protected override void OnInited()
        {
            base.OnInited();
            ReadCoinData();
        }
        
        /// <summary>
        /// Sends a ShopItemList request with a page size of 1000 each time the panel is shown. The
        /// ownership-based lists are rebuilt when ShopModule raises OnBagListSuccess, which is
        /// handled by OnOfficialBuySuccess.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            var msg = new ShopItemList();
            msg.pageSize = 1000;
            NetManager.GetInstance().SendCmdRequest(msg);
        }

        private void CreateData()
        {
        }

        /// <summary>
        /// A null errorMessage is replaced by an empty string before it is passed to
        /// Alert.ShowWithKey with AlertShowType.Return.
        /// </summary>
        public void OnBagListFailed(int code, string errorMessage)
        {
            Alert.ShowWithKey(errorMessage??"",AlertShowType.Return);
        }

        /// <summary>
        /// Rebuilds the three ownership-dependent lists from one reply: every configured role good,
        /// the owned ids in the bag range, and the clothes goods in the clothes range. The same
        /// ownIds list is given to both the role and clothes contents to mark owned entries.
        /// </summary>
        public void OnOfficialBuySuccess(ShopItemListCallbackMessage message)
        {
            List<int> ownIds = new List<int>();
            var itemStr = message.equips;
            // equips is a comma-separated id list, so "510001,520011" gives ownIds [510001,
            // 520011]. An empty string leaves ownIds empty, and every entry then shows as not
            // owned. int.Parse throws FormatException on any entry that is not a whole number,
            // which stops this method before any content is updated.
            if (itemStr != "")
            {
                var itemStrArr = itemStr.Split(',');
                foreach (var itemString in itemStrArr)
                {
                    int itemId = int.Parse(itemString);
                    ownIds.Add(itemId);
                }
            }

            var goodsConfigData = _gameManager.GetManager<DataConfigManager>().GetConfigData<ShopGoodsConfigData>("shop_goods");
            var shopList = new List<IShopItemData>();
            // itemConfig supplies the model path, type and slot data by item id; it is looked up
            // again for each of those fields.
            var itemConfig = DataConfigManager.GetInstance().GetConfigData<global::Script.Config.ConfigData.ItemConfigData>("item_data");
            // Every role good in config is listed, owned or not. LimitNum and DisNum both copy
            // Num, and the thumbnail path is the image root plus shop/ImgPath.
            foreach (var configItem in goodsConfigData.GetShopRoleDictionary())
            {
                var item = configItem.Value;
                shopList.Add(new ShopItemData()
                {
                    GoodsId = item.GoodsId,
                    ItemId = item.ItemId,
                    ThumbPath = GameConfigData.GetImageRootPath(Path.Combine("shop",item.ImgPath)),
                    ModelPath = itemConfig.GetItemDataById(item.ItemId).ResPath,
                    ItemType = itemConfig.GetItemDataById(item.ItemId).TypeID,
                    Name = item.ItemName,
                    CoinPrice = item.CoinPrice,
                    DiamondPrice = item.DiamondPrice,
                    RMBPrice = item.RMBRPrice,
                    Num = item.Num,
                    LimitNum = item.Num,
                    DisNum = item.Num,
                    Desc = item.Des,
                    IsCanFit = item.IsCanFit,
                    NeedSlot = itemConfig.GetItemDataById(item.ItemId).NeedSlot,
                    SlotName = itemConfig.GetItemDataById(item.ItemId).SlotName,
                    ShopTypes = item.ShopTypes,
                });
            }
            ShopRoleRoot.SetData(shopList, ownIds);

            var bagDataList = new List<IShopItemData>();
            foreach (var ownId in ownIds)
            {
                // The bag takes only owned ids in the half-open range [510000, 520000): 515000 is
                // included, while 509999 and 520000 are not. Each id is looked up in the role
                // goods by item id, so the bag follows the order of the equips string rather than
                // config order.
                if (ownId < 520000 && ownId >= 510000)
                {
                    var dataItem = goodsConfigData.GetShopRoleDataByItemId(ownId);
                    bagDataList.Add(new ShopItemData()
                    {
                        GoodsId = dataItem.GoodsId,
                        ItemId = dataItem.ItemId,
                        ThumbPath = GameConfigData.GetImageRootPath(Path.Combine("shop", dataItem.ImgPath)),
                        ModelPath = itemConfig.GetItemDataById(dataItem.ItemId).ResPath,
                        ItemType = itemConfig.GetItemDataById(dataItem.ItemId).TypeID,
                        Name = dataItem.ItemName,
                        CoinPrice = dataItem.CoinPrice,
                        DiamondPrice = dataItem.DiamondPrice,
                        RMBPrice = dataItem.RMBRPrice,
                        Num = dataItem.Num,
                        LimitNum = dataItem.Num,
                        DisNum = dataItem.Num,
                        Desc = dataItem.Des,
                        IsCanFit = dataItem.IsCanFit,
                        NeedSlot = itemConfig.GetItemDataById(dataItem.ItemId).NeedSlot,
                        SlotName = itemConfig.GetItemDataById(dataItem.ItemId).SlotName,
                        ShopTypes = dataItem.ShopTypes,
                    });
                }
            }
            ShopBagRoot.SetData(bagDataList);
            var clothesList = new List<IShopItemData>();
            foreach (var configItem in goodsConfigData.GetShopClothesDictionary())
            {
                var item = configItem.Value;
                // Clothes goods are kept only when ItemId is in [520010, 530000); for example,
                // 520009 is dropped and 520010 is kept.
                if (item.ItemId >= 520010 && item.ItemId < 530000)
                {
                    clothesList.Add(new ShopItemData()
                    {
                        GoodsId = item.GoodsId,
                        ItemId = item.ItemId,
                        ThumbPath = GameConfigData.GetImageRootPath(Path.Combine("shop", item.ImgPath)),
                        ModelPath = itemConfig.GetItemDataById(item.ItemId).ResPath,
                        ItemType = itemConfig.GetItemDataById(item.ItemId).TypeID,
                        Name = item.ItemName,
                        CoinPrice = item.CoinPrice,
                        DiamondPrice = item.DiamondPrice,
                        RMBPrice = item.RMBRPrice,
                        Num = item.Num,
                        LimitNum = item.Num,
                        DisNum = item.Num,
                        Desc = item.Des,
                        IsCanFit = item.IsCanFit,
                        NeedSlot = itemConfig.GetItemDataById(item.ItemId).NeedSlot,
                        SlotName = itemConfig.GetItemDataById(item.ItemId).SlotName,
                        ShopTypes = item.ShopTypes,
                    });
                }
            }
            ShopClothesRoot.SetData(clothesList, ownIds);
        }
        
        /// <summary>
        /// Purchase replies carry the new totals, which overwrite the stored balances: cash becomes
        /// the diamond balance and money becomes the coin balance. OnCoinBuy and OnClothesBuy apply
        /// the same mapping.
        /// </summary>
        private void OnRoleBuy(ShopRoleBuyCallbackMessage obj)
        {
          _gameManager.GetModule<CurrencyModule>().SetCurrency(CurrencyType.Diamond, obj.cash);
          _gameManager.GetModule<CurrencyModule>().SetCurrency(CurrencyType.Coin, obj.money);
        }

        /// <summary>
        /// A buy click from the role list or from the preview view opens the role buy view with the
        /// clicked data; clicking an entry's background opens the preview instead.
        /// </summary>
        private void OnItemBuy(IShopItemData data)
        {
            _buyRoleView.Show(data);
        }

        private void OnItemBgClick(IShopItemData data)
        {
            _roleView.Show(data);
        }

        private void OnCoinItemBuy(IShopItemData data)
        {
            _buyCoinView.Show(data);
        }

        private void OnCoinBuy(ShopRoleBuyCallbackMessage obj)
        {
            _gameManager.GetModule<CurrencyModule>().SetCurrency(CurrencyType.Diamond, obj.cash);
            _gameManager.GetModule<CurrencyModule>().SetCurrency(CurrencyType.Coin, obj.money);
        }

        /// <summary>
        /// Builds the coin goods list with the same field mapping as the role goods and hands it to
        /// ShopCoinRoot without any owned-id list.
        /// </summary>
        private void ReadCoinData()
        {
            var goodsConfigData = _gameManager.GetManager<DataConfigManager>().GetConfigData<ShopGoodsConfigData>("shop_goods");
            var shopList = new List<IShopItemData>();
            var itemConfig = DataConfigManager.GetInstance().GetConfigData<global::Script.Config.ConfigData.ItemConfigData>("item_data");
            foreach (var configItem in goodsConfigData.GetShopCoinDictionary())
            {
                var item = configItem.Value;
                shopList.Add(new ShopItemData()
                {
                    GoodsId = item.GoodsId,
                    ItemId = item.ItemId,
                    ThumbPath = GameConfigData.GetImageRootPath(Path.Combine("shop",item.ImgPath)),
                    ModelPath = itemConfig.GetItemDataById(item.ItemId).ResPath,
                    ItemType = itemConfig.GetItemDataById(item.ItemId).TypeID,
                    Name = item.ItemName,
                    CoinPrice = item.CoinPrice,
                    DiamondPrice = item.DiamondPrice,
                    RMBPrice = item.RMBRPrice,
                    Num = item.Num,
                    LimitNum = item.Num,
                    DisNum = item.Num,
                    Desc = item.Des,
                    IsCanFit = item.IsCanFit,
                    NeedSlot = itemConfig.GetItemDataById(item.ItemId).NeedSlot,
                    SlotName = itemConfig.GetItemDataById(item.ItemId).SlotName,
                    ShopTypes = item.ShopTypes,
                });
            }
            ShopCoinRoot.SetData(shopList);
        }

        private void OnClothesItemClick(IShopItemData data)
        {
            _BuyClothesView.Show(data);
        }

        private void OnClothesBuy(ShopRoleBuyCallbackMessage obj)
        {
            _gameManager.GetModule<CurrencyModule>().SetCurrency(CurrencyType.Diamond, obj.cash);
            _gameManager.GetModule<CurrencyModule>().SetCurrency(CurrencyType.Coin, obj.money);
        }
    }
}
