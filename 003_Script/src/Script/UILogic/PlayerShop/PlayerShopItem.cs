/*
 * Player-shop entry with buy and download buttons. Buying checks the balance of the item's
 * currency, asks for confirmation with the price and currency name, and on OK calls BuyRequest,
 * which sends a PlayerShopBuy command unless a subclass overrides it. IsPurchased decides which
 * one of the two buttons is visible.
 */
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Module;
using Script.Module.Currency;
using Script.Module.Resource;
using Script.UILogic.Common;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Script.UILogic.PlayerShop
{
    public class PlayerShopItem : PlayerShopItemBase
    {
        public Text AuthorText;
        public Button BuyBtn;
        public Button Purchased;

        protected override void Awake()
        {
            base.Awake();
            BuyBtn.onClick.AddListener(OnBuy);
            Purchased.onClick.AddListener(OnDownload);
        }

        private void OnDownload()
        {
            new Script.GameLogic.PlayerShop.PlayerShopDownloader().Download(_data.Id, _data.Thumb, _data.IsLocked);
        }

        public override void OnBuy()
        {
            var currencyType = _data.BuyType;
            var currencyCount = GameManager.GetInstance().GetModule<CurrencyModule>().GetCurrencyCount(currencyType);
            // With too little currency only a notice is shown and no confirmation opens. A balance
            // equal to the price is enough.
            if (currencyCount < _data.Price)
            {
                Alert.ShowWithKey("shop_currency_not_enough", AlertShowType.Return);
                return;
            }
            var str = GameManager.GetInstance().GetModule<CurrencyModule>().GetCurrencyName(currencyType);
            Alert.ShowWithKey("shop_buy_notice", AlertShowType.OK_Cancel, new string[] { "PRICE", _data.Price.ToString(), "CURRENCY_TYPE", str }, OnConfirm );
        }

        private void OnConfirm(AlertCloseType obj)
        {
            if (obj == AlertCloseType.OK)
            {
                BuyRequest();
            }
        }
        protected virtual void BuyRequest()
        {
            PlayerShopBuy shopBuy = new PlayerShopBuy()
            {
                resId = (int)_data.Id
            };
            NetManager.GetInstance().SendCmdRequest(shopBuy);
        }

        /// <summary>
        /// Runs the base redraw, including its thumbnail cache or download, then fills in the
        /// author and the button state.
        /// </summary>
        protected override void UpdateView()
        {
            base.UpdateView();
            AuthorText.text = _data.Author;
            UpdatePurchased();
        }

        /// <summary>
        /// Marks the held data as bought and swaps the buy button for the download button without
        /// redrawing the rest of the row.
        /// </summary>
        public void SetPurchased()
        {
            _data.IsPurchased = true;
            UpdatePurchased();
        }

        protected void UpdatePurchased()
        {
            Purchased.gameObject.SetActive(_data.IsPurchased);
            BuyBtn.gameObject.SetActive(!_data.IsPurchased);
        }
    }

}
