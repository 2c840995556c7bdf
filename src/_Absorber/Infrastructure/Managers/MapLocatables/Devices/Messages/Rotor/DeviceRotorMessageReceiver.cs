/*
 * Spins a device's rotor models from networked motor RPM values. Rotors are gathered once the
 * device is built and ordered by RotorId, and channel N drives the rotor at index N-1. Despawn
 * clears the list, so the next build gathers the rotors again.
 */
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Devices.Drones;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Rotor
{
    public class DeviceRotorMessageReceiver : DeviceMessageReceiver<NetworkedMotorsRpm, DeviceRotorMessageHandler>
    {
        private List<RotorMovementController> _rotors = new();

        public List<RotorMovementController> Rotors
        {
            get => _rotors;
            protected set => _rotors = value;
        }

        public void SetUpRotors()
        {
            // Skipped when rotors are already listed, so a repeated call does not add them twice.
            if (_rotors.Count == 0 && Owner != null)
            {
                _rotors.AddRange(Owner.RenderContainer.GetComponentsInChildren<RotorMovementController>()
                    ?.OrderBy(x => x.RotorId));
            }

            // Eight null padding entries keep indexes 0 to 7 valid. With four rotors found the
            // list holds twelve entries, and channels 5 to 8 reach nulls that the ?. calls skip.
            _rotors.AddRange(new RotorMovementController[8]);
        }

        protected override void OnFullyBuilt()
        {
            // Rotors are listed before the base build step runs.
            SetUpRotors();
            base.OnFullyBuilt();
        }

        public override void OnNetworkDespawn()
        {
            _rotors.Clear();
            base.OnNetworkDespawn();
        }

        protected override void ProcessMessageUpdate(NetworkedMotorsRpm previousValue, NetworkedMotorsRpm newValue)
        {
            _rotors[0]?.SetRotorSpeed(newValue.Channel1);
            _rotors[1]?.SetRotorSpeed(newValue.Channel2);
            _rotors[2]?.SetRotorSpeed(newValue.Channel3);
            _rotors[3]?.SetRotorSpeed(newValue.Channel4);
            _rotors[4]?.SetRotorSpeed(newValue.Channel5);
            _rotors[5]?.SetRotorSpeed(newValue.Channel6);
            _rotors[6]?.SetRotorSpeed(newValue.Channel7);
            _rotors[7]?.SetRotorSpeed(newValue.Channel8);
        }
    }
}
