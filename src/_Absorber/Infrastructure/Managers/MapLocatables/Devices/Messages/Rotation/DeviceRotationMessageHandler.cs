/*
 * Converts a rotation protocol message into a NetworkedQuaternion. The four components are copied
 * inline into a Unity Quaternion, converted with ConversionHelper.OsprotoToUnityQuaternion, and
 * returned from MessageProcessor.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using Google.Protobuf;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Rotation
{
    public class DeviceRotationMessageHandler : DeviceMessageHandler
    {
        /// <summary>
        /// The conversion matches the mount handler's but is keyed to the plain rotation message
        /// id.
        /// </summary>
        public override global::Absorber.Protocol.MessageId MessageType => global::Absorber.Protocol.MessageId.OsprotoRotation;

        protected override INetworkSerializable MessageProcessor(IMessage msg)
        {
            // This is a direct cast, so a message of any other type throws here.
            var rotationMessage = (global::Absorber.Protocol.Rotation)msg;

            // Components are assigned by name, so their order in the initialiser has no effect.
            return new NetworkedQuaternion()
            {
                rotation = ConversionHelper.OsprotoToUnityQuaternion(new Quaternion()
                {
                    w = rotationMessage.Qw,
                    x = rotationMessage.Qx,
                    y = rotationMessage.Qy,
                    z = rotationMessage.Qz
                })
            };
        }
    }
}
