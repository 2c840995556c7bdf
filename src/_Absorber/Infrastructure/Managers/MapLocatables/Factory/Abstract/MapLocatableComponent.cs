/*
 * Base for Odin-serialized ScriptableObject components that a factory blueprint applies to a
 * locatable through InitComponent.
 */
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract
{
    public abstract class MapLocatableComponent : SerializedScriptableObject
    {
        /// <summary>
        /// Called when we're instantiating the UniversalMapLocatable object
        /// </summary>
        public abstract void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable);
    }
}
