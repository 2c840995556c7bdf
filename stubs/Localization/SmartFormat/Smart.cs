// Stand-in for Unity's UnityEngine.Localization.SmartFormat.Smart (Unity Localization): formats strings with named and indexed placeholders: {0}, {name}, {name.Property}, {0:format}; named values come from local variables, dictionaries and object properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace UnityEngine.Localization.SmartFormat
{
    public static class Smart
    {
        private sealed class Selector : ISelectorInfo
        {
            public string SelectorText { get; set; }
            public object CurrentValue { get; set; }
        }

        public static string Format(string format, params object[] args) => Format(CultureInfo.CurrentCulture, format, args, null);

        public static string Format(IFormatProvider provider, string format, params object[] args) => Format(provider, format, args, null);

        /// <summary>
        /// Handles only selector lookup, standard .NET format strings after the colon, and '|'
        /// choices. Text nested in braces after the colon, as in {0:{Name}}, is not formatted
        /// again. SmartFormat's extensions, such as the list and plural formatters and nested
        /// formats, are not run here.
        /// </summary>
        internal static string Format(IFormatProvider provider, string format, IList<object> args, IVariableGroup localVariables)
        {
            if (string.IsNullOrEmpty(format))
                return format;
            var sb = new StringBuilder(format.Length);
            int i = 0;
            while (i < format.Length)
            {
                char c = format[i];
                if (c == '{' && i + 1 < format.Length && format[i + 1] == '{')
                {
                    sb.Append('{');
                    i += 2;
                    continue;
                }
                if (c == '}' && i + 1 < format.Length && format[i + 1] == '}')
                {
                    sb.Append('}');
                    i += 2;
                    continue;
                }
                if (c != '{')
                {
                    sb.Append(c);
                    i++;
                    continue;
                }
                int end = FindClose(format, i + 1);
                if (end < 0)
                {
                    sb.Append(format, i, format.Length - i);
                    break;
                }
                string placeholder = format.Substring(i + 1, end - i - 1);
                sb.Append(Evaluate(provider, placeholder, args, localVariables));
                i = end + 1;
            }
            return sb.ToString();
        }

        private static int FindClose(string s, int from)
        {
            int depth = 0;
            for (int i = from; i < s.Length; i++)
            {
                if (s[i] == '{') depth++;
                else if (s[i] == '}')
                {
                    if (depth == 0) return i;
                    depth--;
                }
            }
            return -1;
        }

        private static string Evaluate(IFormatProvider provider, string placeholder, IList<object> args, IVariableGroup localVariables)
        {
            string selectorText = placeholder;
            string formatText = null;
            int colon = placeholder.IndexOf(':');
            if (colon >= 0)
            {
                selectorText = placeholder.Substring(0, colon);
                formatText = placeholder.Substring(colon + 1);
            }
            string[] parts = selectorText.Trim().Split('.');
            if (!TryResolveFirst(parts[0], args, localVariables, out object value))
                return "{" + placeholder + "}";
            for (int p = 1; p < parts.Length; p++)
            {
                if (!TryMember(value, parts[p], out value))
                    return "{" + placeholder + "}";
            }
            value = Unwrap(value, selectorText);
            if (formatText != null && value is IFormattable formattable)
                return formattable.ToString(formatText, provider);
            if (formatText != null && formatText.IndexOf('|') >= 0)
                return Choose(formatText, value);
            return Convert.ToString(value, provider) ?? string.Empty;
        }

        private static string Choose(string options, object value)
        {
            // "{flag:yes|no}" style choices on booleans and numbers (0 picks the first, as in the plural/choose formatters).
            string[] choices = options.Split('|');
            int index = value is bool b ? (b ? 0 : 1) : Convert.ToInt32(value, CultureInfo.InvariantCulture) == 1 ? 0 : 1;
            return choices[Math.Min(index, choices.Length - 1)];
        }

        private static object Unwrap(object value, string selectorText)
        {
            if (value is IVariable variable)
                return variable.GetSourceValue(new Selector { SelectorText = selectorText, CurrentValue = value });
            return value;
        }

        private static bool TryResolveFirst(string name, IList<object> args, IVariableGroup localVariables, out object value)
        {
            if (int.TryParse(name, NumberStyles.Integer, CultureInfo.InvariantCulture, out int index))
            {
                if (args != null && index >= 0 && index < args.Count)
                {
                    value = args[index];
                    return true;
                }
                value = null;
                return false;
            }
            if (localVariables != null && localVariables.TryGetValue(name, out IVariable v))
            {
                value = v;
                return true;
            }
            if (args != null)
            {
                foreach (object arg in args)
                {
                    if (arg is IVariableGroup group && group.TryGetValue(name, out IVariable gv))
                    {
                        value = gv;
                        return true;
                    }
                    if (TryMember(arg, name, out value))
                        return true;
                }
            }
            value = null;
            return false;
        }

        private static bool TryMember(object source, string name, out object value)
        {
            value = null;
            if (source == null)
                return false;
            if (source is IVariable variable)
                source = variable.GetSourceValue(new Selector { SelectorText = name, CurrentValue = source });
            if (source is IDictionary<string, string> sd)
            {
                if (sd.TryGetValue(name, out string s))
                {
                    value = s;
                    return true;
                }
                return false;
            }
            if (source is IDictionary<string, object> od)
            {
                return od.TryGetValue(name, out value);
            }
            if (source is IDictionary d)
            {
                if (d.Contains(name))
                {
                    value = d[name];
                    return true;
                }
                return false;
            }
            Type t = source.GetType();
            PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (p != null && p.GetIndexParameters().Length == 0)
            {
                value = p.GetValue(source);
                return true;
            }
            FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (f != null)
            {
                value = f.GetValue(source);
                return true;
            }
            return false;
        }
    }
}
