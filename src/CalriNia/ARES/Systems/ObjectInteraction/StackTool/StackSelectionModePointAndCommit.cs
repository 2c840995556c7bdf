/*
 * Selection mode that reports PointAndCommit and otherwise behaves as the base class.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    using UnityEngine;

    public class StackSelectionModePointAndCommit : BaseStackSelectionMode
    {
        public override StackSelectionType Mode => StackSelectionType.PointAndCommit;
    }
}
