using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using GameServerStub;
using Xunit;

namespace Game.Tests
{
    /// <summary>The daily stage from the main screen's DailyStageBtn, through the host and the server stand-in, whose day's
    /// set is the online levels it holds.</summary>
    [Collection("Player")]
    public class DailyStageTests
    {
        const string Login = "Canvas/LayerWindow/LoginPanel(Clone)/", Main = "Canvas/LayerWindow/StartGamePanel(Clone)/";
        const string Daily = "Canvas/LayerWindow/DailyStagePanel(Clone)/", Info = "Canvas/LayerWindow/LevelInfoPanel(Clone)/LevelItemInfo/";
        const string Download = "Canvas/LayerTop/DownloadRemoteLevelPanel(Clone)/", Passed = "Canvas/LayerWindow/CheckpointCompetePanel(Clone)/";
        const string Tutorial = "Canvas/LayerTop/TutorialPanel(Clone)/HotArea";

        /// <summary>A seeded account that has uploaded the first adventure level (its ground, coin and star) with a track: the
        /// stand-in's one online level, so the day's set. Returns the data folder and the level's id.</summary>
        static (string, long) SeedWithALevel()
        {
            string data = AccountTests.Seed("Runner");
            // Log is set to TextWriter.Null so that seeding prints nothing. The server writes its
            // files under data/server, and the test reads them back at the end.
            var server = new GameServer(0, Path.Combine(data, "server"), Path.Combine(Host.Root, "Assets", "Server")) { Log = TextWriter.Null };
            // The login answer carries the jsessionid that both later uploads need.
            string login = server.HandleCommand("{\"cmd\":10000,\"message\":{\"type\":5,\"phone\":\"13800138000\",\"password\":\"secret1\"}}", null);
            string session = (string)JsonNode.Parse(login)["message"]["jsessionid"];
            string music = server.HandleUpload("/res/addEditMusic", session, new Dictionary<string, string>
                { { "resourceName", "song.wav" }, { "version", "0f343b0931126a20f133d67c2b018a3b" }, { "duration", "3000" } },
                new Dictionary<string, byte[]> { { "file_game_asset", Encoding.ASCII.GetBytes("RIFF....WAVE") } });
            // The resId returned for the music is used twice: in info.uli's AudioResourceId and in
            // the game upload's resStr.
            long resId = (long)JsonNode.Parse(music)["resId"];
            string level = Path.Combine(Host.Root, "Assets", "SourcePackage", "storage", "level", "adventure", "1001");
            var package = new MemoryStream();
            // leaveOpen is true, so package can still be read by ToArray after disposing the
            // archive, which finishes writing the zip.
            using (var zip = new ZipArchive(package, ZipArchiveMode.Create, true))
            {
                using (var writer = new StreamWriter(zip.CreateEntry("info.uli").Open()))
                    writer.Write("{\"Id\":\"1\",\"Name\":\"Daily Meadow\",\"Mode\":0,\"Length\":40,\"AudioSavedInfoData\":{\"Name\":\"song.wav\","
                        + "\"Md5\":\"0f343b0931126a20f133d67c2b018a3b\",\"AudioFileType\":4,\"AudioResourceId\":" + resId + "}}");
                // data.uld and player.ulp are copied from the shipped adventure level. Only
                // info.uli is written here, with its own name, length and audio.
                foreach (string file in new[] { "data.uld", "player.ulp" }) zip.CreateEntryFromFile(Path.Combine(level, file), file);
            }
            string upload = server.HandleUpload("/game/addEditGame", session, new Dictionary<string, string>
                { { "gameName", "Daily Meadow" }, { "description", "A run" }, { "musicName", "song" }, { "resStr", resId.ToString() },
                  { "levelmode", "0" }, { "continueTime", "40" }, { "gameStr", "{\"SpecialRewardCount\":1,\"RewardCount\":1}" }, { "labelStr", "" } },
                new Dictionary<string, byte[]> { { "file_game_asset", package.ToArray() }, { "file_game_image_l", new byte[0] } });
            // The returned gameId names the daily panel's item ("scroller/itemRoot/" + id) and
            // appears in the DailyStageComplete command.
            return (data, (long)JsonNode.Parse(upload)["gameId"]);
        }

        [Fact]
        public void TheDaysLevelIsPlayedAndPassedAndItsRewardClaimedOnce()
        {
            var (data, id) = SeedWithALevel();
            string item = Daily + "scroller/itemRoot/" + id + "/";
            // The script walks these panels in order: daily panel, level info, download, tutorial,
            // compete result, daily panel after the pass, the reward view after the claim, and the
            // panel reopened after closing. Each "until" waits for the next panel to appear before
            // it is clicked.
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(new[] { "click " + Main + "DailyStageBtn", "until " + item + "ItemBtn", "screen",
                "click " + item + "ItemBtn", "until " + Info + "PlayBtn1", "click " + Info + "PlayBtn1", "until " + Download + "Success/startGameBtn 600",
                "click " + Download + "Success/startGameBtn", "until " + Tutorial, "click " + Tutorial, "until " + Passed + "backBtn", "screen", "click " + Passed + "backBtn",
                "until " + Daily + "awardBtn1", "screen", "click " + Daily + "awardBtn1", "until " + Daily + "rewardView/coin", "wait 60", "screen", "click " + Daily + "closeBtn",
                "wait 30", "click " + Main + "DailyStageBtn", "until " + item + "ItemBtn", "screen" }).ToArray());
            // There are five screen dumps, so the split gives six chunks. Counting from the end:
            // ^5 is the day's set, ^3 is the daily panel after the pass, ^2 is after the claim,
            // and ^1 is reopened. ^4, the compete result, is not checked.
            string[] screens = output.Split("Canvas\n");
            string set = screens[^5], passed = screens[^3], claimed = screens[^2], reopened = screens[^1];
            Assert.Contains("LevelName: Daily Meadow", set);
            // hpText 5 before playing drops to 4 after the pass, so one try is used up.
            Assert.Contains("      hpText: 5", set);
            Assert.Contains("cmd 10852 DailyStageStart {} -> ok", output);
            Assert.Contains("cmd 10853 DailyStageComplete {\"gameLevelId\":" + id + "} -> ok", output);
            Assert.Contains("      hpText: 4", passed);
            Assert.Contains("dailyProgress: 100%", passed);
            Assert.Contains("awardBtn1\n        Text: Take the reward\n", passed);
            Assert.Contains("Text: x50", claimed);
            Assert.Contains("awardBtn2", claimed);
            // Once claimed, awardBtn1 is replaced by awardBtn2.
            Assert.DoesNotContain("awardBtn1", claimed);
            // Reopened after the claim: the day's level, the tries left and the claimed reward.
            Assert.Contains("LevelName: Daily Meadow", reopened);
            Assert.Contains("      hpText: 4", reopened);
            Assert.Contains("awardBtn2\n        Text: The reward is already taken\n", reopened);
            JsonNode account = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server", "accounts.json")))["accounts"][0];
            Assert.Equal(50, (int)account["money"]);
            Assert.Equal(2, (int)account["roles"]["level"]);
            Assert.True((bool)JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server", "daily.json")))["10000001"]["received"]);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
