/*
 * Serializable byte fill styles; Solid is zero and the default, and each EnumMember string equals
 * its name.
 */
using System;
using System.Runtime.Serialization;

namespace _Absorber.Core.Maps.Features.Network
{
    [Serializable]
    public enum DynamicFillStyle : byte
    {
        [EnumMember(Value = "Solid")] Solid,
        [EnumMember(Value = "Dots")] Dots,
        [EnumMember(Value = "Dashes")] Dashes,
        [EnumMember(Value = "LineFlow")] LineFlow
    }
}
