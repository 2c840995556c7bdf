/*
 * Event data carrying the hierarchy element chosen by smart suggestion; Result is fixed at
 * construction and holds whatever the caller passed.
 */
using CalriNia.Services.HierarchyService;
using System;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{

    public class SelectionSmartSuggestionResultEventArgs : EventArgs
    {
        public HierarchyTreeElement Result { get; }

        public SelectionSmartSuggestionResultEventArgs(HierarchyTreeElement result)
        {
            Result = result;
        }
    }
}
