/*
 * Byte geometry kinds; the converter attribute makes System.Text.Json read and write them by name,
 * and each EnumMember string equals its member name.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace _Absorber.Core.Maps.ActiveFeatures
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ActiveFeatureGeometryType : byte
    {
        [EnumMember(Value = "Point")] Point,
        [EnumMember(Value = "Line")] Line,
        [EnumMember(Value = "Polygon")] Polygon
    }
}
