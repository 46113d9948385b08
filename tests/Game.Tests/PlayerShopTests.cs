/*
 * Tests the player shop by writing the server's files directly and then scripting the host against
 * them. List replaces the store with a single set and writes its gzipped group and icon file under
 * the data folder's server directory. Maker adds a second account by calling
 * GameServer.HandleCommand directly, so a set can belong to someone other than the logged-in
 * player. Store and ShopTests.Stored read back what the run changed. Tests that list a set for
 * account index 1 call Maker first, because List reads that index from accounts.json.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using GameServerStub;
using Xunit;

namespace Game.Tests
{
    /// <summary>The player shop from the main screen: sets of library groups sold, bought, drawn and withdrawn, through the host and the server stand-in.</summary>
    [Collection("Player")]
    public class PlayerShopTests
    {
        /// <summary>
        /// Panel path prefixes. The alert prefix is shared by the confirm, result and refusal
        /// dialogs.
        /// </summary>
        const string Shop = "Canvas/LayerWindow/PlayerShopPanel(Clone)/", Alert = "Canvas/LayerAlert/Alert(Clone)/";
        /// <summary>
        /// The thumbnail file name used in three places: inside the group, as the saved image
        /// file's name, and as the key in the listed set's icon file.
        /// </summary>
        const string Open = "click " + EditorTests.Main + "DealBtn", Thumb = "1797170353809.ult";

        /// <summary>A library group of two blocks of source 1 side by side, as the editor saves it.</summary>
        static JsonObject Group()
        {
            // Builds two blocks at x 0 and 1: cells (2, 3) and (3, 3), centres 2.5 and 3.5 at y
            // 3.5, and OriId 3 and 4. Each block is JSON text wrapped in an Item1/Item2 pair.
            var blocks = new JsonArray();
            for (int x = 0; x < 2; x++)
            {
                string block = "{\"LocationRelativeCenter\":[{\"y\":-0.5,\"x\":-0.5}],\"LocationPoints\":[{\"y\":3.0,\"x\":" + (2 + x) + ".0}],\"ConfigData\":null,"
                    + "\"Rotation\":{\"z\":0.0,\"y\":0.0,\"x\":0.0},\"Position\":{\"z\":0.0,\"y\":3.5,\"x\":" + (2.5 + x) + "},\"SrcId\":1,\"OriId\":" + (3 + x)
                    + ",\"IsBinding\":false,\"ColliderCenter\":{\"z\":0.0,\"y\":0.0,\"x\":0.0},\"ColliderSize\":{\"z\":1.0,\"y\":1.0,\"x\":1.0}}";
                blocks.Add(new JsonObject { ["Item1"] = 1, ["Item2"] = block });
            }
            return new JsonObject { ["BlockList"] = blocks, ["Thumb"] = Thumb };
        }

        /// <summary>
        /// The bytes written as the thumbnail image, both beside the saved group and base64-encoded
        /// in the listed set's icon file.
        /// </summary>
        static readonly byte[] Png = { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 8, 0, 0, 0, 8, 8, 6, 0, 0, 0, 0, 0, 0, 0 };

        static string UserDir(string data)
        {
            // A fixed account folder under persistent/user_data. The image folder is created too,
            // so the thumbnail can be written into it.
            string dir = Path.Combine(data, "persistent", "user_data", "13800138000");
            Directory.CreateDirectory(Path.Combine(dir, "image"));
            return dir;
        }

        /// <summary>
        /// Reads the store file that the server keeps in the data folder's server directory, as the
        /// tests write and check it.
        /// </summary>
        static JsonNode Store(string data) { return JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server", "player_shop.json"))); }

        /// <summary>A set of one group, locked as a sale is by default, listed in the stand-in's store by the account of that index, for that many coins.</summary>
        static void List(string data, int seller, int coins)
        {
            // The seller is an index into accounts.json's accounts array. Index 0 is used for the
            // seeded account and index 1 after Maker has added a second.
            JsonNode accounts = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server", "accounts.json")))["accounts"];
            string dir = Path.Combine(data, "server", "upload", "playershop");
            Directory.CreateDirectory(dir);
            // The set's asset is a gzipped JSON array holding one group, stored at the path that
            // the set's "asset" field names relative to upload.
            using (var zip = new GZipStream(File.Create(Path.Combine(dir, "1.gz")), CompressionLevel.Fastest))
            {
                byte[] json = Encoding.UTF8.GetBytes(new JsonArray(Group()).ToJsonString());
                zip.Write(json, 0, json.Length);
            }
            // Maps the thumbnail name to its base64 bytes, which is how the listed set carries its
            // icons.
            File.WriteAllText(Path.Combine(dir, "1_icons.json"), "[{\"Item1\":\"" + Thumb + "\",\"Item2\":\"" + Convert.ToBase64String(Png) + "\"}]");
            // Overwrites the whole store, so any earlier sets are dropped. The set gets id 1 with
            // status 0, and nextId becomes 2.
            File.WriteAllText(Path.Combine(data, "server", "player_shop.json"), new JsonObject { ["nextId"] = 2, ["sets"] = new JsonArray(new JsonObject {
                ["id"] = 1, ["accId"] = (long)accounts[seller]["accId"], ["resourceName"] = "Bridges", ["description"] = "Two blocks", ["price"] = coins,
                ["priceType"] = 2, ["locked"] = true, ["status"] = 0, ["buyers"] = new JsonArray(), ["asset"] = "playershop/1.gz",
                ["icons"] = "upload/playershop/1_icons.json" }) }.ToJsonString());
        }

        [Fact]
        public void LibraryGroupsAreSoldAsASetThatTheServerLists()
        {
            string data = AccountTests.Seed("Seller");
            string user = UserDir(data);
            // Puts the group and its thumbnail where the sell dialog's library list finds them,
            // before the host starts.
            File.WriteAllText(Path.Combine(user, "group_block_data"), new JsonObject { ["GroupItemList"] = new JsonArray(Group()) }.ToJsonString());
            File.WriteAllBytes(Path.Combine(user, "image", Thumb), Png);
            const string Sell = Shop + "SellSetting/";
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { Open, "until " + Shop + "MineToggle", "click " + Shop + "MineToggle",
                "click " + Shop + "MineView/Content/AddItem/AddBtn", "click " + Sell + "SellLib/AddItemBtn", "click " + Sell + "AddLibView/ItemContent/item(Clone)/toggle",
                "click " + Sell + "AddLibView/OkBtn", "text " + Sell + "NameText Bridges", "text " + Sell + "PriceText 30", "text " + Sell + "DescText Two blocks",
                "click " + Sell + "OkBtn", "until " + Alert + "ReturnBtn", "screen" }).ToArray());
            // Selling from an empty store must leave exactly one set in it.
            JsonNode set = Assert.Single(Store(data)["sets"].AsArray());
            Assert.Equal("Bridges", (string)set["resourceName"]);
            Assert.Equal(30, (int)set["price"]);
            Assert.Equal(2, (int)set["priceType"]);
            Assert.True((bool)set["locked"]);
            string groups;
            // The asset field is relative to the server's upload folder. The file is unzipped to
            // check that both blocks arrived.
            using (var zip = new GZipStream(File.OpenRead(Path.Combine(data, "server", "upload", (string)set["asset"])), CompressionMode.Decompress))
            using (var reader = new StreamReader(zip)) groups = reader.ReadToEnd();
            Assert.Equal(2, JsonNode.Parse(groups)[0]["BlockList"].AsArray().Count);
            Assert.Contains("Message: The set is on sale", output);
            // The last dump must show the new set as item 1 under MineView, at that indentation.
            Assert.Contains("MineView\n        Content\n          1\n            Icon\n            Name: Bridges", output.Split("Canvas\n").Last());
            Assert.DoesNotContain("Exception", output);
        }
        /// <summary>A second account, "Maker", on the seeded data folder's store.</summary>
        static void Maker(string data)
        {
            // Port 0 and no Start call: commands go straight to HandleCommand on the same server
            // folder that the host's run uses.
            var server = new GameServer(0, Path.Combine(data, "server"), Path.Combine(Host.Root, "Assets", "Server")) { Log = TextWriter.Null };
            // The verification code can be read only after this command for the phone.
            server.HandleCommand("{\"cmd\":10016,\"message\":{\"phone\":\"13900139000\"}}", null);
            server.HandleCommand("{\"cmd\":10001,\"message\":{\"type\":2,\"phone\":\"13900139000\",\"password\":\"secret1\",\"code\":\""
                + server.GetVerificationCode("13900139000") + "\"}}", null);
            // The login answer supplies the jsessionid that the nickname command needs, so these
            // commands must run in this order.
            string login = server.HandleCommand("{\"cmd\":10000,\"message\":{\"type\":5,\"phone\":\"13900139000\",\"password\":\"secret1\"}}", null);
            server.HandleCommand("{\"cmd\":10003,\"message\":{\"nickName\":\"Maker\"}}", (string)JsonNode.Parse(login)["message"]["jsessionid"]);
        }

        [Fact]
        public void ASetSoldByAnotherAccountIsBoughtDownloadedAndDrawnFromThePalettesStorePage()
        {
            // The 100 passed to Seed is the money balance. After the 30-coin purchase it must be
            // 70.
            string data = AccountTests.Seed("Runner", 100);
            Maker(data);
            // Runs after Maker, so account index 1 exists and the set is not the buyer's own.
            List(data, 1, 30);
            const string Item = Shop + "ShopView/Content/1/";
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { Open, "until " + Item + "BuyBtn 900", "wait 10",
                "click " + Item + "BuyBtn", "click " + Alert + "OkBtn", "until " + Alert + "ReturnBtn 900", "wait 30", "screen", "click " + Alert + "ReturnBtn",
                "click " + Shop + "PurchasedToggle", "until " + Shop + "PurchasedView/Content/1/Purchased 300", "screen", "click " + Shop + "CloseBtn" }).Concat(EditorTests.CreateLevel("Hills")).Concat(EditorTests.Page(8)).Concat(new[] { "click " + EditorTests.Item(2),
                "press " + EditorTests.Cell(6, 4), "release", "click " + EditorTests.Bar + "Save(Clone)", "wait 5" }).ToArray());
            Assert.Equal(70, (int)ShopTests.Stored(data)["money"]);
            // The buyer's accId is the only entry in the set's buyers.
            Assert.Equal("[" + ShopTests.Stored(data)["accId"] + "]", Store(data)["sets"][0]["buyers"].ToJsonString());
            JsonNode bought = JsonNode.Parse(File.ReadAllText(Path.Combine(UserDir(data), "player_shop_data")));
            Assert.Contains(Thumb, bought.ToJsonString());
            Assert.Contains("Message: Bought", output);
            string[] screens = output.Split("Canvas\n");
            // Screen 1 is the shop after the purchase: the item shows Purchased instead of a buy
            // button.
            Assert.DoesNotContain("BuyBtn", screens[1]);
            Assert.Contains("            Purchased\n", screens[1]);
            Assert.Contains("PurchasedView\n        Content\n          1\n", screens[2]);
            // A locked set is drawn as one group (source 9999) of its blocks.
            Assert.Equal(new[] { "9999@6,4 7,4" }, EditorTests.Objects(Assert.Single(EditorTests.Levels(data))));
            Assert.DoesNotContain("Exception", output);
        }
        [Fact]
        public void AnOfficialMaterialIsBoughtAndDrawnFromItsPaletteTab()
        {
            // The 30 passed as the last Seed argument ends as cash 10 once the official item is
            // bought.
            string data = AccountTests.Seed("Runner", 0, 30);
            const string Item = Shop + "OfficialView/Content/4001/";
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { Open, "until " + Shop + "OfficialToggle", "click " + Shop + "OfficialToggle",
                "until " + Item + "BuyBtn", "screen", "click " + Item + "BuyBtn", "click " + Alert + "OkBtn", "until " + Alert + "ReturnBtn 900", "screen",
                "click " + Alert + "ReturnBtn", "click " + Shop + "CloseBtn" }).Concat(EditorTests.CreateLevel("Hills")).Concat(EditorTests.Page(9)).Concat(new[] { "screen",
                "click " + EditorTests.Item(1), "press " + EditorTests.Cell(6, 4), "release", "click " + EditorTests.Bar + "Save(Clone)", "wait 5" }).ToArray());
            string[] screens = output.Split("Canvas\n");
            Assert.Contains("Name: Quarry set", screens[1]);
            Assert.Contains("Name: Turret set", screens[1]);
            // Searches only from the item's id onward, so Purchased must belong to item 4001 and
            // not to an earlier row.
            Assert.Contains("Purchased", screens[2].Substring(screens[2].IndexOf("4001")));
            Assert.Equal(10, (int)ShopTests.Stored(data)["cash"]);
            Assert.Equal("[550001]", ShopTests.Stored(data)["items"].ToJsonString());
            Assert.Contains("commonXToggle(Clone)\n          label: Official\n", screens[3]);
            // The official material drawn from palette page 9 is placed as one object of source
            // 153 at the pressed cell.
            Assert.Equal(new[] { "153@6,4" }, EditorTests.Objects(Assert.Single(EditorTests.Levels(data))));
            Assert.DoesNotContain("Exception", output);
        }
        [Fact]
        public void AnOwnSetsDetailsShowAndItIsWithdrawnFromThem()
        {
            string data = AccountTests.Seed("Seller");
            List(data, 0, 30);
            JsonNode store = Store(data);
            // Unlocked before the run, so the detail view must show lockNo rather than lockYes.
            store["sets"][0]["locked"] = false;
            File.WriteAllText(Path.Combine(data, "server", "player_shop.json"), store.ToJsonString());
            const string Detail = Shop + "detailView/";
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { Open, "until " + Shop + "MineToggle", "click " + Shop + "MineToggle",
                "until " + Shop + "MineView/Content/1/ItemButton 600", "wait 10", "click " + Shop + "MineView/Content/1/ItemButton", "screen",
                "click " + Detail + "OfflineBtn", "click " + Alert + "OkBtn", "until " + Alert + "ReturnBtn 600", "screen" }).ToArray());
            string[] screens = output.Split("Canvas\n");
            Assert.Contains("NameText: Bridges", screens[1]);
            Assert.Contains("DescText: Two blocks", screens[1]);
            Assert.Contains("OfflineBtn", screens[1]);
            string detail = screens[1].Substring(screens[1].IndexOf("detailView"));
            Assert.DoesNotContain("BuyBtn", detail);
            Assert.Contains("lockNo", detail);
            Assert.DoesNotContain("lockYes", detail);
            // Withdrawing changes the set's status from the 0 it was listed with to 1.
            Assert.Equal(1, (int)Store(data)["sets"][0]["status"]);
            Assert.Contains("Message: The set is taken off the shop", screens[2]);
            Assert.DoesNotContain("MineView\n        Content\n          1\n", screens[2]);
            Assert.DoesNotContain("Exception", output);
        }
        [Fact]
        public void APurchaseShortOfTheBalanceIsRefusedBeforeItIsSent()
        {
            // A balance of 20 is below the price of 30 set by List.
            string data = AccountTests.Seed("Runner", 20);
            Maker(data);
            List(data, 1, 30);
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { Open, "until " + Shop + "ShopView/Content/1/BuyBtn 900", "wait 10",
                "click " + Shop + "ShopView/Content/1/BuyBtn", "wait 30", "screen" }).ToArray());
            Assert.Contains("Message: Not enough to pay for it", output);
            // No PlayerShopBuy appears in the output, so no purchase request went out, and both
            // the balance and the buyers list stay as they were.
            Assert.DoesNotContain("PlayerShopBuy", output);
            Assert.Equal(20, (int)ShopTests.Stored(data)["money"]);
            Assert.Equal("[]", Store(data)["sets"][0]["buyers"].ToJsonString());
        }
    }
}
