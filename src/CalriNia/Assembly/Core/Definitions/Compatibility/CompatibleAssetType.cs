namespace CalriNia.Assembly.Core.Definitions.Compatibility
{
    /// <summary>
    /// Defines compatible asset types for the <see cref="CompatibilityResult"/> YAML parser.
    /// </summary>
    public enum CompatibleAssetType
    {
        /// <summary>
        /// Defines assetbundle asset type.
        /// </summary>
        AssetBundle = 0,
        /// <summary>
        /// Defines training file type.
        /// </summary>
        TrainingFile = 1
    }
}
