/*
 * List of the player's own shop entries. It forwards the add button as AddNewShopItemEvent and
 * routes each added item's confirmed withdraw to SendWithdraw with that item's id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.PlayerShop
{
    public class MyShopList : PlayerShopListBase
    {
        public Button AddBtn;

        public event Action AddNewShopItemEvent;
        public Transform AddItem;

        protected override void Awake()
        {
            base.Awake();
            AddBtn.onClick.AddListener(OnAdd);
        }

        private void OnAdd()
        {
            AddNewShopItemEvent?.Invoke();
        }

        public override PlayerShopItemBase AddData(PlayerShopItemData data)
        {
            var item = base.AddData(data);
            var parent = AddItem.parent;
            // Detaching and reattaching to the same parent moves AddItem to the last sibling slot,
            // so the add entry stays after the newly added item.
            AddItem.SetParent(null);
            AddItem.SetParent(parent);
            (item as MyShopItem).WithdrawEvent += OnWithdraw;
            return item;
        }

        private void OnWithdraw(MyShopItem obj)
        {
            SendWithdraw(obj.GetId());
        }
    }
}
