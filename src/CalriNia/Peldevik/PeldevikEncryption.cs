/*
 * Holds only an encryption version, copied from PeldevikVersion when constructed and written by
 * ToBytes as a single int. The parameterless constructor leaves Version at 0 until FromBytes reads
 * it back.
 */
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser;
using System;

namespace CalriNia.Peldevik
{
    public class PeldevikEncryption : IPeldevikSerializable, ISynchronizable
    {
        public int Version { get; set; }

        public PeldevikEncryption() { }

        public PeldevikEncryption(PeldevikVersion version)
        {
            Version = version.PeldevikEncryptionVersion;

            var currentVersion = Version;
        }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var versionBuffer = serializationProvider.ToBytes(Version);
            var currentVersion = Version;

            var byteBuffer = new ByteBuffer(versionBuffer);

            return byteBuffer.Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            // Consumes one int from the segment, the same value ToBytes wrote.
            Version = serializationProvider.ReadInt(ref bytes);
            var currentVersion = Version;
        }
    }
}
