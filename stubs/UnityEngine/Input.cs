// Stand-in for UnityEngine.Input: keys, buttons, axes, mouse and touches hold what the host sets
// (through Player's host calls); a press counts as "down" for the next frame only.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<string> _held = new HashSet<string>(), _down = new HashSet<string>(), _up = new HashSet<string>();
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        static readonly List<Touch> _touches = new List<Touch>();

        internal static void Reset() { _held.Clear(); _down.Clear(); _up.Clear(); _axes.Clear(); _touches.Clear(); mousePosition = Vector3.zero; }
        internal static void EndFrame()
        {
            _down.Clear(); _up.Clear();
            for (int i = _touches.Count - 1; i >= 0; i--)
            {
                Touch t = _touches[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) _touches.RemoveAt(i);
                else if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) { t.phase = TouchPhase.Stationary; _touches[i] = t; }
            }
        }
        internal static void SetPressed(string name, bool pressed)
        {
            if (pressed && _held.Add(name)) _down.Add(name);
            else if (!pressed && _held.Remove(name)) _up.Add(name);
        }
        internal static void SetAxis(string name, float value) { _axes[name] = value; }
        internal static void SetTouch(Touch touch)
        {
            int i = _touches.FindIndex(t => t.fingerId == touch.fingerId);
            if (i < 0) _touches.Add(touch); else _touches[i] = touch;
        }

        static string Key(KeyCode k) { return "key:" + k; }
        public static bool GetKey(KeyCode key) { return _held.Contains(Key(key)); }
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(Key(key)); }
        /// <summary>
        /// A button name that was never set gives false here, unlike Unity, which throws an
        /// ArgumentException for a button not set up.
        /// </summary>
        public static bool GetButton(string buttonName) { return _held.Contains(buttonName); }
        /// <summary>
        /// The host's value is returned unsmoothed and an unknown axis gives 0, whereas Unity
        /// smooths keyboard axes and throws for an axis not set up.
        /// </summary>
        public static float GetAxis(string axisName) { float v; return _axes.TryGetValue(axisName, out v) ? v : 0f; }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static Vector3 mousePosition { get; internal set; }
        public static Touch[] touches { get { return _touches.ToArray(); } }
    }
}
