// Stand-in for FlatGeobuf's file layout (FlatGeobuf format library): magic bytes and the field slots of the Header, Column, Feature and Geometry tables.
namespace FlatGeobuf
{
    internal static class FlatGeobufLayout
    {
        public static readonly byte[] Magic = { 0x66, 0x67, 0x62, 0x03, 0x66, 0x67, 0x62, 0x00 };

        // Header table
        public const int HeaderName = 0;
        public const int HeaderEnvelope = 1;
        public const int HeaderGeometryType = 2;
        public const int HeaderHasZ = 3;
        public const int HeaderHasM = 4;
        public const int HeaderHasT = 5;
        public const int HeaderHasTm = 6;
        public const int HeaderColumns = 7;
        public const int HeaderFeaturesCount = 8;
        public const int HeaderIndexNodeSize = 9;
        public const int HeaderFieldCount = 14;

        // Column table
        public const int ColumnName = 0;
        public const int ColumnTypeSlot = 1;
        public const int ColumnFieldCount = 11;

        // Feature table
        public const int FeatureGeometry = 0;
        public const int FeatureProperties = 1;
        public const int FeatureColumns = 2;
        public const int FeatureFieldCount = 3;

        // Geometry table
        public const int GeometryEnds = 0;
        public const int GeometryXy = 1;
        public const int GeometryZ = 2;
        public const int GeometryM = 3;
        public const int GeometryType = 6;
        public const int GeometryParts = 7;
        public const int GeometryFieldCount = 8;

        public static int VTable(int slot) => 4 + 2 * slot;
    }
}
