/*
 * Keeps a QR code and its physical side length, and runs UpdateLocation each time a code is
 * assigned and again every frame from Update.
 */
using Microsoft.MixedReality.QR;
using UnityEngine;

namespace CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading {
    public class QRCodeCoordinateSystem : MonoBehaviour {
        float physicalSize;
        Microsoft.MixedReality.QR.QRCode _qrCode;

        public Microsoft.MixedReality.QR.QRCode QRCode
        {
            get => _qrCode;
            set
            {
                _qrCode = value;
                // The size is read once, when the code is assigned. Assigning null throws here.
                physicalSize = _qrCode.PhysicalSideLength;
                UpdateLocation();
            }
        }

        public void Initialize() { }
        void Update() {
            // Runs on every frame, whether or not a QRCode has been assigned yet.
            UpdateLocation();
        }

        public void UpdateLocation() {

        }
    }
}
