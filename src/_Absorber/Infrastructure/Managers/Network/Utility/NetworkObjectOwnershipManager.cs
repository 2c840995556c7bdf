using System;
using System.Collections.Generic;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.Network.Utility
{
    using _Absorber.Core.Managers.Privileges;
    using Core.Network.Utils;
    using _Absorber.Core.Network;
    using static UnityNetcodePerformanceTools.NetcodeTypes;

    [AbsLog]
    [DisallowMultipleComponent]
    public partial class NetworkObjectOwnershipManager : AbsNetworkBehaviour
    {
        [SerializeField] private RoleFlag requiredRoleFlags;

        /// <summary>
        /// The logger is created lazily so it is only resolved on first use.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<NetworkObjectOwnershipManager>());

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Reset on subsystem registration so a play session with domain reload disabled does
            // not keep a logger from the previous session.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => ZLog.GetLogger<NetworkObjectOwnershipManager>());
        }
        
        /// <summary>
        /// Set of active requesters; ownership is returned to the server only when the last one
        /// leaves, so one object may be held by several local users at once.
        /// </summary>
        private HashSet<object> _reqMutex = new();

        #region Netcode-Initiated Ownership Changes

        /// <summary>
        /// Set only by the server; when true and the server owns the object, clients cannot take
        /// it, and the server takes it from a client.
        /// </summary>
        private readonly NetworkVariable<BoolNetcode> _serverSuperOwnership =
            new NetworkVariable<BoolNetcode>(writePerm:NetworkVariableWritePermission.Server);

        /// <summary>
        /// Values are distinct bits so they can be combined, though every send here uses a single
        /// value.
        /// </summary>
        [Flags]
        public enum OwnershipEventType : byte
        {
            Gained = 1,
            Returned = 2,
            AlreadyOwned = 4,
            Lost = 8,
            InvalidReturn = 16,
            Override = 32,
            MissingRole = 64
        }

        public delegate void OwnershipRequestDelegate();

        public delegate void OwnershipReturnDelegate();
        
        public delegate void OwnershipRPCResponse(OwnershipEventType e);
        
        public event OwnershipRequestDelegate OnRequestOwnership;
        public event OwnershipReturnDelegate OnReturnOwnership;
        public event OwnershipRPCResponse OnOwnershipRPCResponse;

        // This needs to be fired regardless of if there is a valid VRGrabbable, because it determines
        // whether we allow the client to send "stale" data to the server.
        public event Action OwnershipChanged;

        public bool CanRequestOwnership
        {
            // Blocked while a local request is in flight, so a second request cannot be sent
            // before the first is answered.
            get => IsOwnedByServer && !HasServerSuperOwnership && !IsFilteringStaleData;
            set { }
        }

        public bool CanReturnOwnership
        {
            get => IsOwner && !IsServer;
            // The client can return ownership if:
            // - The client is the owner
            // - The client is NOT the server
            set { }
        }
        
        /// <summary>
        /// Super ownership counts only while the server is the owner; a stale true value with a
        /// client owner is ignored.
        /// </summary>
        public bool HasServerSuperOwnership => IsOwnedByServer && _serverSuperOwnership.Value;
        public bool IsTrueOwner => IsOwner && !HasServerSuperOwnership;

        public bool IsFilteringStaleData { get; private set; } = false;
        
        // Determines if it can update rigidbodies and other stateful behaviors
        public bool CanWriteData => IsTrueOwner ||
                                   (IsFilteringStaleData && IsOwnedByServer && !_serverSuperOwnership.Value);
        #endregion
        
        public override void OnNetworkSpawn()
        {
            // Register as a MapLocatable
            var univMapLoc = GetComponent<UniversalMapLocatable>();
            // The privilege store must be set before any request; RequestOwnership reads it
            // without a null check.
            _privilegeStore = AbsorberNetworkManager.Instance.Privileges;
            if (univMapLoc != null)
                univMapLoc.RegisterMapLocatableComponent(this, false);
        }

        public override void OnNetworkDespawn()
        {
            if (IsServer)
            {
                // Only the server keeps the ownership bookkeeping, so only it clears this object's
                // entries.
                OwnershipStateSingleton.Instance.RemoveAllOwnership(NetworkObject);
            }

            // Handlers are dropped so subscribers from this spawn are not called after a later
            // respawn.
            OnRequestOwnership = null;
            OnReturnOwnership = null;
            OnOwnershipRPCResponse = null;
            _reqMutex.Clear();

            // Reset so a respawned object does not start in the pending-request state.
            IsFilteringStaleData = false;
            // Deregister MapLocatable
            var univMapLoc = GetComponent<UniversalMapLocatable>();
            if (univMapLoc != null)
                univMapLoc.DeregisterMapLocatableComponent(this);

            _privilegeStore = null;
            
            base.OnNetworkDespawn();
        }
        
        NetworkPrivilegesBridge _privilegeStore;

        /// <summary>
        /// Count of current requesters; the setter discards any value.
        /// </summary>
        private int Semaphore
        {
            get => _reqMutex.Count;
            set { }
        }
        
        #region Unity Events
        public override void OnLostOwnership()
        {
            // A client that loses ownership forgets its requesters so a later request starts from
            // an empty set; the server keeps its set.
            if (!IsServer)
                _reqMutex.Clear();
            base.OnLostOwnership();
        }
        #endregion

        public bool HasRequester(object requester) => _reqMutex.Contains(requester);

        public void RequestOwnership(object requester, bool elevated = false)
        {
            // Without the required role, the caller is told at once that nothing is held, and no
            // RPC is sent.
            if (!NetworkObject.IsSpawned || !_privilegeStore.HasPrivilege(requiredRoleFlags))
            {
                OnOwnershipRPCResponse?.Invoke(OwnershipEventType.Returned);
                       
                return;
            }
            // First condition
            // If has ownership, but not super ownership
            if ((IsOwner && !IsServer) ||
               (IsServer && IsOwner && _serverSuperOwnership.Value) ||
               (IsFilteringStaleData && _reqMutex.Count > 0))
            {
                // When ownership is already held locally, or a request is in flight, a new
                // requester just joins the set and no RPC is sent.
                if (!_reqMutex.Add(requester))
                {
                    // Fixes an issue in the case of Super Ownership, where the requester gets ownership before
                    // the messages are sent to it.
                    if (!IsFilteringStaleData)
                        Logger.Trace(this, $"Object {requester} requested ownership twice!");
                    // A duplicate requester changes nothing; the trace is skipped while filtering
                    // because duplicates are expected then.
                    return;
                }
            }
            else
            {
                // second condition:
                // if the server does not have ownership and this is not another server request. Do nothing
                // OR if the requester is already in the mutex. Do nothing
                if ((!IsOwnedByServer && !elevated) || _reqMutex.Contains(requester))
                    return;

                // Third condition:
                // Server has super ownership and this is not the server. Do nothing
                if (_serverSuperOwnership.Value && !IsServer)
                    return;

                if (elevated && !IsOwnedByServer)
                {
                    Logger.Trace(this, "Attempting to steal ownership!");
                }

                if (IsOwnedByServer && _serverSuperOwnership.Value && OwnerClientId != NetworkManager.ServerClientId)
                {
                    Logger.Trace(this, "Server has super ownership, we should NOT get ownership");
                    // Enable the temporary Super ownership mode, causing post-sent messages to be dropped
                    // This is necessary because there are lag issues where the OwnershipChanged arrives after the messages arrive
                }

                // Filtering starts before the RPC, so updates that arrive from the old owner
                // before the ownership change are dropped.
                IsFilteringStaleData = true;
                // Add is here so that it falls through to ChangeOwnership
                _reqMutex.Add(requester);

                OnRequestOwnership?.Invoke();
                                   
                // Only the first requester sends the RPC; later ones take the branch above.
                ClientRequestOwnership_ServerRpc(elevated);
            }
        }

        public async UniTaskVoid ReturnOwnershipDelayed(object requester, int frameDelay, CancellationToken token = default)
        {
            // With a token that is cancelled before the delay ends, DelayFrame throws instead of
            // returning, so the check below covers only cancellation at the very end.
            await UniTask.DelayFrame(frameDelay, PlayerLoopTiming.Update, token);
            if(token.IsCancellationRequested) return;
            ReturnOwnership(requester);
        }
        
        public void ReturnOwnership(object requester)
        {
            if (!NetworkObject.IsSpawned)
                return;
            
            // if this is not our net object and we're not filtering data (incoming updates), or there are no requesters in the mutex
            if (!IsOwner && (!IsFilteringStaleData || Semaphore <= 0))
                return;
            // Do nothing if the object does not exist in the mutex
            if (!_reqMutex.Contains(requester))
                return;
            // Remove the object from the mutex
            _reqMutex.Remove(requester);
            // If we are the last object using the VRGrabbable, return ownership
            if (_reqMutex.Count <= 0)
                ClientReturnOwnership_ServerRpc();
        }

        protected override void OnOwnershipChanged(ulong previous, ulong current)
        {
            base.OnOwnershipChanged(previous, current);
            // Fired on every change so listeners can stop or resume sending state; see the event
            // above.
            OwnershipChanged?.Invoke();
        }
        
        
        #region Server RPCs
        
        [Rpc(SendTo.Server, RequireOwnership = false)]
        void ClientRequestOwnership_ServerRpc(bool elevated, RpcParams rpcParams = default)
        {
            if (!NetworkObject.IsSpawned)
                return;

            // Give Ownership to client
            var clientId = rpcParams.Receive.SenderClientId;
            
            // Roles are checked again on the server with the sender's id, because the client's own
            // check can be skipped.
            if(!_privilegeStore.HasPrivilege(clientId, requiredRoleFlags))
            {
                Logger.Trace(this, $"Sending MissingRole event to {clientId}");
                ClientResponse_ClientRpc(
                    false,
                    OwnershipEventType.MissingRole,
                    new RpcParams
                    {
                        Send = new RpcSendParams()
                        {
                            LocalDeferMode = LocalDeferMode.SendImmediate,
                            Target = RpcTarget.Single(clientId, RpcTargetUse.Temp)
                        }
                    });
                return;
            }

            // If the server requests super-ownership while a client owns the object
            if (!IsOwnedByServer && rpcParams.Receive.SenderClientId == NetworkManager.ServerClientId && elevated)
            {
                Logger.Trace(this, $"Server requested super-ownership. It will steal the object from {OwnerClientId}");

                var ownerRpcParams = new RpcParams
                {
                    Send = new RpcSendParams()
                    {
                        LocalDeferMode = LocalDeferMode.SendImmediate,
                        Target = RpcTarget.Single(OwnerClientId, RpcTargetUse.Temp)
                    }
                };
                
                OwnershipStateSingleton.Instance.RemoveSomeOwnership(OwnerClientId, NetworkObject);
                
                Logger.Trace(this, $"Sending OwnershipOverride event to {ownerRpcParams}");
                ClientResponse_ClientRpc(false, OwnershipEventType.Override, ownerRpcParams);
            }
            // If a client owns the object, or the server has super ownership
            else if (!IsOwnedByServer || (IsOwnedByServer && _serverSuperOwnership.Value))
            {
                if (OwnerClientId != clientId)
                {
                    Logger.Trace(this, $"Sending OwnershipOverride event to {clientId}");
                    ClientResponse_ClientRpc(
                        false,
                        OwnershipEventType.AlreadyOwned,
                        new RpcParams
                        {
                            Send = new RpcSendParams()
                            {
                                LocalDeferMode = LocalDeferMode.SendImmediate,
                                Target = RpcTarget.Single(clientId, RpcTargetUse.Temp)
                            }
                        });
                    return;
                }
            }

            // The elevated server path sets super ownership before ChangeOwnership, so the client
            // side sees the flag together with the server as owner.
            if (elevated && clientId == NetworkManager.ServerClientId)
            {
                Logger.Trace(this, "Server setting super ownership NetworkVariable to true!");
                _serverSuperOwnership.Value = new BoolNetcode(true);
            } else if (OwnerClientId == rpcParams.Receive.SenderClientId)
            {
                Logger.Trace(this, $"Sending AlreadyOwned event to {clientId}");
                ClientResponse_ClientRpc(
                    true,
                    OwnershipEventType.AlreadyOwned,
                    new RpcParams
                    {
                        Send = new RpcSendParams()
                        {
                            LocalDeferMode = LocalDeferMode.SendImmediate,
                            Target = RpcTarget.Single(clientId, RpcTargetUse.Temp)
                        }
                    });
                return;
            }
                
            // Ownership moves first, then the bookkeeping is updated, then only the requesting
            // client is told it gained the object.
            NetworkObject.ChangeOwnership(rpcParams.Receive.SenderClientId);
            OwnershipStateSingleton.Instance.AddSomeOwnership(rpcParams.Receive.SenderClientId, NetworkObject);

            Logger.Trace(this, $"Sending Gained event to {clientId}");
            ClientResponse_ClientRpc(
                true,
                OwnershipEventType.Gained,
                new RpcParams
                {
                    Send = new RpcSendParams()
                    {
                        LocalDeferMode = LocalDeferMode.SendImmediate,
                        Target = RpcTarget.Single(clientId, RpcTargetUse.Temp)
                    }
                });
        }

        [Rpc(SendTo.Server, RequireOwnership = false)]
        void ClientReturnOwnership_ServerRpc(RpcParams rpcParams = default)
        {
            // Because this object is being synced by netcode, the only appropriate way to remove ownership is by
            // calling RemoveOwnership.
            var clientId = rpcParams.Receive.SenderClientId;
            var senderRpcParams = new RpcParams
                {
                    Send = new RpcSendParams()
                    {
                        LocalDeferMode = LocalDeferMode.SendImmediate,
                        Target = RpcTarget.Single(clientId, RpcTargetUse.Temp)
                    }
                };
            
            // A return from a client that does not own the object still clears that client's
            // bookkeeping and confirms the return, so its local state can settle.
            if (NetworkObject.OwnerClientId != clientId)
            {
                // There is something wrong, because we're supposed to just have ownership here.
                Logger.Trace(this, $"Sender does not own the object, sending Returned event to {clientId}");
                OwnershipStateSingleton.Instance.RemoveSomeOwnership(clientId, NetworkObject);
                ClientResponse_ClientRpc(false, OwnershipEventType.Returned, senderRpcParams);
                return;
            }
            
            // RemoveOwnership gives the object back to the server; when the server already owns
            // it, only the super flag needs clearing.
            if (NetworkObject.OwnerClientId != NetworkManager.ServerClientId)
            {
                Logger.Trace(this, $"Removing ownership from client {NetworkObject.OwnerClientId}");
                NetworkObject.RemoveOwnership();
            }
            // If this object is owned by the server (because someone told it to GiveAwayOwnership), Set super auth to false
            else if(NetworkObject.OwnerClientId == NetworkManager.ServerClientId)
            {
                if (_serverSuperOwnership.Value)
                {
                    Logger.Trace(this, "Removing super-ownership from server");
                }
                _serverSuperOwnership.Value = new BoolNetcode(false);
            }
            OwnershipStateSingleton.Instance.RemoveSomeOwnership(clientId, NetworkObject);
            OnReturnOwnership?.Invoke();
            Logger.Trace(this, $"Sending Returned event to {clientId}");
            ClientResponse_ClientRpc(false, OwnershipEventType.Returned, senderRpcParams);
        }

        #endregion
    }
}
