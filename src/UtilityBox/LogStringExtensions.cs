/*
 * Wraps strings in Unity rich-text tags for colour, size, bold and italics, so console messages
 * can be styled by chaining calls such as "msg".Bold().Color().
 */
using UnityEngine;


namespace UtilityBox
{
    public static class LogStringExtensions
    {
        public static string Color(this string message, Colors color = Colors.orange)
        {
            // An enum's ToString gives the member name, so that name becomes the tag value;
            // Colored below builds the same string with the default.
            return "<color=" + color.ToString() + ">" + message + "</color>";
        }

        public static string Sized(this string message, int size)
        {
            return $"<size={size}>{message}</size>";
        }

        public static string Bold(this string message)
        {
            return "<b>" + message + "</b>";
        }

        public static string Italics(this string message)
        {
            return "<i>" + message + "</i>";
        }
        /// <summary>Defaults to Colors.orange.</summary>
        public static string Colored(this string message)
        {
            Colors color = Colors.orange;
            return "<color=" + color.ToString() + ">" + message + "</color>";
        }
    }
}
