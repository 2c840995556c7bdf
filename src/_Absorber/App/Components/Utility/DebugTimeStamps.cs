/*
 * A UnityEngine.ILogger singleton that writes each message as a timestamped line to
 * Logs/Absorber.log under the current directory, then forwards the same call to a
 * UnityEngine.Logger built on Debug.unityLogger's handler. On construction it creates the Logs
 * folder if needed and copies any existing Absorber.log over Absorber_Prev.log. New lines are
 * still appended to Absorber.log, so that file keeps growing across runs. Every logging method
 * opens the file, appends one line and closes it again before forwarding.
 */
using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace _Absorber.App.Components.Utility
{
    public class DebugTimeStamps : ILogger
    {
        /// <summary>
        /// Created once when the type initializes; the constructor is private, so this is the only
        /// instance.
        /// </summary>
        public static DebugTimeStamps Logger { get; } = new();
        
        /// <summary>
        /// Determines whether the <see cref="T:UnityEngine.ILogger"/> will log messages.
        /// </summary>
        public bool logEnabled { get; set; } = true;

        /// <summary>
        /// Defines which LogType are logged by <see cref="T:UnityEngine.ILogger"/>.
        /// </summary>
        public LogType filterLogType { get; set; } = LogType.Assert;

        /// <summary>
        /// Static, so the handler and the forwarding logger are shared by the instance.
        /// </summary>
        private static ILogHandler _unityLoggerInterface;
        private static UnityEngine.Logger _unityLogger;
        private readonly string _loggerDirectory = Path.Combine(Directory.GetCurrentDirectory(), "Logs");
        private const string _loggerFileName = "Absorber.log";
        private const string _loggerPrevFileName = "Absorber_Prev.log";

        private readonly string _loggerPath;
        private readonly string _loggerPrevPath;
        public ILogHandler logHandler
        {
            get { return _unityLoggerInterface; }
            set { _unityLoggerInterface = value; }
        }

        private DebugTimeStamps()
        {
            // The forwarding logger is built only once, from whatever handler Debug.unityLogger
            // has at that moment.
            if (_unityLogger == null)
            {
                _unityLoggerInterface = Debug.unityLogger.logHandler;
                _unityLogger = new UnityEngine.Logger(_unityLoggerInterface);
            }

            if (!Directory.Exists(_loggerDirectory))
            {
                Directory.CreateDirectory(_loggerDirectory);
            }

            _loggerPrevPath = Path.Combine(_loggerDirectory, _loggerPrevFileName);
            _loggerPath = Path.Combine(_loggerDirectory, _loggerFileName);
            if (File.Exists(_loggerPath))
            {
                // The true argument overwrites any earlier Absorber_Prev.log.
                File.Copy(_loggerPath,_loggerPrevPath, true);
            }
        }


        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            // string.Format throws FormatException if the format references more arguments than
            // are supplied. This overload writes the formatted text without a log-type prefix.
            string text = string.Format(format, args);
            WriteToFile(text);

            _unityLogger.LogFormat(logType, context, format, args);
        }

        public bool IsLogTypeAllowed(LogType logType)
        {
            return _unityLogger.IsLogTypeAllowed(logType);
        }

        public void Log(LogType logType, object message)
        {
            // The log type and the message are joined with no separator. For example, Warning plus
            // "Low battery" is written as "WarningLow battery".
            WriteToFile(logType + message?.ToString());
            _unityLogger.Log(logType, message);
        }

        public void Log(LogType logType, object message, Object context)
        {
            // A null or destroyed context adds nothing, because ContextName returns null.
            WriteToFile(logType + message?.ToString() + ContextName(context));
            _unityLogger.Log(logType, message, context);
        }

        public void Log(LogType logType, string tag, object message)
        {
            WriteToFile(logType + tag + message?.ToString());
            _unityLogger.Log(logType, tag, message);
        }

        public void Log(LogType logType, string tag, object message, Object context)
        {
            WriteToFile(tag + message?.ToString() + ContextName(context));
            _unityLogger.Log(logType, tag, message, context);
        }

        public void Log(object message)
        {
            WriteToFile(message?.ToString());
            _unityLogger.Log(message);
        }

        public void Log(string tag, object message)
        {
            WriteToFile(tag + message?.ToString());
            _unityLogger.Log(tag, message);
        }

        public void Log(string tag, object message, Object context)
        {
            WriteToFile(tag + message?.ToString() + ContextName(context));
            _unityLogger.Log(tag, message, context);
        }

        public void LogError(string tag, object message)
        {
            WriteToFile(tag + message?.ToString());
            _unityLogger.LogError(tag, message);
        }

        public void LogError(string tag, object message, Object context)
        {
            WriteToFile(tag + message?.ToString() + ContextName(context));
            _unityLogger.LogError(tag, message, context);
        }

        public void LogException(Exception exception)
        {
            // Only the exception message goes to the file; the stack trace reaches only the Unity
            // logger.
            WriteToFile(exception.Message);
            _unityLogger.LogException(exception);
        }

        public void LogException(Exception exception, Object context)
        {
            WriteToFile(exception.Message + ContextName(context));
            _unityLogger.LogException(exception, context);
        }

        public void LogFormat(LogType logType, string format, params object[] args)
        {
            string text = string.Format(format, args);
            // Unlike the overload that takes a context, this one prefixes the log type before the
            // formatted text.
            WriteToFile(logType + text);

            _unityLogger.LogFormat(logType, format, args);
        }

        public void LogWarning(string tag, object message)
        {
            WriteToFile(tag + message?.ToString());
            _unityLogger.LogWarning(tag, message);
        }

        public void LogWarning(string tag, object message, Object context)
        {
            WriteToFile(tag + message?.ToString() + ContextName(context));
            _unityLogger.LogWarning(tag, message, context);
        }

        /// <summary>
        /// The context's name for the file text, or null, which adds nothing, when the context is
        /// null or destroyed.
        /// </summary>
        private static string ContextName(Object context)
        {
            return context != null ? context.name : null;
        }

        private void WriteToFile(string text)
        {
            using (StreamWriter _writer = File.AppendText(_loggerPath))
            {
                // DateTime.Now is written in the current culture's default format, ahead of a
                // colon and the text.
                _writer.WriteLine($"{DateTime.Now}: {text}");
            }
        }
    }
}
