/*
 * Adds a localized label to the tap-to-place rotation option asset; the field holds a table and
 * entry reference, not the translated text itself.
 */
using CalriNia.Services.ManipulationService;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    [CreateAssetMenu(menuName = "CalriNia/Services/Manipulation Service/Tap-To-Place Rotation Option (localized)", fileName = "LocalizedTapToPlaceRotationOption", order = 49)]
    public class LocalizedTapToPlaceRotationOption : TapToPlaceRotationOption
    {
        [Tooltip("The localized string associated with this option")]
        public LocalizedString LocalizedString;
    }
}
