/*
 * Event data holding the selection before and after a change, and whether the change is logged as
 * a user action.
 */
using System;
using System.Collections.Generic;
using CalriNia.Services.HierarchyService;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public HashSet<HierarchyTreeElement> Before { get; }
        public HashSet<HierarchyTreeElement> After { get; }
        public bool LogsUserAction;
        
        public SelectionChangedEventArgs(IEnumerable<HierarchyTreeElement> before, IEnumerable<HierarchyTreeElement> after, bool logsUserAction)
        {
            // Each input is copied into a new set, so duplicates collapse and later edits to the
            // source don't show up here; null stays null rather than becoming empty.
            Before = before == null ? null : new HashSet<HierarchyTreeElement>(before);
            After = after == null ? null : new HashSet<HierarchyTreeElement>(after);
            LogsUserAction = logsUserAction;
        }
    }
}
