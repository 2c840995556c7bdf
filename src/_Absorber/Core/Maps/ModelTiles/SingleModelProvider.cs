/*
 * Single model sources numbered from 1, so an unset field holds zero, which names no member.
 */
namespace _Absorber.Core.Maps.ModelTiles
{
    public enum SingleModelProvider
    {
        GoogleEarth = 1,
        CesiumAsset,
        Url
    }
}
