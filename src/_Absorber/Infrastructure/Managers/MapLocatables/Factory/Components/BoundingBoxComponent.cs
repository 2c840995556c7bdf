/*
 * Gives each locatable a bounding box object taken from a per-asset pool. The box is released back
 * to the pool when the locatable is killed, initialised against that locatable, and registered as
 * one of its components.
 */
using _Absorber.Core.ObjectPool;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components
{
    [CreateAssetMenu(fileName = "BoundingBox", menuName = "ScriptableObjects/Factory/DeviceComponents/BoundingBox", order = 1)]
    public class BoundingBoxComponent : MapLocatableComponent
    {
        [SerializeField] private GameObject boundingBoxPrefab;
        private KillableComponentPool<LocatableBoundingBox> _boxPool;

        public void Awake()
        {
            // The pool pre-creates 50 boxes. It is built in Awake or in the first InitComponent,
            // whichever runs first, and ??= keeps one pool for the whole asset.
            _boxPool ??=
                new KillableComponentPool<LocatableBoundingBox>(50, boundingBoxPrefab);
        }
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint,
            UniversalMapLocatable universalMapLocatable)
        {
            _boxPool ??=
                new KillableComponentPool<LocatableBoundingBox>(50, boundingBoxPrefab);
            var box = _boxPool.GetWithReleaseOnKill(universalMapLocatable);
            box.InitBoundingBox(universalMapLocatable);
            universalMapLocatable.RegisterMapLocatableComponent(box);
        }
    }
}
