using CalriNia.ARES.GlobalGUI.DetachableGUIElement;
using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.AboutMenu
{
    /// <summary>
    /// GUI controller of the about window: shows the app version.
    /// </summary>
    public interface IAboutMenuGUIController : IGuiController
    {
        void SetVersion(string version);
        void UpdateUi();
    }
}
