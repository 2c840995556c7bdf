// Stand-in for the Isar SDK's CalriNia.Isar.ARSubsystems.XRQrCode (streaming SDK, AR subsystems): session-relative data of a QR code seen by the client device.
using System;
using UnityEngine;
using UnityEngine.XR.ARSubsystems;

namespace CalriNia.Isar.ARSubsystems
{
    public struct XRQrCode : ITrackable
    {
        public XRQrCode(TrackableId trackableId, Pose pose, TrackingState trackingState, float physicalSideLength, string data, Guid sessionId = default)
        {
            this.trackableId = trackableId;
            this.pose = pose;
            this.trackingState = trackingState;
            this.physicalSideLength = physicalSideLength;
            this.data = data;
            this.sessionId = sessionId;
            nativePtr = IntPtr.Zero;
        }

        public TrackableId trackableId { get; }
        public Pose pose { get; }
        public TrackingState trackingState { get; }
        public IntPtr nativePtr { get; }

        /// <summary>Side length of the printed code in metres.</summary>
        public float physicalSideLength { get; }

        /// <summary>The decoded text of the code.</summary>
        public string data { get; }

        /// <summary>The AR session that saw the code.</summary>
        public Guid sessionId { get; }
    }
}
