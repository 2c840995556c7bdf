/*
 * Exposes QR code tracking through IBarCodeTracker. Initialize attaches a
 * MixedRealityImageTrackingBehaviour to the main camera and stores the reader prefab. A start from
 * Ready instantiates a reader, then every stored reader is enabled before the behaviour starts. A
 * stop first stops the behaviour, then destroys the current reader if the state was Tracking.
 * Found and lost events from enabled readers pass straight to OnCodeFound and OnCodeLost.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.BarCodeService;
using CalriNia.VeldeLin.Utilities.ComponentUtils;
using CalriNia.Services.SpatialAwarenessService.BarCodeService;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading
{
    /// <summary>
    /// Instantiates one reader prefab per tracking session and forwards its found and lost events.
    /// It keeps its own state, and takes the behaviour's when a start leaves the two apart.
    /// </summary>
    public class MixedRealityQRTracker : IBarCodeTracker
    {
        /// <summary>
        /// Keyed by the instantiated reader object, so each new instance is a unique key and Add
        /// never collides.
        /// </summary>
        private readonly Dictionary<GameObject, MixedRealityQRCodeReader> _trackableObjects = new Dictionary<GameObject, MixedRealityQRCodeReader>();
        public event EventHandler<BarCodeTrackerStatusEventArgs> OnStateChanged;
        public event EventHandler<BarCodeTrackingEventArgs> OnCodeFound;

        public event EventHandler<BarCodeTrackingEventArgs> OnCodeLost;

        private MixedRealityImageTrackingBehaviour _mixedRealityImageTrackingBehaviour;

        private GameObject _qrCodeReaderPrefab;

        private GameObject _qrCodeReader;

        public QRTrackerState State
        {
            get => _state;
            // Every assignment raises OnStateChanged, even when the value is unchanged, so the
            // State = State lines below re-report the current state to listeners.
            set
            {
                _state = value;
                OnStateChanged?.Invoke(this, new BarCodeTrackerStatusEventArgs(_state));
            }
        }

        private QRTrackerState _state;

        public void Initialize(GameObject barCodeObjectPrefab, EventHandler<BarCodeTrackerStatusEventArgs> onInitializationResult)
        {
            _mixedRealityImageTrackingBehaviour = CameraCache.Main.EnsureComponent<MixedRealityImageTrackingBehaviour>();
            _qrCodeReaderPrefab = barCodeObjectPrefab; 
            // This assignment replaces any handlers subscribed earlier with the given callback.
            OnStateChanged = onInitializationResult;
            _state = QRTrackerState.Ready;
            OnStateChanged?.Invoke(this, new BarCodeTrackerStatusEventArgs(_state));
        }

        public void StartTracking()
        {
            switch (State)
            {
                case QRTrackerState.Ready:
                    State = QRTrackerState.Tracking;
                    _qrCodeReader = UnityEngine.Object.Instantiate(_qrCodeReaderPrefab, CalnoDex.Transform);
                    _trackableObjects.Add(_qrCodeReader, _qrCodeReader.GetComponent<MixedRealityQRCodeReader>());
                    break;

                case QRTrackerState.Tracking:
                    Debug.LogWarning($"{nameof(MixedRealityQRTracker)}: Tracker is already running");
                    State = State;
                    break;

                default:
                    Debug.LogError($"{"{"+nameof(MixedRealityQRTracker)+"}"}: Tracker not ready!");
                    State = State;
                    break;
            }

            foreach (GameObject trackableObject in _trackableObjects.Keys)
            {
                EnableTarget(trackableObject, true);
            }

            _mixedRealityImageTrackingBehaviour.StartTracking();

            // The state the behaviour reached is reported, so a watcher that did not start
            // (unsupported device, permission pending or denied, error) is not shown as Tracking.
            if (State != _mixedRealityImageTrackingBehaviour.State)
            {
                // For example, Ready becomes Tracking above, but if the behaviour reports Denied,
                // State is set to Denied and a second change event follows.
                State = _mixedRealityImageTrackingBehaviour.State;
            }
        }

        public void StopTracking()
        {
            _mixedRealityImageTrackingBehaviour.StopTracking();
            // In states without a case, such as Ready or Denied, no event is raised and nothing is
            // destroyed.
            switch (State)
            {
                case QRTrackerState.None:
                case QRTrackerState.NotSupported:
                case QRTrackerState.UnknownError:
                    State = State;
                    break;

                case QRTrackerState.Tracking:
                    State = QRTrackerState.Ready;
                    _trackableObjects.Remove(_qrCodeReader);
                    UnityEngine.Object.Destroy(_qrCodeReader);
                    break;
            }

            foreach (GameObject trackableObject in _trackableObjects.Keys)
            {
                EnableTarget(trackableObject, false);
            }
        }

        private void EnableTarget(GameObject target, bool enable)
        {
            if (!_trackableObjects.ContainsKey(target))
            {
                return;
            }

            // Handlers are removed before being added, so repeated enabling keeps one subscription
            // each. The delegate that OnCodeFound holds at this moment is attached, so listeners
            // should subscribe before StartTracking.
            _trackableObjects[target].ReferenceFound -= OnCodeFound;
            _trackableObjects[target].ReferenceLost -= OnCodeLost;

            if (enable)
            {
                _trackableObjects[target].ReferenceFound += OnCodeFound;
                _trackableObjects[target].ReferenceLost += OnCodeLost;
            }

            _trackableObjects[target].enabled = enable;
            _trackableObjects[target].gameObject.SetActive(enable);
        }
    }
}
