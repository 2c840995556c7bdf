/*
 * Delegates the server status panel invokes for renaming, connection status requests and IP
 * selection.
 */
using System;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayServerStatusHandlerActions : IsarOverlayPanelHandlerActions
    {
        public Action<string> OnServerRenamePressed;
        public Action RequestConnectionState;
        public Action<IPAddressIdentificationContainer> OnIpSelected;
    }
}
