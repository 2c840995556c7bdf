/*
 * Selection tool configuration asset, created from the Unity Create menu, that pairs the base tool
 * settings with a localized string for display.
 */
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    [CreateAssetMenu(menuName = "CalriNia/Services/Selection Service/Selection Tool Configuration (localized)",fileName = "LocalizedSelectionToolConfiguration",order = 26)]
    public class LocalizedSelectionToolConfiguration : BaseSelectionToolConfiguration
    {
        [Tooltip("The localized string to be associated with this configuration")]
        public UnityEngine.Localization.LocalizedString LocalizedString;
    }
}
