/*
 * Holds the overall format version and one version number per record type. Record constructors
 * copy the matching number into their own Version fields.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser;

namespace CalriNia.Peldevik
{
    public class PeldevikVersion : IPeldevikSerializable
    {
        public int Version { get; set; }
        public int PeldevikFileVersion { get; set; }
        public int PeldevikHeaderVersion { get; set; }
        public int PeldevikEncryptionVersion { get; set; }
        public int PeldevikCompressionVersion { get; set; } = 1;
        public int PeldevikObjectVersion { get; set; }
        public int PeldevikTransformVersion { get; set; }
        public int PeldevikMeshVersion { get; set; }
        public int PeldevikSubMeshVersion { get; set; }
        public int PeldevikMaterialVersion { get; set; }
        public int PeldevikTextureVersion { get; set; }
        public int PeldevikRendererVersion { get; set; }

        public PeldevikVersion()
        {
            
        }

        public PeldevikVersion(int version)
        {
            Version = version;
        }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            // Only Version is written. An instance filled by FromBytes therefore has every
            // per-record number at 0, except PeldevikCompressionVersion, which keeps its initial
            // value of 1.
            byte[] intVersion = serializationProvider.ToBytes(Version);

            return new ByteBuffer(intVersion).Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            Version = serializationProvider.ReadInt(ref bytes);
        }
    }
}
