/*
 * Marks a shop tile as bought after a purchase succeeds, finding it by the item id in string form.
 */
using System.Net.NetworkInformation;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Manager.Net;
using Script.Module.Currency;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.PlayerShop
{
    public class PlayerShopList : PlayerShopListBase
    {
        public void BuySuccess(int id)
        {
            // An id with no tile is ignored; a tile that is found must be a PlayerShopItem, or the
            // cast throws.
            _itemList.TryGetValue(id.ToString(), out PlayerShopItemBase item);
            if (item != null)
            {
                ((PlayerShopItem)item).SetPurchased();
            }
        }
    }
}
