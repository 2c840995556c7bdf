/*
 * Keeps per-user lists of shared model entries in RemoteContentMap, keyed by the user id the
 * entries came from, and exchanges them with other session members over reliable commands.
 * Incoming commands are registered once in InitializeCommandHandlers. A content request is
 * answered with GetContentContainersToSend, and a content response merges entries into the
 * sender's list. A destroy command removes one entry, and a transform sync request is forwarded to
 * the service. Local sharing goes through AddContentToShare, which files the entry under the local
 * id and broadcasts the local list. Removals go through RemoveRemoteContentLocally, which acts on
 * the entry's SharingState and cancels pending transfers held in IdToReceiveContentRequestMap. Map
 * changes are piped up to the MultiUserService, and subclasses supply the content to send, request
 * handling and extra command handlers.
 */
using System.Linq;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Definitions.FileIOService;
using UnityEngine;
using ArraySegment = System.ArraySegment<byte>;

// ReSharper disable StyleCop.SA1313 NOT underscores!
// ReSharper disable StyleCop.SA1312 NOT underscores!

namespace CalriNia.Services.MultiUser.FileSharing
{
    using CalriNia.Services.MultiUser.SubServices;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using CalriNia.VeldeLin.Core.Application;
    using CalriNia.VeldeLin.Definitions.Serialization;
    using CalriNia.VeldeLin.Utilities.ListUtils;

    /// <summary>
    /// Extends <see cref="BaseSubService"/> by scene sharing functionality in the CalriNia multiuser session context.
    /// </summary>
    public abstract class BaseFileSharingSubService : BaseSubService
    {
        #region Members

        /// <summary>
        /// Maps each user id to the list of model entries received from or shared by that user. Its
        /// MapChanged event is wired in the constructor, so its changes reach the service through
        /// OnRemoteContentChanged.
        /// </summary>
        protected readonly SharedContentMap RemoteContentMap;

        #endregion

        #region Properties

        /// <summary>
        /// A reference to the <see cref="LocalFileSharingSubService"/> in the <see cref="LocalSubServices"/>.
        /// </summary>
        private LocalFileSharingSubService _localFileSharingService
        {
            // The cast requires the local file-sharing sub-service to be a
            // LocalFileSharingSubService. It is read only on the host path of
            // SendTransformSynchronizationRequest.
            get { return (LocalFileSharingSubService) Service.LocalSubServices.FileSharing; }
        }

        /// <summary>
        /// A reference to the <see cref="NetworkReferenceRegistry"/>.
        /// </summary>
        private NetworkReferenceRegistry _referenceRegistry => Service.NetworkReferenceRegistry;

        /// <summary>
        /// Whether the local user is in a session.
        /// </summary>
        private bool _isInSession => Service.IsInSession;

        /// <summary>
        /// Every outgoing command built in this class is a ReliableOutCommand, matching this false.
        /// </summary>
        public override bool UsesUnreliableChannel => false;

        #endregion

        #region Fields

        /// <summary>
        /// Pending incoming transfers keyed by request id. GetSharedContentByRequestId looks them
        /// up by id. They are searched by holder, owner and import id when a Pending entry is
        /// removed, and dropped when that request is cancelled.
        /// </summary>
        protected readonly
            ConcurrentDictionary<uint, SharedContentRequest> IdToReceiveContentRequestMap =
                new ConcurrentDictionary<uint, SharedContentRequest>();

        /// <summary>
        /// Raised with the aborted request when a Pending entry is removed locally; it is passed as
        /// the onTerminated callback to CancelRequestBySharedContentContainer.
        /// </summary>
        protected event Action<SharedContentRequest> RequestShareContentTerminatedInternal;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the map and subscribes to its changes, so RemoteContentMap_Changed can forward
        /// each change to the service.
        /// </summary>
        protected BaseFileSharingSubService(MultiUserService service) : base(service)
        {
            RemoteContentMap = new SharedContentMap(Service);
            RemoteContentMap.MapChanged += RemoteContentMap_Changed;
        }

        /// <summary>
        /// Registers the four base command handlers before the subclass's own handlers.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            InitializeBaseMultiUserCommands();
            InitializeCustomMultiUserCommands();
        }

        #endregion

        #region Command Initialization

