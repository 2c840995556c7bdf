/*
 * Turns an incoming position protocol message into a networked heading. Only its Heading field is
 * kept; the rest of the message is dropped.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.OsProto;
using Absorber.Protocol;
using Google.Protobuf;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Heading
{
    public class DeviceHeadingMessageHandler : DeviceMessageHandler
    {
        /// <summary>
        /// Registered under the position message id, so the heading comes from position updates.
        /// </summary>
        public override MessageId MessageType => MessageId.OsprotoPosition;

        protected override INetworkSerializable MessageProcessor(IMessage msg)
        {
            var heading = msg as global::Absorber.Protocol.Position;
            return new NetworkedHeading { heading = heading.Heading };
        }
    }
}
