/*
 * Shows the detail popup for one player-shop entry. Show stores the chosen PlayerShopItemBase and
 * fills in the name, price, currency mark and lock marks. It also shows the one action button that
 * fits the entry's ownership and purchase state. It then fills detailRoot with thumbnail tiles
 * cloned from the hidden detailItem template: from the edit source page config for official items,
 * from the entry's loaded icons otherwise, and when neither is ready it waits on the entry's
 * OnLoadedIcons event. Picking a tile copies its sprite to the large Thumb, and buy, withdraw and
 * close all go through Hide, which deactivates the popup and destroys the cloned tiles.
 */
using System;
using System.Collections.Generic;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Manager.Net;
using Script.Module.Resource;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.UI;
using Script.Config.ConfigData;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using UgcCore.DataCore;


namespace Script.UILogic.PlayerShop
{
    public class PlayerShopItemDetail : MonoBehaviour
    {
        public Text NameText;
        public Text PriceText;

        public Text DescText;

        public GameObject CoinGo;
        public GameObject DiamondGo;

        public Button OkBtn;
        public Button BuyBtn;
        public Button OfflineBtn;
        public Button CancelBtn;
        public Button CloseBtn;

        public Image Thumb;

        public Button NoneImage;

        public GameObject lockYes;
        public GameObject lockNo;


        public Transform detailRoot;
        
        public PlayerShopDetailItem detailItem;

        /// <summary>
        /// Entry the popup is showing; Hide does not reset it, so OnBuyBtn and OnOfflineConfirm can
        /// still use it after hiding.
        /// </summary>
        private PlayerShopItemBase shopItem;

        private PlayerShopItemBase lastShopItem;

        /// <summary>
        /// Edit source page config, loaded when the first official item is shown and reused after
        /// that.
        /// </summary>
        private EditSourcePageListData editSource;
        
        /// <summary>
        /// Wires the buttons once, starts with the locked mark shown and hides the detailItem
        /// template, which stays in detailRoot as the source that InitItems clones.
        /// </summary>
        private void Awake()
        {
            OkBtn.onClick.AddListener(OnClose);
            OfflineBtn.onClick.AddListener(OnOfflineBtn);
            CancelBtn.onClick.AddListener(OnClose);
            CloseBtn.onClick.AddListener(OnClose);
            
            BuyBtn.onClick.AddListener(OnBuyBtn);
            lockYes.SetActive(true);
            lockNo.SetActive(false);
            detailItem.gameObject.SetActive(false);
        }

