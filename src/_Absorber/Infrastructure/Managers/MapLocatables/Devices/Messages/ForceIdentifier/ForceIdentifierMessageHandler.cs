/*
 * Maps an entity force-identifier protocol message to a NetworkedForceIdentifier that holds the
 * identifier as a single byte.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.OsProto;
using Absorber.Protocol;
using Google.Protobuf;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.ForceIdentifier
{
    public class ForceIdentifierMessageHandler : DeviceMessageHandler
    {
        public override MessageId MessageType => MessageId.OsprotoEntityForceIdentifier;

        /// <summary>
        /// The enum is narrowed to a byte, so values above 255 wrap.
        /// </summary>
        protected override INetworkSerializable MessageProcessor(IMessage msg)
        {
            // Unlike the damage-state handler, this handler has no null check, so a message of
            // another type fails when the next line reads its field.
            var forceIdentifier = msg as EntityForceIdentifier;
            return new NetworkedForceIdentifier { forceIdentifier = (byte)forceIdentifier.ForceIdentifier };
        }
    }
}
