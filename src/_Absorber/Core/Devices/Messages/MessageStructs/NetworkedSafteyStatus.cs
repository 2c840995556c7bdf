/*
 * Wraps a device's armed flag for network messages, serialized through the NetcodeTypes bool
 * helper in both directions.
 */
using Unity.Netcode;
using UnityNetcodePerformanceTools;

namespace _Absorber.Core.Devices.Messages.MessageStructs
{
    /// <summary>
    /// Whether a device is armed.
    /// </summary>
    public struct NetworkedSafteyStatus : INetworkSerializable
    {
        public bool isArmed;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            NetcodeTypes.SerializeBool(serializer, ref isArmed);
        }
    }
}
