/*
 * Forwards a VisionLib tracking state provider's tracked, critical and lost events to UnityEvents
 * assigned in the inspector. It also exposes started and stopped events for other code to invoke.
 * Register and Deregister must be called in pairs with the same provider.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Visometry.VisionLib.SDK.Core;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    [Serializable]
    internal class UnityTrackingFeedbackEvents
    {
        [SerializeField]
        private UnityEvent _onTrackingFound;
        [SerializeField]
        private UnityEvent _onTrackingLost;
        [SerializeField]
        private UnityEvent _onTrackingCritical;
        [SerializeField]
        private UnityEvent _onTrackingStarted;
        [SerializeField]
        private UnityEvent _onTrackingStopped;

        public UnityEvent OnTrackingStarted => _onTrackingStarted;
        public UnityEvent OnTrackingStopped => _onTrackingStopped;

        /// <summary>
        /// A null or destroyed provider is ignored. UnityEvent keeps duplicate listeners, so
        /// registering twice makes each forward fire twice.
        /// </summary>
        public void RegisterTrackingStateUnityEvents(TrackingStateProvider trackingStateProvider)
        {
            if (trackingStateProvider)
            {
                trackingStateProvider.tracked.AddListener(InvokeTrackingFound);
                trackingStateProvider.trackingCritical.AddListener(InvokeTrackingCritical);
                trackingStateProvider.trackingLost.AddListener(InvokeTrackingLost);
            }
        }

        /// <summary>
        /// Method-group delegates to the same instance compare equal, so these removals match the
        /// listeners added in Register.
        /// </summary>
        public void DeregisterTrackingStateUnityEvents(TrackingStateProvider trackingStateProvider)
        {
            if (trackingStateProvider)
            {
                trackingStateProvider.tracked.RemoveListener(InvokeTrackingFound);
                trackingStateProvider.trackingCritical.RemoveListener(InvokeTrackingCritical);
                trackingStateProvider.trackingLost.RemoveListener(InvokeTrackingLost);
            }
        }

        private void InvokeTrackingFound() => _onTrackingFound?.Invoke();

        private void InvokeTrackingCritical() => _onTrackingCritical?.Invoke();

        private void InvokeTrackingLost() => _onTrackingLost?.Invoke();
    }
}
