/*
 * Maps a PinchSlider's 0 to 1 value linearly onto the snap camera's field of view between minFOV
 * and maxFOV. Awake finds the camera and slider if they are not set, applies defaultFOV, wires the
 * slider listener and sets the slider to the matching position. Reset methods move the slider back
 * to that position.
 */
using _Absorber.Core.Events.AbsorberUI;
using Microsoft.MixedReality.Toolkit.UI;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.App.Components.UI.SnapCamera
{
    /// <summary>
    /// Camera Field of view control. This allows the user to zoom in/out on their snapcam to their liking.
    /// </summary>
    public class SnapCamFOVControl : SerializedMonoBehaviour
    {
        [SerializeField]
        [Range(0, 180)]
        private float minFOV;

        [SerializeField]
        [Range(0, 180)]
        private float maxFOV = 180;

        [SerializeField]
        private float defaultFOV = 60;

        [SerializeField]
        private Camera snapCam;

        private PinchSlider fovSlider;

        private void Awake()
        {
            if (snapCam == null)
                snapCam = GetComponentInChildren<Camera>();

            snapCam.fieldOfView = defaultFOV;

            fovSlider = GetComponentInChildren<PinchSlider>(true);

            fovSlider.OnValueUpdated
                     .AddListener(UpdateFOV);
            // Inverse of UpdateFOV; with the defaults of 60, 0 and 180 the slider starts at 60 /
            // 180 ≈ 0.333. It assumes maxFOV differs from minFOV.
            fovSlider.SliderValue = (defaultFOV - minFOV) / (maxFOV - minFOV);
        }

        private void UpdateFOV(SliderEventData eventData)
        {
            // Linear mapping; a slider value of 0.5 with minFOV 0 and maxFOV 180 gives (180 × 0.5)
            // + 0 = 90 degrees.
            snapCam.fieldOfView = ((maxFOV - minFOV) * eventData.NewValue) + minFOV;
        }

        public void ResetFOV(AbsorberUIEventData arg0)
        {
            // Only moves the slider; the camera follows through the slider's value-updated
            // listener that calls UpdateFOV.
            fovSlider.SliderValue = (defaultFOV - minFOV) / (maxFOV - minFOV);
        }


        public void ResetPOVCamera()
        {
            // Puts the camera rig back at its parent's origin with no local rotation before
            // resetting zoom.
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            ResetFOV(null);
        }
    }
}
