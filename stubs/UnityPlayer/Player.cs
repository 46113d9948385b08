// Stand-in for the Unity player (the host program): runs the [RuntimeInitializeOnLoadMethod] hooks, lays out the
// game's scene (a camera tagged MainCamera, "Canvas", "EventSystem", the start component), then runs the frame loop and
// turns lines of input into what a player does:
//   key <KeyCode>[+<KeyCode>…] the keys are pressed together for one frame (a chord: key LeftControl+LeftShift+Home)
//   click <object path>      a pointer click on that object through the EventSystem, as a mouse click would (the path
//                            may hold spaces: click Canvas/Dropdown List/Item 1: High); a last part "name#n" is the
//                            n-th active child of that name (clones share their name)
//   rightclick <object path> the same with the right mouse button
//   text <object path> <v>   the InputField is clicked and, if the click reaches it (selects it), v is typed into it,
//                            then the edit ends
//   wait <frames>            runs that many frames
//   until <object path> [n]  runs frames until that object is shown (at most n frames, 36000 if not given), as a
//                            player waits for a screen
//   dialog <path>            the next file dialog the game opens (Script.WindowsInteractive's) answers that file
//   screen                   prints what the screen shows: the active objects under "Canvas", with their texts
//   press <x> <y>            a finger touches the screen at that point (pixels from the lower left of the 1920x1080
//                            screen), as on the stage; Input's first touch, which the gestures read
//   drag <x> <y>             the finger moves on to that point, over ten frames
//   release                  the finger is lifted where it is (a press then a release is a tap)
//   music                    prints the audio output's track, its clock in ms, whether it plays and its volume
//   sounds                   prints each clip the game's audio sources started since the last `sounds`, with its volume
//   transform <object path>  prints that object's world position and rotation (Euler angles)
//   quit                     ends the program
// Options: --data <folder> (persistentDataPath's root; default ~/.game-player), --assets <folder> (the Assets folder;
// default the repository's), --fast (frames as fast as they run, not paced at 60 a second), --no-server (don't start
// the game's server stand-in, stubs/GameServer, on 127.0.0.1:18090 beside the game; it keeps its data under
// <data>/server and serves Assets/Server), --step <seconds> (a frame's length, 1/60 if not given). It plays as Android's
// player, the game's build target.
// Debug.Log goes to standard output.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityPlayer
{
    public class Player
    {
        /// <summary>Full name of the scene's start component.</summary>
        public const string StartComponent = "Script.Manager.Game.GameStart";
        public TextWriter Output { get; set; } = Console.Out;
        /// <summary>When set, frames run as fast as they can; otherwise they are paced at the frame step in real time.</summary>
        public bool Fast { get; set; }
        public bool Quit { get; private set; }

        /// <summary>Prepares the player: data folder, screen, a fresh engine state.</summary>
        public Player(string dataRoot)
        {
            PlayerLoop.Reset();
            Application.DataRoot = dataRoot;
            Directory.CreateDirectory(dataRoot);
            Screen.width = 1920; Screen.height = 1080;
            Application.QuitRequested += () => Quit = true;
        }

        static void RunHooks(Assembly game, params RuntimeInitializeLoadType[] types)
        {
            var hooks = game.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
                .Where(x => x.a != null && types.Contains(x.a.loadType)).ToList();
            foreach (var (m, _) in hooks)
            {
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        /// <summary>Loads the scene and runs the hooks in Unity's order.</summary>
        public void Start()
        {
            Assembly game = typeof(com.zaldenex.log.DebugLog).Assembly;
            RunHooks(game, RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
                RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad);

            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.SetActive(false);
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioListener>();
            Type bloom = AssetFiles.FindType("UnityStandardAssets.ImageEffects.Bloom");
            if (bloom != null) camera.AddComponent(bloom);
            camera.transform.position = new Vector3(0, 1, -10);

            var canvas = new GameObject("Canvas", new[] { typeof(RectTransform) }) { layer = 5 };
            canvas.SetActive(false);
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<CanvasScaler>();
            canvas.AddComponent<GraphicRaycaster>();

            var eventSystem = new GameObject("EventSystem");
            eventSystem.SetActive(false);
            eventSystem.AddComponent<EventSystem>();
            eventSystem.AddComponent<StandaloneInputModule>();

            var start = new GameObject("GameStart");
            start.SetActive(false);
            Type startType = AssetFiles.FindType(StartComponent);
            if (startType == null) throw new InvalidOperationException("The start component " + StartComponent + " is not in the build.");
            start.AddComponent(startType);

            foreach (GameObject go in new[] { camera, canvas, eventSystem, start }) go.SetActive(true);
            RunHooks(game, RuntimeInitializeLoadType.AfterSceneLoad);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count && !Quit; i++)
            {
                DateTime begin = DateTime.UtcNow;
                PlayerLoop.Frame();
                if (!Fast)
                {
                    TimeSpan left = TimeSpan.FromSeconds(PlayerLoop.FrameStep) - (DateTime.UtcNow - begin);
                    if (left > TimeSpan.Zero) Thread.Sleep(left);
                }
            }
        }

        static GameObject FindPath(string path)
        {
            int hash = path.LastIndexOf('#'), slash = path.LastIndexOf('/');
            GameObject go = hash > slash && slash > 0 ? GameObject.Find(path.Substring(0, slash))?.transform.Cast<Transform>()
                    .Where(t => t.name == path.Substring(slash + 1, hash - slash - 1) && t.gameObject.activeInHierarchy)
                    .Skip(int.Parse(path.Substring(hash + 1)) - 1).FirstOrDefault()?.gameObject
                : GameObject.Find(path);
            if (go == null) throw new ArgumentException("no active object at " + path);
            return go;
        }

        /// <summary>Carries out one line of input.</summary>
        public void Command(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return;
            try
            {
                switch (parts[0])
                {
                    case "key":
                        var keys = parts[1].Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray();
                        foreach (KeyCode key in keys) Input.Press(key);
                        Frames(1);
                        foreach (KeyCode key in keys) Input.Release(key);
                        Frames(1);
                        break;
                    case "click":
                        Click(FindPath(line.Trim().Substring(parts[0].Length).Trim()));
                        break;
                    case "rightclick":
                        Click(FindPath(line.Trim().Substring(parts[0].Length).Trim()), KeyCode.Mouse1);
                        break;
                    case "text":
                        GameObject field = FindPath(parts[1]);
                        InputField input = field.GetComponent<InputField>();
                        if (input == null) throw new ArgumentException(parts[1] + " is no InputField");
                        Click(field);
                        if (EventSystem.current.currentSelectedGameObject == field) input.TypeAndSubmit(parts.Length > 2 ? parts[2] : "");
                        Frames(1);
                        break;
                    case "wait":
                        Frames(int.Parse(parts[1]));
                        break;
                    case "until":
                        // "until <path>: <text>" runs until the object shows that text (as screen prints it).
                        string wanted = parts[1].EndsWith(":") ? (parts.Length > 2 ? parts[2] : "") : null, path = parts[1].TrimEnd(':');
                        int most = parts.Length > 2 && wanted == null ? int.Parse(parts[2]) : 36000;
                        for (int i = 0; !(GameObject.Find(path) is GameObject found && (wanted == null || Shown(found.transform) == wanted)); i++)
                        {
                            if (i == most || Quit) { Output.WriteLine("until: " + parts[1] + " not shown after " + i + " frames"); break; }
                            Frames(1);
                        }
                        break;
                    case "dialog":
                        Script.WindowsInteractive.Comdlg32.NextFile = line.Trim().Substring(parts[0].Length).Trim();
                        break;
                    case "press":
                        Touch(Point(parts), TouchPhase.Began); Touch(Point(parts), TouchPhase.Stationary);
                        break;
                    case "drag":
                        Vector2 from = Input.mousePosition, to = Point(parts);
                        for (int i = 1; i <= 10; i++) Touch(Vector2.Lerp(from, to, i / 10f), TouchPhase.Moved);
                        Touch(to, TouchPhase.Stationary);
                        break;
                    case "release":
                        Touch(Input.mousePosition, TouchPhase.Ended);
                        Input.SetTouches(new Touch[0]); Frames(1);
                        break;
                    case "screen":
                        PrintScreen(GameObject.Find("Canvas").transform, "");
                        break;
                    case "music":
                        Output.WriteLine("music: " + AndroidMusic.State());
                        break;
                    case "sounds":
                        foreach (string started in AudioSource.TakeStarted()) Output.WriteLine("sound: " + started);
                        break;
                    case "transform":
                        Transform shown = FindPath(parts[1]).transform;
                        Output.WriteLine("transform " + parts[1] + ": position " + shown.position + " rotation " + shown.eulerAngles);
                        break;
                    case "quit":
                        Quit = true;
                        break;
                    default:
                        Output.WriteLine("unknown command: " + parts[0]);
                        break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
            {
                Output.WriteLine("command failed: " + line + ": " + e.Message);
            }
        }

        /// <summary>The host's display: one line an active object, with the text it shows.</summary>
        void PrintScreen(Transform t, string indent)
        {
            if (!t.gameObject.activeSelf) return;
            string shown = Shown(t);
            Output.WriteLine(indent + t.name + (string.IsNullOrEmpty(shown) ? "" : ": " + shown));
            foreach (Transform child in t) PrintScreen(child, indent + "  ");
        }

        /// <summary>The text an object shows on the host's display, on one line.</summary>
        static string Shown(Transform t)
        {
            return (t.GetComponent<InputField>()?.text ?? t.GetComponent<Text>()?.text)?.Replace("\n", " ");
        }

        /// <summary>One frame of the first finger touching the screen at that point.</summary>
        void Touch(Vector2 at, TouchPhase phase)
        {
            Vector2 last = Input.mousePosition;
            Input.mousePosition = at;
            Input.SetTouches(new[] { new Touch { fingerId = 0, position = at, deltaPosition = phase == TouchPhase.Began ? Vector2.zero : at - last, phase = phase, tapCount = 1, deltaTime = PlayerLoop.FrameStep } });
            Frames(1);
        }

        static Vector3 Point(string[] parts)
        {
            string[] xy = (parts[1] + " " + (parts.Length > 2 ? parts[2] : "")).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return new Vector3(float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture), 0f);
        }

        /// <summary>Moves the mouse over the object's centre and presses and releases that button (the left one if none is named).</summary>
        void Click(GameObject go, KeyCode button = KeyCode.Mouse0)
        {
            Vector3 centre = go.transform is RectTransform rt ? rt.TransformPoint(rt.rect.center) : go.transform.position;
            Input.mousePosition = new Vector3(centre.x, centre.y, 0f);
            Frames(1);
            Input.Press(button); Frames(1);
            Input.Release(button); Frames(1);
        }

        /// <summary>Runs the player: the scene, then frames, carrying out each line of input as it comes; ends at quit or at the end of input.</summary>
        public void Run(TextReader input)
        {
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string l;
                while ((l = input.ReadLine()) != null) lines.Add(l);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();
            Start();
            while (!Quit)
            {
                if (lines.TryTake(out string line)) Command(line);
                else if (lines.IsCompleted) break;
                else Frames(1);
            }
            PlayerLoop.ApplicationQuit();
        }

        /// <summary>Starts the game's server stand-in on the port the settings file names, unless one already answers there.</summary>
        public static GameServerStub.GameServer StartServer(string dataRoot)
        {
            var server = new GameServerStub.GameServer(ServerPort, Path.Combine(dataRoot, "server"), Path.Combine(Application.AssetsRoot, "Server"));
            try { server.Start(); return server; }
            catch (System.Net.HttpListenerException e) { Console.WriteLine("server stand-in not started (" + e.Message + "): using the one on port " + ServerPort); return null; }
        }

        public const int ServerPort = 18090;

        public static int Main(string[] args)
        {
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-player");
            var player = default(Player);
            bool fast = false, server = true;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--assets" && i + 1 < args.Length) Application.AssetsRoot = Path.GetFullPath(args[++i]);
                else if (args[i] == "--fast") fast = true;
                else if (args[i] == "--no-server") server = false;
                else if (args[i] == "--step" && i + 1 < args.Length) PlayerLoop.FrameStep = float.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture);
            }
            Debug.Output = Console.Out;
            // The game is built for Android (Game.csproj defines UNITY_ANDROID), so the player is Android's.
            Application.platform = RuntimePlatform.Android;
            player = new Player(Path.GetFullPath(data)) { Fast = fast };
            GameServerStub.GameServer stand_in = server ? StartServer(Path.GetFullPath(data)) : null;
            player.Run(Console.In);
            stand_in?.Stop();
            return 0;
        }
    }
}
