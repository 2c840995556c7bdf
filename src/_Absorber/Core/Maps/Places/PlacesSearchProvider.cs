namespace _Absorber.Core.Maps.Places
{
    /// <summary>
    /// Places search backends.
    /// </summary>
    public enum PlacesSearchProvider
    {
        WfsSearch,
        Google,

        /// <summary>
        /// No search provider.
        /// </summary>
        None,
        ExternalUrl
    }
}
