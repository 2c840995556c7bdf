/*
 * Tracks whether a device is armed from networked safety messages. IsArmed is true only while the
 * object is spawned and the last status received was armed. Despawn resets the status, so a
 * respawned device reads as disarmed until a new message arrives.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.SafteyState
{
    public class DeviceSafteyStateMessageReceiver :
        DeviceMessageReceiver<NetworkedSafteyStatus, DeviceSafteyStateMessageHandler>
    {
        private bool _safteyStatus;
        public bool IsArmed => IsSpawned && _safteyStatus;

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            _safteyStatus = false;
        }

        protected override void ProcessMessageUpdate(NetworkedSafteyStatus previousValue,
            NetworkedSafteyStatus newValue)
        {
            _safteyStatus = newValue.isArmed;
        }
    }
}
