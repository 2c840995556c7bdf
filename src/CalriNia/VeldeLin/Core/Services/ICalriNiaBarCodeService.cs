/*
 * Declares a code-tracking service: Initialize takes a tracker configuration, StartTracking and
 * StopTracking control tracking, and events report state changes and codes found or lost.
 */
using System;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.BarCodeService;

namespace CalriNia.VeldeLin.Core.Services
{
    public interface ICalriNiaBarCodeService : IVeldeLinService
    {
        event EventHandler<BarCodeServiceStatusEventArgs> OnStateChanged;
        event EventHandler<BarCodeTrackingEventArgs> OnCodeFound;
        event EventHandler<BarCodeTrackingEventArgs> OnCodeLost;

        QRTrackerState TrackerState { get; }
        QRServiceState State { get; }
        void Initialize(IBarCodeTrackerConfiguration barCodeTrackerConfiguration);
        void StartTracking();
        void StopTracking();
    }
}
