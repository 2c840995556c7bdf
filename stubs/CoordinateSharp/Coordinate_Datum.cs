// Stand-in for CoordinateSharp's Coordinate_Datum (CoordinateSharp library): the coordinate systems a position can be written in.
namespace CoordinateSharp
{
    public enum Coordinate_Datum
    {
        WGS84,
        UTM,
        ECEF,
        MercatorSPC
    }
}
