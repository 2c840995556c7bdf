/*
 * Puts a UI prefab under the UI container of each map locatable built with this component. It
 * either creates a fresh instance every time or takes one from a KillableComponentControllerPool
 * shared by all locatables built from this asset. The pool is created in Awake when usePool is
 * set, InitComponent retries if it is still missing, and OnDestroy disposes and clears it. Pool
 * creation is refused outside play mode; in that case InitComponent logs an error and attaches
 * nothing.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine;

namespace _Absorber.App.Components.Absorber.Model.Components
{
    [CreateAssetMenu(fileName = "SimpleUIComponent",
        menuName = "ScriptableObjects/Factory/Components/SimpleUIComponent", order = 1)]
    [AbsLog("Red")]
    public class SimpleUIComponent : MapLocatableComponent
    {
        [Header("Simply Creates and Attached the UI prefab to the UIContainer")] [SerializeField]
        private GameObject prefabToAttach;

        [Header("Use the KillablePool for this?")] [SerializeField]
        private bool usePool;

        /// <summary>
        /// Initial pool size passed to KillableComponentControllerPool. It is only read when
        /// usePool is true.
        /// </summary>
        [SerializeField] [Tooltip("Prefab MUST be configured to use the killable pool system")]
        private int prewarmAmount;

        private KillableComponentControllerPool _prefabPool = null;


        private void Awake()
        {
            if (!usePool) return;

            InitPool();
        }

        private void OnDestroy()
        {
            _prefabPool?.Dispose();
            _prefabPool = null;
        }

        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            if (!usePool)
            {
                // Without a pool, each call instantiates a new copy directly in the UI container's
                // local space, and nothing here tracks or destroys it.
                var go = Instantiate(prefabToAttach, mapLocatable.UIContainer.transform);
                return;
            }

            InitPool();

            if (_prefabPool == null)
            {
                Logger.Error(this, $"Could not setup pool from component {name}");
                return;
            }

            var poolObject = _prefabPool.Get(mapLocatable);
            // SetParent keeps the pooled object's world position, unlike the pool-free path, which
            // keeps the prefab's local values.
            poolObject.transform.SetParent(mapLocatable.UIContainer.transform);
        }

        private void InitPool()
        {
            // Returns early if a pool already exists, which makes the repeated calls from Awake
            // and InitComponent harmless. It also returns early outside play mode.
            if (_prefabPool != null || !Application.isPlaying)
            {
                return;
            }

            if (_prefabPool == null)
            {
                _prefabPool = new KillableComponentControllerPool(prewarmAmount, prefabToAttach,
                    parent: null, prefabToAttach.name);
            }
        }

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<SimpleUIComponent>());

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod() => UpdateLogger();

        private static void UpdateLogger()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<SimpleUIComponent>());
        }
    }
}
