using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.Services.ManipulationService
{
    /// <summary>
    /// Scriptable Object version of the <see cref="BoundsType"/> Enum.
    /// Derived from <see cref="BaseToggleOption{T}"/>.
    /// </summary>
    [CreateAssetMenu(fileName = "ManipulationBoundsTypeOption",
                     menuName = "CalriNia/Services/Manipulation Service/Bounds Type Option",
                     order = 49)]
    public class BoundsTypeOption : BaseToggleOption<BoundsType>
    {
    }
}
