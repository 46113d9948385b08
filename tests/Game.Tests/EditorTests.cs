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
        internal const string Main = "Canvas/LayerWindow/StartGamePanel(Clone)/", List = "Canvas/LayerWindow/LevelFileList(Clone)/";
        internal const string Info = "Canvas/LayerWindow/CreateLevelInfoPanel(Clone)/", Bar = "Canvas/LayerMain/";

        /// <summary>From the main screen: My levels, the list's create slot, parkour mode, the name typed and confirmed; waits for the editor.</summary>
        internal static string[] CreateLevel(string name)
        {
            return new[] { "click " + Main + "MyLevelBtn", "until " + List + "Content/file_item1/createLevelBtn",
                "click " + List + "Content/file_item1/createLevelBtn", "click Canvas/LayerWindow/SelectLevelModePanel(Clone)/parkourBtn",
                "text " + Info + "inputField " + name, "click " + Info + "confirmBtn", "until " + Bar + "Save(Clone)", "wait 30" };
        }

        /// <summary>The account's level folders under the data folder.</summary>
        internal static string[] Levels(string data)
        {
            string dir = Path.Combine(data, "persistent", "level_files", "13800138000", "local");
            return Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0];
        }

        internal static JsonNode Read(string level, string file) { return JsonNode.Parse(File.ReadAllText(Path.Combine(level, file))); }

        [Fact]
        public void CreatingALevelRefusesAnEmptyNameThenWritesItsFilesAndOpensTheEditor()
        {
            string data = AccountTests.Seed("Maker");
            string[] create = CreateLevel("Hills");
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(create.Take(4))
                .Concat(new[] { "text " + Info + "inputField", "click " + Info + "confirmBtn", "screen", "click Canvas/LayerAlert/Alert(Clone)/OkBtn" })
                .Concat(create.Skip(4)).Concat(new[] { "screen" }).ToArray());
            string[] screens = output.Split("Canvas\n");
            Assert.Contains("Message: Please enter a name for the level", screens[1]);
            string level = Assert.Single(Levels(data));
            foreach (string file in new[] { "info.uli", "data.uld", "player.ulp", "edit.ule" }) Assert.True(File.Exists(Path.Combine(level, file)), file);
            Assert.Equal("Hills", (string)Read(level, "info.uli")["Name"]);
            Assert.Contains("    Save(Clone)", screens.Last());
            Assert.DoesNotContain("LevelFileList(Clone)", screens.Last());
            Assert.DoesNotContain("Exception", output);
        }
    }
}
