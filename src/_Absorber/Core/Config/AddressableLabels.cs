namespace _Absorber.Core.Config
{
    /// <summary>
    /// Must match the label set on assets exactly, or nothing loads.
    /// </summary>
    public static class AddressableLabels
    {
        /// <summary>
        /// Any objects with this in their asset browser labels will be loaded when
        /// the 'ProfileLoading' stage completes
        /// </summary>
        public const string AbsorberModel = "AbsorberModel";
    }
}
