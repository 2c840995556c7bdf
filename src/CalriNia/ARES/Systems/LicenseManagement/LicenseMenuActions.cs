using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.Systems.LicenseManagement
{
    /// <summary>
    /// Adds nothing to CalriNiaGUIActions. It serves as the license menu's distinct action type.
    /// </summary>
    public class LicenseMenuActions : CalriNiaGUIActions
    {
    }
}