        private void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLOSEWINDOW);
            Hide();
        }

        private void OnDisable()
        {
            // Puts the placeholder sprite back into Thumb so no earlier entry's image stays there;
            // this runs on every deactivation, including the one inside Hide.
            Thumb.sprite= NoneImage.GetComponent<Image>().sprite;
            Clear();
        }

        private void OnBuyBtn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            // Hide keeps shopItem, so OnBuy still runs on the entry that was shown.
            Hide();
            shopItem.OnBuy();
        }

        private void UpdateIcon()
        {
            // With an entry, Thumb takes the entry's icon sprite and replaces the placeholder;
            // with none, the placeholder is shown instead.
            if (shopItem)
            {
                Thumb.sprite = shopItem.Icon.sprite;
                NoneImage.gameObject.SetActive(false);
                Thumb.gameObject.SetActive(true);
            }
            else
            {
                NoneImage.gameObject.SetActive(true);
                Thumb.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Requires shopItem to be set. Exactly one of the three action buttons ends up visible:
        /// the player's own entry gets withdraw, someone else's purchased entry gets OK, and an
        /// unbought entry gets Buy.
        /// </summary>
        private void Init()
        {
            DescText.text = shopItem.Data.Desc;
            NameText.text = shopItem.Data.Name;
            PriceText.text = shopItem.Data.Price.ToString();
            CoinGo.SetActive(shopItem.Data.BuyType==Script.Module.Currency.CurrencyType.Coin);
            DiamondGo.SetActive(shopItem.Data.BuyType==Script.Module.Currency.CurrencyType.Diamond);
            lockYes.SetActive(shopItem.Data.IsLocked);
            lockNo.SetActive(!shopItem.Data.IsLocked);
            // Placeholder defaults, which UpdateIcon below replaces when shopItem is set.
            NoneImage.gameObject.SetActive(true);
            Thumb.gameObject.SetActive(false);
            OkBtn.gameObject.SetActive(!shopItem.Data.IsMine&&shopItem.Data.IsPurchased);
            BuyBtn.gameObject.SetActive(!shopItem.Data.IsMine&&!shopItem.Data.IsPurchased);
            OfflineBtn.gameObject.SetActive(shopItem.Data.IsMine);
            UpdateIcon();
        }
        
        public void Show(PlayerShopItemBase item)
        {

            lastShopItem = shopItem;
            shopItem = item;
            // Activated first, as the first activation runs Awake, which resets the lock marks.
            gameObject.SetActive(true);
            Init();
            InitItems();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            Clear();
            if (shopItem)
            {
                // Ends the wait started in InitItems so a later icon load no longer reaches this
                // popup; removing a handler that was never added does nothing.
                shopItem.OnLoadedIcons -= OnLoadItems;
            }

        }



        private void OnOfflineBtn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            // The withdraw is sent only from OnOfflineConfirm, and only when the alert closes with
            // OK.
            Alert.ShowWithKey("player_shop_confirm_withdraw", AlertShowType.OK_Cancel, null, OnOfflineConfirm);
        }

        private void OnOfflineConfirm(AlertCloseType obj)
        {
            if (obj != AlertCloseType.OK)
            {
                return;
            }
            Hide();
            PlayerShopWithdraw cmdData = new PlayerShopWithdraw
            {
                resId = shopItem.GetId()
            };
            // The busy prompt stays until the withdraw reply or error handlers in
            // PlayerShopListBase hide it; if the request cannot be sent it is hidden here at once.
            PromptRotation.Show(8f);
            bool success = NetManager.GetInstance().SendCmdRequest(cmdData);
            if (!success)
            {
                PromptRotation.Hide();
            }
        }

        private void InitItems()
        {
            // Removes tiles left from an earlier Show before building the new ones.
            Clear();
            if (shopItem.Data is OfficialShopItemData)
            {
                if (editSource == null)
                {
                    editSource = DataConfigManager.GetInstance().GetConfigData<EditSourcePageListData>("edit_source_page_list");
                }
                EditSourcePageData pageData = editSource.GetPageData(shopItem.Data.PackageId);
                if (pageData != null)
                {
                    foreach (EditSourcePageItemData item in pageData.Data)
                    {
                        // Page entries with SrcId 0 get no tile.
                        if (item.SrcId == 0)
                        {
                            continue;
                        }
                        // Each tile is a template clone placed under detailRoot with local layout
                        // kept, then activated and wired to OnSelectedItem.
                        PlayerShopDetailItem dItem = Instantiate(detailItem, detailRoot, false);
                        dItem.gameObject.SetActive(true);
                        dItem.OnSelectedEvent = OnSelectedItem;
                        Sprite icon = ResourceModule.CreateUISprite(item.ThumbPath, dItem.Thumb.rectTransform.rect);
                        dItem.SetData(icon);
                    }
                }
            }
            else if(shopItem.icons!=null&&shopItem.icons.Count>0)
            {
                for (int i = 0; i < shopItem.icons.Count; i++)
                {
                    UTuple<string, byte[]> icon = shopItem.icons[i];
                    string path = null;
                    // The first tile uses the entry's own Thumb name and the others use their
                    // icon's Item1, both with a ".playershopthumb" suffix in the image cache
                    // folder; Thumb "player_shop_42" gives the file name
                    // "player_shop_42.playershopthumb".
                    if (i == 0)
                    {
                        path = GameConfigData.GetImageCacheFolerPath(shopItem.Data.Thumb+".playershopthumb");
                    }
                    else
                    {
                        path = GameConfigData.GetImageCacheFolerPath(icon.Item1+".playershopthumb");
                    }
                    PlayerShopDetailItem item = Instantiate(detailItem, detailRoot, false);
                    item.gameObject.SetActive(true);
                    item.OnSelectedEvent = OnSelectedItem;
                    Sprite s = ResourceModule.CreateUISprite(path, item.Thumb.rectTransform.rect);
                    // A tile whose sprite cannot be made stays in the list without an image, and
                    // OnSelectedItem ignores it.
                    if (s)
                    {
                        item.SetData(s);
                    }
                }
            }
            else
            {
                // With no icons yet, the view subscribes and waits; Hide and OnLoadItems both
                // detach this handler.
                shopItem.OnLoadedIcons+= OnLoadItems;
            }
        }

        private void OnSelectedItem(PlayerShopDetailItem item)
        {
            // Tiles without a sprite leave the large image unchanged.
            if (item.Thumb.sprite)
            {
                Thumb.sprite = item.Thumb.sprite;
                NoneImage.gameObject.SetActive(false);
                Thumb.gameObject.SetActive(true);
            }
        }
        private void OnLoadItems(List<string> list)
        {
            // Detaches on the first notification, so each wait gets one callback.
            shopItem.OnLoadedIcons -= OnLoadItems;
        }

        public void Clear()
        {
            // Destroys every child of detailRoot except the detailItem template; Unity defers
            // Destroy to the end of the frame, so the transform can still be iterated while
            // children are marked.
            foreach (Transform t in detailRoot)
            {
                if (t.gameObject != detailItem.gameObject)
                {
                    Destroy(t.gameObject);
                }
            }
        }


        public event Action<PlayerShopItemData> StackSuccessfulEvent;

    }
}
