/*
 * Abstract base for selection GUI widgets. Initialize stores the input handlers and three optional
 * callbacks, for preview updates, applied selections and cleared previews. The base class only
 * stores these callbacks, and its empty virtual mode, enable and destroy hooks leave all behaviour
 * to subclasses. GetSelectionEventArgs turns a pointer into SelectionEventArgs using the stored
 * handlers.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.InputService;
using Microsoft.MixedReality.Toolkit.Input;
using System;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{
    public abstract class BaseSelectionWidget: CalriNiaGUIElement, ISelectionWidget
    {
        protected Action<BaseSelectionWidget, SelectionEventArgs> PreviewUpdated;
        protected Action<BaseSelectionWidget, SelectionEventArgs> SelectionApplied;
        protected Action<BaseSelectionWidget> PreviewCleared;

        protected ICalriNiaInteractionPointerInputHandler[] InputHandlers;

        public virtual void Initialize(ICalriNiaInteractionPointerInputHandler[] inputHandlers, Action<BaseSelectionWidget, SelectionEventArgs> updatePreview = null, Action<BaseSelectionWidget, SelectionEventArgs> applySelection = null, Action<BaseSelectionWidget> clearSelection = null)
        {
            InputHandlers = inputHandlers;
            PreviewCleared = clearSelection;
            PreviewUpdated = updatePreview;
            SelectionApplied = applySelection;
        }
        
        public virtual void HandleChangedMode(ISelectionMode mode)
        {

        }

        public virtual void SetEnabled(bool enable)
        {

        }

        public virtual void DestroyWidget()
        {

        }

        /// <summary>
        /// Asks each handler in array order and wraps the first result one returns. With no match,
        /// or an empty array, it returns false and a null out value. Initialize must have supplied
        /// a non-null array first, or the loop throws.
        /// </summary>
        protected virtual bool GetSelectionEventArgs(IMixedRealityPointer pointer, out SelectionEventArgs selectionEventArgs)
        {
            foreach (var inputHandler in InputHandlers)
            {
                if (inputHandler.GetInteractionPointerEventArgs(pointer, out var args))
                {
                    selectionEventArgs = new SelectionEventArgs(args);
                    return true;
                }
            }

            selectionEventArgs = null;
            return false;
        }
    }
}
