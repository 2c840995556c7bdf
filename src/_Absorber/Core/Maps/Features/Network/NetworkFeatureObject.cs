/*
 * Carries one NetTopologySuite feature across the network as a serialized byte buffer inside
 * UnmanagedNetworkFeatureObject, followed by the public int guid. Setting SerializedFeature
 * serializes the feature into that buffer, and the implicit conversions to and from Feature use
 * the same path.
 */
using System;
using NetTopologySuite.Features;
using Unity.Netcode;

namespace _Absorber.Core.Maps.Features.Network
{
    /// <summary>
    /// Wraps a serialized feature that allows safe network serialization.
    /// </summary>
    public struct NetworkFeatureObject : INetworkSerializable, IEquatable<NetworkFeatureObject>, IDisposable
    {
        UnmanagedNetworkFeatureObject _backingCollection;

        public IFeature SerializedFeature {
            // Each read deserializes again and returns a new object; it gives null when nothing is
            // loaded.
            get => _backingCollection.GetFeature();
            set {
                // A null assignment is ignored and keeps the feature loaded before.
                if (value is null) return;
                _backingCollection.LoadFeature(value);
            }
        }

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            _backingCollection.NetworkSerialize(serializer);
            // Written after the feature data, so readers must take it in the same order.
            serializer.SerializeValue(ref guid);
        }
        public static implicit operator NetworkFeatureObject(Feature feature) { return new NetworkFeatureObject() { SerializedFeature = feature }; }

        /// <summary>
        /// Gives null when the stored feature is not a Feature or when none is loaded.
        /// </summary>
        public static implicit operator Feature(NetworkFeatureObject feature) { return feature.SerializedFeature as Feature; }

        public int guid;

        public bool Equals(NetworkFeatureObject other) { return _backingCollection.Equals(other._backingCollection); }

        public override bool Equals(object obj) { return obj is NetworkFeatureObject other && Equals(other); }

        public override int GetHashCode() { return _backingCollection.GetHashCode(); }

        /// <summary>
        /// Releases the persistent buffer held by the backing object.
        /// </summary>
        public void Dispose() { _backingCollection.Dispose(); }
    }
}
