/*
 * Callbacks a panel window controller raises for mode changes, body creation and enable toggling;
 * the handler fills them in.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.MultiPanelWindow
{
    public class MultiPanelWindowActions<T> : CalriNiaGUIActions where T : Enum
    {
        public EventHandler<T> ModeChanged;

        public EventHandler<Transform> BodyCreated;

        public EventHandler<bool> SetGUIEnable;
    }
}
