/*
 * Bundles the input handlers and every callback a selection widget controller needs;
 * BaseSelectionWidgetController.Initialize consumes it. There, SelectionStarted is invoked once
 * and not kept, while SelectionCancelled becomes the end signal fired when the controller is
 * destroyed.
 */
using CalriNia.VeldeLin.Definitions.InputService;
using System;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{
    public struct SelectionWidgetControllerParameters
    {
        public ICalriNiaInteractionPointerInputHandler[] InputHandlers;
        public Action<object> SelectionStarted;
        public CalriNiaPointerEventHandler<SelectionEventArgs> SimplePreviewUpdated;
        public Action<object> SimplePreviewCleared;
        public CalriNiaPointerEventHandler<SelectionEventArgs> PreviewUpdated;
        public Action<object> PreviewCleared;
        public CalriNiaPointerEventHandler<SelectionEventArgs> SelectionApplied;
        public Action<object> SelectionCancelled;
        public Action<GameObject> GuiInitialized;
        public Action<GameObject> GuiDestroyed;

        /// <summary>
        /// Argument order matters: several callbacks share the Action&lt;object&gt; or handler
        /// types, so swapping two of them still compiles. decommisionGuiDestroyed fills
        /// GuiDestroyed.
        /// </summary>
        public SelectionWidgetControllerParameters(ICalriNiaInteractionPointerInputHandler[] inputHandlers, Action<object> selectionStarted, CalriNiaPointerEventHandler<SelectionEventArgs> simplePreviewUpdated, Action<object> simplePreviewCleared, CalriNiaPointerEventHandler<SelectionEventArgs> previewUpdated, Action<object> previewCleared, CalriNiaPointerEventHandler<SelectionEventArgs> selectionApplied, Action<object> selectionCancelled, Action<GameObject> guiInitialized, Action<GameObject> decommisionGuiDestroyed)
        {
            InputHandlers = inputHandlers;
            SelectionStarted = selectionStarted;
            SimplePreviewUpdated = simplePreviewUpdated;
            SimplePreviewCleared = simplePreviewCleared;
            PreviewUpdated = previewUpdated;
            PreviewCleared = previewCleared;
            SelectionApplied = selectionApplied;
            SelectionCancelled = selectionCancelled;
            GuiInitialized = guiInitialized;
            GuiDestroyed = decommisionGuiDestroyed;
        }
    }
}
