/*
 * Gathers label strings as compile-time constants so callers share one spelling. AbsorberModel
 * repeats the value of AddressableLabels.AbsorberModel, so changing only one makes them differ.
 */
namespace _Absorber.Core.Config
{
    public static class ContentLabelsConfig
    {
        /// <summary>
        /// Label Types, used for addressables content workflows using AssetTypeResolver
        /// </summary>
        public const string Blueprint = "Blueprint";
        public const string GroupIdentifier = "GroupIdentifier";
        public const string ModelData = "ModelData";
        public const string AbsorberModel = "AbsorberModel";
        public const string ToolBoxItemData = "ToolBoxItemData";
        public const string ToolBoxEntry = "ToolBoxEntry";
        public const string DeviceDefaults = "DeviceDefaults";
    }
}
