/*
 * Converts protobuf MotorsRpm messages into NetworkedMotorsRpm, copying the eight channel values
 * one to one.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using Google.Protobuf;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Rotor
{
    public class DeviceRotorMessageHandler : DeviceMessageHandler
    {
        public override global::Absorber.Protocol.MessageId MessageType => global::Absorber.Protocol.MessageId.OsprotoMotorsRpm;

        protected override INetworkSerializable MessageProcessor(IMessage msg)
        {
            // This is a direct cast, so a message of another type throws InvalidCastException
            // rather than producing a default value as the position handler does.
            var motorsRpm = (global::Absorber.Protocol.MotorsRpm)msg;

            return new NetworkedMotorsRpm()
            {
                Channel1 = motorsRpm.Channel1,
                Channel2 = motorsRpm.Channel2,
                Channel3 = motorsRpm.Channel3,
                Channel4 = motorsRpm.Channel4,
                Channel5 = motorsRpm.Channel5,
                Channel6 = motorsRpm.Channel6,
                Channel7 = motorsRpm.Channel7,
                Channel8 = motorsRpm.Channel8
            };
        }
    }
}
