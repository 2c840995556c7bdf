// Stand-in for the Isar SDK's CalriNia.Isar.ARFoundation.ARQrCode (streaming SDK, AR Foundation layer): the scene component of a tracked QR code.
using CalriNia.Isar.ARSubsystems;
using UnityEngine;
using UnityEngine.XR.ARFoundation;

namespace CalriNia.Isar.ARFoundation
{
    public class ARQrCode : ARTrackable<XRQrCode, ARQrCode>
    {
        public Pose pose => sessionRelativeData.pose;

        public float physicalSideLength => sessionRelativeData.physicalSideLength;

        public System.Guid sessionId => sessionRelativeData.sessionId;

        /// <summary>The decoded text of the code.</summary>
        public string ReadData() => sessionRelativeData.data;
    }
}
