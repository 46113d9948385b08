/*
 * Tests the editor's music panel through the host using a synthetic minute-long MP3. Minute writes
 * the file into the data folder, and MinuteRow derives the music panel's row for it from the
 * file's hash, so MinuteRow needs the file Minute wrote. Each test imports the file as "Minute",
 * picks that row, and then scripts trimming, beat recording, clearing or preview. Results come
 * from the saved level's info.uli and data.uld and from the screen dumps printed by "screen"
 * lines.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    /// <summary>The editor's music editing on a level whose music is an imported minute-long track, through the host.</summary>
    [Collection("Player")]
    public class MusicEditTests
    {
        /// <summary>
        /// The music edit panel's path prefix. The beat panel uses a separate Taps prefix under
        /// LayerWindow.
        /// </summary>
        const string Edit = "Canvas/LayerMain/MusicEditPanel(Clone)/";

        /// <summary>A minute of silence as an MP3 file: MPEG-1 layer III frames of 32 kbit/s at 44.1 kHz, mono, with empty side information.</summary>
        /// <summary>The music panel's row of the minute-long track imported as "Minute".</summary>
        internal static string MinuteRow(string file)
        {
            // The row name depends on the file's contents: a lowercase hex MD5 of its bytes,
            // appended after "Minute.mp3_" and passed to CRC32. The row is named with a minus sign
            // followed by that CRC.
            string md5 = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(File.ReadAllBytes(file))).ToLowerInvariant();
            return MusicTests.Panel + "LocalList/Content/-" + UgcCore.Utils.CRC32.GetCRC32("Minute.mp3_" + md5) + "/";
        }

        internal static string Minute(string data)
        {
            // Placed under the data folder, so each test's file is separate and lives with that
            // run's data.
            string file = Path.Combine(data, "my files", "minute.mp3");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            byte[] frame = new byte[104];
            frame[0] = 0xFF; frame[1] = 0xFB; frame[2] = 0x10; frame[3] = 0xC4;
            // Repeats one 104-byte frame Ceiling(60 * 44100 / 1152.0) times. 2296.875 rounds up to
            // 2297 frames, which makes 238,888 bytes.
            File.WriteAllBytes(file, Enumerable.Range(0, (int)Math.Ceiling(60 * 44100 / 1152.0)).SelectMany(i => frame).ToArray());
            return file;
        }

        [Fact]
        public void TheStartOfTheLevelsMusicIsTrimmedOnTheWaveformAndSaved()
        {
            string data = AccountTests.Seed("Maker");
            string file = Minute(data);
            // Computed from the file just written, since the row name depends on its bytes.
            string row = MinuteRow(file);
            // The waveform is pressed at x 660 and dragged 100 pixels right to x 760, at the same
            // height, before the edit is confirmed and the level saved.
            string output = Host.Run(data, MusicTests.OnNewLevel(MusicTests.Import(file, "Minute").Concat(new[] { "click " + row + "ConfirmBtn",
                "until " + EditorTests.Bar + "EditMusicBtn(Clone)", "click " + EditorTests.Bar + "EditMusicBtn(Clone)", "until " + Edit + "Confirm", "wait 10",
                "press 660 840", "drag 760 840", "release", "screen", "click " + Edit + "Confirm", "click " + EditorTests.Bar + "Save(Clone)", "wait 5" }).ToArray()));
            JsonNode music = EditorTests.Read(Assert.Single(EditorTests.Levels(data)), "info.uli")["AudioSavedInfoData"];
            // Both times are compared within a tolerance of 1. A start of 10 and an end of 60
            // leave the 50 seconds that the label shows as 00:50.
            Assert.Equal(10f, (float)music["StartTime"], 1f);
            Assert.Equal(60f, (float)music["EndTime"], 1f);
            Assert.Contains("DescLabel: 00:50", output);
            Assert.DoesNotContain("Exception", output);
        }
    
        [Fact]
        public void BeatsTappedWhileTheMusicPlaysAndTheAudioOffsetAreSavedWithTheLevel()
        {
            string data = AccountTests.Seed("Maker");
            string file = Minute(data);
            string row = MinuteRow(file);
            // The path prefix of the beat recording panel that the music edit panel's control
            // button opens.
            const string Taps = "Canvas/LayerWindow/PCAudioControllerPanel(Clone)/";
            // 20000 is typed into the offset field before recording, and two beats are tapped 60
            // frames apart while the music plays.
            string output = Host.Run(data, MusicTests.OnNewLevel(MusicTests.Import(file, "Minute").Concat(new[] { "click " + row + "ConfirmBtn",
                "until " + EditorTests.Bar + "EditMusicBtn(Clone)", "click " + EditorTests.Bar + "EditMusicBtn(Clone)", "until " + Edit + "Confirm", "wait 10",
                "click " + Edit + "MusicControlBtn", "until " + Taps + "recordBtn", "screen", "text " + Taps + "offsetInputField 20000", "click " + Taps + "recordBtn",
                "wait 60", "click " + Taps + "recordLineBtn", "wait 60", "click " + Taps + "recordLineBtn", "screen", "click " + Taps + "recordBtn",
                "click " + Taps + "closeBtn", "click " + Edit + "Confirm", "click " + EditorTests.Bar + "Save(Clone)", "wait 5" }).ToArray()));
            JsonNode level = EditorTests.Read(Assert.Single(EditorTests.Levels(data)), "data.uld");
            float[] taps = level["AudioProcesserList"].AsArray().Select(t => (float)t).ToArray();
            Assert.Equal(2, taps.Length);
            // The two taps are 60 frames apart, so their gap must fall between 0.5 and 1.5.
            Assert.InRange(taps[1] - taps[0], 0.5f, 1.5f);
            // The typed 20000 is asserted to end as 10000, both in the saved level and in the
            // field's printed value.
            Assert.Equal(10000, (long)level["AudioTapOffset"]);
            Assert.Contains("offsetInputField: 10000", output);
            // Splitting on the Canvas line leaves the text before the first dump at index 0, so
            // index 2 is the second screen dump.
            Assert.Contains("recordBtn\n        Text: Record beats\n", output.Split("Canvas\n")[2]);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ClearingTheBeatsWhileTheyAreRecordedEndsTheRecordingAndClearsThemAndTheOffset()
        {
            string data = AccountTests.Seed("Maker");
            string file = Minute(data);
            const string Taps = "Canvas/LayerWindow/PCAudioControllerPanel(Clone)/";
            string output = Host.Run(data, MusicTests.OnNewLevel(MusicTests.Import(file, "Minute").Concat(new[] { "click " + MinuteRow(file) + "ConfirmBtn",
                "until " + EditorTests.Bar + "EditMusicBtn(Clone)", "click " + EditorTests.Bar + "EditMusicBtn(Clone)", "until " + Edit + "Confirm", "wait 10",
                "click " + Edit + "MusicControlBtn", "until " + Taps + "recordBtn", "text " + Taps + "offsetInputField 20000", "click " + Taps + "recordBtn",
                "wait 60", "click " + Taps + "recordLineBtn", "click " + Taps + "clearLineBtn", "click Canvas/LayerAlert/Alert(Clone)/OkBtn", "screen",
                "click " + Taps + "closeBtn", "click " + Edit + "Confirm", "click " + EditorTests.Bar + "Save(Clone)", "wait 5" }).ToArray()));
            JsonNode level = EditorTests.Read(Assert.Single(EditorTests.Levels(data)), "data.uld");
            // The null-conditional operator treats a missing list like an empty one, so the test
            // passes whether the cleared list is saved empty or left out.
            Assert.Empty(level["AudioProcesserList"]?.AsArray() ?? new JsonArray());
            Assert.Equal(0, (long)level["AudioTapOffset"]);
            // This run has only one screen dump, so the last piece of the split is that dump.
            Assert.Contains("recordBtn\n        Text: Record beats\n", output.Split("Canvas\n").Last());
            Assert.DoesNotContain("Exception", output);
        }
    
        [Fact]
        public void TheMusicPreviewPlaysOnTheStageWithOnlyItsButtonShownUntilItIsTurnedOff()
        {
            string data = AccountTests.Seed("Maker");
            string file = Minute(data);
            string row = MinuteRow(file);
            string output = Host.Run(data, MusicTests.OnNewLevel(MusicTests.Import(file, "Minute").Concat(new[] { "click " + row + "ConfirmBtn",
                "until " + EditorTests.Bar + "MusicBtn(Clone)", "click " + EditorTests.Bar + "MusicBtn(Clone)", "wait 60", "screen",
                "click " + EditorTests.Bar + "MusicBtn(Clone)", "wait 5", "screen" }).ToArray()));
            // The first dump, taken 60 frames into the preview, is at index ^2; the dump taken
            // after the button is pressed again is at ^1.
            string[] screens = output.Split("Canvas\n");
            Assert.Contains("MusicBtn(Clone)", screens[^2]);
            // During the preview the Save button is hidden; after it is turned off, Save is shown
            // again.
            Assert.DoesNotContain("Save(Clone)", screens[^2]);
            Assert.Contains("Save(Clone)", screens[^1]);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
