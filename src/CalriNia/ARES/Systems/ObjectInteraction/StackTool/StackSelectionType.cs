/*
 * Same members in the same order as ComparingSelectionType, so values match: Hierarchy is 0.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    public enum StackSelectionType
    {
        Hierarchy,
        PointAndCommit,
        None,
    }
}
