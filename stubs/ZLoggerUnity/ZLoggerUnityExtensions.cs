// Stand-in for ZLogger.Unity's builder extensions (ZLogger's Unity console sink): AddZLoggerUnityDebug registers the UnityEngine.Debug sink.
using System;
using Microsoft.Extensions.Logging;

namespace ZLogger.Unity
{
    public static class ZLoggerUnityExtensions
    {
        public static ILoggingBuilder AddZLoggerUnityDebug(this ILoggingBuilder builder) => builder.AddZLoggerUnityDebug(_ => { });

        public static ILoggingBuilder AddZLoggerUnityDebug(this ILoggingBuilder builder, Action<ZLoggerUnityDebugOptions> configure)
        {
            var options = new ZLoggerUnityDebugOptions();
            configure?.Invoke(options);
            return builder.AddZLoggerLogProcessor(new UnityDebugLogProcessor(options));
        }
    }
}
