/*
 * Runs the player shop window: a row of toggles, each showing the list with the same index, plus
 * sell settings, a detail view and purchase handling. Opening the window sends two
 * PlayerShopItemList requests, one for the shop and one with myUp set for the player's own
 * uploads. The panel counts the replies and, only after the second, sets the coin and diamond
 * totals and actually shows itself. Replies of type 0 fill the shop tab and the id lookup used
 * after buying, other replies fill the own-uploads tab, and a separate PlayerShopMineList reply
 * fills the purchased tab.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Newtonsoft.Json.Linq;
using Script.Config.ConfigData;
using Script.Events;
using Script.GameLogic.PlayerShop;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Manager.Net;
using Script.Module;
using Script.Module.Currency;
using Script.Net;
using Script.UILogic.Common;
using Script.UILogic.Component;
using UgcCore.DataCore;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.PlayerShop
{
    public class PlayerShopPanel : CommonPanel, INetCallbackHandler
    {
        public Button CloseBtn;
        
        public List<Toggle> ToggleList;
        
        public List<PlayerShopListBase> PanelList;
        
        /// <summary>
        /// List of the selected tab; it is hidden when another tab is chosen.
        /// </summary>
        private PlayerShopListBase _currentPanel;
        
        /// <summary>
        /// Selected tab index. -1 means none is selected, which makes DoShow select the first tab;
        /// OnHide sets it back to -1.
        /// </summary>
        private int _lastIndex = -1;
        
        public PlayerShopSellSetting SellSeting;

        public PlayerShopItemDetail detailView;
        
        private PlayerShopBuyCallback _buyCallback;
        

        public GameObject tipView;

        private CurrencyModule _currencyModule;

        /// <summary>
        /// Shop entries by Id from the latest type 0 reply; OnBuySuccess reads the price, currency
        /// and thumb from here.
        /// </summary>
        private readonly Dictionary<long, PlayerShopItemData> _shopAllData = new Dictionary<long, PlayerShopItemData>();
        
        private NetResponseHandler<PlayerShopAllCallbackMessage> purchasedResp;

        /// <summary>
        /// Replies counted since OnShow sent its two requests; the window appears at the second
        /// one.
        /// </summary>
        private int returnedData = 0;

        protected override void OnInited()
        {
            base.OnInited();
            // Created only once, so initialising again adds no second success handler.
            if (purchasedResp == null)
            {
                purchasedResp=new NetResponseHandler<PlayerShopAllCallbackMessage>(CmdId.PlayerShopMineList);
                purchasedResp.OnSuccessEvent += OnPurchasedRespSuccess;
            }

            CloseBtn.onClick.AddListener(OnReturn);
            
            foreach (Toggle toggle in ToggleList)
            {
                toggle.onValueChanged.AddListener(OnSelectPage);
            }

            foreach (PlayerShopListBase panel in PanelList)
            {
                panel.Hide();
            }
            tipView.SetActive(false);
            _currencyModule = _gameManager.GetModule<CurrencyModule>();
            SellSeting.Hide();
            (PanelList[1] as MyShopList).AddNewShopItemEvent += OnAddNewShopItem;
            
            // Receives PlayerShopItemList replies in ProcessMessage, the command GetCmdId reports.
            NetManager.GetInstance().RegisterHandler(this);
            _buyCallback = new PlayerShopBuyCallback();
            
            _buyCallback.BuySuccessfulEvent += OnBuySuccess;
            _buyCallback.BuyErrorEvent += OnBuyError;
            SellSeting.StackSuccessfulEvent += OnStackSuccess;
        }

        

        private void OnOfficialBuySuccess(ShopRoleBuyCallbackMessage obj)
        {
            Alert.ShowWithKey("shop_buy_success", AlertShowType.Return);
            PlayerShopEvent @event = new PlayerShopEvent("player_shop_buy_official");
            GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter().DispatchEvent(@event);
        }

        /// <summary>
        /// Adds the upload to the own tab at once, then refreshes from the server 2 seconds later;
        /// CancelInvoke drops any refresh still pending, so several uploads within 2 seconds lead
        /// to a single refresh.
        /// </summary>
        private void OnStackSuccess(PlayerShopItemData obj)
        {
            PanelList[1].AddData(obj);
            PromptRotation.Show(10);
            CancelInvoke();
            Invoke(nameof(Refresh), 2);
            
        }

        private void Refresh()
        {
            PromptRotation.Hide();
            // Sends both list requests again, so the tabs are rebuilt from the server.
            OnShow();
            Alert.ShowWithKey("player_shop_upload_success", AlertShowType.Return);
        }

        private void OnBuyError(int obj)
        {
            string key = "shop_buy_fail";
            // -1 means the item was withdrawn, -2 and -3 both mean not enough currency, and any
            // other code gets the generic failure message.
            switch (obj)
            {
                case -1:
                    key = "player_shop_has_withdrawed";
                    break;
                case -2:
                    key = "shop_currency_not_enough";
                    break;
                case -3:
                    key = "shop_currency_not_enough";
                    break;
            }
            Alert.ShowWithKey(key, AlertShowType.Return);
        }

        private void OnBuySuccess(int id)
        {
            Alert.ShowWithKey("shop_buy_success", AlertShowType.Return);
            // The id must be in _shopAllData from the last type 0 reply; indexing a Dictionary
            // with a missing key throws KeyNotFoundException.
            PlayerShopItemData item = _shopAllData[id];

            // Charges the price locally, starts the download and marks the tile as bought; the
            // cast below requires tab 0 to be a PlayerShopList.
            _currencyModule.UseCurrency(item.BuyType, item.Price);
            PlayerShopDownloader downloader = new PlayerShopDownloader();
            downloader.Download(item.Id, item.Thumb,item.IsLocked);
            (PanelList[0] as PlayerShopList).BuySuccess(id);
        }

        private void OnAddNewShopItem()
        {
            // With 9 items on the own tab the sell settings still open; with 10 or more, the limit
            // alert shows instead.
            if (PanelList[1].ItemCount >= 10)
            {
                Alert.ShowWithKey("player_shop_stack_has_reached_limit", AlertShowType.Return);
                return;
            }
            SellSeting.Show();
        }

        public void Show(int pageIndex)
        {
            
            // An out-of-range index only shows the window; a valid index also turns its toggle on,
            // which runs OnSelectPage when the toggle changes.
            if (pageIndex < 0 || pageIndex >= ToggleList.Count)
            {
                Show();
            }
            else
            {
                Show();
                ToggleList[pageIndex].isOn = true;
            }

            if (detailView)
            {
                detailView.Hide();
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Without a network, the alert's Return closes the window through ErrorAlert and no
            // request is sent.
            if (!NetManager.GetInstance().IsNetWorkAvailable())
            {
                Alert.ShowWithKey("net_connect_error",
                    AlertShowType.Return,
                    null,
                    ErrorAlert);
                return;
            }
            PlayerShopItemList cmd = new PlayerShopItemList();
            returnedData=0;
            // Asks for up to 1000 entries in one page; the same command object is then sent again
            // with myUp set to 1.
            cmd.pageSize=1000;
            NetManager.GetInstance().SendCmdRequest(cmd);
            cmd.myUp=1;
            NetManager.GetInstance().SendCmdRequest(cmd);
            tipView.SetActive(false);
        }

        protected override void OnHide()
        {
            base.OnHide();
            
            // Reset so that the next opening selects the first tab again in DoShow.
            _lastIndex = -1;
            _gameManager.GetModule<ShopModule>().OnBuySuccess -= OnOfficialBuySuccess;
            _gameManager.GetModule<ShopModule>().OnBuyFail -= OnOfficialBuyFail;
            Resources.UnloadUnusedAssets();
            foreach (PlayerShopListBase listBase in PanelList)
            {
                if(listBase)
                    listBase.Clear();
            }
        }

        private void OnEnable()
        {
            // Subscribes only once _gameManager exists; OnDisable and OnHide both remove these
            // handlers, and removing a handler that is not attached does nothing.
            if (_gameManager != null)
            {
                _gameManager.GetModule<ShopModule>().OnBuySuccess += OnOfficialBuySuccess;
                _gameManager.GetModule<ShopModule>().OnBuyFail += OnOfficialBuyFail;
            }
        }

        private void OnOfficialBuyFail(int code, string error)
        {
            string key = NetError.GetErrorMessageKey(code, error);
            PromptText.ShowWithKey(key, PromptTextPosition.Up, 1.5f);
        }

        private void OnDisable()
        {
            if (_gameManager != null)
            {
                _gameManager.GetModule<ShopModule>().OnBuySuccess -= OnOfficialBuySuccess;
                _gameManager.GetModule<ShopModule>().OnBuyFail -= OnOfficialBuyFail;
            }
        }
        

        private void ErrorAlert(AlertCloseType obj)
        {
            if (obj == AlertCloseType.Return)
            {
                Hide();
            }
        }

        private void OnSelectPage(bool arg0)
        {
            // Toggles that turn off also call this; only a toggle turning on goes further.
            if (!arg0)
            {
                return;
            }
            tipView.SetActive(false);
            // The active toggle is read from the first toggle's group, so all toggles must share
            // that group.
            Toggle active = ToggleList[0].group.ActiveToggles().First();
            int index = ToggleList.IndexOf(active);

            // Selecting the tab that is already current does nothing.
            if (index == _lastIndex)
            {
                return;
            }
            
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            SetPage(index);
        }

        private void SetPage(int index)
        {
            int lastIndex = _lastIndex;
            _lastIndex = index;
            if (_currentPanel)
            {
                _currentPanel.Hide();
            }
            _currentPanel =  PanelList[index];
            _currentPanel.Show();
            // Tab 4 is the purchased tab; entering it asks for up to 1000 bought items, and the
            // PlayerShopMineList handler created in OnInited receives the reply.
            if (index==4 && lastIndex != index)
            {
                PlayerShopMineList cmd = new PlayerShopMineList();
                cmd.pageSize=1000;
                NetManager.GetInstance().SendCmdRequest(cmd);
            }
        }

        protected override void OnKeyClose()
        {
            OnReturn();
        }

        public void OnReturn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLOSEWINDOW);
            Hide();
            PlayerShopEvent @event = new PlayerShopEvent("player_shop_hide");
            GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter().DispatchEvent(@event);
        }

        public CmdId GetCmdId()
        {
            return CmdId.PlayerShopItemList;
        }

        public bool ProcessError(int code, string errorMessage)
        {
            return false;
        }

        private void OnPurchasedRespSuccess(PlayerShopAllCallbackMessage result)
        {
            List<PlayerShopItemData> dataList = ParseShopData(result.datas);
            foreach (PlayerShopItemData item in dataList)
            {
                // Every entry in this reply is marked bought, whatever the server flags say,
                // before it fills tab 4.
                item.IsPurchased = true;
            }

            PanelList[4].SetData(dataList);
        }

        public void ProcessMessage(JToken message)
        {
            PlayerShopAllCallbackMessage callbackMessage = message.ToObject<PlayerShopAllCallbackMessage>();
            // Every reply is counted, including ones without data; the coin and diamond totals
            // come from the second reply.
            returnedData++;
            if (returnedData == 2)
            {
                _gameManager.GetModule<CurrencyModule>().SetCurrency(CurrencyType.Coin, callbackMessage.money);
                _gameManager.GetModule<CurrencyModule>().SetCurrency(CurrencyType.Diamond, callbackMessage.cash);
                DoShow();
            }
            List<PlayerShopItemData> list = ParseShopData(callbackMessage.datas);
            if (list == null)
            {
                // A reply without datas leaves the tabs as they were.
                return;
            }


            // Type 0 replaces the shop tab and rebuilds _shopAllData, where Add throws on a
            // repeated Id; any other type goes to the own-uploads tab.
            if (callbackMessage.type == 0)
            {
                _shopAllData.Clear();
                foreach (PlayerShopItemData itemData in list)
                {
                    _shopAllData.Add(itemData.Id, itemData);
                }

                PanelList[0].SetData(list);
            }
            else
            {
                PanelList[1].SetData(list);
            }
        }

        private void DoShow()
        {
            // base.ShowFunction makes the window visible; the first tab is selected only when no
            // tab has been chosen since the last hide.
            base.ShowFunction();
            if (_lastIndex == -1)
            {
                ToggleList[0].isOn = true;
            }
        }

        private List<PlayerShopItemData> ParseShopData(List<PlayerShopServerData> listDatas)
        {
            // Returns null for null input, which ProcessMessage treats as having no data.
            if (listDatas == null)
            {
                return null;
            }
            List<PlayerShopItemData> list = new List<PlayerShopItemData>();
            for (int i = 0; i < listDatas.Count; i++)
            {
                var serverData = listDatas[i];
                // An entry counts as purchased when resourceUrl is "1" or it is the player's own,
                // and as locked when playerShopLock is 1; Thumb becomes "player_shop_" plus the
                // id, so id 42 gives "player_shop_42", the name the detail view and the downloader
                // receive.
                var data = new PlayerShopItemData
                {
                    Id = serverData.id,
                    Name = serverData.resourceName,
                    IsPurchased = serverData.resourceUrl == "1"||serverData.myUp==1,
                    Thumb = "player_shop_" + serverData.id,
                    ResUrl = serverData.imageLarge_1,
                    Price = serverData.price,
                    Author = serverData.creator,
                    BuyType = (CurrencyType)serverData.priceType,
                    TotalPurchased = serverData.salesNum,
                    IsLocked = serverData.playerShopLock == 1,
                    Status = (ShopItemStatus)serverData.status,
                    Desc = serverData.description,
                    IsMine = serverData.myUp==1
                };
                

                list.Add(data);
            }

            return list;
        }
    }
}
