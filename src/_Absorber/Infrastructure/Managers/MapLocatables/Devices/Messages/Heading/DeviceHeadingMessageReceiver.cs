/*
 * Applies networked heading updates to the owner's render container as a yaw rotation.
 * ProcessMessageUpdate keeps the current pitch and roll and overwrites only the y angle with the
 * new heading. It reads those angles from the NetworkRotationSync target when OnFullyBuilt found
 * one, and otherwise from the container's own local rotation.
 */
using Cysharp.Threading.Tasks;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Extensions;
using _Absorber.Core.Utility;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.Infrastructure.Managers.Network.Utility;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Heading
{
    public class DeviceHeadingMessageReceiver : DeviceMessageReceiver<NetworkedHeading, DeviceHeadingMessageHandler>
    {
        public float speedFactor = 1f;
        
        private Quaternion _targetRotation = Quaternion.identity;
        private NetworkRotationSync _rotationSync;
        
        protected override bool ServerUpdateOnly => true;
        
        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            // Cleared so that updates after despawn read the container's transform instead.
            _rotationSync = null;
        }
        protected override void OnFullyBuilt()
        {
            base.OnFullyBuilt();
            if (Owner == null) return; 
            _rotationSync = Owner.RenderContainer.GetComponent<NetworkRotationSync>();
        }
        protected override void ProcessMessageUpdate(NetworkedHeading previousValue, NetworkedHeading newValue)
        {
            if (Owner == null) return; 
            // Example: current angles (10, 45, 0) and heading 90 give (10, 90, 0). The result is
            // set on the transform at once, with no interpolation.
            var currentRotation = _rotationSync != null
                ? _rotationSync.TargetRotation.eulerAngles
                : Owner.RenderContainer.transform.localRotation.eulerAngles;
            currentRotation.y = newValue.heading;
            _targetRotation = Quaternion.Euler(currentRotation);
            Owner.RenderContainer.transform.localRotation = _targetRotation;
        }
    }
}
