/*
 * Replaces the selection with the roots of every hierarchy tree that the new selection touches.
 * The current elements are unselected, and then the roots of each distinct tree are collected once
 * and set selected, in preview or committed form.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.Services.HierarchyService;
using Sirenix.Utilities;

namespace CalriNia.Services.SelectionService
{
    public class ReplaceRootSelectionMode : BaseSelectionMode
    {
        public override SelectionModes Mode => SelectionModes.RootReplace;

        public override void ApplySelection(List<HierarchyTreeElement> currentSelection, List<HierarchyTreeElement> newSelection, bool asPreview)
        {
            // A null or empty new selection returns before anything is written, so the current
            // selection stays as it is.
            if (newSelection.IsNullOrEmpty())
            {
                return;
            }
            
            foreach (HierarchyTreeElement element in currentSelection)
            {
                SetUnselected(element, asPreview);
            }

            HashSet<HierarchyTreeElement> newRoots = new HashSet<HierarchyTreeElement>();
            // processedTrees makes sure each tree's roots are read once, and newRoots removes
            // duplicate roots. Example: three new elements in tree A and one in tree B read A's
            // roots and B's roots once each.
            HashSet<HierarchyTree> processedTrees = new HashSet<HierarchyTree>();
            
            foreach (HierarchyTreeElement element in newSelection)
            {
                HierarchyTree tree = element.HierarchyTree;
                if (!processedTrees.Contains(tree))
                {
                    processedTrees.Add(tree);

                    foreach (HierarchyTreeElement currentRoot in element.HierarchyTree.Roots)
                    {
                        if (!newRoots.Contains(currentRoot))
                        {
                            newRoots.Add(currentRoot);
                        }
                    }
                }
            }

            foreach (HierarchyTreeElement root in newRoots)
            {
                SetSelected(root, asPreview);
            }
        }
    }
}
