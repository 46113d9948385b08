using System.IO;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    /// <summary>The settings, language, word filter, system key and debug panel jobs, each through the host.</summary>
    [Collection("Player")]
    public class SettingsTests
    {
        const string Start = "until Canvas/LayerWindow/LoginPanel(Clone)/LoginBtn", Debug = "Canvas/DebugPanel/";

        static JsonNode Prefs(string data) { return JsonNode.Parse(File.ReadAllText(Path.Combine(data, "playerprefs.json"))); }

        [Fact]
        public void TheDebugChordOpensTheDebugPanelWhoseAudioDelayIsKept()
        {
            string data = Host.NewDataFolder();
            string output = Host.Run(data, Start, "key LeftControl+LeftShift+Home", "text " + Debug + "InputFieldAudioDelay 120",
                "screen", "click " + Debug + "ClosePanel", "screen");
            string[] screens = output.Split("Canvas\n");
            Assert.Contains("InputFieldAudioDelay: 120", screens[1]);
            Assert.DoesNotContain("DebugPanel", screens[2]);
            Assert.Equal(0.12, (double)Prefs(data)["audio_delay"], 3);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void TheDataFolderChordShowsTheFolderAndEscapeQuits()
        {
            string data = Host.NewDataFolder();
            string output = Host.Run(data, Start, "key LeftControl+RightShift+U", "key Escape", "screen");
            Assert.Contains("open folder: " + Path.Combine(data, "persistent"), output);
            Assert.DoesNotContain("Canvas\n", output);
        }
    }
}
