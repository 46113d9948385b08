/*
 * Tests for editing a boss block in the level editor, driven through Host.Run with scripted
 * clicks, key presses and typed text. Each test logs in, creates or opens a level, uses the boss
 * panels, saves, and then reads the saved data.uld back from disk. Boss unwraps the animator data
 * of a source-90 boss, which sits in a JSON string inside another JSON string. PictureBossLevel
 * writes a whole level folder for a source-91 boss before the host starts, and that boss keeps its
 * fields at the top level of ObjectData. Every test also requires that no "Exception" text appears
 * in the host output.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    /// <summary>Boss editing on a level just created from the main screen, through the host.</summary>
    [Collection("Player")]
    public class BossTests
    {
        /// <summary>
        /// Setup is the setup sub-panel nested inside the boss edit panel, so both prefixes have to
        /// match the hierarchy that the host prints.
        /// </summary>
        const string Panel = "Canvas/LayerWindow/BossBlockEditPanel(Clone)/", Setup = Panel + "bossSetupPanel/";

        /// <summary>The boss's animator data saved in the level's data.</summary>
        static JsonNode Boss(string data)
        {
            // Assert.Single fails the test unless exactly one level was saved, and Single fails
            // unless exactly one object in it has source id 90.
            JsonNode saved = EditorTests.Read(Assert.Single(EditorTests.Levels(data)), "data.uld")["ObjectDataList"].AsArray().Single(o => (int)o["SrcId"] == 90);
            // There are two parse steps because ObjectData is a JSON string whose "json" field is
            // itself a JSON string holding the animator data.
            return JsonNode.Parse((string)JsonNode.Parse((string)saved["ObjectData"])["json"]);
        }

        [Fact]
        public void ABossesHpTriggerAndKeyFramesAreEditedInItsPanelAndSavedWithTheLevel()
        {
            // Each test seeds its own data folder, so saved levels from other tests cannot leak
            // into the Levels lookup.
            string data = AccountTests.Seed("Maker");
            // Item 12 is clicked and pressed on cell (2, 3) twice: the first pass draws the boss
            // and the second selects it, so PropertyBtn opens its panel. The hp field is emptied
            // before 25 is typed. Two path points are added with a wait after each, P0 and P1 get
            // their durations, and one event is given the "attack" state.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(EditorTests.CreateLevel("Hills")).Concat(new[] {
                "click " + EditorTests.Item(12), "press " + EditorTests.Cell(2, 3), "release", "click " + EditorTests.Item(12),
                "press " + EditorTests.Cell(2, 3), "release", "click " + EditorTests.Bar + "PropertyBtn(Clone)", "until " + Setup + "okBtn 300",
                "text " + Setup + "hpInputField", "text " + Setup + "hpInputField 25", "click " + Setup + "triggerMethodDropdown", "click Canvas/Dropdown List/Item 1: Horizontal",
                "click " + Setup + "okBtn", "click " + Panel + "addPathBtn", "press 1200 800", "release", "wait 2",
                "click " + Panel + "addPathBtn", "press 1300 700", "release", "wait 2",
                "click " + Panel + "timeline/content/animTrack/P0", "text " + Panel + "inspectorNode/trackPanel/spanInputField 2.5",
                "click " + Panel + "timeline/content/animTrack/P1", "text " + Panel + "inspectorNode/trackPanel/spanInputField 1.5",
                "click " + Panel + "addEventBtn", "press 1060 230", "release", "click " + Panel + "inspectorNode/actionPanel/animationContent/stateListDropdown",
                "click Canvas/Dropdown List/Item 1: attack", "screen",
                "click " + Panel + "saveBtn", "click " + EditorTests.Bar + "Save(Clone)", "wait 5" }).ToArray());
            JsonNode boss = Boss(data);
            // The typed 25 reaches the saved data unchanged.
            Assert.Equal(25, (int)boss["hp"]);
            // Choosing the dropdown entry "Item 1: Horizontal" saves triggerMethod as its index,
            // 1.
            Assert.Equal(1, (int)boss["triggerMethod"]);
            // There are three points: the boss's starting key frame plus the two added with
            // addPathBtn.
            Assert.Equal(3, boss["animationPathPoints"].AsArray().Count);
            Assert.Equal(2.5f, (float)boss["animationPathPoints"][0]["duration"]);
            Assert.Equal(1.5f, (float)boss["animationPathPoints"][1]["duration"]);
            Assert.True((float)boss["animationPathPoints"][1]["localPosition"]["x"] > 1, "the key frame placed where the edit area was clicked");
            // The event was placed by pressing at (1060, 230), and the test expects that position
            // to give time 0.5.
            Assert.Equal(0.5f, (float)boss["eventPoints"][0]["time"]);
            Assert.Equal("attack", (string)boss["eventPoints"][0]["actionData"]["stateName"]);
            Assert.DoesNotContain("Exception", output);
        }
    
        [Fact]
        public void ASavedBossReopensWithItsKeyFramesActionsAndHp()
        {
            // The hp field is set to 0 and one path point and one event are added. After saving,
            // the panel is reopened with PropertyBtn, the one screen dump is taken, and a third
            // point is added before the boss and the level are saved again.
            string data = AccountTests.Seed("Maker");
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(EditorTests.CreateLevel("Hills")).Concat(new[] {
                "click " + EditorTests.Item(12), "press " + EditorTests.Cell(2, 3), "release", "click " + EditorTests.Item(12),
                "press " + EditorTests.Cell(2, 3), "release", "click " + EditorTests.Bar + "PropertyBtn(Clone)", "until " + Setup + "okBtn 300",
                "text " + Setup + "hpInputField 0", "click " + Setup + "okBtn", "click " + Panel + "addPathBtn", "press 1200 800", "release",
                "click " + Panel + "addEventBtn", "press 1060 230", "release", "wait 2", "click " + Panel + "saveBtn",
                "click " + EditorTests.Bar + "PropertyBtn(Clone)", "until " + Panel + "saveBtn 300", "wait 2", "screen",
                "click " + Panel + "addPathBtn", "press 800 600", "release", "wait 2", "click " + Panel + "saveBtn", "click " + EditorTests.Bar + "Save(Clone)", "wait 5" }).ToArray());
            JsonNode boss = Boss(data);
            // The typed 0 is saved as 1, so the panel must raise hp to at least 1.
            Assert.Equal(1, (int)boss["hp"]);
            // The three points are the starting one, the one saved before reopening, and the one
            // added after it; this shows the reopened panel kept the earlier point.
            Assert.Equal(3, boss["animationPathPoints"].AsArray().Count);
            Assert.Equal(0.5f, (float)boss["eventPoints"][0]["time"]);
            // The only "screen" in this script comes after the reopen, so the last chunk after
            // "Canvas\n" is the reopened panel.
            string reopened = output.Split("Canvas\n").Last();
            // P0 was never given a duration here, so its track label shows 1.00s.
            Assert.Contains("P0\n              Text: 1.00s", reopened);
            Assert.Contains("eventTagSample(Clone)\n              tag\n                Text: default", reopened);
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>A level of the account holding a boss made from a picture (a custom-skin boss, source 91, no preset yet), as its editor saves it.</summary>
        static void PictureBossLevel(string data)
        {
            // The account folder and the level id here have to match what the editor lists under
            // My Levels, because the test opens this level from that list.
            string level = Path.Combine(data, "persistent", "level_files", "13800138000", "local", "1797000000000");
            Directory.CreateDirectory(level);
            // The level id is also used as CreateTime. RemoteId is empty, so the level is only a
            // local one.
            File.WriteAllText(Path.Combine(level, "info.uli"), "{\"Id\":\"1797000000000\",\"Name\":\"Lair\",\"Mode\":0,\"Version\":\"1.0.0\",\"CreateTime\":1797000000000,"
                + "\"AudioSavedInfoData\":{\"AudioFileType\":1,\"Name\":\"Default.mp3\",\"Md5\":\"ee86de50abfc0e4a69561c9d3555b15a\"},\"RemoteId\":\"\"}");
            // A picture boss is stored with an empty json and ImagePath, and bossPresetIdx and
            // bulletModelIdx both at -1, meaning nothing is chosen yet. Its hp is 0.
            var boss = new JsonObject { ["LocationRelativeCenter"] = new JsonArray(new JsonObject { ["x"] = -0.5, ["y"] = -0.5 }),
                ["LocationPoints"] = new JsonArray(new JsonObject { ["x"] = 2, ["y"] = 3 }), ["Position"] = new JsonObject { ["x"] = 2.5, ["y"] = 3.5, ["z"] = 0 },
                ["SrcId"] = 91, ["OriId"] = 3, ["ver"] = 1, ["json"] = "", ["ImageSize"] = new JsonObject { ["x"] = 1, ["y"] = 1 }, ["ImagePath"] = "",
                ["bossPresetIdx"] = -1, ["bulletModelIdx"] = -1, ["hp"] = 0 };
            // The boss's ObjectData is stored as a serialized string, not a nested object, which
            // matches how data.uld is read back in the tests.
            var levelData = new JsonObject { ["GroundSrcId"] = 55, ["BackgroundSrcId"] = 101, ["SkyBoxSrcId"] = "",
                ["ObjectDataList"] = new JsonArray(new JsonObject { ["SrcId"] = 91, ["ObjectData"] = boss.ToJsonString() }),
                ["BornPoint"] = new JsonObject { ["x"] = 0, ["y"] = 2 }, ["MaxRightColumn"] = 10 };
            // data.uld, edit.ule and player.ulp are written next to info.uli so that the editor
            // can open this level folder directly.
            File.WriteAllText(Path.Combine(level, "data.uld"), levelData.ToJsonString());
            File.WriteAllText(Path.Combine(level, "edit.ule"), "{\"LastEditTime\":1797000000000,\"EditBornPoint\":{\"x\":0.0,\"y\":2.0}}");
            File.WriteAllText(Path.Combine(level, "player.ulp"), "{\"SpeedLevel\":0,\"Gravity\":-30.0,\"SpeedUpRate\":1.0,\"JumpHeight\":3.0}");
        }

        [Fact]
        public void APictureBossTakesABossPresetBulletAndHpInItsPresetsPanelAndKeepsThemInTheLevel()
        {
            // The level has to exist on disk before Host.Run starts, so it shows up in the My
            // Levels list.
            string data = AccountTests.Seed("Maker");
            PictureBossLevel(data);
            string presets = "Canvas/LayerWindow/BossPresetsPanel(Clone)/";
            // file_item2 is the entry for the written level. The "wait 30" lets the editor finish
            // loading before cell (2, 3), where the boss sits, is pressed. In bossList and
            // bulletList, the "#n" suffix picks the n-th sample among clones with the same name.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { "click " + EditorTests.Main + "MyLevelBtn",
                "until " + EditorTests.List + "Content/file_item2/buttons/editBtn", "click " + EditorTests.List + "Content/file_item2/buttons/editBtn",
                "until " + EditorTests.Bar + "Save(Clone)", "wait 30", "press " + EditorTests.Cell(2, 3), "release", "click " + EditorTests.Bar + "PropertyBtn(Clone)",
                "until " + presets + "saveBtn 300", "click " + presets + "avatarBtn", "click " + presets + "bossList/sample(Clone)#2",
                "click " + presets + "bulletBtn", "click " + presets + "bulletList/sample(Clone)#1", "text " + presets + "hpInputField -30",
                "text " + presets + "hpInputField", "screen",
                "click " + presets + "saveBtn", "wait 5", "click " + EditorTests.Bar + "Save(Clone)", "wait 5" }).ToArray());
            // The object is looked up by source id 91, not 90, because this is the picture boss
            // written by PictureBossLevel.
            JsonNode saved = EditorTests.Read(Assert.Single(EditorTests.Levels(data)), "data.uld")["ObjectDataList"].AsArray().Single(o => (int)o["SrcId"] == 91);
            // Only one parse is needed here, because a source-91 boss keeps its fields directly in
            // ObjectData, with no inner "json" string.
            JsonNode boss = JsonNode.Parse((string)saved["ObjectData"]);
            // The second sample in the boss list saves as index 1, and the first bullet sample
            // saves as index 0.
            Assert.Equal(1, (int)boss["bossPresetIdx"]);
            Assert.Equal(0, (int)boss["bulletModelIdx"]);
            // Typing -30 and then emptying the field must leave 30, both in the saved hp and in
            // the field shown in the dump.
            Assert.Equal(30, (int)boss["hp"]);
            Assert.Contains("hpInputField: 30", output);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
