/*
 * Creatable settings asset for the selection service. It names a raycast type, an optional raycast
 * prefab, and lists of tool configurations, selection mode options and smart suggestion
 * thresholds. Each list getter builds a new list on every read that holds only entries that exist
 * and are marked Active. ConfigurationSanityCheck uses these filtered lists to decide whether the
 * asset can be used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.VeldeLin.Definitions.Raycast;
using Microsoft.MixedReality.Toolkit.Utilities;
using Sirenix.Utilities;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CalriNia.Services.SelectionService
{
    [CreateAssetMenu(menuName = "CalriNia/Services/Selection Service/Selection Service Configuration", fileName = "CalriNiaSelectionServiceConfiguration", order = 15)]
    public class CalriNiaSelectionServiceConfiguration : BaseCalriNiaSelectionServiceConfiguration
    {
        /// <summary>
        /// Implements limits the selectable types in the inspector to those implementing
        /// ICalriNiaRayCast.
        /// </summary>
        [SerializeField]
        [Implements(typeof(ICalriNiaRayCast), TypeGrouping.ByNamespaceFlat)]
        [Tooltip("The Raycast System you are using. Different Raycast Systems have different advantages and disadvantages.")]
        private SystemType _rayCast = default;
        public SystemType RayCast => _rayCast;

        [SerializeField]
        private GameObject _optionalRayCastSystemPrefab;
        public GameObject OptionalRayCastSystemPrefab => _optionalRayCastSystemPrefab;

        [SerializeField]
        [Tooltip("A list of Selection Tools that are available in the application.")]
        private List<BaseSelectionToolConfiguration> _availableToolConfigurations = default;
        /// <summary>
        /// The `item &amp;&amp;` test uses Unity's object truth check, which drops null and
        /// destroyed entries. Callers get a copy, so changing it leaves the serialized list
        /// untouched.
        /// </summary>
        public List<BaseSelectionToolConfiguration> AvailableToolConfigurations => _availableToolConfigurations.Where(item => item && item.Active).ToList();

        [
            Tooltip("A list of Selection Modes that are available in the application.")
        ]
        [SerializeField]
        private List<BaseSelectionModeOption> _availableSelectionModes = default;
        public List<BaseSelectionModeOption> AvailableSelectionModes => _availableSelectionModes.Where(item => item && item.Active).ToList();
        

        [SerializeField]
        [Tooltip("A list of Smart Suggestion Thresholds that are available in the application.")]
        private List<SelectionSmartSuggestionThresholdOption> _availableThresholds = default;
        public List<SelectionSmartSuggestionThresholdOption> AvailableThresholds => _availableThresholds.Where(item => item && item.Active).ToList();

        /// <summary>
        /// Checks run in a fixed order. The first failure is logged with this asset as context and
        /// returns false. True means a raycast type is set and each of the three lists has at least
        /// one active entry.
        /// </summary>
        public bool ConfigurationSanityCheck
        {
            get
            {
                // Type is null when no raycast type has been chosen.
                if (RayCast.Type == null)
                {
                    Debug.LogError("No RayCast Type configured!", this);
                    return false;
                }

                // Example: two tool configurations that are both inactive filter down to zero, so
                // the check fails here.
                if (AvailableToolConfigurations.Count == 0)
                {
                    Debug.LogError("No active Tool Profile referenced in configuration!", this);
                    return false;
                }

                if (AvailableSelectionModes.Count == 0)
                {
                    Debug.LogError("No active SelectionMode Profile referenced in configuration!", this);
                    return false;
                }

                if (AvailableThresholds.Count == 0)
                {
                    Debug.LogError("No active SuggestionThresholds referenced in configuration!", this);
                    return false;
                }

                return true;
            }
        }

    }
}
