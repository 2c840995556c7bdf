using System;
using System.Collections.Generic;
using CalriNia.Isar.ARSubsystems;
using UnityEngine.XR.ARFoundation;

using UnityEngine.XR.ARSubsystems;

using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.Isar.ARFoundation
{
    /// <summary>
    /// Manages `ARQrCodes` and instantiates prefabs for each using an `ARQrCode`.
    /// </summary>
    [RequireComponent(typeof(ARSessionOrigin))]
    [DisallowMultipleComponent]
    [DefaultExecutionOrder(-2147483647)]
    public sealed class
        ARESQrCodeTrackerManager : ARTrackableManager<XRQrCodeTrackingSubsystem, XRQrCodeTrackingSubsystemDescriptor,
            XRQrCodeTrackingSubsystem.Provider, XRQrCode, ARQrCode>
    {
        /// <summary>
        /// Optional. When left empty, no prefab is returned to the base manager.
        /// </summary>
        [SerializeField]
        [Tooltip("If not null, instantiates this prefab for each instantiated QR code.")]
        [FormerlySerializedAs("m_QrCodePrefab")]
        private GameObject m_QrCodePrefab;

        /// <summary>
        /// The prefab to instantiate for each QR code (if not null).
        /// </summary>
        public GameObject qrCodePrefab
        {
            get => m_QrCodePrefab;
            set => m_QrCodePrefab = value;
        }

        /// <summary>
        /// Raised when `ARQrCode`s have changed.
        /// </summary>
        public event Action<ARQrCodeChangedEventArgs> TrackedQrCodesChanged;

        /// <summary>
        /// Returns the `ARQrCode` associated with a particular `TrackableId`.
        /// </summary>
        /// <param name="trackableId">The `TrackableId` identifying a specific `ARQrCode`.</param>
        /// <returns>
        /// If the `trackableId` is recognized as identifying an `ARQrCode`, that `ARQrCode`
        /// will be returned. Otherwise, `null` will be returned.
        /// </returns>
        public ARQrCode GetQrCodeAt(TrackableId trackableId)
        {
            // Returns null rather than throwing for an id that is not currently tracked.
            return m_Trackables.TryGetValue(trackableId, out var qrCode) ? qrCode : default;
        }

        protected override GameObject GetPrefab() => m_QrCodePrefab;
        /// <summary>
        /// Base name for the GameObjects that AR Foundation creates for each tracked QR code.
        /// </summary>
        protected override string gameObjectName => "QR Code";

        /// <summary>
        /// Receives one batch per frame from the base manager, split into added, updated and
        /// removed codes.
        /// </summary>
        protected override void OnTrackablesChanged(List<ARQrCode> added, List<ARQrCode> updated,
            List<ARQrCode> removed)
        {
            // Skips building the event args and the profiler scope when nobody is subscribed.
            if (TrackedQrCodesChanged != null)
            {
                // The using declaration keeps the profiler scope open until the block ends, so the
                // subscribers' work is measured.
                using var marker = new ScopedProfiler("OnQrCodeChanged");
                TrackedQrCodesChanged(new ARQrCodeChangedEventArgs(added, updated, removed));
            }
        }
    }
}
