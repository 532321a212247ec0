// Stand-in for Unity (Input module): Input state that tests set through stand-in members; Touch, TouchPhase, KeyCode. Not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float radius { get; set; }
    }

    /// <summary>
    /// Nothing is read from a device: tests drive input through the stand-in members (SetMousePosition, PressKey, ReleaseKey,
    /// PressMouseButton, ReleaseMouseButton, ClickMouseButton, SetMouseScrollDelta, AddTouch, SetAxis, ResetInputAxes).
    /// A press, release, scroll or touch is an event of one frame: the frame in which it is first read, or the frame it was
    /// raised in if nobody reads it before that frame's LateUpdate ends. Held keys and buttons stay down until released.
    /// Everything is cleared when EngineLoop.Reset has restarted the frame count.
    /// </summary>
    public static class Input
    {
        sealed class OneFrame
        {
            int _frame = int.MinValue;
            bool _pending;
            public void Raise() { _pending = true; Hook(); }
            public bool Active()
            {
                int f = Frame();
                if (_pending) { _pending = false; _frame = f; }
                return _frame == f;
            }
            public void Bind() { if (_pending) Active(); }
            public void Clear() { _pending = false; _frame = int.MinValue; }
        }

        static int _lastFrame;

        /// <summary>The current frame; when the frame count went back (EngineLoop.Reset), all input is cleared first.</summary>
        static int Frame()
        {
            int f = EngineLoop.FrameCount;
            if (f < _lastFrame) { _lastFrame = f; ResetInputAxes(); }
            _lastFrame = f;
            return f;
        }

        static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, OneFrame> Downs = new Dictionary<KeyCode, OneFrame>(), Ups = new Dictionary<KeyCode, OneFrame>();
        static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        static readonly List<Touch> PendingTouches = new List<Touch>();
        static readonly OneFrame TouchFrame = new OneFrame(), ScrollFrame = new OneFrame();
        static Vector2 _scroll;
        static Vector3 _mouse;

        public static Vector3 mousePosition { get { Frame(); return _mouse; } }
        public static Vector2 mouseScrollDelta => ScrollFrame.Active() ? _scroll : Vector2.zero;
        public static bool mousePresent => true;
        public static bool touchSupported => true;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static string inputString => "";
        public static bool anyKey { get { Frame(); return Held.Count > 0; } }
        public static bool anyKeyDown { get { foreach (var d in Downs.Values) if (d.Active()) return true; return false; } }

        public static Touch[] touches => TouchFrame.Active() ? PendingTouches.ToArray() : Array.Empty<Touch>();
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index)
        {
            var t = touches;
            if (index < 0 || index >= t.Length) throw new ArgumentException("Index out of bounds.");
            return t[index];
        }

        public static bool GetKey(KeyCode key) { Frame(); return Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) => Downs.TryGetValue(key, out var e) && e.Active();
        public static bool GetKeyUp(KeyCode key) => Ups.TryGetValue(key, out var e) && e.Active();
        public static bool GetKey(string name) => TryKey(name, out var k) && GetKey(k);
        public static bool GetKeyDown(string name) => TryKey(name, out var k) && GetKeyDown(k);
        public static bool GetKeyUp(string name) => TryKey(name, out var k) && GetKeyUp(k);
        public static bool GetMouseButton(int button) => GetKey(MouseKey(button));
        public static bool GetMouseButtonDown(int button) => GetKeyDown(MouseKey(button));
        public static bool GetMouseButtonUp(int button) => GetKeyUp(MouseKey(button));
        public static bool GetButton(string buttonName) => GetAxisRaw(buttonName) != 0f;
        public static bool GetButtonDown(string buttonName) => false;
        public static bool GetButtonUp(string buttonName) => false;
        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName ?? "", out var v) ? v : axisName == "Mouse ScrollWheel" ? mouseScrollDelta.y : 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        /// <summary>Clears every key, button, axis, scroll and touch (also usable by tests between cases).</summary>
        public static void ResetInputAxes()
        {
            // A press or release already looked up (or read in a frame of the same number before a reset) ends too.
            foreach (var e in Downs.Values) e.Clear();
            foreach (var e in Ups.Values) e.Clear();
            Held.Clear(); Downs.Clear(); Ups.Clear(); Axes.Clear(); PendingTouches.Clear();
            TouchFrame.Clear(); ScrollFrame.Clear(); _scroll = Vector2.zero;
        }

        // ---- Stand-in members for tests ----
        public static void SetMousePosition(Vector3 position) { Frame(); _mouse = position; }
        public static void SetMouseScrollDelta(Vector2 delta) { _scroll = delta; ScrollFrame.Raise(); }
        public static void PressKey(KeyCode key)
        {
            Frame();
            if (!Held.Add(key)) return;
            Event(Downs, key).Raise();
        }
        public static void ReleaseKey(KeyCode key)
        {
            if (!Held.Remove(key)) return;
            Event(Ups, key).Raise();
        }
        /// <summary>Press and release within one frame.</summary>
        public static void TapKey(KeyCode key) { PressKey(key); ReleaseKey(key); }
        public static void PressMouseButton(int button) => PressKey(MouseKey(button));
        public static void ReleaseMouseButton(int button) => ReleaseKey(MouseKey(button));
        public static void ClickMouseButton(int button) => TapKey(MouseKey(button));
        /// <summary>Adds a touch to the touches of one frame (several calls before that frame add several touches).</summary>
        public static void AddTouch(Touch touch)
        {
            if (!TouchFrame.Active()) PendingTouches.Clear();
            TouchFrame.Clear();
            PendingTouches.Add(touch);
            TouchFrame.Raise();
        }
        public static void AddTouch(Vector2 position, TouchPhase phase, int fingerId = 0)
            => AddTouch(new Touch { position = position, rawPosition = position, phase = phase, fingerId = fingerId, tapCount = 1 });
        public static void SetAxis(string axisName, float value) => Axes[axisName] = value;

        static OneFrame Event(Dictionary<KeyCode, OneFrame> map, KeyCode key)
        {
            if (!map.TryGetValue(key, out var e)) map[key] = e = new OneFrame();
            return e;
        }

        static KeyCode MouseKey(int button) => KeyCode.Mouse0 + Math.Clamp(button, 0, 6);

        static bool TryKey(string name, out KeyCode key)
        {
            key = KeyCode.None;
            if (string.IsNullOrEmpty(name)) return false;
            if (name.Length == 1 && char.IsLetter(name[0])) return Enum.TryParse(name.ToUpperInvariant(), out key);
            return Enum.TryParse(name.Replace(" ", ""), true, out key);
        }

        /// <summary>Pending one-frame events are bound to the frame whose LateUpdate ends while they are still unread.</summary>
        static void Hook()
        {
            EngineLoop.LateUpdated -= BindPending;
            EngineLoop.LateUpdated += BindPending;
        }

        static void BindPending()
        {
            foreach (var e in Downs.Values) e.Bind();
            foreach (var e in Ups.Values) e.Bind();
            TouchFrame.Bind();
            ScrollFrame.Bind();
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }
}
