/*
 * Holds a remote method call whose payload is raw bytes. It carries the target's network id, the
 * component's assembly-qualified type name, the method name, and then the payload. On the sending
 * side the payload comes from a wrapped synchronizable. After FromBytes, the payload is the rest
 * of the received segment. ToBytes writes the wrapped object when one exists and Data otherwise,
 * so a decoded instance can be re-sent unchanged.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser.Modules;
using UnityEngine;

namespace CalriNia.Services.MultiUser
{
    public class RemoteFunctionSynchronizableArgs : ISynchronizable
    {
        /// <summary>
        /// Set only by the sending constructor; decoded instances leave it null.
        /// </summary>
        private readonly ISynchronizable _args;

        public uint NetworkID;
        public string ComponentTypeName;
        public string MethodNameName;
        public ArraySegment<byte> Data;

        public RemoteFunctionSynchronizableArgs()
        {

        }

        public RemoteFunctionSynchronizableArgs(uint networkID, Component component, string methodName, ISynchronizable args)
        {
            NetworkID = networkID;
            ComponentTypeName = component.GetType().AssemblyQualifiedName;
            MethodNameName = methodName;
            _args = args;
        }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var networkIDBytes = serializationProvider.ToBytes(NetworkID);
            var componentTypeBytes = serializationProvider.ToBytes(ComponentTypeName);
            var methodNameBytes = serializationProvider.ToBytes(MethodNameName);
            // The wrapped object takes precedence; without one, the stored Data bytes are written
            // back out.
            var argsBytes = _args != null ? _args.ToBytes(serializationProvider) : DataBytes();

            var buffer = new ByteBuffer(networkIDBytes, componentTypeBytes, methodNameBytes, argsBytes);

            return buffer.Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            NetworkID = serializationProvider.ReadUInt(ref bytes);

            ComponentTypeName = serializationProvider.ReadString(ref bytes);

            MethodNameName = serializationProvider.ReadString(ref bytes);

            // Data keeps the remaining bytes of the incoming segment itself rather than a copy, so
            // it shares the received buffer.
            Data = bytes;
        }

        /// <summary>
        /// Copies Data into a new array. A default segment with a null Array gives a zero-length
        /// array.
        /// </summary>
        private byte[] DataBytes()
        {
            var result = new byte[Data.Count];
            if (Data.Array != null)
                Array.Copy(Data.Array, Data.Offset, result, 0, Data.Count);
            return result;
        }
    }
}
