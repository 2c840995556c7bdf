/*
 * Abstract base for serialized components tied to a transform through TransformId, with an id, an
 * active flag and a version; subclasses must write fields in ToBytes in the order FromBytes reads
 * them.
 */
using CalriNia.VeldeLin.Definitions.Serialization;
using System;

namespace CalriNia.Peldevik
{
    public abstract class PeldevikComponent : IPeldevikSerializable, ISynchronizable
    {
        public abstract int Version { get; set; }

        public abstract int ComponentId { get; set; }

        public abstract int TransformId { get; set; }

        public abstract bool ActiveState { get; set; }

        public abstract byte[] ToBytes(BinarySerializationProvider serializationProvider);

        public abstract void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes);
    }
}
