/*
 * Profile base whose subclasses supply the panel prefab that the controller instantiates.
 */
using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public abstract class IsarOverlayPanelHandlerGUIProfile : BaseCalnoDexGUIProfile
    {
        public abstract IsarOverlayPanel Panel { get; }
    }
}
