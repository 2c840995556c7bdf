using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.ImageTrackingService;
using CalriNia.VeldeLin.Utilities.ComponentUtils;
using UnityEngine;

namespace CalriNia.ARES.Systems.SpatialAwareness.ImageTracking
{
    /// <summary>
    /// Implements the interface IImageTracker as a simulated image target for testing
    /// in the unity editor.
    /// </summary>
    public class UnityEditorImageTrackerSimulation : IImageTracker
    {
        public event System.EventHandler<ImageTrackingEventArgs> ReferenceFound;
        public event System.EventHandler<ImageTrackingEventArgs> ReferenceLost;

        /// <summary>
        /// Holds a single target. Each AddTrackedObject overwrites it, and the other methods act
        /// only on the latest one. Remove needs a target to have been added first and clears it;
        /// without a target, Start and Stop only set the tracking state and no transform is returned.
        /// </summary>
        private UnityEditorImageTrackerSimulationTrackableEventHandler _imageTarget;
        private bool _trackingOn;

        /// <summary>
        /// The simulation needs no initialization.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Places the imageTarget Prefab provided as parameter initially in the application root.
        /// </summary>
        /// <param name="objectToTrack">The imageTarget Prefab to instanciate in the CalriNia Application.</param>
        public void AddTrackedObject(GameObject objectToTrack)
        {
            var imageTargetObj = GameObject.Instantiate(objectToTrack, CalnoDex.Transform);
            _imageTarget = imageTargetObj.GetComponent<UnityEditorImageTrackerSimulationTrackableEventHandler>();

            //Enable or disable the target according to the current tracking state.
            EnableTarget(_imageTarget, _trackingOn);
        }

        /// <summary>
        /// Removes the ImageTarget.
        /// </summary>
        /// <param name="objectToRemoveFromTracking">Image target.</param>
        public void RemoveTrackedObject(GameObject objectToRemoveFromTracking)
        {
            // The parameter is not used; the stored target is removed.
            EnableTarget(_imageTarget, false);
            GameObject.Destroy(_imageTarget.gameObject);
            _imageTarget = null;
        }

        /// <summary>
        /// Starts Image tracking.
        /// </summary>
        public void StartTracking()
        {
            _trackingOn = true;
            EnableTarget(_imageTarget, true);
        }

        /// <summary>
        /// Stops Image tracking.
        /// </summary>
        public void StopTracking()
        {
            EnableTarget(_imageTarget, false);
            _trackingOn = false;
        }

        /// <summary>
        /// Returns the transform of the simulated ImageTarget.
        /// </summary>
        /// <param name="imageTarget">The ImageTarget.</param>
        /// <returns>The transform of the simulated ImageTarget.</returns>
        public Transform GetTrackableObjectTransform(GameObject imageTarget)
        {
            // The parameter is not used; the stored target is returned.
            return _imageTarget != null ? _imageTarget.transform : null;
        }

        /// <summary>
        /// Disables or enables the image target behaviour.
        /// </summary>
        /// <param name="imageTarget">The image target.</param>
        /// <param name="enable">If set to <c>true</c> enable image target behaviour.</param>
        private void EnableTarget(UnityEditorImageTrackerSimulationTrackableEventHandler imageTarget, bool enable)
        {
            if (imageTarget == null)
            {
                return;
            }

            // OnTrackingLost is called while this tracker's handlers are still attached and the
            // object is still active.
            if (!enable)
            {
                imageTarget.OnTrackingLost();
            }

            imageTarget.gameObject.SetActive(enable);

            // Handlers are removed before adding so that repeated enabling never subscribes them
            // twice.
            imageTarget.ReferenceFound -= OnTargetFound;
            imageTarget.ReferenceLost -= OnTargetLost;

            if (enable)
            {
                imageTarget.ReferenceFound += OnTargetFound;
                imageTarget.ReferenceLost += OnTargetLost;

                // Called right after the handlers are attached, so enabling tracking in the editor
                // acts as an immediate detection.
                imageTarget.OnTrackingFound();
            }
        }

        private void OnTargetFound(object sender, ImageTrackingEventArgs args)
        {
             // Re-raised with this tracker as the sender.
             ReferenceFound?.Invoke(this, args);
        }

        private void OnTargetLost(object sender, ImageTrackingEventArgs args)
        {
            ReferenceLost?.Invoke(this, args);
        }
    }
}
