/*
 * Keeps a server-owned, replicated map from each connected client id to the hash of the alignment
 * space that client is in. Every instance pushes the local hash from AlignmentAdjustmentManager on
 * spawn and whenever that manager reports a change. The host writes the map directly, other
 * clients go through a server RPC, and the server drops a client's entry when that client
 * disconnects. When the replicated map changes, the local client gets a UI event if its own entry
 * changed, and listeners of onMembershipUpdatedEvent are notified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.AlignmentAdjustment;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.Infrastructure.Managers.AlignmentAdjustment.Rooms
{
    [GenerateSerializationForGenericParameter(0)]
    [AbsLog]
    public class AlignmentSpaceMembershipManager :
        AbsorberNetworkSingleton<AlignmentSpaceMembershipManager>
    {
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<AlignmentSpaceMembershipManager>);
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<AlignmentSpaceMembershipManager>);
            }
        }

        public UnityEvent onMembershipUpdatedEvent = new UnityEvent();

        private NetworkDictionary<ulong, uint> _originDictionary;

        uint _lastHash;

        public override void Awake()
        {
            base.Awake();
            // Created in Awake, before network spawn, and disposed in OnDestroy.
            _originDictionary = new NetworkDictionary<ulong, uint>();
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();

            _originDictionary.OnDictionaryChanged += OnOriginDictionaryChanged;
            AlignmentAdjustmentManager.Instance.OnAlignmentSpaceDataUpdated += OnAlignmentSpaceDataUpdated;
            // Only the server writes the map, so only the server removes the entries of
            // disconnected clients.
            if (IsServer)
            {
                NetworkManager.OnClientDisconnectCallback += OnClientDisconnected;
            }
            // Publishes the current hash right away instead of waiting for the next change.
            OnAlignmentSpaceDataUpdated();
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();

            _originDictionary.OnDictionaryChanged -= OnOriginDictionaryChanged;
            AlignmentAdjustmentManager.Instance.OnAlignmentSpaceDataUpdated -= OnAlignmentSpaceDataUpdated;
            if (NetworkManager != null)
            {
                NetworkManager.OnClientDisconnectCallback -= OnClientDisconnected;
            }
        }

        private void OnClientDisconnected(ulong clientId)
        {
            if (_originDictionary.ContainsKey(clientId))
            {
                _originDictionary.Remove(clientId);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            _originDictionary.Dispose();
        }

        void OnAlignmentSpaceDataUpdated()
        {
            SetAlignmentSpaceHash(AlignmentAdjustmentManager.Instance.AlignmentSpaceHash);
        }

        public void SetAlignmentSpaceHash(uint alignmentSpaceHash)
        {
            // Only the log depends on a change; the hash is always sent, so repeated calls with
            // the same value still reach the server.
            if (alignmentSpaceHash != _lastHash)
            {
                Logger.Information(this, $"User joined AlignmentSpace {alignmentSpaceHash}");
                _lastHash = alignmentSpaceHash;
            }
            var clientId = NetworkManager.Singleton.LocalClientId;

            if (IsServer)
            {
                UpdateAlignmentSpaceHash_ServerLogic(clientId, alignmentSpaceHash);
            }
            else
            {
                // The server ignores the clientId argument and takes the sender id from the RPC
                // params, so a client can only set its own entry.
                UpdateAlignmentSpaceHash_ServerRpc(clientId, alignmentSpaceHash);
            }
        }


        [ServerRpc(RequireOwnership = false)]
        void UpdateAlignmentSpaceHash_ServerRpc(ulong clientId, uint alignmentSpaceHash, ServerRpcParams serverRpcParams = default)
        {
            UpdateAlignmentSpaceHash_ServerLogic(serverRpcParams.Receive.SenderClientId, alignmentSpaceHash);
        }

        private void UpdateAlignmentSpaceHash_ServerLogic(ulong clientId, uint alignmentSpaceHash)
        {
            // Adds the entry on a client's first report and overwrites it afterwards.
            if (!_originDictionary.ContainsKey(clientId))
            {
                _originDictionary.Add(clientId, alignmentSpaceHash);
                return;
            }
            _originDictionary[clientId] = alignmentSpaceHash;
        }

        public uint GetClientAlignmentSpace()
        {
            ulong clientId = NetworkManager.Singleton.LocalClientId;
            // Returns 0, the same value as an unassigned space, when this client has no entry yet.
            if (!_originDictionary.ContainsKey(clientId)) return 0;

            return _originDictionary[clientId];
        }

        public IEnumerable<ulong> GetClientsInAlignmentSpace(uint alignmentSpaceHash)
        {
            // The filter is lazy, so the map is read when the result is enumerated rather than
            // when this method is called.
            return _originDictionary.Keys.Where(k => _originDictionary[k] == alignmentSpaceHash);
        }

        void OnOriginDictionaryChanged(NetworkDictionaryEvent<ulong, uint> networkDictionaryEvent)
        {
            if (networkDictionaryEvent.Key == NetworkManager.Singleton.LocalClientId)
            {
                // The flag is true when the new value for this client is nonzero.
                AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.UserEnteredOrLeftAlignmentSpace, networkDictionaryEvent.Value != 0);
            }

            onMembershipUpdatedEvent?.Invoke();
        }
    }
}
