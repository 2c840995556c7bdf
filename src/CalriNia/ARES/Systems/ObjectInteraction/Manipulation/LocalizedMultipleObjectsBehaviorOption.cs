/*
 * Pairs a multiple-objects behavior option asset with a localized label, keeping the inherited
 * option data and adding one text reference.
 */
using CalriNia.Services.ManipulationService;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// Lets new instances be created as assets from the editor's create menu.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/Services/Manipulation Service/Multiple Objects Behavior Option (localized)", fileName = "LocalizedMultipleObjectsBehaviorOption", order = 49)]
    public class LocalizedMultipleObjectsBehaviorOption : MultipleObjectBehaviorOption
    {
        [Tooltip("The localized string associated to this option")]
        public LocalizedString LocalizedString;
    }
}
