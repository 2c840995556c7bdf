// Stand-in for Unity's UnityEngine.Debug (core module): logs to the console and raises Application.logMessageReceived; no drawing.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public class Debug
    {
        static readonly ILogger s_Logger = new Logger(new ConsoleLogHandler());

        public static ILogger unityLogger => s_Logger;

        public static bool developerConsoleVisible { get; set; }

        public static bool developerConsoleEnabled { get; set; }

        /// <summary>
        /// Settable and true by default here, while Unity's is read-only and tells whether the
        /// player is a development build.
        /// </summary>
        public static bool isDebugBuild { get; set; } = true;

        public static void Log(object message) => s_Logger.Log(LogType.Log, message);
        public static void Log(object message, Object context) => s_Logger.Log(LogType.Log, message, context);
        public static void LogFormat(string format, params object[] args) => s_Logger.LogFormat(LogType.Log, format, args);
        public static void LogFormat(Object context, string format, params object[] args) => s_Logger.LogFormat(LogType.Log, context, format, args);
        /// <summary>
        /// The logOptions argument is ignored, so NoStacktrace has no effect here, unlike Unity,
        /// where it leaves the stack trace out.
        /// </summary>
        public static void LogFormat(LogType logType, LogOption logOptions, Object context, string format, params object[] args) => s_Logger.LogFormat(logType, context, format, args);

        public static void LogWarning(object message) => s_Logger.Log(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => s_Logger.Log(LogType.Warning, message, context);
        public static void LogWarningFormat(string format, params object[] args) => s_Logger.LogFormat(LogType.Warning, format, args);
        public static void LogWarningFormat(Object context, string format, params object[] args) => s_Logger.LogFormat(LogType.Warning, context, format, args);

        public static void LogError(object message) => s_Logger.Log(LogType.Error, message);
        public static void LogError(object message, Object context) => s_Logger.Log(LogType.Error, message, context);
        public static void LogErrorFormat(string format, params object[] args) => s_Logger.LogFormat(LogType.Error, format, args);
        public static void LogErrorFormat(Object context, string format, params object[] args) => s_Logger.LogFormat(LogType.Error, context, format, args);

        // The engine's internal error log naming a script's file and line (scripts reach it by reflection).
        internal static void LogPlayerBuildError(string message, string file, int line, int column) => s_Logger.Log(LogType.Error, message);

        public static void LogException(Exception exception) => s_Logger.LogException(exception, null);
        public static void LogException(Exception exception, Object context) => s_Logger.LogException(exception, context);

        public static void LogAssertion(object message) => s_Logger.Log(LogType.Assert, message);
        public static void LogAssertion(object message, Object context) => s_Logger.Log(LogType.Assert, message, context);
        public static void LogAssertionFormat(string format, params object[] args) => s_Logger.LogFormat(LogType.Assert, format, args);
        public static void LogAssertionFormat(Object context, string format, params object[] args) => s_Logger.LogFormat(LogType.Assert, context, format, args);

        [Conditional("UNITY_ASSERTIONS")] public static void Assert(bool condition) { if (!condition) LogAssertion("Assertion failed"); }
        [Conditional("UNITY_ASSERTIONS")] public static void Assert(bool condition, Object context) { if (!condition) LogAssertion("Assertion failed", context); }
        [Conditional("UNITY_ASSERTIONS")] public static void Assert(bool condition, object message) { if (!condition) LogAssertion(message); }
        [Conditional("UNITY_ASSERTIONS")] public static void Assert(bool condition, string message) { if (!condition) LogAssertion(message); }
        [Conditional("UNITY_ASSERTIONS")] public static void Assert(bool condition, object message, Object context) { if (!condition) LogAssertion(message, context); }
        [Conditional("UNITY_ASSERTIONS")] public static void Assert(bool condition, string message, Object context) { if (!condition) LogAssertion(message, context); }
        [Conditional("UNITY_ASSERTIONS")] public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) LogAssertionFormat(format, args); }
        [Conditional("UNITY_ASSERTIONS")] public static void AssertFormat(bool condition, Object context, string format, params object[] args) { if (!condition) LogAssertionFormat(context, format, args); }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }

        public static void Break() { }
        public static void DebugBreak() { }
        public static void ClearDeveloperConsole() { }
    }
}
