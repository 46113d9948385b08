// Stand-in of the game's server (not rebuilt): the player shop, where players sell sets of their library's block
// groups. Kept in <data folder>/player_shop.json (PlayerShopFile below), read at each request and rewritten after a
// change; each set's files under <data folder>/upload/playershop/ (served as /files/upload/playershop/).
//   PlayerShopItemList 10302  Script.Net.PlayerShopAllCallbackMessage {type, money, cash, datas} (PlayerShopPanel):
//                             {myUp} <= 0 every listed set (type 0), > 0 the caller's own listed sets (type 1)
//   PlayerShopMineList 10307  the same reply (PlayerShopPanel's purchases tab): the sets the caller bought
//   PlayerShopBuy 10401       {flat} (PlayerShopBuyCallback): {resId} paid with its price in its currency, flat the
//                             set's id; flat -1 for a withdrawn set, -2 coins or -3 diamonds short of the price, 0 for
//                             one's own, an unknown or an already bought set
//   PlayerShopWithdraw 10402  {flat} (PlayerShopListBase): {resId} the caller's own listed set taken off the shop, flat
//                             its id; 0 otherwise
// Each set in datas (Script.Net.PlayerShopServerData): id, resourceName, description, creator (the seller's
// nickname), imageLarge_1 (its icons, read by PlayerShopItemBase from the download site), price, priceType (the
// client's CurrencyType: 1 diamonds, 2 coins), playerShopLock, salesNum, status, myUp (1 for the caller's own),
// resourceUrl ("1" when the caller bought it).
// The requests outside the command channel:
//   POST (multipart) /app/res/addPlayerShopResource  (PlayerShopSellSetting) fields price, priceType, playerShopLock,
//                             description, resourceName; files file_resource_asset (the gzip of the groups' JSON) and
//                             file_resource_image_l (the icons' JSON); {errCode, resId}; errCode "STACK_LIMIT" past
//                             MaxPlayerShopListings listed sets of one seller
//   GET /app/res/download?resourceId  (PlayerShopDownloader) the set's gzip, to its seller and its buyers only
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServerStub
{
    public static class PlayerShopCmd
    {
        public const int PlayerShopItemList = 10302;
        public const int PlayerShopMineList = 10307;
        public const int PlayerShopBuy = 10401;
        public const int PlayerShopWithdraw = 10402;
    }

    /// <summary>Layout of player_shop.json.</summary>
    public class PlayerShopFile
    {
        public long nextId = 1;
        public List<PlayerShopSet> sets = new List<PlayerShopSet>();
    }

    public class PlayerShopSet
    {
        public long id;
        public long accId;
        public string resourceName;
        public string description;
        public int price;
        public int priceType;
        public bool locked;
        /// <summary>0 listed, 1 withdrawn.</summary>
        public int status;
        public List<long> buyers = new List<long>();
        public string asset;
        public string icons;
    }

    public partial class GameServer
    {
        public const int MaxPlayerShopListings = 10;

        private string PlayerShopPath => Path.Combine(DataDir, "player_shop.json");

        private PlayerShopFile ReadPlayerShop()
        {
            return File.Exists(PlayerShopPath)
                ? JsonSerializer.Deserialize<PlayerShopFile>(File.ReadAllText(PlayerShopPath, Encoding.UTF8), SocialJson) ?? new PlayerShopFile()
                : new PlayerShopFile();
        }

        private void WritePlayerShop(PlayerShopFile shop)
        {
            AccountStore.WriteFile(PlayerShopPath, shop, SocialJson);
        }

        private JsonObject PlayerShopList(AccountRecord account, int type, IEnumerable<PlayerShopSet> sets)
        {
            var datas = new JsonArray();
            foreach (var set in sets)
            {
                datas.Add(new JsonObject
                {
                    ["id"] = set.id, ["resourceName"] = set.resourceName, ["description"] = set.description,
                    ["creator"] = _store.FindById(set.accId)?.roles.nickName, ["imageLarge_1"] = set.icons,
                    ["price"] = set.price, ["priceType"] = set.priceType, ["playerShopLock"] = set.locked ? 1 : 0,
                    ["salesNum"] = set.buyers.Count, ["status"] = set.status, ["myUp"] = set.accId == account.accId ? 1 : 0,
                    ["resourceUrl"] = set.buyers.Contains(account.accId) ? "1" : "",
                });
            }
            return new JsonObject {["type"] = type, ["money"] = account.money, ["cash"] = account.cash, ["totalNum"] = datas.Count, ["datas"] = datas};
        }

        private JsonObject DoPlayerShopItemList(AccountRecord account, JsonObject msg)
        {
            var listed = ReadPlayerShop().sets.Where(s => s.status == 0);
            return Int(msg, "myUp") > 0
                ? PlayerShopList(account, 1, listed.Where(s => s.accId == account.accId))
                : PlayerShopList(account, 0, listed);
        }

        private JsonObject DoPlayerShopMineList(AccountRecord account)
        {
            return PlayerShopList(account, 2, ReadPlayerShop().sets.Where(s => s.buyers.Contains(account.accId)));
        }

        private JsonObject DoPlayerShopBuy(AccountRecord account, JsonObject msg)
        {
            var shop = ReadPlayerShop();
            var set = shop.sets.Find(s => s.id == Int(msg, "resId"));
            int flat;
            if (set == null || set.accId == account.accId || set.buyers.Contains(account.accId)) flat = 0;
            else if (set.status != 0) flat = -1;
            else if (set.priceType == 2 && account.money < set.price) flat = -2;
            else if (set.priceType != 2 && account.cash < set.price) flat = -3;
            else
            {
                if (set.priceType == 2) account.money -= set.price;
                else account.cash -= set.price;
                set.buyers.Add(account.accId);
                _store.Save();
                WritePlayerShop(shop);
                flat = (int)set.id;
            }
            return new JsonObject {["flat"] = flat};
        }

        private JsonObject DoPlayerShopWithdraw(AccountRecord account, JsonObject msg)
        {
            var shop = ReadPlayerShop();
            var set = shop.sets.Find(s => s.id == Int(msg, "resId") && s.accId == account.accId && s.status == 0);
            if (set == null) return new JsonObject {["flat"] = 0};
            set.status = 1;
            WritePlayerShop(shop);
            return new JsonObject {["flat"] = set.id};
        }

        /// <summary>The sale's multipart post and the bought set's download; false for other requests.</summary>
        private bool ServePlayerShop(HttpListenerContext context, string path, string query, string sessionId)
        {
            bool upload = path == "/app/res/addPlayerShopResource" && context.Request.HttpMethod == "POST";
            if (!upload && !(path == "/app/res/download" && context.Request.HttpMethod == "GET")) return false;
            int status = 200;
            byte[] reply;
            lock (_lock)
            {
                _sessions.TryGetValue(sessionId ?? "", out var session);
                var account = session == null ? null : _store.FindById(session.AccId);
                var shop = ReadPlayerShop();
                if (upload)
                {
                    var fields = new Dictionary<string, string>();
                    var files = new Dictionary<string, byte[]>();
                    using (var body = new MemoryStream())
                    {
                        context.Request.InputStream.CopyTo(body);
                        ReadMultipart(context.Request.ContentType, body.ToArray(), fields, files);
                    }
                    reply = Encoding.UTF8.GetBytes(AddPlayerShopSet(account, shop, fields, files).ToJsonString(WireJson));
                }
                else
                {
                    var set = shop.sets.Find(s => s.id.ToString() == GetQueryParam(query, "resourceId"));
                    bool allowed = set != null && account != null && (set.accId == account.accId || set.buyers.Contains(account.accId));
                    status = allowed ? 200 : 403;
                    reply = allowed ? File.ReadAllBytes(Path.Combine(Online.UploadDir, set.asset)) : Encoding.UTF8.GetBytes("{\"errCode\":" + ErrorCode.CMD_EXCEPTION + "}");
                    WriteLog("GET " + path + " " + GetQueryParam(query, "resourceId") + " -> " + status);
                }
            }
            WriteBytes(context.Response, status, upload ? "application/json; charset=utf-8" : "application/octet-stream", reply);
            return true;
        }

        private JsonObject AddPlayerShopSet(AccountRecord account, PlayerShopFile shop, Dictionary<string, string> fields, Dictionary<string, byte[]> files)
        {
            files.TryGetValue("file_resource_asset", out byte[] asset);
            files.TryGetValue("file_resource_image_l", out byte[] icons);
            JsonObject reply;
            if (account == null) reply = new JsonObject {["errCode"] = ErrorCode.USER_SESSION_NULL};
            else if (asset == null || asset.Length == 0 || icons == null) reply = new JsonObject {["errCode"] = ErrorCode.MEDIA_EXCEPTION};
            else if (!int.TryParse(Field(fields, "price"), out int price) || price < 0) reply = new JsonObject {["errCode"] = ErrorCode.CMD_EXCEPTION};
            else if (shop.sets.Count(s => s.accId == account.accId && s.status == 0) >= MaxPlayerShopListings) reply = new JsonObject {["errCode"] = "STACK_LIMIT"};
            else
            {
                var set = new PlayerShopSet
                {
                    id = shop.nextId++, accId = account.accId, resourceName = Field(fields, "resourceName"), description = Field(fields, "description"),
                    price = price, priceType = Field(fields, "priceType") == "2" ? 2 : 1, locked = Field(fields, "playerShopLock") == "True",
                };
                set.asset = Online.Keep("playershop", set.id + ".gz", asset);
                set.icons = "upload/" + Online.Keep("playershop", set.id + "_icons.json", icons);
                shop.sets.Add(set);
                WritePlayerShop(shop);
                reply = new JsonObject {["errCode"] = 0, ["resId"] = set.id};
            }
            WriteLog("upload /res/addPlayerShopResource -> " + reply.ToJsonString(WireJson));
            return reply;
        }
    }
}
