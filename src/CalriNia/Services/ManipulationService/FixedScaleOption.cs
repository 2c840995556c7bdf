using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.Services.ManipulationService
{
    /// <summary>
    /// Scriptable Object toggle option holding a float value for fixed scaling.
    /// Derived from <see cref="BaseToggleOption{T}"/>.
    /// </summary>
    [CreateAssetMenu(fileName = "ManipulationFixedScaleOption",
                     menuName = "CalriNia/Services/Manipulation Service/Fixed Scale Option",
                     order = 49)]
    public class FixedScaleOption : BaseToggleOption<float>
    {
    }
}
