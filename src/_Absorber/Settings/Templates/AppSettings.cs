/*
 * Root of the persisted settings, read and written with Newtonsoft.Json. It groups the per-area
 * settings objects with a few scalar options.
 */
using System;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace _Absorber.Settings.Templates
{
    /// <summary>
    /// The application settings saved as ApplicationSettings.json in the cache folder.
    /// ModuleSettings is runtime-only and is cleared before saving.
    /// </summary>
    [Serializable]
    public class AppSettings
    {
        public int QualityLevel;
        public MapSettings MapSettings;
        public PlayerSettings PlayerSettings;
        public ServerSettings ServerSettings;
        public ModuleSettings ModuleSettings;
        public ShareableSettings ShareableSettings;
        public bool HideDebugGUI;
        public string Language;

        /// <summary>
        /// Lowest level written to the log.
        /// </summary>
        public LogLevel minLogLevel = LogLevel.Information;

        /// <summary>
        /// Leaves every settings object null, so code that builds settings this way must fill them
        /// in itself.
        /// </summary>
        public AppSettings()
        {
        }

        /// <summary>
        /// Newtonsoft.Json uses this constructor when reading. Missing sections arrive as null and
        /// are replaced with fresh defaults, so a partial file still loads. minLogLevel is not a
        /// parameter, so it is set afterwards only when present and otherwise stays Information.
        /// </summary>
        [JsonConstructor]
        public AppSettings(int qualityLevel, MapSettings mapSettings, PlayerSettings playerSettings, ServerSettings serverSettings,
            ModuleSettings moduleSettings, ShareableSettings shareableSettings, bool hideDebugGUI, string language)
        {
            QualityLevel = qualityLevel;
            MapSettings = mapSettings ?? new MapSettings();
            PlayerSettings = playerSettings ?? new PlayerSettings();
            ServerSettings = serverSettings ?? new ServerSettings();
            // Unlike its neighbours, ModuleSettings gets no default and stays null when it is
            // absent.
            ModuleSettings = moduleSettings;
            ShareableSettings = shareableSettings ?? new ShareableSettings();
            HideDebugGUI = hideDebugGUI;
            Language = language;
        }
    }
}
