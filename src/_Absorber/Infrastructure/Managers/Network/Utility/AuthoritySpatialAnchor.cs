/*
 * Holds a replicated spatial anchor identifier, along with server RPCs that let any client take
 * ownership of the object or hand it back. Only the current owner can change the identifier; the
 * write happens on the server, which then replicates it.
 */
using System;
using System.Runtime.CompilerServices;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.Network.Utility
{
    [AbsLog]
    public class AuthoritySpatialAnchor : AbsorberNetworkSingleton<AuthoritySpatialAnchor>
    {
        [NonSerialized]
        public NetworkVariable<FixedString64Bytes> anchorIdentifier;

        public override void Awake()
        {
            base.Awake();
            // Fixed 64-byte string capacity, created in Awake so the variable exists before spawn.
            anchorIdentifier = new NetworkVariable<FixedString64Bytes>();
        }

        public void ReturnOwnershipToServer()
        {
            ReturnOwnership_ServerRPC();
        }

        /// <summary>
        /// RequireOwnership = false lets any client send this RPC, and the spawn check skips the
        /// ownership change on an object that is no longer spawned.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        void ReturnOwnership_ServerRPC()
        {
            if (!NetworkObject.IsSpawned) return;
            NetworkObject.ChangeOwnership(NetworkManager.ServerClientId);
            LockOwnership();
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            LockOwnership();
        }

        public override void OnNetworkDespawn()
        {
            ReturnOwnership_ServerRPC();
            base.OnNetworkDespawn();
        }

        void LockOwnership()
        {
            if (Application.isEditor) return;
        }

        /// <summary>
        /// Any client may call this; ownership goes to the sender id that Netcode fills into the
        /// receive parameters.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        void ChangeOwnership_ServerRPC(ServerRpcParams param = default)
        {
            NetworkObject.ChangeOwnership(param.Receive.SenderClientId);
        }

        public void SetIdentifier(string value)
        {
            // Non-owners are ignored silently, because the RPC below keeps the default ownership
            // requirement and must be sent by the owner.
            if (IsOwner) SetIdentifier_ServerRPC(value);
        }

        [ServerRpc]
        void SetIdentifier_ServerRPC(string value)
        {
            // The string is converted to FixedString64Bytes before being stored and replicated.
            anchorIdentifier.Value = value;
            Logger.Debug(this, $"{value} is New Anchor ID");
        }

        #region Logger

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>((() => ZLog.GetLogger<AuthoritySpatialAnchor>()));
            }
        }

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new((() => ZLog.GetLogger<AuthoritySpatialAnchor>()));

        #endregion
    }
}
