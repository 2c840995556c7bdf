/*
 * Coordinates how network ids are handed out between host and clients. A client stores its pending
 * SharedNetworkIdInfo by ImportId and sends RequestAndReserveIds to the host. The host draws free
 * ids through NetworkReferenceRegistry.GetAvailableIds, records them per sender and in
 * ReservedNetworkIdentities, and answers with RespondWithIds. The client then fills NetworkIds and
 * runs the callback on the main thread. A host requesting for itself skips the network, ReleaseIds
 * reverses a reservation, and RemoveUser drops a leaving user's ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser.Modules;
using UnityEngine;

namespace CalriNia.Services.MultiUser.SubServices
{
    public class LocalReferenceRegistrySyncSubService : BaseSubService
    {
        /// <summary>
        /// Pending batches keyed by ImportId. A new request with the same ImportId replaces the old
        /// one, and entries are removed only by Reset.
        /// </summary>
        private readonly Dictionary<int, SharedNetworkIdInfo> _objectsByImport = new Dictionary<int, SharedNetworkIdInfo>();

        // tracks reserved network ids (needed for later use when new objects are created, 
        // does not interfere with already used network identities)...
        protected Dictionary<int, HashSet<uint>> ReservedNetworkIdentitiesByUser = new Dictionary<int, HashSet<uint>>();

        // simple list of all network identities used by every connected player. This list needs to be returned to 
        // the network identity producer at the server (if player leaves game)
        public HashSet<uint> ReservedNetworkIdentities = new HashSet<uint>();
        
        /// <summary>
        /// Guards _objectsByImport and both reservation collections.
        /// </summary>
        protected readonly object Lock = new object();
        /// <summary>
        /// Every command here is sent with ReliableOutCommand, so no unreliable channel is needed.
        /// </summary>
        public override bool UsesUnreliableChannel => false;

        public LocalReferenceRegistrySyncSubService(MultiUserService service) : base(service)
        {
            
        }

        protected override void Start()
        {
            lock (Lock)
            {
                // Reset runs inside Lock before OnStarted, so no stale reservations or pending
                // batches survive a restart.
                Reset();
                OnStarted(this);
            }
        }

        protected override void Stop()
        {
            lock (Lock)
            {
                Reset();
                OnStopped();
            }
        }

        private void Reset()
        {
            _objectsByImport.Clear();
            ReservedNetworkIdentities.Clear();
            ReservedNetworkIdentitiesByUser.Clear();
        }
        
        protected override void InitializeCommandHandlers()
        {
            // Each incoming command byte from RegistrySyncCommands is bound to its handler. The
            // outgoing sends use the same enum values as CommandIndex.
            var requestIdCmd = new BaseInCommand(Service)
            {
                CommandValue = Convert.ToByte(RegistrySyncCommands.RequestAndReserveIds),
                CommandAction = MultiUserCommand_RequestIds
            };
            AddCommand(requestIdCmd);
            
            var respondWithIdCmd = new BaseInCommand(Service)
            {
                CommandValue = Convert.ToByte(RegistrySyncCommands.RespondWithIds),
                CommandAction = MultiUserCommand_RespondWithIds
            };
            AddCommand(respondWithIdCmd);
            
            var releaseIdsCmd = new BaseInCommand(Service)
            {
                CommandValue = Convert.ToByte(RegistrySyncCommands.ReleaseIds),
                CommandAction = MultiUserCommand_ReleaseIds
            };
            AddCommand(releaseIdsCmd);
        }

        public virtual void RemoveUser(int userId)
        {
            lock (Lock)
            {
                // Unknown users are ignored. Only this user's ids are taken out of the global set,
                // so ids reserved by other users stay blocked.
                if (!ReservedNetworkIdentitiesByUser.TryGetValue(userId, out var ids))
                {
                    return;
                }
                
                foreach (var id in ids)
                {
                    if (ReservedNetworkIdentities.Contains(id))
                    {
                        ReservedNetworkIdentities.Remove(id);
                    }
                }
                ReservedNetworkIdentitiesByUser.Remove(userId);
            }
        }

        private void MultiUserCommand_RequestIds(BinarySerializationProvider serializationProvider, BaseInCommand command)
        {
            RequestIds(serializationProvider, command);
        }

        /// <summary>
        /// Only for host!
        /// Generates Network Ids (GameObject - id pair) and sends them back to client.
        /// Also needs to test if new ids are already used (bkz) and possibly re-generate id.
        /// </summary>
        /// <param name="serializationProvider"></param>
        /// <param name="command"></param>
        private void RequestIds(BinarySerializationProvider serializationProvider, BaseInCommand command)
        {
            // Clients and servers ignore requests; only the host allocates ids.
            if (Service.Role != MultiUserRole.Host)
            {
                "Received a network Id request but I am not the host!".DebugLogWarning(this);
                return;
            }
            
            var requestIdMsg = serializationProvider.ReadSynchronizable<RequestIDArgs>(ref command.Bytes);
            
            // Lock is held while the registry takes its own lock inside GetFreeId, so this path
            // acquires Lock before the registry's lock. The ids are recorded under
            // command.SenderId and sent back to that sender.
            lock (Lock)
            {
                var newIds = NetworkReferenceRegistry.GetAvailableIds(requestIdMsg.Amount, ReservedNetworkIdentities);
                UpdateReceivedNetworkIds(command.SenderId, requestIdMsg.ImportID, newIds);
            }
        }

        private void MultiUserCommand_RespondWithIds(BinarySerializationProvider serializationProvider,
            BaseInCommand command)
        {
            // Only clients accept a response; the host handles its own ids in RequestLocalIds.
            if (Service.Role != MultiUserRole.Client)
            {
                Service.DebugLogWarning("Received response with network-Ids, but I am not a client!");
                return;
            }

            var respondMsg = serializationProvider.ReadSynchronizable<RespondIDArgs>(ref command.Bytes);
            var importId = respondMsg.ImportID;
            SharedNetworkIdInfo netIdInfo;
            lock (Lock)
            {
                // The indexer throws KeyNotFoundException when no batch is pending for the
                // ImportID, for example after Reset.
                netIdInfo = _objectsByImport[importId];   
            }
            
            var receivedIdsCallback = netIdInfo.ReceivedIdCallback;
            netIdInfo.NetworkIds = respondMsg.IDs;
            // The callback is captured before the switch to the main thread, where it runs with
            // NetworkIds already filled.
            DoOnMainThread(() => receivedIdsCallback?.Invoke(netIdInfo));
        }

        private void MultiUserCommand_ReleaseIds(BinarySerializationProvider serializationProvider,
            BaseInCommand command)
        {
            ReleaseIds(serializationProvider, command);
        }

        protected virtual void ReleaseIds(BinarySerializationProvider serializationProvider, BaseInCommand command)
        {
            if (Service.Role != MultiUserRole.Host)
            {
                Service.DebugLogWarning("Received a release network ID request but I am not the host!");
                return;
            }

            // Ids are released under the sender's user id, so a client can free only ids reserved
            // for itself.
            var ids = serializationProvider.ReadSynchronizable<ReleaseIDArgs>(ref command.Bytes).IDs;
            UpdateIds(ids, command.SenderId);
        }

        public void RequestAndReserveNetworkIdentities(SharedNetworkIdInfo netIdInfo)
        {
            CalnoDex.DebugLog("Requesting and reserving network ids...", this);
            // Server and any other role do nothing, so the batch callback never runs for them.
            switch (Service.Role)
            {
                case MultiUserRole.Server:
                default:
                    break;
                case MultiUserRole.Client:
                    CalnoDex.DebugLog("Requesting remote network ids as client...", this);
                    RequestRemoteIds(netIdInfo);
                    break;
                case MultiUserRole.Host:
                    CalnoDex.DebugLog("Requesting local network ids as host...", this);
                    RequestLocalIds(netIdInfo);
                    break;
            }
        }

        private void RequestRemoteIds(SharedNetworkIdInfo netIdInfo)
        {
            var id = Service.HostId;
            var importId = netIdInfo.ImportId;
            lock (Lock)
            {
                // The batch is stored before the request is sent, so the response handler can find
                // it by ImportId.
                _objectsByImport[importId] = netIdInfo;
            }

            // One id is requested per shared object, and the returned ids are matched to objects
            // by position.
            var amount = netIdInfo.SharedObjects.Count;
            
            var cmd = RegistrySyncCommands.RequestAndReserveIds;

            new ReliableOutCommand(this)
            {
                CommandIndex = Convert.ToInt32(cmd),
                CommandArgs = new RequestIDArgs(importId, amount),
                ReceiverIds = new []{id}
            }.Send();
        }
        
        private void RequestLocalIds(SharedNetworkIdInfo netIdInfo)
        {
            var id = Service.LocalConnectionId;
            var importId = netIdInfo.ImportId;
            lock (Lock)
            {
                // The host reserves ids under its own connection id and passes isSelf, so
                // UpdateReceivedNetworkIds fills the batch and runs its callback instead of
                // sending a message.
                _objectsByImport[importId] = netIdInfo;                
                var objects = netIdInfo.SharedObjects;
                var newIds = NetworkReferenceRegistry.GetAvailableIds(objects.Count, ReservedNetworkIdentities);
                UpdateReceivedNetworkIds(id, importId, newIds, true);
            }
        }

        public void ReleaseIds(IReadOnlyList<uint> networkIdentities)
        {
            // Null or empty input only logs a warning, and the Server role releases nothing
            // either.
            if (networkIdentities == null || networkIdentities.Count == 0)
            {
                Service.DebugLogWarning("Network-Ids empty!");
                return;
            }
            switch (Service.Role)
            {
                case MultiUserRole.Server:
                    break;
                case MultiUserRole.Client:
                    ReleaseRemoteIds(networkIdentities);
                    break;
                case MultiUserRole.Host:
                    ReleaseLocalIds(networkIdentities);
                    break;
                default:
                    break;
            }
        }

        protected virtual void ReleaseLocalIds(IReadOnlyList<uint> ids)
        {
            // The host releases under its own connection id, the same key RequestLocalIds reserved
            // them under.
            var id = Service.LocalConnectionId;
            UpdateIds(ids.ToArray(), id);
        }
        
        private void ReleaseRemoteIds(IReadOnlyList<uint> ids)
        {
            var releaseIdArgs = new ReleaseIDArgs(ids.ToArray());
            var id = Service.HostId;
            var cmd = RegistrySyncCommands.ReleaseIds;
            new ReliableOutCommand(this)
            {
                CommandIndex = Convert.ToInt32(cmd),
                CommandArgs = releaseIdArgs,
                ReceiverIds = new []{id}
            }.Send();
        }

        private void UpdateIds(uint[] newIds, int senderId)
        {
            lock (Lock)
            {
                // A sender with no reservation record releases nothing. An id is freed only if
                // that sender holds it; other ids get a warning and are skipped without stopping
                // the loop.
                if (!ReservedNetworkIdentitiesByUser.TryGetValue(senderId, out var usersIds))
                {
                    var msg = $"User {senderId} has no IDs reserved!";
                    Service.DebugLogWarning(msg);
                    return;
                }
            
                foreach (var newId in newIds)
                {
                    if (!usersIds.Contains(newId))
                    {
                        var msg = $"User {senderId} is trying to release id {newId} which is not reserved by that user";
                        Service.DebugLogWarning(msg);
                        continue;
                    }
                    
                    ReplaceId(usersIds, newId);
                }
            }
        }
        
        private void ReplaceId(HashSet<uint> usersIds, uint newId)
        {
            // The id leaves both the user's set and the global set, so it can be drawn again.
            usersIds.Remove(newId);
            
            if(!ReservedNetworkIdentities.Contains(newId))
            {
                return;
            }
            
            ReservedNetworkIdentities.Remove(newId);
        }

        /// <summary>
        /// Needs to be called on host instance (who keeps a global registry of all network identities)
        /// </summary>
        /// <param name="senderId"></param>
        /// <param name="requestId"></param>
        /// <param name="netIds"></param>
        /// <param name="isSelf"></param>
        protected virtual void UpdateReceivedNetworkIds(int senderId, int requestId, uint[] netIds, bool isSelf = false)
        {
            CalnoDex.DebugLog($"{Role} updating received network ids...", this);
            SharedNetworkIdInfo networkIdInfo = null;
            lock (Lock)
            {
                // The per-user set is created on first use. Each id goes into both the global set
                // and the per-user set, so RemoveUser and release can find it later.
                if (!ReservedNetworkIdentitiesByUser.TryGetValue(senderId, out var usersIds))
                {
                    usersIds = new HashSet<uint>();
                    ReservedNetworkIdentitiesByUser[senderId] = usersIds;
                }
                
                foreach (var id in netIds)
                {
                    ReservedNetworkIdentities.Add(id);
                    usersIds.Add(id);
                }
                
                // Only a self request with a pending batch is answered locally. When isSelf is set
                // but no batch exists for requestId, the code falls through and sends a response
                // to senderId, as for a remote request.
                if (isSelf && _objectsByImport.TryGetValue(requestId, out networkIdInfo))
                {
                    networkIdInfo.NetworkIds = netIds;
                }
            }

            if (isSelf && networkIdInfo != null)
            {
                var receivedCallback = networkIdInfo.ReceivedIdCallback;
                // The callback runs on the main thread after the lock is released.
                DoOnMainThread(() => receivedCallback?.Invoke(networkIdInfo));
                return;
            }
            
            // The request id is echoed back as ImportID so the client can match the reply to its
            // batch.
            var sendArgs = new RespondIDArgs(requestId, netIds);
            SendNetworkIdResponse(sendArgs, senderId);
            
        }
        
        private void SendNetworkIdResponse(RespondIDArgs sendArgs, int senderId)
        {
            var cmd = RegistrySyncCommands.RespondWithIds;
            // The reply is sent reliably and only to the requesting user.
            var cmdMsg = new ReliableOutCommand(this)
            {
                CommandIndex = Convert.ToInt32(cmd),
                CommandArgs = sendArgs,
                ReceiverIds = new []{senderId} 
            };
            CalnoDex.DebugLog($"{Role} Sending network-id response...", this);
            cmdMsg.Send();
        }
        
    }
}
