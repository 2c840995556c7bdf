using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.Services.ManipulationService
{
    /// <summary>
    /// Scriptable Object version of the <see cref="ReferenceSpace"/> Enum.
    /// Derived from <see cref="BaseToggleOption{T}"/>.
    /// </summary>
    [CreateAssetMenu(fileName = "ReferenceSpaceOption",
                     menuName = "CalriNia/Services/Manipulation Service/Reference Space Option",
                     order = 49)]
    public class ReferenceSpaceOption : BaseToggleOption<ReferenceSpace>
    {
    }
}