        /// <summary>
        /// Binds each incoming command value to its handler: content requested, content response,
        /// remote model destroyed and transform sync request.
        /// </summary>
        private void InitializeBaseMultiUserCommands()
        {
            BaseInCommand MultiUserCommand_ReceivedShareSceneResponse = new BaseInCommand(Service)
            {
                CommandValue = (int) FileSharingMultiUserCommands.ReceivedSharedContentRequested,
                CommandAction = MultiUserCommand_ReceivedSharedContentRequested
            };
            AddCommand(MultiUserCommand_ReceivedShareSceneResponse);

            BaseInCommand MultiUserCommand_ReceivedRequestShareSceneResponse = new BaseInCommand(Service)
            {
                CommandValue = (int) FileSharingMultiUserCommands.ReceivedSharedContentResponse,
                CommandAction = MultiUserCommand_ReceivedSharedContentResponse
            };
            AddCommand(MultiUserCommand_ReceivedRequestShareSceneResponse);

            BaseInCommand MultiUserCommand_DestroyRemoteObjectRequest = new BaseInCommand(Service)
            {
                CommandValue = (int) FileSharingMultiUserCommands.RemoteModelWasDestroyed,
                CommandAction = MultiUserCommand_ReceivedDestroyRemoteObjectRequest
            };
            AddCommand(MultiUserCommand_DestroyRemoteObjectRequest);

            BaseInCommand MultiUserCommand_ReceivedTransformSyncRequest = new BaseInCommand(Service)
            {
                CommandValue = (int) FileSharingMultiUserCommands.TransformSyncRequest,
                CommandAction = this.MultiUserCommand_ReceivedTransformSyncRequest
            };
            AddCommand(MultiUserCommand_ReceivedTransformSyncRequest);
        }

        /// <summary>
        /// Custom callback that should be used to initialize all out- and incoming commands.
        /// 
        /// Called at the end of <see cref="BaseSubService.InitializeCommandHandlers()"/>.
        /// </summary>
        protected abstract void InitializeCustomMultiUserCommands();

        #endregion

        #region Command Callbacks

        #region Receivers

        /// <summary>
        /// Callback for <see cref="FileSharingMultiUserCommands.ReceivedSharedContentResponse"/>.
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="command"></param>
        private void MultiUserCommand_ReceivedSharedContentResponse(
            BinarySerializationProvider provider,
            BaseInCommand command)
        {
            CalnoDex.DebugLog($"{Role} received shared content container response.", this);

            // The payload is a bundle of entries; they are merged into the sending user's list.
            SharedContentContainerBundle container =
                provider.ReadSynchronizable<SharedContentContainerBundle>(ref command.Bytes);

            // Entries are filed under the sending user's id, whatever their own Owner value is.
            SetContainersInSharedContentContainerMap(container.SharedContentContainers, command.SenderId);
        }

        /// <summary>
        /// Merges without duplicates: an entry is added only if the sender's list has none with the
        /// same owner and import id, and existing entries are kept unchanged. For example, if the
        /// list holds (owner 2, import 7) and (2,7) and (2,8) arrive, only (2,8) is added, so a
        /// repeated response changes nothing.
        /// </summary>
        private void SetContainersInSharedContentContainerMap(
            RemoteModelData[] containers,
            int senderId)
        {
            var remoteContentMap = RemoteContentMap[senderId];

            foreach (RemoteModelData container in containers)
            {
                bool alreadyInMap = remoteContentMap
                                        .FirstOrDefault(c => c.UniqueIdentifier(container.Owner, container.ImportId)) !=
                                    null;

                if (!alreadyInMap)
                {
                    RemoteContentMap[senderId].Add(container);
                }
            }
        }

        /// <summary>
        /// Callback for <see cref="FileSharingMultiUserCommands.ReceivedSharedContentRequested"/>.
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="command"></param>
        private void MultiUserCommand_ReceivedSharedContentRequested(
            BinarySerializationProvider provider,
            BaseInCommand command)
        {
            // Only the requesting user receives the reply, built from the subclass's
            // GetContentContainersToSend.
            SharedContentContainerBundle contentContainer = new SharedContentContainerBundle(
                GetContentContainersToSend());

            ReliableOutCommand outCommand = new ReliableOutCommand(this)
            {
                CommandIndex = (int) FileSharingMultiUserCommands.ReceivedSharedContentResponse,
                CommandArgs = contentContainer,
                ReceiverIds = new[] {command.SenderId}
            };
            outCommand.Send();
        }

