/*
 * Maps a ComparingSelectionType to a small mode object whose Mode property reports that type. The
 * factory returns the Hierarchy or PointAndCommit subclass, and for any other value it falls back
 * to the base class, which also reports Hierarchy.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.CompareTool
{
    public class BaseStackSelectionMode
    {
        /// <summary>
        /// The factory never sets this field, so callers must assign it themselves.
        /// </summary>
        public ComparingTool ComparingTool;

        public virtual ComparingSelectionType Mode => ComparingSelectionType.Hierarchy;

        public static BaseStackSelectionMode CreateSelectionMode(ComparingSelectionType selectionType)
        {
            switch (selectionType)
            {
                case ComparingSelectionType.Hierarchy:
                    return new StackSelectionModeHierarchy();
                case ComparingSelectionType.PointAndCommit:
                    return new StackSelectionModePointAndCommit();
            }

            return new BaseStackSelectionMode();
        }
    }

    public class StackSelectionModePointAndCommit: BaseStackSelectionMode
    {
        public override ComparingSelectionType Mode => ComparingSelectionType.PointAndCommit;
    }

    public class StackSelectionModeHierarchy : BaseStackSelectionMode
    {
        public override ComparingSelectionType Mode => ComparingSelectionType.Hierarchy;
    }
}
