namespace _Absorber.Core.Maps.Tiles.Texture
{
    /// <summary>
    /// Where tile data is cached. None turns caching off.
    /// </summary>
    public enum DataStoreProvider
    {
        None,
        SQLite,

        /// <summary>
        /// Items kept by the server and shared over the network.
        /// </summary>
        Net
    }
}
