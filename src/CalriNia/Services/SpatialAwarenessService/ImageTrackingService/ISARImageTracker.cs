/*
 * Provides image tracking through QR codes from a QR code tracker manager. StartTracking and
 * StopTracking enable or disable the manager and attach or detach the change handler. The handler
 * keeps a list of known codes. It raises ReferenceFound for each update of a known code and
 * ReferenceLost for each removal. GetTrackableObjectTransform relies on the code that was updated
 * most recently.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.ImageTrackingService;
using CalriNia.Isar.ARFoundation;

using Sirenix.Utilities;
using UnityEngine;
using Zenject;

namespace CalriNia.Services.SpatialAwarenessService.ImageTrackingService
{
    public class ISARImageTracker : IImageTracker
    {
        /// <summary>
        /// Codes reported as added; the Contains check keeps duplicates out.
        /// </summary>
        private readonly List<ARQrCode> _trackableObjects = new List<ARQrCode>();

        public event EventHandler<ImageTrackingEventArgs> ReferenceFound;

        public event EventHandler<ImageTrackingEventArgs> ReferenceLost;

        /// <summary>
        /// Set only in the update branch and null until a known code is updated for the first time.
        /// </summary>
        private ARQrCode _lastUpdatedQRCode;

        [Inject]
        private ARESQrCodeTrackerManager _aresQrCodeTrackerManager;

        public void Initialize()
        {
        }

        public void StartTracking()
        {
            // If injection left the field null, the manager is taken from the AR session singleton
            // instead.
            if (_aresQrCodeTrackerManager == null)
            {
                _aresQrCodeTrackerManager = UtilityBox.Singleton2<AresArSession>.Instance.QrCodeTrackerManager;
            }

            if (_aresQrCodeTrackerManager != null)
            {
                _aresQrCodeTrackerManager.enabled = true;
                // Each call adds one more subscription, so starts and stops have to come in pairs
                // to avoid duplicate events.
                _aresQrCodeTrackerManager.TrackedQrCodesChanged += ARESQrCodeTrackerManager_TrackedQrCodesChanged;
            }
            else
            {
                Debug.LogError("ISARImageTracker: Qr Code Tracker Manager Is Missing!");
            }
        }

        public void StopTracking()
        {
            if (_aresQrCodeTrackerManager == null)
            {
                _aresQrCodeTrackerManager = UtilityBox.Singleton2<AresArSession>.Instance.QrCodeTrackerManager;
            }

            if (_aresQrCodeTrackerManager != null)
            {
                // Detaches before disabling, so no further changes reach the handler.
                _aresQrCodeTrackerManager.TrackedQrCodesChanged -= ARESQrCodeTrackerManager_TrackedQrCodesChanged;
                _aresQrCodeTrackerManager.enabled = false;
            }
            else
            {
                Debug.LogError("ISARImageTracker: Qr Code Tracker Manager Is Missing!");
            }
        }

        /// <summary>
        /// Ignores imageTarget and always uses the most recently updated code.
        /// </summary>
        public Transform GetTrackableObjectTransform(GameObject imageTarget)
        {
            var arqrCode = _lastUpdatedQRCode;

            var tempT = arqrCode.transform;
            tempT.position = arqrCode.pose.position;
            tempT.rotation = arqrCode.pose.rotation;
            // The scale is uniform from the physical side length, for example 0.1 gives (0.1, 0.1,
            // 0.1).
            tempT.localScale = new Vector3(arqrCode.physicalSideLength, arqrCode.physicalSideLength,
                arqrCode.physicalSideLength);
            return tempT;
        }

        public void AddTrackedObject(GameObject target)
        {
        }

        public void RemoveTrackedObject(GameObject target)
        {
        }

        private void ARESQrCodeTrackerManager_TrackedQrCodesChanged(ARQrCodeChangedEventArgs eventArgs)
        {
            foreach (var added in eventArgs.added)
            {
                if (!_trackableObjects.Contains(added))
                {
                    _trackableObjects.Add(added);
                }
            }

            foreach (var updated in eventArgs.updated)
            {
                // An empty list returns from the whole handler, which skips the remaining updates
                // and all removals.
                if (LinqExtensions.IsNullOrEmpty(_trackableObjects))
                {
                    return;
                }

                // Codes are matched by trackableId, not by reference.
                for (var index = 0; index < _trackableObjects.Count; index++)
                {
                    var trackable = _trackableObjects[index];
                    if (trackable.trackableId != updated.trackableId)
                    {
                        continue;
                    }
                    // The event uses the updated instance's session id and transform; the stored
                    // list entry is not replaced.
                    trackable = updated;
                    _lastUpdatedQRCode = trackable;
                    var argsDiscrete = new ImageTrackingEventArgs(trackable.sessionId, trackable.transform);
                    ReferenceFound?.Invoke(this, argsDiscrete);
                }
            }

            foreach (var removed in eventArgs.removed)
            {
                if (LinqExtensions.IsNullOrEmpty(_trackableObjects))
                {
                    return;
                }

                for (var index = 0; index < _trackableObjects.Count; index++)
                {
                    var trackable = _trackableObjects[index];
                    if (trackable.trackableId != removed.trackableId)
                    {
                        continue;
                    }
                    
                    // The lost event is raised with the stored entry, and the entry is then
                    // dropped from the known list.
                    var args = new ImageTrackingEventArgs(trackable.sessionId, trackable.transform);
                    ReferenceLost?.Invoke(this, args);
                    _trackableObjects.Remove(trackable);
                }
            }
        }
    }
}
