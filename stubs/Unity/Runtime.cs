// Stand-in for the Unity engine (UnityEngine): Debug, Input (fed by the host), Screen, Application, PlayerPrefs (kept in
// a file), SystemInfo, Resources (read from Assets/Resources), JsonUtility, and the attributes the code carries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Imitates parts of UnityEngine so the game code runs without the engine. Log lines go to a
    /// TextWriter and to two log events. Input from the host is queued by Press and Release.
    /// BeginFrameEvents moves that queue into the per-frame key sets, FrameEvents turns them into
    /// IMGUI Event objects, and EndFrame clears them, so GetKeyDown answers true only between those
    /// calls. Paths and PlayerPrefs live under host-set folders, and JsonUtility runs on
    /// Newtonsoft.Json with a resolver that picks fields the way Unity's serializer does.
    /// </summary>
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>Where the log goes; the host points it at standard output.</summary>
        public static TextWriter Output { get; set; } = Console.Out;
        /// <summary>Raised for each entry, as Application.logMessageReceived is.</summary>
        public static event Action<string, string, LogType> Logged;
        /// <summary>
        /// Always true here; Unity gives true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (typeof(Debug)) Output?.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            // The stack trace passed to listeners is always empty here, where Unity passes one.
            Logged?.Invoke(text, "", type);
            Application.RaiseLog(text, "", type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context object is ignored here; Unity uses it to highlight that object in the
        /// editor.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// Draws nothing here, and neither does DrawRay; Unity draws these lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        /// <summary>
        /// Does nothing here; Unity pauses the editor.
        /// </summary>
        public static void Break() { }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Delete = 127, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Comma = 44, Minus = 45, Period = 46, Slash = 47, Semicolon = 59, Equals = 61,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2,
        JoystickButton0 = 330, Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3,
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct, Indirect, Stylus }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
        public float deltaTime { get; set; }
        public TouchType type { get; set; }
    }

    /// <summary>Input as the player's devices give it. The host feeds it through the Press/Release/SetMouse/AddTouch methods.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PendingDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PendingUp = new HashSet<KeyCode>();
        static readonly List<Touch> s_Touches = new List<Touch>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported { get { return false; } }
        public static bool mousePresent { get { return true; } }
        public static string inputString { get; set; } = "";
        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch[] touches { get { return s_Touches.ToArray(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static bool anyKey { get { return s_Held.Count > 0; } }
        public static bool anyKeyDown { get { return s_Down.Count > 0; } }
        public static Vector3 acceleration { get { return Vector3.zero; } }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        /// <summary>
        /// An unknown key name gives false here, where Unity throws an ArgumentException.
        /// </summary>
        public static bool GetKey(string name) { return TryParse(name, out KeyCode k) && GetKey(k); }
        public static bool GetKeyDown(string name) { return TryParse(name, out KeyCode k) && GetKeyDown(k); }
        public static bool GetKeyUp(string name) { return TryParse(name, out KeyCode k) && GetKeyUp(k); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static float GetAxis(string axisName) { return s_Axes.TryGetValue(axisName, out float v) ? v : 0f; }
        /// <summary>
        /// Same as GetAxis here; Unity's GetAxis applies the smoothing set in the Input Manager and
        /// GetAxisRaw does not.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        /// <summary>
        /// Always false here; Unity reads the buttons set in the Input Manager and throws for a
        /// name that is not defined.
        /// </summary>
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }
        public static void ResetInputAxes() { s_Axes.Clear(); s_Held.Clear(); }

        static bool TryParse(string name, out KeyCode key)
        {
            return Enum.TryParse(name.Replace(" ", ""), true, out key);
        }

        // The host's side.
        /// <summary>Presses a key: it is down on the next frame and held until released.</summary>
        public static void Press(KeyCode key) { s_PendingDown.Add(key); }
        /// <summary>Releases a key on the next frame.</summary>
        public static void Release(KeyCode key) { s_PendingUp.Add(key); }
        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }
        public static void SetTouches(IEnumerable<Touch> list) { s_Touches.Clear(); s_Touches.AddRange(list); }

        internal static void BeginFrameEvents()
        {
            foreach (KeyCode k in s_PendingDown) { if (s_Held.Add(k)) s_Down.Add(k); }
            foreach (KeyCode k in s_PendingUp) { if (s_Held.Remove(k)) s_Up.Add(k); }
            s_PendingDown.Clear(); s_PendingUp.Clear();
        }
        /// <summary>The IMGUI events of this frame's key and mouse changes, in the order Unity raises them.</summary>
        internal static List<Event> FrameEvents()
        {
            var mods = (GetKey(KeyCode.LeftShift) || GetKey(KeyCode.RightShift) ? EventModifiers.Shift : 0)
                | (GetKey(KeyCode.LeftControl) || GetKey(KeyCode.RightControl) ? EventModifiers.Control : 0)
                | (GetKey(KeyCode.LeftAlt) || GetKey(KeyCode.RightAlt) ? EventModifiers.Alt : 0);
            var list = new List<Event>();
            Vector2 mouse = new Vector2(mousePosition.x, Screen.height - mousePosition.y);
            foreach (KeyCode k in s_Down)
                list.Add(k >= KeyCode.Mouse0 && k <= KeyCode.Mouse2 ? new Event { type = EventType.MouseDown, button = k - KeyCode.Mouse0, mousePosition = mouse, clickCount = 1, modifiers = mods }
                    : new Event { type = EventType.KeyDown, keyCode = k, modifiers = mods });
            foreach (KeyCode k in s_Held)
                if (k >= KeyCode.Mouse0 && k <= KeyCode.Mouse2 && !s_Down.Contains(k)) list.Add(new Event { type = EventType.MouseDrag, button = k - KeyCode.Mouse0, mousePosition = mouse, modifiers = mods });
            foreach (KeyCode k in s_Up)
                list.Add(k >= KeyCode.Mouse0 && k <= KeyCode.Mouse2 ? new Event { type = EventType.MouseUp, button = k - KeyCode.Mouse0, mousePosition = mouse, modifiers = mods }
                    : new Event { type = EventType.KeyUp, keyCode = k, modifiers = mods });
            // On a touch screen the first finger comes to IMGUI as the mouse: down, drag, up.
            if (s_Touches.Count > 0 && s_Touches[0].phase != TouchPhase.Stationary)
            {
                Touch t = s_Touches[0];
                list.Add(new Event { type = t.phase == TouchPhase.Began ? EventType.MouseDown : t.phase == TouchPhase.Moved ? EventType.MouseDrag : EventType.MouseUp,
                    mousePosition = new Vector2(t.position.x, Screen.height - t.position.y), clickCount = 1, modifiers = mods });
            }
            list.Add(new Event { type = EventType.Repaint, mousePosition = mouse, modifiers = mods });
            return list;
        }

        internal static void EndFrame()
        {
            s_Down.Clear(); s_Up.Clear();
            mouseScrollDelta = Vector2.zero;
            inputString = "";
        }
        internal static void ResetState()
        {
            s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_PendingDown.Clear(); s_PendingUp.Clear(); s_Touches.Clear(); s_Axes.Clear();
            mousePosition = Vector3.zero; mouseScrollDelta = Vector2.zero;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        /// <summary>
        /// Fixed at 96 here; Unity reports the device's value.
        /// </summary>
        public static float dpi { get { return 96f; } }
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static int sleepTimeout { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, Korean = 23, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }
    public enum UserAuthorization { WebCam = 1, Microphone = 2 }
    public enum ApplicationInstallMode { Unknown, Store, DeveloperBuild, Adhoc, Enterprise, Editor }

    public static class Application
    {
        /// <summary>The folder the host gives for persistentDataPath and the cache (set before the game starts).</summary>
        public static string DataRoot { get; set; } = Path.Combine(Path.GetTempPath(), "unity-player-data");
        /// <summary>The project's Assets folder (streamingAssetsPath and Resources are under it).</summary>
        public static string AssetsRoot { get; set; } = FindAssets();
        /// <summary>Where OpenURL sends its address (the host logs it).</summary>
        public static event Action<string> UrlOpened;
        public static event Action QuitRequested;

        static string FindAssets()
        {
            for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
                if (Directory.Exists(Path.Combine(dir, "Assets")) && File.Exists(Path.Combine(dir, "Game.csproj"))) return Path.Combine(dir, "Assets");
            return Path.Combine(AppContext.BaseDirectory, "Assets");
        }

        public static string persistentDataPath { get { string p = Path.Combine(DataRoot, "persistent"); Directory.CreateDirectory(p); return p.Replace('\\', '/'); } }
        public static string temporaryCachePath { get { string p = Path.Combine(DataRoot, "cache"); Directory.CreateDirectory(p); return p.Replace('\\', '/'); } }
        public static string streamingAssetsPath { get { return Path.Combine(AssetsRoot, "StreamingAssets").Replace('\\', '/'); } }
        public static string dataPath { get { return AssetsRoot.Replace('\\', '/'); } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get { return "com.game"; } }
        public static string productName { get { return "Game"; } }
        public static string companyName { get { return "Game"; } }
        public static string unityVersion { get { return "2019.4"; } }
        /// <summary>As in Unity, the language of the system's user interface (its culture); Unknown when it names none.</summary>
        public static SystemLanguage systemLanguage { get; set; } = LanguageOf(System.Globalization.CultureInfo.CurrentUICulture);
        static SystemLanguage LanguageOf(System.Globalization.CultureInfo culture)
        {
            if (culture.TwoLetterISOLanguageName == "zh")
                return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
            return Enum.TryParse(culture.TwoLetterISOLanguageName == "iv" ? "" : culture.EnglishName.Split(' ')[0], out SystemLanguage l) ? l : SystemLanguage.Unknown;
        }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static ApplicationInstallMode installMode { get { return ApplicationInstallMode.DeveloperBuild; } }
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); UrlOpened?.Invoke(url); }
        public static void Quit() { QuitRequested?.Invoke(); }
        /// <summary>
        /// The exit code is ignored here; the host only receives QuitRequested.
        /// </summary>
        public static void Quit(int exitCode) { Quit(); }
        /// <summary>
        /// Always false here, and RequestUserAuthorization completes at once without asking the
        /// user.
        /// </summary>
        public static bool HasUserAuthorization(UserAuthorization mode) { return false; }
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { var op = new AsyncOperation(); op.Complete(); return op; }
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string c, string s, LogType t) { logMessageReceived?.Invoke(c, s, t); }
    }

    /// <summary>PlayerPrefs, kept in a JSON file under the host's data folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string FilePath { get { return Path.Combine(Application.DataRoot, "playerprefs.json"); } }
        static string s_LoadedFrom;

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null || s_LoadedFrom != FilePath)
                {
                    s_LoadedFrom = FilePath;
                    s_Values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                }
                return s_Values;
            }
        }
        /// <summary>
        /// Every Set and Delete here writes the whole file at once; Unity keeps changes in memory
        /// until Save or quit.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = (long)value; Save(); }
        public static void SetFloat(string key, float value) { Values[key] = (double)value; Save(); }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) && (v is double || v is long) ? Convert.ToSingle(v) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.DataRoot);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "stand-in-device-" + Environment.MachineName; } }
        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string processorType { get { return "CPU"; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        /// <summary>
        /// Fixed values here, as with deviceModel and processorType; Unity reports the device's
        /// real hardware.
        /// </summary>
        public static int systemMemorySize { get { return 8192; } }
        public static string graphicsDeviceName { get { return "None"; } }
        public static string graphicsDeviceVersion { get { return "None"; } }
        public static int graphicsMemorySize { get { return 0; } }
    }

    // Attributes the code carries.
    [AttributeUsage(AttributeTargets.All)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, Inherited = false)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
    public enum RuntimeInitializeLoadType { AfterSceneLoad = 0, BeforeSceneLoad = 1, AfterAssembliesLoaded = 2, BeforeSplashScreen = 3, SubsystemRegistration = 4 }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }
    public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    /// <summary>JsonUtility: public fields and [SerializeField] fields, as Unity's serializer sees them.</summary>
    public static class JsonUtility
    {
        internal sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // Unity writes a Rect as its x, y, width and height.
                if (objectType == typeof(Rect)) return new[] { "x", "y", "width", "height" }.Select(n => (MemberInfo)objectType.GetProperty(n)).ToList();
                var list = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.Name.Contains("<"))
                            list.Insert(0, f);
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    c.OnSerializingCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return c;
            }
        }
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
        };
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Creates UnityEngine.Object types as well here; Unity's FromJson throws an
            // ArgumentException for them and needs FromJsonOverwrite.
            object o = typeof(Object).IsAssignableFrom(type) ? Activator.CreateInstance(type, true) : Activator.CreateInstance(type, true);
            JsonConvert.PopulateObject(json, o, Settings);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) { JsonConvert.PopulateObject(json, objectToOverwrite, Settings); }
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>
    /// The old name is ignored here, so JsonUtility does not read a field stored under it, as
    /// Unity's serializer does.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute { public MonoPInvokeCallbackAttribute(Type type) { } }
}

