/*
 * Shared helpers for the player-level tests. Reset clears the player loop and the static state
 * outside it, and Config builds a small known GameApplicationConfig that Start feeds to a new
 * GameApplication. Run and RunUntil advance frames and fail on any exception or error logged since
 * the last Reset. Every Debug log is captured by the static constructor into s_Errors. TempRoots
 * points the application's data and asset roots at a per-test temp folder and restores them on
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UgcCore.CameraCore;
using UgcCore.GameApplicationCore;
using UgcCore.GestureExecutor;
using UgcCore.ObjectCore.Layer;
using UgcCore.ResourcesCore;
using UgcCore.StageCore;
using UgcCore.StageCore.Gizmos.Data;
using UgcCore.StageCore.StageGizmos.Data;
using UgcCore.TimerCore;
using UgcCore.UICore;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    static class Apps
    {
        /// <summary>
        /// Errors and exceptions logged through Debug, gathered across frames. Only Reset empties
        /// the list, so once an error is logged every later Run fails until the next Reset.
        /// </summary>
        static readonly List<string> s_Errors = new List<string>();

        /// <summary>
        /// Subscribes once per process, on first use of Apps. Other log types are ignored.
        /// </summary>
        static Apps() { Debug.Logged += (text, trace, type) => { if (type == LogType.Exception || type == LogType.Error) lock (s_Errors) s_Errors.Add(text); }; }

        /// <summary>PlayerLoop.Reset() plus the statics 002 keeps outside the player (Timer's lists, the touch filter).</summary>
        public static void Reset()
        {
            PlayerLoop.Reset();
            foreach (string name in new[] { "Update", "FixedUpdate" })
                typeof(Timer).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, (Action<float>)(_ => { }));
            FingerGestures.GlobalTouchFilter = null;
            // Cleared last, so the next test starts with no errors left from earlier tests.
            lock (s_Errors) s_Errors.Clear();
        }

        /// <summary>View 10 high (level 2 = size 5) at 16:9; stage 100 x 20 cells; layers 0 "Front", 1 "Back" and a
        /// duplicate 1; object source 1 is 2 x 2.</summary>
        public static GameApplicationConfig Config()
        {
            return new GameApplicationConfig
            {
                GameCameraConfigData = new GameCameraConfig { ZoomSizeList = new[] { 3f, 5f, 8f }, CurrentLevel = 2 },
                UiCanvasConfigData = new UICanvasConfig { UILayerDataList = new List<UILayerData> { new UILayerData { Name = "Main" } }, CanvasSize = new Vector2(1280, 720) },
                StageConfigData = new StageConfig
                {
                    LayerDatas = new[]
                    {
                        new ObjectLayerData { Index = 1, Name = "Back", Depth = 20 }, new ObjectLayerData { Name = "Front", Depth = 10 },
                        new ObjectLayerData { Index = 1, Name = "Again", Depth = 5 },
                    },
                    LineShader = Shader.Find("Line"), FillShader = Shader.Find("Fill"), RowCount = 20,
                    DefaultColumnCount = 100, ViewArea = new Rect(-2, 0, 100, 20), StageLeftPad = 2, StageBottomPad = 1,
                },
                RefGridConfigData = new RefGridConfig(),
                MusicPlayProgressBarConfig = new MusicPlayProgressBarConfigData(),
                GameResourceConfigData = new GameResourceConfig
                {
                    UiResourceData = new Dictionary<int, UIResourceItemData>(),
                    ObjectResourceData = new Dictionary<int, ObjectResourceItemData> { { 1, new ObjectResourceItemData { Path = "obj/block", Width = 2, Height = 2 } } },
                },
            };
        }

        public static GameApplication Start(GameApplicationConfig config = null, GameApplicationInfo info = null)
        {
            // Either argument may be null; a default info and Config() are used instead.
            var app = new GameApplication(info ?? new GameApplicationInfo());
            app.InitConfig(config ?? Config());
            return app;
        }

        /// <summary>Runs frames; fails if the frame loop swallowed an exception or an error was logged.</summary>
        public static void Run(int frames = 1)
        {
            for (int i = 0; i < frames; i++) PlayerLoop.Frame();
            // Checked after all frames, so an error in any of them fails the call.
            lock (s_Errors) Assert.Empty(s_Errors);
        }

        public static void RunUntil(Func<bool> done, int maxFrames = 500)
        {
            // done is checked before each frame, and 2 ms sleeps pass between frames. If done is
            // still false after maxFrames, the final assert fails.
            for (int i = 0; i < maxFrames && !done(); i++) { Run(); System.Threading.Thread.Sleep(2); }
            Assert.True(done());
        }

        public static void Write(string path, string text)
        {
            // Creates missing parent folders, since TempRoots never creates its folders.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// name and components are inserted verbatim, so they must already form valid JSON;
        /// components is a comma-separated list of objects.
        /// </summary>
        public static string Prefab(string name, string components = "") => "{\"name\": \"" + name + "\", \"rect\": {}, \"components\": [" + components + "]}";
    }

    /// <summary>Points Application.DataRoot and AssetsRoot at a fresh temp folder for one test.</summary>
    sealed class TempRoots : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so these hold the roots in place
        /// before this instance replaces them.
        /// </summary>
        readonly string m_Data = Application.DataRoot, m_Assets = Application.AssetsRoot;
        /// <summary>
        /// A unique name per instance; the folder itself is not created here.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        public TempRoots()
        {
            Application.DataRoot = Path.Combine(Dir, "data");
            Application.AssetsRoot = Path.Combine(Dir, "Assets");
        }

        /// <summary>
        /// Writes to Assets/Resources/&lt;path&gt;.prefab under the temporary assets root.
        /// </summary>
        public void Resource(string path, string json) => Apps.Write(Path.Combine(Application.AssetsRoot, "Resources", path + ".prefab"), json);

        public void Dispose()
        {
            Application.DataRoot = m_Data;
            Application.AssetsRoot = m_Assets;
            // An IOException while deleting is ignored, so cleanup never fails a test.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
