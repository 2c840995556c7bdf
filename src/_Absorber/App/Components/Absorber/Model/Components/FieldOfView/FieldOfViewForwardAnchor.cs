/*
 * Factory component whose InitComponent does nothing, so including it in a blueprint performs no
 * setup on the map locatable when that locatable is built.
 */
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine;

namespace _Absorber.App.Components.Absorber.Model.Components.FieldOfView
{
    [CreateAssetMenu(fileName = "newFieldOfViewForwardAnchor",
        menuName = "ScriptableObjects/Factory/Components/FieldOfViewForwardAnchorComponent")]
    public class FieldOfViewForwardAnchor : MapLocatableComponent
    {
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
        }
    }
}
