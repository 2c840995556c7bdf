/*
 * Holds a remote method call whose arguments are plain values: the target's network id, the
 * component's assembly-qualified type name, the method name, and the argument list. ToBytes writes
 * these four parts in that order and FromBytes reads them back in the same order. The receiver
 * then uses the decoded arguments' runtime types to pick the matching overload.
 */
using System;
using System.Linq;
using CalriNia.Services.MultiUser.Modules;
using CalriNia.VeldeLin.Definitions.Serialization;
using UnityEngine;


namespace CalriNia.Services.MultiUser
{
    public class RemoteFunctionParamsArgs : ISynchronizable
    {
        public uint NetworkID;
        public string ComponentTypeName;
        public string MethodNameName;
        public object[] MethodParams;
        /// <summary>
        /// Filled only by FromBytes; the sending constructor leaves it null.
        /// </summary>
        public Type[] MethodParamsTypes;

        public RemoteFunctionParamsArgs()
        {

        }

        public RemoteFunctionParamsArgs(uint networkID, Component component, string methodName, object[] args)
        {
            NetworkID = networkID;
            ComponentTypeName = component.GetType().AssemblyQualifiedName;
            MethodNameName = methodName;
            // A null argument list becomes an empty array, so ArgsToBytes always gets an array.
            MethodParams = args ?? new object[] {};
        }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var networkIDBytes = serializationProvider.ToBytes(NetworkID);
            var componentTypeBytes = serializationProvider.ToBytes(ComponentTypeName);
            var methodNameBytes = serializationProvider.ToBytes(MethodNameName);
            var methodParamsBytes = serializationProvider.ArgsToBytes(MethodParams);

            var buffer = new ByteBuffer(networkIDBytes, componentTypeBytes, methodNameBytes, methodParamsBytes);

            return buffer.Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            NetworkID = serializationProvider.ReadUInt(ref bytes);

            ComponentTypeName = serializationProvider.ReadString(ref bytes);

            MethodNameName = serializationProvider.ReadString(ref bytes);

            // The segment is passed without ref and BytesToArgs takes all remaining bytes, so the
            // arguments must be the last field on the wire.
            MethodParams = serializationProvider.BytesToArgs(bytes);

            // These runtime types are what the receiver uses to choose an overload. For example,
            // args of (5, "a") look up a method taking (Int32, String).
            MethodParamsTypes = MethodParams.Select(p => p.GetType()).ToArray();
        }
    }
}
