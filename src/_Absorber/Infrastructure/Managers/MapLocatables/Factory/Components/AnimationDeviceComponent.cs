/*
 * A menu-creatable factory component asset whose InitComponent body is empty, so putting it in a
 * blueprint leaves the locatable unchanged during factory initialization.
 */
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components
{
    [CreateAssetMenu(fileName = "AnimationDeviceComponent",
        menuName = ("ScriptableObjects/Factory/DeviceComponents/AnimationDeviceComponent"), order = 1)]
    public class AnimationDeviceComponent : MapLocatableComponent
    {
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint,
            UniversalMapLocatable universalMapLocatable)
        {
        }
    }
}
