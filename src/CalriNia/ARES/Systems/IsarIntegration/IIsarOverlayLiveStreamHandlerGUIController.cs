using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// GUI controller of the live stream tab: shows the streaming camera's picture.
    /// </summary>
    public interface IIsarOverlayLiveStreamHandlerGUIController : IIsarOverlayPanelHandlerGUIController
    {
        void SetStreamingCamera(Camera streamingCamera);
        void SetStreamingTextureToPanel(bool isStreaming);
    }
}
