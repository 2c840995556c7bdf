namespace _Absorber.Core.Maps.Tiles.Elevation
{
    /// <summary>
    /// None is -1, so 0, the default, is LocalFile and not None.
    /// </summary>
    public enum ElevationProvider
    {
        None = -1,
        LocalFile = 0,
        WebMercator,
        MapColonies,
        Terrarium,
        Google,
        MapBox,
        Terrain,
        GeoserverWcs,
        GeoserverWms,

        /// <summary>
        /// Empty elevation tiles, from the empty terrain provider.
        /// </summary>
        Empty
    }
}
