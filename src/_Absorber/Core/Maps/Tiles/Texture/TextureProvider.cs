namespace _Absorber.Core.Maps.Tiles.Texture
{
    /// <summary>
    /// None is -1, so 0, the default, is LocalFile.
    /// </summary>
    public enum TextureProvider
    {
        None = -1,
        LocalFile = 0,
        WebMercator,
        Google,
        Geographic,

        /// <summary>
        /// Empty imagery tiles, from the empty texture provider.
        /// </summary>
        Empty
    }
}
