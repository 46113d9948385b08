using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    /// <summary>The announcements and the activities behind the main screen's present button, through the host and the server stand-in.</summary>
    [Collection("Player")]
    public class ActivityTests
    {
        /// <summary>
        /// Path prefixes for the announcement panel, its activity sub-panel and the reward popup.
        /// Open is the script step that opens the panel.
        /// </summary>
        const string Panel = "Canvas/LayerWindow/AnnouncementPanel(Clone)/", Activity = Panel + "activityPanel/";
        const string Reward = "Canvas/LayerTop/ActivityRewardPanel(Clone)/", Open = "click " + EditorTests.Main + "PresentBtn";

        [Fact]
        public void TheMysticalPackAndTheFirstDaysLoginRewardAreClaimedAndPaidByTheServer()
        {
            // The account starts with 10 coins.
            string data = AccountTests.Seed("Runner", 10);
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { Open, "until " + Activity + "MysticalReward/ReceiveBtn 300",
                "click " + Activity + "MysticalReward/ReceiveBtn", "until " + Reward + "ConfirmBtn 300", "screen", "click " + Reward + "ConfirmBtn",
                "click " + Activity + "LoginActivity", "until " + Activity + "LoginReward/Grid/item(Clone)/Button2 300", "click " + Activity + "LoginReward/Grid/item(Clone)/Button2",
                "until " + Reward + "ConfirmBtn 300", "click " + Reward + "ConfirmBtn", "wait 30", "screen" }).ToArray());
            string[] screens = output.Split("Canvas\n");
            // The first dump is the popup for the pack, listing 20 coins.
            Assert.Contains("Name: Coins  X20", screens[1]);
            Assert.Contains("Time: 0", screens[1]);
            // From 10 coins, the pack's 20 plus the first day's reward bring the stored money to
            // 80, so the login reward paid the remaining 50.
            Assert.Equal(80, (int)ShopTests.Stored(data)["money"]);
            Assert.Contains("Title: 第1天", screens[2]);
            // Once claimed, the day's claim button is gone from the list.
            Assert.DoesNotContain("Button2", screens[2]);
            Assert.Contains("coinText: 80", screens[2]);
            Assert.DoesNotContain("Exception", output);
        }
        [Fact]
        public void AnnouncementsAreListedWithTheMainScreensBadgeAndTheOneReadIsKept()
        {
            string data = AccountTests.Seed("Runner");
            // Two notices under key "1", sorted 1 and 2. The first one's HTML checks how content
            // is rendered.
            File.WriteAllText(Path.Combine(data, "server", "notices.json"), "{\"1\":[{\"id\":1,\"title\":\"New levels\",\"content\":\"<p>Ten new levels</p><p>Try them<br>now</p>\","
                + "\"language\":0,\"type\":1,\"sort\":1},{\"id\":2,\"title\":\"Double coins\",\"content\":\"<p>All week</p>\",\"language\":0,\"type\":1,\"sort\":2}]}");
            // The badge must appear on the main screen before the panel is opened; the first
            // notice is then opened by clicking notice.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { "until " + EditorTests.Main + "annoumentNewIcon 300", "screen", Open, "until " + Panel + "notice 300", "click " + Panel + "notice",
                "until " + Panel + "AnnouncementGo/parent/item(Clone) 300", "wait 30", "screen" }).ToArray());
            string[] screens = output.Split("Canvas\n");
            Assert.Contains("annoumentNewIcon", screens[1]);
            Assert.Contains("tilte: New levels", screens[2]);
            // Paragraph tags are dropped with nothing in between and the line break becomes a
            // space, so "<p>Ten new levels</p><p>Try them<br>now</p>" reads "Ten new levelsTry
            // them now".
            Assert.Contains("context: Ten new levelsTry them now", screens[2]);
            // Only the second, unopened item still carries newIcon.
            Assert.Contains("text: New levels\n          item(Clone)\n            text: Double coins\n            newIcon", screens[2]);
            // The read record is kept under the account's phone number and must hold exactly the
            // opened notice.
            JsonNode read = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "persistent", "user_data", "13800138000", "notice_message_read_data")));
            Assert.Equal("New levels", (string)Assert.Single(read["noticeMessages"].AsArray())["title"]);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
