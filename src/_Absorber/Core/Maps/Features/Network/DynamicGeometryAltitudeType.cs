/*
 * Serializable byte altitude modes; Auto is zero and the default, and the EnumMember labels differ
 * from the member names.
 */
using System;
using System.Runtime.Serialization;

namespace _Absorber.Core.Maps.Features.Network
{
    [Serializable]
    public enum DynamicGeometryAltitudeType : byte
    {
        [EnumMember(Value = "Auto Calc Alt")] Auto,
        [EnumMember(Value = "Force No Alt")] ForceOff,
        [EnumMember(Value = "Force Yes Alt")] ForceOn,
    }
}
