// Stand-in for Unity's UnityEngine.Device.Application (core module): the device-simulator-aware façade; in a player it forwards to UnityEngine.Application.
namespace UnityEngine.Device
{
    public static class Application
    {
        public static string absoluteURL => UnityEngine.Application.absoluteURL;
        public static string buildGUID => UnityEngine.Application.buildGUID;
        public static string companyName => UnityEngine.Application.companyName;
        public static string dataPath => UnityEngine.Application.dataPath;
        public static bool genuine => UnityEngine.Application.genuine;
        public static string identifier => UnityEngine.Application.identifier;
        public static NetworkReachability internetReachability => UnityEngine.Application.internetReachability;
        public static bool isBatchMode => UnityEngine.Application.isBatchMode;
        public static bool isConsolePlatform => UnityEngine.Application.isConsolePlatform;
        public static bool isEditor => UnityEngine.Application.isEditor;
        public static bool isFocused => UnityEngine.Application.isFocused;
        public static bool isMobilePlatform => UnityEngine.Application.isMobilePlatform;
        public static bool isPlaying => UnityEngine.Application.isPlaying;
        public static string persistentDataPath => UnityEngine.Application.persistentDataPath;
        public static RuntimePlatform platform => UnityEngine.Application.platform;
        public static string productName => UnityEngine.Application.productName;
        public static bool runInBackground { get => UnityEngine.Application.runInBackground; set => UnityEngine.Application.runInBackground = value; }
        public static string streamingAssetsPath => UnityEngine.Application.streamingAssetsPath;
        public static SystemLanguage systemLanguage => UnityEngine.Application.systemLanguage;
        public static int targetFrameRate { get => UnityEngine.Application.targetFrameRate; set => UnityEngine.Application.targetFrameRate = value; }
        public static string temporaryCachePath => UnityEngine.Application.temporaryCachePath;
        public static string unityVersion => UnityEngine.Application.unityVersion;
        public static string version => UnityEngine.Application.version;

        public static event UnityEngine.Application.LogCallback logMessageReceived
        {
            add => UnityEngine.Application.logMessageReceived += value;
            remove => UnityEngine.Application.logMessageReceived -= value;
        }

        public static event System.Action quitting
        {
            add => UnityEngine.Application.quitting += value;
            remove => UnityEngine.Application.quitting -= value;
        }

        public static event System.Func<bool> wantsToQuit
        {
            add => UnityEngine.Application.wantsToQuit += value;
            remove => UnityEngine.Application.wantsToQuit -= value;
        }

        public static event System.Action<bool> focusChanged
        {
            add => UnityEngine.Application.focusChanged += value;
            remove => UnityEngine.Application.focusChanged -= value;
        }

        public static void Quit() => UnityEngine.Application.Quit();
        public static void Quit(int exitCode) => UnityEngine.Application.Quit(exitCode);
        public static void OpenURL(string url) => UnityEngine.Application.OpenURL(url);
    }
}
