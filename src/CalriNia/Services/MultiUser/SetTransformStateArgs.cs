/*
 * Builds a message holding a bundle of transforms plus a list of uint network ids moved by others,
 * and converts it to and from bytes. ToBytes and FromBytes must keep the same field order for a
 * round trip to work.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;

namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// Local Sets The InitialState of A Transform For Cloud
    /// </summary>
    public class SetTransformStateArgs : ISynchronizable
    {
        public SynchronizableTransformBundle CurrentTransforms;

        
        /// <summary>
        /// Network ids listed beside the bundle; they are serialized after it as a plain uint
        /// array.
        /// </summary>
        public uint[] CurrentlyMovedByOthers;
        
        public SetTransformStateArgs()
        {
        }

        public SetTransformStateArgs(SynchronizableTransformBundle allCurrentTransforms, uint[] currentlyMovedByOthers)
        {
            CurrentTransforms = allCurrentTransforms;
            CurrentlyMovedByOthers = currentlyMovedByOthers;
        }

        /// <summary>
        /// Serializes the bundle first and the id array second, then passes both byte arrays to
        /// ByteBuffer in that order.
        /// </summary>
        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            ByteBuffer buf = new ByteBuffer(new[]
                                            {
                                                serializationProvider.ToBytes(CurrentTransforms),
                                                serializationProvider.ToBytes(CurrentlyMovedByOthers)
                                            });
            return buf.Array;
        }

        /// <summary>
        /// Reads in the same order ToBytes writes, with each read advancing bytes, so the id array
        /// is read from where the bundle ended.
        /// </summary>
        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            CurrentTransforms = serializationProvider.ReadSynchronizable<SynchronizableTransformBundle>(ref bytes);
            CurrentlyMovedByOthers = serializationProvider.ReadUIntArray(ref bytes);
        }
    }
}
