/*
 * Serializable bag of the current selection settings that converts implicitly to SelectionArgs.
 */
using System;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    [Serializable]
    public class SelectionModel
    {
        /// <summary>
        /// Excluded from serialization, so a deserialized model has null Services until it is set
        /// again.
        /// </summary>
        [NonSerialized] public SelectionServices Services;

        public ISelectionMode SelectionMode;
        public SelectionModes SelectionModeTabIndex;

        public BaseSelectionToolConfiguration CurrentToolConfiguration;
        public SelectionSmartSuggestionThresholdOption CurrentSuggestionThreshold;
        public bool CurrentSuggestionState;

        public bool CurrentSmartBubbleUpState;

        public BaseSelectionWidget CurrentWidget;

        public bool HasSelection ;
        public void SetSelectionModeTabIndex(SelectionModes mode) => SelectionModeTabIndex = mode; 

        /// <summary>
        /// The tool configuration, tab index and HasSelection are not carried into SelectionArgs.
        /// </summary>
        public static implicit operator SelectionArgs(SelectionModel parameters) =>
            new SelectionArgs(parameters.SelectionMode, parameters.CurrentSuggestionState, parameters.CurrentSuggestionThreshold, parameters.CurrentSmartBubbleUpState, parameters.CurrentWidget);
    }
}
