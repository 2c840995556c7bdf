/*
 * Abstract base type shared by every overlay panel; it adds no members.
 */
using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public abstract class IsarOverlayPanel : CalriNiaGUIElement
    {
    }
}
