/*
 * Serializable container exposing the window GUI profile; the handler passes a list of these into
 * its GUI setup.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.GlobalGUI.MultiPanelWindow
{
    [Serializable]
    public abstract class MultiPanelWindowGUIContainer<T> : BaseCalnoDexGUIContainer where T : Enum
    {
        public abstract MultiPanelWindowGUIProfile<T> MultiPanelWindowGUIProfile { get; }
    }
}
