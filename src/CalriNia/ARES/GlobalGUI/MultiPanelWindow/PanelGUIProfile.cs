using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.GlobalGUI.MultiPanelWindow
{
    /// <summary>
    /// Stores data for a panel UI element.
    /// </summary>
    public abstract class PanelGUIProfile : BaseCalnoDexGUIProfile
    {
    }
}
