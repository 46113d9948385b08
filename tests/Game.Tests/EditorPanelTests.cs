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
        const string Window = "Canvas/LayerWindow/", Setting = Window + "SettingPanel(Clone)/", Backgrounds = Window + "BackgroundSettingPanel(Clone)/";
        const string Import = Backgrounds + "ImportView/", OpenSettings = "click " + EditorTests.Bar + "SettingBtn(Clone)";

        static string Edit(string data, params string[] lines)
        {
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(EditorTests.CreateLevel("Hills")).Concat(lines).ToArray());
            return output;
        }

        /// <summary>A picture file of that size (a PNG header; the engine stand-in reads no more of it).</summary>
        static string Picture(string data, string name, int width, int height)
        {
            byte[] png = { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 0, 0, 0, 0, 0, 8, 6, 0, 0, 0, 0, 0, 0, 0 };
            for (int i = 0; i < 4; i++) { png[19 - i] = (byte)(width >> 8 * i); png[23 - i] = (byte)(height >> 8 * i); }
            string path = Path.Combine(data, name);
            File.WriteAllBytes(path, png);
            return path;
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
    
        [Fact]
        public void ACustomBackgroundIsImportedIntoTheUsersListAndBecomesTheLevelsBackground()
        {
            string data = AccountTests.Seed("Maker");
            string picture = Picture(data, "dunes.png", 1280, 720);
            string output = Edit(data, OpenSettings, "until " + Setting + "ChangeBackgroundBtn", "click " + Setting + "ChangeBackgroundBtn",
                "until " + Backgrounds + "UserDefinedBtn", "click " + Backgrounds + "UserDefinedBtn", "dialog " + picture, "click " + Import + "ImportBtn",
                "click " + Import + "SaveBtn", "screen", "click Canvas/LayerAlert/Alert(Clone)/ReturnBtn", "click " + Import + "CloseBtn",
                "click " + Backgrounds + "UserDefinedView/Content/CustomItem(Clone)", "click " + Backgrounds + "CustomConfirmBtn",
                OpenSettings, "click " + Setting + "SaveBtn", "wait 10", "screen");
            string level = Assert.Single(EditorTests.Levels(data));
            Assert.Equal("dunes.png", (string)User(data, "custom_background_data")["Datas"][0]["ImageName"][0]);
            Assert.True(File.Exists(Path.Combine(data, "persistent", "user_data", "13800138000", "image", "background", "dunes.png")));
            Assert.Equal(1009, (int)EditorTests.Read(level, "data.uld")["BackgroundSrcId"]);
            Assert.Equal("dunes.png", (string)EditorTests.Read(level, "data.uld")["BackgroundInfo"]["ImageName"][0]);
            Assert.True(File.Exists(Path.Combine(level, "image", "background", "dunes.png")));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ABuiltInBackgroundIsChosenForTheLevel()
        {
            string data = AccountTests.Seed("Maker");
            string output = Edit(data, OpenSettings, "until " + Setting + "ChangeBackgroundBtn", "click " + Setting + "ChangeBackgroundBtn",
                "until " + Backgrounds + "confrimBtn", "click " + Backgrounds + "ClassicsView/Content/Item(Clone)#2", "click " + Backgrounds + "confrimBtn",
                OpenSettings, "click " + Setting + "SaveBtn", "wait 10", "screen");
            Assert.Equal(101, (int)EditorTests.Read(Assert.Single(EditorTests.Levels(data)), "data.uld")["BackgroundSrcId"]);
            Assert.DoesNotContain("BackgroundSettingPanel", output.Split("Canvas\n").Last());
            Assert.DoesNotContain("Exception", output);
        }
    
        [Fact]
        public void ATextSignsWordsSizeAndColourAreSetInItsPanelAndSaved()
        {
            string data = AccountTests.Seed("Maker");
            string sign = Window + "TextBlockSettingPanel(Clone)/";
            string output = Edit(data, "click " + EditorTests.Item(4), "press " + EditorTests.Cell(2, 3), "release",
                "click " + EditorTests.Item(4), "press " + EditorTests.Cell(2, 3), "release", "click " + EditorTests.Bar + "PropertyBtn(Clone)",
                "until " + sign + "closeBtn 300", "text " + sign + "textInputField Welcome", "click " + sign + "enlargeBtn", "click " + sign + "btnParent/colour1",
                "screen", "click " + sign + "closeBtn", "click " + EditorTests.Bar + "Save(Clone)", "wait 5");
            JsonNode saved = EditorTests.Read(Assert.Single(EditorTests.Levels(data)), "data.uld")["ObjectDataList"].AsArray().Single(o => (int)o["SrcId"] == 60);
            JsonNode text = JsonNode.Parse((string)saved["ObjectData"]);
            Assert.Equal("Welcome", (string)text["BlockText"]);
            Assert.Equal(60, (int)text["FontSize"]);
            Assert.Equal(new[] { 1f, 0f, 0f }, new[] { (float)text["TextColor"]["r"], (float)text["TextColor"]["g"], (float)text["TextColor"]["b"] });
            Assert.Contains("textLevel: 4", output);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
