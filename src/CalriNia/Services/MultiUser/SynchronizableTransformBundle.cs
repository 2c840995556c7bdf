/*
 * Wraps an array of SynchronizableTransform objects so they serialize as one unit, as
 * SetTransformStateArgs does with its bundle.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;

namespace CalriNia.Services.MultiUser
{
    [Serializable]
    public class SynchronizableTransformBundle : ISynchronizable
    {
        public SynchronizableTransform[] SynchronizableTransforms;

        public SynchronizableTransformBundle()
        {
        }

        public SynchronizableTransformBundle(SynchronizableTransform[] transforms)
        {
            SynchronizableTransforms = transforms;
        }


        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            // Hands the whole array to the provider, so the bytes follow the provider's array
            // format, and FromBytes must read them back with the matching synchronizable-array
            // reader.
            return serializationProvider.ToBytes(SynchronizableTransforms);
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            SynchronizableTransforms = serializationProvider.ReadSynchronizableArray<SynchronizableTransform>(ref bytes);
        }
    }
}
