// Stand-in for the device's audio output as the Java side of the game's activity drives it (the music methods that
// Script.Mobile.MobileMusic calls on the activity: LoadMuisc, PlayCurrentMusic, PauseMusic, Restart, StopMusic,
// CurrentMusicPosition, GetCurrentMusicLength, IsPlaying, SetEndTime, SetLooping, SetVolume). No sound is made: it keeps
// the loaded track's length (read from a WAV file's header, or an MP3's frames through NLayer; 0 for a file it cannot read) and a playback clock on the
// frame loop's unscaled time, which moves while playing and stops while paused. As the Java side does, it tells the
// game through UnitySendMessage to the "mobilemusic" object: LoadedComplete(path) on the frame after a load of a file
// that is there (nothing for a missing one), and
// PlayComplete(path) when the clock reaches the end (or the end time set) of a track that doesn't loop; a looping one goes
// back to the start it was played from.
using System;
using System.IO;

namespace UnityEngine
{
    static class AndroidMusic
    {
        static string s_Path;
        static float s_Length, s_Position, s_StartedAt, s_Start, s_End, s_Volume = 1f;
        static bool s_Playing, s_Loop;

        /// <summary>Whether the activity's method is one of the music player's.</summary>
        public static bool Handles(string method)
        {
            switch (method)
            {
                case "LoadMuisc": case "PlayCurrentMusic": case "PauseMusic": case "Restart": case "StopMusic":
                case "CurrentMusicPosition": case "GetCurrentMusicLength": case "IsPlaying": case "SetEndTime":
                case "SetLooping": case "SetVolume": case "GetCurrentVolume":
                    return true;
            }
            return false;
        }

        public static object Call(string method, object[] args)
        {
            Advance();
            switch (method)
            {
                case "LoadMuisc":
                    s_Path = (string)args[0];
                    s_Length = s_Path.EndsWith(".mp3") ? Mp3Length(s_Path) : WavLength(s_Path);
                    s_Playing = false; s_Position = 0f; s_End = 0f;
                    string loaded = s_Path;
                    if (File.Exists(loaded)) PlayerLoop.Post(() => Send("LoadedComplete", loaded));
                    return null;
                case "PlayCurrentMusic":
                    s_Position = s_Start = Mathf.Clamp((int)args[0] / 1000f, 0f, s_Length);
                    s_End = (int)args[1] / 1000f;
                    if (args.Length > 2) s_Loop = (bool)args[2];
                    s_Playing = s_Path != null;
                    s_StartedAt = Time.unscaledTime;
                    return null;
                case "PauseMusic": s_Playing = false; return null;
                case "Restart": s_Playing = s_Path != null; s_StartedAt = Time.unscaledTime; return null;
                case "StopMusic": s_Playing = false; s_Position = 0f; return null;
                case "SetEndTime": s_End = (int)args[0] / 1000f; return null;
                case "SetLooping": s_Loop = (bool)args[0]; return null;
                case "SetVolume": s_Volume = Convert.ToSingle(args[0]); return null;
                case "CurrentMusicPosition": return (int)(s_Position * 1000);
                case "GetCurrentMusicLength": return (int)(s_Length * 1000);
                case "IsPlaying": return s_Playing;
                case "GetCurrentVolume": return (int)(s_Volume * 100);
            }
            return null;
        }

        /// <summary>What the host's `music` line prints: the track's file, its clock in ms, playing or paused, its volume.</summary>
        public static string State()
        {
            Advance();
            return Path.GetFileName(s_Path) + " at " + (int)(s_Position * 1000) + (s_Playing ? " playing" : " paused") + " volume " + s_Volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Moves the clock to now: to the end of the track (or its end time), then round again from the start when looping.</summary>
        static void Advance()
        {
            if (!s_Playing) return;
            s_Position += Time.unscaledTime - s_StartedAt;
            s_StartedAt = Time.unscaledTime;
            float end = s_End > 0f ? Mathf.Min(s_End, s_Length) : s_Length;
            if (s_Position < end) return;
            if (s_Loop && end > s_Start) { s_Position = s_Start + (s_Position - s_Start) % (end - s_Start); return; }
            s_Position = end;
            s_Playing = false;
            string path = s_Path;
            PlayerLoop.Post(() => Send("PlayComplete", path));
        }

        static void Send(string method, string path)
        {
            GameObject receiver = GameObject.Find("mobilemusic");
            if (receiver != null) receiver.SendMessage(method, path, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Seconds of an MP3 file, as its frames give them.</summary>
        static float Mp3Length(string path)
        {
            try { using (var mp3 = new NLayer.MpegFile(path)) return (float)mp3.Duration.TotalSeconds; }
            catch (Exception) { return 0f; }
        }

        /// <summary>Seconds of a PCM WAV file: its data size over its byte rate.</summary>
        static float WavLength(string path)
        {
            try
            {
                using (var r = new BinaryReader(File.OpenRead(path)))
                {
                    if (new string(r.ReadChars(4)) != "RIFF") return 0f;
                    r.ReadInt32();
                    if (new string(r.ReadChars(4)) != "WAVE") return 0f;
                    int byteRate = 0;
                    while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
                    {
                        string id = new string(r.ReadChars(4));
                        int size = r.ReadInt32();
                        if (id == "fmt ") { r.ReadInt64(); byteRate = r.ReadInt32(); r.BaseStream.Position += size - 12; }
                        else if (id == "data") return byteRate > 0 ? (float)size / byteRate : 0f;
                        else r.BaseStream.Position += size;
                    }
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            return 0f;
        }
    }
}
