/*
 * Adds no members to the base tool configuration. Its CreateAssetMenu attribute lets such assets
 * be created from the Unity asset menu with that path, default file name and order.
 */
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    [CreateAssetMenu(
        menuName = "CalriNia/Services/Manipulation Service/Manipulation Tool Configuration (localized)",
        fileName = "LocalizedManipulationToolConfiguration",
        order = 27)]
    public class LocalizedManipulationToolConfiguration : BaseManipulationToolConfiguration
    {
    }
}
