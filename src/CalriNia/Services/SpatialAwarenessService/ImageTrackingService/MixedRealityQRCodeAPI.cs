using CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.ImageTrackingService;
using Microsoft.MixedReality.QR;
using System;
using System.Collections.Concurrent;
using UnityEngine;


namespace CalriNia.Services.SpatialAwarenessService.ImageTrackingService
{
    /// <summary>
    /// Manages interaction between multiple QRCodes managed by the MixedReality QR Code Watcher and the app.
    /// </summary>

    public static class MixedRealityQRCodeAPI
    {
        /// <summary>
        /// Invoked when the QR Code Tracker is finished with enumerating QR Code actions.
        /// </summary>
        /// <remarks>
        /// When restarting the QR Code tracker, the tracker will sequentially feed in all QR Code related actions 
        /// it is aware of (added, updated or removed). These events are asynchronous, so it is possible that the
        /// enumeration has not even started, or is not finished yet. We should not consume any added events unless
        /// enumeration is completed. 
        /// </remarks>
        public static Action EnumerationCompleted;
        /// <summary>
        /// Static delegates shared by every listener in the app. A listener stays referenced until
        /// it unsubscribes.
        /// </summary>
        public static Action<QRCodeAPIIsSupportedEventArgs> IsSupportedAnswerReceived;
        public static Action<QRCodeAPIRequestAccessEventArgs> AccessStatusReceived;
        /// <summary>
        /// Raised only from HandleEvents, on whichever thread calls it, never from the watcher's
        /// thread.
        /// </summary>
        public static Action<QRCodeAddedEventArgs> MRQRAPI_CodeAdded;
        public static Action<QRCodeUpdatedEventArgs> MRQRAPI_CodeUpdated;
        public static Action<QRCodeRemovedEventArgs> MRQRAPI_CodeRemoved;
        public static Action MRQRAPI_QRTrackerDisposed;

        #region QRCode Pending Actions
        //Because of the nature of QRCodes we cannot poll it for updated tracking data, so we need to register a callback and save the actions
        //to a queue to process it at our own pace.
        private static readonly ConcurrentQueue<ActionData> _pendingActions = new ConcurrentQueue<ActionData>();

        /// <summary>
        /// Records one watcher event as it arrived so it can be replayed later from the queue.
        /// </summary>
        private class ActionData
        {
            public enum Type { Added, Updated, Removed }

            public readonly Type type;
            public readonly QRCode qrCode;

            public ActionData(ActionData.Type type, QRCode qRCode)
            {
                this.type = type;
                this.qrCode = qRCode;
            }
        }

        //QRCode tracking status boolean
        private static bool _isEnumerationCompleted = false;

        /// <summary>
        /// Registers to the added,updated and removed events of the QRCodeTracker.
        /// Unregisters if it was already registered.
        /// </summary>
        /// <param name="qrTracker"></param>
        public static void RegisterToCallbacks(QRCodeWatcher qrTracker)
        {
            // Unsubscribing first means repeated registration leaves one subscription per handler.
            // Removing a handler that was never added does nothing.
            UnregisterFromCallbacks(qrTracker);

            // These handlers run on the watcher's thread, so they only enqueue.
            qrTracker.Added += EnqueueQRCodeAdded;
            qrTracker.Updated += EnqueueQRCodeUpdated;
            qrTracker.Removed += EnqueueQRCodeRemoved;
        }

        /// <summary>
        /// Unregisters from the added updated and removed events of the QRCode tracker.
        /// </summary>
        /// <param name="tracker"></param>
        public static void UnregisterFromCallbacks(QRCodeWatcher tracker)
        {
            tracker.Added -= EnqueueQRCodeAdded;
            tracker.Updated -= EnqueueQRCodeUpdated;
            tracker.Removed -= EnqueueQRCodeRemoved;
        }
        #endregion

