using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.Services.ManipulationService
{
    /// <summary>
    /// Scriptable Object version of the <see cref="ReferencePosition"/> Enum.
    /// Derived from <see cref="BaseToggleOption{T}"/>.
    /// </summary>
    [CreateAssetMenu(fileName = "ReferenceTransformOption",
                     menuName = "CalriNia/Services/Manipulation Service/Reference Transform Option",
                     order = 49)]
    public class ReferencePositionOption : BaseToggleOption<ReferencePosition>
    {
    }
}
