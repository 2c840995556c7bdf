using System.Collections.Generic;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using static CalriNia.Player.Ares.AresConfigurations;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The ARES settings assets: the category containers of the two master containers (application settings and hand-menu
    /// settings) with the items the app reads at start-up, each with its default value.
    /// </summary>
    public static class AresSettings
    {
        /// <summary>The application settings' categories (the player's test categories are added after these).</summary>
        public static List<BaseCategorySettingsContainerConfiguration> Categories() => new List<BaseCategorySettingsContainerConfiguration>
        {
            SettingsCategory("MultiUser",
                ("ConnectionPort", SettingsValueTypes.Int, 18235), ("BroadcastPort", SettingsValueTypes.Int, 18250), ("MaxPortMultiInstances", SettingsValueTypes.Int, 18240),
                ("MinSharingPort", SettingsValueTypes.Int, 20000), ("MaxSharingPort", SettingsValueTypes.Int, 20050), ("SpectatorPort", SettingsValueTypes.Int, 10090),
                // The scene panel's (SceneViewManager) automatic sharing and receiving of models in a session.
                ("AutoShareFiles", SettingsValueTypes.Bool, false), ("AutoGetSharedFiles", SettingsValueTypes.Bool, false)),
            // The streamed head-set the Isar preparation loads (EditorSettings) and saves (General); the language index (General).
            SettingsCategory("EditorSettings", ("StreamSignalingSetting", SettingsValueTypes.String, "HoloLens 2")),
            SettingsCategory("General", ("StreamSignalingSetting", SettingsValueTypes.String, "HoloLens 2"), ("Language", SettingsValueTypes.Int, 0)),
            SettingsCategory("localization", ("Language", SettingsValueTypes.Int, 0)),
            SettingsCategory("SceneManagement"), SettingsCategory("AugmentedReality"), ImportSettings.Category(),
            SettingsCategory("VirtualReality",
                ("Surrounding", SettingsValueTypes.Int, 0), ("Teleport", SettingsValueTypes.Bool, true), ("FlyNavigation", SettingsValueTypes.Bool, false),
                ("LockYAxis", SettingsValueTypes.Bool, true), ("FlyMode", SettingsValueTypes.Int, 0), ("SkyboxGroundUiSelectedColor", SettingsValueTypes.Int, 0),
                ("SkyboxGroundHeight", SettingsValueTypes.Float, 0f)),
            SettingsCategory("ToolCustomization", ("ViewDistanceMode", SettingsValueTypes.Int, 0)),
            SettingsCategory("HandAttachment", ("HandCaptureUiSelectedColor", SettingsValueTypes.Int, 0), ("HandAnimationUiSelectedColor", SettingsValueTypes.Int, 0)),
            // 035's hand capture keeps its animation colours (JSON) in this category.
            SettingsCategory("MY_SETTINGS", ("HandAnimationColors", SettingsValueTypes.String, "")),
        };

        /// <summary>The hand-menu settings' categories: the tool modes each hand-menu row offers (one selected each).</summary>
        public static List<BaseCategorySettingsContainerConfiguration> HandMenuCategories() => new List<BaseCategorySettingsContainerConfiguration>
        {
            SettingsCategory("HandMenu",
                ("SelectionMode", SettingsValueTypes.MultiEnumeration, new MultiEnum(new List<int> { 0 })),
                ("ManipulationMode", SettingsValueTypes.MultiEnumeration, new MultiEnum(new List<int> { 0 })),
                ("GeneralMode", SettingsValueTypes.MultiEnumeration, new MultiEnum(new List<int> { 0 }))),
        };
    }
}
