/*
 * Converts PlayerState protobuf messages into NetworkedAnimationType structs for
 * DeviceAnimationMessageReceiver, copying the movement flag and narrowing the animation state to a
 * byte before casting it to AnimationType.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using Absorber.Protocol;
using Google.Protobuf;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using Microsoft.Extensions.Logging;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Animation
{
    public class DeviceAnimationMessageHandler : DeviceMessageHandler
    {
        public override MessageId MessageType => MessageId.OsprotoPlayerState;

        protected override INetworkSerializable MessageProcessor(IMessage msg)
        {
            // A message of any other type makes this cast throw InvalidCastException.
            var playerState = (PlayerState)msg;
            
            return new NetworkedAnimationType
            {
                animationType = (AnimationType) (byte ) playerState.AnimationState,
                isMoving = playerState.IsMoving
            };
        }
    }
}
