using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.Services.SelectionService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    /// <summary>
    /// The selection service settings as the selection panel shows them: the localized tool
    /// configurations, the selection modes and the suggestion thresholds in profile order, and a
    /// lookup from each tool configuration and threshold back to its position in the menu.
    /// </summary>
    [Serializable]
    public class LocalizedSelectionGUIPanelConfiguration
    {
        /// <summary>
        /// Copies of the active entries of the configuration, in the profile's order. The position
        /// is the toggle or tab index in the panel.
        /// </summary>
        public LocalizedSelectionToolConfiguration[] LocalizedSelectionToolConfigurations;
        public BaseSelectionModeOption[] SelectionModes;
        public SelectionSmartSuggestionThresholdOption[] SuggestionThresholds;

        /// <summary>
        /// Position i matches position i of LocalizedSelectionToolConfigurations.
        /// </summary>
        public BaseSelectionToolConfiguration[] ToolConfigurations;

        public Dictionary<BaseSelectionToolConfiguration, int> ToolConfigurationIndices;
        public Dictionary<SelectionSmartSuggestionThresholdOption, int> ThresholdIndices;

        /// <summary>
        /// Every configured tool must be the localized kind: Cast throws InvalidCastException for
        /// any other.
        /// </summary>
        public LocalizedSelectionGUIPanelConfiguration(CalriNiaSelectionServiceConfiguration config)
        {
            LocalizedSelectionToolConfigurations = config.AvailableToolConfigurations.Cast<LocalizedSelectionToolConfiguration>().ToArray();
            SelectionModes = config.AvailableSelectionModes.ToArray();
            SuggestionThresholds = config.AvailableThresholds.ToArray();

            ToolConfigurations = new BaseSelectionToolConfiguration[LocalizedSelectionToolConfigurations.Length];
            ToolConfigurationIndices = new Dictionary<BaseSelectionToolConfiguration, int>(LocalizedSelectionToolConfigurations.Length);
            ThresholdIndices = new Dictionary<SelectionSmartSuggestionThresholdOption, int>(SuggestionThresholds.Length);

            for (int i = 0; i < LocalizedSelectionToolConfigurations.Length; i++)
            {
                LocalizedSelectionToolConfiguration option = LocalizedSelectionToolConfigurations[i];
                ToolConfigurations[i] = option;
                ToolConfigurationIndices[option] = i;
            }

            for (int i = 0; i < SuggestionThresholds.Length; i++)
            {
                ThresholdIndices[SuggestionThresholds[i]] = i;
            }
        }
    }
}
