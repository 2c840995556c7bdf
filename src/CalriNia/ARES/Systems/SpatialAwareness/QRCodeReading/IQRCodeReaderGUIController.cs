using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.Raycast;
using UnityEngine;

namespace CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading
{
    /// <summary>
    /// Shares these members, with matching signatures, with ICalriNiaImageTrackingGUIController but
    /// does not extend it.
    /// </summary>
    public interface IQRCodeReaderGUIController : IGuiController
    {
        ICalriNiaRayCast RayCast { get; set; }
        void ImageTargetFound(Transform qrCodeTransform);
        void ImageTargetLost();
        void DecommissionProcessVisualizerIfExists();
        void SetCancelTrackingAllowedState(bool isAllowed);
        void DisableVisualizerCollider();
    }
}
