/*
 * Starts camera streaming through the injected controller when the tracker finishes initializing,
 * unless it is already running, and stops it when the tracker stops, passing itself as the caller
 * each time. Subscriptions exist only while the component is enabled.
 */
using UnityEngine;
using Visometry.VisionLib.SDK.Core;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    /// <summary>
    /// Attach this script to a game object participating in tracking that should be
    /// considered when streaming the isar cam.
    /// </summary>
    public class VLIsarcameraController : MonoBehaviour
    {
        [Inject] private IsarCamControllerMono _isarCamController;

        private void OnEnable()
        {
            TrackingManager.OnTrackerRunning += TrackingManager_OnTrackingRunning;
            TrackingManager.OnTrackerStopped += TrackingManager_OnTrackingStopped;
            TrackingManager.OnTrackerInitialized += TrackingManager_OnTrackingInitialized;
            TrackingManager.OnTrackerPaused += TrackingManager_OnTrackingPaused;
        }

        private void TrackingManager_OnTrackingPaused()
        {
        }

        private void TrackingManager_OnTrackingInitialized()
        {
            // The running check stops a repeated initialization from starting streaming twice.
            if (!_isarCamController.IsIsarCamRunning)
            {
                _isarCamController.ActivateCameraStreaming(this);
                Debug.Log("VisionLib IsarCam Started");
            }
        }

        private void OnDisable()
        {
            TrackingManager.OnTrackerRunning -= TrackingManager_OnTrackingRunning;
            TrackingManager.OnTrackerStopped -= TrackingManager_OnTrackingStopped;
            TrackingManager.OnTrackerInitialized -= TrackingManager_OnTrackingInitialized;
            TrackingManager.OnTrackerPaused -= TrackingManager_OnTrackingPaused;
        }

        private void TrackingManager_OnTrackingRunning()
        {
            Debug.Log("VisionLib Tracker Running");
        }

        /// <summary>
        /// Deactivation runs on every stop, whether or not this instance started the stream.
        /// </summary>
        private void TrackingManager_OnTrackingStopped()
        {
            _isarCamController.DeactivateCameraStreaming(this);
            Debug.Log("VisionLib IsarCam Stopped");
        }
    }
}
