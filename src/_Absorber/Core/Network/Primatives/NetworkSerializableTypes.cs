/*
 * Network-serializable data types. AddressableGuid carries an asset GUID as a fixed-size string
 * and converts to and from AssetReference. NetworkDrawingData carries a point array, a size and a
 * colour. GeoPointCollection sends NetworkLocation points and key/value tag pairs, each array
 * preceded by its length. On read it checks those lengths against the remaining buffer before it
 * allocates anything.
 */
using System.Collections.Generic;
using Unity.Netcode;
using Unity.Collections;
using UnityEngine;
using System;
using UnityEngine.AddressableAssets;
using UnityNetcodePerformanceTools;

namespace _Absorber.Core.Network.Primatives
{
    /// <summary>
    /// Network Safe Guid to store addressables
    /// </summary>
    public struct AddressableGuid : INetworkSerializable, System.IEquatable<AddressableGuid>
    {
        public FixedString128Bytes Value;
        
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref Value);
        }

        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
        public bool Equals(AddressableGuid other) => Value.Equals(other.Value);
        public override bool Equals(object obj) => obj is AddressableGuid guid && Equals(guid);
        /// <summary>
        /// Copies AssetGUID into the 128-byte fixed string that is sent over the network.
        /// </summary>
        public static implicit operator AddressableGuid(AssetReference reference) => new() {Value = reference.AssetGUID};
        public static implicit operator AssetReference(AddressableGuid guid) => new(guid.Value.Value);
    }
    
    public class AddressableGuidEqualityComparer : IEqualityComparer<AddressableGuid>
    {
        public int GetHashCode(AddressableGuid addressableGuid)
        {
            return addressableGuid.GetHashCode();
        }

        public bool Equals(AddressableGuid x, AddressableGuid y)
        {
            return x.GetHashCode().Equals(y.GetHashCode());
        }
    }

    [Serializable]
    public struct NetworkDrawingData : INetworkSerializable
    {
        public Vector3[] visualPoints;
        public float pointSize;
        public Color color;
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            // SerializeValue on an array handles its length as well as its elements.
            serializer.SerializeValue(ref visualPoints);
            serializer.SerializeFloatAsHalf(ref pointSize);
            serializer.SerializeColorAsByte3RGBClamped(ref color);
        }
    }
    
    [Serializable]
    public struct GeoPointCollection : INetworkSerializable
    {
        public NetworkLocation[] pointList;
        public string[] tagKeys;
        public string[] tagValues;
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            int length = 0;
            int tagLength = 0;
            // Only the writer derives the counts from the arrays. On read, the zeros are replaced
            // by the values read next.
            if (serializer.IsWriter)
            {
                length = pointList?.Length ?? 0;
                // A tag count is sent only when both arrays exist, and it comes from tagKeys
                // alone. tagValues must therefore be at least as long as tagKeys.
                tagLength = tagKeys == null || tagValues == null ? 0 : tagKeys.Length;
            }
            
            serializer.SerializeValue(ref length);
            serializer.SerializeValue(ref tagLength);
            
            if (serializer.IsReader)
            {
                var reader = serializer.GetFastBufferReader();
                int remaining = reader.Length - reader.Position;
                // Every point and every key or value takes at least one byte, so larger counts
                // cannot fit in the remaining buffer. For example, 3 points and 2 tags need at
                // least 7 bytes. The long arithmetic keeps 2 × tagLength from overflowing. The
                // check also stops a corrupt header from causing a huge allocation.
                if (length < 0 || tagLength < 0 || (long)length + 2L * tagLength > remaining)
                {
                    throw new OverflowException($"{nameof(GeoPointCollection)} lengths ({length}, {tagLength}) exceed the remaining buffer size ({remaining}).");
                }
                pointList = new NetworkLocation[length];
                tagKeys = new string[tagLength];
                tagValues = new string[tagLength];
            }

            // The same loops write the existing arrays or fill the newly allocated ones, keeping
            // points first and then the key and value of each tag interleaved.
            for (int n = 0; n < length; ++n)
            {
                serializer.SerializeValue(ref pointList[n]);
            }

            for (int i = 0; i < tagLength; i++)
            {
                serializer.SerializeValue(ref tagKeys[i]);
                serializer.SerializeValue(ref tagValues[i]);
            }
        }
    }

    
}
