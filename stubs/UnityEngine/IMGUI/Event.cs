// Stand-in for Unity's UnityEngine.Event (IMGUI module): an input event value (keyboard events built from Unity's key-string syntax).
using System;

namespace UnityEngine
{
    public sealed class Event
    {
        public Event() { }

        public Event(Event other)
        {
            if (other == null) return;
            // pressure, commandName and displayIndex are not copied and keep their defaults;
            // Unity's copy carries every field of the event.
            type = other.type; keyCode = other.keyCode; character = other.character; modifiers = other.modifiers;
            mousePosition = other.mousePosition; delta = other.delta; button = other.button; clickCount = other.clickCount;
        }

        public static Event current { get; set; }

        public EventType type { get; set; }
        /// <summary>
        /// Follows type, so it reads Used after Use(); Unity's rawType keeps the event's original
        /// type.
        /// </summary>
        public EventType rawType => type;
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public EventModifiers modifiers { get; set; }
        public float pressure { get; set; }
        public int clickCount { get; set; }
        public char character { get; set; }
        public string commandName { get; set; } = "";
        public KeyCode keyCode { get; set; }
        public int displayIndex { get; set; }
        public bool shift { get => (modifiers & EventModifiers.Shift) != 0; set => modifiers = value ? modifiers | EventModifiers.Shift : modifiers & ~EventModifiers.Shift; }
        public bool control { get => (modifiers & EventModifiers.Control) != 0; set => modifiers = value ? modifiers | EventModifiers.Control : modifiers & ~EventModifiers.Control; }
        public bool alt { get => (modifiers & EventModifiers.Alt) != 0; set => modifiers = value ? modifiers | EventModifiers.Alt : modifiers & ~EventModifiers.Alt; }
        public bool command { get => (modifiers & EventModifiers.Command) != 0; set => modifiers = value ? modifiers | EventModifiers.Command : modifiers & ~EventModifiers.Command; }
        public bool capsLock { get => (modifiers & EventModifiers.CapsLock) != 0; set => modifiers = value ? modifiers | EventModifiers.CapsLock : modifiers & ~EventModifiers.CapsLock; }
        public bool numeric { get => (modifiers & EventModifiers.Numeric) != 0; set => modifiers = value ? modifiers | EventModifiers.Numeric : modifiers & ~EventModifiers.Numeric; }
        public bool functionKey => (modifiers & EventModifiers.FunctionKey) != 0;
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
        public bool isMouse => type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag;
        public bool isScrollWheel => type == EventType.ScrollWheel;

        public void Use() => type = EventType.Used;

        public EventType GetTypeForControl(int controlID) => type;

        /// <summary>Builds a KeyDown event from a key string: modifier prefixes &amp; (Alt) ^ (Control) % (Command) # (Shift), then a key name or one character.</summary>
        public static Event KeyboardEvent(string key)
        {
            var evt = new Event { type = EventType.KeyDown };
            if (string.IsNullOrEmpty(key)) return evt;
            int i = 0;
            while (i < key.Length - 1)
            {
                char c = key[i];
                if (c == '&') evt.modifiers |= EventModifiers.Alt;
                else if (c == '^') evt.modifiers |= EventModifiers.Control;
                else if (c == '%') evt.modifiers |= EventModifiers.Command;
                else if (c == '#') evt.modifiers |= EventModifiers.Shift;
                else break;
                i++;
            }
            string name = key.Substring(i);
            if (name.Length == 1)
            {
                evt.character = name[0];
                char lower = char.ToLowerInvariant(name[0]);
                if (lower >= 'a' && lower <= 'z') evt.keyCode = (KeyCode)lower;
                else if (char.IsDigit(lower)) evt.keyCode = KeyCode.Alpha0 + (lower - '0');
                else evt.keyCode = (KeyCode)lower;
                return evt;
            }
            switch (name.ToLowerInvariant())
            {
                case "backspace": evt.keyCode = KeyCode.Backspace; break;
                case "delete": evt.keyCode = KeyCode.Delete; evt.modifiers |= EventModifiers.FunctionKey; break;
                case "tab": evt.keyCode = KeyCode.Tab; break;
                case "return": case "enter": evt.keyCode = KeyCode.Return; evt.character = '\n'; break;
                case "escape": evt.keyCode = KeyCode.Escape; break;
                case "space": evt.keyCode = KeyCode.Space; evt.character = ' '; break;
                case "up": evt.keyCode = KeyCode.UpArrow; evt.modifiers |= EventModifiers.FunctionKey; break;
                case "down": evt.keyCode = KeyCode.DownArrow; evt.modifiers |= EventModifiers.FunctionKey; break;
                case "left": evt.keyCode = KeyCode.LeftArrow; evt.modifiers |= EventModifiers.FunctionKey; break;
                case "right": evt.keyCode = KeyCode.RightArrow; evt.modifiers |= EventModifiers.FunctionKey; break;
                case "home": evt.keyCode = KeyCode.Home; evt.modifiers |= EventModifiers.FunctionKey; break;
                case "end": evt.keyCode = KeyCode.End; evt.modifiers |= EventModifiers.FunctionKey; break;
                case "pgup": case "page up": evt.keyCode = KeyCode.PageUp; evt.modifiers |= EventModifiers.FunctionKey; break;
                case "pgdown": case "page down": evt.keyCode = KeyCode.PageDown; evt.modifiers |= EventModifiers.FunctionKey; break;
                case "insert": evt.keyCode = KeyCode.Insert; evt.modifiers |= EventModifiers.FunctionKey; break;
                default:
                    if (Enum.TryParse<KeyCode>(name, true, out var k)) evt.keyCode = k;
                    break;
            }
            return evt;
        }

        /// <summary>
        /// No events are ever queued: PopEvent always gives false and leaves outEvent as it was,
        /// while Unity fills it from the pending input queue.
        /// </summary>
        public static bool PopEvent(Event outEvent) => false;
        public static int GetEventCount() => 0;
    }

    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7,
        Layout = 8, DragUpdated = 9, DragPerform = 10, DragExited = 15, Ignore = 11, Used = 12, ValidateCommand = 13,
        ExecuteCommand = 14, ContextClick = 16, MouseEnterWindow = 20, MouseLeaveWindow = 21, TouchDown = 30, TouchUp = 31,
        TouchMove = 32, TouchEnter = 33, TouchLeave = 34, TouchStationary = 35
    }

    [Flags]
    public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8, Numeric = 16, CapsLock = 32, FunctionKey = 64 }
}
