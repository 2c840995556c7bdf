/*
 * At Start, sends the camera's output into a render texture and enables the camera. It does this
 * only when the UnityDevice parent's DeviceId equals the scene's target device; otherwise the
 * camera is left as it was.
 */
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using _Absorber.Infrastructure.Managers.Scenes;
using UnityEngine;

namespace _Absorber.App.Components.Utility
{
    public class SetRenderTexture : MonoBehaviour
    {
        [SerializeField]
        private RenderTexture tex;

        [SerializeField]
        private Camera cam;
        
        void Start()
        {
            // With no UnityDevice parent, an empty string is used for the comparison.
            string deviceId = GetComponentInParent<UnityDevice>()?.DeviceId ?? string.Empty;
            if (deviceId != SceneTransitionManager.Instance.SceneTargetDevice)
                return;

            cam.targetTexture = tex;
            cam.forceIntoRenderTexture = true;
            cam.enabled = true;
        }
    }
}
