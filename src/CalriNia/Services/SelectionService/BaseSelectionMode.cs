/*
 * Base class for selection modes. Subclasses implement ApplySelection and mark elements through
 * two helpers. The helpers write either an element's preview state or its committed selected
 * state. Each property is written only if the element has it; a missing property is skipped.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.Services.HierarchyService;

namespace CalriNia.Services.SelectionService
{
    public abstract class BaseSelectionMode : ISelectionMode
    {
        public abstract void ApplySelection(List<HierarchyTreeElement> currentSelection,
            List<HierarchyTreeElement> newSelection, bool asPreview);

        /// <summary>
        /// Modes that do not override this report Invert.
        /// </summary>
        public virtual SelectionModes Mode => SelectionModes.Invert;

        protected void SetUnselected(HierarchyTreeElement element, bool asPreview)
        {
            if (asPreview)
            {
                element.GetProperty<ElementPreviewSelectedProperty>()?.SetValue(PreviewSelectionState.PreviewUnselected, true);
            }
            else
            {
                element.GetProperty<ElementSelectedProperty>()?.SetValue(false, true);
                // Unselecting on commit also clears the ancestor-selected flag. SetSelected never
                // sets that flag.
                element.GetProperty<AncestorSelectedProperty>()?.SetValue(false);
            }
        }

        /// <summary>
        /// Without an argument this writes the committed state.
        /// </summary>
        protected void SetSelected(HierarchyTreeElement element, bool asPreview = false)
        {
            if (asPreview)
            {
                element.GetProperty<ElementPreviewSelectedProperty>()?.SetValue(PreviewSelectionState.PreviewSelected, true);
            }
            else
            {
                element.GetProperty<ElementSelectedProperty>()?.SetValue(true, true);
            }
        }
    }
}
