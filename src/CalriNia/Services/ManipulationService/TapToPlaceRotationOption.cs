using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.Services.ManipulationService
{
    /// <summary>
    /// Scriptable Object version of the <see cref="TapToPlaceRotation"/> Enum.
    /// Derived from <see cref="BaseToggleOption{T}"/>.
    /// </summary>
    [CreateAssetMenu(fileName = "TapToPlaceRotationOption",
                     menuName = "CalriNia/Services/Manipulation Service/Tap-To-Place Rotation Option",
                     order = 49)]
    public class TapToPlaceRotationOption : BaseToggleOption<TapToPlaceRotation>
    {
    }
}
