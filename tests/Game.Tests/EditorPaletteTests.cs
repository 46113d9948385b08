/*
 * Tests for the editor's helpers on a newly created level: the palette tip shown under the
 * pointer, favourites added and removed through the right-click menu, and the help overlay. Run
 * chains login and level creation before each script. The tests check screen dumps split on
 * "Canvas\n", where chunk 0 is the output before the first dump. Favourites are read back from the
 * account's favorites_data file.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    /// <summary>The editor's aids on a new level, through the host: the palette's tips and favourites, the help overlay.</summary>
    [Collection("Player")]
    public class EditorPaletteTests
    {
        /// <summary>
        /// Menu is the right-click menu under LayerAlert. Its entries are "favorites" on the
        /// palette and "delete" on the favourites page.
        /// </summary>
        const string Bar = EditorTests.Bar, Menu = "Canvas/LayerAlert/RightClickSourceInfo(Clone)/parentRectTransform/";
        const string Help = "Canvas/LayerWindow/EditHelpPanel(Clone)/";

        static string Run(string data, params string[] lines)
        {
            return Host.Run(data, AccountTests.TypedLogin.Concat(EditorTests.CreateLevel("Hills")).Concat(lines).ToArray());
        }

        [Fact]
        public void APaletteItemUnderThePointerShowsItsTipWithTheSizeItCoversUntilThePointerLeaves()
        {
            string output = Run(AccountTests.Seed("Maker"), new[] { "click " + EditorTests.Item(2), "screen", "click " + Bar + "Save(Clone)", "screen" }
                .Concat(EditorTests.Page(2)).Concat(new[] { "click " + EditorTests.Item(4), "screen" }).ToArray());
            string[] screens = output.Split("Canvas\n");
            // The first dump is taken just after Item(2) is clicked, with the tip open and showing
            // the name and the covered size, 1x1.
            Assert.Contains("    Tips(Clone)\n      background\n        uText: Stone block\n        uNameText: Stone block\n        pop\n          sizeText: 1x1", screens[1]);
            // Clicking Save moves the pointer off the item, so the tip must be gone from the
            // second dump.
            Assert.DoesNotContain("Tips(Clone)", screens[2]);
            // On palette page 2, item 4 is a Wall, and its tip must give 3x3.
            Assert.Contains("uNameText: Wall\n        pop\n          sizeText: 3x3", screens[3]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ARightClickAddsAFavouriteOnceInTheOrderAdded()
        {
            string data = AccountTests.Seed("Maker");
            string output = Run(data, "rightclick " + EditorTests.Item(2), "screen", "click " + Menu + "favorites", "screen",
                "rightclick " + EditorTests.Item(3), "click " + Menu + "favorites",
                "rightclick " + EditorTests.Item(2), "click " + Menu + "favorites", "screen");
            string[] screens = output.Split("Canvas\n");
            // The menu opened on a palette item has only the favorites entry; LayerTop comes right
            // after it.
            Assert.Contains("    RightClickSourceInfo(Clone)\n      parentRectTransform\n        favorites\n  LayerTop", screens[1]);
            // Choosing favorites closes the menu and shows the added message.
            Assert.Contains("ScreenText: Added to favorites", screens[2]);
            Assert.DoesNotContain("RightClickSourceInfo(Clone)", screens[2]);
            // Item 2 is added a second time, gets the refusal, and is not stored again.
            Assert.Contains("ScreenText: Already in favorites", screens[3]);
            JsonNode favourites = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "persistent", "user_data", "13800138000", "favorites_data")));
            // The stored source ids keep the order they were added, 2 then 3, with no repeat.
            Assert.Equal(new[] { 2, 3 }, favourites["datas"].AsArray().Select(f => (int)f["SrcId"]));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void TheFavouritesPageListsTheFavouritesInTheOrderAdded()
        {
            // Item 3 is added before item 2, and the page must list them in that order: Brick
            // block first, then Stone block.
            string output = Run(AccountTests.Seed("Maker"), Favourite(3).Concat(Favourite(2)).Concat(FavouritesPage)
                .Concat(new[] { "click " + EditorTests.Item(1), "screen", "click " + EditorTests.Item(2), "screen" }).ToArray());
            string[] screens = output.Split("Canvas\n");
            // There are exactly two item clones between content and tabs.
            Assert.Contains("        content\n          item(Clone)\n            DragImage\n          item(Clone)\n            DragImage\n      tabs", screens[1]);
            Assert.Contains("uNameText: Brick block", screens[1]);
            Assert.Contains("uNameText: Stone block", screens[2]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void AFavouriteRemovedOnTheFavouritesPageLeavesTheFavouritesData()
        {
            string data = AccountTests.Seed("Maker");
            // The first listed favourite is removed and confirmed with OkBtn on the alert, so only
            // source id 2 is left.
            string output = Run(data, Favourite(3).Concat(Favourite(2)).Concat(FavouritesPage).Concat(new[] { "rightclick " + EditorTests.Item(1),
                "screen", "click " + Menu + "delete", "click Canvas/LayerAlert/Alert(Clone)/OkBtn", "screen" }).ToArray());
            string[] screens = output.Split("Canvas\n");
            // On the favourites page the menu offers only delete.
            Assert.Contains("    RightClickSourceInfo(Clone)\n      parentRectTransform\n        delete\n  LayerTop", screens[1]);
            Assert.Contains("        content\n          item(Clone)\n            DragImage\n      tabs", screens[2]);
            JsonNode favourites = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "persistent", "user_data", "13800138000", "favorites_data")));
            Assert.Equal(new[] { 2 }, favourites["datas"].AsArray().Select(f => (int)f["SrcId"]));
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>
        /// Builds the two steps that add the n-th palette item to favourites.
        /// </summary>
        static string[] Favourite(int item) { return new[] { "rightclick " + EditorTests.Item(item), "click " + Menu + "favorites" }; }

        /// <summary>
        /// modelToggle opens the source list, and "#5" picks the fifth of the same-named tab
        /// clones, which is the favourites page.
        /// </summary>
        static readonly string[] FavouritesPage = { "click " + Bar + "PCSourceListPanel(Clone)/modelToggle",
            "click " + Bar + "PCSourceListPanel(Clone)/tabs/commonXToggle(Clone)#5" };

        [Fact]
        public void TheHelpOverlayOpensItsLinkAndClosesOnItsBackground()
        {
            // button opens the help link, and clicking buttonBackground closes the overlay.
            string output = Run(AccountTests.Seed("Maker"), "click " + Bar + "HelpBtn(Clone)", "screen", "click " + Help + "button",
                "click " + Help + "buttonBackground", "screen");
            string[] screens = output.Split("Canvas\n");
            Assert.Contains("  LayerWindow\n    EditHelpPanel(Clone)", screens[1]);
            // The page opened comes from the local host's help path with the English language
            // parameter.
            Assert.Contains("OpenURL: http://127.0.0.1:18090/files/help/editor?language=en", output);
            // Host.OpenedPages must report exactly one value, 200, for this run.
            Assert.Equal(new[] { 200 }, Host.OpenedPages(output));
            Assert.DoesNotContain("EditHelpPanel(Clone)", screens[2]);
            // Once closed, only the HelpBtn on the bar is left.
            Assert.Contains("    HelpBtn(Clone)", screens[2]);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
