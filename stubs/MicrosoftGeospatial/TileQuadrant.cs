// Stand-in for the Bing Maps SDK's Microsoft.Geospatial.TileQuadrant (map SDK): which quarter of its parent a tile is.
namespace Microsoft.Geospatial
{
    public enum TileQuadrant
    {
        NorthWest = 0,
        NorthEast = 1,
        SouthWest = 2,
        SouthEast = 3
    }
}
