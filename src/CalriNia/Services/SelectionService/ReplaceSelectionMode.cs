/*
 * Replaces the selection. Every current element is unselected, and then each new element is set
 * selected, in preview or committed form.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.Services.HierarchyService;

namespace CalriNia.Services.SelectionService
{
    public class ReplaceSelectionMode : BaseSelectionMode
    {
        public override SelectionModes Mode => SelectionModes.Replace;

        public override void ApplySelection(List<HierarchyTreeElement> currentSelection, List<HierarchyTreeElement> newSelection, bool asPreview)
        {
            foreach (HierarchyTreeElement element in currentSelection)
            {
                SetUnselected(element, asPreview);
            }

            // Selecting after unselecting means an element in both lists ends selected.
            foreach (HierarchyTreeElement element in newSelection)
            {
                SetSelected(element, asPreview);
            }

        }
    }
}
