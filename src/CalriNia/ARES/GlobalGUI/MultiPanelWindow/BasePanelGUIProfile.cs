/*
 * Abstract profile that exposes the prefab for a single panel element.
 */
using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.GlobalGUI.MultiPanelWindow
{
    public abstract class BasePanelGUIProfile : BaseCalnoDexGUIProfile
    {
        public abstract BasePanelGUIElement PanelGUIPrefab { get; }
    }
}
