/*
 * Base MonoBehaviour that keeps three flags from tracking events, which subclasses check before
 * moving the augmentation. IsRunning follows the VisionLib TrackingManager's static running,
 * stopped and paused events, subscribed in OnEnable and removed in OnDisable; TrackingStateFound
 * follows the provider events passed to Initialize; LearningFinished is set from outside through
 * SetLearningFinished. Augmentation is set by Initialize or directly through its setter.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public abstract class TrackingCameraHelper : MonoBehaviour
    {
        public TrackingReferenceDescription TrackingRefDescription;

        protected bool IsRunning { get; private set; }
        protected bool LearningFinished { get; private set; }
        protected bool TrackingStateFound { get; private set; }
        public GameObject Augmentation { get; set; }

        public void Initialize(GameObject referenceModel, AresTrackingStateProvider provider)
        {
            // Removing the handlers first keeps repeated Initialize calls from subscribing them
            // twice; removing a handler that was never added does nothing.
            provider.TrackingStateLost -= TrackingStateLost;
            provider.TrackingStateCritical -= TrackingStateCritical;
            provider.TrackingStateTracking -= TrackingStateTracking;

            provider.TrackingStateLost += TrackingStateLost;
            provider.TrackingStateCritical += TrackingStateCritical;
            provider.TrackingStateTracking += TrackingStateTracking;

            Augmentation = referenceModel;
        }

        private void TrackingStateTracking()
        {
            TrackingStateFound = true;
        }

        /// <summary>
        /// Critical is treated like lost, so only the tracking event counts as found.
        /// </summary>
        private void TrackingStateCritical()
        {
            TrackingStateFound = false;
        }

        private void TrackingStateLost()
        {
            TrackingStateFound = false;
        }

        protected virtual void OnEnable()
        {
            Visometry.VisionLib.SDK.Core.TrackingManager.OnTrackerRunning += OnTrackerRunning;
            Visometry.VisionLib.SDK.Core.TrackingManager.OnTrackerStopped += OnTrackerStopped;
            // Paused goes to the stopped handler, so a paused tracker also clears IsRunning.
            Visometry.VisionLib.SDK.Core.TrackingManager.OnTrackerPaused += OnTrackerStopped;
        }

        private void OnDisable()
        {
            Visometry.VisionLib.SDK.Core.TrackingManager.OnTrackerRunning -= OnTrackerRunning;
            Visometry.VisionLib.SDK.Core.TrackingManager.OnTrackerStopped -= OnTrackerStopped;
            Visometry.VisionLib.SDK.Core.TrackingManager.OnTrackerPaused -= OnTrackerStopped;
        }

        private void OnTrackerStopped()
        {
            Debug.Log("Tracker is stopped");
            IsRunning = false;
        }

        private void OnTrackerRunning()
        {
            Debug.Log("Tracker is running");
            IsRunning = true;
        }

        public void SetLearningFinished(bool value)
        {
            LearningFinished = value;
        }
    }
}
