// Stand-in for FlatGeobuf's GeometryType and ColumnType (FlatGeobuf format library): the enums of the FlatGeobuf schema.
namespace FlatGeobuf
{
    public enum GeometryType : byte
    {
        Unknown = 0,
        Point = 1,
        LineString = 2,
        Polygon = 3,
        MultiPoint = 4,
        MultiLineString = 5,
        MultiPolygon = 6,
        GeometryCollection = 7,
        CircularString = 8,
        CompoundCurve = 9,
        CurvePolygon = 10,
        MultiCurve = 11,
        MultiSurface = 12,
        Curve = 13,
        Surface = 14,
        PolyhedralSurface = 15,
        Tin = 16,
        Triangle = 17
    }

    public enum ColumnType : byte
    {
        Byte = 0,
        UByte = 1,
        Bool = 2,
        Short = 3,
        UShort = 4,
        Int = 5,
        UInt = 6,
        Long = 7,
        ULong = 8,
        Float = 9,
        Double = 10,
        String = 11,
        Json = 12,
        DateTime = 13,
        Binary = 14
    }
}
