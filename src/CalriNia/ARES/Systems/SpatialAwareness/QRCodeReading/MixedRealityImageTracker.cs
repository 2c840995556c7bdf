/*
 * Connects MRTK-side QR code registries to the IImageTracker interface. AddTrackedObject clones
 * each object it is given under CalnoDex.Transform and stores the clone's
 * MixedRealityTrackedQRCodeRegistry against the original object, which stays the key for all later
 * calls. StartTracking and StopTracking switch the camera's MixedRealityImageTrackingBehaviour on
 * or off and enable or disable every registry, which also subscribes or unsubscribes that
 * registry's found and lost events. Those events are passed on unchanged and record the last found
 * code id, which GetTrackableObjectTransform uses. Initialize must run before StartTracking or
 * StopTracking, because both use the behaviour it fetches.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.ImageTrackingService;
using CalriNia.VeldeLin.Utilities.ComponentUtils;
using CalriNia.Services.SpatialAwarenessService.ImageTrackingService;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading
{
    ///<summary>
    /// Wrapper class to establish connection between the SDK agnostic image tracking service and the Mixed Reality Toolkit.
    /// Hides away the reading details of the target image, since they are considered part of the
    /// service and not to be exposed as parameters. This wrapper takes care of initializing the components required for 
    /// reading reference images, setting them up to use a specific reference image asset, filter duplicate readings and
    /// take care of translating to MRTK context.
    ///</summary>
    public class MixedRealityImageTracker : IImageTracker
    {
        public event EventHandler<ImageTrackingEventArgs> ReferenceFound;

        public event EventHandler<ImageTrackingEventArgs> ReferenceLost;

        private MixedRealityImageTrackingBehaviour _mixedRealityImageTrackingBehaviour;

        /// <summary>
        /// Keyed by the object the caller passed in, not by its clone. The value is null when the
        /// clone has no registry component, because GetComponent returns null in that case.
        /// </summary>
        private Dictionary<GameObject, MixedRealityTrackedQRCodeRegistry> _trackedObjectsBuffer =
            new Dictionary<GameObject, MixedRealityTrackedQRCodeRegistry>();

        /// <summary>
        /// AddTrackedObject reads this so that a target added later matches the current tracking
        /// state.
        /// </summary>
        private bool _trackingOn;

        /// <summary>
        /// Shared by all registries: it holds the id from the most recent found event, whichever
        /// registry raised it.
        /// </summary>
        private Guid _currentlyTrackedQRCodeId;

        public void Initialize()
        {
            // MRTK's EnsureComponent reuses a behaviour already on the main camera or adds a new
            // one.
            _mixedRealityImageTrackingBehaviour = CameraCache.Main.EnsureComponent<MixedRealityImageTrackingBehaviour>();
        }

        public void StartTracking()
        {
            foreach (var itemToTrack in _trackedObjectsBuffer.Keys)
            {
                EnableTarget(itemToTrack, true);
            }

            _mixedRealityImageTrackingBehaviour.StartTracking();
            _trackingOn = true;
        }

        public void StopTracking()
        {
            _mixedRealityImageTrackingBehaviour.StopTracking();
            _trackingOn = false;

            foreach (var itemToTrack in _trackedObjectsBuffer.Keys)
            {
                EnableTarget(itemToTrack, false);
            }
        }

        public void AddTrackedObject(GameObject objectToTrack)
        {
            // Adding the same object a second time is ignored, so only one clone exists per key.
            if (_trackedObjectsBuffer.ContainsKey(objectToTrack))
            {
                return;
            }
            
            var targetGameObject = UnityEngine.Object.Instantiate(objectToTrack, CalnoDex.Transform);
            
            _trackedObjectsBuffer[objectToTrack] =
                targetGameObject.GetComponent<MixedRealityTrackedQRCodeRegistry>();
            
            // A target added while tracking is on is enabled at once; otherwise it stays disabled
            // until StartTracking.
            EnableTarget(objectToTrack, _trackingOn);
        }

        public void RemoveTrackedObject(GameObject objectToRemoveFromTracking)
        {
            if (!_trackedObjectsBuffer.ContainsKey(objectToRemoveFromTracking))
            {
                return;
            }

            // Disabling also unsubscribes both events, so the removed registry no longer raises
            // anything through this tracker.
            EnableTarget(objectToRemoveFromTracking, false);
            _trackedObjectsBuffer.Remove(objectToRemoveFromTracking);
        }

        public Transform GetTrackableObjectTransform(GameObject imageTarget)
        {
            if (_trackedObjectsBuffer.ContainsKey(imageTarget))
            {
                var mixedRealityTrackedQRCodeRegistry = _trackedObjectsBuffer[imageTarget];
                // Unity's bool check also fails for a registry that has been destroyed, so that
                // case falls through to null.
                if (mixedRealityTrackedQRCodeRegistry)
                {
                    var qrCodeCoordinateSystems = mixedRealityTrackedQRCodeRegistry.QrCodeCoordinateSystems;
                    // Prefers the coordinate system of the last found code. If this registry has
                    // nothing stored under that id, the registry's own transform is returned.
                    if (qrCodeCoordinateSystems.ContainsKey(_currentlyTrackedQRCodeId))
                    {
                        return qrCodeCoordinateSystems[_currentlyTrackedQRCodeId];
                    }

                    return mixedRealityTrackedQRCodeRegistry.transform;
                }
            }

            return null;
        }

        private void EnableTarget(GameObject target, bool enable)
        {
            if (!_trackedObjectsBuffer.ContainsKey(target))
            {
                return;
            }

            _trackedObjectsBuffer[target].enabled = enable;
            _trackedObjectsBuffer[target].gameObject.SetActive(enable);


            // Handlers are always removed before they are added, so each event keeps at most one
            // handler even when a target is enabled again, for example when StartTracking is
            // called twice. Removing a handler that was never added does nothing.
            _trackedObjectsBuffer[target].ReferenceFound -= OnReferenceFound;
            _trackedObjectsBuffer[target].ReferenceLost -= OnReferenceLost;
            if (enable)
            {
                _trackedObjectsBuffer[target].ReferenceFound += OnReferenceFound;
                _trackedObjectsBuffer[target].ReferenceLost += OnReferenceLost;
            }
        }

        private void OnReferenceFound(object sender, ImageTrackingEventArgs args)
        {
            _currentlyTrackedQRCodeId = args.Id;
            ReferenceFound?.Invoke(sender, args);
        }

        private void OnReferenceLost(object sender, ImageTrackingEventArgs args)
        {
            // The id is reset to its default on any loss, even one raised by a different registry
            // than the one that last reported a find.
            _currentlyTrackedQRCodeId = default(Guid);
            ReferenceLost?.Invoke(sender, args);
        }
    }
}
