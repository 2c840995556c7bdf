/*
 * Owns the QR code watcher and runs its life cycle as a small state machine. Awake checks device
 * support and, if needed, requests watcher access in a coroutine that polls the access task each
 * frame. An allowed result creates the watcher and sets Ready; other outcomes set Denied or
 * UnknownError. StartTracking works only from Ready and StopTracking only from Tracking, and each
 * stop builds a new watcher so tracking can start again. While Tracking, Update pumps the shared
 * QR code API's queued events.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.BarCodeService;
using CalriNia.VeldeLin.Utilities.ComponentUtils;
using CalriNia.Services.SpatialAwarenessService.ImageTrackingService;
using Microsoft.MixedReality.QR;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading
{
    public class MixedRealityImageTrackingBehaviour : MonoBehaviour
    {
        private QRCodeWatcher _qrTracker;

        private Coroutine _waitRoutine;

        private QRTrackerState _state;

        /// <summary>
        /// MixedRealityQRTracker reads this after each start to report the real outcome.
        /// </summary>
        public QRTrackerState State => _state;

        public void StartTracking()
        {
            switch (_state)
            {
                case QRTrackerState.Ready:
                    try
                    {
                        // An exception here sets UnknownError, after which StartTracking only logs
                        // that the tracker is not ready.
                        MixedRealityQRCodeAPI.RegisterToCallbacks(_qrTracker);
                        _qrTracker.Start();
                        _state = QRTrackerState.Tracking;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"{nameof(MixedRealityQRTracker)}: exception starting the qrTracker: {e}\n{e.StackTrace}");
                        _state = QRTrackerState.UnknownError;
                    }

                    break;
                case QRTrackerState.Tracking:
                    Debug.LogWarning($"{nameof(MixedRealityQRTracker)}: Tracker is already running");
                    break;
                default:
                    Debug.LogError($"{nameof(MixedRealityQRTracker)}: Tracker not ready!");
                    break;
            }
        }

        public void StopTracking()
        {
            // In any state other than Tracking this does nothing.
            switch (_state)
            {
                case QRTrackerState.Tracking:
                    try
                    {
                        _qrTracker.Stop();
                        MixedRealityQRCodeAPI.UnregisterFromCallbacks(_qrTracker);
                        // Listeners are told the watcher is gone before ReinitializeQRTracking
                        // replaces it with a fresh one in Ready state.
                        MixedRealityQRCodeAPI.MRQRAPI_QRTrackerDisposed?.Invoke();
                        ReinitializeQRTracking();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"{nameof(MixedRealityQRTracker)}: exception stopping the qrTracker: {e}\n{e.StackTrace}");
                        _state = QRTrackerState.UnknownError;
                    }

                    break;
            }
        }

        private void Awake()
        {
            Initialize();
        }

        private void Initialize()
        {
            if (!QRCodeWatcher.IsSupported())
            {
                _state = QRTrackerState.NotSupported;
                return;
            }

            // A watcher that already exists needs no new permission request.
            if (_qrTracker != null)
            {
                _state = QRTrackerState.Ready;
                return;
            }

            // Stops an earlier pending request so that only one coroutine writes _state.
            if (_waitRoutine != null)
            {
                CalnoDex.RemoteStopCoroutine(_waitRoutine);
            }

            _waitRoutine = CalnoDex.RemoteStartCoroutine(WaitForPermissionsCoroutine());
        }

        private IEnumerator WaitForPermissionsCoroutine()
        {
            Task<QRCodeWatcherAccessStatus> accessTask;
            try
            {
                accessTask = QRCodeWatcher.RequestAccessAsync();
            }
            catch (Exception e)
            {
                Debug.LogWarning($"{e.GetType()} while starting request: {e.Message}\n{e.StackTrace}");
                _state = QRTrackerState.UnknownError;
                yield break;
            }

            // Yields once per frame until the task finishes, so the main thread is never blocked.
            // Until then _state keeps its prior value and StartTracking refuses to start.
            while (!accessTask.IsCompleted && !accessTask.IsCanceled && !accessTask.IsFaulted)
            {
                yield return null;
            }

            // Result is read only after a successful run; a canceled or faulted task ends in
            // UnknownError.
            if (accessTask.Status == TaskStatus.RanToCompletion)
            {
                OnPermissionsResult(accessTask.Result);
                yield break;
            }

            Debug.LogWarning($"Get permission task exited with {accessTask.Status}");
            _state = QRTrackerState.UnknownError;
        }

        private void OnPermissionsResult(QRCodeWatcherAccessStatus accessStatus)
        {
            if (accessStatus != QRCodeWatcherAccessStatus.Allowed)
            {
                Debug.LogWarning($"{nameof(QRCodeWatcher)}: capability access status : {accessStatus}");
                _state = QRTrackerState.Denied;
                return;
            }

            InitializeQRTracking();
        }

        private void InitializeQRTracking()
        {
            try
            {
                // Created only after access was allowed, and EnumerationCompleted is wired to the
                // API before the state becomes Ready.
                _qrTracker = new QRCodeWatcher();
                _qrTracker.EnumerationCompleted += MixedRealityQRCodeAPI.OnEnumerationCompleted;
                _state = QRTrackerState.Ready;
            }
            catch (Exception exception)
            {
                Debug.Log($"{nameof(MixedRealityQRTracker)}, exception initializing the qrTracker: {exception}");
                _state = QRTrackerState.UnknownError;
            }
        }

        void Update()
        {
            // Events are pumped only while Tracking, so queued events are not handled in any other
            // state.
            if (_state == QRTrackerState.Tracking)
            {
                MixedRealityQRCodeAPI.HandleEvents();
            }
        }

        private void ReinitializeQRTracking()
        {
            if (_qrTracker != null)
            {
                // Removes the old watcher's handler before the watcher is replaced, so the stopped
                // instance no longer calls the API.
                _qrTracker.EnumerationCompleted -= MixedRealityQRCodeAPI.OnEnumerationCompleted;
            }
            InitializeQRTracking();
        }
    }
}
