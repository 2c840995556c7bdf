
namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// GUI controller of the minimal view tab.
    /// </summary>
    public interface IMinimalIsarOverlayHandlerGUIController : IIsarOverlayPanelHandlerGUIController
    {
    }
}
