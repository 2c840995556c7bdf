/*
 * Bundles a detected QR code's data with the positioning strategy and the scene root used for it.
 * All three values are set once in the constructor and are read-only afterwards.
 */
using System;
using ZLinq;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.AlignmentAdjustment
{
    public class AbsorberQRCode
    {
        public GameObject Root { get; private set; }
        public QRCodeData QRData { get; private set; }
        public IQRPositioningStratagy PositioningStrategy { get; private set; }

        public AbsorberQRCode(QRCodeData qRData, IQRPositioningStratagy positioningStrategy, GameObject root)
        {
            QRData = qRData;
            PositioningStrategy = positioningStrategy;
            Root = root;
        }

        [Serializable]
        public struct QRCodeData
        {
            public Guid Id;
            public float SideLength;
            public string Data;
            public Pose? QrPose;
        }
    }
}
