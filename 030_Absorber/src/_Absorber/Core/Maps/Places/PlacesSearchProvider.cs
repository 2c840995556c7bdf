namespace _Absorber.Core.Maps.Places
{
    /// <summary>
    /// Places search backends.
    /// </summary>
    public enum PlacesSearchProvider
    {
        WfsSearch,
        Google
    }
}
