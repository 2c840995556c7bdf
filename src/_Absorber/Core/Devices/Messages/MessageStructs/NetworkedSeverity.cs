using Unity.Netcode;
using UnityNetcodePerformanceTools;

namespace _Absorber.Core.Devices.Messages.MessageStructs
{
    /// <summary>
    /// The severity of a device's latest notification; IsTimedOut marks the reset sent when no notification came for a while.
    /// </summary>
    public struct NetworkedSeverity : INetworkSerializable
    {
        public Severity severity;
        public bool IsTimedOut;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref severity);
            NetcodeTypes.SerializeBool(serializer, ref IsTimedOut);
        }
    }
}
