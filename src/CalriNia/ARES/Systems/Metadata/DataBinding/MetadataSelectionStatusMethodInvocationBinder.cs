/*
 * Binds a MetadataSelectionStatus value to a method call through the generic binder.
 */
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders;

namespace CalriNia.ARES.Systems.Metadata.DataBinding {
    public class
        MetadataSelectionStatusMethodInvocationBinder : GenericMethodInvocationBinder<MetadataSelectionStatus> {
    }
}
