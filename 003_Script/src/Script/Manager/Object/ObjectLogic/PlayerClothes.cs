/*
 * Dresses the player model in clothing items. It asks the player to switch to the role model,
 * looks up each clothing id in the shop and item configs, and starts an asynchronous bundle load
 * for each item found. Three per-slot arrays share the index of the requested id array, and each
 * load callback fills every slot whose item resource path matches the loaded bundle. Once every
 * slot is flagged complete, the instances go to the ChangeClothes component in one batch and the
 * arrays are cleared. ContentUpdated must have supplied the component, otherwise SetClothes stops
 * right after the model switch.
 */
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.UI;
using System.Collections.Generic;
using UgcCore.Interfaces;
using UgcCore.Loader;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class PlayerClothes
    {
        public Player player;
        public Transform body;
        private ChangeClothes changeClothes;
        /// <summary>
        /// Config entry per requested clothing id, at the same index as that id; entries stay null
        /// for ids the shop config does not resolve.
        /// </summary>
        private Script.Manager.Config.ConfigData.ShopGoodsConfigItem[] resData;
        /// <summary>
        /// Per-slot flag set by LoadCallback when the bundle for that slot has produced an
        /// instance.
        /// </summary>
        private bool[] resComplete;
        /// <summary>
        /// Instances built from loaded prefabs, one per slot; ReleaseRes destroys whatever is still
        /// held here.
        /// </summary>
        public GameObject[] resGos;

        public PlayerClothes(Player player)
        {
            this.player = player;
        }
        /// <summary>
        /// Receives new model content and caches its transform and its ChangeClothes component,
        /// which is null if the content has none.
        /// </summary>
        public void ContentUpdated(GameObject _content)
        {

            body = _content.transform;
            changeClothes = _content.gameObject.GetComponent<ChangeClothes>();
        }

        /// <summary>
        /// Reads the current account's role image and equipment ids from the account module and
        /// applies them through SetClothes.
        /// </summary>
        public void RestoreClothes()
        {
            var accountModel = Script.Manager.Game.GameManager.GetInstance()
                .GetModule<Script.Module.Account.AccountModule>();
            var roleID = accountModel.CurrentAccount.roleData.GetRoleImg();
            var clothesID = accountModel.CurrentAccount.roleData.GetRoleEquip();

            SetClothes(roleID, clothesID);
        }

        public void SetClothes(int roleID, int[] clothesID)
        {
            // Clears any earlier request first, destroying instances that were loaded but not yet
            // applied, so the new arrays start empty.
            ReleaseRes();
            player.ChangeContent(roleID);

            // Without a captured ChangeClothes component there is nothing to dress, so no bundles
            // are requested.
            if (changeClothes == null)
            {
                return;
            }

            // All three arrays take the length of clothesID, so index i refers to the same item in
            // each of them.
            resData = new ShopGoodsConfigItem[clothesID.Length];
            resComplete = new bool[clothesID.Length];
            resGos = new GameObject[clothesID.Length];
            int length = resData.Length;
            ShopGoodsConfigData shopGoodsConfigData = DataConfigManager.GetInstance().GetConfigData<ShopGoodsConfigData>("shop_goods");
            Script.Config.ConfigData.ItemConfigData itemConfigData = DataConfigManager.GetInstance().GetConfigData<Script.Config.ConfigData.ItemConfigData>("item_data");
            for (int i = 0; i < length; i++)
            {
                ShopGoodsConfigItem item = shopGoodsConfigData.GetShopClothesDataByItemId(clothesID[i]);
                if (item != null)
                {
                    resData[i] = item;
                    resComplete[i] = false;
                    // The resource path is also passed as the loader parameter, and LoadCallback
                    // uses it to find which slots a finished bundle belongs to.
                    var resPath = itemConfigData.GetItemDataById(resData[i].ItemId).ResPath;
                    new BundleLoader(GameConfigData.GetClothingPath(resPath), LoadCallback, resPath).Load();
                }
            }
        }

        /// <summary>
        /// Runs once per finished bundle. A load that yields no GameObject returns early and marks
        /// no slot.
        /// </summary>
        private void LoadCallback(ILoader loader)
        {
            Script.Config.ConfigData.ItemConfigData itemConfigData = DataConfigManager.GetInstance().GetConfigData<Script.Config.ConfigData.ItemConfigData>("item_data");
            GameObject prefab = loader.GetLoadedResource() as GameObject;
            if (prefab == null)
            {
                return;
            }
            // Every slot whose item resolves to this path is filled, each with its own instance,
            // so two ids sharing a path both complete from one load.
            string name = (string)loader.LoaderParams[0];
            for (int i = 0; i < resData.Length; i++)
            {
                if (resData[i] != null && itemConfigData.GetItemDataById(resData[i].ItemId).ResPath == name)
                {
                    resComplete[i] = true;
                    GameObject instance = GameObject.Instantiate(prefab);
                    instance.name = name;
                    resGos[i] = instance;
                }
            }
            // Only the callback that completes the last slot applies the clothes; earlier
            // callbacks only record their slots.
            if (IsAllResLoadComplete())
            {
                ChangeClothes();
                // Applied instances now belong to the model and are kept.
                resGos = null;
                ReleaseRes();
            }
        }
        /// <summary>
        /// Builds one ClothesInfo per slot. Items whose config does not need a slot are marked for
        /// combining, and SlotName gives the attach point.
        /// </summary>
        private void ChangeClothes()
        {
            List<ChangeClothes.ClothesInfo> infos = new List<ChangeClothes.ClothesInfo>();
            Script.Config.ConfigData.ItemConfigData itemConfigData = DataConfigManager.GetInstance().GetConfigData<Script.Config.ConfigData.ItemConfigData>("item_data");

            for (int i = 0; i < resGos.Length; i++)
            {
                ChangeClothes.ClothesInfo info = new ChangeClothes.ClothesInfo();
                info.isCombine = !itemConfigData.GetItemDataById(resData[i].ItemId).NeedSlot;
                info.pivot = itemConfigData.GetItemDataById(resData[i].ItemId).SlotName;
                info.go = resGos[i];
                infos.Add(info);
            }
            changeClothes.SetClothes(infos);
        }

        /// <summary>
        /// Destroys any instances still held in resGos, then clears all three arrays.
        /// </summary>
        private void ReleaseRes()
        {
            if (resGos != null)
            {
                for (int i = 0; i < resGos.Length; i++)
                {
                    if (resGos[i] != null)
                    {
                        GameObject.Destroy(resGos[i]);
                    }
                }
            }
            resData = null;
            resComplete = null;
            resGos = null;
        }

        /// <summary>
        /// True only when every slot flag is set; with zero slots it returns true at once.
        /// </summary>
        private bool IsAllResLoadComplete()
        {
            for (int i = 0; i < resComplete.Length; i++)
            {
                if (!resComplete[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
