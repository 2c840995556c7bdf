using Microsoft.Extensions.Logging;

namespace _Absorber.Core.Extensions.Logging
{
    /// <summary>
    /// Names for the minimum log level in the application settings (AppSettings.minLogLevel).
    /// </summary>
    public static class MinLogLevel
    {
        public const LogLevel Trace = LogLevel.Trace;
        public const LogLevel Debug = LogLevel.Debug;
        public const LogLevel Information = LogLevel.Information;
        public const LogLevel Warning = LogLevel.Warning;
        public const LogLevel Error = LogLevel.Error;
        public const LogLevel Critical = LogLevel.Critical;
        public const LogLevel None = LogLevel.None;
    }
}
