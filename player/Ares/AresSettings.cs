using System.Collections.Generic;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Utilities.TypeUtils;
using static CalriNia.Player.Ares.AresConfigurations;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The ARES settings assets: the category containers of the two master containers (application settings and hand-menu
    /// settings) with the items the app reads at start-up, each with its default value.
    /// </summary>
    public static class AresSettings
    {
        /// <summary>The application settings' categories (the player's test categories are added before the last two).</summary>
        public static List<BaseCategorySettingsContainerConfiguration> Categories() => new List<BaseCategorySettingsContainerConfiguration>
        {
            SettingsCategory("MultiUser",
                ("ConnectionPort", SettingsValueTypes.Int, 18235), ("BroadcastPort", SettingsValueTypes.Int, 18250), ("MaxPortMultiInstances", SettingsValueTypes.Int, 18240),
                ("MinSharingPort", SettingsValueTypes.Int, 20000), ("MaxSharingPort", SettingsValueTypes.Int, 20050), ("SpectatorPort", SettingsValueTypes.Int, 10090),
                ("AutoShareFiles", SettingsValueTypes.Bool, false), ("AutoGetSharedFiles", SettingsValueTypes.Bool, false),
                ("AutoAcceptConnectionRequests", SettingsValueTypes.Bool, false)),
            // The streamed head-set (the Isar preparation loads and saves it in General); the language (General: a choice of the
            // app's locales, by index).
            SettingsCategory("EditorSettings", ("StreamSignalingSetting", SettingsValueTypes.String, "HoloLens 2")),
            SettingsCategory("General", item => { if (item.Key == "Language") item.EnumValue = Choices(LocalizationScene.Codes); },
                ("StreamSignalingSetting", SettingsValueTypes.String, "HoloLens 2"), ("Language", SettingsValueTypes.Enumeration, 0),
                ("ShowMainMenu", SettingsValueTypes.Bool, true), ("ShowHandMesh", SettingsValueTypes.Bool, true)),
            SettingsCategory("SceneManagement", ("UnitsSystem", SettingsValueTypes.Int, 0)),
            SettingsCategory("MxInk", ("MxInkControllerId", SettingsValueTypes.Int, 0)), SettingsCategory("Other", ("AudioStreaming", SettingsValueTypes.Bool, false)), ImportCategory(),
            // The app world's indicator: an AppWorldVisibility (0 hidden).
            SettingsCategory("AppLifecycle", ("ShowAppWorldObjectAdvanced", SettingsValueTypes.Int, 0)),
            SettingsCategory("HandAttachment", ("HandCaptureUiSelectedColor", SettingsValueTypes.Int, 0), ("HandAnimationUiSelectedColor", SettingsValueTypes.Int, 0),
                // The hands whose raised palm shows the quick access menu's panel (035 QuickAccessMenuMediator; both: any hand).
                ("LeftHand", SettingsValueTypes.Bool, true), ("RightHand", SettingsValueTypes.Bool, true)),
            // 035's hand capture keeps its animation colours (JSON) in this category (not shown in the window).
            SettingsCategory("MY_SETTINGS", item => SerializedData.Set(item, "_exposed", false), ("HandAnimationColors", SettingsValueTypes.String, "")),
            // Last, the AR and VR tabs (035's settings window offers its last two tabs by the streamed device's type); the VR page
            // is its own prefab (it keeps its values in the keys before it, which are not rows of their own, and none of its own).
            SettingsCategory("AugmentedReality", ("FokusPlaneToggle", SettingsValueTypes.Bool, false)),
            SettingsCategory("VirtualReality", item =>
                {
                    if (item.SettingValueTypes != SettingsValueTypes.ToolCustomization_Button) { SerializedData.Set(item, "_exposed", false); return; }
                    item.CustomPrefab = VrSettingsScene.Prefab();
                    SerializedData.Set(item, "_includedInSaveFile", false);
                },
                ("Surrounding", SettingsValueTypes.Int, 0), ("Teleport", SettingsValueTypes.Bool, true), ("FlyNavigation", SettingsValueTypes.Bool, false),
                ("LockYAxis", SettingsValueTypes.Bool, true), ("FlyMode", SettingsValueTypes.Int, 0), ("SkyboxGroundUiSelectedColor", SettingsValueTypes.Int, 0),
                ("SkyboxGroundHeight", SettingsValueTypes.Float, 0f), ("VrCustomSettings", SettingsValueTypes.ToolCustomization_Button, "")),
        };

        /// <summary>The formats of the import settings (035 CADImportProgressHandler's key prefixes) and their choices.</summary>
        static readonly string[] ImportFormats =
            { "HLCAD", "GLTF", "JT", "OBJ", "FBX", "CATIAV5", "INVENTOR", "PRT", "SOLIDEDGE", "SOLIDWORKS", "STEP", "STL", "USD", "AssetBundle", "Default" };
        /// <remarks>035 casts a chosen index straight to its enum (CADFileImporter's ScaleType, UpVector, ImportUnit): the choices
        /// are the enums' values in their order.</remarks>
        static readonly string[] Scales = { "1000:1", "100:1", "10:1", "1:1", "1:10", "1:100", "1:1000" }, UpVectors = { "X", "Y", "Z", "-X", "-Y", "-Z" },
            Units = { "mm", "cm", "dm", "m", "in", "ft" };

        /// <summary>The import settings: per format the scale, up vector and unit choices (drop-downs), chosen as 035 names its defaults
        /// (GetSettingsByPrefix: 1:1 scale, Y up) and in metres (no importer converts units: a model's unit is the engine's metre).</summary>
        static BaseCategorySettingsContainerConfiguration ImportCategory()
        {
            var items = new List<(string, SettingsValueTypes, object)>();
            foreach (var format in ImportFormats)
                foreach (var key in new[] { "Scale", "UpVector", "ImportUnit" })
                    items.Add((format + key, SettingsValueTypes.Enumeration, key == "UpVector" ? (int)UpVector.Y : key == "Scale" ? System.Array.IndexOf(Scales, "1:1") : (int)ImportUnit.Meter));
            var category = SettingsCategory("Import",
                item => item.EnumValue = Choices(item.Key.EndsWith("Scale") ? Scales : item.Key.EndsWith("UpVector") ? UpVectors : Units), items.ToArray());
            return category;
        }

        /// <summary>A drop-down's choices: a plain text each.</summary>
        static CalriNia.ARES.GlobalGUI.DropDowns.DropDownEnum Choices(string[] choices)
        {
            var entries = new List<CalriNia.ARES.GlobalGUI.DropDowns.DropDownItemContainer>();
            foreach (var choice in choices)
                entries.Add(new CalriNia.ARES.GlobalGUI.DropDowns.DropDownItemContainer { Text = choice, UseLocaID = false, UseIcon = false });
            return new CalriNia.ARES.GlobalGUI.DropDowns.DropDownEnum(entries);
        }

        /// <summary>The tools of the quick-access menu's rows (035 QuickAccessMenuMediator's lists: a mode's index is its stored value).</summary>
        static readonly string[] GeneralModes = { "Off", "RealignSpaceManually", "LoadSpace", "Undo", "LoadObject", "RealignSpaceByQR" },
            ManipulationModes = { "Off", "Move", "Rotate", "Scale", "Grab", "BoundingBox", "TapToPlace" },
            SelectionModes = { "Off", "SelectRoot", "Add", "Remove", "Replace", "Invert", "Intersect", "DeselectAll", "SelectAll" };

        /// <summary>The hand-menu settings' categories: the quick-access tools (the window's tool-mode rows, in the order its
        /// mediator counts them: general, manipulation, selection; a choice of the row's tools per slot) and the hand-menu values.</summary>
        public static List<BaseCategorySettingsContainerConfiguration> HandMenuCategories() => new List<BaseCategorySettingsContainerConfiguration>
        {
            SettingsCategory("ToolCustomization",
                item => { if (item.SettingValueTypes == SettingsValueTypes.MultiEnumeration) item.MultiEnumValue = new List<CalriNia.ARES.GlobalGUI.DropDowns.DropDownEnum> { Slot(item.Key), Slot(item.Key), Slot(item.Key) }; },
                ("ViewDistanceMode", SettingsValueTypes.Bool, false),
                ("GeneralMode", SettingsValueTypes.MultiEnumeration, new MultiEnum(new List<int> { 0 })),
                ("ManipulationMode", SettingsValueTypes.MultiEnumeration, new MultiEnum(new List<int> { 0 })),
                ("SelectionMode", SettingsValueTypes.MultiEnumeration, new MultiEnum(new List<int> { 0 }))),
            // Kept for the licence window and the start-up panels (not shown in the window).
            SettingsCategory("HandMenu", item => SerializedData.Set(item, "_exposed", false),
                // The licence's roaming flag and server name (the settings provider keeps them in this category).
                ("IsRoamingAllowed", SettingsValueTypes.Bool, false), ("LicensingServerName", SettingsValueTypes.String, ""),
                // The start-up panels: the welcome panel and the new-version notice are shown until the user turns them off; the
                // last online version the notice was shown for.
                ("ShowWelcomePanel", SettingsValueTypes.Bool, true), ("ShowVersionChecker", SettingsValueTypes.Bool, true),
                ("LastAvailableVersionId", SettingsValueTypes.String, "")),
        };

        /// <summary>A tool-mode slot's choices: the tools of the row.</summary>
        static CalriNia.ARES.GlobalGUI.DropDowns.DropDownEnum Slot(string key) =>
            Choices(key == "GeneralMode" ? GeneralModes : key == "ManipulationMode" ? ManipulationModes : SelectionModes);
    }
}
