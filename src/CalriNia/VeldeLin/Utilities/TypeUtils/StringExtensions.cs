/*
 * Strip every repeated copy of a substring from one end, not just one. For example,
 * "ababc".TrimStart("ab") gives "c", and "xyzz".TrimEnd("z") gives "xy".
 */
namespace CalriNia.VeldeLin.Utilities.TypeUtils
{
    public static class StringExtensions
    {
        public static string TrimStart(this string target, string trimString)
        {
            // A null or empty trimString returns target unchanged. Every string starts with the
            // empty string, so without this check the loop would never end.
            if (string.IsNullOrEmpty(trimString))
            {
                return target;
            }

            string result = target;
            for (; result.StartsWith(trimString); result = result.Substring(trimString.Length))
            {
            }

            return result;
        }

        public static string TrimEnd(this string target, string trimString)
        {
            if (string.IsNullOrEmpty(trimString))
            {
                return target;
            }

            string result = target;
            for (;result.EndsWith(trimString); result = result.Substring(0, result.Length - trimString.Length))
            {
            }

            return result;
        }
    }
}
