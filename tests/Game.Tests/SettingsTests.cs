/*
 * Drives the host through the settings panel, the in-run options, the debug panel and its key
 * chords, and the word filter. After each run the test checks the printed screen dumps,
 * playerprefs.json, the files saved under the data folder's persistent directory, and the stored
 * account. Screens are split on "Canvas\n", so screens[1] is the first dump. Tests that need a
 * logged-in account use AccountTests.Seed and TypedLogin. OpenSettings logs in as a guest instead.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>The settings, language, word filter, system key and debug panel jobs, each through the host.</summary>
    [Collection("Player")]
    public class SettingsTests
    {
        /// <summary>
        /// Every run starts by waiting for the login button. Debug is the prefix of the debug
        /// panel's elements.
        /// </summary>
        const string Start = "until Canvas/LayerWindow/LoginPanel(Clone)/LoginBtn", Debug = "Canvas/DebugPanel/";
        /// <summary>
        /// List is followed by an item's index and label, as in "0: Low".
        /// </summary>
        const string Setting = "Canvas/LayerWindow/MobileGameSettingPanel(Clone)/", List = "click Canvas/Dropdown List/Item ";

        /// <summary>Logs in as a guest and opens the settings from the main screen.</summary>
        static readonly string[] OpenSettings = { Start, "click Canvas/LayerWindow/LoginPanel(Clone)/GuestLoginBtn",
            "until Canvas/LayerWindow/StartGamePanel(Clone)/SettingBtn", AccountTests.Views, "click Canvas/LayerWindow/StartGamePanel(Clone)/SettingBtn",
            "until " + Setting + "closeBtn" };

        /// <summary>
        /// Rereads the prefs file on each call, so it shows what the host saved last.
        /// </summary>
        static JsonNode Prefs(string data) { return JsonNode.Parse(File.ReadAllText(Path.Combine(data, "playerprefs.json"))); }

        [Fact]
        public void TheDebugChordOpensTheDebugPanelWhoseAudioDelayIsKept()
        {
            string data = Host.NewDataFolder();
            // The Ctrl+Shift+Home chord opens the debug panel from the login screen. The delay is
            // typed as 120.
            string output = Host.Run(data, Start, "key LeftControl+LeftShift+Home", "text " + Debug + "InputFieldAudioDelay 120",
                "screen", "click " + Debug + "ClosePanel", "screen");
            string[] screens = output.Split("Canvas\n");
            Assert.Contains("InputFieldAudioDelay: 120", screens[1]);
            Assert.DoesNotContain("DebugPanel", screens[2]);
            // The typed 120 is kept as 0.12. The comparison is rounded to three decimal places.
            Assert.Equal(0.12, (double)Prefs(data)["audio_delay"], 3);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void TheDataFolderChordShowsTheFolderAndEscapeQuits()
        {
            string data = Host.NewDataFolder();
            // The Ctrl+RightShift+U chord prints the persistent folder's path. Escape quits, so
            // the later "screen" line never prints a dump.
            string output = Host.Run(data, Start, "key LeftControl+RightShift+U", "key Escape", "screen");
            Assert.Contains("open folder: " + Path.Combine(data, "persistent"), output);
            Assert.DoesNotContain("Canvas\n", output);
        }

        [Fact]
        public void VolumesQualityAndLanguageSetInTheSettingsAreThereOnTheNextStart()
        {
            string data = Host.NewDataFolder();
            // One click each on musicMinus and soundAdd, then quality Low and the Chinese language
            // through the dropdowns. Closing the panel ends the first run.
            string output = Host.Run(data, OpenSettings.Concat(new[] { "screen", "click " + Setting + "musicMinus", "click " + Setting + "soundAdd",
                "click " + Setting + "qualityDropdown", List + "0: Low", "click " + Setting + "languageDropdown", List + "1: Chinese",
                "click " + Setting + "closeBtn" }).ToArray());
            Assert.Contains("title: Settings", output);
            JsonNode prefs = Prefs(data);
            // SoundVolume holds the music volume and SoundEffectVolume the sound effects: one
            // click each gives 0.4 and 0.6.
            Assert.Equal(0.4, (double)prefs["SoundVolume"], 3);
            Assert.Equal(0.6, (double)prefs["SoundEffectVolume"], 3);
            // The second run uses the same data folder, so the panel must come up in Chinese with
            // the Low quality and the language kept.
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
            // an alert shown by key first: the refusal's plain text must not show the key's text again
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { "click Canvas/LayerWindow/StartGamePanel(Clone)/CurrencyUI/coinAdd",
                "click Canvas/LayerAlert/Alert(Clone)/OkBtn", "click Canvas/LayerWindow/StartGamePanel(Clone)/RoleInfoBtn",
                "click " + Profile + "modifyNameBtn", "text Canvas/LayerTop/ModifyNamePanel(Clone)/input bitchy",
                "click Canvas/LayerTop/ModifyNamePanel(Clone)/confirmButton", "screen", "click Canvas/LayerAlert/Alert(Clone)/OkBtn",
                "click Canvas/LayerTop/ModifyNamePanel(Clone)/closeButton",
                "click " + Profile + "signView/modifySignBtn", "text Canvas/LayerTop/ModifySignPanel(Clone)/input you shit",
                "click Canvas/LayerTop/ModifySignPanel(Clone)/confirmButton", "wait 600", "screen" }).ToArray());
            string[] screens = output.Split("Canvas\n");
            // screens[1] follows the name refusal. The name field is reset to the current name
            // "Runner".
            Assert.Contains("Message: 昵称中包含非法字符", screens[1]);
            Assert.Contains("input: Runner", screens[1]);
            JsonNode roles = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server", "accounts.json")))["accounts"][0]["roles"];
            // The refused name never reached the stored role.
            Assert.Equal("Runner", (string)roles["nickName"]);
            // The signature is kept with the banned word masked, one star per letter: "you shit"
            // becomes "you ****".
            Assert.Equal("you ****", (string)roles["desc"]);
            Assert.Contains("signText: you ****", screens[2]);
        }

        [Fact]
        public void TheRunsOptionsSetTheVolumeAndAutoJumpAndCloseBackToThePause()
        {
            const string Main = "Canvas/LayerWindow/StartGamePanel(Clone)/", Adventure = "Canvas/LayerWindow/AdventureLevelPanel(Clone)/";
            const string Pause = "Canvas/LayerWindow/PlayPauseOptionPanel(Clone)/", Option = "Canvas/LayerWindow/OptionPanel(Clone)/";
            const string Item = Adventure + "scrollRect/content/objItem(Clone)/", Tutorial = "Canvas/LayerTop/TutorialPanel(Clone)/HotArea";
            string data = AccountTests.Seed("Runner");
            // Starts the first adventure level, clicks through the tutorial, pauses and opens the
            // options. There it lowers the music once, turns auto jump off and closes.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { "click " + Main + "AdventureBtn", "until " + Item + "playObj",
                "click " + Item + "playObj", "until " + Tutorial, "click " + Tutorial, "wait 200", "click Canvas/LayerMain/PlayPauseBtn(Clone)",
                "until " + Pause + "OptionBtn", "click " + Pause + "OptionBtn", "until " + Option + "closeBtn", "click " + Option + "musicMinus",
                "click " + Option + "autoJumpToggle", "click " + Option + "closeBtn", "screen" }).ToArray());
            Assert.Equal(0.4, (double)Prefs(data)["SoundVolume"], 3);
            // The run settings file is searched for anywhere under the persistent folder, and
            // Single requires exactly one copy.
            string saved = Directory.GetFiles(Path.Combine(data, "persistent"), "setting_user_data", SearchOption.AllDirectories).Single();
            Assert.Contains("\"JumpsIsOn\":false", File.ReadAllText(saved));
            // Closing the options must leave the pause panel open in the last dump.
            Assert.Contains("    PlayPauseOptionPanel(Clone)", output.Split("Canvas\n").Last());
        }

        [Fact]
        public void TheEditorsRedoButtonOpensTheDebugPanelWithTheLevelsLength()
        {
            string data = AccountTests.Seed("Maker");
            // Creates a level as Maker and clicks the editor's redo button, which must open the
            // debug panel.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(EditorTests.CreateLevel("Hills"))
                .Concat(new[] { "click Canvas/LayerMain/RedoBtn(Clone)", "screen" }).ToArray());
            string shown = output.Split("Canvas\n").Last();
            Assert.Contains("  DebugPanel", shown);
            // The panel shows the level's length as a whole number of columns.
            Assert.Matches("MaxRightColumn: \\d+", shown);
        }

        [Fact]
        public void TheControlModeChosenInTheSettingsIsSavedDrivesTheRunAndTheRunsOptionChangesIt()
        {
            const string Main = "Canvas/LayerWindow/StartGamePanel(Clone)/", Adventure = "Canvas/LayerWindow/AdventureLevelPanel(Clone)/";
            const string Pause = "Canvas/LayerWindow/PlayPauseOptionPanel(Clone)/", Option = "Canvas/LayerWindow/OptionPanel(Clone)/";
            const string Item = Adventure + "scrollRect/content/objItem(Clone)/", Tutorial = "Canvas/LayerTop/TutorialPanel(Clone)/HotArea";
            const string Mode = "Canvas/LayerWindow/AttackModePanel(Clone)/";
            string data = AccountTests.Seed("Runner");
            // Picks model1 in the settings' control panel, then starts a level. During the run the
            // options' control edit opens the same panel, and model0 is picked there.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { "click " + Main + "SettingBtn",
                "until " + Setting + "controlBtn", "click " + Setting + "controlBtn", "until " + Mode + "model1", "click " + Mode + "model1",
                "click " + Mode + "closeBtn", "click " + Setting + "closeBtn", "click " + Main + "AdventureBtn", "until " + Item + "playObj",
                "click " + Item + "playObj", "until " + Tutorial, "click " + Tutorial, "wait 100", "screen", "click Canvas/LayerMain/PlayPauseBtn(Clone)",
                "until " + Pause + "OptionBtn", "click " + Pause + "OptionBtn", "until " + Option + "controlEditBtn", "click " + Option + "controlEditBtn",
                "until " + Mode + "model0", "screen", "click " + Mode + "model0", "screen" }).ToArray());
            string[] screens = output.Split("Canvas\n");
            // screens[1] is taken during the run: the controller shows the model chosen in the
            // settings.
            Assert.Contains("    ControllerBtn(Clone)\n      Parkour\n        model1\n", screens[1]);
            // screens[2] is the panel opened from the run's options before any pick there.
            Assert.Contains("AttackModePanel(Clone)\n      layout2\n", screens[2]);
            // screens[3] follows the model0 pick, and the run's controller follows it too.
            Assert.Contains("AttackModePanel(Clone)\n      layout1\n", screens[3]);
            Assert.Contains("    ControllerBtn(Clone)\n      Parkour\n        model0\n", screens[3]);
            string saved = Directory.GetFiles(Path.Combine(data, "persistent"), "player_control_data", SearchOption.AllDirectories).Single();
            // The file is searched for under persistent, and exactly one copy must exist.
            Assert.Contains("\"Mode\":2", File.ReadAllText(saved));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void TheDebugPanelsSpeedLevelSpeedsUpTheTestRunAndItsGravityAndJumpAreKeptWithTheLevel()
        {
            const string Bar = EditorTests.Bar;
            // One test run from the editor: close the debug panel, play for 60 frames, dump the
            // screen, stop, and reopen the debug panel through the redo button.
            string[] play = { "click " + Debug + "ClosePanel", "click " + Bar + "Play(Clone)", "wait 60", "screen", "click " + Bar + "Play(Clone)",
                "wait 30", "click " + Bar + "RedoBtn(Clone)" };
            string data = AccountTests.Seed("Maker");
            // The first run plays at speed level 0 with the progress and FPS display on. The
            // second plays at speed level 4, and then gravity and jump height are typed and the
            // level is saved.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(EditorTests.CreateLevel("Hills")).Concat(new[] { "click " + Bar + "RedoBtn(Clone)",
                "text " + Debug + "InputFieldSpeedLevel 0", "click " + Debug + "ShowPlayProgress", "click " + Debug + "ShowFPS" }).Concat(play)
                .Concat(new[] { "text " + Debug + "InputFieldSpeedLevel 4" }).Concat(play).Concat(new[] { "text " + Debug + "InputFieldGravity -50",
                "text " + Debug + "InputFieldJumpHeight 4", "click " + Debug + "ClosePanel", "click " + Bar + "Save(Clone)", "wait 30" }).ToArray());
            // Reads the progress number from ScreenText in each dump after the leading text:
            // progress[0] is the first run and progress[1] the second.
            double[] progress = output.Split("Canvas\n").Skip(1).Select(s => double.Parse(Regex.Match(s, "ScreenText: ([0-9.]+)").Groups[1].Value)).ToArray();
            // The faster run must get more than 20 further in the same frames. On failure the
            // message lists both values.
            Assert.True(progress[1] > progress[0] + 20, string.Join(" ", progress));
            // The editor's level folder must be the only one, and its player.ulp holds the values
            // kept with the level.
            string player = File.ReadAllText(Path.Combine(EditorTests.Levels(data).Single(), "player.ulp"));
            Assert.Contains("\"SpeedLevel\":4,\"Gravity\":-50.0", player);
            Assert.Contains("\"JumpHeight\":4.0", player);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
