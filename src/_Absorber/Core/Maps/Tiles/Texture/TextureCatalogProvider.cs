/*
 * Texture catalog sources; None is zero and the default.
 */
namespace _Absorber.Core.Maps.Tiles.Texture
{
    public enum TextureCatalogProvider
    {
        None,
        MapColonies
    }
}
