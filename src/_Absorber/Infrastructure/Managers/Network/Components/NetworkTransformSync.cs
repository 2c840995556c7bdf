/*
 * On the server, pushes the NetworkTransform's current local position, rotation and scale at
 * points where clients may hold stale state. This happens 1 to 5 seconds after each client
 * connects, five frames after the server regains ownership when enabled, and on demand.
 * OnNetworkSpawn must run first: it fetches the NetworkTransform, switches it to local space and,
 * on the server, subscribes to client connections. OnNetworkDespawn unsubscribes and clears the
 * reference. Clients calling ForceTransformUpdate have the server do the same through an RPC.
 */
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.Network.Components
{
    [AbsLog]
    public class NetworkTransformSync : NetworkBehaviour
    {
        [SerializeField] private bool updateOnServerReturn;
        private NetworkTransform networkTransform;
        /// <summary>
        /// True only on the server after subscribing; it guards unsubscribing and the ownership
        /// resync.
        /// </summary>
        private bool _subbed;

        private static Lazy<ILogger> _loggerLazy =
            new(ZLog.GetLogger<NetworkTransformSync>);

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<NetworkTransformSync>);
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            networkTransform = GetComponent<NetworkTransform>();

            if (IsServer)
            {
                NetworkManager.Singleton.OnClientConnectedCallback += Singleton_OnClientConnectedCallback;
                networkTransform.InLocalSpace = true;
                _subbed = true;
            }
        }

        public override void OnGainedOwnership()
        {
            base.OnGainedOwnership();
            networkTransform.InLocalSpace = true;
            if (IsServer && updateOnServerReturn && _subbed)
                UniTask.Void(async () =>
                {
                    // A fixed delay of five frames before sending the ownership-return state.
                    await UniTask.DelayFrame(5);
                    networkTransform.SetState(transform.localPosition, transform.localRotation, transform.localScale, false);
                });
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            if (_subbed)
                NetworkManager.Singleton.OnClientConnectedCallback -= Singleton_OnClientConnectedCallback;
            networkTransform = null;
        }

        private void Singleton_OnClientConnectedCallback(ulong obj)
        {
            // Unity's overloaded equality is true once the component is destroyed while still
            // subscribed.
            if (this == null)
                return;
            // The token is cancelled when this object is destroyed, which ends the pending delay.
            StartInitialSync(this.GetCancellationTokenOnDestroy()).Forget();
        }

        private async UniTaskVoid StartInitialSync(CancellationToken token)
        {
            // A roll of 2.5 gives 2500 ms. Unscaled time means a change to timeScale does not
            // stretch the wait. The random spread staggers syncs when many objects respond to the
            // same connection.
            await UniTask.Delay((int)(1000 * UnityEngine.Random.Range(1f, 5f)), ignoreTimeScale: true,
                delayTiming: PlayerLoopTiming.EarlyUpdate, cancellationToken: token);
            // Uses null-conditional access because despawn may have cleared the reference during
            // the wait.
            networkTransform?.SetState(transform.localPosition, transform.localRotation, transform.localScale, false);
        }

        /// <summary>
        ///     Forces the server to broadcast the current values in NetworkTransform.
        ///     <c>Note:</c> Should be call on the server as clients are given ownership of the network object.
        /// </summary>
        public void ForceTransformUpdate()
        {
            // Needs networkTransform, which is set only after spawning; before that this line
            // throws.
            Logger.Debug(this, networkTransform.GetSpaceRelativePosition().ToString());
            if (!IsServer)
            {   
                ForceTransformUpdate_ServerRpc();
                return;
            }

            networkTransform.SetState(transform.localPosition, transform.localRotation, transform.localScale, false);
            Logger.Debug(this, "Forced sync from server");
        }

        /// <summary>
        /// With ownership not required, any client can ask the server to resync.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void ForceTransformUpdate_ServerRpc()
        {
            networkTransform.SetState(transform.localPosition, transform.localRotation, transform.localScale, false);
            Logger.Debug(this, $"Server forced sync: {transform.localPosition}");
        }
    }
}
