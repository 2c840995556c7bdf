/*
 * Concrete selection mode option that can be created as an asset from the Unity Create menu. It
 * adds no members to BaseSelectionModeOption.
 */
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    [CreateAssetMenu(menuName = "CalriNia/Services/Selection Service/Selection Service Options/Selection Mode Option (localized)",fileName = "LocalizedSelectionModeOption",order = 37)]
    public class LocalizedSelectionModeOption : BaseSelectionModeOption
    {
    }
}
