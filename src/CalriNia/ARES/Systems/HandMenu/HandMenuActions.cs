/*
 * Bundles the hand menu's public callbacks for the main menu's toggled state, opening or closing a
 * menu by id, and disconnecting.
 */
using System;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.Systems.HandMenu
{
    public class HandMenuActions : CalriNiaGUIActions
    {
        public Action<bool> MainMenuToggled;
        public Action<MainMenuItemId> OpenMenuGui;
        public Action<MainMenuItemId> CloseMenuGui;
        public Action DisconnectClientNotification;
    }
}
