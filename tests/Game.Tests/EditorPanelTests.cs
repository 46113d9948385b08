/*
 * Tests for the editor's property panels, run on a level created from the main screen through the
 * host. Properties draws a palette item on a cell, selects it and opens its panel. Each test then
 * types, clicks and saves, and Saved reads back the ObjectData of the one object with a given
 * source id from the single saved level. Several tests check how panels clamp values that are out
 * of range or restore fields that were emptied, both in the saved value and in the field's text in
 * the screen dump. The background tests also check the account's files, which User reads, and the
 * image files copied into the level.
 */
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
        /// <summary>
        /// OpenSettings is a complete script step; it is reused to reopen the settings panel after
        /// test-playing or after the background panel.
        /// </summary>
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
            // The width goes into bytes 16 to 19 and the height into bytes 20 to 23, most
            // significant byte first. For 1280, byte 18 gets 5 and byte 19 gets 0, because 1280 is
            // 5 × 256.
            for (int i = 0; i < 4; i++) { png[19 - i] = (byte)(width >> 8 * i); png[23 - i] = (byte)(height >> 8 * i); }
            string path = Path.Combine(data, name);
            // The file goes into the data folder itself; the "dialog" step later hands its path to
            // the file picker.
            File.WriteAllBytes(path, png);
            return path;
        }

        /// <summary>
        /// Reads one of the seeded account's JSON files from persistent/user_data.
        /// </summary>
        static JsonNode User(string data, string file)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(data, "persistent", "user_data", "13800138000", file)));
        }

        [Fact]
        public void SettingsAreStoredAndTheSnapshotIsWrittenIntoTheLevel()
        {
            string data = AccountTests.Seed("Maker");
            // JumpToggle and GridToggle are each clicked once, so both saved settings must turn
            // false. LevelShot is followed by a wait so the thumbnails are written before the help
            // link is clicked.
            string output = Edit(data, "click " + EditorTests.Bar + "SettingBtn(Clone)", "until " + Setting + "GridToggle",
                "click " + Setting + "JumpToggle", "click " + Setting + "GridToggle", "click " + Setting + "LevelShot", "wait 10", "screen", "click " + Setting + "helpLinkBtn");
            string level = Assert.Single(EditorTests.Levels(data));
            // Both the small and the large snapshot must exist in the level's image folder.
            foreach (string shot in new[] { "level_thumb_s", "level_thumb_l" }) Assert.True(File.Exists(Path.Combine(level, "image", shot)), shot);
            JsonNode settings = User(data, "setting_user_data");
            Assert.False((bool)settings["JumpsIsOn"]);
            Assert.False((bool)settings["isShowGrid"]);
            Assert.Contains("ScreenText: Level snapshot taken", output);
            Assert.Contains("OpenURL: http://127.0.0.1:18090/files/help/?language=en", output);
            Assert.Equal(new[] { 200 }, Host.OpenedPages(output));
            Assert.DoesNotContain("Exception", output);
        }
    
        /// <summary>The import view puts its role 510003 on the runner, so the level is also test-played and reopened after it.</summary>
        [Fact]
        public void ACustomBackgroundIsImportedIntoTheUsersListAndBecomesTheLevelsBackground()
        {
            string data = AccountTests.Seed("Maker");
            // The script imports the picture, test-plays the level, reopens it, and saves through
            // the settings panel. That gives three dumps: the two alerts inside ImportPicture and
            // the final one.
            string output = Edit(data, ImportPicture(data).Concat(EditorTests.SaveTestPlayAndReopen(60)).Concat(new[] { OpenSettings, "click " + Setting + "SaveBtn", "wait 10", "screen" }).ToArray());
            string level = Assert.Single(EditorTests.Levels(data));
            // The imported picture is listed by its file name in the account's custom backgrounds.
            Assert.Equal("dunes.png", (string)User(data, "custom_background_data")["Datas"][0]["ImageName"][0]);
            Assert.True(File.Exists(Path.Combine(data, "persistent", "user_data", "13800138000", "image", "background", "dunes.png")));
            // Choosing a custom picture saves BackgroundSrcId as 1009, and BackgroundInfo carries
            // the name, the scale and the speed.
            Assert.Equal(1009, (int)EditorTests.Read(level, "data.uld")["BackgroundSrcId"]);
            Assert.Equal("dunes.png", (string)EditorTests.Read(level, "data.uld")["BackgroundInfo"]["ImageName"][0]);
            Assert.Equal(1.5f, (float)EditorTests.Read(level, "data.uld")["BackgroundInfo"]["Scale"]);
            // The speed slider dragged to a quarter is saved doubled, as 0.5.
            Assert.Equal(0.5f, (float)EditorTests.Read(level, "data.uld")["BackgroundInfo"]["HSpeed"]);
            // Chunk 1 is the alert after confirming with no picture chosen, and chunk 2 is the
            // delete question once one is chosen.
            Assert.Contains("Message: Please choose a picture first", output.Split("Canvas\n")[1]);
            Assert.Contains("Message: Delete the chosen background?", output.Split("Canvas\n")[2]);
            Assert.True(File.Exists(Path.Combine(level, "image", "background", "dunes.png")));
            Assert.True(File.Exists(Path.Combine(level, "image", "level_thumb_s")), "the snapshot made on the first save");
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>From the editor: a picture imported in the background panel, its scale slider dragged to the middle (1.5) and its speed slider
        /// to a quarter (saved doubled, 0.5), and chosen for the level, after its confirm and delete were asked for with no picture chosen
        /// and with one (cancelled).</summary>
        static string[] ImportPicture(string data)
        {
            // Order matters here: ImportBtn, then the scale drag from 120 to 210 on y 840, then
            // the speed drag from 300 to 135 on y 790, then SaveBtn. The alert after SaveBtn is
            // dismissed, and CustomConfirmBtn with nothing chosen gives the first alert and dump.
            // Choosing the item and asking to delete gives the second dump. The delete is
            // cancelled, and the final confirm makes the picture the level's background.
            return new[] { OpenSettings, "until " + Setting + "ChangeBackgroundBtn", "click " + Setting + "ChangeBackgroundBtn",
                "until " + Backgrounds + "UserDefinedBtn", "click " + Backgrounds + "UserDefinedBtn", "dialog " + Picture(data, "dunes.png", 1280, 720),
                "click " + Import + "ImportBtn", "press 120 840", "drag 210 840", "release",
                "press 300 790", "drag 135 790", "release", "click " + Import + "SaveBtn", "click Canvas/LayerAlert/Alert(Clone)/ReturnBtn",
                "click " + Import + "CloseBtn", "click " + Backgrounds + "CustomConfirmBtn", "screen", "click Canvas/LayerAlert/Alert(Clone)/ReturnBtn",
                "click " + Backgrounds + "UserDefinedView/Content/CustomItem(Clone)", "click " + Backgrounds + "deleteBtn", "screen",
                "click Canvas/LayerAlert/Alert(Clone)/CancelBtn", "click " + Backgrounds + "CustomConfirmBtn" };
        }

        [Fact]
        public void ABuiltInBackgroundChosenAfterAnImportedOneTakesItsPictureOutOfTheLevel()
        {
            string data = AccountTests.Seed("Maker");
            // After the import, the second classic background is chosen and confirmed, then the
            // level is saved from the settings panel.
            string output = Edit(data, ImportPicture(data).Concat(new[] { OpenSettings, "until " + Setting + "ChangeBackgroundBtn", "click " + Setting + "ChangeBackgroundBtn",
                "until " + Backgrounds + "confrimBtn", "click " + Backgrounds + "ClassicsView/Content/Item(Clone)#2", "click " + Backgrounds + "confrimBtn",
                OpenSettings, "click " + Setting + "SaveBtn", "wait 10", "screen" }).ToArray());
            string level = Assert.Single(EditorTests.Levels(data));
            // A built-in choice sets BackgroundSrcId to 101.
            Assert.Equal(101, (int)EditorTests.Read(level, "data.uld")["BackgroundSrcId"]);
            // The imported picture must be removed from the level's background folder, leaving it
            // empty.
            Assert.Empty(Directory.GetFiles(Path.Combine(level, "image", "background")));
            // The last dump must not show the background panel, so it closed after the confirm.
            Assert.DoesNotContain("BackgroundSettingPanel", output.Split("Canvas\n").Last());
            Assert.DoesNotContain("Exception", output);
        }
    
        [Fact]
        public void ATextSignsWordsSizeAndColourAreSetInItsPanelAndSaved()
        {
            string data = AccountTests.Seed("Maker");
            string sign = Window + "TextBlockSettingPanel(Clone)/";
            // The text sign is palette item 4 on cell (2, 3). enlargeBtn is clicked once and
            // colour1 is chosen before the panel is closed.
            string output = Edit(data, Properties(4, 2, 3).Concat(new[] { "until " + sign + "closeBtn 300", "text " + sign + "textInputField Welcome",
                "click " + sign + "enlargeBtn", "click " + sign + "btnParent/colour1", "screen", "click " + sign + "closeBtn",
                "click " + EditorTests.Bar + "Save(Clone)", "wait 5" }).ToArray());
            JsonNode text = Saved(data, 60);
            Assert.Equal("Welcome", (string)text["BlockText"]);
            // One enlarge gives a font size of 60, and the dump shows textLevel 4.
            Assert.Equal(60, (int)text["FontSize"]);
            // colour1 must save as pure red.
            Assert.Equal(new[] { 1f, 0f, 0f }, new[] { (float)text["TextColor"]["r"], (float)text["TextColor"]["g"], (float)text["TextColor"]["b"] });
            Assert.Contains("textLevel: 4", output);
            Assert.DoesNotContain("Exception", output);
        }
    
        /// <summary>A star is added at the preview's centre (the block's) and moved 3 right; the first shape, an arrow, clicked there,
        /// is turned, set spinning and blinking as the runner passes; the block is test-played, the level reopened and the arrow shown again.</summary>
        [Fact]
        public void ACompositeBlocksShapesAreEditedInItsPanelPlayedAndKeptWhenReopened()
        {
            string data = AccountTests.Seed("Maker");
            // centre clicks the middle of the preview, where the block's own origin is drawn.
            string ugc = Window + "UgcBlockPanel(Clone)/", blink = ugc + "colorPanel/blinkPanel/", centre = "click " + ugc + "previewScrollRect/viewport/content/previewRawImage";
            // Clicking symbol_star adds a star, and the first centre click selects it so
            // pxInputField can move it 3 to the right. The second centre click then hits only the
            // arrow. The arrow gets rotation 90, rotate speed 30, single colour, and character
            // blink for 2 seconds. After test-playing and reopening, the block is selected again
            // and the arrow clicked once more for the last dump.
            string output = Edit(data, Properties(23, 6, 3).Concat(new[] { "until " + ugc + "saveBtn 300", "click " + ugc + "graphs/symbol_star", centre,
                "text " + ugc + "transformPanel/pxInputField 3", centre, "text " + ugc + "transformPanel/rotationInputField 90", "text " + ugc + "rotatePanel/rotateInputField 30",
                "click " + ugc + "colorPanel/colorModeDropdown", "click Canvas/Dropdown List/Item 1: Single colour", "click " + blink + "blinkModeDropdown",
                "click Canvas/Dropdown List/Item 1: Character", "text " + blink + "blinkFollowCharacterPanel/charBlinkDurationInputField 2", "click " + ugc + "colorPanel/colorA", "click " + ugc + "saveBtn" })
                .Concat(EditorTests.SaveTestPlayAndReopen(90)).Concat(new[] { "press " + EditorTests.Cell(6, 3), "release", "click " + EditorTests.Bar + "PropertyBtn(Clone)",
                "until " + ugc + "saveBtn 300", centre, "screen" }).ToArray());
            // The composite block's "json" is an array of JSON strings, one for each shape, and
            // each is parsed on its own.
            JsonNode[] shapes = JsonNode.Parse((string)Saved(data, 176)["json"]).AsArray().Select(s => JsonNode.Parse((string)s)).ToArray();
            // The arrow is first and the star it gained is second.
            Assert.Equal(new[] { "symbol_arrow", "symbol_star" }, shapes.Select(s => (string)s["spriteName"]));
            Assert.Equal(3f, (float)shapes[1]["transformComponentData"]["localPosition"]["x"]);
            // Both dropdowns picked "Item 1", so colorMode and blinkMode save as 1. The 2 seconds
            // typed is stored as collideBlinkDuration.
            Assert.Equal(new[] { 90f, 30f, 1f, 1f, 2f }, new[] { (float)shapes[0]["transformComponentData"]["rotation"], (float)shapes[0]["rotateComponentData"]["rotateSpeed"],
                (float)shapes[0]["colorComponentData"]["colorMode"], (float)shapes[0]["blinkComponentData"]["blinkMode"], (float)shapes[0]["blinkComponentData"]["collideBlinkDuration"] });
            string reopened = output.Split("Canvas\n").Last();
            // After reopening, the arrow's values are shown with two decimals.
            foreach (string shown in new[] { "rotationInputField: 90.00", "rotateInputField: 30.00", "charBlinkDurationInputField: 2.00" }) Assert.Contains(shown, reopened);
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>Draws the palette's n-th item at that cell, selects it and opens its property panel.</summary>
        static string[] Properties(int item, int column, int row)
        {
            // Item n is clicked and pressed on the cell twice: the first pass draws the block and
            // the second selects it, so PropertyBtn opens that block's panel.
            return new[] { "click " + EditorTests.Item(item), "press " + EditorTests.Cell(column, row), "release", "click " + EditorTests.Item(item),
                "press " + EditorTests.Cell(column, row), "release", "click " + EditorTests.Bar + "PropertyBtn(Clone)" };
        }

        /// <summary>The saved data of the level's object of that source id.</summary>
        static JsonNode Saved(string data, int srcId)
        {
            // The lookup fails unless exactly one level and exactly one object with that source id
            // exist.
            JsonNode saved = EditorTests.Read(Assert.Single(EditorTests.Levels(data)), "data.uld")["ObjectDataList"].AsArray().Single(o => (int)o["SrcId"] == srcId);
            return JsonNode.Parse((string)saved["ObjectData"]);
        }

        [Fact]
        public void ASuperSpringsHeightAndSpeedAreTypedInItsPanelWithinTheirRangesAndSaved()
        {
            string data = AccountTests.Seed("Maker");
            string spring = Window + "SuperSpringPanel(Clone)/";
            // A height of 80 is typed and kept. A speed of 45 is typed and must be clamped. The
            // reset delay field is emptied.
            string output = Edit(data, Properties(5, 2, 3).Concat(new[] { "until " + spring + "closeBtn 300", "text " + spring + "bounceHeightInputField 80",
                "text " + spring + "moveSpeedInputField 45", "text " + spring + "resetDelayInputField", "screen", "click " + spring + "closeBtn", "click " + EditorTests.Bar + "Save(Clone)", "wait 5" }).ToArray());
            JsonNode saved = Saved(data, 61);
            Assert.Equal(80f, (float)saved["bounceHeight"]);
            // 45 is above the speed range and is saved as 30; the field also shows 30.
            Assert.Equal(30, (int)saved["moveSpeed"]);
            Assert.Contains("moveSpeedInputField: 30", output);
            // A field emptied keeps its slider's value.
            Assert.Contains("resetDelayInputField: 0.00", output);
            Assert.DoesNotContain("Exception", output);
        }
    
        [Fact]
        public void ABackgroundColourBlockTakesANewColourAndFadeLengthOnSaveOnly()
        {
            string data = AccountTests.Seed("Maker");
            string colour = Window + "BackgroundDiscolorationBlockPanel(Clone)/";
            // 12 is typed and then randomBtn is clicked, but the panel is closed without saving.
            // It is reopened, 3 is typed, and randomBtn is clicked again, this time followed by
            // saveBtn. Only the second round may reach the saved data.
            string output = Edit(data, Properties(6, 2, 3).Concat(new[] { "until " + colour + "saveBtn 300", "text " + colour + "inputField 12", "screen",
                "click " + colour + "randomBtn", "click " + colour + "closeBtn", "click " + EditorTests.Bar + "PropertyBtn(Clone)", "until " + colour + "saveBtn 300",
                "text " + colour + "inputField 3", "click " + colour + "randomBtn", "click " + colour + "saveBtn",
                "click " + EditorTests.Bar + "Save(Clone)", "wait 5" }).ToArray());
            JsonNode saved = Saved(data, 62);
            // The saved length is 3, from the second round, not the 12 that was closed without
            // saving.
            Assert.Equal(3f, (float)saved["fadeOutLength"]);
            Assert.Equal(1f, (float)saved["prevColor"]["g"]);
            // After randomBtn the current colour must no longer be white, while prevColor keeps
            // green at 1.
            Assert.NotEqual(new[] { 1f, 1f, 1f }, new[] { (float)saved["currentColor"]["r"], (float)saved["currentColor"]["g"], (float)saved["currentColor"]["b"] });
            // The first dump shows the typed 12 clamped to 10.
            Assert.Contains("inputField: 10", output);
            Assert.DoesNotContain("Exception", output);
        }
    
        [Fact]
        public void ACustomBlocksRotationAndBlinkAreSetInItsPanelAndSaved()
        {
            string data = AccountTests.Seed("Maker");
            string custom = Window + "CustomBlockPanel(Clone)/", input = custom + "blockInput/";
            // Rotation is switched on, and an angle of 400 is typed over the maximum.
            string output = Edit(data, Properties(7, 2, 3).Concat(new[] { "until " + custom + "saveBtn 300", "click " + input + "enableRotateToggle",
                "text " + input + "angleTextfield 400", "text " + input + "blinkDuration 0.5", "screen", "click " + custom + "saveBtn",
                "click " + EditorTests.Bar + "Save(Clone)", "wait 5" }).ToArray());
            JsonNode saved = Saved(data, 63);
            Assert.True((bool)saved["enableRotate"]);
            // The angle is clamped to 360 in the saved data and shown as 360.00 in the field.
            Assert.Equal(360f, (float)saved["angle"]);
            Assert.Equal(0.5f, (float)saved["blinkDuration"]);
            Assert.Contains("angleTextfield: 360.00", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ASelectionIsSavedAsAGroupInTheLibraryAndDrawnAgain()
        {
            string data = AccountTests.Seed("Maker");
            // Item 1 is dragged from (2, 3) to (4, 3), drawing three blocks. The tool is
            // deselected, and a multiple-select box from (1, 5) to (5, 3) takes all three. On
            // palette page 7, Item(1) stores the selection as a group, and after the wait Item(2)
            // draws that group at (2, 6).
            string output = Edit(data, new[] { "click " + EditorTests.Item(1), "press " + EditorTests.Cell(2, 3), "drag " + EditorTests.Cell(4, 3), "release",
                "click " + EditorTests.Item(1), "click " + EditorTests.Bar + "MultipleSelectBtn(Clone)", "press " + EditorTests.Cell(1, 5),
                "drag " + EditorTests.Cell(5, 3), "release" }.Concat(EditorTests.Page(7)).Concat(new[] { "click " + EditorTests.Item(1), "wait 5",
                "click " + EditorTests.Item(2), "press " + EditorTests.Cell(2, 6), "release", "click " + EditorTests.Bar + "Save(Clone)", "wait 5" }).ToArray());
            // Exactly one group is stored in group_block_data, and it holds the three blocks.
            JsonNode group = Assert.Single(User(data, "group_block_data")["GroupItemList"].AsArray());
            Assert.Equal(3, group["BlockList"].AsArray().Count);
            // The group's Thumb names a picture that must exist in the account's image folder.
            Assert.True(File.Exists(Path.Combine(data, "persistent", "user_data", "13800138000", "image", (string)group["Thumb"])), (string)group["Thumb"]);
            // The level holds the three drawn blocks on row 3 and the group's three on row 6. The
            // group is drawn around cell (2, 6), so its blocks cover columns 1 to 3.
            Assert.Equal(new[] { "1@1,6", "1@2,3", "1@2,6", "1@3,3", "1@3,6", "1@4,3" }, EditorTests.Objects(Assert.Single(EditorTests.Levels(data))));
            Assert.DoesNotContain("Exception", output);
        }
    

        [Fact]
        public void ABeatBlocksOffsetIsTypedInItsHandlePanelWithinTheSlidersRangeAndSaved()
        {
            string data = AccountTests.Seed("Maker");
            string handle = Window + "PositionHandlePanel(Clone)/";
            // inputField is the horizontal offset, typed as 2.5. inputFieldY gets 9, beyond its
            // slider's range.
            string output = Edit(data, Properties(8, 2, 3).Concat(new[] { "until " + handle + "closeBtn 300", "text " + handle + "inputField 2.5",
                "text " + handle + "inputFieldY 9", "screen", "click " + handle + "closeBtn", "click " + EditorTests.Bar + "Save(Clone)", "wait 5" }).ToArray());
            JsonNode saved = Saved(data, 71);
            Assert.Equal(2.5f, (float)saved["offset"]);
            // 9 is clamped to 5 in the saved data and shown as 5.00 in the field.
            Assert.Equal(5f, (float)saved["offsetY"]);
            Assert.Contains("inputFieldY: 5.00", output);
            Assert.DoesNotContain("Exception", output);
        }
    
        [Fact]
        public void ACustomSymbolsPictureSizeLayerAndRotationAreSetInItsPanelAndSavedAndItsSymbolsStayThreeOnReopening()
        {
            string data = AccountTests.Seed("Maker");
            string symbol = Window + "CustomSymbolBlockPanel(Clone)/";
            // The second symbol preset is chosen, the symbol is made one step bigger and moved one
            // layer higher, and the angle is set to 90 on the function tab. The panel is saved,
            // reopened for the dump, and saved again.
            string output = Edit(data, Properties(9, 2, 3).Concat(new[] { "until " + symbol + "saveBtn 300", "click " + symbol + "symbolPanel/symbolBtnPreset(Clone)#2",
                "click " + symbol + "biggerBtn", "click " + symbol + "zOrderHigherBtn", "click " + symbol + "functionToggle", "click " + symbol + "blockInput/enableRotateToggle",
                "text " + symbol + "blockInput/angleTextfield 90", "click " + symbol + "saveBtn", "click " + EditorTests.Bar + "PropertyBtn(Clone)", "until " + symbol + "saveBtn 300",
                "screen", "click " + symbol + "saveBtn", "click " + EditorTests.Bar + "Save(Clone)", "wait 5" }).ToArray());
            JsonNode saved = Saved(data, 72);
            Assert.Equal("symbol_star", (string)saved["spriteName"]);
            // One bigger step gives a scale of 1.25, and one higher step gives a zOrder of 0.001.
            Assert.Equal(1.25f, (float)saved["scale"]);
            Assert.Equal(0.001f, (float)saved["zOrder"]);
            Assert.Equal(90f, (float)saved["angle"]);
            Assert.Contains("pageNum: 1 / 1", output);
            // The symbol list still has exactly three preset buttons after reopening, on a single
            // page.
            Assert.Equal(3, output.Split("symbolBtnPreset(Clone)").Length - 1);
            // Reopened on the graph tab, after the function tab: the graph panel shows, the function panel does not.
            Assert.Contains("  graphPanel\n", output);
            Assert.DoesNotContain("  blockInput\n", output);
            Assert.DoesNotContain("Exception", output);
        }
    
        [Fact]
        public void ASuperContinuousBlinkTakesABlockKindOnTheStageAndItsBlinkSettingsInItsPanel()
        {
            string data = AccountTests.Seed("Maker");
            string blink = Window + "SuperContinuousBlockPanel(Clone)/";
            // Item 10 is first drawn at (4, 3), so the stage holds a block of source 73. Then item
            // 11, the source-74 blink block, is drawn at (2, 3) and its panel is opened.
            string output = Edit(data, new[] { "click " + EditorTests.Item(10), "press " + EditorTests.Cell(4, 3), "release" }.Concat(Properties(11, 2, 3))
                .Concat(new[] { "until " + blink + "saveBtn 300", "click " + blink + "sourceIdDropdown",
                "click Canvas/Dropdown List/Item 0: Super continuous block", "click " + blink + "enableBackgroundBlinkToggle", "text " + blink + "borderBlinkDuration 7", "text " + blink + "bgBlinkDuration", "screen",
                "click " + blink + "saveBtn", "click " + EditorTests.Bar + "Save(Clone)", "wait 5" }).ToArray());
            JsonNode saved = Saved(data, 74);
            // The dropdown's only entry, Item 0, points the blink at the source-73 block already
            // on the stage.
            Assert.Equal(73, (int)saved["sourceId"]);
            // One click on the background blink toggle saves it as false.
            Assert.False((bool)saved["enableBgBlink"]);
            // The border duration of 7 typed is clamped to 5.
            Assert.Equal(5f, (float)saved["borderBlinkDuration"]);
            // An emptied field goes back to the value it had.
            Assert.Equal(1f, (float)saved["bgBlinkDuration"]);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
