/*
 * Tests the shop and the wardrobe on a named phone account whose coins, diamonds and bag are
 * written straight into the store. Seed builds the account through GameServer.HandleCommand
 * without starting the server, and then edits accounts.json. LogIn gives the host lines that type
 * that account's login. Stored reads the account back after the host run. ShareTests also uses
 * Seed, LogIn and Stored.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameServerStub;
using Xunit;

namespace Game.Tests
{
    /// <summary>The official shop and the wardrobe from the main screen, through the host and the server stand-in.</summary>
    [Collection("Player")]
    public class ShopTests
    {
        /// <summary>
        /// The seeded phone number. Reply is a wait long enough for a server answer.
        /// </summary>
        const string Number = "13800138000", Reply = "wait 600";
        const string Main = "Canvas/LayerWindow/StartGamePanel(Clone)/", Shop = "Canvas/LayerWindow/ShopPanel(Clone)/";
        const string Login = "Canvas/LayerWindow/LoginPanel(Clone)/";

        /// <summary>A named phone account on a new data folder's store, with these coins, diamonds and bag.</summary>
        internal static string Seed(int money, int cash, params int[] items)
        {
            string data = Host.NewDataFolder();
            // This server is never started. Each command below is handed straight to
            // HandleCommand, which writes into the folder's server directory.
            var server = new GameServer(0, Path.Combine(data, "server"), Path.Combine(Host.Root, "Assets", "Server")) { Log = TextWriter.Null };
            // Command 10016 requests a code for the number. Registration with 10001 then needs
            // that code.
            server.HandleCommand("{\"cmd\":10016,\"message\":{\"phone\":\"" + Number + "\"}}", null);
            server.HandleCommand("{\"cmd\":10001,\"message\":{\"type\":2,\"phone\":\"" + Number + "\",\"password\":\"secret1\",\"code\":\""
                + server.GetVerificationCode(Number) + "\"}}", null);
            // The login answer carries the session id, which the nickname command below needs.
            string login = server.HandleCommand("{\"cmd\":10000,\"message\":{\"type\":5,\"phone\":\"" + Number + "\",\"password\":\"secret1\"}}", null);
            server.HandleCommand("{\"cmd\":10003,\"message\":{\"nickName\":\"Runner\"}}", (string)JsonNode.Parse(login)["message"]["jsessionid"]);
            string file = Path.Combine(data, "server", "accounts.json");
            // The balances and the bag are written after the commands, so the server's own writes
            // cannot replace them. For example, Seed(0, 0, 520011, 510001) stores items as
            // [520011,510001].
            JsonNode store = JsonNode.Parse(File.ReadAllText(file));
            store["accounts"][0]["money"] = money;
            store["accounts"][0]["cash"] = cash;
            store["accounts"][0]["items"] = new JsonArray(items.Select(i => (JsonNode)i).ToArray());
            File.WriteAllText(file, store.ToJsonString());
            return data;
        }

        /// <summary>The lines that log the seeded account in and wait for the main screen and the views of the second load.</summary>
        internal static string[] LogIn(params string[] more)
        {
            // Waits for ShopBtn and the second load's views, so later lines find the shop ready.
            return new[] { "until " + Login + "LoginBtn", "text " + Login + "UserName " + Number, "text " + Login + "Password secret1",
                "click " + Login + "LoginBtn", "until " + Main + "ShopBtn", AccountTests.Views }.Concat(more).ToArray();
        }

        internal static JsonNode Stored(string data)
        {
            // Rereads the first account on each call, which is the only one Seed creates.
            return JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server", "accounts.json")))["accounts"][0];
        }

        /// <summary>
        /// Paths of the first item in the role shop and in the coin shop.
        /// </summary>
        const string Role = Shop + "ShopRoleView/ShopRoleRoot/Content/item(Clone)/", Coin = Shop + "ShopCoinView/ShopCoinRoot/Content/item(Clone)/";

        [Fact]
        public void ARoleBoughtWithCoinsIsInTheBagAndTheBalanceFellByItsPrice()
        {
            string data = Seed(500, 5);
            string output = Host.Run(data, LogIn("click " + Main + "ShopBtn", "until " + Role + "BuyBtn", "wait 30", "click " + Role + "BuyBtn",
                "click " + Shop + "buyRoleView/ConfirmBtn", "until " + Shop + "roleSuccess/ConfirmBtn", "click " + Shop + "roleSuccess/ConfirmBtn",
                "click " + Shop + "ShopStorageToggle", "wait 5", "screen"));
            JsonNode account = Stored(data);
            // 500 coins minus the role's price of 300 leaves 200.
            Assert.Equal(200, (int)account["money"]);
            // The bought role is the only item in the bag.
            Assert.Equal("[510001]", account["items"].ToJsonString());
            Assert.Contains("coinText: 200", output);
            Assert.Contains("ModelName: Pilot", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void DiamondsAreExchangedForCoins()
        {
            string data = Seed(0, 50);
            string output = Host.Run(data, LogIn("click " + Main + "ShopBtn", "click " + Shop + "ShopCoinToggle", "until " + Coin + "BuyBtn", "wait 30",
                "click " + Coin + "BuyBtn", "click " + Shop + "buyCoinView/ConfirmBtn", "until " + Shop + "coinSuccess/ConfirmBtn", "screen"));
            JsonNode account = Stored(data);
            // 50 diamonds buy a pack of 100 coins for 10 diamonds: 0 + 100 coins and 50 - 10 = 40
            // diamonds.
            Assert.Equal(100, (int)account["money"]);
            Assert.Equal(40, (int)account["cash"]);
            Assert.Contains("coinText: 100", output);
            Assert.Contains("diamonText: 40", output);
        }

        [Fact]
        public void PurchasesShortOfTheBalanceAreRefused()
        {
            string data = Seed(100, 5);
            string output = Host.Run(data, LogIn("click " + Main + "ShopBtn", "until " + Role + "BuyBtn", "wait 30", "click " + Role + "BuyBtn",
                "click " + Shop + "buyRoleView/ConfirmBtn", "until Canvas/LayerAlert/Alert(Clone)/ReturnBtn", "screen", "click Canvas/LayerAlert/Alert(Clone)/ReturnBtn", "click " + Shop + "buyRoleView/CloseBtn",
                "click " + Shop + "ShopCoinToggle", "wait 2", "click " + Coin + "BuyBtn", "click " + Shop + "buyCoinView/ConfirmBtn", "until Canvas/LayerAlert/Alert(Clone)/ReturnBtn", "screen"));
            string[] screens = output.Split("Canvas\n");
            // The role costs 300 and the coin pack 10 diamonds. Both messages show the balance
            // against the price.
            Assert.Contains("Message: coins 100 short of 300", screens[1]);
            Assert.Contains("Message: diamonds 5 short of 10", screens[2]);
            Assert.Contains("coinText: 100", screens[2]);
            JsonNode account = Stored(data);
            // After both refusals the balances and the empty bag are unchanged.
            Assert.Equal(100, (int)account["money"]);
            Assert.Equal(5, (int)account["cash"]);
            Assert.Equal("[]", account["items"].ToJsonString());
        }

        [Fact]
        public void AnOutfitTriedOnTurnedInTheMirrorAndSavedAndARoleUsedFromTheBagAreKeptByTheServer()
        {
            string data = Seed(0, 0, 520011, 510001);
            const string Clothes = Shop + "ShopPartView/ShopClothesRoot/", Bag = Shop + "ShopStorageView/ShopBagRoot/";
            // The Body line prints the model's transform. It is printed once before the drag and
            // once after.
            const string Body = "transform Stage/ObjectContainer/Objects/MainPlayer/Body";
            // a finger drags 60 pixels to the left over the mirror
            string output = Host.Run(data, LogIn("click " + Main + "ShopBtn", "click " + Shop + "ShopPartToggle", "until " + Clothes + "Content/item(Clone)/BgBtn",
                "wait 30", "click " + Clothes + "Content/item(Clone)/BgBtn", "wait 5", Body, "press 460 540", "drag 400 540", "release", Body,
                "click " + Clothes + "SaveBtn", "until Canvas/LayerAlert/Alert(Clone)/ReturnBtn",
                "screen", "click Canvas/LayerAlert/Alert(Clone)/ReturnBtn", "click " + Shop + "ShopStorageToggle", "until " + Bag + "Content/item(Clone)/BuyBtn",
                "wait 30", "click " + Bag + "Content/item(Clone)/BuyBtn", "click " + Bag + "UseBtn", Reply, "click " + Shop + "CloseBtn", "wait 10"));
            JsonNode roles = Stored(data)["roles"];
            // The saved outfit ends with the tried-on part 520011, and the role used from the bag
            // becomes the role image.
            Assert.Equal("520003,520006,520004,520002,520011", (string)roles["roleEquip"]);
            Assert.Equal("510001", (string)roles["roleImg"]);
            Assert.Contains("Message: Outfit saved", output);
            // Collects the two printed transform lines in order: turns[0] before the drag and
            // turns[1] after.
            string[] turns = output.Split('\n').Where(l => l.StartsWith("transform ")).ToArray();
            Assert.EndsWith("rotation (0.0, 0.0, 0.0)", turns[0]);
            // The 60-pixel drag turns the body 30 degrees about its vertical axis.
            Assert.EndsWith("rotation (0.0, 30.0, 0.0)", turns[1]);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
