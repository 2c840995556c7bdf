/*
 * Standalone subclass that caches the main camera's transform from the toolkit's CameraCache each
 * time it is enabled, then lets the base class subscribe to tracker events.
 */
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public class TrackingCameraStandaloneHelper : TrackingCameraHelper
    {
        private Transform _cameraTransform;
        protected override void OnEnable()
        {
            _cameraTransform = CameraCache.Main.transform;
            base.OnEnable();
        }

        private void Update()
        {
        }
    }
}
