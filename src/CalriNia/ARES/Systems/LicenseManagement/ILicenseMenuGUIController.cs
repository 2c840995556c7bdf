using CalriNia.ARES.GlobalGUI.DetachableGUIElement;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.LicenseManagement
{
    /// <summary>
    /// GUI controller of the licence menu.
    /// </summary>
    public interface ILicenseMenuGUIController : IGuiController
    {

    }
}