        /// <summary>
        /// Handle QRCode Tracker events
        /// </summary>
        public static void HandleEvents()
        {
            // Drains everything queued in first-in, first-out order, including items enqueued
            // while draining.
            while (_pendingActions.Count > 0)
            {
                // The loop rechecks the queue when TryDequeue finds it already empty.
                if (_pendingActions.TryDequeue(out ActionData data))
                {
                    // Types not listed below are dequeued and dropped.
                    switch (data.type)
                    {
                        case ActionData.Type.Added:
                            MRQRAPI_CodeAdded?.Invoke(new QRCodeAddedEventArgs(data.qrCode));
                            break;
                        case ActionData.Type.Updated:
                            MRQRAPI_CodeUpdated?.Invoke(new QRCodeUpdatedEventArgs(data.qrCode));
                            break;
                        case ActionData.Type.Removed:
                            MRQRAPI_CodeRemoved?.Invoke(new QRCodeRemovedEventArgs(data.qrCode));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Called when a OCRCode is added. 
        /// QRCodeAdded means that the QRCode Tracker has detected a new QRcode in the space.
        /// The added event is only sent through once the enumeration is complete.
        /// </summary>
        private static void EnqueueQRCodeAdded(object sender, Microsoft.MixedReality.QR.QRCodeAddedEventArgs e)
        {
            // Added events that arrive before enumeration completes are dropped, not queued. Codes
            // known at startup therefore reach listeners only through Updated events.
            if (_isEnumerationCompleted == false)
                return;
            // ConcurrentQueue lets the watcher thread enqueue while another thread drains.
            _pendingActions.Enqueue(new ActionData(ActionData.Type.Added, e.Code));
        }
        
        /// <summary>
        /// Invoked when the existing QR Code is updated.
        /// The updated event is always sent through.
        /// </summary>
        private static void EnqueueQRCodeUpdated(object sender, Microsoft.MixedReality.QR.QRCodeUpdatedEventArgs e)
        {
            // Queued regardless of enumeration, so an update can arrive for a code whose Added
            // event was dropped.
            _pendingActions.Enqueue(new ActionData(ActionData.Type.Updated, e.Code));
        }
        
        /// <summary>
        /// Invoked when the existing QR Code is removed.
        /// The removed event is always sent through.
        /// </summary>
        private static void EnqueueQRCodeRemoved(object sender, Microsoft.MixedReality.QR.QRCodeRemovedEventArgs e)
        {
            _pendingActions.Enqueue(new ActionData(ActionData.Type.Removed, e.Code));
        }

        /// <summary>
        /// Sets the private _isEnumerationCompleted to true.
        /// QRCodeAdded event is only processed when enumeration is completed.
        /// </summary>
        public static void OnEnumerationCompleted(object sender, object a)
        {
            // Nothing in this class resets the flag, so a watcher registered later passes Added
            // events straight away.
            _isEnumerationCompleted = true;
        }


        #region Event Data
        /// <summary>
        /// Event data for the event that is raised when QRCodes are found.
        /// </summary>
        public struct QRCodeAddedEventArgs
        {
            public QRCode Code;

            /// <summary>
            /// Constructs a new instance.
            /// </summary>
            public QRCodeAddedEventArgs(QRCode qrCode)
            {
                Code = qrCode;
            }
        }

        /// <summary>
        /// Event data for the event that is raised when QRCodes are updated.
        /// </summary>
        public struct QRCodeUpdatedEventArgs
        {
            public QRCode Code;

            /// <summary>
            /// Constructs a new instance.
            /// </summary>
            public QRCodeUpdatedEventArgs(QRCode qrCode)
            {
                Code = qrCode;
            }
        }
        
        /// <summary>
        /// Event data for the event that is raised when QRCodes are no longer visible.
        /// </summary>
        public struct QRCodeRemovedEventArgs
        {
            public QRCode Code;
            /// <summary>
            /// Constructs a new instance.
            /// </summary>
            public QRCodeRemovedEventArgs(QRCode qrCode)
            {
                Code = qrCode;
            }
        }
        #endregion
    }
}
