/*
 * Gives a reference-space option asset a localized string and inherits every other setting from
 * the reference-space option type.
 */
using CalriNia.Services.ManipulationService;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// The fileName is the default name given to a new asset created from this menu.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/Services/Manipulation Service/Reference Space Option (localized)", fileName = "LocalizedReferenceSpaceOption", order = 49)]
    public class LocalizedReferenceSpaceOption : ReferenceSpaceOption
    {
        [Tooltip("The localized string associated with this option")]
        public LocalizedString LocalizedString;
    }
}
