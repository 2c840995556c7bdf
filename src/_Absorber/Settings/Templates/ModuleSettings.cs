using System;

namespace _Absorber.Settings.Templates
{
    /// <summary>
    /// Runtime-only: the feature flags read from the licence, never saved with the settings.
    /// </summary>
    [Serializable]
    public class ModuleSettings
    {
        public uint FeatureHash;
    }
}
