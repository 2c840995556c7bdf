/*
 * Concrete, non-generic subclass of BaseToggleOption<float>, so that the smart suggestion
 * threshold can be created as an asset from the menu.
 */
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{
    [CreateAssetMenu(menuName = "Arvex/Services/Selection Service/Selection Service Options/Smart Suggestion Threshold Option", fileName = "SmartSuggestionThresholdOption", order = 37)]
    public class SelectionSmartSuggestionThresholdOption : BaseToggleOption<float>
    {

    }
}
