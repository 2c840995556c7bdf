/*
 * Adapts the AR Foundation QR code tracker manager to the IBarCodeTracker interface. StartTracking
 * enables the manager and subscribes to its TrackedQrCodesChanged event, and StopTracking
 * unsubscribes and disables it; each one moves State between Ready and Tracking. The change
 * handler keeps a list of codes reported as added. It raises OnCodeFound for each update of a
 * listed code and OnCodeLost when a listed code is removed. Initialize has to run first, since it
 * is what sets State to Ready.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.BarCodeService;
using CalriNia.Isar.ARFoundation;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.XR.ARFoundation;
using UtilityBox;
using Zenject;

namespace CalriNia.Services.SpatialAwarenessService.BarCodeService
{
    public class ISARQRCodeTracker : IBarCodeTracker
    {
        /// <summary>
        /// Filled by Zenject when available; StartTracking and StopTracking fall back to the
        /// manager held by the AresArSession singleton when it is still null.
        /// </summary>
        [Inject]
        private ARESQrCodeTrackerManager _aresQrCodeTrackerManager;

        /// <summary>
        /// Codes reported as added and not yet removed, matched by trackableId; only codes in this
        /// list produce found or lost events.
        /// </summary>
        private readonly List<ARQrCode> _trackableObjects = new List<ARQrCode>();

        private QRTrackerState _state;
        public event EventHandler<BarCodeTrackerStatusEventArgs> OnStateChanged;
        public event EventHandler<BarCodeTrackingEventArgs> OnCodeFound;
        public event EventHandler<BarCodeTrackingEventArgs> OnCodeLost;

        public QRTrackerState State {
            get => _state;
            // The setter raises OnStateChanged on every assignment, even when the value does not
            // change, which is why State = State is used below to re-announce the current state.
            set
            {
                _state = value;
                OnStateChanged?.Invoke(this, new BarCodeTrackerStatusEventArgs(value));
            }
        }

        public void Initialize(GameObject barCodeObjectPrefab, EventHandler<BarCodeTrackerStatusEventArgs> onInitializationResult)
        {
            // Plain assignment replaces any handlers already attached to OnStateChanged with the
            // given one, which then receives the Ready notification right away.
            OnStateChanged = onInitializationResult;
            _state = QRTrackerState.Ready;
            OnStateChanged?.Invoke(this, new BarCodeTrackerStatusEventArgs(_state));
        }


        /// <summary>
        /// Added codes are only stored here. The first OnCodeFound for a code comes with its first
        /// update, when its transform is scaled to its physical side length, so a side of 0.15
        /// gives a local scale of (0.15, 0.15, 0.15).
        /// </summary>
        private void ARESQrCodeTrackerManager_TrackedQrCodesChanged(ARQrCodeChangedEventArgs eventArgs)
        {
            foreach (var arqrCode in eventArgs.added)
            {
                if (_trackableObjects.Contains(arqrCode) == false)
                {
                    _trackableObjects.Add(arqrCode);
                }
            }
            foreach (var arqrCode in eventArgs.updated)
            {
                // An empty list returns from the whole handler, so the removed entries of the same
                // event are not looked at either.
                if (_trackableObjects.IsNullOrEmpty())
                {
                    return;
                }

                for (var loopIndex = 0; loopIndex < _trackableObjects.Count; loopIndex++)
                {
                    var trackableObject = _trackableObjects[loopIndex];
                    if (trackableObject.trackableId == arqrCode.trackableId)
                    {
                        trackableObject = arqrCode;
                        arqrCode.transform.localScale = new Vector3(trackableObject.physicalSideLength,trackableObject.physicalSideLength,trackableObject.physicalSideLength);
                        var barCodeEvent = new BarCodeTrackingEventArgs(trackableObject.sessionId, arqrCode.transform, arqrCode.ReadData());
                        OnCodeFound?.Invoke(this, barCodeEvent);
                    }
                }
            }

            foreach (var arqrCode in eventArgs.removed)
            {
                if (_trackableObjects.IsNullOrEmpty())
                {
                    return;
                }

                for (var loopIndex = 0; loopIndex < _trackableObjects.Count; loopIndex++)
                {
                    var trackableObject = _trackableObjects[loopIndex];
                    if (trackableObject.trackableId == arqrCode.trackableId)
                    {
                        // The lost event is raised before the entry leaves the list, using the
                        // stored code's session id, transform and data.
                        var barCodeEvent = new BarCodeTrackingEventArgs(trackableObject.sessionId, trackableObject.transform, trackableObject.ReadData());
                        OnCodeLost?.Invoke(this, barCodeEvent);
                        _trackableObjects.Remove(trackableObject);
                    }
                }
            }
        }

        /// <summary>
        /// Starts Tracking the QRCodes
        /// </summary>
        public void StartTracking()
        {
            // The manager is enabled and subscribed after this switch in every branch, including
            // the not-ready one.
            switch (State)
            {
                case QRTrackerState.Ready:
                    State = QRTrackerState.Tracking;
                    break;
                case QRTrackerState.Tracking:
                    Debug.LogWarning("IsarQRCodeScanner: Tracker is already running");
                    State = State;
                    break;
                default:
                    Debug.LogError("IsarQRCodeScanner: Tracker not ready!");
                    State = State;
                    break;
            }

            if (_aresQrCodeTrackerManager == null)
            {
                _aresQrCodeTrackerManager = Singleton2<AresArSession>.Instance.QrCodeTrackerManager;
            }

            if (_aresQrCodeTrackerManager != null)
            {
                _aresQrCodeTrackerManager.enabled = true;
                // Removing before adding keeps a repeated start from subscribing the handler twice;
                // StopTracking removes it, so tracking can be started and stopped again.
                _aresQrCodeTrackerManager.TrackedQrCodesChanged -= ARESQrCodeTrackerManager_TrackedQrCodesChanged;
                _aresQrCodeTrackerManager.TrackedQrCodesChanged += ARESQrCodeTrackerManager_TrackedQrCodesChanged;
            }
            else
            {
                Debug.LogError("IsarQRCodeScanner: Qr Code Tracker Manager Is Missing!");
            }
        }

        /// <summary>
        /// Stops Tracking the QRCodes
        /// </summary>
        public void StopTracking()
        {
            if (_aresQrCodeTrackerManager == null)
            {
                _aresQrCodeTrackerManager = Singleton2<AresArSession>.Instance.QrCodeTrackerManager;
            }

            if (_aresQrCodeTrackerManager != null)
            {
                _aresQrCodeTrackerManager.TrackedQrCodesChanged -= ARESQrCodeTrackerManager_TrackedQrCodesChanged;
                _aresQrCodeTrackerManager.enabled = false;
            }
            else
            {
                Debug.LogError("IsarQRCodeScanner: Qr Code Tracker Manager Is Missing!");
            }

            // Ready and any state not listed here fall through with no event, while the three
            // listed states re-raise their current value.
            switch (State)
            {
                case QRTrackerState.NotInitialized:
                case QRTrackerState.CreatingTracker:
                case QRTrackerState.UnknownError:
                    State = State;
                    return;
                case QRTrackerState.Tracking:
                    State = QRTrackerState.Ready;
                    break;
            }
        }
    }
}
