using FlatGeobuf;
using FlatGeobuf.NTS;
using NetTopologySuite.Features;
using Unity.Netcode;

namespace _Absorber.Core.Maps.Features.Network
{
    /// <summary>
    /// [A wrapper for <seealso cref="FeatureCollection"/> to meet network serialization needs.]
    /// </summary>
    public struct FullNetworkFeatureCollection : INetworkSerializable
    {
        /// <summary>
        /// [The feature collection]
        /// </summary>
        public FeatureCollection Features;
        
        /// <summary>
        /// [A packed array for network serialization]
        /// </summary>
        byte[] _dataArray;

        /// <inheritdoc/>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer)
            where T : IReaderWriter
        {
            // Ensures a non-null array so serializing with no features sends an empty array.
            _dataArray ??= new byte[0];

            if (serializer.IsWriter && Features is not null)
            {
                // The writer packs the collection as FlatGeobuf with unknown geometry type and 3
                // dimensions.
                _dataArray = Features.Serialize(GeometryType.Unknown, 3);
            }
            
            serializer.SerializeValue(ref _dataArray);
            
            
            // Only the reader side rebuilds the collection from bytes.
            if (!serializer.IsReader)
                return;

            try
            {
                Features = FeatureCollectionConversions.Deserialize(_dataArray);
            }
            catch
            {
                // Any failure to decode, including an empty array, leaves Features null instead of
                // throwing.
                Features = null;
            }
        }
    }
}
