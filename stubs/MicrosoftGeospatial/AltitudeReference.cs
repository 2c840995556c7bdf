// Stand-in for the Bing Maps SDK's Microsoft.Geospatial.AltitudeReference (map SDK): what an altitude is measured from.
namespace Microsoft.Geospatial
{
    public enum AltitudeReference
    {
        Ellipsoid,
        Surface,
        Terrain,
        Absolute,
        Relative,
        AboveSurface
    }
}
