/*
 * Selection mode of the stack tool; StackingTool holds the tool that installed the mode.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    public class BaseStackSelectionMode
    {
        public StackingTool StackingTool;
        
        public virtual StackSelectionType Mode => StackSelectionType.Hierarchy;
        
        /// <summary>
        /// Any value other than PointAndCommit or Hierarchy gives a plain base instance, and its
        /// Mode still reports Hierarchy.
        /// </summary>
        public static BaseStackSelectionMode CreateSelectionMode(StackSelectionType selectionType)
        {
            switch (selectionType)
            {
                case StackSelectionType.PointAndCommit:
                    return new StackSelectionModePointAndCommit();
                case StackSelectionType.Hierarchy:
                    return new StackSelectionModeHierarchy();
                default:
                    return new BaseStackSelectionMode();
            }
        }
    }
}
