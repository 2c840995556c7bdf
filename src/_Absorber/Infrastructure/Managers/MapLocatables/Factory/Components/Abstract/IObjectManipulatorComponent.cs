using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components.Abstract
{
    /// <summary>
    /// Makes a map locatable grabbable (collider, manipulator and constraints on its manipulation
    /// target). The factory gets the app's implementation injected (MRTK in the XR client).
    /// </summary>
    public interface IObjectManipulatorComponent
    {
        void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable,
            GameObject manipulationTarget, Vector3 boxSize, Vector3 boxCenter);

        void DisableComponent(GameObject manipulationTarget);
    }
}
