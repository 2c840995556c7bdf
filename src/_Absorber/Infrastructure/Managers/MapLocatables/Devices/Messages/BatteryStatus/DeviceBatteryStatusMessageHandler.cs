/*
 * Converts BatteryStatus protobuf messages into NetworkedBatteryStatus structs for replication,
 * copying current, voltage and remaining percentage.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using Absorber.Protocol;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Unity.Collections;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.BatteryStatus
{
    public class DeviceBatteryStatusMessageHandler : DeviceMessageHandler
    {
        public override MessageId MessageType => MessageId.OsprotoBatteryStatus;

        protected override INetworkSerializable MessageProcessor(IMessage msg)
        {
            var batteryStatus = (global::Absorber.Protocol.BatteryStatus) msg;
            
            // A missing RemainingTime becomes an empty string; otherwise the timestamp becomes a
            // UTC DateTime formatted as a short time in the current culture, such as 14:05, and is
            // stored as a fixed 32-byte string.
            return new NetworkedBatteryStatus
            {
                current = batteryStatus.Current,
                voltage = batteryStatus.Voltage,
                remainingPercentage = batteryStatus.RemainingPercentage,
                remainingTime = (FixedString32Bytes) (batteryStatus.RemainingTime?.ToDateTime().ToShortTimeString() ?? string.Empty)
            };
        }
    }
}
