/*
 * Holds string constants for setting keys, grouped in nested classes by category, and each
 * category exposes its identifier through Id. SettingsManager reads the VirtualReality Id and the
 * SKYBOX_GROUND_HEIGHT key to place the skybox ground.
 */
namespace CalriNia.ARES.Systems.ApplicationSettings
{
    public static class SettingCategory
    {
        public static class VirtualReality
        {
            public const string SKYBOX_KEY = "Surrounding";
            public const string TELEPORT_KEY = "Teleport";
            public const string FLY_NAVIGATION_KEY = "FlyNavigation";
            public const string LOCK_Y_AXIS_KEY = "LockYAxis";
            public const string FLY_MODE = "FlyMode";
            public const string SKYBOX_GROUND_UI_SELECTED_COLOR = "SkyboxGroundUiSelectedColor";
            public const string SKYBOX_GROUND_HEIGHT = "SkyboxGroundHeight";

            /// <summary>
            /// Id is a read-only property rather than a const, so unlike the key constants it
            /// cannot be used where a compile-time constant is required.
            /// </summary>
            public static string Id => "VirtualReality";

        }

        public static class ToolCustomization
        {
            public const string VIEW_DISTANCE_MODE_KEY = "ViewDistanceMode";
            public static string Id => "ToolCustomization";
        }

        public static class HandAttachment
        {
            public const string HANDCAPTURE_UI_SELECTED_COLOR = "HandCaptureUiSelectedColor";
            public const string HAND_ANIMATION_UI_SELECTED_COLOR = "HandAnimationUiSelectedColor";

            public static string Id => "HandAttachment";
        }
    }
}
