namespace _Absorber.Core.Maps.Tiles.Texture
{
    /// <summary>
    /// Where tile data is cached. None turns caching off.
    /// </summary>
    public enum DataStoreProvider
    {
        None,
        SQLite
    }
}
