/*
 * Keeps a map locatable's location and authority in LocationMapService the same on every peer.
 * Each frame the owning peer reads both values from the service and writes any change into
 * LocationMapServiceSyncManager under this instance. Non-owners read that shared entry, either
 * when the manager calls PerformSync or in their own per-frame pass, and copy it into their local
 * service. Setup waits for the scene and the service, and only the server creates the entry.
 * Despawn cancels the loop and removes the entry, and returning ownership sends one final position
 * to the server.
 */
using System;
using System.Threading;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Network.Utils;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.Network.Utility;
using _Absorber.Infrastructure.Managers.Scenes;
using Cysharp.Threading.Tasks;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.Network.MapLocatable
{
    /// <summary>
    /// Order 100 makes Unity call this component's event functions after those of components with a
    /// lower order, such as the default zero.
    /// </summary>
    [DefaultExecutionOrder(100)]
    public class LocationMapServiceSync : SerializedNetworkBehaviour
    {
        private UniversalMapLocatable _owner;

        private NetworkObjectOwnershipManager _ownershipManager;
        private LocationAuthority _defaultAuth;
        private NetworkLocation _lastLoc;
        /// <summary>
        /// _prevOwnerData holds the previous frame's reading only so OwnerLogic can tell whether
        /// anything changed. _localOwnerData is what the owner last read or registered.
        /// </summary>
        private MapLocatableNetworkData _prevOwnerData, _localOwnerData;

        private CancellationTokenSource _cts;

        /// <summary>
        /// Local tick at which ownership was lost. Zero means no filtering, because any running
        /// server tick is already past it.
        /// </summary>
        private int _ownershipLostTick = 0;

        [OdinSerialize]
        public NetworkLocation CurrentLocation { get => GetLocation(); set { } }

        [OdinSerialize]
        public LocationAuthority CurrentAuthority { get => GetAuthority(); set { } }

        private NetworkLocation GetLocation()
        {
            if (!IsSpawned) return default;
            // Non-owners read this instance's entry from the manager, while the owner reports the
            // values it read itself.
            if (!IsOwner) return LocationMapServiceSyncManager.Instance[this].location;
            return _localOwnerData.location;
        }

        private LocationAuthority GetAuthority()
        {
            if (!IsSpawned) return LocationAuthority.None;
            if (!IsOwner) return LocationMapServiceSyncManager.Instance[this].auth;
            return _localOwnerData.auth;
        }

        /// <summary>
        /// True while server time still trails the local tick recorded in OnLostOwnership, which
        /// gives a short window after ownership moves away.
        /// </summary>
        private bool IsOwnershipFiltering => _ownershipLostTick > NetworkManager.ServerTime.Tick;

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();

            // The linked token is cancelled by either despawn or destruction, which ends both the
            // setup wait and the sync loop.
            _cts = CancellationTokenSource.CreateLinkedTokenSource(despawnCancellationToken, destroyCancellationToken);
            _owner = gameObject.GetComponent<UniversalMapLocatable>();
            _ownershipManager = gameObject.GetComponent<NetworkObjectOwnershipManager>();
            // Removed again in OnNetworkDespawn, so a respawn does not add a second handler.
            _ownershipManager.OnReturnOwnership += FinalSync;

            _ = OnNetworkSpawnAsync(_cts.Token);
        }

        private async UniTaskVoid OnNetworkSpawnAsync(CancellationToken token)
        {
            await UniTask.WaitUntil(
                () => SceneTransitionManager.Instance.IsSceneReady(), cancellationToken: token
            );

            await UniTask.WaitUntil(
                () => LocationMapService.Instance != null, cancellationToken: token
            );

            if (token.IsCancellationRequested) return;

            _defaultAuth = LocationMapService.Instance.GetLocatableAuthority(_owner);

            // The server seeds the manager entry from the service's authority and the locatable's
            // current coordinates. A client instead copies whatever the entry already holds.
            if (IsServer)
            {
                _localOwnerData = new MapLocatableNetworkData
                {
                    auth = _defaultAuth,
                    location = _owner.MapCoords.ToNetworkLocation()
                };
                LocationMapServiceSyncManager.Instance.Register(this, _localOwnerData);
                _lastLoc = _localOwnerData.location;
            }
            else
            {
                ClientLogic();
            }

            _ = DoSync(token);
        }

        public override void OnNetworkDespawn()
        {
            // Cancel first so the frame loop and any pending setup stop before state is cleared.
            // The fields are reset so a respawn starts from defaults.
            _cts.Cancel();
            _ownershipManager.OnReturnOwnership -= FinalSync;
            base.OnNetworkDespawn();
            _lastLoc = default;
            _localOwnerData = default;
            _ownershipLostTick = 0;

            if (IsServer)
            {
                LocationMapServiceSyncManager.Instance.Deregister(this);
            }
        }

        /// <summary>
        /// The manager calls this whenever this instance's entry changes. The owner ignores it
        /// because its own values are the source. It is also ignored while stale-data or ownership
        /// filtering is active, or while the service does not yet know the locatable.
        /// </summary>
        public void PerformSync(MapLocatableNetworkData newValue)
        {
            //Avoid syncing to the server LocationMapService
            if (IsOwner || _ownershipManager.IsFilteringStaleData || IsOwnershipFiltering ||
                !LocationMapService.Instance.IsLocatableRegistered(_owner)) return;

            LocationMapService.Instance.UpdateLocation(_owner, newValue.location.ToLocation());

            // Defaulting remote or loading locatable's authority to unreliable sync
            var auth = newValue.auth == LocationAuthority.Local
                ? LocationAuthority.Unreliable
                : newValue.auth;
            // For example, an entry reporting Local is stored here as Unreliable, while every
            // other authority passes through unchanged.
            LocationMapService.Instance.SetLocatableAuthority(_owner, auth);
        }

        /// <summary>
        /// Runs when ownership is returned: one last sync pass, then the service's current
        /// coordinates go to the server so its copy ends at the same position.
        /// </summary>
        private void FinalSync()
        {
            SyncEvent();
            _localOwnerData.location = LocationMapService.Instance.GetMapCoords(_owner);
            FinalizePosition_ServerRPC(_localOwnerData.location);
        }

        private async UniTaskVoid DoSync(CancellationToken token)
        {
            // The first pass waits one frame. After that each pass runs at the end of
            // PreLateUpdate, and passes are skipped during the ownership-loss window.
            await UniTask.NextFrame(token);
            while (!token.IsCancellationRequested)
            {
                if (!IsOwnershipFiltering)
                {
                    SyncEvent();
                }
                await UniTask.NextFrame(PlayerLoopTiming.LastPreLateUpdate, token);
            }
        }

        private void SyncEvent()
        {
            if (IsOwner)
            {
                OwnerLogic();
            }
            else
            {
                ClientLogic();
            }
        }

        /// <summary>
        /// Clearing the tick ends filtering at once, and the current values are pushed without
        /// waiting for the next frame.
        /// </summary>
        public override void OnGainedOwnership()
        {
            base.OnGainedOwnership();
            _ownershipLostTick = 0;
            OwnerLogic();
        }

        public override void OnLostOwnership()
        {
            base.OnLostOwnership();
            _ownershipLostTick = NetworkManager.Singleton.LocalTime.Tick;
        }

        /// <summary>
        /// Owner side of the loop. On the server, an Unreliable authority (PerformSync and
        /// ClientLogic set this when copying a remote Local value) is reset to the authority
        /// captured at setup.
        /// </summary>
        private void OwnerLogic()
        {
            //If the server interrupts ownership set the locatable back to the default authority
            if (IsServer && LocationMapService.Instance.GetLocatableAuthority(_owner) == LocationAuthority.Unreliable)
            {
                LocationMapService.Instance.SetLocatableAuthority(_owner, _defaultAuth);
            }

            _prevOwnerData = _localOwnerData;
            _localOwnerData.location = LocationMapService.Instance.GetMapCoords(_owner);
            _localOwnerData.auth = LocationMapService.Instance.GetLocatableAuthority(_owner);

            // Writes to the manager only on change, so a locatable that has not moved and kept its
            // authority adds nothing to the batch.
            if (_prevOwnerData != _localOwnerData)
            {
                LocationMapServiceSyncManager.Instance[this] = _localOwnerData;
            }
        }

        private void ClientLogic()
        {
            if (LocationMapServiceSyncManager.Instance[this].auth == LocationAuthority.None ||
                _ownershipManager.IsFilteringStaleData || !LocationMapService.Instance.IsLocatableRegistered(_owner)) return;

            // The location is applied only when it differs from the last one applied, so frames
            // with the same entry do not call UpdateLocation again.
            if (!_lastLoc.Equals(LocationMapServiceSyncManager.Instance[this].location))
            {
                LocationMapService.Instance.UpdateLocation(_owner,
                    LocationMapServiceSyncManager.Instance[this].location.ToLocation());
                _lastLoc = LocationMapServiceSyncManager.Instance[this].location;
            }

            var auth = LocationMapServiceSyncManager.Instance[this].auth;
            // Same Local-to-Unreliable mapping as PerformSync, and the service is touched only
            // when the mapped value differs.
            auth = auth == LocationAuthority.Local
                ? LocationAuthority.Unreliable
                : auth;

            if (auth != LocationMapService.Instance.GetLocatableAuthority(_owner))
            {
                LocationMapService.Instance.SetLocatableAuthority(_owner, auth);
            }
        }

        /// <summary>
        /// Any peer may call this. With DeferLocal, a call made on the server itself runs on the
        /// next frame instead of at once.
        /// </summary>
        [Rpc(SendTo.Server, DeferLocal = true, RequireOwnership = false)]
        private void FinalizePosition_ServerRPC(NetworkLocation finalLoc)
        {
            LocationMapService.Instance.UpdateLocation(_owner, finalLoc.ToLocation());
        }

        /// <summary>
        /// The value the manager keeps for each locatable. Two values are equal when both location
        /// and authority match.
        /// </summary>
        [Serializable]
        public struct MapLocatableNetworkData : INetworkSerializable, IEquatable<MapLocatableNetworkData>
        {
            public NetworkLocation location;
            public LocationAuthority auth;

            public bool Equals(MapLocatableNetworkData other)
            {
                return location.Equals(other.location) && auth.Equals(other.auth);
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                // Every peer writes and reads the fields in this order, so changing the order
                // changes the wire format for all of them.
                serializer.SerializeValue(ref location);
                serializer.SerializeValue(ref auth);
            }

            public static bool operator ==(MapLocatableNetworkData a, MapLocatableNetworkData b)
            {
                return a.location.Equals(b.location) && a.auth == b.auth;
            }

            public static bool operator !=(MapLocatableNetworkData a, MapLocatableNetworkData b)
            {
                return !a.location.Equals(b.location) || a.auth != b.auth;
            }

            public override int GetHashCode()
            {
                return 17 * location.GetHashCode() * auth.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                return base.Equals(obj);
            }

            public override string ToString()
            {
                return base.ToString();
            }
        }
    }
}
