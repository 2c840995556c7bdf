/*
 * Keeps, on the server, only the newest locatable created from each blueprint. Registering a
 * locatable schedules destruction of the previous live one for the same blueprint, then records
 * the new one.
 */
using System.Collections.Generic;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Cysharp.Threading.Tasks;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components
{
    [CreateAssetMenu(fileName = "UniqueLocatableComponent", menuName = "ScriptableObjects/Factory/Components/UniqueLocatableComponent")]
    public class UniqueLocatableComponent : MapLocatableComponent
    {
        /// <summary>
        /// Held per asset instance and keyed by blueprint. Entries are overwritten, never removed,
        /// and a destroyed old entry fails the Unity null check and is skipped.
        /// </summary>
        private readonly Dictionary<MapLocatableFactoryBlueprint, UniversalMapLocatable> _activeUniques = new();

        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable) {
            if (NetworkManager.Singleton == null || !NetworkManager.Singleton.IsServer) {
                return;
            }
            if (_activeUniques.TryGetValue(blueprint, out var oldMapLocatable) && oldMapLocatable != null) {
                CleanupOldOwner(oldMapLocatable).Forget();
            }
            _activeUniques[blueprint] = mapLocatable;
        }

        private static async UniTaskVoid CleanupOldOwner(UniversalMapLocatable locatable) {
            // Destruction waits four frames, so the old and new locatables briefly exist together.
            await UniTask.DelayFrame(4);
            MonoBehaviourSingleton<MapLocatableManager>.Instance.DestroyMapLocatable(locatable);
        }
    }
}
