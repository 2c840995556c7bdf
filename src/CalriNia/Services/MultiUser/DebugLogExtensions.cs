using CalriNia.VeldeLin.Core.Application;

namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// Logs a message through CalnoDex with the sender that logs it.
    /// </summary>
    public static class DebugLogExtensions
    {
        public static void DebugLogWarning(this string msg, object sender)
        {
            CalnoDex.DebugLogWarning(msg, sender);
        }
    }
}
