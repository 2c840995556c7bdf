using System;
using System.Runtime.InteropServices;
using System.Text;

using Unity.Netcode;
using _Absorber.Core.Utility;

namespace _Absorber.Core.Maps.Features.Network
{
    /// <summary>
    /// Explicit layout packs the flag and the id into 3 bytes with no padding: 1 for the flag and 2
    /// for the ushort.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Size = 3)] // Small size as this data can be used to serialize many many persistent features
    public struct DynamicFeatureAssetReference : INetworkSerializable, INetworkSizeable, IEquatable<DynamicFeatureAssetReference>
    {
        /// <summary>
        /// This offset is relied on by the layout below. Moving this field changes the packed size
        /// and the stream start index.
        /// </summary>
        [FieldOffset(0)]
        [MarshalAs(UnmanagedType.I1)]
        // Note: Keep this as the first member!
        // Start index of serialized stream: 0
        private bool _hasAsset;
        
        /// <summary>
        /// Offset 1 leaves the ushort unaligned on purpose, which keeps the whole struct at 3
        /// bytes.
        /// </summary>
        [FieldOffset(1)]
        // Note: Keep this as second member!
        // Start index of serialized stream: 1
        private ushort _assetUuid;

        public bool HasAsset => _hasAsset;

        /// <summary>
        /// Assigning 0 marks the reference as having no asset, so 0 is not a usable id through this
        /// setter.
        /// </summary>
        public ushort AssetUuid
        {
            get => _assetUuid;
            set
            {
                _assetUuid = value;
                _hasAsset = value != 0;
            }
        }

        /// <summary>
        /// This sets HasAsset to true for any id, including 0, unlike the AssetUuid setter.
        /// </summary>
        public DynamicFeatureAssetReference(ushort assetUuid)
        {
            _hasAsset = true;
            _assetUuid = assetUuid;
        }
        //Serialize and Deserialize the entire struct
        //Adding new variables here will also need them added to constructors and/or potential change events
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        { 
            // The flag is written first so the reader knows whether the ushort follows.
            serializer.SerializeValue(ref _hasAsset);

            // When there is no asset, no id bytes are sent. On read, _assetUuid is then reset to 0.
            if(_hasAsset) 
            {
                serializer.SerializeValue(ref _assetUuid);
            }
            else if (serializer.IsReader)
            {
                _assetUuid = default;
            }
        }

        //Custom Method so the serializing class can know how many bytes this struct uses
        public readonly int SizeOf()
        {
            // Example: with an asset, 1 + 2 = 3 bytes. Without one, 1 byte.
            var sizeofUshort = sizeof(ushort);
            var sizeofBool = sizeof(bool);
            
            return sizeofBool +
                (_hasAsset ? sizeofUshort : 0);
        }
		
        /// <summary>
        /// String representation description for debugging purposes
        /// </summary>
        /// <returns></returns>
        public override  string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(nameof(DynamicFeatureAssetReference));
            stringBuilder.Append(" { ");
            if (PrintMembers(stringBuilder))
                stringBuilder.Append(' ');
            stringBuilder.Append('}');
            return (stringBuilder).ToString();
        }
		
        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append(nameof(HasAsset) + " = ");
            builder.Append(HasAsset);
            builder.Append(", ");
            builder.Append(nameof(AssetUuid) + " = ");
            builder.Append(AssetUuid);


            return true;
        }

        public static bool operator !=(DynamicFeatureAssetReference left, DynamicFeatureAssetReference right)
        {
            return !(left == right);
        }

        public static bool operator ==(DynamicFeatureAssetReference left, DynamicFeatureAssetReference right)
        {
            return left.Equals(right);
        }

        public override readonly int GetHashCode()
        {
            unchecked
            {
                var hashCode = _hasAsset.GetHashCode();
                hashCode = (hashCode * -1521134295) + _assetUuid.GetHashCode();

                return hashCode;
            }
        }

        public override readonly bool Equals(object obj)
        {
            return obj is DynamicFeatureAssetReference other && Equals(other);
        }

        public readonly bool Equals(DynamicFeatureAssetReference other)
        {
            unchecked
            {
                return _hasAsset.Equals(other._hasAsset) && _assetUuid.Equals(other._assetUuid);
            }
        }
    }
}
