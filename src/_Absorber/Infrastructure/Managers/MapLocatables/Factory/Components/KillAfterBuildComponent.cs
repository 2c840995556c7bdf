using System;
using _Absorber.Core;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components
{
    [AbsLog]
    [CreateAssetMenu(fileName = "KillAfterBuildComponent",
        menuName = "ScriptableObjects/Factory/KillAfterBuildComponent")]
    public class KillAfterBuildComponent : MapLocatableComponent
    {
        [SerializeField] private ushort killAfterBuildDelayMs = 100;

        public override void InitComponent(MapLocatableFactoryBlueprint blueprint,
            UniversalMapLocatable mapLocatable)
        {
            // Only the server destroys locatables; clients never subscribe.
            if (Unity.Netcode.NetworkManager.Singleton.IsServer == false)
                return;

            mapLocatable.OnFullyBuilt += () => { OnFullyBuiltAsync(mapLocatable).Forget(); };
        }

        private async UniTaskVoid OnFullyBuiltAsync(UniversalMapLocatable locatable)
        {
            // Waits for the coordinates to be set, ignoring altitude, before destroying. This wait
            // has no cancellation, so a locatable that never gets coordinates keeps it pending.
            await UniTask.WaitUntil(() => !locatable.MapCoords.IsDefaultNoAlt(), PlayerLoopTiming.Update);
            // better safe than sorry
            if (killAfterBuildDelayMs > 0) await UniTask.Delay(killAfterBuildDelayMs);

            // we are on server and SHOULD be able to do such things
            MonoBehaviourSingleton<MapLocatableManager>.Instance.DestroyMapLocatable(locatable);
        }

        #region LoggerEntity

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<KillAfterBuildComponent>());

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<KillAfterBuildComponent>());
        }

        #endregion
    }
}
