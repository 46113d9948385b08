using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    /// <summary>The settings, language, word filter, system key and debug panel jobs, each through the host.</summary>
    [Collection("Player")]
    public class SettingsTests
    {
        const string Start = "until Canvas/LayerWindow/LoginPanel(Clone)/LoginBtn", Debug = "Canvas/DebugPanel/";
        const string Setting = "Canvas/LayerWindow/MobileGameSettingPanel(Clone)/", List = "click Canvas/Dropdown List/Item ";

        /// <summary>Logs in as a guest and opens the settings from the main screen.</summary>
        static readonly string[] OpenSettings = { Start, "click Canvas/LayerWindow/LoginPanel(Clone)/GuestLoginBtn",
            "until Canvas/LayerWindow/StartGamePanel(Clone)/SettingBtn", "wait 600", "click Canvas/LayerWindow/StartGamePanel(Clone)/SettingBtn",
            "until " + Setting + "closeBtn" };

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

        [Fact]
        public void VolumesQualityAndLanguageSetInTheSettingsAreThereOnTheNextStart()
        {
            string data = Host.NewDataFolder();
            string output = Host.Run(data, OpenSettings.Concat(new[] { "screen", "click " + Setting + "musicMinus", "click " + Setting + "soundAdd",
                "click " + Setting + "qualityDropdown", List + "0: Low", "click " + Setting + "languageDropdown", List + "1: Chinese",
                "click " + Setting + "closeBtn" }).ToArray());
            Assert.Contains("title: Settings", output);
            JsonNode prefs = Prefs(data);
            Assert.Equal(0.4, (double)prefs["SoundVolume"], 3);
            Assert.Equal(0.6, (double)prefs["SoundEffectVolume"], 3);
            output = Host.Run(data, OpenSettings.Concat(new[] { "screen" }).ToArray());
            Assert.Contains("title: 设置", output);
            Assert.Contains("Label: 低", output);
            Assert.Contains("Label: Chinese", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ANameWithABannedWordIsRefusedAndASignaturesBannedWordIsMasked()
        {
            string data = AccountTests.Seed("Runner");
            const string Profile = "Canvas/LayerWindow/AccountPanel(Clone)/profileView/";
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { "click Canvas/LayerWindow/StartGamePanel(Clone)/RoleInfoBtn",
                "click " + Profile + "modifyNameBtn", "text Canvas/LayerTop/ModifyNamePanel(Clone)/input bitchy",
                "click Canvas/LayerTop/ModifyNamePanel(Clone)/confirmButton", "screen", "click Canvas/LayerAlert/Alert(Clone)/OkBtn",
                "click Canvas/LayerTop/ModifyNamePanel(Clone)/closeButton",
                "click " + Profile + "signView/modifySignBtn", "text Canvas/LayerTop/ModifySignPanel(Clone)/input you shit",
                "click Canvas/LayerTop/ModifySignPanel(Clone)/confirmButton", "wait 600", "screen" }).ToArray());
            string[] screens = output.Split("Canvas\n");
            Assert.Contains("Message: 昵称中包含非法字符", screens[1]);
            Assert.Contains("input: Runner", screens[1]);
            JsonNode roles = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server", "accounts.json")))["accounts"][0]["roles"];
            Assert.Equal("Runner", (string)roles["nickName"]);
            Assert.Equal("you ****", (string)roles["desc"]);
            Assert.Contains("signText: you ****", screens[2]);
        }
    }
}
