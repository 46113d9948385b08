using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>The level's objects during a run, each in a built-in adventure level played from the main screen through the host.</summary>
    [Collection("Player")]
    public class RunObjectTests
    {
        const string Main = "Canvas/LayerWindow/StartGamePanel(Clone)/";
        const string Adventure = "Canvas/LayerWindow/AdventureLevelPanel(Clone)/", Tutorial = "Canvas/LayerTop/TutorialPanel(Clone)/";
        const string Progress = "Canvas/LayerWindow/NewProcessPanel(Clone)/", LevelUp = "Canvas/LayerTop/LevelUpPanel(Clone)/";

        /// <summary>A seeded account past the first level, logged in, its n-th adventure level started after the first-play tutorial.</summary>
        internal static string Play(string data, int level, string[] lines)
        {
            File.WriteAllText(Path.Combine(data, "server", "adventure.json"),
                "{\"10000001\":{\"1001\":{\"schedule\":100,\"rareNum\":1,\"commonNum\":1,\"money\":30,\"plays\":1}}}");
            return Host.Run(data, AccountTests.TypedLogin.Concat(new[] { "click " + Main + "AdventureBtn",
                "until " + Adventure + "scrollRect/content/objItem(Clone)/playObj", "click " + Adventure + "scrollRect/content/objItem(Clone)#" + level,
                "until " + Tutorial + "HotArea", "click " + Tutorial + "HotArea" }).Concat(lines).ToArray());
        }

        static string Reported(int level, int schedule) { return "AdventureData {\"gameLevelId\":" + level + ",\"rareNum\":0,\"commonNum\":0,\"schedule\":" + schedule + "} -> ok"; }

        /// <summary>Plays the level with no input (but the given lines) until the progress panel shows, then attacks on its replay,
        /// which starts by itself, with taps on the screen's left half away from the attack icon; checks that the first run died at the
        /// given progress and the replay was passed, and returns the output (with the sounds started, printed at the end).</summary>
        static string DiesThenPassesWithAttacks(int level, int diesAt, params string[] first)
        {
            string data = AccountTests.Seed("Runner");
            string output = Play(data, level, first.Concat(new[] { "until " + Progress + "processText", "screen", "wait 120" })
                .Concat(Enumerable.Repeat(new[] { "press 300 900", "release", "wait 9" }, 20).SelectMany(x => x)).Concat(new[] { "until " + LevelUp + "ConfirmBtn", "sounds" }).ToArray());
            string replay = output.Split(Reported(1000 + level, diesAt))[1];
            Assert.Contains("processText: " + diesAt + "%", replay);
            Assert.Contains(Reported(1000 + level, 100), replay);
            Assert.Equal(2, output.Split("AdventureData {").Length - 1);
            Assert.DoesNotContain("Exception", output);
            return output;
        }

        /// <summary>Fort: the shoot-out entry at x 3, a turret at x 10.</summary>
        [Fact]
        public void ARunnerThatDoesNotShootDiesAtTheTurretOneWithTheShootOutEntrysGunShootsItDownAndPasses() { DiesThenPassesWithAttacks(4, 24); }

        /// <summary>Lair: the shoot-out entry at x 3, a boss (3 hp) at x 12 whose area trigger, its own cell, fires as the runner passes
        /// through; it shows ahead of the runner, plays its attack action and comes back along its key frames onto the runner, which it
        /// kills at 53% unless the gun's bullets bring its hp to zero first; then its death effect plays its sound.</summary>
        [Fact]
        public void ABossKillsARunnerThatDoesNotShootOneThatShootsItDownPasses()
        {
            Assert.Contains("sound: boss_died volume 0.5\n", DiesThenPassesWithAttacks(8, 53));
        }

        /// <summary>Arena: the combat entry at x 3, where the attack tutorial of a first combat shows, an enemy at x 10.</summary>
        [Fact]
        public void ARunnerThatDoesNotStrikeDiesAtTheEnemyOneWithTheCombatEntrysSwordStrikesItDownAndPasses()
        {
            DiesThenPassesWithAttacks(6, 24, "until " + Tutorial + "AttackImage", "click " + Tutorial + "HotArea");
        }

        /// <summary>Quarry: a breakable stone, as high as the runner's front, on the way at x 10; a speed block at x 13 raises the
        /// speed from the level's 10 to the fifth level's 14 a second, which brings the runner to the end about 45 frames sooner
        /// (at 10 the report comes some 380 frames after the tutorial).</summary>
        [Fact]
        public void ABreakableStoneBreaksAsTheRunnerMeetsItAndASpeedBlockBringsItToTheEndSooner()
        {
            string data = AccountTests.Seed("Runner");
            string output = Play(data, 5, new[] { "wait 355", "screen" });
            int reported = output.IndexOf(Reported(1005, 100));
            Assert.InRange(reported, 0, output.LastIndexOf("Canvas\n"));
            Assert.Equal(1, output.Split("AdventureData {").Length - 1);
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>Quarry: a sound trigger at x 6, before the stone, which the runner reaches some 155 frames after the tutorial;
        /// its clip is heard once, after the sounds of the first 120 frames (a music line marks their end).</summary>
        [Fact]
        public void ASoundTriggerOnTheWayPlaysItsClipAsTheRunnerPassesThroughIt()
        {
            string data = AccountTests.Seed("Runner");
            string output = Play(data, 5, new[] { "wait 120", "sounds", "music", "until " + LevelUp + "ConfirmBtn", "sounds" });
            string[] heard = output.Split("sound: sound_trigger volume 1\n");
            Assert.Equal(2, heard.Length);
            Assert.Contains("\nmusic: ", heard[0]);
            Assert.Contains(Reported(1005, 100), output);
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>Forest: an enemy at x 10 and a coin at x 14 high above the ground, out of a jump's reach; the stomp's bounce
        /// (the enemy's bounce distance) carries the runner up to it.</summary>
        [Fact]
        public void AJumpOntoTheEnemyStompsItAndItsBounceReachesTheHighCoin()
        {
            string data = AccountTests.Seed("Runner");
            string output = Play(data, 3, new[] { "wait 148", "click Canvas/LayerMain/ControllerBtn(Clone)/Parkour/model0/FullScreen/jump", "until " + LevelUp + "ConfirmBtn" });
            Assert.Contains("AdventureData {\"gameLevelId\":1003,\"rareNum\":0,\"commonNum\":1,\"schedule\":100} -> ok", output);
            Assert.Equal(1, output.Split("AdventureData {").Length - 1);
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>A level made in the editor with a spring on the ground at x 6, played from the account's list: the runner meets
        /// it some 170 frames after the tutorial and bounces; a local play starts again at the level's end, and the runner meets the
        /// spring again some 220 frames later.</summary>
        [Fact]
        public void ASpringOnTheWayBouncesTheRunnerWhichRunsOnToTheLevelsEnd()
        {
            string data = AccountTests.Seed("Maker");
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(EditorTests.CreateLevel("Hills")).Concat(EditorTests.Page(3)).Concat(new[] {
                "click " + EditorTests.Item(2), "press " + EditorTests.Cell(6, 2), "release", "click " + EditorTests.Bar + "Save(Clone)",
                "click " + EditorTests.Bar + "Return(Clone)", "until " + EditorTests.List + "Content/file_item2/buttons/playBtn",
                "click " + EditorTests.List + "Content/file_item2/buttons/playBtn", "until " + Tutorial + "HotArea", "click " + Tutorial + "HotArea",
                "wait 200", "sounds", "music", "wait 240", "sounds" }).ToArray());
            string[] runs = output.Split("\nmusic: ");
            Assert.Contains("sound: spring volume 0.5\n", runs[0]);
            Assert.Contains("sound: spring volume 0.5\n", runs[1]);
            Assert.DoesNotContain("sound: die", output);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
