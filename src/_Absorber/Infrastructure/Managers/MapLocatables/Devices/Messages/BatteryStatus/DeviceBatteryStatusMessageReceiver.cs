/*
 * Shows the replicated battery current as invariant-culture text for data binding and passes each
 * battery update to the owning device's cached map value.
 */
using System.Globalization;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Utility;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.BatteryStatus
{
    public class DeviceBatteryStatusMessageReceiver : DeviceMessageReceiver<NetworkedBatteryStatus, DeviceBatteryStatusMessageHandler>, IBindableData
    {
        public string Print()
        {
            var value = MessageData; 
            // The invariant culture always uses a dot, so 1.5 never prints as 1,5; an unspawned
            // receiver prints the default value 0.
            return value.current.ToString(CultureInfo.InvariantCulture);
        }

        protected override void ProcessMessageUpdate(NetworkedBatteryStatus previousValue, NetworkedBatteryStatus newValue)
        {
            // Updates that arrive before the owner is resolved are dropped.
            if (Owner == null) { return; }
            Owner.UpdateMapLocatableCachedValue(newValue);
        }
    }
}
