/*
 * Selection mode that reports Hierarchy and adds nothing else to the base class.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    using UnityEngine;

    public class StackSelectionModeHierarchy : BaseStackSelectionMode
    {
        public override StackSelectionType Mode => StackSelectionType.Hierarchy;
    }
}
