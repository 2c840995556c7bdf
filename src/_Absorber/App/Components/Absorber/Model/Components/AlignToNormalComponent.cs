/*
 * Gives every locatable built from this asset an AlignToNormal behaviour, using the serialized
 * speed factor. In headless runs nothing is created.
 */
using _Absorber.App.Components.Absorber.Model.Alignment;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine;

namespace _Absorber.App.Components.Absorber.Model.Components
{
    [CreateAssetMenu(fileName = "AlignToNormalComponent", menuName = "ScriptableObjects/Factory/Components/AlignToNormalComponent", order = 5)]
    public class AlignToNormalComponent : MapLocatableComponent
    {
        /// <summary>
        /// This value is passed unchanged to AlignToNormal; the default is 25.
        /// </summary>
        [SerializeField]
        private float speedFactor = 25;
        
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            if(PlatformUtils.IsRunningHeadless) return;

            var alignBehavior = new AlignToNormal(mapLocatable, this.speedFactor);
            mapLocatable.RegisterMapLocatableComponent(alignBehavior, false);
        }
    }
}
