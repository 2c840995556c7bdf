/*
 * Looks up the owner's GimbaledCamera once the owner is built and hides its gimbal. On each
 * networked camera update it then shows the gimbal and applies the new settings.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Infrastructure.Devices.Gimbal;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.CameraInformation
{
    public class DeviceCameraInformationMessageReciever : DeviceMessageReceiver<NetworkedCameraInformation, DeviceCameraInformationMessageHandler>
    {
        private GimbaledCamera _droneCam;
        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            // Dropping the reference makes any later update stop at the null check.
            _droneCam = null;
        }
        /// <summary>
        /// Gimbal rendering stays off until the first non-default camera settings arrive.
        /// </summary>
        protected override void OnFullyBuilt()
        {
            base.OnFullyBuilt();
            // Without an owner no camera is found, so every update is ignored.
            if (Owner == null) return; 
            if (Owner.TryGetMapLocatableComponent<GimbaledCamera>(out var item))
            {
                _droneCam = item;
                _droneCam.SetGimbalRendering(false);
            }
        }
        protected override void ProcessMessageUpdate(NetworkedCameraInformation previousValue, NetworkedCameraInformation newValue)
        {
            // A default (all-field-zero) message leaves the camera hidden and unchanged.
            if (_droneCam == null || newValue == default) return;
            // Any non-default update switches rendering on, and nothing in this class switches it
            // off again.
            _droneCam.SetGimbalRendering(true);
            _droneCam.SetGimbalCameraSettings(newValue);
        }

    }
}
