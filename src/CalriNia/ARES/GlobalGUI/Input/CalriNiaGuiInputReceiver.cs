using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.GlobalGUI.Input
{
    /// <summary>
    /// Adds no members; all behaviour comes from CalriNiaGUIElement.
    /// </summary>
    public class CalriNiaGuiInputReceiver : CalriNiaGUIElement
    {
    }
}
