/*
 * Abstract profile holding the window prefab that the panel controller instantiates when building
 * its GUI.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.GlobalGUI.MultiPanelWindow
{
    public abstract class MultiPanelWindowGUIProfile<T> : BaseCalnoDexGUIProfile where T : Enum
    {
        public abstract MultiPanelWindowGUIElement<T> GUIPrefab { get; }
    }
}
