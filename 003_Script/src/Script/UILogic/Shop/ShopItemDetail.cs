/*
 * A popup showing one item's price, description, name and thumbnail; Show(data) switches it on and
 * then fills it. Buy subscribes OnNetWorkdSendError to NetManager's send-error event. That
 * handler, HandleBuyResult and Hide each unsubscribe it, and the first two also hide
 * PromptRotation. Clicking CloseCollider hides the popup through UIEventTrigger.
 */
using Script.Interfaces;
using Script.Manager.Net;
using Script.Module.Resource;
using Script.UILogic.Component;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Shop
{
    /// <summary>
    /// 物品详情界面 
    /// </summary>
    public class ShopItemDetail : MonoBehaviour
    {
        public Image CurrencyIcon;
        public Image ThumbImage;
        public Text PriceText;
        public Text DescText;
        public Text NameText;
        private IShopItemData _shopItemData;

        public Button BuyButton;
        public GameObject CloseCollider;

        private void Awake()
        {
            BuyButton.onClick.AddListener(OnBuy);
            UIEventTrigger.Get(CloseCollider.gameObject).onClick += OnClose;
        }

        private void OnClose(GameObject obj)
        {
            Hide();
        }

        private void OnBuy()
        {
            // Once subscribed, a network send error while the popup is open shows the connection
            // alert.
            NetManager.GetInstance().NetworkSendErrorEvent += OnNetWorkdSendError;
        }

        public void SetData(IShopItemData shopItemData)
        {
            _shopItemData = shopItemData;
            UpdateView();
        }

        private void UpdateView()
        {
            // The price label always shows CoinPrice.
            PriceText.text = _shopItemData.CoinPrice.ToString();
            DescText.text = _shopItemData.Desc;
            NameText.text = _shopItemData.Name;
            ThumbImage.sprite = ResourceModule.CreateUISprite(_shopItemData.ThumbPath, ThumbImage.rectTransform.rect);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetWorkdSendError;
        }

        public void Show(IShopItemData shopItemData)
        {
            Show();
            SetData(shopItemData);
        }

        public void HandleBuyResult(bool suc)
        {
            PromptRotation.Hide();
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetWorkdSendError;
        }

        private void OnNetWorkdSendError()
        {
            // The alert key is fixed, and the handler unsubscribes itself so it reacts only once
            // per subscription.
            Alert.ShowWithKey("net_connect_error", AlertShowType.OK_Cancel);
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetWorkdSendError;
            PromptRotation.Hide();
        }
    }
}
