/*
 * Adds the new elements to the selection. On commit, every current element is written as selected
 * again and each new element is set selected. In preview, only the new elements get the
 * preview-selected state.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.Services.HierarchyService;

namespace CalriNia.Services.SelectionService
{
    public class AddSelectionMode : BaseSelectionMode
    {
        public override SelectionModes Mode => SelectionModes.Add;

        public override void ApplySelection(List<HierarchyTreeElement> currentSelection, List<HierarchyTreeElement> newSelection, bool asPreview)
        {

            // The current elements are rewritten only on commit, so a preview leaves their state
            // untouched.
            if (!asPreview)
            {
                foreach (HierarchyTreeElement element in currentSelection)
                {
                    SetSelected(element, false);
                }
            }

            foreach (HierarchyTreeElement element in newSelection)
            {
                SetSelected(element, asPreview);
            }

        }
    }
}
