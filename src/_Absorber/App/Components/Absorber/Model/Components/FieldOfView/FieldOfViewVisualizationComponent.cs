/*
 * On the server, lets only one field-of-view visualization exist at a time. The first locatable
 * built with this component instantiates the prefab, spawns it on the network if it carries a
 * NetworkObject, and hands it the locatable and the distance limits. A static flag then blocks
 * other visualizations until that locatable is killed. Any locatable initialized while the flag is
 * set is destroyed shortly after it finishes building. Clients return immediately.
 */
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network;
using Cysharp.Threading.Tasks;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.App.Components.Absorber.Model.Components.FieldOfView
{
    [CreateAssetMenu(fileName = "FieldOfViewVisualization",
        menuName = "ScriptableObjects/Factory/Components/FieldOfViewVisualizationComponent")]
    public class FieldOfViewVisualizationComponent : MapLocatableComponent
    {
        public GameObject prefab;
        public int maxDistance = 5000;
        public int minDistance = 10;

        /// <summary>
        /// Static, so it is shared by every asset of this type and not just this one. Only
        /// MapLocatable_OnKill clears it.
        /// </summary>
        private static bool _activeMutex;

        public override void InitComponent(MapLocatableFactoryBlueprint blueprint,
            UniversalMapLocatable mapLocatable)
        {
            if (!NetworkManager.Singleton.IsServer)
                return;

            if (_activeMutex)
            {
                mapLocatable.OnFullyBuilt += () =>
                {
                    // The destroy waits until the server tick number differs from the one captured
                    // here, so it never happens within the tick the build finished in. The wait is
                    // cancelled if the locatable is destroyed first.
                    async UniTaskVoid Delay()
                    {
                        var tick = NetworkManager.Singleton.NetworkTickSystem.ServerTime.Tick;
                        await UniTask.WaitUntil(() => tick != NetworkManager.Singleton.NetworkTickSystem.ServerTime.Tick,
                            PlayerLoopTiming.Update, mapLocatable.destroyCancellationToken);
                        
                        MapLocatableManager.Instance.DestroyMapLocatable(mapLocatable);
                    }

                    Delay().Forget();
                };

                return;
            }

            var instance = Instantiate(prefab);
            if (instance.TryGetComponent(out NetworkObject netInstance))
            {
                netInstance.Spawn();
            }

            _activeMutex = true;
            mapLocatable.OnKill += MapLocatable_OnKill;
            instance.GetComponent<FieldOfViewVisualizationNetworkContainer>().Init(mapLocatable, maxDistance, minDistance);
        }

        private static void MapLocatable_OnKill(_Absorber.Core.ObjectPool.Abstract.IKillable owner)
        {
            _activeMutex = false;
        }
    }
}
