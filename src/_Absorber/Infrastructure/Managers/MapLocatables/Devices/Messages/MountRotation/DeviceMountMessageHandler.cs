/*
 * Converts a mount rotation protocol message into a NetworkedQuaternion. Its four components are
 * copied into a Unity Quaternion, converted with ConversionHelper.OsprotoToUnityQuaternion, and
 * returned from MessageProcessor.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using Google.Protobuf;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.MountRotation
{
    public class DeviceMountMessageHandler : DeviceMessageHandler
    {
        public override global::Absorber.Protocol.MessageId MessageType => global::Absorber.Protocol.MessageId.OsprotoMountRotation;

        protected override INetworkSerializable MessageProcessor(IMessage msg)
        {
            // This is a direct cast, so a message of any other type throws here instead of
            // returning a default.
            var mountRotation = (global::Absorber.Protocol.MountRotation)msg;

            // Components are assigned by name, so their order in the initialiser has no effect.
            var rot = new Quaternion()
            {
                w = mountRotation.Qw,
                x = mountRotation.Qx,
                y = mountRotation.Qy,
                z = mountRotation.Qz
            };

            return new NetworkedQuaternion()
            {
                rotation = ConversionHelper.OsprotoToUnityQuaternion(rot)
            };
        }
    }
}
