// Stand-in for Unity's UnityEngine.GUI (IMGUI module): immediate-mode controls; the player never runs OnGUI, so controls return their inputs unchanged.
namespace UnityEngine
{
    public class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool changed { get; set; }
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static GUISkin skin { get; set; } = new GUISkin();
        public static string tooltip { get; set; } = "";

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, GUIContent content) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
        public static void Label(Rect position, Texture image) { }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, GUIContent content) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
        /// <summary>
        /// Never reports a click, so code guarded by a button never runs; Unity returns true when
        /// the button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) => false;
        public static bool Button(Rect position, string text, GUIStyle style) => false;
        public static bool Button(Rect position, GUIContent content) => false;
        public static bool Button(Rect position, GUIContent content, GUIStyle style) => false;
        public static bool Button(Rect position, Texture image) => false;
        public static bool RepeatButton(Rect position, string text) => false;
        public static bool Toggle(Rect position, bool value, string text) => value;
        public static bool Toggle(Rect position, bool value, GUIContent content) => value;
        public static string TextField(Rect position, string text) => text;
        public static string TextField(Rect position, string text, int maxLength) => text;
        public static string TextField(Rect position, string text, GUIStyle style) => text;
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style) => text;
        public static string TextArea(Rect position, string text) => text;
        public static string PasswordField(Rect position, string password, char maskChar) => password;
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => value;
        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) => value;
        public static int Toolbar(Rect position, int selected, string[] texts) => selected;
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) => selected;
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;
        public static void EndScrollView() { }
        /// <summary>
        /// func is never called, so the window's contents are not built; Unity calls it to lay out
        /// the window.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, GUI.WindowFunction func, string text) => clientRect;
        public static void DragWindow() { }
        public static void DragWindow(Rect position) { }
        public static void FocusControl(string name) { }
        public static void SetNextControlName(string name) { }
        public static string GetNameOfFocusedControl() => "";
        public static void UnfocusWindow() { }

        public delegate void WindowFunction(int id);
    }

    public sealed class GUISkin : ScriptableObject
    {
        public Font font { get; set; }
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle textField { get; set; } = new GUIStyle();
        public GUIStyle textArea { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle toggle { get; set; } = new GUIStyle();
        public GUIStyle window { get; set; } = new GUIStyle();
        public GUIStyle horizontalSlider { get; set; } = new GUIStyle();
        public GUIStyle verticalSlider { get; set; } = new GUIStyle();
        public GUIStyle scrollView { get; set; } = new GUIStyle();
        public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];

        public GUIStyle GetStyle(string styleName) => FindStyle(styleName) ?? new GUIStyle();
        /// <summary>
        /// Only customStyles are searched, by exact name; Unity also finds built-in styles such as
        /// button or label and ignores case.
        /// </summary>
        public GUIStyle FindStyle(string styleName) => System.Array.Find(customStyles, s => s.name == styleName);
    }

    public class GUIUtility
    {
        static string s_Clipboard = "";

        /// <summary>
        /// A string kept in this process, not the system clipboard that Unity reads and writes.
        /// </summary>
        public static string systemCopyBuffer { get => s_Clipboard; set => s_Clipboard = value ?? ""; }
        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }
        public static bool hasModalWindow => false;

        /// <summary>
        /// Every control gets ID 0; Unity hands out a distinct ID per call.
        /// </summary>
        public static int GetControlID(FocusType focus) => 0;
        public static int GetControlID(int hint, FocusType focus) => 0;
        public static Vector2 GUIToScreenPoint(Vector2 guiPoint) => guiPoint;
        public static Vector2 ScreenToGUIPoint(Vector2 screenPoint) => screenPoint;
        public static void ExitGUI() { }
    }

    public enum FocusType { Native = 0, Keyboard = 1, Passive = 2 }
}
