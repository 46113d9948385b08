/*
 * Drives the game host through scripted play of adventure levels and checks the command lines the
 * server logs, the screen dumps the host prints, and the files the run leaves behind. Each test
 * seeds a data folder, sometimes edits its server JSON or the player's saved files, then runs the
 * shared login lines followed by its own script. Screen dumps are found by splitting the output on
 * "Canvas\n", so the last piece is the last "screen" and [^2] the one before it. Every test also
 * requires that no "Exception" text appears anywhere in the output.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameServerStub;
using Xunit;

namespace Game.Tests
{
    /// <summary>Playing levels from the main screen, each through the host and the game's server stand-in.</summary>
    [Collection("Player")]
    public class PlayTests
    {
        /// <summary>
        /// Path prefix of the main screen's panel; steps append a child name such as
        /// "AdventureBtn".
        /// </summary>
        const string Main = "Canvas/LayerWindow/StartGamePanel(Clone)/";
        /// <summary>
        /// FirstItem is the first entry of the adventure list; the "#2" and "#3" suffixes used
        /// below select the second and third entries of that same content list instead.
        /// </summary>
        const string Adventure = "Canvas/LayerWindow/AdventureLevelPanel(Clone)/", FirstItem = Adventure + "scrollRect/content/objItem(Clone)/";
        /// <summary>
        /// The account's folder name under persistent/user_data, where the player's control mode
        /// file is planted before a run.
        /// </summary>
        const string Number = "13800138000";

        /// <summary>
        /// Shared with AccountTests, so every script starts from the main screen after the same
        /// typed login.
        /// </summary>
        static readonly string[] LoggedIn = AccountTests.TypedLogin;

        /// <summary>A data folder whose server store holds a named phone account with its password.</summary>
        static string Seed() { return AccountTests.Seed("Runner"); }

        /// <summary>
        /// Prepends the login lines, so the steps given here run from the main screen; the returned
        /// string is the host's whole output, holding logs and dumps together.
        /// </summary>
        static string Play(string data, params string[] lines)
        {
            return Host.Run(data, LoggedIn.Concat(lines).ToArray());
        }

        /// <summary>
        /// The pause panel and the in-run button that opens it.
        /// </summary>
        const string Pause = "Canvas/LayerWindow/PlayPauseOptionPanel(Clone)/", PauseBtn = "Canvas/LayerMain/PlayPauseBtn(Clone)";
        const string LevelUp = "Canvas/LayerTop/LevelUpPanel(Clone)/";
        /// <summary>
        /// Passed is the panel a finished level leads to after the level-up confirm.
        /// </summary>
        const string Tutorial = "Canvas/LayerTop/TutorialPanel(Clone)/", Passed = "Canvas/LayerWindow/CheckpointCompetePanel(Clone)/";

        /// <summary>From the main screen: the adventure list, its first level, the jump tutorial of a first play.</summary>
        static readonly string[] FirstLevel =
        {
            "click " + Main + "AdventureBtn", "until " + FirstItem + "playObj", "click " + FirstItem + "playObj",
            "until " + Tutorial + "HotArea", "screen", "click " + Tutorial + "HotArea",
        };

        /// <summary>
        /// Reads a JSON store the server keeps under the data folder's server directory, so tests
        /// check what the server persisted and not only what the screen showed.
        /// </summary>
        static JsonNode Stored(string data, string file) { return JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server", file))); }

        /// <summary>A seeded account that has passed the first level with its star: the second level, its spike at x 12, is open.</summary>
        static string SeedPastTheFirst()
        {
            // The seeded folder already holds the login account; only the adventure store is
            // replaced below.
            string data = Seed();
            // Overwrites the whole adventure store: account 10000001 has level 1001 at schedule
            // 100 with one rare and one common item, 30 money and one play, which is what opens
            // the second level.
            File.WriteAllText(Path.Combine(data, "server", "adventure.json"),
                "{\"10000001\":{\"1001\":{\"schedule\":100,\"rareNum\":1,\"commonNum\":1,\"money\":30,\"plays\":1}}}");
            return data;
        }

        /// <summary>
        /// Controls is the parkour button group shown in the buttons mode; Progress is the panel a
        /// failed run opens.
        /// </summary>
        const string Controls = "Canvas/LayerMain/ControllerBtn(Clone)/Parkour/", Progress = "Canvas/LayerWindow/NewProcessPanel(Clone)/";

        /// <summary>From the main screen (its late views loaded): the second level and its first-play tutorial; the run starts.</summary>
        static readonly string[] SecondLevel =
        {
            "click " + Main + "AdventureBtn", "until " + FirstItem + "playObj", "click " + Adventure + "scrollRect/content/objItem(Clone)#2",
            "until " + Tutorial + "HotArea", "click " + Tutorial + "HotArea",
        };

        /// <summary>
        /// The exact log line for a level-1002 result with no items at that schedule; Reported(100)
        /// means the run reached the end, Reported(19) that it stopped at 19%.
        /// </summary>
        static string Reported(int schedule) { return "cmd 10503 AdventureData {\"gameLevelId\":1002,\"rareNum\":0,\"commonNum\":0,\"schedule\":" + schedule + "} -> ok"; }

        [Fact]
        public void ATapOnTheScreensRightHalfJumpsTheSpikeOneOnTheLeftHalfDoesNot()
        {
            // Every second-level test needs the first level passed, or the second list entry stays
            // locked.
            string data = SeedPastTheFirst();
            // The left-half tap at x 300 comes first and must not jump, then the right-half tap at
            // x 1700 jumps the spike; reaching the level-up confirm proves the run ended.
            string output = Play(data, SecondLevel.Concat(new[] { "wait 160", "press 300 900", "release", "wait 13",
                "press 1700 900", "release", "until " + LevelUp + "ConfirmBtn" }).ToArray());
            // A finish at 100, and no 19% report, shows the left tap did not end the run at the
            // spike.
            Assert.Contains(Reported(100), output);
            Assert.DoesNotContain("schedule\":19", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void TheControlsPanelSwitchesToTheButtonsWhoseJumpClearsTheSpike()
        {
            const string Option = "Canvas/LayerWindow/OptionPanel(Clone)/", Modes = "Canvas/LayerWindow/AttackModePanel(Clone)/";
            // Same unlocked second level; the run is paused shortly after it starts to change the
            // control mode.
            string data = SeedPastTheFirst();
            // Pause, options, control edit, choose model1, then close both panels and continue;
            // the jump button of model1 is clicked after the wait to clear the spike.
            string output = Play(data, SecondLevel.Concat(new[] { "wait 150", "click " + PauseBtn, "until " + Pause + "OptionBtn", "click " + Pause + "OptionBtn",
                "until " + Option + "controlEditBtn", "click " + Option + "controlEditBtn", "until " + Modes + "model1", "click " + Modes + "model1",
                "click " + Modes + "closeBtn", "click " + Option + "closeBtn", "click " + Pause + "ContinueBtn", "screen", "wait 203",
                "click " + Controls + "model1/JumpBtn", "until " + LevelUp + "ConfirmBtn" }).ToArray());
            // The control file is written somewhere under persistent; Single fails if there is
            // none or more than one.
            string saved = Directory.GetFiles(Path.Combine(data, "persistent"), "player_control_data", SearchOption.AllDirectories).Single();
            // Choosing model1 stores Mode 1.
            Assert.Contains("\"Mode\":1", File.ReadAllText(saved));
            // The last dump must show model1 holding AttackBtn then JumpBtn, at that exact indent.
            Assert.Contains("        model1\n          AttackBtn\n          JumpBtn", output.Split("Canvas\n").Last());
            Assert.Contains(Reported(100), output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void InTheScreenHalvesModeTheSpaceKeyJumpsAndTheAttackKeyDoesNot()
        {
            string data = SeedPastTheFirst();
            // Plants the control file before the run so the level starts in Mode 0, the
            // screen-halves mode.
            string user = Path.Combine(data, "persistent", "user_data", Number);
            Directory.CreateDirectory(user);
            File.WriteAllText(Path.Combine(user, "player_control_data"), "{\"Mode\":0}");
            // J is pressed first and must not jump; Space then clears the spike and the run
            // finishes.
            string output = Play(data, SecondLevel.Concat(new[] { "wait 160", "key J", "wait 12", "key Space", "until " + LevelUp + "ConfirmBtn" }).ToArray());
            Assert.Contains(Reported(100), output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ReviveAtTheCheckpointSpendsTheServersPointAndWithNoneLeftOnlyRetryIsOffered()
        {
            // relivePoint is set to 1 below so exactly one revive is available.
            string data = SeedPastTheFirst();
            string accounts = Path.Combine(data, "server", "accounts.json");
            JsonNode store = JsonNode.Parse(File.ReadAllText(accounts));
            // Edits the first account's roles in the server store before the host starts, so login
            // reads the new value.
            store["accounts"][0]["roles"]["relivePoint"] = 1;
            File.WriteAllText(accounts, store.ToJsonString());
            // The first dump is the progress panel with ReviveBtn offered; after reviving, the run
            // dies again and the second dump shows the panel with AgainBtn.
            string output = Play(data, SecondLevel.Concat(new[] { "until " + Progress + "ReviveBtn", "wait 10", "screen", "click " + Progress + "ReviveBtn",
                "until " + Progress + "AgainBtn", "screen" }).ToArray());
            // first is the dump before reviving, second the one after the second death.
            string first = output.Split("Canvas\n")[^2], second = output.Split("Canvas\n").Last();
            Assert.Contains("ReviveTitleText: 从上一个复活点（10%）复活吗？", first);
            Assert.Contains("ReviveText: 1", first);
            // The revive spends one point through command 10029 and the server confirms it.
            Assert.Contains("cmd 10029 ReviveMessage {\"point\":1} -> ok", output);
            // The server store must show the point spent, falling from 1 to 0.
            Assert.Equal(0, (int)Stored(data, "accounts.json")["accounts"][0]["roles"]["relivePoint"]);
            // Splitting on the report line yields one piece more than its count, so 2 means the
            // 19% result was reported twice, once per death.
            Assert.Equal(2, output.Split(Reported(19)).Length - 1);
            Assert.Contains("ReviveText: 0", second);
            // With no points left the revive button is gone and only the retry and share options
            // remain.
            Assert.DoesNotContain("ReviveBtn", second);
            Assert.Contains("pcShare", second);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void AnEnemyOnTheWayKillsTheRunner()
        {
            string data = SeedPastTheFirst();
            // The third list entry opens level 1003, whose enemy ends the run without any input.
            string output = Play(data, "click " + Main + "AdventureBtn", "until " + FirstItem + "playObj",
                "click " + Adventure + "scrollRect/content/objItem(Clone)#3", "until " + Tutorial + "HotArea", "click " + Tutorial + "HotArea",
                "until " + Progress + "processText", "screen");
            // The run is reported at schedule 24 with no items.
            Assert.Contains("cmd 10503 AdventureData {\"gameLevelId\":1003,\"rareNum\":0,\"commonNum\":0,\"schedule\":24} -> ok", output);
            Assert.Contains("processText: 24%", output.Split("Canvas\n").Last());
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void TheFirstRunShowsTheJumpTutorialAndStartsWhenItIsDone()
        {
            // A fresh seed has no saved one-time data, so the jump tutorial appears on this first
            // play.
            string data = Seed();
            // FirstLevel already takes one dump on the tutorial; the second, taken after the wait,
            // shows the run in progress.
            string output = Play(data, FirstLevel.Concat(new[] { "wait 30", "screen" }).ToArray());
            // JumpImage belongs to the tutorial dump, PlayPauseBtn to the running level.
            Assert.Contains("      JumpImage", output);
            Assert.Contains("    PlayPauseBtn(Clone)", output);
            Assert.Contains("cmd 10505 PlayGame {\"gameId\":1} -> ok", output);
            // Completing the tutorial writes TutorialJump true, which keeps it from showing on
            // later plays.
            string saved = Directory.GetFiles(Path.Combine(data, "persistent"), "used_one_time_data", SearchOption.AllDirectories).Single();
            Assert.Contains("\"TutorialJump\":true", File.ReadAllText(saved));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void AnAdventureLevelRunToItsEndIsPassedWithItsItemsCoinsAndTheExpOfALevelUp()
        {
            // The first level needs no input after the tutorial to reach its end.
            string data = Seed();
            // Dumps are taken on the level-up panel, on the passed panel, on the list once the
            // level shows as passed, and after switching to the second page.
            string output = Play(data, FirstLevel.Concat(new[] { "until " + LevelUp + "ConfirmBtn", "screen", "click " + LevelUp + "ConfirmBtn",
                "until " + Passed + "backBtn", "screen", "click " + Passed + "backBtn",
                "until " + FirstItem + "passObj", "screen", "click " + Adventure + "pageToggle1", "screen" }).ToArray());
            // The second page has no levels yet and shows the coming-soon message.
            Assert.Contains("Message: More levels are coming soon", output.Split("Canvas\n").Last());
            // A full run reports schedule 100 with one rare and one common item.
            Assert.Contains("cmd 10503 AdventureData {\"gameLevelId\":1001,\"rareNum\":1,\"commonNum\":1,\"schedule\":100} -> ok", output);
            Assert.Contains("goldCoinText: 1", output);
            Assert.Contains("textGoldCoin: 1/2", output);
            Assert.Contains("coinText: +30", output);
            // 120 experience is gained; the role rises to level 2 and keeps 20 of it, as the
            // stored level and exp below confirm.
            Assert.Contains("expText: +120", output);
            Assert.Contains("LevelText: 2", output);
            JsonNode role = Stored(data, "accounts.json")["accounts"][0]["roles"];
            Assert.Equal(2, (int)role["level"]);
            Assert.Equal(20, (int)role["exp"]);
            Assert.Contains("textProcess: 100%", output);
            // The level's 30 coins are all collected and the server credits 30 money to the
            // account.
            Assert.Contains("coinText: 30/30", output);
            Assert.Equal(30, (int)Stored(data, "accounts.json")["accounts"][0]["money"]);
            // The adventure store records the level at schedule 100, the same data
            // SeedPastTheFirst writes by hand.
            Assert.Equal(100, (int)Stored(data, "adventure.json")["10000001"]["1001"]["schedule"]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void TheFirstLevelsStarUnlocksTheSecondWhoseSpikeEndsTheRunWithTheProgressPanel()
        {
            // Local constant with the same value as the class field it shadows.
            const string Progress = "Canvas/LayerWindow/NewProcessPanel(Clone)/";
            string data = Seed();
            // Passes the first level as in the previous test, dumps the list, then opens the
            // second entry and waits for the progress panel once the spike ends the run.
            string output = Play(data, FirstLevel.Concat(new[] { "until " + LevelUp + "ConfirmBtn", "click " + LevelUp + "ConfirmBtn",
                "until " + Passed + "backBtn", "click " + Passed + "backBtn", "until " + FirstItem + "passObj", "screen",
                "click " + Adventure + "scrollRect/content/objItem(Clone)#2", "until " + Progress + "processText", "screen" }).ToArray());
            // list is the dump of the adventure list, progress that of the failed run.
            string list = output.Split("Canvas\n")[^2], progress = output.Split("Canvas\n").Last();
            // With the first level's star earned, the second entry no longer shows a requirement
            // text.
            Assert.DoesNotContain("needRewardText", list);
            Assert.Contains("cmd 10505 PlayGame {\"gameId\":2} -> ok", output);
            // The exact stop point depends on the run, so the test reads it from the server store
            // and only bounds it to 10–25.
            int schedule = (int)Stored(data, "adventure.json")["10000001"]["1002"]["schedule"];
            Assert.InRange(schedule, 10, 25);
            Assert.Contains("processText: " + schedule + "%", progress);
            // Coins are half the percentage with integer division; a stop at 21 shows "+10".
            Assert.Contains("coinText: +" + 50 * schedule / 100, progress);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void APausedRunStandsStillUntilItIsContinued()
        {
            // Tests whether the run stands still while paused.
            string data = Seed();
            // After 600 waits on the open pause panel the dump must still come before the level's
            // result; the run only finishes after ContinueBtn.
            string output = Play(data, FirstLevel.Concat(new[] { "wait 200", "click " + PauseBtn, "until " + Pause + "ContinueBtn",
                "wait 600", "screen", "click " + Pause + "ContinueBtn", "until " + LevelUp + "ConfirmBtn", "screen" }).ToArray());
            // paused is the pause-panel dump, found by its level name line; reported is the first
            // result line.
            int paused = output.IndexOf("      txtName: Meadow"), reported = output.IndexOf("cmd 10503 AdventureData");
            // The result must appear after the paused dump; had time run on while paused, the
            // level would have ended first.
            Assert.True(paused > 0 && reported > paused, output);
            Assert.Contains("LevelText: 2", output.Substring(reported));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ReplayFromThePauseMenuCountsAPlayAndQuitLeavesTheRunUnreported()
        {
            // The run is replayed from the pause menu, then quit from the second pause.
            string data = Seed();
            // After quitting, the script waits on the list and takes one dump.
            string output = Play(data, FirstLevel.Concat(new[] { "wait 200", "click " + PauseBtn, "until " + Pause + "ReplayBtn", "click " + Pause + "ReplayBtn",
                "wait 100", "click " + PauseBtn, "until " + Pause + "QuitBtn", "click " + Pause + "QuitBtn", "until " + FirstItem + "playObj", "wait 30", "screen" }).ToArray());
            // Starting the run asks the server to count a play over HTTP; the log shows play 1.
            Assert.Contains("GET /app/game/playGame gameId=1001 -> play 1", output);
            // Replay does not add a second play: the store holds 1.
            Assert.Equal(1, (int)Stored(data, "adventure.json")["10000001"]["1001"]["plays"]);
            // A quit run sends no AdventureData result, and the list still shows 0% progress.
            Assert.DoesNotContain("AdventureData {", output);
            Assert.Contains("textProcess: 0%", output);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
