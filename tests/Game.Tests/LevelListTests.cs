/*
 * Drives the game through Host.Run with scripts of input lines built from shared paths and from
 * helpers in EditorTests and AccountTests. Each "screen" line adds a dump to the output that
 * starts with "Canvas\n", so splitting on that string gives the screens in order. The last split
 * is the final screen. Level data is then checked on disk through EditorTests' Levels and Read.
 * Every test starts from a freshly seeded account and ends by checking that no exception text was
 * printed.
 */
using System.IO;
using System.Linq;
using Xunit;
using static Game.Tests.EditorTests;

namespace Game.Tests
{
    /// <summary>My levels from the main screen: the list, rename, copy, delete, open for editing and play, through the host.</summary>
    [Collection("Player")]
    public class LevelListTests
    {
        /// <summary>
        /// Path prefix of the alert layer's pop-up, used for its OK button after copy, delete and
        /// the name-in-use message.
        /// </summary>
        const string Alert = "Canvas/LayerAlert/Alert(Clone)/";

        /// <summary>Creates a level named so from the main screen and leaves the editor for the list.</summary>
        static string[] Made(string name)
        {
            // Return leaves the editor, and the wait holds until row 2's edit button exists. Row 1
            // of the list is the create-level tile, so the first level always sits in row 2.
            return CreateLevel(name).Concat(new[] { "click " + Bar + "Return(Clone)", "until " + List + "Content/file_item2/buttons/editBtn" }).ToArray();
        }

        /// <summary>
        /// Builds the path of a button on list row n; for example, Row(2, "editBtn") gives List +
        /// "Content/file_item2/buttons/editBtn".
        /// </summary>
        static string Row(int n, string button) { return List + "Content/file_item" + n + "/buttons/" + button; }

