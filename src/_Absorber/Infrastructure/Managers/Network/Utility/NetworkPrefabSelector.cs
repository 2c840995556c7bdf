/*
 * Instantiates one of two prefabs as a child on network spawn: the UI prefab when the application
 * mode has the Standard flag, otherwise the XR prefab. When marked as a network prefab, only the
 * server creates the child, spawns its NetworkObject and later despawns it. Otherwise every peer
 * makes and destroys its own local copy.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.Utils;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.Network.Utility
{
    [AbsLog]
    public class NetworkPrefabSelector : AbsNetworkBehaviour
    {
        [SerializeField] private GameObject xrPrefab;
        [SerializeField] private GameObject uiPrefab;

        [SerializeField] private bool isNetworkPrefab;

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<NetworkPrefabSelector>());

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs at the start of each play session and replaces an already-created lazy logger, so a
        /// logger from an earlier session is not reused.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => ZLog.GetLogger<NetworkPrefabSelector>());
        }

        GameObject _instance;

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            // Clients skip network prefabs, so they get the server's spawned copy instead of
            // making a duplicate.
            if(!IsServer && isNetworkPrefab)
                return;

            var selectedPrefab = ApplicationSettingsManager.Instance.ApplicationMode.HasFlag(
                Core.Config.ApplicationMode.Standard)
                ? uiPrefab
                : xrPrefab;

            _instance = Instantiate(selectedPrefab, transform);
            if(!isNetworkPrefab) return;
            _instance.GetComponent<NetworkObject>().Spawn();
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            if (_instance == null)
                return;
            
            if(!IsServer && isNetworkPrefab)
                return;
            
            // If this is a network prefab, the server has spawned it and despawns it here
            if (isNetworkPrefab)
            {
                // Passing true destroys the instance as well as despawning it on all peers.
                _instance.GetComponent<NetworkObject>().Despawn(true);
                return;
            }
            
            // Destroy this, only if it's not a network prefab
            Destroy(_instance);
        }
    }
}
