/*
 * Drives the level editor end to end through Host.Run. Each test seeds an account, logs in with
 * the typed login steps, creates a level with CreateLevel, then runs a script of click, press,
 * drag, release, key, wait and screen commands. It then checks the files saved under the account's
 * level folder and the screen dumps in the output. The helpers return string arrays that are
 * concatenated in order, so an "until" step must come before clicks on the panel it waits for.
 * Objects turns the saved data.uld into sorted "SrcId@cells" strings that tests compare with exact
 * arrays. The helpers are internal, so other test classes such as ClockTests reuse them by static
 * import.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    /// <summary>The level editor's jobs from the main screen (a seeded account logged in), through the host.</summary>
    [Collection("Player")]
    public class EditorTests
    {
        /// <summary>
        /// Path prefixes end in "/" so a child's name can be appended directly; Bar is the editor's
        /// main layer, where its buttons and palette sit.
        /// </summary>
        internal const string Main = "Canvas/LayerWindow/StartGamePanel(Clone)/", List = "Canvas/LayerWindow/LevelFileList(Clone)/";
        internal const string Info = "Canvas/LayerWindow/CreateLevelInfoPanel(Clone)/", Bar = "Canvas/LayerMain/";

        /// <summary>From the main screen: My levels, the list's create slot, parkour mode, the name typed and confirmed; waits for the editor.</summary>
        internal static string[] CreateLevel(string name)
        {
            // The first four steps reach the name panel; the create test splits the array there to
            // slip in an empty-name attempt. DirectEdit is appended last because a new level opens
            // the music choice before the editor. It is a static field declared further down, but
            // it is initialized with the class before this method can run, and Music is a const.
            return new[] { "click " + Main + "MyLevelBtn", "until " + List + "Content/file_item1/createLevelBtn",
                "click " + List + "Content/file_item1/createLevelBtn", "click Canvas/LayerWindow/SelectLevelModePanel(Clone)/parkourBtn",
                "text " + Info + "inputField " + name, "click " + Info + "confirmBtn", "until " + Bar + "Save(Clone)", "wait 30" }.Concat(DirectEdit).ToArray();
        }

        /// <summary>A new level opens the music choice first; its direct-edit button goes on to the editor.</summary>
        internal static readonly string[] DirectEdit = { "until " + Music + "DirectEditBtn", "click " + Music + "DirectEditBtn", "wait 5" };
        const string Music = "Canvas/LayerWindow/MusicSelectPanel(Clone)/";

        /// <summary>The account's level folders under the data folder.</summary>
        internal static string[] Levels(string data)
        {
            // Levels live under the seeded account's id, so a test sees only the levels it made on
            // its own seeded data folder.
            string dir = Path.Combine(data, "persistent", "level_files", "13800138000", "local");
            // With no folder yet, an empty array lets Assert.Single fail on the count rather than
            // GetDirectories throwing.
            return Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0];
        }

        internal static JsonNode Read(string level, string file) { return JsonNode.Parse(File.ReadAllText(Path.Combine(level, file))); }

        /// <summary>The screen point of a stage cell's centre in the new level's first view (137 pixels a cell, cell 0,0 at 672,262).</summary>
        internal static string Cell(int column, int row) { return (672 + 137 * column + 68) + " " + (262 + 137 * row + 68); }

        /// <summary>The n-th item of the PC palette's open page.</summary>
        internal static string Item(int n) { return Bar + "PCSourceListPanel(Clone)/scrollRect/content/item(Clone)#" + n; }

        /// <summary>The saved objects of the level: source id and the cells it covers, e.g. "2@4,3".</summary>
        internal static string[] Objects(string level)
        {
            // ObjectData is a JSON string inside the JSON, so it is parsed a second time to read
            // LocationPoints. Coordinates are stored as floats and cut to ints. The list is sorted
            // as strings, so "139@…" comes before "20@…" and tests must list expected values in
            // that order.
            return Read(level, "data.uld")["ObjectDataList"].AsArray().Select(o => (int)o["SrcId"] + "@" + string.Join(" ",
                JsonNode.Parse((string)o["ObjectData"])["LocationPoints"].AsArray().Select(p => (int)(float)p["x"] + "," + (int)(float)p["y"]))).OrderBy(x => x).ToArray();
        }

        [Fact]
        public void CreatingALevelRefusesAnEmptyNameThenWritesItsFilesAndOpensTheEditor()
        {
            string data = AccountTests.Seed("Maker");
            string[] create = CreateLevel("Hills");
            // The empty "text" step clears the name field; the alert it raises is dumped by
            // "screen" and closed with OK before the real name is typed.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(create.Take(4))
                .Concat(new[] { "text " + Info + "inputField", "click " + Info + "confirmBtn", "screen", "click Canvas/LayerAlert/Alert(Clone)/OkBtn" })
                .Concat(create.Skip(4)).Concat(new[] { "screen" }).ToArray());
            // Each "screen" dump begins with a "Canvas" line, so piece 1 is the first dump and the
            // last piece is the final one.
            string[] screens = output.Split("Canvas\n");
            Assert.Contains("Message: Please enter a name for the level", screens[1]);
            string level = Assert.Single(Levels(data));
            foreach (string file in new[] { "info.uli", "data.uld", "player.ulp", "edit.ule" }) Assert.True(File.Exists(Path.Combine(level, file)), file);
            Assert.Equal("Hills", (string)Read(level, "info.uli")["Name"]);
            // The leading spaces match the node's indent in the dump, so only the editor's own
            // Save node matches, not a longer path that contains it.
            Assert.Contains("    Save(Clone)", screens.Last());
            Assert.DoesNotContain("LevelFileList(Clone)", screens.Last());
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void BlocksDrawnSinglyAndInARowAreSelectedDeletedMovedAndSaved()
        {
            string data = AccountTests.Seed("Maker");
            // The second click on Item(2) lets go of the palette item, so the next press selects
            // the block at 4,3 for Delete. The press and drag from 2,3 to 2,5 then moves that
            // block instead of drawing.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(CreateLevel("Hills")).Concat(new[] {
                "click " + Item(2), "press " + Cell(2, 3), "release",
                "press " + Cell(4, 3), "drag " + Cell(7, 3), "release",
                "click " + Item(2), "press " + Cell(4, 3), "release", "key Delete",
                "press " + Cell(2, 3), "drag " + Cell(2, 5), "release",
                "click " + Bar + "Save(Clone)", "wait 5" }).ToArray());
            Assert.Equal(new[] { "2@2,5", "2@5,3", "2@6,3", "2@7,3" }, Objects(Assert.Single(Levels(data))));
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>The zoom-in key at the first view's zoom changes nothing; the zoom-out key zooms out as the ZoomOut button does, so a
        /// block is placed at the cell that the button's zoom shows under that point.</summary>
        [Fact]
        public void TheZoomKeysZoomAsTheirButtonsDo()
        {
            string data = AccountTests.Seed("Maker");
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(CreateLevel("Hills")).Concat(new[] {
                "key Equals", "wait 5", "click " + Item(2), "press " + Cell(2, 3), "release", "key Minus", "wait 5", "press " + Cell(6, 5), "release",
                "click " + Bar + "Save(Clone)", "wait 5" }).ToArray());
            // Zoom-out moves the grid under a fixed screen point. Cell(6,5) is 1562,1015 on
            // screen, and after the zoom that point is saved as cell 9,7.
            Assert.Equal(new[] { "2@2,3", "2@9,7" }, Objects(Assert.Single(Levels(data))));
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>Opens the palette page of that tab (all tabs shown first).</summary>
        internal static string[] Page(int tab)
        {
            // The model toggle expands the palette to show every tab; only then can a tab toggle
            // with that index be clicked.
            return new[] { "click " + Bar + "PCSourceListPanel(Clone)/modelToggle", "click " + Bar + "PCSourceListPanel(Clone)/tabs/commonXToggle(Clone)#" + tab };
        }

        /// <summary>
        /// The palette item stays chosen after placing, so a following press draws again unless the
        /// item is clicked once more.
        /// </summary>
        internal static string[] Place(int item, int column, int row) { return new[] { "click " + Item(item), "press " + Cell(column, row), "release" }; }

        /// <summary>My levels, then the level opened again in the editor, in its first view.</summary>
        internal static readonly string[] Reopen = { "click " + Bar + "Return(Clone)", "until " + List + "Content/file_item2/buttons/editBtn",
            "click " + List + "Content/file_item2/buttons/editBtn", "until " + Bar + "Save(Clone)", "wait 30" };

        /// <summary>Saves the level, test-plays it for that many frames, leaves it for the list, reopens and saves it again.</summary>
        internal static string[] SaveTestPlayAndReopen(int frames)
        {
            // The second Play click ends the test play. The level is saved again after reopening,
            // so the checked files come from a level that was loaded and written back.
            return new[] { "click " + Bar + "Save(Clone)", "click " + Bar + "Play(Clone)", "wait " + frames, "click " + Bar + "Play(Clone)", "wait 30" }
                .Concat(Reopen).Concat(new[] { "click " + Bar + "Save(Clone)", "wait 5" }).ToArray();
        }

        [Fact]
        public void EveryObjectKindOfThePaletteIsPlacedSavedTestPlayedAndReopened()
        {
            string data = AccountTests.Seed("Maker");
            // Structures are larger than the clicked cell. The platform placed at 2,4 covers
            // columns 1 to 3, and item 4 placed at 10,5 covers 9 to 11 by rows 4 to 6.
            string[] structures = Page(2).Concat(Place(1, 2, 4)).Concat(Place(2, 2, 7)).Concat(Place(3, 7, 4)).Concat(Place(4, 10, 5)).ToArray();
            // The palette is already expanded by Page(2), so only the third tab's toggle is
            // clicked here.
            string[] items = new[] { "click " + Bar + "PCSourceListPanel(Clone)/tabs/commonXToggle(Clone)#3" }
                .Concat(Place(1, 13, 3)).Concat(Place(2, 14, 3)).Concat(Place(3, 15, 4)).Concat(Place(4, 16, 4)).Concat(Place(5, 18, 4)).ToArray();
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(CreateLevel("Hills")).Concat(structures).Concat(items).Concat(SaveTestPlayAndReopen(60)).ToArray());
            // Item 5 of the items tab spans three rows: placed at 18,4, it covers 18,3 to 18,5.
            Assert.Equal(new[] { "10@1,4 2,4 3,4", "11@1,7 2,7 3,7", "12@6,4 7,4 8,4", "13@9,4 10,4 11,4 9,5 10,5 11,5 9,6 10,6 11,6",
                "139@16,4", "20@13,3", "21@14,3", "30@15,4", "40@18,3 18,4 18,5" }, Objects(Assert.Single(Levels(data))));
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>The blocks page's scenery: decoration, turnable decoration, twinkle, shake (the runner passes it in the test play),
        /// bottom text sign, two continuous blocks side by side; the sign selected, the turnable's rotation bar (0.3 of a cell, 41
        /// pixels, up and right of cell 4,3's centre) tapped once, the palette's item chosen and put down, then the sign selected again
        /// shows its Property button.</summary>
        [Fact]
        public void TheSceneryIsPlacedFromThePaletteTurnedSavedTestPlayedAndReopened()
        {
            string data = AccountTests.Seed("Maker");
            // With item 22 still chosen, the press at 13,3 adds a second continuous block beside
            // the one at 12,3. Clicking item 22 releases it, so the press at 10,3 selects the
            // sign. The tap at 1329,782 is 41 pixels on each screen axis from cell 4,3's centre at
            // 1288,741.
            string[] scenery = Place(17, 2, 3).Concat(Place(18, 4, 3)).Concat(Place(19, 6, 3)).Concat(Place(20, 8, 3)).Concat(Place(21, 10, 3))
                .Concat(Place(22, 12, 3)).Concat(new[] { "press " + Cell(13, 3), "release", "click " + Item(22), "press " + Cell(10, 3), "release",
                "press 1329 782", "release", "click " + Item(22), "click " + Item(22), "press " + Cell(10, 3), "release", "screen" }).ToArray();
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(CreateLevel("Hills")).Concat(scenery).Concat(SaveTestPlayAndReopen(150)).ToArray());
            // Piece 1 is the only dump, taken after the sign at 10,3 is selected again.
            Assert.Contains("    PropertyBtn(Clone)", output.Split("Canvas\n")[1]);
            string level = Assert.Single(Levels(data));
            Assert.Equal(new[] { "170@2,3", "171@4,3", "172@6,3", "173@8,3", "174@10,3", "175@12,3", "175@13,3" }, Objects(level));
            // Each object's inner ObjectData also carries its SrcId, which the following checks
            // filter on.
            JsonNode[] saved = Read(level, "data.uld")["ObjectDataList"].AsArray().Select(o => JsonNode.Parse((string)o["ObjectData"])).ToArray();
            Assert.Equal(1, (int)saved.Single(o => (int)o["SrcId"] == 171)["DirectionIndex"]);
            // The two neighbouring continuous blocks share ContentId 177 but are saved with
            // different SideFlag values.
            Assert.Equal(new[] { "11:177", "14:177" }, saved.Where(o => (int)o["SrcId"] == 175).Select(o => o["SideFlag"] + ":" + o["ContentId"]).OrderBy(x => x));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ABoxSelectionIsPastedWhereDroppedAndTheStartPointIsDraggedAlong()
        {
            string data = AccountTests.Seed("Maker");
            // The box from cell 1,5 to 4,3 selects both blocks of the row drawn at 2,3 and 3,3.
            // The paste drag moves the copy 548 and 411 pixels, which is 4 columns right and 3
            // rows down. The press at 0,2 then drags the start point to column 4.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(CreateLevel("Hills")).Concat(new[] {
                "click " + Item(1), "press " + Cell(2, 3), "drag " + Cell(3, 3), "release", "click " + Item(1),
                "click " + Bar + "MultipleSelectBtn(Clone)", "press " + Cell(1, 5), "drag " + Cell(4, 3), "release",
                "click " + Bar + "Paste(Clone)", "press 960 540", "drag " + (960 + 137 * 4) + " " + (540 + 137 * 3), "release",
                "press " + Cell(0, 2), "drag " + Cell(4, 2), "release", "click " + Bar + "Save(Clone)", "wait 5" }).ToArray());
            string level = Assert.Single(Levels(data));
            // The originals stay at 2,3 and 3,3, so pasting adds a copy rather than moving the
            // selection.
            Assert.Equal(new[] { "1@2,3", "1@3,3", "1@5,5", "1@6,5" }, Objects(level));
            // Both the play data and the editor's own file record the dragged start point.
            Assert.Equal(4, (float)Read(level, "data.uld")["BornPoint"]["x"]);
            Assert.Equal(4, (float)Read(level, "edit.ule")["EditBornPoint"]["x"]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void PanningAndZoomingMoveTheViewThatDrawingAndCentringUse()
        {
            string data = AccountTests.Seed("Maker");
            // Panning drags the stage 400 pixels left and 300 up, so 1300,900 then hits what
            // 1700,1200 showed at first. That is column (1700−672)/137 ≈ 7.5, so 7, and row
            // (1200−262)/137 ≈ 6.8, so 6. This gives the 1@7,6 checked below.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(CreateLevel("Hills")).Concat(new[] {
                "click " + Bar + "MoveOperationBtn(Clone)", "press 1300 540", "drag 900 240", "release", "wait 30", "click " + Bar + "MoveOperationBtn(Clone)",
                "click " + Item(1), "press 1300 900", "release", "click " + Item(1),
                "click " + Bar + "ScaleGrid(Clone)/ZoomOut", "wait 60", "click " + Bar + "StartPointToCenterBtn(Clone)",
                "click " + Item(2), "press 1300 900", "release", "click " + Bar + "Save(Clone)", "wait 5" }).ToArray());
            string level = Assert.Single(Levels(data));
            // The second block depends on the zoomed-out view after centring on the start point,
            // so the same screen point lands on 8,7.
            Assert.Equal(new[] { "1@7,6", "2@8,7" }, Objects(level));
            Assert.Equal(5, (float)Read(level, "data.uld")["BornPoint"]["x"]);
            Assert.Equal(4, (float)Read(level, "data.uld")["BornPoint"]["y"]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void TheStageSliderPansTheViewToWhereItIsClicked()
        {
            string data = AccountTests.Seed("Maker");
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(CreateLevel("Hills")).Concat(new[] {
                "click " + Bar + "MoveStage(Clone)/MoveSlider", "wait 5", "click " + Item(1), "press 960 540", "release",
                "click " + Bar + "Save(Clone)", "wait 5" }).ToArray());
            // The slider's middle is the middle of the 200 columns' stage and its 5 columns of left pad.
            Assert.Equal(new[] { "1@97,2" }, Objects(Assert.Single(Levels(data))));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ASourcePastItsPlacementLimitIsRefused()
        {
            string data = AccountTests.Seed("Maker");
            // Item 5 of the third tab is source 40. After one is placed at 3,3, clicking the item
            // twice lets go of it and picks it again. The "screen" step comes before release, so
            // the dump catches the refusal text.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(CreateLevel("Hills")).Concat(Page(3)).Concat(new[] {
                "click " + Item(5), "press " + Cell(3, 3), "release", "click " + Item(5), "click " + Item(5), "press " + Cell(6, 3), "screen", "release",
                "click " + Bar + "Save(Clone)", "wait 5" }).ToArray());
            // Only the first block is saved; the second press at 6,3 left nothing.
            Assert.Contains("ScreenText: No more of this block can be placed", output.Split("Canvas\n").Last());
            Assert.Equal(new[] { "40@3,2 3,3 3,4" }, Objects(Assert.Single(Levels(data))));
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>A long press on a bar's cell, then a drag of the bar to another cell.</summary>
        static string[] DragBar(int column, int row, int toColumn, int toRow)
        {
            // The 30-frame wait makes the press long enough to grab a bar before the drag.
            return new[] { "press " + Cell(column, row), "wait 30", "drag " + Cell(toColumn, toRow), "release", "wait 5" };
        }

        [Fact]
        public void TheBarsOfAPlatformARopeAndAWallResizeThem()
        {
            string data = AccountTests.Seed("Maker");
            // The extra click on Item(4) lets go of the wall, so the following presses grab bars
            // instead of placing. The drags move the platform's end at 3,4 to 5,4, the rope's end
            // at 8,4 to 11,6, and the wall's corner at 16,6 to 18,8.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(CreateLevel("Hills")).Concat(Page(2))
                .Concat(Place(1, 2, 4)).Concat(Place(3, 7, 4)).Concat(Place(4, 15, 5)).Concat(new[] { "click " + Item(4) })
                .Concat(DragBar(3, 4, 5, 4)).Concat(DragBar(8, 4, 11, 6)).Concat(DragBar(16, 6, 18, 8))
                .Concat(new[] { "click " + Bar + "Save(Clone)", "wait 5" }).ToArray());
            // The rope drawn to a lower row steps down two cells at a time. The wall grows to five
            // by five, built row by row to match how the saved cells are ordered, for example
            // "14,4 15,4 … 18,4 14,5".
            Assert.Equal(new[] { "10@1,4 2,4 3,4 4,4 5,4", "12@6,4 7,4 8,5 9,5 10,6 11,6",
                "13@" + string.Join(" ", Enumerable.Range(4, 5).SelectMany(r => Enumerable.Range(14, 5).Select(c => c + "," + r))) }, Objects(Assert.Single(Levels(data))));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void LeavingWithUnsavedChangesAsksFirstAndKeepsOnlyWhatWasSaved()
        {
            string data = AccountTests.Seed("Maker");
            // After the save, the still-chosen item draws a second block at 3,3 that is never
            // saved. Cancel keeps the editor open; the second Return with OK leaves, and closing
            // the list goes back to the main screen.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(CreateLevel("Hills")).Concat(new[] {
                "click " + Item(1), "press " + Cell(2, 3), "release", "click " + Bar + "Save(Clone)",
                "press " + Cell(3, 3), "release", "click " + Bar + "Return(Clone)", "screen", "click Canvas/LayerAlert/Alert(Clone)/CancelBtn",
                "click " + Bar + "Return(Clone)", "click Canvas/LayerAlert/Alert(Clone)/OkBtn", "until " + List + "Content/file_item2/buttons/editBtn",
                "click " + List + "closeBtn", "screen" }).ToArray());
            string[] screens = output.Split("Canvas\n");
            // Piece 1 is the leave alert and piece 2 is the main screen after the list closes.
            Assert.Contains("Message: Leave without saving your changes?", screens[1]);
            Assert.Contains("    StartGamePanel(Clone)", screens[2]);
            Assert.Equal(new[] { "1@2,3" }, Objects(Assert.Single(Levels(data))));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void TestPlayRunsTheLevelAndReturnsToTheEditor()
        {
            // The ground row from 0,2 to 9,2 gives the runner something to stand on for the 60
            // frames of the test play.
            string output = Host.Run(AccountTests.Seed("Maker"), AccountTests.TypedLogin.Concat(CreateLevel("Hills")).Concat(new[] {
                "click " + Item(1), "press " + Cell(0, 2), "drag " + Cell(9, 2), "release",
                "click " + Bar + "Play(Clone)", "wait 60", "screen", "click " + Bar + "Play(Clone)", "wait 30", "screen" }).ToArray());
            string[] screens = output.Split("Canvas\n");
            // During test play the Play button stays to end it, and the editor's Save is gone;
            // after the second Play both Save and the palette are back.
            Assert.Contains("    Play(Clone)", screens[1]);
            Assert.DoesNotContain("Save(Clone)", screens[1]);
            Assert.Contains("    Save(Clone)", screens[2]);
            Assert.Contains("    PCSourceListPanel(Clone)", screens[2]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void APlayerKilledOnASpikeInTestPlayIsBackInTheEditor()
        {
            // The level has no ground, only item 1 of the third tab at 3,2. The second dump is
            // taken only once Save reappears, waiting up to the number of frames given on the
            // "until" line.
            string output = Host.Run(AccountTests.Seed("Maker"), AccountTests.TypedLogin.Concat(CreateLevel("Hills")).Concat(Page(3)).Concat(Place(1, 3, 2))
                .Concat(new[] { "click " + Bar + "Play(Clone)", "wait 30", "screen", "until " + Bar + "Save(Clone) 1500", "screen" }).ToArray());
            string[] screens = output.Split("Canvas\n");
            Assert.DoesNotContain("Save(Clone)", screens[1]);
            Assert.DoesNotContain("not shown", output);
            Assert.Contains("    PCSourceListPanel(Clone)", screens[2]);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
