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
        public static float time { get { return _inFixed ? _fixedTime : _time; } }
        public static float unscaledTime { get { return _unscaled; } }
        /// <summary>
        /// Gives the same virtual unscaled time as unscaledTime, advanced only by Advance, not the
        /// wall-clock seconds Unity reports.
        /// </summary>
        public static float realtimeSinceStartup { get { return _unscaled; } }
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
        /// <summary>
        /// Always false here, while Unity gives true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }
        static void Write(string kind, object message)
        {
            if (Player.Log != null) Player.Log.WriteLine(kind + message);
        }
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("warning: ", message); }
        public static void LogError(object message) { Player.Errors.Add(Convert.ToString(message)); Write("error: ", message); }
        /// <summary>
        /// Does nothing, whereas Unity pauses the editor.
        /// </summary>
        public static void Break() { }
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

    public static class Application
    {
        /// <summary>The device language; the host may set another one.</summary>
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        /// <summary>
        /// Always Linux player, whatever the host runs on, unlike Unity, which reports the real
        /// platform.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static int targetFrameRate { get; set; }
        public static string persistentDataPath { get { return Player.persistentDataPath; } }
        public static string bundleIdentifier { get { return "com.example.game"; } }
        public static string identifier { get { return bundleIdentifier; } }
        /// <summary>Nothing is opened.</summary>
        public static void OpenURL(string url) { }
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Built from the machine and user names, so it is the same for each user on a machine,
        /// unlike Unity's per-device identifier.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.MachineName + "-" + Environment.UserName; } }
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
        /// <summary>
        /// Each set writes the whole file at once, whereas Unity writes only on Save or on quit.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        public static void Save() { System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Values)); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v; return Values.TryGetValue(key, out v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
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
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static Scene active = new Scene("");
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() { return active; }
        /// <summary>Loads at the start of the next frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) { Player.RequestScene(sceneName); }
        internal static void RaiseLoaded() { if (sceneLoaded != null) sceneLoaded(active, LoadSceneMode.Single); }
    }
}

namespace UnityEngine.Serialization
{
    // The game names this namespace in a using.
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { }
}
