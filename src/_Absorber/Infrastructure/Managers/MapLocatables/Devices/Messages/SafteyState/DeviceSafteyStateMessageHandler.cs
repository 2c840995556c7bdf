/*
 * Turns an incoming safety-status protobuf message into a network-serializable struct that carries
 * only its armed flag, for the base device message handler to pass on.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using Absorber.Protocol;
using Google.Protobuf;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.SafteyState
{
    public class DeviceSafteyStateMessageHandler : DeviceMessageHandler
    {
        public override MessageId MessageType => MessageId.OsprotoSafetyStatus;

        protected override INetworkSerializable MessageProcessor(IMessage msg)
        {
            // Only Armed is copied; any other SafetyStatus fields are dropped.
            return new NetworkedSafteyStatus()
            {
                isArmed = (msg as SafetyStatus).Armed
            };
        }
    }
}
