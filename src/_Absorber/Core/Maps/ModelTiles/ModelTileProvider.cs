/*
 * Model tile sources numbered from 1, so an unset field holds zero, which names no member.
 */
namespace _Absorber.Core.Maps.ModelTiles
{
    public enum ModelTileProvider
    {
        Manifest = 1,
        WebServer,
        MapColonies,
        GoogleEarth
    }
}
