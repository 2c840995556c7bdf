/*
 * Adds a callback that receives the depth-buffer toggle's new on/off value.
 */
using System;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayDepthBufferHandlerActions : IsarOverlayPanelHandlerActions
    {
        public Action<bool> OnEnableDepthBuffer;
    }
}
