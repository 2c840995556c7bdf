using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.Services.ManipulationService
{
    /// <summary>
    /// Scriptable Object toggle option holding a float value for stepwise moving.
    /// Derived from <see cref="BaseToggleOption{T}"/>.
    /// </summary>
    [CreateAssetMenu(fileName = "ManipulationStepwiseMoveOption",
                     menuName = "CalriNia/Services/Manipulation Service/Stepwise Move Option",
                     order = 49)]
    public class StepwiseMoveOption : BaseToggleOption<float>
    {
    }
}
