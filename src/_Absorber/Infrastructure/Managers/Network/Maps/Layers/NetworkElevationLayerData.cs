/*
 * A name and an on/off state for an elevation layer, serialized by raw memory copy. All three
 * Equals overloads compare only the name, so two entries with different states count as equal. A
 * string compares against the name's text.
 */
using System;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers.Abstract;
using Unity.Collections;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.Network.Maps.Layers
{
    public struct NetworkElevationLayerData : INetworkLayerData, INetworkSerializeByMemcpy, IEquatable<INetworkLayerData>, IEquatable<string>, IEquatable<NetworkElevationLayerData>
    {
        public FixedString64Bytes Name { get; init; }
        public bool State { get; set; }

        public bool Equals(INetworkLayerData other)
            => Name.Equals(other.Name);

        public bool Equals(string other)
            => Name.ToString() == other;

        public bool Equals(NetworkElevationLayerData other)
            => Name.Equals(other.Name);
    }
}
