
namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// GUI controller of the depth buffer tab: a toggle for the depth buffer.
    /// </summary>
    public interface IIsarOverlayDepthBufferHandlerGUIController : IIsarOverlayPanelHandlerGUIController
    {
        void SetDepthBufferActiveStateToToggle(bool value);
    }
}
