/*
 * Explicit indices for the configuration menu items and the string constants from which menu paths
 * are built. The manipulation services path is composed by concatenating onto the services base.
 */
namespace CalriNia.VeldeLin.Definitions.AssetMenu
{
    #region enum

    /// <summary>
    /// Every member has an explicit value, running 0 through 20 with no gaps, so reordering the
    /// members leaves their numbers unchanged.
    /// </summary>
    public enum VeldeLinConfigurationMenuItemIndices
    {
        ApplicationConfiguration = 0,
        Platform = 1,
        ApplicationSettings = 2,
        UserManagement = 3,
        AppWorld = 4,
        Input = 5,
        SpatialAwareness = 6,
        BarCodeTracking = 7,
        ImageTracking = 8,
        Notifications = 9,
        UserActionsHistory = 10,
        MultiUser = 11,
        GeneralImport = 12,
        CADImport = 13,
        ObjectInteraction = 14,
        Selection = 15,
        Manipulation = 16,
        Hierarchy = 17,
        GeneralCloud = 18,
        AWS = 19,
        Metadata = 20
    }

    #endregion enum

    #region statics

    public static class VeldeLinMenuItemNameConstants
    {
        /// <summary>
        /// These are const fields, so their values are copied into each compiled assembly that uses
        /// them; a change only takes effect once those assemblies are rebuilt.
        /// </summary>
        public const string BASE_MENU_NAME_VELDELIN = "CalriNia/CalnoDex/";
        public const string BASE_MENU_NAME_VELDELIN_CONFIGURATION = "CalriNia/CalnoDex/Application Configuration/";
        /// <summary>
        /// Each base path ends in a slash, so a following name can be appended directly.
        /// </summary>
        public const string BASE_MENU_NAME_VELDELIN_DEFAULTSERVICES = "CalriNia/CalnoDex/Default Service Configurations/";

        public const string BASE_MENU_NAME_SERVICES = "CalriNia/Services/";

        /// <summary>
        /// Resolves to "CalriNia/Services/Manipulation Service/".
        /// </summary>
        public const string BASE_MENU_NAME_SERVICES_MANIPULATION = BASE_MENU_NAME_SERVICES + "Manipulation Service/";
        public const string PRESUFFIX_DEFAULT = "Default";
        public const string PRESUFFIX_CONFIGURATION = "Configuration";
    }

    #endregion statics
}
