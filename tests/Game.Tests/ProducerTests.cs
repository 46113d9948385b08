/*
 * Seeds an account whose creator level is 2 with experience 40, one online level with its plays
 * and likes, and one follower, then opens My levels through the host and checks the creator panels
 * against those numbers. The script first confirms the experience-rise panel, then opens the
 * creator level panel and visits its reward preview, ad and currency tabs. Screen dumps are split
 * on "Canvas\n", so screens[1] is the rise panel and screens[3] the currency tab.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    /// <summary>The creator level panel from My levels, through the host and the server stand-in.</summary>
    [Collection("Player")]
    public class ProducerTests
    {
        /// <summary>
        /// Panel is the creator level panel; Up is the panel announcing the experience rise.
        /// </summary>
        const string Panel = "Canvas/LayerWindow/ProducerLevelPanel(Clone)/", Up = "Canvas/LayerWindow/ProducerExpUpPanel(Clone)/";

        [Fact]
        public void ARisenCreatorLevelIsAnnouncedOnMyLevelsAndItsPanelShowsItsTableRowAndTabs()
        {
            string data = AccountTests.Seed("Maker");
            string file = Path.Combine(data, "server", "accounts.json");
            JsonNode store = JsonNode.Parse(File.ReadAllText(file));
            // devLevel sits under roles, but devExp on the account itself.
            store["accounts"][0]["roles"]["devLevel"] = 2;
            store["accounts"][0]["devExp"] = 40;
            File.WriteAllText(file, store.ToJsonString());
            // the account's level on the server, played three times and liked twice; the account followed once
            File.WriteAllText(Path.Combine(data, "server", "online_levels.json"), "{\"levels\":[{\"id\":100001,\"accId\":10000001,\"gameNum\":3,\"likes\":[10000002,10000003]}]}");
            // Account 10000004 follows the seeded account 10000001, giving one follower.
            File.WriteAllText(Path.Combine(data, "server", "social.json"), "{\"follows\":{\"10000004\":[10000001]}}");
            // Each "until" waits on a panel before it is used; the dumps are taken on the rise
            // panel, on the creator panel and on the currency tab.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { "click " + EditorTests.Main + "MyLevelBtn",
                "until " + Up + "OKBtn 300", "screen", "click " + Up + "OKBtn", "until " + EditorTests.List + "ProducerLevelBtn 300", "wait 30",
                "click " + EditorTests.List + "ProducerLevelBtn", "until " + Panel + "CloseBtn 300", "wait 30", "screen",
                "click " + Panel + "RewardPreviewTog", "until " + Panel + "RPView/Top/TopItem(Clone)", "click " + Panel + "ADTog", "wait 5",
                "click " + Panel + "AdView/TipsBtn", "click " + Panel + "CurrencyTog", "until " + Panel + "CuView/List/Item(Clone)", "wait 5", "screen" }).ToArray());
            string[] screens = output.Split("Canvas\n");
            // The rise panel shows 340 as the changed experience and the level's 3 plays and 2
            // likes.
            Assert.Contains("ChangeValueExpNum: 340", screens[1]);
            Assert.Contains("PlayedText: 关卡被游戏次数:3次", screens[1]);
            Assert.Contains("LevelVotingNumText: 关卡点赞数:2次", screens[1]);
            // The level-up panel for level 2 sits in the same dump as the creator panel.
            Assert.Contains("ProducerLevelUpPanel(Clone)\n      OkBtn\n      LevelText: 2", screens[2]);
            Assert.Contains("\n        LevelNum: Lv  2", screens[2]);
            Assert.Contains("UploadLevelAllowNum: 8", screens[2]);
            // The seeded 40 experience is shown against 600.
            Assert.Contains("ExpNum: 40/600", screens[2]);
            Assert.Contains("TotalPlayNum: 3", screens[2]);
            Assert.Contains("LevelTotalLikeNum: 2", screens[2]);
            Assert.Contains("TotalFollowNum: 1", screens[2]);
            Assert.Contains("DiamondNumText: 100", screens[3]);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
