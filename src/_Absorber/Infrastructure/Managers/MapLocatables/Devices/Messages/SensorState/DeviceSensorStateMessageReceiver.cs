/*
 * Tracks a device's sensor state from a networked value and raises SensorStateChange on the parent
 * AbsorberEventHandler when it changes. Listeners get a null payload and read SensorState instead.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using Unity.Collections;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.SensorState
{
    public class DeviceSensorStateMessageReceiver :
        DeviceMessageReceiver<NetworkedSensorState, DeviceSensorStateMessageHandler>
    {
        private AbsorberEventHandler _deviceEventHandler = null;

        public State SensorState { get; private set; }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            _deviceEventHandler = null;
        }

        protected override void OnFullyBuilt()
        {
            base.OnFullyBuilt();
            // The handler is looked up only once the object is fully built, and it is cleared on
            // despawn, so updates outside that window are ignored.
            _deviceEventHandler = GetComponentInParent<AbsorberEventHandler>();
        }

        protected override void ProcessMessageUpdate(NetworkedSensorState previousValue,
            NetworkedSensorState newValue)
        {
            // A changed value that arrives while no handler is present is dropped: SensorState
            // keeps its old value and no event is raised.
            if (SensorState != newValue.sensorState && _deviceEventHandler != null)
            {
                SensorState = newValue.sensorState;
                _deviceEventHandler.InvokeEvent(EventType.SensorStateChange, null);
            }            
        }
    }
}
