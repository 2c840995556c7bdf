using System;
using NetTopologySuite.Features;
using Unity.Collections;
using Unity.Netcode;
using FlatGeobuf;
using FlatGeobuf.NTS;

namespace _Absorber.Core.Maps.Features.Network
{
    /// <summary>
    /// Wraps a list of serialized features with safe memory access.
    /// </summary>
    /// <remarks>
    /// One feature can be loaded without this wrapper, but this is a required. It uses a singular wrapper.
    /// </remarks>
    internal struct UnmanagedNetworkFeatureCollection : INetworkSerializable, IEquatable<UnmanagedNetworkFeatureCollection>, IDisposable
    {
        /// <summary>
        /// A wrapper around <see cref="FeatureCollection"/>
        /// </summary>
        NativeArray<byte> _dataArray;

        public bool IsCreated => _dataArray.IsCreated;

        /// <summary>
        /// Load a NetTopologySuite feature list into a <see cref="NativeArray{T}"/> for safe memory access.
        /// </summary>
        /// <param name="collection"></param>
        public void LoadCollection(FeatureCollection collection)
        {
            // Reloading frees the previous buffer first so each load leaves one persistent
            // allocation.
            if (_dataArray.IsCreated)
                _dataArray.Dispose();
            
            // Packs as FlatGeobuf with unknown geometry type and 3 dimensions.
            var data = collection.Serialize(GeometryType.Unknown, 3);
            _dataArray = new NativeArray<byte>(data, Allocator.Persistent);
        }

        /// <summary>
        /// Deserializes the FlatBuffer back into the NTS <see cref="FeatureCollection"/>
        /// </summary>
        /// <remarks>
        /// <para>Use sparingly, as it does create a memory allocation.</para>
        /// </remarks>
        /// <returns></returns>
        public FeatureCollection GetFeatureCollection()
        {
            // Copies the native bytes to a managed array before decoding, adding a second
            // allocation.
            if (!_dataArray.IsCreated)
                return new FeatureCollection();
            return FeatureCollectionConversions.Deserialize(_dataArray.ToArray());
        }

        public bool Equals(UnmanagedNetworkFeatureCollection other)
        {
            // Compares the native array handles, not the byte contents, so two equal copies may
            // compare unequal.
            return _dataArray.Equals(other._dataArray);
        }

        public override bool Equals(object obj)
        {
            return obj is UnmanagedNetworkFeatureCollection other && Equals(other);
        }

        public override int GetHashCode()
        {
            return _dataArray.GetHashCode();
        }

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            // The reader gets a persistent allocation that this struct owns and must dispose.
            serializer.SerializeValue(ref _dataArray, Allocator.Persistent);
        }

        public void Dispose()
        {
            _dataArray.Dispose();
        }
    }
}
