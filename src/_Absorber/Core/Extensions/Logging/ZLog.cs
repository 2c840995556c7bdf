/*
 * Builds and holds one process-wide logger factory that writes each entry both to the Unity
 * console, prefixed with its category, and to a JSON file, and hands out category loggers from it.
 * A default factory targeting Logs/BackupLog.Json is built during static initialization.
 * ConfigureLogFactory replaces it with one for a new file and minimum level. Both paths record the
 * chosen file and level in the public properties. Loggers obtained before a reconfigure come from
 * the earlier factory.
 */
using System;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using Absorber;
using Microsoft.Extensions.Logging;
using ZLogger;
using ZLogger.Formatters;
using ZLogger.Unity;

namespace _Absorber.Core.Extensions.Logging
{
    public static class ZLog
    {
        public static LogLevel CurrentLogLevel { get; private set; } = LogLevel.Information;
        public static string LogLocation { get; private set; } = "Logs/BackupLog.Json";

        /// <summary>
        /// The argument is evaluated here, so BuildLoggerFactory runs during static initialization;
        /// it reads LogLocation, which works because static initializers run in textual order and
        /// LogLocation is set above.
        /// </summary>
        private static Lazy<ILoggerFactory> _lazyNormalLogFactory =
            new(BuildLoggerFactory(LogLocation));

        private static ILoggerFactory Factory => _lazyNormalLogFactory.Value;

        
        private static ILoggerFactory BuildLoggerFactory(string logLoc, LogLevel minLogLevel = LogLevel.Information)
        {
            LogLocation = logLoc;
            CurrentLogLevel = minLogLevel;
            return LoggerFactory.Create(logging =>
            {
                logging.SetMinimumLevel(minLogLevel);

                logging.AddZLoggerUnityDebug(options =>
                {
                    options.PrettyStacktrace = false;
                    options.UsePlainTextFormatter(formatter =>
                    {
                        // The {0} hole is filled by template.Format with the category, so a
                        // console line starts like "##GeoidHeights: ".
                        formatter.SetPrefixFormatter($"##{0}: ", static (in MessageTemplate template, in LogInfo info) =>
                        {
                            template.Format(info.Category);
                        });
                    });
                });
                logging.AddZLoggerFile(logLoc, options =>
                {
                    options.UseJsonFormatter(formatter =>
                    {
                        formatter.JsonSerializerOptions = JsonSerializerOptions.Default;
                        // Shortens the keys to @t for timestamp, @m for message, @l for level and
                        // @x for exception; all other property names keep the library defaults.
                        formatter.JsonPropertyNames = JsonPropertyNames.Default with
                        {
                            Timestamp = JsonEncodedText.Encode("@t"),
                            Message = JsonEncodedText.Encode("@m"),
                            LogLevel = JsonEncodedText.Encode("@l"),
                            Exception = JsonEncodedText.Encode("@x")
                        };
                        formatter.IncludeProperties = IncludeProperties.Default;
                    });
                });
            });
        }

        public static void ConfigureLogFactory(string loggingLocation, LogLevel minLogLevel)
        {
            // The extension is forced to .json, e.g. "Logs/run.txt" becomes "Logs/run.json".
            _lazyNormalLogFactory = new Lazy<ILoggerFactory>(BuildLoggerFactory(Path.ChangeExtension(loggingLocation, ".json")
                , minLogLevel));
        }

        public static ILogger GetLogger<T>() where T : class
        {
            return Factory.CreateLogger(typeof(T).Name);
        }
        public static ILogger GetLogger(string categoryName)
        {
            return Factory.CreateLogger(categoryName);
        }
        
    }
}
