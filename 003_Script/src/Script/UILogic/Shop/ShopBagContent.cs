/*
 * Shows the owned-role list and a 3D preview, called the mirror. Enabling the panel previews the
 * account's current role, and clicking an entry previews that entry's model with the same fixed id
 * set. The use button sends each toggled-on entry's ItemId to the account module as the player
 * role. The account module's success and failure events are subscribed only while the panel is
 * enabled, and each result is shown as an alert.
 */
using System.Collections.Generic;
using I2.Loc;
using Script.Config.ConfigData;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Module;
using Script.Module.Account;
using Script.Module.Currency;
using Script.Module.DrassingMirror;
using Script.Module.Resource;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Shop
{
    public class ShopBagContent : MonoBehaviour
    {
        public ShopBagItem roleItemRenderer;
        private List<IShopItemData> _dataList;
        public LayoutGroup Content;

        private List<ShopBagItem> _itemList = new List<ShopBagItem>();
        public Button UseBtn;
        public GameObject MirrorObj;

        private void Awake()
        {
            roleItemRenderer.gameObject.SetActive(false);
            UseBtn.onClick.AddListener(OnUse);
        }

        /// <summary>
        /// Calls SetPlayerRole once for each entry whose toggle is on; the result arrives through
        /// OnUpdatePlayerSuccess or OnUpdatePlayerFailed.
        /// </summary>
        private void OnUse()
        {
            var message = new ShopRoleSave();
            foreach (var item in _itemList)
            {
                if (item.GetIsOn())
                {
                    var id = item.GetItemData().ItemId.ToString();
                    GameManager.GetInstance().GetModule<AccountModule>().SetPlayerRole(id);
                }
            }
        }


        public void SetData(List<IShopItemData> dataList)
        {
            _dataList = dataList;
            CreateView();
        }

        /// <summary>
        /// Clean runs first, so calling SetData again replaces the rows instead of adding to them.
        /// </summary>
        private void CreateView()
        {
            Clean();
            foreach (var data in _dataList)
            {
                var itemRenderer = Instantiate(roleItemRenderer);
                itemRenderer.gameObject.SetActive(true);
                itemRenderer.transform.SetParent(Content.transform, false);
                itemRenderer.SetData(data);
                itemRenderer.BuyEvent += OnShopItemClick;
                _itemList.Add(itemRenderer);
            }
        }

        /// <summary>
        /// Previews the clicked entry's model in its Idle animation, passing the same fixed id
        /// array that OnEnable uses.
        /// </summary>
        private void OnShopItemClick(IShopItemData data)
        {
            var ids = new int[]
            {
                520003,
                520006,
                520001,
                520004,
                520002
            };

            GameManager.GetInstance().GetModule<DrassingMirror>().OpenMirror(data.ItemId, ids, "Idle");
            MirrorObj.SetActive(true);
        }

        private void Clean()
        {
            if (_itemList == null)
            {
                return;
            }

            foreach (var item in _itemList)
            {
                // DestroyImmediate removes the old rows in this frame, before new ones are
                // parented under Content.
                DestroyImmediate(item.gameObject);
            }

            _itemList.Clear();
        }

        /// <summary>
        /// Closes the preview and removes the handlers that OnEnable added, so account updates do
        /// not raise alerts while the panel is hidden.
        /// </summary>
        private void OnDisable()
        {
            GameManager.GetInstance().GetModule<DrassingMirror>().CloseMirror();
            MirrorObj.SetActive(false);
            GameManager.GetInstance().GetModule<AccountModule>().UpdatePlayerSuccessEvent -= OnUpdatePlayerSuccess;
            GameManager.GetInstance().GetModule<AccountModule>().UpdatePlayerFailedEvent -= OnUpdatePlayerFailed;
        }

        private void OnEnable()
        {
            GameManager.GetInstance().GetModule<AccountModule>().UpdatePlayerSuccessEvent += OnUpdatePlayerSuccess;
            GameManager.GetInstance().GetModule<AccountModule>().UpdatePlayerFailedEvent += OnUpdatePlayerFailed;
            var curAccountInfo = GameManager.GetInstance().GetModule<AccountModule>().CurrentAccount;

            // Default model, used when the account has no role image.
            // GetRoleImg maps a new player's "1" to the default role 510000.
            var roleModelId = 510003;

            var ids = new int[]
            {
                520003,
                520006,
                520001,
                520004,
                520002
            };
            // Uses the account's role only when every step of the chain is present; otherwise the
            // default model above is kept.
            if (curAccountInfo != null && curAccountInfo.roleData != null &&
                !string.IsNullOrEmpty(curAccountInfo.roleData.roleImg))
            {
                roleModelId = curAccountInfo.roleData.GetRoleImg();
            }

            GameManager.GetInstance().GetModule<DrassingMirror>().OpenMirror(roleModelId, ids, "Idle");
            MirrorObj.SetActive(true);
        }

        // 更新人物数据失败
        public void OnUpdatePlayerFailed(int code, string error)
        {
            // The error code is turned into a string and used as the alert key; the error text is
            // not shown.
            Alert.ShowWithKey(code + "", AlertShowType.Return, null, null, AlertStyle.Default);
        }

        public void OnUpdatePlayerSuccess(AccountInfo message)
        {
            Alert.ShowWithKey(LocalizationManager.GetTranslation("role_shop_save_success"), AlertShowType.Return,
                null, null, AlertStyle.Default);
        }
    }
}
