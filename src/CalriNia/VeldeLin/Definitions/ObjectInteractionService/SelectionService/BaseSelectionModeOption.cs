/*
 * Abstract selection service option whose inspector field picks a concrete ISelectionMode
 * implementation type; subclasses are the actual option assets.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using CalriNia.VeldeLin.Definitions.UserInterface;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{
    public abstract class BaseSelectionModeOption : BaseServiceOption
    {
        [Implements(typeof(ISelectionMode), TypeGrouping.ByNamespaceFlat)]
        public SystemType SelectionMode;
    }
}
