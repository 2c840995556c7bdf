/*
 * Holds the shareable server addresses in fixed-size strings that Unity Netcode can send.
 * NetworkSerialize both writes and reads with the same calls, so the field order is the wire
 * order, and host and clients must keep it identical.
 */
using Unity.Collections;
using Unity.Netcode;

namespace _Absorber.Settings.Network
{
    /// <summary>
    /// The shareable settings as the host sends them to clients.
    /// </summary>
    public struct ShareablePropertiesNetworkSerialized : INetworkSerializable
    {
        /// <summary>
        /// Each field sits in a fixed 512-byte buffer, so an address longer than that cannot be
        /// carried whole.
        /// </summary>
        public FixedString512Bytes FileServerPath;
        public FixedString512Bytes GeoServerPath;
        public FixedString512Bytes VideoServerPath;
        public FixedString512Bytes CatalogUrl;
        public FixedString512Bytes ServicesUrl;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref FileServerPath);
            serializer.SerializeValue(ref GeoServerPath);
            serializer.SerializeValue(ref VideoServerPath);
            serializer.SerializeValue(ref CatalogUrl);
            serializer.SerializeValue(ref ServicesUrl);
        }
    }
}
