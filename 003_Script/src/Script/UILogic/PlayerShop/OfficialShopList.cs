/*
 * Rebuilds the official shop each time it is shown by turning every entry of the
 * official_shop_goods config into an OfficialShopItemData and passing the list to SetData. The
 * config is fetched once and kept in goodsConfig, and purchase state comes from ShopModule's bag
 * check on the item id.
 */
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.Module;
using Script.Module.Currency;
using Script.UILogic.Common;
using System.Collections.Generic;

namespace Script.UILogic.PlayerShop
{
    public class OfficialShopList : PlayerShopListBase
    {
        OfficialGoodsConfig goodsConfig;

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void OnShow()
        {
            base.OnShow();
            List<PlayerShopItemData> list = new List<PlayerShopItemData>();

            if (goodsConfig == null)
            {
                goodsConfig = DataConfigManager.GetInstance().GetConfigData<OfficialGoodsConfig>("official_shop_goods");
            }
            foreach (var item in goodsConfig.goodsList)
            {
                // A nonzero DiamondPrice wins: DiamondPrice 50 and CoinPrice 300 give Price 50 in
                // Diamond, while DiamondPrice 0 falls back to CoinPrice in Coin. Every entry is
                // marked locked, with an empty author and zero total purchases.
                OfficialShopItemData goods = new OfficialShopItemData
                {
                    Id = item.GoodsId,
                    PackageId = item.packageID,
                    Thumb = item.ImgPath,
                    Name = item.ItemName,
                    IsPurchased = GameManager.GetInstance().GetModule<ShopModule>().HasBagItem(item.ItemId),
                    IsLocked = true,
                    Price =  item.DiamondPrice != 0 ? item.DiamondPrice : item.CoinPrice,
                    BuyType = item.DiamondPrice != 0 ? CurrencyType.Diamond : CurrencyType.Coin,
                    Author = "",
                    TotalPurchased = 0,
                    Desc = item.Des,
                };
                list.Add(goods);
            }

            SetData(list);
        }

        public override PlayerShopItemBase AddData(PlayerShopItemData playerShopItemData)
        {
            return base.AddData(playerShopItemData);
        }
    }
}
