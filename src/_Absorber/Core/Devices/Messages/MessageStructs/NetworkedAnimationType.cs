using Unity.Netcode;
using UnityNetcodePerformanceTools;

namespace _Absorber.Core.Devices.Messages.MessageStructs
{
    /// <summary>
    /// The pose a simulated player is in and whether it is moving.
    /// </summary>
    public struct NetworkedAnimationType : INetworkSerializable
    {
        public AnimationType animationType;
        public bool isMoving;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref animationType);
            NetcodeTypes.SerializeBool(serializer, ref isMoving);
        }
    }
}
