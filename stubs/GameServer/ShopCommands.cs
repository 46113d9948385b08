// Stand-in of the game's server (not rebuilt): the official shop's commands. The goods and their prices are the game's
// own tables shop_goods and official_shop_goods (Assets/SourcePackage/storage/data/config_data/, beside the files
// folder), read once; the balances and the bag are the account's money, cash and items in the store.
//   ShopRoleBuy 10700   Script.Net.ShopRoleBuyCallbackMessage {money, cash, equips} (ShopModule; ShopBuyRoleView,
//                       ShopBuyClothesView, ShopBuyCoinView, the player shop's OfficialShopItem): {idStr} is a GoodsId;
//                       a role, clothes or official material goods is paid with its DiamondPrice in diamonds when it
//                       has one, else its CoinPrice in coins, and goes into the bag (bought once); a coin goods is
//                       paid with its DiamondPrice and adds its Num coins.
//                       Refused short of the price (COIN_NOT_ENOUGH, DIAMOND_NOT_ENOUGH), for an unknown goods
//                       (SHOP_GOODS_NO_ID) and for one already owned (GOODS_COUNT_OVERFLOW). equips is the whole bag.
//   ShopRoleSave 10702  no reply fields read (ShopClothesContent.ProcessMessage): {equips} the worn clothes, each owned
//                       or free (price 0), else NO_THIS_GOODS; kept as the role's roleEquip, with the default role 510000 as roleImg.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStub
{
    public static class ShopCmd
    {
        public const int ShopRoleBuy = 10700;
        public const int ShopRoleSave = 10702;
    }

    public static class ShopError
    {
        public const int SHOP_GOODS_NO_ID = -10012;
        public const int GOODS_COUNT_OVERFLOW = -10014;
        public const int COIN_NOT_ENOUGH = -10015;
        public const int DIAMOND_NOT_ENOUGH = -10016;
        public const int NO_THIS_GOODS = -10018;
    }

    public partial class GameServer
    {
        /// <summary>The default role (RoleData.GetRoleImg's answer for a new player), worn without buying.</summary>
        public const int DefaultRole = 510000;

        private readonly Dictionary<string, List<JsonObject>> _tables = new Dictionary<string, List<JsonObject>>();

        /// <summary>The rows of these lists of one of the game's config tables (storage/data/config_data, beside the
        /// files folder), each with its "list" name added; read once.</summary>
        private List<JsonObject> TableRows(string table, params string[] lists)
        {
            string key = table + ":" + string.Join(",", lists);
            if (_tables.TryGetValue(key, out var rows)) return rows;
            rows = _tables[key] = new List<JsonObject>();
            string file = Path.Combine(FilesDir, "..", "SourcePackage", "storage", "data", "config_data", table + ".asset");
            if (!File.Exists(file)) return rows;
            var fields = JsonNode.Parse(File.ReadAllText(file))["fields"] as JsonObject;
            foreach (var list in lists)
            {
                if (!(fields?[list] is JsonArray array)) continue;
                foreach (var row in array)
                {
                    var copy = row.DeepClone().AsObject();
                    copy["list"] = list;
                    rows.Add(copy);
                }
            }
            return rows;
        }

        /// <summary>Every row of shop_goods, then of official_shop_goods.</summary>
        private List<JsonObject> Goods()
        {
            return TableRows("shop_goods", "_shopRoleList", "_shopClothesList", "_shopCoinList", "_shopDiamondList")
                .Concat(TableRows("official_shop_goods", "goodsList")).ToList();
        }

        private JsonObject FindGoods(string key, int value)
        {
            return Goods().Find(g => Int(g, key) == value);
        }

        private JsonObject DoShopRoleBuy(AccountRecord account, JsonObject msg)
        {
            var goods = int.TryParse(Str(msg, "idStr"), out int goodsId) ? FindGoods("GoodsId", goodsId) : null;
            if (goods == null || Str(goods, "list") == "_shopDiamondList")
            {
                throw new CommandError(ShopError.SHOP_GOODS_NO_ID, "no goods " + Str(msg, "idStr") + " in the shop");
            }
            bool coinGoods = Str(goods, "list") == "_shopCoinList";
            int itemId = Int(goods, "ItemId");
            if (!coinGoods && account.items.Contains(itemId))
            {
                throw new CommandError(ShopError.GOODS_COUNT_OVERFLOW, "item " + itemId + " is already owned");
            }
            int diamonds = Int(goods, "DiamondPrice");
            int coins = diamonds != 0 || coinGoods ? 0 : Int(goods, "CoinPrice");
            if (account.cash < diamonds)
            {
                throw new CommandError(ShopError.DIAMOND_NOT_ENOUGH, "diamonds " + account.cash + " short of " + diamonds);
            }
            if (account.money < coins)
            {
                throw new CommandError(ShopError.COIN_NOT_ENOUGH, "coins " + account.money + " short of " + coins);
            }
            account.cash -= diamonds;
            account.money -= coins;
            if (coinGoods) account.money += Int(goods, "Num");
            else account.items.Add(itemId);
            _store.Save();
            return new JsonObject
            {
                ["money"] = account.money,
                ["cash"] = account.cash,
                ["equips"] = string.Join(",", account.items),
            };
        }

        private JsonObject DoShopRoleSave(AccountRecord account, JsonObject msg)
        {
            string equips = Str(msg, "equips") ?? "";
            foreach (var id in equips.Split(',', System.StringSplitOptions.RemoveEmptyEntries))
            {
                var goods = int.TryParse(id, out int itemId) ? FindGoods("ItemId", itemId) : null;
                bool free = goods != null && Int(goods, "CoinPrice") == 0 && Int(goods, "DiamondPrice") == 0;
                if (!free && !account.items.Contains(itemId))
                {
                    throw new CommandError(ShopError.NO_THIS_GOODS, "item " + id + " is not owned");
                }
            }
            account.roles.roleEquip = equips;
            account.roles.roleImg = DefaultRole.ToString();
            _store.Save();
            return new JsonObject {["equips"] = equips};
        }
    }
}
