using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.MultiPanelWindow
{
    /// <summary>
    /// GUI controller of a panel shown inside a multi-panel window. The window hands the panel its
    /// content body before the GUI is opened.
    /// </summary>
    public interface IPanelController : IGuiController
    {
        void PassContentBody(Transform parent);
    }
}
