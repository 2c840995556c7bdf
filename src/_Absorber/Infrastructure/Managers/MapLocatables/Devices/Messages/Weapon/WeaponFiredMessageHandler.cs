/*
 * Converts an incoming weapon-fired protocol message into a network-serializable struct by copying
 * its rate of fire; the MessageType key routes only OsprotoWeaponFired messages here, so the
 * direct cast in MessageProcessor assumes that type.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using Absorber.Protocol;
using Google.Protobuf;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Weapon
{
    public class WeaponFiredMessageHandler : DeviceMessageHandler
    {
        public override MessageId MessageType => MessageId.OsprotoWeaponFired;
        protected override INetworkSerializable MessageProcessor(IMessage msg)
        {
            var componentMessage = (WeaponFired)msg;
            var message = new NetworkedWeaponFired()
            {
                rateOfFire = componentMessage.RateOfFire,
            };

            return message;
        }
    }
}
