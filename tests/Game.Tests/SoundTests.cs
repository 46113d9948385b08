using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    /// <summary>The level's track looped and resumed after a revive, the UI and run sounds and the volumes, through the host
    /// and the audio output's stand-in (its `music` and `sounds` lines).</summary>
    [Collection("Player")]
    public class SoundTests
    {
        const string Main = "Canvas/LayerWindow/StartGamePanel(Clone)/", Setting = "Canvas/LayerWindow/MobileGameSettingPanel(Clone)/";
        const string Adventure = "Canvas/LayerWindow/AdventureLevelPanel(Clone)/", FirstItem = Adventure + "scrollRect/content/objItem(Clone)/";
        const string Tutorial = "Canvas/LayerTop/TutorialPanel(Clone)/", LevelUp = "Canvas/LayerTop/LevelUpPanel(Clone)/";
        const string Progress = "Canvas/LayerWindow/NewProcessPanel(Clone)/", Passed = "Canvas/LayerWindow/CheckpointCompetePanel(Clone)/";

        /// <summary>A level of the account with open ground to column 60, whose music is the minute-long track from start to end
        /// seconds, kept in the account's audio folder as an import leaves it (its jump tutorial seen before).</summary>
        static void TrackLevel(string data, float start, float end)
        {
            string user = Path.Combine(data, "persistent", "user_data", "13800138000");
            Directory.CreateDirectory(Path.Combine(user, "audio"));
            File.WriteAllText(Path.Combine(user, "used_one_time_data"), "{\"TutorialJump\":true}");
            string file = MusicEditTests.Minute(data);
            string md5 = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(File.ReadAllBytes(file))).ToLowerInvariant();
            File.Copy(file, Path.Combine(user, "audio", md5 + ".mp3"));
            var music = new JsonObject { ["StartTime"] = 0, ["EndTime"] = 0, ["AudioFileType"] = 2, ["Name"] = "Minute.mp3", ["Md5"] = md5 };
            File.WriteAllText(Path.Combine(user, "audio", "audio_info.info"), new JsonObject { ["Minute.mp3_" + md5] = music.DeepClone() }.ToJsonString());
            music["StartTime"] = start;
            music["EndTime"] = end;
            string level = Path.Combine(data, "persistent", "level_files", "13800138000", "local", "1797000000000");
            Directory.CreateDirectory(level);
            File.WriteAllText(Path.Combine(level, "info.uli"), new JsonObject { ["Id"] = "1797000000000", ["Name"] = "Plain", ["Mode"] = 0, ["Version"] = "1.0.0",
                ["CreateTime"] = 1797000000000, ["AudioSavedInfoData"] = music, ["RemoteId"] = "" }.ToJsonString());
            File.WriteAllText(Path.Combine(level, "data.uld"), "{\"GroundSrcId\":55,\"BackgroundSrcId\":100,\"SkyBoxSrcId\":\"\",\"ObjectDataList\":[],"
                + "\"BornPoint\":{\"x\":0,\"y\":2},\"MaxRightColumn\":60}");
            File.WriteAllText(Path.Combine(level, "player.ulp"), "{\"SpeedLevel\":0,\"Gravity\":-30.0,\"SpeedUpRate\":1.0,\"JumpHeight\":3.0}");
            File.WriteAllText(Path.Combine(level, "edit.ule"), "{\"LastEditTime\":1797000000000,\"EditBornPoint\":{\"x\":0.0,\"y\":2.0}}");
        }

        static string[] Music(int n, int frames) { return Enumerable.Repeat(new[] { "wait " + frames, "music" }, n).SelectMany(l => l).ToArray(); }

        [Fact]
        public void TheLevelsTrackGoesRoundFromItsRangeStartAtItsRangeEnd()
        {
            string data = AccountTests.Seed("Runner");
            TrackLevel(data, 10, 13);
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { "click " + EditorTests.Main + "MyLevelBtn",
                "until " + EditorTests.List + "Content/file_item2/buttons/playBtn", "click " + EditorTests.List + "Content/file_item2/buttons/playBtn",
                "until Canvas/LayerMain/PlayPauseBtn(Clone)" }).Concat(Music(20, 20)).ToArray());
            var played = ClockTests.Clock(output).SkipWhile(c => !c.Playing).ToArray();
            Assert.All(played, c => Assert.True(c.Playing));
            int[] clock = played.Select(c => c.At).ToArray();
            Assert.True(clock.Length > 12);
            Assert.All(clock, at => Assert.InRange(at, 10000, 12999));
            // 20 frames a line: a third of a second on, or round from 13 s back to 10 s.
            int round = Enumerable.Range(1, clock.Length - 1).Single(i => clock[i] < clock[i - 1]);
            Assert.InRange(clock[round] - (clock[round - 1] + 333 - 3000), -20, 20);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void AfterAReviveTheTrackGoesOnFromTheTimeTheCheckpointKept()
        {
            string data = AccountTests.Seed("Runner");
            File.WriteAllText(Path.Combine(data, "server", "adventure.json"),
                "{\"10000001\":{\"1001\":{\"schedule\":100,\"rareNum\":1,\"commonNum\":1,\"money\":30,\"plays\":1}}}");
            string accounts = Path.Combine(data, "server", "accounts.json");
            JsonNode store = JsonNode.Parse(File.ReadAllText(accounts));
            store["accounts"][0]["roles"]["relivePoint"] = 1;
            File.WriteAllText(accounts, store.ToJsonString());
            // The second adventure level (its track 10 s long): the checkpoint at x 6, the spike at x 12; each frame's clock is printed.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { "wait 600", "click " + Main + "AdventureBtn", "until " + FirstItem + "playObj",
                "click " + Adventure + "scrollRect/content/objItem(Clone)#2", "until " + Tutorial + "HotArea", "click " + Tutorial + "HotArea" }).Concat(Music(240, 1))
                .Concat(new[] { "until " + Progress + "ReviveBtn", "sounds", "screen", "click " + Progress + "ReviveBtn" }).Concat(Music(150, 1)).ToArray());
            string[] runs = output.Split("Canvas\n");
            int died = ClockTests.Clock(runs[0]).Last(c => c.Playing).At, resumed = ClockTests.Clock(runs[1]).First(c => c.Playing).At;
            Assert.Contains("cmd 10029 ReviveMessage {\"point\":1} -> ok", output);
            Assert.Contains("sound: die volume 0.5\n", runs[0]);
            // The run meets the checkpoint half a second in and the spike some 0.6 s later; the track goes on from the first, not from
            // its start as a replay would, nor from where the runner died.
            Assert.InRange(died, 1000, 1300);
            Assert.InRange(resumed, 480, 530);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ARunAsABoughtRoleSoundsItsJumpAndItsDeath()
        {
            // The account owns role 510001 and uses it, as the shop's bag leaves it; a tap on the right half jumps early in the run
            // and the second adventure level's spike ends it.
            string data = ShopTests.Seed(0, 0, 510001);
            string accounts = Path.Combine(data, "server", "accounts.json");
            JsonNode store = JsonNode.Parse(File.ReadAllText(accounts));
            store["accounts"][0]["roles"]["roleImg"] = "510001";
            File.WriteAllText(accounts, store.ToJsonString());
            string output = RunObjectTests.Play(data, 2, new[] { "until Canvas/LayerMain/ReadyUI(Clone)/playParent/go", "wait 80", "press 1700 900", "release",
                "until " + Progress + "processText", "sounds" });
            Assert.Contains("sound: jump volume 0.5\n", output);
            Assert.Contains("sound: die volume 0.5\n", output);
        }

        [Fact]
        public void TheSettingsVolumesReachTheOutputAndTheClicksTheRunsJumpAndCoinAndTheWelcomeTrackAreHeard()
        {
            const string Jump = "Canvas/LayerMain/ControllerBtn(Clone)/Parkour/model0/FullScreen/jump";
            string data = AccountTests.Seed("Runner");
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { "wait 600", "sounds", "click " + Main + "SettingBtn",
                "until " + Setting + "closeBtn", "click " + Setting + "musicMinus", "wait 5", "sounds", "music", "click " + Setting + "soundAdd", "wait 5",
                "sounds", "music", "click " + Setting + "closeBtn", "wait 5", "sounds", "click " + Main + "AdventureBtn", "until " + FirstItem + "playObj",
                "click " + FirstItem + "playObj", "until " + Tutorial + "HotArea", "click " + Tutorial + "HotArea", "wait 140", "click " + Jump,
                "until " + LevelUp + "ConfirmBtn", "sounds", "music", "click " + LevelUp + "ConfirmBtn", "until " + Passed + "backBtn",
                "click " + Passed + "backBtn", "until " + FirstItem + "passObj", "sounds" }).ToArray());
            // The settings button's and the music minus' clicks at the effects' 0.5, then the track's volume is 0.4; the clicks after
            // the effects' plus are at 0.6.
            Assert.Contains("sound: click volume 0.5\nsound: click volume 0.5\nmusic:  at 0 paused volume 0.4\nsound: click volume 0.6\nmusic:", output);
            Assert.Contains("sound: close_window volume 0.6\n", output);
            string run = output.Substring(output.LastIndexOf("sound: close_window"));
            Assert.Equal(2, run.Split("sound: jump volume 0.6\n").Length);
            Assert.Contains("sound: coin volume 0.6\n", run);
            // The level's track, the default one, plays on at the music's volume.
            Assert.Matches("ee86de50abfc0e4a69561c9d3555b15a.mp3 at [1-9][0-9]* playing volume 0.4\n", run);
            // Back on the main screen its looping welcome track plays again, at the music's volume.
            Assert.Contains("sound: welcome volume 0.4\n", output.Substring(output.LastIndexOf("music: ")));
            JsonNode prefs = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "playerprefs.json")));
            Assert.Equal(0.4, (double)prefs["SoundVolume"], 3);
            Assert.Equal(0.6, (double)prefs["SoundEffectVolume"], 3);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
