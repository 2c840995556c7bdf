/*
 * Returns a pooled network locatable to its prefab state after it despawns. Awake records the
 * MonoBehaviours and child objects present at that moment, recursively. On despawn the locatable's
 * metadata, render model and device message containers are cleared at once. After a yield to
 * PostLateUpdate, every MonoBehaviour and child not in the record is destroyed. A new spawn
 * cancels any cleanup still waiting, by cancelling and replacing the token source.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.Utils;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Pooling
{
    [RequireComponent(typeof(UniversalMapLocatable))]
    [AbsLog]
    public class NetworkMapLocatablePooledElement : AbsNetworkBehaviour
    {
        private UniversalMapLocatable _locatable;
        private CancellationTokenSource _cts;
        /// <summary>
        /// Recorded in Awake, so anything present at Awake is kept on every later despawn.
        /// </summary>
        private PrefabSnapshot _snapshot;

        #region MonoBehav

        private void Awake()
        {
            _cts = new CancellationTokenSource();
            _locatable = GetComponent<UniversalMapLocatable>();
            _snapshot = new PrefabSnapshot(gameObject);
        }

        #endregion

        #region Network Code

        public override void OnNetworkSpawn()
        {
            // Cancelling stops a cleanup still pending from a despawn just before this spawn, so
            // it cannot strip parts added for the new life. The fresh source keeps the next
            // cleanup from being cancelled at once.
            _cts.Cancel();
            _cts = new CancellationTokenSource();

            base.OnNetworkSpawn();
        }

        public override void OnNetworkDespawn()
        {
            // End events, save some data, anything that needs to be done when synchronization is stopped
            base.OnNetworkDespawn();
            // Fire-and-forget with the current token, so a respawn before PostLateUpdate cancels
            // it.
            CleanLocatable(_cts.Token).Forget();
        }

        private async UniTaskVoid CleanLocatable(CancellationToken token)
        {
            // These fields are cleared at once, before the wait, so nothing reads stale data
            // during the frame of the despawn.
            _locatable.metadata.Clear();
            _locatable.RenderModel = null;
            if (_locatable is Devices.Universal.UniversalDevice device)
                device.MessageContainers.Clear();

            // If the token is cancelled here, the snapshot cleanup does not run.
            await UniTask.Yield(PlayerLoopTiming.PostLateUpdate, token);

            _snapshot.CleanObj();
        }

        #endregion

        #region Snapshot

        /// <summary>
        ///     Вспомогательный класс: запоминает компоненты и дочерние объекты,
        ///     которые уже были у префаба в редакторе. После Despawn удаляет
        ///     только то, что было добавлено динамически.
        /// </summary>
        private class PrefabSnapshot
        {
            private readonly GameObject _prefab;

            /// <summary>
            /// Components are matched by object identity, so a component that is destroyed and
            /// re-added counts as new and is removed.
            /// </summary>
            private readonly HashSet<int>
                _behaviourHash = new(); // в префабе <MonoBehaviour> Instance Ids only, not Hash

            private readonly HashSet<int> _childHash = new();

            private readonly List<PrefabSnapshot> _childSnaps = new(); // рекурсивные снимки детей

            public PrefabSnapshot(GameObject target)
            {
                // A null target gives an empty snapshot whose CleanObj does nothing.
                if (target == null) return;
                _prefab = target;

                // components
                foreach (var c in _prefab.GetComponents<MonoBehaviour>())
                    _behaviourHash.Add(c.GetHashCode()); // в префабе <MonoBehaviour> Instance Ids only, not Hash

                // children
                for (var i = 0; i < _prefab.transform.childCount; i++)
                {
                    var child = _prefab.transform.GetChild(i);
                    _childHash.Add(child.GetHashCode());
                    // One nested snapshot per original child, so cleanup covers the whole
                    // hierarchy recorded at Awake.
                    _childSnaps.Add(new PrefabSnapshot(child.gameObject));
                }
            }

            public void CleanObj()
            {
                if (_prefab == null) return;
                try
                {
                    // 1. компоненты – удаляем лишние
                    var comps = _prefab.GetComponents<MonoBehaviour>();
                    // Only MonoBehaviours are checked; other component types added at runtime stay
                    // on the object.
                    for (var i = 0; i < comps.Length; i++)
                        if (!ContainsBehaviour(comps[i]))
                            Destroy(comps[i]);

                    // 2. дочерние объекты – удаляем лишние, рекурсивно вычищаем «оставшихся»
                    for (var i = _prefab.transform.childCount - 1; i >= 0; i--)
                    {
                        var child = _prefab.transform.GetChild(i);
                        if (!ContainsChild(child))
                        {
                            child.parent = null; // чтобы Destroy сразу вышел из иерархии
                            Destroy(child.gameObject);
                        }
                    }

                    // у тех, кого оставили – проверяем свои компоненты и детей
                    foreach (var snap in _childSnaps) snap.CleanObj();
                }
                catch (Exception e)
                {
                    // An exception is logged and ends cleanup for this level and the levels below
                    // it.
                    Logger.ZLogError($"Critical error {e}!");
                }
            }

            private bool ContainsBehaviour(MonoBehaviour b)
            {
                return _behaviourHash
                    .Contains(b
                        .GetHashCode()); // в префабе <MonoBehaviour> Instance Ids only, not Hash
            }

            private bool ContainsChild(Transform t)
            {
                return _childHash
                    .Contains(t
                        .GetHashCode());
            }
        }

        #endregion

        #region LoggerEntity

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<NetworkMapLocatablePooledElement>());

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Replaces a logger cached by an earlier play session, because static fields can outlive
        /// the session when domain reload is off.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<NetworkMapLocatablePooledElement>());
        }

        #endregion
    }
}
