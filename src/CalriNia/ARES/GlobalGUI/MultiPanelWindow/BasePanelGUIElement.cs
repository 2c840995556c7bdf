using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.GlobalGUI.MultiPanelWindow
{
    /// <summary>
    /// Main GUI element for the window that displays the currently selected panel.
    /// </summary>
    public abstract class BasePanelGUIElement : CalriNiaGUIElement
    {
    }
}
