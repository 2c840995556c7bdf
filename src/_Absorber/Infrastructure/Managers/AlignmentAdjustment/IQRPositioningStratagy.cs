using System;
using static _Absorber.Infrastructure.Managers.AlignmentAdjustment.AbsorberQRCode;
using Releases;

namespace _Absorber.Infrastructure.Managers.AlignmentAdjustment
{
    public interface IQRPositioningStratagy
    {
#if !UNITY_EDITOR
        public QRScannerController Scanner { get; }
        
        public QRPositioningPage Page { get; }
#endif
        public Guid SpatialTrackingId { get; set; }
        
        void QRUpdateEvent(QRCodeData qrData);
    }
}
