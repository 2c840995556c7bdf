using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.Services.ManipulationService
{
    /// <summary>
    /// Scriptable Object version of the <see cref="LockAxes"/> Enum.
    /// Derived from <see cref="BaseToggleOption{T}"/>.
    /// </summary>
    [CreateAssetMenu(fileName = "LockAxesOption",
                     menuName = "CalriNia/Services/Manipulation Service/Lock Axes Option",
                     order = 49)]
    public class LockAxesOption : BaseToggleOption<LockAxes>
    {
    }
}
