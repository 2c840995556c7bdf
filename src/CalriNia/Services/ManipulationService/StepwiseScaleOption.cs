using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.Services.ManipulationService
{
    /// <summary>
    /// Scriptable Object toggle option holding a float value for stepwise scaling.
    /// Derived from <see cref="BaseToggleOption{T}"/>.
    /// </summary>
    [CreateAssetMenu(fileName = "ManipulationStepwiseScaleOption",
                     menuName = "CalriNia/Services/Manipulation Service/Stepwise Scale Option",
                     order = 49)]
    public class StepwiseScaleOption : BaseToggleOption<float>
    {
    }
}
