using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// GUI controller of one overlay tab panel. The tab hands it the overlay's parent transform
    /// before each open.
    /// </summary>
    public interface IIsarOverlayPanelHandlerGUIController : IGuiController
    {
        void PassOverlayParentTransform(Transform transform);
    }
}
