/*
 * Pins a map locatable to the map by giving it ForceFollow location authority when it is created,
 * and can also stop it chasing.
 */
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Maps.Utility;
using UnityEngine;

namespace _Absorber.App.Components.Absorber.Model.Components
{
    [CreateAssetMenu(fileName = "GroundedLocatable", menuName =  "ScriptableObjects/Factory/Components/GroundedLocatable", order = 1)]
    public class GroundedLocatableComponent : MapLocatableComponent
    {
        /// <summary>
        /// Set on the asset, so every locatable built from it shares this choice.
        /// </summary>
        public bool disableChasing = false;
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            MonoBehaviourSingleton<LocationMapService>.Instance.SetLocatableAuthority(mapLocatable, LocationAuthority.ForceFollow);

            // Needs a MapLocatableSmoothDampen on the locatable or its children; the first one
            // found is the one disabled.
            if(disableChasing)
                mapLocatable.GetComponentInChildren<MapLocatableSmoothDampen>().DisableChasing = true;
        }
    }
}
