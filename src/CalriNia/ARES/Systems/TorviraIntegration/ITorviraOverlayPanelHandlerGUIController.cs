using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.TorviraIntegration
{
    /// <summary>
    /// GUI controller of one Torvira overlay tab panel. The tab hands it the overlay's parent
    /// transform before each open.
    /// </summary>
    public interface ITorviraOverlayPanelHandlerGUIController : IGuiController
    {
        void PassOverlayParentTransform(Transform transform);
    }
}
