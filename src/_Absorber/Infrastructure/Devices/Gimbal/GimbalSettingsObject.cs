/*
 * Asset that stores gimbal camera parameters, which GimbaledCamera copies into its settings and
 * camera.
 */
using UnityEngine;

namespace _Absorber.Infrastructure.Devices.Gimbal
{
    [CreateAssetMenu(fileName = "GimbalSettingsData", menuName = "ScriptableObjects/GimbalSettingsObject", order = 1)]
    public class GimbalSettingsObject : ScriptableObject
    {
        public Vector2 sensorSize;
        public bool useDefault;
        public bool createROIMarker;
        public float fovDegrees;
        public float focalLength;
        public float aspectRatio;

        /// <summary>
        /// All six fields are overwritten in place, and this instance is returned so calls can be
        /// chained.
        /// </summary>
        public GimbalSettingsObject CopyFrom(GimbalSettingsObject source)
        {
            useDefault = source.useDefault;
            createROIMarker = source.createROIMarker;
            fovDegrees = source.fovDegrees;
            focalLength = source.focalLength;
            sensorSize = source.sensorSize;
            aspectRatio = source.aspectRatio;

            return this;
        }
    }
}
