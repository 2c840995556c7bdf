// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.CameraCache: the cached main camera.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public static class CameraCache
    {
        private static Camera cachedCamera;

        public static Camera Main
        {
            get
            {
                if (cachedCamera != null && cachedCamera.gameObject.activeInHierarchy)
                {
                    return cachedCamera;
                }

                Camera main = Camera.main;
                if (main == null)
                {
                    main = Object.FindObjectOfType<Camera>();
                }

                if (main == null)
                {
                    Debug.Log("No main camera found. The Mixed Reality Toolkit created one.");
                    main = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.GetComponent<Camera>();
                }

                return cachedCamera = main;
            }
        }
    }
}
