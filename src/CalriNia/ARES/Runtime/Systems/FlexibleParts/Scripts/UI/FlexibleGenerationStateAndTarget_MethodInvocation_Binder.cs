/*
 * Binder with no members of its own that binds method invocation to a pair of generation state and
 * hierarchy element.
 */
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.Services.HierarchyService;

namespace CalriNia.ARES.Runtime.Systems.FlexibleParts.Scripts.UI
{
    public class FlexibleGenerationStateAndTarget_MethodInvocation_Binder : GenericMethodInvocationBinder<(FlexiblePartGenerationState, HierarchyTreeElement)>
    {
    }
}
