using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// A convenience object for providing information on how to constrain manipulations.
    /// </summary>
    [CreateAssetMenu(fileName = "LocalizedManipulationConstraintConfiguration", menuName = "CalriNia/Services/Manipulation Service/Manipulation Constraint Configuration (localized)", order = 28)]
    public class LocalizedManipulationConstraintConfiguration : BaseManipulationConstraintConfiguration
    {
        /// <summary>
        /// The localized string to be associated with this configuration.
        /// </summary>
        [Tooltip("The localized string to be associated with this configuration")]
        public LocalizedString LocalizedString;
    }
}
