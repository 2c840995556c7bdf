/*
 * Adds a callback that receives the URL of a pressed About button.
 */
using CalriNia.VeldeLin.Core.GUI;
using System;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayAboutHandlerActions : IsarOverlayPanelHandlerActions
    {
        public Action<string> OnURLButtonPressed;
    }
}
