// The headless player: it stands in for the Unity runtime's frame loop. Besides Unity's own API, this
// class is the host-side surface (Step, scenes, input, contacts, the save folder) that example/Host and
// the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Player
    {
        public const float FrameTime = 1f / 60f;

        internal class PendingInvoke { public string method; public float due; public float rate; }
        class PendingDestroy { public Object target; public float due; }

        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<PendingDestroy> _destroys = new List<PendingDestroy>();
        static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        internal static readonly List<Action> FixedStepHooks = new List<Action>();
        internal static readonly List<Action> AfterUpdateHooks = new List<Action>();
        internal static readonly List<Action> ResetHooks = new List<Action>();
        internal static bool buildingPrefab;
        internal static int suspendAwake;
        static string _pendingScene;
        static string _persistentDataPath;

        /// <summary>Builds the start objects of a scene; the host registers it.</summary>
        public static Action<string> SceneBuilder;
        /// <summary>Scene names in build order (the index sent with OnLevelWasLoaded).</summary>
        public static List<string> BuildScenes = new List<string>();
        /// <summary>Where Debug writes; null keeps the log quiet. Errors are always kept in Errors.</summary>
        public static TextWriter Log;
        public static readonly List<string> Errors = new List<string>();
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Application.persistentDataPath; defaults to a folder under the system temp directory.</summary>
        public static string persistentDataPath
        {
            get
            {
                // The folder name holds the process id, so each process starts from a different
                // folder, unlike Unity's per-application folder, which stays the same across
                // launches.
                if (_persistentDataPath == null)
                    persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-player-" + System.Diagnostics.Process.GetCurrentProcess().Id);
                return _persistentDataPath;
            }
            set
            {
                Directory.CreateDirectory(value);
                _persistentDataPath = value;
                PlayerPrefs.Reload();
            }
        }

        /// <summary>Destroys every object and restarts time, input and the loaded scene.</summary>
        public static void Reset()
        {
            foreach (GameObject go in _objects.ToArray()) if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            _objects.Clear();
            _destroys.Clear();
            _pendingScene = null;
            SceneManager.active = new Scene("");
            Time.Reset();
            Input.Reset();
            Errors.Clear();
            Exceptions.Clear();
            foreach (Action a in ResetHooks.ToArray()) a();
            PlayerPrefs.Reload();
        }

        internal static void Register(GameObject go) { if (!go.isPrefab) _objects.Add(go); }
        internal static IEnumerable<GameObject> SceneObjects() { return _objects.Where(g => !g.destroyed).ToArray(); }
        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed).ToArray();
        }

        // ---- Host input ----

        public static void SetKey(KeyCode key, bool pressed) { Input.SetPressed("key:" + key, pressed); }
        public static void SetButton(string name, bool pressed) { Input.SetPressed(name, pressed); }
        public static void SetAxis(string name, float value) { Input.SetAxis(name, value); }
        public static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
        {
            Input.SetTouch(new Touch { fingerId = fingerId, position = position, phase = phase, tapCount = 1 });
        }

        // ---- Messages ----

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            string key = type.FullName + ":" + name + ":" + paramCount;
            MethodInfo found;
            if (_methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition)
                    .OrderBy(m => m.GetParameters().Length)
                    .FirstOrDefault(m => paramCount < 0 ? m.GetParameters().Length <= 1 : m.GetParameters().Length == paramCount);
                if (found != null) break;
            }
            _methods[key] = found;
            return found;
        }

        /// <summary>Calls a message on a component by name, as Unity does; false when it has no such method.</summary>
        internal static bool Call(Component c, string name, object arg = null)
        {
            MethodInfo m = FindMethod(c.GetType(), name, -1);
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try
            {
                object result = m.Invoke(c, args);
                var routine = result as IEnumerator;
                var mb = c as MonoBehaviour;
                if (routine != null && mb != null) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { ReportException(e.InnerException); }
            catch (ArgumentException e) { ReportException(e); }
            return true;
        }

        internal static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Errors.Add(e.ToString());
            if (Log != null) Log.WriteLine(e);
        }

        // ---- Lifecycle ----

        static void Awaken(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            Call(mb, "Awake");
            if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy && !mb.enableSent)
            {
                mb.enableSent = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void ComponentAdded(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null && suspendAwake == 0 && c.gameObject.inScene && c.gameObject.activeInHierarchy) Awaken(mb);
        }

        /// <summary>Awakens or enables every behaviour under a newly active object, in hierarchy order.</summary>
        internal static void Activate(GameObject go)
        {
            if (!go.inScene || !go.activeInHierarchy) return;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!mb.awoken) Awaken(mb);
                else if (mb.enabled && !mb.enableSent && !mb.destroyed) { mb.enableSent = true; Call(mb, "OnEnable"); }
            }
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                mb.StopAllCoroutines();
                if (mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable"); }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (!go.inScene || suspendAwake > 0) return;
            if (nowActive) Activate(go); else Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || mb.gameObject == null || !mb.gameObject.inScene || !mb.gameObject.activeInHierarchy || !mb.awoken) return;
            if (mb.enabled && !mb.enableSent) { mb.enableSent = true; Call(mb, "OnEnable"); }
            else if (!mb.enabled && mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable"); }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            _destroys.Add(new PendingDestroy { target = obj, due = Time.time + t });
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                // As in Unity, the whole hierarchy is disabled before any of it is destroyed.
                if (go.inScene && go.activeInHierarchy) Deactivate(go);
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                // Destroying a Transform here destroys its whole object; Unity instead refuses
                // with an error and leaves the object in place.
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                DestroyComponent(comp);
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null && !mb.destroyed)
            {
                mb.StopAllCoroutines();
                mb.CancelInvoke();
                if (mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable"); }
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        // ---- Scenes ----

        internal static void RequestScene(string name) { _pendingScene = name; }

        static void LoadPendingScene()
        {
            string name = _pendingScene;
            _pendingScene = null;
            foreach (GameObject go in SceneObjects().Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToArray()) DestroyNow(go);
            _objects.RemoveAll(g => g.destroyed);
            SceneManager.active = new Scene(name) { buildIndex = BuildScenes.IndexOf(name) };
            if (SceneBuilder != null) SceneBuilder(name);
            int index = SceneManager.active.buildIndex;
            foreach (MonoBehaviour mb in Behaviours()) Call(mb, "OnLevelWasLoaded", index);
            SceneManager.RaiseLoaded();
        }

        /// <summary>Ends the session as Unity does on quit: OnApplicationQuit, then every object is destroyed.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in Behaviours()) Call(mb, "OnApplicationQuit");
            Reset();
        }

        // ---- The frame loop ----

        /// <summary>Plays the given number of frames, 1/60 s each, in Unity's order.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Plays frames until the given number of seconds of game time have passed.</summary>
        public static void Run(float seconds)
        {
            float end = Time.time + seconds;
            int guard = 0;
            while (Time.time < end && guard++ < 1000000 && Time.timeScale > 0f) Frame();
        }

        static void Frame()
        {
            if (_pendingScene != null) LoadPendingScene();
            Time.Advance();

            RunStarts();
            while (Time.fixedTimeInternal + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.BeginFixed();
                foreach (MonoBehaviour mb in Behaviours()) if (mb.enabled && mb.started && !mb.destroyed) Call(mb, "FixedUpdate");
                foreach (Action hook in FixedStepHooks.ToArray()) hook();
                ResumeCoroutines(Coroutine.Wait.Fixed);
                Time.EndFixed();
            }

            RunStarts();
            foreach (MonoBehaviour mb in Behaviours()) if (mb.enabled && mb.started && !mb.destroyed) Call(mb, "Update");
            RunInvokes();
            ResumeCoroutines(Coroutine.Wait.Frame);
            foreach (Action hook in AfterUpdateHooks.ToArray()) hook();
            foreach (MonoBehaviour mb in Behaviours()) if (mb.enabled && mb.started && !mb.destroyed) Call(mb, "LateUpdate");
            ResumeCoroutines(Coroutine.Wait.EndOfFrame);

            foreach (PendingDestroy d in _destroys.Where(d => d.due <= Time.time + 1e-5f).ToArray())
            {
                _destroys.Remove(d);
                DestroyNow(d.target);
            }
            _objects.RemoveAll(g => g.destroyed);
            Input.EndFrame();
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.started || !mb.enabled || !mb.awoken || mb.destroyed) continue;
                mb.started = true;
                Call(mb, "Start");
            }
        }

        static void RunInvokes()
        {
            foreach (GameObject go in SceneObjects())
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    foreach (PendingInvoke inv in mb.invokes.ToArray())
                    {
                        if (mb.destroyed || !mb.invokes.Contains(inv) || inv.due > Time.time + 1e-5f) continue;
                        if (inv.rate > 0f) inv.due += inv.rate; else mb.invokes.Remove(inv);
                        MethodInfo m = FindMethod(mb.GetType(), inv.method, 0);
                        if (m == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + inv.method + " couldn't be called."); continue; }
                        Call(mb, inv.method);
                    }
                }
        }

        static void ResumeCoroutines(Coroutine.Wait phase)
        {
            foreach (MonoBehaviour mb in Behaviours())
                foreach (Coroutine co in mb.coroutines.ToArray())
                    if (co.Ready(phase) && !mb.destroyed && mb.gameObject.activeInHierarchy) co.Advance();
        }
    }
}
