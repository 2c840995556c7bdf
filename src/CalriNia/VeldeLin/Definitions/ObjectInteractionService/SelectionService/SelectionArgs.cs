/*
 * Settings for one selection pass: the mode, the smart-suggestion and bubble-up flags, the
 * threshold and an optional widget.
 */
namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{
    public struct SelectionArgs
    {
        public ISelectionMode SelectionMode;
        public bool IsSmartSuggestion;
        public float SmartSuggestionThreshold;
        public bool IsSmartBubbleUpSelection;
        public BaseSelectionWidget Widget;

        public SelectionArgs(ISelectionMode selectionMode, bool isSmartSuggestion, SelectionSmartSuggestionThresholdOption smartSuggestionThreshold, bool smartBubbleUpSelection, BaseSelectionWidget widget = null)
        {
            SelectionMode = selectionMode;
            IsSmartSuggestion = isSmartSuggestion;
            // Only the option's Value is kept. A null option throws here, since the parameter is a
            // class reference.
            SmartSuggestionThreshold = smartSuggestionThreshold.Value;
            IsSmartBubbleUpSelection = smartBubbleUpSelection;
            Widget = widget;
        }
    }
}
