/*
 * Converts a protocol sensor-state message into the NetworkedSensorState value that
 * DeviceSensorStateMessageReceiver, which names this handler as its type parameter, receives as
 * its update; MessageType selects which incoming message id this handler takes.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using Absorber.Protocol;
using Google.Protobuf;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.SensorState
{
    public class DeviceSensorStateMessageHandler : DeviceMessageHandler
    {
        public override MessageId MessageType => MessageId.OsprotoSensorState;

        protected override INetworkSerializable MessageProcessor(IMessage msg)
        {
            // The result of as is dereferenced without a check, so any other message type throws
            // NullReferenceException.
            var sensorState = msg as global::Absorber.Protocol.SensorState;
            // The state is converted through int, so both enums must keep matching numeric values;
            // a protocol value without a counterpart becomes an unnamed State value.
            return new NetworkedSensorState
            {
                sensorState = (_Absorber.Core.Devices.Messages.MessageStructs.State)(int)sensorState.State
            };
        }
    }
}
