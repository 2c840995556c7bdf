// Stand-in for Unity's UnityEngine.Input (input module): keyboard, mouse, axis and touch state that the host and tests set (Simulate*/Set*); read per frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PendingDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PendingUp = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        /// <summary>
        /// Each button maps to one key only; Unity's default input manager also binds Fire1 to Left
        /// Ctrl, among others.
        /// </summary>
        static readonly Dictionary<string, KeyCode> s_Buttons = new Dictionary<string, KeyCode>
        {
            { "Fire1", KeyCode.Mouse0 }, { "Fire2", KeyCode.Mouse1 }, { "Fire3", KeyCode.Mouse2 },
            { "Jump", KeyCode.Space }, { "Submit", KeyCode.Return }, { "Cancel", KeyCode.Escape }
        };
        static readonly List<Touch> s_Touches = new List<Touch>();
        static string s_InputString = "";
        static string s_PendingString = "";

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool mousePresent { get; set; } = true;
        public static bool anyKey => s_Held.Count > 0;
        public static bool anyKeyDown => s_Down.Count > 0;
        public static string inputString => s_InputString;
        public static bool touchSupported { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool imeIsSelected => false;
        public static string compositionString => "";
        public static IMECompositionMode imeCompositionMode { get; set; }
        public static Vector2 compositionCursorPos { get; set; }
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.Unknown;
        public static Vector3 acceleration { get; set; }
        public static bool backButtonLeavesApp { get; set; }
        public static int touchCount => s_Touches.Count;
        public static Touch[] touches => s_Touches.ToArray();
        public static Compass compass { get; } = new Compass();
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static LocationService location { get; } = new LocationService();

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetKey(string name) => TryKey(name, out var k) && GetKey(k);
        public static bool GetKeyDown(string name) => TryKey(name, out var k) && GetKeyDown(k);
        public static bool GetKeyUp(string name) => TryKey(name, out var k) && GetKeyUp(k);

        /// <summary>
        /// Unknown names give false here, where Unity throws an ArgumentException; spaces are
        /// dropped and a lone digit becomes AlphaN, so "left shift" and "1" resolve.
        /// </summary>
        static bool TryKey(string name, out KeyCode key)
        {
            key = KeyCode.None;
            if (string.IsNullOrEmpty(name)) return false;
            string n = name.Replace(" ", "");
            if (n.Length == 1 && char.IsDigit(n[0])) n = "Alpha" + n;
            return Enum.TryParse(n, true, out key);
        }

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        /// <summary>
        /// An axis never set reads 0 instead of throwing as Unity does, and the set value is
        /// returned as is, without Unity's smoothing.
        /// </summary>
        public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out var v) ? v : 0f;
        /// <summary>
        /// Only the sign of the set value: 0.3 reads as 1, where Unity returns the unsmoothed
        /// value, which a joystick can make fractional.
        /// </summary>
        public static float GetAxisRaw(string axisName) => Math.Sign(GetAxis(axisName));

        public static bool GetButton(string buttonName) => s_Buttons.TryGetValue(buttonName, out var k) ? GetKey(k) : GetKey(buttonName);
        public static bool GetButtonDown(string buttonName) => s_Buttons.TryGetValue(buttonName, out var k) ? GetKeyDown(k) : GetKeyDown(buttonName);
        public static bool GetButtonUp(string buttonName) => s_Buttons.TryGetValue(buttonName, out var k) ? GetKeyUp(k) : GetKeyUp(buttonName);

        public static Touch GetTouch(int index) => s_Touches[index];

        public static void ResetInputAxes()
        {
            s_Axes.Clear();
            s_Held.Clear();
        }

        public static string[] GetJoystickNames() => Array.Empty<string>();

        // ---- host / test side ----

        /// <summary>Presses a key (or mouse button): GetKeyDown is true during the next frame, GetKey until SimulateKeyUp.</summary>
        public static void SimulateKeyDown(KeyCode key) => s_PendingDown.Add(key);

        /// <summary>Releases a key: GetKeyUp is true during the next frame.</summary>
        public static void SimulateKeyUp(KeyCode key) => s_PendingUp.Add(key);

        public static void SimulateMouseButton(int button, bool pressed)
        {
            if (pressed) SimulateKeyDown(KeyCode.Mouse0 + button);
            else SimulateKeyUp(KeyCode.Mouse0 + button);
        }

        public static void SimulateText(string text) => s_PendingString += text;

        public static void SetAxis(string axisName, float value) => s_Axes[axisName] = value;

        public static void SetTouches(params Touch[] touches)
        {
            s_Touches.Clear();
            if (touches != null) s_Touches.AddRange(touches);
        }

        /// <summary>Called by Engine at the start of each frame: pending presses/releases become this frame's state.</summary>
        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            foreach (var k in s_PendingDown) { if (s_Held.Add(k)) s_Down.Add(k); }
            foreach (var k in s_PendingUp) { if (s_Held.Remove(k)) s_Up.Add(k); }
            s_PendingDown.Clear();
            s_PendingUp.Clear();
            s_InputString = s_PendingString;
            s_PendingString = "";
        }

        internal static void ResetState()
        {
            s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_PendingDown.Clear(); s_PendingUp.Clear();
            s_Axes.Clear(); s_Touches.Clear();
            s_InputString = s_PendingString = "";
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
        }

        internal static void EndFrame()
        {
            mouseScrollDelta = Vector2.zero;
        }
    }
}
