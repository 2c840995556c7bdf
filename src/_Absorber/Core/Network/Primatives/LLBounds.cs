/*
 * A range of two doubles that Netcode copies byte for byte; Average returns the midpoint, so
 * bounds 10 and 20 give 15.
 */
using System;
using Unity.Netcode;

namespace _Absorber.Core.Network.Primatives
{
    [Serializable]
    public record struct LLBounds : INetworkSerializeByMemcpy, IEquatable<LLBounds>
    {
        public double maximum;
        public double minimum;
        public override int GetHashCode() => HashCode.Combine(maximum, minimum);
        public double Average() => (minimum + maximum) / 2d;
        public bool IsDefault() => maximum == 0d && minimum == 0d;
    }
}
