/*
 * Declares a GUI controller's lifecycle: Initialize, calls to open and close, an enable toggle and
 * anchoring to a Transform, with events that carry the affected GUI element.
 */
using System;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.GUI
{
    public interface IGuiController
    {
        public void Initialize();
        public void OpenGUI();
        public void CloseGui();
        public event EventHandler<ICalriNiaGUIElement> OpenedGui;
        public event EventHandler<ICalriNiaGUIElement> ClosedGui;
        public void SetGUIEnabled(bool isEnabled);
        public void SetGuiAnchor(Transform anchor);

    }
}
