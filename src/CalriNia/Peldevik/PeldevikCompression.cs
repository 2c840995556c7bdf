/*
 * Holds only a compression version, taken from PeldevikVersion and written as a single int.
 * PeldevikFile uses this value as the zip compression level: 1 to 9 compresses the file's asset
 * data at that level, and any other value leaves it uncompressed.
 */
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser;
using System;

namespace CalriNia.Peldevik
{
    public class PeldevikCompression : IPeldevikSerializable, ISynchronizable
    {
        public int Version { get; set; }

        public PeldevikCompression() { }

        public PeldevikCompression(PeldevikVersion version) 
        {
            Version = version.PeldevikCompressionVersion;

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
            // Reads the int that ToBytes wrote, moving the segment past it for the next reader.
            Version = serializationProvider.ReadInt(ref bytes);
            var currentVersion = Version;
        }
    }
}
