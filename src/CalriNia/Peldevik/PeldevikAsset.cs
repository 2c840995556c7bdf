/*
 * Abstract base for serialized assets such as meshes and textures, each carrying a format version,
 * an asset id and a name, and writing itself to bytes and reading back from a segment.
 */
using CalriNia.VeldeLin.Definitions.Serialization;
using System;

namespace CalriNia.Peldevik
{
    public abstract class PeldevikAsset : IPeldevikSerializable, ISynchronizable
    {
        public abstract int Version { get; set; }

        public abstract int AssetId { get; set; }

        public abstract string Name { get; set; }

        public abstract byte[] ToBytes(BinarySerializationProvider serializationProvider);


        public abstract void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes);
    }
}
