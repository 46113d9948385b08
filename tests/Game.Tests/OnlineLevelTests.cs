/*
 * Runs the level library's online jobs end to end. Each test seeds an in-process game server
 * through its command and upload handlers, then drives the client through the host with a step
 * list and checks the printed UI dumps, the server's store file and the client's persistent
 * folders. xUnit builds a new instance per test, so every test gets its own data folder, server
 * and two freshly registered accounts. Command and Upload talk to the server directly as an
 * account, OpenLibrary and OpenUpload build the login steps that begin each client run, and
 * Between cuts one list's part out of a dump.
 */
using System;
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
    /// <summary>The online level jobs from the main screen's level library, through the host and the server stand-in, on
    /// levels that another account uploaded.</summary>
    [Collection("Player")]
    public class OnlineLevelTests
    {
        /// <summary>
        /// Reply pauses the run for 150 so a server answer reaches the screen before the next step;
        /// the two account numbers are the logins the constructor registers.
        /// </summary>
        const string Maker = "13800000001", Player = "13800000002", Reply = "wait 150";
        const string Login = "Canvas/LayerWindow/LoginPanel(Clone)/", Main = "Canvas/LayerWindow/StartGamePanel(Clone)/";
        const string Lib = "Canvas/LayerWindow/RemoteLevelList(Clone)/", Item = "Content/Item(Clone)/";
        const string Info = "Canvas/LayerWindow/LevelInfoPanel(Clone)/LevelItemInfo/", Tag = "Canvas/LayerWindow/LevelInfoPanel(Clone)/LevelItemTag/";
        const string Download = "Canvas/LayerTop/DownloadRemoteLevelPanel(Clone)/", Delete = "Canvas/LayerAlert/DeleteRemoteLevelPanel(Clone)/";

        /// <summary>The track's MD5, by which the client names its file.</summary>
        const string Md5 = "0f343b0931126a20f133d67c2b018a3b";

        /// <summary>A 1×1 PNG picture, the level's thumbnail.</summary>
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        /// <summary>A data folder whose server store holds the two accounts, and the server on it.</summary>
        readonly string data = Host.NewDataFolder();
        readonly GameServer server;
        /// <summary>
        /// Session ids by account number, filled by the constructor and read by Command and Upload.
        /// </summary>
        readonly Dictionary<string, string> sessions = new Dictionary<string, string>();

        public OnlineLevelTests()
        {
            // The store lives in the data folder's server folder, so the client run, Stored and
            // the asserts all read the same files; the server's log is discarded.
            server = new GameServer(0, Path.Combine(data, "server"), Path.Combine(Host.Root, "Assets", "Server")) { Log = TextWriter.Null };
            foreach (var (phone, nick) in new[] { (Maker, "Maker"), (Player, "Runner") })
            {
                // Per account: a verification request, a type 2 call with the code the server then
                // hands back and a password, a type 5 login whose session id is kept, and a
                // nickname, which later shows as the level's author.
                server.HandleCommand("{\"cmd\":10016,\"message\":{\"phone\":\"" + phone + "\"}}", null);
                server.HandleCommand("{\"cmd\":10001,\"message\":{\"type\":2,\"phone\":\"" + phone + "\",\"password\":\"secret1\",\"code\":\""
                    + server.GetVerificationCode(phone) + "\"}}", null);
                sessions[phone] = Command(null, 10000, "{\"type\":5,\"phone\":\"" + phone + "\",\"password\":\"secret1\"}")["jsessionid"].ToString();
                Command(phone, 10003, "{\"nickName\":\"" + nick + "\"}");
            }
        }

        JsonNode Command(string phone, int cmd, string message)
        {
            // A null account sends no session; an account missing from sessions throws before the
            // server is called. Only the reply's message part is returned.
            string reply = server.HandleCommand("{\"cmd\":" + cmd + ",\"message\":" + message + "}", phone == null ? null : sessions[phone]);
            return JsonNode.Parse(reply)["message"];
        }

        /// <summary>Uploads a level as the client does: its track, then its package (the zip of the level's folder, as the
        /// level export makes it). Returns the level's id.</summary>
        long Upload(string phone, string name, string tags = "", bool image = false, string musicName = "song")
        {
            // The track's bytes are never read as audio here; the level is tied to it by the
            // returned resource id and by the MD5 sent as its version.
            byte[] track = Encoding.ASCII.GetBytes("RIFF....WAVE");
            string music = server.HandleUpload("/res/addEditMusic", sessions[phone], new Dictionary<string, string>
                { { "resourceName", "song.wav" }, { "version", Md5 }, { "duration", "3000" } },
                new Dictionary<string, byte[]> { { "file_game_asset", track } });
            long resId = (long)JsonNode.Parse(music)["resId"];
            var package = new MemoryStream();
            // The archive is disposed before ToArray so its directory is written out; leaveOpen
            // keeps the stream for that read.
            using (var zip = new ZipArchive(package, ZipArchiveMode.Create, true))
            {
                // The level's files as the export makes them, with info.uli naming the uploaded
                // track by MD5, file type 4 and the resource id.
                var files = new Dictionary<string, string>
                {
                    { "info.uli", "{\"Id\":\"1\",\"Name\":\"" + name + "\",\"Mode\":0,\"Length\":300,\"AudioSavedInfoData\":{\"Name\":\"song.wav\","
                        + "\"Md5\":\"" + Md5 + "\",\"AudioFileType\":4,\"AudioResourceId\":" + resId + "}}" },
                    { "data.uld", "{}" }, { "player.ulp", "{}" }, { "edit.ule", "{}" },
                };
                foreach (var file in files)
                    using (var writer = new StreamWriter(zip.CreateEntry(file.Key).Open())) writer.Write(file.Value);
            }
            // The level's form: tags go in labelStr, the track in resStr, and with no image the
            // thumbnail part is sent empty.
            string level = server.HandleUpload("/game/addEditGame", sessions[phone], new Dictionary<string, string>
                { { "gameName", name }, { "description", "A run" }, { "musicName", musicName }, { "resStr", resId.ToString() },
                  { "levelmode", "0" }, { "continueTime", "300" }, { "gameStr", "{\"SpecialRewardCount\":0,\"RewardCount\":0}" }, { "labelStr", tags } },
                new Dictionary<string, byte[]> { { "file_game_asset", package.ToArray() }, { "file_game_image_l", image ? Png : new byte[0] } });
            return (long)JsonNode.Parse(level)["gameId"];
        }

        /// <summary>An account logs in and opens the level library (it opens on the recommended list).</summary>
        static string[] OpenLibrary(string phone, params string[] more)
        {
            // Waits for the first recommended item before the extra steps, so these start on a
            // loaded list.
            return new[] { "until " + Login + "LoginBtn", "text " + Login + "UserName " + phone, "text " + Login + "Password secret1",
                "click " + Login + "LoginBtn", "until " + Main + "LevelLibBtn", "click " + Main + "LevelLibBtn", "until " + Lib + "RecommList/" + Item + "ItemBtn" }
                .Concat(more).ToArray();
        }

        /// <summary>The player's record of a level on the stand-in: played once, with this progress.</summary>
        void Play(long id, int schedule)
        {
            // Command 10505 then 10501 with the given schedule; a schedule of 10 later shows as
            // 10% on the played list.
            Command(Player, 10505, "{\"gameId\":" + id + "}");
            Command(Player, 10501, "{\"gameId\":" + id + ",\"schedule\":" + schedule + ",\"type\":0}");
        }

        JsonNode Stored(long id)
        {
            // Reads the file on every call, so it sees what the client run saved; First throws if
            // no level has the id.
            JsonNode store = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server", "online_levels.json")));
            return store["levels"].AsArray().First(l => (long)l["id"] == id);
        }

        static string Between(string text, string from, string to)
        {
            // Returns text from the first "from" up to the next "to" after it, or to the end; for
            // "aXbYc" with X and Y it gives "Xb". A missing "from" gives a start of -1 and
            // Substring throws.
            int start = text.IndexOf(from, StringComparison.Ordinal);
            int end = text.IndexOf(to, start + 1, StringComparison.Ordinal);
            return text.Substring(start, (end < 0 ? text.Length : end) - start);
        }

        [Fact]
        public void TheListsShowTheLevelsOthersUploadedWithTheirTags()
        {
            long first = Upload(Maker, "First Run", "fast");
            Upload(Maker, "Second Run");
            Play(first, 10);
            // Each screen follows a tab and its reply: recommended, latest, pushed, then the Mine
            // tab's list of others' levels.
            string[] screens = Host.Run(data, OpenLibrary(Player, "screen", "click " + Lib + "Menu/LatedToggle", Reply, "screen",
                "click " + Lib + "Menu/PushToggle", Reply, "screen", "click " + Lib + "Menu/MineToggle", Reply, "screen")).Split("Canvas\n");
            // Each cut ends at the next layer or list, so a match cannot come from another list in
            // the same dump.
            string recommended = Between(screens[1], "RecommList", "LayerAlert"), latest = Between(screens[2], "LatedList", "LayerAlert");
            string pushed = Between(screens[3], "PushList", "LayerAlert"), played = Between(screens[4], "MineOtherList", "UploadedList");
            Assert.Contains("LevelName: First Run", recommended);
            Assert.Contains("LevelName: Second Run", recommended);
            Assert.Contains("Text: fast", recommended);
            // The latest list shows the newer upload first.
            Assert.True(latest.IndexOf("Second Run") < latest.IndexOf("First Run") && latest.Contains("First Run"), latest);
            // The pushed list holds the opposite order.
            Assert.True(pushed.IndexOf("First Run") < pushed.IndexOf("Second Run") && pushed.Contains("First Run"), pushed);
            // Only the level with a play record is on the played list, showing its progress of 10
            // as 10%.
            Assert.Contains("LevelName: First Run", played);
            Assert.Contains("ProcessText: 10%", played);
            Assert.DoesNotContain("Second Run", played);
        }

        [Fact]
        public void APullPastTheListsEndAsksForTheNextPage()
        {
            // Twelve uploads named Run 01 to Run 12; zero padding keeps a name like Run 1 from
            // matching inside Run 10.
            for (int i = 1; i <= 12; i++) Upload(Maker, "Run " + i.ToString("00"));
            // a finger on the latest list's sixth item drags it up past the list's end
            string output = Host.Run(data, OpenLibrary(Player, "click " + Lib + "Menu/LatedToggle", Reply, "screen",
                "press 930 450", "drag 930 750", "release", Reply, "screen"));
            string[] screens = output.Split("Canvas\n");
            // The pull asks for page 1 of list type 1, and the log shows it answered.
            Assert.Contains("\"type\":\"1\",\"pageNo\":1} -> ok", output);
            string first = Between(screens[1], "LatedList", "LayerAlert"), pulled = Between(screens[2], "LatedList", "LayerAlert");
            // Newest first, holding Run 03 but not Run 02 means the first page runs from Run 12
            // down to Run 03, ten levels.
            Assert.Contains("LevelName: Run 03", first);
            Assert.DoesNotContain("Run 02", first);
            // Split yields one part more than matches: 13 parts for all 12 levels.
            Assert.Equal(12, pulled.Split("LevelName: Run ").Length - 1);
            // The next page is added below in the same newest-first order.
            Assert.True(pulled.IndexOf("Run 03") < pulled.IndexOf("Run 02") && pulled.IndexOf("Run 02") < pulled.IndexOf("Run 01"), pulled);
        }

        [Fact]
        public void SearchFindsLevelsByNameTagDifficultyAndMusic()
        {
            // First Run is tagged fast; Second Run's music name is Rainfall.
            long first = Upload(Maker, "First Run", "fast");
            Upload(Maker, "Second Run", musicName: "Rainfall");
            Play(first, 100);
            const string box = Lib + "SearchPanel/SearchLevel/SearchBox/", view = Lib + "SearchPanel/SearchLevel/SearchView/";
            string output = Host.Run(data, OpenLibrary(Player, "click " + Lib + "Menu/SearchToggle",
                "text " + box + "SearchInput Second", "click " + box + "SearchBtn", Reply, "screen", "click " + view + "ViewCloseBtn",
                "click " + box + "TagToggle", "text " + box + "SearchInput fast", "click " + box + "SearchBtn", Reply, "screen",
                "click " + view + "ViewCloseBtn", "click " + box + "DifficultyGrid/DifficultyItem(Clone)", Reply, "screen",
                "click " + view + "ViewCloseBtn", "text " + box + "SearchInput fast", "click " + box + "SearchBtn", Reply, "screen",
                "click " + view + "ViewCloseBtn", "click " + box + "MusicToggle", "text " + box + "SearchInput rain", "click " + box + "SearchBtn", Reply, "screen"));
            string[] screens = output.Split("Canvas\n");
            // Screens 1 and 5 are the name search for Second and the music search for rain, which
            // finds Rainfall by part of the name and regardless of case.
            foreach (int i in new[] { 1, 5 })
            {
                Assert.Contains("LevelName: Second Run", screens[i]);
                Assert.DoesNotContain("First Run", screens[i]);
            }
            // After a difficulty, a text is searched again by the chosen toggle, the tag.
            for (int i = 2; i <= 4; i++)
            {
                // Screens 2 to 4 are the tag search for fast, the difficulty item, and fast again,
                // each holding only First Run.
                Assert.Contains("LevelName: First Run", screens[i]);
                Assert.DoesNotContain("Second Run", screens[i]);
            }
        }

        [Fact]
        public void DetailsShowTheLevelAndItsThumbnailIsDownloadedOnceAndTheAuthorsProfileListsTheirLevelsToPlay()
        {
            Upload(Player, "Own Run");
            // First Run is the newer upload, so it heads the latest list, and it alone has a
            // thumbnail.
            long old = Upload(Maker, "Old Run"), id = Upload(Maker, "First Run", image: true);
            const string levels = "Canvas/LayerWindow/OtherPlayerPanel(Clone)/profileView/levelView/";
            // Screens: the details of the latest list's first item, the author's profile, then the
            // details of the profile's first item; Play then downloads and starts that level.
            string output = Host.Run(data, OpenLibrary(Player, Reply, "click " + Lib + "Menu/LatedToggle", Reply,
                "click " + Lib + "LatedList/" + Item + "ItemBtn", "until " + Info + "PlayBtn1", "screen",
                "click " + Info + "AuthorBtn", "until " + levels + Item + "LevelName", "screen", "click " + levels + Item + "ItemBtn", "screen",
                "click " + Info + "PlayBtn1", "until " + Download + "Success/startGameBtn 600", "click " + Download + "Success/startGameBtn", Reply));
            string[] screens = output.Split("Canvas\n");
            string info = screens[1], profile = Between(screens[2], "levelView", "makerInfoView");
            // The profile's first item opens Old Run, and its play count of 1 shows it is the
            // level that was played.
            Assert.Contains("LevelName: Old Run", Between(screens[3], "LevelItemInfo", "Thumb"));
            Assert.Equal(1, (int)Stored(old)["gameNum"]);
            Assert.Contains("LevelName: First Run", profile);
            // The profile lists only the author's levels, not the player's own upload.
            Assert.DoesNotContain("Own Run", profile);
            Assert.Contains("LevelName: First Run", info);
            Assert.Contains("AuthorText: Maker", info);
            Assert.Contains("IdText: ID:" + id, info);
            Assert.Contains("DescText: A run", info);
            // Exactly one output line names First Run's thumbnail file.
            Assert.Single(output.Split('\n').Where(l => l.Contains("images/" + id + ".png (")));
        }

        [Fact]
        public void ALevelIsDownloadedWithItsMusicAndPlayed()
        {
            long id = Upload(Maker, "First Run");
            string output = Host.Run(data, OpenLibrary(Player, "click " + Lib + "RecommList/" + Item + "ItemBtn", "until " + Info + "PlayBtn1",
                "click " + Info + "PlayBtn1", "until " + Download + "Success/startGameBtn 600", "click " + Download + "Success/startGameBtn", Reply, "screen"));
            // A downloaded level goes under the player's remote folder, named by its server id,
            // and its info records that id as RemoteId.
            string folder = Path.Combine(data, "persistent", "level_files", Player, "remote", id.ToString());
            Assert.Contains("\"RemoteId\":\"" + id + "\"", File.ReadAllText(Path.Combine(folder, "info.uli")));
            Assert.True(File.Exists(Path.Combine(folder, "data.uld")));
            // The track is saved apart from the level, named by the MD5 that the level's info
            // gives.
            Assert.True(File.Exists(Path.Combine(data, "persistent", "temp", "audio", Md5 + ".wav")));
            // Starting the game reports the play, raising the stored count to 1.
            Assert.Equal(1, (int)Stored(id)["gameNum"]);
        }

        [Fact]
        public void APlayedLevelIsLiked()
        {
            long id = Upload(Maker, "First Run");
            Play(id, 40);
            string output = Host.Run(data, OpenLibrary(Player, "click " + Lib + "RecommList/" + Item + "ItemBtn", "until " + Info + "PraiseBtn",
                "click " + Info + "PraiseBtn", Reply, "screen"));
            // The last dump shows the count after the reply, and the store holds one like.
            Assert.Contains("PraiseNum: 1", output.Split("Canvas\n").Last());
            Assert.Equal(1, Stored(id)["likes"].AsArray().Count);
        }

        [Fact]
        public void TagsAreAddedUpToThreeAndRemovedAndTheDetailsShowThem()
        {
            long id = Upload(Maker, "First Run", "fast");
            // Steps that type a tag, add it and wait for the reply.
            string[] add(string t) => new[] { "text " + Tag + "InputField " + t, "click " + Tag + "MyTagAddBtn", Reply };
            // Screen 1 is the tag panel; jump, hard and long are added, neat is refused in screen
            // 2, the first of the player's tags is removed before screen 3, and screen 4 shows the
            // details after closing.
            string output = Host.Run(data, OpenLibrary(Player, new[] { "click " + Lib + "RecommList/" + Item + "ItemBtn", "until " + Info + "PlayBtn1",
                "click " + Info + "TagGrid/TagItem(Clone)", "until " + Tag + "MyTagAddBtn", Reply, "screen" }
                .Concat(add("jump")).Concat(add("hard")).Concat(add("long")).Concat(new[] { "text " + Tag + "InputField neat", "click " + Tag + "MyTagAddBtn", "screen", Reply,
                "click " + Tag + "MyTagGrid/MyTagItem(Clone)/RemoveBtn", Reply, "screen", "click " + Tag + "CloseBtn", "wait 5", "screen" }).ToArray()));
            string[] screens = output.Split("Canvas\n");
            // The uploader's tag appears among the recommended tags, cut before the server tag
            // items.
            Assert.Contains("Text: fast", Between(screens[1], "RecommendTagGrid", "SeverTagItem"));
            Assert.Contains("ScreenText: You can add at most three tags", screens[2]);
            string details = Between(screens[4], "LevelItemInfo", "LayerAlert");
            Assert.Contains("Text: long", details);
            Assert.DoesNotContain("Text: jump", details);
            // Labels are kept per account; the entry without fast is the player's, and after the
            // removal it holds hard then long.
            var mine = Stored(id)["labels"].AsObject().First(p => p.Value.AsArray().All(t => (string)t != "fast")).Value.AsArray().Select(t => (string)t);
            Assert.Equal(new[] { "hard", "long" }, mine);
        }

        [Fact]
        public void RemovingAPlayedLevelTakesItOffThePlayedListWithItsLocalCopy()
        {
            long id = Upload(Maker, "First Run");
            Play(id, 40);
            // The store keys plays by account; the player is the only one who played, so the first
            // key is theirs.
            string account = Stored(id)["plays"].AsObject().First().Key;
            string copy = Path.Combine(data, "persistent", "level_files", Player, "remote", id.ToString());
            // A local copy as a download leaves it, so the removal can be seen deleting it.
            Directory.CreateDirectory(copy);
            File.WriteAllText(Path.Combine(copy, "info.uli"), "{\"Name\":\"First Run\",\"RemoteId\":\"" + id + "\"}");
            string output = Host.Run(data, OpenLibrary(Player, "click " + Lib + "Menu/MineToggle", Reply,
                "click " + Lib + "MinePanel/MineOtherList/" + Item + "DeleteBtn", "until " + Delete + "Info/btnDelete 600", "click " + Delete + "Info/btnDelete", Reply, "screen"));
            // The play entry stays in the store, marked removed.
            Assert.True((bool)Stored(id)["plays"][account]["removed"]);
            Assert.DoesNotContain("First Run", Between(output.Split("Canvas\n").Last(), "MineOtherList", "UploadedList"));
            Assert.False(Directory.Exists(copy));
        }

        [Fact]
        public void WithdrawingAnUploadTakesItOffTheLists()
        {
            long id = Upload(Maker, "First Run");
            string output = Host.Run(data, OpenLibrary(Maker, "click " + Lib + "Menu/MineToggle", Reply, "click " + Lib + "MinePanel/UploadedToggle", Reply,
                "click " + Lib + "MinePanel/UploadedList/" + Item + "DeleteBtn", "until " + Delete + "Info/btnDelete 600", "click " + Delete + "Info/btnDelete", Reply, "screen"));
            // Withdrawing keeps the level in the store and sets its status to 1.
            Assert.Equal(1, (int)Stored(id)["status"]);
            Assert.DoesNotContain("First Run", output.Split("Canvas\n").Last());
        }

        [Fact]
        public void ALevelIsMadeWithThePlayedLevelsMusic()
        {
            long id = Upload(Maker, "First Run");
            Play(id, 40);
            // the player's copy of the level and its track, as the download leaves them
            string persistent = Path.Combine(data, "persistent"), copy = Path.Combine(persistent, "level_files", Player, "remote", id.ToString());
            Directory.CreateDirectory(copy);
            // The copy is the server's stored package, unpacked.
            using (var zip = new ZipArchive(File.OpenRead(Path.Combine(data, "server", "upload", "levels", id + ".zip")))) zip.ExtractToDirectory(copy);
            Directory.CreateDirectory(Path.Combine(persistent, "temp", "audio"));
            // The track sits where a download leaves it, named by the MD5.
            File.WriteAllText(Path.Combine(persistent, "temp", "audio", Md5 + ".wav"), "RIFF....WAVE");
            // Making a level with this music asks for confirmation and then opens the editor,
            // whose Save button ends the wait.
            string output = Host.Run(data, OpenLibrary(Player, "click " + Lib + "RecommList/" + Item + "ItemBtn", "until " + Info + "ShowMusicMakeBtn",
                "click " + Info + "ShowMusicMakeBtn", "click " + Info + "MusicMakeBtn", "click Canvas/LayerAlert/Alert(Clone)/OkBtn",
                "until Canvas/LayerMain/Save(Clone) 600", "screen"));
            // The new level is the only folder under the player's local levels.
            string level = Assert.Single(Directory.GetDirectories(Path.Combine(persistent, "level_files", Player, "local")));
            JsonNode music = JsonNode.Parse(File.ReadAllText(Path.Combine(level, "info.uli")))["AudioSavedInfoData"];
            Assert.Equal(Md5, (string)music["Md5"]);
            Assert.Equal(4, (int)music["AudioFileType"]);
            // Its info reuses the played level's track: the same MD5, type 4 and the resource id
            // stored with that level.
            Assert.Equal((long)Stored(id)["resId"], (long)music["AudioResourceId"]);
            Assert.Contains("    Save(Clone)", output.Split("Canvas\n").Last());
        }

        const string UploadPanel = "Canvas/LayerWindow/UploadLevelPanel(Clone)/";

        /// <summary>The maker's level as the editor saves it once its qualification run is passed.</summary>
        string QualifiedLevel()
        {
            // Written under the maker's local levels as L1, with no music info or remote id yet.
            string level = Path.Combine(data, "persistent", "level_files", Maker, "local", "L1");
            Directory.CreateDirectory(level);
            File.WriteAllText(Path.Combine(level, "info.uli"), "{\"Id\":\"L1\",\"Name\":\"Hills\",\"Mode\":0,\"Length\":300,\"CreateTime\":1}");
            File.WriteAllText(Path.Combine(level, "data.uld"), "{}");
            File.WriteAllText(Path.Combine(level, "player.ulp"), "{}");
            File.WriteAllText(Path.Combine(level, "edit.ule"), "{\"CanBeUpload\":true}");
            return level;
        }

        /// <summary>The maker logs in and opens the upload panel of the level in My levels.</summary>
        static string[] OpenUpload(params string[] more)
        {
            const string list = "Canvas/LayerWindow/LevelFileList(Clone)/";
            return new[] { "until " + Login + "LoginBtn", "text " + Login + "UserName " + Maker, "text " + Login + "Password secret1",
                "click " + Login + "LoginBtn", "until " + Main + "MyLevelBtn", "click " + Main + "MyLevelBtn", "until " + list + "Content/file_item2/buttons/uploadBtn",
                AccountTests.Views, // the upload panel is among the last views the loader's second stage makes
                "click " + list + "Content/file_item2/buttons/uploadBtn", "until " + UploadPanel + "UploadBtn 600" }.Concat(more).ToArray();
        }

        [Fact]
        public void AQualifiedLevelIsUploadedFromMyLevelsWithItsMusic()
        {
            string level = QualifiedLevel();
            const string upload = UploadPanel;
            // Fills in the description, adds one tag, uploads, accepts the agreement, then waits
            // for the success panel's level id.
            string output = Host.Run(data, OpenUpload("text " + upload + "LevelDesc Up and down",
                "text " + upload + "LevelTag hills", "click " + upload + "TagAddBtn", "click " + upload + "UploadBtn",
                "click Canvas/LayerWindow/UserAgreementPanel(Clone)/agreeBtn", "until " + upload + "Success/txtLevelID 600", "screen"));
            // A fresh store holds just this upload, so it is levels[0].
            JsonNode store = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server", "online_levels.json"))), stored = store["levels"][0];
            long id = (long)stored["id"];
            Assert.Equal("Hills", (string)stored["gameName"]);
            Assert.Equal("Up and down", (string)stored["description"]);
            // The server's id is written back to the local info as RemoteId.
            Assert.Contains("\"RemoteId\":\"" + id + "\"", File.ReadAllText(Path.Combine(level, "info.uli")));
            Assert.True(File.Exists(Path.Combine(data, "server", "upload", (string)stored["file"])));
            Assert.Equal("hills", (string)stored["labels"].AsObject().Single().Value[0]);
            // The level points at the music record that the upload also made, and that record's
            // file is not empty.
            Assert.Equal((long)store["musics"][0]["id"], (long)stored["resId"]);
            Assert.True(new FileInfo(Path.Combine(data, "server", "upload", (string)store["musics"][0]["file"])).Length > 0);
            // The level id text has two spaces before the number.
            Assert.Contains("txtLevelID: Level ID:  " + id, output.Split("Canvas\n").Last());
        }

        [Fact]
        public void ALevelPackageOverFiveMegabytesIsRefusedBeforeItIsSent()
        {
            // a picture of 6 MiB that does not compress, in the level's image folder
            string image = Path.Combine(QualifiedLevel(), "image");
            Directory.CreateDirectory(image);
            // 6 << 20 is 6,291,456 bytes; random bytes from a fixed seed do not shrink when
            // zipped, so the package stays over the limit.
            var picture = new byte[6 << 20];
            new Random(1).NextBytes(picture);
            File.WriteAllBytes(Path.Combine(image, "back.ult"), picture);
            string output = Host.Run(data, OpenUpload("click " + UploadPanel + "UploadBtn", "click Canvas/LayerWindow/UserAgreementPanel(Clone)/agreeBtn",
                "until " + UploadPanel + "ValidatePanel/ReturnBtn 600", "screen"));
            string refused = output.Split("Canvas\n").Last();
            // 6,291,456 / 1,048,576 shows as 6.00M against the 5.00M limit.
            Assert.Contains("LimitSize: 5.00M", refused);
            Assert.Contains("ImageSize: 6.00M", refused);
            // The output never names the level upload path, so the level was never requested.
            Assert.DoesNotContain("/game/addEditGame", output);
            // The store file either does not exist or lists no levels.
            Assert.False(File.Exists(Path.Combine(data, "server", "online_levels.json"))
                && JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server", "online_levels.json")))["levels"].AsArray().Count > 0);
        }

        [Fact]
        public void ANewLevelIsUploadedOnlyAfterItsQualificationRunIsPassed()
        {
            const string list = "Canvas/LayerWindow/LevelFileList(Clone)/", upload = "Canvas/LayerWindow/UploadLevelPanel(Clone)/";
            const string tutorial = "Canvas/LayerTop/TutorialPanel(Clone)/HotArea", passed = "Canvas/LayerWindow/CheckpointCompetePanel(Clone)/backBtn";
            // The level is made in the editor and saved; its first upload prompts for a
            // qualification run, the tutorial's hot area starts it, and the pass panel's back
            // button leads on to the upload panel.
            string output = Host.Run(data, new[] { "until " + Login + "LoginBtn", "text " + Login + "UserName " + Maker, "text " + Login + "Password secret1",
                "click " + Login + "LoginBtn", "until " + Main + "MyLevelBtn", AccountTests.Views }.Concat(EditorTests.CreateLevel("Hills")).Concat(new[] {
                "click Canvas/LayerMain/Save(Clone)", "click Canvas/LayerMain/Return(Clone)", "until " + list + "Content/file_item2/buttons/uploadBtn",
                "click " + list + "Content/file_item2/buttons/uploadBtn", "click " + list + "LevelUploadPromptPanel/OkBtn", "until " + tutorial, "screen",
                "click " + tutorial, "until " + passed + " 2400", "click " + passed, "until " + upload + "UploadBtn 600", "click " + upload + "UploadBtn",
                "click Canvas/LayerWindow/UserAgreementPanel(Clone)/agreeBtn", "until " + upload + "Success/txtLevelID 600" }).ToArray());
            string level = Assert.Single(Directory.GetDirectories(Path.Combine(data, "persistent", "level_files", Maker, "local")));
            // Screen 1 is the tutorial, whose info text gives the run's instruction.
            Assert.Contains("Info: 请你从起始点出发并通关", output.Split("Canvas\n")[1]);
            // Passing the run sets CanBeUpload in the level's edit file.
            Assert.True((bool)JsonNode.Parse(File.ReadAllText(Path.Combine(level, "edit.ule")))["CanBeUpload"]);
            long id = (long)JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server", "online_levels.json")))["levels"][0]["id"];
            // The uploaded level's server id is written back to the local info as RemoteId.
            Assert.Contains("\"RemoteId\":\"" + id + "\"", File.ReadAllText(Path.Combine(level, "info.uli")));
        }
    }
}
