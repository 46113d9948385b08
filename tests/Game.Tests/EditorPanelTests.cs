using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    /// <summary>The level editor's panels, each on a level just created from the main screen, through the host.</summary>
    [Collection("Player")]
    public class EditorPanelTests
    {
        const string Window = "Canvas/LayerWindow/", Setting = Window + "SettingPanel(Clone)/";

        static string Edit(string data, params string[] lines)
        {
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(EditorTests.CreateLevel("Hills")).Concat(lines).ToArray());
            return output;
        }

        static JsonNode User(string data, string file)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(data, "persistent", "user_data", "13800138000", file)));
        }

        [Fact]
        public void SettingsAreStoredAndTheSnapshotIsWrittenIntoTheLevel()
        {
            string data = AccountTests.Seed("Maker");
            string output = Edit(data, "click " + EditorTests.Bar + "SettingBtn(Clone)", "until " + Setting + "GridToggle",
                "click " + Setting + "JumpToggle", "click " + Setting + "GridToggle", "click " + Setting + "LevelShot", "wait 10", "screen");
            string level = Assert.Single(EditorTests.Levels(data));
            foreach (string shot in new[] { "level_thumb_s", "level_thumb_l" }) Assert.True(File.Exists(Path.Combine(level, "image", shot)), shot);
            JsonNode settings = User(data, "setting_user_data");
            Assert.False((bool)settings["JumpsIsOn"]);
            Assert.False((bool)settings["isShowGrid"]);
            Assert.Contains("ScreenText: setting_panel_level_snapshot_generated", output);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
