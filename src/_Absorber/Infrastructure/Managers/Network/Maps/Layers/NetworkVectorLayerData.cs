/*
 * Holds one network-serializable layer entry: a name that fits in 64 bytes of fixed storage, plus
 * an on/off State.
 */
using _Absorber.Infrastructure.Managers.Network.Maps.Layers.Abstract;
using _Absorber.Core.Services.Definition;
using Unity.Collections;

namespace _Absorber.Infrastructure.Managers.Network.Maps.Layers
{
    public struct NetworkVectorLayerData : INetworkLayerData, System.IEquatable<NetworkVectorLayerData>
    {
        public FixedString64Bytes Name { get; init; }
        public bool State { get; set; }

        /// <summary>
        /// All three Equals overloads compare Name only, so entries that differ only in State count
        /// as equal.
        /// </summary>
        public bool Equals(INetworkLayerData other) => Name.Equals(other.Name);

        public bool Equals(string other) => Name.ToString() == other;

        public bool Equals(NetworkVectorLayerData other) => Name.Equals(other.Name);
    }
}
