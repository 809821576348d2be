// Stand-in for the Unity engine (UnityEngine): Input is the device: the host presses and releases keys, buttons and axes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Queries read sets that the host's presses are copied into once per frame, so a press counts
    /// as down only from the next frame on.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
        JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
    }

    public static class Input
    {
        // What the host holds now, and what was held in the previous frame.
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Now = new HashSet<KeyCode>(), s_Before = new HashSet<KeyCode>();
        static readonly HashSet<string> s_ButtonsHeld = new HashSet<string>(), s_ButtonsNow = new HashSet<string>(), s_ButtonsBefore = new HashSet<string>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        /// <summary>Keys pressed and released again before a frame saw them: they count as down for one frame.</summary>
        static readonly HashSet<KeyCode> s_Tapped = new HashSet<KeyCode>();
        static readonly HashSet<string> s_ButtonsTapped = new HashSet<string>();

        public static Vector3 mousePosition { get; internal set; }
        public static Vector2 mouseScrollDelta { get; internal set; }
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKey(KeyCode key) => s_Now.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Now.Contains(key) && !s_Before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_Now.Contains(key) && s_Before.Contains(key);
        public static bool GetKey(string name) => GetKey(Parse(name));
        public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));
        public static bool GetKeyUp(string name) => GetKeyUp(Parse(name));
        /// <summary>
        /// A name that is no key becomes None, so the string queries give false; Unity throws for
        /// an unknown key name.
        /// </summary>
        static KeyCode Parse(string name) => Enum.TryParse(name.Replace(" ", ""), true, out KeyCode k) ? k : KeyCode.None;

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        /// <summary>
        /// An unknown button is simply never down; Unity throws for a button that is not set up.
        /// </summary>
        public static bool GetButtonDown(string name) => s_ButtonsNow.Contains(name) && !s_ButtonsBefore.Contains(name);
        /// <summary>
        /// An unset axis reads 0 and a set value comes back at once; Unity throws for an axis that
        /// is not set up and smooths GetAxis toward its value.
        /// </summary>
        public static float GetAxis(string name) => s_Axes.TryGetValue(name, out var v) ? v : 0f;
        public static float GetAxisRaw(string name) => GetAxis(name);
        public static void ResetInputAxes() { s_Axes.Clear(); s_Now.Clear(); s_ButtonsNow.Clear(); }

        // ---- the host's side ----
        internal static void SetKey(KeyCode key, bool down)
        {
            if (down) { s_Held.Add(key); s_Tapped.Add(key); }
            else s_Held.Remove(key);
        }
        internal static void SetButton(string name, bool down)
        {
            if (down) { s_ButtonsHeld.Add(name); s_ButtonsTapped.Add(name); }
            else s_ButtonsHeld.Remove(name);
        }
        internal static void SetAxis(string name, float value) => s_Axes[name] = value;

        internal static void BeginFrame()
        {
            s_Before.Clear(); s_Before.UnionWith(s_Now);
            s_Now.Clear(); s_Now.UnionWith(s_Held); s_Now.UnionWith(s_Tapped); s_Tapped.Clear();
            s_ButtonsBefore.Clear(); s_ButtonsBefore.UnionWith(s_ButtonsNow);
            s_ButtonsNow.Clear(); s_ButtonsNow.UnionWith(s_ButtonsHeld); s_ButtonsNow.UnionWith(s_ButtonsTapped); s_ButtonsTapped.Clear();
        }

        internal static void Reset()
        {
            s_Held.Clear(); s_Now.Clear(); s_Before.Clear(); s_Tapped.Clear();
            s_ButtonsHeld.Clear(); s_ButtonsNow.Clear(); s_ButtonsBefore.Clear(); s_ButtonsTapped.Clear();
            s_Axes.Clear(); mousePosition = Vector3.zero; mouseScrollDelta = Vector2.zero;
        }
    }
}
