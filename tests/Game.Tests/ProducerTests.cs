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
        const string Panel = "Canvas/LayerWindow/ProducerLevelPanel(Clone)/";

        [Fact]
        public void ARisenCreatorLevelIsAnnouncedOnMyLevelsAndItsPanelShowsItsTableRow()
        {
            string data = AccountTests.Seed("Maker");
            string file = Path.Combine(data, "server", "accounts.json");
            JsonNode store = JsonNode.Parse(File.ReadAllText(file));
            store["accounts"][0]["roles"]["devLevel"] = 2;
            File.WriteAllText(file, store.ToJsonString());
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { "click " + EditorTests.Main + "MyLevelBtn",
                "until " + EditorTests.List + "ProducerLevelBtn 300", "wait 30", "click " + EditorTests.List + "ProducerLevelBtn", "until " + Panel + "CloseBtn 300",
                "wait 30", "screen" }).ToArray());
            Assert.Contains("ProducerLevelUpPanel(Clone)\n      OkBtn\n      LevelText: 2", output);
            Assert.Contains("\n        LevelNum: Lv  2", output);
            Assert.Contains("UploadLevelAllowNum: 8", output);
            Assert.Contains("ExpNum: 0/600", output);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
