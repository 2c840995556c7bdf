using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.Services.ManipulationService
{
    /// <summary>
    /// Scriptable Object toggle option holding a float value for fixed rotating.
    /// Derived from <see cref="BaseToggleOption{T}"/>.
    /// </summary>
    [CreateAssetMenu(fileName = "ManipulationFixedRotateOption",
                     menuName = "CalriNia/Services/Manipulation Service/Fixed Rotate Option",
                     order = 49)]
    public class FixedRotateOption : BaseToggleOption<float>
    {
    }
}
