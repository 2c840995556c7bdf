using System;
using NetTopologySuite.Features;
using Unity.Collections;
using Unity.Netcode;

namespace _Absorber.Core.Maps.Features.Network
{
    /// <summary>
    /// Wraps a single serialized feature with safe memory access.
    /// </summary>
    internal struct UnmanagedNetworkFeatureObject : INetworkSerializable, IDisposable, IEquatable<UnmanagedNetworkFeatureObject>
    {
        UnmanagedNetworkFeatureCollection _collection;

        /// <summary>
        /// Returns the single feature held within.
        /// </summary>
        /// <returns></returns>
        public IFeature GetFeature()
        {
            // Deserializes on every call, so each read allocates a new feature object.
            var collection = _collection.GetFeatureCollection();
            // Only the first feature is returned; an empty collection gives null.
            return collection.Count == 0 ? null : collection[0];
        }

        /// <summary>
        /// Sets a single feature.
        /// </summary>
        /// <param name="feature"></param>
        public void LoadFeature(IFeature feature)
        {
            // A single feature is wrapped in a one-item collection so the collection serializer
            // can be reused.
            var collection = new FeatureCollection()
            {
                feature
            };
            
            _collection.LoadCollection(collection);
        }

        public void Dispose()
        {
            _collection.Dispose();
        }

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            // Writing with no loaded data writes an empty collection, so the reader on the other end
            // always finds a collection to read.
            if (serializer.IsWriter && !_collection.IsCreated)
            {
                var empty = new UnmanagedNetworkFeatureCollection();
                try
                {
                    empty.LoadCollection(new FeatureCollection());
                    serializer.SerializeValue(ref empty);
                }
                finally
                {
                    empty.Dispose();
                }
                return;
            }

            serializer.SerializeValue(ref _collection);
        }

        
        public bool Equals(UnmanagedNetworkFeatureObject other)
        {
            return _collection.Equals(other._collection);
        }

        public override bool Equals(object obj)
        {
            return obj is UnmanagedNetworkFeatureObject other && Equals(other);
        }

        public override int GetHashCode()
        {
            return _collection.GetHashCode();
        }
    }
}
