/*
 * Scripted runs of the game host against a local server exercise another player's profile, likes,
 * follows and the message board. Seed builds a data folder in which a second account follows the
 * first, by sending requests to a server instance directly. Some tests then edit social.json on
 * disk before the host starts, so a follow or a board message already exists. Host.Run plays
 * clicks, text entry, waits and "screen" dumps in order. The asserts read the dumps after
 * splitting the output on "Canvas\n", where index 0 is whatever came before the first dump, and
 * they also read the stored social.json afterwards.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameServerStub;
using Xunit;

namespace Game.Tests
{
    /// <summary>Another player's profile, likes, follows and the message board, through the host and the server stand-in.</summary>
    [Collection("Player")]
    public class SocialTests
    {
        /// <summary>
        /// Object paths under the window layer; each command appends a child path to one of them.
        /// </summary>
        const string Login = "Canvas/LayerWindow/LoginPanel(Clone)/", Main = "Canvas/LayerWindow/StartGamePanel(Clone)/";
        const string Account = "Canvas/LayerWindow/AccountPanel(Clone)/";

        /// <summary>The shop's seeded account Runner (10000001) and a second one, Jumper (10000002, phone 13800138001,
        /// taking board messages or not), who follows Runner.</summary>
        static string Seed(int board = 1)
        {
            string data = ShopTests.Seed(0, 0);
            // The server uses the same "server" folder the host reads later, so everything these
            // requests store is already there when the game starts; its log is discarded.
            var server = new GameServer(0, Path.Combine(data, "server"), Path.Combine(Host.Root, "Assets", "Server")) { Log = TextWriter.Null };
            server.HandleCommand("{\"cmd\":10016,\"message\":{\"phone\":\"13800138001\"}}", null);
            // The verification code is read back from the server right after the preceding request
            // made with the same phone, and is placed into this request.
            server.HandleCommand("{\"cmd\":10001,\"message\":{\"type\":2,\"phone\":\"13800138001\",\"password\":\"secret1\",\"code\":\""
                + server.GetVerificationCode("13800138001") + "\"}}", null);
            string login = server.HandleCommand("{\"cmd\":10000,\"message\":{\"type\":5,\"phone\":\"13800138001\",\"password\":\"secret1\"}}", null);
            // The session id from the login reply is passed with the next two requests, so they
            // act as Jumper.
            string session = (string)JsonNode.Parse(login)["message"]["jsessionid"];
            // board is inserted as a bare number, 1 by default and 0 in the test where Jumper
            // takes no board messages.
            server.HandleCommand("{\"cmd\":10003,\"message\":{\"nickName\":\"Jumper\",\"board\":" + board + "}}", session);
            // Sent with Jumper's session, which is why Runner's fan list shows a 10000002 entry in
            // the first test.
            server.HandleCommand("{\"cmd\":10020,\"message\":{\"accId\":10000001}}", session);
            return data;
        }

        static JsonNode Social(string data)
        {
            // Stored social state read straight from disk; follows, likes and boards are keyed by
            // account id as a string.
            return JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server", "social.json")));
        }

        [Fact]
        public void AFanIsFollowedLikedAndWrittenToAndTheOtherAccountSeesIt()
        {
            string data = Seed();
            const string Other = "Canvas/LayerWindow/OtherPlayerPanel(Clone)/", Fans = Account + "followView/funsScroll/funsRoot/";
            // Runner opens Jumper from the fan list, follows, likes and writes; then Jumper logs
            // in, marks the message for deletion, dumps the confirm alert, cancels it and opens
            // the fan list.
            string output = Host.Run(data, ShopTests.LogIn("click " + Main + "RoleInfoBtn", "until " + Account + "followToggle",
                "click " + Account + "followToggle", "click " + Account + "followView/funsToggle", "until " + Fans + "10000002/iconBtn",
                "click " + Fans + "10000002/iconBtn", "until " + Other + "profileView/followBtn", "click " + Other + "profileView/followBtn",
                "until " + Other + "profileView/unfollowBtn", "click " + Other + "likeBtn", "until " + Other + "likedBtn",
                "screen", "click " + Other + "msgToggle", "text " + Other + "msgView/input Hello Jumper", "click " + Other + "msgView/sendBtn",
                "until " + Other + "msgView/cellRoot/itemGo(Clone)", "screen", "click " + Other + "closeBtn",
                "click " + Account + "accountToggle", "click " + Account + "accountView/logoutBtn", "until " + Login + "LoginBtn",
                "text " + Login + "UserName 13800138001", "text " + Login + "Password secret1", "click " + Login + "LoginBtn",
                "until " + Main + "RoleInfoBtn", "click " + Main + "RoleInfoBtn", "until " + Account + "msgToggle", "click " + Account + "msgToggle",
                "until " + Account + "msgView/cellRoot/itemGo(Clone)",
                "click " + Account + "msgView/cellRoot/itemGo(Clone)/DelToggle", "click " + Account + "msgView/delBtn", "screen",
                "click Canvas/LayerAlert/Alert(Clone)/CancelBtn", "click " + Account + "followToggle", "click " + Account + "followView/funsToggle",
                "until " + Fans + "10000001", "screen"));
            // screens[1] follows the like, [2] the send, [3] the delete prompt on Jumper's board,
            // and [4] Jumper's fan list.
            string[] screens = output.Split("Canvas\n");
            Assert.Contains("nameText: Jumper", screens[1]);
            Assert.Contains("funsText: 1", screens[1]);
            Assert.Contains("likedText: 1", screens[1]);
            Assert.Contains("Text: Hello Jumper", screens[2]);
            // The third dump comes before the cancel, so the message and the prompt show together.
            Assert.Contains("Text: Hello Jumper", screens[3]);
            Assert.Contains("Message: Delete these messages?", screens[3]);
            Assert.Contains("nameText: 【Runner】", screens[4]);
            Assert.Contains("likeNumText: 1", screens[4]);
            // The fans tab is open in the last dump, so the follow list is absent from it.
            Assert.DoesNotContain("followScroll", screens[4]);
            JsonNode social = Social(data);
            // follows is keyed by the follower and likes by the liked account; the board entry is
            // still stored because the deletion was cancelled.
            Assert.Equal("[10000002]", social["follows"]["10000001"].ToJsonString());
            Assert.Equal("[10000001]", social["likes"]["10000002"].ToJsonString());
            Assert.Equal(10000001, (long)social["boards"]["10000002"][0]["accId"]);
        }

        [Fact]
        public void AFollowedPlayerIsListedOnTheFirstOpenAndTheirBoardRefusesMessagesWhenTheyTakeNone()
        {
            string data = Seed(0);
            JsonNode social = Social(data);
            // Written before the host starts, so Runner already follows Jumper and the follow list
            // is filled the first time it is opened.
            social["follows"]["10000001"] = new JsonArray(10000002);
            File.WriteAllText(Path.Combine(data, "server", "social.json"), social.ToJsonString());
            const string Other = "Canvas/LayerWindow/OtherPlayerPanel(Clone)/", Follows = Account + "followView/followScroll/followRoot/";
            // A fixed wait replaces an "until", because no message cell is expected to appear.
            string output = Host.Run(data, ShopTests.LogIn("click " + Main + "RoleInfoBtn", "until " + Account + "followToggle",
                "click " + Account + "followToggle", "until " + Follows + "10000002/iconBtn",
                "click " + Follows + "10000002/iconBtn", "until " + Other + "profileView/unfollowBtn", "click " + Other + "msgToggle",
                "text " + Other + "msgView/input Hello Jumper", "click " + Other + "msgView/sendBtn", "wait 60", "screen"));
            // The send request is logged with the server's result code, -10209 here, and no cell
            // reaches the last dump.
            Assert.Contains("SendBoard {\"accId\":10000002,\"msg\":\"Hello Jumper\",\"pageNo\":0,\"pageSize\":100} -> -10209", output);
            Assert.DoesNotContain("itemGo(Clone)", output.Split("Canvas\n").Last());
            // The null-conditional chain makes a missing boards entry or key count as no messages,
            // because null > 0 is false.
            Assert.False(Social(data)["boards"]?["10000002"]?.AsArray().Count > 0);
        }

        /// <summary>Runner's own board holds Jumper's message; Jumper's profile, opened from its name there, is written to at once:
        /// Jumper's board shows the new message and Runner's board, under it, keeps its own.</summary>
        [Fact]
        public void TheOwnBoardKeepsItsMessagesWhileAnotherPlayersBoardOpenedFromItIsWrittenTo()
        {
            string data = Seed();
            JsonNode social = Social(data);
            // One message from Jumper is placed on Runner's own board, and nextIdx is set past its
            // idx of 1.
            social["boards"]["10000001"] = JsonNode.Parse("[{\"idx\":1,\"accId\":10000002,\"context\":\"Hi Runner\",\"dttm\":\"2024-01-01 10:00\"}]");
            social["nextIdx"] = 2;
            File.WriteAllText(Path.Combine(data, "server", "social.json"), social.ToJsonString());
            const string Other = "Canvas/LayerWindow/OtherPlayerPanel(Clone)/", Own = Account + "msgView/cellRoot/itemGo(Clone)";
            // Clicking the Name of Runner's own cell opens Jumper's profile, whose board is
            // written to straight away.
            string output = Host.Run(data, ShopTests.LogIn("click " + Main + "RoleInfoBtn", "until " + Account + "msgToggle",
                "click " + Account + "msgToggle", "until " + Own, "click " + Own + "/Name", "until " + Other + "msgToggle", "click " + Other + "msgToggle",
                "text " + Other + "msgView/input Hello Jumper", "click " + Other + "msgView/sendBtn", "until " + Other + "msgView/cellRoot/itemGo(Clone) 600",
                "screen", "click " + Other + "closeBtn", "wait 5", "screen"));
            string[] screens = output.Split("Canvas\n");
            Assert.Contains("Text: Hello Jumper", screens[1]);
            Assert.Contains("Text: Hi Runner", screens[2]);
            // After closing, Runner's board shows only its own message, with none of Jumper's new
            // one mixed in.
            Assert.DoesNotContain("Hello Jumper", screens[2]);
        }
    }
}
