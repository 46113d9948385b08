/*
 * Shows one clothing item in the coin checkout list, with its translated name and coin price.
 */
using I2.Loc;
using Script.Config.ConfigData;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Shop
{
    public class ShopBuyClothesCoinListItem : MonoBehaviour
    {
        public Text CurrencyPrice;
        public Text ItemName;
        private IShopItemData _itemData;

        public void SetData(IShopItemData shopItemData)
        {
            _itemData = shopItemData;

            UpdateView();
        }

        private void UpdateView()
        {
            ItemName.text = LocalizationManager.GetTranslation(_itemData.Name);
            CurrencyPrice.text = _itemData.CoinPrice.ToString();
        }
    }
}
