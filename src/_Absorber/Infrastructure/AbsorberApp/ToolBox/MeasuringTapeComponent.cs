/*
 * Builds a tool where a locatable lands and then removes the locatable, working only on the
 * server. InitComponent waits for the locatable to get map coordinates and asks the factory bridge
 * to build a tool there. It then stores the locatable in a dictionary keyed by its instance ID,
 * hides its model and sends a client RPC. That RPC makes each client and the host call a server
 * RPC, which looks the ID up, destroys the locatable and drops the entry.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using UnityEngine;
using ZLogger;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.AbsorberApp.ToolBox {
    [AbsLog("")]
    [CreateAssetMenu(fileName = "MeasuringTape", menuName = "ScriptableObjects/Components/MeasuringTape")]
    public class MeasuringTapeComponent : MapLocatableComponent {
        /// <summary>
        /// Milliseconds to wait for coordinates; the default 5000 gives five seconds.
        /// </summary>
        [SerializeField] private float timeout = 5000;
        public override async void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable) {
            if (!NetworkManager.Singleton.IsServer) return;
            var tokenSource = new CancellationTokenSource();
            // On timeout the token source is cancelled instead of an exception being thrown, so
            // the cancellation check below is how a timeout is detected.
            await UniTask.WaitUntil(() => !mapLocatable.MapCoords.IsDefault(), cancellationToken: tokenSource.Token).TimeoutWithoutException(TimeSpan.FromMilliseconds(timeout), taskCancellationTokenSource: tokenSource).AsTask();

            // No coordinates arrived in time: nothing is built and the locatable is left as it is.
            if(tokenSource.IsCancellationRequested) return;
            MapLocatableFactoryNetworkBridge.Instance.BuildTool_ServerRpc(mapLocatable.MapCoords.ToNetworkLocation());
            var id = new ToolID(mapLocatable.GetInstanceID());
            _toolsToBeDestroyed.Add(id, mapLocatable);
            mapLocatable.RenderModel?.gameObject.SetActive(false);
            DestroyTool_ClientRPC(id);
        }

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<MeasuringTapeComponent>);
        private static ILogger Logger => _loggerLazy.Value;
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod() {
            // Runs when play mode starts; replacing a Lazy that was already used makes the next
            // log call fetch a fresh logger instead of keeping one from an earlier session.
            if (_loggerLazy.IsValueCreated) {
                _loggerLazy = new(ZLog.GetLogger<MeasuringTapeComponent>);
            }
        }
        
        private Dictionary<ToolID, UniversalMapLocatable> _toolsToBeDestroyed = new Dictionary<ToolID, UniversalMapLocatable>();
        
        readonly record struct ToolID(int ID);
        
        [Rpc(SendTo.Server, Delivery = RpcDelivery.Reliable, RequireOwnership = false)]
        private void DestroyTool_ServerRPC(ToolID instanceID) {
            // The first call for an ID destroys the locatable and removes the ID. Any later call
            // for the same ID, such as one from a second client, finds no entry and only logs the
            // warning.
            if (_toolsToBeDestroyed.TryGetValue(instanceID, out var mapLocatable)) {
                MapLocatableManager.Instance.DestroyMapLocatable(mapLocatable);
                _toolsToBeDestroyed.Remove(instanceID);
                return;
            }   
            Logger.ZLogWarning($"Tried to destroy a tool but the tool wasn't in the dict");
        }

        [Rpc(SendTo.ClientsAndHost, Delivery = RpcDelivery.Reliable, RequireOwnership = false)]
        private void DestroyTool_ClientRPC(ToolID instanceID) {
            DestroyTool_ServerRPC(instanceID);
        }
    }
}
