/*
 * Attaches a localized label to a reference-position option asset so the option's text can vary by
 * locale.
 */
using CalriNia.Services.ManipulationService;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// The menu path and default file name say Reference Transform, while the type is named
    /// Reference Position.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/Services/Manipulation Service/Reference Transform Option (localized)", fileName = "LocalizedReferenceTransformOption", order = 49)]
    public class LocalizedReferencePositionOption : ReferencePositionOption
    {
        [Tooltip("The localized string associated with this option")]
        public LocalizedString LocalizedString;
    }
}
