/*
 * A selection mode that applies a new selection list to the current one, optionally only as a
 * preview, and reports its SelectionModes value.
 */
using System.Collections.Generic;
using CalriNia.Services.HierarchyService;


namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{
    public interface ISelectionMode
    {
        void ApplySelection(List<HierarchyTreeElement> currentSelection, List<HierarchyTreeElement> newSelection, bool asPreview);
        SelectionModes Mode { get; }
    }
}
