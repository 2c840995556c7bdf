
namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// GUI controller of the exit tab.
    /// </summary>
    public interface IIsarOverlayExitHandlerGUIController : IIsarOverlayPanelHandlerGUIController
    {
    }
}
