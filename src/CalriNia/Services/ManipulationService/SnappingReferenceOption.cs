using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.Services.ManipulationService
{
    /// <summary>
    /// Scriptable Object version of the <see cref="SnappingReference"/> Enum.
    /// Derived from <see cref="BaseToggleOption{T}"/>.
    /// </summary>
    [CreateAssetMenu(fileName = "SnappingReferenceOption",
                     menuName = "CalriNia/Services/Manipulation Service/Snapping Reference Option",
                     order = 49)]
    public class SnappingReferenceOption : BaseToggleOption<SnappingReference>
    {
    }
}
