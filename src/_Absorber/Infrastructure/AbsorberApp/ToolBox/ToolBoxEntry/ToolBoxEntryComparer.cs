/*
 * Orders toolbox entries for display. Entries with item data come before those without, then
 * higher priority comes first, then blueprint name ignoring case, and last the blueprint address
 * text, so distinct blueprints with equal names still get a fixed order.
 */
using System;
using System.Collections.Generic;

namespace _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxEntry {
    public class ToolBoxEntryComparer : IComparer<ToolBoxEntrySO> {
        public int Compare(ToolBoxEntrySO x, ToolBoxEntrySO y) {
            var xItemData = x.GetToolBoxItem();
            var yItemData = y.GetToolBoxItem();

            // The Unity object checks here treat destroyed item data the same as missing item
            // data.
            if (xItemData && yItemData == null) {
                return -1;
            }

            if (xItemData == null && yItemData) {
                return 1;
            }

            if (xItemData == null && yItemData == null) {
                return 0;
            }

            var xPriority = xItemData.GetData().Priority;
            var yPriority = yItemData.GetData().Priority;
            
            // Descending order: for priorities 3 and 1 this returns -1, so the priority-3 entry
            // sorts first.
            if (xPriority.Value > yPriority.Value) {
                return -1;
            }

            if (xPriority.Value < yPriority.Value) {
                return 1;
            }

            var xBlueprint = x.GetBlueprint();
            var yBlueprint = y.GetBlueprint();
            var comparison = string.Compare(xBlueprint.BlueprintName, yBlueprint.BlueprintName, StringComparison.OrdinalIgnoreCase);
            if (comparison == 0) {
                comparison = string.Compare(xBlueprint.BlueprintAddress.ToString(), yBlueprint.BlueprintAddress.ToString(), StringComparison.OrdinalIgnoreCase);
            }
            return comparison;
        }
    }
}
