using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.CollisionTools
{
    /// <summary>
    /// GUI controller of the object animation panel; its content is placed under the window's body.
    /// </summary>
    public interface IObjectAnimationPanelGUIController : IGuiController
    {
        void PassContentBody(Transform parent);
    }
}
