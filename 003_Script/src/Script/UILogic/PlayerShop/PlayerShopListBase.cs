/*
 * Builds a scrollable list of shop entries, with one withdraw request shared by all lists. Each
 * PlayerShopItemData becomes a clone of the hidden Item template, keyed by its Id as a string, and
 * clicking a tile opens the detail view. The list keeps the last data it was given, so Hide
 * destroys the tiles and Show rebuilds them from that data. PlayerShopWithdrawRequest registers
 * with NetManager once and turns withdraw replies and errors into events that every live list
 * handles.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Script.Interfaces;
using Script.Manager.GameAudio;
using Script.Manager.Net;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.UI;
using Script.Config.ConfigData;

namespace Script.UILogic.PlayerShop
{
    internal class PlayerShopWithdrawRequest : INetCallbackHandler
    {
        public event Action<int, string> OnErrorEvent;
        public event Action<JToken> OnRecvEvent;
        /// <summary>
        /// Registers itself with NetManager when constructed; PlayerShopListBase builds one
        /// instance and keeps it in a static field.
        /// </summary>
        public PlayerShopWithdrawRequest()
        {
            NetManager.GetInstance().RegisterHandler(this);
        }

        public void Send(long resId)
        {
            PlayerShopWithdraw cmdData = new PlayerShopWithdraw
            {
                resId = resId
            };
            // The prompt is hidden by the list handlers when a reply or error arrives, or here if
            // sending fails.
            PromptRotation.Show(8f);
            bool success = NetManager.GetInstance().SendCmdRequest(cmdData);
            if (!success)
            {
                PromptRotation.Hide();
            }
        }

        public CmdId GetCmdId()
        {
            return CmdId.PlayerShopWithdraw;
        }

        public bool ProcessError(int code, string errorMessage)
        {
            OnErrorEvent?.Invoke(code, errorMessage);
            return false;
        }

        public void ProcessMessage(JToken message)
        {
            OnRecvEvent?.Invoke(message);
        }
    }

    
    public class PlayerShopListBase : MonoBehaviour
    {
        public PlayerShopItemBase Item;
        public Transform Content;

        public PlayerShopItemDetail detailView;
        
        /// <summary>
        /// Tiles keyed by PlayerShopItemData.Id as a string; BuySuccess and RemoveItem use the same
        /// conversion when looking up.
        /// </summary>
        protected readonly Dictionary<string, PlayerShopItemBase> _itemList = new Dictionary<string, PlayerShopItemBase>();
        
        private List<PlayerShopItemData> dataList;

        /// <summary>
        /// Static, so every list instance uses the same request and stays subscribed to it until
        /// its OnDestroy.
        /// </summary>
        private static PlayerShopWithdrawRequest withdrawRequest;
        
        public int ItemCount => _itemList.Count;

        protected virtual void Awake()
        {
            Item.gameObject.SetActive(false);
            if (detailView)
            {
                detailView.Hide();
            }
            if(withdrawRequest==null)
                withdrawRequest = new PlayerShopWithdrawRequest();
            // Removing before adding keeps this list from being subscribed twice to the shared
            // request.
            withdrawRequest.OnRecvEvent -=ProcessMessage;
            withdrawRequest.OnErrorEvent -=ProcessError;
            
            withdrawRequest.OnRecvEvent += ProcessMessage;
            withdrawRequest.OnErrorEvent += ProcessError;
        }

        /// <summary>
        /// Unsubscribes this list but leaves the static request in place for the other lists.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (withdrawRequest != null)
            {
                withdrawRequest.OnRecvEvent -= ProcessMessage;
                withdrawRequest.OnErrorEvent -= ProcessError;
            }
        }

        protected void SendWithdraw(long resId)
        {
            withdrawRequest.Send(resId);
        }

        /// <summary>
        /// Keeps the list for later Show calls and rebuilds every tile; a null list only clears.
        /// </summary>
        public virtual void SetData(List<PlayerShopItemData> list)
        {
            dataList = list;
            Clear();
            if (list != null)
            {
                foreach (PlayerShopItemData itemData in list)
                {
                    AddData(itemData);
                }
            }
        }

        /// <summary>
        /// Rebuilds the tiles from the stored data before OnShow runs, then closes any open detail
        /// view.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
            if (dataList != null)
            {
                SetData(dataList);
            }
            
            OnShow();
            if (detailView)
            {
                detailView.Hide();
            }
        }

        protected virtual void OnShow()
        {
            
        }

        protected virtual void OnHide()
        {
            
        }

        /// <summary>
        /// dataList is kept, so a later Show brings the same tiles back.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
            if (detailView)
            {
                detailView.Hide();
            }

            OnHide();
            Clear();
        }

        public void Clear()
        {
            foreach (PlayerShopItemBase item in _itemList.Values)
            {
                Destroy(item.gameObject);
            }
            _itemList.Clear();
        }

        protected void RemoveItem(int result)
        {
            // result is the withdrawn item's id in this call; an id with no tile is ignored.
            _itemList.TryGetValue(result.ToString(), out PlayerShopItemBase item);
            if (item != null)
            {
                _itemList.Remove(result.ToString());
                Destroy(item.gameObject);
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the Id is already listed, so each Id can
        /// appear only once per SetData.
        /// </summary>
        public virtual PlayerShopItemBase AddData(PlayerShopItemData playerShopItemData)
        {
            PlayerShopItemBase itemView = Instantiate(Item, Content);
            itemView.gameObject.SetActive(true);
            itemView.name = playerShopItemData.Id.ToString();
            itemView.SetData(playerShopItemData);
            itemView.OnClickItem = OnClickItem;
            _itemList.Add(playerShopItemData.Id.ToString(), itemView);
            return itemView;
        }

        protected virtual void OnClickItem(PlayerShopItemBase item)
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            if (detailView)
            {
                detailView.Show(item);
            }
        }

        protected void ProcessError(int code, string errorMessage)
        {
            PromptRotation.Hide();
        }

        protected void ProcessMessage(JToken message)
        {
            PromptRotation.Hide();
            // "flat" is 0 on failure; any other value is taken as the withdrawn item's id, so 42
            // removes the tile keyed "42".
            int result = message["flat"].ToObject<int>();
            if (result == 0)
            {
                Alert.ShowWithKey("play_shop_withdraw_failed", AlertShowType.Return);
                
            }
            else
            {
                Alert.ShowWithKey("play_shop_withdraw_suc", AlertShowType.Return);
                RemoveItem(result);
            }
        }
        

        
        
    }
}
