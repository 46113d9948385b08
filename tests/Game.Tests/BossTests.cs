using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    /// <summary>Boss editing on a level just created from the main screen, through the host.</summary>
    [Collection("Player")]
    public class BossTests
    {
        const string Panel = "Canvas/LayerWindow/BossBlockEditPanel(Clone)/", Setup = Panel + "bossSetupPanel/";

        /// <summary>The boss's animator data saved in the level's data.</summary>
        static JsonNode Boss(string data)
        {
            JsonNode saved = EditorTests.Read(Assert.Single(EditorTests.Levels(data)), "data.uld")["ObjectDataList"].AsArray().Single(o => (int)o["SrcId"] == 90);
            return JsonNode.Parse((string)JsonNode.Parse((string)saved["ObjectData"])["json"]);
        }

        [Fact]
        public void ABossesHpTriggerAndKeyFramesAreEditedInItsPanelAndSavedWithTheLevel()
        {
            string data = AccountTests.Seed("Maker");
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(EditorTests.CreateLevel("Hills")).Concat(new[] {
                "click " + EditorTests.Item(12), "press " + EditorTests.Cell(2, 3), "release", "click " + EditorTests.Item(12),
                "press " + EditorTests.Cell(2, 3), "release", "click " + EditorTests.Bar + "PropertyBtn(Clone)", "until " + Setup + "okBtn 300",
                "text " + Setup + "hpInputField 25", "click " + Setup + "triggerMethodDropdown", "click Canvas/Dropdown List/Item 1: Horizontal",
                "click " + Setup + "okBtn", "click " + Panel + "addPathBtn", "press 1200 800", "release", "wait 2",
                "click " + Panel + "timeline/content/animTrack/P0", "text " + Panel + "inspectorNode/trackPanel/spanInputField 2.5",
                "click " + Panel + "addEventBtn", "press 1060 230", "release", "click " + Panel + "inspectorNode/actionPanel/animationContent/stateListDropdown",
                "click Canvas/Dropdown List/Item 1: attack", "screen",
                "click " + Panel + "saveBtn", "click " + EditorTests.Bar + "Save(Clone)", "wait 5" }).ToArray());
            JsonNode boss = Boss(data);
            Assert.Equal(25, (int)boss["hp"]);
            Assert.Equal(1, (int)boss["triggerMethod"]);
            Assert.Equal(2, boss["animationPathPoints"].AsArray().Count);
            Assert.Equal(2.5f, (float)boss["animationPathPoints"][0]["duration"]);
            Assert.True((float)boss["animationPathPoints"][1]["localPosition"]["x"] > 1, "the key frame placed where the edit area was clicked");
            Assert.Equal(0.5f, (float)boss["eventPoints"][0]["time"]);
            Assert.Equal("attack", (string)boss["eventPoints"][0]["actionData"]["stateName"]);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
