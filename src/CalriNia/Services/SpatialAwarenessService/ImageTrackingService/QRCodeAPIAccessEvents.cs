/*
 * Two event-argument structs: one says whether the QR code API is supported, the other carries the
 * tracker state of an access request.
 */
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.BarCodeService;

namespace CalriNia.Services.SpatialAwarenessService.ImageTrackingService
{
    public struct QRCodeAPIIsSupportedEventArgs
    {
        public bool IsSupported;
    }

    public struct QRCodeAPIRequestAccessEventArgs
    {
        public QRTrackerState Status;
    }
}
