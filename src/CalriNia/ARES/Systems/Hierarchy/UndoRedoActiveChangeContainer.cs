/*
 * Holds the two sets of hierarchy elements, active and inactive, that an active-state undo step
 * records.
 */
using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;
using CalriNia.Services.HierarchyService;
using System.Collections.Generic;

namespace CalriNia.ARES.Systems.Hierarchy
{
    public class UndoRedoActiveChangeContainer
    {
        public readonly HashSet<HierarchyTreeElement> ActiveElements;
        public readonly HashSet<HierarchyTreeElement> InactiveElements;

        public UndoRedoActiveChangeContainer(UndoRedoActiveChangeContainer copy)
        {
            // New sets are built, so changing the copy's sets leaves the source's alone; the
            // elements themselves are shared.
            this.ActiveElements = new HashSet<HierarchyTreeElement>(copy.ActiveElements);
            this.InactiveElements = new HashSet<HierarchyTreeElement>(copy.InactiveElements);
        }

        public UndoRedoActiveChangeContainer(IEnumerable<HierarchyTreeElement> activeElements, IEnumerable<HierarchyTreeElement> inactiveElements)
        {
            // Duplicates in either input collapse into a single entry.
            ActiveElements = new HashSet<HierarchyTreeElement>(activeElements);
            InactiveElements = new HashSet<HierarchyTreeElement>(inactiveElements);
        }
    }
}
