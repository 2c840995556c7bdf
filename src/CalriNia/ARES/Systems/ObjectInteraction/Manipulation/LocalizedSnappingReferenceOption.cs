/*
 * Subclasses the snapping-reference option asset to carry a localized label alongside the
 * inherited option data.
 */
using CalriNia.Services.ManipulationService;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// Each asset made from this menu entry holds its own string reference.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/Services/Manipulation Service/Snapping Reference Option (localized)", fileName = "LocalizedSnappingReferenceOption", order = 49)]
    public class LocalizedSnappingReferenceOption : SnappingReferenceOption
    {
        [Tooltip("The localized string associated with this option")]
        public LocalizedString LocalizedString;
    }
}
