using Unity.Netcode;
using UnityEngine;
using UnityNetcodePerformanceTools;

namespace _Absorber.Core.Devices.Messages.MessageStructs
{
    /// <summary>
    /// A device's rotation in Unity space, converted from the osproto frame on receipt.
    /// </summary>
    public struct NetworkedQuaternion : INetworkSerializable
    {
        public Quaternion rotation;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            NetcodeTypes.SerializeQuaternion(serializer, ref rotation);
        }
    }
}
