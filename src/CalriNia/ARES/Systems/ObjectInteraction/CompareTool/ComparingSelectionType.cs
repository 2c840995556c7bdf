/*
 * How objects are picked for comparison; None is last (2), so Hierarchy is the default.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.CompareTool
{
    public enum ComparingSelectionType
    {
        Hierarchy,
        PointAndCommit,
        None,
    }
}