        [Fact]
        public void TheListShowsTheNewestLevelFirstAndARenamedLevelByItsNewNameAndANameInUseIsRefusedAfterACancelledRename()
        {
            string data = AccountTests.Seed("Maker");
            // The cancelled rename comes first. The new level's name Hills is then refused by an
            // alert, and the name Dunes is typed after it. Because the list is newest first, Dunes
            // takes row 2 and Hills moves to row 3, which is the row renamed to Mesa.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(Made("Hills")).Concat(new[] {
                "click " + Row(2, "renameBtn"), "click " + Info + "cancelBtn",
                "click " + List + "Content/file_item1/createLevelBtn", "click Canvas/LayerWindow/SelectLevelModePanel(Clone)/parkourBtn",
                "text " + Info + "inputField Hills", "click " + Info + "confirmBtn", "screen", "click " + Alert + "OkBtn",
                "text " + Info + "inputField Dunes", "click " + Info + "confirmBtn", "until " + Bar + "Save(Clone)", "wait 30" }).Concat(DirectEdit).Concat(new[] {
                "click " + Bar + "Return(Clone)", "until " + List + "Content/file_item3/buttons/renameBtn",
                "click " + Row(3, "renameBtn"), "text " + Info + "inputField Mesa", "click " + Info + "confirmBtn", "wait 5", "screen" }).ToArray());
            // Split index 1 is the first dump, taken while the name-in-use alert is up.
            Assert.Contains("Message: A level with this name already exists", output.Split("Canvas\n")[1]);
            string list = output.Split("Canvas\n").Last();
            Assert.True(list.IndexOf("LevelNameTxt: Dunes") < list.IndexOf("LevelNameTxt: Mesa"), list);
            Assert.DoesNotContain("Hills", list);
            // Names are sorted before the comparison because the order of the level folders on
            // disk is not fixed.
            Assert.Equal(new[] { "Dunes", "Mesa" }, Levels(data).Select(l => (string)Read(l, "info.uli")["Name"]).OrderBy(n => n));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ACopyIsListedUnderANumberedNameAndADeletedLevelLeavesListAndDisk()
        {
            string data = AccountTests.Seed("Maker");
            // pcDownloadObj opens the PC download page. The wait for row 3 means the copy has been
            // listed before row 2 is deleted.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(Made("Hills")).Concat(new[] { "click " + List + "pcDownloadObj",
                "click " + Row(2, "copyLevelBtn"), "click " + Alert + "OkBtn", "until " + Row(3, "deleteBtn"),
                "click " + Row(2, "deleteBtn"), "click " + Alert + "OkBtn", "wait 5", "screen" }).ToArray());
            string list = output.Split("Canvas\n").Last();
            Assert.Contains("LevelNameTxt: Hills (1)", list);
            // The trailing newline stops "Hills (1)" from matching; the outcome shows the row
            // deleted was the original.
            Assert.DoesNotContain("LevelNameTxt: Hills\n", list);
            string copy = Assert.Single(Levels(data));
            Assert.Equal("Hills (1)", (string)Read(copy, "info.uli")["Name"]);
            Assert.True(File.Exists(Path.Combine(copy, "data.uld")));
            Assert.Contains("OpenURL: http://127.0.0.1:18090/files/download/pc?language=en", output);
            // Exactly one page was opened, and it answered with status 200.
            Assert.Equal(new[] { 200 }, Host.OpenedPages(output));
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>A tap on a window's empty area reaches nothing under it: not the run's full-screen controls under the main
        /// screen, nor the editor's Save left under My levels.</summary>
        [Fact]
        public void ATapOnAWindowsEmptyAreaReachesNothingUnderIt()
        {
            string data = AccountTests.Seed("Maker");
            // (1800, 100) is a blank spot in the window. It is tapped once on the main screen and
            // once on My levels, and then Save is clicked; any leak shows up as an exception.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { "press 1800 100", "release" }).Concat(Made("Hills"))
                .Concat(new[] { "press 1800 100", "release", "click " + Bar + "Save(Clone)", "wait 5" }).ToArray());
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>A level folder whose info file an interrupted save left empty is left out, and the list still fills.</summary>
        [Fact]
        public void ALevelWithAnEmptyInfoFileIsLeftOutOfTheList()
        {
            string data = AccountTests.Seed("Maker");
            // The level folder sits under the seeded account's local level files, and its info
            // file is written with zero length.
            string broken = Path.Combine(data, "persistent", "level_files", "13800138000", "local", "1797000000000");
            Directory.CreateDirectory(broken);
            File.WriteAllText(Path.Combine(broken, "info.uli"), "");
            // Made waits for row 2's edit button, so the list must still fill even though this
            // folder is present.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(Made("Hills")).Concat(new[] { "screen" }).ToArray());
            Assert.Contains("LevelNameTxt: Hills", output.Split("Canvas\n").Last());
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>A tap outside a dialog closes it and reaches nothing under it: contact and the announcements over the main screen's
        /// My levels button (750,1060), the level mode choice and the new level's name over My levels' PC download button (180,1036).</summary>
        [Fact]
        public void ATapOutsideADialogClosesItAndReachesNothingUnderIt()
        {
            string data = AccountTests.Seed("Maker");
            // Presses and releases at (x, y), waits, and dumps the screen, which adds one split
            // per call.
            string[] Tap(string x, string y) => new[] { "press " + x + " " + y, "release", "wait 5", "screen" };
            // The four taps give dumps 1 to 4, one after each dialog: contact, announcements, the
            // level mode choice and the new level's name.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { "click " + Main + "qqGroup", "until Canvas/LayerWindow/ContactPanel(Clone)/link" })
                .Concat(Tap("750", "1060")).Concat(new[] { "click " + Main + "PresentBtn", "until Canvas/LayerWindow/AnnouncementPanel(Clone)/notice 300" })
                .Concat(Tap("750", "1060")).Concat(new[] { "click " + Main + "MyLevelBtn", "until " + List + "Content/file_item1/createLevelBtn",
                "click " + List + "Content/file_item1/createLevelBtn" }).Concat(Tap("180", "1036")).Concat(new[] { "click " + List + "Content/file_item1/createLevelBtn",
                "click Canvas/LayerWindow/SelectLevelModePanel(Clone)/parkourBtn", "until " + Info + "confirmBtn" }).Concat(Tap("180", "1036")).ToArray());
            string[] screens = output.Split("Canvas\n");
            string[] dialogs = { "ContactPanel", "AnnouncementPanel", "SelectLevelModePanel", "CreateLevelInfoPanel" };
            // Screen i+1 is the dump after tapping outside dialog i, so each dialog must be gone
            // from its own dump.
            for (int i = 0; i < 4; i++) Assert.DoesNotContain(dialogs[i], screens[i + 1]);
            // A tap that leaked through to My levels on the first two dumps would have opened the
            // level list.
            Assert.DoesNotContain("LevelFileList", screens[1] + screens[2]);
            // On the last dump the level list stays open under the closed name dialog.
            Assert.Contains("LevelFileList(Clone)", screens[4]);
            // A tap at (180, 1036) that reached the PC download button would have opened its page.
            Assert.DoesNotContain("download/pc", output);
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>After the eraser (its button, then E) a palette item chosen once draws by tap and by drag.</summary>
        [Fact]
        public void AnOpenedLevelHasItsObjectsWhereTheyWereSavedAndPlaysFromTheList()
        {
            string data = AccountTests.Seed("Maker");
            // The drag from cell (2,3) to (5,3) fills four cells. The eraser button then clears
            // (3,3), and item 1 draws (6,3). Key E clears (4,3), and a final drag draws (7,3) and
            // (8,3).
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(CreateLevel("Hills")).Concat(new[] {
                "click " + Item(1), "press " + Cell(2, 3), "drag " + Cell(5, 3), "release", "click " + Bar + "Save(Clone)",
                "click " + Bar + "Return(Clone)", "until " + Row(2, "editBtn"), "click " + Row(2, "editBtn"), "until " + Bar + "Save(Clone)", "wait 30",
                "click " + Bar + "Eraser(Clone)", "press " + Cell(3, 3), "release", "click " + Item(1), "press " + Cell(6, 3), "release",
                "key E", "press " + Cell(4, 3), "release", "click " + Item(1), "press " + Cell(7, 3), "drag " + Cell(8, 3), "release", "click " + Bar + "Save(Clone)",
                "click " + Bar + "Return(Clone)", "until " + Row(2, "playBtn"), "click " + Row(2, "playBtn"), "wait 120", "screen" }).ToArray());
            // These are the cells left after that trace, read from the single saved level.
            Assert.Equal(new[] { "1@2,3", "1@5,3", "1@6,3", "1@7,3", "1@8,3" }, Objects(Assert.Single(Levels(data))));
            // Playing from the list must hide both the list and the editor bar.
            string playing = output.Split("Canvas\n").Last();
            Assert.DoesNotContain("LevelFileList(Clone)", playing);
            Assert.DoesNotContain("Save(Clone)", playing);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
