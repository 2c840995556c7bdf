/*
 * Declares an image tracker: it reports found and lost references through two events carrying
 * ImageTrackingEventArgs, and its setup, tracked objects and start and stop are driven by the
 * calls below.
 */
using System;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.SpatialAwarenessService.ImageTrackingService
{
    /// <summary>
    /// A tracker that finds reference images in the world.
    /// </summary>
    public interface IImageTracker
    {
        event EventHandler<ImageTrackingEventArgs> ReferenceFound;
        event EventHandler<ImageTrackingEventArgs> ReferenceLost;

        void Initialize();

        void AddTrackedObject(GameObject trackedObject);

        void StartTracking();

        void StopTracking();

        /// <summary>
        /// Takes a prefab and returns a Transform.
        /// </summary>
        Transform GetTrackableObjectTransform(GameObject prefab);
    }
}
