/*
 * Shares twice from the main screen and tries a third time, then checks the screens, the share
 * service's share.json and the stored account. Each share runs the same lines, and Split on
 * "Canvas\n" yields one dump per share.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    /// <summary>Sharing from the main screen, through the host, the social SDK's stand-in and the server stand-in.</summary>
    [Collection("Player")]
    public class ShareTests
    {
        const string Share = "Canvas/LayerWindow/SharePanel(Clone)/", Reward = "Canvas/LayerWindow/ShareRewardPanel(Clone)/";

        [Fact]
        public void SharesAreReportedWhateverTheServiceAnswersAndRewardedUpToTheirDailyTimes()
        {
            string data = AccountTests.Seed("Runner");
            // One share: open the panel, pick the first item, wait for the reward panel, dump it
            // and close it.
            string[] once = { "click " + EditorTests.Main + "ShareBtn", "until " + Share + "ShareItem0/ItemBtn 300", "click " + Share + "ShareItem0/ItemBtn",
                "until " + Reward + "CloseBtn 300", "wait 30", "screen", "click " + Reward + "CloseBtn" };
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(once).Concat(once)
                .Concat(new[] { "click " + EditorTests.Main + "ShareBtn", "until " + Share + "ShareItem0/ItemBtn 300", "click " + Share + "ShareItem0/ItemBtn", "screen" }).ToArray());
            string[] screens = output.Split("Canvas\n");
            // The first dump shows the daily limit of two, with the count already at 1/2 after
            // this share.
            Assert.Contains("TitleText: Share the game with friends (0/2)", screens[1]);
            Assert.Contains("NumText: 1/2", screens[1]);
            Assert.Contains("NumText: 2/2", screens[2]);
            // The third share is refused with the daily limit message.
            Assert.Contains("Message: 今天分享次数已达上限！", screens[3]);
            // share.json must hold exactly one account record.
            JsonNode record = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server", "share.json")))["accounts"].AsObject().Single().Value;
            Assert.Equal(10, (int)record["hp"]);
            Assert.Contains("cmd 10013 GetPowerMessage {} -> ok", output);
            // Both allowed shares are counted under key "1".
            Assert.Equal(2, (int)record["counts"]["1"]);
            Assert.Equal("[[1,2],[2,0],[3,0]]", ShopTests.Stored(data)["roles"]["shareds"].ToJsonString());
            Assert.DoesNotContain("Exception", output);
        }
    }
}
