/*
 * Puts one instance of a prefab under each map locatable's render container. The instance is
 * either created directly or borrowed from a pool stored on this asset. Because the pool is a
 * field of the asset, every locatable initialized through the same asset draws from the same pool.
 * On kill, a pooled instance has its transform reset and is returned to the pool.
 */
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.ObjectPool.Abstract;
using UnityEngine;

namespace _Absorber.App.MapLocatables.Components
{
    /// <summary>
    /// This component spawns an instance of the provided prefab as a child of the map locatable's renderContainer
    /// </summary>
    [CreateAssetMenu( menuName = "ScriptableObjects/Factory/Components/ExtraRenderComponent",
        fileName = "ExtraRenderComponent" )]
    [AbsLog()]
    public class ExtraRenderComponent : MapLocatableComponent
    {
        [SerializeField] private GameObject extraRenderPrefab;
        /// <summary>
        /// When false, instances are plain Instantiate calls and are never returned to a pool.
        /// </summary>
        [SerializeField] private bool usePool;
        /// <summary>
        /// Created lazily on first pooled use with an initial size of 10.
        /// </summary>
        private MonoBehaviourPool _renderPool;

        public override void InitComponent( MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable )
        {
            if ( !usePool )
            {
                // Passing false keeps the prefab's local transform relative to the render
                // container.
                var instance = Instantiate( extraRenderPrefab, mapLocatable.RenderContainer.transform, false );
                return;
            }

            if ( _renderPool == null )
            {
                _renderPool = new MonoBehaviourPool( 10, extraRenderPrefab, null, "Pool Object", true );
            }

            var inst = _renderPool.Get();
            // Again false, so the pooled object is positioned in the container's local space.
            inst.transform.SetParent(mapLocatable.RenderContainer.transform, false);
            mapLocatable.OnKill += ( x ) =>
            {
                // Unparenting and resetting position, rotation and scale hands the pool a neutral
                // object, so the next Get doesn't inherit this locatable's placement.
                inst.transform.parent = null;
                inst.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
                inst.transform.localScale = Vector3.one;
                _renderPool.Release(inst);
            };
        }
    }
}
