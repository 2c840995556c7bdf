// Stand-in for Odin's Sirenix.Utilities.StringExtensions: string helpers.
namespace Sirenix.Utilities
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhitespace(this string str) => string.IsNullOrWhiteSpace(str);
    }
}
