/*
 * Extension helpers for passing local Smart Format arguments to LocalizedString values.
 * WithLocalArguments works on a clone while ApplyLocalArguments changes the string in place.
 * AsUnderlineVariant wraps a string as the text argument of the Underline format string.
 */
using UnityEngine.Localization;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace _Absorber.App.Utility
{
    public static class LocalizedStringExtensions
    {
        public const string StateKey = "state";
        public const string ErrorKey = "error";
        public const string TextFormatKey = "text";

        public static LocalizedString WithLocalArguments(this LocalizedString text,
            params (string key, IVariable variable)[] args)
        {
            // Cloning leaves the caller's string and its arguments unchanged.
            var newText = text.Clone();
            newText.ApplyLocalArguments(args);
            return newText;
        }

        public static void ApplyLocalArguments(this LocalizedString text,
            params (string key, IVariable variable)[] args)
        {
            // Existing local variables are cleared first, so afterwards only the given pairs
            // remain.
            text.Clear();
            
            foreach (var arg in args)
            {
                text.Add(arg.key, arg.variable);
            }
        }

        public static LocalizedString AsUnderlineVariant(this LocalizedString text)
        {
            return Locale_FormatStrings.Underline.WithLocalArguments((TextFormatKey, text));
        }
    }
}