        /// <summary>
        /// Callback for <see cref="FileSharingMultiUserCommands.RemoteModelWasDestroyed"/>.
        /// 
        /// Tries to remove the specified content in the local scene.
        /// </summary>
        /// <param name="serializer"></param>
        /// <param name="command"></param>
        private void MultiUserCommand_ReceivedDestroyRemoteObjectRequest(
            BinarySerializationProvider serializer,
            BaseInCommand command)
        {
            RemoteModelData requestedContent = serializer.ReadSynchronizable<RemoteModelData>(ref command.Bytes);

            // The destroy is accepted only from the user recorded as the entry's holder; a message
            // from any other sender is logged and dropped.
            if (requestedContent.Holder != command.SenderId)
            {
                Service.DebugLogWarning("Can not destroy remote user content, received wrong user id!");
                return;
            }

            // Passing true makes RemoveReceivedRemoteContent also take the entry out of the local
            // map.
            RemoveReceivedRemoteContent(requestedContent, true);
        }

        #endregion

        #region Callback Helpers

        /// <summary>
        /// Defines SceneSharingService specific logic for when remote content is destroyed.
        /// </summary>
        /// <param name="remoteModelData"></param>
        protected virtual void RemoveReceivedRemoteContentFromNetwork(RemoteModelData remoteModelData)
        {
        }

        #endregion


        #endregion

        #region Implementation of abstract members of BaseSubService

        /// <summary>
        /// Removes each entry locally, which raises removal notifications and cancels pending
        /// transfers, then clears the map, marks the service stopped and informs the service before
        /// the base stop runs.
        /// </summary>
        protected override void Stop()
        {
            // GetRemoteContent returns an array copy, so removals inside the loop do not disturb
            // the iteration.
            foreach (RemoteModelData container in GetRemoteContent())
            {
                RemoveRemoteContentLocally(container);
            }

            // Clears whatever the loop left, including entries whose state the switch in
            // RemoveRemoteContentLocally does not handle.
            RemoteContentMap.Clear();

            IsStarted = false;

            CalnoDex.DebugLog($"{Role} File sharing service stopped.", this);

            Service.OnFileSharingServiceStopped(this);

            base.Stop();
        }

        #endregion

        #region Networking

        /// <summary>
        /// Removes the remote content located in this service.
        ///
        /// Also removes the owner from the map, in case it is empty.
        /// </summary>
        /// <param name="remoteContent"></param>
        public void RemoveReceivedRemoteContent(RemoteModelData remoteContent, bool isCalledViaNetwork)
        {
            // An unknown entry ends the call; the lookup itself logs why.
            if (!TryGetRemoteContent(remoteContent, out RemoteModelData content))
            {
                return;
            }

            // The stored entry, not the argument, is reset to NotShared with zero progress.
            // Because of this, RemoveRemoteContentLocally below takes its NotShared branch.
            content.SharingState = SharedContentState.NotShared;
            content.SetProgress(0);

            // The subclass hook runs for both network and local callers.
            RemoveReceivedRemoteContentFromNetwork(content);

            // Only network-triggered calls remove the entry from the map here; local callers leave
            // it in the map, now marked NotShared.
            if (isCalledViaNetwork)
            {
                RemoveRemoteContentLocally(content);
            }


            // The change notification carries a fresh snapshot of all entries across every user.
            RemoteModelData[] remoteContentsSnapshot = GetRemoteContent();

            SharedContentArgs args = new SharedContentArgs(RemoteContentMap)
            {
                Content = remoteContentsSnapshot
            };

            OnRemoteContentChanged(args);
        }

        /// <summary>
        /// Sends an argument-less request to every other user. Each of them replies only to this
        /// user, and the replies are merged by SetContainersInSharedContentContainerMap.
        /// </summary>
        public void RequestSharedContentFromHost()
        {
            int[] receiverUserIds = Service.GetAllOtherUserIds();

            ReliableOutCommand outCommand = new ReliableOutCommand(this)
            {
                CommandIndex = ((int) FileSharingMultiUserCommands.ReceivedSharedContentRequested),
                CommandArgs = null,
                ReceiverIds = receiverUserIds
            };

            CalnoDex.DebugLog($"{Role} Sending sharedcontent container request", this);

            outCommand.Send();
        }

        #region Callbacks

