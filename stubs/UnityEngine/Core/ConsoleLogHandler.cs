// Stand-in for Unity's default log handler (engine internals): writes log lines to the console (errors to stderr) and to the player log file, and raises Application's log events.
using System;
using System.IO;

namespace UnityEngine
{
    internal sealed class ConsoleLogHandler : ILogHandler
    {
        static readonly object s_Lock = new object();
        static StreamWriter s_File;

        /// <summary>Begins the player log file anew (Application.consoleLogPath); lines are flushed as written.</summary>
        internal static void OpenLogFile(string path)
        {
            lock (s_Lock)
            {
                s_File?.Dispose();
                s_File = null;
                try { s_File = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete)) { AutoFlush = true }; }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
        }

        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            string text = args == null || args.Length == 0 ? format : string.Format(format, args);
            // The stack handed to log listeners is .NET's Environment.StackTrace, in .NET's format
            // and with this handler's own frames, not the stack format Unity reports. If no
            // listener is registered, the stack is empty.
            Write(logType, text, Application.HasLogListeners ? Environment.StackTrace : "");
        }

        public void LogException(Exception exception, Object context)
        {
            if (exception == null) return;
            Write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}", exception.ToString());
        }

        static void Write(LogType type, string text, string stack)
        {
            lock (s_Lock)
            {
                var writer = type == LogType.Log ? Console.Out : Console.Error;
                string prefix = type switch
                {
                    LogType.Warning => "[Warning] ",
                    LogType.Error => "[Error] ",
                    LogType.Assert => "[Assert] ",
                    LogType.Exception => "[Exception] ",
                    _ => ""
                };
                writer.WriteLine(prefix + text);
                if (type == LogType.Exception) writer.WriteLine(stack);
                try
                {
                    s_File?.WriteLine(prefix + text);
                    if (type == LogType.Exception) s_File?.WriteLine(stack);
                }
                catch (IOException) { s_File = null; }
                catch (ObjectDisposedException) { s_File = null; }
            }
            Application.RaiseLog(text, stack, type);
        }
    }
}
