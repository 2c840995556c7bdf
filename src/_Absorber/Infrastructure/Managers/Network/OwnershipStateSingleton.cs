/*
 * Keeps a replicated list of client-to-object ownership pairs so every peer can tell whether a
 * client holds any object. Only the server adds or removes pairs. Each list change reaches every
 * peer through OnOwnershipListUpdated, which raises OnOwnershipUpdated with the affected client id
 * and whether that client still holds anything. On the server, the connect and disconnect
 * callbacks both clear all pairs of the client involved, so a client starts and ends a session
 * holding nothing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Privileges;
using _Absorber.Core.Network;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.Network
{
    [AbsLog]
    public class OwnershipStateSingleton : AbsorberNetworkSingleton<OwnershipStateSingleton>
    {
        private const RoleFlag CanInteract = RoleFlag.EditMode;

        /// <summary>
        /// Subscribers receive the client id from the changed entry and the result of
        /// DoesClientHaveSomeOwnership, checked after the change.
        /// </summary>
        public Action<ulong, bool> OnOwnershipUpdated;

        /// <summary>
        /// Created in Awake and kept out of Unity serialization, so the list exists before
        /// OnNetworkSpawn subscribes to it.
        /// </summary>
        [NonSerialized] private NetworkList<OwnershipState> _ownershipStates;
        /// <summary>
        /// False whenever the object is not spawned, without touching the list.
        /// </summary>
        public bool HasSomeOwnership => IsSpawned && DoesClientHaveSomeOwnership(NetworkManager.Singleton.LocalClientId);

        public override void Awake()
        {
            base.Awake();
            _ownershipStates = new NetworkList<OwnershipState>();
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();

            _ownershipStates.OnListChanged += OnOwnershipListUpdated;

            // Clients only listen for list changes; the connection callbacks are hooked and
            // unhooked on the server alone.
            if (!IsServer) return;

            NetworkManager.Singleton.OnClientConnectedCallback += Singleton_OnClientConnectedCallback;
            AbsorberNetworkManager.Instance.onClientDisconnectCallback.AddListener(Singleton_OnClientConnectedCallback);
        }

        void OnOwnershipListUpdated(NetworkListEvent<OwnershipState> changeEvent)
        {
            ulong clientID = changeEvent.Value.clientId;
            bool hasSeat = DoesClientHaveSomeOwnership(clientID);
            OnOwnershipUpdated?.Invoke(clientID, hasSeat);
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            if (!IsServer) return;
            NetworkManager.Singleton.OnClientConnectedCallback -= Singleton_OnClientConnectedCallback;
            AbsorberNetworkManager.Instance.onClientDisconnectCallback.RemoveListener(Singleton_OnClientConnectedCallback);
        }

        void Singleton_OnClientConnectedCallback(ulong obj)
        {
            // This is an evil hack to workaround unity not putting the client ID in the OnClientDisconnectCallback
            if (obj != 0)
            {
                // Id 0 is the server's client id in Netcode, so the host's pairs are kept; any
                // other client is cleared on both connect and disconnect.
                RemoveAllOwnership(obj);
            }
        }

        /// <summary>
        /// Linear scan over all pairs that returns true on the first pair for this client.
        /// </summary>
        public bool DoesClientHaveSomeOwnership(ulong clientId)
        {
            foreach (OwnershipState item in _ownershipStates)
            {
                if (clientId == item.clientId)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsClientSpectator(ulong clientId)
        {
            // A spectator is any client for whom the privileges lookup of EditMode returns false.
            return !AbsorberNetworkManager.Instance.Privileges.HasPrivilege(clientId, CanInteract);
        }

        public void AddSomeOwnership(ulong id, NetworkObject obj)
        {
            if (!IsServer)
            {
                Logger.Error(this, "Attempted to perform server only ownership management as client!");
                return;
            }

            var entry = new OwnershipState
            {
                clientId = id,
                networkObject = obj,
            };

            // Equality compares both client id and object, so one client may own several objects,
            // but a repeated pair is rejected and logged.
            if (_ownershipStates.Contains(entry))
            {
                Logger.Error(this, "Cannot Enter the same object multiple times to the NetworkedList");
                return;
            }

            _ownershipStates.Add(entry);
        }

        public void RemoveSomeOwnership(ulong id, NetworkObject obj)
        {
            if (!IsServer)
            {
                Logger.Error(this, "Attempted to perform server only ownership management as client!");
                return;
            }

            // Removes only the exact client and object pair; the list is unchanged if no such pair
            // exists.
            _ownershipStates.Remove(new OwnershipState() { clientId = id, networkObject = obj });
        }

        public void RemoveAllOwnership(ulong id)
        {
            // Matches are gathered first and removed afterwards, because removing from the list
            // while enumerating it would break the enumeration. With pairs (3,A), (4,B) and (3,C),
            // id 3 removes two pairs and raises two change events.
            var toRemove = new List<OwnershipState>();
            foreach (OwnershipState item in _ownershipStates)
            {
                if (item.clientId == id)
                {
                    toRemove.Add(item);
                }
            }

            foreach (OwnershipState item in toRemove)
            {
                _ownershipStates.Remove(item);
            }
        }

        /// <summary>
        /// Same two-pass removal, keyed on the object: every client's pair that references obj is
        /// dropped.
        /// </summary>
        public void RemoveAllOwnership(NetworkObjectReference obj)
        {
            var toRemove = new List<OwnershipState>();

            foreach (OwnershipState item in _ownershipStates)
            {
                NetworkObjectReference v = item.networkObject;
                if (v.Equals(obj))
                {
                    toRemove.Add(item);
                }
            }

            foreach (OwnershipState item in toRemove)
            {
                _ownershipStates.Remove(item);
            }
        }

        struct OwnershipState : INetworkSerializable, IEquatable<OwnershipState>, IEquatable<ulong>
        {
            public ulong clientId;
            public NetworkObjectReference networkObject;

            public bool Equals(OwnershipState other) =>
                clientId == other.clientId &&
                networkObject.Equals(other.networkObject);
            /// <summary>
            /// Compares the client id alone and ignores the object.
            /// </summary>
            public bool Equals(ulong other) =>
                clientId == other;

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                // Field order here defines the wire format, so reads and writes must keep the same
                // sequence.
                serializer.SerializeValue(ref clientId);
                serializer.SerializeValue(ref networkObject);
            }
        }

        #region Logger

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>((() => ZLog.GetLogger<OwnershipStateSingleton>()));
            }
        }

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new((() => ZLog.GetLogger<OwnershipStateSingleton>()));

        #endregion
    }
}
