/*
 * Adds a callback that receives the address entry chosen in the dropdown.
 */
using CalriNia.VeldeLin.Core.GUI;
using System;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayConnectionsQRCodeHandlerActions : IsarOverlayPanelHandlerActions
    {
        public Action<IPAddressIdentificationContainer> OnIpSelected;
    }
}
