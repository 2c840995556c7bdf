using CalriNia.ARES.Systems.HandToolVisualizer;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.CollisionTools
{
    /// <summary>
    /// GUI controller of the collision tools panel.
    /// </summary>
    public interface ICollisionToolsPanelGUIController : IGuiController
    {
        void PassContentBody(Transform parent);
        void UpdateGuiStates(CollisionVisualType currentCollisionType, bool isHandMesh);
    }
}
