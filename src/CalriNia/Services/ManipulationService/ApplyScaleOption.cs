using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.Services.ManipulationService
{
    /// <summary>
    /// Scriptable Object toggle option holding a float value for applying scale.
    /// Derived from <see cref="BaseToggleOption{T}"/>.
    /// </summary>
    [CreateAssetMenu(fileName = "ManipulationApplyScaleOption",
                     menuName = "CalriNia/Services/Manipulation Service/Apply Scale Option",
                     order = 49)]
    public class ApplyScaleOption : BaseToggleOption<float>
    {
    }
}
