/*
 * Wraps an image tracker created from a configuration's type and republishes its found and lost
 * events with this service as sender. Initialize must run first: it builds the tracker, registers
 * the first image target with it and reports initialization complete. StartTracking and
 * StopTracking attach and detach the forwarding handlers around the tracker's own start and stop,
 * and keep IsTracking in step.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.ImageTrackingService;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.Services.SpatialAwarenessService.ImageTrackingService
{
    public class CalriNiaImageTrackingService : BaseVeldeLinService, ICalriNiaImageTrackingService
    {
        // Sets whether the Image Tracking Service is in its tracking state
        public bool IsTracking { get; private set; }

        // The configuration profile of the provider.
        public BaseCalriNiaImageTrackingServiceConfiguration ConfigurationProfile { get; }

        // Event called, when the image Reference has been found for the first time.
        public event EventHandler<ImageTrackingEventArgs> ReferenceFound;

        // Event called, when the image Reference has been lost.
        public event EventHandler<ImageTrackingEventArgs> ReferenceLost;

        private IImageTracker _imageTracker;
        private IImageTrackerConfiguration _imageTrackerConfig;

        /// <summary>
        /// Reads through the stored tracker configuration, so it throws until Initialize has
        /// received a non-null configuration.
        /// </summary>
        public List<GameObject> TrackableObjects => _imageTrackerConfig.ImageTargets;

        public CalriNiaImageTrackingService(CalriNiaImageTrackingServiceConfiguration configurationProfile, Type appServiceInterfaceType) : base(configurationProfile, appServiceInterfaceType)
        {
            ConfigurationProfile = configurationProfile;
        }

        /// <inheritdoc />
        public void Initialize(IImageTrackerConfiguration imageTrackerConfig)
        {
            if (imageTrackerConfig != null)
            {
                _imageTrackerConfig = imageTrackerConfig;
                _imageTracker = (IImageTracker)Activator.CreateInstance(_imageTrackerConfig.ImageTracker);
                _imageTracker.Initialize();

                // Only the first entry of ImageTargets is registered, so the list needs at least
                // one element or this indexing throws.
                _imageTracker.AddTrackedObject(TrackableObjects[0]);
            }

            // Completion is reported even for a null configuration, which leaves no tracker, so
            // StartTracking and StopTracking then do nothing.
            OnInitializationCompletedSuccessfully();
        }

        public void StartTracking()
        {
            if (_imageTracker != null)
            {
                _imageTracker.ReferenceFound += OnReferenceFound;
                _imageTracker.ReferenceLost += OnReferenceLost;
                _imageTracker.StartTracking();
                IsTracking = true;
            }
        }

        public void StopTracking()
        {
            if (_imageTracker != null)
            {
                IsTracking = false;
                _imageTracker.ReferenceFound -= OnReferenceFound;
                _imageTracker.ReferenceLost -= OnReferenceLost;
                _imageTracker.StopTracking();
            }
        }

        private void OnReferenceFound(object sender, ImageTrackingEventArgs args)
        {
            // The tracker is replaced as sender by this service; the event arguments pass through
            // unchanged.
            ReferenceFound?.Invoke(this, args);
        }

        private void OnReferenceLost(object sender, ImageTrackingEventArgs args)
        {
            ReferenceLost?.Invoke(this, args);
        }

        public Transform GetTrackableObjectTransform(GameObject prefab)
        {
            // Needs a tracker, so it depends on Initialize having been given a non-null
            // configuration.
            return _imageTracker.GetTrackableObjectTransform(prefab);
        }
    }
}
