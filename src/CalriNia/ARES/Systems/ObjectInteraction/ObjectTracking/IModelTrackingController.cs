using CalriNia.ARES.GlobalGUI;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    /// <summary>
    /// GUI controller of the model tracking window.
    /// </summary>
    public interface IModelTrackingController : IGuiController
    {

    }
}
