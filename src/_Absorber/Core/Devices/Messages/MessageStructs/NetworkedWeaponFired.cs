using Unity.Netcode;
using UnityNetcodePerformanceTools;

namespace _Absorber.Core.Devices.Messages.MessageStructs
{
    /// <summary>
    /// A weapon fired by a device, with its rate of fire.
    /// </summary>
    public struct NetworkedWeaponFired : INetworkSerializable
    {
        public int rateOfFire;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            NetcodeTypes.SerializeInt(serializer, ref rateOfFire);
        }
    }
}
