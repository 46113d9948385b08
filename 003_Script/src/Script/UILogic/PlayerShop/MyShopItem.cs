/*
 * Shop entry for the player's own listing that adds a withdraw button. Clicking it opens an
 * OK/Cancel confirmation, and only an OK close raises WithdrawEvent with this item, which the
 * owning list handles.
 */
using Script.Manager.Game;
using Script.Module;
using Script.Module.Currency;
using Script.Module.Resource;
using Script.UILogic.Common;
using Script.UILogic.Component;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.PlayerShop
{
    public class MyShopItem : PlayerShopItemBase
    {
        public Button WithdrawBtn;

        public event Action<MyShopItem> WithdrawEvent;

        protected override void Awake()
        {
            base.Awake();
            WithdrawBtn.onClick.AddListener(OnWithdraw);
        }

        private void OnWithdraw()
        {
            Alert.ShowWithKey("player_shop_confirm_withdraw", AlertShowType.OK_Cancel, null, OnConfirm);
        }

        private void OnConfirm(AlertCloseType obj)
        {
            if (obj != AlertCloseType.OK)
            {
                return;
            }
            WithdrawEvent?.Invoke(this);
        }

        private void OnDestroy()
        {
            // Clears every subscriber so this destroyed item no longer holds references to the
            // list's handler.
            WithdrawEvent = null;
        }
    }

}
