/*
 * Data-free player shop event named by one of four constants: buying, finishing a download, buying
 * from the official shop, and hiding the shop.
 */
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class PlayerShopEvent : CommonEvent
    {
        public const string PlayerShopBuy = "player_shop_buy";
        public const string PlayerShopDownloadComplete = "player_shop_download_complete";
        public const string PlayerShopBuyOfficial = "player_shop_buy_official";
        public const string PlayerShopHide= "player_shop_hide";
        
        public PlayerShopEvent(string eventName) : base(eventName)
        {
        }
    }
}
