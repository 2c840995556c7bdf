// Stand-in for Unity's UnityEngine.Application (core module): quit with an exit code, real folders the host sets, the player log (Player.log in the persistent folder, as a Windows player writes it), log events, platform facts.
using System;
using System.IO;

namespace UnityEngine
{
    public class Application
    {
        static string s_DataPath;
        static string s_PersistentDataPath;
        static string s_StreamingAssetsPath;
        static string s_TemporaryCachePath;
        static string s_ConsoleLogPath;
        internal static bool s_IsFocused = true;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public delegate void LowMemoryCallback();

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event LowMemoryCallback lowMemory;
        public static event Func<bool> wantsToQuit;
        public static event Action quitting;
        public static event Action unloading;
        public static event Action<bool> focusChanged;
        public static event Action<string> deepLinkActivated;

        static string DefaultRoot => Path.Combine(Path.GetTempPath(), "unity-standin", productName);

        static string Ensure(ref string field, string fallback)
        {
            if (field == null)
            {
                field = fallback;
            }
            Directory.CreateDirectory(field);
            return field;
        }

        internal static void SetPaths(string dataPath, string persistentDataPath, string streamingAssetsPath, string temporaryCachePath)
        {
            s_DataPath = Path.GetFullPath(dataPath).Replace('\\', '/');
            s_PersistentDataPath = Path.GetFullPath(persistentDataPath).Replace('\\', '/');
            s_StreamingAssetsPath = Path.GetFullPath(streamingAssetsPath).Replace('\\', '/');
            s_TemporaryCachePath = Path.GetFullPath(temporaryCachePath).Replace('\\', '/');
            foreach (var p in new[] { s_DataPath, s_PersistentDataPath, s_StreamingAssetsPath, s_TemporaryCachePath })
                Directory.CreateDirectory(p);
            // A Windows player writes its log to Player.log in the persistent data folder, begun anew at each start.
            s_ConsoleLogPath = s_PersistentDataPath + "/Player.log";
            ConsoleLogHandler.OpenLogFile(s_ConsoleLogPath);
        }

        /// <summary>
        /// Until the host calls SetPaths, each folder falls back to one under the system temp
        /// folder and is created on first read, while Unity gives the player's own folders.
        /// </summary>
        public static string dataPath => Ensure(ref s_DataPath, Path.Combine(DefaultRoot, "Data").Replace('\\', '/'));
        public static string persistentDataPath => Ensure(ref s_PersistentDataPath, Path.Combine(DefaultRoot, "Persistent").Replace('\\', '/'));
        public static string streamingAssetsPath => Ensure(ref s_StreamingAssetsPath, Path.Combine(DefaultRoot, "Data", "StreamingAssets").Replace('\\', '/'));
        public static string temporaryCachePath => Ensure(ref s_TemporaryCachePath, Path.Combine(DefaultRoot, "Cache").Replace('\\', '/'));
        public static string consoleLogPath => s_ConsoleLogPath ?? "";

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isBatchMode => Engine.Headless;
        public static bool isFocused => s_IsFocused;
        public static bool isMobilePlatform => false;
        public static bool isConsolePlatform => false;
        public static bool genuine => true;
        public static bool genuineCheckAvailable => false;
        public static bool isLoadingLevel => false;

        public static RuntimePlatform platform { get; set; } =
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer :
            OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// In Unity this and the other product facts are read-only, but here the host can set them.
        /// </summary>
        public static string productName { get; set; } = "Player";
        public static string companyName { get; set; } = "DefaultCompany";
        public static string identifier { get; set; } = "com.DefaultCompany.Player";
        public static string version { get; set; } = "1.0";
        public static string unityVersion => "2022.3.0f1";
        public static string buildGUID { get; set; } = "00000000000000000000000000000000";
        public static string installerName => "";
        public static string absoluteURL { get; set; } = "";
        public static string cloudProjectId => "";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; } = true;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static ApplicationInstallMode installMode => ApplicationInstallMode.Store;
        public static ApplicationSandboxType sandboxType => ApplicationSandboxType.NotSandboxed;
        public static bool isInstalledFromStore => false;

        public static void Quit() => Quit(0);

        public static void Quit(int exitCode) => Engine.RequestQuit(exitCode);

        /// <summary>
        /// Only raises unloading here, while Unity also unloads the player and its scenes.
        /// </summary>
        public static void Unload() => unloading?.Invoke();

        /// <summary>
        /// Only writes a log line here, while Unity opens the address in the system's default
        /// handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log($"Application.OpenURL: {url}");

        public static bool CanStreamedLevelBeLoaded(string levelName) => SceneManagement.SceneManager.IsRegistered(levelName);

        public static bool CanStreamedLevelBeLoaded(int levelIndex) => SceneManagement.SceneManager.IsRegistered(levelIndex);

        /// <summary>
        /// Always returns ScriptOnly, because SetStackTraceLogType below stores nothing, while
        /// Unity keeps one setting per log type.
        /// </summary>
        public static StackTraceLogType GetStackTraceLogType(LogType logType) => StackTraceLogType.ScriptOnly;

        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) { }

        public static bool HasUserAuthorization(UserAuthorization mode) => false;

        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) => AsyncOperation.Completed();

        internal static bool RaiseWantsToQuit()
        {
            if (wantsToQuit == null) return true;
            foreach (Func<bool> f in wantsToQuit.GetInvocationList())
            {
                try { if (!f()) return false; }
                catch (Exception e) { Debug.LogException(e); }
            }
            return true;
        }

        internal static void RaiseQuitting()
        {
            try { quitting?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void RaiseFocusChanged(bool focus)
        {
            try { focusChanged?.Invoke(focus); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void RaiseLowMemory() => lowMemory?.Invoke();

        internal static void RaiseDeepLink(string url) => deepLinkActivated?.Invoke(url);

        internal static bool HasLogListeners => logMessageReceived != null || logMessageReceivedThreaded != null;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (Engine.IsMainThreadOrUnset)
                try { logMessageReceived?.Invoke(condition, stackTrace, type); } catch { }
            try { logMessageReceivedThreaded?.Invoke(condition, stackTrace, type); } catch { }
        }
    }
}
