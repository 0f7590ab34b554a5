// Stand-in for Unity's runtime statics: Time (virtual, 1/60 s a frame), Debug, Application, Screen,
// SystemInfo, PlayerPrefs (a file in the persistent data folder), SceneManager and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        static float _time, _unscaled, _fixedTime;
        static bool _inFixed;
        static float _timeScale = 1f;
        public static int frameCount { get; private set; }
        public static float timeScale { get { return _timeScale; } set { _timeScale = Math.Max(0f, value); } }
        public static float fixedDeltaTime { get; set; }
        public static float maximumDeltaTime { get; set; }
        public static float deltaTime { get { return _inFixed ? fixedDeltaTime : Player.FrameTime * _timeScale; } }
        public static float unscaledDeltaTime { get { return Player.FrameTime; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float time { get { return _inFixed ? _fixedTime : _time; } }
        public static float fixedTime { get { return _fixedTime; } }
        public static float unscaledTime { get { return _unscaled; } }
        public static float realtimeSinceStartup { get { return _unscaled; } }
        public static float timeSinceLevelLoad { get { return _time; } }
        internal static float fixedTimeInternal { get { return _fixedTime; } }

        static Time() { Reset(); }
        internal static void Reset()
        {
            _time = _unscaled = _fixedTime = 0f; frameCount = 0; _timeScale = 1f; fixedDeltaTime = 0.02f; maximumDeltaTime = 0.3333333f;
        }
        internal static void Advance() { frameCount++; _time += Player.FrameTime * _timeScale; _unscaled += Player.FrameTime; }
        internal static void BeginFixed() { _fixedTime += fixedDeltaTime; _inFixed = true; }
        internal static void EndFixed() { _inFixed = false; }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }
        public static bool developerConsoleVisible { get; set; }
        static void Write(string kind, object message)
        {
            if (Player.Log != null) Player.Log.WriteLine(kind + message);
        }
        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("warning: ", message); }
        public static void LogError(object message) { Player.Errors.Add(Convert.ToString(message)); Write("error: ", message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception e) { Player.ReportException(e); }
        public static void Break() { }
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError(message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
        LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 19, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>The device language; the host may set another one.</summary>
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; }
        public static string persistentDataPath { get { return Player.persistentDataPath; } }
        public static string dataPath { get { return AppDomain.CurrentDomain.BaseDirectory; } }
        public static string temporaryCachePath { get { return Path.GetTempPath(); } }
        public static string version { get { return "1.0"; } }
        public static string bundleIdentifier { get { return "com.example.game"; } }
        public static string identifier { get { return bundleIdentifier; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }
        public static bool runInBackground { get; set; }
        /// <summary>The last address handed to OpenURL; nothing is opened.</summary>
        public static string lastOpenedURL;
        public static void OpenURL(string url) { lastOpenedURL = url; }
        public static void Quit() { Player.QuitRequested = true; }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
        public static float dpi { get { return 326f; } }
        public static ScreenOrientation orientation { get; set; }
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Environment.MachineName + "-" + Environment.UserName; } }
        public static string deviceModel { get { return "Headless"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int processorFrequency { get { return 2000; } }
        public static int systemMemorySize { get { return 4096; } }
        public static int graphicsMemorySize { get { return 1024; } }
        public static bool supportsRenderTextures { get { return true; } }
    }

    /// <summary>Keeps its values in PlayerPrefs.json under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _values;
        static string File { get { return Path.Combine(Player.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Reload() { _values = null; }
        static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                    _values = System.IO.File.Exists(File)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                return _values;
            }
        }
        static void Set(string key, object value) { Values[key] = value; Save(); }
        public static void Save() { System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Values)); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v; return Values.TryGetValue(key, out v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            object v; return Values.TryGetValue(key, out v) && (v is double || v is float) ? Convert.ToSingle(v) : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type a, Type b) { m_Type0 = a; m_Type1 = b; }
        public RequireComponent(Type a, Type b, Type c) { m_Type0 = a; m_Type1 = b; m_Type2 = c; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string _name;
        public Scene(string name) { _name = name; buildIndex = -1; }
        public string name { get { return _name ?? ""; } }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get { return true; } }
        public bool IsValid() { return _name != null; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static Scene active = new Scene("");
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() { return active; }
        /// <summary>Loads at the start of the next frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) { Player.RequestScene(sceneName); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Player.RequestScene(sceneName); }
        public static void LoadScene(int index) { Player.RequestScene(Player.BuildScenes[index]); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { Player.RequestScene(sceneName); return new AsyncOperation(); }
        internal static void RaiseLoaded() { if (sceneLoaded != null) sceneLoaded(active, LoadSceneMode.Single); }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
        public string oldName { get; private set; }
    }
}
