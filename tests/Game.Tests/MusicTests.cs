/*
 * Tests the music panel that a new level opens. Helpers build scripts for Host.Run: OnNewLevel to
 * reach the panel, Choose to pick a row and Import to bring in a file. LevelMusic and UserAudio
 * read back what was saved for the level and the account's audio folder. Built-in rows are named
 * by their negative CRC32 ids and online rows by server ids. Tests that read files check stored
 * names, file types and MD5-named files in the audio cache.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    /// <summary>The music of a level, from the music panel that opens on a new level: choose, search and download,
    /// favourites, import and delete, through the host and the server stand-in.</summary>
    [Collection("Player")]
    public class MusicTests
    {
        internal const string Panel = "Canvas/LayerWindow/MusicSelectPanel(Clone)/";
        /// <summary>Rows are named by their track's id: built-in ones by the negative CRC32 of their key, online ones by the server's id.</summary>
        const string Night = "-3065466155", Morning = "-3654688993", Skyline = "9001", Ocean = "9002";

        /// <summary>Logs in, creates a level and waits for the music panel it opens, then the lines given.</summary>
        internal static string[] OnNewLevel(params string[] more)
        {
            // Drops the last two lines of the create-level script, replacing them with a wait for
            // the music panel's list.
            return AccountTests.TypedLogin.Concat(EditorTests.CreateLevel("Tune").SkipLast(2)).Concat(new[] { "until " + Panel + "SelectedList" }).Concat(more).ToArray();
        }

        static string[] Choose(string list, string id)
        {
            // Clicking the row's hot area reveals its confirm button, which only then becomes
            // clickable.
            return new[] { "click " + Panel + list + "/Content/" + id + "/HotArea", "until " + Panel + list + "/Content/" + id + "/ConfirmBtn 600",
                "click " + Panel + list + "/Content/" + id + "/ConfirmBtn", "wait 10" };
        }

        /// <summary>
        /// Assert.Single fails unless exactly one level has been saved.
        /// </summary>
        static JsonNode LevelMusic(string data) { return EditorTests.Read(Assert.Single(EditorTests.Levels(data)), "info.uli")["AudioSavedInfoData"]; }

        /// <summary>
        /// Picks the audio folder under the seeded account's path, failing if there is not exactly
        /// one.
        /// </summary>
        static string UserAudio(string data) { return Directory.GetDirectories(Path.Combine(data, "persistent"), "audio", SearchOption.AllDirectories).Single(d => d.Contains("13800138000")); }

        [Fact]
        public void ABuiltInTrackChosenOnANewLevelIsSavedAsItsMusicAndTheLicenceLinkOpens()
        {
            string data = AccountTests.Seed("Maker");
            // The licence link is clicked first, and Night is then confirmed from the built-in
            // list.
            string output = Host.Run(data, OnNewLevel(new[] { "click " + Panel + "linkBtn", "screen" }.Concat(Choose("SelectedList", Night)).Concat(new[] { "screen" }).ToArray()));
            string[] screens = output.Split("Canvas\n");
            Assert.Contains("NameText: Night", screens[1]);
            // Each built-in track's length shows before it is played (Default's 4.5 s).
            Assert.Contains("DurationText: 00:04", screens[1]);
            // No built-in track may still show a zero duration before being played.
            Assert.DoesNotContain("DurationText: 00:00", screens[1]);
            Assert.Contains("OpenURL: https://creativecommons.org/licenses/by/4.0/", output);
            JsonNode music = LevelMusic(data);
            Assert.Equal("Night.mp3", (string)music["Name"]);
            // Built-in tracks are saved with type 1, while downloaded and imported ones are saved
            // with type 2.
            Assert.Equal(1, (int)music["AudioFileType"]);
            // After the choice, the music panel is closed.
            Assert.DoesNotContain("MusicSelectPanel(Clone)\n      SelectedToggle", screens.Last());
        }

        [Fact]
        public void TheCreditsOfATrackShowWhileThePointerIsOverItsRow()
        {
            // Clicking Morning puts the pointer over its row, and switching to the Local tab moves
            // it off.
            string output = Host.Run(AccountTests.Seed("Maker"), OnNewLevel("click " + Panel + "SelectedList/Content/" + Morning + "/HotArea", "screen",
                "click " + Panel + "LocalToggle", "screen"));
            string[] screens = output.Split("Canvas\n");
            Assert.Contains("nameText: Song: Morning.mp3", screens[1]);
            Assert.Contains("copyrightText: Music by : placeholder track (silence)", screens[1]);
            // The credits tip is hidden once the pointer has left the row.
            Assert.DoesNotContain("TipsMusic(Clone)\n      background", screens[2]);
        }

        [Fact]
        public void AnOnlineTrackFoundBySearchIsDownloadedWithAWavCopyAndSavedAsTheLevelsOwn()
        {
            string data = AccountTests.Seed("Maker");
            // The search for "sky" waits for row 9003 to appear, then confirms Skyline and opens
            // the music edit panel.
            string output = Host.Run(data, OnNewLevel(new[] { "click " + Panel + "SearchToggle", "text " + Panel + "SearchList/searchInput sky", "until " + Panel + "SearchList/Content/9003", "screen" }
                .Concat(Choose("SearchList", Skyline)).Concat(new[] { "until " + EditorTests.Bar + "EditMusicBtn(Clone)", "click " + EditorTests.Bar + "EditMusicBtn(Clone)",
                "until " + EditorTests.Bar + "MusicEditPanel(Clone)/Confirm", "wait 10", "screen" }).ToArray()));
            string found = output.Split("Canvas\n")[1];
            Assert.Contains("NameText: Skyline", found);
            Assert.Contains("NameText: SkyHarbor", found);
            Assert.Contains("DurationText: 00:03", found);
            Assert.DoesNotContain("NameText: Ocean", found);
            Assert.Contains("uploader: Mira", found);
            // The cache files are named by the MD5 of the server's MP3.
            string md5 = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(File.ReadAllBytes(Path.Combine(Host.Root, "Assets", "Server", "music", "Skyline.mp3")))).ToLowerInvariant();
            string cache = Path.Combine(data, "persistent", "temp", "audio");
            Assert.True(File.Exists(Path.Combine(cache, md5 + ".mp3")));
            byte[] wav = File.ReadAllBytes(Path.Combine(cache, md5 + ".wav"));
            // A standard WAV header has "RIFF" at byte 0 and "WAVE" at byte 8.
            Assert.Equal("RIFFWAVE", System.Text.Encoding.ASCII.GetString(wav, 0, 4) + System.Text.Encoding.ASCII.GetString(wav, 8, 4));
            // Offset 40 holds the data size: 90 × 1152 × 2 = 207360 bytes.
            Assert.Equal(90 * 1152 * 2, BitConverter.ToInt32(wav, 40));
            // The music edit panel shows the file's own 3.24 s.
            Assert.Contains("DescLabel: 00:03", output.Split("Canvas\n")[2]);
            JsonNode music = LevelMusic(data);
            Assert.Equal("Skyline.mp3", (string)music["Name"]);
            Assert.Equal(2, (int)music["AudioFileType"]);
            // The chosen online track is also copied into the account's own audio folder.
            Assert.True(File.Exists(Path.Combine(UserAudio(data), md5 + ".mp3")));
        }

        [Fact]
        public void FavouritesOfABuiltInAndAnOnlineTrackAreKeptByTheServerAndOneIsChosenFromTheirList()
        {
            string data = AccountTests.Seed("Maker");
            // Morning is favourited from the built-in list and Ocean from the player list. Ocean
            // is then chosen from the favourites list.
            string output = Host.Run(data, OnNewLevel(new[] { "click " + Panel + "SelectedList/Content/" + Morning + "/favoriteToggle", "screen",
                "click " + Panel + "PlayerToggle", "until " + Panel + "PlayerList/Content/" + Ocean, "click " + Panel + "PlayerList/Content/" + Ocean + "/favoriteToggle",
                "click " + Panel + "FavoriteToggle", "until " + Panel + "FavoriteList/Content/" + Ocean, "screen" }.Concat(Choose("FavoriteList", Ocean)).ToArray()));
            string[] screens = output.Split("Canvas\n");
            Assert.Contains("Text: Added to favourites", screens[1]);
            // Only the part of the dump from the favourites list onward is searched.
            string favourites = screens[2].Substring(screens[2].IndexOf("FavoriteList"));
            Assert.Contains("NameText: Morning", favourites);
            Assert.Contains("NameText: Ocean", favourites);
            JsonNode kept = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server", "music.json")))["10000001"];
            // Favourites are kept in the order added, each as resId and type: Morning's id with
            // type 1, then Ocean with type 0.
            Assert.Equal(new[] { long.Parse(Morning) + ":1", Ocean + ":0" }, kept.AsArray().Select(f => (long)f["resId"] + ":" + (int)f["type"]));
            Assert.Equal("Ocean.mp3", (string)LevelMusic(data)["Name"]);
        }

        /// <summary>A music file outside the game, as a player has one to import.</summary>
        static string SongFile(string data)
        {
            string file = Path.Combine(data, "my files", "song.mp3");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Uses a copy of the server's SkyHarbor.mp3 so its MD5 is known.
            File.Copy(Path.Combine(Host.Root, "Assets", "Server", "music", "SkyHarbor.mp3"), file);
            return file;
        }

        internal static string[] Import(string file, string name)
        {
            const string Import = Panel + "LocalList/ImportMusic/";
            // The "dialog" line answers the file picker with the path. linkBtn opens the agreement
            // page, and the final wait holds for the success alert.
            return new[] { "click " + Panel + "LocalToggle", "click " + Panel + "LocalList/Choose", "dialog " + file, "click " + Import + "SelectBtn",
                "until " + Import + "nameView/okBtn", "click " + Import + "nameView/linkBtn", "text " + Import + "nameView/input " + name, "click " + Import + "nameView/okBtn",
                "until Canvas/LayerAlert/Alert(Clone)/ReturnBtn 300", "screen", "click Canvas/LayerAlert/Alert(Clone)/ReturnBtn" };
        }

        [Fact]
        public void AMusicFilePickedInTheDialogIsImportedUnderTheTypedNameAndChosenForTheLevel()
        {
            string data = AccountTests.Seed("Maker");
            string file = SongFile(data);
            string md5 = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(File.ReadAllBytes(file))).ToLowerInvariant();
            string row = Panel + "LocalList/Content/-" + UgcCore.Utils.CRC32.GetCRC32("Harbor Walk.mp3_" + md5) + "/";
            // First refused with the agreement unticked, which shows its tips.
            string[] import = Import(file, "Harbor Walk");
            const string Name = Panel + "LocalList/ImportMusic/nameView/";
            // Untick the agreement, try OK to get the refusal tip, dump the screen, and tick it
            // again.
            string[] refused = { "click " + Name + "toggle", "click " + Name + "okBtn", "screen", "click " + Name + "toggle" };
            // Take(5) stops after the wait for the name view's OK button, so the refusal runs
            // before the link is clicked and the name is typed.
            string output = Host.Run(data, OnNewLevel(import.Take(5).Concat(refused).Concat(import.Skip(5)).Concat(new[] { "screen", "click " + row + "ConfirmBtn", "wait 10" }).ToArray()));
            string[] screens = output.Split("Canvas\n");
            // Dump 1 is the refusal, dump 2 the import alert from Import, and dump 3 the local
            // list after import.
            Assert.Contains("tips\n              Text: Please agree to the user agreement first\n", screens[1]);
            Assert.Contains("Message: The music was imported", screens[2]);
            Assert.Contains("NameText: Harbor Walk", screens[3]);
            Assert.Contains("OpenURL: http://127.0.0.1:18090/files/help/agreement?language=en", output);
            Assert.Equal(new[] { 200 }, Host.OpenedPages(output));
            JsonNode index = JsonNode.Parse(File.ReadAllText(Path.Combine(UserAudio(data), "audio_info.info")));
            JsonNode imported = Assert.Single(index.AsObject()).Value;
            // The stored name is the typed name plus the picked file's extension.
            Assert.Equal("Harbor Walk.mp3", (string)imported["Name"]);
            Assert.True(File.Exists(Path.Combine(UserAudio(data), md5 + ".mp3")));
            Assert.Equal("Harbor Walk.mp3", (string)LevelMusic(data)["Name"]);
            Assert.Equal(2, (int)LevelMusic(data)["AudioFileType"]);
        }

        [Fact]
        public void AnImportedWavShowsItsLengthOnItsRowAndTheLevelKeepsIt()
        {
            string data = AccountTests.Seed("Maker");
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(data, "my files")).FullName, "steps.wav");
            // 25 s of 16-bit mono silence at 8 kHz: 16000 bytes a second
            using (var wav = new BinaryWriter(File.Create(file)))
            {
                // The RIFF size is 36 + data. The format fields are PCM, 1 channel, 8000 Hz, 16000
                // bytes a second, a block of 2 and 16 bits.
                wav.Write("RIFF".ToCharArray()); wav.Write(36 + 400000); wav.Write("WAVEfmt ".ToCharArray()); wav.Write(16);
                wav.Write((short)1); wav.Write((short)1); wav.Write(8000); wav.Write(16000); wav.Write((short)2); wav.Write((short)16);
                // 400000 data bytes ÷ 16000 bytes a second = 25 s.
                wav.Write("data".ToCharArray()); wav.Write(400000); wav.Write(new byte[400000]);
            }
            string md5 = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(File.ReadAllBytes(file))).ToLowerInvariant();
            string row = Panel + "LocalList/Content/-" + UgcCore.Utils.CRC32.GetCRC32("Steps.wav_" + md5) + "/";
            string output = Host.Run(data, OnNewLevel(Import(file, "Steps").Concat(new[] { "click " + row + "ConfirmBtn", "wait 10" }).ToArray()));
            Assert.Contains("DurationText: 00:25", output);
            // Length is stored in milliseconds: 25 s gives 25000.
            Assert.Equal(25000, (int)LevelMusic(data)["Length"]);
        }

        [Fact]
        public void AnImportedTrackIsDeletedWithItsFileAfterTheConfirm()
        {
            string data = AccountTests.Seed("Maker");
            string file = SongFile(data);
            string md5 = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(File.ReadAllBytes(file))).ToLowerInvariant();
            string row = Panel + "LocalList/Content/-" + UgcCore.Utils.CRC32.GetCRC32("Harbor Walk.mp3_" + md5) + "/";
            string output = Host.Run(data, OnNewLevel(Import(file, "Harbor Walk").Concat(new[] { "click " + row + "Delete", "screen",
                "click Canvas/LayerAlert/Alert(Clone)/OkBtn", "wait 5", "screen" }).ToArray()));
            string[] screens = output.Split("Canvas\n");
            // Dump 1 comes from Import, so dump 2 is the delete confirmation.
            Assert.Contains("Alert(Clone)", screens[2]);
            Assert.DoesNotContain("NameText: Harbor Walk", screens[3]);
            Assert.False(File.Exists(Path.Combine(UserAudio(data), md5 + ".mp3")));
            // The audio index is left as an empty object, not removed.
            Assert.Empty(JsonNode.Parse(File.ReadAllText(Path.Combine(UserAudio(data), "audio_info.info"))).AsObject());
        }
    }
}
