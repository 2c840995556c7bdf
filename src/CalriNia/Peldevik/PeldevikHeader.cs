/*
 * Holds the file header: a header format number plus compression and encryption settings, each
 * built from the matching PeldevikVersion. ToBytes writes version, compression and encryption in
 * that order, and FromBytes reads them back in the same order, so the two must change together.
 * The parameterless constructor leaves all three unset for FromBytes to fill.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser;

namespace CalriNia.Peldevik
{
    public class PeldevikHeader : IPeldevikSerializable
    {
        public int Version { get; set; }
        public PeldevikCompression CompressionInfo { get; set; }
        public PeldevikEncryption EncryptionInfo { get; set; }

        public PeldevikHeader()
        {
            
        }

        public PeldevikHeader(PeldevikVersion version)
        {
            // This takes PeldevikHeaderVersion, not the overall Version, as the header's number.
            Version = version.PeldevikHeaderVersion;
            CompressionInfo = new PeldevikCompression(version);
            EncryptionInfo = new PeldevikEncryption(version);
        }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            byte[] intVersion = serializationProvider.ToBytes(Version);
            byte[] compression = serializationProvider.ToBytes(CompressionInfo);
            byte[] encryption = serializationProvider.ToBytes(EncryptionInfo);

            return new ByteBuffer(intVersion, compression, encryption).Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            Version = serializationProvider.ReadInt(ref bytes);
            CompressionInfo = serializationProvider.ReadSynchronizable<PeldevikCompression>(ref bytes);
            EncryptionInfo = serializationProvider.ReadSynchronizable<PeldevikEncryption>(ref bytes);
        }
    }
}
