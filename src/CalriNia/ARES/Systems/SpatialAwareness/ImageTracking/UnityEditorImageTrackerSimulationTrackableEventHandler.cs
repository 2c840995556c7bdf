/*
 * Simulates image tracking in the Unity editor. Enabling this component raises ReferenceFound and
 * disabling it raises ReferenceLost, each carrying this object's transform, and both events can
 * also be raised from the component's context menu.
 */
using System;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.ImageTrackingService;
using UnityEngine;

namespace CalriNia.ARES.Systems.SpatialAwareness.ImageTracking
{
    public class UnityEditorImageTrackerSimulationTrackableEventHandler: MonoBehaviour
    {
        public event EventHandler<ImageTrackingEventArgs> ReferenceFound;
        public event EventHandler<ImageTrackingEventArgs> ReferenceLost;

        void OnEnable()
        {
            OnTrackingFound();
        }

        void OnDisable()
        {
            OnTrackingLost();
        }

        [ContextMenu("OnTrackingFound")]
        public void OnTrackingFound()
        {
            var args = new ImageTrackingEventArgs(Guid.Empty, transform);
            ReferenceFound?.Invoke(this, args);
        }

        [ContextMenu("OnTrackingLost")]
        public void OnTrackingLost()
        {
            var args = new ImageTrackingEventArgs(Guid.Empty,transform);
            ReferenceLost?.Invoke(this, args);
        }
    }
}
