/*
 * Visualizes tracking progress: takes a raycast, reports whether a visualization is running, and
 * raises events when it finishes and when the scanning state changes.
 */
using System;
using CalriNia.VeldeLin.Definitions.Raycast;
using UnityEngine;

namespace CalriNia.ARES.Systems.SpatialAwareness.ImageTracking
{
    public interface ITrackingProgressVisualizer
    {
        public ICalriNiaRayCast RayCast { get; set; }
        public bool IsVisualizationInProgress { get;}

        public event EventHandler<EventArgs> VisualizationFinished;
        /// <summary>
        /// Uses Action&lt;bool&gt; instead of EventHandler, so handlers receive only the new bool.
        /// </summary>
        public event Action<bool> ScanningStateChanged;

        void ImageTargetFound(Transform imageTargetTransform);
        void ImageTargetLost();
        /// <summary>
        /// Rotation is passed as Euler angles.
        /// </summary>
        void SetImageTargetTransform(Vector3 position, Vector3 eulerRotation, Vector3 scale);
        void DisableCollider();
    }
}
