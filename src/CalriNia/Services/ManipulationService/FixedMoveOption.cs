using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.Services.ManipulationService
{
    /// <summary>
    /// Scriptable Object toggle option holding a float value for fixed moving.
    /// Derived from <see cref="BaseToggleOption{T}"/>.
    /// </summary>
    [CreateAssetMenu(fileName = "ManipulationFixedMoveOption",
                     menuName = "CalriNia/Services/Manipulation Service/Fixed Move Option",
                     order = 49)]
    public class FixedMoveOption : BaseToggleOption<float>
    {
    }
}