        /// <summary>
        /// Update the RemoteContentMap in the user-left situation
        /// </summary>
        /// <param name="userId"></param>
        public void UpdateUserLeftSession(int userId)
        {
            CalnoDex.DebugLog($"{Role} User left session. UserId: {userId}", this);

            // Filters by Owner, so entries the leaving user owns are removed locally whichever
            // list they sit in.
            RemoteModelData[] container = GetRemoteContent()?.Where(content => content.Owner == userId).ToArray();

            if (container != null)
            {
                foreach (RemoteModelData remoteModelData in container)
                {
                    RemoveRemoteContentLocally(remoteModelData);
                }
            }
            
            // The leaving user's own list is then dropped, even if it still holds entries owned by
            // others.
            lock (RemoteContentMap)
            {
                if (RemoteContentMap.ContainsKey(userId))
                {
                    RemoteContentMap.Remove(userId);
                }
            }
        }

        #endregion

        /// <summary>
        /// Requests the specified remote content.
        /// </summary>
        /// <param name="remoteModelData"></param>
        public abstract void RequestRemoteContent(RemoteModelData remoteModelData);

        /// <summary>
        /// Can be overridden by child classes to get the content that should be sent.
        ///
        /// E.g. in the Host server to clients share request.
        /// </summary>
        /// <returns></returns>
        protected abstract RemoteModelData[] GetContentContainersToSend();

        /// <summary>
        /// Chooses by SharingState. NotShared and Received entries are removed from the map and
        /// reported through Service.OnRemovedRemoteContent, but only if that removal succeeded.
        /// Pending entries first have their transfer aborted and
        /// RequestShareContentTerminatedInternal raised, then are removed without that report. Any
        /// other state leaves the map untouched.
        /// </summary>
        private void RemoveRemoteContentLocally(RemoteModelData remoteModelData)
        {
            CalnoDex.DebugLog($"{Role} removing remote content...", this);

            // The map lock is held across the whole switch; TryRemoveRemoteContent locks the same
            // object again, which a C# lock allows on the same thread.
            lock (RemoteContentMap)
            {
                switch (remoteModelData.SharingState)
                {
                    case SharedContentState.NotShared:
                        CalnoDex.DebugLog($"{Role} content state NotShared", this);

                        if (!TryRemoveRemoteContent(remoteModelData))
                        {
                            break;
                        }

                        OnRemovedRemoteContent(remoteModelData);
                        break;

                    case SharedContentState.Pending:
                        CalnoDex.DebugLog($"{Role} content state Pending", this);
                        CancelRequestBySharedContentContainer(remoteModelData,
                            RequestShareContentTerminatedInternal);
                        TryRemoveRemoteContent(remoteModelData);

                        break;
                    
                    case SharedContentState.Received:
                        CalnoDex.DebugLog($"{Role} content state Received", this);
                        if (!TryRemoveRemoteContent(remoteModelData))
                        {
                            break;
                        }

                        OnRemovedRemoteContent(remoteModelData);


                        break;
                    default:
                        return;
                }
                
            }
        }

        /// <summary>
        /// Calls the same named method of the <see cref="MultiUserService"/>.
        /// </summary>
        /// <param name="remoteModelData"></param>
        private void OnRemovedRemoteContent(RemoteModelData remoteModelData)
        {
            Service.OnRemovedRemoteContent(remoteModelData);
        }

        /// <summary>
        /// Finds the request by holder, owner and import id and drops it from the pending map,
        /// logging a warning if removal by its id fails. It then aborts the request and calls
        /// onTerminated. If no request matches, nothing is aborted and the callback is not called.
        /// </summary>
        private void CancelRequestBySharedContentContainer(RemoteModelData remoteModelData,
            Action<SharedContentRequest> onTerminated = null)
        {
            if (!TryGetRequestBySharedContentContainer(remoteModelData, out SharedContentRequest request))
            {
                return;
            }

            if (!IdToReceiveContentRequestMap.TryRemove(request.RequestId, out _))
            {
                int ownerId = request.HolderId;
                int importId = request.ImportId;
                string message =
                    $"Remove request not possible (OwnerId: {ownerId} && ImportId: {importId})";
                Service.DebugLogWarning(message);
            }

            request.Abort();

            onTerminated?.Invoke(request);
        }

