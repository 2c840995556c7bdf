// Stand-in for CoordinateSharp's Allowed_Parse_Format (coordinate library): which text forms Coordinate.TryParse accepts.
using System;

namespace CoordinateSharp
{
    [Flags]
    public enum Allowed_Parse_Format
    {
        Lat_Long = 1,
        UTM = 2,
        MGRS = 4,
        Cartesian = 8,
        ECEF = 16,
        GEOREF = 32,
        Web_Mercator = 64,
        Decimal = Lat_Long,
    }
}
