/*
 * Creates a webcam data handler once the Isar preparation step reports ready, and publishes each
 * processed frame through OnFrameAvailable in LateUpdate. Streaming is counted per caller: the
 * camera is enabled on the first activation and disabled only after every caller that activated it
 * has deactivated.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.AppInitialization;
using ModestTree;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public interface ICameraControl
    {
        public void ActivateCameraStreaming(object Sender);
        public void DeactivateCameraStreaming(object Sender);
    }

    /// <summary>
    /// In charge of streaming IsarClientCameraData.
    /// </summary>
    public class IsarCamControllerMono : MonoBehaviour, ICameraControl
    {
        private bool _isIsarCamRunning;
        private bool _isInitialized;

        [Inject] private IsarPreparationMediator _isarPreparation;

        private IsarWebcamDataHandler _isarWebcamDataHandler;
        public IsarClientCameraDataEvent OnFrameAvailable = new IsarClientCameraDataEvent();

        /// <summary>
        /// Holds distinct callers; repeated activations from the same sender are stored once, so
        /// one deactivation from that sender releases it.
        /// </summary>
        private List<object> SubscriberList = new List<object>();

        public bool IsInitialized => _isInitialized;
        public bool IsIsarCamRunning => _isIsarCamRunning;

        private void Start()
        {
            // Initializes immediately if preparation has already finished, and otherwise waits for
            // its ready event.
            if (_isarPreparation.IsarInitializedAndReady)
            {
                Init();
                return;
            }

            _isarPreparation.OnIsarInitializedAndReady += Init;
        }

        private void Init()
        {
            _isarWebcamDataHandler = new IsarWebcamDataHandler();
            _isIsarCamRunning = false;

            _isInitialized = true;
        }

        private void LateUpdate()
        {
            // Nothing is published before Init or while streaming is off, and frames for which the
            // handler returns null are skipped.
            if (_isarWebcamDataHandler == null || !_isIsarCamRunning)
            {
                return;
            }

            var data = _isarWebcamDataHandler.ProcessWebcamFeed();

            if (data != null)
            {
                OnFrameAvailable?.Invoke(data);
            }
        }


        private void OnDestroy()
        {
            _isarWebcamDataHandler?.Dispose();
        }


        /// <summary>
        /// Requires Init to have run, because before that the handler is null; later callers only
        /// register, since the camera is already running.
        /// </summary>
        public void ActivateCameraStreaming(object sender)
        {
            if (!SubscriberList.Contains(sender))
            {
                SubscriberList.Add(sender);
            }
            if (_isIsarCamRunning) return;
            _isarWebcamDataHandler.EnableCamera();
            _isIsarCamRunning = true;
        }

        public void DeactivateCameraStreaming(object sender)
        {
            if (SubscriberList.Contains(sender))
            {
                SubscriberList.Remove(sender);
            }
            // Deactivating a sender that never activated still stops the camera if no callers
            // remain.
            if (SubscriberList.IsEmpty())
            {
                if (!_isIsarCamRunning) return;
                _isarWebcamDataHandler.DisableCamera();
                _isIsarCamRunning = false;
            }
        }
    }
}
