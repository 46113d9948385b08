/*
 * Builds a silent WAV file in a temp folder and drives AppAudio through a failed load and a
 * successful one. Playback of a short segment is then checked with and without looping, counting
 * end events over 20 frames. The two theory cases differ only in loop and the expected end count.
 * The volume is checked for clamping at the end.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    [Collection("Player")]
    public class AudioTests
    {
        // A silent 1 s clip whose segment 0..0.1 s ends every 6 frames: it stops, or restarts when looping.
        [Theory]
        [InlineData(false, 1)]
        [InlineData(true, 3)]
        public void LoadedClipPlaysItsSegmentThenStopsOrLoops(bool loop, int ends)
        {
            Apps.Reset();
            using var roots = new TempRoots();
            // TempRoots does not create its folder, so it is created here before the file.
            var wav = new BinaryWriter(File.Create(Path.Combine(Directory.CreateDirectory(roots.Dir).FullName, "a.wav")));
            // A standard PCM header: format 1, one channel, 1000 samples a second, 2000 bytes a
            // second, 2-byte frames of 16 bits. The RIFF size 2036 is 36 header bytes plus 2000
            // data bytes.
            wav.Write("RIFF".ToCharArray()); wav.Write(2036); wav.Write("WAVEfmt ".ToCharArray()); wav.Write(16);
            wav.Write((short)1); wav.Write((short)1); wav.Write(1000); wav.Write(2000); wav.Write((short)2); wav.Write((short)16);
            // 2000 zero bytes are 1000 silent samples, so the clip lasts exactly 1 s, as the
            // length check below expects.
            wav.Write("data".ToCharArray()); wav.Write(2000); wav.Write(new byte[2000]);
            wav.Dispose();
            // Audio asks for "file:///" + path, which the stand-in reads as a UNC path when the path starts with "/".
            string folder = roots.Dir.TrimStart('/');
            var audio = Apps.Start().AppAudio;
            string loaded = null;
            int ended = 0;
            audio.AudioLoaded += name => loaded = name;
            audio.AudioPlayEndEvent += () => ended++;

            // A missing file still raises AudioLoaded, with an empty name, and afterwards there is
            // nothing to play.
            audio.LoadAudio("none.wav", folder);
            Apps.RunUntil(() => loaded != null);
            Assert.Equal("", loaded);
            Assert.False(audio.PlayLoadedAudio());
            loaded = null;
            audio.LoadAudio("a.wav", folder);
            Apps.RunUntil(() => loaded != null);
            Assert.Equal("a.wav", loaded);
            Assert.Equal(1f, audio.GetLoadedAudioLength());
            Assert.True(audio.PlayLoadedAudio(-1f, 0.1f, loop));
            // Over 20 frames the segment ends at frames 6, 12 and 18 when looping, giving 3 ends
            // with playback still on. Without looping it ends once and stops.
            Apps.Run(20);

            Assert.Equal(loop, audio.IsPlaying());
            Assert.Equal(ends, ended);
            // A volume of 2 is read back as 1, the upper bound.
            audio.SetVolume(2);
            Assert.Equal(1f, audio.GetVolume());
        }
    }
}
