/*
 * Adds the parameterless callback that the exit button triggers to quit.
 */
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayExitHandlerActions : IsarOverlayPanelHandlerActions
    {
        public Action OnExit;
    }
}
