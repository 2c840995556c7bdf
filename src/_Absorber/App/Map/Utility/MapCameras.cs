/*
 * Exposes two cameras assigned in the inspector, a clipping camera and an orthographic one,
 * through read-only properties.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.App.Map.Utility
{
    public class MapCameras : SerializedMonoBehaviour
    {
        [SerializeField] private Camera clippingCam;
        [SerializeField] private Camera orthoCam;

        public Camera ClippingCam => clippingCam;
        public Camera OrthoCam => orthoCam;
    }
}
