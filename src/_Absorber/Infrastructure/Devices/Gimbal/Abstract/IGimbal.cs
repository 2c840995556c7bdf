/*
 * Contract for setting a gimbal's rotation from a Vector3 or a Quaternion, reading it back, and
 * applying camera settings.
 */
using UnityEngine;

namespace _Absorber.Infrastructure.Devices.Gimbal.Abstract
{
    public interface IGimbal
    {
        public void SetGimbalCameraSettings(GimbalSettingsObject cameraSettings);
        public void SetGimbal(Vector3 rotation);
        public void SetGimbal(Quaternion rotation);
        public Quaternion GetGimbalRotation();
    }
}
