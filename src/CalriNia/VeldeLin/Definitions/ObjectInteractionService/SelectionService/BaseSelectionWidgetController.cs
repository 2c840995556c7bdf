/*
 * Base controller that owns the active selection widget and relays selection events. Initialize
 * copies the callbacks from SelectionWidgetControllerParameters, at once fires both
 * preview-cleared callbacks and the start callback, and keeps the cancel callback as the end
 * signal. DestroyWidgetController reverses this: it clears the previews, signals the end, tears
 * down the active widget and finally destroys its own GameObject.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.InputService;
using Microsoft.MixedReality.Toolkit.Input;
using System;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{
    public class BaseSelectionWidgetController : CalriNiaGUIElement, ISelectionWidgetController
    {
        protected BaseSelectionWidget ActiveWidget;
        
        protected ICalriNiaInteractionPointerInputHandler[] InputHandlers;

        protected CalriNiaPointerEventHandler<SelectionEventArgs> SimplePreviewUpdated;
        protected Action<object> SimplePreviewCleared;

        protected CalriNiaPointerEventHandler<SelectionEventArgs> PreviewUpdated;
        protected Action<object> PreviewCleared;

        protected CalriNiaPointerEventHandler<SelectionEventArgs> SelectionApplied;
        private Action<object> _selectionEnded;

        protected Action<GameObject> GuiInitialized;
        protected Action<GameObject> GuiDestroyed;

        public virtual void Initialize(SelectionWidgetControllerParameters parameters)
        {
            InputHandlers = parameters.InputHandlers;
            SimplePreviewUpdated = parameters.SimplePreviewUpdated;
            SimplePreviewCleared = parameters.SimplePreviewCleared;
            PreviewUpdated = parameters.PreviewUpdated;
            PreviewCleared = parameters.PreviewCleared;
            SelectionApplied = parameters.SelectionApplied;
            _selectionEnded = parameters.SelectionCancelled;
            // The clear callbacks fire before SelectionStarted, so listeners drop any earlier
            // preview before the new selection begins. GuiInitialized and GuiDestroyed are
            // assigned only after these calls.
            PreviewCleared?.Invoke(this);
            SimplePreviewCleared?.Invoke(this);
            parameters.SelectionStarted?.Invoke(this);
            GuiInitialized = parameters.GuiInitialized;
            GuiDestroyed = parameters.GuiDestroyed;
        }

        public virtual void HandleChangedMode(ISelectionMode mode)
        {
            // Unity's bool conversion also treats a destroyed widget as absent.
            if (ActiveWidget)
            {
                ActiveWidget.HandleChangedMode(mode);
            }
        }

        public virtual void DestroyWidgetController()
        {
            PreviewCleared?.Invoke(this);
            SimplePreviewCleared?.Invoke(this);
            _selectionEnded?.Invoke(this);
            if (ActiveWidget)
            {
                ActiveWidget.DestroyWidget();
                // Reported before ActiveWidget is set to null, because the GameObject is read
                // through it.
                GuiDestroyed?.Invoke(ActiveWidget.gameObject);
                ActiveWidget = null;
            }
            Destroy(gameObject);
        }
       
    }
}
