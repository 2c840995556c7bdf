/*
 * Drives a camera gimbal. SetGimbal writes the rotation straight to realGimbalTransform and has
 * GimbalChaseRotation ease toward the same rotation. The rotation getters read
 * referenceGimbalTransform instead. Projection comes either from a settings asset, using physical
 * lens values, or from networked camera information, using field of view and aspect. The active
 * values are cached in a GimbalSettings record.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Infrastructure.Devices.Gimbal.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using UnityEngine;

namespace _Absorber.Infrastructure.Devices.Gimbal
{
    public class GimbaledCamera : MonoBehaviour, IGimbal
    {
        [SerializeField]
        private Transform referenceGimbalTransform;
        [SerializeField]
        private Transform realGimbalTransform;
        [SerializeField]
        private Camera gimbalCam;
        [SerializeField]
        private GimbalChaseRotation gimbalChaser;
        [SerializeField]
        private GameObject gimbalVisuals;
        [SerializeField]
        private MatchPosition matchPosition;
        [SerializeField]
        private MatchRotation matchRotation;
        [SerializeField]
        private bool defaultRenderState = true;
        /// <summary>
        /// This record struct is mutated directly in the field. Settings returns a copy, so changes
        /// made through that copy do not reach the cache.
        /// </summary>
        private GimbalSettings _gimbalSettings;
        public GimbalSettings Settings => _gimbalSettings;

        public MatchPosition MatchPosition => matchPosition;
        public MatchRotation MatchRotation => matchRotation;

        public Camera GimbalCam => gimbalCam;

        private void Awake()
        {
            // These defaults set focal length 12.5, sensor 7.66 × 6.17 and aspect 16/9, while
            // FovDegrees stays 0. They are written only to the cached settings, not to the camera.
            _gimbalSettings.FocalLength = 12.5f;
            _gimbalSettings.SensorSize = new(7.66f, 6.17f);
            _gimbalSettings.AspectRatio = 16f/9f;
            SetGimbalRendering(defaultRenderState);
            
        }

        /// <summary>
        /// Because this is a value type, CopyFrom changes only the instance it is called on.
        /// </summary>
        public record struct GimbalSettings(Vector2 SensorSize,
            bool UseDefault,
            bool CreateRoiMarker,
            float FovDegrees,
            float FocalLength,
            float AspectRatio)
        {
            public void CopyFrom(GimbalSettingsObject obj)
            {
                SensorSize = obj.sensorSize;
                UseDefault = obj.useDefault;
                CreateRoiMarker = obj.createROIMarker;
                FovDegrees = obj.fovDegrees;
                FocalLength = obj.focalLength;
                AspectRatio = obj.aspectRatio;
            }
        }
        
        public void SetGimbalCameraSettings(GimbalSettingsObject cameraSettings)
        {
            _gimbalSettings.CopyFrom(cameraSettings);
            // With physical properties on, the field of view comes from focal length and sensor
            // size.
            GimbalCam.focalLength = cameraSettings.focalLength;
            GimbalCam.sensorSize = cameraSettings.sensorSize;
            GimbalCam.aspect = cameraSettings.aspectRatio;
            GimbalCam.usePhysicalProperties = true;
        }

        public void SetGimbalCameraSettings(NetworkedCameraInformation information)
        {
            _gimbalSettings.UseDefault = true;
            // With a video size, the aspect comes from pixels (1920 × 1080 gives 1.778) and the
            // vertical FOV is used. Otherwise a horizontal 60 and vertical 40 give an aspect of
            // 1.5 and an FOV of 30.
            if (information.videoWidth > 0 && information.videoHeight > 0)
            {
                _gimbalSettings.AspectRatio = information.videoWidth/(float)information.videoHeight;
                _gimbalSettings.FovDegrees = (float)information.verticalFov;
            }
            else
            {
                _gimbalSettings.AspectRatio = (float)(information.horizontalFov / (float)information.verticalFov);
                _gimbalSettings.FovDegrees = (float)(information.horizontalFov / 2f);
            }

            // Physical properties are turned off so the assigned fieldOfView, which Unity treats
            // as vertical degrees, takes effect.
            GimbalCam.usePhysicalProperties = false;
            GimbalCam.aspect = _gimbalSettings.AspectRatio;
            GimbalCam.fieldOfView = _gimbalSettings.FovDegrees;
        }

        public void SetGimbal(Vector3 rotation)
        {
            SetGimbal(Quaternion.Euler(rotation));
        }

        public void SetGimbal(Quaternion rotation)
        {
            // The real transform jumps to the new rotation at once, while the chaser eases its own
            // transform over the elapsed physics steps.
            realGimbalTransform.localRotation = rotation;
            gimbalChaser.EnqueueRotation(rotation);
        }

        public Quaternion GetGimbalRotation()
        {
            // The getters read referenceGimbalTransform, which SetGimbal never writes.
            return referenceGimbalTransform.localRotation;
        }

        public Quaternion GetGimbalWorldRotation()
        {
            return referenceGimbalTransform.rotation;
        }

        public void SetGimbalRendering(bool state)
        {
            gimbalVisuals.SetActive(state);
        }
    }
}