        /// <summary>
        /// A linear search over all pending requests; the first one matching all three ids is used,
        /// and a miss is logged.
        /// </summary>
        private bool TryGetRequestBySharedContentContainer(RemoteModelData remoteModelData,
            out SharedContentRequest request)
        {
            int importId = remoteModelData.ImportId;
            int ownerId = remoteModelData.Owner;
            int holderId = remoteModelData.Holder;

            ICollection<SharedContentRequest> requestMapValues =
                IdToReceiveContentRequestMap.Values;

            request = requestMapValues.FirstOrDefault(req =>
                req.IsUniqueIdentifier(holderId, ownerId, importId));

            if (request == null)
            {
                CalnoDex.DebugLogWarning($"{Role} Pending request not found", this);
            }

            return request != null;
        }

        private void MultiUserCommand_ReceivedTransformSyncRequest(BinarySerializationProvider serializationProvider,
            BaseInCommand command)
        {
            CalnoDex.DebugLog("Received transform sync request", this);

            RemoteModelData container = serializationProvider.ReadSynchronizable<RemoteModelData>(ref command.Bytes);

            int ownerId = container.Owner;
            // When this user owns the model, the lookup keys by owner, so the owner finds its own
            // entry even though the message's holder is another user.
            bool isSelfOwner = Service.LocalConnectionId == ownerId;
            
            if (!TryGetRemoteContent(container, out RemoteModelData containerOnSelfInstance, isSelfOwner))
            {
                CalnoDex.DebugLogWarning("Failed to get remote content for transform sync", this);
                return;
            }

            OnTransformSyncRequested(containerOnSelfInstance);
        }

        /// <summary>
        /// Sends a nwe share response command to all clients except the one with the specified id.
        /// </summary>
        /// <param name="containers"></param>
        /// <param name="exceptTargetId"></param>
        protected void SendSharedContentResponse(IReadOnlyList<RemoteModelData> containers, int exceptTargetId)
        {
            // The whole given list is sent, not just new entries; receivers skip entries they
            // already hold.
            SharedContentContainerBundle command = new SharedContentContainerBundle(containers);

            int[] receiverIds = Service.GetAllOtherUserIds();
            
            // For example, other users [2,3,4] with exceptTargetId 3 become [2,4]; if the id is
            // absent, the list is used as is.
            if (receiverIds.Contains(exceptTargetId))
            {
                receiverIds = receiverIds.Where(o => o != exceptTargetId).ToArray();
            }

            ReliableOutCommand outCommand = new ReliableOutCommand(this)
            {
                CommandIndex = ((int) FileSharingMultiUserCommands.ReceivedSharedContentResponse),
                CommandArgs = command,
                ReceiverIds = receiverIds
            };

            CalnoDex.DebugLog($"{Role} sending SharedContent response...", this);

            outCommand.Send();
        }

        /// <summary>
        /// Gets the share content info for for the specified request id from the local scene.
        /// </summary>
        /// <param name="requestId"></param>
        /// <returns></returns>
        protected RemoteModelData GetSharedContentByRequestId(uint requestId)
        {
            CalnoDex.DebugLog($"{Service.Role} searching for remote content...", this);

            // An unknown request id yields null.
            if (!IdToReceiveContentRequestMap.TryGetValue(requestId, out SharedContentRequest request))
            {
                return null;
            }

            // Searches the holder's list directly by the request's owner and import id, without
            // the host and owner keying used by TryGetRemoteContent.
            return RemoteContentMap[request.HolderId]
                .FirstOrDefault(container =>
                    container.UniqueIdentifier(request.OwnerId, request.ImportId));
        }

        /// <summary>
        /// Returns the copy of <see cref="RemoteContentMap"/> entries across all owners.
        /// </summary>
        /// <returns></returns>
        public RemoteModelData[] GetRemoteContent()
        {
            // Flattens all users' lists into one new array under the lock, so callers can iterate
            // it while the map changes.
            lock (RemoteContentMap)
            {
                return RemoteContentMap.Values.SelectMany(v => v).ToArray();
            }
        }

        #endregion

        #region Sending 

