/*
 * Adds a callback the panel side uses to ask the handler for the current streaming state.
 */
using System;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayLiveStreamHandlerActions : IsarOverlayPanelHandlerActions
    {
        public Action RequestToSetStreamingTexture;
    }
}
