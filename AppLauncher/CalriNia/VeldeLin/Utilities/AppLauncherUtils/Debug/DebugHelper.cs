/*
 * Debug output calls land here, but every method body is empty. WriteLine, Write and ClearDisplay
 * therefore produce no output and return at once.
 */
namespace CalriNia.VeldeLin.Utilities.AppLauncherUtils.Debug
{
    public class DebugHelper
    {
        private static readonly object _lockObj = new object();


        public static void WriteLine(string msg = "", bool forceOutput = false)
        {
        }

        public static void Write(string msg)
        {
        }

        public static void ClearDisplay()
        {
        }
    }
}