        /// <summary>
        /// Adds the entry under the local id and then broadcasts the local user's full list to the
        /// other users. The lock spans both steps, so the sent list includes the entry just added.
        /// </summary>
        public RemoteModelData AddContentToShare(SceneFileInfo fileInfoContainer, IReadOnlyList<uint> networkIds,
            ICalriNiaFile sendingFile)
        {
            int localId = Service.LocalConnectionId;

            lock (RemoteContentMap)
            {
                RemoteModelData containerOnSelfInstance = AddSharedContentInternal(fileInfoContainer, localId, networkIds,
                    sendingFile);

                SendSharedContentResponse(RemoteContentMap[localId], localId);
                return containerOnSelfInstance;
            }
        }

        /// <summary>
        /// Adds the specified shared content to the respective collections.
        /// <para>
        /// Does not go through with the content transfer!
        /// </para>
        /// </summary>
        private RemoteModelData AddSharedContentInternal(
            SceneFileInfo fileInfo,
            int owner,
            IReadOnlyList<uint> networkIds,
            ICalriNiaFile sendingFile
        )
        {
            // Creates the owner's list on first use.
            if (!RemoteContentMap.ContainsKey(owner))
            {
                RemoteContentMap[owner] = new ListChangeObserver<RemoteModelData>();
            }

            MultiUserMode multiUserMode = Service.Mode;
            bool isSelfOwner = owner == Service.LocalConnectionId;

            string fullDisplayPath = fileInfo.LocalModelData.ImportArgs.File.FullDisplayPath;

            // The entry takes the file's display path, owner, current session mode, network ids,
            // the local import id and whether the local user is the owner.
            RemoteModelData container = new RemoteModelData(
                sendingFile,
                fullDisplayPath,
                owner,
                multiUserMode,
                networkIds,
                fileInfo.LocalModelData.ImportID,
                isSelfOwner);

            RemoteContentMap[owner].Add(container);
            return container;
        }

        /// <summary>
        /// Finds the stored entry, then removes it from the list keyed by that entry's Holder. An
        /// exception during removal is logged and reported as false instead of propagating.
        /// </summary>
        public bool TryRemoveRemoteContent(RemoteModelData container)
        {
            lock (RemoteContentMap)
            {
                if (!TryGetRemoteContent(container, out RemoteModelData containerOnSelf))
                {
                    return false;
                }

                int holderId = containerOnSelf.Holder;
                try
                {
                    RemoteContentMap[holderId].Remove(containerOnSelf);
                    return true;
                }
                catch (Exception e)
                {
                    Service.DebugLogException(e);
                    return false;
                }
            }
        }

        #region Networking

        public void DestroyOwnSharedContentInNetwork(RemoteModelData remoteModelData)
        {
            lock (RemoteContentMap)
            {
                DestroySharedContentInNetwork(remoteModelData);
            }
        }

        protected void DestroySharedContentInNetwork(RemoteModelData sharedContent)
        {
            // Outside a session nothing is sent.
            if (!_isInSession)
            {
                return;
            }

            // Check existence before sending command
            if (!TryGetRemoteContent(sharedContent, out RemoteModelData existingContent))
            {
                return;
            }

            int[] receiverUserIds = Service.GetAllOtherUserIds();
            int ownerId = sharedContent.Owner;
            // The owner is excluded from the receivers; for example, others [1,4] with owner 4
            // sends only to 1.
            if (receiverUserIds.Contains(ownerId))
            {
                receiverUserIds = receiverUserIds.Where(r => r != ownerId).ToArray();
            }

            // A copy of the stored entry, not the argument, is what gets serialized.
            RemoteModelData containerCopy = new RemoteModelData(existingContent);

            ReliableOutCommand outCommand = new ReliableOutCommand(this)
            {
                CommandIndex = ((int) FileSharingMultiUserCommands.RemoteModelWasDestroyed),
                CommandArgs = containerCopy,
                ReceiverIds = receiverUserIds
            };

            outCommand.Send();
        }

        public void RemoveNetworkIdsFromRegistry(uint[] networkIds)
        {
            _referenceRegistry.RemoveFromRegistry(networkIds);
        }

