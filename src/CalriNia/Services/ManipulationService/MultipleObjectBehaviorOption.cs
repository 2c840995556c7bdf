using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.Services.ManipulationService
{
    /// <summary>
    /// Scriptable Object version of the <see cref="MultipleObjectBehaviorType"/> Enum.
    /// Derived from <see cref="BaseToggleOption{T}"/>.
    /// </summary>
    [CreateAssetMenu(fileName = "MultipleObjectBehaviourOption",
                     menuName = "CalriNia/Services/Manipulation Service/Multiple Object Behaviour Option",
                     order = 49)]
    public class MultipleObjectBehaviorOption : BaseToggleOption<MultipleObjectBehaviorType>
    {
    }
}
