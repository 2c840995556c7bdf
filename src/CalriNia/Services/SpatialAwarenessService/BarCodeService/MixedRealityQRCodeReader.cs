/*
 * Extends the tracked QR code registry so that its found and lost notifications also carry the
 * decoded text of each code. The base class calls the update and removal overrides after changing
 * its coordinate-system dictionary. Each override raises this class's own event with the code id,
 * the tracked transform and the code's Data string.
 */
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.BarCodeService;
using CalriNia.Services.SpatialAwarenessService.ImageTrackingService;
using Microsoft.MixedReality.QR;
using UnityEngine;

namespace CalriNia.Services.SpatialAwarenessService.BarCodeService
{
    public class MixedRealityQRCodeReader : MixedRealityTrackedQRCodeRegistry
    {

        public event System.EventHandler<BarCodeTrackingEventArgs> ReferenceFound;
        public event System.EventHandler<BarCodeTrackingEventArgs> ReferenceLost;

        protected override void RaiseReferenceFound(MixedRealityQRCodeAPI.QRCodeAddedEventArgs args)
        {
            ReferenceFound?.Invoke(this,
                new BarCodeTrackingEventArgs(args.Code.Id, _qrCodeCoordinateSystems[args.Code.Id], GetQRCodeData(args.Code)));
        }
        
        protected override void RaiseReferenceFound(MixedRealityQRCodeAPI.QRCodeUpdatedEventArgs args)
        {
            ReferenceFound?.Invoke(this,
                new BarCodeTrackingEventArgs(args.Code.Id, _qrCodeCoordinateSystems[args.Code.Id], GetQRCodeData(args.Code)));
        }

        /// <summary>
        /// The transform comes from the base class and is null when the removed code had no
        /// registered coordinate system.
        /// </summary>
        protected override void RaiseReferenceLost(MixedRealityQRCodeAPI.QRCodeRemovedEventArgs args, Transform qrCodeTransform)
        {
            ReferenceLost?.Invoke(this, new BarCodeTrackingEventArgs(args.Code.Id, qrCodeTransform, GetQRCodeData(args.Code)));
        }

        private string GetQRCodeData(QRCode code)
        {
            return code.Data;
        }

    }
}
