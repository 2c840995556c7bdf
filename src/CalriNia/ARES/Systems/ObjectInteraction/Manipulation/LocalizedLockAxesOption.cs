/*
 * Extends the lock-axes option asset with a localized text, which the Unity Localization package
 * resolves against the active locale.
 */
using CalriNia.Services.ManipulationService;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// Order 49 is shared by all seven localized option menu entries here.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/Services/Manipulation Service/Lock Axes Option (localized)", fileName = "LocalizedManipulationLockAxesOption", order = 49)]
    public class LocalizedLockAxesOption : LockAxesOption
    {
        [Tooltip("The localized string associated with this option")]
        public LocalizedString LocalizedString;
    }
}
