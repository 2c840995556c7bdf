/*
 * Removes the new elements from the selection. On commit, every current element is written as
 * selected again first, and then each new element is unselected. In preview, only the new elements
 * get the preview-unselected state.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.Services.HierarchyService;

namespace CalriNia.Services.SelectionService
{
    public class RemoveSelectionMode : BaseSelectionMode
    {

        public override SelectionModes Mode => SelectionModes.Remove;

        public override void ApplySelection(List<HierarchyTreeElement> currentSelection, List<HierarchyTreeElement> newSelection, bool asPreview)
        {
            if (!asPreview)
            {
                foreach (HierarchyTreeElement element in currentSelection)
                {
                    SetSelected(element, false);
                }
            }

            // This runs after the current elements are written, so an element in both lists ends
            // unselected.
            foreach (HierarchyTreeElement element in newSelection)
            {
                SetUnselected(element, asPreview);
            }

        }
    }
}
