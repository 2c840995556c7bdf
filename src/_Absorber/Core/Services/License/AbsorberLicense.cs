namespace _Absorber.Core.Services.License
{
    /// <summary>
    /// The Absorber licence, read by ApplicationSettingsManager.GetModuleFlags as the raw module
    /// flags. No licence is installed in this build and none can be granted: the feature hash is
    /// always 0 (ModuleFlags.None), whatever the settings file, the command line or any other
    /// file says. Every feature gated on a module flag stays off.
    /// </summary>
    public static class AbsorberLicense
    {
        /// <summary>
        /// The licensed feature bits: none.
        /// </summary>
        public static uint FeatureHash => 0;
    }
}
