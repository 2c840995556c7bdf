/*
 * Loads, adjusts and saves the application's settings and per-run identity, in a manager with
 * execution order -10000 that also runs in edit mode. Awake draws random room and user ids and
 * loads ApplicationSettings.json from the cached data path, writing a default file if there is
 * none. It then attaches license-derived module flags and, in play mode, lets command-line
 * arguments override the loaded values. Next it sets the window title and photo directory through
 * the platform functions and copies non-empty server URLs into DataPath. SetOnlineStatus and
 * SaveSettings later work on the same Settings object. Once ForceOffline comes from the file or
 * from an Offline argument, online-status updates are ignored.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using _Absorber.Core.Config;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Services.License;
using _Absorber.Core.Submodules.Primitives;
using _Absorber.Core.Utility.Platform;
using _Absorber.Settings.Raw;
using _Absorber.Settings.Templates;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Localization.Settings;

namespace _Absorber.Infrastructure.Managers.ApplicationSettings
{
    [DefaultExecutionOrder(-10_000)]
    [ExecuteAlways]
    [AbsLog]
    public class ApplicationSettingsManager : AbsorberManager<ApplicationSettingsManager>
    {
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<ApplicationSettingsManager>());

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// At SubsystemRegistration, the lazy logger is rebuilt only if it was already created. A
        /// play session that starts without a domain reload then asks ZLog for a new logger instead
        /// of keeping the previous session's one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ApplicationSettingsManager>());
        }

        /// <summary>
        /// In the editor, LoadCmdArgs parses this string instead of the process command line.
        /// </summary>
        [SerializeField] public string debugArgs = "";

        /// <summary>
        /// Inspector help text built from every CommandLineArgsWrapper.Args name joined with ", ".
        /// It is not serialized.
        /// </summary>
        [NonSerialized, HideInInspector] public string odinArgsList = $"Valid Flags: {System.Enum.GetNames(typeof(CommandLineArgsWrapper.Args)).Aggregate((x, y) => $"{x}, {y}")}";

        /// <summary>
        /// LoadSettings and CreateDefault assign a new object here, so a reference taken to an
        /// earlier Settings value will not see later changes.
        /// </summary>
        [field: SerializeField] public AppSettings Settings { get; private set; }

        /// <summary>
        /// Random per-run id from Awake, which the RoomId argument can replace.
        /// </summary>
        private uint _roomId;
        public uint RoomId => _roomId;

        /// <summary>
        /// Random per-run id from Awake, which the Guid argument can replace.
        /// </summary>
        private uint _userId;
        public uint UserId => _userId;

        public IPlatformFunctions PlatformFunctions { get; private set; }

        /// <summary>
        /// Set here only by the AppMode argument.
        /// </summary>
        public ApplicationMode ApplicationMode { get; set; }

        public enum OnlineStatus
        {
            Connected,
            Disconnected,
        }

        /// <summary>
        /// Invoked by SetOnlineStatus after each accepted status code, even when the status did not
        /// change.
        /// </summary>
        public Action<OnlineStatus> OnlineStatusChange;

        #region From File

        /// <summary>
        /// Appended to DataPath.CachedDataPath, and the leading slash supplies the separator.
        /// </summary>
        private readonly string PATH = "/ApplicationSettings.json";
        /// <summary>
        /// Cleared when ForceOffline is read from the file or the Offline argument is given. It is
        /// never set back to true here, so from then on SetOnlineStatus ignores every call.
        /// </summary>
        private bool _allowConnectionUpdate = true;

        [field: SerializeField] private OnlineStatus currentOnlineStatus = OnlineStatus.Disconnected;

        #endregion

        public SystemLanguage Language
        {
            get => _language;
            // Setting the language also selects the matching Unity Localization locale, for
            // example Hebrew selects the available Hebrew locale.
            private set
            {
                _language = value;
                LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale(new(_language));
            }
        }

        private SystemLanguage _language;
        private string _roomName;

        public string RoomName
        {
            get
            {
                // Falls back to the numeric room id when no name was set, so id 4711 with no name
                // gives "4711".
                if (!string.IsNullOrEmpty(_roomName))
                    return _roomName;

                return _roomId.ToString();
            }
        }

        public OnlineStatus CurrentOnlineStatus => currentOnlineStatus;

        public override void Awake()
        {
            // ID Creation
            _roomId = (uint)UnityEngine.Random.Range(1, int.MaxValue);
            // Random.Range with int bounds excludes the upper bound, so both ids fall between 1
            // and int.MaxValue - 1 and are never 0.
            _userId = (uint)UnityEngine.Random.Range(1, int.MaxValue);

            base.Awake();

            LoadSettings();
            // Must follow LoadSettings, because loading replaces Settings and clears
            // ModuleSettings. The returned flags are not used here.
            GetModuleFlags();

            // Awake also runs in edit mode because of ExecuteAlways, so command-line overrides are
            // applied only while playing.
            if (Application.isPlaying)
                LoadCmdArgs();

            PlatformFunctions = PlatformFunctionsFactory.GetFunctionsClass();
            // Runs after the argument overrides, so the PlayerName argument shows in the title.
            // With the default settings the title is "Client_User".
            PlatformFunctions.SetWindowName($"Client_{Settings.PlayerSettings.PlayerName}");

            DataPath.PhotoPath = PlatformFunctions.GetPictureDirectory();
            // Runs again here so URL arguments from LoadCmdArgs reach DataPath. When no settings
            // file existed, LoadSettings returned before its own call, so this is the only call on
            // that path.
            LoadDataPaths();
        }

        /// <summary>
        /// Copies each of the five shareable URLs into DataPath only when it is non-null and
        /// non-empty. An empty value leaves the DataPath entry as it was.
        /// </summary>
        public void LoadDataPaths()
        {
            var shareableData = Settings.ShareableSettings;

            #region File Server Path

            var fileServerPath = shareableData.FileServerPath;
            if (fileServerPath is not null && !string.IsNullOrEmpty(fileServerPath))
                DataPath.FileServerPath = fileServerPath;

            #endregion

            #region Geo Server Path

            var geoServerPath = shareableData.GeoServerPath;
            if (geoServerPath is not null && !string.IsNullOrEmpty(geoServerPath))
                DataPath.GeoServerPath = geoServerPath;

            #endregion

            #region Video Server Path

            var videoServerPath = shareableData.VideoServerPath;
            if (videoServerPath is not null && !string.IsNullOrEmpty(videoServerPath))
                DataPath.VideoServerPath = videoServerPath;

            #endregion

            #region Services Url

            var servicesUrl = shareableData.ServicesUrl;
            if (servicesUrl is not null && !string.IsNullOrEmpty(servicesUrl))
                DataPath.ServicesPath = servicesUrl;

            #endregion

            #region Catalog Url

            var catalogUrl = shareableData.CatalogUrl;
            if (catalogUrl is not null && !string.IsNullOrEmpty(catalogUrl))
                DataPath.CatalogPath = catalogUrl;

            #endregion
        }

        public void ChangeRoomName(string newName)
        {
            // Null, empty or whitespace-only names are ignored, so the previous name or the id
            // fallback stays.
            if (string.IsNullOrWhiteSpace(newName))
                return;

            _roomName = newName;
        }

        /// <summary>
        /// Maps an integer status code. Code 1 is ignored and raises no event. Code 4 sets
        /// Connected and clears ForceOffline. Any other code, for example 0, sets Disconnected and
        /// sets ForceOffline.
        /// </summary>
        public void SetOnlineStatus(int onlineStatus)
        {
            if (!_allowConnectionUpdate)
                return;

            switch (onlineStatus)
            {
                case 1:
                    return;
                case 4:
                    currentOnlineStatus = OnlineStatus.Connected;
                    // Changes ForceOffline only in memory; it reaches the file only if
                    // SaveSettings is called later.
                    Settings.ServerSettings.ForceOffline = false;
                    break;
                default:
                    currentOnlineStatus = OnlineStatus.Disconnected;
                    Settings.ServerSettings.ForceOffline = true;
                    break;
            }

            OnlineStatusChange?.Invoke(CurrentOnlineStatus);
        }

        /// <summary>
        /// When the file is missing, defaults are built and written and the method returns at once.
        /// The post-load steps (data paths, map size fix, log level and language) then do not run
        /// here.
        /// </summary>
        public void LoadSettings()
        {
            var path = DataPath.CachedDataPath + PATH;

            if (!File.Exists(path))
            {
                // Time to create a new settings file.
                CreateDefault();
                var defaultJson = JsonConvert.SerializeObject(Settings, Formatting.Indented);
                File.WriteAllText(path, defaultJson, Encoding.UTF8);
                return;
            }

            var startupText = File.ReadAllText(path); // Reads the Data.
            Settings = JsonConvert.DeserializeObject<AppSettings>(startupText); // Writes To Object
            Settings.ModuleSettings = null; // Don't save this, this is a runtime-only object

            // A ForceOffline stored in the file locks the online status for the whole run.
            if (Settings.ServerSettings.ForceOffline)
                _allowConnectionUpdate = false;

            DataPath.PhotoPath = PlatformFunctionsFactory.GetFunctionsClass().GetPictureDirectory();
            LoadDataPaths();

            // A stored MapMaxDim of 0 is treated as unset and replaced by 2, the same value the
            // default file uses.
            if (Settings.MapSettings.MapMaxDim == 0)
                Settings.MapSettings.MapMaxDim = 2;

            var minLogLevel = Settings.minLogLevel;

            // Reconfigures logging with the file's minimum log level before any later log calls in
            // this class.
            ZLog.ConfigureLogFactory(ZLog.LogLocation, minLogLevel);

            AssignLanguage(Settings.Language);
        }

        public void SaveSettings()
        {
            // SaveSettings requires a loaded Settings object; a null one is only logged.
            Logger.TraceFunction(this, nameof(SaveSettings));

            if (Settings is null)
            {
                Logger.Warning(this, $"Attempted to save an empty settings file!");
                return;
            }

            var path = DataPath.CachedDataPath + PATH;

            // Time to create a new settings file.
            if (!File.Exists(path))
            {
                // When the file is missing, CreateDefault replaces the in-memory Settings, so the
                // default values are what gets written.
                CreateDefault();
            }

            var cloneSettings = Settings;
            // ModuleSettings is left out of the saved file.
            cloneSettings.ModuleSettings = null; // Don't save this, this is a runtime-only object
            var settingsJson = JsonConvert.SerializeObject(cloneSettings, Formatting.Indented);
            File.WriteAllText(path, settingsJson, Encoding.UTF8);
        }

        /// <summary>
        /// In the editor the arguments come from debugArgs, and in a build from the process command
        /// line. Each recognized argument is applied in the order AllArgs gives. Numeric values
        /// that fail to parse are skipped and keep the earlier value, for example a ServerPort of
        /// "70000" does not fit a ushort.
        /// </summary>
        private void LoadCmdArgs()
        {
            CommandLineArgsWrapper cmdArgs;

            if (Application.isEditor)
            {
                cmdArgs = new CommandLineArgsWrapper(debugArgs);
            }
            else
            {
                cmdArgs = new CommandLineArgsWrapper();
            }

            // This log lists the process arguments even in the editor, where debugArgs is what
            // gets applied.
            Logger.Information(this,
                $"Loading the following Cmd Args: {Environment.GetCommandLineArgs().Aggregate((string x, string y) => $"{x}, {y}")}");

            foreach (var cmdArgsAllArg in cmdArgs.AllArgs)
            {
                var value = cmdArgs.GetArgValue(cmdArgsAllArg);

                switch (cmdArgsAllArg)
                {
                    case CommandLineArgsWrapper.Args.ServerIp:
                        Settings.ServerSettings.ServerIP = value;
                        break;

                    case CommandLineArgsWrapper.Args.ServerPort:
                        if (ushort.TryParse(value, out var flagValue))
                            Settings.ServerSettings.ServerPort = flagValue;
                        break;

                    case CommandLineArgsWrapper.Args.SimulationIp:
                        Settings.ServerSettings.SimulationIP = value;
                        break;

                    case CommandLineArgsWrapper.Args.HololensIp:
                        Settings.PlayerSettings.HololensIpAddress = value;
                        break;

                    case CommandLineArgsWrapper.Args.PlayerName:
                        Settings.PlayerSettings.PlayerName = value;
                        break;

                    // Flag arguments such as this one, Host and Offline ignore their value.
                    case CommandLineArgsWrapper.Args.HideDebugGUI:
                        Settings.HideDebugGUI = true;
                        break;

                    case CommandLineArgsWrapper.Args.Host:
                        Settings.PlayerSettings.IsHost = true;
                        break;

                    case CommandLineArgsWrapper.Args.Offline:
                        Settings.ServerSettings.ForceOffline = true;
                        // Offline also locks the online status, as a ForceOffline value read from
                        // the file does.
                        _allowConnectionUpdate = false;
                        break;

                    case CommandLineArgsWrapper.Args.HololensBitRate:
                        if (uint.TryParse(value, out var bitrate))
                            Settings.PlayerSettings.HololensBitRate = bitrate;
                        break;

                    case CommandLineArgsWrapper.Args.HololensVideoCodec:
                        Settings.PlayerSettings.HololensVideoCodec = value;
                        break;

                    case CommandLineArgsWrapper.Args.RoomId:
                        // A non-numeric RoomId such as "abc" leaves the random id in place.
                        if (uint.TryParse(value, out var roomId))
                            _roomId = roomId;
                        break;

                    case CommandLineArgsWrapper.Args.Guid:
                        if (uint.TryParse(value, out var userId))
                            _userId = userId;
                        break;

                    case CommandLineArgsWrapper.Args.RoomName:
                        // Assigned directly, without ChangeRoomName's whitespace check.
                        _roomName = value;
                        break;

                    case CommandLineArgsWrapper.Args.AudioPort:
                        if (ushort.TryParse(value, out var audioPort))
                            Settings.PlayerSettings.AudioPort = audioPort;
                        break;

                    case CommandLineArgsWrapper.Args.AppMode:
                        // Parsed case-insensitively, and an unknown name leaves ApplicationMode
                        // unchanged. AbsorberWithViewRendering is then replaced by
                        // AbsorberWithStreaming.
                        if (Enum.TryParse<ApplicationMode>(value, true, out var appMode))
                        {
                            ApplicationMode = appMode;

                            if (appMode == ApplicationMode.AbsorberWithViewRendering)
                                ApplicationMode = ApplicationMode.AbsorberWithStreaming;
                        }
                        break;

                    case CommandLineArgsWrapper.Args.Language:
                        AssignLanguage(value);
                        // Writes back the normalized enum name, so "he-IL" becomes Hebrew and is
                        // stored as "Hebrew".
                        Settings.Language = Language.ToString();
                        break;
                    
                    case CommandLineArgsWrapper.Args.Services:
                        // These URL overrides reach DataPath only through the LoadDataPaths call
                        // that Awake makes afterwards.
                        Settings.ShareableSettings.ServicesUrl = value;
                        break;
                    
                    case CommandLineArgsWrapper.Args.FileServerUrl:
                        Settings.ShareableSettings.FileServerPath = value;
                        break;
                    
                    case CommandLineArgsWrapper.Args.GeoServerUrl:
                        Settings.ShareableSettings.GeoServerPath = value;
                        break;
                    
                    case CommandLineArgsWrapper.Args.VideoServerUrl:
                        Settings.ShareableSettings.VideoServerPath = value;
                        break;
                    
                    case CommandLineArgsWrapper.Args.CatalogUrl:
                        Settings.ShareableSettings.CatalogUrl = value;
                        break;
                }
            }
        }

        /// <summary>
        /// First tries a case-insensitive SystemLanguage name. A parsed language other than English
        /// or Hebrew is logged and replaced by Hebrew. Otherwise the first two characters are
        /// compared, case-insensitively, with "en" and "he", so "en-US" gives English. Anything
        /// else leaves Language unchanged. The default "english" parses to English.
        /// </summary>
        private void AssignLanguage(string value)
        {
            if (Enum.TryParse(value, true, out SystemLanguage examLanguage))
            {
                Language = examLanguage;

                switch (examLanguage)
                {
                    case SystemLanguage.English:
                    case SystemLanguage.Hebrew:
                        break;
                    default:
                        Logger.Warning(this, $"Unsupported language: {examLanguage}. Setting to default.");
                        Language = SystemLanguage.Hebrew;
                        break;
                }
            }
            else
            {
                if (string.Compare(value, 0, "en", 0, 2, StringComparison.OrdinalIgnoreCase) == 0)
                    Language = SystemLanguage.English;
                if (string.Compare(value, 0, "he", 0, 2, StringComparison.OrdinalIgnoreCase) == 0)
                    Language = SystemLanguage.Hebrew;
            }
        }

        /// <summary>
        /// Creates a new ModuleSettings holding the license FeatureHash, replacing any earlier one,
        /// and returns the same bits cast to ModuleFlags.
        /// </summary>
        public ModuleFlags GetModuleFlags()
        {
            uint rawFlags = AbsorberLicense.FeatureHash;

            Settings.ModuleSettings = new ModuleSettings
            {
                FeatureHash = rawFlags
            };

            return (ModuleFlags)Settings.ModuleSettings.FeatureHash;
        }

        private void CreateDefault()
        {
            // Setup Default Settings
            var settings = new AppSettings(
                2,
                new MapSettings()
                {
                    MapMaxDim = 2,
                    MapMinDim = 0.8f,
                    TilesetCameraMegaPixels = 2
                },
                new PlayerSettings()
                {
                    PlayerName = "User",
                    HololensIpAddress = string.Empty,
                    HololensBitRate = 30_000,
                    HololensVideoCodec = "H265",
                    AudioPort = 1234
                },
                new ServerSettings()
                {
                    ServerIP = "127.0.0.1",
                    ServerPort = PortsConventions.NetCode,
                    SimulationIP = "127.0.0.1",
                    ForceOffline = false,
                    IMessageListenPort = PortsConventions.IMessageListen,
                    IMessageRequestPort = PortsConventions.IMessageRequest,
                    HttpTimeOutSeconds = 10
                },
                null,
                new ShareableSettings
                {
                    VideoServerPath = "http://127.0.0.1:9997",
                    GeoServerPath = "http://127.0.0.1:8080",
                    FileServerPath = "http://127.0.0.1:6062",
                    CatalogUrl = "http://127.0.0.1:6062/Catalog",
                    ServicesUrl = "http://127.0.0.1:6062/Services.json"
                },
                true, "english");

            Settings = settings;
        }
    }
}
