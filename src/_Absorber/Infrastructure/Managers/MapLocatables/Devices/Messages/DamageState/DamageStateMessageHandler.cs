/*
 * Turns an entity damage-state protocol message into a NetworkedDamageState, the value type that
 * DamageStateMessageReceiver reacts to.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Utility;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.OsProto;
using Absorber.Protocol;
using Google.Protobuf;
using UnityEngine;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.DamageState
{
    public class DamageStateMessageHandler : DeviceMessageHandler
    {
        public override MessageId MessageType => MessageId.OsprotoEntityDamageState;

        /// <summary>
        /// Returns null for any other message type rather than throwing.
        /// </summary>
        protected override INetworkSerializable MessageProcessor(IMessage msg)
        {
            var damageState = msg as EntityDamageState;
            // The protocol enum is cast by its numeric value to the core DamageState enum, so both
            // enums must keep the same numbers for matching states.
            return damageState == null
                ? null
                : new NetworkedDamageState { damageState = (_Absorber.Core.Devices.Messages.MessageStructs.DamageState)damageState.DamageState };
        }
    }
}
