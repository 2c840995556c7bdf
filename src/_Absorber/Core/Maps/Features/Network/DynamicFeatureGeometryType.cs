/*
 * Serializable byte geometry kinds; each EnumMember string equals its member name.
 */
using System;
using System.Runtime.Serialization;

namespace _Absorber.Core.Maps.Features.Network
{
    [Serializable]
    public enum DynamicFeatureGeometryType : byte
    {
        [EnumMember(Value = "Point")] Point,
        [EnumMember(Value = "Line")] Line,
        [EnumMember(Value = "Polygon")] Polygon
    }
}
