using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.Services.ManipulationService
{
    /// <summary>
    /// Scriptable Object toggle option holding a float value for stepwise rotating.
    /// Derived from <see cref="BaseToggleOption{T}"/>.
    /// </summary>
    [CreateAssetMenu(fileName = "ManipulationStepwiseRotateOption",
                     menuName = "CalriNia/Services/Manipulation Service/Stepwise Rotate Option",
                     order = 49)]
    public class StepwiseRotateOption : BaseToggleOption<float>
    {
    }
}