// Unity namespaces the code imports with nothing used from them.
namespace UnityEngine.Assertions { }
namespace UnityEngine.Profiling { }
namespace UnityEngine.Sprites { }
namespace UnityEngine.Timeline { }
namespace UnityEngine.U2D { }
namespace UnityEngine.SocialPlatforms { }
namespace UnityEngine.iOS { }
namespace UnityEditor { }

namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12, Ignore = 11 }
    public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8 }

    /// <summary>The IMGUI event that OnGUI reads; the frame loop raises one per key or mouse change (the first finger on a touch screen as the mouse), then a Repaint.</summary>
    public sealed class Event
    {
        public static Event current { get; internal set; }
        public EventType type { get; set; }
        /// <summary>
        /// Follows type here, so it becomes Used after Use(); Unity's rawType keeps the original
        /// event type.
        /// </summary>
        public EventType rawType { get { return type; } }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; }
        public EventModifiers modifiers { get; set; }
        public bool shift { get { return (modifiers & EventModifiers.Shift) != 0; } }
        public bool control { get { return (modifiers & EventModifiers.Control) != 0; } }
        public bool alt { get { return (modifiers & EventModifiers.Alt) != 0; } }
        public bool command { get { return (modifiers & EventModifiers.Command) != 0; } }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag || type == EventType.MouseMove; } }
        public void Use() { type = EventType.Used; }
    }
}
