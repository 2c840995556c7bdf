using System;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.SpatialAwarenessService.BarCodeService
{
    /// <summary>
    /// A tracker that finds bar codes (QR codes) in the world and places an object on each.
    /// </summary>
    public interface IBarCodeTracker
    {
        QRTrackerState State { get; }

        event EventHandler<BarCodeTrackingEventArgs> OnCodeFound;
        event EventHandler<BarCodeTrackingEventArgs> OnCodeLost;

        /// <summary>
        /// Prepares the tracker; the result is reported through onInitializationResult.
        /// </summary>
        void Initialize(GameObject barCodeObjectPrefab, EventHandler<BarCodeTrackerStatusEventArgs> onInitializationResult);

        void StartTracking();

        void StopTracking();
    }
}
