/*
 * Drives the clothes try-on panel. It builds one ShopClothesItem per shop entry, marks which ones
 * the player owns, and keeps currentClothes as the outfit shown in the DrassingMirror. Selecting
 * an item's background puts it on. It also takes off any other selected item whose ItemId has the
 * same last digit, and swaps the base outfit piece for that digit in or out. The outfit is saved
 * per account in PlayerPrefs on disable and read back in CreateView. Save either sends a
 * ShopRoleSave request, whose reply comes through the INetCallbackHandler methods, or opens
 * BuyListView when some selected items are not owned.
 */
using System;
using System.Collections.Generic;
using Script.Interfaces;
using Script.Manager;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Module.Account;
using Script.Module.DrassingMirror;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Shop
{
    public class ShopClothesContent : MonoBehaviour,INetCallbackHandler
    {
        public ShopClothesItem roleItemRenderer;
        private List<IShopItemData> _dataList;

        public LayoutGroup Content;
        public Button ResetBtn;
        public Button SaveBtn;

        public ShopBuyClothesListView BuyListView;

        public event Action<IShopItemData> ShopItemClickEvent;
        public event Action<IShopItemData> ShopItemBgClickEvent;
        private List<ShopClothesItem> _itemList = new List<ShopClothesItem>();
        private  List<int> _itemIdList = new List<int>();
        /// <summary>
        /// The base outfit, worn when nothing replaces it. The last digit of each id decides which
        /// selection swaps it out; for example, 520003 % 10 = 3.
        /// </summary>
        public readonly int[] nudeModeClothes = {520003,520006,520001,520004,520002};
        /// <summary>
        /// The outfit sent to the mirror and saved. The methods below build a new array rather than
        /// editing this one in place, so assigning nudeModeClothes to it never lets later changes
        /// alter the base outfit.
        /// </summary>
        public int[] currentClothes = new int[]{};
        private void Awake()
        {
            roleItemRenderer.gameObject.SetActive(false);
            ResetBtn.onClick.AddListener(OnReset);
            SaveBtn.onClick.AddListener(OnSave);
            // Registers for server replies; GetCmdId ties this handler to ShopRoleSave.
            NetManager.GetInstance().RegisterHandler(this);
        }

        public void OnSave()
        {
            List<IShopItemData> shopList = new List<IShopItemData>();
            // Saving goes ahead only if every selected item is already owned. Each selected item
            // that is not owned is collected for purchase instead.
            bool isSave = true;
            foreach (var shopClothesItem in _itemList)
            {
                if (shopClothesItem.GetSelectState() && !shopClothesItem.GetIsHas())
                {
                    isSave = false;
                    shopList.Add(shopClothesItem.GetItemData());
                }
            }
            if (isSave)
            {
                ShopRoleSave save = new ShopRoleSave();
                // The first id is written bare while equips is empty, and each later id gets a
                // leading comma. For example, {520003,520006} gives "520003,520006" when equips
                // starts empty.
                foreach (var s in currentClothes)
                {
                    if (save.equips == "")
                    {
                        save.equips = s.ToString();
                    }
                    else
                    {
                        string newSave = "," + s;
                        save.equips += newSave;
                    }
                }
                NetManager.GetInstance().SendCmdRequest(save);
            }
            else
            {
                // Nothing is sent in this case; the buy list shows the unowned selections instead.
                BuyListView.SetData(shopList);
            }
        }

        private void OnReset()
        {
            // Puts the mirror back to the base outfit and clears every item's selection mark. The
            // ownership marks stay as they are.
            currentClothes = nudeModeClothes;
            
            GameManager.GetInstance().GetModule<DrassingMirror>().OpenMirror(510000, currentClothes, "Idle");
            foreach (var c in _itemList)
            {
                c.Reset();
            }
        }

        /// <summary>
        /// idList is the list of owned ids that RefreshItem checks against. The reference is kept,
        /// so AddIdOnIdList adds to the caller's own list.
        /// </summary>
        public void SetData(List<IShopItemData> dataList,List<int> idList)
        {
            _dataList = dataList;
            _itemIdList = idList;
            CreateView();
        }

        /// <summary>
        /// Only swaps the list; the ownership marks change only on the next RefreshItem call.
        /// </summary>
        public void SetIdList(List<int> idList)
        {
            _itemIdList = idList;
        }

        public void AddIdOnIdList(params int[] values)
        {
            foreach (var value in values)
            {
                _itemIdList.Add(value);
            }
        }
        private void CreateView()
        {
            Clean();
            foreach (var shopItemData in _dataList)
            {
                var shopItem = Instantiate(roleItemRenderer);
                shopItem.gameObject.SetActive(true);
                shopItem.transform.SetParent(Content.transform, false);
                shopItem.SetData(shopItemData);
                shopItem.BuyEvent += OnShopItemClick;
                shopItem.BgClickEvent += OnShopBgItemClick;
                _itemList.Add(shopItem);
            }
            // The stored outfit is keyed per account id. If an entry exists, it is parsed and the
            // matching items are marked selected. If not, an empty entry is written and the base
            // outfit is used.
            if(PlayerPrefs.HasKey("ShopClothesList"+GameManager.GetInstance().GetModule<AccountModule>().GetId()))
            {
                string clothes = PlayerPrefs.GetString("ShopClothesList" + GameManager.GetInstance().GetModule<AccountModule>().GetId());
                // An empty stored string means no outfit was kept, so the base look is used; the
                // items are still refreshed before returning.
                if(string.IsNullOrEmpty(clothes))
                {
                    currentClothes = nudeModeClothes;
                    RefreshItem();
                    return;
                }
                // An entry that int.Parse rejects stays 0, so the array keeps the same length as
                // the stored list.
                string[] pipeiClothes = clothes.Split(',');
                int[] intStringClothes = new int[pipeiClothes.Length];
                for(int i=0;i<pipeiClothes.Length;i++)
                {
                    try
                    {
                        intStringClothes[i] = int.Parse(pipeiClothes[i]);
                    }
                    catch(Exception)
                    {
                    }
                }


                currentClothes = intStringClothes;
                // ChangeBg toggles the first item that has each stored id. An id stored twice
                // therefore toggles its item twice, which leaves it unselected.
                for(int i =0;i<intStringClothes.Length;i++)
                {
                    foreach(var c in _itemList)
                    {
                        if (c.GetItemData().ItemId == intStringClothes[i])
                        {
                            c.ChangeBg();
                            break;
                        }
                    }
                }
            }
            else
            {

                PlayerPrefs.SetString("ShopClothesList" + GameManager.GetInstance().GetModule<AccountModule>().GetId(), "");
                currentClothes = nudeModeClothes;
            }

            // Ownership marks are applied after the stored selections have been restored.
            RefreshItem();
        }

        private void OnShopItemClick(IShopItemData obj)
        {
            ShopItemClickEvent?.Invoke(obj); 
        }

        private void OnShopBgItemClick(IShopItemData data,bool isSelect)
        {
            foreach (var shopClothesItem in _itemList)  
            {
                // An item clashes when it is selected, has a different id, and ends in the same
                // digit. For example, choosing 530013 while 540023 is selected deselects 540023
                // and takes it off. The clicked item is left out, because it has already toggled
                // itself.
                if (shopClothesItem.GetSelectState() && shopClothesItem.GetItemData().ItemId % 10 == data.ItemId % 10 && 
                    shopClothesItem.GetItemData().ItemId != data.ItemId)
                {
                    shopClothesItem.ChangeBg();
                    DischargeClothesByItemId(shopClothesItem.GetItemData().ItemId);
                }
            }
            // isSelect is the item's state after its own toggle, so true means it was just
            // selected.
            if(isSelect)
            {

                PutOnClothesByItemId(data.ItemId);
            }
            else
            {
                DischargeClothesByItemId(data.ItemId);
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
                DestroyImmediate(shopItem.gameObject);
            }
            _itemList.Clear();
        }

        public void RefreshItem()
        {
            foreach (var shopItem in _itemList)
            {
                // SetIsHasData writes to the item data shared with the row, which is where OnSave
                // later reads ownership.
                if (shopItem.CheckIsHas(_itemIdList))
                {
                    shopItem.SetOwn();
                    shopItem.SetIsHasData(true);
                }
                else
                {
                    shopItem.SetNotOwn();
                    shopItem.SetIsHasData(false);
                }
            }
        }

        private void OnEnable()
        {
            // A missing or empty outfit falls back to the base outfit before the mirror opens.
            if(currentClothes == null || currentClothes.Length == 0)
            {
                currentClothes = nudeModeClothes;
            }
            GameManager.GetInstance().GetModule<DrassingMirror>().OpenMirror(510000, currentClothes, "Idle");
        }

        private void OnDisable()
        {
            GameManager.GetInstance().GetModule<DrassingMirror>().CloseMirror();
            // Join gives text such as "520003,520006", the same format that CreateView splits back
            // apart.
            string clothes = string.Join(",",currentClothes);
            PlayerPrefs.SetString("ShopClothesList" + GameManager.GetInstance().GetModule<AccountModule>().GetId(), clothes);
        }

        private void DischargeClothesByItemId(int cId)
        {
            // List.Remove drops only the first copy of cId and does nothing if cId is absent.
            List<int> list = new List<int>(currentClothes);
            list.Remove(cId);
            currentClothes = list.ToArray();
            GameManager.GetInstance().GetModule<DrassingMirror>().OpenMirror(510000, currentClothes, "Idle");
            // Adds back each base piece that ends in the same digit; for example, taking off
            // 530003 adds 520003. The mirror is reopened after every change.
            int sId = cId % 10;
            foreach (var nudeModeCloth in nudeModeClothes)
            {
                int nId = nudeModeCloth % 10;
                if (sId == nId)
                {
                    List<int> nList = new List<int>(currentClothes);
                    nList.Add(nudeModeCloth);
                    currentClothes = nList.ToArray();
                    GameManager.GetInstance().GetModule<DrassingMirror>().OpenMirror(510000, currentClothes, "Idle");
                }
            }
        }

        private void PutOnClothesByItemId(int cId)
        {
            // The pose comes from the shop_goods config entry for cId and is used on every mirror
            // refresh here.
            var shopClothesCfg = DataConfigManager.GetInstance().GetConfigData<ShopGoodsConfigData>("shop_goods");
            List<int> list = new List<int>(currentClothes);
            list.Add(cId);
            currentClothes = list.ToArray();
            GameManager.GetInstance().GetModule<DrassingMirror>().OpenMirror(510000, currentClothes, shopClothesCfg.GetShopClothesDataByItemId(cId).Pose);
            // Removes each base piece that ends in the same digit; for example, putting on 530003
            // removes 520003. The removal does nothing if that piece is not worn.
            int sId = cId % 10;
            foreach (var nudeModeCloth in nudeModeClothes)
            {
                int nId = nudeModeCloth % 10;
                if (sId == nId)
                {
                    List<int> nList = new List<int>(currentClothes);
                    nList.Remove(nudeModeCloth);
                    currentClothes = nList.ToArray();
                    GameManager.GetInstance().GetModule<DrassingMirror>().OpenMirror(510000, currentClothes, shopClothesCfg.GetShopClothesDataByItemId(cId).Pose);
                }
            }
        }

        public CmdId GetCmdId()
        {
            return CmdId.ShopRoleSave;
        }

        public bool ProcessError(int code, string errorMessage)
        {
            Alert.ShowWithKey("ShopRoleSave_Error:"+errorMessage, AlertShowType.Return);
            return false;
        }

        public void ProcessMessage(Newtonsoft.Json.Linq.JToken message)
        {
            Alert.ShowWithKey(I2.Loc.LocalizationManager.GetTranslation("role_shop_save_success"),AlertShowType.Return);
            var accountModule = GameManager.GetInstance().GetModule<AccountModule>();
            // The role data takes currentClothes as it stands when the reply is handled.
            accountModule.CurrentAccount.roleData.SetRoleEquip(currentClothes);
            accountModule.CurrentAccount.roleData.SetRoleImg("510000");
        }
    }
}
