/*
 * Event data for barcode tracking: a tracked code's id, transform and decoded text, plus status
 * events for the tracker alone and for the service and tracker together.
 */
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.ImageTrackingService;
using System;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.SpatialAwarenessService.BarCodeService
{ 
    public class BarCodeTrackingEventArgs : ImageTrackingEventArgs
    {
        /// <summary>
        /// DecodedString can be set only inside this class, so it stays fixed after construction.
        /// </summary>
        public string DecodedString { get; private set; }
        public BarCodeTrackingEventArgs(Guid id, Transform currentTransform, string decodedString) : base(id, currentTransform)
        {
            DecodedString = decodedString;
        }
    }

    public class BarCodeTrackerStatusEventArgs : EventArgs
    {
        public QRTrackerState TrackerState;

        public BarCodeTrackerStatusEventArgs(QRTrackerState trackerState)
        {
            TrackerState = trackerState;
        }
    }

    public class BarCodeServiceStatusEventArgs : EventArgs
    {
        public QRServiceState ServiceState;
        public QRTrackerState TrackerState;

        /// <summary>
        /// Carries the service state and the tracker state in one event.
        /// </summary>
        public BarCodeServiceStatusEventArgs(QRServiceState serviceState, QRTrackerState trackerState)
        {
            ServiceState = serviceState;
            TrackerState = trackerState;
        }
    }
}
