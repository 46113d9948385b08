using System;
using System.IO;
using System.Linq;
using Xunit;
using static Game.Tests.EditorTests;

namespace Game.Tests
{
    /// <summary>The level's music in a run and what follows its clock, through the host and the audio output's stand-in.</summary>
    [Collection("Player")]
    public class ClockTests
    {
        const string Edit = "Canvas/LayerMain/MusicEditPanel(Clone)/";
        const string Pause = "Canvas/LayerWindow/PlayPauseOptionPanel(Clone)/", PauseBtn = "Canvas/LayerMain/PlayPauseBtn(Clone)";

        static string Row(int n, string button) { return List + "Content/file_item" + n + "/buttons/" + button; }

        /// <summary>Logs in, makes a level whose music is an imported minute of silence trimmed to start at 10 s, with a row of
        /// ground, and plays it from My levels (its jump tutorial seen before).</summary>
        static string[] Played(string data, params string[] lines) { return Played(data, new string[0], lines); }

        /// <summary>Played, with the objects that the lines given place after the ground.</summary>
        static string[] Played(string data, string[] objects, params string[] lines)
        {
            string user = Path.Combine(data, "persistent", "user_data", "13800138000");
            Directory.CreateDirectory(user);
            File.WriteAllText(Path.Combine(user, "used_one_time_data"), "{\"TutorialJump\":true}");
            string file = MusicEditTests.Minute(data);
            string row = MusicEditTests.MinuteRow(file);
            return MusicTests.OnNewLevel(MusicTests.Import(file, "Minute").Concat(new[] { "click " + row + "ConfirmBtn",
                "until " + Bar + "EditMusicBtn(Clone)", "click " + Bar + "EditMusicBtn(Clone)", "until " + Edit + "Confirm", "wait 10",
                "press 660 840", "drag 760 840", "release", "click " + Edit + "Confirm",
                "click " + Item(1), "press " + Cell(0, 1), "drag " + Cell(9, 1), "release" }).Concat(objects).Concat(new[] { "click " + Bar + "Save(Clone)",
                "click " + Bar + "Return(Clone)", "until " + Row(2, "playBtn"), "click " + Row(2, "playBtn") })
                .Concat(lines).ToArray());
        }

        /// <summary>The stand-in's clock of each `music` line: its position in ms and whether it plays.</summary>
        internal static (int At, bool Playing)[] Clock(string output)
        {
            return output.Split('\n').Where(l => l.StartsWith("music: ")).Select(l => l.Split(' '))
                .Select(w => (int.Parse(w[3]), w[4] == "playing")).ToArray();
        }

        [Fact]
        public void TheLevelsTrackPlaysFromItsRangeStartAndStandsStillWhileTheRunIsPaused()
        {
            string data = AccountTests.Seed("Maker");
            string output = Host.Run(data, Played(data, "wait 200", "music", "click " + PauseBtn, "until " + Pause + "ContinueBtn", "music", "wait 120", "music",
                "click " + Pause + "ContinueBtn", "wait 200", "music"));
            // Continue counts down 3 s (180 frames) before the run and its track go on.
            var clock = Clock(output);
            Assert.Contains("music: " + Path.GetFileName(Directory.GetFiles(Path.Combine(data, "persistent"), "*.mp3", SearchOption.AllDirectories)
                .Single(f => f.Contains("13800138000"))) + " at", output);
            Assert.True(clock[0].Playing);
            Assert.InRange(clock[0].At, 10000, 12500);
            Assert.False(clock[1].Playing);
            Assert.Equal(clock[1], clock[2]);
            Assert.True(clock[3].Playing);
            Assert.InRange(clock[3].At, clock[2].At + 1, clock[2].At + 1000);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ReplayFromThePauseMenuSeeksTheTrackBackToItsRangeStart()
        {
            string data = AccountTests.Seed("Maker");
            string output = Host.Run(data, Played(data, "wait 200", "music", "click " + PauseBtn, "until " + Pause + "ReplayBtn", "wait 60",
                "click " + Pause + "ReplayBtn", "music", "wait 200", "music"));
            var clock = Clock(output);
            Assert.True(clock[0].Playing);
            Assert.Equal((0, false), clock[1]);
            // As far into the new run as the first was: the track went back to 10 s, not on from where it stood.
            Assert.True(clock[2].Playing);
            Assert.InRange(clock[2].At, clock[0].At - 300, clock[0].At + 300);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ABeatBlockOnTheWayFollowsTheRunWhileTheTrackPlays()
        {
            string data = AccountTests.Seed("Maker");
            string output = Host.Run(data, Played(data, new[] { "click " + Item(8), "press " + Cell(6, 2), "release" }, "wait 200", "music"));
            Assert.Equal(71, (int)Read(Assert.Single(Levels(data)), "data.uld")["ObjectDataList"][0]["SrcId"]);
            Assert.True(Clock(output).Single().Playing);
            // Its grade effects are in its block, which it looks up and checks each frame of the run.
            Assert.DoesNotContain("Exception", output);
        }
    }
}
