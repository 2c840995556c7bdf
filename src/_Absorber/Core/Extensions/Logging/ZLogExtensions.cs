/*
 * Writes log entries that tag a message with a Unity object, at each log level. Each public
 * extension method turns the object into a header string with ToString. It then passes that header
 * to a private partial method, and ZLogger's source generator builds that method's body from its
 * ZLoggerMessage template. TraceFunction and GetMethodName use CallerMemberName, so the compiler
 * supplies the calling method's name.
 */
using System;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using System.Runtime.CompilerServices;
using ZLogger;

namespace _Absorber.Core.Extensions.Logging
{
    // ReSharper disable once InconsistentNaming
    public static partial class ZLogExtensions
    {
        // ReSharper disable once InconsistentNaming
#region Formatted Logging

        // ReSharper disable once InconsistentNaming
        [HideInCallstack]
        public static void TraceFunction(this ILogger logger, UnityEngine.Object o,[CallerMemberName] string memberName = "")
        {
            // The compiler fills memberName with the caller's name. For example, if o.ToString()
            // returns "Player" and the caller is Update, the entry reads "Player: Method Update".
            // o must not be null, and ToString runs before the call even when Trace output is
            // disabled.
            Trace(logger,o.ToString(), memberName);
        }

        /// <summary>
        /// HideInCallstack keeps these wrapper frames out of the Unity console's stack trace, so
        /// clicking an entry leads to the calling code.
        /// </summary>
        [HideInCallstack]
        [ZLoggerMessage(LogLevel.Trace, "{header}: Method {memberName}")]
        static partial void Trace(this ILogger logger, string header,string memberName);

        [HideInCallstack]
        public static void Trace(this ILogger logger, UnityEngine.Object o, string message)
        {
            // Because the header is already a string, this call binds to the partial (ILogger,
            // string, string) overload and does not call itself again.
            TraceFull(logger,o.ToString(), message);
        }

        [HideInCallstack]
        [ZLoggerMessage(LogLevel.Trace, "{message}\\n{header}")]
        static partial void TraceFull(this ILogger logger, string header,string message);
        // ReSharper disable once InconsistentNaming
        [HideInCallstack]
        public static void Debug(this ILogger logger, UnityEngine.Object o, string message)
        {
            Debug(logger,o.ToString(), message);
        }

        /// <summary>
        /// ZLogger generates this body, and header and message become named parameters of the
        /// structured entry.
        /// </summary>
        [HideInCallstack]
        [ZLoggerMessage(LogLevel.Debug, "{message}\\n{header}")]
        static partial void Debug(this ILogger logger, string header,string message);
        // ReSharper disable once InconsistentNaming
        [HideInCallstack]
        public static void Information(this ILogger logger, UnityEngine.Object o, string message)
        {
            Information(logger,o.ToString(), message);
        }

        /// <summary>
        /// Every level's template puts the message first and the header after it.
        /// </summary>
        [HideInCallstack]
        [ZLoggerMessage(LogLevel.Information, "{message}\\n{header}")]
        static partial void Information(this ILogger logger, string header,string message);

        // ReSharper disable once InconsistentNaming
        [HideInCallstack]
        public static void Warning(this ILogger logger, UnityEngine.Object o, string message)
        {
            Warning(logger,o.ToString(), message);
        }

        [HideInCallstack]
        [ZLoggerMessage(LogLevel.Warning, "{message}\\n{header}")]
        static partial void Warning(this ILogger logger, string header,string message);
        // ReSharper disable once InconsistentNaming
        [HideInCallstack]
        public static void Error(this ILogger logger, UnityEngine.Object o, string message)
        {
            Error(logger,o.ToString(), message);
        }

        [HideInCallstack]
        [ZLoggerMessage(LogLevel.Error, "{message}\\n{header}")]
        static partial void Error(this ILogger logger, string header,string message);

        // ReSharper disable once InconsistentNaming
        [HideInCallstack]
        public static void Critical(this ILogger logger, UnityEngine.Object o, string message)
        {
            Critical(logger,o.ToString(), message);
        }

        [HideInCallstack]
        [ZLoggerMessage(LogLevel.Critical, "{message}\\n{header}")]
        static partial void Critical(this ILogger logger, string header,string message);

        // ReSharper disable once InconsistentNaming
        public static string GetMethodName(this object o, [CallerMemberName] string memberName = "Unknown")
        {
            // Returns the caller's name as inserted by the compiler, for example "Start" when
            // called inside Start.
            return memberName;
        }
#endregion

}
}