        /// <summary>
        /// Collects the GameObject of every Transform under each root, inactive ones included, and
        /// registers them against the entry's NetworkIds. It then asks a peer to sync transforms:
        /// the host sends to the owner, a client sends to the holder. The host also hands the entry
        /// to the local file-sharing service to share with clients.
        /// </summary>
        public void SendTransformSynchronizationRequest(SceneFileInfo remoteModel)
        {
            //Since the local root GameObject is a Transform we need to
            //get all child Transforms by grabbing their GameObjects
            List<GameObject> allGameObjectsInRoot = new List<GameObject>();

            CalnoDex.DebugLog($"Collecting transforms for remote model. Roots: {remoteModel.LocalModelData.Roots.Count}", this);;
            foreach (Transform rootTransform in remoteModel.LocalModelData.Roots)
            {
                IEnumerable<GameObject> gameObjects = rootTransform.GetComponentsInChildren<Transform>(true)
                    .Select(t => t.gameObject);
                allGameObjectsInRoot.AddRange(gameObjects);
            }

            RemoteModelData container = remoteModel.RemoteModelData;
            
            CalnoDex.DebugLog($"Adding {allGameObjectsInRoot.Count} transforms to registry...",
                this);

            // GameObjects and network ids are paired by position, so the collection order above,
            // with each root's own Transform included, must match how the ids were assigned.
            NetworkReferenceRegistry.RegisterNewNetworkIds(
                allGameObjectsInRoot.ToArray(),
                container.NetworkIds);
            
            int userToSendTo = Service.ConnectionState == ConnectionState.ConnectedAsHost
                ? container.Owner
                : container.Holder;

            ReliableOutCommand outCommand = new ReliableOutCommand(this)
            {
                CommandIndex = ((int) FileSharingMultiUserCommands.TransformSyncRequest),
                CommandArgs = container,
                ReceiverIds = new[] {userToSendTo}
            };

            CalnoDex.DebugLog("Sending transform synchronization request...", this);
            outCommand.Send();

            if (Service.ConnectionState == ConnectionState.ConnectedAsHost)
            {
                CalnoDex.DebugLog("Sharing received model with clients...", this);
                _localFileSharingService.ShareReceivedModelWithClients(container);
            }
            
            CalnoDex.DebugLog("Waiting for transform sync response...", this);
        }

        /// <summary>
        /// Checks if a remote content from the remote content collection exists with the same identifier, as the supplied
        /// input.
        /// </summary>
        /// <param name="sharedContent"></param>
        /// <returns></returns>
        private bool TryGetRemoteContent(RemoteModelData sharedContent, out RemoteModelData remoteModelData,
            bool isSelfOwner = false)
        {
            // Lookup rule: on the host, or when the local user owns the content, the owner's list
            // is searched; otherwise the holder's list is. For example, with owner 3 and holder 1,
            // the host searches list 3 and a client searches list 1.
            int holderId = sharedContent.Holder;
            int ownerId = sharedContent.Owner;
            int importId = sharedContent.ImportId;

            remoteModelData = null;

            // The non-short-circuit | gives the same result as || here, because both sides are
            // plain bool values.
            if (Service.ConnectionState == ConnectionState.ConnectedAsHost | isSelfOwner)
            {
                holderId = ownerId;
            }

            // A missing list is logged as an error, while a missing entry inside an existing list
            // is only a warning.
            if (!RemoteContentMap.TryGetValue(holderId, out ListChangeObserver<RemoteModelData> remoteActiveContentsList))
            {
                string message = $"Holder not found (holder id: {holderId})";
                Service.DebugLogError(message);
                return false;
            }

            remoteModelData = remoteActiveContentsList.FirstOrDefault(container =>
                container.UniqueIdentifier(ownerId, importId));

            if (remoteModelData == null)
            {
                string message = "SharedContentContainer not found, ignored " +
                                 $"(HolderId: {holderId} OwnerId: {ownerId} && ImportId: {importId})";
                Service.DebugLogWarning(message);
            }

            return remoteModelData != null;
        }

        #region Callbacks

        /// <summary>
        /// Pipes internal event up to <see cref="MultiUserService"/> via <see cref="OnRemoteContentChanged"/>.
        /// </summary>
        /// <param name="args"></param>
        private void RemoteContentMap_Changed(SharedContentArgs args)
        {
            OnRemoteContentChanged(args);
        }

        private void OnRemoteContentChanged(SharedContentArgs args)
        {
            // Only the flattened Content array is forwarded to the service.
            RemoteModelData[] remoteActiveContent = args.Content;

            Service.OnRemoteContentChanged(remoteActiveContent);
        }

        private void OnTransformSyncRequested(RemoteModelData remoteModelData)
        {
            Service.OnTransformSyncRequested(remoteModelData);
        }

        #endregion

        #endregion

        #endregion
    }
}
