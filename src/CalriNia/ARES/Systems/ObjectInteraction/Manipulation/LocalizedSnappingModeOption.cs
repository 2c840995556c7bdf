/*
 * Extends the snapping-mode option asset with one localized string, which the Unity Localization
 * package resolves against the active locale.
 */
using CalriNia.Services.ManipulationService;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    [CreateAssetMenu(menuName = "CalriNia/Services/Manipulation Service/Snapping Mode Option (localized)", fileName = "LocalizedSnappingModeOption", order = 49)]
    public class LocalizedSnappingModeOption : SnappingModeOption
    {
        [Tooltip("The localized string associated to this option")]
        public LocalizedString LocalizedString;
    }
}
