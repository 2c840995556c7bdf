/*
 * Handles one protobuf message type for a Unity device: exposes its owner and message id, handles
 * a message, and turns one into a Netcode-serializable value.
 */
using Absorber.Protocol;
using Google.Protobuf;
using Unity.Netcode;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract
{
    public interface IDeviceMessageHandler
    {
        UnityDevice Owner { get; }
        MessageId MessageType { get; }
        void MessageHandler(IMessage msg);
        INetworkSerializable MessageProcessor(IMessage msg);
    }
}
