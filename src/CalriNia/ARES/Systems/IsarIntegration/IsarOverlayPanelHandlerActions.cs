/*
 * Abstract base for overlay panel action sets; it adds no members.
 */
using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public abstract class IsarOverlayPanelHandlerActions : CalriNiaGUIActions
    {
    }
}
