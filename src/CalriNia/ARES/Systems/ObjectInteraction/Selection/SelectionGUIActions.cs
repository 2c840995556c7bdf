using System;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.InputService;
using CalriNia.Services.HierarchyService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    /// <summary>
    /// Events for the Selection GUI.
    /// </summary>
    public class SelectionGUIActions : CalriNiaGUIActions
    {
        /// <summary>
        /// Notifies when a new selection mode is set
        /// </summary>
        public event Action<SelectionModes> SelectionModeChanged;

        /// <summary>
        /// Selection Tool config selection changed
        /// </summary>
        public EventHandler<int> SelectionToolConfigChanged;

        /// <summary>
        /// Changed value for smart suggestion threshold
        /// </summary>
        public EventHandler<int> SuggestionThresholdChanged;

        /// <summary>
        /// Called when the smart suggestion toggle state has changed
        /// </summary>
        public EventHandler<bool> SmartSuggestionToggled;

        /// <summary>
        /// Called when the smart bubble up toggle state has changed
        /// </summary>
        public EventHandler<bool> SmartBubbleUpToggled;

        /// <summary>
        /// Notifies when selected items change
        /// </summary>
        public EventHandler<HierarchyTreeElement> SelectionChanged;

        /// <summary>
        /// Notifies when the selection widget changes
        /// </summary>
        public EventHandler<BaseSelectionWidget> WidgetChanged;

        /// <summary>
        /// Notifies when a new selection operation is started
        /// </summary>
        public Action<object> SelectionStarted;

        /// <summary>
        /// Notifies when the selection tool raises a preview event
        /// </summary>
        public CalriNiaPointerEventHandler<SelectionEventArgs> SelectionPreviewUpdated;

        /// <summary>
        /// Notifies when the simple selection tool raises a preview event
        /// </summary>
        public CalriNiaPointerEventHandler<SelectionEventArgs> SelectionPreviewSimpleUpdated;

        /// <summary>
        /// Notifies when the selection tool clears up the currently pending preview selection
        /// </summary>
        public Action<object> SelectionPreviewCleared;

        /// <summary>
        /// Notifies when the simple selection tool clears up the currently pending preview selection
        /// </summary>
        public Action<object> SimpleSelectionPreviewCleared;

        /// <summary>
        /// Notifies when the selection tool is asked to apply the selection
        /// </summary>
        public CalriNiaPointerEventHandler<SelectionEventArgs> SelectionApplied;

        /// <summary>
        /// Notifies when the selection tool is requested to be cancelled
        /// </summary>
        public Action<object> SelectionCancelled;

        /// <summary>
        /// Notifies when turn on selection and manipulation at the same time toggle is switched
        /// </summary>
        public EventHandler<bool> TurnOnSelectionAndManipulationSimultaneouslyToggled;

        /// <summary>
        /// SelectionModeChanged is a real event, so it can be raised only from inside this class,
        /// and this method is how other code raises it. All the other members are public delegate
        /// fields, which any holder can invoke, overwrite or set to null; a plain assignment with =
        /// replaces every earlier subscriber.
        /// </summary>
        public void OnSelectionModeChanged(SelectionModes newMode)
        {
            // With no subscribers, nothing happens.
            SelectionModeChanged?.Invoke(newMode);
        }
    }
}
