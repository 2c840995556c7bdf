/*
 * Declares an image tracking service that is configured by an IImageTrackerConfiguration, started
 * and stopped explicitly, and raises ReferenceFound and ReferenceLost events.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.ImageTrackingService;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    public interface ICalriNiaImageTrackingService : IVeldeLinService
    {
        event EventHandler<ImageTrackingEventArgs> ReferenceFound;
        event EventHandler<ImageTrackingEventArgs> ReferenceLost;

        List<GameObject> TrackableObjects { get; }
        void Initialize(IImageTrackerConfiguration ImageTrackerConfiguration);
        void StartTracking();
        void StopTracking();
        bool IsTracking { get; }
        Transform GetTrackableObjectTransform(GameObject prefab);
    }
}
