/*
 * Keeps only elements that are in both selections. Each current element is set selected if the new
 * selection contains it, and unselected otherwise, in preview or committed form. New elements that
 * are not already selected are ignored.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.Services.HierarchyService;

namespace CalriNia.Services.SelectionService
{
    public class IntersectSelectionMode : BaseSelectionMode
    {
        public override SelectionModes Mode => SelectionModes.Intersect;

        public override void ApplySelection(List<HierarchyTreeElement> currentSelection, List<HierarchyTreeElement> newSelection, bool asPreview)
        {
            foreach (HierarchyTreeElement element in currentSelection)
            {
                // List.Contains is a linear search, so the work grows with current count times new
                // count.
                if (newSelection.Contains(element))
                {
                    SetSelected(element, asPreview);
                }
                else
                {
                    SetUnselected(element, asPreview);
                }
            }
        }
    }
}
