/*
 * Assert overloads that take a condition and optional message and do nothing.
 */
namespace CalriNia.Isar.CloudSignaling
{
    public static class Assertions
    {
        public static void Assert(bool condition)
        {
        }

        public static void Assert(bool condition, string message)
        {
        }
    }
}
