/*
 * Holds the callbacks that the QR reader GUI invokes when the user cancels and when the tracking
 * animation finishes.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading
{
    public class QRCodeReaderGUIActions : CalriNiaGUIActions
    {
        public Action TrackingCanceled { get; set; }

        public Action TrackingAnimationFinished { get; set; }
    }
}
