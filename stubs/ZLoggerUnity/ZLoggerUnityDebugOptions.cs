// Stand-in for ZLogger.Unity's ZLoggerUnityDebugOptions (ZLogger's Unity console sink): options of the sink that writes to UnityEngine.Debug.
namespace ZLogger.Unity
{
    public class ZLoggerUnityDebugOptions : ZLoggerOptions
    {
        /// <summary>When set, exception stack traces are cleaned up before printing; the stand-in prints them as they are either way.</summary>
        public bool PrettyStacktrace { get; set; } = true;
    }
}
