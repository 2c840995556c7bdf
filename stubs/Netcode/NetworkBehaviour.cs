// Stand-in for Unity.Netcode.NetworkBehaviour (Netcode for GameObjects): a MonoBehaviour with network spawn/ownership callbacks
// and NetworkVariables; its RPC methods call __sendRpc first (the build's rewrite, stubs/Netcode/CodeGen), which sends them
// to the peers they target.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Unity.Netcode
{
    public abstract class NetworkBehaviour : MonoBehaviour
    {
        protected readonly List<NetworkVariableBase> NetworkVariableFields = new List<NetworkVariableBase>();

        private NetworkObject m_NetworkObject;
        private bool m_VariablesInitialized;
        private RpcTarget m_RpcTarget;

        public NetworkManager NetworkManager
        {
            get
            {
                var networkObject = NetworkObject;
                return networkObject != null ? networkObject.NetworkManager : NetworkManager.Singleton;
            }
        }

        public NetworkObject NetworkObject
        {
            get
            {
                if (m_NetworkObject == null)
                    m_NetworkObject = GetComponentInParent<NetworkObject>(true);
                return m_NetworkObject;
            }
        }

        public bool HasNetworkObject => NetworkObject != null;

        public RpcTarget RpcTarget => m_RpcTarget ??= new RpcTarget();

        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;

        public bool IsClient => NetworkManager != null && NetworkManager.IsClient;

        public bool IsHost => NetworkManager != null && NetworkManager.IsHost;

        public bool IsOwner => HasNetworkObject && NetworkObject.IsOwner;

        public bool IsOwnedByServer => HasNetworkObject && NetworkObject.IsOwnedByServer;

        public bool IsLocalPlayer => HasNetworkObject && NetworkObject.IsLocalPlayer;

        public bool IsSpawned => HasNetworkObject && NetworkObject.IsSpawned;

        /// <summary>
        /// This stub gives authority only to the server. Netcode in distributed-authority mode
        /// gives it to the object's owner instead.
        /// </summary>
        public bool HasAuthority => IsServer;

        public ulong OwnerClientId => HasNetworkObject ? NetworkObject.OwnerClientId : NetworkManager.ServerClientId;

        public ulong NetworkObjectId => HasNetworkObject ? NetworkObject.NetworkObjectId : 0;

        public ushort NetworkBehaviourId => HasNetworkObject ? NetworkObject.GetNetworkBehaviourOrderIndex(this) : (ushort)0;

        protected NetworkObject GetNetworkObject(ulong networkId) =>
            NetworkManager != null && NetworkManager.SpawnManager != null && NetworkManager.SpawnManager.SpawnedObjects.TryGetValue(networkId, out var networkObject)
                ? networkObject
                : null;

        public virtual void OnNetworkSpawn()
        {
        }

        public virtual void OnNetworkDespawn()
        {
        }

        protected virtual void OnNetworkPreSpawn(ref NetworkManager networkManager)
        {
        }

        protected virtual void OnNetworkPostSpawn()
        {
        }

        protected virtual void OnNetworkSessionSynchronized()
        {
        }

        protected virtual void OnInSceneObjectsSpawned()
        {
        }

        public virtual void OnGainedOwnership()
        {
        }

        public virtual void OnLostOwnership()
        {
        }

        protected virtual void OnOwnershipChanged(ulong previous, ulong current)
        {
        }

        public virtual void OnNetworkObjectParentChanged(NetworkObject parentNetworkObject)
        {
        }

        protected virtual void OnSynchronize<T>(ref BufferSerializer<T> serializer) where T : IReaderWriter
        {
        }

        public virtual void OnDestroy()
        {
            foreach (var variable in NetworkVariableFields)
                variable.Dispose();
        }

        /// <summary>What Netcode's code generator writes per class: registers the NetworkVariables (found by reflection here).</summary>
        protected virtual void __initializeVariables()
        {
            for (var type = GetType(); type != null && type != typeof(NetworkBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(NetworkVariableBase).IsAssignableFrom(field.FieldType))
                        continue;
                    if (field.GetValue(this) is not NetworkVariableBase variable || NetworkVariableFields.Contains(variable))
                        continue;
                    variable.Initialize(this);
                    __nameNetworkVariable(variable, field.Name);
                    NetworkVariableFields.Add(variable);
                }
            }
        }

        /// <summary>The prologue the build writes into each RPC method: true when the body is not to run here now.</summary>
        protected bool __sendRpc(string rpcName, object[] args) => NetworkManager.InterceptRpc(this, rpcName, args);

        internal List<NetworkVariableBase> Variables => NetworkVariableFields;

        protected virtual void __initializeRpcs()
        {
        }

        protected virtual string __getTypeName() => nameof(NetworkBehaviour);

        protected void __nameNetworkVariable(NetworkVariableBase variable, string varName) => variable.Name = varName;

        internal void InitializeVariables()
        {
            if (m_VariablesInitialized)
                return;
            m_VariablesInitialized = true;
            __initializeVariables();
            __initializeRpcs();
        }

        internal void InternalOnNetworkPreSpawn(NetworkManager networkManager)
        {
            InitializeVariables();
            OnNetworkPreSpawn(ref networkManager);
        }

        internal void InternalOnNetworkSpawn()
        {
            try
            {
                OnNetworkSpawn();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal void InternalOnNetworkPostSpawn()
        {
            try
            {
                OnNetworkPostSpawn();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal void InternalOnNetworkDespawn() => OnNetworkDespawn();

        internal void InternalOnOwnershipChanged(ulong previous, ulong current) => OnOwnershipChanged(previous, current);
    }
}
