// Stand-in for Unity's UnityEngine.TouchScreenKeyboard (core module): an on-screen keyboard session whose text and status the host or tests set.
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        public enum Status { Visible = 0, Done = 1, Canceled = 2, LostFocus = 3 }

        /// <summary>
        /// The autocorrection, multiline, secure, alert and textPlaceholder arguments are ignored
        /// in this stub, whereas Unity hands them to the platform keyboard.
        /// </summary>
        public TouchScreenKeyboard(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder, int characterLimit)
        {
            this.text = text ?? "";
            type = keyboardType;
            this.characterLimit = characterLimit;
            status = Status.Visible;
            active = true;
            s_Current = this;
        }

        static TouchScreenKeyboard s_Current;

        /// <summary>
        /// This is always false in this stub, whatever the platform, whereas Unity reports true
        /// where an on-screen keyboard exists, such as on iOS and Android.
        /// </summary>
        public static bool isSupported => false;
        public static bool isInPlaceEditingAllowed => false;
        public static bool hideInput { get; set; }
        public static bool visible => s_Current != null && s_Current.active;
        /// <summary>
        /// This is always an empty rect in this stub, whereas Unity gives the screen area the open
        /// keyboard covers.
        /// </summary>
        public static Rect area => new Rect(0, 0, 0, 0);

        public string text { get; set; }
        public bool active { get; set; }
        public Status status { get; set; }
        public int characterLimit { get; set; }
        public bool canGetSelection => false;
        public bool canSetSelection => false;
        public RangeInt selection { get; set; }
        public TouchScreenKeyboardType type { get; }
        public int targetDisplay { get; set; }
        [System.Obsolete] public bool done => status == Status.Done;
        [System.Obsolete] public bool wasCanceled => status == Status.Canceled;

        public static TouchScreenKeyboard Open(string text) => Open(text, TouchScreenKeyboardType.Default, true, false, false, false, "", 0);
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) => Open(text, keyboardType, true, false, false, false, "", 0);
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection) => Open(text, keyboardType, autocorrection, false, false, false, "", 0);
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline) => Open(text, keyboardType, autocorrection, multiline, false, false, "", 0);
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure) => Open(text, keyboardType, autocorrection, multiline, secure, false, "", 0);
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert) => Open(text, keyboardType, autocorrection, multiline, secure, alert, "", 0);
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder) => Open(text, keyboardType, autocorrection, multiline, secure, alert, textPlaceholder, 0);

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder, int characterLimit)
            => new TouchScreenKeyboard(text, keyboardType, autocorrection, multiline, secure, alert, textPlaceholder, characterLimit);
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6,
        EmailAddress = 7, NintendoNetworkAccount = 8, Social = 9, Search = 10, DecimalPad = 11, OneTimeCode = 12
    }

    public struct RangeInt
    {
        public int start;
        public int length;

        public RangeInt(int start, int length) { this.start = start; this.length = length; }

        public int end => start + length;
    }
}
