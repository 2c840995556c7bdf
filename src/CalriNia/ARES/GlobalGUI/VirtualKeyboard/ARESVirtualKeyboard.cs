/*
 * A GUI element that only exposes a KeyboardManager reference for other code to use.
 */
using CalriNia.ARES.Systems.Keyboards;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.VirtualKeyboard
{
    public class ARESVirtualKeyboard : CalriNiaGUIElement
    {
        public KeyboardManager KeyboardManager;  
    }
}
