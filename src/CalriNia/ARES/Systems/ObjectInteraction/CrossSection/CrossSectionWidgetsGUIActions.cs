/*
 * Empty subclass giving cross-section widgets their own GUI actions type.
 */
using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public class CrossSectionWidgetsGUIActions : CalriNiaGUIActions
    {
    }
}
